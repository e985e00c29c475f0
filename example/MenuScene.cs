using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The hangar's main-menu scene ("build", index 0) as the editor set it up: each object is made inactive, its
// fields are set, then its root is activated, so every Awake sees what a loaded scene would hold.
public static class MenuScene
{
	// The actions of the input asset in the order UniversalInput's slots expect them (its On<Action> callbacks).
	public const string InputActions = "Horizontal Vertical Lmb chat TeamChat Submit Rmb pickcube 1 2 3 4 cycle rotPart activate spect undoZ SendChat redoY " +
		"dismount reload shiftD shiftU shiftB shiftF shiftR shiftL tab ascDesc mouseX rightStickX mouseY rightStickY crouch cancel shipf shipr " +
		"shiptr shiptl shipa shipd shipBrake wheel uneq eq1 eq2 eq3 Ladder Place Delete SpawnEAI SpawnFCopy SpawnECopy SpawnShip SwapChan DropItem TertiaryAtk crewOrders zoomAdjust jump MousePosition";

	// The demo build's hangar holds a DemoManager as well.
	public static void Build(bool demo)
	{
		GameObject steam = Root("SteamManager"), demoRoot = Root("DemoManager");
		steam.AddComponent<SteamManager>();
		if (demo) demoRoot.AddComponent<DemoManager>();
		AddInput();

		// The progress menus sit under the quest manager, which outlives the scene.
		GameObject qmRoot = Root("QuestManager", true);
		var qm = qmRoot.AddComponent<QuestManager>();
		qm.researchMenu = Panel("Research", qmRoot.transform, false);
		qm.challengeMenu = Panel("Challenges", qmRoot.transform, false);
		qm.cosmeticMenu = Panel("Cosmetics", qmRoot.transform, false);
		qm.stockpileMenu = Panel("Stockpile", qmRoot.transform, false);
		qm.cargoHaulMenu = Panel("Cargo haul", qmRoot.transform, false);
		qm.tutorialMenu = Panel("Tutorials", qmRoot.transform, false);
		qm.questMenu = Panel("Quests", qmRoot.transform, false).transform;
		qm.challengePopupText = Label(Panel("Challenge popup", qmRoot.transform, false).transform, "");
		qm.resourceStockpile.resources = new int[5];
		Palette(qm);
		Quests(qm);
		foreach (var back in new[] { qm.researchMenu, qm.challengeMenu, qm.cosmeticMenu, qm.stockpileMenu, qm.tutorialMenu, qm.questMenu.gameObject })
			Button(back.transform, "Back", () => Object.FindObjectOfType<menu>().SetMenuMode((int)menu.MenuMode.splashMenu));
		// The screen switch leaves the tutorials panel to its own Back.
		qm.tutorialMenu.GetComponentInChildren<Button>(true).onClick.AddListener(() => qm.tutorialMenu.SetActive(false));

		var bpf = Prefabs.BuildPrefabs();

		// The hangar: the ship on display, its camera, the sandbox maps and the doors out.
		GameObject hangar = Root("Hangar", false);
		var fc = hangar.AddComponent<focus>();
		fc.ghostCube = Node("GhostCube", hangar.transform, false).AddComponent<focus.GhostCube>();
		fc.ghostCube.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		fc.invalidMaterial = new Material(Shader.Find("Standard")) { name = "Invalid" };
		fc.coveredByAutoHammerMaterial = new Material(Shader.Find("Standard")) { name = "Auto-hammered" };
		fc.mbm = Node("MultiBuild", hangar.transform, false).AddComponent<focus.MultiBuildManager>();
		var g = hangar.AddComponent<garage>();
		g.fc = fc;
		g.shipCamera = Node("ShipCamera", hangar.transform, false).AddComponent<Camera>();
		GameObject ship = Node("Ship", hangar.transform, false);
		int[] design = { Prefabs.Helm, Prefabs.Hull, Prefabs.Balloon, Prefabs.Pad };
		for (int i = 0; i < design.Length; i++)
		{
			var part = Object.Instantiate(bpf.prefabs[design[i]], new Vector3(0, i, 0), Quaternion.identity, ship.transform).GetComponent<cubeProps>();
			g.partsThatExist.Add(part);
		}
		var bottle = Engine.Prefab("localPlayer", typeof(localPlayer)).GetComponent<localPlayer>();
		g.battleMTB = Node("BattleDoor", hangar.transform, false).AddComponent<garage.MenuToBattle>();
		g.sandboxMTB = Node("SandboxDoor", hangar.transform, false).AddComponent<garage.MenuToBattle>();
		g.battleMTB.bottle = g.sandboxMTB.bottle = bottle;
		GameObject[] maps = Enumerable.Range(0, 3).Select(i => Node("Sandbox map " + i, hangar.transform, false)).ToArray();

		// The menu canvas and its screens.
		GameObject canvas = Root("Menu", true);
		var m = canvas.AddComponent<menu>();
		g.menus = m;
		m.mainScript = hangar;
		GameObject splash = Panel("Main menu", canvas.transform, true);
		Button(splash.transform, "Build", () => m.SetMenuMode((int)menu.MenuMode.building));
		Button(splash.transform, "Parts", () => m.SetMenuMode((int)menu.MenuMode.partsMenu));
		Button(splash.transform, "Play online", () => m.EnterServerBrowser(false));
		Button(splash.transform, "Expedition", () => m.EnterServerBrowser(true));
		foreach (var mode in new[] { menu.MenuMode.settings, menu.MenuMode.research, menu.MenuMode.challenges, menu.MenuMode.cosmetics, menu.MenuMode.quests, menu.MenuMode.stockpile, menu.MenuMode.tutorials })
			Button(splash.transform, mode.ToString(), () => m.SetMenuMode((int)mode));
		// The demo build's main menu opens its intro.
		if (demo) Button(splash.transform, "Demo intro", () => DemoManager.DMM.ShowIntro());
		GameObject welcome = Panel("Welcome", canvas.transform, false);
		Label(welcome.transform, "Welcome to the hangar!");
		Button(welcome.transform, "OK", () => welcome.SetActive(false));
		GameObject claimable = Panel("Claimable quests", canvas.transform, false);
		Label(claimable.transform, "A quest reward is ready to claim.");

		GameObject partMenus = Panel("Part menus", canvas.transform, false);
		GameObject partsMenu = Slider<partMenuManager>("Parts", partMenus.transform);
		var depot = partsMenu.AddComponent<cubeDepot>();
		depot.searchBar = Node("Search", partsMenu.transform).AddComponent<TMP_InputField>();
		depot.foldoutMenu = Panel("Categories", partsMenu.transform, true);
		GameObject clerical = Slider<optionsMenuManager>("Clerical buttons", partMenus.transform);
		Button(clerical.transform, "Challenges", m.ToggleChallengeMenu);
		Button(clerical.transform, "Cosmetics", m.ToggleCosmeticMenu);
		Button(clerical.transform, "Research", m.ToggleResearchMenu);
		Button(clerical.transform, "Main menu", () => m.SetMenuMode((int)menu.MenuMode.splashMenu));
		m.partsMenu = partsMenu;
		m.clericalButtons = clerical;
		m.tileSelector = Panel("Tile selector", partMenus.transform, false);
		m.undoSlider = Panel("Undo", partMenus.transform, true);
		g.saveTileSelector = Panel("Save tiles", partMenus.transform, false);
		GameObject buildHUD = Panel("Build HUD", canvas.transform, false);
		Label(buildHUD.transform, "Mass and cost on the chalkboard");
		g.chalkBoards = new TMP_Text[] { Node("Chalkboard", buildHUD.transform).AddComponent<TextMeshProUGUI>() };

		GameObject options = Panel("Settings", canvas.transform, false);
		m.settingsMenu = options.AddComponent<SettingsMenu>();
		var alias = Node("Alias", options.transform).AddComponent<TMP_InputField>();
		alias.onEndEdit.AddListener(m.setAlias);
		var mapChoice = Node("Sandbox map", options.transform).AddComponent<Dropdown>();
		mapChoice.onValueChanged.AddListener(m.SetSandboxMap);
		Button(options.transform, "Back", m.OpenLastMenu);
		m.demoMenu = Panel("Demo", canvas.transform, false);
		Label(m.demoMenu.transform, "Thanks for playing the demo!");
		Button(m.demoMenu.transform, "Close", m.CloseDemoIntro);

		Engine.Set(m, "splashMenus", splash);
		Engine.Set(m, "partMenus", partMenus);
		Engine.Set(m, "optionsMenu", options);
		Engine.Set(m, "buildHUD", buildHUD);
		Engine.Set(m, "foc", fc);
		Engine.Set(m, "sandboxMapDropDown", mapChoice);
		Engine.Set(m, "welcomeMessage", welcome);
		Engine.Set(m, "claimableQuestPopup", claimable);
		Engine.Set(m, "depot", depot);
		Engine.Set(m, "KeyBinders", new GameObject[0]); // the rebind script that answers CheckToApplySavedRebind is not in src/
		Engine.Set(m, "bottle", bottle.gameObject);
		Engine.Set(m, "sandboxMaps", maps);

		GameObject chatRoot = Chat();
		Notifications(null);

		foreach (var root in new[] { steam, demoRoot, qmRoot, hangar, canvas, chatRoot }) root.SetActive(true);
	}

