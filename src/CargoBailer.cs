/*
 * While its group is on and this client has authority, it periodically takes one parcel from the
 * pads on its cargo tube network and moves it to a dump point. The timer starts at a random
 * offset, which staggers bailers, and a cycle is skipped when anything on layer 9 occupies the
 * dump box.
 */
using UnityEngine;
public class CargoBailer : MonoBehaviour
{
    [SerializeField]
    private CargoTube cargoTube;
    [SerializeField]
    private Transform dumpLocation;
    [SerializeField]
    private shipPart sp;
    [SerializeField]
    private float timeBetweenDumps = 3f;

    private shipManager sm;
    private int weaponGroup;
    private float dumpTimer;

    private void Awake()
    {
        dumpTimer = Random.Range(0f, timeBetweenDumps);
        sp.initialize += Init;
    }

    private void Init()
    {
        weaponGroup = sp.groupNum;
        sm = sp.sm;
    }

    private void Update()
    {
        if (sm.HasAuthority())
        {
            if (!sm.GetWeaponGroup(weaponGroup)) { return; }
            dumpTimer += Time.deltaTime;
            if (dumpTimer > timeBetweenDumps)
            {
                dumpTimer = 0f;

                if (Physics.CheckBox(dumpLocation.position, Vector3.one * 0.9f, dumpLocation.rotation, 1 << 9)) { return; }

                FindAndDropCargo();
            }
        }
    }

    private void FindAndDropCargo()
    {
        // Only the first parcel found across all pads is dumped per cycle; both commands go
        // through the local player's command object.
        foreach (CargoPad p in cargoTube.GetNetworkEndPoints())
        {
            for (int i = 0; i < p.GetCapacity(); i++)
            {
                CargoParcel cp = p.GetCargoInSlot(i);
                if (cp)
                {
                    playercontrol.localPC.cmds.auxiliaryCommands.CallCmdTakeCargoFromPad(sm.gameObject, p.sp.partNum, cp.id);
                    playercontrol.localPC.cmds.CallCmdMoveParcel(cp.id, dumpLocation.position);
                    return;
                }
            }
        }
    }
}
