using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

// The multiplayer scenes as the game loads them: the lobby ("multiplayerLobby", build index 2) with the
// network manager, the lobby's menu and team manager, and the battle ("deathmatch", 3) with the match's
// data, the server's commands, the HUD and the input. Host() starts a host match with a second player.
public static class MatchScene
{
    public const int LobbyIndex = 2, BattleIndex = 3;
    public const string LobbyName = "multiplayerLobby", BattleName = "deathmatch";

    // What a test gets from Host(): the two players, their lobby players and the second one's connection.
    public class Match
    {
        public commands host, second;
        public lobbyPlayerManager hostLobby, secondLobby;
        public NetworkConnection secondConnection;
        public int secondRead; // how far SecondClient has read the second connection's outbox
        public shipManager HostShip => host.pc.homeShip;
    }

    // A host match: the host (captain of team 0, its ship from the hangar's bottle) and a second player on
    // a remote connection (crew of the host, or captain of team 1) join the lobby, the host launches the
    // match, and frames run (SecondClient answering for the second player) until both are loaded in.
    public static Match Host(bool secondIsCaptain = false, SaveData3 ship = null, int maxFrames = 3000)
    {
        ship = ship ?? Prefabs.SmallShip();
        // What the hangar leaves: its chat, progress and the bottle with the ship; its input and events go with it.
        MenuScene.AddInput();
        if (!ChatManager.chatManager) MenuScene.Chat().SetActive(true);
        if (!QuestManager.qm) Quests();
        if (!localPlayer.localBottle) new GameObject("Bottle").AddComponent<localPlayer>().shipFile = ship;
        Engine.RunFrames(1);
        UnityEngine.SceneManagement.SceneManager.LoadScene(LobbyName);
        DMManager.mainMenu.connect2IP(true);
        Match m = new Match { secondConnection = NetworkServer.AddRemoteConnection() };
        NetworkManager.singleton.OnServerAddPlayer(m.secondConnection, 0);
        Engine.RunFrames(1);
        m.hostLobby = lobbyPlayerManager.localLobbyPM;
        m.secondLobby = DMTeamManager.DMTM.lobbyPlayerManagers.First(l => l != m.hostLobby);
        // What the second player's client sends: its profile and ship.
        m.secondLobby.alias = "Second";
        m.secondLobby.steamID = 2;
        m.secondLobby.playerShip = ship;
        DMTeamManager.DMTM.SmartRegisterCaptain(0, m.hostLobby, m.hostLobby.playerShip);
        if (secondIsCaptain)
            DMTeamManager.DMTM.SmartRegisterCaptain(1, m.secondLobby, m.secondLobby.playerShip);
        else
            DMTeamManager.DMTM.ServerJoinCrew(m.secondLobby, 0, 0);
        DMManager.mainMenu.launchDM();
        Engine.RunUntil(() => playercontrol.localPC && FindPlayer(m) && SecondClient(m) && HostPicksSpawn(m, 0) && m.host.completelyLoadedIn && m.second.completelyLoadedIn, maxFrames);
        return m;
    }

    // A ship the server spawns for the world (as its debug spawn does), run until it is built.
    public static shipManager SpawnShip(SaveData3 save, Vector3 position, int team, bool ai = true)
    {
        shipManager sm = AirshipGenerator.AsyncFileToShip(save, position, Quaternion.identity, commands.cmds, (int)AirshipGenerator.AirshipType.ServerDistributed, team, ai).GetComponent<shipManager>();
        Engine.RunUntil(sm.IsDone, 100);
        return sm;
    }

