/*
 * Marks its ship as a player fortress while this part is intact, pins that ship's horizontal
 * position and keeps a map marker at a fixed world rotation. Awake caches the root shipManager and
 * hooks the part's disable event, which clears the fortress flag. Start detaches the arrival and
 * departure particle systems from the ship. OnDestroy destroys those effects and clears the flag
 * again. A static distance test and an extraction request that goes through the local player's
 * commands are also provided.
 */
using UnityEngine;

public class CastleTeleporter : MonoBehaviour
{

    [SerializeField] Animator a;

    [SerializeField] shipPart sp;

    shipManager sm;
    [SerializeField] ParticleSystem arrivingPS;
    [SerializeField] ParticleSystem departingPS;
    [SerializeField] AudioSource arrivingAS;
    [SerializeField] AudioSource departingAS;

    [SerializeField] Transform mapMarker;
    Quaternion markerRotation = Quaternion.Euler(90, 0, 0);

    private void Awake()
    {
        // Requires the shipManager on the root object, and Start dereferences it.
        sm = transform.root.GetComponent<shipManager>();
        sm.playerFortress = true;
        sp.disablePart += DisableSelf;
    }

    private void Start()
    {
        // Unparented effects no longer move with the ship or get destroyed with it, so OnDestroy
        // has to destroy them explicitly.
        arrivingPS.transform.parent = null;
        departingPS.transform.parent = null;
        // The bitwise OR adds the X and Z locks to any constraints already set and leaves vertical
        // movement free.
        sm.rb.constraints |= RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
    }

    private void Update()
    {
        // Reapplied every frame so the marker keeps Euler (90,0,0) in world space however the ship
        // turns.
        mapMarker.rotation = markerRotation;
    }
    void DisableSelf()
    {
        sm.playerFortress = false;
    }
    void GetPressureDraw(ref int draw)
    {

    }
    public static bool ShipIsBlocking(shipManager ship, Vector3 destination, float minDistanceSquared)
    {
        // Compares squared lengths to avoid a square root, so callers pass the distance squared: a
        // 10 unit radius is passed as 100.
        return (ship.transform.localPosition - destination).sqrMagnitude < minDistanceSquared;
    }
    public void RequestExtraction()
    {
        playercontrol.localPC.cmds.CallCmdRequestFortExtract(sm.gameObject);
    }
    private void OnDestroy()
    {
        if (arrivingPS)
        {
            Destroy(arrivingPS.gameObject);
        }
        if (departingPS)
        {
            Destroy(departingPS.gameObject);
        }
        if (sm)
        {
            sm.playerFortress = false;
        }
    }
}
