using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class WorldTests : EngineTest
{
    // A host match with the host respawned after its resync (as a player first sees the world).
    static MatchScene.Match Match()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();
        Engine.RunUntil(() => !m.host.pc.hpModule.dead, 500);
        return m;
    }

    static CellManager Cells => CellManager.cellManager;
    static CellData Cell(int x, int y) => CellManager.cellManager.GetCellData(x, y);

    static void MoveTo(Component c, float x, float y, float z, int frames = 3)
    {
        c.transform.position = new Vector3(x, y, z);
        Engine.RunFrames(frames);
    }

    // The arguments of each RPC of that name the server sent the second player's client (not in this process).
    static IEnumerable<NetworkReader> Sent(MatchScene.Match m, string rpc) => MatchScene.Sent(m, rpc).Select(s => s.args);

    // J9, J47: the map built as the match loads; the player crossing into the next cell shifts the world back by a
    // cell, discovers the island there (its resources listed, its challenge advanced) and sets each island's detail by its distance,
    // its extra props with it.
    [Fact]
    public void CrossingIntoTheNextCellRecentresTheWorldOnThePlayer()
    {
        MatchScene.Match m = Match();
        GMData gm = GMData.GMDataScript;
        Assert.Equal(new Color(0.5f, 0.6f, 0.7f), RenderSettings.fogColor);
        Assert.Equal((200f, 2500f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        Assert.Equal((new Color(1f, 0.9f, 0.8f), 1.2f), (gm.mainLight.color, gm.mainLight.intensity));
        Assert.Equal(0f, gm.waterBase.transform.position.y);
        Assert.Equal(-1.3f, gm.waterBase.sharedMaterial.GetVector("_WorldLightDir").y);
        Assert.Equal(RenderSettings.fogColor, gm.waterBase.GetComponent<UnityStandardAssets.Water.PlanarReflection>().clearColor);
        Assert.Equal(Prefabs.Islands, Cells.cellsOnMap.Select(c => c.location));

        // What follows the shift: clouds over the player, a jet stream two cells off, a storm's particles, a wreck and a flag on the ship.
        GameObject CellObject(string name, string mode)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            Engine.Set(go.AddComponent<CellTransform>(), mode, true);
            return go;
        }
        GameObject clouds = CellObject("Clouds", "followPlayer"), wreck = CellObject("Wreck", "doNotMoveIfChild"), flag = CellObject("Flag", "doNotMoveIfChild");
        clouds.transform.position = new Vector3(0f, 300f, 0f);
        wreck.transform.position = new Vector3(50f, 0f, 50f);
        flag.transform.SetParent(m.HostShip.transform, false);
        foreach (GameObject go in new[] { clouds, wreck, flag }) go.SetActive(true);
        GameObject jet = new GameObject("Jet Stream", typeof(CellTransform), typeof(DisableIfDistant));
        jet.transform.position = new Vector3(-1600f, 0f, 0f);
        ParticleSystem storm = new GameObject("Storm", typeof(ParticleSystem), typeof(CellParticleShift)).GetComponent<ParticleSystem>();
        storm.Emit(2);
        Vector3 ship = m.HostShip.transform.position;

        // Past half a cell but inside the slack nothing moves.
        MoveTo(m.host, 540f, 150f, 100f);
        Assert.Equal(Vector2Int.zero, Cells.currentCell);
        Assert.Equal(new Vector3(540f, 300f, 100f), clouds.transform.position);

        MoveTo(m.host, 600f, 150f, 100f);
        Assert.Equal(new Vector2Int(1, 0), Cells.currentCell);
        Assert.Equal(new Vector3(-424f, 150f, 100f), m.host.transform.position);
        Assert.Equal(Vector3.zero, Cell(1, 0).transform.position);
        Assert.Equal(new Vector3(-1024f, 0f, 1024f), Cell(0, 1).transform.position);
        Assert.Equal(ship.x - 1024f, m.HostShip.transform.position.x, 0);
        Assert.Equal(new Vector3(-424f, 300f, 100f), clouds.transform.position);
        Assert.Equal(new Vector3(-974f, 0f, 50f), wreck.transform.position);
        Assert.Equal(m.HostShip.transform.position, flag.transform.position);
        Assert.False(jet.activeSelf);
        Assert.Equal(new Vector3(-1024f, 0f, 0f), storm.transform.position);
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[2];
        storm.GetParticles(particles);
        Assert.All(particles, p => Assert.Equal(new Vector3(-1024f, 0f, 0f), p.position));
        CellParticleShift stormShift = storm.GetComponent<CellParticleShift>();
        Object.Destroy(storm.gameObject); // and no later shift reaches it
        Assert.Equal(new Vector2Int(1, 0), gm.waterBase.cell);
        Assert.Equal(new Vector2Int(1, 0), m.host.cell);

        Assert.True(QuestManager.qm.explorationProgress.mapsToExplore[1].mapDiscovered);
        Assert.Equal(("Island 1 0", 500f), (Cell(1, 0).mapMarker.GetComponent<Note>().note, Cell(1, 0).mapMarker.transform.localScale.x));
        Engine.RunUntil(() => UI_HUDManager.HUDCanvas.popupText.text == "Island 1 0", 500);
        Assert.Equal("Discovered Island", UI_HUDManager.HUDCanvas.popupTitle.text);
        Assert.Equal("wood\n????\n", UI_HUDManager.HUDCanvas.popupSubText.text); // its resources, the one not yet known hidden

        // The cell maths, around the new centre.
        Assert.Equal(new Vector2Int(-1, 0), Cells.GetCurrentCellOffset(new Vector3(-1000f, 0f, 400f)));
        Assert.Equal(new Vector2Int(-1, 1), Cells.GetCellOfPosition(new Vector3(-1600f, 0f, 600f)));
        Assert.Equal(new Vector3(-1024f, 0f, 3072f), Cells.WorldPositionOfCell(new Vector2Int(0, 3)));
        Assert.Same(Cell(1, 1).lc, Cells.GetNearestLayerCake(new Vector3(100f, 0f, 900f)));
        Assert.False(CellManager.CellOnMap(new Vector2Int(12, 0)));
        // A point in an empty cell lies in a cell with no airship near.
        Assert.Contains(Cells.cellsOnMap, c => c.GetNearbyAirships() > 0);
        Assert.All(Enumerable.Range(0, 5), _ => Assert.Equal(0, Cells.GetCellData(Cells.GetCellOfPosition(Cells.GetPointInEmptyCell())).GetNearbyAirships()));

        // Four cells off an island hides it, three shows it plain (no trees), and close again it is whole. The
        // island (1, 0) loads its extra props while it shows, their high or low detail clouds by its detail.
        (bool, bool) Clouds() => (Cell(1, 0).lc.hqCloudContainer.activeSelf, Cell(1, 0).lc.lqCloudContainer.activeSelf);
        Assert.Equal((true, false), Clouds());
        MoveTo(m.host, 2600f, 150f, 1000f);
        Assert.Equal(new Vector2Int(4, 1), Cells.currentCell);
        Assert.DoesNotContain(Cells.CellShiftEventHandler.GetInvocationList(), d => ReferenceEquals(d.Target, stormShift));
        Assert.False(Cell(0, 0).gameObject.activeSelf);
        Assert.True(Cell(1, 0).gameObject.activeSelf);
        Assert.False(Cell(1, 0).lc.treeContainer.gameObject.activeSelf);
        Assert.Equal((false, true), Clouds());
        MoveTo(m.host, 1100f, 150f, 0f);
        Assert.Equal((false, false, null), (Cell(1, 0).gameObject.activeSelf, Cell(1, 0).extraPropsLoaded, Cell(1, 0).lc.hqCloudContainer));
        MoveTo(m.host, -4024f, 150f, -1000f);
        Assert.Equal(new Vector2Int(1, 0), Cells.currentCell);
        Assert.True(Cell(0, 0).gameObject.activeSelf && Cell(0, 0).lc.enabled && Cell(0, 0).lc.treeContainer.gameObject.activeSelf);
        Assert.Equal((true, false), Clouds());

        // The treasure island's discovery advances its challenge.
        MoveTo(m.host, -1024f, 150f, 1024f);
        Assert.Equal(new Vector2Int(0, 1), Cells.currentCell);
        Assert.Equal(1, ((int[])Engine.Get(QuestManager.qm, "challengeProgress"))[(int)QuestManager.Challenge.treasureIslandDiscovered]);
        Assert.Empty(Engine.Exceptions);
    }

    // Each tree's turn, or -1 when hidden.
    static float[] Trees(CellData cd) => cd.lc.AllTrees.Select(t => t.gameObject.activeSelf ? t.transform.eulerAngles.y : -1f).ToArray();

    // J48: a cell rolls its trees and treasure when the first player comes near, spawns its defenders and (two
    // cells off) an AI ship at one of its spawn points, and despawns them when the last player leaves.
    [Fact]
    public void IslandsComeToLifeWhenAPlayerArrivesAndDespawnWhenTheLastLeaves()
    {
        MatchScene.Match m = Match();
        GMData gm = GMData.GMDataScript;
        m.secondConnection.Disconnect();
        Engine.RunFrames(1);
        Assert.Equal(20, Cells.offMapCells.Count); // past the edge by the player, by (1, 0)'s defender in (2, 0) and by a cargo ship in (0, -2)

        // Each island rolled its trees from a seed of its own, and the same seed rolls the same trees.
        CellData cake = Cell(1, 1);
        Assert.NotEqual(4, cake.seed);
        Assert.Contains(Sent(m, "RpcRollCellResources"), r => r.ReadPackedUInt32() == 1 & r.ReadPackedUInt32() == 1 & (int)r.ReadPackedUInt32() == cake.seed);
        cake.RollResources(7);
        float[] seven = Trees(cake);
        cake.RollResources(8);
        Assert.NotEqual(seven, Trees(cake));
        cake.RollResources(7);
        Assert.Equal(seven, Trees(cake));

        // The treasure on (0, 1): one of the four cargo pairs, four each; taking it all frees the cache.
        CargoDump cache = Cell(0, 1).treasureCaches[0];
        CargoDump.CargoGroup treasure = Assert.Single(cache.GetContents());
        Assert.Equal(new[] { 4, 4 }, treasure.cargo.Select(c => c.amount));
        for (int i = 0; i < 9; i++)
            cache.Activate(m.host.pc);
        Assert.Empty(cache.GetContents());
        Assert.Equal(8, gm.allParcels.Count(p => p && p.hiddenBecausePickedUp));

        MoveTo(m.host, 6000f, 150f, 6000f);
        Assert.All(Cells.cellsOnMap, c => Assert.Empty(c.nearbyPlayers));
        Assert.Equal(11, Cells.offMapCells.Count); // off the map's edge now by the ship in (0, 0) and the cargo ship in (0, -2)
        Assert.DoesNotContain(gm.allAirships, s => s.isAI); // a cargo ship (no AI) may sail the open water about the player

        // Back to two cells off (0, 0) and (0, 1), one off (1, 0) and (1, 1): the player is there again.
        MoveTo(m.host, -4000f, 150f, -5000f);
        Assert.Equal(new Vector2Int(2, 1), Cells.currentCell);
        Assert.NotEqual(treasure.id, Assert.Single(cache.GetContents()).id);
        Assert.Equal(1, Cell(1, 0).defenders);
        shipManager defender = Cell(1, 0).defenderShips.Single();
        Assert.Contains(UI_HUDManager.HUDCanvas.markers.Values, k => k.target == defender.transform && k.type == 8);
        Assert.Equal(new Vector3(-324f, 80f, -724f), defender.transform.position);
        // No AI ship one cell off (1, 0) and (1, 1) (only their defenders), nor where a ship is already (the host's, in
        // (0, 0)); (0, 1) gets one. (Cargo ships sail the open water about the player.)
        shipManager ai = gm.allAirships.Single(s => s != m.HostShip && Prefabs.Islands.Contains(Cells.GetCellOfPosition(s.transform.position)));
        CellData.SimpleSpawnPoint point = Cell(0, 1).spawnSets[0].spawnPoints.OrderBy(p => (p.position + Cell(0, 1).transform.position - ai.transform.position).sqrMagnitude).First();
        Assert.Equal(point.position + Cell(0, 1).transform.position, ai.transform.position, new Near(10f));
        Assert.True(Quaternion.Angle(point.rotation, ai.transform.rotation) < 10f);
        Assert.Equal(gm.teamData.Length - 1, ai.team);
        Engine.RunFrames(60);
        Assert.True(ai.isAI && ai.aiBrain.defendCell);
        Assert.Contains(ai, Cell(0, 1).shipsInCell);

        // The last player leaving despawns them; a defender destroyed so does not hold its island's defence off.
        MoveTo(m.host, 6000f, 150f, 6000f, 5);
        Assert.DoesNotContain(gm.allAirships, s => s.isAI);
        Assert.Equal((0, 0), (Cell(1, 0).defenders, Cell(1, 0).undefeatedDefenders));
        Assert.DoesNotContain(UI_HUDManager.HUDCanvas.markers.Values, k => k.type == 8);
        MoveTo(m.host, -6000f, 150f, -6000f);
        defender = Cell(1, 0).defenderShips.Single();

        // One defeated in battle holds it off for 900 s.
        Engine.RunUntil(defender.IsDone, 100);
        damageManager.DestroyShip(defender, false);
        MoveTo(m.host, 6000f, 150f, 6000f, 5);
        MoveTo(m.host, -6000f, 150f, -6000f);
        Assert.Empty(Cell(1, 0).defenderShips);
        gm.matchTimeElapsed += 900f;
        MoveTo(m.host, 6000f, 150f, 6000f, 5);
        MoveTo(m.host, -6000f, 150f, -6000f);
        Assert.Single(Cell(1, 0).defenderShips);
        Assert.Empty(Engine.Exceptions);
    }

    // J48: the host's ship (team 0) entering (1, 1), team 1's island with its defender, gets an attacker of its team
    // about 900 out from the island; leaving and coming back while the attacker lives brings no second one.
    [Fact]
    public void AShipEnteringTheOtherTeamsIslandGetsOneAttacker()
    {
        Match();
        List<shipManager> ships = GMData.GMDataScript.allAirships;
        int before = ships.Count;
        foreach (string cell in new[] { "1 1", "0 0", "1 1" })
        {
            ChatTests.Say("/tp " + cell);
            Engine.RunFrames(50); // the ship tells the map its cell each second
        }
        shipManager attacker = ships.Skip(before).Single();
        Assert.Equal(("ShipBase(Clone)", 0, true), (attacker.name, attacker.team, attacker.isAI));
        Assert.InRange((attacker.transform.position - Cell(1, 1).transform.position).magnitude, 700f, 1100f);
        Assert.Empty(Engine.Exceptions);
    }

    // The host's ship, its player on deck, flown to the centre of cell (x, y) (the world shifts there); the second player's
    // client reports the same cell.
    static void Fly(MatchScene.Match m, int x, int y)
    {
        Vector2Int to = new Vector2Int(x, y) - Cells.currentCell;
        m.HostShip.transform.position = new Vector3(to.x * 1024f, 150f, to.y * 1024f);
        MatchScene.Send(m, "CmdSetCell", w => { w.WritePackedUInt32((uint)x); w.WritePackedUInt32((uint)y); });
        Engine.RunFrames(50);
    }

    // J23, J48: the encounters the cells roll as the players arrive near them, with the rolls Random gives: a race
    // announced, the escort's artifact at (1, 0) (following the world's shift), cargo ships at the centres of open-water
    // cells, the synthesizer on (0, 1) started (the ship over it takes control), the installation placed on (1, 1) and
    // its ship spawned when a player next comes near; a player joining later is told of the artifact and the synthesizer.
    [Fact]
    public void ArrivalsBringTheCellsEncounters()
    {
        MatchScene.Match m = Match();
        GMData gm = GMData.GMDataScript;
        m.host.pc.SnapToPosition(m.HostShip.transform.position + Vector3.up * 1.5f, m.HostShip.transform);
        Assert.Contains(ChatManager.chatManager.chatMessages, t => t.text == "A race starts in 180 seconds.");
        Assert.Equal(new Vector3(1024f, 0f, 0f), gm.escortArtifact.transform.position);
        Assert.Equal(new Vector3(1024f, 0f, 0f), Sent(m, "RpcSetEscortPosition").First().ReadVector3());

        Fly(m, 4, 4);
        Assert.Equal(Cell(1, 0).transform.position, gm.escortArtifact.transform.position);
        shipManager cargo = gm.allAirships.Last(s => s.team == gm.teamData.Length - 1 && !s.isAI && !Prefabs.Islands.Contains(Cells.GetCellOfPosition(s.transform.position))
            && (s.transform.position - Cells.WorldPositionOfCell(Cells.GetCellOfPosition(s.transform.position)) - Vector3.up * 30f).magnitude < 5f);
        shipManager abandoned = MatchScene.SpawnShip(Prefabs.SmallShip(), new Vector3(0f, 150f, 300f), 1, false); // team 1 has nobody

        Fly(m, 1, 1);
        Assert.True(abandoned.sProps.destroyed);
        CaptureSynthesizer synth = Cell(0, 1).synthesizer;
        Assert.Same(synth, gm.activeSynthesizer);
        Assert.True(synth.activeEffect.activeSelf);
        NetworkReader started = Sent(m, "RpcSetActiveSynthesizer").Single();
        Assert.Equal((0u, 1u), (started.ReadPackedUInt32(), started.ReadPackedUInt32()));
        Assert.Same(Cell(1, 1), gm.installationCell);
        NetworkReader placed = Sent(m, "RpcSyncInstallationLocation").Single();
        Assert.Equal((1u, 1u), (placed.ReadPackedUInt32(), placed.ReadPackedUInt32()));
        Assert.DoesNotContain(gm.allAirships, s => s.sProps.installationShip);
        Fly(m, 5, 5);
        Fly(m, 0, 1);
        Assert.Contains(cargo, gm.allAirships); // the players' cell changes leave the AI team's cargo ship on the open water
        shipManager guard = gm.allAirships.Single(s => s.sProps.installationShip);
        Assert.Equal(Cell(1, 1).installationSpawnSets[0].spawnPoints[0].position, guard.transform.position, new Near(10f));
        Assert.Equal(m.HostShip.gameObject, MatchScene.Sent(m, "RpcSetSynthesizerController").Last().args.ReadGameObject());

        MatchScene.Match third = MatchTests.JoinRunningMatch(out _);
        Assert.Equal(gm.escortArtifact.transform.position, Sent(third, "RpcSetEscortPosition").Single().ReadVector3());
        NetworkReader told = Sent(third, "RpcSetActiveSynthesizer").Single();
        Assert.Equal((0u, 1u), (told.ReadPackedUInt32(), told.ReadPackedUInt32()));
        Assert.Equal(m.HostShip.gameObject, MatchScene.Sent(third, "RpcSetSynthesizerController").Last().args.ReadGameObject());
        Assert.Empty(Engine.Exceptions);
    }

    // J48: hunt and rescue quarries appear about 900 out from their island, in the next free direction (a neighbour with a
    // ship is passed over, one with a safe spawn point gives that point), facing the island; a siege fort spawns at the
    // island's fort spawn unless a ship is within 300.
    [Fact]
    public void QuarriesFaceTheirIslandAndASiegeFortNeedsRoom()
    {
        MatchScene.Match m = Match();
        GMData gm = GMData.GMDataScript;
        CellData home = Cell(0, 0);
        shipManager busy = MatchScene.SpawnShip(Prefabs.SmallShip(), new Vector3(0f, 100f, 1200f), 1, false);
        Engine.RunFrames(60);
        Assert.Contains(busy, Cell(0, 1).shipsInCell);
        int ai = gm.teamData.Length - 1;
        shipManager[] quarries = new[] { home.SpawnHuntShip(0, ai), home.SpawnHuntShip(0, ai), home.SpawnHuntShip(0, ai),
            home.SpawnRescueShip(0, ai, false).GetComponent<shipManager>() };
        Vector3 safe = Cell(1, 0).genericSafeSpawnPoint.position;
        Assert.Equal(2, quarries.Count(q => q.transform.position == safe));
        foreach (shipManager q in quarries)
        {
            Vector3 toIsland = home.transform.position - q.transform.position;
            Assert.True(Vector3.Angle(q.transform.forward, new Vector3(toIsland.x, 0f, toIsland.z)) < 30f);
            Assert.True(new Vector2(toIsland.x, toIsland.z).magnitude > 600f);
            Assert.NotEqual(new Vector2Int(0, 1), Cells.GetCellOfPosition(q.transform.position));
            Assert.Equal(ai, q.team);
        }
        Assert.Equal(new[] { 10, 10, 10, 0 }, quarries.Select(q => q.bounty));

        CellData island = Cell(1, 1);
        Vector3 fortSpawn = island.expeditionSieges[0].fortressSpawn.position;
        m.HostShip.transform.position = fortSpawn + new Vector3(250f, 50f, 0f);
        Assert.Null(island.SpawnSiegeFort(0, m.host.pc));
        m.HostShip.transform.position = fortSpawn + new Vector3(350f, 50f, 0f);
        shipManager fort = island.SpawnSiegeFort(-1, m.host.pc);
        Assert.Equal((fortSpawn, 0, false), (fort.transform.position, fort.team, fort.isAI));
        Assert.Same(m.host.gameObject, fort.pilot);
        Assert.Same(fort.gameObject, gm.activeSiege);
        Engine.RunUntil(() => quarries.All(q => q.IsDone()) && fort.IsDone(), 200);
        Assert.Empty(Engine.Exceptions);
    }

    static string[] Borders(CellData cd)
    {
        InfluenceMapDisplay d = cd.influenceMapDisplay;
        return new[] { d.northBorder, d.eastBorder, d.southBorder, d.westBorder, d.northEastBorder, d.southEastBorder, d.northWestBorder, d.southWestBorder }
            .Select(b => b.enabled ? b.name : "").ToArray();
    }

    // J49, J52: influence bombs give an island to a clan at 600 (its neighbours get half) and its borders are drawn
    // against differently owned cells; the map shows the note and the owner and influencers of the cell under the
    // cursor, zooms with the wheel, pings where clicked (once a second) and clears the marker.
    [Fact]
    public void InfluenceDecidesOwnersBordersAndWhatTheMapShows()
    {
        MatchScene.Match m = Match();
        var owners = new List<string>();
        Cell(1, 0).influencerChangedEvent += c => owners.Add(c?.clanName ?? "none");
        Cell(1, 1).InfluenceBomb(new[] { new CellData.InfluenceStack(5, 400), new CellData.InfluenceStack(5, 300) });
        Assert.Equal(5ul, Cell(1, 1).GetOwnerID());
        Assert.Equal((0ul, 350), (Cell(1, 0).GetOwnerID(), Cell(1, 0).GetInfluences()[0].influence));
        Assert.Equal(new[] { "North", "East", "South", "West", "North East", "South East", "North West", "South West" }, Borders(Cell(1, 1)));
        Assert.All(Borders(Cell(1, 0)), b => Assert.Empty(b));
        Assert.Same(GMData.GMDataScript.GetClanData(5).flag.borderMaterial, Cell(1, 1).influenceMapDisplay.westBorder.sharedMaterial);

        // Less than 600 owns nothing; shared owners draw no border between them, and a corner takes the mesh of its sides.
        Cell(1, 0).InfluenceBomb(new[] { new CellData.InfluenceStack(5, 240) });
        Assert.Equal(0ul, Cell(1, 0).GetOwnerID());
        Cell(1, 0).InfluenceBomb(new[] { new CellData.InfluenceStack(5, 60) });
        Assert.Equal(new[] { 650, 850, 500 }, new[] { Cell(1, 0), Cell(1, 1), Cell(0, 1) }.Select(c => c.GetInfluences()[0].influence));
        Assert.Equal(5ul, Cell(1, 0).GetOwnerID());
        Assert.Equal(new[] { "North", "East", "", "West", "North East", "South East", "North West", "South West" }, Borders(Cell(1, 1)));
        InfluenceMapDisplay d = Cell(1, 1).influenceMapDisplay;
        Assert.Equal(new[] { 0, 1, 0, 2 }, new[] { d.northEastBorderMesh, d.southEastBorderMesh, d.northWestBorderMesh, d.southWestBorderMesh }.Select(f => System.Array.IndexOf(d.cornerMeshes, f.sharedMesh)));

        // A rival's 900 takes it over (the old clan's slot falls to nothing) and its half knocks clan 5 off (1, 1).
        Cell(1, 0).InfluenceBomb(new[] { new CellData.InfluenceStack(7, 900) });
        Assert.Equal((7ul, 0ul), (Cell(1, 0).GetOwnerID(), Cell(1, 1).GetOwnerID()));
        Assert.Equal(new[] { "Faction 5", "none", "Faction 7" }, owners);
        Assert.DoesNotContain("", Borders(Cell(1, 0)));
        Assert.All(Borders(Cell(1, 1)), b => Assert.Empty(b));

        UniversalInput.currentInput.iam.FindAction("tab").Press(); // the map screen
        Engine.RunFrames(2);
        MapCasting map = Object.FindObjectOfType<MapCasting>();
        RectTransform rect = (RectTransform)Engine.Get(map, "mapRect");
        Camera cam = Object.FindObjectsOfType<Camera>().Single(c => c.name == "Map Camera");
        var input = UniversalInput.currentInput.iam;
        string Shown(string text) => ((TMP_Text)Engine.Get(map, text)).text;
        void Hover(Vector3 world)
        {
            Vector3 d = (world - cam.transform.position) / cam.orthographicSize * rect.sizeDelta.x / 2f;
            input.FindAction("MousePosition").Set(new Vector2(rect.position.x + d.x, rect.position.y + d.z));
            Engine.RunFrames(2);
        }
        Assert.Equal(new Vector3(6144f, 900f, 6144f), cam.transform.position);
        Assert.Equal(7168f, cam.orthographicSize);

        Hover(Cell(1, 0).transform.position + new Vector3(100f, 0f, 100f));
        Assert.Equal(("", "Island 1 0"), (Shown("outputText"), Shown("locationName")));
        Assert.Equal("<align=\"center\">Faction 7<align=\"left\">\n\nInfluencers:\n900: Faction 7\n\n\nFactories controlled: 1\nActive attacks: 0\n\nFaction Facilities:\nNone", Shown("locationInfo"));
        Image flag = (Image)Engine.Get(map, "ownerImage");
        Assert.True(flag.gameObject.activeSelf);
        Assert.Same(GMData.GMDataScript.GetClanData(7).flag.blipCoreMaterial, flag.material);
        Hover(Cell(0, 0).transform.position + new Vector3(100f, 0f, 100f));
        Assert.Equal(("Island 0 0", "Island 0 0"), (Shown("outputText"), Shown("locationName")));
        Hover(new Vector3(5000f, 0f, 5000f));
        Assert.Equal(("", "Open Waters"), (Shown("outputText"), Shown("locationName")));
        Assert.Equal("<align=\"center\">Uncontrolled<align=\"left\">\n\nInfluencers:\nNone\n\nFaction Facilities:\nNone", Shown("locationInfo"));
        Assert.False(flag.gameObject.activeSelf);

        // Click to ping, again within the second to no effect; the captain clears its marker.
        GMData.GameTeamData team = GMData.GMDataScript.teamData[0];
        input.FindAction("Lmb").Press();
        Engine.RunFrames(2);
        Assert.True(team.captainPingPlaced);
        Assert.Equal(new Vector3(5000f, 150f, 5000f), team.captainPingLocation, new Near(1f));
        Hover(new Vector3(3000f, 0f, 3000f));
        input.FindAction("Lmb").Release();
        input.FindAction("Lmb").Press();
        Engine.RunFrames(2);
        Assert.Equal(new Vector3(5000f, 150f, 5000f), team.captainPingLocation, new Near(1f));
        map.RemoveCaptainMarker();
        Engine.RunFrames(1);
        Assert.False(team.captainPingPlaced);

        // The wheel zooms in, down to the smallest map, and the camera follows the player within the map.
        input.FindAction("wheel").Set(50f);
        Engine.RunFrames(10);
        Assert.Equal(6168f, cam.orthographicSize, 0);
        Engine.RunFrames(100);
        Assert.Equal(2048f, cam.orthographicSize);
        Assert.Equal(new Vector3(1024f, 900f, 1024f), cam.transform.position);

        // Off the map the note goes and the cell's info stays.
        Hover(Cell(0, 0).transform.position);
        input.FindAction("MousePosition").Set(new Vector2(10f, 10f));
        Engine.RunFrames(1);
        Assert.Equal(("", "Island 0 0"), (Shown("outputText"), Shown("locationName")));
        Assert.Empty(Engine.Exceptions);
    }

    // J50: in a battlefield match the capture points start from their island's owner and tick every 6 s: one team's
    // ships over a point (above 20) move it toward that team, by 5 plus a point per 6000 mass; at the end it takes the
    // island and the team a point. Both teams there, or defenders of the owner, hold it.
    [Fact]
    public void ShipsOverACapturePointTakeTheIslandForTheirTeam()
    {
        MatchScene.Register();
        Engine.RegisterScene(MatchScene.LobbyIndex, MatchScene.LobbyName, () =>
        {
            MatchScene.Lobby();
            DMTeamManager.DMTM.ServerSetGameMode(GameModesData.GameModes.battlefield);
        });
        MatchScene.Match m = MatchScene.Host();
        GMData gm = GMData.GMDataScript;
        shipManager defender = Cell(1, 0).defenderShips.Single(); // the neutral island's defender holds it from both teams
        Engine.RunUntil(defender.IsDone, 100);
        damageManager.DestroyShip(defender, false);
        Assert.Equal(4, gm.pointsToWin);
        Assert.Equal(new[] { 0, 10, 10, 20 }, Cells.cellsOnMap.Select(c => c.capturePoint.treeHP));
        BFCapturePoint point = Cell(1, 0).capturePoint;
        shipManager blue = m.HostShip, red = MatchScene.SpawnShip(Prefabs.SmallShip(), point.transform.position + new Vector3(30f, 60f, 0f), 1, false);
        blue.rb.isKinematic = red.rb.isKinematic = true;
        blue.transform.position = red.transform.position;
        Engine.RunFrames(320);
        Assert.Equal(10, point.treeHP);
        red.transform.position += Vector3.down * 150f;
        Assert.True(Engine.RunUntil(() => point.treeHP == 5, 305));
        Assert.Equal(-1, Cell(1, 0).islandOwner);
        Assert.True(Engine.RunUntil(() => point.treeHP == 0, 305));
        Assert.Equal(0, Cell(1, 0).islandOwner);
        Assert.Equal(new[] { 1, 0 }, gm.teamData.Take(2).Select(t => t.points));
        Assert.Equal(gm.blueTeamColor, ((SpriteRenderer)Engine.Get(point, "controlSpriteMap")).color);
        Assert.Equal(new[] { 5, 0 }, Sent(m, "RpcSyncTree").Select(r => { r.ReadPackedUInt32(); r.ReadPackedUInt32(); r.ReadPackedUInt32(); return (int)r.ReadPackedUInt32(); }));
        Engine.RunUntil(() => UI_HUDManager.HUDCanvas.popupTitle.text == "Island 1 0 Captured by Allies", 300);

        // Red's defenders there keep blue off (1, 1).
        point = Cell(1, 1).capturePoint;
        blue.transform.position = point.transform.position + new Vector3(30f, 60f, 0f);
        Cell(1, 1).undefeatedDefenders = 1;
        Engine.RunFrames(320);
        Assert.Equal(20, point.treeHP);
        Assert.Empty(Engine.Exceptions);
    }

    // J51: a player's hits fell a tree (it drops its cargo, and takes no more hits); a client that asks for a cell gets its damaged trees in
    // batches of 16, the last padded with its last tree; when the last player leaves, the trees grow back and the
    // dropped cargo goes.
    [Fact]
    public void TreesTakeHitsSyncInBatchesAndGrowBack()
    {
        MatchScene.Match m = Match();
        CellData cd = Cell(0, 0);
        pseudoTree[] trees = cd.lc.AllTrees.Where(t => t.gameObject.activeSelf && !(t is BFCapturePoint)).Take(17).ToArray();
        Assert.Equal(17, trees.Length);
        foreach (pseudoTree t in trees)
            t.DamageTree();
        for (int i = 0; i < 5; i++)
            trees[0].DamageTree();
        Engine.RunFrames(1);
        Assert.Equal(new[] { 0, 4 }, trees.Select(t => t.treeHP).Distinct().OrderBy(h => h));
        Assert.False(trees[0].gameObject.activeSelf);
        trees[0].DamageTree();
        Assert.Equal(21, Sent(m, "RpcDamageTree").Count());
        CargoParcel wood = GMData.GMDataScript.allParcels.Single(p => p);
        Assert.Equal(CargoParcel.CargoItem.wood, wood.cargoType);
        Assert.Single(Sent(m, "RpcRequestParcel"));

        // The second player's client asks for the cell (as it does when the cell comes close).
        MatchScene.Send(m, "CmdRequestCellSync", w => { w.WritePackedUInt32(0); w.WritePackedUInt32(0); });
        Engine.RunFrames(10);
        var batches = Sent(m, "RpcSyncMultipleTreeDamage").Where(r => r.ReadPackedUInt32() == 0 & r.ReadPackedUInt32() == 0)
            .Select(r => Unity.GeneratedNetworkCode._ReadArrayTreeSyncBatch_None(r)).ToList();
        var capture = new commands.TreeSyncBatch((ushort)cd.capturePoint.treeID, 0);
        var expected = trees.Select(t => (t.treeID, t.treeHP)).Append((capture.id, capture.hp)).OrderBy(t => t.Item1).ToList();
        Assert.Equal(expected.Take(16), batches[^2].Select(b => ((int)b.id, (int)b.hp)));
        Assert.Equal(expected.Skip(16).Concat(Enumerable.Repeat(expected[^1], 14)), batches[^1].Select(b => ((int)b.id, (int)b.hp)));

        m.secondConnection.Disconnect();
        MoveTo(m.host, 6000f, 150f, 6000f, 20);
        Assert.All(trees, t => Assert.Equal(5, t.treeHP));
        Assert.False(wood);
        Assert.Empty(Engine.Exceptions);
    }
}

class Near : IEqualityComparer<Vector3>
{
    readonly float d;
    public Near(float d) => this.d = d;
    public bool Equals(Vector3 a, Vector3 b) => (a - b).magnitude < d;
    public int GetHashCode(Vector3 v) => 0;
}
