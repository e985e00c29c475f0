/*
 * Loads any parcel entering its trigger onto the first pad in its cargo tube network that has
 * room, through the local player's command object; only the authoritative client acts, and nothing
 * happens if every pad is full.
 */
using UnityEngine;
public class CargoHopper : MonoBehaviour
{
    [SerializeField]
    private CargoTube cargoTube;
    [SerializeField]
    private Transform dumpLocation;
    [SerializeField]
    private shipPart sp;

    private shipManager sm;

    private void Awake()
    {
        sp.initialize += Init;
    }

    private void Init()
    {
        sm = sp.sm;
    }
    
    private void OnTriggerEnter(Collider c)
    {
        if (sm.HasAuthority())
        {
            CargoParcel cp = c.GetComponent<CargoParcel>();
            if (cp)
            {
                AddParcelToPads(cp);
            }
        }
    }

    private void AddParcelToPads(CargoParcel p)
    {
        foreach (CargoPad pad in cargoTube.GetNetworkEndPoints())
        {
            if (pad.CanAcceptMoreCargo())
            {
                playercontrol.localPC.cmds.CallCmdAddCargoToPad(sm.gameObject, pad.sp.partNum, p.id);
                return;
            }
        }
    }
}
