/*
 * On the server, spawns a resource parcel each time the part loses another threshold of hp since
 * the last drop, then asks clients to request it.
 */
using UnityEngine;
public class DropParcelWhenDamaged : MonoBehaviour
{
    [SerializeField]
    private int threshold = 100;
    [SerializeField]
    private CargoParcel.CargoItem resource;
    [SerializeField]
    private shipPart sp;
    [SerializeField]
    private Transform dropPoint;
    [SerializeField]
    private float randomRange = 1f;
    private int lastDroppedHP;
    private syncPos sync;

    private void Start()
    {
        sp.SubscribeDamageEvent(CheckForDrop);
        lastDroppedHP = sp.props.maxHp;
        sync = sp.sm.GetComponent<syncPos>();
    }

    private void CheckForDrop(int d)
    {
        // With threshold 100 and max 1000, a hit to 880 drops a parcel, and the next drop needs
        // 780 or lower.
        if (lastDroppedHP - sp.hp >= threshold)
        {
            lastDroppedHP = sp.hp;
            if (sp.sm.isServer)
            {
                // Converts the jittered point to ship-local space and places it with the synced
                // network pose.
                Vector3 dropPos = sync.netRotation * sp.sm.transform.InverseTransformPoint(dropPoint.position + Random.insideUnitSphere * randomRange) + sync.netPosition;
                int parcelId = CargoParcel.SpawnParcel(resource, dropPos);
                if (parcelId > -1)
                {
                    commands.cmds.CallRpcRequestParcel(parcelId, dropPos, (int)resource);
                }
            }
        }
    }
}