	// The chat panel has a canvas of its own (with the interface sounds): it stays from scene to scene. Its root
	// is left inactive.
	public static GameObject Chat()
	{
		GameObject chatRoot = Root("Chat", true);
		((RectTransform)chatRoot.transform).sizeDelta = new Vector2(1920, 1080);
		GameObject panel = Node("Chat panel", chatRoot.transform);
		var chat = panel.AddComponent<ChatManager>();
		chat.canvas = chatRoot.AddComponent<Canvas>();
		chat.chatContainer = Node("Container", panel.transform);
		chat.lg = chat.chatContainer.AddComponent<VerticalLayoutGroup>();
		chat.messagesAnchor = (RectTransform)chat.chatContainer.transform;
		chat.chatRects = Enumerable.Range(0, 8).Select(i => (RectTransform)Node("Row " + i, chat.chatContainer.transform).transform).ToArray();
		chat.chatMessages = chat.chatRects.Select(r => r.gameObject.AddComponent<TextMeshProUGUI>()).ToArray();
		chat.ipf = Node("Input", chat.chatContainer.transform).AddComponent<TMP_InputField>();
		chat.ipf.onEndEdit.AddListener(chat.SendChatMessage);
		Engine.Set(chat, "chatTypeText", Node("Channel", chat.chatContainer.transform).AddComponent<TextMeshProUGUI>());
		Engine.Set(chat, "teamChatColorBlue", new Color(0.4f, 0.6f, 1f));
		Engine.Set(chat, "teamChatColorRed", new Color(1f, 0.4f, 0.4f));
		var sounds = Node("Interface sounds", chatRoot.transform, false).AddComponent<UIAudiomanager>();
		sounds.mouseover = sounds.takeParcel = sounds.gameObject.AddComponent<AudioSource>();
		return chatRoot;
	}

