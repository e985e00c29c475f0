using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

// The players' bookkeeping from the lobby into the match (one instance lives across both scenes): the
// server's settings (moderators, bans, banned parts), the chosen mode and map, the lobby players and their
// crew slots (captains, private crews, players kicked from a crew), and the players ready in the match.
public class DMTeamManager : MonoBehaviour
{
    public static DMTeamManager DMTM;

    public enum DMGameModes { squad, siege }
    public enum KickReasons { kicked, captain }

    [Serializable]
    public class ServerInfo
    {
        public int bonusTeamMass;
        public ulong[] steamModerators = new ulong[0], steamBans = new ulong[0];
        public int[] bannedParts = new int[0];
    }

    // Crews by team and crew number: the captain, whether others may join, and who was kicked from it.
    public class LobbyTeams
    {
        class Crew
        {
            public lobbyPlayerManager captain;
            public bool isPrivate;
            public HashSet<ulong> kicked = new HashSet<ulong>();
        }

        readonly Dictionary<(int, int), Crew> crews = new Dictionary<(int, int), Crew>();

        Crew Get(int team, int crew)
        {
            if (!crews.TryGetValue((team, crew), out Crew c)) crews[(team, crew)] = c = new Crew();
            return c;
        }

        public lobbyPlayerManager GetCaptain(int team, int crew) => Get(team, crew).captain;
        public void SetCaptain(int team, int crew, lobbyPlayerManager lpm) => Get(team, crew).captain = lpm;
        public bool IsCrewPrivate(int team, int crew) => Get(team, crew).isPrivate;
        public void SetCrewPrivate(int team, int crew, bool isPrivate) => Get(team, crew).isPrivate = isPrivate;
        public void AddKickedCrew(ulong steamID, int team, int crew) => Get(team, crew).kicked.Add(steamID);
        public void RemoveKickedCrew(ulong steamID, int team, int crew) => Get(team, crew).kicked.Remove(steamID);
        public bool IsKicked(ulong steamID, int team, int crew) => Get(team, crew).kicked.Contains(steamID);
    }

    // Builds a player's saved ship in the lobby to look at.
    [Serializable]
    public class ShipDisplay
    {
        public Transform spawnPoint;
        GameObject ship;

        public void BuildShip(SaveData3 save)
        {
            if (ship) UnityEngine.Object.Destroy(ship);
            ship = AirshipGenerator.AsyncFileToShip(save, spawnPoint ? spawnPoint.position : Vector3.zero,
                spawnPoint ? spawnPoint.rotation : Quaternion.identity, null, (int)AirshipGenerator.AirshipType.PlayerHome, -1);
        }
    }

    public ServerInfo serverInfo = new ServerInfo();
    public LobbyTeams teamData = new LobbyTeams();
    public MapCollection maps = new MapCollection();
    public int selectedMap, strictness;
    public int gameMode = GameModesData.GameModes.expedition;
    // The modes the lobby's dropdown offers, by its index.
    public int[] dropDownGameModes = { GameModesData.GameModes.expedition, GameModesData.GameModes.battlefield };
    public int crewsPerTeam = 4;
    public string version = "1.0";
    public string battleScene = "deathmatch", lobbyScene = "multiplayerLobby";
    public float JoinTimer = -1f;
    public int playersConfirmed;
    public bool matchBegun;
    public ShipDisplay brManager = new ShipDisplay();
    // The lobby's roster: the block each lobby player gets in it.
    public PlayerBlock playerBlock;
    public Transform playerList;
    public GameObject[] expeditionMenus = new GameObject[0];
    [NonSerialized] public List<lobbyPlayerManager> lobbyPlayerManagers = new List<lobbyPlayerManager>();
    [NonSerialized] public List<GameObject> readyGamePlayerList = new List<GameObject>();

    void Awake()
    {
        if (DMTM && DMTM != this)
        {
            Destroy(gameObject);
            return;
        }
        DMTM = this;
        DontDestroyOnLoad(gameObject);
        ServerInfo saved = JsonUtility.FromJson<ServerInfo>(PlayerPrefs.GetString("serverInfo"));
        if (saved != null) serverInfo = saved;
    }

    void Update()
    {
        JoinTimer -= Time.deltaTime;
    }

    // A line of lobby chat for everyone, sent through any lobby player.
    void Announce(string m)
    {
        Debug.Log(m);
        lobbyPlayerManager lp = lobbyPlayerManagers.FirstOrDefault(l => l);
        if (lp && NetworkServer.active) lp.CallRpcSendChatMessage(m, null, -1);
    }

