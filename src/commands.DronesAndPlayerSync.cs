/*
 * Brings a reconnecting or late-joining player up to date and keeps drone parts in step across
 * peers. Server coroutines walk the existing players and airships, sending state rpcs one object
 * at a time. For ships, the server waits until the client confirms through CmdReconnectCheckIn
 * before it moves on, and the reconnectCheckIn and badCheckIn flags carry that handshake. Drone
 * actions follow one pattern: a Command checks the part and index, forwards an rpc to clients,
 * then applies the change on the server, and the rpc skips the server so a host applies it once.
 * The static Invoke methods at the end unpack incoming Command payloads and run only where a
 * server is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class commands : NetworkBehaviour {
    List<projectile> projectiles = new List<projectile>();
    private ushort MaskPart = 11, ShowPart = 21;

    /// <summary>
    /// Unity's serializer skips this field, so every instance starts at 1 from code rather than
    /// from a value stored on a prefab or in a scene.
    /// </summary>
    [NonSerialized]
    public int ownerDifficulty = 1;
    public int requestedRedeployRegion = -1;

    /// <summary>
    /// Runs on the server. The recovery coroutine is started on onlyThisUser, so it uses that
    /// instance's pc and stops if that object is destroyed or disabled.
    /// </summary>
    [Command]
    void CmdGotNoHomeShip() {
        Debug.Log(pc.hpModule.alias + " was missing home ship");
        onlyThisUser.StartCoroutine(onlyThisUser.ResolveMissingHomeShip());
    }

    /// <summary>
    /// Requests a ship update and waits three seconds. It then either points the client at the
    /// player's original home ship or drops the connection, and does nothing if pc is gone by then.
    /// With RpcFinishResync this forms a retry loop in expedition: a client that receives no ship
    /// sends CmdGotNoHomeShip again. The loop ends only when a ship arrives or the original home
    /// ship is gone and the client is disconnected.
    /// </summary>
    IEnumerator ResolveMissingHomeShip() {
        yield return ShipUpdateRequest(10, 2);
        yield return new WaitForSeconds(3f);
        if (pc) {
            if (pc.originalHomeShip) {
                CallRpcFinishResync(pc.originalHomeShip.gameObject);
            } else {
                pc.cmds.connectionToClient.Disconnect();
            }
        }
    }

    /// <summary>
    /// Copies the lobby player's steam ID onto the player's playerHP and calls ClearScp on the
    /// lobby player. Neither object is null-checked, so both must already exist on every receiving
    /// client.
    /// </summary>
    [ClientRpc]
    public void RpcLinkPlayers(GameObject lobbyPlayer, GameObject player) {
        lobbyPlayerManager lpm = lobbyPlayer.GetComponent<lobbyPlayerManager>();
        playerHP pHP = player.GetComponent<playerHP>();
        lpm.ClearScp();
        pHP.steamId = lpm.steamID;
    }

    /// <summary>
    /// Completes a reconnect on the client. A ship becomes both the original and the current home
    /// ship, then the inventory is dropped and a respawn starts. A null ship arrives when the
    /// object is not present on this client. In expedition the client then asks the server again
    /// and returns early, leaving reconnectCompleted false and the overlay shown. In other modes
    /// the orbit camera is ended.
    /// </summary>
    [ClientRpc]
    void RpcFinishResync(GameObject newHomeShip) {
        if (newHomeShip) {
            shipManager ship = newHomeShip.GetComponent<shipManager>();
            pc.originalHomeShip = ship;
            pc.homeShip = ship;
            pc.hpModule.orbitNextDeath = false;
            pc.inventory.dropAll();
            pc.hpModule.InitiateRespawn();
        } else {
            if (GMData.GMDataScript.GameMode == GameModesData.GameModes.expedition) {
                pc.cmds.CallCmdGotNoHomeShip();
                return;
            } else {
                pc.camCon.EndOrbit();
            }
        }
        // Reached on every path except the expedition retry, so the overlay hides only once a
        // usable outcome has arrived.
        pc.cmds.reconnectCompleted = true;
        UI_HUDManager.HUDCanvas.ShowReconnectOverlay(false);
        ChatManager.chatManager.AddMessage("Sync complete!");
        // Tests the local lobby player's mode, not this player's.
        if (lobbyPlayerManager.localLobbyPM.expeditionGameMode == (int)DMTeamManager.DMGameModes.siege) {
            UI_HUDManager.HUDCanvas.QuestCompletePopup("Siege Joined", "Defend the fort from attacking ships!", string.Empty);
        }
    }

    /// <summary>
    /// A player counts as alive only with hp above 0 and a team of 0 or more. With hp 50 and team
    /// 2, dead is cleared and tpam.Disable(true) is called. With hp 0, Disable(false) is called.
    /// With hp 50 and team -1, neither dead nor tpam changes.
    /// </summary>
    [ClientRpc]
    void RpcSyncHP(GameObject player, int hp) {
        if (!player) {
            Debug.Log("ERROR: Got null player");
            return;
        }
        playerHP pHP = player.GetComponent<playerHP>();
        if (pHP.hp != hp) {
            pHP.hp = hp;
        }
        if (pHP.hp > 0 && pHP.team > -1) {
            pHP.dead = false;
            if (pHP.pc.tpam) {
                pHP.pc.tpam.Disable(true);
            }
        } else if (pHP.hp <= 0 && pHP.pc.tpam) {
            pHP.pc.tpam.Disable(false);
        }
    }

    /// <summary>
    /// Sets cell on the commands component of the given object, which may be a player or its
    /// auxiliary commands object, since SyncPlayerHitpoints sends both.
    /// </summary>
    [ClientRpc]
    void RpcSyncCell(GameObject player, int x, int y) {
        if (!player) {
            Debug.Log("Got null player");
            return;
        }
        player.GetComponent<commands>().cell = new Vector2Int(x, y);
    }

    /// <summary>
    /// The target is broadcast first, and the server applies it itself only when
    /// ClientHasAuthority() is false. A null targetShip is passed on as null with the part number
    /// kept.
    /// </summary>
    [Command]
    public void CmdSyncDroneSwarmTarget(GameObject ship, ushort p, GameObject targetShip, ushort targetPart) {
        CallRpcSyncDroneSwarmTarget(ship, p, targetShip, targetPart);
        if (ClientHasAuthority()) {
            return;
        }
        DroneSwarm drone = GetPartFromShip(ship, p).GetComponent<DroneSwarm>();
        if (targetShip) {
            drone.SyncTarget(targetShip, targetPart);
        } else {
            drone.SyncTarget(null, targetPart);
        }
    }

    /// <summary>
    /// Skipped on peers where ClientHasAuthority() is true and where the ship is not present on
    /// this client.
    /// </summary>
    [ClientRpc]
    public void RpcSyncDroneSwarmTarget(GameObject ship, ushort p, GameObject targetShip, ushort targetPart) {
        if (!ship) {
            return;
        }
        if (ClientHasAuthority()) {
            return;
        }
        DroneSwarm drone = GetPartFromShip(ship, p).GetComponent<DroneSwarm>();
        drone.SyncTarget(targetShip, targetPart);
    }

    /// <summary>
    /// Guards drone commands against a missing ship, a part without a DroneSwarm and an
    /// out-of-range index. With four drones, indexes 0 to 3 pass, while 4 or -1 return false. Count
    /// is read through ICollection, so any drones collection implementing it works.
    /// </summary>
    private bool HasDrone(GameObject ship, ushort p, int droneIndex) {
        if (!ship) {
            return false;
        }
        DroneSwarm swarm = GetPartFromShip(ship, p).GetComponent<DroneSwarm>();
        if (!swarm) {
            return false;
        }
        ICollection drones = swarm.drones;
        return drones != null && droneIndex >= 0 && droneIndex < drones.Count;
    }

    /// <summary>
    /// Validation comes before the rpc, so a bad index is never broadcast. The server deploys after
    /// broadcasting, and because RpcDeployDrone returns on the server, a host deploys once.
    /// </summary>
    [Command]
    public void CmdDeployDrone(GameObject ship, ushort p, byte droneIndex, Vector3 normal) {
        if (!HasDrone(ship, p, droneIndex)) {
            return;
        }
        CallRpcDeployDrone(ship, p, droneIndex, normal);
        GetPartFromShip(ship, p).GetComponent<DroneSwarm>().DeployDrone(droneIndex, normal);
    }

    /// <summary>
    /// If the target has not reached this client yet, the deploy is deferred. The request goes
    /// through the local player's commands object, because a Command must be sent from an object
    /// this client has authority over.
    /// </summary>
    [ClientRpc]
    void RpcDeployDrone(GameObject ship, ushort p, byte droneIndex, Vector3 normal) {
        if (isServer) {
            return;
        }
        if (!ship) {
            return;
        }
        DroneSwarm drone = GetPartFromShip(ship, p).GetComponent<DroneSwarm>();
        if (!drone.target) {
            if (UnityEngine.Application.isEditor) {
                Debug.Log("Got deploy with no target");
            }
            playercontrol.localPC.cmds.CallCmdRequestTarget(ship, p, droneIndex);
        } else {
            drone.DeployDrone(droneIndex, normal);
        }
    }

    /// <summary>
    /// Sends the target and then the deploy, in that order, so the target is set when the deploy
    /// arrives and the client does not ask again. The ships case needs both targetShip and
    /// subTarget, and the airmen case sends the target with part 0. Any other target type, or a
    /// missing target, sends nothing, and the drone stays undeployed on that client.
    /// </summary>
    [Command]
    void CmdRequestTarget(GameObject ship, ushort p, byte droneIndex) {
        if (!HasDrone(ship, p, droneIndex)) {
            return;
        }
        DroneSwarm drone = GetPartFromShip(ship, p).GetComponent<DroneSwarm>();
        switch (drone.targetType) {
            case DroneSwarm.DroneSwarmTargetType.ships:
                if (drone.targetShip && drone.subTarget) {
                    onlyThisUser.CallRpcSyncDroneSwarmTarget(ship, p, drone.targetShip.gameObject, drone.subTarget.partNum);
                    onlyThisUser.CallRpcDeployDrone(ship, p, droneIndex, drone.drones[droneIndex].normal);
                }
                break;
            case DroneSwarm.DroneSwarmTargetType.airmen:
                if (drone.target) {
                    onlyThisUser.CallRpcSyncDroneSwarmTarget(ship, p, drone.target, 0);
                    onlyThisUser.CallRpcDeployDrone(ship, p, droneIndex, drone.drones[droneIndex].normal);
                }
                break;
        }
    }

    /// <summary>
    /// Same broadcast-then-apply pattern as CmdSyncDroneSwarmTarget, but on a Drone component and
    /// without an index check.
    /// </summary>
    [Command]
    public void CmdReverseDrone(GameObject ship, ushort p) {
        CallRpcReverseDrone(ship, p);
        if (ClientHasAuthority()) {
            return;
        }
        GetPartFromShip(ship, p).GetComponent<Drone>().Reverse();
    }

    /// <summary>
    /// Authority is tested before the ship here; either early return skips the reverse.
    /// </summary>
    [ClientRpc]
    void RpcReverseDrone(GameObject ship, ushort p) {
        if (ClientHasAuthority()) {
            return;
        }
        if (!ship) {
            return;
        }
        GetPartFromShip(ship, p).GetComponent<Drone>().Reverse();
    }

    /// <summary>
    /// Only effects are replayed here, and the rpc goes out after validation. On a host,
    /// RpcFireDrone returns because isServer is true. So when another player's commands object
    /// fires, the host plays the effects in this branch instead, with the same ApplyCellShift that
    /// clients use.
    /// </summary>
    [Command]
    public void CmdFireDrone(GameObject ship, ushort p, int droneIndex, Vector3 hitPoint) {
        if (!HasDrone(ship, p, droneIndex)) {
            return;
        }
        CallRpcFireDrone(ship, p, droneIndex, hitPoint);
        if (!isLocalPlayer && isClient) {
            hitPoint = ApplyCellShift(hitPoint);
            GetPartFromShip(ship, p).GetComponent<DroneSwarm>().drones[droneIndex].FireEffects(hitPoint);
        }
    }

    /// <summary>
    /// Skipped on the firing player's own client and on the server, which handled it in
    /// CmdFireDrone. droneIndex is not rechecked here because the Command validated it before
    /// sending.
    /// </summary>
    [ClientRpc]
    void RpcFireDrone(GameObject ship, ushort p, int droneIndex, Vector3 hitPoint) {
        if (isLocalPlayer || isServer) {
            return;
        }
        if (!ship) {
            return;
        }
        hitPoint = ApplyCellShift(hitPoint);
        GetPartFromShip(ship, p).GetComponent<DroneSwarm>().drones[droneIndex].FireEffects(hitPoint);
    }

    /// <summary>
    /// Sent by SyncExistingAirship only for ships whose everHadABounty is set.
    /// </summary>
    [ClientRpc]
    void RpcSyncBounty(GameObject ship, int bounty) {
        ship.GetComponent<shipManager>().AddClientBounty(bounty);
    }

    /// <summary>
    /// Server coroutine that sends every other ready player's HP, tool, equipment and cell, one
    /// player per fixed step so the messages are spread out. The list is copied first because
    /// OnDestroy can remove entries from readyGamePlayerList during the yields, and changing a List
    /// while it is enumerated throws.
    /// </summary>
    IEnumerator SyncPlayerHitpoints() {
        List<GameObject> list = new List<GameObject>(DMTeamManager.DMTM.readyGamePlayerList);
        foreach (GameObject player in list) {
            if (player && player != pc.gameObject) {
                playerHP pHP = player.GetComponent<playerHP>();
                if (pHP) {
                    CallRpcSyncHP(player, pHP.hp);
                    int toolID;
                    int equipment;
                    // A player local to this process has first-person tool state, and everyone
                    // else is read from tpam. A toolID of -1 means no tool and is sent with the
                    // flag false.
                    if (pHP.isLocalPlayer) {
                        toolID = pHP.pc.activeTool ? pHP.pc.activeTool.toolID : -1;
                        equipment = pHP.pc.inventory.equipedEquipment;
                    } else {
                        toolID = pHP.pc.tpam.activeToolID;
                        equipment = pHP.pc.tpam.equipedEquipment;
                    }
                    CallRpcSyncTool(player, toolID > -1, toolID, equipment);
                    commands playerCmds = pHP.pc.cmds;
                    int x = playerCmds.cell.x;
                    int y = playerCmds.cell.y;
                    CallRpcSyncCell(player, x, y);
                    // The auxiliary commands object gets the same cell as its player.
                    CallRpcSyncCell(playerCmds.auxiliaryCommands.gameObject, x, y);
                    yield return new WaitForFixedUpdate();
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Replays one ship to this connection. AddObserver makes the ship visible to it, and the build
    /// rpc goes first so the later rpcs refer to an existing object. With syncShip false, the ship
    /// goes to a spawn point picked by i modulo the point count (i 5 with 3 points gives point 2),
    /// with no rotation. The client is then asked to confirm once the ship has combined, and
    /// SyncShipState runs only after that check-in.
    /// </summary>
    IEnumerator SyncExistingAirship(shipManager sm, int i, int batchSize, int batchClumpSize, bool syncShip = true) {
        sm.GetComponent<NetworkIdentity>().AddObserver(pc.connectionToClient);
        Vector3 position;
        Quaternion rotation;
        if (syncShip) {
            position = sm.transform.position;
            rotation = sm.transform.rotation;
        } else {
            position = GMData.GMDataScript.spm.spawnPoints[i % GMData.GMDataScript.spm.spawnPoints.Length].transform.position;
            rotation = Quaternion.identity;
        }
        CallRpcBuildAirship(sm.gameObject, rotation, position, sm.sProps.buildInstructions.save, sm.sProps.buildInstructions.ai, sm.spawnedOnTeam);
        CallRpcSetPilot(sm.gameObject, sm.pilot);
        // Cosmetics are sent only when at least one colour swap was applied.
        if (sm.colorSwapsApplied.Length != 0) {
            CallRpcSetShipCosmetics(sm.gameObject, sm.colorSwapsApplied);
        }
        CallRpcFirstSetShipTeam(sm.gameObject, sm.team);
        if (sm.everHadABounty) {
            CallRpcSyncBounty(sm.gameObject, sm.bounty);
        }
        if (sm.sProps.installationShip) {
            CallRpcSyncInstallationShip(sm.gameObject);
        }
        if (sm.aiBrain) {
            if (sm.aiBrain.defendCell) {
                CallRpcSyncCellDefense(sm.gameObject, sm.aiBrain.cellToDefend.x, sm.aiBrain.cellToDefend.y);
            }
            if (sm.aiBrain.shipToAttack) {
                CallRpcSyncShipAttackTarget(sm.gameObject, sm.aiBrain.shipToAttack.gameObject);
            }
        }
        CallRpcSyncBuff(sm.gameObject, sm.dmgBuff, sm.buffEffect, sm.hpBuff);
        if (sm.crewOrders != AICrewOrderType.none) {
            sm.CallRpcSyncOrders((int)sm.crewOrders);
        }
        // Uses this object's lpm mode, so siege ships outside siege mode get no siege rpc.
        if (sm.siegeShip && lpm.expeditionGameMode == (int)DMTeamManager.DMGameModes.siege) {
            CallRpcSyncSiegeShip(sm.gameObject);
        }
        CallRpcRequestAirshipCompleteConfirmation(sm.gameObject);
        yield return WaitForCheckIn();
        // badCheckIn stays true if any ten-second round ran out, even when a later retry
        // succeeded.
        if (badCheckIn) {
            Debug.Log(pc.hpModule.name + " failed a check in after build");
        }
        if (syncShip) {
            yield return SyncShipState(sm, batchSize, batchClumpSize);
        }
        yield break;
    }

    [ClientRpc]
    public void RpcSyncInstallationShip(GameObject ship) {
        shipManager sm = ship.GetComponent<shipManager>();
        GMData.GMDataScript.AddInstallationShip(sm);
    }

    /// <summary>
    /// Registers the ship as a defender of cell (x, y), on pure clients only.
    /// </summary>
    [ClientRpc]
    public void RpcIslandDefenderShip(GameObject ship, int x, int y) {
        if (isServer) {
            return;
        }
        if (!ship) {
            return;
        }
        shipManager sm = ship.GetComponent<shipManager>();
        CellManager.cellManager.GetCellData(x, y).AddDefender(sm);
    }

    /// <summary>
    /// AIDefendCell needs a finished ship. If IsDone() is false, the call is queued through
    /// SubscribeFinalize with the coordinates captured.
    /// </summary>
    [ClientRpc]
    public void RpcSyncCellDefense(GameObject ship, int cellLocationX, int cellLocationY) {
        if (isServer) {
            return;
        }
        shipManager sm = ship.GetComponent<shipManager>();
        if (sm.IsDone()) {
            AutoPilot.AIDefendCell(sm, new Vector2Int(cellLocationX, cellLocationY));
            return;
        }
        sm.SubscribeFinalize(delegate () {
            AutoPilot.AIDefendCell(sm, new Vector2Int(cellLocationX, cellLocationY));
        });
    }

    [ClientRpc]
    void RpcSyncBuff(GameObject ship, float damageMult, int effect, float hpMult) {
        ship.GetComponent<shipManager>().ApplyBuffClient(damageMult, effect, hpMult);
    }

    /// <summary>
    /// Waits for reconnectCheckIn on this instance. Each round polls every fixed step for ten
    /// seconds of accumulated fixedDeltaTime, which is 500 steps at 0.02. If nothing arrives, it
    /// sets badCheckIn, sends RpcGenericConfirmation to prompt a fresh check-in and starts another
    /// round. There is no limit on rounds, so the caller waits until a check-in arrives or the
    /// coroutine is stopped.
    /// </summary>
    IEnumerator WaitForCheckIn() {
        reconnectCheckIn = false;
        badCheckIn = false;
        for (; ; ) {
            for (float time = 0f; time < 10f; time += Time.fixedDeltaTime) {
                yield return new WaitForFixedUpdate();
                if (reconnectCheckIn) {
                    yield break;
                }
            }
            badCheckIn = true;
            CallRpcGenericConfirmation();
            Debug.Log(pc.hpModule.alias + " failed to check in, trying again");
        }
    }

    /// <summary>
    /// The client replies through GenericCheckIn, which waits until the local player exists and
    /// then sends CmdReconnectCheckIn from it.
    /// </summary>
    [ClientRpc]
    void RpcGenericConfirmation() {
        StartCoroutine(GenericCheckIn());
    }

    IEnumerator GenericCheckIn() {
        yield return new WaitUntil(() => playercontrol.localPC);
        pc.cmds.CallCmdReconnectCheckIn();
        yield break;
    }

    [ClientRpc]
    void RpcRequestAirshipCompleteConfirmation(GameObject ship) {
        StartCoroutine(WaitUntilShipComplete(ship));
    }

    /// <summary>
    /// Sets the flag on onlyThisUser, so WaitForCheckIn sees it only when it runs on that instance.
    /// </summary>
    [Command]
    void CmdReconnectCheckIn() {
        onlyThisUser.reconnectCheckIn = true;
    }

    /// <summary>
    /// A destroyed ship also ends the wait, so a ship removed mid-build still produces a check-in.
    /// </summary>
    IEnumerator WaitUntilShipComplete(GameObject ship) {
        yield return new WaitUntil(() => !ship || ship.GetComponent<shipManager>().combinesComplete);
        pc.cmds.CallCmdReconnectCheckIn();
        yield break;
    }

    /// <summary>
    /// Ignored on a server with no client. The object is reactivated before use, and the team
    /// passes through AlterTeam before it is applied.
    /// </summary>
    [ClientRpc]
    public void RpcSetPlayerTeam(GameObject player, GameObject lobbyPlayer, int team, int crew, bool captain, bool mod, int[] cosmetics, string alias, ulong clanID) {
        if (isServer && !isClient) {
            return;
        }
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        team = GMData.GMDataScript.AlterTeam(team);
        SetPlayerTeam(player, lobbyPlayer, team, crew, captain, mod, cosmetics, alias, clanID);
    }

    /// <summary>
    /// Edge extraction places a beacon 1024 units per cell away from the current cell, at height
    /// 150. For example, extraction x 5 while in cell x 3 gives beacon x 2048. The danger zone
    /// centre follows the beacon's x and z. Without edge extraction, only a compass marker with
    /// different flags is added.
    /// </summary>
    [ClientRpc]
    void RpcSendExtractionPoint(int x, int y) {
        if (GMData.GMDataScript.md.allowEdgeExtraction) {
            Vector2Int point = new Vector2Int(x, y);
            Debug.Log("Extraction at: " + point);
            extractionPoint = point;
            GameObject beacon = Instantiate(GMData.GMDataScript.extractionBeaconPrefab);
            Vector3 beaconPosition = new Vector3(1024 * (x - CellManager.cellManager.currentCell.x), 150f, 1024 * (y - CellManager.cellManager.currentCell.y));
            beacon.transform.position = beaconPosition;
            GMData.GMDataScript.dangerZoneParameters.x = beaconPosition.x;
            GMData.GMDataScript.dangerZoneParameters.y = beaconPosition.z;
            UI_HUDManager.HUDCanvas.AddCompassMarker(0, new UI_HUDManager.CompassMarker(new Vector2Int(x, y), Vector3.zero), "", true, true, true);
            return;
        }
        UI_HUDManager.HUDCanvas.AddCompassMarker(0, new UI_HUDManager.CompassMarker(), "", false, true, false);
    }

    /// <summary>
    /// The steam ID is copied only when neither the lobby player nor the player is local. A team of
    /// -1 stays off every team list, and any other value indexes teamData, so it must be in range.
    /// For remote players, tpam is used directly and must exist.
    /// </summary>
    void SetPlayerTeam(GameObject player, GameObject lobbyPlayer, int team, int crew, bool captain, bool mod, int[] cosmetics, string alias, ulong clanID) {
        if (!player) {
            Debug.Log("Error: Set null player's team");
            return;
        }
        playerHP pHP = player.GetComponent<playerHP>();
        lobbyPlayerManager lpm = null;
        if (lobbyPlayer) {
            lpm = lobbyPlayer.GetComponent<lobbyPlayerManager>();
        }
        if (lpm) {
            pHP.pc.cmds.lpm = lpm;
            if (!lpm.isLocalPlayer && !pHP.isLocalPlayer) {
                pHP.steamId = lpm.steamID;
            }
            lpm.ClearScp();
        }
        pHP.cosmeticLoadout = QuestManager.IntToCosmeticLoadout(cosmetics);
        pHP.SetTeam(team, crew, captain, mod);
        pHP.clanId = clanID;
        pHP.SetAlias(alias);
        if (team > -1) {
            GMData.GMDataScript.teamData[team].AddPlayerToTeam(pHP);
        }
        GMData.GMDataScript.UpdatePlayerScoreboardData(pHP, pHP.pc.cmds.scp);
        pHP.pc.cmds.scp.gameObject.SetActive(true);
        if (!pHP.isLocalPlayer) {
            if (pHP.hp > 0 && pHP.team > -1) {
                pHP.dead = false;
                pHP.pc.tpam.Disable(true);
            } else if (pHP.hp <= 0) {
                pHP.pc.tpam.Disable(false);
            }
            // Join notices appear only after the match has started, and only for the local
            // player's team.
            if (playercontrol.localPC && GMData.GMDataScript.matchStarted && team == playercontrol.localPC.hpModule.team) {
                NotificationCenter.Notify(alias + " has joined your crew.");
            }
        }
        if (playercontrol.localPC && player == playercontrol.localPC.gameObject) {
            DMManager.mainMenu.GetComponent<DMManager>().configureForBattle();
        }
    }

    /// <summary>
    /// Marks both this object and pc.cmds as loaded. Pure clients also start the match and set
    /// matchTime and lastContractAbandonTime to mt, aligning their clocks with the server's.
    /// </summary>
    [ClientRpc]
    public void RpcReleaseAllPlayers(float mt) {
        completelyLoadedIn = true;
        pc.cmds.completelyLoadedIn = true;
        if (!isServer) {
            DMTeamManager.DMTM.matchBegun = true;
            GMData.GMDataScript.matchStarted = true;
            GMData.GMDataScript.lastContractAbandonTime = GMData.GMDataScript.matchTime = mt;
        }
    }

    [ClientRpc]
    public void RpcSyncStormState(ulong test) {
    }

    /// <summary>
    /// The scoreboard entry is removed on every peer. Companion objects are destroyed, and the
    /// ready list is edited, only where a server is active. A ship held in dontDeleteShip is passed
    /// to FindNewAirshipOwner.
    /// </summary>
    void OnDestroy() {
        if (GMData.GMDataScript && scp) {
            Destroy(scp.gameObject);
            GMData.GMDataScript.ResortScoreboard();
        }
        if (onlyThisUser && NetworkServer.active) {
            Destroy(onlyThisUser.gameObject);
        }
        if (auxiliaryCommands && NetworkServer.active) {
            Destroy(auxiliaryCommands.gameObject);
        }
        if (DMTeamManager.DMTM && NetworkServer.active) {
            DMTeamManager.DMTM.readyGamePlayerList.Remove(gameObject);
        }
        if (dontDeleteShip) {
            AirshipGenerator.FindNewAirshipOwner(dontDeleteShip);
        }
    }

    private void UNetVersion() {
    }

    /// <summary>
    /// Unpacks a CmdRequestCargoExtraction payload as an object then a float. This invoker and each
    /// one below read only where a server is active; elsewhere they log and leave the payload
    /// unread.
    /// </summary>
    protected static void InvokeCmdCmdRequestCargoExtraction(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdRequestCargoExtraction called on client.");
            return;
        }
        ((commands)obj).CmdRequestCargoExtraction(reader.ReadGameObject(), reader.ReadSingle());
    }

    protected static void InvokeCmdCmdStartConfirmation(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdStartConfirmation called on client.");
            return;
        }
        ((commands)obj).CmdStartConfirmation();
    }

    protected static void InvokeCmdCmdBounceTest(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdBounceTest called on client.");
            return;
        }
        ((commands)obj).CmdBounceTest();
    }

    protected static void InvokeCmdCmdAddAlly(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdAddAlly called on client.");
            return;
        }
        ((commands)obj).CmdAddAlly(reader.ReadGameObject(), reader.ReadBoolean());
    }

    /// <summary>
    /// Damage arrives as a packed unsigned int cast to int, so a value above int.MaxValue reads
    /// back negative.
    /// </summary>
    protected static void InvokeCmdCmdSendPlayerDamage(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSendPlayerDamage called on client.");
            return;
        }
        ((commands)obj).CmdSendPlayerDamage((int)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads the string, then the object, then the int, and the sender must write them in that
    /// order.
    /// </summary>
    protected static void InvokeCmdCmdSendChatMessage(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSendChatMessage called on client.");
            return;
        }
        ((commands)obj).CmdSendChatMessage(reader.ReadString(), reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdCleanUpDropable(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdCleanUpDropable called on client.");
            return;
        }
        ((commands)obj).CmdCleanUpDropable(reader.ReadGameObject());
    }

    /// <summary>
    /// Five reads in order: int, object, part, position, rotation. The part is a packed uint cut to
    /// its low 16 bits.
    /// </summary>
    protected static void InvokeCmdCmdSendDropable(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSendDropable called on client.");
            return;
        }
        ((commands)obj).CmdSendDropable((int)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadQuaternion());
    }

    protected static void InvokeCmdCmdMeleeHitEffect(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdMeleeHitEffect called on client.");
            return;
        }
        ((commands)obj).CmdMeleeHitEffect();
    }

    protected static void InvokeCmdCmdSecMeleeHitEffect(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSecMeleeHitEffect called on client.");
            return;
        }
        ((commands)obj).CmdSecMeleeHitEffect();
    }

    protected static void InvokeCmdCmdEarlyReload(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdEarlyReload called on client.");
            return;
        }
        ((commands)obj).CmdEarlyReload(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdSetSailTrim(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSetSailTrim called on client.");
            return;
        }
        ((commands)obj).CmdSetSailTrim(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle());
    }

    /// <summary>
    /// The turnable position is read by its own helper, whose field layout must match the writer's.
    /// </summary>
    protected static void InvokeCmdCmdSetTurnable(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSetTurnable called on client.");
            return;
        }
        ((commands)obj).CmdSetTurnable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), Unity.GeneratedNetworkCode._ReadTurnablePosition_Turnable(reader));
    }

    /// <summary>
    /// The whole batch array is read in one helper call after the ship and part.
    /// </summary>
    protected static void InvokeCmdCmdSetTurnableBatch(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSetTurnableBatch called on client.");
            return;
        }
        ((commands)obj).CmdSetTurnableBatch(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), Unity.GeneratedNetworkCode._ReadArrayTurnablePosition_None(reader));
    }

    protected static void InvokeCmdCmdSpookyTeleporterUsed(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdSpookyTeleporterUsed called on client.");
            return;
        }
        ((commands)obj).CmdSpookyTeleporterUsed(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdEarlyReloadOne(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdEarlyReloadOne called on client.");
            return;
        }
        ((commands)obj).CmdEarlyReloadOne(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// An equipment index followed by a bool.
    /// </summary>
    protected static void InvokeCmdCmdEquipEquipment(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdEquipEquipment called on client.");
            return;
        }
        ((commands)obj).CmdEquipEquipment((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// No arguments, so the reader is never touched.
    /// </summary>
    protected static void InvokeCmdCmdFireGrappling(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkServer.active) {
            Debug.LogError("Command CmdFireGrappling called on client.");
            return;
        }
        ((commands)obj).CmdFireGrappling();
    }
}
