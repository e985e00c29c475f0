/*
 * Simulates one reusable shell from launch to impact. fire (local, hasAuthority true) or NetFire
 * (replica, hasAuthority false) resets per-shot state and aims from c's spawn point. Each
 * FixedUpdate then sums drop, SpeedAdjust, optional wobble and guidance, and forward speed into
 * moveForce, moves the shell and, with authority, casts ahead for a hit. Explode collects struck
 * parts and players in HandleDamage and reports damage and detonation through client commands or
 * server RPCs, chosen by c.shipMan.isClient. Detonate shows the effects and deactivates the object
 * until it is fired again.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Networking;
public class projectile : MonoBehaviour {
    public float lifeTime;
    public ushort index = 0;
    [System.NonSerialized] public ushort shipWideId;
    [System.NonSerialized] public int damageDealt = 1;
    [SerializeField] private int damagesPerShot = 1;
    [SerializeField] protected int damage;
    [SerializeField] protected int armorPenetration;
    [SerializeField] private float blastRadius;
    [SerializeField] private float blastPenetration;
    [SerializeField] private bool airburst;
    [SerializeField] private float airburstRadius;
    [SerializeField] private float airburstPrimeTime;
    [SerializeField] private float airburstFuseTime;
    /// <summary>
    /// Latches the airburst so the sphere cast arms the fuse only once per shot; fire and NetFire
    /// clear it.
    /// </summary>
    private bool bursted = false;
    public float speed;
    public float drop = 5;
    /// <summary>
    /// Blast damage and the full-size puff need timeAlive above this value. The default of -1 is
    /// already passed at timeAlive 0, so blasts work from the first step.
    /// </summary>
    [SerializeField] private float blastPrimeTime = -1;
    /// <summary>
    /// Per-axis scale of the blast box. OverlapBox gets blastRadius * blastShape as half extents,
    /// so radius 4 with shape (1, 1, 2) covers an 8 by 8 by 16 box.
    /// </summary>
    [SerializeField] private Vector3 blastShape = Vector3.one;
    [SerializeField] private bool blastOcclussion = true;
    [SerializeField] private bool rocketThrust = false;
    [SerializeField] private bool wobble = false;
    [SerializeField] private bool guided = false;
    public fixedCannon c;
    public ProjectileExplosion hitPuff;
    [SerializeField] private ParticleSystem trailPS;
    private float nextEmitAt;
    [SerializeField] private float distanceBetweenEmits = 10;
    [SerializeField] private Vector3 trailStartPosition = Vector3.zero;
    private float defaultPitch = 1;
    /// <summary>
    /// Squared distance, compared with SqrMagnitude so no square root is needed; Start replaces it
    /// with audSrc.maxDistance squared.
    /// </summary>
    private float maxAudioRange = 150 * 150;
    protected bool simulateProjectile = true;
    [SerializeField] protected AnimationCurve damageFalloff;
    [SerializeField] public LocalTrailRenderer tr;
    [SerializeField] private bool lookInMovementDirection = true;
    [SerializeField] private AudioSource audSrc;
    /// <summary>
    /// Layer mask for the blast overlap and occlusion linecasts, and the default for
    /// targettingMask.
    /// </summary>
    private const int blastMask = 1074399489;
    protected int targettingMask = blastMask;
    public float tempBloom = 1;
    private float seaLevel = 30;
    public Vector3 pointOfImpact;
    public RaycastHit predict;
    Ray predictRay;
    public Vector3 moveForce;
    [SerializeField] private float raycastAdvance;
    public float timeAlive;
    public Animation a;
    [SerializeField] private float wobbleMagnitude = 1;
    [SerializeField] private float wobbleSpeed = 1;
    [SerializeField] private bool explodeOnExpire = false;
    [SerializeField] private float guidancePower = 1;
    [SerializeField] private float maxGuidance = 1;
    [SerializeField] private ParticleSystem splash;
    /// <summary>
    /// Set when a step would cross sea level, so the splash plays at most once per shot.
    /// </summary>
    private bool submerged;
    public bool canIncreaseGriefScore = true;
    private
    bool increaseGriefScore = false;
    public float playerDamageMultiplier = 1;

    /// <summary>
    /// True while damageDealt is below damagesPerShot; fire and NetFire zero damageDealt at launch.
    /// </summary>
    public bool SafeToDealDamage() {
        return damageDealt < damagesPerShot;
    }

    public int gDamage => damage;
    public int gArmorPenetration => armorPenetration;

    /// <summary>
    /// Without an active network client, the hit, splash and trail renderer objects are destroyed.
    /// trailPS is always unparented so it neither moves nor deactivates with the shell.
    /// </summary>
    protected virtual void Awake() {
        if (!NetworkClient.active) {
            if (hitPuff)
                Destroy(hitPuff.gameObject);
            if (splash)
                Destroy(splash.gameObject);
            if (CellManager.cellManager)
                simulateProjectile = false;
            if (tr)
                Destroy(tr.gameObject);
        }
        if (trailPS) trailPS.transform.parent = null;
    }

    /// <summary>
    /// Effects are unparented so they stay active and in place after Detonate deactivates the
    /// shell. On AI ships, a cannon with c.slaveMode gets 30 units more range and the ship's
    /// dmgBuff; with c.slaveMode, c.preventGriefing decides canIncreaseGriefScore.
    /// </summary>
    protected virtual void Start() {
        if (splash) {
            splash.transform.parent = null;
            splash.transform.forward = Vector3.up;
            splash.transform.Rotate(0, 0, Random.value * 360);
        }

        if (hitPuff) {
            hitPuff.transform.parent = null;
            hitPuff.gameObject.SetActive(false);
        }

        if (audSrc) {
            audSrc.transform.parent = null;
            audSrc.gameObject.SetActive(true);
            maxAudioRange = audSrc.maxDistance * audSrc.maxDistance;
            defaultPitch = audSrc.pitch;
        }

        if (c.slaveMode && c.shipMan.isAI) {
            NerfForAI(30);
            Buff(c.shipMan.dmgBuff);
        }

        if (c.slaveMode) {
            canIncreaseGriefScore = c.preventGriefing;
        }
    }

    /// <summary>
    /// Squared distance of 3000 units within which fire and NetFire enable the trail renderer.
    /// </summary>
    private readonly float maxTrailPlayRange = 3000 * 3000;

    Vector3 fullSizeBlast = Vector3.one;
    Vector3 smallSizeBlast = new Vector3(.25f, .25f, .25f);
    /// <summary>
    /// Only the copy with authority casts for hits, explodes on expiry and deals damage; NetFire
    /// replicas only fly and show effects.
    /// </summary>
    [System.NonSerialized] public bool hasAuthority;

    /// <summary>
    /// Perlin offsets drawn in ExtraFire, so each shot wobbles differently.
    /// </summary>
    float wobbleXSeed;
    float wobbleYSeed;
    public virtual void FixedUpdate() {
        timeAlive += Time.fixedDeltaTime;
        // Flight lasts until lifeTime or the airburst fuse runs out. fire sets the fuse to
        // float.MaxValue, so only an armed airburst shortens it.
        if (timeAlive < lifeTime && timeAlive < airburstFuseTime) {//if it should attempt to and can simulate flight
            moveForce = Vector3.zero;
            moveForce += Turn();
            moveForce += SpeedAdjust();

            //optional flight effects
            if (wobble) {
                moveForce += GetWobble();
            }
            if (guided) {
                moveForce += GetGuidance();
            }
            if (rocketThrust) {
                moveForce += transform.forward * speed;
            }
            else {
                moveForce += firingDirection * speed;
            }

            // Near-zero vectors have no usable direction, so the current heading is kept.
            if (moveForce.sqrMagnitude > 0.001f && lookInMovementDirection) {
                transform.forward = moveForce;
            }
            // TryToHit may run Explode and Detonate in this very step; the !detonated check below
            // then keeps the shell at the impact point instead of moving it on.
            if (hasAuthority) {
                TryToHit();
            }

            if (!submerged) {
                Vector3 p = transform.position;
                seaLevel = GMData.GMDataScript.GetSeaLevel(p);
                if ((p.y + (moveForce.y * Time.fixedDeltaTime)) < seaLevel) {
                    submerged = true;
                    if (splash) {
                        // Places the splash where this step's path meets sea level. The fraction
                        // is the height left to sea level over the step's vertical move: y 31, sea
                        // level 30 and a step of -4 give 0.25 of the way along.
                        splash.transform.position = transform.position + moveForce * Time.fixedDeltaTime * ((seaLevel - transform.position.y) / (moveForce.y * Time.fixedDeltaTime));
                        splash.Play();
                    }
                }
            }

            if (!detonated) {
                transform.Translate(moveForce * Time.fixedDeltaTime, Space.World);
            }
            if (tr) {
                tr.UpdateTrail();
            }
            if (trailPS) {
                // The position is converted into trailPS space because it was unparented. The next
                // emit follows after distanceBetweenEmits of travel, e.g. 10 / speed 200 = 0.05 s.
                if (timeAlive > nextEmitAt) {
                    particleParams.position = trailPS.transform.InverseTransformPoint(transform.localPosition);
                    trailPS.Emit(particleParams, 1);
                    nextEmitAt = timeAlive + distanceBetweenEmits / speed;
                }
            }
        }
        else {
            // With explodeOnExpire, the authority copy explodes with no collider, so only the
            // blast can deal damage. Otherwise Detonate runs, which shows no puff once timeAlive
            // has reached lifeTime.
            if (explodeOnExpire) {
                if (hasAuthority) {
                    Explode(null, transform.position);
                }
            }
            else {
                Detonate();
            }
        }
    }

    Vector3 GetWobble() {
        // PerlinNoise gives values near 0 to 1, so subtracting 0.5 yields roughly
        // ±wobbleMagnitude/2 along up and right, with time scaled by wobbleSpeed on a different
        // axis for each.
        return transform.up * ((Mathf.PerlinNoise((timeAlive * wobbleSpeed), wobbleYSeed) - .5f) * wobbleMagnitude) + transform.right * ((Mathf.PerlinNoise(wobbleXSeed, (timeAlive * wobbleSpeed)) - .5f) * wobbleMagnitude);
    }

    /// <summary>
    /// Aims at the point on the line from c's barrel along -projSpawnPosition.forward that is level
    /// with the shell plus 10 units. The part of that direction along the shell's forward is
    /// removed, leaving sideways force only, which is then scaled and clamped to maxGuidance.
    /// </summary>
    Vector3 GetGuidance() {
        Vector3 position = transform.position;
        
        Transform cannonTransform = c.transform;
        Vector3 barrelPos = cannonTransform.position;
        Vector3 dam = position - barrelPos;
        Vector3 d = -c.projSpawnPosition.forward;
        d = barrelPos + Vector3.Project(dam, d) + d * 10;
        d = d - position;
        d = d.normalized;
        d = d - Vector3.Project(d, transform.forward);

        if (c.captainAimableFirepower) {
            // A lower accuracyMultiplier strengthens guidance, floored at 0.75: 0.5 gives
            // guidancePower / 0.75, and 2 gives half of it.
            d *= guidancePower / Mathf.Max(.75f, c.shipMan.accuracyMultiplier);
        }
        else {
            d *= guidancePower;
        }

        d = Vector3.ClampMagnitude(d, maxGuidance);
        return d;
    }


    public void NerfForAI(float rangeBonus) {
        // Adds the time needed to cover rangeBonus at speed, e.g. 30 / 150 = 0.2 s more lifeTime.
        lifeTime += rangeBonus / speed;
    }

    public void Buff(float amount) {
        // Truncates to int: damage 7 with amount 1.5 becomes 10.
        damage = (int)(damage * amount);
    }

    public virtual void TryToHit() {
        predictRay.direction = moveForce.normalized;
        predictRay.origin = transform.position + transform.forward * raycastAdvance;
        if (airburst && !bursted && timeAlive > airburstPrimeTime) {
            // The cast starts raycastAdvance ahead and is 10% longer than this step's travel, so
            // consecutive casts overlap slightly.
            if (Physics.SphereCast(predictRay, airburstRadius, out predict, moveForce.magnitude * Time.fixedDeltaTime * 1.1f, targettingMask)) {
                bursted = true;
                // The airburst only arms a fuse for the time needed to travel half of blastRadius;
                // the raycast below can still explode the shell this step.
                airburstFuseTime = timeAlive + blastRadius / speed / 2;
            }
        }
        if (Physics.Raycast(predictRay, out predict, moveForce.magnitude * Time.fixedDeltaTime * 1.1f, targettingMask)) {
            Explode(predict.collider, predict.point);
        }
    }

    public virtual Vector3 SpeedAdjust() {
        return Vector3.zero;
    }

    Vector3 accumulatedDropVelocity = Vector3.zero;

    public virtual Vector3 Turn() {
        // drop is a downward acceleration. With drop 5, the velocity reaches 5 units/s downward
        // after one second; fire and NetFire reset it.
        accumulatedDropVelocity += drop * Time.fixedDeltaTime * Vector3.down;
        return accumulatedDropVelocity;
    }

    Vector3 firingDirection;
    ParticleSystem.EmitParams particleParams = new ParticleSystem.EmitParams();
    public void fire() {
        // Resets all per-shot state so a deactivated shell can be fired again.
        hasAuthority = true;
        submerged = false;
        damageDealt = 0;
        ExtraFire();
        detonated = false;

        gameObject.SetActive(true);
        timeAlive = 0;
        airburstFuseTime = float.MaxValue;
        accumulatedDropVelocity = Vector3.zero;
        bursted = false;
        if (a) {
            a.Play();
        }
        transform.position = c.projSpawnPosition.position;
        // Spread grows with c.temp: temp 60, tempBloom 1 and baseAccuracy 30 give (60 + 30) / 300
        // = 0.3.
        float bloom = (c.temp * tempBloom + c.baseAccuracy) / 300;
        if (c.captainAimableFirepower) {
            bloom *= c.shipMan.accuracyMultiplier;
        }
        // The randomCV2 offset is scaled, turned into barrel space and added to the reversed
        // barrel forward. firingDirection keeps this value for every later step when rocketThrust
        // is off.
        transform.forward = firingDirection = -c.barrel.transform.forward + c.barrel.transform.TransformDirection(c.randomCV2() * bloom);
        if (tr) {
            // Trails are drawn only within maxTrailPlayRange of the local camera; ResetTrail
            // starts them fresh at the new spot.
            float p = Vector3.SqrMagnitude(transform.position - playercontrol.localPC.cam.transform.position);
            if (p < maxTrailPlayRange) {
                tr.enabled = true;
                tr.lr.enabled = true;
                tr.ResetTrail();
            }
            else {
                tr.enabled = false;
                tr.lr.enabled = false;
            }
        }
        if (trailPS) {
            trailPS.transform.localPosition = transform.localPosition;
            particleParams.position = trailPS.transform.InverseTransformPoint(transform.localPosition);
            trailPS.Emit(particleParams, 1);
            // timeAlive was just zeroed, so the next emit is one spacing's travel time from now.
            nextEmitAt = distanceBetweenEmits / speed;
        }
    }



    public void NetFire() {
        hasAuthority = false;
        damageDealt = 0;
        submerged = false;
        ExtraFire();
        detonated = false;
        gameObject.SetActive(true);
        timeAlive = 0;
        airburstFuseTime = float.MaxValue;
        accumulatedDropVelocity = Vector3.zero;
        bursted = false;

        // The spawn point is taken into the ship's local space from its current transform and
        // placed with the syncPos netRotation and netPosition; the barrel direction is rotated the
        // same way.
        syncPos craftSP = c.shipMan.GetComponent<syncPos>();
        transform.position = craftSP.netRotation * craftSP.transform.InverseTransformPoint(c.projSpawnPosition.position) + craftSP.netPosition;
        transform.forward = firingDirection = craftSP.netRotation * Quaternion.Inverse(craftSP.transform.rotation) * -c.barrel.transform.forward + c.barrel.transform.TransformDirection(c.randomCV2()) / 300 * (c.temp * tempBloom + c.baseAccuracy);
        if (tr) {
            float p = Vector3.SqrMagnitude(transform.position - playercontrol.localPC.cam.transform.position);
            if (p < maxTrailPlayRange) {
                tr.enabled = true;
                tr.lr.enabled = true;
                tr.ResetTrail();
            }
            else {
                tr.enabled = false;
                tr.lr.enabled = false;
            }
        }
        if (trailPS) {
            trailPS.transform.localPosition = transform.localPosition;
            particleParams.position = trailPS.transform.InverseTransformPoint(transform.localPosition);
            trailPS.Emit(particleParams, 1);
            nextEmitAt = distanceBetweenEmits / speed;
        }
    }

    public virtual void ExtraFire() {
        // Hook that fire and NetFire call before activation; the base version draws wobble seeds
        // from c.RandomFloat.
        if (wobble) {
            wobbleXSeed = c.RandomFloat() * 100;
            wobbleYSeed = c.RandomFloat() * 100;
        }
    }

    public void CleanUp() {
        // Staggered timers destroy the audio after 8 s, the puff after 9 s and the shell after 10
        // s; the shell's OnDestroy also destroys any effects still left.
        Destroy(gameObject, 10);
        if (hitPuff) {
            Destroy(hitPuff.gameObject, 9);
        }
        if (audSrc) {
            Destroy(audSrc.gameObject, 8);
        }
    }

    public virtual bool ShouldIncreaseGriefScore() => canIncreaseGriefScore;
    public void Explode(Collider hitCollider, Vector3 hitPoint) {
        // Backs off 0.25 units along forward from the hit point; this spot is the blast centre and
        // the effect position.
        pointOfImpact = hitPoint - transform.forward * 0.25f;
        transform.position = pointOfImpact;
        // Without c there is no ship to report to, so only the effects play.
        if (c == null) {
            Detonate();
            return;
        }

        shipPart callTargetPart = HandleDamage(hitCollider);
        if (callTargetPart) {
            if (CrosshairManager.crosshair != null && !c.shipMan.isAI) {
                CrosshairManager.crosshair.HitMarker();
            }
            HandleDetonation(callTargetPart);
        }
        else {
            HandleDetonation(null);
        }
    }

    /// <summary>
    /// Only the authority copy collects targets; others return null. A direct hit and the blast
    /// feed one HashSet, so a part struck both ways is sent once, and the first element is
    /// returned.
    /// </summary>
    public shipPart HandleDamage(Component hitCollider) {
        bool partHasBeenFound = false;
        shipPart returnTarget = null;

        increaseGriefScore = ShouldIncreaseGriefScore();

        if (hasAuthority) {
            HashSet<shipPart> hitParts = new HashSet<shipPart>();

            if (hitCollider) {
                shipPart rSP = damageManager.GetRootPart(hitCollider);
                if (rSP) {
                    hitParts.Add(rSP);
                    partHasBeenFound = true;
                    // Hitting a part on c.sp's own team makes an AI master pause its fire.
                    if (c.slaveMode && c.master.isAI && rSP.sm.team == c.sp.sm.team) {
                        c.master.activeAIModule.PauseFire();
                    }
                }

                if (!partHasBeenFound) {//try player damage upon not hitting a part
                    playerHP p = hitCollider.transform.root.GetComponent<playerHP>();
                    if (p != null) {
                        // Reads the falloff curve at the fraction of lifeTime elapsed: timeAlive 1
                        // of lifeTime 4 reads it at 0.25, then multiplies by damage and
                        // playerDamageMultiplier.
                        float damage = damageFalloff.Evaluate(timeAlive / lifeTime) * this.damage * playerDamageMultiplier;

                        if (c.shipMan.isClient) {
                            if (c.shipMan.isAI) {
                                playercontrol.localPC.cmds.auxiliaryCommands.CallCmdSendPlayerDamage((int)damage, p.gameObject);
                            }
                            else {
                                CrosshairManager.crosshair.PlayerHitMarker();
                                playercontrol.localPC.cmds.CallCmdSendPlayerDamage((int)damage, p.gameObject);
                                // Checked before hp is lowered, so it counts the shot that brings
                                // an enemy player to zero or below.
                                if (p.hp - damage <= 0 && !(p.team == playercontrol.localPC.hpModule.team)) {
                                    if (doPlayersKilled) {
                                        QuestManager.qm.AdvanceChallenge(playersKilledChallenge);
                                    }
                                }
                            }
                            p.hp -= (int)damage;
                        }
                        else {
                            p.hp -= (int)damage;
                            commands.cmds.CallRpcServerDamagePlayer((int)damage, p.gameObject);
                        }
                    }
                }
            }
            if (blastRadius > 0 && timeAlive > blastPrimeTime) {
                // The box is centred blastPenetration ahead of impact and rotated with the shell.
                // Parts on the shell's own GameObject are skipped, and with blastOcclussion each
                // part must pass IsInExplosionFast.
                Collider [] aoeColl = Physics.OverlapBox(pointOfImpact + transform.forward * blastPenetration, blastRadius * blastShape, transform.rotation, blastMask);
                for (int i = 0; i < aoeColl.Length; i++) {
                    shipPart v = damageManager.GetRootPart(aoeColl [i]);
                    if (v && v.gameObject != gameObject) {
                        if (!blastOcclussion || IsInExplosionFast(pointOfImpact, aoeColl [i])) {
                            hitParts.Add(v);
                            partHasBeenFound = true;
                        }
                    }
                }
            }
            if (partHasBeenFound) {
                returnTarget = hitParts.First();
                HandleDamagePartTargets(hitParts);
            }
        }
        return returnTarget;
    }

    /// <summary>
    /// Detonates locally, then sends the position. For a non-standalone part it is relative to that
    /// ship's GameObject, so the puff follows it; otherwise plain local coordinates are sent, with
    /// c.sp's ship, partNum and index.
    /// </summary>
    protected void HandleDetonation(shipPart part) {
        GameObject callTarget = null;
        if (part) {
            callTarget = part.standalone ? null : part.sm.gameObject;
        }

        Detonate(callTarget);

        Vector3 lP = callTarget ? callTarget.transform.InverseTransformPoint(transform.localPosition) : transform.localPosition;
        if (c.shipMan.isClient) {
            playercontrol.localPC.cmds.CallCmdDetonateCannonShot(c.sp.sm.gameObject, c.sp.partNum, lP, index, callTarget);
        }
        else {
            commands.cmds.CallRpcDetonateCannonShot(c.sp.sm.gameObject, c.sp.partNum, lP, index, callTarget);
        }
    }

    #region advanced blast precision
    /// <summary>
    /// Treats the collider as exposed when any corner returned by damageManager.FindBoundCorners
    /// has a clear line from the centre.
    /// </summary>
    private bool IsInExplosion(Vector3 aoeCenter, Collider c) {
        Vector3 [] spots = damageManager.FindBoundCorners(c.bounds);
        Vector3 testPos;
        for (int i = 0; i < spots.Length; i++) {
            testPos = spots [i];
            if (!Physics.Linecast(aoeCenter, testPos, out RaycastHit h, blastMask)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Exposed if the line to the closest point, or failing that to the bounds centre, is clear or
    /// first hits this collider; anything else in the way blocks the blast.
    /// </summary>
    private bool IsInExplosionFast(Vector3 aoeCenter, Collider c) {
        if (Physics.Linecast(aoeCenter, c.ClosestPoint(aoeCenter), out RaycastHit h, blastMask)) {
            if (h.collider == c) {
                return true;
            }
        }
        else {
            return true;
        }

        if (Physics.Linecast(aoeCenter, c.bounds.center, out RaycastHit h1, blastMask)) {
            if (h1.collider == c) {
                return true;
            }
        }
        else {
            return true;
        }
        return false;
    }
    #endregion
    public int GetDamage() {
        // Falloff curve at timeAlive / lifeTime times damage, truncated: a curve value of 0.5 with
        // damage 40 gives 20.
        return (int)(damageFalloff.Evaluate(timeAlive / lifeTime) * damage);
    }

    #region Advanced Multihit
    /// <summary>
    /// Sends one message per ship, since reportedManager.Add is false for a ship already handled.
    /// Parts A1 and A2 on ship A plus B1 on ship B make two calls, one with A's two part numbers.
    /// The server path passes falloff damage, armorPenetration and c's team.
    /// </summary>
    public virtual void HandleDamagePartTargets(HashSet<shipPart> selectTargets) {
        shipManager sm;
        int damage = GetDamage();
        HashSet<shipManager> reportedManager = new HashSet<shipManager>();
        foreach (var rSP in selectTargets) {
            sm = rSP.sm;
            if (reportedManager.Add(rSP.sm)) {
                var relativeParts = selectTargets.Where(part => part.sm == sm);
                int [] relPartIndexes = new int [relativeParts.Count()];
                int ind = 0;
                foreach (var rP in relativeParts) {
                    relPartIndexes [ind] = rP.partNum;
                    ind++;
                }

                if (c.shipMan.isClient) {
                    if (c.shipMan.isAI) {
                        playercontrol.localPC.cmds.auxiliaryCommands.DamagePartsWithProjectile(sm.gameObject, relPartIndexes, this);
                    }
                    else {
                        playercontrol.localPC.cmds.DamagePartsWithProjectile(sm.gameObject, relPartIndexes, this);
                    }
                }
                else {
                    commands.cmds.DamageManyParts(sm.gameObject, relPartIndexes, damage, armorPenetration, c.shipMan.team);
                }
            }
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
    }
    #endregion
    /// <summary>
    /// Effects were unparented in Awake and Start and do not die with the shell, so they are
    /// destroyed here before the references are cleared.
    /// </summary>
    protected virtual void OnDestroy() {//this has to be here so that hitpuff doesn't trigger an error when it calls back.
        if (hitPuff)
            Destroy(hitPuff.gameObject);
        if (tr)
            Destroy(tr.gameObject);
        if (audSrc)
            Destroy(audSrc.gameObject);
        if (splash)
            Destroy(splash.gameObject);
        if (trailPS)
            Destroy(trailPS.gameObject);

        hitPuff = null;
        tr = null;
        audSrc = null;
        splash = null;
        trailPS = null;
        c = null;
        onDamageDealt = null;
        predict = new RaycastHit();
    }

    public bool detonated;

    public void Detonate(GameObject onTarget = null) {
        // detonated makes repeat calls do nothing until fire or NetFire clears it.
        if (!detonated) {
            detonated = true;
            // Non-client copies skip effects and sound; they only deactivate. A shell whose cannon
            // is gone still plays them.
            if (c != null && !c.shipMan.isClient) {
                gameObject.SetActive(false);
                return;
            }
            // The puff and sound play for hits and for explodeOnExpire; a plain expiry at lifeTime
            // shows neither.
            if (hitPuff && (timeAlive < lifeTime || explodeOnExpire)) {
                if (timeAlive > blastPrimeTime) {
                    hitPuff.transform.localScale = fullSizeBlast;
                }
                else {
                    hitPuff.transform.localScale = smallSizeBlast;
                }
                hitPuff.transform.localRotation = transform.localRotation;
                hitPuff.Detonate(transform.localPosition, transform.localRotation, onTarget ? onTarget.transform : null);
                audSrc.transform.position = transform.position;
                // Sound plays only within audSrc range of the local player, with pitch varied by
                // up to 0.2 either way.
                if (Vector3.SqrMagnitude(audSrc.transform.position - playercontrol.localPC.transform.position) < maxAudioRange) {
                    audSrc.pitch = defaultPitch + Random.Range(-0.2f, 0.2f);
                    audSrc.Play();
                }
            }

            ExtraDetonate();

            gameObject.SetActive(false);
            // Emits a final trail particle when more than a third of the spacing remains before
            // the next scheduled emit: 0.04 s left at speed 200 is 8 units, which is over 10 / 3.
            if (trailPS && (nextEmitAt - timeAlive) * speed > distanceBetweenEmits / 3) {
                particleParams.position = trailPS.transform.InverseTransformPoint(transform.localPosition);
                trailPS.Emit(particleParams, 1);
            }
        }
    }

    #region Quest Stuff
    public DamageDealtEvent onDamageDealt;
    public delegate void DamageDealtEvent(shipPart part, int damage);

    /// <summary>
    /// Each do flag enables its matching challenge in AdvanceChallenges; doPlayersKilled is checked
    /// in HandleDamage instead.
    /// </summary>
    [SerializeField] private bool doPartsDestroyed;
    [SerializeField] private QuestManager.Challenge partsDestroyedChallenge = QuestManager.Challenge.none;
    [SerializeField] private bool doEnginesDestroyed;
    [SerializeField] private QuestManager.Challenge enginesDestroyedChallenge = QuestManager.Challenge.none;
    [SerializeField] private bool doWeaponsDestroyed;
    [SerializeField] private QuestManager.Challenge weaponsDestroyedChallenge = QuestManager.Challenge.none;
    [SerializeField] private bool doTurretsDestroyed;
    [SerializeField] private QuestManager.Challenge turretsDestroyedChallenge = QuestManager.Challenge.none;
    [SerializeField] private bool doPropsDestroyed;
    [SerializeField] private QuestManager.Challenge propsDestroyedChallenge = QuestManager.Challenge.none;
    [SerializeField] private bool doRuddersDestroyed;
    [SerializeField] private QuestManager.Challenge ruddersDestroyedChallenge = QuestManager.Challenge.none;
    [SerializeField] private bool doBalloonsDestroyed;
    [SerializeField] private QuestManager.Challenge balloonsDestroyedChallenge = QuestManager.Challenge.none;
    [SerializeField] private bool doPlayersKilled;
    [SerializeField] private QuestManager.Challenge playersKilledChallenge = QuestManager.Challenge.none;
    [SerializeField] public bool doHits;
    [SerializeField] public QuestManager.Challenge hitsChallenge = QuestManager.Challenge.none;
    /// <summary>
    /// Acts only on destruction. reverseEngineeringChallenge advances whatever the flags are, and
    /// each flagged category is tested on its own, so a part in several categories advances several
    /// challenges.
    /// </summary>
    public virtual void AdvanceChallenges(shipPart sp, bool destroyed) {
        if (destroyed) {
            if (sp.reverseEngineeringChallenge != QuestManager.Challenge.none) {
                QuestManager.qm.AdvanceChallenge(sp.reverseEngineeringChallenge);
            }
            if (doPartsDestroyed) {
                QuestManager.qm.AdvanceChallenge(partsDestroyedChallenge);
            }
            if (doEnginesDestroyed && sp.partTypes.Contains(BuildPart.PartCategories.Engine)) {
                QuestManager.qm.AdvanceChallenge(enginesDestroyedChallenge);
            }
            if (doWeaponsDestroyed && sp.partTypes.Contains(BuildPart.PartCategories.Weapon)) {
                QuestManager.qm.AdvanceChallenge(weaponsDestroyedChallenge);
            }
            if (doTurretsDestroyed && sp.partTypes.Contains(BuildPart.PartCategories.Turret)) {
                QuestManager.qm.AdvanceChallenge(turretsDestroyedChallenge);
            }
            if (doPropsDestroyed && sp.partTypes.Contains(BuildPart.PartCategories.Propulsion)) {
                QuestManager.qm.AdvanceChallenge(propsDestroyedChallenge);
            }
            if (doRuddersDestroyed && sp.partTypes.Contains(BuildPart.PartCategories.Rudder)) {
                QuestManager.qm.AdvanceChallenge(ruddersDestroyedChallenge);
            }
            if (doBalloonsDestroyed && sp.partTypes.Contains(BuildPart.PartCategories.Lift)) {
                QuestManager.qm.AdvanceChallenge(balloonsDestroyedChallenge);
            }
        }
    }
    #endregion
    /// <summary>
    /// Empty hook that Detonate calls just before deactivation, except on non-client copies, which
    /// return early.
    /// </summary>
    public virtual void ExtraDetonate() { }
}