    #region Settings
    public void ServerSetGameMode(int mode)
    {
        gameMode = mode;
        Announce("Game mode set to " + mode);
    }

    public void DropDownSelectGameMode(int option)
    {
        if (option >= 0 && option < dropDownGameModes.Length) ServerSetGameMode(dropDownGameModes[option]);
    }

    public void ServerSetMap(int map)
    {
        if (maps.mapNames == null || map < 0 || map >= maps.mapNames.Length) return;
        selectedMap = map;
        Announce("Map set to " + maps.mapNames[map]);
    }

    public MapData GetMapData()
    {
        GameObject map = maps.mapNames != null && selectedMap < maps.mapNames.Length ? maps.GetMap(selectedMap) : null;
        return map ? map.GetComponent<MapData>() : null;
    }

    // Saves the settings and applies them: banned players go, moderators get their rights.
    public void UpdateServerInfo()
    {
        PlayerPrefs.SetString("serverInfo", JsonUtility.ToJson(serverInfo));
        foreach (lobbyPlayerManager lpm in lobbyPlayerManagers.ToList())
            if (lpm) ServerCheckPlayer(lpm);
    }

    public void ServerCheckPlayer(lobbyPlayerManager lpm)
    {
        if (lpm.isLocalPlayer)
        {
            lpm.permissionLevel = 2;
            return;
        }
        if (serverInfo.steamBans.Contains(lpm.steamID) && lpm.connectionToClient != null)
        {
            lpm.connectionToClient.Disconnect();
            return;
        }
        if (serverInfo.steamModerators.Contains(lpm.steamID)) lpm.permissionLevel = Mathf.Max(1, lpm.permissionLevel);
    }

    public void EMShowMenu(int menu)
    {
        for (int i = 0; i < expeditionMenus.Length; i++) expeditionMenus[i].SetActive(i == menu);
    }
    #endregion

    #region Crews
    // Server: makes the player captain of the team's first free crew, with this ship.
    public void SmartRegisterCaptain(int team, lobbyPlayerManager lpm, SaveData3 ship)
    {
        for (int crew = 0; crew < crewsPerTeam; crew++)
        {
            lobbyPlayerManager captain = teamData.GetCaptain(team, crew);
            if (captain && captain != lpm) continue;
            if (lpm.IsCaptain() && (lpm.playerTeamNum != team || lpm.playerCaptainNum != crew)) abandonPost(lpm.gameObject);
            lpm.playerShip = ship;
            teamData.SetCrewPrivate(team, crew, false);
            Assign(lpm, team, crew, true);
            return;
        }
        Announce("Team " + team + " has no free crew for " + lpm.alias);
    }

    // Server: a player asks to join a crew; private crews and players kicked from it are refused.
    public void ServerJoinCrew(lobbyPlayerManager lpm, int team, int crew)
    {
        lobbyPlayerManager captain = teamData.GetCaptain(team, crew);
        if (!captain || captain == lpm || teamData.IsCrewPrivate(team, crew) || teamData.IsKicked(lpm.steamID, team, crew))
        {
            Debug.Log(lpm.alias + " may not join crew " + team + "/" + crew);
            return;
        }
        if (lpm.IsCaptain()) abandonPost(lpm.gameObject);
        Assign(lpm, team, crew, false);
    }

    // Server: the player leaves their slot; a captain's crew is left without a slot too.
    public void abandonPost(GameObject player)
    {
        lobbyPlayerManager lpm = player.GetComponent<lobbyPlayerManager>();
        if (lpm.IsCaptain())
        {
            teamData.SetCaptain(lpm.playerTeamNum, lpm.playerCaptainNum, null);
            foreach (lobbyPlayerManager member in lobbyPlayerManagers.Where(l => l && l != lpm && l.playerTeamNum == lpm.playerTeamNum && l.playerCaptainNum == lpm.playerCaptainNum).ToList())
                Assign(member, -1, -1, false);
        }
        Assign(lpm, -1, -1, false);
    }

    public void LockSlotInGame(lobbyPlayerManager lpm, bool locked)
    {
        if (!lpm.IsCaptain()) return;
        teamData.SetCrewPrivate(lpm.playerTeamNum, lpm.playerCaptainNum, locked);
        Assign(lpm, lpm.playerTeamNum, lpm.playerCaptainNum, true);
    }

    void Assign(lobbyPlayerManager lpm, int team, int crew, bool captain)
    {
        bool isPrivate = team > -1 && teamData.IsCrewPrivate(team, crew);
        SetSlot(lpm, team, crew, captain, isPrivate);
        if (NetworkServer.active) lpm.CallRpcSetCrew(team, crew, captain, isPrivate);
    }

