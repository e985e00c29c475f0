using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The chat panel (J11 to J14) in the hangar the example builds and in the host match (MatchScene.Host).</summary>
public class ChatTests : EngineTest
{
	static ChatManager Chat => ChatManager.chatManager;

	/// <summary>The chat's rows as shown, top to bottom.</summary>
	public static TextMeshProUGUI[] Rows() => Chat.chatContainer.transform.Cast<Transform>().Where(t => Chat.chatRects.Contains(t))
		.Select(t => t.GetComponent<TextMeshProUGUI>()).Where(t => t.text != "").ToArray();

	public static string[] Lines(int last) => Rows().Select(r => r.text).TakeLast(last).ToArray();

	static void Press(string action)
	{
		var a = UniversalInput.currentInput.iam.FindAction(action);
		a.Press();
		Engine.RunFrames(1);
		a.Release();
	}

	/// <summary>The player opens the chat (chat or team chat key), cycles the channel, types the text and presses Enter.</summary>
	public static void Say(string text, string open = "chat", int swaps = 0)
	{
		Press(open);
		for (int i = 0; i < swaps; i++) Press("SwapChan");
		Chat.ipf.Type(text);
		Chat.ipf.Submit();
		Engine.RunFrames(2);
	}

	public static void LoadHangar()
	{
		Scenes.Register();
		SceneManager.LoadScene("build");
		Engine.RunFrames(3);
		Object.FindObjectOfType<menu>().SetMenuMode((int)menu.MenuMode.building); // the main menu keeps the chat key for itself
	}

	// What the second player's client sends when its player chats.
	static void SecondSays(MatchScene.Match m, string text, int team = -1)
	{
		NetworkWriter w = MatchScene.Command(m.second, (int)Engine.Get(m.second, "kCmdCmdSendChatMessage"));
		w.Write(text);
		w.Write(m.secondLobby.gameObject);
		w.WritePackedUInt32((uint)team);
		m.secondConnection.Receive(w.ToArray());
		Engine.RunFrames(2);
	}

	// The chat lines the server sent the second player's client from outbox entry `from` on: text and team.
	static List<(string, int)> SentToSecond(MatchScene.Match m, int from)
	{
		var ids = new[] { Engine.Get(m.hostLobby, "kRpcRpcSendChatMessage"), Engine.Get(m.host, "kRpcRpcSendChatMessage") };
		var lines = new List<(string, int)>();
		foreach (var (_, bytes) in m.secondConnection.outbox.Skip(from))
		{
			NetworkReader r = new NetworkReader(bytes);
			r.ReadInt16();
			if (r.ReadInt16() != 2 || !ids.Contains((int)r.ReadPackedUInt32())) continue;
			r.ReadNetworkId();
			string text = r.ReadString();
			r.ReadGameObject();
			lines.Add((text, (int)r.ReadPackedUInt32()));
		}
		return lines;
	}

	// J11: lines fill the rows in order (the oldest go), with their colour and style; the hangar has global chat only,
	// with the panel on the right; a panel may borrow the chat and give it back.
	[Fact]
	public void LinesFillTheRowsInOrderAndTheHangarKeepsGlobalChatOnTheRight()
	{
		LoadHangar();
		for (int i = 1; i <= 10; i++)
			Chat.AddMessage("line " + i, null, i % 2 == 0 ? Color.red : null, i == 10 ? FontStyles.Italic : FontStyles.Normal);
		Engine.RunFrames(1);

		TextMeshProUGUI[] rows = Rows();
		Assert.Equal(Enumerable.Range(3, 8).Select(i => "line " + i), rows.Select(r => r.text));
		Assert.Equal((Color.white, Color.red, FontStyles.Italic), (rows[0].color, rows[7].color, rows[7].fontStyle));
		TMP_Text channel = (TMP_Text)Engine.Get(Chat, "chatTypeText");
		foreach (int mode in new[] { 0, 2, 3 })
		{
			Chat.SetMode(mode);
			Assert.Equal("[Global]:", channel.text);
		}
		var panel = (RectTransform)Chat.transform;
		Assert.Equal(1920 - 12 - panel.sizeDelta.x, panel.anchoredPosition.x);
		Assert.All(Chat.chatMessages, r => Assert.Equal(TextAlignmentOptions.MidlineRight, r.alignment));

		Transform home = Chat.chatContainer.transform.parent;
		RectTransform shop = new GameObject("Shop", typeof(RectTransform)).GetComponent<RectTransform>(), map = new GameObject("Map", typeof(RectTransform)).GetComponent<RectTransform>();
		shop.sizeDelta = new Vector2(400, 300);
		Chat.KidnapChat(shop);
		Chat.KidnapChat(map);
		Chat.ReturnChat(map);
		Assert.Equal((shop, new Vector2(400, 300)), (Chat.chatContainer.transform.parent, ((RectTransform)Chat.chatContainer.transform).sizeDelta));
		Chat.ReturnChat(shop);
		Assert.Same(home, Chat.chatContainer.transform.parent);

		// While stealing is stopped a request waits for the next scene, which sets the side to the left.
		Object.DontDestroyOnLoad(shop.gameObject);
		Chat.stopTheSteal = true;
		Chat.KidnapChat(shop);
		Assert.Same(home, Chat.chatContainer.transform.parent);
		garage.garageObj.sandboxMTB.EnterBattle("battle"); // the sandbox, as the hangar leaves for it
		Engine.RunFrames(1);
		Assert.Same(shop, Chat.chatContainer.transform.parent);
		Assert.Equal(12, panel.anchoredPosition.x);
		Assert.Empty(Engine.Exceptions);
	}

