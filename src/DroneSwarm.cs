/*
 * Runs a ship-mounted launcher for a fixed array of Drone objects. Where the ship has authority,
 * it picks the nearest valid enemy ship or player in front of the deploy point. It then asks the
 * server to launch one inactive drone per deploy interval. For ship targets it also re-picks the
 * engine part used as sub-target at set intervals. Target changes go out through
 * CallCmdSyncDroneSwarmTarget and launches through CallCmdDeployDrone. activeDrones rises with
 * each deploy and falls through Undeploy, and dronesDeployed follows it.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DroneSwarm : MonoBehaviour
{
    [SerializeField]
    public shipPart sp;
    [SerializeField]
    private float maxRangeSquared = 360000f;
    [SerializeField]
    private float timeBetweenTargetChecks = 5f;

    public Transform deployPoint;

    [SerializeField]
    private ParticleSystem deployPS;

    public enum DroneSwarmTargetType
    {
        ships,
        airmen
    }
    [SerializeField]
    private int droneCount;
    [SerializeField]
    private float targetCheckTimer;
    [SerializeField]
    private bool traitorous = false;



    [SerializeField]
    private float timeBetweenDeploys = 5f;
    [SerializeField]
    private float deployTimer;
    /// <summary>
    /// A dot product above -0.5 means within 120 degrees of the deploy point's forward axis.
    /// </summary>
    private float safeDeployAngle = -0.5f;
    public Drone[] drones;

    private shipManager sm;
    public shipManager targetShip;
    public shipPart subTarget;
    public playerHP playerTarget;
    public GameObject target;
    [SerializeField]
    public DroneSwarmTargetType targetType;

    private bool dronesDeployed = false;
    private int activeDrones = 0;

    private int pressureDraw = 300;
    private bool tryBuildingADrone;

    void Awake()
    {
        sm = transform.root.GetComponent<shipManager>();
        deployTimer = timeBetweenDeploys;
        sm.SubscribeDraw(GetPressureDraw);
        sp.disablePart += DisableSelf;
        sp.syncState += SyncState;
        sp.initialize += PrepareDrones;
        sm.sProps.AddWeaponOnShip(sp);
        // Overrides the line above with a random start, so swarms do not all launch on the same
        // frame.
        deployTimer = Random.Range(0f, timeBetweenDeploys);
    }

    /// <summary>
    /// Hides and unparents each of the first droneCount drones, so drones must have at least that
    /// many entries. Their attack timers are spread across one interval: with 4 drones and an
    /// interval of 5, the offsets are 0, 1.25, 2.5 and 3.75.
    /// </summary>
    private void PrepareDrones()
    {
        for (int i = 0; i < droneCount; i++)
        {
            var d = drones[i];
            d.gameObject.SetActive(false);
            d.attackTimer += (i * drones[i].timeBetweenAttacks / droneCount);
            d.transform.parent = null;
        }
    }

    private void Update()
    {
        // Drones are built while the part's weapon group is active, or always on AI ships.
        tryBuildingADrone = sm.GetWeaponGroup(sp.groupNum) || sm.isAI;
        if (sm.HasAuthority())
        {
            if (tryBuildingADrone)
            {
                ManageDeployment();
            }
            if (dronesDeployed)
            {
                targetCheckTimer += Time.deltaTime;
                // Only ship targets re-pick the engine part, within 300 units. The new part is
                // sent only when it changes.
                if(targetType == DroneSwarmTargetType.ships && targetCheckTimer > timeBetweenTargetChecks)
                {
                    targetCheckTimer -= timeBetweenTargetChecks;
                    shipPart s = turretAI.GetEngineTarget(targetShip, 300f);
                    if(s != subTarget)
                    {
                        subTarget = s;
                        playercontrol.localPC.cmds.CallCmdSyncDroneSwarmTarget(sm.gameObject, sp.partNum, (targetShip ? targetShip.gameObject : null), (subTarget ? subTarget.partNum : (ushort)0));
                    }
                }
            }
        }
    }

    private void DisableSelf()
    {
        sm.UnsubscribeDraw(GetPressureDraw);
        sm.sProps.RemoveWeaponOnShip(sp);
        if (sm.HasAuthority())
        {
            foreach (var d in drones)
            {
                d.Detonate();
            }
        }
    }

    private bool NeedsPressure()
    {
        return tryBuildingADrone && activeDrones < droneCount;
    }

    /// <summary>
    /// Adds 300 while drones remain to be built, and 10 when none are needed but drones are out.
    /// </summary>
    private void GetPressureDraw(ref int draw)
    {
        if (NeedsPressure())
        {
            draw += pressureDraw;
        }
        else if (dronesDeployed)
        {
            draw += 10;
        }
    }

    /// <summary>
    /// Sends the target's network id and the sub-target's part number, each only when set.
    /// </summary>
    private void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        ushort p = sp.partNum;
        if (target)
        {
            syncMessage.AddEntry(p, (ushort)shipPart.SyncIdentifier.droneTargetNetId,
                target.GetComponent<NetworkIdentity>().netId.Value);
        }
        if (subTarget)
        {
            syncMessage.AddEntry(p, (byte)shipPart.SyncIdentifier.droneSubTargetPartNum, subTarget.partNum);
        }
    }

    private void ManageDeployment()
    {
        // Scaled by ship efficiency: at 0.5, a 5-second interval takes 10 seconds.
        deployTimer += Time.deltaTime * sm.efficiency;
        if (deployTimer > timeBetweenDeploys)
        {
            deployTimer -= timeBetweenDeploys;
            // With nothing deployed, it searches for a target, which also requests one launch.
            // With some drones out and room for more, it first drops a target that is gone,
            // destroyed or out of range.
            if (!dronesDeployed)
            {
                switch (targetType)
                {
                    case DroneSwarmTargetType.ships:
                        FindDroneShipTargets();
                        break;
                    case DroneSwarmTargetType.airmen:
                        FindDroneAirmanTargets();
                        break;
                }
            }
            else if (activeDrones < droneCount)
            {
                switch (targetType)
                {
                    case DroneSwarmTargetType.ships:
                        if (!targetShip || targetShip.sProps.destroyed || (target.transform.position - transform.position).sqrMagnitude > maxRangeSquared)
                        {
                            targetShip = null;
                            target = null;
                            playercontrol.localPC.cmds.CallCmdSyncDroneSwarmTarget(sm.gameObject, sp.partNum, null, 0);
                            dronesDeployed = false;
                            return;
                        }
                        break;
                    case DroneSwarmTargetType.airmen:
                        if (!target || playerTarget.dead || (target.transform.position - transform.position).sqrMagnitude > maxRangeSquared)
                        {
                            target = null;
                            playerTarget = null;
                            playercontrol.localPC.cmds.CallCmdSyncDroneSwarmTarget(sm.gameObject, sp.partNum, null, 0);
                            dronesDeployed = false;
                            return;
                        }
                        break;
                }
                Vector3 dif = target.transform.localPosition - sm.transform.position;
                if (Vector3.Dot(dif.normalized, deployPoint.forward) > safeDeployAngle)
                {
                    DeployDrones();
                }
                else
                {
                    // A target behind the cone is retried one second later rather than a full
                    // interval.
                    deployTimer = timeBetweenDeploys - 1f;
                }
            }
        }

    }

    public bool IsTargetStillValid()
    {
        switch (targetType)
        {
            case DroneSwarmTargetType.ships:
                // Ship targets also need a sub-target, so losing the engine part detonates the
                // drones.
                return targetShip && subTarget && !targetShip.sProps.destroyed;
            case DroneSwarmTargetType.airmen:
                return playerTarget && !playerTarget.dead;
            default:
                return false;
        }
    }

    /// <summary>
    /// Picks the closest enemy ship, or any ship if traitorous, that is in range, not destroyed and
    /// in the forward cone. Defeated ships get 100000 added to their squared distance: a live ship
    /// at 400 units (160000) beats a defeated one at 300 units (190000). The target is synced only
    /// when it changes, and a launch is requested whenever there is a target.
    /// </summary>
    public void FindDroneShipTargets()
    {
        shipManager ret = null;
        float dist;
        float bestDist = float.MaxValue;
        foreach (var s in GMData.GMDataScript.allAirships)
        {
            if (s && (traitorous || (sm.VerifyTarget(s) && !GMData.GMDataScript.IsTeamAlly(sm.team, s.team))))
            {

                Vector3 dif = s.transform.localPosition - sm.transform.localPosition;
                dist = dif.sqrMagnitude;
                if (dist < maxRangeSquared 
                    && !s.sProps.destroyed
                    && Vector3.Dot(dif.normalized, deployPoint.forward) > safeDeployAngle
                    )
                    {
                    if (s.sProps.defeated)
                    {
                        dist += 100000f;
                    }
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        ret = s;
                    }
                }
            }
        }
        if (targetShip != ret)
        {
            targetShip = ret;
            if (ret)
            {
                target = ret.gameObject;
                subTarget = turretAI.GetEngineTarget(ret, 300f);
                playercontrol.localPC.cmds.CallCmdSyncDroneSwarmTarget(sm.gameObject, sp.partNum, target, (subTarget ? subTarget.partNum : (ushort)0));
            }
            else
            {
                target = null;
                playercontrol.localPC.cmds.CallCmdSyncDroneSwarmTarget(sm.gameObject, sp.partNum, target, 0);
            }
        }
        if (targetShip != null)
        {
            DeployDrones();
        }
    }

    /// <summary>
    /// Same closest-in-cone search over living enemy players, with no penalty and no sub-target.
    /// </summary>
    private void FindDroneAirmanTargets()
    {
        playerHP ret = null;
        float dist;
        float bestDist = float.MaxValue;
        foreach (var p in GMData.GMDataScript.allPlayers)
        {
            if (p && !GMData.GMDataScript.IsTeamAlly(sm.team, p.team))
            {
                Vector3 dif = p.transform.localPosition - sm.transform.localPosition;
                dist = dif.sqrMagnitude;
                if (dist < maxRangeSquared 
                    && !p.dead 
                    && Vector3.Dot(dif.normalized, deployPoint.forward) > safeDeployAngle 
                    && dist < bestDist)
                {
                    bestDist = dist;
                    ret = p;
                }
            }
        }
        if (playerTarget != ret)
        {
            playerTarget = ret;
            if (ret)
            {
                target = ret.gameObject;
                playercontrol.localPC.cmds.CallCmdSyncDroneSwarmTarget(sm.gameObject, sp.partNum, target, 0);
            }
            else
            {
                target = null;
                playercontrol.localPC.cmds.CallCmdSyncDroneSwarmTarget(sm.gameObject, sp.partNum, target, 0);
            }
        }
        if (playerTarget != null)
        {
            DeployDrones();
        }
    }

    /// <summary>
    /// Launches the drone at the given index and plays the deploy particles.
    /// </summary>
    public void DeployDrone(byte d, Vector3 normal)
    {
        DeployDrone(drones[d], normal);
        deployPS.Play();
    }

    /// <summary>
    /// Counts a deployment without starting a drone; Drone.SyncDeploy calls it for its own launch.
    /// </summary>
    public void SyncDeploy()
    {
        activeDrones++;
        if (activeDrones > 0)
        {
            dronesDeployed = true;
        }
    }

    void DeployDrone(Drone d, Vector3 normal)
    {
        activeDrones++;
        if(activeDrones > 0)
        {
            dronesDeployed = true;
        }
        d.DeployOnTarget(normal);
    }

    /// <summary>
    /// dronesDeployed clears once the count falls below 1, which lets ManageDeployment search
    /// again.
    /// </summary>
    public void Undeploy()
    {
        activeDrones--;
        if(activeDrones < 1)
        {
            dronesDeployed = false;
        }
    }

    /// <summary>
    /// Requests at most one launch, for the first inactive drone, with a random unit vector as its
    /// normal. If every drone is active, it does nothing.
    /// </summary>
    void DeployDrones()
    {
        for (int i = 0; i < droneCount; i++)
        {
            if (!drones[i].gameObject.activeSelf)
            {
                playercontrol.localPC.cmds.CallCmdDeployDrone(sm.gameObject, sp.partNum, (byte)i, Random.onUnitSphere);
                break;
            }
        }
    }

    /// <summary>
    /// Always runs the ship search, whatever targetType is set.
    /// </summary>
    public void TryDeployDrone()
    {
        if (sm.HasAuthority())
        {
            FindDroneShipTargets();
            // FindDroneShipTargets has already launched one if it found a ship.
            if (target && !targetShip)
            {
                DeployDrones();
            }
        }
    }

    /// <summary>
    /// For ships, p indexes sProps.parts to pick the sub-target. For airmen, p is ignored.
    /// </summary>
    public void SyncTarget(GameObject t, ushort p)
    {
        switch (targetType)
        {
            case DroneSwarmTargetType.ships:
                target = t;
                if (t)
                {
                    targetShip = t.GetComponent<shipManager>();
                    subTarget = targetShip.sProps.parts[p];
                }
                else
                {
                    subTarget = null;
                    targetShip = null;
                }
                break;
            case DroneSwarmTargetType.airmen:
                target = t;
                if (t)
                {
                    playerTarget = t.GetComponent<playerHP>();
                }
                else
                {
                    playerTarget = null;
                }
                break;
        }
    }

    /// <summary>
    /// Drones were unparented in PrepareDrones, so they are not removed with the ship and need
    /// CleanUp here.
    /// </summary>
    public void OnDestroy()
    {
        for (int i = 0; i < droneCount; i++)
        {
            if (drones[i])
            {
                drones[i].CleanUp();
            }
        }
    }
}
