/*
 * Server-side coroutines, commands and client RPCs that bring a joining or reconnecting client up
 * to date and place a captain in the world. Cargo parcels, cell influence and each airship's hit
 * points and part states are streamed in fixed-size batches, with a pause after a set number of
 * batches. After each ship is streamed, the client is asked to confirm it before the next ship
 * starts. SpawnCaptainsShip builds the captain's ship, and a fort first when one is saved, then
 * hands the results to a callback; ChargeCaptainForShips can then bill that cost to the client's
 * stockpile. Contract requests are checked on the server, put into inventory slots and mirrored to
 * crew clients. ShipUpdateRequest and CmdShipCheckIn share the checkId, shipsChecked,
 * lastCheckWasMatched and syncLastSentShip fields to find ships a client lacks and send them
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

public partial class commands : NetworkBehaviour {

    /// <summary>
    /// Walks allParcels and sends every non-null parcel in groups of 16 through
    /// CallRpcBatchSpawnParcels, waiting half a second after every third group. For example, 100
    /// live parcels make six full groups, with a pause after the third and the sixth, and then a
    /// final group holding the last 4 parcels plus 12 padding slots.
    /// </summary>
    IEnumerator SyncCargo()
    {
        int batchSize = 16;              //the amount of cargo sync messages we should send at a time (reliable!)
        int batchClumpSize = 3;          //the number of batches before we wait
        int parcelsAddedToBatch = 0;
        // The same 16 CargoSync objects are refilled for every group instead of being allocated
        // again.
        CargoSync[] cargoBatch = new CargoSync[batchSize];
        int batches = 0;

        for (int i = 0; i < batchSize; i++)
        {
            cargoBatch[i] = new CargoSync();
        }

        int parcelCount = GMData.GMDataScript.allParcels.Length;
        for (int i = 0; i < parcelCount; i++)
        {
            // Positions are made global by adding the current cell times 1024. For example,
            // current cell (2,3) adds (2048, 0, 3072). The offset is read again on each pass,
            // including after the half-second waits.
            Vector3 offset = new Vector3(CellManager.cellManager.currentCell.x, 0f, CellManager.cellManager.currentCell.y) * 1024f;
            CargoParcel cp = GMData.GMDataScript.allParcels[i];
            if (cp)
            {
                // ids holds the parcel's index in allParcels, not its place in the group, so null
                // entries leave gaps in the ids instead of shifting later parcels.
                cargoBatch[parcelsAddedToBatch].ids = i;
                cargoBatch[parcelsAddedToBatch].cargoTypes = (short)cp.cargoType;
                cargoBatch[parcelsAddedToBatch].p = cp.transform.position + offset;
                cargoBatch[parcelsAddedToBatch].pickedUp = cp.hiddenBecausePickedUp;
                parcelsAddedToBatch++;

                // A full group is sent at once and the write index wraps to 0, so the next parcels
                // overwrite the slots that were just sent.
                if (parcelsAddedToBatch >= batchSize)
                {
                    parcelsAddedToBatch = 0;
                    CallRpcBatchSpawnParcels(cargoBatch);
                    batches++;
                    if (batches >= batchClumpSize)
                    {
                        batches = 0;
                        yield return new WaitForSeconds(0.5f);
                    }
                }
            }
        }

        // A leftover partial group is padded to 16 entries. Only cargoTypes is set to 0 on the
        // padding slots; their other fields keep values from the previous group.
        if (parcelsAddedToBatch > 0)
        {
            while (parcelsAddedToBatch < batchSize)
            {
                cargoBatch[parcelsAddedToBatch].cargoTypes = 0;
                parcelsAddedToBatch++;
            }
            CallRpcBatchSpawnParcels(cargoBatch);
        }
    }

    /// <summary>
    /// For each ship in the list, this reports progress to the client, streams the ship through
    /// SyncExistingAirship, and then blocks in WaitForCheckIn after asking for a completion
    /// confirmation. Null entries are skipped, but progress is still reported with their index, so
    /// the count reaches shipCount.
    /// </summary>
    IEnumerator SpawnAirships(shipManager[] shipList)
    {
        int shipCount = shipList.Length;
        int batchSize = 16;              //the amount of syncs we should send at a time (reliable!)
        int batchClumpSize = 3;          //the number of batches before we wait

        for (int i = 0; i < shipCount; i++)
        {
            CallRpcSetSyncProgress("Building Ships", i, shipCount);
            shipManager sm = shipList[i];

            if (sm)
            {
                yield return SyncExistingAirship(sm, i, batchSize, batchClumpSize);
                // The ship is checked again because it can be destroyed while SyncExistingAirship
                // yields; a destroyed ship gets no confirmation request and no check-in wait.
                if (sm) //we wait until after the shipstate sync with this to send the request
                {
                    //by the time we send this, we should have already sent an ownership change
                    CallRpcRequestAirshipCompleteConfirmation(sm.gameObject);
                    yield return WaitForCheckIn();
                }
            }
        }
    }

    /// <summary>
    /// Sends the top three clan influences of every cell in the mapSize by mapSize grid, 8 cells
    /// per RPC, waiting 0.1 seconds after each send. The x, y and influences arrays are reused and
    /// overwritten for every group of 8.
    /// </summary>
    IEnumerator SyncCellInfluencers()
    {
        int pauseEveryXSyncs = 8;
        int syncs = 0;

        CellData[,] cells = CellManager.cellManager.cellPropsGrid;

        int[] x = new int[pauseEveryXSyncs];
        int[] y = new int[pauseEveryXSyncs];
        // This is a flat array of three entries per cell: cell slot k in the group uses indices
        // 3k, 3k+1 and 3k+2. For example, slot 2 uses indices 6 to 8.
        CellData.ClanInfluence[] influences = new CellData.ClanInfluence[pauseEveryXSyncs * 3];

        CellData cell;

        for (int i = 0; i < (3 * pauseEveryXSyncs); i++)
        {
            influences[i] = new CellData.ClanInfluence();
        }

        for (int i = 0; i < CellManager.cellManager.mapSize; i++)
        {
            for (int i2 = 0; i2 < CellManager.cellManager.mapSize; i2++)
            {
                cell = cells[i, i2];

                x[syncs] = cell.location.x;
                y[syncs] = cell.location.y;

                // A null influence in one of the three positions is sent as faction 0 with
                // influence 0, so the receiver always gets three values per cell.
                CellData.ClanInfluence[] cInfl = cell.GetInfluences();
                for (int i3 = 0; i3 < 3; i3++)
                {
                    if (cInfl[i3] != null)
                    {
                        influences[(syncs * 3) + i3].factionID = cInfl[i3].factionID;
                        influences[(syncs * 3) + i3].influence = cInfl[i3].influence;
                    }
                    else
                    {
                        influences[(syncs * 3) + i3].factionID = 0;
                        influences[(syncs * 3) + i3].influence = 0;
                    }
                }


                syncs++;
                if (syncs >= pauseEveryXSyncs)
                {
                    syncs = 0;
                    // This only logs null entries before sending; nothing in the array is changed.
                    foreach(CellData.ClanInfluence c in influences)
                    {
                        if(c == null)
                        {
                            Debug.Log("null influence");
                        }
                    }
                    CallRpcSyncCellInfluence(x, y, influences);
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Applies a group of cell influences on non-host clients; the host returns early because its
    /// cell data is the one being sent. Cell i reads its three entries starting at offset i*3 in
    /// the flat array.
    /// </summary>
    [ClientRpc]
    void RpcSyncCellInfluence(int[] x, int[] y, CellData.ClanInfluence[] influences)
    {
        if (isServer)
        {
            return;
        }

        CellData tCell;

        for (int i = 0; i < x.Length; i++)
        {
            tCell = CellManager.cellManager.GetCellData(x[i], y[i]);
            tCell.SyncInfluencers(influences, (i * 3)); 

            // When the group containing cell (11,11) arrives, every influenceMapDisplay in the 12
            // by 12 block starting at (0,0) is redrawn, rather than redrawing once per cell.
            if (x[i] == 11 && y[i] == 11)
            {
                for (int x2 = 0; x2 < 12; x2++)
                {
                    for (int y2 = 0; y2 < 12; y2++)
                    {
                        tCell = CellManager.cellManager.GetCellData(x2, y2);
                        if (tCell.influenceMapDisplay)
                        {
                            tCell.influenceMapDisplay.UpdateDisplay();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies influence stacks to one cell on non-host clients; the host returns early without
    /// applying them.
    /// </summary>
    [ClientRpc]
    public void RpcInfluenceBomb(int x, int y, CellData.InfluenceStack[] stacks)
    {
        if (isServer)
        {
            return;
        }

        CellData tCell = CellManager.cellManager.GetCellData(x, y);
        tCell.InfluenceBomb(stacks);
    }

    /// <summary>
    /// Undoes the captainSpawningIn flag and the dontDeleteShip reference that SpawnCaptainsShip
    /// sets on the newly spawned ship.
    /// </summary>
    void ClearDontDeleteShip()
    {
        if (dontDeleteShip)
        {
            dontDeleteShip.captainSpawningIn = false;
            dontDeleteShip = null;
        }
    }

    /// <summary>
    /// Non-host clients pass the ship to SyncPirateKing; the host returns early.
    /// </summary>
    [ClientRpc]
    public void RpcSyncPirateKing(GameObject ship)
    {
        if (isServer)
        {
            return;
        }

        GMData.GMDataScript.SyncPirateKing(ship);
    }


    /// <summary>
    /// Copies contracts already held by living teammates into this player's four contract slots.
    /// For each slot, the first non-null contract found is added to this inventory, sent to the
    /// client with this player's original home ship, and synced. The copied flags stop a later
    /// teammate holding a contract in the same slot from overwriting it.
    /// </summary>
    void SyncContracts()
    {
        bool[] copied = new bool[4];
        foreach(playerHP p in GMData.GMDataScript.teamData[lpm.playerTeamNum].livingPlayers)
        {
            if (p)
            {
                for(int i = 0; i < 4; i++)
                {
                    Contracts.Contract c = p.pc.inventory.GetContract(i);
                    if (c != null & !copied[i])
                    {
                        copied[i] = true;
                        pc.inventory.AddToContract(c, i);
                        CallRpcAssignContract(c.baseContract, pc.originalHomeShip ? pc.originalHomeShip.gameObject : null, i);
                        c.SyncContract(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on every client, including the host. It marks the ship so it is not despawned during
    /// the solo transition and makes it this player's homeShip.
    /// </summary>
    [ClientRpc]
    void RpcSaveShipForSolo(GameObject ship)
    {
        shipManager sm = ship.GetComponent<shipManager>();
        sm.dontDespawnForSoloTransition = true;
        pc.homeShip = sm;
    }

    [ClientRpc]
    void RpcStopOrbiting()
    {
        GMData.GMDataScript.orbitBuildingShips = false;
    }

    /// <summary>
    /// Places the captain and builds their ship, and returns the ships through the callback once
    /// the main ship is built and the client has confirmed it. If a fort save exists and player
    /// forts are allowed, the fort is built first, and the ship is placed next to it. Otherwise a
    /// safe spawn position is taken, which may be adjusted by a high jet stream in that cell. Both
    /// paths then spawn the ship, set it as the team flagship and the pilot's home ship, and may
    /// assign an extraction point.
    /// </summary>
    IEnumerator SpawnCaptainsShip(System.Action<ShipBuildingResults> callback)
    {
        bool spawnedAFort = false;
        shipManager fsm = null;

        Vector3 spawnPosition = Vector3.zero;
        Vector2Int spawnedWhileInCell = Vector2Int.zero;
        Quaternion spawnRotation = Quaternion.identity;
        Vector2Int spawnCell = Vector2Int.zero;

        ExpeditionMapData.ShipSpawnLocation ssl = null;

        bool fortSpawnEnabled = GMData.GMDataScript.allowPlayerForts;

        if (lpm.fortSave != null & fortSpawnEnabled)
        {
            spawnedAFort = true;
            List<ExpeditionMapData.ShipSpawnLocation> ssls = new List<ExpeditionMapData.ShipSpawnLocation>();
            int potentialCells = 0;
            int minimumSaftey = 0;

            // The minimumSaftey value passed to the query rises by one after each try that finds
            // no locations, waiting one fixed update between tries. For example, no results at 0
            // and three results at 1 end the loop with those three locations and minimumSaftey at
            // 2.
            while (potentialCells < 1)
            {
                ssls = CellManager.cellManager.GetFortSpawnLocations(minimumSaftey, lpm.airfort, lpm.landfort, lpm.waterfort, lpm.airship, lpm.waterCraft, lpm.landship);
                potentialCells = ssls.Count();
                yield return new WaitForFixedUpdate();
                minimumSaftey++;
            }

            // A random location is the default. When a redeploy region was requested, the location
            // with the smallest sum of squared distances to all of that region's redeploy
            // locations is chosen instead.
            ExpeditionMapData.ShipSpawnLocation fssl = ssls[UnityEngine.Random.Range(0, potentialCells)];
            ExpeditionMapData emd = (ExpeditionMapData)GMData.GMDataScript.md;
            if (requestedRedeployRegion > -1)
            {
                float distance;
                float closest = float.MaxValue;
                Vector3 ssp;

                ExpeditionMapData.ShipSpawnLocation[] regionalDeployLocations = emd.regionalSpawnLocations[requestedRedeployRegion].redployLocations;

                foreach (ExpeditionMapData.ShipSpawnLocation s in ssls)
                {
                    ssp = s.GetGlobalPosition();
                    distance = 0;
                    foreach(ExpeditionMapData.ShipSpawnLocation r in regionalDeployLocations)
                    {
                        distance += (r.GetGlobalPosition() - ssp).sqrMagnitude;
                    }

                    if(distance < closest)
                    {
                        closest = distance;
                        fssl = s;
                    }

                }
            }

            // The chosen location is marked as used by this player.
            fssl.user = this;

            Vector3 playerSpawnPosition = Vector3.zero;

            // This converts the location's cell into a position relative to the current cell. For
            // example, fssl.cell (5,7) with current cell (4,7) gives (1024, 0, 0) plus
            // subLocation.
            Vector2Int playerSpawnWhileInCell = CellManager.cellManager.currentCell;
            playerSpawnWhileInCell = fssl.cell - playerSpawnWhileInCell;
            playerSpawnPosition.x = playerSpawnWhileInCell.x * 1024;
            playerSpawnPosition.z = playerSpawnWhileInCell.y * 1024;
            playerSpawnPosition += fssl.subLocation;

            Quaternion fortSpawnRotation = Quaternion.identity;

            pc.cmds.positionSync.SnapToPosition(playerSpawnPosition, Quaternion.identity);

            if (!pc.isLocalPlayer)  //for the host, they will already have a summon player rpc to execute
            {
                CallRpcSummonPlayer(playerSpawnPosition);
            }

            yield return new WaitForSeconds(0.5f);

            // The same position is worked out again after the half-second wait, because
            // currentCell is read fresh once the player has been moved.
            spawnedWhileInCell = CellManager.cellManager.currentCell;
            spawnedWhileInCell = fssl.cell - spawnedWhileInCell;
            spawnPosition.x = spawnedWhileInCell.x * 1024;
            spawnPosition.z = spawnedWhileInCell.y * 1024;
            spawnPosition += fssl.subLocation;

            // Only the fort reference is taken here; its build completion is waited for further
            // down, after the player's ship position is set.
            GameObject fortSpawn = AirshipGenerator.AsyncFileToShip(lpm.fortSave, spawnPosition, fortSpawnRotation, cmds, 5, lpm.playerTeamNum); //DONT WAIT we do it later!
            fsm = fortSpawn.GetComponent<shipManager>();

            CallRpcSaveShipForSolo(fortSpawn);

            pc.cmds.SetShipPilot(fortSpawn, true);

            // spawnedWhileInCell holds the current cell here so that the adjustment after the next
            // wait moves the ship position by any cell change in the meantime.
            spawnedWhileInCell = CellManager.cellManager.currentCell;
            // The player's ship is placed 50 units along negative x and 25 units up from the fort,
            // and a further 60 units up when an airship is paired with a land or water fort.
            spawnPosition = spawnPosition - (Vector3.right * 50) + (Vector3.up * 25);

            if (lpm.airship & (lpm.landfort | lpm.waterfort))
            {
                spawnPosition += Vector3.up * 60;
            }

            // This cell is used later to pick the extraction point.
            spawnCell = CellManager.cellManager.GetCellOfPosition(spawnPosition);

            // The fort must finish building and be confirmed by the client before the player's
            // ship is spawned.
            yield return new WaitUntil(() => { return fsm.IsDone(); });

            CallRpcRequestAirshipCompleteConfirmation(fsm.gameObject);
            yield return WaitForCheckIn();
        }
        else //spawn normal ship
        {
            spawnedWhileInCell = Vector2Int.zero;
            // GetSafeSpawnCell returns the position and also gives back the spawn location and its
            // cell. The location is released after the ship is confirmed.
            spawnPosition = GMData.GMDataScript.GetSafeSpawnCell(this, out ssl, lpm.playerTeamNum, out spawnCell, lpm.airship, lpm.waterCraft, lpm.landship);

            CellData tcd = CellManager.cellManager.GetCellData(spawnCell);
            // Only the first jet stream feature in the spawn cell that sits above a height of 75
            // is used. The ship's right axis is turned to match the feature's right axis, and the
            // ship is moved 20 units along the feature's forward axis.
            foreach (CellFeature c in tcd.cellFeatures)
            {
                if (c)
                {
                    CFJetStream js = c.GetComponent<CFJetStream>();
                    if (js)
                    {
                        if (c.transform.position.y > 75f)
                        {
                            spawnRotation = Quaternion.FromToRotation(Vector3.right, c.transform.right);
                            spawnPosition += c.transform.forward * 20f;
                            break;
                        }
                    }
                }
            }
        }

        // On the fort path the player was already snapped and summoned next to the fort.
        if (!spawnedAFort)
        {
            pc.cmds.positionSync.SnapToPosition(spawnPosition, Quaternion.identity);
            pc.transform.position = spawnPosition;
            if (!pc.isLocalPlayer)  //for the host, they will already have a summon player rpc to execute
            {
                CallRpcSummonPlayer(spawnPosition);
            }
        }

        yield return new WaitForSeconds(0.5f);

        // This subtracts the current cell from the stored cell and scales by 1024. On the normal
        // path the stored cell is zero, so current cell (2,1) shifts the position by (-2048, 0,
        // -1024). On the fort path it shifts only by how far the current cell moved during the
        // wait.
        spawnedWhileInCell = spawnedWhileInCell - CellManager.cellManager.currentCell;
        spawnPosition = spawnPosition + new Vector3(spawnedWhileInCell.x * 1024, 0, spawnedWhileInCell.y * 1024);

        GameObject spawnedShip = AirshipGenerator.AsyncFileToShip(lpm.playerShip, spawnPosition, spawnRotation, cmds, 5, lpm.playerTeamNum);
        shipManager sm = spawnedShip.GetComponent<shipManager>();

        // These stay set until ClearDontDeleteShip runs.
        dontDeleteShip = sm;
        sm.captainSpawningIn = true;

        //save so it can be at least 1 despawned if needed
        CallRpcSaveShipForSolo(spawnedShip);

        //notify players to start spawning any new ships
        CallRpcStopOrbiting();

        // The ship becomes both the original flagship and the current flagship of the team.
        GMData.GMDataScript.teamData[lpm.playerTeamNum].originalFlagShip = sm;
        GMData.GMDataScript.teamData[lpm.playerTeamNum].flagShip = sm;

        pc.cmds.SetShipPilot(spawnedShip, true);

        pc.homeShip = pc.originalHomeShip = sm;

        // An extraction point is only chosen and sent while the player is not yet completely
        // loaded in.
        if (GMData.GMDataScript.allowExtraction & !completelyLoadedIn)
        {
            Vector2Int extp = GMData.GMDataScript.GetExtractionPoint(spawnCell);
            GMData.GMDataScript.teamData[lpm.playerTeamNum].extractionPoint = extp;
            CallRpcSendExtractionPoint(extp.x, extp.y);
        }

        yield return new WaitUntil(() => { return sm.IsDone(); });

        CallRpcRequestAirshipCompleteConfirmation(sm.gameObject);
        yield return WaitForCheckIn();

        // Releases the spawn location claimed on the normal path; it is null on the fort path.
        if (ssl != null) { ssl.user = null; }
        sm.AddAIGunner(); sm.AddAIGunner();

        if (sm.skullBounty)
        {
            GMData.GMDataScript.teamData[lpm.playerTeamNum].SetTeamSkullBounty();
        }

        ShipBuildingResults build = new ShipBuildingResults(sm, fsm, spawnedAFort);

        callback(build);
    }

    /// <summary>
    /// In expedition mode only, adds up the ship's cost for each acquirable cargo type, adds the
    /// fort at three times its cost, negates the totals and sends them to the client's stockpile.
    /// For example, a ship costing 10 and a fort costing 20 of one cargo give 10 + 60 = 70, which
    /// is sent as -70. The coroutine yields once before adding the fort cost.
    /// </summary>
    IEnumerator ChargeCaptainForShips(bool spawnedAFort, shipManager sm, shipManager fsm)
    {
        if (GMData.GMDataScript.GameMode == GameModesData.GameModes.expedition)
        {
            int[] cost = new int[CargoParcel.allCargoDatas.acquireableCargoCount];

            for (int x = 0; x < cost.Length; x++)
            {
                cost[x] += sm.sProps.shipCost[x];
            }
            if (spawnedAFort)
            {
                yield return true;
                for (int x = 0; x < cost.Length; x++)
                {
                    cost[x] += fsm.sProps.shipCost[x] * 3;
                }
            }

            for (int x = 0; x < cost.Length; x++)
            {
                cost[x] = -cost[x];
            }

            CallRpcChargeCaptain(cost);

            //they manage their own fleet, so we do it for them
            if (spawnedAFort)
            {
                // The fort's originalCreator is set to the player's steamID.
                fsm.originalCreator = lpm.steamID;
            }
        }
    }

    /// <summary>
    /// Builds a contract for the player's team on the server, puts it in an inventory slot, and may
    /// charge its cost as a negative reward. The charge happens when the selected difficulty is
    /// above 1 or the contract type is 7 or 4. With sendToCrew, each living teammate other than
    /// this player gets the contract added to the same slot, and every living teammate, this player
    /// included, is told through their own onlyThisUser. Without sendToCrew, only this player's
    /// clients get the assignment RPC.
    /// </summary>
    public void ServerBuildAndAssignContract(Contracts.QuickContract baseContract, shipManager sm, bool sendToCrew = false)
    {
        Contracts.Contract contract = Contracts.CreateContract(baseContract, GMData.GMDataScript.teamData[pc.hpModule.team]);
        contract.baseContract = baseContract;
        int slot = pc.inventory.AssignContract(contract);

        if ((lpm && lpm.playerSelectedDifficulty > 1) | baseContract.contractType == 7 | baseContract.contractType == 4)    //if on normal cost setting and not a refund
        {
            CallRpcSendContractReward(1, 0, -contract.contractCost); // we need to use this instead of the normal rpc for type 1 (1 is not used it is a signal)
        }

        if (sendToCrew)
        {
            foreach(playerHP p in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
            {
                if (p)
                {
                    if (pc != p.pc)
                    {
                        p.pc.inventory.AddToContract(contract, slot);
                    }
                    p.pc.cmds.onlyThisUser.CallRpcAssignContract(baseContract, sm ? sm.gameObject : null, slot);
                }
            }
        }else
        {
            CallRpcAssignContract(baseContract, sm ? sm.gameObject : null, slot);
        }
    }

    [ClientRpc]
    public void RpcSyncInstallationLocation(int x, int y)
    {
        GMData.GMDataScript.SetInstallationLocation(x, y);
    }

    [ClientRpc]
    public void RpcSyncShipAttackTarget(GameObject ship, GameObject target)
    {
        ship.GetComponent<shipManager>().aiBrain.shipToAttack = target.GetComponent<shipManager>();
    }

    /// <summary>
    /// The server applies the time of day and then broadcasts it. RpcSetTimeOfDay has no server
    /// check, so the host applies the same value a second time.
    /// </summary>
    [Command]
    public void CmdSetTimeOfDay(float tod)
    {
        GMData.GMDataScript.SetTimeOfDay(tod);
        CallRpcSetTimeOfDay(tod);
    }

    [ClientRpc]
    public void RpcSetTimeOfDay(float tod)
    {
        GMData.GMDataScript.SetTimeOfDay(tod);
    }

    /// <summary>
    /// The provider is remembered locally because the reply carries only the contracts. The server
    /// finds the provider again from its cell location and savedToIndex.
    /// </summary>
    public void RequestProviderContracts(ContractProvider cp)
    {
        lastRequestedProvider = cp;
        CallCmdRequestProviderContracts(cp.cd.location.x, cp.cd.location.y, cp.savedToIndex);
    }

    [Command]
    public void CmdRequestProviderContracts(int x, int y, int cpid)
    {
        // The provider's contracts are worked out for this player's hpModule and sent back only to
        // the requesting client.
        ContractProvider cp = CellManager.cellManager.GetCellData(x, y).GetContractProvider(cpid);
        onlyThisUser.CallRpcRequestProviderContracts(cp.GetContracts(pc.hpModule));
    }

    [ClientRpc]
    public void RpcRequestProviderContracts(Contracts.QuickContract[] contracts)
    {
        pc.cmds.ReceiveProviderContracts(contracts);
    }

    /// <summary>
    /// Applies received contracts to the last provider this client asked about and refreshes the
    /// contract UI; if there is no such provider, the contracts are dropped.
    /// </summary>
    void ReceiveProviderContracts(Contracts.QuickContract[] contracts)
    {
        if (lastRequestedProvider)
        {
            lastRequestedProvider.SetContracts(contracts);
            UI_HUDManager.HUDCanvas.contractContainer.UpdateContracts(lastRequestedProvider);
        }
    }

    [Command]
    public void CmdAbandonContracts()
    {
        pc.inventory.ServerAbandonContracts();
    }

    /// <summary>
    /// Checks a contract request before assigning it. A type 1 difficulty 4 request is refused
    /// while the player's clan already has an active attack. The contract must still be offered by
    /// its giver: for a provider, either it is server-managed and the contract can be removed from
    /// it, or it has an available contract of the same type and difficulty. Otherwise, a contract
    /// board in the giver's cell must show a matching display. Requests that fail these checks get
    /// a chat message and are not assigned.
    /// </summary>
    [Command]
    public void CmdRequestContract(Contracts.QuickContract baseContract, GameObject ship)
    {
        if(baseContract.contractType == 1 && baseContract.difficulty == 4 &&
            pc.hpModule.clanId > 0 && GMData.GMDataScript.GetClanData(pc.hpModule.clanId).activeAttacks > 0)
        {
            onlyThisUser.CallRpcSendChatMessage("Your faction already has an active attack.", null, -1);
            return;
        }

        bool offered = false; //Its giver must offer its type and difficulty: a provider's slot, or else a board's display in the giver's cell
        if(baseContract.providerIndex > -1){
            CellData targetCell = CellManager.cellManager.GetCellDataSafe(baseContract.givenByX, baseContract.givenByY);
            // If the giver's cell cannot be found, offered stays false and the request is refused.
            if (targetCell)
            {
                ContractProvider cp = targetCell.GetContractProvider(baseContract.providerIndex);
                offered = cp.serverManagedContracts || System.Array.Exists(cp.availableContracts, ac => ac.IsAvailable() && ac.contractData.contractType == baseContract.contractType && ac.contractData.difficulty == baseContract.difficulty);
                if (cp.serverManagedContracts)
                {
                    if (cp.RemoveContract(baseContract) == false)
                    {
                        onlyThisUser.CallRpcSendChatMessage("Contract no longer available.", null, -1);
                        return;
                    }
                }
            }
        }
        else foreach (ContractBoard board in FindObjectsOfType<ContractBoard>())
        {
            if ((ushort)board.cell.x == baseContract.givenByX && (ushort)board.cell.y == baseContract.givenByY) //stamped as ushort by the board
                offered |= System.Array.Exists(board.GetComponentsInChildren<ContractWorldDisplay>(true), d => (int)d.contractType == baseContract.contractType && d.difficulty == baseContract.difficulty);
        }
        if (!offered)
        {
            onlyThisUser.CallRpcSendChatMessage("Contract no longer available.", null, -1);
            return;
        }

        onlyThisUser.ServerBuildAndAssignContract(baseContract, ship? ship.GetComponent<shipManager>() : null, true);
    }

    /// <summary>
    /// Non-host clients rebuild the contract locally from the QuickContract. A slot of -1 lets the
    /// inventory choose the slot; any other value forces that slot.
    /// </summary>
    [ClientRpc]
    void RpcAssignContract(Contracts.QuickContract playerContract, GameObject ship, int toSlot)
    {
        if (!isServer)
        {
            shipManager sm = ship ? ship.GetComponent<shipManager>() : null;
            Contracts.Contract contract = Contracts.CreateContract(playerContract, GMData.GMDataScript.teamData[pc.hpModule.team]);
            contract.baseContract = playerContract;
            if (toSlot == -1)
            {
                pc.inventory.AssignContract(contract);
            }
            else
            {
                pc.inventory.AssignContract(contract, toSlot);
            }
        }
    }

    [ClientRpc]
    public void RpcSyncBonusInfluenceActivity(int a)
    {
        GMData.GMDataScript.SetBonusActivity(a);
    }

    /// <summary>
    /// An invalid id, or an id that belongs to a ship, starts a full ship check for this user with
    /// batches of 10 parts and a pause every 2 batches. Any other id does nothing.
    /// </summary>
    [Command]
    public void CmdRequestShipUpdate(NetworkInstanceId id)
    {
        if (id == NetworkInstanceId.Invalid)
        {
            onlyThisUser.StartCoroutine(onlyThisUser.ShipUpdateRequest(10, 2));
            return;
        }

        GameObject go = NetworkServer.FindLocalObject(id);
        if (go && go.GetComponent<shipManager>())
        {
            onlyThisUser.StartCoroutine(onlyThisUser.ShipUpdateRequest(10, 2));
        }
    }

    /// <summary>
    /// Handles the client's reply to RpcDoYouHaveThisShip. The reply counts as matched only when
    /// its checkID equals the server's current checkId. Every reply increases shipsChecked, and
    /// syncLastSentShip records whether the client lacked the ship.
    /// </summary>
    [Command]
    void CmdShipCheckIn(bool shipWasNull, int checkID)
    {
        if (checkID != onlyThisUser.checkId)
        {
            Debug.Log("got a mismatched check");
            onlyThisUser.lastCheckWasMatched = false;
        }else
        {
            onlyThisUser.lastCheckWasMatched = true;
        }

        onlyThisUser.shipsChecked++;
        onlyThisUser.syncLastSentShip = shipWasNull;
    }

    /// <summary>
    /// The client reports whether the ship reference arrived as null, which means it does not have
    /// that object.
    /// </summary>
    [ClientRpc]
    void RpcDoYouHaveThisShip(GameObject ship, int checkID)
    {
        pc.cmds.CallCmdShipCheckIn(ship == null, checkID);
    }


    /// <summary>
    /// Checks each ship, one at a time, against this client and resyncs any ship the client lacks.
    /// It runs only once reconnection is complete and no other check is running. Ship i is finished
    /// when shipsChecked moves past i with a matched reply. A new checkId is sent after 10 seconds
    /// without a reply. A mismatched reply resets shipsChecked to i and keeps waiting. For example,
    /// with check 5 resent as 6, a late reply to 5 is discarded and the reply to 6 ends the wait.
    /// </summary>
    IEnumerator ShipUpdateRequest(int batchSize, int batchClumpSize)
    {
        if (!updatingAirships && reconnectCompleted)
        {
            shipsChecked = 0;

            Debug.Log("Got ship update request from " + pc.hpModule.alias);
            updatingAirships = true;
            // A copy of the ship list is used, so ships added or removed during the check do not
            // change the loop.
            shipManager[] tempList = GMData.GMDataScript.allAirships.ToArray();
            int shipCount = tempList.Length;
            checkId = -1;

            for (int i = 0; i < shipCount; i++)
            {
                checkId++;
                syncLastSentShip = false;
                shipManager sm = tempList[i];
                if (!sm)
                {
                    // Null ships still increase shipsChecked, so the counter stays equal to the
                    // loop index.
                    shipsChecked++;
                    continue;
                }
                CallRpcDoYouHaveThisShip(sm.gameObject, checkId);
                float resendTimer = 0f;
                while (true)
                {
                    if (!sm)    //dont wait if server thinks the ship was deleted during the sync process
                    {
                        break;
                    }

                    if (shipsChecked == i)
                    {
                        yield return new WaitForFixedUpdate();
                        if(resendTimer > 10f && sm)
                        {
                            resendTimer = 0;
                            checkId++;
                            CallRpcDoYouHaveThisShip(sm.gameObject, checkId);

                        }
                    }else
                    {
                        if (lastCheckWasMatched)
                        {
                            break;
                        }
                        else
                        {
                            shipsChecked = i;   //a late reply to an earlier check: wait for the reply to the last one sent
                            syncLastSentShip = false;
                        }
                    }
                    resendTimer += Time.fixedDeltaTime;
                }

                if (syncLastSentShip && sm)
                {
                    Debug.Log(pc.hpModule.alias + " was missing ship " + i);
                    // The client is dropped as an observer of the ship, and two fixed updates
                    // pass, before the ship is streamed again with SyncExistingAirship.
                    sm.GetComponent<NetworkIdentity>().RemoveObserver(pc.connectionToClient);
                    yield return new WaitForFixedUpdate();
                    yield return new WaitForFixedUpdate();
                    yield return SyncExistingAirship(sm, i, batchSize, batchClumpSize, true);
                }
                yield return new WaitForFixedUpdate();
            }

            Debug.Log("Finished update request");
            updatingAirships = false;
        }
    }

    [ClientRpc]
    void RpcSyncJourneyTarget(GameObject ship, int x, int y)
    {
        if (ship)
        {
            SyncJourneyTarget(ship.GetComponent<shipManager>(), x, y);
        }
    }

    /// <summary>
    /// If the ship has not finished building, the target is applied again on finalize, so it is not
    /// lost on a ship that is still being built.
    /// </summary>
    void SyncJourneyTarget(shipManager sm, int x, int y)
    {
        if (sm.IsDone())
        {
            sm.aiBrain.journeyTarget = new Vector2Int(x, y);
        }
        else
        {
            sm.SubscribeFinalize(() => { SyncJourneyTarget(sm, x, y); });
        }
    }

    /// <summary>
    /// Sends a ship's state to this client. First, one RPC carries the hit points of all non-null
    /// parts, and another carries the AI journey target. Then each part's syncState writes into a
    /// BuildableSyncMessage, which is sent and replaced once its size reaches batchSize, pausing
    /// half a second after every batchClumpSize sends. The ship is checked inside the loop because
    /// it can be destroyed during those pauses.
    /// </summary>
    IEnumerator SyncShipState(shipManager sm, int batchSize, int batchClumpSize)
    {
        if (!sm)
        {
            yield break;
        }

        shipPart.BuildableSyncMessage syncMessage = new shipPart.BuildableSyncMessage(sm.gameObject, this);
        int batches = 0;

        if (sm)
        {
            List<ushort> hps = new List<ushort>();
            {
                foreach (shipPart sp in sm.sProps.parts)
                {
                    if (sp)
                    {
                        // Null parts are skipped, so the list holds only live parts, in part
                        // order, which is the order ApplyHPSync reads them back.
                        hps.Add((ushort)sp.hp);
                    }
                }
            }

            CallRpcSyncAllAirshipHPs(sm.gameObject, hps.ToArray());
            if (sm.aiBrain)
            {
                CallRpcSyncJourneyTarget(sm.gameObject, sm.aiBrain.journeyTarget.x, sm.aiBrain.journeyTarget.y);
            }
        }

        int partCount = sm.sProps.parts.Length;
        shipPart s;

        for (int i = 0; i < partCount; i++)
        {
            if (!sm)
            {
                yield break;
            }

            s = sm.sProps.parts[i];
            if (s)
            {
                s.syncState?.Invoke(syncMessage);

                if (syncMessage.GetSize() >= batchSize)
                {
                    syncMessage.ship = sm.gameObject;
                    CallRpcSendSyncBatch(syncMessage.GetFinal());

                    syncMessage = new shipPart.BuildableSyncMessage(sm.gameObject, this);
                    batches++;
                    if (batches >= batchClumpSize)
                    {
                        batches = 0;
                        yield return new WaitForSeconds(0.5f);
                    }
                }
            }
        }

        //send the last batch if it exists
        if (syncMessage.GetSize() <= 0) { yield break;}
        // The ship may have been destroyed during the last pause, so it is checked again before
        // the final partial batch is sent.
        if (!sm) { yield break; }
        syncMessage.ship = sm.gameObject;
        CallRpcSendSyncBatch(syncMessage.GetFinal());
        yield return new WaitForSeconds(0.5f);
    }

    [ClientRpc]
    void RpcSyncAllAirshipHPs(GameObject ship, ushort[] hps)
    {
        if (!ship)
        {
            Debug.Log("Got HP for missing ship");
            return;
        }

        shipManager sm = ship.GetComponent<shipManager>();
        // If the ship's combines are not complete, the hit points are held until they are, or
        // until the ship is destroyed.
        if (!sm.combinesComplete)
        {
            StartCoroutine(ApplyHPsLate(sm, hps));
        }
        else
        {
            ApplyHPSync(sm, hps);
        }
    }

    IEnumerator ApplyHPsLate(shipManager sm, ushort[] hps)
    {
        yield return new WaitUntil(() => { return !sm || sm.combinesComplete; });
        if (!sm)
        {
            yield break;
        }

        ApplyHPSync(sm, hps);
    }

    /// <summary>
    /// The first partCount parts are applied with no null check. After that, only non-null parts
    /// take the next value, which mirrors the sender skipping nulls. For example, with 10 parts,
    /// partCount 7 and part 8 null, nine values arrive: values 0 to 6 go to parts 0 to 6, value 7
    /// to part 7 and value 8 to part 9.
    /// </summary>
    void ApplyHPSync(shipManager sm, ushort[] hps)
    {
        shipProps sp = sm.sProps;
        int hpIndex = 0;
        int shipPartCount = sm.partCount;

        for (int i = 0; i < shipPartCount; i++)
        {
            sp.parts[i].SyncHP(hps[hpIndex]);
            hpIndex++;
        }

        int theRest = sp.parts.Length;
        for (int i = shipPartCount; i < theRest; i++)
        {
            if (sp.parts[i])
            {
                sp.parts[i].SyncHP(hps[hpIndex]);
                hpIndex++;
            }
        }
    }

    /// <summary>
    /// Runs on the client. The costs pass through ApplyShipCostMultiplier, are added to the
    /// stockpile as a purchase, and the resources are saved.
    /// </summary>
    [ClientRpc] 
    void RpcChargeCaptain(int[] resourceCosts)
    {
        QuestManager.ApplyShipCostMultiplier(resourceCosts);
        QuestManager.qm.AddToStockpile(resourceCosts, (int)CargoParcel.CargoDestroyType.purchase);
        QuestManager.qm.SaveResources();
    }

    /// <summary>
    /// Every half second, searches team t for a ship this player can join. The player is
    /// disconnected if they have no team, or if they are marked as captain but are not the team's
    /// original captain. Among living players in crew c, a homeShip is taken before an
    /// originalHomeShip. The search stops at a captain who has a ship; otherwise the last ship
    /// found is used. Once a ship is found, the player is snapped to it and summoned, given it as
    /// both home ships, released, resynced and linked.
    /// </summary>
    IEnumerator LookForCaptainsShip(int t, int c)
    {
        while (true) //look until found
        {
            if (lpm.playerTeamNum < 0) //in case onlyThisUser desync
            {
                pc.connectionToClient.Disconnect();
                yield break;
            }

            if (pc.hpModule.isCaptain && !GMData.GMDataScript.teamData[pc.hpModule.team].WasOriginalCaptain(pc.hpModule.steamId))
            {
                pc.connectionToClient.Disconnect(); //boot player if thought to be a captain
                yield break;
            }

            if (GMData.GMDataScript.teamData != null)
            {
                shipManager foundShip = null;

                foreach (playerHP p in GMData.GMDataScript.teamData[t].livingPlayers)
                {
                    if (p.crew == c) //prioritize searching the preferred crew
                    {
                        if (p.pc.homeShip)
                        {
                            foundShip = p.pc.homeShip;
                        }
                        else if (p.pc.originalHomeShip)
                        {
                            foundShip = p.pc.originalHomeShip;
                        }

                        if (p.isCaptain && foundShip)   //if we found the captain, just break because okay cool free ship
                        {
                            break;
                        }
                    }
                }

                if (foundShip)
                {
                    // The ship's localPosition is used as the target for both the snap and the
                    // summon.
                    pc.cmds.positionSync.SnapToPosition(foundShip.transform.localPosition, Quaternion.identity);
                    if (!pc.isLocalPlayer)  //for the host, the snap above has moved its player
                    {
                        CallRpcSummonPlayer(foundShip.transform.localPosition);
                    }
                    pc.homeShip = pc.originalHomeShip = foundShip;
                    CallRpcReleaseAllPlayers(GMData.GMDataScript.matchTime);
                    CallRpcFinishResync(foundShip.gameObject);
                    pc.cmds.CallRpcLinkPlayers(lpm.gameObject, pc.gameObject);
                    yield break;    //exit the coroutine
                }
            }

            yield return new WaitForSeconds(0.5f);
        } 

    }
}
