/*
 * Runs the networked per-player commands. It finds the local playercontrol, spawns and links extra
 * command objects (a solo one visible only to its owner, and an auxiliary one), and relays cell
 * changes, alliances, damage, cargo extraction and camera requests between clients and the server.
 * The static cmds holds one shared instance, and each player's instance points at its onlyThisUser
 * and auxiliaryCommands siblings. Polling coroutines wire these links up, retrying every fixed
 * update until the player or connection exists. Server commands change the shared GMData and then
 * broadcast the result through client RPCs so every client mirrors it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.InputSystem;
//Condensed version of the commands scripts used for local player commands

public partial class commands : NetworkBehaviour
{
	public static commands cmds; //Commands that don't require an owner, which can run from anyone, or the server
	public bool auxiliary;//Auxiliary commands can be created by multiple sources for one player, such a lobby and gameplay commands
	public GameObject onlyThisUserPrefab;
	public commands onlyThisUser; //Commands that aren't necessary for other players, but only use for the local player, or server
	public GameObject auxiliaryCommandsPrefab;
	public commands auxiliaryCommands;
	public playercontrol pc;
	public Vector2Int cell;
	public bool cellMode; //Managed seperately in case a playercontrol hasn't been made yet

	public ScoreboardPlayer scp;//locally, other players will need a reference to create the scoreboard, defining the scp here allows them to check if they have one already
	bool sentPosThisFrame;
	int projInList = 0;

	public bool reconnectCompleted;
	public bool completelyLoadedIn;
	bool syncLastSentShip;
	public int shipsChecked; //Whether we've checked if we've finished syncing our ships
	bool updatingAirships;

	public lobbyPlayerManager lpm;
	public bool reconnectCheckIn;

	/// <summary>
	/// Polls each fixed update until pc is set or the local playercontrol appears, then adopts it.
	/// There is no timeout, so it keeps running while neither exists.
	/// </summary>
	IEnumerator WaitForPlayer()
	{
		while(true)
		{
			if(pc)
				yield break;
			else
			{
				if(playercontrol.localPC)
				{
					pc = playercontrol.localPC;
					yield break;
				}
				yield return new WaitForFixedUpdate();
			}
		}
	}

	/// <summary>
	/// Only auxiliary objects register themselves here. The coroutine is needed because the local
	/// player may not exist yet when authority arrives.
	/// </summary>
	public override void OnStartAuthority()
	{
		base.OnStartAuthority();
		if(auxiliary)
			StartCoroutine(WaitToAssignAux());
	}

	IEnumerator WaitToAssignAux()
	{
		while(true)
		{
			// Skipped when this instance is also the server; RpcAttachAux sets the same link
			// there.
			if(playercontrol.localPC && !isServer)
			{
				playercontrol.localPC.cmds.auxiliaryCommands = this;
				yield break;
			}
			yield return new WaitForFixedUpdate();
		}
	}

	IEnumerator WaitForPlayerCommands()
	{
		while(true)
		{
			if(playercontrol.localPC)
			{
				// Non-auxiliary client copies register as the local player's solo commands. The
				// loop ends once localPC exists, even when nothing is assigned.
				if(!auxiliary & !isServer)
					playercontrol.localPC.cmds.onlyThisUser = this;
				yield break;
			}
			yield return new WaitForFixedUpdate();
		}
	}

	public Vector2Int extractionPoint;
	[SerializeField] public syncPlayerPos positionSync;

	public Fortress lastFortress;
	public bool canBeKicked;

	[System.NonSerialized] public GameObject savedSyncGameObject;
	[System.NonSerialized] public ushort savedSyncPartNumber;
	[System.NonSerialized] public bool requestedInitialSpawnLocation;
	[System.NonSerialized] public bool thinkingAboutInitialSpawnLocation;
	shipManager dontDeleteShip;
	ContractProvider lastRequestedProvider;
	bool lastCheckWasMatched;
	int checkId;
	bool badCheckIn;

	/// <summary>
	/// Server side: waits until the owning client's connection is ready before spawning the
	/// auxiliary object, since the observer and authority steps below use that connection.
	/// </summary>
	IEnumerator WaitForConnection()
	{
		while(true)
		{
			if(connectionToClient!=null && connectionToClient.isReady)
			{
				GameObject commandObject = Instantiate(auxiliaryCommandsPrefab);//Spawn a commands object as an extra back end players can use
				auxiliaryCommands = commandObject.GetComponent<commands>(); //Getting the the commands component for later
				auxiliaryCommands.pc = pc; //This player to the commands
				NetworkServer.Spawn(commandObject);
				// Spawn must come first; observer and authority are then granted on the spawned
				// identity to the owning player only.
				commandObject.GetComponent<NetworkIdentity>().AddObserver(pc.connectionToClient);//Make this object visible for this player
				commandObject.GetComponent<NetworkIdentity>().AssignClientAuthority(pc.connectionToClient);//Authorize this player to command this object
				auxiliaryCommands.CallRpcAttachAux(pc.gameObject);//Tell this player where everything is 
				yield break;
			}
			yield return new WaitForFixedUpdate();
		}
	}

	[ClientRpc]
	public void RpcAttachAux(GameObject player)
	{
		// Only an auxiliary object attaches itself: the player gets its auxiliaryCommands link and
		// this object learns its playercontrol.
		if(auxiliary)
		{
			player.GetComponent<commands>().auxiliaryCommands = this;
			pc = player.GetComponent<playercontrol>();
		}
	}

	private void Start()
	{
		// The first instance, or any object tagged "network", becomes the static cmds, so a later
		// network-tagged object replaces an earlier one.
		if(!cmds | gameObject.CompareTag("network"))
			cmds = this;
		if(isClient & !pc)
			StartCoroutine(WaitForPlayer());
		// cellMode is set on every instance when a CellManager exists, but only the local player
		// subscribes to cell swaps.
		if(CellManager.cellManager)
		{	
			cellMode = true;
			if(isLocalPlayer)
			{
				CellManager.cellManager.CellSwapEventHandler += CellSwap;
				lpm = lobbyPlayerManager.localLobbyPM;
			}
		}
		// In sand mode the non-auxiliary object spawns its solo commands itself and counts as
		// fully loaded at once.
		if(GMData.GMDataScript && GMData.GMDataScript.GameMode == GameModesData.GameModes.sand && !auxiliary)
		{
			SpawnSoloCommands();
			completelyLoadedIn = true;
		}
		// Client objects without a solo prefab and not named as server wait to register as the
		// local player's solo commands.
		if(!onlyThisUserPrefab & isClient & !name.Contains("Server"))//server shouldn't wait for the player to be ready
			StartCoroutine(WaitForPlayerCommands());
	}

	//Non customization specific scoreboard stuff
	public void CreateScp()
	{
		// Guards against a second scoreboard entry; pc and its hpModule must already be set.
		if(scp)
		{
			Debug.Log("Tried to create scp twice");
			return;
		}
		scp = GMData.GMDataScript.AddPlayerToScoreboard(pc.hpModule);
	}

	public void SpawnSoloCommands()
	{
		// Server only. The solo object is tied to the owner's connection through
		// NetworkIdentitySolo.parent before Spawn, then the auxiliary object follows once the
		// connection is ready.
		if(NetworkServer.active & onlyThisUserPrefab)//players can only interact with their solo command object
		{
			GameObject commandObject = Instantiate(onlyThisUserPrefab);//Spawn a commands object as an extra back end players can use
			onlyThisUser = commandObject.GetComponent<commands>(); //Getting the the commands component for later
			onlyThisUser.pc = pc; //Give this player to the commands
			onlyThisUser.GetComponent<NetworkIdentitySolo>().parent = connectionToClient; //assign the player as the only connection that can view or interact with the single user commands
			NetworkServer.Spawn(commandObject);
			StartCoroutine(WaitForConnection());
		}
	}

	public void CellSwap(Vector2Int c)//Calling cellswap locally doesn't effect cell mode
	{
		// Stores the cell locally, then a client asks the server to record it, and the server
		// pushes it to the shared cmds, its clients and the solo object. On a host both branches
		// run.
		cell = c;
		if(isClient)
		{
			CallCmdSetCell(c.x,c.y);
		}
		if(isServer)
		{
			cmds.cell = c;
			cmds.CallRpcSetCell(c.x,c.y);
			if(onlyThisUser)
				onlyThisUser.cell = c;
			
		}
	}

	[ClientRpc]
	void RpcRewardReputation(int rep)//Note: Do not rely on inScrapMaster in this rpc (can break fortress interact objects if rewarding reputation via a self exctract) To get around it this rpc has been made a part of the interaction script
	{
		// rep is the extraction value total; nothing happens unless a fortress was last recorded
		// for this player.
		if(pc.cmds.lastFortress)
		{
			QuestManager.qm.AdvanceChallenge(pc.cmds.lastFortress.reputationChallenge,rep); //Advance the fortress reputation challenge
			pc.cmds.lastFortress.UpdateLevel();
		}
	}

	[Command]
	public void CmdRequestCargoExtraction(GameObject ship, float efficiency) //Exctract cargo, efficiency is the % of extracted cargo that is kept
	{
		// A missing ship gives a null sm, which CanExtractShip is left to reject.
		shipManager sm = ship ? ship.GetComponent<shipManager>() : null; //Get the ship
		if(!CanExtractShip(sm)) //Only the sender's team's ship, or the one it pilots
			return;
		// Clamped to 0..1 so a sender cannot multiply the cargo.
		efficiency = Mathf.Clamp01(efficiency);
		int[] cargoData = new int[CargoParcel.allCargoDatas.acquireableCargoCount]; //Store the cargo to be extracted 

		playercontrol captainPC = null;

		// The first living captain on the sender's team receives the remainder; the sender stands
		// in when no captain is found.
		foreach(playerHP php in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
		{
			if(php && php.isCaptain)
			{
				captainPC = php.pc;
				break;
			}
		}

		if(!captainPC)
			captainPC = pc;

		int valueTotal = 0;
		int bonusInfluence = 0;
		foreach(CargoPad cp in sm.sProps.cargoPads)//Add all the cargo together
		{
			for(int i = 0; i < cp.GetCapacity(); i++)
			{
				if(cp.SlotOccupied(i))
				{
					CargoParcel parcel = cp.GetCargoInSlot(i);
					int item;//unboxparcel(cargo id, out cargo type)- type being moveable, refined, or raw
					// UnboxParcel returns the amount and gives the item id through out; amounts
					// are summed per cargo index.
					int amount = buildPrefabs.bpf.UnboxParcel(parcel.cargoType,out item);
					cargoData[CargoItemExtensions.CargoToIndex((CargoParcel.CargoItem)item)]+=amount; //Get the cargo amounts

					int val = 0;
					// The same unpack again yields the value: amount times the item's delivery
					// cost divided by 1000, e.g. 5 units at cost 2400 add 12 (integer division).
					int valueAmount = buildPrefabs.bpf.UnboxParcel(parcel.cargoType, out val);
					valueTotal += valueAmount * buildPrefabs.bpf.GetDeliveryCost(val) / 1000;

					CargoParcel.CargoData data = CargoParcel.allCargoDatas.cargoDatas[(int)parcel.cargoType];
					bonusInfluence += data.bonusInfluence;
				}
			}
		}

		int[] shareArray = new int[cargoData.Length];

		int shareSize = 0;//Get the total amount of worthy players
		int captainShares = captainPC.cmds.lpm.captainShares;
		int crewShares = captainPC.cmds.lpm.crewShares;
		foreach(playerHP php in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)//Count the shares of every living player
		{
			if(php)
			{
				shareSize += php.isCaptain ? captainShares : crewShares;
			}
		}

		// Avoids division by zero when no living player was counted.
		if(shareSize == 0)
			shareSize = 1;

		for(int i = 0; i < cargoData.Length; i++)//calculate each player's shares
		{
			// Example: 100 units at efficiency 0.5 become 50; with captainShares 2, crewShares 1,
			// one captain and two crew, shareSize is 4 and each crew share is 50/4*1 = 12,
			// dividing before multiplying.
			cargoData[i] = (int)((float)cargoData[i] * efficiency);//Get the efficiency multiplier
			shareArray[i] = cargoData[i] / shareSize * crewShares;//Share everything with everyone
		}

		foreach(playerHP php in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)//Give the crew their shares
		{
			if(php)
			{
				// Each non-captain gets shareArray and it is subtracted from the pool, so the
				// captain receives the rest: 50 - 24 = 26, including rounding leftovers.
				if(php.gameObject != captainPC.gameObject)
				{
					php.pc.cmds.onlyThisUser.CallRpcSendCargoHaul(shareArray, 1, 0, 0);//Takes the cargo values and displays the cargo extracted message on the players HUD, the 1 is used to fix the display values on the server, so this is no longer in us
					for(int i = 0; i < cargoData.Length; i++)
					{
						cargoData[i] -= shareArray[i];
					}
				}
			}
		}

		Debug.Log(captainPC.hpModule.alias + " extracted cargo. Value: " + valueTotal);
		// Bonus influence only goes to the captain's clan when clanId is positive.
		if(bonusInfluence>0 && captainPC && captainPC.hpModule.clanId>0)
		{
			GMData.GMDataScript.GetClanData(captainPC.hpModule.clanId).AddBonusInfluence(bonusInfluence);
		}
		
		captainPC.cmds.onlyThisUser.CallRpcSendCargoHaul(cargoData, 1, 0, 0);//Takes the cargo values and displays the cargo extracted message on the players HUD, the 1 is used to fix the display values on the server, so this is no longer in use
		captainPC.cmds.onlyThisUser.CallRpcRewardReputation(valueTotal);//rewarding reputation here instead of in playerhp alows testing the cookie cutters
		// Cargo is removed only after every haul message has been sent.
		sm.DestroyCargoOnShip(true,false);//Destroy the cargo on the ship for everyone locally
	}
		
	[Command]
	public void CmdStartConfirmation()
	{
		// Counts confirmations on the server, one per call.
		DMTeamManager.DMTM.playersConfirmed++;
	}
	
	[ClientRpc]
	public void RpcStartConfirmation()
	{
		// Each client answers through its local player's commands, the object it has authority
		// over.
		playercontrol.localPC.cmds.CallCmdStartConfirmation(); //Call an extra rpc that'll send the info to the right client at the end of the match
	}
	
	[Command]
	public void CmdBounceTest()
	{
		// The reply goes only through the solo object, so only the owner sees "Bounce".
		onlyThisUser.CallRpcBounceTest();
	}
	
	[ClientRpc]
	public void RpcBounceTest()
	{
		ChatManager.chatManager.AddMessage("Bounce",null,null,FontStyles.Normal,false,false,null);
	}
	
	[ClientRpc]
	public void RpcSoloTest()
	{
		ChatManager.chatManager.AddMessage("Solo messenger created",null,null,FontStyles.Normal,false,false,null);
	}

	[ClientRpc]
	public void RpcSyncAllies(int forTeam, int[] allies, bool skullBounty, ulong clanID)
	{
		// Both the target team and every ally index are remapped through AlterTeam before use;
		// allies are only added here, never removed.
		forTeam = GMData.GMDataScript.AlterTeam(forTeam);
		foreach(int i in allies)
		{
			GMData.GMDataScript.teamData[forTeam].AddAlly(GMData.GMDataScript.AlterTeam(i));
		}
		GMData.GMDataScript.ResortScoreboard();
		if(skullBounty)
			GMData.GMDataScript.teamData[forTeam].SetTeamSkullBounty();
		GMData.GMDataScript.teamData[forTeam].clanID = clanID;
	}

	[Command]
	public void CmdAddAlly(GameObject player, bool ally)
	{
		if(!player)
		{
			Debug.Log("Allied missing player");
			return;
		}
		
		int team = player.GetComponent<playerHP>().team;
		// Rejects team indices outside teamData before changing the sender's team alliances.
		if(team < 0 | team >= GMData.GMDataScript.teamData.Length)
			return;
		
		if(!ally) //Not an ally
		{
			GMData.GMDataScript.teamData[pc.hpModule.team].RemoveAlly(team);
		}
		else //Ally, so add the team
		{
			GMData.GMDataScript.teamData[pc.hpModule.team].AddAlly(team);
		}
		// Clients repeat the same change after the server applies it.
		CallRpcAddAlly(player,ally);
	}

	[ClientRpc]
	public void RpcAddAlly(GameObject player, bool ally)
	{		
		int team = player.GetComponent<playerHP>().team;
		if(team < 0 | team >= GMData.GMDataScript.teamData.Length)
			return;
		
		if(!ally) //Not an ally
		{
			GMData.GMDataScript.teamData[pc.hpModule.team].RemoveAlly(team);
		}
		else //Ally, so add the team
		{
			GMData.GMDataScript.teamData[pc.hpModule.team].AddAlly(team);

			// The sender sees a confirmation; among others, only the captain of the added team is
			// told.
			if(pc.hpModule.isLocalPlayer) //Communicate the ally addition by a warning message
			{
				ChatManager.chatManager.AddMessage("You added an ally. Your auto turrets and AI gunners will not target their ships or crew.",null,Color.grey,FontStyles.Normal,false,false,null);
			}
			else if(team == playercontrol.localPC.hpModule.team && playercontrol.localPC.hpModule.isCaptain)
			{	
				ChatManager.chatManager.AddMessage(pc.hpModule.alias + " has added you as an ally. Their auto turrets and AI gunners will not target your ships or crew.",null,Color.grey,FontStyles.Normal,false,false,null);
			}
		}
		GMData.GMDataScript.ResortScoreboard();
	}

	[Command]
	public void CmdSendPlayerDamage(int damage, GameObject target)
	{
		NetworkDamagePlayer(damage, target);
	}

	public void NetworkDamagePlayer(int damage, GameObject target)
	{
		playerHP player = target.GetComponent<playerHP>();
		// Negative damage is healing.
		if(damage < 0 && target != gameObject) //A player heals only itself (its respawn), never another
			return;
		// Healing stops at hpMax: with hp 80, hpMax 100 and damage -50, Min(-20,0) = -20 and
		// Max(-50,-20) = -20, so hp rises by 20.
		if(damage < 0)
			damage = Mathf.Max(damage, Mathf.Min(player.hp - player.hpMax, 0));

		int newHp = player.hp - damage;
		if(!auxiliary && pc)
			player.lastDamagedBy = pc.hpModule;

		// The server subtracts only when the client holds no authority; the RPC carries the
		// resulting hp either way.
		if(!ClientHasAuthority())
			player.hp -= damage;
	 	CallRpcSendPlayerDamage(player.hp, target);
		// newHp was computed before the subtraction, so kill handling uses it in both cases.
		if(newHp <= 0 && !auxiliary)
		{
			GMData gmds = GMData.GMDataScript;
			gmds.AddScoreboardEntry(gameObject,scp, target,2,0);
			if(!gmds.AreTeamsAllied(pc.hpModule.team,player.team))
			{
				// The first non-allied team to kill a player of a bounty-free team is marked as an
				// attacker, and its bounty-free ships spawned on that team get a bounty of 5.
				if(gmds.teamData[player.team].teamBounty == 0)
				{
					gmds.teamData[player.team].attackedByTeams[pc.hpModule.team] = true;
					foreach(shipManager sm in GMData.GMDataScript.teamData[pc.hpModule.team].shipManagers)
					{
						//Guarantee bounty for being the first team to damage a player of a bounty free team
						if(sm.bounty == 0 && sm.spawnedOnTeam == pc.hpModule.team)
							sm.GiveBounty(5);
					}
				}
			}
		}
	}

	[ClientRpc]
	void RpcSendPlayerDamage(int newHP, GameObject target)
	{
		if(!isServer && target) //Don't apply if the server already did
		{ 
			playerHP player = target.GetComponent<playerHP>();
			// dif is the gap between local hp and the server's value, e.g. local 30 and newHP 10
			// give 20.
			int dif = player.hp - newHP;
			if(!auxiliary && pc)
			{
				player.lastDamagedBy = pc.hpModule;
				// On the local player's object the current hp is tested as is; otherwise dif is
				// taken off first, so 30 - 20 = 10 is not yet a kill.
				if(player.hp - (isLocalPlayer ? 0 : dif) <= 0)
				{
					GMData gmds = GMData.GMDataScript;
					gmds.AddScoreboardEntry(gameObject,scp, target,2,0); //Do this immideately since we aren't sure if the srever will call the rpc first
					if(!gmds.AreTeamsAllied(pc.hpModule.team,player.team))
					{
						gmds.teamData[player.team].attackedByTeams[pc.hpModule.team] = true;
					}
				}
			}
			if(!ClientHasAuthority())
				player.hp -= dif;
		}
	}

	[ClientRpc]
	public void RpcOrbitYourShip()
	{
		lobbyPlayerManager lpm = lobbyPlayerManager.localLobbyPM;

		GameObject ship = null;

		int shipIndex = 0;

		// A negative team number skips the search.
		if(lpm.playerTeamNum >= 0)
		{
			foreach(shipManager sm in GMData.GMDataScript.teamData[lpm.playerTeamNum].shipManagers)
			{
				// Picks the ship whose position in the team's shipManagers order equals
				// playerCaptainNum; if none matches, only a log line follows.
				if(shipIndex == lpm.playerCaptainNum)
				{
					ship = sm.gameObject;
					break;
				}
				shipIndex++;
			}

			if(ship)
			{
				playercontrol.localPC.cam.GetComponent<cameraControl>().OrbitTarget(ship.transform,50,1);
			}
			else
			{
				Debug.Log("Could not find your ship");
			}
		}
	}
}
