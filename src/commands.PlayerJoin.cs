/*
 * Runs a server-side coroutine that brings a joining or reconnecting client up to the live match
 * state, plus small serializable payload classes. SyncToLobbyPlayer first waits for the match to
 * start, for any host player to finish loading, and for the connection and observers to be ready.
 * It then copies difficulty and captaincy from the lobby player and sends a long run of RPCs
 * (cargo, airships, players, teams, weather, ship state, cells, island owners), waiting for client
 * check-ins between steps. Depending on the lobby game mode it then spawns or attaches the
 * player's ship and sets completelyLoadedIn on both this object and pc.cmds. It ends with pings
 * and other world state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;


public partial class commands : NetworkBehaviour
{
    /// <summary>
    /// Writes nothing and returns false, so the component never reports changed state through this
    /// serializer.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer,bool forceAll) {
        
        return false;
    } 
    /// <summary>
    /// Pairs an id with a hit-point value, both ushort, so each lies in 0 to 65535; the empty
    /// constructor allows creating one with both fields at zero.
    /// </summary>
    [Serializable] public class TreeSyncBatch
    {
        public ushort hp;
        public ushort id;
        public TreeSyncBatch() { }
        public TreeSyncBatch(ushort newid, ushort newhp) { hp = newhp; id = newid; }

    }
    /// <summary>
    /// ids starts at -1 rather than 0 until it is assigned.
    /// </summary>
    [Serializable] public class CargoSync { public int ids = -1; public short cargoTypes; public Vector3 p;public bool pickedUp; }

    /// <summary>
    /// Flattens a Vector2Int cell location into two ints; the island-owner sync builds one for each
    /// captureable cell.
    /// </summary>
    [Serializable] public class IslandOwnerSync { public int x; public int y; public int owner; public IslandOwnerSync(Vector2Int location, int owner) { this.x = location.x; this.y = location.y; this.owner = owner; } public IslandOwnerSync() { } }
    public override void PreStartClient() {

    }

    /// <summary>
    /// Reads nothing, matching OnSerialize, which writes nothing.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        
    }

    

    

    
    /// <summary>
    /// Carries the outputs of SpawnCaptainsShip back to the caller through a callback, because an
    /// iterator coroutine cannot return a value.
    /// </summary>
    private class ShipBuildingResults 
    {
        public shipManager ship, fort;
        public bool fortSpawned;

        public ShipBuildingResults(shipManager s, shipManager f, bool fb) 
        {
            ship = s;
            fort = f;
            fortSpawned = fb;
        }
    }
    /// <summary>
    /// Each wait loop yields one physics step at a time, and the pc checks after waits end the
    /// coroutine when the player has gone.
    /// </summary>
    IEnumerator SyncToLobbyPlayer(NetworkConnection conn, GameObject lobbyPlayer) {
        #region Integrity Checks
        while (GMData.GMDataScript.matchStarted == false) { yield return new WaitForFixedUpdate(); }    
        // A remote joiner waits while a local host player exists and is not yet fully loaded; the
        // local player itself skips this wait.
        while (playercontrol.localPC && !playercontrol.localPC.cmds.completelyLoadedIn && !pc.isLocalPlayer) 
        { 
            yield return new WaitForFixedUpdate(); 
        }

        //If the PLayer has left
        if (!pc) 
        {
            Debug.Log("lost target");
            yield break;
        }

        //Ensures the conn is ready
        while (conn!=null && !conn.isReady)
        {
            // A null conn skips this wait entirely.
            yield return new WaitForFixedUpdate();   
        }

        //If the PLayer has left
        if (!pc)
        {
            Debug.Log("lost target");
            yield break;
        }

        //Sync the lobby player
        while (GetComponent<NetworkIdentity>().observers == null) 
        {
            yield return new WaitForFixedUpdate();
        }

        //Add observer if not already synced (for reconnecting players)
        if (!GetComponent<NetworkIdentity>().observers.Contains(conn))
        {
            // The Contains check stops a reconnecting player's connection from being added as an
            // observer twice.
            GetComponent<NetworkIdentity>().AddObserver(conn);
        }

        //Set the starting teamData
        lpm = lobbyPlayer.GetComponent<lobbyPlayerManager>();
        // The lobby-selected difficulty is the default; a crew member's value is replaced by their
        // captain's further down.
        int diff = lpm.playerSelectedDifficulty;
        pc.cmds.ownerDifficulty = ownerDifficulty = diff;

        //Set the player as synchedas their selected difficulty, and see if they are a captain
        lpm.CallRpcSetLaunched();
        lpm.launched = true;
        bool isCaptain = lpm.IsCaptain();

        //Set lobby variables to match a captain
        if (!isCaptain)
        {
            // A crew member whose team number is negative is told why by RPC and then removed by
            // delayedKick, and syncing stops.
            if (lpm.playerTeamNum < 0) 
            {
                Debug.Log("Captain lost"); 
                CallRpcSelfKick((int)DMTeamManager.KickReasons.captain); 
                StartCoroutine(delayedKick());
                yield break;
            }
            var captain = DMTeamManager.DMTM.teamData.GetCaptain(lpm.playerTeamNum, lpm.playerCaptainNum);
            // If no captain is found, the player keeps their own selected difficulty.
            if (captain) pc.cmds.ownerDifficulty = ownerDifficulty = captain.playerSelectedDifficulty;
        }
        else 
        {
            // Only a captain copies the lobby clan id; the team loop below compares it to form
            // clan alliances.
            pc.hpModule.clanId = lpm.clanID;
        }
        #endregion

        CallRpcStartResync();
        
        yield return new WaitForSeconds(0.5f);

        // The flag is cleared before the confirmation RPC goes out, and the wait follows the
        // request.
        reconnectCheckIn = false;
        CallRpcGenericConfirmation();
        yield return WaitForCheckIn();

        //Sync cargo
        yield return SyncCargo();

        //Build the airships
        CallRpcSetSyncProgress("Building Ships", 0, 1);
        // The array is a snapshot, so the ship-state loop below visits the same ships even if the
        // live list changes meanwhile.
        shipManager[] airShips = GMData.GMDataScript.allAirships.ToArray();
        yield return SpawnAirships(airShips);
        yield return new WaitForSeconds(0.5f);

        //Sync the players
        CallRpcSetSyncProgress("Syncing Players", 0, 1);
        // The joining connection is marked ready for battle and made an observer of cmds before
        // players are staggered in.
        NetworkManager.singleton.GetComponent<lobbyOverrides>().connectionsReadyForBattle.Add(pc.connectionToClient);
        cmds.GetComponent<NetworkIdentity>().AddObserver(pc.connectionToClient);
        CallRpcSyncCell(cmds.gameObject, cmds.cell.x, cmds.cell.y);
        yield return DMTeamManager.DMTM.StaggerStart(this);
        yield return SyncPlayerHitpoints();

        //SyncTeams
        if (pc.hpModule.team > -1)
        {
            // Only teams with players are sent. Example: a captain with clan 7 joining team 2
            // while team 4 has players and clan 7 makes both teams add each other as allies, and
            // each side gets an RpcAddAlly naming the other.
            for (int i = 0; i < GMData.GMDataScript.teamData.Length; i++)
            {
                var curr = GMData.GMDataScript.teamData[i];
                if (curr.playersOnTeam > 0) 
                {
                    CallRpcSyncAllies(i, curr.GetAllies(), curr.HasSkullBounty(), curr.clanID);

                    if (i != pc.hpModule.team && isCaptain && pc.hpModule.clanId != 0 && pc.hpModule.clanId == curr.clanID)
                    {
                        curr.AddAlly(pc.hpModule.team);
                        GMData.GMDataScript.teamData[pc.hpModule.team].AddAlly(i);
                        curr.livingPlayers.First().pc.cmds.CallRpcAddAlly(pc.gameObject, true);
                        pc.cmds.CallRpcAddAlly(curr.livingPlayers.First().gameObject, true);
                    }
                    // Each synced team is followed by a 0.1 second pause.
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        yield return new WaitForSeconds(0.1f);

        //Sync installation location
        if (GMData.GMDataScript.installationCell)
        {
            CallRpcSyncInstallationLocation(GMData.GMDataScript.installationCell.location.x, GMData.GMDataScript.installationCell.location.y);
        }


        //If the player is a captain, ask for spawn locations for them
        if (isCaptain)
        {
            CallRpcAskForPreferedSpawn();
        }

        //Sync Weather
        CallRpcSyncWeather(GMData.GMDataScript.newWeather);
        yield return new WaitForSeconds(0.5f);

        //Sync Airships
        shipManager sm;
        // Every ship is checked again after the check-in, since it can be destroyed while the
        // client confirms it.
        for (int i = 0; i < airShips.Length; i++)
        {
            sm = airShips[i];
            if (sm)
            {
                CallRpcRequestAirshipCompleteConfirmation(sm.gameObject);
                yield return WaitForCheckIn();
                if (sm)
                {
                    yield return SyncShipState(sm, 16, 2);
                }
                else
                {
                    Debug.Log("Ship destroyed while syncing");
                }
            }
        }

        yield return new WaitForSeconds(0.5f);

        // Both completion flags are set before the optional cell sync, so they do not depend on
        // it.
        reconnectCompleted = true;
        pc.cmds.reconnectCompleted = true;
        //Sync the cells
        if (!pc.isLocalPlayer && GMData.GMDataScript.syncCellsOnConnect) 
        {
            CallRpcSetSyncProgress("Syncing  Map State", 0, 1);
            int total = CellManager.cellManager.cellsOnMap.Length;
            int current = 0;

            CellData[] allCells = CellManager.cellManager.cellsOnMap;

            CellData curr;
            // Cells sync one at a time with their defender ships. Progress is reported as a count,
            // for example 3 of 400.
            for (int i = 0; i < allCells.Length; i++)
            {
                curr = allCells[i];
                yield return pc.cmds.SyncCell(curr);

                foreach(shipManager sms in curr.defenderShips) 
                {
                    if (sms) CallRpcIslandDefenderShip(sms.gameObject, curr.location.x, curr.location.y);
                }

                
                current++;
                CallRpcSetSyncProgress(string.Empty, current, total);
            }

            //Sync island owners
            List<IslandOwnerSync> islandOwners = new List<IslandOwnerSync>();
            CellData[] allCellsIslandInfo = CellManager.cellManager.cellsOnMap;
            for (int i = 0; i < allCellsIslandInfo.Length; i++)
            {
                curr = allCellsIslandInfo[i];
                if (curr.captureable)
                {
                    islandOwners.Add(new IslandOwnerSync(curr.location, curr.islandOwner));
                }
            }

            CallRpcSyncIslandOwners(islandOwners.ToArray());

            
        }

        //Sync Influencers
        StartCoroutine(SyncCellInfluencers());


        // The mode-specific ship setup runs only while the map data reports captainInProgress.
        if (DMTeamManager.DMTM.GetMapData().captainInProgress)
        {
            switch (lpm.expeditionGameMode)
            {
                
                case (int)DMTeamManager.DMGameModes.squad:
                    if (lpm.playerTeamNum > -1)
                    {
                        if (isCaptain)
                        {
                            ShipBuildingResults sbr = null;

                            // The spawn choice gets a 10 second budget, counted per frame, and
                            // frames where thinkingAboutInitialSpawnLocation is set do not count.
                            // Example: 4 seconds of thinking stretches the wait to about 14
                            // seconds.
                            if (!requestedInitialSpawnLocation) 
                            {
                                CallRpcSetSyncProgress("Waiting for Spawn Point Selection", 0, 1);
                                float elapsed = 0f;
                               while (elapsed < 10f&!requestedInitialSpawnLocation) 
                                {
                                    if(!thinkingAboutInitialSpawnLocation)elapsed += Time.deltaTime;
                                    yield return true; 
                                }
                            }
                            

                            CallRpcSetSyncProgress("Building Your Ship", 0, 1);
                            GMData.GMDataScript.teamData[lpm.playerTeamNum].captainShares = lpm.captainShares;
                            GMData.GMDataScript.teamData[lpm.playerTeamNum].crewShares = lpm.crewShares;
                            // Incoming position data is ignored while the ship is built and paid
                            // for, and turned back on just after the player is released.
                            pc.cmds.positionSync.ignorePositionData = true;

                            // The callback stores the results in sbr, which the charge and release
                            // steps then read.
                            yield return SpawnCaptainsShip(delegate (ShipBuildingResults returnValue) { sbr = returnValue; });

                            yield return ChargeCaptainForShips(sbr.fortSpawned, sbr.ship, sbr.fort);

                            CallRpcReleaseAllPlayers(GMData.GMDataScript.matchTime);
                            CallRpcFinishResync(sbr.ship.gameObject);
                            pc.cmds.CallRpcLinkPlayers(lpm.gameObject, pc.gameObject);

                            pc.cmds.positionSync.ignorePositionData = false;

                            completelyLoadedIn = true;
                            pc.cmds.completelyLoadedIn = true;
                        }
                        else
                        {
                            CallRpcSetSyncProgress("Joining Crew", 0, 1);
                            // Crew members locate their captain's ship instead of building one.
                            yield return LookForCaptainsShip(lpm.playerTeamNum,lpm.playerCaptainNum);
                            if (lpm.playerTeamNum > -1 && pc.originalHomeShip)
                            {
                                yield return new WaitForSeconds(1f);
                                // The home ship can be lost during the one second wait, while it is
                                // built or before the check-in: the player is disconnected.
                                if (!pc.originalHomeShip) { pc.connectionToClient.Disconnect(); yield break; }
                                shipManager crewShip = pc.originalHomeShip.GetComponent<shipManager>();
                                // The wait ends either when the ship finishes or when it is
                                // destroyed, and the next line tells the two apart.
                                yield return new WaitUntil(() => !crewShip || crewShip.IsDone());
                                if (!crewShip) { pc.connectionToClient.Disconnect(); yield break; }
                                CallRpcRequestAirshipCompleteConfirmation(crewShip.gameObject);
                                yield return WaitForCheckIn();

                                if (!pc.originalHomeShip) { pc.connectionToClient.Disconnect(); yield break; }
                                // After the player has confirmed the crew ship, one AI gunner is
                                // removed from it.
                                crewShip.RemoveAIGunner();

                                // The team's extraction point is sent only when extraction is
                                // allowed.
                                if (GMData.GMDataScript.allowExtraction)
                                {
                                    Vector2Int pos = GMData.GMDataScript.teamData[lpm.playerTeamNum].extractionPoint;
                                    CallRpcSendExtractionPoint(pos.x, pos.y);
                                }

                                SyncContracts();
                            }

                            completelyLoadedIn = true;
                            pc.cmds.completelyLoadedIn = true;
                        }
                    }
                    break;
                case (int)DMTeamManager.DMGameModes.siege:
                    // With an active siege the player joins as crew. Here the loaded flags are set
                    // before the ship checks, unlike in squad mode.
                    if (GMData.GMDataScript.activeSiege)
                    {
                        CallRpcSetSyncProgress("Joining Crew", 0, 1);
                        yield return LookForCaptainsShip(lpm.playerTeamNum, lpm.playerCaptainNum);
                        completelyLoadedIn = true;
                        pc.cmds.completelyLoadedIn = true;

                        if (lpm.playerTeamNum > -1 && pc.originalHomeShip)
                        {
                            yield return new WaitForSeconds(1f);
                            // Same guard as in squad mode.
                            if (!pc.originalHomeShip) { pc.connectionToClient.Disconnect(); yield break; }
                            shipManager crewShip = pc.originalHomeShip.GetComponent<shipManager>();
                            yield return new WaitUntil(() => !crewShip || crewShip.IsDone());
                            if (!crewShip) { pc.connectionToClient.Disconnect(); yield break; }
                            CallRpcRequestAirshipCompleteConfirmation(crewShip.gameObject);
                            yield return WaitForCheckIn();

                            if (!pc.originalHomeShip) { pc.connectionToClient.Disconnect(); yield break; }
                            crewShip.RemoveAIGunner();
                        }
                    }
                    else
                    {
                        CallRpcSetSyncProgress("Looking For Location", 0, 1);

                        CellData cell = null;
                        shipManager sfsm = null;
                        int team = lpm.playerTeamNum;
                        List<CellData> sourceCells = new List<CellData>();
                        int spawnCount = 0;
                        
                        int tries = 0;
                        // Asks again every physics step with a growing tries count until at least
                        // one fort spawn cell comes back.
                        while (spawnCount < 1)
                        {
                            sourceCells = CellManager.cellManager.GetSiegeFortSpawnCells(tries, lpm, lpm.selectedSiegeShip);
            
                            
                            spawnCount = sourceCells.Count();
                            yield return new WaitForFixedUpdate();
                            tries++;
                        }
                        CellData.ExpeditionSiege esg = null;
                        CallRpcSetSyncProgress("Building Siege Fort", 0, 1);

                        // Each attempt picks a random candidate, snaps the player to its fortress
                        // spawn, moves a remote client there, and waits 0.5 seconds before
                        // spawning. A failed spawn waits 1 second and picks again, possibly the
                        // same cell.
                        while (!sfsm)
                        {

                            // The int overload of Random.Range excludes its upper bound, so every
                            // index from 0 to spawnCount-1 can be chosen.
                            cell = sourceCells[UnityEngine.Random.Range(0, spawnCount)];
                            esg = cell.expeditionSieges[0];

                            pc.cmds.positionSync.SnapToPosition(esg.fortressSpawn.position, Quaternion.identity);
                            if(!pc.isLocalPlayer)CallRpcSummonPlayer(pc.transform.position);

                            yield return new WaitForSeconds(0.5f);
                            sfsm = cell.SpawnSiegeFort(team, pc);

                            if (!sfsm)
                            {
                                yield return new WaitForSeconds(1);

                            }
                        }
                        sfsm.ServerBuffShip(1f, 0, 1.5f);
                        yield return new WaitUntil(() => sfsm.IsDone());


                        CallRpcRequestAirshipCompleteConfirmation(sfsm.gameObject);
                        yield return WaitForCheckIn();

                        // The fort's cost is cleared and two AI gunners are added once the client
                        // has confirmed it.
                        sfsm.sProps.ClearShipCost();
                        sfsm.AddAIGunner();
                        sfsm.AddAIGunner();



                        // The fort is the home-ship default; a captain ship built below replaces
                        // it.
                        sm = sfsm;




                        // A captain ship is built only if there is a player ship file and
                        // selectedSiegeShip is set.
                        if (lpm.playerShip != null & lpm.selectedSiegeShip)
                        {
                            shipManager captainShip;

                            CallRpcSetSyncProgress("Building Your Ship", 0, 1);

                            {
                                // The captain ship spawns at the ship spawn of the same siege
                                // entry as the fort and becomes the team's flagship and original
                                // flagship.
                                GameObject capServerShip = AirshipGenerator.AsyncFileToShip(lpm.playerShip, esg.shipSpawn.position, Quaternion.identity, cmds, 5, lpm.playerTeamNum, false);
                                captainShip = capServerShip.GetComponent<shipManager>();
                                pc.cmds.SetShipPilot(capServerShip, true);

                                GMData.GMDataScript.teamData[lpm.playerTeamNum].originalFlagShip = captainShip;
                                GMData.GMDataScript.teamData[lpm.playerTeamNum].flagShip = captainShip;

                                pc.cmds.SetShipPilot(capServerShip, true);

                                sm = captainShip;
                            }

                            yield return new WaitUntil(() => captainShip.IsDone());
                            CallRpcRequestAirshipCompleteConfirmation(captainShip.gameObject);
                            yield return WaitForCheckIn();

                            captainShip.AddAIGunner();
                            captainShip.AddAIGunner();

                            // A ship carrying a skull bounty puts the bounty on the whole team.
                            if (captainShip.skullBounty)GMData.GMDataScript.teamData[lpm.playerTeamNum].SetTeamSkullBounty();

                            captainShip.sProps.ClearShipCost();
                        }

                        // The home ship is the captain ship when one was built, otherwise the
                        // siege fort.
                        pc.homeShip = pc.originalHomeShip = sm;
                        CallRpcReleaseAllPlayers(GMData.GMDataScript.matchTime);
                        CallRpcFinishResync(pc.originalHomeShip.gameObject);
                        pc.cmds.CallRpcLinkPlayers(lpm.gameObject, pc.gameObject);

                        completelyLoadedIn = true;
                        pc.cmds.completelyLoadedIn = true;
                    }
                    break;
            }
        }

        // Sent only when bonusActivity is zero or above.
        if(GMData.GMDataScript.bonusActivity>=0) CallRpcSyncBonusInfluenceActivity(GMData.GMDataScript.bonusActivity);

        if (GMData.GMDataScript.escortArtifact.gameObject.activeSelf) CallRpcSetEscortPosition(GMData.GMDataScript.escortArtifact.transform.position);

        if(GMData.GMDataScript.activeSynthesizer) GMData.GMDataScript.activeSynthesizer.SendSyncMessage(this);

        // With no pirate king the null-conditional passes null to the RPC.
        CallRpcSyncPirateKing(GMData.GMDataScript.pirateKing?.gameObject);

        if (GMData.GMDataScript.raceManager.IsRaceActive())
            CallRpcSyncRaceRoute(GMData.GMDataScript.raceManager.activeRaceID, GMData.GMDataScript.raceManager.raceStartsAtTime);
        
        //Syncs player pings
        if (pc.hpModule.team > -1) 
        {
            // Each team's captain and crew pings are sent only if placed, with a 0.1 second pause
            // after each team.
            for (int i = 0; i < GMData.GMDataScript.teamData.Length; i++)
            {
                GMData.GameTeamData gtd = GMData.GMDataScript.teamData[i];
                if (gtd.captainPingPlaced)CallRpcSyncIssuedPing(gtd.captainPingLocation, gtd.captainPingType, true, i);
                if(gtd.crewPingPlaced)CallRpcSyncIssuedPing(gtd.crewPingLocation, gtd.crewPingType, false, i);

                yield return new WaitForSeconds(0.1f);
            }
        }

        ClearDontDeleteShip();
    }

    
    

}
