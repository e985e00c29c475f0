/*
 * Heals damaged ship parts near this part by spending scrap. Update counts down a cooldown scaled
 * by ship efficiency, and when the group is on (or the ship is AI) and this client has authority,
 * it asks the ship manager to run auto-repairs. RepairWave does one repair by searching outward
 * from this part, and charges scrap and plays effects only if something was healed. The pressure
 * draw is full cost for ten seconds after a repair and a quarter of it while the group was
 * recently active.
 */
using System.Collections.Generic;
using UnityEngine;
public class AutoRepair : MonoBehaviour
{
    private shipManager sm;
    [SerializeField]
    public shipPart sp;
    [SerializeField]
    private int pressureCost = 400;
    [SerializeField]
    private int repairRange = 3;
    [SerializeField]
    private int maxRepairPerWave = 100;
    [SerializeField]
    private float repairCost = 1f;
    [SerializeField]
    private scrapBox sb;
    [SerializeField]
    private Animation a;

    private float pressureCostTimer;
    private readonly float pressureCostTime = 10f;

    public readonly float cooldown = 2f;
    public float cooldownTimer;
    private float cooldownFraction = 1.5f;
    private float activationCostTimer;
    private bool didRepairs;
    private int repairsDone;

    private void Awake()
    {
        sm = transform.root.GetComponent<shipManager>();
        sm.sProps.autoRepairs.Add(this);
        sm.sProps.autoRepairCount++;
        sm.SubscribeDraw(GetPressureDraw);
    }

    private void Update()
    {
        if (cooldownTimer > 0) { cooldownTimer -= Time.deltaTime * sm.efficiency; }
        if (pressureCostTimer > 0) { pressureCostTimer -= Time.deltaTime; }
            
        bool weaponsActive = sm.isAI || sm.GetWeaponGroup(sp.groupNum);
        // Keeps the reduced activation draw running for 1.25 seconds after the group is switched
        // off.
        if (weaponsActive) { activationCostTimer = 1.25f; }
        else if (activationCostTimer > 0) { activationCostTimer -= Time.deltaTime; }

        if (cooldownTimer <= 0 && sm.HasAuthority())
        {
            if (weaponsActive)
            {
                sm.ActivateAutoRepairs(sp.groupNum);
            }
        }
    }

    private void GetPressureDraw(ref int draw)
    {
        if (pressureCostTimer > 0) { draw += pressureCost; }
        else if (activationCostTimer > 0) { draw += pressureCost / 4; }
    }

    /// <summary>
    /// Resets per-wave state; t is stamped on the healed part, so later waves skip it until their t
    /// differs by at least cooldownFraction (1.5).
    /// </summary>
    public bool RepairWave(float t)
    {
        repairsDone = 0;
        didRepairs = false;
        if (sb.scrapCount >= repairCost)
        {
            CheckConnectedParts(sp, 0, t);
            if (repairsDone > 0)
            {
                sb.scrapCount -= repairCost;
                a.Play();
                if (!sm.autoRepairSound.isPlaying)
                {
                    sm.autoRepairSound.Play();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Depth-first search over neighbor indices up to repairRange hops. It heals the first damaged
    /// eligible neighbor by at most maxRepairPerWave (a part at 850 of 1000 gets 100) and stops the
    /// whole search through didRepairs. Only undamaged eligible parts are descended into, and
    /// visited parts are not recorded, so a part can be reached along several paths.
    /// </summary>
    private void CheckConnectedParts(shipPart s, int depth, float lastRepairTime)
    {
        if (didRepairs) { return; }// done repairs already
        if (depth > repairRange) { return; }// hit max range

        int[] neighbors = s.props.neighbors;

        foreach (int i in neighbors)
        {
            if (i != s.partNum && !didRepairs)// don't check own part
            {
                shipPart neighbor = sm.sProps.parts[i];
                if (neighbor && neighbor.alive && neighbor.autoRepairable && Mathf.Abs(lastRepairTime - neighbor.lastRepairTime) >= cooldownFraction) // neighbor exists, is alive, autorepairs and is off cooldown
                {
                    if (neighbor.hp < neighbor.props.maxHp) // damaged
                    {
                        int hpToRepair = Mathf.Clamp(neighbor.props.maxHp - neighbor.hp, 0, maxRepairPerWave);
                        repairsDone += hpToRepair;
                        pressureCostTimer = pressureCostTime;
                        didRepairs = true;
                        damageManager.DamagePart(neighbor, -hpToRepair);
                        neighbor.lastRepairTime = lastRepairTime;
                        return;
                    }
                    else
                    {
                        CheckConnectedParts(sm.sProps.parts[i], depth + 1, lastRepairTime);
                    }
                }
            }
        }
    }
}
