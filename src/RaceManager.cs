using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// Races along a route of checkpoints. The server announces a race and takes each ship's checkpoints in
// order; the first ship through the last one wins the race for its team.
public class RaceManager : MonoBehaviour
{
    [Serializable]
    public class Route { public Transform[] checkpoints = new Transform[0]; }

    public Route[] routes = new Route[0];
    public float checkpointRadius = 60f;
    public int activeRaceID = -1;
    public float raceStartsAtTime;
    // The local crew's next checkpoint.
    public int nextCheckpoint;
    Dictionary<shipManager, int> passed = new Dictionary<shipManager, int>();

    public bool IsRaceActive() => activeRaceID > -1;

    public void AnnounceRace(float startTime, int routeID = -1)
    {
        if (routes.Length == 0) return;
        activeRaceID = routeID < 0 ? UnityEngine.Random.Range(0, routes.Length) : Mathf.Min(routeID, routes.Length - 1);
        raceStartsAtTime = startTime;
        passed.Clear();
        nextCheckpoint = 0;
        if (NetworkServer.active && commands.cmds) commands.cmds.CallRpcSyncRaceRoute(activeRaceID, startTime);
        if (ChatManager.chatManager)
            ChatManager.chatManager.AddMessage("A race starts in " + Mathf.RoundToInt(startTime - GMData.GMDataScript.matchTime) + " seconds.");
    }

    // Server: a checkpoint counts only once the race has started and when it is the ship's next one.
    public void ShipCompletedCheckpoint(shipManager ship, int checkpointID)
    {
        if (!IsRaceActive() || !ship || GMData.GMDataScript.matchTime < raceStartsAtTime) return;
        passed.TryGetValue(ship, out int done);
        if (checkpointID != done) return;
        passed[ship] = ++done;
        if (done < routes[activeRaceID].checkpoints.Length) return;
        int winner = ship.team;
        EndRace(winner);
        if (commands.cmds) commands.cmds.CallRpcEndRace(winner);
    }

    public void PrepareNextCheckpoint(int checkpointID)
    {
        nextCheckpoint = checkpointID + 1;
    }

    public void EndRace(int winner)
    {
        activeRaceID = -1;
        if (!ChatManager.chatManager) return;
        bool ours = playercontrol.localPC && playercontrol.localPC.hpModule.team == winner;
        ChatManager.chatManager.AddMessage(ours ? "Your crew won the race!" : "Team " + winner + " won the race.");
    }

    // The local player's ship reports its next checkpoint once it is close to it.
    void Update()
    {
        if (!IsRaceActive() || !playercontrol.localPC || GMData.GMDataScript.matchTime < raceStartsAtTime) return;
        shipManager ship = playercontrol.localPC.homeShip;
        Transform[] checkpoints = routes[activeRaceID].checkpoints;
        if (!ship || nextCheckpoint >= checkpoints.Length) return;
        if ((ship.transform.position - checkpoints[nextCheckpoint].position).magnitude < checkpointRadius)
        {
            playercontrol.localPC.cmds.CallCmdShipEnteredRaceCheckpoint(ship.gameObject, nextCheckpoint);
            PrepareNextCheckpoint(nextCheckpoint);
        }
    }
}
