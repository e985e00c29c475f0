/*
 * Keeps a ship's pose in step across the network. The side where shipManager.HasAuthority() is
 * true copies its transform into netPosition and netRotation each physics step, and OnSerialize
 * writes them. On the other copies, OnDeserialize overwrites them and FixedUpdate eases the
 * transform toward them. CellManager's cell shift moves netPosition by the same amount; that
 * handler is added in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Network pose of a ship: the side with authority publishes its pose each physics step, the
/// other copies move toward the last pose received.
/// </summary>
public class syncPos : NetworkBehaviour
{
    [NonSerialized] public Vector3 netPosition;
    [NonSerialized] public Quaternion netRotation = Quaternion.identity;
    [SerializeField]
    private float followRate = 0.5f;
    private shipManager sm;

    private void Awake()
    {
        sm = GetComponent<shipManager>();
        netPosition = transform.position;
        netRotation = transform.rotation;
    }

    private void Start()
    {
        if (CellManager.cellManager)
        {
            CellManager.cellManager.CellShiftEventHandler += Shift;
        }
    }

    private void Shift(Vector3 shift)
    {
        // Without this, a copy without authority would ease the ship back toward its position
        // before the shift.
        netPosition += shift;
    }

    private void FixedUpdate()
    {
        if (sm.HasAuthority())
        {
            netPosition = transform.position;
            netRotation = transform.rotation;
        }
        else
        {
            // followRate is a fraction per physics step, not per second: at 0.5 a gap of 10 units
            // shrinks to 5, then 2.5, on the next steps.
            transform.position = Vector3.Lerp(transform.position, netPosition, followRate);
            transform.rotation = Quaternion.Slerp(transform.rotation, netRotation, followRate);
        }
    }

    public override bool OnSerialize(NetworkWriter writer, bool initialState)
    {
        writer.Write(netPosition);
        writer.Write(netRotation);
        // True is returned every time, whether or not initialState is set, so the pose is always
        // sent as written.
        return true;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        netPosition = reader.ReadVector3();
        netRotation = reader.ReadQuaternion();
    }

    private void OnDestroy()
    {
        if (CellManager.cellManager)
        {
            CellManager.cellManager.CellShiftEventHandler -= Shift;
        }
    }
}
