/*
 * Networked commands and client RPCs for ship weapons, turret aiming, team pings, cargo dumps,
 * races, escort objectives, ship joints and crew kicking. Most actions follow one path: a public
 * wrapper or client call sends a [Command] to the server, the server applies the effect, then a
 * matching CallRpc relays it to every client. Receivers check isServer, isLocalPlayer or
 * ClientHasAuthority so the machine that already applied the effect does not apply it twice.
 * Positions sent over the network go through ApplyCellShift or ApplyCellShiftServer before use,
 * because each machine's world is centred on its own cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public partial class commands : NetworkBehaviour {
	[Command]
	public void CmdRequestScrapRefill(GameObject ship) {
		shipManager sm = ship.GetComponent<shipManager>();
		if (sm.IsRecentlyDamaged(false)) {
			float timeSinceDamage = GMData.GMDataScript.matchTime - sm.timeLastDamaged;
			onlyThisUser.CallRpcRefuseRepairs(30f - timeSinceDamage);
			return;
		}

		if (GMData.GMDataScript.GameMode == GameModesData.GameModes.expedition) {
			onlyThisUser.CallRpcAcceptRepairs(2);
		}
		
		StartCoroutine(ScrapRefillWave(sm));
	}

	/// <summary>
	/// Adds up to 4 × 600 = 2400 scrap, 0.5 s apart. It stops early if the ship is destroyed or
	/// RefillScrap returns false, which ends the wave once a refill no longer applies.
	/// </summary>
	IEnumerator ScrapRefillWave(shipManager sm) {
		for (int i = 0; i < 4; i++) {
			if (!sm || !sm.RefillScrap(600)) {
				yield break;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	[Command(channel = 1)]
	public void CmdSyncTurretPartTarget(GameObject ship, ushort p, GameObject target, ushort subTarget) {
		if (!isLocalPlayer) {
			if (ship) {
				shipPart turretPart = GetPartFromShipSafe(ship, p);
				// A null target gives a null target part, so ForceTarget is told there is no
				// sub-target.
				shipPart targetPart = target ? GetPartFromShipSafe(target, subTarget) : null;
				if (turretPart) {
					turret part = turretPart.GetComponent<turret>();
					if (part.activeAIModule) {
						part.activeAIModule.ForceTarget(target, targetPart);
					}
				}
			} else {
				return;
			}
		}
		
		CallRpcSyncTurretPartTarget(ship, p, target, subTarget);
	}
	
	[ClientRpc(channel = 1)]
	public void RpcSyncTurretPartTarget(GameObject ship, ushort p, GameObject target, ushort subTarget) {
		if (!isLocalPlayer && ship) {
			shipPart turretPart = GetPartFromShipSafe(ship, p);
			shipPart targetPart = target ? GetPartFromShipSafe(target, subTarget) : null;
			if (turretPart) {
				turret part = turretPart.GetComponent<turret>();
				if (part.activeAIModule) {
					part.activeAIModule.ForceTarget(target, targetPart);
				}
			}
		}
	}
	
	[Command(channel = 1)]
	public void CmdSyncTurretPlayerTarget(GameObject ship, ushort p, GameObject target) {
		if (!isLocalPlayer && ship) {
			shipPart sp = GetPartFromShip(ship, p);
			turret pd = sp.GetComponent<turret>();
			if (pd.activeAIModule) {
				pd.activeAIModule.ForceTarget(target, null);
			}
		}
		
		CallRpcSyncTurretPlayerTarget(ship, p, target);
	}
	
	[ClientRpc(channel = 1)]
	public void RpcSyncTurretPlayerTarget(GameObject ship, ushort p, GameObject target) {
		if (!isLocalPlayer && ship) {
			shipPart sp = GetPartFromShip(ship, p);
			turret pd = sp.GetComponent<turret>();
			if (pd.activeAIModule) {
				pd.activeAIModule.ForceTarget(target, null);
			}
		}
	}
	
	// This function is used for turrets in general, do NOT rely on it for manning over a long period of time
	[Command(channel = 2)]
	public void CmdRotateTurret(GameObject ship, ushort p, Quaternion desiredRot) {
		shipPart sp = GetPartFromShip(ship, p);
		turret pd = sp.GetComponent<turret>();
		pd.desiredRot = desiredRot;
		CallRpcRotateTurret(ship, p, desiredRot);
	}
	
	[ClientRpc(channel = 2)]
	public void RpcRotateTurret(GameObject ship, ushort p, Quaternion desiredRot) {
		shipPart sp = GetPartFromShip(ship, p);
		turret pd = sp.GetComponent<turret>();
		pd.desiredRot = desiredRot;
	}
	
	[Command]
	public void CmdIssuePing(Vector3 globalLocation, int pingType) {
		int t = pc.hpModule.team;
		if (t < 0) {
			return;
		}
		
		// Do not perform these actions if running this on the host, as the host already does this
		if (!isClient) {
			GMData.GameTeamData teamData = GMData.GMDataScript.teamData[t];
			if (pingType == -1) {
				teamData.captainPingPlaced = false;
				teamData.captainPingType = -1;
				if (teamData.captainPingIndex > -1) {
					teamData.captainPingIndex = -1;
				}
			} else if (pingType == -2) {
				teamData.crewPingPlaced = false;
				teamData.crewPingType = -1;
				if (teamData.crewPingIndex > -1) {
					teamData.crewPingIndex = -1;
				}
			} else {
				// The sender's captain flag chooses which of the team's two ping slots the ping
				// fills.
				if (pc.hpModule.isCaptain) {
					teamData.captainPingType = pingType;
					teamData.captainPingLocation = globalLocation;
					teamData.captainPingIndex = 0; // The 0 here is a dummy variable that tells other scripts that the marker exists
					teamData.captainPingPlaced = true;
				} else {
					teamData.crewPingType = pingType;
					teamData.crewPingLocation = globalLocation;
					teamData.crewPingIndex = 0;
					teamData.crewPingPlaced = true;
				}
			}
		}
		
		CallRpcIssuePing(globalLocation, pingType);
	}
	
	[ClientRpc]
	public void RpcSyncIssuedPing(Vector3 globalLocation, int pingType, bool fromCaptain, int t) {
		t = GMData.GMDataScript.AlterTeam(t);
		ReceivePing(globalLocation, pingType, fromCaptain, t, false);
	}
	
	[ClientRpc]
	public void RpcIssuePing(Vector3 globalLocation, int pingType) {
		// The sender's own captain status and team choose the slot. alert is true, so teammates
		// other than the sender get a chat line.
		ReceivePing(globalLocation, pingType, pc.hpModule.isCaptain, pc.hpModule.team, true);
	}

	/// <summary>
	/// Applies a ping to the shared team data and to the local HUD. Clear requests remove the
	/// marker and stop early. Friendly pings replace that slot's compass marker. Allied captain
	/// pings only call ShowCaptainPings. Enemy pings update the stored data but show nothing.
	/// </summary>
	void ReceivePing(Vector3 globalLocation, int pingType, bool fromCaptain, int t, bool alert) {
		if (t < 0) {
			return;
		}
		
		GMData g = GMData.GMDataScript;
		GMData.GameTeamData teamData = g.teamData[t];
		int UIType = 0;
		
		if (pingType == -1) {
			teamData.captainPingPlaced = false;
			teamData.captainPingType = -1;
			// An index above -1 means a HUD marker exists. The command's dedicated-server branch
			// stores 0 here only as a flag, so a real removal happens only on clients that added a
			// marker.
			if (teamData.captainPingIndex > -1) {
				UI_HUDManager.HUDCanvas.RemoveMarker(teamData.captainPingIndex);
				teamData.captainPingIndex = -1;
			}
			return;
		} else if (pingType == -2) {
			teamData.crewPingPlaced = false;
			teamData.crewPingType = -1;
			if (teamData.crewPingIndex > -1) {
				UI_HUDManager.HUDCanvas.RemoveMarker(teamData.crewPingIndex);
				teamData.crewPingIndex = -1;
			}
			return;
		}

		bool friendly = t == playercontrol.localPC.hpModule.team;
		bool allyPing = g.AreTeamsAllied(t, playercontrol.localPC.hpModule.team);

		if (fromCaptain) {
			teamData.captainPingLocation = globalLocation;
			teamData.captainPingType = pingType;
			teamData.captainPingPlaced = true;
		} else {
			teamData.crewPingLocation = globalLocation;
			teamData.crewPingType = pingType;
			teamData.crewPingPlaced = true;
		}

		if (friendly) {
			if (fromCaptain) {
				// Captain pingType 0 → marker type 15, 1 → 16. Any other type leaves UIType at 0.
				switch (pingType) {
					case 0:
						UIType = 15;
						break;
					case 1:
						UIType = 16;
						break;
				}

				// The old marker is removed before the new one is added, so each slot keeps at
				// most one marker on the compass.
				if (teamData.captainPingIndex > -1) {
					UI_HUDManager.HUDCanvas.RemoveMarker(teamData.captainPingIndex);
				}

				teamData.captainPingIndex =
					UI_HUDManager.HUDCanvas.AddCompassMarker(UIType,
						new UI_HUDManager.CompassMarker(Vector2Int.zero, globalLocation),
						"", true, true, true);

				if (alert && !pc.isLocalPlayer) {
					ChatManager.chatManager.AddMessage("Captain " + pc.hpModule.alias + " has issued a ping!", null, new Color(0.5f, 0.5f, 0.5f), FontStyles.Italic);
				}
			} else {
				// Crew pingType 0 → marker type 17, 1 → 18, matching the captain mapping.
				switch (pingType) {
					case 0:
						UIType = 17;
						break;
					case 1:
						UIType = 18;
						break;
				}

				if (teamData.crewPingIndex > -1) {
					UI_HUDManager.HUDCanvas.RemoveMarker(teamData.crewPingIndex);
				}

				teamData.crewPingIndex =
					UI_HUDManager.HUDCanvas.AddCompassMarker(UIType,
						new UI_HUDManager.CompassMarker(Vector2Int.zero, globalLocation),
						"", true, true, true);

				if (alert && !pc.isLocalPlayer) {
					ChatManager.chatManager.AddMessage(pc.hpModule.alias + " has issued a ping!", null, new Color(0.5f, 0.5f, 0.5f), FontStyles.Italic);
				}
			}
		} else if (allyPing) {
			if (fromCaptain) {
				teamData.ShowCaptainPings();
			}
		}
	}

	[ClientRpc]
	public void RpcSendNotification(string notification) {
		NotificationCenter.Notify(notification);
	}

	[ClientRpc]
	public void RpcSummonPlayer(Vector3 v) {
		v = ApplyCellShiftServer(v);
		playercontrol.localPC.SnapToPosition(v, null);
		CellManager.cellManager.RelocateCenterCell();
	}
	
	/// <summary>
	/// Runs on the server. For a remote sender it fires locally and passes isClient so a host also
	/// plays client effects. A host's own player skips this, since it fired before sending. p packs
	/// two values: clearing its top ShowPart bits gives the part index, and shifting right by
	/// MaskPart gives the pNum passed to NetFire.
	/// </summary>
	public void FireCannon(GameObject ship, ushort p) {
		if (!ClientHasAuthority()) {
			if (!ship) {
				Debug.LogError("Fired cannon with no ship");
				return;
			}
			shipPart sp = GetPartFromShip(ship, (ushort)((uint)p<<ShowPart>>ShowPart));
			fixedCannon fc = sp.GetComponent<fixedCannon>();
			ushort pNum = (ushort)(p >> MaskPart);
			// If the part has no fixedCannon, this logs the error but still relays, so clients
			// keep receiving the fire event.
			if (!fc) {
				Debug.LogError("Fired a non-cannon: " + (ushort)((uint)p << ShowPart >> ShowPart));
				CallRpcFireCannon(ship, p);
				return;
			}
			
			fc.NetFire(pNum, isClient);
		}
		
		CallRpcFireCannon(ship, p);
	}

	[Command]
	public void CmdFireCannon(GameObject ship, ushort p) {
		FireCannon(ship, p);
	}

	[Command]
	public void CmdDetonateCannonShot(GameObject ship, ushort pnum, Vector3 p, ushort i, GameObject onTarget) {
		CallRpcDetonateCannonShot(ship, pnum, p, i, onTarget);
		if (!onTarget) p = ApplyCellShift(p); // a point on a target is local to it
		fixedCannon fc = GetPartFromShip(ship, pnum).GetComponent<fixedCannon>();
		// An out-of-range shot index stops the detonation on the server after the relay has
		// already gone out.
		if (i < 0 || i >= fc.pArray.Length) {
			return;
		}

		projectile pr = fc.pArray[i];
		// The projectile is moved only when the server is also a client, where the position is
		// visible. A dedicated server detonates it where it already is.
		if (isClient) {
			pr.transform.localPosition = onTarget ? onTarget.transform.TransformPoint(p) : p;
		}
		pr.Detonate(onTarget);
	}
	
	[ClientRpc]
	public void RpcDetonateCannonShot(GameObject ship, ushort p, Vector3 poi, ushort i, GameObject onTarget) {
		// Skips the server, which detonated in the command, and the sender, which detonated before
		// sending.
		if (!isServer && !isLocalPlayer && ship) {
			fixedCannon fc = GetPartFromShip(ship, p).GetComponent<fixedCannon>();
			projectile pr = fc.pArray[i];
			pr.transform.localPosition = onTarget ? onTarget.transform.TransformPoint(poi) : ApplyCellShift(poi);
			pr.Detonate(onTarget);
		}
	}
	
	// Control flow networked by commands
	[ClientRpc]
	public void RpcFireCannon(GameObject ship, ushort p) {
		// Skips the server and the authoritative sender, since both already fired. Passing
		// !ClientHasAuthority() as NetFire's second argument always gives true on this path.
		if (!isServer && !ClientHasAuthority() && ship) {
			shipPart sp = GetPartFromShip(ship, (ushort)((uint)p<<ShowPart>>ShowPart));
			fixedCannon fc = sp.GetComponent<fixedCannon>();
			ushort pNum = (ushort)(p >> MaskPart);
			fc.NetFire(pNum, !ClientHasAuthority());
		}
	}
	
	/// <summary>
	/// True for the local player's object or any object with client authority. In a command, this
	/// marks calls that came from the host's own player.
	/// </summary>
	public bool ClientHasAuthority() {
		return isLocalPlayer || hasAuthority;
	}
	
	[Command]
	public void CmdFireRailGun(GameObject gun) {
		if (!ClientHasAuthority()) {
			railGun rg = gun.GetComponent<railGun>();
			rg.startCharge();
		}
		CallRpcFireRailGun(gun);
	}
	
	[ClientRpc]
	public void RpcFireRailGun(GameObject gun) {
		if (!isServer) {
			railGun rg = gun.GetComponent<railGun>();
			rg.startCharge();
		}
	}

	[Command]
	public void CmdShipEnteredRaceCheckpoint(GameObject ship, int checkpointID) {
		GMData.GMDataScript.raceManager.ShipCompletedCheckpoint(ship.GetComponent<shipManager>(), checkpointID);
		CallRpcSyncRaceCheckpoint(ship, checkpointID);
	}

	[ClientRpc]
	public void RpcSyncRaceCheckpoint(GameObject ship, int checkpointID) {
		if (!isLocalPlayer && pc.hpModule.team == playercontrol.localPC.hpModule.team) {
			GMData.GMDataScript.raceManager.PrepareNextCheckpoint(checkpointID);
		}
	}

	[ClientRpc]
	public void RpcSyncRaceRoute(int routeID, float startTime) {
		if (isServer) {
			return;
		}
		
		GMData.GMDataScript.raceManager.AnnounceRace(startTime, routeID);
	}

	[ClientRpc]
	public void RpcEndRace(int winner) {
		if (isServer) {
			return;
		}
		
		GMData.GMDataScript.raceManager.EndRace(winner);
	}

	[Command]
	public void CmdRequestDumpContents(int x, int y, int cpIndex) {
		CargoDump cd = CellManager.cellManager.GetCellData(x, y).GetCargoDump(cpIndex);
		onlyThisUser.CallRpcSendDumpConents(x, y, cpIndex, cd.GetContents());
	}

	[ClientRpc]
	public void RpcSendDumpConents(int x, int y, int cpIndex, CargoDump.CargoGroup[] groups) {
		if (isServer) {
			return;
		}
		
		CargoDump cd = CellManager.cellManager.GetCellData(x, y).GetCargoDump(cpIndex);
		cd.ReceiveContents(groups, pc);
	}

	// We need to call an extra update on clients when a player decrements a dump, hence RpcSyncDump
	[Command]
	public void CmdRequestParcelFromDump(int x, int y, int cpIndex, int id, int ind) {
		CargoDump cd = CellManager.cellManager.GetCellData(x, y).GetCargoDump(cpIndex);
		if (cd.DecrementCargoGroup(id, ind, out CargoDump.CargoGroup cargoGroup)) {
			CallRpcSyncDump(x, y, cpIndex, id, cargoGroup);
			int pID = CargoParcel.SpawnParcel((CargoParcel.CargoItem)cargoGroup.cargo[ind].cargo, transform.position);
			if (pID > -1) {
				CallRpcRequestParcel(pID, transform.position, cargoGroup.cargo[ind].cargo);
				CargoParcel.GetParcel(pID).hiddenBecausePickedUp = true;
				CallRpcRequestParcelPickup(pID);
			}
		}
	}
	
	[ClientRpc]
	public void RpcAddDump(int x, int y, int cpIndex, int id, CargoDump.CargoGroup cost) {
		if (isServer) {
			return;
		}
		
		CargoDump cd = CellManager.cellManager.GetCellData(x, y).GetCargoDump(cpIndex);
		cd.AddCollection(id, cost, true);
	}
	
	[ClientRpc]
	public void RpcSyncDump(int x, int y, int cpIndex, int id, CargoDump.CargoGroup cost) {
		CargoDump cd = CellManager.cellManager.GetCellData(x, y).GetCargoDump(cpIndex);
		cd.UpdateCollectionSize(id, cost, pc);
	}

	/// <summary>
	/// Attack, grip, revolver and visibility actions all follow one pattern. The local player acts
	/// at once, the command plays the action on the server for remote senders, and the RPC plays it
	/// on the other clients except the host, which already ran the command.
	/// </summary>
	public void SecondaryAttack() {
		CallCmdSecondaryAttack();
	}
	
	[Command]
	private void CmdSecondaryAttack() {
		CallRpcSecondaryAttack();
		if (!isLocalPlayer && pc.tpam) {
			pc.tpam.SecondaryAttack();
		}
		
		// Attacks from a dead player are still relayed. They are only logged with the player's
		// alias and id.
		if (pc.hpModule.dead) {
			Debug.Log(pc.hpModule.alias + " attacked while dead " + pc.hpModule.steamId);
		}
	}

	[ClientRpc]
	private void RpcSecondaryAttack() {
		if (!isLocalPlayer && !isServer && pc.tpam) {
			pc.tpam.SecondaryAttack();
		}
	}
	
	public void adjustGrip(bool grip, int tool) {
		CallCmdAdjustGrip(grip, tool);
	}
	
	[Command]
	private void CmdAdjustGrip(bool grip, int tool) {
		CallRpcAdjustGrip(grip, tool);
		if (!isLocalPlayer && pc.tpam) {
			pc.tpam.rightHandGrip(grip, tool);
		}
	}

	[ClientRpc]
	private void RpcAdjustGrip(bool grip, int tool) {
		if (!isLocalPlayer && !isServer && pc.tpam) {
			pc.tpam.rightHandGrip(grip, tool);
		}
	}

	[ClientRpc]
	private void RpcSyncTool(GameObject player, bool grip, int tool, int equipment) {
		if (player) {
			TpAttachmentManager tpam = player.GetComponent<playercontrol>().tpam;
			if (tpam) {
				tpam.rightHandGrip(grip, tool);
				if (equipment > -1) {
					tpam.EquipEquipment(equipment, true);
				}
			}
		}
	}
	
	public void PrimaryAttack() {
		CallCmdPrimaryAttack();
	}
	
	[Command]
	private void CmdPrimaryAttack() {
		CallRpcPrimaryAttack();
		if (!isLocalPlayer && pc.tpam) {
			pc.tpam.PrimaryAttack();
		}

		if (pc.hpModule.dead) {
			Debug.Log(pc.hpModule.alias + " attacked while dead " + pc.hpModule.steamId);
		}
	}

	[ClientRpc]
	private void RpcPrimaryAttack() {
		if (!isLocalPlayer && !isServer && pc && pc.tpam) {
			pc.tpam.PrimaryAttack();
		}
	}
	
	public void FireRevolver(Vector3 targetPoint) {
		CallCmdFireRevolver(targetPoint);
	}
	
	[Command]
	private void CmdFireRevolver(Vector3 targetPoint) {
		CallRpcFireRevolver(targetPoint);
		if (!isLocalPlayer && pc.tpam) {
			targetPoint = ApplyCellShift(targetPoint);
			pc.tpam.FireRevolver(targetPoint);
		}

		if (pc.hpModule.dead) {
			Debug.Log(pc.hpModule.alias + " attacked while dead " + pc.hpModule.steamId);
		}
	}

	[ClientRpc]
	private void RpcFireRevolver(Vector3 targetPoint) {
		if (!isLocalPlayer && !isServer && pc.tpam) {
			targetPoint = ApplyCellShift(targetPoint);
			pc.tpam.FireRevolver(targetPoint);
		}
	}

	[ClientRpc]
	public void RpcSetEscortTargetPosition(Vector3 p) {
		if (isServer) {
			return;
		}

		p = cmds.ApplyCellShift(p);
		GMData.GMDataScript.SetEscortArtifactTargetPosition(p);
	}
	
	[ClientRpc]
	public void RpcSetEscortPosition(Vector3 p) {
		if (isServer) {
			return;
		}
		
		p = ApplyCellShiftServer(p);
		GMData.GMDataScript.SetEscortArtifactPosition(p);
	}

	[ClientRpc]
	public void RpcDeliverEscort() {
		if (isServer) {
			return;
		}
		
		GMData.GMDataScript.escortArtifact.DeliverArtifact();
	}
	
	[ClientRpc]
	public void RpcUpdateEscortProgress(float p) {
		GMData.GMDataScript.escortArtifact.NotifyOfProgress(p);
	}

	public void ToggleVisibility(bool state) {
		CallCmdToggleVisibility(state);
	}
	
	[Command]
	private void CmdToggleVisibility(bool state) {
		CallRpcToggleVisibility(state);
		if (!isLocalPlayer) {
			pc.tpam.Disable(state);
		}
	}
	
	[ClientRpc]
	private void RpcToggleVisibility(bool state) {
		if (!isLocalPlayer && !isServer) {
			pc.tpam.Disable(state);
		}
	}

	[Command]
	public void CmdLinkJoints(GameObject ship1, ushort part1, GameObject ship2, ushort part2) {
		JointLinker jl1 = GetPartFromShip(ship1, part1).GetComponent<JointLinker>();
		JointLinker jl2 = GetPartFromShip(ship2, part2).GetComponent<JointLinker>();
		if (jl1.connected || jl2.connected) {
			return;
		}
		
		bool success = jl1.CreateLink(jl2);
		
		if (!success) {
			return;
		}

		CallRpcLinkJoints(ship1, part1, ship2, part2);
	}
	
	[ClientRpc]
	public void RpcLinkJoints(GameObject ship1, ushort part1, GameObject ship2, ushort part2) {
		if (isServer) {
			return;
		}
		// Uses the safe lookup with null-conditionals, so a ship or part missing on this client
		// logs and skips the link instead of throwing.
		JointLinker jl1 = GetPartFromShipSafe(ship1, part1)?.GetComponent<JointLinker>();
		JointLinker jl2 = GetPartFromShipSafe(ship2, part2)?.GetComponent<JointLinker>();
		if (!jl1 || !jl2) {
			Debug.Log("Missing ship in link");
			return;
		}
		jl1.CreateLink(jl2);
	}

	[ClientRpc]
	public void RpcSyncSlave(GameObject slave, GameObject master, int depth) {
		if (!cmds.isLocalPlayer) {
			shipManager slaveManager = slave.GetComponent<shipManager>();
			if (master) {
				shipManager masterManager = master.GetComponent<shipManager>();
				slaveManager.Enslave(masterManager);
				slaveManager.slaveDepth = depth;
			} else {
				slaveManager.master = null;
				slaveManager.slavedControls = false;
				slaveManager.slaveDepth = 0;
			}
		}
	}
	
	[Command]
	public void CmdEjectJoints(GameObject ship) {
		// The relay is sent even when ship is null, and the RPC runs the same eject on non-server
		// clients.
		ship?.GetComponent<shipManager>().EjectJoints();
		CallRpcEjectJoints(ship);
	}

	[ClientRpc]
	public void RpcEjectJoints(GameObject ship) {
		if (isServer) {
			return;
		}
		ship?.GetComponent<shipManager>().EjectJoints();
	}

	[Command]
	public void CmdEjectJoint(GameObject ship, ushort p) {
		// The host's own player skips the eject because it already ejected locally.
		if (!isLocalPlayer) {
			GetPartFromShip(ship, p).GetComponent<JointLinker>().Eject();
		}
		
		CallRpcEjectJoint(ship, p);
	}

	[ClientRpc]
	public void RpcEjectJoint(GameObject ship, ushort p) {
		if (!isLocalPlayer) {
			GetPartFromShip(ship, p).GetComponent<JointLinker>().Eject();
		}
	}

	[ClientRpc]
	public void RpcSetActiveSynthesizer(int x, int y, float t) {
		if (isServer) {
			return;
		}
		
		Synthesizer synth = CellManager.cellManager.GetCellData(x, y).synthesizer;
		synth.ActivateSynthesizer(t);
	}
	
	[ClientRpc]
	public void RpcDeactivateSynthesizer(int x, int y) {
		if (isServer) {
			return;
		}
		
		Synthesizer synth = CellManager.cellManager.GetCellData(x, y).synthesizer;
		synth.UnlockSynthesizer();
	}

	[ClientRpc]
	public void RpcSetSynthesizerController(GameObject ship) {
		if (isServer) {
			return;
		}

		if (GMData.GMDataScript.activeSynthesizer) {
			GMData.GMDataScript.activeSynthesizer.SetControllingShip(ship);
		}
	}

	[Command]
	public void CmdSetShipTeam(GameObject ship) {
		if (!ship) {
			return;
		}
		
		shipManager sm = ship.GetComponent<shipManager>();
		sm.team = pc.hpModule.team;
		
		CallRpcSetShipTeam(ship);
	}

	[ClientRpc]
	public void RpcSetShipTeam(GameObject ship) {
		// A client that cannot find the ship asks for a ship update with an invalid id and does
		// not set the team.
		if (!ship) {
			playercontrol.localPC.cmds.CallCmdRequestShipUpdate(NetworkInstanceId.Invalid);
			return;
		}
		shipManager sm = ship.GetComponent<shipManager>();
		sm.team = pc.hpModule.team;
	}
	
	// This sends the command from the captain to the boy being kicked
	[Command]
	public void CmdKickCrewMember(GameObject player) {
		playerHP phInfo = player.GetComponent<playerHP>();
		// The sender must be a captain on the target's team. The target must share the captain's
		// crew or be flagged canBeKicked. In siege mode the flag is required even for the
		// captain's own crew.
		if (pc.hpModule.isCaptain && pc.hpModule.team == phInfo.team && (pc.hpModule.crew == phInfo.crew || phInfo.pc.cmds.canBeKicked)) {
			if (lpm.expeditionGameMode == (int)DMTeamManager.DMGameModes.siege && !phInfo.pc.cmds.canBeKicked) {
				return;
			}

			// -1 crew means the person is host, no need to add them to the kick list
			if (phInfo.crew > -1 && phInfo.team > -1) {
				DMTeamManager.DMTM.teamData.AddKickedCrew(phInfo.steamId, phInfo.team, phInfo.crew);
			}
			phInfo.pc.cmds.onlyThisUser.KickFromServer();
		}
	}

	// This is for kicking crew from the lobby
	[Command]
	public void CmdKickLobbyCrew(GameObject kickee) {
		lobbyPlayerManager theirLPM = kickee.GetComponent<lobbyPlayerManager>();
		if (lpm.playerTeamNum == theirLPM.playerTeamNum && lpm.playerCaptainNum == theirLPM.playerCaptainNum &&
		    theirLPM.IsCrew() && lpm.IsCaptain()) {
			DMTeamManager.DMTM.abandonPost(kickee);
		}
	}
	
	// Tells a client to kick themselves, must be called by the person to be kicked
	public void KickFromServer() {
		// Runs on the kicked player's own commands object, reached through onlyThisUser, so the
		// self-kick RPC reaches only that client.
		CallRpcSelfKick((int)DMTeamManager.KickReasons.kicked);
		
		// Introduce a short delay to make sure the client learns of the disconnection
		StartCoroutine(delayedKick());
	}

	/// <summary>
	/// Closes the kicked player's connection from the server after the 0.5 s wait.
	/// </summary>
	IEnumerator delayedKick() {
		yield return new WaitForSeconds(0.5f);
		pc.connectionToClient.Disconnect();
	}
	
	[ClientRpc]
	private void RpcSelfKick(int reason) {
		// dontRehost is set before returning to the hangar. Reasons other than kicked and captain
		// still leave the match but post no message.
		NetworkManager.singleton.GetComponent<lobbyOverrides>().dontRehost = true;
		DMManager.mainMenu.toHangar();
		switch (reason) {
			case (int)DMTeamManager.KickReasons.kicked:
				ChatManager.chatManager.AddMessage("You have been kicked from the match.", null, Color.red);
				break;
			case (int)DMTeamManager.KickReasons.captain:
				ChatManager.chatManager.AddMessage("Your captain has left the lobby.", null, Color.red);
				break;
		}
	}

	[ClientRpc]
	public void RpcCanBeKicked() {
		canBeKicked = true;
		playerHP ourHP = playercontrol.localPC.hpModule;
		Debug.Log(name);
		if (pc.hpModule.team == ourHP.team && ourHP.isCaptain) {
			if (ourHP.autoKickGriefingCrew) {
				ChatManager.chatManager.AddMessage(pc.hpModule.alias + " has done too much team damage and has been automatically kicked.", null, Color.red);
				ourHP.pc.cmds.CallCmdKickCrewMember(gameObject);
			} else {
				ChatManager.chatManager.AddMessage(pc.hpModule.alias + " has done too much team damage. Right click this player on the scoreboard to kick.", null, Color.red);
			}
		}
	}

	[Command]
	public void CmdDestroyPoon2(GameObject ship, ushort p) {
		DestroyPoon2(ship, p);
	}
	
	/// <summary>
	/// Relays first, then detaches the projectile from its parent, kills its part and clears
	/// pooned, in that order, on the server. The RPC repeats these steps on non-server clients.
	/// </summary>
	public void DestroyPoon2(GameObject ship, ushort p) {
		CallRpcDestroyPoon2(ship, p);
		shipPart sp = GetPartFromShip(ship, p);
		AttachingProjectile ap = sp.GetComponent<AttachingProjectile>();
		ap.transform.parent = null;
		damageManager.instantKillPart(sp);
		ap.pooned = false;
	}
	
	[ClientRpc]
	public void RpcDestroyPoon2(GameObject ship, ushort p) {
		if (isServer) {
			return;
		}
		
		shipPart sp = GetPartFromShip(ship, p);
		AttachingProjectile ap = sp.GetComponent<AttachingProjectile>();
		ap.transform.parent = null;
		damageManager.instantKillPart(sp);
		ap.pooned = false;
	}

	[Command]
	public void CmdAttachToTree2(GameObject ship, ushort p, ushort x, ushort y, int treeID, Vector3 localPoint) {
		if (!isLocalPlayer) {
			pseudoTree pt = CellManager.cellManager.GetCellData(x, y).lc.AllTrees[treeID];
			AttachingProjectile ap = GetPartFromShip(ship, p).GetComponent<AttachingProjectile>();
			ap.lastTargetType = 2;
			ap.ForceAttach(pt.gameObject, localPoint);
		}
		CallRpcAttachToTree2(ship, p, x, y, treeID, localPoint);
	}
}
