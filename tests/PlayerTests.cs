using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

// The players' jobs in a host match (J19 to J25): the host's player sends by its CallCmd*, the second
// player's client by MatchScene.Send; the host's copy runs the RPCs a frame later, the second's waits
// in its connection's outbox (MatchScene.Sent).
public class PlayerTests : EngineTest
{
    static string Chat() => string.Join("\n", ChatManager.chatManager.chatMessages.Select(t => t.text));
    static int Challenge(QuestManager.Challenge c) => ((int[])Engine.Get(QuestManager.qm, "challengeProgress"))[(int)c];
    static GMData.GameTeamData Team(int t) => GMData.GMDataScript.teamData[t];

    // J19: the host's player crossing into another cell swaps the cell on its copies and on the
    // server's commands (both sent to the second's client); the second's client reports its own
    // cell. A player far from their own ship stays its pilot (commands.ShipPartsAndContracts.cs:429).
    [Fact]
    public void CrossingACellMovesEveryCopyOfThePlayerToIt()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        m.host.transform.position += new Vector3(2000f, 0f, 0f);
        Engine.RunFrames(40);

        Vector2Int c = CellManager.cellManager.currentCell;
        Assert.Equal(new Vector2Int(2, 0), c);
        Assert.Equal(new[] { c, c, c }, new[] { m.host.cell, m.host.onlyThisUser.cell, commands.cmds.cell });
        foreach (GameObject copy in new[] { m.host.gameObject, commands.cmds.gameObject })
        {
            var sent = MatchScene.Sent(m, "RpcSetCell").Last(s => s.to == copy);
            Assert.Equal((2u, 0u), (sent.args.ReadPackedUInt32(), sent.args.ReadPackedUInt32()));
        }
        Assert.Same(m.host.gameObject, m.HostShip.pilot);