	// J12: in the match a line typed and sent reaches every player through the server and shows as "alias: text";
	// team lines go to allies in the team colour, nearby lines to players close by; an empty line sends nothing.
	// Chat in battle fades out and comes back with the next line.
	[Fact]
	public void MatchChatReachesEveryPlayerAsAliasAndText()
	{
		MatchScene.Register();
		MatchScene.Match m = MatchScene.Host();
		int sent = m.secondConnection.outbox.Count;

		Say("hello all", swaps: 3); // global, ally, nearby, match
		Assert.Equal("[Match]:", ((TMP_Text)Engine.Get(Chat, "chatTypeText")).text);
		Say("");
		Say("crew only", "TeamChat");
		Say("close by", swaps: 1);
		SecondSays(m, "hi back");
		SecondSays(m, "aye", 0);

		Assert.Equal(new[] { "Player: hello all", "Player: crew only", "[Nearby]Player: close by", "Second: hi back", "Second: aye" }, Lines(5));
		Color blue = (Color)Engine.Get(Chat, "teamChatColorBlue");
		Assert.Equal(new[] { Color.white, blue, Color.white, Color.white, blue }, Rows().TakeLast(5).Select(r => r.color));
		Assert.Equal(new[] { ("hello all", -1), ("crew only", 0), ("close by", -2), ("hi back", -1), ("aye", 0) }, SentToSecond(m, sent));

		Assert.True(Engine.RunUntil(() => !Chat.chatContainer.activeSelf, 1000));
		SecondSays(m, "still there?");
		Assert.True(Chat.chatContainer.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	// J13: local commands run in the player's own game; the rest go to the server, which runs them only for its
	// admin (the host) or a moderator, and logs a player's "cheating" report.
	[Fact]
	public void SlashCommandsRunLocallyOrOnTheServerForAnAdminOnly()
	{
		MatchScene.Register();
		MatchScene.Match m = MatchScene.Host();

		Say("/roll 42", swaps: 3);
		Say("/roll x"); // not a number: nothing rolled
		Assert.Equal("13 2 2 10 3 5 14 10 3 15 ", Lines(1)[0]);

		Say("/banpart 7");
		SecondSays(m, "/banpart 8");
		SecondSays(m, "/cheating aimbot");
		Assert.Equal(new[] { 7 }, DMTeamManager.DMTM.serverInfo.bannedParts);
		Assert.Contains("Second 2 is cheating aimbot", Engine.Logs);
		DMTeamManager.DMTM.serverInfo.steamModerators = new ulong[] { 2 };
		DMTeamManager.DMTM.UpdateServerInfo();
		SecondSays(m, "/banpart 8");
		Assert.Equal(new[] { 7, 8 }, DMTeamManager.DMTM.serverInfo.bannedParts);

		Say("/tp 3 4"); // the admin's ship goes to cell 3 4
		Vector3 at = m.host.pc.originalHomeShip.transform.position;
		Assert.Equal((3072, 4096), (Mathf.RoundToInt(at.x), Mathf.RoundToInt(at.z)));
		Say("/ban sec");
		Assert.Equal(new ulong[] { 2 }, DMTeamManager.DMTM.serverInfo.steamBans);
		Assert.False(m.second);
		Assert.DoesNotContain(Rows(), r => r.text.Contains('/'));
		Assert.Empty(Engine.Exceptions);
	}

	// J13 in the hangar, and the mend of /getstatfloat: the global stats read as the int and the float they are.
	[Fact]
	public void HangarCommandsReadTheGlobalStatsAsIntAndFloat()
	{
		SteamUserStats.SetStat("ExpExtract", 3);
		SteamUserStats.SetStat("ExpLength", 12.5f);
		SteamUserStats.StoreStats();
		LoadHangar();

		Say("/getstatint ExpExtract");
		Say("/getstatfloat ExpLength");
		Say("/getstatfloat ExpExtract"); // an int stat read as a float is not found
		Assert.Equal(new[] { "3", "12.5", "0" }, Engine.Logs.TakeLast(3));
	}

	// J65: "/sandbox" in the hangar loads the sandbox on the map chosen there (1, the dusk light), in sand mode, the
	// player captaining the garage's ship; its commands set the time of day, fill the hold and spawn the AI's ship
	// by name. A name not known is answered; a command without its argument throws in the game's own parse.
	[Fact]
	public void TheSandboxTakesTheGaragesShipAndRunsItsCommands()
	{
		PlayerPrefs.SetInt("sandboxMap", 1);
		LoadHangar();
		Say("/sandbox");
		playercontrol pc = playercontrol.localPC;
		Assert.True(Engine.RunUntil(() => pc.homeShip.IsDone(), 100));
		Assert.Equal(("battle", 0, new Color(1f, 0.5f, 0.3f)), (SceneManager.GetActiveScene().name, GMData.GMDataScript.GameMode, GMData.GMDataScript.mainLight.color));
		Assert.Equal(new[] { Prefabs.Helm, Prefabs.Hull, Prefabs.Balloon, Prefabs.Pad }, pc.homeShip.sProps.parts.Select(p => p.buildGO.GetComponent<cubeProps>().objID));
		Assert.Same(pc.homeShip.transform, pc.activePlatform);
		DMTeamManager.DMTM = null; // no lobby was joined (an earlier test's may linger)
		pc.cmds.RpcMakeCaptain(true);
		Assert.True(pc.hpModule.isCaptain);

		Say("/tod 0.5");
		Say("/cargo 1");
		int ships = GMData.GMDataScript.allAirships.Count;
		Say("/spawn Skiff");
		Say("/spawn Nobody");
		Say("/tod");
		Assert.Equal(0.5f, GMData.GMDataScript.GetTimeOfDay(), 2);
		Assert.Equal(2, Object.FindObjectsOfType<CargoParcel>().Length); // the pad's two slots
		Assert.Equal(ships + 1, GMData.GMDataScript.allAirships.Count);
		Assert.Equal("No ship named Nobody", Lines(1)[0]);
		Assert.IsType<System.IndexOutOfRangeException>(Engine.Exceptions.Single());
	}

	// J14: muting a player who spoke drops their lines and saves the list, which the next start reads back;
	// unmuting takes them off it.
	[Fact]
	public void MutedPlayersLinesAreDroppedAndTheListIsKept()
	{
		MatchScene.Register();
		MatchScene.Match m = MatchScene.Host();
		SecondSays(m, "hi");
		Say("/mute nobody", swaps: 3);
		Say("/mute sec");
		Say("/mute sec");
		SecondSays(m, "can you hear me");
		Assert.Equal(new[] { "Second: hi", "Could not find player by that name.", "Chat muted player: Second", "Second is already muted." }, Lines(4));
		string file = Path.Combine(Application.persistentDataPath, "MutedUsers.mutelist");
		Assert.Equal(new ulong[] { 2 }, JsonUtility.FromJson<PlayerList>(File.ReadAllText(file)).users.Select(u => u.steamID));

		Engine.Reset();
		LoadHangar();
		Assert.Equal(new ulong[] { 2 }, Chat.mutedIDs);
		Say("/unmute sec");
		Say("/unmute sec");
		Assert.Equal(new[] { "Unmuted player: Second", "Could not find player by that name." }, Lines(2));
		Assert.Empty(Chat.mutedIDs);
		Assert.Empty(JsonUtility.FromJson<PlayerList>(File.ReadAllText(file)).users);
	}
}