	// The ships' and avatars' colour palette and its colour swaps: cosmetic 4 paints palette place (8, 12) red.
	public static void Palette(QuestManager qm)
	{
		qm.shipColorPaletteBase = new Texture2D(4, 4);
		qm.colorSwapOptions = new[] { new QuestManager.ColorSwap { requiredCosmetic = (QuestManager.Cosmetic)4, palleteLocation = new Vector2Int(8, 12), newColor = Color.red } };
	}

	// The quests, the ones the game advances by index among them: 1 (objective 0) a captain's extraction, 8 (its third
	// objective) a cache claimed. The maps to explore, one per island in the map's order: its resources to discover
	// (stockpile indices), wood known from the start, dragon crystal not.
	public static void Quests(QuestManager qm)
	{
		qm.explorationProgress.mapsToExplore = Prefabs.Islands.Select(_ => new QuestManager.MapToExplore { resourcesToDiscover = new[] { 1, 2 }, resourceDiscorvered = new[] { true, false } }).ToArray();
		qm.quests = Enumerable.Range(0, 9).Select(i => new QuestManager.Quest { title = "Quest " + i, goals = new[] { 1 } }).ToArray();
		qm.quests[0].title = "First flight";
		qm.quests[1].title = "Extract as a captain";
		qm.quests[8] = new QuestManager.Quest { title = "Treasure hunter", goals = new[] { 1, 1, 1 } };
	}

	// The notification pop-ups (a text each, shown for 4 s) under the canvas given, or at the scene's root: five on show, five more waiting.
	public static NotificationCenter Notifications(Transform canvas)
	{
		GameObject popup = Engine.Prefab("Notification", typeof(RectTransform), typeof(NotificationPopup));
		popup.GetComponent<NotificationPopup>().text = Label(popup.transform, "");
		// Its animation shows it for 4 s; the end calls DoneDisplaying.
		var show = new AnimatorState { name = "Show", length = 4f };
		show.events.Add((4f, "DoneDisplaying"));
		popup.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { states = { show } };
		GameObject go = Panel("Notifications", canvas, false);
		var center = go.AddComponent<NotificationCenter>();
		Engine.Set(center, "popupPrefab", popup);
		Engine.Set(center, "popupParent", go.transform);
		Engine.Set(center, "maxQueuedNotifications", 5);
		go.SetActive(true);
		return center;
	}

