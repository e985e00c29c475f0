using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A placed charge that detonates on its fuse or, once disarmed, tumbles off its part and shrinks
/// away over two seconds.
/// </summary>
public class ArmedCharge : Dropable
{
    [SerializeField] private float percentHPDamage = 0.1f;
    public ParticleSystem detonationPS;
    [SerializeField] private int damage;
    public int armorPen;
    public float fuse;
    [SerializeField] private float gravity = 1;
    [SerializeField] private Vector3 speed = Vector3.zero;
    private float timer;
    public AudioSource disarmSound;
    public AudioSource placementSound;
    public AudioSource detonationSound;

    [SerializeField] private projectile pseudoProjectile;
    [SerializeField] private GameObject ping;
    [SerializeField] private Transform pingSprite;
    private bool detonated;
    [SerializeField] private AnimationCurve rotationCurve;

    private void Start()
    {
        placementSound.Play();
    }

    private bool disarmed = false;
    public override void Update()
    {
        CheckIfParentAlive();

        timer += Time.deltaTime;
        if(!disarmed)
        {
            // Spins the ping one full turn across the first fuse - 1 seconds, then holds still for
            // the final second. With fuse 5 it turns 90 degrees per second.
            pingSprite.transform.Rotate(0, 0, (fuse - timer) > 1 ? 360 * Time.deltaTime / (fuse - 1) : 0);

            // Only the owning client detonates, so damage is sent once; detonated stops a repeat
            // before the object is cleaned up.
            if (timer >= fuse && locallyOwned && !detonated) Detonate();
        }
        else
        {
            transform.Rotate(Time.deltaTime * 600 * rotationCurve.Evaluate(timer), 0, 0, Space.Self);
            speed -= Vector3.up * Time.deltaTime * gravity;
            transform.localScale = Vector3.Lerp(Vector3.one * 0.4f, Vector3.zero, timer - 0.15f);
            transform.position += speed * Time.deltaTime;
        }
    }

    private void Detonate()
    {
        //DATA TO SEND:
        //1: Attachment to send hit information to.
        //2: The damage dealt by the charge.
        //3: the armor penetration of the charge (always full).
        //4: this towardsShooter is always true

        detonated = true;
        shipPart hitPart = parent.GetComponent<shipPart>();
        // Damage is the larger of the flat value and a share of the part's max HP, so with maxHp
        // 500 and 0.1 a charge with damage 30 deals 50 before reduction.
        int realDamage = damageManager.ApplyDamageReduction(Mathf.Max(damage, (int)(hitPart.props.maxHp * percentHPDamage)), 100, hitPart.props.damageReductionPercent, 1);

        // Cleanup is requested before damage is sent; OnDestroy then plays the blast unless the
        // charge was disarmed.
        placer.GetComponent<commands>().CallCmdCleanUpDropable(gameObject);
        placer.GetComponent<commands>().DamagePartWithProjectile(hitPart, realDamage, pseudoProjectile, true);
    }

    private void OnDestroy()
    {
        if(!disarmed)
        {
            //make sure particle effect exists throughout duration
            detonationPS.transform.parent = null;
            detonationPS.Play();
            detonationSound.enabled = true;
            detonationSound.Play();
            Destroy(detonationPS.gameObject, 4);
        }
    }

    public void Disarm()
    {
        disarmSound.Play();
        ping.SetActive(false);
        // The timer restarts here so the shrink and tumble in Update run from zero.
        timer = 0;
        Destroy(gameObject, 2);
        // speed is turned from local to world space before unparenting, as Update moves the charge
        // in world space.
        speed = transform.TransformDirection(speed);
        transform.parent = transform.parent.root;
        disarmed = true;
    }

    //this function is necessary for all NetworkBehaviour scripts, but does nothing
    void UNetVersion()
    {

    }
    //this function is necessary for all NetworkBehaviour scripts
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = false;
        //serializing base object data
        result |= base.OnSerialize(writer, forceAll);


        //returns true if any of the variables of this collider has had its value updated during this update cycle.
        //is passed to objectlocator to determine if a redistribution of values is needed.
        return result;
    }

    //this function is just a formality - it is necessary for all NetworkBehaviour scripts
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);


    }
}
