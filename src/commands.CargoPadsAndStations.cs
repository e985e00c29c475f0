/*
 * Server commands and client RPCs that keep ship parts and cargo parcels in step across the
 * network. The usual flow is a Cmd that changes state on the server and then sends the matching
 * Rpc to every client. RPC handlers that return on isServer skip the host, which already applied
 * the change in the Cmd. Those that also return on isLocalPlayer skip the client that acted. Parts
 * are found by ship object and part number through GetPartFromShip. When a client lacks a parcel
 * named in an RPC, it sends a CmdMissing command, and the server replies to that client alone with
 * the parcel's spawn followed by the original RPC.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Collections;

public partial class commands : NetworkBehaviour {

    [Command]
    public void CmdAddCargoToPad(GameObject ship, ushort p, int parcelId) {
        // The server decides whether the pad accepts the parcel. Only success is broadcast; a
        // refusal goes back through onlyThisUser.
        CargoPad cp = GetPartFromShip(ship, p).GetComponent<CargoPad>();
        if (cp.AddCargo(CargoParcel.GetParcel(parcelId))) {
            CallRpcAddCargoToPad(ship, p, parcelId);
        }
        else {
            onlyThisUser.CallRpcAddCargoFailed(parcelId);
        }
    }

    [Command]
    public void CmdMissingCargoAddCargoToPad(GameObject ship, ushort p, int parcelId) {
        // If the server also lacks the parcel, nothing is sent back.
        CargoParcel cp = CargoParcel.GetParcel(parcelId);
        if(cp) {
            // Spawns the parcel on the asking client first, then replays the add so that client
            // can now find it.
            onlyThisUser.CallRpcRequestParcel(parcelId, cp.transform.position, (int)cp.cargoType);
            onlyThisUser.CallRpcAddCargoToPad(ship, p, parcelId);
            return;
        }
    }

    [ClientRpc]
    public void RpcAddCargoToPad(GameObject ship, ushort p, int parcelId) {
        // The host already added the parcel in CmdAddCargoToPad.
        if (isServer) {
            return;
        }
        CargoParcel cp = CargoParcel.GetParcel(parcelId);
        if (!cp) {
            //Desync. Need to get that parcel, fast.
            playercontrol.localPC.cmds.CallCmdMissingCargoAddCargoToPad(ship, p, parcelId);
            return;
        }
        // Clients place the parcel with ForceAddCargo. The client of the player who placed it then
        // sends CmdMoveParcel with its own position.
        if(GetPartFromShip(ship, p).GetComponent<CargoPad>().ForceAddCargo(cp) && isLocalPlayer) {
            playercontrol.localPC.cmds.CallCmdMoveParcel(parcelId, transform.position);
        }
        return;
    }

    [ClientRpc]
    public void RpcAddCargoFailed(int parcelId) {
        // On refusal, sends CmdMoveParcel with this player's position instead of leaving the
        // parcel on the pad.
        CallCmdMoveParcel(parcelId, transform.position);
    }

    [Command]
    public void CmdDestroyParcelOnPad(GameObject ship, ushort p, int parcelId) {
        CargoPad cp = GetPartFromShip(ship, p).GetComponent<CargoPad>();
        CargoParcel cargoP = CargoParcel.GetParcel(parcelId);
        // A missing parcel is logged, and nothing is removed or broadcast.
        if(!cargoP) {
            Debug.LogError("Destroying null parcel on pad");
            return;
        }
        // Frees the pad slot before the parcel object is destroyed.
        cp.RemoveCargoFromSlot(cargoP.gameObject);
        Destroy(cargoP.gameObject);
        CallRpcDestroyParcelOnPad(ship, p, parcelId);
    }

    [Command]
    public void CmdDestroyParcel(int parcelId) {
        CargoParcel cargoP = CargoParcel.GetParcel(parcelId);
        if (!cargoP) {
            Debug.LogError("Destroying null parcel on pad");
            return;
        }
        Destroy(cargoP.gameObject);
        CallRpcDestroyParcel(parcelId);
    }

    [ClientRpc]
    public void RpcDestroyParcelOnPad(GameObject ship, ushort p, int parcelId) {
        if (isServer) {
            return;
        }
        CargoPad cp = GetPartFromShip(ship, p).GetComponent<CargoPad>();
        CargoParcel cargoP = CargoParcel.GetParcel(parcelId);
        // A client that never had the parcel does nothing here.
        if(cargoP) {
            cp.RemoveCargoFromSlot(cargoP.gameObject);
            Destroy(cargoP.gameObject);
        }
    }

    [ClientRpc]
    public void RpcDestroyParcel(int parcelId) {
        if (isServer) {
            return;
        }
        CargoParcel cargoP = CargoParcel.GetParcel(parcelId);
        if (cargoP) {
            Destroy(cargoP.gameObject);
        }
    }

    [Command]
    public void CmdTakeCargoFromPad(GameObject ship, ushort p, int parcelId) {
        CargoPad cp = GetPartFromShip(ship, p).GetComponent<CargoPad>();
        CargoParcel cargoP = CargoParcel.GetParcel(parcelId);
        if (!cargoP) {
            Debug.Log("null parcel when removed from pad");
            return;
        }
        // Checked against the pad's contents, so a parcel the pad no longer lists is not handed
        // out.
        if (cp.HasParcel(parcelId)) {
            CallRpcTakeCargoFromPad(ship, p, parcelId);
            // The host's own player skips RpcTakeCargoFromPad, so it picks up the cargo tool here.
            if (isLocalPlayer) {
                GameObject newTool = pc.inventory.pickUpTool(Tool.cargo);
                if (newTool) {
                    newTool.GetComponent<InventoryCargo>().cargoParcel = cargoP;
                }
            }
            cp.RemoveCargoFromSlot(cargoP.gameObject);
            cp.ResortCargo();
            // Taking cargo from an unallied ship with no bounty registers as damage by the taker
            // against that ship.
            if (cp.sm.bounty <= 0 && !GMData.GMDataScript.AreTeamsAllied(cp.sm.team, pc.hpModule.team)) {
                cp.sm.DamageByPlayer(pc.hpModule);
            }
        }
    }

    [Command]
    public void CmdMissingCargoTakenFromPad(int parcelId, GameObject ship, ushort p) {
        CargoParcel cp = CargoParcel.GetParcel(parcelId);
        if (cp) {
            Debug.Log($"{pc.hpModule.alias} was missing a parcel taken from a pad");
            // Same replay as the add path: spawn the parcel on the asking client, then repeat the
            // take.
            onlyThisUser.CallRpcRequestParcel(parcelId, cp.transform.position, (int)cp.cargoType);
            onlyThisUser.CallRpcTakeCargoFromPad(ship, p, parcelId);
            return;
        }
    }

    [ClientRpc]
    void RpcTakeCargoFromPad(GameObject ship, ushort p, int parcelId) {
        if (isServer) {
            return;
        }
        CargoPad cp = GetPartFromShip(ship, p).GetComponent<CargoPad>();
        CargoParcel cargoP = CargoParcel.GetParcel(parcelId);
        if (!cargoP) {
            //I pick up non-existant cargo
            playercontrol.localPC.cmds.CallCmdMissingCargoTakenFromPad(parcelId, ship, p);
            return;
        }
        // Only the taking player's client, and only while the pad still lists the parcel, gets the
        // cargo tool. If no tool comes back, it sends CmdMoveParcel with its own position.
        if (isLocalPlayer && cp.HasParcel(parcelId)) {
            GameObject newTool = pc.inventory.pickUpTool(Tool.cargo);
            if (newTool) {
                newTool.GetComponent<InventoryCargo>().cargoParcel = cargoP;
            }
            else {
                CallCmdMoveParcel(cargoP.id, transform.position);
            }
        }
        // Every client other than the host then frees the slot and resorts the pad.
        cp.RemoveCargoFromSlot(cargoP.gameObject);
        cp.ResortCargo();
    }

    [ClientRpc]
    public void RpcBatchDestroyParcels(int[] ids) {
        if (isServer) return;
        CargoParcel cp;
        for (int i = 0; i < ids.Length; i++) {
            // Negative ids are skipped; the others index allParcels directly.
            if (ids[i] > -1) {
                cp = GMData.GMDataScript.allParcels[ids[i]];
                if (cp) {
                    Destroy(cp.gameObject);
                }
            }
        }
    }

    [ClientRpc]
    public void RpcBatchSpawnParcels(CargoSync[] batch) {
        if (isServer) return;
        Vector3 pos;
        for (int i = 0; i < batch.Length; i++) {
            // Entries whose cargoTypes is 0 are skipped.
            if (batch[i].cargoTypes != 0) {
                pos = batch[i].p;
                CargoParcel cp = CargoParcel.SpawnParcelForClient((CargoParcel.CargoItem)batch[i].cargoTypes, pos, batch[i].ids);
                cp.hiddenBecausePickedUp = batch[i].pickedUp;
            }
        }
        // Progress is the last entry's id divided by 2048, so a last id of 512 shows 0.25.
        UI_HUDManager.HUDCanvas.UpdateSyncProgress((float)batch[batch.Length - 1].ids / 2048f, "syncing cargo parcels");
    }

    [Command]
    public void CmdRequestParcel(Vector3 position, int cargoType) {
        // The server spawns at the cell-shifted position but relays the unshifted one, because
        // each client applies ApplyCellShift itself.
        int id = CargoParcel.SpawnParcel((CargoParcel.CargoItem)cargoType, ApplyCellShift(position));
        // A negative id means no parcel was spawned, so nothing is sent.
        if (id > -1) {
            CallRpcRequestParcel(id, position, cargoType);
        }
    }

    [ClientRpc]
    public void RpcRequestParcel(int parcelId, Vector3 position, int cargoType) {
        if (isServer) {
            return;
        }
        CargoParcel.SpawnParcelForClient((CargoParcel.CargoItem)cargoType, ApplyCellShift(position), parcelId);
    }

    [Command]
    public void CmdRequestParcelToInventory(int cargoType) {
        // Spawns the parcel at the requester, marks it hidden and then broadcasts the pickup, so
        // the parcel goes straight to the requester's inventory.
        int id = CargoParcel.SpawnParcel((CargoParcel.CargoItem)cargoType, transform.position);
        if(id > -1) {
            CallRpcRequestParcel(id, transform.position, cargoType);
            CargoParcel.GetParcel(id).hiddenBecausePickedUp = true;
            CallRpcRequestParcelPickup(id);
        }
    }

    [Command]
    public void CmdRequestParcelPickup(int parcelId) {
        CargoParcel cp = CargoParcel.GetParcel(parcelId);
        if (!cp) {
            Debug.Log($"{pc.hpModule.alias} wants to pick up a null parcel");
            return;
        }
        // The first request sets the flag and is broadcast. A repeat while the flag is still set
        // is only logged.
        if (!cp.hiddenBecausePickedUp) {
            cp.hiddenBecausePickedUp = true;
            CallRpcRequestParcelPickup(parcelId);
            return;
        }
        Debug.Log("requested double parcel pickup");
    }

    [Command]
    public void CmdMissingCargoPickedup(int parcelId) {
        CargoParcel cp = CargoParcel.GetParcel(parcelId);
        if (cp) {
            onlyThisUser.CallRpcRequestParcel(parcelId, cp.transform.position, (int)cp.cargoType);
            onlyThisUser.CallRpcRequestParcelPickup(parcelId);
            return;
        }
    }

    [ClientRpc]
    public void RpcRequestParcelPickup(int parcelId) {
        if(!isClient) {
            return;
        }
        CargoParcel cp = CargoParcel.GetParcel(parcelId);
        if (!cp) {
            // Like the other missing-parcel paths, this asks the server to spawn the parcel and
            // replay the RPC for this client.
            playercontrol.localPC.cmds.CallCmdMissingCargoPickedup(parcelId);
            return; //We don't have this parcel.
        }
        cp.hiddenBecausePickedUp = true;
        // Every client hides the parcel. Only the client with authority puts it in the inventory,
        // and if that fails it sends CmdMoveParcel with the parcel's current position.
        if(ClientHasAuthority() && !cp.PickUp(pc.inventory)) {
            CallCmdMoveParcel(cp.id, cp.transform.position);
        }
    }

	[Command]
	public void CmdSendActiveState(GameObject ship, ushort p, bool state){
		// The server sets the ladder state and then relays it to every client, the host included.
		deployableLadder dl = GetPartFromShip(ship, p).GetComponent<deployableLadder>();
		dl.isActive = state;
		CallRpcPropagateActiveState(ship, p, state);
	}

	[ClientRpc]
	public void RpcPropagateActiveState(GameObject ship, ushort p, bool state){
        // Skipped when the ship isn't present on this client.
        if (!ship) {
            return;
        }
		deployableLadder dl = GetPartFromShip(ship, p).GetComponent<deployableLadder>();
		dl.isActive = state;
	}

    #region Turrets

    //toggle the left cannon
    [Command]
    public void CmdSpoolLeft(GameObject ship, ushort p, bool state) {
        turret t = GetPartFromShip(ship, p).GetComponent<turret>();
        // Only a real change is applied and relayed.
        if (t.g1On != state) {
            t.g1On = state;
            CallRpcSpoolLeft(ship, p, state);
        }
    }

    [ClientRpc]
    public void RpcSpoolLeft(GameObject ship, ushort p, bool state) {
        if (!ship) {
            // A client that lacks the ship asks the server for a ship update instead.
            playercontrol.localPC.cmds.CallCmdRequestShipUpdate(NetworkInstanceId.Invalid);
            return;
        }
        if (!isServer) {
            // The host already set the value in CmdSpoolLeft.
            GetPartFromShip(ship, p).GetComponent<turret>().g1On = state;
        }

    }

    //toggle the right cannon
    [Command]
    public void CmdSpoolRight(GameObject ship, ushort p, bool state) {
        if (!ship) {
            CallCmdRequestShipUpdate(NetworkInstanceId.Invalid);
            return;
        }
        turret t = GetPartFromShip(ship, p).GetComponent<turret>();
        if (t.g2On != state) {
            t.g2On = state;
            CallRpcSpoolRight(ship, p, state);
        }
    }

    [ClientRpc]
    public void RpcSpoolRight(GameObject ship, ushort p, bool state) {
        // The host and clients without the ship ignore this.
        if (!isServer && ship) {
            GetPartFromShip(ship, p).GetComponent<turret>().g2On = state;
        }
    }

    [Command]
    public void CmdTurretMountRequest(GameObject ship, ushort p) {
        TurretMountRequest(ship, p);
    }

    /// <summary>
    /// Runs on the server; CmdTurretMountRequest forwards here.
    /// </summary>
    public void TurretMountRequest(GameObject ship, ushort p) {
        turret t = GetPartFromShip(ship, p).GetComponent<turret>();
        //if we aren't a player, we're an AI
        if (!GetComponent<playerHP>()) {
            t.isAI = true;
            // An AI mount is broadcast with a null user.
            CallRpcMountTurret(ship, p, null);
            t.DetermineIfActive();
            return;
        }
        int newTeam = GetComponent<playerHP>().team;

        //Boarding enemy turret
        if(t.user && t.sm.team == newTeam && t.user.hpModule.team != newTeam) {
            //Dismount the enemy user
            CallRpcDismountTurret(ship, p, t.user.gameObject);
            // The requester is not mounted on this call; clearing the user lets a later request
            // take the turret.
            t.user = null;
            t.DetermineIfActive();
            return;
        }
        if (!t.user) {
            //only AI gun operation if there are no other players present
            if (t.isAI && t.sm.isAI) {
                return;
            }

            // Broadcast first. Every client, the host included, mounts through RpcMountTurret, and
            // then the server records the user.
            CallRpcMountTurret(ship, p, gameObject);
            t.MountRemoteUser(gameObject);
        }
    }

    [Command]
    public void CmdTurretDismount(GameObject ship, ushort p, GameObject player) {
        TurretDismount(ship, p, player);
    }

    public void TurretDismount(GameObject ship, ushort p, GameObject player) {

        turret t = GetPartFromShip(ship, p).GetComponent<turret>();
        // On the host, when the dismounting player is the server's own, that player dismounts
        // locally.
        if (playercontrol.localPC && player == playercontrol.localPC.gameObject) {
            t.dismount();
        }
        // A null player means the AI is leaving the turret.
        if (!player) {
            t.isAI = false;
        }
        CallRpcDismountTurret(ship, p, player);
        // For a remote requester, the server also drops that user from its copy.
        if (!isLocalPlayer) {
            t.DismountRemoteUser(player);
        }
    }

    [ClientRpc]
    public void RpcDismountTurret(GameObject ship, ushort p, GameObject player) {
        if (isServer) {
            return;
        }
        turret t = GetPartFromShip(ship, p).GetComponent<turret>();
        if (!player) {
            t.isAI = false;
        }

        // The local player does a full dismount; the others only update their view of a remote
        // user.
        if (player == playercontrol.localPC.gameObject) {
            t.dismount();
        }
        else {
            t.DismountRemoteUser(player);
        }

    }

    [ClientRpc]
    public void RpcMountTurret(GameObject ship, ushort p, GameObject player) {
        if (!ship) {
            return;
        }
        // If the ship hasn't finished building on this client, the mount waits for the ship's
        // finalize callback.
        if (IsShipDone(ship)) {
            ClientMountTurret(ship, p, player);
        }
        else {
            ship.GetComponent<shipManager>().SubscribeFinalize(() => { ClientMountTurret(ship, p, player); });
        }
    }

    bool IsShipDone(GameObject ship) {
        return ship.GetComponent<shipManager>().IsDone();
    }

    void ClientMountTurret(GameObject ship, ushort p, GameObject player) {
        turret t = GetPartFromShip(ship, p).GetComponent<turret>();
        // The local player mounts fully; others record a remote user.
        if (player == playercontrol.localPC.gameObject) {
            t.mount(player);
        }
        else {
            t.MountRemoteUser(player);
        }

    }
    #endregion

    #region Rideables

    [Command]
    public void CmdMountRideable(GameObject ship, ushort p) {
        // AttemptMountServer handles the server side, given the player and this command object.
        GetPartFromShip(ship, p).GetComponent<Rideable>().AttemptMountServer(pc, this);
    }

    [ClientRpc]
    public void RpcMountRideable(GameObject ship, ushort p) {
        if (isServer) {
            return;
        }
        if (!ship) {
            return;
        }
        // Clients other than the host mirror the mount for this player.
        GetPartFromShip(ship, p).GetComponent<Rideable>().SyncMount(pc);
    }

    [Command]
    public void CmdToggleHandsFreeRideable(GameObject ship, ushort p, bool handsFree) {
        // Relayed first. The server applies the change itself only for remote players; the host's
        // own player is left out here, just as the RPC leaves out the acting client.
        CallRpcToggleHandsFreeRideable(ship, p, handsFree);
        Rideable r = GetPartFromShip(ship, p).GetComponent<Rideable>();
        if (!isLocalPlayer) {
            if (handsFree) {
                r.EnableHandsFree();
            }
            else {
                r.DisableHandsFree(false);
            }
        }
    }

    [ClientRpc]
    public void RpcToggleHandsFreeRideable(GameObject ship, ushort p, bool handsFree) {
        if (isServer || isLocalPlayer) {
            return;
        }
        if (!ship) {
            return;
        }
        Rideable r = GetPartFromShip(ship, p).GetComponent<Rideable>();
        if (handsFree) {
            r.EnableHandsFree();
        }
        else {
            r.DisableHandsFree(false);
        }
    }

    [Command]
    public void CmdDismountRideable(GameObject ship, ushort p) {
        Rideable r = GetPartFromShip(ship, p).GetComponent<Rideable>();
        // As with hands-free, the server dismounts only remote players itself.
        if (!isLocalPlayer) {
            r.DismountUser();
        }

        CallRpcDismountRideable(ship, p);
    }

    [ClientRpc]
    public void RpcDismountRideable(GameObject ship, ushort p) {
        if(isLocalPlayer || isServer) {
            return;
        }
        if (!ship) {
            return;
        }
        GetPartFromShip(ship, p).GetComponent<Rideable>().DismountUser();
    }

    #endregion

    #region SubVehicles

    [Command]
    public void CmdDockSubVehicle(GameObject dockShip, ushort pd, GameObject vehicleShip, ushort pv) {
        SubVehicle v = GetPartFromShip(vehicleShip, pv).GetComponent<SubVehicle>();
        SubVehicleDock p = GetPartFromShip(dockShip, pd).GetComponent<SubVehicleDock>();
        // Each call toggles: a vehicle already in this dock is undocked, otherwise it is docked.
        // The requesting player is left out both here, when it is the host's, and in the RPC.
        if (!isLocalPlayer) {
            if (p.dockedVehicle == v) {
                p.UndockVehicle(v);
            }
            else {
                p.DockVehicle(v);
            }
        }
        CallRpcDockSubVehicle(dockShip, pd, vehicleShip, pv);
    }

    [ClientRpc]
    public void RpcDockSubVehicle(GameObject dockShip, ushort pd, GameObject vehicleShip, ushort pv) {
        if(isLocalPlayer || isServer) {
            return;
        }
        if (!vehicleShip) {
            return;
        }
        SubVehicle v = GetPartFromShip(vehicleShip, pv).GetComponent<SubVehicle>();
        SubVehicleDock p = GetPartFromShip(dockShip, pd).GetComponent<SubVehicleDock>();
        if (p.dockedVehicle == v) { 
            p.UndockVehicle(v);
        }
        else {
            p.DockVehicle(v);
        }
    }

    [Command(channel = 2)]
    public void CmdSendSubVehiclePosition(SubVehicle.SubVehiclePositionMessage svpm) {
        // Relayed before the server shifts the position, so clients receive the sender's value and
        // shift it themselves. Channel 2 is used both ways.
        CallRpcSendSubVehiclePostion(svpm);
        svpm.position = ApplyCellShift(svpm.position);
        GetPartFromShip(svpm.ship, svpm.partNum).GetComponent<SubVehicle>().ReceivePositionUpdate(svpm);
    }

    [ClientRpc(channel = 2)]
    void RpcSendSubVehiclePostion(SubVehicle.SubVehiclePositionMessage svpm) {
        // Clients without the ship drop the update.
        if (!svpm.ship) {
            return;
        }
        svpm.position = ApplyCellShift(svpm.position);
        GetPartFromShip(svpm.ship, svpm.partNum).GetComponent<SubVehicle>().ReceivePositionUpdate(svpm);
    }

    #endregion

    #region fixedcannon sync

    [ClientRpc]
    public void RpcSyncGun(GameObject ship, ushort p, uint shotsFired) {
        // Replays the cannon's random rolls so that this client's sequence is advanced shotsFired
        // times.
        StartCoroutine(ScrollRng(shotsFired, GetPartFromShip(ship, p).GetComponent<fixedCannon>()));
    }

    public IEnumerator ScrollRng(uint target, fixedCannon fc) {
        // One roll per frame end, so a shotsFired of 3 finishes after three frames.
        for (uint rolls = 0u; rolls < target; rolls++) {
            fc.RandomInt();
            yield return new WaitForEndOfFrame();
        }
    }

    #endregion

    #region Turnables

    [Command]
    public void CmdMountTurnable(GameObject ship, ushort p) {
        // If SetUser refuses the player, only this player's client is told, and it ends its
        // channel.
        if (!GetPartFromShip(ship, p).GetComponent<Turnable>().SetUser(pc.hpModule)) {
            onlyThisUser.CallRpcDismountTurnable(ship, p);
        }
    }

    [Command]
    public void CmdDismountTurnable(GameObject ship, ushort p) {
        GetPartFromShip(ship, p).GetComponent<Turnable>().DismountUser(pc.hpModule);
    }

    [ClientRpc]
    public void RpcDismountTurnable(GameObject ship, ushort p) {
        pc.brain.EndChannel();
    }

    [Command]
    public void CmdActivateNetworkPart(GameObject part) {
        // Activates on the server, then on every client but the host.
        part.GetComponent<Activatable>().ForceActivate(this);
        CallRpcActivateNetworkPart(part);
    }

    [ClientRpc]
    public void RpcActivateNetworkPart(GameObject part) {
        if (isServer) {
            return;
        }
        part.GetComponent<Activatable>().ForceActivate(this);
    }

    #endregion

    #region gale
    [ClientRpc]
    public void RpcStartStorm(int x, int y) {
        GMData.GMDataScript.activeStorm = true;
        // The eye's offset is relative to the current cell at 1024 units per cell. A storm at
        // (5,3) seen from cell (4,3) gives (1024, 0).
        GMData.GMDataScript.stormEyeParameters.x = (x - CellManager.cellManager.currentCell.x) * 1024f;
        GMData.GMDataScript.stormEyeParameters.y = (y - CellManager.cellManager.currentCell.y) * 1024f;
        GMData.GMDataScript.UpdateStormShaders();
    }
    #endregion

    #region sieges
    [ClientRpc]
    public void RpcStartSiege(int x, int y, int startedByTeam, int wave, GameObject fort, ushort p) {
        // Only the team that started the siege gets the popup. The wave number is shown plus one,
        // so wave 0 appears as Siege Wave 1.
        if(GMData.GMDataScript.GetOriginalTeam() == startedByTeam) {
            UI_HUDManager.HUDCanvas.QuestCompletePopup($"Siege Wave {wave + 1} Started", "Defeat enemy airships and defend the fort!");
        }
        GetPartFromShip(fort, p).GetComponent<SiegeStarter>().StartWaveClient(wave, startedByTeam);
    }

    [ClientRpc]
    public void RpcFinishSiegeWave(GameObject fort, ushort p, int waveCompleted) {
        if (!fort) {
            return;
        }
        GetPartFromShip(fort, p).GetComponent<SiegeStarter>().FinishWaveClient(waveCompleted);
    }

    [ClientRpc]
    public void RpcJoinSiegeWaveSuccess() {
        ChatManager.chatManager.AddMessage("Your crew has joined the siege and will receive a share of the rewards.", null);
    }

    [ClientRpc]
    public void RpcSyncSiegeShip(GameObject ship) {
        ship.GetComponent<shipManager>().DesignateSiegeShip();
    }

    #endregion

    #region Activatables

    [Command]
    public void CmdActivate(GameObject ship, ushort p) {
        // Relays with ForceActivate to everyone but the host.
        GetPartFromShip(ship,p).GetComponent<Activatable>().ForceActivate(this);
        CallRpcActivate(ship, p);
    }

    [Command]
    public void CmdActivateFromClient(GameObject ship, ushort p) {
        GetPartFromShip(ship, p).GetComponent<Activatable>().ForceActivate(this);
        // RpcActivateFromClient skips the client that sent this, and the other clients run
        // Activate for this player rather than ForceActivate.
        CallRpcActivateFromClient(ship, p);
    }

    [ClientRpc]
    public void RpcActivate(GameObject ship, ushort p) {
        if (isServer) {
            return;
        }
        GetPartFromShip(ship, p).GetComponent<Activatable>().ForceActivate(this);
    }

    [ClientRpc]
    public void RpcActivateFromClient(GameObject ship, ushort p) {
        if (isLocalPlayer || isServer) {
            return;
        }
        GetPartFromShip(ship, p).GetComponent<Activatable>().Activate(pc);
    }

    [Command]
    public void CmdActivateGyro(GameObject ship, ushort p) {
        // For the host's own player nothing happens here, not even a broadcast. For other players,
        // the server activates the part and relays it.
        if (!isLocalPlayer) {
            GetPartFromShip(ship, p).GetComponent<Activatable>().Activate(pc);
            CallRpcActivateGyro(ship, p);
        }
    }

    [ClientRpc]
    public void RpcActivateGyro(GameObject ship, ushort p) {
        if (isServer || isLocalPlayer) {
            return;
        }
        GetPartFromShip(ship, p).GetComponent<Activatable>().ForceActivate(this);
    }
    #endregion

    #region controlStation
    [Command]
    public void CmdWheelMountRequest(GameObject ship, ushort p) {
        controlStation cs = GetPartFromShip(ship, p).GetComponent<controlStation>();
        // Captain rights count only on the team the ship spawned on.
        bool isCaptain = pc.hpModule.isCaptain && pc.hpModule.team == cs.sm.spawnedOnTeam;
        //look at other control stations first
        bool safeToDismount = true;
        // Any live active station stops a non-captain outright. A captain forces that station's
        // user off on every client and on the server. The requested station is in this list too,
        // so a captain also displaces its current user.
        foreach(controlStation vs in cs.sm.sProps.controlStations) {
            if(vs.isActive && vs.sp.alive) {
                if (!isCaptain) {
                    safeToDismount = false;
                    return;
                }
                else {
                    CallRpcForceDismountWheel(ship, vs.sp.partNum, vs.user ? vs.user.gameObject : null);
                    vs.RemoteDismount(vs.user);
                }
            }
        }
        if (cs.isActive && !isCaptain) {
            //ship is already being controlled and we're not the captain
            return;
        }
        // The host's own player is mounted through RpcMountWheel instead.
        if (!pc.isLocalPlayer) {
            cs.RemoteMount(pc);
        }

        // Taking the wheel of another team's ship adds a scoreboard entry for the requester.
        if(cs.sm.team != pc.hpModule.team) {
            GMData.GMDataScript.AddScoreboardEntry(gameObject, scp, null, 3, -5000f);
        }

        CallRpcMountWheel(ship, p);
    }

    [Command]
    public void CmdWheelDismount(GameObject ship, ushort p, GameObject player) {
        controlStation cs = GetPartFromShip(ship, p).GetComponent<controlStation>();
        // This local shadows the pc field. A null player dismounts with a null user.
        playercontrol pc = player ? player.GetComponent<playercontrol>() : null;
        cs.RemoteDismount(pc);
        CallRpcDismountWheel(ship, p, player);
    }

    [ClientRpc]
    public void RpcForceDismountWheel(GameObject ship, ushort p, GameObject player) {
        controlStation cs = GetPartFromShip(ship, p).GetComponent<controlStation>();
        // The local player gets a full dismount; everyone else removes a remote user.
        if (player == playercontrol.localPC.gameObject) {
            cs.Dismount();
        }
        else {
            playercontrol pc = player ? player.GetComponent<playercontrol>() : null;
            cs.RemoteDismount(pc);
        }
    }

    [ClientRpc]
    public void RpcDismountWheel(GameObject ship, ushort p, GameObject player) {
        //Network ship desync
        if (!ship) {
            return;
        }
        controlStation cs = GetPartFromShip(ship, p).GetComponent<controlStation>();
        // Skips the local player; the others remove the user from their view.
        if (player != playercontrol.localPC.gameObject) {
            playercontrol pc = player ? player.GetComponent<playercontrol>() : null;
            cs.RemoteDismount(pc);
        }
    }

    [ClientRpc]
    public void RpcMountWheel(GameObject ship, ushort p) {
        //network desync
        if (!ship) {
            return;
        }

        controlStation cs = GetPartFromShip(ship, p).GetComponent<controlStation>();
        // The acting client mounts fully; everyone else records a remote user.
        if (isLocalPlayer) {
            cs.Mount(gameObject);
        }
        else {
            cs.RemoteMount(pc);
        }
    }
    #endregion

    #region capactiors
    [ClientRpc]
    public void RpcSyncWellPressure(GameObject ship, ushort pnum, int p) {
        // Every client overwrites the stored pressure with the server's value.
        GetPartFromShip(ship, pnum).GetComponent<Capacitor>().pressureStored = p;
    }
    #endregion
}
