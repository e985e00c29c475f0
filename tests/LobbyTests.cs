using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Steam lobbies (J15) from the hangar's chat, joining a match (J16) and host migration.</summary>
public class LobbyTests : EngineTest
{
    static readonly CSteamID ada = new CSteamID(7);

    // A lobby of Ada's with this many members.
    static CSteamID Lobby(ELobbyType type, int members)
    {
        SteamHost.AddFriend(ada, "Ada");
        CSteamID lobby = SteamHost.AddLobby(ada, type, 250);
        for (int i = 1; i < members; i++) SteamHost.AddLobbyMember(lobby, new CSteamID(100 + (ulong)i));
        return lobby;
    }

    // What another member's game sends to the chat lobby: the line as BinaryFormatter writes a string.
    static byte[] Line(string text)
    {
        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, text);
        return stream.ToArray();
    }

    // J15: the hangar's chat opens the player's friends-only game lobby, then joins the first chat lobby with room
    // (under 240 members) or, when all are full, creates an invisible one.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheChatOpensAGameLobbyAndJoinsAChatLobbyWithRoom(bool room)
    {
        Lobby(ELobbyType.k_ELobbyTypeInvisible, 240);
        CSteamID open = Lobby(ELobbyType.k_ELobbyTypePublic, room ? 239 : 240);
        ChatTests.LoadHangar();

        ChatManager chat = ChatManager.chatManager;
        SteamHost.Lobby game = SteamHost.lobbies[chat.gameLobbyID], global = SteamHost.lobbies[(CSteamID)Engine.Get(chat, "chatLobbyID")];
        Assert.Equal((ELobbyType.k_ELobbyTypeFriendsOnly, "build", true), (game.type, game.data["gm"], game.joinable));
        Assert.Equal(room ? open : global.id, global.id);
        Assert.Equal(room ? ELobbyType.k_ELobbyTypePublic : ELobbyType.k_ELobbyTypeInvisible, global.type);
        Assert.Contains(SteamHost.localUser, global.members);
        Assert.Equal(new[] { "Found 2 chat lobbies", room ? "Joining chat lobby..." : "Creating chat lobby...", "Lobby of " + global.members.Count + " entered!" },
            ChatTests.Lines(room ? 3 : 4).Where(l => l != "Lobby created!"));
    }

    // J15, J14: global chat goes through the chat lobby to every member, the player's own line too; a muted
    // member's lines are dropped. Going, the chat leaves both lobbies.
    [Fact]
    public void GlobalChatGoesThroughTheSteamLobbyAndMutedMembersAreDropped()
    {
        CSteamID lobby = Lobby(ELobbyType.k_ELobbyTypePublic, 3);
        ChatTests.LoadHangar();
        ChatTests.Say("hi all");
        SteamHost.ReceiveLobbyChat(lobby, ada, Line("Ada: hello"));
        Engine.RunFrames(2);
        ChatTests.Say("/mute ada");
        SteamHost.ReceiveLobbyChat(lobby, ada, Line("Ada: still there?"));
        Engine.RunFrames(2);

        Assert.Equal(new[] { "[Global]Player: hi all", "[Global]Ada: hello", "Chat muted player: Ada" }, ChatTests.Lines(3));
        CSteamID game = ChatManager.chatManager.gameLobbyID;
        Object.Destroy(ChatManager.chatManager.transform.root.gameObject);
        Engine.RunFrames(1);
        Assert.False(SteamHost.lobbies.ContainsKey(game));
        Assert.Equal(3, SteamHost.lobbies[lobby].members.Count);
        Assert.Empty(Engine.Exceptions);
    }

    // J15: a friend's join request: a lobby in battle without a game server yet, or with its server cleared, is
    // not joined, nor one in the hangar (which gets a P2P hello); a lobby in battle with its server takes the player
    // from the hangar to the lobby scene and that server.
    [Fact]
    public void AFriendsJoinRequestTakesThePlayerFromTheHangarToTheirGame()
    {
        CSteamID lobby = Lobby(ELobbyType.k_ELobbyTypeFriendsOnly, 4);
        SteamHost.Lobby theirs = SteamHost.lobbies[lobby];
        theirs.data["gm"] = "battle";
        ChatTests.LoadHangar();

        void Request(int frames)
        {
            SteamHost.RequestJoin(ada, lobby);
            Engine.RunFrames(frames);
        }
        Request(3);
        theirs.hasGameServer = true; // cleared: address 0
        Request(3);
        theirs.data["gm"] = "build";
        Request(3);
        Assert.Equal(new[] { "Friend is not in hangar Ada", "Player is not in a joinable lobby.", "Connecting to: Ada", "Send attempt: True" }, ChatTests.Lines(4));
        Assert.Equal((ada, 8), (SteamHost.p2pSent.Single().remote, SteamHost.p2pSent.Single().data.Length));

        theirs.data["gm"] = "battle";
        theirs.serverIP = 0x7F000001;
        Request(8);
        Assert.Equal(MatchScene.LobbyName, SceneManager.GetActiveScene().name);
        Assert.Equal("Joining game...", ChatTests.Lines(1)[0]);
        Assert.True(NetworkClient.active && !NetworkServer.active);
        Assert.Equal("127.0.0.1", NetworkManager.singleton.networkAddress);
        Assert.True(File.Exists(garage.SaveFolder + "autosave.ship"));
        Assert.Empty(Engine.Exceptions);
    }

    // J16: "Expedition" carries the bottle's join flag into the lobby, where the player joins the listed server
    // of this version with the best players-to-ping score (MatchScene.Servers: not the lowest ping, nor the old
    // version's); "Play online" only opens the lobby.
    [Theory]
    [InlineData("Expedition", true)]
    [InlineData("Play online", false)]
    public void ExpeditionJoinsTheBestServerOfTheList(string button, bool joins)
    {
        ChatTests.LoadHangar();
        Object.FindObjectOfType<menu>().SetMenuMode((int)menu.MenuMode.splashMenu);
        Object.FindObjectsOfType<UnityEngine.UI.Button>().First(b => b.name == button).Click();
        Engine.RunFrames(3);

        Assert.Equal(MatchScene.LobbyName, SceneManager.GetActiveScene().name);
        Assert.Equal(joins, NetworkClient.active);
        Assert.Equal(joins ? "127.0.0.1" : "", DMManager.mainMenu.IPTarget);
        Assert.Empty(Engine.Exceptions);
    }

    // J16, J13: a client in the battle whose host goes takes the match over as the new host, its lobby player the
    // host's; one that turned rehosting off ("/nohost"), or that typed "/disconnect", leaves for the offline scene, the
    // lobby, with its menu on show, whose Hangar button still reaches the hangar.
    [Theory]
    [InlineData("")]
    [InlineData("/nohost")]
    [InlineData("/disconnect")]
    public void LosingTheHostMakesThisClientTheNewHost(string line)
    {
        ChatTests.LoadHangar();
        Object.FindObjectOfType<menu>().SetMenuMode((int)menu.MenuMode.splashMenu);
        Object.FindObjectsOfType<UnityEngine.UI.Button>().First(b => b.name == "Expedition").Click();
        Engine.RunFrames(3);
        // What the host sends the client: its lobby player, then the battle.
        GameObject player = Object.Instantiate(((lobbyOverrides)NetworkManager.singleton).lobbyPlayerPrefab.gameObject);
        ClientScene.Spawn(player, 5, isLocalPlayer: true, hasAuthority: true);
        Engine.RunFrames(1);
        SceneManager.LoadScene(MatchScene.BattleName);
        Engine.RunFrames(2);
        if (line != "") ChatTests.Say(line);

        NetworkClient.LoseHost();
        Engine.RunFrames(1);
        bool stays = line == "";
        Assert.Equal(stays, NetworkServer.active);
        Assert.Equal(stays, NetworkClient.active);
        Assert.Equal(stays, (bool)player);
        if (stays)
        {
            Assert.Equal("True", Engine.Logs[^1]);
            Assert.Same(player, NetworkServer.FindLocalObject(new NetworkInstanceId(5)));
            Assert.True(player.GetComponent<NetworkIdentity>().isServer && player.GetComponent<NetworkIdentity>().isLocalPlayer);
        }
        else
        {
            Assert.StartsWith("scene multiplayerLobby: Lobby UI [Host] [Join] [Launch] [Hangar]\n", MenuScene.Shown());
            Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(b => b.name == "Hangar").Click();
            Assert.Equal("build", SceneManager.GetActiveScene().name);
        }
        Assert.Empty(Engine.Exceptions);
    }
}
