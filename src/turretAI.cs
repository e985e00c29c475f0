using UnityEngine;

/// <summary>
/// A turret's AI gunner (enabled by turret.DetermineIfActive): the authority side picks the nearest
/// enemy ship in range and its engine and shares them (ForceTarget on the other copies); every copy
/// aims there and spools both cannons while on target.
/// </summary>
public class turretAI : MonoBehaviour
{
    public turret t;
    public float range = 300f;
    public float aimTolerance = 5f;
    public float retargetTime = 5f;
    public float pauseTime = 2f;
    GameObject target;
    shipPart subTarget;
    float retargetTimer;
    float pauseTimer;

    /// <summary>
    /// The first living engine of the ship within range of its origin, or null.
    /// </summary>
    public static shipPart GetEngineTarget(shipManager ship, float range)
    {
        foreach (engine e in ship.sProps.engines)
        {
            if ((e.transform.position - ship.transform.position).sqrMagnitude < range * range)
            {
                return e.partData;
            }
        }
        return null;
    }

    public void ForceTarget(GameObject target, shipPart subTarget)
    {
        this.target = target;
        this.subTarget = subTarget;
    }

    // Holds fire for pauseTime, e.g. after a shot hit the own team.
    public void PauseFire()
    {
        pauseTimer = pauseTime;
    }

    void Update()
    {
        shipManager sm = t.sm;
        retargetTimer -= Time.deltaTime;
        if (sm.HasAuthority() && retargetTimer <= 0f)
        {
            retargetTimer = retargetTime;
            shipManager best = null;
            float bestDist = range * range;
            foreach (shipManager s in GMData.GMDataScript.allAirships)
            {
                if (s && !s.sProps.destroyed && sm.VerifyTarget(s) && !GMData.GMDataScript.IsTeamAlly(sm.team, s.team))
                {
                    float dist = (s.transform.position - transform.position).sqrMagnitude;
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        best = s;
                    }
                }
            }
            GameObject go = best ? best.gameObject : null;
            shipPart part = best ? GetEngineTarget(best, range) : null;
            if (go != target || part != subTarget)
            {
                ForceTarget(go, part);
                (sm.pilot ? sm.pilot.GetComponent<commands>() : commands.cmds).CallCmdSyncTurretPartTarget(sm.gameObject, t.sp.partNum, go, part ? part.partNum : (ushort)0);
            }
        }
        pauseTimer -= Time.deltaTime;
        bool fire = false;
        if (target)
        {
            Vector3 dir = (subTarget ? subTarget.transform.position : target.transform.position) - t.head.position;
            t.desiredRot = Quaternion.Inverse(t.head.parent.rotation) * Quaternion.LookRotation(dir);
            fire = pauseTimer <= 0f && Vector3.Angle(t.head.forward, dir) < aimTolerance;
        }
        t.g1On = fire;
        t.g2On = fire;
    }
}
