using System.IO;
using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The hangar's main menu as the example builds it (scene "build").</summary>
public class MenuTests : EngineTest
{
	static menu Load(bool demo = false)
	{
		Scenes.Register(demo);
		SceneManager.LoadScene("build");
		Engine.RunFrames(2);
		return Object.FindObjectOfType<menu>();
	}

	static void Reload()
	{
		SceneManager.LoadScene("build");
		Engine.RunFrames(2);
	}

	static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name && !t.GetComponent<Button>());

	static void Click(string name)
	{
		Object.FindObjectsOfType<Button>().First(b => b.name == name).Click();
		Engine.RunFrames(1);
	}

	static readonly string[] screens = { "Main menu", "Part menus", "Build HUD", "Settings", "Research", "Challenges", "Cosmetics", "Quests", "Stockpile", "Tutorials" };
	static string[] Screens() => screens.Where(Shown).ToArray();

	[Theory]
	[InlineData("Ada", "Ada")]
	[InlineData("Example Studio", "Bronze Johnson")]
	[InlineData(null, "")]
	public void StartShowsTheMainMenuWithTheSavedMapAndTheSteamAlias(string persona, string alias)
	{
		SteamHost.steamRunning = persona != null;
		SteamHost.personaName = persona;
		PlayerPrefs.SetInt("sandboxMap", 2);
		Load();

		Assert.Equal(new[] { "Main menu" }, Screens());
		Assert.True(Shown("Welcome") && Shown("Sandbox map 2") && !Shown("Sandbox map 0"));
		Assert.Equal(alias, PlayerPrefs.GetString("playerAlias"));
		Assert.Equal(persona == null, Engine.Logs.Contains("non steam start"));
		Assert.Contains("Main menu [Build] [Parts] [Play online]", MenuScene.Shown());
	}

	[Fact]
	public void EachModeShowsItsPanelsAndAReloadReturnsToTheLast()
	{
		menu m = Load();
		var expected = new (menu.MenuMode mode, string[] shown, bool cursor)[]
		{
			(menu.MenuMode.building, new[] { "Part menus", "Build HUD" }, false),
			(menu.MenuMode.partsMenu, new[] { "Part menus" }, true),
			(menu.MenuMode.verifying, new string[0], false),
			(menu.MenuMode.settings, new[] { "Settings" }, true),
			(menu.MenuMode.stockpile, new[] { "Stockpile" }, true),
			(menu.MenuMode.splashMenu, new[] { "Main menu" }, true),
			(menu.MenuMode.research, new[] { "Research" }, true),
		};
		foreach (var (mode, shown, cursor) in expected)
		{
			m.SetMenuMode((int)mode);
			Assert.Equal(shown, Screens());
			Assert.Equal(cursor, Cursor.visible);
			Assert.Equal(mode != menu.MenuMode.building, focus.menuTog);
		}

		QuestManager qm = QuestManager.qm;
		Reload();
		Assert.Same(qm, QuestManager.qm);
		Assert.Equal(new[] { "Research" }, Screens());
		Click("Back");
		Click("settings");
		Click("Back"); // the settings' Back opens the last mode
		Assert.Equal(new[] { "Main menu" }, Screens());
		Click("tutorials");
		Click("Back"); // the tutorials panel, which the modes leave on, goes with its Back
		Assert.Equal(new[] { "Main menu" }, Screens());
		Click("settings");
		Cursor.visible = false;
		Reload(); // the saved mode is the default one
		Assert.Equal(new[] { "Settings" }, Screens());
		Assert.True(Cursor.visible);
		Click("Back");
		Assert.Equal(new[] { "Main menu" }, Screens());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SettingsAreKeptAndThePartsPanelTogglesOneProgressMenu()
	{
		Load();
		Click("settings");
		var field = Object.FindObjectsOfType<TMP_InputField>().First(f => f.name == "Alias");
		field.Select();
		field.Type("Skipper");
		field.Submit();
		var maps = Object.FindObjectOfType<Dropdown>();
		maps.value = 1;
		Assert.Equal(("Skipper", 1), (PlayerPrefs.GetString("playerAlias"), PlayerPrefs.GetInt("sandboxMap")));
		Assert.True(Shown("Sandbox map 1") && !Shown("Sandbox map 0"));
		maps.value = 7; // no such map: all are hidden
		Assert.False(Shown("Sandbox map 1"));

		// The chat's /sandboxmap picks the map the menu shows after a reload.
		ChatManager.chatManager.ipf.Select();
		ChatManager.chatManager.ipf.Type("/sandboxmap 2");
		ChatManager.chatManager.ipf.Submit();
		Reload();
		Assert.True(Shown("Sandbox map 2") && !Shown("Sandbox map 1"));

		Click("Back"); // the reload reopened the settings
		Click("Parts");
		Click("Research");
		Click("Challenges");
		Assert.Equal(new[] { "Part menus", "Challenges" }, Screens());
		Click("Challenges");
		Assert.Equal(new[] { "Part menus" }, Screens());
		Assert.Empty(Engine.Exceptions);
	}

	// J1, J2, J24: from the hangar through the lobby's menu and chat commands into the match, the saved ship spawned
	// in the region picked.
	[Fact]
	public void GoingOnlineTakesTheSavedShipThroughTheLobbyIntoTheRegionPicked()
	{
		Load();
		garage.garageObj.saveName = "Skylark";
		Click("Play online");

		Assert.Equal("multiplayerLobby", SceneManager.GetActiveScene().name);
		Assert.Equal("Skylark", PlayerPrefs.GetString("lastShip"));
		var ship = JsonUtility.FromJson<SaveData3>(File.ReadAllText(garage.SaveFolder + "autosave.ship"));
		Assert.Equal(new[] { Prefabs.Helm, Prefabs.Hull, Prefabs.Balloon, Prefabs.Pad }, ship.objID);
		Assert.True(File.Exists(garage.SaveFolder + "autosave.png") && localPlayer.localBottle && !localPlayer.localBottle.instantSiege);
		Assert.Contains("Autosave ship updated!", MenuScene.Shown());
		Assert.Contains("Lobby UI [Host] [Join] [Launch] [Hangar]", MenuScene.Shown());

		Click("Host");
		ChatTests.Say("/captain Player 0");
		ChatTests.Say("/start");
		Assert.True(Engine.RunUntil(() => UI_HUDManager.HUDCanvas && UI_HUDManager.HUDCanvas.selectSpawnButton.activeSelf, 1000));
		Click("Select Spawn");
		Assert.Contains("HUD: contracts", MenuScene.Shown());
		UI_HUDManager.HUDCanvas.contractContainer.GetComponentsInChildren<RedeploySelector>()[1].button.Click();
		Assert.True(Engine.RunUntil(() => playercontrol.localPC.homeShip && playercontrol.localPC.homeShip.IsDone(), 1000));
		Assert.EndsWith("HUD: hud\nship: ShipBase(Clone) in cell (0, 3), 4 of 4 parts alive", MenuScene.Shown());
		Assert.Empty(Engine.Exceptions);
	}

	// J1, J2: hangar, lobby, hangar, lobby, hangar: each hangar's duplicate chat goes in its Awake and is never started,
	// so no scene change reaches a destroyed chat. The second time the player hosts: the Hangar button stops the host,
	// which loads the offline scene (the lobby), and still ends in the hangar.
	[Fact]
	public void HangarAndLobbyComeAndGoTwiceWithoutAnError()
	{
		Load();
		for (int i = 0; i < 2; i++)
		{
			Click("Play online");
			if (i == 1) Click("Host");
			Click("Hangar");
			Engine.RunFrames(1);
		}
		Assert.Equal("build", SceneManager.GetActiveScene().name);
		Assert.Single(Object.FindObjectsOfType<ChatManager>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDemoKeepsOneManagerShowsItsIntroAndSendsOnlinePlayToTheStore()
	{
		Load(demo: true);
		DemoManager first = DemoManager.DMM;
		Click("Demo intro");
		Assert.True(Shown("Demo") && focus.menuTog);
		Click("Close");
		Assert.False(Shown("Demo") || focus.menuTog);

		Click("Play online");
		Assert.Equal(new uint[] { 0 }, SteamHost.storePagesOpened);
		Assert.Equal("build", SceneManager.GetActiveScene().name);
		Assert.False(Directory.Exists(garage.SaveFolder));

		Reload();
		Assert.Same(first, Object.FindObjectsOfType<DemoManager>().Single());
		Assert.Equal(2, Engine.Logs.Count(l => l == "demo manager started"));
		Assert.Empty(Engine.Exceptions);
	}
}
