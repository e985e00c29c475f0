/*
 * A guided projectile that, after part of its priming time, searches for a target, steers toward a
 * random point on that target, and adds its position to sync messages. SpeedAdjust runs the search
 * through TryToGetTarget until primed is set, and Turn then steers toward the target's transform
 * point at targetError, optionally leading a moving ship. Both read speedOverLifeTime at timeAlive
 * over primeTime. Ship targets come from a cached list, checking one ship every third call, while
 * shards come from a full scan of the current cell's deployable targets. Hits are grouped by ship
 * and sent as damage commands, or applied directly on a headless server.
 */
using System.Collections.Generic;
using UnityEngine;

public class Missile : projectile
{
    [SerializeField]
    private AnimationCurve speedOverLifeTime;

    [SerializeField]
    private float primeTime;

    [SerializeField]
    private float griefTime = 10;

    [SerializeField]
    private ParticleSystem tail;

    [SerializeField]
    private float turnSpeed;

    [SerializeField]
    private float maxTurn;

    [SerializeField]
    private float maxAngle = 135; //SET IN INSPECTOR

    [SerializeField]
    private float maxRange = 400; //SET IN INSPECTOR

    [SerializeField]
    private float minRange = 100;

    [SerializeField]
    private bool checkVisibility = true;

    private bool visible = true;

    private bool primed;

    private shipManager targetSM;

    [SerializeField]
    private float lockOnSpeed = 1;

    [SerializeField]
    private float lifeTimeAfterLock = 5;

    [SerializeField]
    private float lockOnDelayMult = .5f;

    Transform target;

    shipPart sp;

    private Vector3 targetError;

    [SerializeField]
    private bool predictTargetDestination;

    [SerializeField]
    private bool teamColored;

    [SerializeField]
    private Renderer[] teamRends;

    [SerializeField]
    private bool destructable;

    /// <summary>
    /// Layer mask for visibility line casts.
    /// </summary>
    int visibilityLayerMask = 8388609;

    private bool lastFlag;

    private bool waitingForDouble;

    private float dcTimer;

    [SerializeField]
    private bool sphereDetection;

    [SerializeField]
    private Collider col;

    [SerializeField]
    private Collider col2;

    [SerializeField]
    private TargetPriority targetPriority;

    readonly uint targetCheckTime = 3;
    readonly float visibilityCheckTime = 1;

    protected override void Awake()
    {
        base.Awake();

        sp = GetComponent<shipPart>();
        sp.syncState += SyncState;

        // Without an active network client the hit puff and tail objects are destroyed. Every
        // later use of tail checks it first, so a missing tail is tolerated.
        if (!UnityEngine.Networking.NetworkClient.active)
        { //Server
            if (hitPuff)
                Destroy(hitPuff.gameObject);

            if (tail)
                Destroy(tail.gameObject);
        }
        targettingMask = 1074268417; //Everything but player ships and deployable targets, and APHCs
    }

    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        // An inactive missile adds nothing to the sync message.
        if (gameObject.activeSelf == false)
            return;

        ushort partNum = GetComponent<shipPart>().partNum;

