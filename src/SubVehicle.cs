using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The part that makes a small ship a sub vehicle: it docks into a SubVehicleDock, and while free the
/// machine of its last pilot (lastUser) sends its position to the others.
/// </summary>
public class SubVehicle : MonoBehaviour
{
    [System.Serializable]
    public struct SubVehiclePositionMessage
    {
        public GameObject ship;
        public ushort partNum;
        public Vector3 position;
    }

    [System.NonSerialized] public shipPart sp;
    public float sendInterval = 0.1f;
    [System.NonSerialized] public SubVehicleDock dock;
    [System.NonSerialized] public commands lastUser;
    float sendTimer;

    void Awake()
    {
        sp = GetComponent<shipPart>();
        sp.syncState += SyncState;
    }

    // Entry 37: the last user's netId; 39 and 40: the dock's ship netId, then the dock's part number;
    // 38: not docked.
    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        if (lastUser)
        {
            syncMessage.AddEntry(sp.partNum, 37, lastUser.GetComponent<NetworkIdentity>().netId.Value);
        }
        if (dock)
        {
            syncMessage.AddEntry(sp.partNum, 39, dock.sm.GetComponent<NetworkIdentity>().netId.Value);
            syncMessage.AddEntry(sp.partNum, 40, dock.sp.partNum);
        }
        else
        {
            syncMessage.AddEntry(sp.partNum, 38, 0);
        }
    }

    public void SyncLastUser(commands c)
    {
        lastUser = c;
    }

    public void UndockSelf()
    {
        if (dock)
        {
            dock.UndockVehicle(this);
        }
    }

    public void ReceivePositionUpdate(SubVehiclePositionMessage svpm)
    {
        if (!dock && !(lastUser && lastUser.isLocalPlayer))
        {
            sp.sm.transform.position = svpm.position;
        }
    }

    void Update()
    {
        shipManager sm = sp.sm;
        if (!sm)
        {
            return;
        }
        if (sm.pilot)
        {
            lastUser = sm.pilot.GetComponent<commands>();
        }
        if (dock || !lastUser || !lastUser.isLocalPlayer)
        {
            return;
        }
        sendTimer += Time.deltaTime;
        if (sendTimer > sendInterval)
        {
            sendTimer = 0f;
            lastUser.CallCmdSendSubVehiclePosition(new SubVehiclePositionMessage { ship = sm.gameObject, partNum = sp.partNum, position = sm.transform.position });
        }
    }
}
