using System;
using UnityEngine;

/// <summary>
/// The brain of an AI ship (shipManager.aiBrain): while no player holds the helm, the ship steers
/// each physics step toward the ship it attacks, or the cell it defends or journeys to, and fires
/// the weapon groups that face its target.
/// </summary>
public class AutoPilot : MonoBehaviour
{
    [NonSerialized] public shipManager shipToAttack;
    [NonSerialized] public Vector2Int journeyTarget;
    [NonSerialized] public bool defendCell;
    [NonSerialized] public Vector2Int cellToDefend;

    public float cruiseAltitude = 80f;
    public float engageRange = 250f;
    public float defendRange = 700f;

    private shipManager sm;

    private void Awake()
    {
        sm = GetComponent<shipManager>();
        if (CellManager.cellManager)
        {
            journeyTarget = CellManager.cellManager.GetCellOfPosition(transform.position);
        }
    }

    public static void AIDefendCell(shipManager sm, Vector2Int cell)
    {
        // An island's encounter ship is spawned without the AI flag; defending hands it to the AI.
        if (!sm.aiBrain)
        {
            sm.isAI = true;
            sm.aiBrain = sm.gameObject.AddComponent<AutoPilot>();
        }
        sm.aiBrain.defendCell = true;
        sm.aiBrain.cellToDefend = cell;
        sm.aiBrain.journeyTarget = cell;
    }

    /// <summary>
    /// Sets the ship's controls; called by shipManager on the side with authority.
    /// </summary>
    public void Steer()
    {
        if (!IsEnemy(shipToAttack))
        {
            shipToAttack = defendCell ? FindEnemy(CellCentre(cellToDefend), defendRange) : FindEnemy(transform.position, engageRange);
        }
        Vector3 goal = shipToAttack ? shipToAttack.transform.position : CellCentre(journeyTarget) + Vector3.up * cruiseAltitude;
        Vector3 local = transform.InverseTransformPoint(goal);
        float distance = new Vector2(local.x, local.z).magnitude;
        bool beaten = sm.sProps.defeated;

        sm.vTurn = beaten ? 0f : Mathf.Clamp(Vector3.SignedAngle(Vector3.forward, new Vector3(local.x, 0f, local.z), Vector3.up) / 30f, -1f, 1f);
        // Closes to half the weapon range of a target, or to the middle of a cell.
        sm.fThrust = !beaten && distance > (shipToAttack ? engageRange / 2f : 50f) ? 1f : 0f;
        sm.uLift = beaten ? 0f : Mathf.Clamp((goal.y - transform.position.y) / 20f, -1f, 1f);

        bool inRange = shipToAttack && distance < engageRange && !beaten;
        sm.firePort = inRange && local.x < 0f;
        sm.fireStarboard = inRange && local.x > 0f;
        sm.fireForward = inRange && local.z > 0f;
        sm.fireAft = inRange && local.z < 0f;
    }

    private bool IsEnemy(shipManager s)
    {
        return sm.VerifyTarget(s) && !GMData.GMDataScript.AreTeamsAllied(sm.team, s.team);
    }

    private shipManager FindEnemy(Vector3 around, float range)
    {
        shipManager best = null;
        float bestDistance = range * range;
        foreach (shipManager s in GMData.GMDataScript.allAirships)
        {
            float d = (s.transform.position - around).sqrMagnitude;
            if (d < bestDistance && IsEnemy(s))
            {
                best = s;
                bestDistance = d;
            }
        }
        return best;
    }

    // Cells are 1024 units wide and the world origin sits on the current cell.
    private static Vector3 CellCentre(Vector2Int cell)
    {
        Vector2Int offset = cell - (CellManager.cellManager ? CellManager.cellManager.currentCell : Vector2Int.zero);
        return new Vector3(offset.x * 1024f, 0f, offset.y * 1024f);
    }
}