    // The second player's client is not in this process; what the server sends it waits in its
    // connection's outbox. It answers as that client would: a check-in (RpcGenericConfirmation,
    // RpcRequestAirshipCompleteConfirmation) with CmdReconnectCheckIn, the question where a captain
    // spawns (RpcAskForPreferedSpawn) with CmdRequestInitialSpawn(1).
    public static bool SecondClient(Match m)
    {
        int Id(string k) => (int)Engine.Get(m.second, k);
        for (; m.secondRead < m.secondConnection.outbox.Count; m.secondRead++)
        {
            NetworkReader r = new NetworkReader(m.secondConnection.outbox[m.secondRead].bytes);
            r.ReadInt16();
            if (r.ReadInt16() != 2) continue;
            int rpc = (int)r.ReadPackedUInt32();
            if (rpc == Id("kRpcRpcGenericConfirmation") || rpc == Id("kRpcRpcRequestAirshipCompleteConfirmation"))
                m.secondConnection.Receive(Command(m.second, Id("kCmdCmdReconnectCheckIn")).ToArray());
            else if (rpc == Id("kRpcRpcAskForPreferedSpawn"))
            {
                NetworkWriter w = Command(m.second, Id("kCmdCmdRequestInitialSpawn"));
                w.WritePackedUInt32(1);
                m.secondConnection.Receive(w.ToArray());
            }
        }
        return true;
    }

    static NetworkWriter Command(commands to, int id)
    {
        NetworkWriter w = new NetworkWriter();
        w.Write((short)0);
        w.Write((short)5);
        w.WritePackedUInt32((uint)id);
        w.Write(to.GetComponent<NetworkIdentity>().netId);
        return w;
    }

    // The host's captain picks the spawn region once the HUD offers the choice.
    static bool HostPicksSpawn(Match m, int region)
    {
        if (UI_HUDManager.HUDCanvas.selectSpawnButton.activeSelf && !m.host.onlyThisUser.requestedInitialSpawnLocation)
            m.host.CallCmdRequestInitialSpawn(region);
        return true;
    }

    static bool FindPlayer(Match m)
    {
        foreach (commands c in Object.FindObjectsOfType<commands>().Where(c => c.pc))
        {
            if (c.pc.gameObject != c.gameObject) continue;
            if (c.isLocalPlayer) m.host = c;
            else m.second = c;
        }
        return m.host && m.second;
    }

    // The scenes and the assets they load.
    public static void Register()
    {
        Prefabs.Register();
        Engine.RegisterScene(LobbyIndex, LobbyName, Lobby);
        Engine.RegisterScene(BattleIndex, BattleName, Battle);
    }

    // The lobby: the network manager (the game's lobby manager with its lobby and game player prefabs),
    // the lobby's menu and the team manager with the map to play. They stay through the session.
    public static void Lobby()
    {
        GameObject net = new GameObject("Network Manager");
        net.SetActive(false);
        lobbyOverrides lm = net.AddComponent<lobbyOverrides>();
        lm.lobbyPlayerPrefab = Prefabs.LobbyPlayer();
        lm.gamePlayerPrefab = Prefabs.Player();
        lm.playScene = BattleName;
        net.SetActive(true);

        GameObject menuObj = new GameObject("Lobby Menu");
        menuObj.SetActive(false);
        DMManager dm = menuObj.AddComponent<DMManager>();
        dm.allUIObjects = new GameObject("Lobby UI");
        dm.allUIObjects.transform.SetParent(menuObj.transform);
        menuObj.SetActive(true);

        GameObject teams = new GameObject("Team Manager");
        teams.SetActive(false);
        DMTeamManager tm = teams.AddComponent<DMTeamManager>();
        tm.maps = new MapCollection { mapNames = new[] { Prefabs.Map } };
        tm.crewsPerTeam = 2;
        teams.SetActive(true);
        MenuScene.AddInput();
    }