	// The player's input, which each scene holds: the UI's event system, a PlayerInput with the game's action
	// asset and the UniversalInput that reads it.
	public static UniversalInput AddInput()
	{
		Root("EventSystem").AddComponent<EventSystem>().gameObject.SetActive(true);
		GameObject go = Root("Input");
		var actions = new InputActionAsset { name = "Controls" };
		InputActionMap map = actions.AddActionMap("Player");
		foreach (string a in InputActions.Split(' ')) map.AddAction(a);
		var pi = go.AddComponent<PlayerInput>();
		pi.actions = actions;
		pi.defaultActionMap = "Player";
		var ui = go.AddComponent<UniversalInput>();
		Engine.Set(ui, "pi", pi);
		go.SetActive(true);
		return ui;
	}

	/// <summary>The screens and texts on show, and the chat's lines, as the player would see them.</summary>
	public static string Shown()
	{
		var shown = new Component[] { Object.FindObjectOfType<menu>(), QuestManager.qm, DMManager.mainMenu, UI_HUDManager.HUDCanvas }.Where(r => r)
			.SelectMany(r => r.transform.Cast<Transform>()).Where(t => t.gameObject.activeInHierarchy)
			.Select(t => t.name + Describe(t));
		var chat = Object.FindObjectsOfType<ChatManager>().SelectMany(c => c.chatContainer.transform.Cast<Transform>().Where(t => c.chatRects.Contains(t)))
			.Select(t => t.GetComponent<TextMeshProUGUI>().text).Where(t => t != "");
		string overlay = SteamHost.storePagesOpened.Count > 0 ? "\nSteam overlay: the store page of app " + SteamHost.storePagesOpened.Last() : "";
		var net = UnityEngine.Networking.NetworkManager.singleton;
		if (net && net.isNetworkActive) overlay += "\nnetwork: " + (UnityEngine.Networking.NetworkServer.active ? "host" : "client of " + net.networkAddress);
		if (UI_HUDManager.HUDCanvas) overlay += "\nHUD: " + UI_HUDManager.HUDCanvas.huds;
		shipManager ship = playercontrol.localPC ? playercontrol.localPC.homeShip : null;
		if (ship) overlay += "\nship: " + ship.name + " in cell " + CellManager.cellManager.GetCellOfPosition(ship.transform.position) + ", " + ship.livingParts + " of " + ship.partCount + " parts alive";
		return "scene " + SceneManager.GetActiveScene().name + ": " + string.Join("; ", shown) + "\nchat: " + string.Join(" | ", chat) + overlay;
	}

	static string Describe(Transform panel)
	{
		var parts = panel.GetComponentsInChildren<Graphic>().Where(t => !t.transform.parent.GetComponent<Button>())
			.Select(t => t is Text x ? x.text : t is TMP_Text y ? y.text : "").Where(t => t != "").Select(t => "\"" + t.Replace("\n", ", ") + "\"")
			.Concat(panel.GetComponentsInChildren<Button>().Where(b => b.isActiveAndEnabled).Select(b => "[" + b.name + "]"));
		return parts.Any() ? " " + string.Join(" ", parts) : "";
	}

	static GameObject Root(string name, bool ui = false)
	{
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Node(string name, Transform parent, bool ui = true)
	{
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	static GameObject Panel(string name, Transform parent, bool active)
	{
		GameObject go = Node(name, parent);
		go.SetActive(active);
		return go;
	}

	static Text Label(Transform parent, string text)
	{
		var t = Node("Text", parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Button Button(Transform parent, string name, UnityAction onClick)
	{
		var b = Node(name, parent).AddComponent<Button>();
		b.onClick.AddListener(onClick);
		Label(b.transform, name);
		return b;
	}

	// A sliding panel with the off-screen places it measures in Awake.
	static GameObject Slider<T>(string name, Transform parent) where T : MonoBehaviour
	{
		GameObject go = Node(name, parent), left = Node(name + " left", parent), right = Node(name + " right", parent);
		go.transform.localPosition = new Vector3(100, 50, 0);
		left.transform.localPosition = new Vector3(-1000, 50, 0);
		right.transform.localPosition = new Vector3(1000, 50, 0);
		T panel = go.AddComponent<T>();
		Engine.Set(panel, "leftExtent", left);
		Engine.Set(panel, "rightExtent", right);
		return go;
	}
}
