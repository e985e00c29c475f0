/// <summary>
/// A ship's tool locker: a player takes one of its tools while any are left, or puts the one in
/// hand back (refilled by the ship's tool resupply).
/// </summary>
public class toolCabinent : Activatable
{
    public int toolID;
    public int toolCount;

    public override void Awake()
    {
        base.Awake();
        // Entry 1 carries the count.
        sp.syncState += m => m.AddEntry(sp.partNum, 1, (uint)toolCount);
    }

    public override string GetNote()
    {
        return toolCount > 0 ? activateText + " (" + toolCount + ")" : "Empty";
    }

    public override bool Activate(playercontrol activator)
    {
        // The server counts its own copy and the other players follow its RPC; a client counts here.
        if (activator.activeTool && activator.activeTool.toolID == toolID)
        {
            Destroy(activator.activeTool.gameObject);
            activator.inventory.setActiveTool(-1);
            if (!sm.isServer)
            {
                toolCount++;
            }
            activator.cmds.CallCmdIncrementToolCount(sm.gameObject, sp.partNum);
            return true;
        }
        if (toolCount <= 0 || !activator.inventory.CanPickUpTool(toolID) || !activator.inventory.pickUpTool((Tool)toolID))
        {
            return false;
        }
        if (!sm.isServer)
        {
            toolCount--;
        }
        activator.cmds.CallCmdDecrementToolCount(sm.gameObject, sp.partNum);
        return true;
    }
}
