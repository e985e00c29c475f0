/*
 * Flies one drone of a swarm around the swarm's target. Each frame it computes an offset from its
 * movement style and steers its transform toward the target's position plus that offset. It also
 * turns to face the target or the chosen ship part. Only the authoritative client fires timed
 * raycast beams, checks for obstacles and detonates the drone when the target is lost or out of
 * range. The owning DroneSwarm supplies target and subTarget through ds, and starts each life by
 * calling DeployOnTarget or SyncDeploy. The shipPart events on sp wire in disabling, state sync
 * and the ship manager lookup.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Drone : MonoBehaviour
{
    [SerializeField]
    public float timeBetweenAttacks = 5f;
    /// <summary>
    /// Offset from the target, not a world position. movementDirection is computed as
    /// desiredPosition minus position, so adding it in ManageMovement moves position straight to
    /// the new desired offset each frame; only PositionDrone smooths the motion.
    /// </summary>
    public Vector3 position = Vector3.zero;
    /// <summary>
    /// Offset captured at deployment. The circling styles rotate it about an axis by matchTime *
    /// rotationSpeed degrees, so its length sets the orbit radius.
    /// </summary>
    private Vector3 startPosition = Vector3.zero;
    private Vector3 desiredPosition = Vector3.zero;
    [SerializeField]
    private float rotationSpeed = 20f;
    [SerializeField]
    private float lookRotationSpeed = 10f;
    [SerializeField]
    private float translationSpeed = 20f;
    [SerializeField]
    private float bobFrequencyMin = 0.25f;
    [SerializeField]
    private float bobFrequencyMax = 0.5f;
    [SerializeField]
    private float bobAmplitudeMin = 2f;
    [SerializeField]
    private float bobAmplitudeMax = 4f;
    /// <summary>
    /// For this many seconds of timeAlive, PositionDrone blends the steering from deployDirection
    /// toward the target. SyncDeploy sets timeAlive to this value so that phase is skipped.
    /// </summary>
    private float moveStraightTime = 1f;
    [SerializeField]
    private float detonationRadius = 1f;
    [SerializeField]
    private float armingTime = 0.25f;
    /// <summary>
    /// Compared with the squared distance to the drone's own ship. 360000 is 600 squared, so a
    /// drone farther than 600 units away is detonated.
    /// </summary>
    private float maxRangeSquared = 360000f;
    /// <summary>
    /// The obstacle sphere cast runs on one in every ten physics steps, counted by checkTimer.
    /// </summary>
    private uint checkFrequency = 10;
    private int checkLayer = (1 << 0) | (1 << 8) | (1 << 11);


    private Vector3 lastCheckedPosition = Vector3.zero;

    /// <summary>
    /// Raised on every deployment, and Detonate stores it in lastEndedLife, so repeated Detonate
    /// calls within one life do nothing. It starts at 1 against 0 so a Detonate before the first
    /// deploy still runs.
    /// </summary>
    private uint currentLife = 1;

    /// <summary>
    /// Squared distance, 1600 units, from the local player within which detonation particles are
    /// spawned.
    /// </summary>
    private float maxEffectRange = 1600f * 1600f;


    [SerializeField]
    private bool laserBeam = true;
    [SerializeField]
    private float attackRange = 30f;
    [SerializeField]
    private int attackDamage = 50;
    [SerializeField]
    private int attackPentration = 10;
    private int attackLayer = (1 << 0) | (1 << 8) | (1 << 11) | (1 << 17) | (1 << 19) | (1 << 30);

    [SerializeField]
    private bool explodeOnCollision = true;

    /// <summary>
    /// Rotation from the previous frame, used as the Lerp start so facing eases toward LookAt at
    /// lookRotationSpeed instead of snapping.
    /// </summary>
    private Quaternion lastRotation = Quaternion.identity;
    public enum DroneMovementStyle
    {
        circle,
        charge,
        circleAbove,
        circleAndDive
    }
    [SerializeField]
    private DroneMovementStyle droneMovementStyle;

    /// <summary>
    /// Unit vector passed in at deployment. It is the orbit axis for circle and circleAndDive, and
    /// its x sign picks the spin direction for circleAbove. Its x and y sizes pick Bob's frequency
    /// and amplitude, and Reverse negates it.
    /// </summary>
    public Vector3 normal = Vector3.forward;

    private Vector3 movementDirection = Vector3.zero;

    [SerializeField]
    private bool bob = false;

    [SerializeField]
    private bool followSubtarget;

    private Vector3 deployDirection = Vector3.forward;

    GameObject target
    {
        get
        {
            return ds.target;
        }
    }
    shipPart subTarget
    {
        get
        {
            return ds.subTarget;
        }
    }

    private bool localPlayerHasAuthority;
    private Ray r;

    public DroneSwarm ds;
    public shipManager sm;
    public int index;

    private uint checkTimer = 0;
    /// <summary>
    /// Movement summed since the last box overlap test; that test runs only once this sum exceeds
    /// detonationRadius.
    /// </summary>
    private float distanceTraveled = 0f;

    [SerializeField]
    private Vector3 detonationBounds = new Vector3(1f, 1f, 1f);

    private uint lastEndedLife = 0;
    [SerializeField]
    private bool explodeOnDeath;

    [SerializeField]
    private ParticleSystem firingPS;

    [SerializeField]
    private Transform firingPoint;

    [SerializeField]
    private Transform beamTransform;
    [SerializeField]
    private Transform hitPS;

    [SerializeField]
    private GameObject detonationPS;
    [SerializeField]
    private AudioSource firingAudioSource;

    [SerializeField]
    private bool canSwim;

    public shipPart sp;

    private float timeAlive = 0f;

    /// <summary>
    /// Counts up toward timeBetweenAttacks. DeployOnTarget sets it to -5, so with the default
    /// interval of 5 the first shot comes about 10 seconds after launch.
    /// </summary>
    public float attackTimer = 0f;

    private GameObject lastExplosion;
    /// <summary>
    /// timeAlive at the last Explode call; Explode is skipped within 0.15 seconds of it.
    /// </summary>
    private float lastExplosionTime = 0f;

    [SerializeField]
    private bool canReverse;
    /// <summary>
    /// Consecutive obstacle hits; a clear check resets it to zero.
    /// </summary>
    private int recentReverses = 0;

    /// <summary>
    /// sm is filled only when sp raises initialize, which calls GetShipManager.
    /// </summary>
    void Awake()
    {
        sp.disablePart += DisableEffects;
        sp.syncState += SyncState;
        sp.initialize += GetShipManager;
    }
    void GetShipManager()
    {
        sm = sp.sm;
    }
    /// <summary>
    /// Unparents the drone and its firing particles so both move in world space, apart from the
    /// ship. Because of this, OnDestroy has to destroy the particle object itself.
    /// </summary>
    private void Start()
    {
        if (firingPS)
        {
            firingPS.transform.parent = null;
        }
        transform.parent = null;
    }
    // Update is called once per frame
    void Update()
    {
        // Only the authoritative client runs offense, range checks, collision checks and
        // detonation. Every instance runs movement.
        localPlayerHasAuthority = sm.HasAuthority() && sm.isClient;
        if (target)
        {
            timeAlive += GMData.GMDataScript.matchTimeDelta;
            if (localPlayerHasAuthority)
            {
                if (!ds.IsTargetStillValid())
                {
                    Detonate();
                }
                else
                {
                    if (sm.isClient)
                    {
                        ManageOffense();
                    }
                }

                // Range is measured to the drone's own ship, not to the target.
                if ((transform.localPosition - sm.transform.localPosition).sqrMagnitude > maxRangeSquared)
                {
                    Detonate();
                }
            }

            ManageMovement();
        }
        else
        {
            // Without a target, the authoritative drone ends its own life.
            if (localPlayerHasAuthority)
            {
                Detonate();
            }
        }
    }

    private void FixedUpdate()
    {
        CheckForCollisions();
    }

    private void OnDestroy()
    {
        if (firingPS)
        {
            Destroy(firingPS.gameObject);
        }
    }

    private void ManageMovement()
    {
        switch (droneMovementStyle)
        {
            case DroneMovementStyle.circle:
                CircleTarget();
                break;
            case DroneMovementStyle.charge:
                ChargeTarget();
                break;
            case DroneMovementStyle.circleAbove:
                CircleAboveTarget();
                break;
            case DroneMovementStyle.circleAndDive:
                CircleAndDiveTarget();
                break;
        }
        position += movementDirection;

        PositionDrone();
    }

    /// <summary>
    /// Writes the start offset and normal as six entries. Each float is turned bit for bit into a
    /// uint through BitConverter, which keeps its exact value. An inactive drone adds nothing.
    /// </summary>
    private void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        ushort p = sp.partNum;
        syncMessage.AddEntry(p, (byte)shipPart.SyncIdentifier.droneStartPosX, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(startPosition.x), 0));
        syncMessage.AddEntry(p, (byte)shipPart.SyncIdentifier.droneStartPosY, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(startPosition.y), 0));
        syncMessage.AddEntry(p, (byte)shipPart.SyncIdentifier.droneStartPosZ, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(startPosition.z), 0));

        syncMessage.AddEntry(p, (byte)shipPart.SyncIdentifier.droneStartNorX, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(normal.x), 0));
        syncMessage.AddEntry(p, (byte)shipPart.SyncIdentifier.droneStartNorY, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(normal.y), 0));
        syncMessage.AddEntry(p, (byte)shipPart.SyncIdentifier.droneStartNorZ, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(normal.z), 0));
    }

    /// <summary>
    /// With canReverse, every checkFrequency steps it sphere-casts 3 units along the movement
    /// direction. For drones that cannot swim, it also tests whether a point 8 units ahead lies
    /// below sea level plus 3. A hit flips the orbit and sends the reverse to the server. Hits one
    /// to three in a row reverse; the fourth in a row detonates.
    /// </summary>
    private void CheckForCollisions()
    {
        if (localPlayerHasAuthority)
        {
            // localPosition equals the world position here, because Start removed the parent.
            Vector3 pos = transform.localPosition;
            if (canReverse)
            {
                checkTimer++;
                if (checkTimer % checkFrequency == 0)
                {
                    r.origin = pos;
                    r.direction = movementDirection.normalized;
                    RaycastHit h = new RaycastHit();
                    if (Physics.SphereCast(r, 1f, out h, 3f, checkLayer)
                        || (!canSwim && (pos + (r.direction * 8f)).y < GMData.GMDataScript.GetBaseSeaLevel() + 3f)
                        )
                    {
                        recentReverses++;
                        if(recentReverses < 4)
                        {
                            Reverse();
                            playercontrol.localPC.cmds.CallCmdReverseDrone(sm.gameObject, sp.partNum);
                        }
                        else
                        {
                            Detonate();
                        }
                    }
                    else
                    {
                        recentReverses = 0;
                    }

                }
            }
            distanceTraveled += Vector3.Distance(lastCheckedPosition, pos);
            // With detonationRadius 1 and steps of 0.4 units, the sum runs 0.4, 0.8, 1.2. The box
            // check runs on the third step, then the sum goes back to 0.
            if(distanceTraveled > detonationRadius)
            {
                if (Physics.CheckBox(pos, detonationBounds, transform.localRotation, checkLayer))
                {
                    // explodeOnCollision ends the life. Otherwise Explode deals area damage and
                    // leaves the drone alive, so it can hit again after 0.15 seconds.
                    if (explodeOnCollision)
                    {
                        Detonate();
                    }
                    else
                    {
                        Explode();
                    }
                }
                distanceTraveled = 0f;
            }
            lastCheckedPosition = pos;
        }
    }

    /// <summary>
    /// Negating the axis reverses the circling direction. circleAbove also flips, since it reads
    /// only the sign of normal.x.
    /// </summary>
    public void Reverse()
    {
        normal *= -1f;
    }

    /// <summary>
    /// Ends the current life at most once. It damages the drone itself by its hp plus 10. Once
    /// armed past armingTime, and if explodeOnDeath is set, it also deals area damage of
    /// attackDamage times the ship's dmgBuff. For example, 50 * 1.5 gives 75. An effect spawned by
    /// DetonateEffects is reparented to a non-standalone part it hit, so the effect moves with that
    /// part.
    /// </summary>
    public void Detonate()
    {
        if (lastEndedLife == currentLife)
        {
            return;
        }
        lastEndedLife = currentLife;
        damageManager.ClientDamage(transform, sp.hp + 10, 100, sm.isAI);
        if (explodeOnDeath && timeAlive > armingTime)
        {
            shipPart exParent = damageManager.Explosion(transform.localPosition, attackRange, (int)(sm.dmgBuff * attackDamage), attackPentration, true);
            if(lastExplosion && exParent && !exParent.standalone)
            {
                lastExplosion.transform.SetParent(exParent.transform, true);
            }
        }
    }

    public void Explode()
    {
        if(explodeOnDeath && timeAlive - lastExplosionTime > 0.15f)
        {
            DetonateEffects();
            lastExplosionTime = timeAlive;
            shipPart exParent = damageManager.Explosion(transform.localPosition, attackRange, (int)(sm.dmgBuff * attackDamage), attackPentration, true, sp);
            if(lastExplosion && exParent && !exParent.standalone)
            {
                lastExplosion.transform.SetParent(exParent.transform, true);
            }
        }
    }

    /// <summary>
    /// Hides an active drone and, if its ship manager still exists, plays the detonation effect.
    /// Either way the object is destroyed after 5 seconds.
    /// </summary>
    public void CleanUp()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            if (sm)
            {
                DetonateEffects();
            }
        }
        Destroy(gameObject, 5f);
    }

    /// <summary>
    /// Runs when the drone's part is disabled: it plays the effect and lowers the swarm's active
    /// count.
    /// </summary>
    private void DisableEffects()
    {
        DetonateEffects();
        ds.Undeploy();
    }

    private void DetonateEffects()
    {
        // Cleared first so that Detonate and Explode reparent only an effect spawned by this call.
        lastExplosion = null;
        if (sm && sm.isClient && playercontrol.localPC)
        {
            if ((transform.localPosition - playercontrol.localPC.transform.position).sqrMagnitude < maxEffectRange)
            {
                lastExplosion = Instantiate(detonationPS, transform.localPosition, Quaternion.identity);
                Destroy(lastExplosion, 5f);
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.localPosition, transform.localPosition + movementDirection.normalized * 5f);

    }

    /// <summary>
    /// Example: with startPosition (10,0,0), rotationSpeed 20 and matchTime 4.5, the offset is
    /// (10,0,0) turned 90 degrees about normal. All drones share matchTime, so the phase is set by
    /// their start offsets.
    /// </summary>
    private void CircleTarget()
    {
        desiredPosition = Quaternion.AngleAxis(GMData.GMDataScript.matchTime * rotationSpeed, normal) * startPosition;
        movementDirection = desiredPosition - position;
    }

    private void CircleAboveTarget()
    {
        // Mathf.Sign returns 1 for 0, so a normal.x of zero spins about up.
        desiredPosition = Quaternion.AngleAxis(GMData.GMDataScript.matchTime * rotationSpeed, Vector3.up * Mathf.Sign(normal.x)) * startPosition;
        
        movementDirection = desiredPosition - position;
    }

    /// <summary>
    /// The sub-target's local position, rotated by the target's rotation, gives the part's offset
    /// from the target's origin. Without a sub-target the drone holds its current offset.
    /// </summary>
    private void ChargeTarget()
    {
        if (subTarget)
        {
            movementDirection = (target.transform.localRotation * subTarget.transform.localPosition) - position;
        }
        else
        {
            movementDirection = Vector3.zero;
        }
        desiredPosition = position;
    }

    /// <summary>
    /// Sine of matchTime divided by a frequency value lerped by |normal.x|, with amplitude lerped
    /// by |normal.y|. Clamp01(timeAlive - 0.5) fades the bob in, from zero at 0.5 seconds to full
    /// at 1.5 seconds. PositionDrone scales the result by deltaTime.
    /// </summary>
    private float Bob()
    {
        return Mathf.Sin(GMData.GMDataScript.matchTime/ Mathf.Lerp(bobFrequencyMin, bobFrequencyMax, Mathf.Abs(normal.x))) * (Mathf.Lerp(bobAmplitudeMin, bobAmplitudeMax, Mathf.Abs(normal.y)) * Mathf.Clamp01(timeAlive - 0.5f));
    }

    private void CircleAndDiveTarget()
    {
        // Scaling the rotated offset by sin(matchTime) shrinks the radius through zero and out the
        // opposite side. This dives through the target every pi seconds.
        desiredPosition = (Quaternion.AngleAxis(GMData.GMDataScript.matchTime * rotationSpeed, normal) * startPosition) * Mathf.Sin(GMData.GMDataScript.matchTime);
        movementDirection = desiredPosition - position;
    }

    /// <summary>
    /// The timer advances only on frames that do not fire. Fire subtracts the interval, so any
    /// overshoot carries over to the next shot.
    /// </summary>
    private void ManageOffense()
    {
        if (laserBeam)
        {
            if (attackTimer > timeBetweenAttacks)
            {
                Fire();
            }
            else
            {
                attackTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Traces the beam locally, including trigger colliders. It stretches beamTransform on x to the
    /// hit distance or to the full range, then applies damage locally. The beam's end point goes to
    /// the server so other clients can replay it through FireEffects. Audio plays only when there
    /// is no target ship or its qualityLevel is below 1.
    /// </summary>
    private void Fire()
    {
        attackTimer -= timeBetweenAttacks;
        RaycastHit hit = new RaycastHit();
        r.origin = firingPoint.position;
        r.direction = firingPoint.forward;
        bool hasHit = Physics.Raycast(r, out hit, attackRange, attackLayer, QueryTriggerInteraction.Collide);
        firingPS.transform.rotation = firingPoint.rotation;
        firingPS.transform.position = r.origin;
        hitPS.position = hasHit ? hit.point : r.origin + r.direction * attackRange;
        beamTransform.localScale = new Vector3(hasHit ? hit.distance : attackRange, 0.15f, 0.15f);
        firingPS.Play();
        if(!ds.targetShip || ds.targetShip.qualityLevel < 1)
        {
            firingAudioSource.Play();
        }
        if (hasHit) 
        {
            damageManager.ClientDamage(hit.collider.transform, (int)(attackDamage * sm.dmgBuff), attackPentration, sm.isAI);
            playercontrol.localPC.cmds.CallCmdFireDrone(sm.gameObject, ds.sp.partNum, index, hit.point);
        }
        else
        {
            playercontrol.localPC.cmds.CallCmdFireDrone(sm.gameObject, ds.sp.partNum, index, (r.origin + r.direction * attackRange));
        }
    }

    /// <summary>
    /// Replays a remote shot toward a given point. It is skipped entirely when the target ship's
    /// qualityLevel is 2 or more.
    /// </summary>
    public void FireEffects(Vector3 hitPoint)
    {
        if(!ds.targetShip || ds.targetShip.qualityLevel < 2)
        {
            Vector3 dif = hitPoint - firingPoint.position;
            float dist = dif.magnitude;
            firingPS.transform.forward = dif;
            firingPS.transform.position = firingPoint.position;
            hitPS.position = hitPoint;
            beamTransform.localScale = new Vector3(dist, 0.15f, 0.15f);
            firingPS.Play();
            if (!ds.targetShip || ds.targetShip.qualityLevel < 1)
            {
                firingAudioSource.Play();
            }
        }
    }

    /// <summary>
    /// Starts a new life. The start offset is the normal with its components reordered (y,z,x),
    /// scaled to 0.7 of the target ship's berth or to 20 units for airmen. For example, normal
    /// (0.6,0,0.8) with berth 50 gives (0,0.8,0.6)*35 = (0,28,21). The drone then appears at the
    /// deploy point and steers out.
    /// </summary>
    public void DeployOnTarget(Vector3 n)
    {
        sp.ResetAlive();
        gameObject.SetActive(true);
        currentLife++;
        timeAlive = 0f;
        lastExplosionTime = 0f;
        deployDirection = ds.deployPoint.forward;
        // Resets the timer, so the stagger from PrepareDrones does not carry into a deployment.
        attackTimer = -5f;
        recentReverses = 0;
        if(target)
        {
            normal = n;

            switch (ds.targetType)
            {
                case DroneSwarm.DroneSwarmTargetType.ships:
                    position = new Vector3(normal.y, normal.z, normal.x) * (ds.targetShip.sProps.berth * 0.7f);
                    break;
                case DroneSwarm.DroneSwarmTargetType.airmen:
                    position = new Vector3(normal.y, normal.z, normal.x) * 20f;
                    break;
            }

            if(droneMovementStyle == DroneMovementStyle.circleAbove)
            {
                // Multiplying y by its own sign makes it non-negative, and the +1 keeps
                // circleAbove orbits at least one unit up.
                position.y *= Mathf.Sign(position.y);
                position.y++;
            }
            startPosition = desiredPosition = position;
            transform.localPosition = ds.deployPoint.position;
        }
        else
        {
            Debug.Log("deployed with no target");
        }
    }

    /// <summary>
    /// Starts a life without computing the offset, using whatever position already holds. timeAlive
    /// starts at moveStraightTime, so the straight launch phase is skipped and the drone snaps into
    /// place.
    /// </summary>
    public void SyncDeploy()
    {
        ds.SyncDeploy();
        gameObject.SetActive(true);
        currentLife++;
        timeAlive = moveStraightTime;
        recentReverses = 0;
        if (droneMovementStyle == DroneMovementStyle.circleAbove)
        {
            position.y *= Mathf.Sign(position.y);
            position.y++;
        }
        startPosition = desiredPosition = position;

        if (target)
        {
            SnapToPosition();
        }
    }

    /// <summary>
    /// t runs from the current transform to the target point, which is the base position plus the
    /// offset. At timeAlive 0.25 with moveStraightTime 1, t is 75% deployDirection and 25% toward
    /// the target, at the same length. MoveTowards limits each step to translationSpeed *
    /// matchTimeDelta.
    /// </summary>
    private void PositionDrone()
    {
        Vector3 basePosition;
        if (followSubtarget && subTarget)
        {
            basePosition = subTarget.transform.position;
        }
        else
        {
            basePosition = target.transform.position;
        }

        Vector3 t = (basePosition + position) - transform.localPosition;

        if (timeAlive < moveStraightTime)
        {
            t = Vector3.Lerp(deployDirection * t.magnitude, t, timeAlive / moveStraightTime);
        }


        transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + t, GMData.GMDataScript.matchTimeDelta * translationSpeed);
        if (bob)
        {
            transform.localPosition += new Vector3(0f, Bob()*Time.deltaTime, 0f);
        }
        if (subTarget)
        {
            transform.LookAt(subTarget.transform.TransformPoint(subTarget.props.COMOff));
            transform.localRotation = Quaternion.Lerp(lastRotation, transform.localRotation, Time.deltaTime * lookRotationSpeed);
            lastRotation = transform.localRotation;
        }
        else
        {
            transform.LookAt(target.transform.position);
            transform.localRotation = Quaternion.Lerp(lastRotation, transform.localRotation, Time.deltaTime * lookRotationSpeed);
            lastRotation = transform.localRotation;
        }
    }

    /// <summary>
    /// Places the drone straight at the target plus its offset and faces the aim point, without
    /// easing.
    /// </summary>
    public void SnapToPosition()
    {
        transform.localPosition = target.transform.position + position;
        if (subTarget)
        {
            transform.LookAt(subTarget.transform.TransformPoint(subTarget.props.COMOff) + transform.forward);
        }
        else
        {
            transform.LookAt(target.transform.position + transform.forward);
        }
    }
}