    public void SetSlot(lobbyPlayerManager lpm, int team, int crew, bool captain, bool isPrivate)
    {
        lpm.playerTeamNum = team;
        lpm.playerCaptainNum = crew;
        lpm.captain = captain;
        lpm.ShowSlot();
        if (team < 0) return;
        if (captain) teamData.SetCaptain(team, crew, lpm);
        teamData.SetCrewPrivate(team, crew, isPrivate);
    }

    // Captaincy changing in the match.
    public void PromoteCaptain(playerHP hp, int team, int crew)
    {
        lobbyPlayerManager lpm = hp.pc.cmds.lpm;
        if (lpm) SetSlot(lpm, team, crew, true, teamData.IsCrewPrivate(team, crew));
    }

    public void DemoteCaptain(playerHP hp, int team, int crew)
    {
        lobbyPlayerManager lpm = hp.pc.cmds.lpm;
        if (!lpm) return;
        lpm.captain = false;
        if (teamData.GetCaptain(team, crew) == lpm) teamData.SetCaptain(team, crew, null);
    }

    // Client: the local captain opens or closes their crew to others.
    public void TogglePrivateCrew()
    {
        lobbyPlayerManager lpm = lobbyPlayerManager.localLobbyPM;
        if (!lpm || !lpm.IsCaptain() || !playercontrol.localPC)
        {
            ChatManager.chatManager.AddMessage("Only a captain can close their crew.", null, Color.red);
            return;
        }
        bool isPrivate = !teamData.IsCrewPrivate(lpm.playerTeamNum, lpm.playerCaptainNum);
        playercontrol.localPC.cmds.CallCmdSendLockRequest(isPrivate);
        ChatManager.chatManager.AddMessage(isPrivate ? "Your crew is now private." : "Your crew is now open.");
    }

    // Client: asks to play the siege mode.
    public void ClientRequestSiege()
    {
        lobbyPlayerManager lpm = lobbyPlayerManager.localLobbyPM;
        if (!lpm) return;
        lpm.expeditionGameMode = (int)DMGameModes.siege;
        lpm.SendProfile();
        ChatManager.chatManager.AddMessage("Siege requested.");
    }
    #endregion

    #region Match
    // A joining player learns the team of every player already in, one per physics step, then everyone
    // learns theirs.
    public IEnumerator StaggerStart(commands joiner)
    {
        GameObject player = joiner.pc.gameObject;
        foreach (GameObject g in readyGamePlayerList.ToArray())
        {
            if (!g || g == player || !g.GetComponent<commands>().lpm) continue;
            SendTeam(joiner, g, g.GetComponent<commands>().lpm);
            yield return new WaitForFixedUpdate();
        }
        if (!readyGamePlayerList.Contains(player)) readyGamePlayerList.Add(player);
        SendTeam(joiner.pc.cmds, player, joiner.lpm);
    }

    // Clients hear it through the given commands; a server without a local client keeps it itself.
    void SendTeam(commands through, GameObject player, lobbyPlayerManager lpm)
    {
        bool mod = lpm.permissionLevel > 0;
        through.CallRpcSetPlayerTeam(player, lpm.gameObject, lpm.playerTeamNum, lpm.playerCaptainNum, lpm.IsCaptain(), mod,
            lpm.cosmeticLoadout.Select(c => (int)c).ToArray(), lpm.alias, lpm.clanID);
        if (NetworkClient.active) return;
        playerHP hp = player.GetComponent<playerHP>();
        hp.pc.cmds.lpm = lpm;
        hp.steamId = lpm.steamID;
        hp.clanId = lpm.clanID;
        hp.SetTeam(lpm.playerTeamNum, lpm.playerCaptainNum, lpm.IsCaptain(), mod);
        hp.SetAlias(lpm.alias);
        if (lpm.playerTeamNum > -1) GMData.GMDataScript.teamData[lpm.playerTeamNum].AddPlayerToTeam(hp);
    }

    // Server: the match is over; everyone returns to the lobby.
    public void endDeathmatch(int winner)
    {
        if (!NetworkServer.active) return;
        Announce(winner < 0 ? "The match was ended." : "Team " + winner + " wins the match!");
        matchBegun = false;
        playersConfirmed = 0;
        readyGamePlayerList.Clear();
        foreach (lobbyPlayerManager lpm in lobbyPlayerManagers)
            if (lpm) lpm.launched = false;
        NetworkManager.singleton.ServerChangeScene(lobbyScene);
    }
    #endregion
}
