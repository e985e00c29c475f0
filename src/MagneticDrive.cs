using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Charges from ship pressure while its weapon group is held, then launches the ship along its
/// facing until deflected, slowed, released or damaged.
/// </summary>
public class MagneticDrive : MonoBehaviour
{
    [SerializeField]
    private shipPart sp;

    [SerializeField]
    private Animator a;

    [SerializeField]
    private float maximumSpin = 1f;

    [SerializeField]
    private float baseSpin = 1f;

    [SerializeField]
    private float maxSpeed = 30f;

    [SerializeField]
    private float power = 9f;

    [SerializeField]
    private float rotationDamping = -1f;

    [SerializeField]
    private float velocityDamping = -1f;

    /// <summary>
    /// Negative so EndDischarge leaves chargeLevel below zero, which FixedUpdate counts back up to
    /// zero one second per second before charging can resume.
    /// </summary>
    [SerializeField]
    private float cooldown = -60f;

    [SerializeField]
    private float maxDeflection = 5f;

    [SerializeField]
    private float alignmentForce = 1f;

    [SerializeField]
    private int pressureToCharge = 1000;

    [SerializeField]
    private float supportsMass = 12500f;

    private float timeGoingSlow;

    private float maxTimeGoingSlow = 1f;

    [SerializeField]
    private float chargeToFire = 10f;

    private float chargeUntilFullBrake = 10f;

    private shipManager sm;

    private Rigidbody rb;

    private int speedHash;

    private float chargeLevel;

    private bool discharging;
    
    private Vector3 travelDirection;

    private int lastHP;

    void Start()
    {
        speedHash = Animator.StringToHash("speed");
        sm = transform.root.GetComponent<shipManager>();
        rb = sm.rb;
        sm.SubscribeDraw(GetDraw);
        sm.canFastTravel = true;
    }

    private void GetDraw(ref int draw)
    {
        // Pressure is only drawn while building charge; during cooldown (negative charge) or a
        // discharge nothing is added.
        if (chargeLevel > 0 & !discharging)
            draw += pressureToCharge;
    }

    private float GetChargeRate()
    {
        // Below full efficiency the rate is halved again, so at efficiency 0.8 charge grows at 0.4
        // per second instead of 0.8.
        if(sm.efficiency < 1)
            return Time.fixedDeltaTime * sm.efficiency * 0.5f;
        return Time.fixedDeltaTime * sm.efficiency;
    }

    public void EndDischarge()
    {
        chargeLevel = cooldown;
        discharging = false;
    }

    void FixedUpdate()
    {
        // Spin follows charge, and during cooldown a negative charge can push it below zero, hence
        // the clamp.
        a.SetFloat(speedHash, Mathf.Clamp(chargeLevel * maximumSpin + baseSpin, 0, float.MaxValue));

        if (discharging)
        {
            if (sm.qualityLevel < 3)
            {
                //Force
                float mult = 1f - Mathf.Clamp01((rb.position.y - GMData.GMDataScript.ceilingStart) / 50f);
                // The last factor shrinks as speed along travelDirection nears maxSpeed and turns
                // into braking above it; with maxSpeed 30 and 20 along the path it is 10.
                rb.AddForce(travelDirection *
                    (Mathf.Pow(Mathf.Clamp01(supportsMass / rb.mass), 2f) * //Less effective on heavy ships
                    mult * //Less effective near the altitude ceiling
                    rb.mass * //Always works as if the ship was same mass
                    power * //Direct multiplier
                    (maxSpeed - Vector3.Dot(sm.rb.velocity, travelDirection)))); //Equalizes out when going faster


                //Damping
                Damp();

                //Turning
                Align();
            }

            //Notice the target has arived
            if (Vector3.Dot(travelDirection, rb.velocity) < maxSpeed * 0.5f)
                timeGoingSlow += Time.fixedDeltaTime;
            else
                timeGoingSlow = Mathf.Clamp(timeGoingSlow - (Time.fixedDeltaTime), 0, float.MaxValue);

            // Only the authoritative client decides when the discharge ends, then tells the
            // server.
            if (sm.HasAuthority())
            { //Only the one with authority
                if (Vector3.Angle(travelDirection, transform.forward) > maxDeflection |
                    timeGoingSlow > maxTimeGoingSlow |
                    !sm.GetWeaponGroup(sp.groupNum) |
                    sp.hp < lastHP) //Or damage part
                {
                    EndDischarge();
                    playercontrol.localPC.cmds.CallCmdEndMagDriveCharge(sm.gameObject, sp.partNum);
                }
                // Stored every step so any hp loss between steps ends the discharge on the next
                // one.
                lastHP = sp.hp;
            }
        }
        else if(sm.GetWeaponGroup(sp.groupNum) & chargeLevel >= 0)
        {
            // Taking damage while charging throws away all charge built so far.
            if (sp.hp < lastHP)
                chargeLevel = 0;
            else
                chargeLevel = Mathf.Clamp(
                    chargeLevel + GetChargeRate(),
                    0,
                    chargeToFire);

            lastHP = sp.hp;

            //Damping
            Damp();

            //Watch for, and process discharging
            if (chargeLevel >= chargeToFire)
            {
                //Set the flag to disengage this propulsion method
                timeGoingSlow = 0f;
                // Charge stays at chargeToFire during discharge, so braking from Damp runs at full
                // strength.
                discharging = true;
                //Find our target direction, which is where we're face right at discharge
                travelDirection = transform.forward;
            }
        }
        else
        {
            // Cooldown: counts up toward zero and skips decay and the hp check until it ends.
            if (chargeLevel < 0)
            {
                chargeLevel += Time.fixedDeltaTime;
                return;
            }

            if (sp.hp < lastHP)
                chargeLevel = 0;
            else
                chargeLevel = Mathf.Clamp(
                    chargeLevel - Time.fixedDeltaTime,
                    0,
                    chargeToFire);

            lastHP = sp.hp;
        }
    }

    private void Align()
    {
        //Turning
        rb.AddTorque(Vector3.Cross(travelDirection, transform.forward) * //Find the direction (left or right) with respect to the target velocity
            (alignmentForce * //How quickly we'd like to turn toward the target velocity
            rb.mass) //Always works as if the ship was same mass
            );
    }

    /// <summary>
    /// Brake strength rises linearly with charge, full at chargeUntilFullBrake; charge 5 of 10
    /// gives 0.5.
    /// </summary>
    private float GetBrakeLevel()
    {
        return Mathf.Clamp01(chargeLevel / chargeUntilFullBrake);
    }

    private void Damp()
    {
        //Damping
        rb.AddTorque(rb.angularVelocity * (rotationDamping * //Direct multiplier
                    rb.mass * //Always works as if the ship was same mass
                    GetBrakeLevel()));

        // During discharge only sideways motion is damped, so speed along travelDirection is kept.
        if (discharging)
            rb.AddForce(rb.velocity * 
                (((1 - Mathf.Abs(Vector3.Dot(rb.velocity.normalized, travelDirection))) *//Works best when we are deflecting our velocity
                rb.mass * //Always works as if the ship was same mass
                velocityDamping * //Direct multiplier
                GetBrakeLevel())));
        else
            rb.AddForce(rb.velocity * 
                 (rb.mass * //Always works as if the ship was same mass
                 velocityDamping * //Direct multiplier
                 GetBrakeLevel()));
    }
}
