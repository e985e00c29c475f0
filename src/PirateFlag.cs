using UnityEngine;

public class PirateFlag : MonoBehaviour
{
    private Rigidbody rb;
    private shipManager sm;
    [SerializeField]
    private Cloth cloth;
    [SerializeField]
    private GameObject mapMarkerPrefab;
    private int lastLodLevel;

    void Awake()
    {
        sm = transform.root.GetComponent<shipManager>();
        rb = sm.rb;
    }

    void Start()
    {
        if(sm.isServer)
            sm.GiveBounty(15);
        // Set on every instance, while the bounty itself is granted only on the server.
        sm.startBounty = 15;
    }

    void FixedUpdate()
    {
        //Set external acceleration so the flag blows in the wind
        cloth.externalAcceleration = -2f * cloth.transform.InverseTransformDirection(rb.velocity + sm.wind);

        //Disable and enable cloth when moving passed the near threshold
        if(sm.qualityLevel != lastLodLevel)
        {
            lastLodLevel = sm.qualityLevel;
            // Cloth simulates only at quality levels below 2, and changes only when the level
            // changes.
            cloth.enabled = lastLodLevel < 2;
        }
    }
}
