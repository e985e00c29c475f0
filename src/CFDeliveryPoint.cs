using UnityEngine;

/// <summary>
/// A place in a cell where contract cargo is handed in. While the local captain's ship is within
/// reach, parcels on its pads that a contract wants delivered here are unloaded one at a time and
/// counted towards that contract.
/// </summary>
public class CFDeliveryPoint : CellFeature
{
    public bool landshipAccessible;
    public bool watercraftAccessible;
    public float reach = 150f;
    private float nextUnload;

    protected override void Awake()
    {
        base.Awake();
        cell.cfDeliveryPoints.Add(this);
    }

    private void Update()
    {
        playercontrol pc = playercontrol.localPC;
        if (!pc || !pc.hpModule.isCaptain || Time.time < nextUnload)
            return;
        shipManager sm = pc.homeShip;
        if (!sm || (sm.transform.position - transform.position).magnitude > reach)
            return;
        for (int slot = 0; slot < 4; slot++)
        {
            Contracts.Contract c = pc.inventory.GetContract(slot);
            if (c == null)
                continue;
            for (int o = 0; o < c.objectives.Count; o++)
            {
                if (c.objectives[o] is Contracts.DeliveryObjective d && d.Accepts(this) && Unload(pc, sm, d.resource))
                {
                    d.IncreaseProgress(1, sm);
                    pc.cmds.CallCmdIncreaseContractProgress(o, 1, slot, sm.gameObject);
                    nextUnload = Time.time + 0.5f;
                    return;
                }
            }
        }
    }

    private bool Unload(playercontrol pc, shipManager sm, int resource)
    {
        foreach (CargoPad pad in sm.sProps.cargoPads)
        {
            for (int i = 0; i < pad.GetCapacity(); i++)
            {
                CargoParcel p = pad.GetCargoInSlot(i);
                if (p && (int)p.cargoType == resource)
                {
                    pc.cmds.CallCmdDestroyParcelOnPad(sm.gameObject, pad.sp.partNum, p.id);
                    return true;
                }
            }
        }
        return false;
    }
}
