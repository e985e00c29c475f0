using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class MatchTests : EngineTest
{
    // The host match the job tests build on (J17): from the lobby into the battle, each player's
    // commands gets its private channel (seen by its connection only) and its auxiliary one (its
    // connection's to command), the captain's ship is built and registered; a player who leaves
    // takes both channels along.
    [Fact]
    public void HostMatchJoinsBothPlayersWithTheirChannelsAndTheCaptainsShip()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();

        Assert.Empty(Engine.Exceptions);
        Assert.Same(m.host.pc, playercontrol.localPC);
        Assert.True(commands.cmds.CompareTag("network"));
        foreach (commands p in new[] { m.host, m.second })
        {
            Assert.True(p.completelyLoadedIn);
            Assert.Same(p.pc, p.onlyThisUser.pc);
            Assert.Equal(new[] { p.connectionToClient }, p.onlyThisUser.GetComponent<NetworkIdentity>().observers);
            Assert.True(p.auxiliaryCommands.auxiliary);
            Assert.Same(p.connectionToClient, p.auxiliaryCommands.GetComponent<NetworkIdentity>().clientAuthorityOwner);
            Assert.Equal(0, p.pc.hpModule.team);
            Assert.Contains(p.pc.hpModule, GMData.GMDataScript.teamData[0].livingPlayers);
        }
        Assert.Same(m.hostLobby, m.host.lpm);
        Assert.True(m.host.pc.hpModule.isCaptain);
        Assert.Equal("Second", m.second.pc.hpModule.alias);

        shipManager ship = m.HostShip;
        SaveData3 design = Prefabs.SmallShip();
        Assert.True(ship.IsDone());
        Assert.Same(ship, m.second.pc.homeShip);
        Assert.Same(ship, GMData.GMDataScript.teamData[0].flagShip);
        Assert.Equal(new[] { ship }, GMData.GMDataScript.allAirships.Where(s => s.team == 0)); // and the AI's: defenders, a cargo ship
        Assert.Contains(ship, CellManager.cellManager.GetCellData(ship.currentCell).shipsInCell);
        Assert.Equal(design.objID.Length, ship.livingParts);
        Assert.Equal(buildPrefabs.bpf.GetMassFromSave(design), ship.rb.mass, 3);
        Assert.Equal(24, ship.totalLift);

        // The private channel answers its own player only: "/bounce" comes back to the host's chat,
        // the second's to its client alone.
        ChatManager.chatManager.ParseLocalCommand("bounce");
        MatchScene.Send(m, "CmdBounceTest");
        Engine.RunFrames(1);
        Assert.Single(ChatManager.chatManager.chatMessages, t => t.text == "Bounce");
        Assert.Equal(m.second.onlyThisUser.gameObject, MatchScene.Sent(m, "RpcBounceTest").Single().to);

        commands solo = m.second.onlyThisUser, aux = m.second.auxiliaryCommands;
        m.secondConnection.Disconnect();
        Engine.RunFrames(1);
        Assert.False(m.second);
        Assert.False(solo);
        Assert.False(aux);
        Assert.True(m.host.onlyThisUser && m.host.auxiliaryCommands);
    }

    // J18: each player's private channel brings it up to date from its lobby player: the overlay, the
    // check-in, the ships, the players, the cells, then its place on the captain's ship and "Sync
    // complete!" (the host's in its chat, the second's sent to its client).
    [Fact]
    public void AJoiningPlayerIsBroughtUpToDate()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();

        GameObject solo = m.second.onlyThisUser.gameObject;
        string[] progress = MatchScene.Sent(m, "RpcSetSyncProgress").Where(s => s.to == solo).Select(s => s.args.ReadString()).Where(t => t != "").Distinct().ToArray();
        Assert.Equal(new[] { "Building Ships", "Syncing Players", "Syncing  Map State", "Joining Crew" }, progress);
        foreach (string rpc in new[] { "RpcStartResync", "RpcGenericConfirmation", "RpcSyncAllies", "RpcSyncWeather", "RpcSyncIslandOwners", "RpcSummonPlayer" })
            Assert.Contains(MatchScene.Sent(m, rpc), s => s.to == solo);
        var finish = MatchScene.Sent(m, "RpcFinishResync").Single(s => s.to == solo);
        Assert.Equal(m.HostShip.gameObject, finish.args.ReadGameObject());
        Assert.Equal(new[] { m.host.connectionToClient, m.secondConnection }, NetworkManager.singleton.GetComponent<lobbyOverrides>().connectionsReadyForBattle);
        Assert.True(m.hostLobby.launched && m.secondLobby.launched && m.host.reconnectCompleted && m.second.reconnectCompleted);
        Assert.False(UI_HUDManager.HUDCanvas.reconnectOverlay.activeSelf);
        Assert.Contains(ChatManager.chatManager.chatMessages, t => t.text == "Sync complete!");

        // Asked for a ship update, the server checks each ship with the client in turn; a check unanswered for 10 s
        // is sent again, and the late reply to the first is passed over for the reply to the second.
        int LastCheck() { var s = MatchScene.Sent(m, "RpcDoYouHaveThisShip").Last(); s.args.ReadGameObject(); return (int)s.args.ReadPackedUInt32(); }
        void CheckIn(int id) => MatchScene.Send(m, "CmdShipCheckIn", w => { w.Write(false); w.WritePackedUInt32((uint)id); });
        MatchScene.Send(m, "CmdRequestShipUpdate", w => w.Write(NetworkInstanceId.Invalid));
        Assert.True(Engine.RunUntil(() => LastCheck() == 1, 1000));
        CheckIn(0);
        Engine.RunFrames(2);
        int answered = 1;
        CheckIn(answered);
        Assert.True(Engine.RunUntil(() => { if (LastCheck() > answered) CheckIn(answered = LastCheck()); return Engine.Logs.Contains("Finished update request"); }, 1000));
        Assert.Equal(GMData.GMDataScript.allAirships.Count, answered);
        Assert.Empty(Engine.Exceptions);
    }

    // J18: a player who connects while the battle runs gets its lobby player and its game player, and
    // once its client asked for the host's crew it is brought up to date onto the host's ship; asking
    // for a crew the captain made private ("/private") sends it home, the host staying in.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void APlayerJoinsTheRunningMatch(bool privateCrew)
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        if (privateCrew) ChatManager.chatManager.ParseLocalCommand("private");
        MatchScene.Match third = JoinRunningMatch(out lobbyPlayerManager lpm);

        Assert.Equal(privateCrew, !third.second);
        Assert.Equal(privateCrew ? 1 : 0, MatchScene.Sent(third, "RpcSelfKick").Count);
        Assert.Equal(privateCrew ? new string[0] : new[] { "Building Ships", "Syncing Players", "Syncing  Map State", "Joining Crew" },
            MatchScene.Sent(third, "RpcSetSyncProgress").Select(s => s.args.ReadString()).Where(t => t != "").Distinct());
        if (!privateCrew) Assert.Same(m.HostShip, third.second.pc.originalHomeShip);
        Assert.False(lpm.block);
        Assert.True(NetworkServer.active && m.host.completelyLoadedIn);
        Assert.Empty(Engine.Exceptions);
    }

    // J18: a joining crew member whose ship is lost on the way (here while the captain's redeployed ship is still
    // being built) is disconnected.
    [Fact]
    public void AJoiningCrewMemberWhoseShipIsLostIsDisconnected()
    {
        MatchScene.Register();
        SaveData3 big = Prefabs.SmallShip(); // with a deck of 2500 blocks below, built over 100 frames
        var deck = Enumerable.Range(0, 2500).Select(i => new Vector3(i % 50 - 25, -1f, i / 50 - 25)).ToArray();
        (big.objID, big.position) = (big.objID.Concat(deck.Select(_ => Prefabs.Hull)).ToArray(), big.position.Concat(deck).ToArray());
        (big.rotation, big.groupNum) = (big.objID.Select(_ => Quaternion.identity).ToArray(), big.groupNum.Concat(deck.Select(_ => -1)).ToArray());
        MatchScene.Match m = MatchScene.Host(ship: big);
        int redeploy = Time.frameCount + 100; // while the next joiner is brought up to date
        MatchScene.Match third = JoinRunningMatch(out _, c => Time.frameCount > redeploy);
        GMData.GMDataScript.teamData[0].lastRedeployTime = GMData.GMDataScript.matchTime - 300f;
        m.host.CallCmdRequestRedeploy(0);
        Engine.RunUntil(() => MatchScene.SecondClient(third) && third.second.pc.originalHomeShip, 1000);
        Engine.RunFrames(52);
        Assert.False(m.HostShip.IsDone());
        damageManager.DestroyShip(m.HostShip);
        Engine.RunFrames(5);
        Assert.False(third.second);
        Assert.Empty(Engine.Exceptions);
    }

    // A third player connecting to the running match, asking its client for the host's crew, run until it is in
    // (or until it holds).
    public static MatchScene.Match JoinRunningMatch(out lobbyPlayerManager lpm, System.Func<commands, bool> until = null)
    {
        MatchScene.Match third = new MatchScene.Match { secondConnection = NetworkServer.AddRemoteConnection() };
        NetworkManager.singleton.OnServerAddPlayer(third.secondConnection, 0);
        third.second = third.secondConnection.playerControllers[0].gameObject.GetComponent<commands>();
        lpm = third.secondConnection.playerControllers[1].gameObject.GetComponent<lobbyPlayerManager>();
        MatchScene.SendProfile(third, lpm, "Third", 3);
        MatchScene.Send(third, "CmdSendCrewRequest", w => { w.WritePackedUInt32(0); w.WritePackedUInt32(0); }, lpm);
        Engine.RunUntil(() => MatchScene.SecondClient(third) && (!third.second || (until ?? (c => c.completelyLoadedIn))(third.second)), 3000);
        return third;
    }

    // J18: a crew member whose captain is gone from the lobby is told so and sent home.
    [Fact]
    public void APlayerWithoutACaptainIsSentHome()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.JoinLobby();
        DMTeamManager.DMTM.SmartRegisterCaptain(0, m.hostLobby, m.hostLobby.playerShip);
        MatchScene.Launch(m, 600);

        Assert.Contains("Captain lost", Engine.Logs);
        Assert.Equal(1u, MatchScene.Sent(m, "RpcSelfKick").Single().args.ReadPackedUInt32());
        Assert.False(m.second);
        Assert.False(m.secondConnection.isReady);
        Assert.True(m.host.completelyLoadedIn);
        Assert.Empty(Engine.Exceptions);
    }
}
