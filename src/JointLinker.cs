using System;
using UnityEngine;

/// <summary>
/// A coupling part: two couplings within reach link their ships, and the lighter ship is towed
/// by (slaved to) the heavier one, holding its place beside it until ejected or a coupling dies.
/// </summary>
public class JointLinker : MonoBehaviour
{
    [NonSerialized] public bool connected;
    [SerializeField]
    private shipPart sp;
    [SerializeField]
    private float linkRange = 3f;

    private JointLinker partner;
    // The towed ship's pose in the towing ship's space, kept on the towed side.
    private Vector3 offset;
    private Quaternion turn;

    private void Awake()
    {
        sp.disablePart += () => { if (connected) Eject(); };
    }

    public bool CreateLink(JointLinker other)
    {
        shipManager a = sp.sm, b = other.sp.sm;
        if (connected || other.connected || a == b || !sp.alive || !other.sp.alive || (transform.position - other.transform.position).magnitude > linkRange)
        {
            return false;
        }
        JointLinker towed = a.rb.mass < b.rb.mass ? this : other;
        shipManager slave = towed.sp.sm, master = (towed == this ? other : this).sp.sm;
        slave.Enslave(master);
        towed.offset = master.transform.InverseTransformPoint(slave.transform.position);
        towed.turn = Quaternion.Inverse(master.transform.rotation) * slave.transform.rotation;
        connected = other.connected = true;
        partner = other;
        other.partner = this;
        return true;
    }

    public void Eject()
    {
        JointLinker other = partner;
        connected = false;
        partner = null;
        if (other)
        {
            other.connected = false;
            other.partner = null;
            Release(sp.sm, other.sp.sm);
            Release(other.sp.sm, sp.sm);
        }
    }

    private static void Release(shipManager slave, shipManager master)
    {
        if (slave.master == master)
        {
            slave.master = null;
            slave.slavedControls = false;
            slave.slaveDepth = 0;
        }
    }

    private void FixedUpdate()
    {
        if (connected && sp.sm.master == partner.sp.sm)
        {
            Transform m = partner.sp.sm.transform;
            sp.sm.transform.position = m.TransformPoint(offset);
            sp.sm.transform.rotation = m.rotation * turn;
            sp.sm.rb.velocity = partner.sp.sm.rb.velocity;
        }
    }
}