        MatchScene.Send(m, "CmdSetCell", w => { w.WritePackedUInt32(3); w.WritePackedUInt32(1); });
        Assert.Equal(new[] { new Vector2Int(3, 1), new Vector2Int(3, 1) }, new[] { m.second.cell, m.second.onlyThisUser.cell });
        // A point in the second's cell, in the frame of the cell the host is in.
        Assert.Equal(new Vector3(1034f, 5f, 1044f), m.second.ApplyCellShift(new Vector3(10f, 5f, 20f)));
        Assert.Empty(Engine.Exceptions);
    }

    // J20: the second player's hits lower the host's hp on the server and are sent on; the kill
    // scores for the second and puts a first bounty on its team's ship; the host respawns and every
    // copy hears of the full hp. A player heals only itself, up to full hp.
    [Fact]
    public void AnotherPlayersHitsKillScoreAndPayABounty()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(secondIsCaptain: true);
        playerHP host = m.host.pc.hpModule, second = m.second.pc.hpModule;
        void Hit(int damage, playerHP target = null) => MatchScene.Send(m, "CmdSendPlayerDamage", w => { w.WritePackedUInt32((uint)damage); w.Write((target ?? host).gameObject); });

        second.hp = 40;
        Hit(-100, second);
        Assert.Equal(100, second.hp);
        Hit(30);
        Assert.Equal(70, host.hp);
        Hit(-50);
        Assert.Equal(70, host.hp);
        Assert.Same(m.second.pc.hpModule, host.lastDamagedBy);
        Assert.Equal(0, m.second.scp.kills);
        Hit(80);
        Assert.Equal(1, m.second.scp.kills);
        Assert.Equal(5, m.second.pc.homeShip.bounty);
        Assert.True(Team(0).attackedByTeams[1]);
        Assert.Equal(0, m.HostShip.bounty);

        Engine.RunUntil(() => host.dead && host.hp == host.hpMax, 400);
        Engine.RunFrames(2);
        Assert.False(host.dead);
        int[] sent = MatchScene.Sent(m, "RpcSendPlayerDamage").Select(s => (int)s.args.ReadPackedUInt32()).ToArray();
        Assert.Equal(new[] { 100, 70, -10, 100 }, sent.Skip(sent.Length - 4));
        Assert.Empty(Engine.Exceptions);
    }

    // J21: captains ally their teams (each side told), a crew invite reaches its player, and only a
    // captain kicks their own crew: the kicked player is told and dropped half a second later.
    [Fact]
    public void CaptainsAllyInviteAndKick()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(secondIsCaptain: true);
        m.host.CallCmdAddAlly(m.second.gameObject, true);
        MatchScene.Send(m, "CmdAddAlly", w => { w.Write(m.host.gameObject); w.Write(true); });
        MatchScene.Send(m, "CmdSendCrewInvite", w => w.Write(m.hostLobby.gameObject));
        Engine.RunFrames(1);
        Assert.True(Team(0).IsAlly(1) && Team(1).IsAlly(0));
        Assert.Equal(m.host.gameObject, MatchScene.Sent(m, "RpcAddAlly")[0].to);
        Assert.Contains("You added an ally.", Chat());
        Assert.Contains("Second has added you as an ally.", Chat());
        Assert.Contains("Second has invited you to their crew.", Chat());

        // An ally's captain ping shows on the compass, with no chat line; a kill of an ally pays nothing.
        MatchScene.Send(m, "CmdIssuePing", w => { w.Write(new Vector3(500f, 150f, 600f)); w.WritePackedUInt32(1); });
        MatchScene.Send(m, "CmdSendPlayerDamage", w => { w.WritePackedUInt32(200); w.Write(m.host.gameObject); });
        Engine.RunFrames(1);
        Assert.Equal(16, UI_HUDManager.HUDCanvas.markers[Team(1).captainPingIndex].type);
        Assert.DoesNotContain("issued a ping", Chat());
        Assert.Equal(0, m.second.pc.homeShip.bounty);

        ChatManager.chatManager.ParseLocalCommand("kick Sec");
        Engine.RunFrames(40);
        Assert.True(m.second);
        m.host.CallCmdAddAlly(m.second.gameObject, false);
        Assert.False(Team(0).IsAlly(1));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACaptainKicksTheirCrew()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        commands solo = m.second.onlyThisUser;
        ChatManager.chatManager.ParseLocalCommand("kick Nobody");
        ChatManager.chatManager.ParseLocalCommand("kick Sec");
        Assert.Contains("Could not find player by that name.", Chat());
        Assert.True(DMTeamManager.DMTM.teamData.IsKicked(2, 0, 0));
        var kick = MatchScene.Sent(m, "RpcSelfKick").Single();
        Assert.Equal((solo.gameObject, 0u), (kick.to, kick.args.ReadPackedUInt32()));
        Engine.RunFrames(30);
        Assert.False(m.second);
        Assert.False(m.secondConnection.isReady);
        Assert.Equal(new[] { m.host.pc.hpModule }, Team(0).livingPlayers);
        Assert.Empty(Engine.Exceptions);
    }

    // J21: in the lobby's roster each player has a block with their name and slot; the host makes the
    // second a captain ("/captain"); a click on a crew's block asks to join it (not one's own, not twice
    // within a second); the blocks go once the match players take over.
    [Fact]
    public void ALobbyPlayerJoinsACrewByItsBlock()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.JoinLobby();
        m.hostLobby.CallCmdSendChatMessage("/captain Sec 1", m.hostLobby.gameObject);
        PlayerBlock[] Roster() => DMTeamManager.DMTM.playerList.GetComponentsInChildren<PlayerBlock>(true);
        void Click(string name) => Roster().First(b => b.nameTag.text == name).GetComponent<UnityEngine.UI.Button>().Click();
        Assert.Equal(new[] { ("Player", -1, -1, m.hostLobby), ("Second", 1, 0, m.secondLobby) }, Roster().Select(b => (b.nameTag.text, b.team, b.captain, b.lb)));
        Click("Second");
        Click("Second");
        Assert.Contains("You cannot change positions so rapidly", Chat());
        Assert.Equal((1, 0, false), (m.hostLobby.playerTeamNum, m.hostLobby.playerCaptainNum, m.hostLobby.captain));
        Assert.Equal(m.hostLobby.gameObject, MatchScene.Sent(m, "RpcSetCrew").Last().to);
        Assert.Equal((1, 0), (m.hostLobby.block.team, m.hostLobby.block.captain));
        Engine.RunFrames(60);
        Click("Player");
        Assert.Contains("You cannot join your own crew", Chat());

        m.hostLobby.CallCmdSendChatMessage("/captain Pla 0", m.hostLobby.gameObject);
        MatchScene.Launch(m);
        Assert.True(m.host.completelyLoadedIn && m.second.completelyLoadedIn);
        Assert.Empty(Roster());
        Assert.Empty(Engine.Exceptions);
    }

    // J22: on the map screen (tab opens it, cancel leaves it) a left click pings the spot for the team (the
    // captain's marker); a second click within the second is not sent; a crew member's ping brings its marker
    // and a chat line; the map's buttons take the captain's and the crew's markers away again, for the second too.
    [Fact]
    public void AMapClickPingsTheTeam()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        var input = UniversalInput.currentInput.iam;
        input.FindAction("tab").Press(); // the map screen
        Engine.RunFrames(1);
        input.FindAction("tab").Release();
        // 200 and 100 px right of and above the middle of the 800 px map, which shows the 12 cells
        // and one more around them: (0.75, 0.625) of the map camera's view.
        input.FindAction("MousePosition").Set(new Vector2(1160f, 640f));
        input.FindAction("Lmb").Press();
        Engine.RunFrames(2);
        input.FindAction("Rmb").Press();
        Engine.RunFrames(2);

        Vector3 spot = new Vector3(9728f, 150f, 7936f);
        Assert.Equal((true, 0, spot), (Team(0).captainPingPlaced, Team(0).captainPingType, Team(0).captainPingLocation));
        Assert.Equal(15, UI_HUDManager.HUDCanvas.markers[Team(0).captainPingIndex].type);
        var sent = MatchScene.Sent(m, "RpcIssuePing").Single();
        Assert.Equal((m.host.gameObject, spot, 0u), (sent.to, sent.args.ReadVector3(), sent.args.ReadPackedUInt32()));
        Assert.DoesNotContain("has issued a ping", Chat());

        MatchScene.Send(m, "CmdIssuePing", w => { w.Write(new Vector3(2000f, 150f, 3000f)); w.WritePackedUInt32(1); });
        Engine.RunFrames(1);
        Assert.Equal(18, UI_HUDManager.HUDCanvas.markers[Team(0).crewPingIndex].type);
        Assert.Contains("Second has issued a ping!", Chat());

        Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(b => b.name == "Clear Captain Ping").Click();
        Engine.RunFrames(1);
        Assert.False(Team(0).captainPingPlaced);
        Assert.Equal(4, UI_HUDManager.HUDCanvas.markers.Count); // the extraction beacon's, the crew's and the two island defenders'
        Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(b => b.name == "Clear Crew Ping").Click();
        Engine.RunFrames(1);
        Assert.Equal((false, 3), (Team(0).crewPingPlaced, UI_HUDManager.HUDCanvas.markers.Count));
        Assert.Equal(new[] { 0u, 1u, uint.MaxValue, uint.MaxValue - 1 }, MatchScene.Sent(m, "RpcIssuePing").Select(s => { s.args.ReadVector3(); return s.args.ReadPackedUInt32(); }));
        input.FindAction("cancel").Press(); // back to play, the cursor locked again
        Engine.RunFrames(1);
        Assert.Equal((UI_HUDManager.HudState.hud, false), (UI_HUDManager.HUDCanvas.huds, Cursor.visible));
        Assert.Empty(Engine.Exceptions);
    }

    // J23: weather, time of day, an early end and a race, started on the server, reach
    // the host's copy and the second's client; a player without rights gets no admin command; a client
    // asks for the match time.
    [Fact]
    public void MatchEventsReachEveryPlayer()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        GMData g = GMData.GMDataScript;
        m.host.CallCmdSendChatMessage("/weather 2", m.hostLobby.gameObject, -1);
        m.host.CallCmdSendChatMessage("/tod 0.5", m.hostLobby.gameObject, -1);
        MatchScene.Send(m, "CmdSendChatMessage", w => { w.Write("/tod 0.9"); w.Write(m.secondLobby.gameObject); w.WritePackedUInt32(uint.MaxValue); });
        g.pointsToWin = 2;
        g.GiveTeamPoints(2, 0);
        MatchScene.Send(m, "CmdRequestMatchTimeUpdate");
        Engine.RunFrames(1);
        Assert.Equal((2, MapData.Weather.snowy), (g.newWeather, g.activeWeatherEffect));
        Assert.Equal(0.5f, g.GetTimeOfDay(), 3);
        Assert.Contains("Team 0 holds every point.", Chat());
        Assert.Equal(2u, MatchScene.Sent(m, "RpcSyncWeather").Last().args.ReadPackedUInt32());
        Assert.Equal(0.5f, MatchScene.Sent(m, "RpcSetTimeOfDay").Single().args.ReadSingle());
        Assert.Single(MatchScene.Sent(m, "RpcStartEarlyEnd"));
        Assert.Equal(m.second.onlyThisUser.gameObject, MatchScene.Sent(m, "RpcRequestMatchTimeUpdate").Single().to);
        g.GiveTeamPoints(-1, 0);
        Assert.Single(MatchScene.Sent(m, "RpcEndEarlyEnd"));

        // A race on the map's route (the match announced one by itself as the host arrived): "/race 0" starts it 10 s on
        // for every player; a checkpoint counts once it has started and when it is the next; the host's ship taken through
        // them in turn wins it. "/race 7", no such route, runs the last one.
        RaceManager race = g.raceManager;
        Assert.Contains("A race starts in 180 seconds.", Chat());
        m.host.CallCmdSendChatMessage("/race 0", m.hostLobby.gameObject, -1);
        NetworkReader route = MatchScene.Sent(m, "RpcSyncRaceRoute").Last().args;
        Assert.Equal((0u, race.raceStartsAtTime), (route.ReadPackedUInt32(), route.ReadSingle()));
        Assert.Contains("A race starts in 10 seconds.", Chat());
        m.HostShip.rb.isKinematic = true;
        void Through(params int[] checkpoints)
        {
            foreach (int i in checkpoints)
            {
                m.HostShip.transform.position = race.routes[0].checkpoints[i].position;
                Engine.RunFrames(3);
            }
        }
        Through(0);
        Engine.RunUntil(() => g.matchTime >= race.raceStartsAtTime, 700);
        Through(1);
        Assert.Equal(0, race.nextCheckpoint);
        Through(0, 1, 2);
        Assert.Contains("Your crew won the race!", Chat());
        Assert.Equal(0u, MatchScene.Sent(m, "RpcEndRace").Single().args.ReadPackedUInt32());
        m.host.CallCmdSendChatMessage("/race 7", m.hostLobby.gameObject, -1);
        Assert.Equal(0u, MatchScene.Sent(m, "RpcSyncRaceRoute").Last().args.ReadPackedUInt32());
        m.HostShip.rb.isKinematic = false;

        Assert.Empty(Engine.Exceptions);
    }

    // J23, J48: in siege mode ("/siege" in the lobby) the captain starts on the siege fort of island (1, 1). Its
    // console, used, starts wave 1, which the second player hears of; each wave's end (its AI ships sunk) pays
    // the team, the next follows, and the third's end is the siege win.
    [Fact]
    public void TheFortsConsoleRunsTheSiegesThreeWavesToTheWin()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.JoinLobby();
        ChatTests.Say("/siege");
        DMTeamManager.DMTM.SmartRegisterCaptain(0, m.hostLobby, m.hostLobby.playerShip);
        DMTeamManager.DMTM.ServerJoinCrew(m.secondLobby, 0, 0);
        MatchScene.Launch(m);
        Assert.Equal(new Vector2Int(1, 1), m.HostShip.currentCell);
        SiegeStarter console = m.HostShip.GetComponentInChildren<SiegeStarter>();
        playercontrol pc = m.host.pc;
        int[] stockpile = { 100, 300, 700 };
        for (int wave = 0; wave < 3; wave++)
        {
            Engine.RunUntil(() => !pc.hpModule.dead, 300);
            Vector3 eye = console.transform.position + m.HostShip.transform.TransformDirection(new Vector3(0f, 2f, -0.3f));
            pc.transform.rotation = Quaternion.LookRotation(console.transform.position - eye);
            pc.SnapToPosition(eye - pc.transform.rotation * pc.camCon.eyeOffset, m.HostShip.transform);
            Engine.RunFrames(1);
            Assert.Equal("E: Start siege wave " + (wave + 1), CrosshairManager.crosshair.actText.text);
            shipManager[] before = GMData.GMDataScript.allAirships.ToArray();
            UniversalInput.currentInput.iam.FindAction("activate").Press();
            Engine.RunFrames(1);
            UniversalInput.currentInput.iam.FindAction("activate").Release();
            Engine.RunFrames(2);
            Assert.Equal(wave + 1, MatchScene.Sent(m, "RpcStartSiege").Count);
            shipManager[] attackers = GMData.GMDataScript.allAirships.Except(before).ToArray();
            Assert.Equal(Enumerable.Repeat(2, wave), attackers.Select(s => s.team)); // the AI's
            Engine.RunUntil(() => attackers.All(s => s.IsDone()), 100);
            foreach (shipManager sm in attackers)
                foreach (shipPart p in sm.sProps.parts.TakeWhile(_ => !sm.sProps.destroyed).ToArray())
                    m.host.CallCmdDamageStandalonePart(p.GetDamageMessage(1000));
            Engine.RunFrames(2);
            Assert.Equal((wave + 1, false), (console.wave, console.waveActive));
            Assert.Equal(stockpile[wave], QuestManager.qm.resourceStockpile.resources[0]);
        }
        Assert.Equal("Siege complete", console.GetNote());
        Assert.Equal(3, MatchScene.Sent(m, "RpcSendSiegeReward").Count(s => s.to == m.second.onlyThisUser.gameObject));
        Assert.Equal(1, Challenge(QuestManager.Challenge.siegeWins));
        Assert.Empty(Engine.Exceptions);
    }

    // A ship of the meat kinds sunk by the crew advances its own kind's challenge (commands.DamageAndRepairs.cs:89,
    // :107) on every crew member's copy.
    [Fact]
    public void SinkingAMeatShipAdvancesItsOwnChallenge()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        var kinds = new[] { (syncEffects.DestroyedShipSpecials.meatTainted, (1, 0, 0)), (syncEffects.DestroyedShipSpecials.meatVanilla, (1, 1, 0)) };
        foreach (var (kind, progress) in kinds)
        {
            shipManager sm = MatchScene.SpawnShip(Prefabs.SmallShip(), new Vector3(300f, 150f, 300f), 2);
            sm.special = (int)kind;
            foreach (shipPart p in sm.sProps.parts.TakeWhile(_ => !sm.sProps.destroyed).ToArray())
                m.host.CallCmdDamageStandalonePart(p.GetDamageMessage(1000));
            Engine.RunFrames(2);
            Assert.False(sm);
            Assert.Equal(progress, (Challenge(QuestManager.Challenge.defeatTaintedMeat), Challenge(QuestManager.Challenge.defeatVanillaMeat), Challenge(QuestManager.Challenge.defeatUnstableMeat)));
        }
        Assert.Equal(2, Challenge(QuestManager.Challenge.beatAnyMeat));
        Assert.Equal(2, MatchScene.Sent(m, "RpcShipDestroyedReward").Count(s => s.to == m.second.onlyThisUser.gameObject));
        Assert.Empty(Engine.Exceptions);
    }

    // Abandoning (the HUD's, for the captain's home ship) or destroying a ship: a command naming another team's
    // ship, or a crew member's, leaves the ship; the captain's own goes.
    [Fact]
    public void ACaptainAbandonsOnlyTheirOwnTeamsShip()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        shipManager ship = m.HostShip, other = MatchScene.SpawnShip(Prefabs.SmallShip(), new Vector3(300f, 150f, 300f), 2);
        m.host.CallCmdAbandonShip(other.gameObject);
        MatchScene.Send(m, "CmdAbandonShip", w => w.Write(ship.gameObject));
        m.host.CallCmdRequestShipDestruction(other.gameObject);
        MatchScene.Send(m, "CmdRequestShipDestruction", w => w.Write(ship.gameObject));
        Engine.RunFrames(1);
        Assert.True(other && ship);
        m.host.CallCmdAbandonShip(ship.gameObject);
        Engine.RunFrames(1);
        Assert.False(ship);
        Assert.Empty(Engine.Exceptions);
    }

    // J24: each captain's ship is built where its choice of region lies (the host's region 0, the
    // second's 1); a region with an enemy ship near is refused, and so is a redeploy before its
    // cooldown is out.
    [Fact]
    public void ACaptainsShipSpawnsInTheRegionChosen()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(secondIsCaptain: true);
        Assert.Equal(new Vector2Int(0, 0), m.HostShip.currentCell);
        Assert.Equal(new Vector2Int(0, 3), m.second.pc.homeShip.currentCell);
        Assert.Equal(new Vector2(100f, 3172f), new Vector2(m.second.pc.homeShip.transform.position.x, m.second.pc.homeShip.transform.position.z));
        Assert.Same(m.second.pc.homeShip, Team(1).flagShip);

        // Region 1 now holds the second captain's ship, an enemy's.
        m.host.CallCmdRequestInitialSpawn(1);
        m.host.CallCmdRequestRedeploy(0);
        Engine.RunFrames(1);
        Assert.Contains("Region is not available.", Chat());
        Assert.Contains("Next redeploy available in: 4:", Chat());
        Assert.Equal((0, 0), (m.host.requestedRedeployRegion, m.host.onlyThisUser.requestedRedeployRegion));
        Assert.Empty(Engine.Exceptions);
    }

    // J24: a redeploy once the cooldown is out takes the ship home, tells each crew member, builds a
    // new ship in the region asked for (on the jet stream's heading there) and puts the crew on it.
    [Fact]
    public void ARedeployMovesTheCrewToANewShipInTheRegion()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        shipManager old = m.HostShip;
        Team(0).lastRedeployTime = GMData.GMDataScript.matchTime - 300f;
        m.second.CallCmdRequestRedeploy(2);
        Assert.True(old);
        m.host.CallCmdRequestRedeploy(2);
        Engine.RunUntil(() => m.host.pc.homeShip != old && m.second.pc.homeShip == m.HostShip && m.HostShip.IsDone(), 1000);

        Assert.False(old);
        Assert.Contains("Starting redeploy...", Chat());
        Assert.Single(MatchScene.Sent(m, "RpcRedeployAccepted"), s => s.to == m.second.onlyThisUser.gameObject);
        // The region's cell (0, 1) has a jet stream blowing east: the ship takes its heading, 20 m along it.
        Assert.Equal(new Vector2Int(0, 1), m.HostShip.currentCell);
        Assert.Equal(90f, m.HostShip.transform.eulerAngles.y, 0);
        Assert.Equal(120f, m.HostShip.transform.position.x, 0);
        Assert.Same(m.HostShip, Team(0).flagShip);
        m.host.CallCmdRequestRedeploy(0);
        Engine.RunFrames(1);
        Assert.Contains("Next redeploy available in: 4:5", Chat());
        Assert.Empty(Engine.Exceptions);
    }

    // J25, J66: extracting the team's ship (not another team's) hands each crew member their share of the
    // bounty, the captain the rest and the ship's refund, posts the game's stats to Steam and takes
    // the host back to the hangar, which shows quest 1's reward ready.
    [Fact]
    public void ExtractingTheShipPaysTheCrewAndGoesBackToTheHangar()
    {
        // From the hangar's "Play online", the small ship in the bottle.
        Scenes.Register();
        SceneManager.LoadScene("build");
        Engine.RunFrames(2);
        Object.FindObjectsOfType<UnityEngine.UI.Button>().First(b => b.name == "Play online").Click();
        Engine.RunFrames(1);
        localPlayer.localBottle.shipFile = Prefabs.SmallShip();
        MatchScene.Match m = MatchScene.JoinLobby();
        m.hostLobby.playerSelectedDifficulty = 1;
        DMTeamManager.DMTM.SmartRegisterCaptain(0, m.hostLobby, m.hostLobby.playerShip);
        DMTeamManager.DMTM.ServerJoinCrew(m.secondLobby, 0, 0);
        MatchScene.Launch(m);
        QuestManager qm = QuestManager.qm;
        Assert.Equal(-106, qm.resourceStockpile.resources[1]); // half of the ship's 213 wood (223 less the deduction), at the cost picked

        shipManager enemy = MatchScene.SpawnShip(Prefabs.SmallShip(), new Vector3(300f, 150f, 300f), 2);
        m.host.CallCmdExtractWithShip(enemy.gameObject);
        Assert.False(enemy.sProps.destroyed);
        m.HostShip.bounty = 20;
        m.HostShip.collectedBounty = 12;
        m.host.CallCmdExtractWithShip(m.HostShip.gameObject);
        var haul = MatchScene.Sent(m, "RpcSendCargoHaul").Single();
        Assert.Equal(new int[5], Unity.GeneratedNetworkCode._ReadArrayInt32_None(haul.args));
        Assert.Equal((1u, 4u, 3u), (haul.args.ReadPackedUInt32(), haul.args.ReadPackedUInt32(), haul.args.ReadPackedUInt32()));
        Assert.Single(MatchScene.Sent(m, "RpcPostGameStats"));
        Engine.RunFrames(3);

        Assert.Equal(0, qm.resourceStockpile.resources[1]);
        Assert.Equal((8, 7), (qm.lastCollectedBounty, qm.lastAcquiredBounty));
        Assert.True(SteamUserStats.GetStat("ExpExtract", out int extracts) && extracts == 1);
        Assert.True(SteamUserStats.GetStat("ExpLength", out float length) && length > 0f);
        Assert.Equal("build", SceneManager.GetActiveScene().name);
        Assert.False(NetworkServer.active);
        // The captain's extraction is quest 1's objective: the hangar shows its reward ready.
        Assert.Equal(new[] { 1 }, qm.quests[1].progress);
        Assert.Contains("Claimable quests \"A quest reward is ready to claim.\"", MenuScene.Shown());
        Assert.Empty(Engine.Exceptions);
    }

    // J25: cargo extracted from a ship of the sender's team pays its cargo, no more, to the captain (here the only
    // one of the crew); another team's ship is not the sender's to extract.
    [Fact]
    public void ExtractingCargoPaysForTheTeamsOwnShip()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(secondIsCaptain: true, ship: Prefabs.CargoShip());
        shipManager theirs = m.second.pc.homeShip;
        foreach (shipManager sm in new[] { m.HostShip, theirs })
            sm.sProps.cargoPads[0].ForceAddCargo(CargoParcel.GetParcel(CargoParcel.SpawnParcel(CargoParcel.CargoItem.wood, sm.transform.position)));
        void Extract(shipManager sm, float efficiency) => MatchScene.Send(m, "CmdRequestCargoExtraction", w => { w.Write(sm.gameObject); w.Write(efficiency); });

        Extract(m.HostShip, 1f);
        Assert.Empty(MatchScene.Sent(m, "RpcSendCargoHaul"));
        Assert.True(m.HostShip.sProps.cargoPads[0].SlotOccupied(0));
        Extract(theirs, 5f);
        int[] haul = Unity.GeneratedNetworkCode._ReadArrayInt32_None(MatchScene.Sent(m, "RpcSendCargoHaul").Single().args);
        Assert.Equal(buildPrefabs.bpf.UnboxParcel(CargoParcel.CargoItem.wood, out int wood), haul[CargoItemExtensions.CargoToIndex(wood)]);
        Assert.False(theirs.sProps.cargoPads[0].SlotOccupied(0));
        Assert.Empty(Engine.Exceptions);
    }

    // J25, J66: only the player who made a fort extracts it; a skull bounty claimed while captain of the
    // pirate king's ship counts for that challenge (commands.CellsAndExtraction.cs:739); a cache claimed, for quest 8.
    [Fact]
    public void OnlyItsMakerExtractsAFortAndAKingsClaimCounts()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        shipManager fort = MatchScene.SpawnShip(Prefabs.SmallShip(), new Vector3(700f, 150f, 700f), 0, false);
        fort.originalCreator = m.hostLobby.steamID;
        MatchScene.Send(m, "CmdRequestFortExtract", w => w.Write(fort.gameObject));
        Assert.Equal(m.second.onlyThisUser.gameObject, MatchScene.Sent(m, "RpcExtractingFortFailed").Single().to);
        Assert.True(fort);
        m.host.CallCmdRequestFortExtract(fort.gameObject);
        Engine.RunFrames(2);
        Assert.False(fort);
        Assert.True(m.HostShip && NetworkServer.active);

        GMData.GMDataScript.pirateKing = m.HostShip;
        m.host.onlyThisUser.CallRpcSendCargoHaul(new[] { 0, 5, 0, 0, 0 }, (int)CargoParcel.CargoDestroyType.bountyClaimed, 0, 0);
        Engine.RunFrames(2);
        Assert.Equal(1, Challenge(QuestManager.Challenge.skullBountiesClaimedAsKing));
        Assert.Equal("Skull Bounty Claimed", UI_HUDManager.HUDCanvas.popupTitle.text);
        Assert.Equal(5, QuestManager.qm.lastHaul[1]);
        m.host.onlyThisUser.CallRpcSendCargoHaul(new int[5], (int)CargoParcel.CargoDestroyType.cacheClaimed, 0, 0);
        Engine.RunFrames(2);
        Assert.Equal(new[] { 0, 0, 1 }, QuestManager.qm.quests[8].progress); // a cache claimed: quest 8's third objective
        Assert.Empty(Engine.Exceptions);
    }
}
