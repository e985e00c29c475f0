using UnityEngine;

/// <summary>
/// A ship's refinery: players feed it parcels of acceptsResource; the server smelts each in smeltTime
/// (slower at low ship efficiency) into a ready parcel of returnsResource that a player takes out.
/// </summary>
public class ResourceRefiner : Activatable
{
    public CargoParcel.CargoItem acceptsResource;
    public CargoParcel.CargoItem returnsResource;
    public float smeltTime = 30f;
    // Parcels smelting and ready together.
    public int capacity = 3;
    [System.NonSerialized] public int parcels;
    [System.NonSerialized] public int readyParcels;
    float smeltTimer;
    bool smeltSent;

    public override void Awake()
    {
        base.Awake();
        sp.syncState += SyncState;
    }

    // Entry 33 carries the parcels smelting, 34 the ready ones.
    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        syncMessage.AddEntry(sp.partNum, 33, (uint)parcels);
        syncMessage.AddEntry(sp.partNum, 34, (uint)readyParcels);
    }

    public override string GetNote()
    {
        if (readyParcels > 0)
        {
            return "E: Take " + CargoParcel.GetCargoName((int)returnsResource) + " parcel";
        }
        return "E: Add " + CargoParcel.GetCargoName((int)acceptsResource) + " parcel (" + (parcels + readyParcels) + "/" + capacity + ")";
    }

    public override bool Activate(playercontrol activator)
    {
        if (readyParcels > 0 && activator.inventory.CanPickUpTool((int)Tool.cargo))
        {
            activator.cmds.CallCmdRequestRefineryParcel(sm.gameObject, sp.partNum);
            return true;
        }
        InventoryCargo held = activator.activeTool ? activator.activeTool.GetComponent<InventoryCargo>() : null;
        if (!held || held.cargoParcel.cargoType != acceptsResource || parcels + readyParcels >= capacity)
        {
            return false;
        }
        // The parcel goes into the refinery and the cargo tool leaves the player's hands.
        activator.cmds.CallCmdDestroyParcel(held.cargoParcel.id);
        activator.cmds.CallCmdRequestAddRefineryParcel(sm.gameObject, sp.partNum);
        activator.inventory.setActiveTool(-1);
        Destroy(held.gameObject);
        return true;
    }

    public void AddParcel(bool byLocalPlayer)
    {
        parcels++;
        if (byLocalPlayer)
        {
            UIAudiomanager.UIAM.takeParcel.Play();
        }
    }

    public void ReadyParcelToTake()
    {
        parcels--;
        readyParcels++;
        smeltTimer = 0f;
        smeltSent = false;
    }

    public void TakeReadyParcel()
    {
        readyParcels--;
    }

    public void SyncParcels(int count)
    {
        parcels = count;
    }

    public void SyncReadyParcel(int count)
    {
        readyParcels = count;
    }

    void Update()
    {
        if (!sm || !sm.isServer || parcels <= 0 || smeltSent)
        {
            return;
        }
        smeltTimer += Time.deltaTime * sm.efficiency;
        if (smeltTimer >= smeltTime)
        {
            smeltSent = true;
            playercontrol.localPC.cmds.CallCmdFinishSmelt(sm.gameObject, sp.partNum);
        }
    }
}
