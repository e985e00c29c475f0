using UnityEngine;

/// <summary>
/// A ship part holding parcels in slots. The server adds parcels with AddCargo, every client
/// mirrors it with ForceAddCargo; parcels on the pad are held at their slot each frame.
/// </summary>
public class CargoPad : Activatable
{
    [SerializeField] private Transform[] slots;
    private CargoParcel[] cargo;

    private CargoParcel[] Cargo => cargo ?? (cargo = new CargoParcel[slots.Length]);

    public override void Awake()
    {
        base.Awake();
        // The ship counts the room on its pads (contracts, deliveries, extraction).
        sp.initialize += () => sm.sProps.cargoPads.Add(this);
    }

    private void Start()
    {
        // A ship snapshot lists each stored parcel (entry 8), so joining players fill the pad.
        GetComponent<shipPart>().syncState += SyncState;
    }

    private void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        foreach (CargoParcel p in Cargo)
            if (p) syncMessage.AddEntry(sp.partNum, 8, (uint)p.id);
    }

    public int GetCapacity()
    {
        return slots.Length;
    }

    public CargoParcel GetCargoInSlot(int i)
    {
        return Cargo[i];
    }

    public bool SlotOccupied(int i)
    {
        return Cargo[i];
    }

    public bool CanAcceptMoreCargo()
    {
        for (int i = 0; i < Cargo.Length; i++)
            if (!Cargo[i]) return true;
        return false;
    }

    public bool HasParcel(int id)
    {
        foreach (CargoParcel p in Cargo)
            if (p && p.id == id) return true;
        return false;
    }

    public bool AddCargo(CargoParcel parcel)
    {
        return parcel && CanAcceptMoreCargo() && ForceAddCargo(parcel);
    }

    /// <summary>Puts the parcel in the first free slot; false if it is missing, already here or the pad is full.</summary>
    public bool ForceAddCargo(CargoParcel parcel)
    {
        if (!parcel || HasParcel(parcel.id))
            return false;
        for (int i = 0; i < Cargo.Length; i++)
        {
            if (!Cargo[i])
            {
                Cargo[i] = parcel;
                parcel.hiddenBecausePickedUp = false;
                HoldInSlot(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>The parcel leaves the pad into someone's hands, so it is hidden until dropped.</summary>
    public void RemoveCargoFromSlot(GameObject parcel)
    {
        for (int i = 0; i < Cargo.Length; i++)
        {
            if (Cargo[i] && Cargo[i].gameObject == parcel)
            {
                Cargo[i] = null;
                parcel.GetComponent<CargoParcel>().hiddenBecausePickedUp = true;
            }
        }
    }

    /// <summary>Moves the parcels down into the lowest slots, keeping their order.</summary>
    public void ResortCargo()
    {
        int n = 0;
        for (int i = 0; i < Cargo.Length; i++)
        {
            CargoParcel p = Cargo[i];
            Cargo[i] = null;
            if (p)
                Cargo[n++] = p;
        }
        for (int i = 0; i < n; i++)
            HoldInSlot(i);
    }

    private void HoldInSlot(int i)
    {
        Cargo[i].transform.position = slots[i].position;
        Cargo[i].transform.rotation = slots[i].rotation;
    }

    private void LateUpdate()
    {
        for (int i = 0; i < Cargo.Length; i++)
            if (Cargo[i]) HoldInSlot(i);
    }

    /// <summary>Stores the parcel the player carries; the cargo tool leaves their hands.</summary>
    public override bool Activate(playercontrol activator)
    {
        InventoryCargo held = activator.activeTool ? activator.activeTool.GetComponent<InventoryCargo>() : null;
        if (!held || !held.cargoParcel || !CanAcceptMoreCargo())
            return false;
        activator.cmds.CallCmdAddCargoToPad(sm.gameObject, sp.partNum, held.cargoParcel.id);
        activator.inventory.setActiveTool(-1);
        Destroy(held.gameObject);
        return true;
    }

    /// <summary>A tap on a slot (its hold to take let go early) stores the parcel carried.</summary>
    public override void ActivateAbortion(playercontrol activator)
    {
        base.ActivateAbortion(activator);
        Activate(activator);
    }

    public override string GetNote()
    {
        if (!CanAcceptMoreCargo())
            return "Capacity Full";
        playercontrol pc = playercontrol.localPC;
        if (pc.activeTool && pc.activeTool.GetComponent<InventoryCargo>())
            return "E: Store Parcel";
        return "Cargo Pad";
    }
}
