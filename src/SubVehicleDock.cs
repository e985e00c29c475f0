using UnityEngine;

/// <summary>
/// A ship part that carries a sub vehicle (a small ship) at dockPoint. Using it launches the docked
/// vehicle, or docks the nearest free one within dockRange; the server and the other players follow
/// through CmdDockSubVehicle.
/// </summary>
public class SubVehicleDock : Activatable
{
    public Transform dockPoint;
    public float dockRange = 15f;
    [System.NonSerialized] public SubVehicle dockedVehicle;

    public override void Awake()
    {
        base.Awake();
        sp.disablePart += () =>
        {
            if (dockedVehicle)
            {
                UndockVehicle(dockedVehicle);
            }
        };
    }

    public override string GetNote()
    {
        return dockedVehicle ? "E: Launch" : activateText;
    }

    public override bool Activate(playercontrol activator)
    {
        SubVehicle v = dockedVehicle;
        if (v)
        {
            UndockVehicle(v);
        }
        else
        {
            float best = dockRange * dockRange;
            foreach (SubVehicle s in FindObjectsOfType<SubVehicle>())
            {
                float dist = (s.sp.sm.transform.position - dockPoint.position).sqrMagnitude;
                if (!s.dock && s.sp.sm != sm && dist < best)
                {
                    best = dist;
                    v = s;
                }
            }
            if (!v)
            {
                return false;
            }
            DockVehicle(v);
        }
        activator.cmds.CallCmdDockSubVehicle(sm.gameObject, sp.partNum, v.sp.sm.gameObject, v.sp.partNum);
        return true;
    }

    public void DockVehicle(SubVehicle v)
    {
        dockedVehicle = v;
        v.dock = this;
        v.sp.sm.rb.isKinematic = true;
    }

    public void UndockVehicle(SubVehicle v)
    {
        if (dockedVehicle != v)
        {
            return;
        }
        dockedVehicle = null;
        v.dock = null;
        v.sp.sm.rb.isKinematic = false;
        // The launched vehicle keeps the carrier's speed.
        v.sp.sm.rb.velocity = sm.rb.velocity;
    }

    void LateUpdate()
    {
        if (dockedVehicle)
        {
            Transform t = dockedVehicle.sp.sm.transform;
            t.position = dockPoint.position;
            t.rotation = dockPoint.rotation;
        }
    }
}
