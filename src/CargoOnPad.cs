/*
 * Interaction point for one slot of a cargo pad. Activating takes that slot's parcel when the
 * player can pick up tool 9, and otherwise forwards to the pad when a parcel is held. GetNote
 * builds the prompt from slot occupancy, held cargo and pad capacity.
 */
using UnityEngine;
public class CargoOnPad : Activatable
{
    [SerializeField]
    private CargoPad pad;
    [SerializeField]
    private int slot;

    public override bool Activate(playercontrol activator)
    {
        if (activator.inventory.CanPickUpTool(9) && pad.GetCargoInSlot(slot))
        {
            activator.cmds.CallCmdTakeCargoFromPad(pad.sp.sm.gameObject, pad.sp.partNum, pad.GetCargoInSlot(slot).id);
            UIAudiomanager.UIAM.takeParcel.Play();
            return true;
        }
        else
        {
            if (activator.activeTool && activator.activeTool.GetComponent<InventoryCargo>() && pad.Activate(activator))
            {
                return true;
            }
        }
        return false;
    }

    public override void ActivateAbortion(playercontrol activator)
    {
        pad.ActivateAbortion(activator);
    }

    public override string GetNote()
    {
        playercontrol localPC = playercontrol.localPC;
        bool hasCargo = localPC.activeTool && localPC.activeTool.GetComponent<InventoryCargo>();

        // An empty slot defers to the pad's own prompt; otherwise the note names the parcel's
        // cargo type in lower case.
        if (!pad.SlotOccupied(slot)) { return pad.GetNote(); }

        string cargoTypeKeyword = CargoParcel.GetCargoName((int)pad.GetCargoInSlot(slot).cargoType).ToLower();
        if (hasCargo)
        {
            if (pad.CanAcceptMoreCargo()) { return "E: Store Parcel\nHold E: Take " + cargoTypeKeyword + " parcel"; }
            else { return "Capacity Full\nHold E: Take " + cargoTypeKeyword + " parcel"; }
        }
        else
        {
            if (pad.CanAcceptMoreCargo()) { return "Hold E: Take " + cargoTypeKeyword + " parcel"; }
            else { return "Capacity Full\nHold E: Take " + cargoTypeKeyword + " parcel"; }
        }
    }
}