        Vector3 syncPos = transform.position;
        // Float bits are sent unchanged as uint under entries 35, 14 and 15 (x, y, z).
        syncMessage.AddEntry(partNum, 35, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(syncPos.x), 0));
        syncMessage.AddEntry(partNum, 14, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(syncPos.y), 0));
        syncMessage.AddEntry(partNum, 15, System.BitConverter.ToUInt32(System.BitConverter.GetBytes(syncPos.z), 0));
    }

    /// <summary>
    /// Clearing these lets a re-enabled missile search for a target from scratch.
    /// </summary>
    private void OnEnable()
    {
        newSpeed = Vector3.zero;
        primed = false;
        target = null;
        targetSM = null;

        sp.ResetAlive();
    }

    private void OnDisable()
    {
    }

    public override void TryToHit()
    {
        if (destructable)
        {
            if (timeAlive > primeTime)
            { //Only after priming
                // After priming, each change of c.sp.active counts as a click. A second change
                // while still waiting detonates the missile where it is.
                if (c.sp.active != lastFlag)
                {
                    lastFlag = c.sp.active;

                    if (!waitingForDouble)
                    { //No double click yet
                        dcTimer = Time.deltaTime; //We just started
                        waitingForDouble = true;
                    }
                    else
                    { //Second click
                        if (waitingForDouble)
                        {
                            waitingForDouble = false;
                            Explode(null, transform.position);
                            return;
                        }
                    }
                }

                //Start timer, which allow for waiting for a second click
                if (waitingForDouble)
                {
                    // dcTimer starts at one frame's deltaTime and grows each frame, so the window
                    // for a second click closes after about 0.25 seconds.
                    dcTimer += Time.deltaTime;

                    //If time is over, then stop watching
                    if (dcTimer >= .25f)
                        waitingForDouble = false;
                }
            }
        }

        if(sphereDetection)
            if (timeAlive > primeTime)
            { //Only after priming
                // The missile's colliders are turned off during the check so they are not counted
                // by it. A hit within 1.7 units detonates it, and base.TryToHit is skipped once
                // primed.
                col.enabled = false;
                col2.enabled = false;

                if (Physics.CheckSphere(transform.position, 1.7f, targettingMask))
                    Explode(null, transform.position);

                col.enabled = true;
                col2.enabled = true;

                return;
            }

        base.TryToHit();
    }

    public override bool ShouldIncreaseGriefScore()
    {
        // Only hits within griefTime seconds of launch (10 by default) count.
        return timeAlive < griefTime;
    }

    public override void ExtraFire()
    {
        c.activeShots++;
        targetHidden = false;

        // A zero index makes the next ship check rebuild potentialTargets from the current airship
        // list.
        lastCheckedTarget = 0;

        if (tail)
        {
            // The tail starts hidden, 1.95 units behind the missile. It is shown once a ship
            // search begins, and on detonation it is unparented and left at that spot.
            tail.gameObject.SetActive(false);
            tail.transform.parent = transform;
            tail.transform.localPosition = new Vector3(0, 0, -1.95f);
        }

        if (tr)
            tr.ResetTrail();
    }

    public override void ExtraDetonate()
    {
        if (a)
            a.Stop();

        c.activeShots--; //Fire count is somehow tracked weird, so this just works!

        if (tail)
        {
            tail.transform.parent = null;
            tail.gameObject.SetActive(true);
        }
    }

    public enum TargetPriority
    {
        mass,
        distance,
        shards
    }

    private float GetTargetPriorityStat()
    {
        switch (targetPriority)
        {
            case TargetPriority.mass:
                return mass;
            case TargetPriority.distance:
                return dist;
            default:
                return dist;
        }
    }

    /// <summary>
    /// smallestAngle holds the score to beat. Higher mass wins for mass priority and lower distance
    /// for distance priority; any other priority always accepts. GetShipTarget resets smallestAngle
    /// to -1000 or 1000000 before each comparison.
    /// </summary>
    private bool IsBetterTarget()
    {
        switch (targetPriority)
        {
            case TargetPriority.mass:
                return mass > smallestAngle;
            case TargetPriority.distance:
                return dist < smallestAngle;
            default:
                return true;
        }
    }

    Vector3 newSpeed = Vector3.zero;

    public override Vector3 SpeedAdjust()
    {
        // The curve's x-axis is in prime times: at timeAlive 1 with primeTime 2 the curve is read
        // at 0.5, and its value scales a forward speed of 40.
        newSpeed = transform.forward * 40 * speedOverLifeTime.Evaluate(timeAlive / primeTime); //Backup

        // Searching starts once timeAlive passes primeTime times lockOnDelayMult (half by default)
        // and stops once a lock sets primed.
        if (!primed & timeAlive > primeTime * lockOnDelayMult & simulateProjectile)
            TryToGetTarget();

        // With speedOnLockOn, a pull of lockOnSpeed toward the aimed point is added on top of the
        // forward speed.
        if(speedOnLockOn & target) //Add force to target
            newSpeed += (target.TransformPoint(targetError) - transform.position).normalized * lockOnSpeed;

        return newSpeed;
    }

    private void TryToGetTarget()
    {
        switch (targetPriority)
        {
            case TargetPriority.mass:
                GetShipTarget();
                break;
            case TargetPriority.distance:
                GetShipTarget();
                break;
            case TargetPriority.shards:
                GetDroneTarget();
                break;

            default:
                break;
        }
    }

    private uint targetCheckTimer;

    private float visibilityCheckTimer;
    private bool targetHidden;

    private void GetShipTarget()
    {
        //Ensure we have the target acquired
        if(tail && !tail.gameObject.activeSelf)
            tail.gameObject.SetActive(true);

        switch (targetPriority)
        {
            case TargetPriority.mass:
                smallestAngle = -1000; //Start with the lowest most ideal score
                break;
            case TargetPriority.distance:
                smallestAngle = 1000000; //Start with the furthest ideal
                break;
        }

        targetCheckTimer++;

        // The counter rises on every call and a candidate is examined only on multiples of
        // targetCheckTime, so one ship is checked every third call.
        if (targetCheckTimer % targetCheckTime == 0) //Speeds up checking
        { //Check if we should recache the list
            // With N ships the index steps 1, 2, … N-1, 0, so the list is rebuilt once per full
            // cycle and index 0 is checked last; with one ship it is rebuilt on every check.
            if (lastCheckedTarget == 0)
                potentialTargets = GMData.GMDataScript.allAirships.ToArray();

            if (potentialTargets.Length == 0)
                return;

            lastCheckedTarget++;
            lastCheckedTarget %= potentialTargets.Length;

            //Rotate through ships, one per FU
            shipManager sm = potentialTargets[Mathf.Clamp(lastCheckedTarget, 0, potentialTargets.Length - 1)];

            // Missing ships, allies of c.shipMan's team and ships that VerifyTarget rejects end
            // this call without a lock.
            if (!sm || GMData.GMDataScript.IsTeamAlly(c.shipMan.team, sm.team) | !c.shipMan.VerifyTarget(sm))
                return;

            angle = Vector3.Angle(Vector3.Normalize(sm.GetWorldCOM(Vector3.zero) - transform.position), transform.forward);
            // Distance is measured to the edge of the target's half-berth. Anything nearer than
            // minRange is given maxRange, so it still passes the range test but with the worst
            // distance score.
            dist = (transform.position - sm.transform.position).magnitude - sm.sProps.berth / 2;
            mass = sm.rb.mass;

            if (dist < minRange)
                dist = maxRange;

            // With checkVisibility, a candidate counts as visible if any of six line casts, to its
            // size extents along its local axes, is clear. Without it, visible keeps its last
            // value.
            if (dist <= maxRange & angle < maxAngle & IsBetterTarget()) //Check if in range
            {
                //Check visibility
                if (checkVisibility)
                    visible =
                        !Physics.Linecast(transform.position, sm.transform.position + sm.transform.rotation * (sm.sProps.size.y * Vector3.up), visibilityLayerMask) |
                        !Physics.Linecast(transform.position, sm.transform.position + sm.transform.rotation * (-sm.sProps.size.y * Vector3.up), visibilityLayerMask) |
                        !Physics.Linecast(transform.position, sm.transform.position + sm.transform.rotation * (sm.sProps.size.x * Vector3.right), visibilityLayerMask) |
                        !Physics.Linecast(transform.position, sm.transform.position + sm.transform.rotation * (-sm.sProps.size.x * Vector3.right), visibilityLayerMask) |
                        !Physics.Linecast(transform.position, sm.transform.position + sm.transform.rotation * (sm.sProps.size.z * Vector3.forward), visibilityLayerMask) |
                        !Physics.Linecast(transform.position, sm.transform.position + sm.transform.rotation * (-sm.sProps.size.z * Vector3.forward), visibilityLayerMask);

                if (visible)
                {
                    // A ship with no engines is stored with a score of 0 instead of its stat.
                    smallestAngle = sm.sProps.engineCount <= 0 ? 0 : GetTargetPriorityStat();
                    target = sm.transform;
                    targetSM = sm;
                    primed = true;
                }
            }
        }

        if (target) //Update target's transform and engine count each frame
        {
            // timeAlive is set to lifeTime minus lifeTimeAfterLock, which also moves the speed
            // curve and the damage falloff, since both read timeAlive.
            if (speedOnLockOn)
                timeAlive = lifeTime - lifeTimeAfterLock;

            //Continuously cycle to new error values
            if (targetSM.sProps.engineCount > 0)
            {
                // An engine is picked by c.RandomInt() modulo the engine count and found by
                // walking the collection; with 3 engines a roll of 7 picks index 1, the second
                // engine.
                int targetIndex = c.RandomInt() % targetSM.sProps.engineCount;
                int index = 0;
                foreach (engine e in targetSM.sProps.engines)
                {
                    if (targetIndex == index)
                    {
                        targetError = e.transform.localPosition;
                        break;
                    }
                    index++;
                }
            }
            else if(targetSM.capacitorCount > 0)
            {
                // With no engines a capacitor is picked the same way. With neither, the aim is a
                // random point inside the ship's width and length at local height 0.
                int targetIndex = c.RandomInt() % targetSM.capacitorCount;
                int index = 0;
                foreach (Capacitor cap in targetSM.sProps.capacitors)
                {
                    if (targetIndex == index)
                    {
                        targetError = cap.transform.localPosition;
                        break;
                    }
                    index++;
                }
            }
            else
            {
                targetError = new Vector3(targetSM.sProps.width * (c.RandomFloat() - .5f), 0, targetSM.sProps.length * (c.RandomFloat() - .5f));
            }
        }
    }

    private void GetDroneTarget()
    {
        float closestDistance = float.MaxValue;
        float currentDistance;
        // Distances are compared squared, so maxRange 400 becomes 160000.
        float scanRange = maxRange * maxRange;
        Vector3 itToMe;

        DeployableTarget bestTarget = null;

        foreach (DeployableTarget dt in CellManager.cellManager.GetCellData(sp.sm.currentCell).deployableTargets)
        {
            // Only targets whose tagMask is 1 and whose team is allied to sp.sm's team are kept.
            if (!(dt.tagMask == 1 & GMData.GMDataScript.AreTeamsAllied(dt.sp.sm.team, sp.sm.team))) //Must be a shard
                continue;

            //Check for shortest distance and closest distance
            itToMe = dt.transform.position - sp.sm.transform.position;

            currentDistance = itToMe.sqrMagnitude;

            if (currentDistance < scanRange & currentDistance < closestDistance)
            {//This is the current closests
                closestDistance = currentDistance;
                bestTarget = dt;
            }
        }

        if (bestTarget)
        {
            primed = true;
            // A drone target gets a random offset of up to ±3 units on each axis, and targetSM
            // stays null.
            targetError = new Vector3(c.RandomFloat() - .5f, c.RandomFloat() - .5f, c.RandomFloat() - .5f) * 6;
            target = bestTarget.transform;
        }
    }

    private Vector3 turnForce;
    float angle;
    float dist;
    float mass;
    float smallestAngle;

    [SerializeField]
    private bool speedOnLockOn;

    float dot;
    Vector3 err;

    shipManager[] potentialTargets;
    int lastCheckedTarget;

    public override Vector3 Turn()
    {
        // Turning needs a target, a positive turnSpeed and simulateProjectile; otherwise the turn
        // is zero.
        if (target && turnSpeed > 0 && simulateProjectile)
        {
            visibilityCheckTimer += Time.fixedDeltaTime;

            // Line of sight to the aim point is rechecked at most once per visibilityCheckTime (1
            // second), and only below qualityLevel 3. While hidden the missile does not turn.
            if (visibilityCheckTimer > visibilityCheckTime && sp.sm.qualityLevel < 3)
            {
                targetHidden = Physics.Linecast(transform.position, target.transform.TransformPoint(targetError), visibilityLayerMask);
                visibilityCheckTimer = 0;
            }

            if (targetHidden)
            {
                turnForce = Vector3.zero;
                return turnForce;
            }

            Vector3 targetPosition = target.TransformPoint(targetError);

            err = targetPosition - transform.position;

            // Only a ship target has a rigidbody to lead; a drone target (shards) is chased.
            if (predictTargetDestination && targetSM)
            {
                float selfSpeed = newSpeed.magnitude;
                
                // The lead adds the target point's velocity times the time to cover err at the
                // current speed: 100 units at speed 50 adds 2 seconds of the target's motion.
                if(selfSpeed > 0)
                    err += targetSM.rb.GetPointVelocity(targetPosition) * (err.magnitude / selfSpeed);
            }

            dot = Vector3.Angle(Vector3.Normalize(err), transform.forward);

            // The direction is the sideways part of err, normalized, so a target dead ahead gives
            // zero. The size is the angle capped at maxTurn: a 30° error with maxTurn 20 gives 20,
            // before turnSpeed and the curve scale it.
            turnForce =
                Vector3.Normalize(Vector3.ProjectOnPlane(err, transform.forward)) *
                Mathf.Clamp(dot, 0, maxTurn);

            turnForce *= 
                turnSpeed *
                speedOverLifeTime.Evaluate(timeAlive / primeTime);

            return turnForce;
        }
        else turnForce = Vector3.zero;

        return turnForce;
    }

    public override void HandleDamagePartTargets(HashSet<shipPart> selectTargets)
    {
        //Find whether this needs to be called on the server/if we are the authoritative player 
        //Call relevent commands for damages

        HashSet<shipManager> sms = new HashSet<shipManager>();

        // Hit parts are grouped by ship so each ship gets one damage call with an array of its
        // part numbers.
        foreach (shipPart sp in selectTargets)
        {
            sms.Add(sp.sm);
        }

        // Damage falls off with damageFalloff at timeAlive over lifeTime. This local value is used
        // only on the headless-server path.
        int damage = (int)(damageFalloff.Evaluate(timeAlive / lifeTime) * this.damage);

        ShouldIncreaseGriefScore(); //Purely debug tool*

        List<shipPart> selectTargetsList = new List<shipPart>(selectTargets);

        int index = 0;

        int[] parts;

        //Localy damage the target part hashes
        foreach (shipManager root in sms)
        {
            //We need an array containing only the selectTarget's part nums that are of the root 'root'
            List<shipPart> sameRootParts = selectTargetsList.FindAll(part => part.sm == root);

            parts = new int[sameRootParts.Count];

            index = 0;

            foreach (shipPart p in sameRootParts)
            {
                parts[index] = p.partNum;
                index++;
            }

            // With a pilot on c.shipMan, AI sends through auxiliaryCommands and others send
            // through the local player's commands and show a hit marker. Otherwise only a server
            // applies damage directly.
            if (c.shipMan.pilot)
            {//Player/AI
                if (c.shipMan.isAI)
                {
                    playercontrol.localPC.cmds.auxiliaryCommands.DamagePartsWithProjectile(root.gameObject, parts, this);
                }
                else
                {
                    playercontrol.localPC.cmds.DamagePartsWithProjectile(root.gameObject, parts, this);
                    CrosshairManager.crosshair.HitMarker();
                }
            }
            else if (commands.cmds.isServer)
            {//Headless server
                commands.cmds.DamageManyParts(root.gameObject, parts, damage, armorPenetration, c.shipMan.team);
            }
        }
    }
}