    // The battle: the match's data (two player teams and the AI's), the server's commands object, the
    // part table, the HUD and the input. The map and its cells are built by GMData from the lobby's choice.
    public static void Battle()
    {
        GameObject sea = new GameObject("Water", typeof(UnityStandardAssets.Water.WaterBase), typeof(UnityStandardAssets.Water.PlanarReflection));
        sea.GetComponent<UnityStandardAssets.Water.WaterBase>().sharedMaterial = new Material(Shader.Find("Water"));
        GameObject sun = new GameObject("Sun", typeof(Light));

        GameObject data = new GameObject("GMData");
        data.SetActive(false);
        GMData gm = data.AddComponent<GMData>();
        gm.teamData = Enumerable.Range(0, 3).Select(_ => new GMData.GameTeamData()).ToArray();
        gm.waterBase = sea.GetComponent<UnityStandardAssets.Water.WaterBase>();
        gm.mainLight = sun.GetComponent<Light>();
        gm.scoreboardParent = new GameObject("Scoreboard").transform;
        gm.enemyPositionMarker = Engine.Prefab("Enemy Marker");
        gm.extractionBeaconPrefab = Engine.Prefab("Extraction Beacon");
        gm.allowExtraction = true;
        gm.escortArtifact = new GameObject("Escort Artifact").AddComponent<EscortArtifact>();
        gm.escortArtifact.gameObject.SetActive(false);
        gm.raceManager = new GameObject("Race Manager").AddComponent<RaceManager>();
        data.SetActive(true);

        GameObject server = new GameObject("Server Commands", typeof(NetworkIdentity), typeof(commands));
        server.tag = "network";

        Prefabs.BuildPrefabs();
        Hud();
        MenuScene.AddInput();
    }

    // The player's progress the menu keeps: one explored-map entry per cell of the map.
    static void Quests()
    {
        GameObject go = new GameObject("Quest Manager");
        go.SetActive(false);
        QuestManager qm = go.AddComponent<QuestManager>();
        qm.explorationProgress.mapsToExplore = Enumerable.Range(0, Prefabs.Islands.Length).Select(_ => new QuestManager.MapToExplore()).ToArray();
        qm.resourceStockpile.resources = new int[5];
        go.SetActive(true);
    }

    static void Hud()
    {
        GameObject canvas = new GameObject("HUD", typeof(Canvas));
        canvas.SetActive(false);
        UI_HUDManager hud = canvas.AddComponent<UI_HUDManager>();
        hud.statePanels = System.Enum.GetNames(typeof(UI_HUDManager.HudState)).Select(n => Panel(canvas, n)).ToArray();
        hud.selectSpawnButton = Panel(canvas, "Select Spawn");
        hud.reconnectOverlay = Panel(canvas, "Reconnect Overlay");
        hud.syncProgressText = Text(hud.reconnectOverlay, "Sync Progress");
        hud.popup = Panel(canvas, "Popup");
        hud.popupTitle = Text(hud.popup, "Title");
        hud.popupText = Text(hud.popup, "Text");
        hud.popupSubText = Text(hud.popup, "Sub Text");
        hud.ordersMenu = Panel(canvas, "Orders");
        MapView(canvas);
        canvas.SetActive(true);
    }

    // The map screen: a square view of the map camera, the note under the cursor and the cell's owner and influence.
    static void MapView(GameObject canvas)
    {
        GameObject map = Panel(canvas, "Map View");
        MapCasting mc = map.AddComponent<MapCasting>();
        RectTransform rect = (RectTransform)map.transform;
        rect.sizeDelta = new Vector2(600f, 600f);
        rect.position = new Vector3(960f, 540f, 0f);
        Engine.Set(mc, "mapRect", rect);
        Engine.Set(mc, "outputText", (TextMeshProUGUI)Text(map, "Note"));
        Engine.Set(mc, "locationName", (TextMeshProUGUI)Text(map, "Location"));
        Engine.Set(mc, "locationInfo", (TextMeshProUGUI)Text(map, "Location Info"));
        GameObject owner = Panel(map, "Owner Flag");
        Engine.Set(mc, "ownerImage", owner.AddComponent<UnityEngine.UI.Image>());
        Camera cam = new GameObject("Map Camera").AddComponent<Camera>();
        cam.orthographic = true;
        cam.aspect = 1f;
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Engine.Set(mc, "mapCamera", cam);
        map.SetActive(true);
    }

    static GameObject Panel(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        go.SetActive(false);
        return go;
    }

    static TMP_Text Text(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<TextMeshProUGUI>();
    }
}
