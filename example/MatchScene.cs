using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// The multiplayer scenes as the game loads them: the lobby ("multiplayerLobby", build index 2) with the
// network manager, the lobby's menu and team manager, and the battle ("deathmatch", 3) with the match's
// data, the server's commands, the HUD and the input. Host() starts a host match with a second player.
public static class MatchScene
{
    public const int LobbyIndex = 2, BattleIndex = 3;
    public const string LobbyName = "multiplayerLobby", BattleName = "deathmatch";
    // The game servers Steam lists (address, players, ping in ms, version); they all run on this machine.
    public static readonly (string ip, int players, int ping, string version)[] Servers =
        { ("127.0.0.2", 1, 10, "1.0"), ("127.0.0.3", 8, 20, "0.9"), ("127.0.0.1", 7, 30, "1.0"), ("127.0.0.4", 8, 200, "1.0") };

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
        Match m = JoinLobby(ship);
        DMTeamManager.DMTM.SmartRegisterCaptain(0, m.hostLobby, m.hostLobby.playerShip);
        if (secondIsCaptain)
            DMTeamManager.DMTM.SmartRegisterCaptain(1, m.secondLobby, m.secondLobby.playerShip);
        else
            DMTeamManager.DMTM.ServerJoinCrew(m.secondLobby, 0, 0);
        Launch(m, maxFrames);
        return m;
    }

    // The host and the second player in the lobby, in no crew yet: the host's lobby as the hangar's
    // "Play online" left it, or made here.
    public static Match JoinLobby(SaveData3 ship = null)
    {
        ship = ship ?? Prefabs.SmallShip();
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != LobbyName)
        {
            // What the hangar leaves: its chat, progress and the bottle with the ship; its input and events go with it.
            MenuScene.AddInput();
            if (!ChatManager.chatManager) MenuScene.Chat().SetActive(true);
            if (!QuestManager.qm) Quests();
            if (!localPlayer.localBottle) new GameObject("Bottle").AddComponent<localPlayer>().shipFile = ship;
            Engine.RunFrames(1);
            UnityEngine.SceneManagement.SceneManager.LoadScene(LobbyName);
        }
        DMManager.mainMenu.connect2IP(true);
        Match m = new Match { secondConnection = NetworkServer.AddRemoteConnection() };
        NetworkManager.singleton.OnServerAddPlayer(m.secondConnection, 0);
        Engine.RunFrames(1);
        m.hostLobby = lobbyPlayerManager.localLobbyPM;
        m.secondLobby = DMTeamManager.DMTM.lobbyPlayerManagers.First(l => l != m.hostLobby);
        // What the second player's client sends: its profile and ship.
        SendProfile(m, m.secondLobby, "Second", 2);
        m.secondLobby.playerShip = ship;
        return m;
    }

    // A client's profile (lobbyPlayerManager.SendProfile) for its lobby player, on the connection of m: its alias,
    // Steam id, no clan, squad mode, difficulty 2 and the cosmetics it wears.
    public static void SendProfile(Match m, lobbyPlayerManager to, string alias, ulong steamID, params int[] cosmetics)
    {
        Send(m, "CmdSetProfile", w =>
        {
            w.Write(alias);
            w.WritePackedUInt64(steamID);
            w.WritePackedUInt64(0);
            w.WritePackedUInt32(0);
            w.WritePackedUInt32(2);
            w.WritePackedUInt32((uint)cosmetics.Length);
            foreach (int c in cosmetics) w.WritePackedUInt32((uint)c);
        }, to);
    }

    // The host launches the match from the lobby; frames run until both players are loaded in.
    public static void Launch(Match m, int maxFrames = 3000)
    {
        DMManager.mainMenu.launchDM();
        Engine.RunUntil(() => playercontrol.localPC && FindPlayer(m) && SecondClient(m) && HostPicksSpawn(m, 0) && m.host.completelyLoadedIn && m.second.completelyLoadedIn, maxFrames);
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
        for (; m.secondRead < m.secondConnection.outbox.Count; m.secondRead++)
        {
            NetworkReader r = new NetworkReader(m.secondConnection.outbox[m.secondRead].bytes);
            r.ReadInt16();
            if (r.ReadInt16() != 2) continue;
            int rpc = (int)r.ReadPackedUInt32();
            if (rpc == Id("kRpcRpcGenericConfirmation") || rpc == Id("kRpcRpcRequestAirshipCompleteConfirmation"))
                Send(m, "CmdReconnectCheckIn");
            else if (rpc == Id("kRpcRpcAskForPreferedSpawn"))
                Send(m, "CmdRequestInitialSpawn", w => w.WritePackedUInt32(1));
        }
        return true;
    }

    // A command's or RPC's id, of the players' commands or their lobby players.
    static int Id(string k) => (int)(typeof(commands).GetField(k, Flags) ?? typeof(lobbyPlayerManager).GetField(k, Flags)).GetValue(null);
    const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;

    // A command from the second player's client, as its CallCmd writes it (the arguments by args),
    // arriving on its connection: for its commands, or another of its objects (to).
    public static void Send(Match m, string cmd, System.Action<NetworkWriter> args = null, NetworkBehaviour to = null)
    {
        NetworkWriter w = Command(to ?? m.second, Id("kCmd" + cmd));
        args?.Invoke(w);
        m.secondConnection.Receive(w.ToArray());
    }

    // The start of a command message for the object, up to its arguments.
    public static NetworkWriter Command(NetworkBehaviour to, int id)
    {
        NetworkWriter w = new NetworkWriter();
        w.Write((short)0);
        w.Write((short)5);
        w.WritePackedUInt32((uint)id);
        w.Write(to.GetComponent<NetworkIdentity>().netId);
        return w;
    }

    // What the server sent the second player's client: each RPC of that name, read up to its
    // arguments, with the object it is for.
    public static List<(GameObject to, NetworkReader args)> Sent(Match m, string rpc)
    {
        var sent = new List<(GameObject, NetworkReader)>();
        foreach (var message in m.secondConnection.outbox)
        {
            NetworkReader r = new NetworkReader(message.bytes);
            r.ReadInt16();
            if (r.ReadInt16() == 2 && (int)r.ReadPackedUInt32() == Id("kRpc" + rpc))
                sent.Add((NetworkServer.FindLocalObject(r.ReadNetworkId()), r));
        }
        return sent;
    }

    // The host's captain picks the spawn region once the HUD offers the choice: Select Spawn, then the region's Deploy.
    static bool HostPicksSpawn(Match m, int region)
    {
        if (UI_HUDManager.HUDCanvas.selectSpawnButton.activeSelf)
        {
            UI_HUDManager.HUDCanvas.selectSpawnButton.GetComponent<Button>().Click();
            UI_HUDManager.HUDCanvas.contractContainer.GetComponentsInChildren<RedeploySelector>()[region].button.Click();
        }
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
        lm.offlineScene = LobbyName;
        lm.spawnPrefabs.Add(Prefabs.ArmedCharge());
        net.AddComponent<MyHostMigrationManager>();
        net.SetActive(true);

        GameObject menuObj = new GameObject("Lobby Menu");
        menuObj.SetActive(false);
        DMManager dm = menuObj.AddComponent<DMManager>();
        dm.allUIObjects = new GameObject("Lobby UI");
        dm.allUIObjects.transform.SetParent(menuObj.transform);
        // Its buttons and the server's address field.
        TMP_InputField address = new GameObject("Address", typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        address.transform.SetParent(dm.allUIObjects.transform, false);
        address.onEndEdit.AddListener(dm.submitIP);
        UIButton(dm.allUIObjects, "Host").onClick.AddPersistentListener(dm, "connect2IP", true);
        UIButton(dm.allUIObjects, "Join").onClick.AddPersistentListener(dm, "connect2IP", false);
        UIButton(dm.allUIObjects, "Launch").onClick.AddPersistentListener(dm, "launchDM");
        UIButton(dm.allUIObjects, "Hangar").onClick.AddPersistentListener(dm, "toHangar");
        menuObj.SetActive(true);

        GameObject teams = new GameObject("Team Manager");
        teams.SetActive(false);
        DMTeamManager tm = teams.AddComponent<DMTeamManager>();
        tm.maps = new MapCollection { mapNames = new[] { Prefabs.Map } };
        tm.crewsPerTeam = 2;
        // The roster of the lobby's players, one block each, on the lobby's menu.
        tm.playerBlock = Prefabs.PlayerBlock();
        tm.playerList = new GameObject("Roster", typeof(RectTransform)).transform;
        tm.playerList.SetParent(dm.allUIObjects.transform, false);
        teams.SetActive(true);

        ServerBrowser sb = new GameObject("Server Browser").AddComponent<ServerBrowser>();
        foreach (var (ip, players, ping, version) in Servers)
            sb.steamServers.Add(new ServerBrowser.steamServer { ip = ip, version = version, server = new Steamworks.gameserveritem_t { m_nPlayers = players, m_nPing = ping } });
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
        gm.escortArtifact = new GameObject("Escort Artifact", typeof(CellTransform)).AddComponent<EscortArtifact>();
        gm.escortArtifact.gameObject.SetActive(false);
        gm.raceManager = new GameObject("Race Manager").AddComponent<RaceManager>();
        gm.raceManager.routes = new[] { RaceRoute() };
        // What the map's cells spawn: AI ships by the islands, the defences of its installation islands and their attackers,
        // the installations themselves and cargo ships on open water.
        gm.spawnEnemyAIOnIslands = gm.spawnIslandDefenses = gm.spawnIslandAttackers = gm.spawnInstallations = gm.spawnCargoShips = true;
        data.SetActive(true);

        GameObject server = new GameObject("Server Commands", typeof(NetworkIdentity), typeof(commands));
        server.tag = "network";

        Prefabs.BuildPrefabs();
        Hud();
        MenuScene.AddInput();
    }

    // A race route: checkpoints 150 m over the open water east of, beyond and north of the islands, cells (2, 0), (2, 2)
    // and (0, 2), moving with the world when it shifts to the player's cell (made after GMData, which builds the map first).
    static RaceManager.Route RaceRoute()
    {
        Transform route = new GameObject("Race Route", typeof(CellTransform)).transform;
        Vector2Int[] cells = { new Vector2Int(2, 0), new Vector2Int(2, 2), new Vector2Int(0, 2) };
        return new RaceManager.Route { checkpoints = cells.Select((c, i) =>
        {
            Transform t = new GameObject("Checkpoint " + i).transform;
            t.SetParent(route, false);
            t.localPosition = new Vector3(c.x * 1024f, 150f, c.y * 1024f);
            return t;
        }).ToArray() };
    }

    // The sandbox ("battle", build index 1), reached from the hangar: the battle's scene in sand mode (no lobby, so
    // GMData keeps mode 0), built on the map the hangar chose (PlayerPrefs "sandboxMap"), a host whose player
    // captains the garage's ship from the bottle, on its deck where the map's first region spawns ships.
    public static void Sandbox()
    {
        Battle();
        MapData map = Object.Instantiate(Resources.Load<GameObject>(Prefabs.SandboxMaps[PlayerPrefs.GetInt("sandboxMap")])).GetComponent<MapData>();
        map.BuildMap();
        ExpeditionMapData md = GMData.GMDataScript.md = map.GetComponent<ExpeditionMapData>();
        NetworkConnection host = NetworkServer.StartHost();
        commands server = Object.FindObjectsOfType<commands>().Single();
        NetworkServer.Spawn(server.gameObject);
        playercontrol pc = Object.Instantiate(Prefabs.Player()).GetComponent<playercontrol>();
        NetworkServer.AddPlayerForConnection(host, pc.gameObject);
        pc.hpModule.SetTeam(0, 0, true, false);
        GMData.GMDataScript.teamData[0].AddPlayerToTeam(pc.hpModule);
        Vector3 at = md.regionalSpawnLocations[0].redployLocations[0].GetGlobalPosition();
        pc.homeShip = pc.originalHomeShip = AirshipGenerator.AsyncFileToShip(localPlayer.localBottle.shipFile, at, Quaternion.identity, server,
            (int)AirshipGenerator.AirshipType.PlayerHome, 0).GetComponent<shipManager>();
        pc.SnapToPosition(at + Vector3.up * 2f, pc.homeShip.transform);
    }

    // The player's progress the menu keeps: the palette and its colour swaps; the quests and one explored-map
    // entry per cell of the map.
    public static void Quests()
    {
        GameObject go = new GameObject("Quest Manager");
        go.SetActive(false);
        QuestManager qm = go.AddComponent<QuestManager>();
        qm.resourceStockpile.resources = new int[5];
        MenuScene.Palette(qm);
        MenuScene.Quests(qm);
        go.SetActive(true);
    }

    static void Hud()
    {
        GameObject canvas = new GameObject("HUD", typeof(Canvas));
        canvas.SetActive(false);
        UI_HUDManager hud = canvas.AddComponent<UI_HUDManager>();
        hud.statePanels = System.Enum.GetNames(typeof(UI_HUDManager.HudState)).Select(n => Panel(canvas, n)).ToArray();
        hud.statePanels[(int)UI_HUDManager.HudState.hud].SetActive(true);
        Button selectSpawn = UIButton(canvas, "Select Spawn");
        selectSpawn.gameObject.SetActive(false);
        hud.selectSpawnButton = selectSpawn.gameObject;
        hud.reconnectOverlay = Panel(canvas, "Reconnect Overlay");
        hud.syncProgressText = Text(hud.reconnectOverlay, "Sync Progress");
        hud.popup = Panel(canvas, "Popup");
        hud.popupTitle = Text(hud.popup, "Title");
        hud.popupText = Text(hud.popup, "Text");
        hud.popupSubText = Text(hud.popup, "Sub Text");
        hud.ordersMenu = Panel(canvas, "Orders");
        Map(hud.statePanels[(int)UI_HUDManager.HudState.map]);
        hud.contractContainer = ContractMenu(hud.statePanels[(int)UI_HUDManager.HudState.contracts]);
        // Select Spawn puts itself away and opens the region choice on the contracts screen (a state the editor
        // cannot pass, so set by a listener).
        selectSpawn.onClick.AddPersistentListener(selectSpawn.gameObject, "SetActive", false);
        selectSpawn.onClick.AddPersistentListener(hud.contractContainer, "OpenForSpawnSelect");
        selectSpawn.onClick.AddListener(() => hud.huds = UI_HUDManager.HudState.contracts);
        Crosshair(canvas);
        MenuScene.Notifications(canvas.transform);
        canvas.SetActive(true);
    }

    // The crosshair (the note of what is looked at, tool tips, the dot, hit markers) and the controls
    // help that a station swaps while it is used.
    static void Crosshair(GameObject canvas)
    {
        GameObject go = Panel(canvas, "Crosshair");
        CrosshairManager ch = go.AddComponent<CrosshairManager>();
        ch.actText = Panel(go, "Note").AddComponent<UnityEngine.UI.Text>();
        ch.toolTip = Panel(go, "Tool Tip").AddComponent<UnityEngine.UI.Text>();
        ch.dot = Panel(go, "Dot");
        ch.hitMarker = Panel(go, "Hit Marker");
        ch.playerHitMarker = Panel(go, "Player Hit Marker");
        ch.bloom = Panel(go, "Bloom").transform;
        // The note, the tool tip and the dot are on show from the start; the hit markers wait for a hit.
        foreach (GameObject shown in new[] { ch.actText.gameObject, ch.toolTip.gameObject, ch.dot }) shown.SetActive(true);
        go.SetActive(true);
        Activatable.menus help = Panel(canvas, "Controls Help").AddComponent<Activatable.menus>();
        help.defaultControlsPilot = Panel(help.gameObject, "Pilot");
        help.defaultControlsMan = Panel(help.gameObject, "Crew");
        help.defaultControlsMan.SetActive(true);
        help.gameObject.SetActive(true);
    }

    // The map screen: an 800 px square in the middle of the screen showing what the map camera,
    // square and looking straight down, sees; the note under the cursor, the cell's name, owner and influence;
    // the buttons that clear the pings.
    static void Map(GameObject panel)
    {
        GameObject go = new GameObject("Map", typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(panel.transform, false);
        RectTransform rect = (RectTransform)go.transform;
        rect.sizeDelta = new Vector2(800f, 800f);
        rect.localPosition = new Vector3(960f, 540f, 0f);
        Camera cam = new GameObject("Map Camera", typeof(Camera)).GetComponent<Camera>();
        cam.orthographic = true;
        cam.aspect = 1f;
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        MapCasting map = go.AddComponent<MapCasting>();
        Engine.Set(map, "mapRect", rect);
        Engine.Set(map, "outputText", Text(go, "Hover Info"));
        Engine.Set(map, "locationName", Text(go, "Location"));
        Engine.Set(map, "locationInfo", Text(go, "Location Info"));
        Image flag = new GameObject("Owner Flag", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        flag.transform.SetParent(go.transform, false);
        Engine.Set(map, "ownerImage", flag);
        Engine.Set(map, "mapCamera", cam);
        // Its buttons that take the captain's and the crew's pings away.
        UIButton(go, "Clear Captain Ping").onClick.AddListener(map.RemoveCaptainMarker);
        UIButton(go, "Clear Crew Ping").onClick.AddListener(map.RemoveCrewMarker);
        go.SetActive(true);
    }

    // The outpost menu on the contracts screen: its row prototypes (a contract card whose select button
    // takes it, a region row), the service buttons and the header texts.
    static HUDContractSelector ContractMenu(GameObject screen)
    {
        GameObject menuObj = Panel(screen, "Outpost Menu");
        HUDContractSelector menu = menuObj.AddComponent<HUDContractSelector>();
        GameObject list = Panel(menuObj, "List");
        list.SetActive(true);
        Engine.Set(menu, "scrollRect", list.AddComponent<ScrollRect>());
        Engine.Set(menu, "headerText", Label(menuObj, "Header"));
        Engine.Set(menu, "explanationText", Label(menuObj, "Explanation"));

        ContractSelector card = Panel(list, "Contract").AddComponent<ContractSelector>();
        foreach (string field in new[] { "Name", "Difficulty", "Requirements", "Rewards", "Destination", "Description" })
            Engine.Set(card, "contract" + field, Label(card.gameObject, field));
        Button select = UIButton(card.gameObject, "Select");
        select.onClick.AddPersistentListener(card, "SelectContract");
        Engine.Set(card, "selectButton", select.gameObject);
        Engine.Set(menu, "contractDisplayProto", card.gameObject);

        RedeploySelector region = Panel(list, "Region").AddComponent<RedeploySelector>();
        region.button = UIButton(region.gameObject, "Deploy");
        region.regionNameText = Label(region.gameObject, "Name");
        region.regionThreatText = Label(region.gameObject, "Threat");
        region.regionAccommodationsText = Label(region.gameObject, "Accommodations");
        region.regionDescriptionText = Label(region.gameObject, "Description");
        Engine.Set(menu, "redployDisplayProto", region.gameObject);

        var services = new (string field, UnityEngine.Events.UnityAction click)[]
        {
            ("extractionButton", menu.ExtractHere), ("scrapRefillButton", menu.RefillScrapHere), ("repairButton", menu.RepairHere),
            ("toolRefillButton", menu.RefillToolsHere), ("extractCargoButton", menu.ExtractCargoHere), ("changeShipButton", menu.ChangeHangarShip),
            ("abandonShipButton", menu.AbandonShip), ("abandonContractsButton", menu.AbandonContracts), ("enemyIntelButton", menu.RequestEnemyIntel),
            ("refreshButton", menu.Refresh)
        };
        foreach (var s in services)
        {
            Button b = UIButton(menuObj, s.field.Replace("Button", ""));
            b.onClick.AddListener(s.click);
            Engine.Set(menu, s.field, b.gameObject);
        }
        Button close = UIButton(menuObj, "Close");
        close.onClick.AddListener(menu.CloseMenu);
        menuObj.SetActive(true);
        return menu;
    }

    static Text Label(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(Text));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<Text>();
    }

    static Button UIButton(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(Button));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<Button>();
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
