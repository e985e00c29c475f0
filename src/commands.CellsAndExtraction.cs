/*
 * Implements a player's networked server commands and client RPCs for harpoon attachment,
 * cell-relative positions, ship piloting, cell and ship-state syncing, clan rival pings, and
 * expedition extraction, abandonment and redeploy. Positions that cross cells are rebased through
 * ApplyCellShift, which offsets by 1024 units per cell step. Extraction requests from the fort,
 * the pilot or the team all end in ExtractWithShip. It dismantles the ship, splits cargo and
 * bounty by shares, sends each crew member a RpcSendCargoHaul, gives the remainder to the team's
 * captain, and then destroys the ship. Server replies go through onlyThisUser, and spawn and
 * redeploy state is written to both this object and onlyThisUser together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class commands : NetworkBehaviour
{
    #region Basic Commands
    //Called by individual shipParts
    [ClientRpc]
    public void RpcAttachToTree2(GameObject ship, ushort p, ushort x, ushort y, int treeID, Vector3 localPoint)
    {
        // Both the server and the client with authority skip this RPC, so only the remaining
        // clients mirror the attach.
        if (isServer || ClientHasAuthority())
            return;

        // The tree is found by the cell's coordinates and then by treeID as an index into that
        // cell's AllTrees list, so the index must exist in this client's copy of the cell.
        pseudoTree pt = CellManager.cellManager.GetCellData(x, y).lc.AllTrees[treeID];
        AttachingProjectile ap = GetPartFromShip(ship, p).GetComponent<AttachingProjectile>();

        // If the projectile is inactive on this client, its recoil is started and it is enabled
        // before ForceAttach runs.
        if (!ap.gameObject.activeSelf)
        {
            ap.c.StartRecoil();
            ap.gameObject.SetActive(true);
        }

        ap.ForceAttach(pt.gameObject, localPoint);
    }

    [Command]
    public void CmdAttachHarpoon2(GameObject poonShip, ushort p1, GameObject targetShip, ushort p2, Vector3 pos)
    {
        // Clients are told first. The server's own attach below runs only when
        // ClientHasAuthority() is false.
        CallRpcAttachHarpoon2(poonShip, p1, targetShip, p2, pos);
        if (ClientHasAuthority())
            return;

        AttachingProjectile ap = GetPartFromShip(poonShip, p1).GetComponent<AttachingProjectile>();
        // A live target ship means the harpoon attaches to one of that ship's parts
        // (lastTargetType 0). A null target means a world-point attach (lastTargetType 1), whose
        // position is first rebased into the current cell.
        if (targetShip)
        {
            ap.lastTargetType = 0;
            ap.ForceAttach(GetPartFromShip(targetShip, p2).gameObject, pos);
        }
        else
        {
            ap.lastTargetType = 1;
            pos = ApplyCellShift(pos);
            ap.ForceAttach(null, pos);
        }
    }

    //Called by server when hit during cell shaping
    [ClientRpc]
    public void RpcAttachHarpoon2(GameObject poonShip, ushort p1, GameObject targetShip, ushort p2, Vector3 pos)
    {
        // This uses the same filter as RpcAttachToTree2: the server and the authoritative client
        // return early.
        if (ClientHasAuthority() || isServer)
            return;

        // A missing part or a part without AttachingProjectile is logged and the RPC stops, rather
        // than throwing further down.
        shipPart poon = GetPartFromShip(poonShip, p1);
        if (!poon)
        {
            UnityEngine.Debug.LogError("Missing poon part");
            return;
        }

        AttachingProjectile ap = poon.GetComponent<AttachingProjectile>();
        if (!ap)
        {
            UnityEngine.Debug.LogError("Not a harpoon");
            return;
        }

        if (!ap.gameObject.activeSelf)
        {
            ap.c.StartRecoil();
            ap.gameObject.SetActive(true);
        }
        // Ship targets use pos unchanged. World attaches shift pos by the cell offset first, as in
        // CmdAttachHarpoon2.
        if (targetShip)
        {
            ap.ForceAttach(GetPartFromShip(targetShip, p2).gameObject, pos);
        }
        else
        {
            pos = ApplyCellShift(pos);
            ap.ForceAttach(null, pos);
        }
    }

    [ClientRpc]
    public void RpcMakeCaptain(bool isCaptain)
    {
        // The flag is set locally first. The team manager, when one exists, then promotes or
        // demotes within the player's team and crew. The scoreboard is re-sorted last so its order
        // reflects the new state.
        pc.hpModule.isCaptain = isCaptain;
        
        if (isCaptain && DMTeamManager.DMTM != null)
            DMTeamManager.DMTM.PromoteCaptain(pc.hpModule, pc.hpModule.team, pc.hpModule.crew);
        else if (DMTeamManager.DMTM != null)
            DMTeamManager.DMTM.DemoteCaptain(pc.hpModule, pc.hpModule.team, pc.hpModule.crew);

        GMData.GMDataScript.ResortScoreboard();
    }

    [Command]
    public void CmdSendCrewInvite(GameObject invitee)
    {
        lobbyPlayerManager lpm2 = invitee.GetComponent<lobbyPlayerManager>();
        // The invitee's steamID is cleared from the kicked-crew record of the sender's team and
        // captain slot before the invite RPC goes out.
        DMTeamManager.DMTM.teamData.RemoveKickedCrew(lpm2.steamID, lpm.playerTeamNum, lpm.playerCaptainNum);
        lpm.CallRpcSendCrewInvite(invitee);
    }
    #endregion

    #region Abandoning Ship
    [Command]
    public void CmdDeliverRescueShip(GameObject ship, int contract, int objective)
    {
        playerInventory.PlayerContract playerContract = pc.inventory.GetContract(contract);
    }
    #endregion

    #region Cell Shifts

    /// <summary>
    /// This shifts by the offset between cmds.cell and the current cell. For example, with
    /// cmds.cell (3,5) and currentCell (2,5), x gains 1024, so x=10 becomes 1034 and z is
    /// unchanged. Outside cellMode the point is returned as is.
    /// </summary>
    public Vector3 ApplyCellShiftServer(Vector3 p)
    {
        if (cellMode)
        {
            p.x += (cmds.cell.x - CellManager.cellManager.currentCell.x) * 1024;
            p.z += (cmds.cell.y - CellManager.cellManager.currentCell.y) * 1024;
        }
        return p;
    }

    /// <summary>
    /// Same arithmetic as ApplyCellShiftServer, but based on this object's own cell field.
    /// </summary>
    public Vector3 ApplyCellShift(Vector3 p)
    {
        if (cellMode)
        {
            p.x += (cell.x - CellManager.cellManager.currentCell.x) * 1024;
            p.z += (cell.y - CellManager.cellManager.currentCell.y) * 1024;
        }
        return p;
    }
    #endregion

    #region Ship Ownership
    /// <summary>
    /// Server-side. Any existing authority owner is removed first, because a UNet NetworkIdentity
    /// can only be assigned to one client at a time. The ship is then given to this player's
    /// connection if it allows local player authority, the pilot is set, and clients are told.
    /// </summary>
    public void SetShipPilot(GameObject targ, bool setCosmetics = false)
    {
        shipManager sm = targ.GetComponent<shipManager>();
        NetworkIdentity shipId = sm.networkIdentity;

        if (shipId.clientAuthorityOwner != null)
            shipId.RemoveClientAuthority(shipId.clientAuthorityOwner);
        if (shipId.localPlayerAuthority)
            shipId.AssignClientAuthority(connectionToClient);
        
        sm.pilot = gameObject;
        
        if (setCosmetics)
            sm.ApplyPaletteSwap(lpm.cosmeticLoadout);
        CallRpcShareOwnership(targ, setCosmetics);
    }

    [ClientRpc]
    void RpcShareOwnership(GameObject ship, bool setCosmetics)
    {
        // A null ship means the GameObject could not be resolved on this client, so the local
        // player asks the server for a ship update with an invalid id instead.
        if (!ship)
        {
            playercontrol.localPC.cmds.CallCmdRequestShipUpdate(NetworkInstanceId.Invalid);
            return;
        }
        
        ship.GetComponent<shipManager>().pilot = gameObject;
        
        if (setCosmetics)
            ship.GetComponent<shipManager>().ApplyPaletteSwap(pc.hpModule.cosmeticLoadout);
    }
    
    [ClientRpc]
    void RpcSetShipCosmetics(GameObject ship, int[] cosmetics)
    {
        // The cosmetics int array is converted back into a loadout before the palette swap.
        ship.GetComponent<shipManager>().ApplyPaletteSwap(QuestManager.IntToCosmeticLoadout(cosmetics));
    }
    
    [ClientRpc]
    void RpcSetPilot(GameObject ship, GameObject pilot)
    {
        shipManager sm = ship.GetComponent<shipManager>();
        sm.pilot = pilot;
    }
    #endregion

    #region Cell Sharing
    //Called from CellDataScript when a cell is created
    [ClientRpc]
    public void RpcRollCellResources(ushort x, ushort y, int seed)
    {
        // The server already holds its rolled resources. Clients roll the cell's resources from
        // the seed the server sent.
        if (!isServer)
            CellManager.cellManager.cellPropsGrid[x, y].RollResources(seed);
    }

    [ClientRpc]
    public void RpcTeleport(Vector3 v)
    {
        // The position comes in the sender's frame and is rebased into this client's current cell
        // before the home ship is moved.
        pc.originalHomeShip.transform.position = ApplyCellShift(v);
    }

    [Command]
    public void CmdRequestCellSync(int x, int y)
    {
        // The sync runs as a coroutine on the server. x and y must lie inside cellPropsGrid.
        StartCoroutine(SyncCell(CellManager.cellManager.cellPropsGrid[x, y]));
    }

    public IEnumerator SyncCell(CellData cd)
    {
        // The coroutine waits until onlyThisUser is a live object, so no RPC is sent before it
        // exists.
        yield return new WaitUntil(() => onlyThisUser);
        // The client rolls the cell's resources before any tree damage arrives.
        onlyThisUser.CallRpcRollCellResources((ushort)cd.location.x, (ushort)cd.location.y, cd.seed);

        // Sixteen batch entries are allocated once and reused, so every tree RPC carries exactly
        // 16 entries.
        TreeSyncBatch[] batch = new TreeSyncBatch[16];
        for (int i = 0; i < 16; i++) batch[i] = new TreeSyncBatch();

        int batchCt = 0;
        int lastIndex = 0;
        foreach (pseudoTree pt in cd.lc.AllTrees)
        {
            // Only trees below max HP or flagged doNotDespawn are sent. Other trees are left as
            // the client rolled them.
            if (pt.treeHP < pt.maxHP || pt.doNotDespawn)
            {
                // HP and ID are narrowed to ushort for the batch.
                batch[batchCt].hp = (ushort)pt.treeHP;
                batch[batchCt].id = (ushort)pt.treeID;
                batchCt++;
                // Each time 16 entries fill, the batch is sent, the count resets, and the
                // coroutine waits 0.1 s before overwriting the same array.
                if (batchCt == 16)
                {
                    batchCt = 0;
                    onlyThisUser.CallRpcSyncMultipleTreeDamage((ushort)cd.location.x, (ushort)cd.location.y, batch);
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        // Example: with 20 qualifying trees, one full batch of 16 has already gone out and 4
        // remain. lastIndex becomes 3, entries 4 to 15 copy entry 3, and the receiver applies that
        // tree's HP thirteen times in total. If the count was zero or an exact multiple of 16, no
        // trailing RPC is sent.
        if (batchCt > 0)
        {
            lastIndex = batchCt - 1;
            //We need to pad the batch to be full everytime by repeating the last values to be printed
            while (batchCt < 16)
            {
                batch[batchCt].hp = batch[lastIndex].hp;
                batch[batchCt].id = batch[lastIndex].id;
                batchCt++;
            }

            onlyThisUser.CallRpcSyncMultipleTreeDamage((ushort)cd.location.x, (ushort)cd.location.y, batch);
        }
    }

    [ClientRpc]
    public void RpcSyncMultipleTreeDamage(ushort x, ushort y, TreeSyncBatch[] batch)
    {
        // Null entries are skipped. Each ID indexes AllTrees, and an HP below 1 hides the tree.
        foreach(TreeSyncBatch tsb in batch)
        {
            if (tsb == null)
                continue;
            
            pseudoTree pt = CellManager.cellManager.GetCellData(x, y).lc.AllTrees[tsb.id];
            pt.treeHP = tsb.hp;
            if (tsb.hp < 1)
                pt.HideTree();
        }

        if (ChatManager.debug)
            ChatManager.chatManager.AddMessage("Got tree batch sync for " + x.ToString() + " " + y.ToString(), null);
    }
    #endregion

    #region Local Clan Hostility
    [Command]
    public void CmdRequestFactionRivalLocation()
    {
        GMData.GameTeamData gtd = GMData.GMDataScript.teamData[pc.hpModule.team];
        // Team clanID 0 returns with no reply. Otherwise the clan data handles the request and
        // replies through this object.
        if (gtd.clanID == 0) return;
        gtd.clanData.HandleEnemyPositionRequest(this);
    }

    [ClientRpc]
    public void RpcSendRivalLocationPing(Vector3 p)
    {
        // The ping is rebased into this client's cell and flattened to y=0. The marker is parented
        // under the cell manager and destroyed after 600 seconds.
        p = ApplyCellShift(p);
        p.y = 0;
        GameObject marker = Instantiate(GMData.GMDataScript.enemyPositionMarker);
        marker.transform.parent = CellManager.cellManager.transform;
        marker.transform.position = p;
        Destroy(marker, 600);
    }
    #endregion

    #region Player Resync
    /// <summary>
    /// Only the connection and lobby player are passed on, to the SyncToLobbyPlayer coroutine.
    /// </summary>
    public void ResyncPlayer(NetworkConnection conn, GameObject gamePlayer, GameObject lobbyPlayer)
    {
        StartCoroutine(SyncToLobbyPlayer(conn, lobbyPlayer));
    }

    [ClientRpc]
    public void RpcSendSyncBatch(shipPart.SyncMessage syncMessage)
    {
        // A message is applied only when its ship exists and reports IsDone. Otherwise it is
        // logged and dropped, not queued.
        if (syncMessage.ship)
        {
            if (syncMessage.ship.GetComponent<shipManager>().IsDone())
                ApplySyncMessage(syncMessage);
            else
                UnityEngine.Debug.Log("Got sync data for unfinished ship");
        }
        else
            UnityEngine.Debug.Log("Got sync for null ship");
    }

    void ApplySyncMessage(shipPart.SyncMessage syncMessage)
    {
        if (syncMessage.ship)
        {
            // partNumbers, operations and values are parallel arrays read at the same index i.
            for (int i = 0; i < syncMessage.partNumbers.Length; i++)
                GetPartFromShip(syncMessage.ship, syncMessage.partNumbers[i]).ApplySync(syncMessage.operations[i], syncMessage.values[i]);
            // Progress is the last part number divided by partCount; for example, part 50 of 200
            // shows 0.25. The message needs at least one part number.
            UI_HUDManager.HUDCanvas.UpdateSyncProgress((float)syncMessage.partNumbers[syncMessage.partNumbers.Length - 1] / syncMessage.ship.GetComponent<shipManager>().partCount, "syncing ship state");
        }
    }

    [ClientRpc]
    void RpcSetSyncProgress(string reason, float progress, float outOf)
    {
        // The fraction is progress over outOf; for example, (0, 1) shows 0 with the given reason.
        UI_HUDManager.HUDCanvas.UpdateSyncProgress(progress / outOf, reason);
    }
    #endregion

    #region Expedition Respawn

    [Command]
    public void CmdRequestFortExtract(GameObject ship)
    {
        // This command does nothing outside the expedition game mode.
        if (GMData.GMDataScript.GameMode != GameModesData.GameModes.expedition)
            return;

        shipManager sm = ship.GetComponent<shipManager>();
        // When lpm exists and its steamID is not the fort's originalCreator, the client is told it
        // failed. With no lpm, the check is skipped.
        if (lpm && lpm.steamID != sm.originalCreator)
        {
            onlyThisUser.CallRpcExtractingFortFailed();
            return;
        }

        // The fort is extracted without the team-disconnect step. The home ship is then extracted
        // with it only if it lies within 100 units (squared distance under 10000).
        ExtractWithShip(sm, false, false);
        if (pc.originalHomeShip)
        {
            if ((pc.originalHomeShip.transform.position - ship.transform.position).sqrMagnitude < 10000)
            {
                ExtractWithShip(pc.originalHomeShip, false, true);
            }
        }
    }

    [ClientRpc]
    public void RpcExtractingFortFailed()
    {
        ChatManager.chatManager.AddMessage("You cannot extract another's fort", null, Color.red);
    }
    
    public void ExtractFromFort(GameObject ship)
    {
        CallCmdExtractFromFort(ship);
    }

    [Command]
    void CmdExtractFromFort(GameObject ship)
    {
        // A destroyed or null ship gives a null manager, which CanExtractShip rejects.
        shipManager shipToExtract = ship ? ship.GetComponent<shipManager>() : null;
        if (!CanExtractShip(shipToExtract))
            return;

        // isBusy is true when the ship's team belongs to a clan.
        bool isBusy = GMData.GMDataScript.teamData[shipToExtract.team].clanID != 0;

        // Recent damage blocks extraction only when difficulty, bounty or clan membership applies.
        // The remaining wait is 30 minus the time since damage; damaged at 100 and asked at 112
        // replies 18.
        if ((ownerDifficulty > 0 || shipToExtract.bounty > 0 || isBusy) && shipToExtract.IsRecentlyDamaged(true))
        {
            float diff = GMData.GMDataScript.matchTime - shipToExtract.timeLastDamagedExtract;
            onlyThisUser.CallRpcRefuseRepairs(30f - diff);
            return;
        }

        // This player's own fortress, matched by originalCreator, is extracted first without
        // disconnecting the team. Then the requested ship is extracted with disconnect.
        foreach (shipManager homeShip in GMData.GMDataScript.allAirships)
        {
            if (lpm && lpm.steamID == homeShip.originalCreator && homeShip.playerFortress)
            {
                ExtractWithShip(homeShip, false, false);
                break;
            }
        }

        ExtractWithShip(shipToExtract, false, true);
    }

    [Command]
    public void CmdAbandonShip(GameObject ship)
    {
        shipManager sm = ship.GetComponent<shipManager>();
        // Only a captain abandons, and only a ship of their own team (the HUD asks for the captain's home ship).
        if (sm.team != pc.hpModule.team || !pc.hpModule.isCaptain)
            return;
        // A recently damaged ship is refused with the remaining seconds, measured from
        // timeLastDamaged.
        if (sm.IsRecentlyDamaged())
        {
            float diff = GMData.GMDataScript.matchTime - sm.timeLastDamaged;
            onlyThisUser.CallRpcRefuseRepairs(30f - diff);
            return;
        }

        // Contracts are abandoned before the ship is destroyed.
        pc.inventory.ServerAbandonContracts();
        damageManager.DestroyShip(sm);
    }

    [Command]
    public void CmdRequestRedeploy(int region)
    {
        // Only a captain may redeploy.
        if (!pc.hpModule.isCaptain)
            return;

        GMData.GameTeamData gtd = GMData.GMDataScript.teamData[pc.hpModule.team];
        // Each team has a 300-second cooldown. Last redeploy at 1000 and now 1120 replies reason 0
        // with 180 seconds left.
        float diff = GMData.GMDataScript.matchTime - gtd.lastRedeployTime;
        if (diff < 300)
        {
            onlyThisUser.CallRpcServerRequestFailed(0, 300 - diff);
        }
        else
        {
            shipManager sm = pc.homeShip;
            if (sm)
            {
                bool isBusy = GMData.GMDataScript.teamData[sm.team].clanID != 0;
                if ((ownerDifficulty > 0 || sm.bounty > 0 || isBusy) && sm.IsRecentlyDamaged(true))
                {
                    float diff2 = GMData.GMDataScript.matchTime - sm.timeLastDamagedExtract;
                    onlyThisUser.CallRpcRefuseRepairs(30f - diff2);
                    return;
                }
            }
            
            // The region indexes the expedition map's spawn list, and this cast assumes the
            // current map data is ExpeditionMapData. An unsafe region replies reason 1.
            if (!((ExpeditionMapData)GMData.GMDataScript.md).regionalSpawnLocations[region].SafeToSpawn(lpm.airship, lpm.landship, lpm.waterCraft, pc.hpModule.team))
            {
                onlyThisUser.CallRpcServerRequestFailed(1, diff);
                return;
            }

            // An intact home ship is extracted without disconnecting the team before the team
            // respawns.
            if (sm && !sm.sProps.destroyed)
                ExtractWithShip(pc.homeShip, false, false);

            // The chosen region is stored on both this object and onlyThisUser.
            requestedRedeployRegion = region;
            onlyThisUser.requestedRedeployRegion = region;

            // The cooldown is stamped only after every check has passed.
            gtd.lastRedeployTime = GMData.GMDataScript.matchTime;
            pc.inventory.ServerAbandonContracts();

            // Every living teammate is told the redeploy was accepted and runs RedeployTeam on
            // their own onlyThisUser.
            foreach (playerHP hp in gtd.livingPlayers)
            {
                hp.pc.cmds.onlyThisUser.CallRpcRedeployAccepted();
                hp.pc.cmds.onlyThisUser.StartCoroutine(hp.pc.cmds.onlyThisUser.RedeployTeam());
            }
        }
    }

    [Command]
    public void CmdRequestInitialSpawn(int region)
    {
        if (!lpm.IsCaptain()) return;
        // Region -1 skips the safety check; any other index must be safe to spawn in.
        if (region > -1 && !((ExpeditionMapData)GMData.GMDataScript.md).regionalSpawnLocations[region].SafeToSpawn(lpm.airship, lpm.landship, lpm.waterCraft, pc.hpModule.team))
        {
            onlyThisUser.CallRpcServerRequestFailed(1, 0);
            return;
        }
        
        // Committing a spawn clears the "thinking" flag and sets "requested";
        // CmdThinkingAboutInitialSpawn does the reverse. Both objects are kept in step.
        thinkingAboutInitialSpawnLocation = false;
        onlyThisUser.thinkingAboutInitialSpawnLocation = false;

        requestedInitialSpawnLocation = true;
        onlyThisUser.requestedInitialSpawnLocation = true;
        requestedRedeployRegion = region;
        onlyThisUser.requestedRedeployRegion = region;
    }

    [Command]
    public void CmdThinkingAboutInitialSpawn()
    {
        if (!lpm.IsCaptain()) return;

        thinkingAboutInitialSpawnLocation = true; 
        onlyThisUser.thinkingAboutInitialSpawnLocation = true;

        requestedInitialSpawnLocation = false;
        onlyThisUser.requestedInitialSpawnLocation = false;
    }

    [ClientRpc]
    public void RpcAskForPreferedSpawn()
    {
        UI_HUDManager.HUDCanvas.selectSpawnButton.SetActive(true);
    }

    [ClientRpc]
    void RpcRedeployAccepted()
    {
        // The local player dies without respawning, and the server-side RedeployTeam rebuilds
        // them.
        playercontrol.localPC.hpModule.SuicideWithoutRespawn();
        ChatManager.chatManager.AddMessage("Starting redeploy...", null);
    }

    [ClientRpc]
    void RpcServerRequestFailed(int reason, float value)
    {
        // Reason 0 shows the cooldown time and reason 1 shows an unavailable region. Any other
        // code shows nothing.
        switch(reason)
        {
            case 0:
                ChatManager.chatManager.AddMessage("Next redeploy available in: " + ContractAbandoner.FormatTime(value), null, Color.red);
                break;
            case 1:
                ChatManager.chatManager.AddMessage("Region is not available.", null, Color.red);
                break;
        }
    }

    /// <summary>
    /// After 3 seconds, the captain copies their shares into team data and builds and pays for a
    /// new ship. Position data is ignored until players are released and the resync finishes. Crew
    /// wait 2 more seconds, find the captain's ship, wait until it is done, and confirm. They are
    /// disconnected if the ship disappears at any checkpoint.
    /// </summary>
    IEnumerator RedeployTeam()
    {
        yield return new WaitForSeconds(3f);
        if (pc.hpModule.isCaptain)
        {
            CallRpcSetSyncProgress("Building Your Ship", 0, 1);
            GMData.GMDataScript.teamData[lpm.playerTeamNum].captainShares = lpm.captainShares;
            GMData.GMDataScript.teamData[lpm.playerTeamNum].crewShares = lpm.crewShares;

            ShipBuildingResults sbr = null;
            pc.cmds.positionSync.ignorePositionData = true;
            lpm.fortSave = null;

            // With no saved ship, the default ship is loaded before spawning.
            if (lpm.playerShip == null)
                lpm.playerShip = lpm.LoadDefaultShip();

            yield return SpawnCaptainsShip((ShipBuildingResults returnValue) => { sbr = returnValue; });
            // sbr is filled by the callback inside SpawnCaptainsShip.
            shipManager sm = sbr.ship;
            yield return ChargeCaptainForShips(false, sm, null);
            CallRpcReleaseAllPlayers(GMData.GMDataScript.matchTime);
            CallRpcFinishResync(sm.gameObject);
            pc.cmds.positionSync.ignorePositionData = false;
        }
        else
        { 
            yield return new WaitForSeconds(2f);
            CallRpcSetSyncProgress("Joining Crew", 0, 1);

            yield return LookForCaptainsShip(lpm.playerTeamNum, lpm.playerCaptainNum);
           
            if (lpm.playerTeamNum > -1 && pc.originalHomeShip)
            {
                yield return new WaitForSeconds(1);
                if (!pc.originalHomeShip) { pc.connectionToClient.Disconnect(); yield break; }
                shipManager sm = pc.originalHomeShip.GetComponent<shipManager>();

                yield return new WaitUntil(() => !sm || sm.IsDone());
                if (!sm) { pc.connectionToClient.Disconnect(); yield break; }

                CallRpcRequestAirshipCompleteConfirmation(sm.gameObject);
                yield return WaitForCheckIn();

                if (!pc.originalHomeShip) { pc.connectionToClient.Disconnect(); yield break; }
                sm.RemoveAIGunner();
            }
        }
    }
    #endregion

    #region Common Post-Flight
    [Command]
    public void CmdExtractWithShip(GameObject ship)
    {
        shipManager sm = ship ? ship.GetComponent<shipManager>() : null;
        if (!CanExtractShip(sm))
            return;

        ExtractWithShip(sm);
    }

    private bool CanExtractShip(shipManager sm)
    {
        // A null ship is refused. Otherwise the ship must be on this player's team or piloted by
        // this player.
        if (!sm)
            return false;
        return sm.team == pc.hpModule.team || sm.pilot == gameObject;
    }

    /// <summary>
    /// The recipient is the first living captain on this player's team, falling back to this
    /// player. Dismantling yields cargoOull, and collection yields cargo and bonus influence. Each
    /// other living teammate receives a crewShares slice, and the recipient keeps the remainder.
    /// With disconnectTeam, post-game stats are sent; with refundContract as well, uncompleted
    /// contract costs are refunded.
    /// </summary>
    public void ExtractWithShip(shipManager sm, bool refundContract = false, bool disconnectTeam = true)
    {
        int[] cargo, cargoOull;
        playercontrol player = null;

        foreach (playerHP hp in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
        {
            if (hp && hp.isCaptain)
            {
                player = hp.pc;
                break;
            }
        }

        if (!player)
            player = pc;

        // The second argument is true when the player's selected difficulty is below 2.
        cargoOull = AirshipGenerator.DismantleShip(sm, lpm.playerSelectedDifficulty < 2);

        cargo = AirshipGenerator.CollectCargo(sm, out int bonusInfluence);

        int totalCollectedBounty = 0;
        int totalAcquiredBounty = 0;

        int sharedCollectedBounty = 0;
        int sharedAcquiredBounty = 0;

        totalCollectedBounty = sm.collectedBounty;
        // Acquired bounty is half of the bounty gained since the start; bounty 30 from start 10
        // gives 10.
        totalAcquiredBounty = (sm.bounty - sm.startBounty) / 2;

        int[] sharedCargo = new int[CargoParcel.allCargoDatas.acquireableCargoCount];

        int totalShares = 0;

        // The share weights come from the recipient's lobby settings, not from each teammate's.
        int captainShares = player.cmds.lpm.captainShares;
        int crewShares = player.cmds.lpm.crewShares;

        foreach (playerHP hp in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
        {
            if (!hp) continue;
            totalShares += (hp.isCaptain) ? captainShares : crewShares;
        }
        // With no living players, totalShares is forced to 1 so the divisions below cannot divide
        // by zero.
        if (totalShares == 0)
            totalShares = 1;

        // This uses integer division. With 100 cargo, a captain weight of 2 and two crew at weight
        // 1, the total is 4, each crew member gets 25, and the captain keeps 50. sharedCargo needs
        // at least cargo.Length slots.
        for (int i = 0; i < cargo.Length; i++)
            sharedCargo[i] = cargo[i] * crewShares / totalShares;

        sharedCollectedBounty = totalCollectedBounty * crewShares / totalShares;
        sharedAcquiredBounty = totalAcquiredBounty * crewShares / totalShares;

        foreach (playerHP hp in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
        {
            // Everyone but the recipient gets the shared slice, and each slice is subtracted from
            // the totals so the recipient ends up with what is left.
            if (hp && hp.gameObject != player.gameObject)
            {
                if (disconnectTeam)
                    UnityEngine.Debug.Log(hp.alias + " extracted");
                
                hp.pc.cmds.onlyThisUser.CallRpcSendCargoHaul(sharedCargo, (int)CargoParcel.CargoDestroyType.teamExtract, sharedCollectedBounty, sharedAcquiredBounty);

                if (disconnectTeam) hp.pc.cmds.onlyThisUser.CallRpcPostGameStats(sm.bounty, sm.gameObject, sm.collectedBounty);

                totalCollectedBounty -= sharedCollectedBounty;
                totalAcquiredBounty -= sharedAcquiredBounty;

                for (int i = 0; i < cargo.Length; i++)
                    cargo[i] -= sharedCargo[i];
            }
        }

        if (refundContract && disconnectTeam)
        {
            playerInventory inv = player.inventory;
            // Contract slots 0 to 3 are checked. Each present, uncompleted contract refunds its
            // contractCost to the recipient.
            for (int c = 0; c < 4; c++)
            {
                if (inv.GetContract(c) != null && !inv.GetContract(c).completed)
                {
                    player.cmds.onlyThisUser.CallRpcSendContractReward((int)CargoParcel.CargoDestroyType.teamExtract, 0, inv.GetContract(c).contractCost);
                }
            }
        }

        if (disconnectTeam)
            UnityEngine.Debug.Log(player.hpModule.alias + " extracted");

        // The ship is marked extracted before the hauls are sent and before it is destroyed.
        sm.ServerSetExtracted();

        // Bonus influence goes to the recipient's clan, and only when they belong to one.
        if(bonusInfluence > 0 && player && player.hpModule.clanId > 0)
            GMData.GMDataScript.GetClanData(player.hpModule.clanId).AddBonusInfluence(bonusInfluence);

        // The dismantle haul is sent with no bounty, then the remaining cargo with the leftover
        // bounty totals.
        player.cmds.onlyThisUser.CallRpcSendCargoHaul(cargoOull, (int)CargoParcel.CargoDestroyType.teamExtractDismantle, 0, 0);
        player.cmds.onlyThisUser.CallRpcSendCargoHaul(cargo, (int)CargoParcel.CargoDestroyType.teamExtract, totalCollectedBounty, totalAcquiredBounty);
        if (disconnectTeam)
            player.cmds.onlyThisUser.CallRpcPostGameStats(sm.bounty, sm.gameObject, sm.collectedBounty);

        // Bounty is zeroed before DestroyShip runs.
        sm.bounty = 0;
        damageManager.DestroyShip(sm);

    }

    [ClientRpc]
    public void RpcPostGameStats(int totalAcquiredBounty, GameObject ship, int totalCollectedBounty)
    {
        // When Steam is running, ExpExtract is incremented, ExpLength is set to the elapsed match
        // time, and the stats are stored.
        if (SteamManager.Initialized)
        {
            string stat = "ExpExtract";
            int numGames = 0;
            SteamUserStats.GetStat(stat, out numGames);
            SteamUserStats.SetStat(stat, numGames + 1);

            stat = "ExpLength";
            float time = GMData.GMDataScript.matchTimeElapsed;
            SteamUserStats.SetStat(stat, time);

            SteamUserStats.StoreStats();
        }

        if (pc.hpModule.isCaptain)
        {
            // A captain whose acquired bounty is at least 50 advances the pirateLord challenge.
            if (totalAcquiredBounty >= 50)
                QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.pirateLord, 1);

            CellData cd = CellManager.cellManager.GetCellData(pc.cmds.cell);
            if (cd && cd.fortress)
            {
                QuestManager.qm.AdvanceQuestObjective(1, 0);
            }
            else
            {
                QuestManager.qm.AdvanceQuestObjective(1, 0);
            }
        }

        // Research shortcuts are awarded from the ship's parts only if the ship still resolves on
        // this client.
        if (ship)
            AirshipGenerator.AwardResearchShortcuts(ship.GetComponent<shipProps>().parts);

        // The tiers add up: an acquired bounty of 50 advances the easy, medium and hard
        // challenges. The collected-bounty tiers below work the same way.
        if (totalAcquiredBounty >= 10)
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyEasyBountyGetExtract, 1);
        if (totalAcquiredBounty >= 30)
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyMediumBountyGetExtract, 1);
        if (totalAcquiredBounty >= 50)
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyHardBountyGetExtract, 1);

        if (totalCollectedBounty >= 10)
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyEasyBountyCollectExtract, 1);
        if (totalCollectedBounty >= 30)
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyMediumBountyCollectExtract, 1);
        if (totalCollectedBounty >= 50)
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyHardBountyCollectExtract, 1);       

        // Each extraction RPC ends by returning this client to the hangar.
        DMManager.mainMenu.toHangar();
    }

    [ClientRpc]
    public void RpcSendCargoHaul(int[] haul, int reason, int collectedBounty, int acquiredBounty)
    {
        // Each reason may show a popup or advance a quest first. The haul is then always added to
        // the stockpile under that reason.
        if(reason == (int)CargoParcel.CargoDestroyType.bountyClaimed)
        {
            UI_HUDManager.HUDCanvas.QuestCompletePopup("Skull Bounty Claimed", "Half Bounty Build Cost", "Added to Stockpile");
            if (GMData.GMDataScript.pirateKing && GMData.GMDataScript.pirateKing == playercontrol.localPC.originalHomeShip)
                QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.skullBountiesClaimedAsKing, 1);
        }
        if(reason == (int)CargoParcel.CargoDestroyType.cacheClaimed)
        {
            QuestManager.qm.AdvanceQuestObjective(8, 2);
        }
        if (reason == (int)CargoParcel.CargoDestroyType.installationComplete)
        {
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyMediumInstallationComplete, 1);
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.claimInstallationCaches, 1);
        }
        if(reason == (int)CargoParcel.CargoDestroyType.mountainLairClaimed)
        {
            UI_HUDManager.HUDCanvas.QuestCompletePopup("Skull Bounty Claimed", "Bounty Hunter Coin", "Added to Stockpile");
        }
        if (reason == (int)CargoParcel.CargoDestroyType.teamExtractDismantle)
        {
            // The dismantle haul is scaled by the ship cost multiplier before AddToStockpile reads
            // it.
            QuestManager.ApplyShipCostMultiplier(haul);
        }
        if (reason == (int)CargoParcel.CargoDestroyType.transmutationLoopFinish) 
        {
            UI_HUDManager.HUDCanvas.QuestCompletePopup("Transmutation Loop Charged", "Each Ring Passed Increases Output", "Added to Stockpile");
        }

        QuestManager.qm.AddToStockpile(haul, reason);
        // Each bounty value is added as a one-element array under its reference-reset reason. The
        // same array is reused for the acquired value.
        int[] tempBounty = new int[] { collectedBounty };
        QuestManager.qm.AddToStockpile(tempBounty, (int)CargoParcel.CargoDestroyType.collectableReferenceReset);
        tempBounty[0] = acquiredBounty;
        QuestManager.qm.AddToStockpile(tempBounty, (int)CargoParcel.CargoDestroyType.acquireableReferenceReset);
    }
    #endregion

    #region Battle Start Hijacking

    #region Ship Generation
    [Command]
    public void CmdSendShip(SaveData3 ship)
    {
        // Verification runs as a coroutine on the team manager, with the map's water and landship
        // allowances.
        DMTeamManager.DMTM.StartCoroutine(AirshipGenerator.IndependentVerification(ship, lpm, DMTeamManager.DMTM.GetMapData().allowWaterCraft, DMTeamManager.DMTM.GetMapData().allowLandships, AirshipGenerator.BuildType.ship, AirshipGenerator.DefaultVerificationResponse));
    }
    #endregion

    #region Slot Claiming
    [Command]
    public void CmdSendLockRequest(bool s)
    {
        // Only a captain can lock or unlock their slot.
        if (pc.hpModule.isCaptain)
            DMTeamManager.DMTM.LockSlotInGame(lpm, s);
    }
    #endregion

    #region Island Ownership Reset
    [ClientRpc]
    void RpcSyncIslandOwners(IslandOwnerSync[] owners)
    {
        // Each entry sets its cell's island owner and refreshes that cell's capture point.
        foreach (IslandOwnerSync iOwner in owners)
        {
            CellData cd = CellManager.cellManager.GetCellData(iOwner.x, iOwner.y);
            cd.islandOwner = iOwner.owner;
            cd.capturePoint.SyncToOwner();
        }
    }
    #endregion

    #endregion

    #region Move To NGS
    [ClientRpc]
    public void RpcStartResync()
    {
        UI_HUDManager.HUDCanvas.ShowReconnectOverlay(true);
    }
    #endregion
}
