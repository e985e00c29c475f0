/*
 * Relays player actions on airship parts, dropped objects, trees, cargo parcels and contracts
 * between clients and the server using UNet. Most actions come in pairs. A [Command] runs on the
 * server, usually applies the change there unless the sender is the host's own player, then calls
 * the matching CallRpc method. Each client's copy of this player object then repeats the change,
 * and the Rpc handler usually returns early on the server or on the sender's own client. Ship
 * parts are addressed on both ends by a ship GameObject plus a ushort index that GetPartFromShip
 * resolves through shipProps.parts. Some Rpc handlers ask the server for a resend when their
 * target is missing locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class commands : NetworkBehaviour
{
	/// <summary>
	/// Only pure clients build the ship here, from the save data. The ship is always built as
	/// AirshipType.PlayerHome, whatever the ai flag says, and its position goes through
	/// ApplyCellShift first.
	/// </summary>
	[ClientRpc]
	public void RpcBuildAirship(GameObject targ, Quaternion rot, Vector3 pos, SaveData3 save, bool ai, int team)
	{
		if (isServer)
		{
			return;
		}
		// The team index is remapped through AlterTeam before use. RpcFirstSetShipTeam does the
		// same, so team values set by either path follow one mapping.
		team = GMData.GMDataScript.AlterTeam(team);

		GameObject ship = AirshipGenerator.BuildShipForClient(targ, rot, ApplyCellShift(pos), save, ai, (int)AirshipGenerator.AirshipType.PlayerHome, team);
		shipManager manager = ship.GetComponent<shipManager>();
		return;
	}



	/// <summary>
	/// Assigns the remapped team to an existing ship on pure clients. If targ is null or destroyed
	/// on this client, nothing happens.
	/// </summary>
	[ClientRpc]
	public void RpcFirstSetShipTeam(GameObject targ, int team)
	{
			if (isServer)
			{
				return;
			}
			if (!targ)
			{
				return;
			}
			team = GMData.GMDataScript.AlterTeam(team);
			
			targ.GetComponent<shipManager>().team = team;
	}



	
	/// <summary>
	/// Sent on channel 1 like RpcSendChatMessage. The sender and this commands instance are passed
	/// on to ChatManager. The log line runs only on a server that is not also a client, and it
	/// records the sending player's steamId with the text.
	/// </summary>
	[Command(channel = 1)]
	public void CmdSendChatMessage(string m, GameObject sender, int team)
	{
		ChatManager.RecieveMessage(m, sender, team, this);
		if (!isClient) { Debug.Log($"{pc.hpModule.steamId}: {m}"); }
	}

	/// <summary>
	/// Runs on every client, including the host, with no early return.
	/// </summary>
	[ClientRpc(channel = 1)]
	public void RpcSendChatMessage(string m, GameObject sender, int team)
	{
		ChatManager.chatManager.ClientReceiveChat(m, sender, team);
	}




	/// <summary>
	/// Starts the early-end timer with w. RpcEndEarlyEnd stops it and always passes 0.
	/// </summary>
	[ClientRpc]
	public void RpcStartEarlyEnd(int w)
	{
		GMData.GMDataScript.ToggleEarlyEndTimer(true, w);
	}

	[ClientRpc]
	public void RpcEndEarlyEnd()
	{
		GMData.GMDataScript.ToggleEarlyEndTimer(false, 0);
	}

	[ClientRpc]
	public void RpcSyncVictoryPoints(int vp)
	{
		if (isServer) { return; }
    }




	
	/// <summary>
	/// Null objects are ignored. So is anything without a Dropable component, so this command
	/// destroys only dropables.
	/// </summary>
	[Command]
	public void CmdCleanUpDropable(GameObject dropable)
	{
		if (!dropable || !dropable.GetComponent<Dropable>())
		{
			return;
		}
		Destroy(dropable);
	}

	/// <summary>
	/// Has no checks. The ship must carry shipProps, and p must be a valid index into its parts, or
	/// the lookup throws. Nearly every Command and Rpc below resolves its part through this method.
	/// </summary>
	public static shipPart GetPartFromShip(GameObject ship, ushort p)
	{
		return ship.GetComponent<shipProps>().parts[(p)];
	}

	/// <summary>
	/// Returns null when the ship has no shipProps instead of throwing. p must still be a valid
	/// index.
	/// </summary>
	public static shipPart GetPartFromShipSafe(GameObject ship, ushort p)
	{
		shipProps pr = ship.GetComponent<shipProps>();
		if(pr)
		{
			return pr.parts[(p)];
		}
		return null;
	}

	/// <summary>
	/// id indexes NetworkManager.singleton.spawnPrefabs, and values outside it are dropped. The
	/// prefab is spawned and then placed relative to the chosen part. The world position is
	/// part.TransformPoint(lPos) and the rotation is part rotation times lRot. Clients redo the
	/// same placement in RpcSendDropable from the same local offsets.
	/// </summary>
	[Command]
	public void CmdSendDropable(int id, GameObject ship, ushort p, Vector3 lPos, Quaternion lRot)
	{

		//spawn the object

		if (id < 0 || id >= NetworkManager.singleton.spawnPrefabs.Count)
		{
			return;
		}

		shipPart pa = GetPartFromShip(ship, p);
		GameObject dropable = Instantiate(NetworkManager.singleton.spawnPrefabs[id]);
		NetworkServer.Spawn(dropable);
		dropable.transform.position = pa.transform.TransformPoint(lPos);
		dropable.transform.rotation = pa.transform.rotation * lRot;

		// The transform is parented to the ship's root object, while Dropable.parent records the
		// exact part it sits on.
		dropable.transform.parent = pa.transform.root;

		dropable.GetComponent<Dropable>().parent = pa.transform;
		dropable.GetComponent<Dropable>().placer = gameObject;

		// On the server, isLocalPlayer is true only when the host's own player placed the object.
		if(isLocalPlayer)
		{
			dropable.GetComponent<Dropable>().locallyOwned = true;
		}

		CallRpcSendDropable(dropable, ship, p, lPos, lRot);
	}

	/// <summary>
	/// Pure clients recompute the world pose from the part and the local offsets, so the dropable
	/// sits on the same spot of the part on every machine. The Rpc runs on the placer's commands
	/// object, so locallyOwned becomes true only on the placer's own client.
	/// </summary>
	[ClientRpc]
	public void RpcSendDropable(GameObject dropable, GameObject ship, ushort p, Vector3 lPos, Quaternion lRot)
	{

		if (isServer)
		{
			return;
		}

		shipPart pa = GetPartFromShip(ship, p);
		dropable.transform.position = pa.transform.TransformPoint(lPos);
		dropable.transform.rotation = pa.transform.rotation * lRot;
		dropable.transform.parent = pa.transform.root;
		dropable.GetComponent<Dropable>().placer = gameObject;
		dropable.GetComponent<Dropable>().parent = pa.transform;
		if (isLocalPlayer)
		{
			dropable.GetComponent<Dropable>().locallyOwned = true;
		}
	}

	[Command]
	public void CmdMeleeHitEffect()
	{
		CallRpcMeleeHitEffect();
	}

	/// <summary>
	/// Plays the hit sound on the attacker's third-person model for everyone except the attacker.
	/// If a tool is active (activeToolID &gt; -1), that tool's primary hit source plays. Otherwise
	/// the unarmed strike's source plays.
	/// </summary>
	[ClientRpc]
	void RpcMeleeHitEffect()
	{
		if(isLocalPlayer) { return; }

		thirdPersonAnimationManager tan = pc.tpam;
		if(tan.activeToolID > -1)
		{
			tan.tools[tan.activeToolID].GetComponent<toolBase>().primaryHitAudioSource.Play();
		}
		else
		{
			pc.unarmedStrike.primaryHitAudioSource.Play();
		}
	}

	[Command]
	public void CmdSecMeleeHitEffect()
	{
		CallRpcSecMeleeHitEffect();
	}

	[ClientRpc]
	void RpcSecMeleeHitEffect()
	{
		if (isLocalPlayer) { return; }

		thirdPersonAnimationManager tan = pc.tpam;
		// Unity's implicit bool check; a missing animation manager skips the sound entirely.
		if(tan == false)
		{
			return;
		}

		if (tan.activeToolID > -1)
		{
			tan.tools[tan.activeToolID].GetComponent<toolBase>().secondaryHitAudioSource.Play();
		}
		else
		{
			pc.unarmedStrike.secondaryHitAudioSource.Play();
		}
	}
	
	/// <summary>
	/// The server always reloads the turret. Then every client except the requester repeats the
	/// reload through the Rpc.
	/// </summary>
	[Command]
	public void CmdEarlyReload(GameObject ship, ushort p)
	{
		GetPartFromShip(ship, p).GetComponent<turret>().EarlyReload(false);
		CallRpcEarlyReload(ship, p);
	}

	[ClientRpc]
	public void RpcEarlyReload(GameObject ship, ushort p)
	{
		if (isLocalPlayer)
		{
			return;
		}

		GetPartFromShip(ship, p).GetComponent<turret>().EarlyReload(false);
		
	}


	



	/// <summary>
	/// The server applies the trim unless the host's own player sent it. The Rpc skips the server
	/// and the sender, so each machine applies angle and fold once.
	/// </summary>
	[Command]
	public void CmdSetSailTrim(GameObject ship, ushort p, float angle, float fold)
	{
		if(!isLocalPlayer)
		{
			GetPartFromShip(ship, p).GetComponent<Sail>().SetTrim(angle, fold);
		}
		CallRpcSetSailTrim(ship, p, angle, fold);
	}

	[ClientRpc]
	public void RpcSetSailTrim(GameObject ship, ushort p, float angle, float fold)
	{
		if (isLocalPlayer || isServer)
		{
			return;
		}
		GetPartFromShip(ship, p).GetComponent<Sail>().SetTrim(angle, fold);

	}

	/// <summary>
	/// Outside the host-player case, the server first checks that the sender is a user of this
	/// Turnable. If not, it returns before broadcasting, so no client sees the change.
	/// </summary>
	[Command]
	public void CmdSetTurnable(GameObject ship, ushort p, Turnable.TurnablePosition tp)
	{
		if(!isLocalPlayer)
		{
			Turnable t = GetPartFromShip(ship, p).GetComponent<Turnable>();
			if(t.IsPlayerUser(pc.hpModule) == false)
			{
				return;
			}
			t.SetTurn(tp);
		}
		CallRpcSetTurnable(ship, p, tp);
	}


	/// <summary>
	/// Same user check as CmdSetTurnable, but for a whole array of positions, which is applied
	/// through ReceiveTurnableBatch.
	/// </summary>
	[Command]
	public void CmdSetTurnableBatch(GameObject ship, ushort p, Turnable.TurnablePosition[] tp)
	{
		if (!isLocalPlayer)
		{
			Turnable t = GetPartFromShip(ship, p).GetComponent<Turnable>();
			if (t.IsPlayerUser(pc.hpModule) == false)
			{
				return;
			}
			t.ReceiveTurnableBatch(tp);
		}
		CallRpcSetTurnableBatch(ship, p, tp);
	}

	/// <summary>
	/// A ship missing on this client is ignored. The server and the sender are skipped, as in the
	/// Command.
	/// </summary>
	[ClientRpc]
	public void RpcSetTurnable(GameObject ship, ushort p, Turnable.TurnablePosition tp)
	{
		if(ship == null) { return; }
		if (isLocalPlayer || isServer)
		{
			return;
		}
		GetPartFromShip(ship, p).GetComponent<Turnable>().SetTurn(tp);
	}

	[ClientRpc]
	public void RpcSetTurnableBatch(GameObject ship, ushort p, Turnable.TurnablePosition[] tp)
	{
		if (ship == null) { return; }
		if (isLocalPlayer || isServer)
		{
			return;
		}
		GetPartFromShip(ship, p).GetComponent<Turnable>().ReceiveTurnableBatch(tp);
	}


	/// <summary>
	/// Relays the use of the DroneSwarm part. Every client, including the host and the sender,
	/// calls TryDeployDrone once the ship exists.
	/// </summary>
	[Command]
	public void CmdSpookyTeleporterUsed(GameObject ship, ushort p)
	{
		CallRpcSpookyTeleporterUsed(ship, p);
	}

	[ClientRpc]
	public void RpcSpookyTeleporterUsed(GameObject ship, ushort p)
	{
		if (ship == null) { return; }

		GetPartFromShip(ship, p).GetComponent<DroneSwarm>().TryDeployDrone();
	}

	/// <summary>
	/// A plain method rather than a Command. It must run on the server, because CmdEarlyReloadOne
	/// calls it there and it ends with a CallRpc. The fixedCannon is reloaded on the server unless
	/// the host's own player asked.
	/// </summary>
	public void EarlyReloadOne(GameObject ship, ushort p)
	{
		if (!isLocalPlayer)
		{
			GetPartFromShip(ship, p).GetComponent<fixedCannon>().EarlyReload(false);
		}
		CallRpcEarlyReloadOne(ship, p);
	}

	[Command]
	public void CmdEarlyReloadOne(GameObject ship, ushort p)
	{
		EarlyReloadOne(ship, p);
	}

	[ClientRpc]
	public void RpcEarlyReloadOne(GameObject ship, ushort p)
	{
		if(ship == null) { return; }

		if (isLocalPlayer)
		{
			return;
		}

		GetPartFromShip(ship, p).GetComponent<fixedCannon>().EarlyReload(false);
	}

	/// <summary>
	/// The server's third-person model equips or unequips the tool unless the host's own player
	/// asked. The Rpc then updates everyone else.
	/// </summary>
	[Command]
	public void CmdEquipEquipment(int tool, bool equip)
	{
	
		if(!isLocalPlayer)
		{
			pc.tpam.EquipEquipment(tool, equip);
		}
		
		CallRpcEquipEquipment(tool, equip);
	}

	[ClientRpc]
	public void RpcEquipEquipment(int tool, bool equip)
	{
		if(isLocalPlayer || isServer)
		{
			return;
		}
		pc.tpam.EquipEquipment(tool, equip);
	}

	/// <summary>
	/// The Rpc returns early on the server. So a host that is also a client plays the fire
	/// animation for a remote player here, directly.
	/// </summary>
	[Command]
	public void CmdFireGrappling()
	{
		CallRpcFireGrappling();

		if (isClient && !isLocalPlayer)
		{
			pc.tpam.StartGrapplingGunFire();
		}
	}



	[ClientRpc]
	void RpcFireGrappling()
	{
		if (!isLocalPlayer && !isServer)
		{
			if (pc.tpam)
			{
				pc.tpam.StartGrapplingGunFire();
			}
		}
	}



	/// <summary>
	/// Stores the sender's current cell in both cell and onlyThisUser.cell, then tells other
	/// clients. Once the player is fully loaded in, the server also reassigns AI ship owners and
	/// cleans up abandoned airships.
	/// </summary>
	[Command]
	public void CmdSetCell(int x, int y)
	{

		if(!isLocalPlayer)
		{
			cell.x = x;
			cell.y = y;
			
			onlyThisUser.cell.x = x;
			onlyThisUser.cell.y = y;
		}
		CallRpcSetCell(x, y);

		if(completelyLoadedIn)
		{
			StartCoroutine(FindNewAIOwners());

			GMData.GMDataScript.CleanUpAbandonedAirships(null);
		}
		
	}

	/// <summary>
	/// Waits half a second, then walks a copy of allAirships. The copy keeps the foreach valid
	/// while the loop yields. A finished ship gets a new owner if it has no pilot, or if it is not
	/// spawning a captain, is not this player's original home ship, and its pilot is more than 1500
	/// units away. For example, a pilot 1600 units from its ship triggers reassignment. The loop
	/// yields once per finished ship to spread the work over fixed updates.
	/// </summary>
	IEnumerator FindNewAIOwners()
	{
		yield return new WaitForSeconds(0.5f);
		List<shipManager> sMans = new List<shipManager>(GMData.GMDataScript.allAirships);
		foreach(shipManager s in sMans)
		{
			if (s)
			{
				if (s.IsDone())
				{
					if (!s.pilot || ((!s.captainSpawningIn && s != pc.originalHomeShip && (s.transform.position - s.pilot.transform.position).magnitude > 1500f)))
					{
						AirshipGenerator.FindNewAirshipOwner(s);
					}

					yield return new WaitForFixedUpdate();
				}
			}
		}
	}



	/// <summary>
	/// Pure clients only store the weather index in newWeather; the server already holds its own
	/// value.
	/// </summary>
	[ClientRpc]
	public void RpcSyncWeather(int w)
	{
		if(isServer) { return; }
		GMData.GMDataScript.newWeather = w;
	}

	/// <summary>
	/// Mirrors the cell change on other pure clients. The server and the sender already set it in
	/// CmdSetCell.
	/// </summary>
	[ClientRpc]
	public void RpcSetCell(int x, int y)
	{

		if(!isLocalPlayer && !isServer)
		{
			cell.x = x;
			cell.y = y;
		}
	}

	/// <summary>
	/// The host shifts the launch position through ApplyCellShift before firing for a remote
	/// player. Pure clients shift it in the Rpc only when cellMode is set.
	/// </summary>
	[Command]
	public void CmdLaunchHookGrappling(Vector3 pos, Vector3 dir)
	{
		CallRpcLaunchHookGrappling(pos, dir);

		if (isClient && !isLocalPlayer)
		{
			pos = ApplyCellShift(pos);
			pc.tpam.FireGrapplingGun(pos, dir);
		}
	}

	[ClientRpc]
	void RpcLaunchHookGrappling(Vector3 pos, Vector3 dir)
	{
		if (!isLocalPlayer && !isServer)
		{
			if (cellMode)
			{
				pos = ApplyCellShift(pos);
			}
			pc.tpam.FireGrapplingGun(pos, dir);
		}
	}



	[Command]
	public void CmdGrapplingHit()
	{
	}

	/// <summary>
	/// The server readies the refined parcel unless the host's own player asked. The Rpc then runs
	/// on every client with no early return.
	/// </summary>
	[Command]
	public void CmdFinishSmelt(GameObject ship, ushort p)
	{

		ResourceRefiner r = GetPartFromShip(ship, p).GetComponent<ResourceRefiner>();
		if (!isLocalPlayer)
		{
			r.ReadyParcelToTake();
		}
		CallRpcFinishSmelt(ship, p);

	}

	[ClientRpc]
	public void RpcFinishSmelt(GameObject ship, ushort p)
	{
		GetPartFromShip(ship, p).GetComponent<ResourceRefiner>().ReadyParcelToTake();
	}




	/// <summary>
	/// The server takes the ready parcel and spawns a CargoParcel of the refiner's returnsResource
	/// at the refiner. A result of -1 stops the method before any Rpc is sent. The parcel starts
	/// hidden as picked up, and CmdMoveParcel clears that flag when the parcel is later placed.
	/// Clients first learn of the parcel, then its pickup, then the refiner's parcel is taken.
	/// </summary>
	[Command]
	public void CmdRequestRefineryParcel(GameObject ship, ushort p)
	{
		ResourceRefiner r = GetPartFromShip(ship, p).GetComponent<ResourceRefiner>();

		r.TakeReadyParcel();
		
		
		int parcelID = CargoParcel.SpawnParcel(r.returnsResource, r.transform.position);

		if (parcelID == -1) { return; }

		CallRpcRequestParcel(parcelID, r.transform.position, (int)r.returnsResource);
		CargoParcel.GetParcel(parcelID).hiddenBecausePickedUp = true;
		CallRpcRequestParcelPickup(parcelID);
		CallRpcGiveRefineryParcel(ship, p);
	}



	[ClientRpc]
	public void RpcGiveRefineryParcel(GameObject ship, ushort p)
	{
		if(isServer) { return; }
		GetPartFromShip(ship, p).GetComponent<ResourceRefiner>().TakeReadyParcel();

	}



	/// <summary>
	/// AddParcel gets isLocalPlayer, which on the server is true only for the host's own player.
	/// Each pure client in the Rpc passes its own value, which is true only on the sender's client.
	/// </summary>
	[Command]
	public void CmdRequestAddRefineryParcel(GameObject ship, ushort p)
	{
		ResourceRefiner r = GetPartFromShip(ship, p).GetComponent<ResourceRefiner>();
		r.AddParcel(isLocalPlayer);
		CallRpcAddRefineryParcel(ship, p);
	}



	[ClientRpc]
	public void RpcAddRefineryParcel(GameObject ship, ushort p)
	{
		if(isServer) { return; }
		ResourceRefiner r = GetPartFromShip(ship, p).GetComponent<ResourceRefiner>();
		r.AddParcel(isLocalPlayer);


	}



	/// <summary>
	/// Clears sentPosThisFrame every physics step, so the flag never outlasts one fixed update.
	/// </summary>
	void FixedUpdate()
	{
		if (sentPosThisFrame)
		{
			sentPosThisFrame = false;
		}
	}

	public static void OnReceivePlayerPosFromServer(NetworkMessage netMsg)
	{
	}


	/// <summary>
	/// Echoes the sender's timestamp back through the Rpc. Every client then prints its own
	/// Time.fixedTime minus t in milliseconds. For example, t of 10.00 and a fixedTime of 10.08
	/// prints 80.
	/// </summary>
	[Command(channel = 1)]
	public void CmdPing(float t)
	{
		CallRpcPing(t);

	}
	[ClientRpc(channel = 1)]
	public void RpcPing(float t)
	{
		print((Time.fixedTime - t) * 1000);
	}

	/// <summary>
	/// Sets the cabinet's tool count to an absolute value on every client.
	/// </summary>
	[ClientRpc]
	public void RpcSetToolCount(GameObject ship, ushort p, int c)
	{
		GetPartFromShip(ship, p).GetComponent<toolCabinent>().toolCount = c;
	}

	/// <summary>
	/// The server always decrements the count. Every client except the sender repeats the decrement
	/// in the Rpc.
	/// </summary>
	[Command]
	public void CmdDecrementToolCount(GameObject ship, ushort p)
	{
		GetPartFromShip(ship, p).GetComponent<toolCabinent>().toolCount--;
		CallRpcDecrementToolCount(ship, p);
	}

	[ClientRpc]
	public void RpcDecrementToolCount(GameObject ship, ushort p)
	{
		// If the ship is missing here, the client asks for a ship update through the local
		// player's commands, passing NetworkInstanceId.Invalid, instead of applying the change.
		if (ship == null) {
			playercontrol.localPC.cmds.CallCmdRequestShipUpdate(NetworkInstanceId.Invalid);
			return;
		}
		if (isServer || isLocalPlayer)
		{
			return;
		}
		GetPartFromShip(ship, p).GetComponent<toolCabinent>().toolCount--;


	}

	/// <summary>
	/// A missing ship is ignored on the server. Otherwise this mirrors CmdDecrementToolCount,
	/// adding one instead.
	/// </summary>
	[Command]
	public void CmdIncrementToolCount(GameObject ship, ushort p)
	{
		if (!ship) { return; }
		GetPartFromShip(ship, p).GetComponent<toolCabinent>().toolCount++;
		CallRpcIncrementToolCount(ship, p);
	}

	[ClientRpc]
	public void RpcIncrementToolCount(GameObject ship, ushort p)
	{
		if(ship == null) {
			playercontrol.localPC.cmds.CallCmdRequestShipUpdate(NetworkInstanceId.Invalid);
			return; }
		if (isServer || isLocalPlayer)
		{
			return;
		}
		GetPartFromShip(ship, p).GetComponent<toolCabinent>().toolCount++;


	}


	/// <summary>
	/// Subtracts scrapAmt on the server. Every other client except the sender subtracts the same
	/// float amount.
	/// </summary>
	[Command]
	public void CmdDecrementScrap(GameObject ship, ushort p, float scrapAmt)
	{
		GetPartFromShip(ship, p).GetComponent<scrapBox>().scrapCount -= scrapAmt;
		CallRpcDecrementScrap(ship, p, scrapAmt);
	}

	[ClientRpc]
	public void RpcDecrementScrap(GameObject ship, ushort p, float scrapAmt)
	{
		if (ship == null) {
			return; }
		if (isServer || isLocalPlayer)
		{
			return;
		}
		GetPartFromShip(ship, p).GetComponent<scrapBox>().scrapCount -= scrapAmt;


	}

	/// <summary>
	/// Doors carry an absolute state, so the server and every client, including the sender, set
	/// isActive to s.
	/// </summary>
	[Command]
	public void CmdSendDoorState(GameObject ship, ushort p, bool s)
	{
		GetPartFromShip(ship, p).GetComponent<Door>().isActive = s;
		CallRpcSendDoorState(ship, p, s);
	}

	[ClientRpc]
	public void RpcSendDoorState(GameObject ship, ushort p, bool s)
	{
		if (ship == null) { return; }
		GetPartFromShip(ship, p).GetComponent<Door>().isActive = s;
	}

	/// <summary>
	/// The server toggles the spotlight to s, and the Rpc repeats it on every client, including the
	/// host.
	/// </summary>
	[Command]
	public void CmdSendLightState(GameObject ship, ushort p, bool s)
	{
		GetPartFromShip(ship, p).GetComponent<TurnableSpotlight>().Toggle(s);
		CallRpcSendLightState(ship, p, s);
	}

	[ClientRpc]
	public void RpcSendLightState(GameObject ship, ushort p, bool s)
	{
		GetPartFromShip(ship, p).GetComponent<TurnableSpotlight>().Toggle(s);
	}






	/// <summary>
	/// Pairs x[i] and y[i] into zoneLocations[i]. y and zoneLocations must hold at least x.Length
	/// entries. InitializeZone runs only after every location is filled.
	/// </summary>
	[ClientRpc]
	public void RpcShareZoneSequence(int[] x, int[] y)
	{
		for (int i = 0; i < x.Length; i++)
		{
			GMData.GMDataScript.zoneLocations[i] = new Vector2Int(x[i], y[i]);
		}

		GMData.GMDataScript.InitializeZone();
	}



	/// <summary>
	/// x and y pick a cell from cellPropsGrid, and t indexes that cell's AllTrees. Indexes out of
	/// range and empty tree slots are ignored. The server reduces the tree's HP on behalf of the
	/// sender unless the sender is the host's own player, then broadcasts the hit.
	/// </summary>
	[Command]
	public void CmdDamageTree(int t, short x, short y)
	{
		CellData cd = CellManager.cellManager.cellPropsGrid[x, y];
		if (t < 0 || t >= cd.lc.AllTrees.Length)
		{
			return;
		}
		pseudoTree tree = cd.lc.AllTrees[t];
		if(tree)
		{
			if (!isLocalPlayer)
			{
				tree.ServerReduceHP(pc.hpModule);
			}
			CallRpcDamageTree(t, x, y);
		}
	}



	/// <summary>
	/// The server places the parcel at the shifted position, clears its picked-up flag, registers
	/// it to its cell, re-evaluates whether it is hidden, and resets its rotation. Clients receive
	/// the unshifted position and shift it themselves.
	/// </summary>
	[Command]
	public void CmdMoveParcel(int parcelId, Vector3 position)
	{

		CargoParcel parc = CargoParcel.GetParcel(parcelId);
		if (!parc)
		{
			Debug.Log("moved missing parcel");
			return;
		}

		parc.transform.position = ApplyCellShift(position);
		parc.hiddenBecausePickedUp = false;
		parc.RegisterToCell();
		parc.EvaulateIfHidden();
		parc.transform.rotation = Quaternion.identity;
		CallRpcMoveParcel(parcelId, position);

	}

	//used if the cmdmoveparcel call to actually spawn it failed
	[Command]
	public void CmdMissingCargoMove(int parcelId)
	{
		// Resends only to the requesting client through onlyThisUser. RpcRequestParcel must go
		// first so that the parcel exists before RpcMoveParcel positions it.
		CargoParcel parc = CargoParcel.GetParcel(parcelId);
		if (parc)
		{
			onlyThisUser.CallRpcRequestParcel(parcelId, parc.transform.position, (int)parc.cargoType);
			onlyThisUser.CallRpcMoveParcel(parcelId, parc.transform.position);
		}
	}

	/// <summary>
	/// Pure clients only. A parcel missing here triggers CmdMissingCargoMove through the local
	/// player's commands, which sends the parcel and its position back to this client alone.
	/// </summary>
	[ClientRpc]
    private void RpcMoveParcel(int parcelId, Vector3 position)
    {
        if (isServer == false)
		{
			CargoParcel parc = CargoParcel.GetParcel(parcelId);
			if (!parc)
			{
				playercontrol.localPC.cmds.CallCmdMissingCargoMove(parcelId);
				return;
			}
			
			parc.hiddenBecausePickedUp = false;
			parc.transform.position = ApplyCellShift(position);
			parc.EvaulateIfHidden();
			parc.transform.rotation = Quaternion.identity;
		}
    }

	/// <summary>
	/// &amp;&amp; binds tighter than ||. So the damage applies on every client except the
	/// attacker's own, and also on the attacker's own client when the tree's HP is server-managed
	/// and that client is not the server.
	/// </summary>
	[ClientRpc]
	public void RpcDamageTree(int t, short x, short y)
	{
		CellData cd = CellManager.cellManager.cellPropsGrid[x, y];
		if(t < 0 || t >= cd.lc.AllTrees.Length)
		{
			Debug.Log("Out of range tree: " + t.ToString());
			return;
		}
		pseudoTree tree = cd.lc.AllTrees[t];
		if(!isLocalPlayer || tree.serverManagesHP && !isServer)
		{
			tree.NetworkDamageTree();
		}
	}

	/// <summary>
	/// Uses the same condition as RpcDamageTree, but overwrites treeHP with the server's value
	/// instead of applying a hit.
	/// </summary>
	[ClientRpc]
	public void RpcSyncTree(int t, short x, short y, int hp)
	{
		CellData cd = CellManager.cellManager.cellPropsGrid[x, y];
		pseudoTree tree = cd.lc.AllTrees[t];
		if (!isLocalPlayer || tree.serverManagesHP && !isServer)
		{
			tree.treeHP = hp;
		}
	}





	/// <summary>
	/// The contract comes from the sender's inventory by slot, and an empty slot ends the command.
	/// The server adds the progress unless the host's own player sent it. It then sends the
	/// resulting absolute progress to each living teammate except the sender, through that
	/// teammate's onlyThisUser. ship may be null, which passes a null shipManager.
	/// </summary>
	[Command]
	public void CmdIncreaseContractProgress(int objective, int progress, int contractSlot, GameObject ship)
	{
		Contracts.Contract c = pc.inventory.GetContract(contractSlot);
		if(c == null)
		{
			return;
		}
		if(!isLocalPlayer)
		{
			c.objectives[objective].IncreaseProgress(progress, ship?.GetComponent<shipManager>());
		}
		foreach (playerHP ph in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
		{
			if (ph && ph.gameObject != gameObject)
			{
				ph.pc.cmds.onlyThisUser.CallRpcSetContractProgress(objective, c.objectives[objective].GetProgress(), contractSlot, ship);
			}
		}
	}

	/// <summary>
	/// Like CmdIncreaseContractProgress, but it sets the progress instead of adding to it, and it
	/// logs once the contract is completed.
	/// </summary>
	[Command]
	public void CmdSetContractProgress(int objective, int progress, int contractSlot, GameObject ship)
	{
		Contracts.Contract c = pc.inventory.GetContract(contractSlot);
		if (c == null)	
		{
			return;
		}
		if (!isLocalPlayer)
		{
			c.objectives[objective].SetProgress(progress, ship?.GetComponent<shipManager>());
		}
		foreach (playerHP ph in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
		{
			if (ph && ph.gameObject != gameObject)
			{
				ph.pc.cmds.onlyThisUser.CallRpcSetContractProgress(objective, c.objectives[objective].GetProgress(), contractSlot, ship);
			}
		}

		if(c.completed)
		{
			Debug.Log("server acknowledge contract complete");
        }
	}

	/// <summary>
	/// Runs on pure clients against the inventory of the player that owns this object. A slot with
	/// no contract is ignored.
	/// </summary>
	[ClientRpc]
	public void RpcSetContractProgress(int objective, int progress, int contractSlot, GameObject ship)
	{
		if (isServer)
		{
			return;
		}
		if(pc.inventory.GetContract(contractSlot) != null)
		{
			pc.inventory.GetContract(contractSlot).objectives[objective].SetProgress(progress, ship?.GetComponent<shipManager>());
		}

	}

	/// <summary>
	/// Draws a dashed line between the start cell and the target cell, centred on their midpoint
	/// and facing the target. The sprite is 2 wide and 10 * distance / 1024 long, so cells 2048
	/// units apart give a length of 20. The line is destroyed after 600 seconds, and a notification
	/// is shown.
	/// </summary>
	[ClientRpc]
	public void RpcWarnOfContract(int sx, int sy, int tx, int ty)
	{
		Vector3 s = CellManager.cellManager.WorldPositionOfCell(new Vector2Int(sx, sy));
		Vector3 t = CellManager.cellManager.WorldPositionOfCell(new Vector2Int(tx, ty));
		Vector3 pos = (s + t) / 2;
		GameObject newLine = Instantiate(GMData.GMDataScript.dashedMapLine);
		SpriteRenderer rend = newLine.GetComponentInChildren<SpriteRenderer>();
		rend.transform.parent.position = pos;
		rend.transform.parent.forward = t - pos;
		float mag = (t - s).magnitude;
		rend.size = new Vector2(2, 10 * mag / 1024);
		Destroy(rend.transform.parent.gameObject, 600f);
		NotificationCenter.Notify("A rival faction has accepted a contract in your territory.");
	}


	#region HuntContracts

	/// <summary>
	/// Sets the objective's progress to 2 with the defeated ship's shipManager, then spreads it to
	/// all participants. A null ship or an empty slot returns first.
	/// </summary>
	[Command]
	public void CmdHuntShipDefeated(int slot, int objective, GameObject ship)
	{
		if (!ship) { return; }
		if (pc.inventory.GetContract(slot) == null)
		{
			return;
		}
		Contracts.Contract c = pc.inventory.GetContract(slot);
		c.objectives[objective].SetProgress(2, ship.GetComponent<shipManager>());
		c.objectives[objective].SetProgressForAllParticipants(ship);
	}
	/// <summary>
	/// Asks the chosen objective of the sender's contract to spawn its encounter on the server.
	/// </summary>
	[Command]
	public void CmdRequestHuntSpawn(int slot, int objective)
	{
		pc.inventory.GetContract(slot).objectives[objective].ServerSpawnEncounter();
	}

	#endregion

	/// <summary>
	/// The cargo array is just long enough to reach the resource's index. Slot 0 gets goldRefund
	/// and the resource's slot gets amount. For example, index 3 gives [gold, 0, 0, amount]. At
	/// index 0 both values add into the same slot.
	/// </summary>
	[ClientRpc]
	public void RpcSendContractReward(int resource, int amount, int goldRefund)
	{
		int[] cargo = new int[1 + CargoItemExtensions.CargoToIndex((CargoParcel.CargoItem)resource)];
		cargo[0] += goldRefund;
		cargo[CargoItemExtensions.CargoToIndex((CargoParcel.CargoItem)resource)] += amount;
		QuestManager.qm.AddToStockpile(cargo, (int)CargoParcel.CargoDestroyType.contractReward);
	}

    /// <summary>
    /// Uses the same cargo array layout as the contract reward, without gold. It shows a popup and
    /// advances the siege and snowy-match challenges on each client. When wave is 2, it also
    /// advances the win challenges. The no-deaths check reads the local player's deaths, while the
    /// watercraft check reads this object's player, pc.
    /// </summary>
    [ClientRpc]
    public void RpcSendSiegeReward(int resource, int amount, int wave)
    {
        int[] cargo = new int[1 + CargoItemExtensions.CargoToIndex(resource)];
        cargo[CargoItemExtensions.CargoToIndex(resource)] += amount;
        QuestManager.qm.AddToStockpile(cargo, (int)CargoParcel.CargoDestroyType.siegeReward);
        UI_HUDManager.HUDCanvas.QuestCompletePopup("Siege Wave Complete", amount.ToString() + " " + CargoParcel.GetCargoName(resource), "Added to Stockpile");
        QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyMediumSiegeWavesComplete);

        if (GMData.GMDataScript.activeWeatherEffect == MapData.Weather.heavySnow || GMData.GMDataScript.activeWeatherEffect == MapData.Weather.snowy)
        {
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.snowyMatchPlayed);
        }


        if (wave == 2)
        {
			QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.siegeWins);
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.dailyHardSiegeComplete);
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.spookeningMatchWin);
            QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.escortWins);

            if (playercontrol.localPC.hpModule.deaths == 0)
            {
                QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.spookeningUndying);
            }

            if (pc.originalHomeShip && pc.originalHomeShip.waterCraft && pc.hpModule.isCaptain)
            {
                QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.waterCraftVictory);
            }

            if (GMData.GMDataScript.activeWeatherEffect == MapData.Weather.heavySnow || GMData.GMDataScript.activeWeatherEffect == MapData.Weather.snowy)
            {
                QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.snowyVictory);
            }
        }
    }


}
