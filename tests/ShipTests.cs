using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Ships as the game builds them in a hosted match (J26 to J35), the hangar's shading (J27) and part icons (J10).</summary>
public class ShipTests : EngineTest
{
    // The small ship with extra parts: (part id, x, y, z, yaw, weapon group).
    static SaveData3 Ship(params (int id, float x, float y, float z, float yaw, int group)[] extra)
    {
        SaveData3 s = Prefabs.SmallShip();
        return new SaveData3
        {
            objID = s.objID.Concat(extra.Select(e => e.id)).ToArray(),
            position = s.position.Concat(extra.Select(e => new Vector3(e.x, e.y, e.z))).ToArray(),
            rotation = s.rotation.Concat(extra.Select(e => Quaternion.Euler(0f, e.yaw, 0f))).ToArray(),
            groupNum = s.groupNum.Concat(extra.Select(e => e.group)).ToArray()
        };
    }

    static shipManager Host(SaveData3 design)
    {
        MatchScene.Register();
        return MatchScene.Host(false, design).HostShip;
    }

    static shipPart Part(shipManager sm, int id) => sm.sProps.parts.First(p => p.buildGO.GetComponent<cubeProps>().objID == id);
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(name));

    // A hit as a weapon sends it: the local player's command, applied by the server.
    static void Hit(shipPart p, int damage)
    {
        damageManager.DamagePart(p, damage);
        Engine.RunFrames(1);
    }

    // J26: the ship is charged its parts' cost per resource less the deductions (never below zero) and
    // weighs their mass; a parcel unboxes into its resource (an empty one into nothing); random picks
    // keep to their tables and skip the excluded cargo.
    [Fact]
    public void ShipCostAndMassUnboxingAndCargoPicks()
    {
        SaveData3 design = Prefabs.SmallShip();
        shipManager sm = Host(design);
        buildPrefabs bpf = buildPrefabs.bpf;
        Assert.Equal(new[] { 0, 213, 0, 0, 0 }, sm.sProps.shipCost); // its 223 wood less the scene's deduction of 10
        Assert.Equal(22.3f, bpf.GetMassFromSave(design), 3);
        Engine.Set(bpf, "resourceCostDeductions", new[] { 5, 500 });
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, bpf.GetShipCostFromSave(design));

        Assert.Equal(10, bpf.UnboxParcel(CargoParcel.CargoItem.food, out int food));
        Assert.Equal((int)CargoParcel.CargoItem.food, food);
        Assert.Equal(10, bpf.UnboxParcel(CargoParcel.CargoItem.driedapples, out int apples));
        Assert.Equal((int)CargoParcel.CargoItem.gold, apples);
        Assert.Equal(0, bpf.UnboxParcel(-1, out int none));
        Assert.Equal(0, none);

        var r = new System.Random(7);
        int wood = (int)CargoParcel.CargoItem.wood;
        Assert.All(Enumerable.Range(0, 30).Select(_ => bpf.GetRandomDeliverable(r, wood)), c => Assert.Equal((int)CargoParcel.CargoItem.food, c));
        Assert.Equal(new[] { wood, (int)CargoParcel.CargoItem.food }, Enumerable.Range(0, 30).Select(_ => bpf.GetRandomDeliverable(r)).Distinct().OrderBy(c => c));
        Assert.Equal((int)CargoParcel.CargoItem.gold, bpf.GetRandomReward(r));
        Assert.Equal((int)CargoParcel.CargoItem.driedapples, bpf.GetRandomSmugglingCargo(r));
        Assert.Contains(bpf.GetRandomShipCargo(), new[] { CargoParcel.CargoItem.supplies, CargoParcel.CargoItem.wood });
        Assert.Empty(Engine.Exceptions);
    }

    // J27: in the hangar a part the ghost cube touches shades invalid until the ghost moves on (not
    // while the ghost is hidden); "/showautohammered" shades the auto-hammered parts.
    [Fact]
    public void HangarPartsShadeValidCollidingOrAutoHammered()
    {
        Scenes.Register();
        SceneManager.LoadScene("build");
        Engine.RunFrames(2);
        focus f = garage.garageObj.fc;
        cubeProps[] parts = garage.garageObj.partsThatExist.ToArray();
        Material Shade(int i) => parts[i].GetComponent<Renderer>().sharedMaterial;
        Material own = Shade(1), pad = Shade(3); // a hull block's and the cargo pad's own
        Collider ghost = f.ghostCube.GetComponent<Collider>();

        Engine.Call(parts[1], "OnTriggerEnter", ghost);
        Engine.Call(parts[3], "OnTriggerEnter", new GameObject("Crate").AddComponent<BoxCollider>());
        Assert.Same(f.invalidMaterial, Shade(1));
        Assert.Same(pad, Shade(3));
        f.MoveGhost(Vector3.up * 9f);
        Assert.Same(own, Shade(1));
        f.ghostCube.hidden = true;
        Engine.Call(parts[1], "OnTriggerEnter", ghost);
        Assert.Same(own, Shade(1));

        parts[2].autohammered = true;
        ChatManager.chatManager.ParseLocalCommand("showautohammered");
        Assert.Same(f.coveredByAutoHammerMaterial, Shade(2));
        Assert.Same(pad, Shade(3));
        Assert.Empty(Engine.Exceptions);
    }

    // J27: a part's faces (direction from the normal, reach by type), its cost added into a total
    // (a wrong-sized total is refused) and its alternates (first matching face type).
    [Fact]
    public void PartFacesCostsAndAlternates()
    {
        var thin = new cubeProps.PartConnection(Vector3Int.zero, new Vector3Int(0, -1, 0), 4);
        var large = new cubeProps.PartConnection(new Vector3Int(1, 1, 1), new Vector3Int(0, 0, 1), 5);
        Assert.Equal(cubeProps.ConnectionDirection.down, thin.connectionDirection);
        Assert.Equal(Vector3.down * 0.25f, thin.GetConnectionDirectionAndLength());
        Assert.Equal(new Vector3Int(0, 0, 1), large.GetConnectionDirectionInt());
        Assert.Equal(Vector3.forward * 1.875f, large.GetConnectionDirectionAndLength());
        Assert.Equal(Color.blue, large.GetConnectionColor());

        Prefabs.Register();
        var cost = new cubeProps.PartCost(CargoParcel.CargoItem.wood, 5, CargoParcel.CargoItem.food, 2, CargoParcel.CargoItem.wood, 1);
        int[] total = new int[5];
        cost.AddToTotal(total, 2);
        cost.AddToTotal(new int[3]);
        Assert.Equal(new[] { 0, 12, 0, 4, 0 }, total);
        Assert.Contains("adding to wrong size array", Engine.Logs);

        cubeProps cp = Prefabs.Parts()[Prefabs.Hull].GetComponent<cubeProps>();
        Assert.False(cp.GetAlternatePart(1, out int p));
        cp.SetupAlternates(Prefabs.Parts()[Prefabs.Armour].GetComponent<cubeProps>(), 3);
        Assert.True(cp.GetAlternatePart(3, out p));
        Assert.Equal(Prefabs.Armour, p);
        Assert.False(cp.GetAlternatePart(1, out p));
    }

    // J28: initialize gives the ship its parts' hp, mass and centre of mass; a part shot dead drops
    // its debris for 2 s and takes its mass away, shifting the centre from it; an AI ship's parts
    // have half hp; a ship with fewer than 5 living parts is destroyed.
    [Fact]
    public void PartLifeGivesAndTakesHpMassAndCentre()
    {
        shipManager sm = Host(Ship((Prefabs.Armour, 0, -1, 0, 0, -1)));
        shipPart armour = Part(sm, Prefabs.Armour), hull = sm.sProps.parts[0];
        Vector3 com = sm.sProps.parts.Aggregate(Vector3.zero, (c, p) => c + p.props.mass * p.transform.localPosition) / 24.3f;
        Assert.Equal(24.3f, sm.rb.mass, 3);
        Assert.True((com - sm.rb.centerOfMass).magnitude < 0.001f);
        Assert.Equal(300, hull.hp);

        Hit(hull, 120);
        Assert.Equal(180, hull.hp);
        Hit(armour, 5000);
        Assert.False(armour.alive);
        Assert.Equal(0, armour.hp);
        Assert.Equal(1, Count("Armour Debris"));
        Assert.Equal(22.3f, sm.rb.mass, 3);
        Assert.Equal(28, sm.livingParts);
        Assert.True(sm.rb.centerOfMass.y > com.y);
        Engine.RunFrames(101);
        Assert.Equal(0, Count("Armour Debris"));

        shipManager ai = MatchScene.SpawnShip(Prefabs.SmallShip(), sm.transform.position + Vector3.right * 50f, 2);
        Assert.Equal(150, ai.sProps.parts[0].hp);
        int[] kept = { 15, 5, 0, 1, 10 }; // the helm (the root) and hull joined to it
        foreach (shipPart p in ai.sProps.parts.Where(p => !kept.Contains(p.partNum)))
            commands.cmds.DamagePart(p, 1000);
        Assert.Equal(5, ai.livingParts);
        Assert.False(ai.sProps.destroyed);
        commands.cmds.DamagePart(ai.sProps.parts[1], 1000);
        Assert.True(ai.sProps.destroyed);
        Engine.RunFrames(1);
        Assert.False(ai);
        Assert.Empty(Engine.Exceptions);
    }

    // J28: the helm is the ship's root: a part no longer joined to it through living parts dies with the part it
    // stood on, by a hit (the port cannon's hull block) or by many-part damage (the starboard one's), and the
    // second player is told which parts died.
    [Fact]
    public void PartsCutOffFromTheHelmDie()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(false, Prefabs.SmallShip());
        shipManager sm = m.HostShip;
        Hit(sm.sProps.parts[2], 1000);
        m.host.CallCmdDamageManyParts(sm.gameObject, new[] { 12 }, 1000, 0);
        Engine.RunFrames(1);
        Assert.Equal(new[] { 2, 12, 24, 25 }, sm.sProps.parts.Where(p => !p.alive).Select(p => (int)p.partNum));
        Assert.Equal(24, sm.livingParts);
        Assert.Equal(new[] { "2,24", "12,25" }, MatchScene.Sent(m, "RpcPropagateDamage").Select(r => string.Join(",", Unity.GeneratedNetworkCode._ReadArrayInt32_None(r.args))));
        Assert.Empty(Engine.Exceptions);
    }

    // J28: a client applies the hp update the server sends (SyncHP): the drop runs the damage effects
    // and a part at zero dies.
    [Fact]
    public void HpUpdateAppliesDamageAndKills()
    {
        shipManager sm = Host(Prefabs.SmallShip());
        shipManager copy = MatchScene.SpawnShip(Prefabs.SmallShip(), sm.transform.position + Vector3.right * 50f, 0, false);
        Hit(sm.sProps.parts[16], 120);
        Hit(sm.sProps.parts[20], 500);
        ushort[] hps = sm.sProps.parts.Select(p => (ushort)p.hp).ToArray();

        Engine.Call(commands.cmds, "RpcSyncAllAirshipHPs", copy.gameObject, hps);
        Assert.Equal(30, copy.sProps.parts[16].hp);
        Assert.Equal(19, copy.totalLift);
        Assert.False(copy.sProps.parts[20].alive);
        Assert.Equal(27, copy.livingParts);
        Assert.Empty(Engine.Exceptions);
    }

    // J29: the parts' state entries (capacitor level, scrap, open door, mount heading) written on one
    // ship reach the same fields of another copy through the network; a batch for a ship still being
    // built is set aside.
    [Fact]
    public void PartStateSyncReachesTheOtherCopy()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(false, Ship((Prefabs.AutoRepairer, -1, 1, 1, 0, 1)));
        shipManager sm = m.HostShip;
        shipManager copy = MatchScene.SpawnShip(sm.sProps.buildInstructions.save, sm.transform.position + Vector3.right * 50f, 0, false);
        Part(sm, Prefabs.AutoRepairer).GetComponent<scrapBox>().scrapCount = 1.5f;
        Part(sm, Prefabs.Door).GetComponent<Door>().Activate(m.host.pc);
        Part(sm, Prefabs.Mount).GetComponent<Turnable>().desiredTurn = 0.75f;
        Engine.RunFrames(100);
        Hit(Part(sm, Prefabs.Capacitor), 1);

        // What the server's resync gathers, received by the other copy.
        var message = new shipPart.BuildableSyncMessage(copy.gameObject, commands.cmds);
        foreach (shipPart p in sm.sProps.parts)
            p.syncState?.Invoke(message);
        commands.cmds.RpcSendSyncBatch(message.GetFinal());
        Assert.Equal(40, Part(copy, Prefabs.Capacitor).GetComponent<Capacitor>().pressureStored);
        Assert.Equal(1.5f, Part(copy, Prefabs.AutoRepairer).GetComponent<scrapBox>().scrapCount);
        Assert.True(Part(copy, Prefabs.Door).GetComponent<Door>().isActive);
        Assert.Equal(0.75f, Part(copy, Prefabs.Mount).GetComponent<Turnable>().desiredTurn, 3);

        shipManager building = AirshipGenerator.AsyncFileToShip(Prefabs.SmallShip(), Vector3.one, Quaternion.identity, commands.cmds, 7, 2).GetComponent<shipManager>();
        message.ship = building.gameObject;
        commands.cmds.RpcSendSyncBatch(message.GetFinal());
        Assert.Contains("Got sync data for unfinished ship", Engine.Logs);
        Assert.Empty(Engine.Exceptions);
    }

    // J29: the entries of the crew's parts (a turret's gunner, a sail's furl, a lit spotlight, a seat's rider riding
    // hands-free, the refinery's smelting and ready parcels, a cabinet's count, a sub vehicle's last pilot and dock)
    // written on the host's ships reach the same fields of other copies.
    [Fact]
    public void CrewPartStateSyncReachesTheOtherCopy()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(false, Prefabs.CrewShip());
        shipManager sm = m.HostShip;
        SubVehicleDock dock = sm.GetComponentInChildren<SubVehicleDock>();
        shipManager sub = MatchScene.SpawnShip(Prefabs.SubShip(), dock.dockPoint.position, 0, false);
        shipManager copy = MatchScene.SpawnShip(sm.sProps.buildInstructions.save, sm.transform.position + Vector3.right * 50f, 0, false);
        shipManager subCopy = MatchScene.SpawnShip(Prefabs.SubShip(), sm.transform.position + Vector3.left * 50f, 0, false);
        Part(sm, Prefabs.Turret).GetComponent<turret>().MountRemoteUser(m.second.gameObject);
        Part(sm, Prefabs.Sail).GetComponent<Sail>().SetTrim(0f, 0.25f);
        Part(sm, Prefabs.Spotlight).GetComponent<TurnableSpotlight>().Toggle(true);
        Rideable seat = Part(sm, Prefabs.Seat).GetComponent<Rideable>();
        seat.MountRemotePlayer(m.second.pc);
        seat.EnableHandsFree();
        ResourceRefiner refinery = Part(sm, Prefabs.Refinery).GetComponent<ResourceRefiner>();
        refinery.AddParcel(false);
        refinery.ReadyParcelToTake();
        refinery.AddParcel(false);
        Part(sm, Prefabs.ToolCabinet).GetComponent<toolCabinent>().toolCount = 1;
        dock.DockVehicle(sub.GetComponentInChildren<SubVehicle>());
        sub.GetComponentInChildren<SubVehicle>().SyncLastUser(m.host);

        foreach (var (from, to) in new[] { (sm, copy), (sub, subCopy) })
        {
            var message = new shipPart.BuildableSyncMessage(to.gameObject, commands.cmds);
            foreach (shipPart p in from.sProps.parts)
                p.syncState?.Invoke(message);
            commands.cmds.RpcSendSyncBatch(message.GetFinal());
        }
        Assert.Same(m.second.pc, Part(copy, Prefabs.Turret).GetComponent<turret>().user);
        Assert.Equal(0.25f, Part(copy, Prefabs.Sail).GetComponent<Sail>().desiredFolded);
        Assert.True(Part(copy, Prefabs.Spotlight).GetComponent<TurnableSpotlight>().lightObject.activeSelf);
        Assert.Equal((m.second.pc, true), (Part(copy, Prefabs.Seat).GetComponent<Rideable>().rider, Part(copy, Prefabs.Seat).GetComponent<Rideable>().handsFree));
        Assert.Equal((1, 1), (Part(copy, Prefabs.Refinery).GetComponent<ResourceRefiner>().parcels, Part(copy, Prefabs.Refinery).GetComponent<ResourceRefiner>().readyParcels));
        Assert.Equal(1, Part(copy, Prefabs.ToolCabinet).GetComponent<toolCabinent>().toolCount);
        SubVehicle docked = subCopy.GetComponentInChildren<SubVehicle>();
        Assert.Equal((m.host, dock), (docked.lastUser, docked.dock)); // the dock its ship's netId names
        Assert.Empty(Engine.Exceptions);
    }

    // J30: balloons lift the ship (centre of lift between them) and a hit balloon loses lift, so
    // the ship sinks; with the holder's group on, ballast holds the altitude it had, without windup.
    [Fact]
    public void BalloonsLiftAndTheHolderKeepsAltitude()
    {
        SaveData3 design = Ship((Prefabs.AltitudeHold, -1, 1, 1, 0, 3));
        design.groupNum[19] = 3;
        shipManager sm = Host(design);
        Assert.Equal(24, sm.totalLift);
        Assert.Equal(new Vector3(0f, 2f, 1f / 3f), sm.CoL);
        float y = sm.transform.position.y;
        Engine.RunFrames(100);
        Assert.True(sm.transform.position.y > y + 3f);

        sm.playerInputFireAft = true;
        Engine.RunFrames(2);
        float held = sm.transform.position.y;
        Engine.RunFrames(800);
        Assert.InRange(sm.transform.position.y, held - 5f, held + 5f);
        Assert.True(sm.maintainAltitude);
        // Kept 20 m under it for 8 s, the holder pushes down again a metre above it (the integral stays within ±1).
        void Pin(float at, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                sm.transform.position = new Vector3(sm.transform.position.x, at, sm.transform.position.z);
                sm.rb.velocity = Vector3.zero;
                Engine.RunFrames(1);
            }
        }
        Pin(held - 20f, 400);
        Assert.True(Engine.RunUntil(() => sm.transform.position.y > held + 1f));
        Assert.Equal(-1f, sm.altitudeMaintainLift);

        sm.playerInputFireAft = false;
        Pin(held, 1);
        Hit(sm.sProps.parts[16], 120);
        Assert.Equal(19, sm.totalLift);
        y = sm.transform.position.y;
        Engine.RunFrames(200);
        Assert.True(sm.transform.position.y < y - 3f);
        Assert.Empty(Engine.Exceptions);
    }

    // J30: a boat (floats for balloons) is a watercraft, as the server's check of a ship a player sends also finds; it
    // comes to rest on the water with its centre of mass as deep as its mass less the floats' submerged share (a tenth
    // of their buoyancy) over their buoyancy per metre; a hurt float gives less of that share and the boat settles deeper.
    [Fact]
    public void FloatsHoldABoatAtRestOnTheWater()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(false, Prefabs.SmallShip());
        MatchScene.Send(m, "CmdSendShip", w => Unity.GeneratedNetworkCode._WriteSaveData3_None(w, Prefabs.Boat()));
        Engine.RunFrames(2);
        Assert.True(m.secondLobby.waterCraft && !m.secondLobby.airship);
        shipManager boat = MatchScene.SpawnShip(Prefabs.Boat(), new Vector3(150f, 0f, 150f), 0, false);
        Assert.True(boat.waterCraft);
        float Depth() => -boat.transform.TransformPoint(boat.rb.centerOfMass).y;
        Engine.RunFrames(250);
        Assert.Equal((22.3f - 3f) / 30f, Depth(), 2);
        Assert.Equal(0f, boat.rb.velocity.y, 2);
        Hit(Part(boat, Prefabs.Float), 100);
        Engine.RunFrames(250);
        Assert.Equal((22.3f - 3f + 1f / 3f) / 30f, Depth(), 2);
        Assert.Empty(Engine.Exceptions);
    }

    // J31: props spool to the throttle and push the ship forward; the engine's pressure covers their
    // draw (the gauge and smoke show the demand), a drained capacitor fills from the surplus and
    // covers a hit engine's shortfall until it runs dry; an exhaust under water gives no pressure;
    // the last engine lost leaves a smoke screen and beats the ship; a capacitor lost leaves one too.
    [Fact]
    public void PropsPushEnginesSupplyPressureCapacitorsStoreIt()
    {
        shipManager sm = Host(Ship((Prefabs.Manometer, 1, 1, 1, 0, -1)));
        engine eng = Part(sm, Prefabs.EngineBlock).GetComponent<engine>();
        Capacitor cap = Part(sm, Prefabs.Capacitor).GetComponent<Capacitor>();
        Animator gauge = Part(sm, Prefabs.Manometer).GetComponent<manometer>().controller;
        Hit(cap.partData, 1);
        sm.playerInputFThrust = 1f;
        Engine.RunFrames(10);
        Assert.All(sm.sProps.thrustParts, p => Assert.Equal(20, p.speedMod));
        Engine.RunFrames(90);
        Assert.All(sm.sProps.thrustParts, p => Assert.Equal(150, p.speedMod));
        Assert.True(sm.rb.velocity.z > 0.3f);
        Assert.Equal((40, 20, 1f), (sm.pressureMax, sm.pressureReq, sm.efficiency));
        Assert.Equal(100, cap.pressureStored);
        Assert.Equal(0.245f, gauge.GetFloat("Blend"), 3);
        Assert.Equal(5.5f, eng.ps.emission.rateOverTimeMultiplier, 3);

        Hit(eng.partData, 200);
        Assert.Equal(16, sm.pressureMax);
        Engine.RunFrames(10);
        Assert.Equal((1f, 56), (sm.efficiency, cap.pressureStored));
        Engine.RunFrames(20);
        Assert.Equal((0.8f, 0), (sm.efficiency, cap.pressureStored));

        sm.transform.position = new Vector3(100f, -2f, 100f);
        Engine.RunFrames(2);
        Assert.Equal((0, 0f), (sm.pressureMax, sm.efficiency));
        Assert.Equal(0f, eng.ps.emission.rateOverTimeMultiplier);
        sm.transform.position = new Vector3(100f, 50f, 100f);
        Engine.RunFrames(1);
        Assert.Equal(16, sm.pressureMax);
        Hit(eng.partData, 50);
        Assert.Equal((1, true), (Count("Smoke Screen"), sm.sProps.defeated));
        Hit(cap.partData, 150);
        Assert.Equal(2, Count("Smoke Screen"));
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Smoke Screen") && (t.position - cap.transform.position).magnitude < 0.5f); // where it died
        Assert.Empty(Engine.Exceptions);
    }

    // J32: with its group on, the auto repair heals one damaged part near it by up to 100 hp a wave
    // (the nearest branch first) for one scrap, and stops when the scrap is gone; a repair request
    // within 30 s of damage is refused with the time left, later the parts get a third of their hp
    // back per wave.
    [Fact]
    public void AutoRepairHealsForScrapAndRepairsWaitOutDamage()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(false, Ship((Prefabs.AutoRepairer, -1, 1, 1, 0, 1)));
        shipManager sm = m.HostShip;
        scrapBox scrap = Part(sm, Prefabs.AutoRepairer).GetComponent<scrapBox>();
        shipPart balloon = sm.sProps.parts[16], hull = sm.sProps.parts[0];
        Hit(balloon, 140);
        Hit(hull, 200);
        sm.playerInputFireStarboard = true;
        Engine.RunFrames(1);
        Assert.Equal((200, 10, 2f), (hull.hp, balloon.hp, scrap.scrapCount));
        Engine.RunFrames(110);
        Assert.Equal((300, 10, 1f), (hull.hp, balloon.hp, scrap.scrapCount));
        Engine.RunFrames(110);
        Assert.Equal((110, 0f), (balloon.hp, scrap.scrapCount));
        Engine.RunFrames(110);
        Assert.Equal(110, balloon.hp);

        float left = 30f - (GMData.GMDataScript.matchTime - sm.timeLastDamaged);
        m.host.CallCmdRequestShipRepairs(sm.gameObject);
        Engine.RunFrames(1);
        Assert.Contains(ChatManager.chatManager.chatMessages, t => t.text == "Ship recently damaged. Available in: " + left.ToString("##.0") + " seconds");
        Assert.Equal(110, balloon.hp);
        Engine.RunFrames(1500);
        m.host.CallCmdRequestShipRepairs(sm.gameObject);
        Assert.Equal(150, balloon.hp);
        Assert.Empty(Engine.Exceptions);
    }

    // J33: the magnetic drive (forced into the forward group) charges for 10 s, launches the ship
    // along its nose and, released, cools down for 60 s; the repulsor pushes a ship nearby away.
    [Fact]
    public void MagneticDriveLaunchesAndRepulsorPushesAway()
    {
        shipManager sm = Host(Ship((Prefabs.MagDrive, 0, -1, -1, 0, -1), (Prefabs.Repulsor, 0, -1, 1, 0, 1)));
        MagneticDrive drive = Part(sm, Prefabs.MagDrive).GetComponent<MagneticDrive>();
        Assert.Equal(2, drive.GetComponent<shipPart>().groupNum);
        Assert.True(sm.canFastTravel);
        sm.playerInputFireForward = true;
        Engine.RunFrames(499);
        Assert.Equal(0f, sm.rb.velocity.z, 1);
        Engine.RunFrames(20);
        Assert.True(sm.rb.velocity.z > 20f);
        sm.playerInputFireForward = false;
        Engine.RunFrames(1);
        float cooling = (float)Engine.Get(drive, "chargeLevel");
        Assert.InRange(cooling, -60f, -59f);
        sm.playerInputFireForward = true;
        Engine.RunFrames(100);
        Assert.Equal(cooling + 2f, (float)Engine.Get(drive, "chargeLevel"), 3);
        Assert.False((bool)Engine.Get(drive, "discharging"));

        sm.playerInputFireForward = false;
        shipManager other = MatchScene.SpawnShip(Prefabs.SmallShip(), sm.transform.position + Vector3.forward * 12f, 2, false);
        sm.rb.velocity = other.rb.velocity = Vector3.zero;
        Engine.RunFrames(50);
        Vector3 before = other.rb.velocity;
        sm.playerInputFireStarboard = true;
        Engine.RunFrames(10);
        Assert.True(other.rb.velocity.z - before.z > 1f);
        Assert.Empty(Engine.Exceptions);
    }

    // J34: a ram moving into another ship's part damages it by its speed (capped), once per part,
    // and the ship cools down for 10 s; a glancing or slow contact deals nothing; a hit on another ram's
    // spike counts for that ram.
    [Fact]
    public void RamDamagesWhatItHitsThenCoolsDown()
    {
        shipManager sm = Host(Ship((Prefabs.RamBow, 0, 0, 3, 0, -1)));
        shipManager other = MatchScene.SpawnShip(Prefabs.SmallShip(), sm.transform.position + Vector3.forward * 6f, 2, false);
        Ram ram = Part(sm, Prefabs.RamBow).GetComponent<Ram>();
        Collider bow = other.sProps.parts[12].GetComponent<Collider>(), side = other.sProps.parts[1].GetComponent<Collider>();

        sm.rb.velocity = new Vector3(3f, 0f, 3f);
        Engine.Call(ram, "OnTriggerEnter", side);
        sm.rb.velocity = new Vector3(0f, 0f, 3f);
        Engine.Call(ram, "OnTriggerEnter", bow);
        Engine.RunFrames(1);
        Assert.Equal(300, other.sProps.parts[1].hp);
        Assert.InRange(ram.speedInDamage, 250f, 300f);
        Assert.Equal(300 - (int)ram.speedInDamage, other.sProps.parts[12].hp);
        Assert.InRange(sm.rammingCD, 9.9f, 10f);

        Engine.Call(ram, "OnTriggerEnter", bow);
        Engine.RunFrames(1);
        Assert.Equal(300 - (int)ram.speedInDamage, other.sProps.parts[12].hp);
        Engine.RunFrames(500);
        sm.rb.velocity = new Vector3(0f, 0f, 30f);
        Engine.Call(ram, "OnTriggerEnter", bow);
        Engine.RunFrames(1);
        Assert.False(other.sProps.parts[12].alive);
        Assert.Equal(3000, ram.speedInDamage);

        shipManager rammer = MatchScene.SpawnShip(Ship((Prefabs.RamBow, 0, 0, 3, 180, -1)), sm.transform.position + Vector3.forward * 10f, 2, false);
        shipPart theirs = Part(rammer, Prefabs.RamBow);
        sm.rb.velocity = new Vector3(0f, 0f, 3f);
        Engine.Call(ram, "OnTriggerEnter", theirs.GetComponentInChildren<subPart>().GetComponent<Collider>());
        Engine.RunFrames(1);
        Assert.Equal(400 - (int)ram.speedInDamage, theirs.hp);
        Assert.Empty(Engine.Exceptions);
    }

    // J35: a crate drops a parcel each time it has lost 100 hp more and splinters for 5 s when it
    // dies; a crow's nest dies with its mast; armour turned broadside gets 600 hp more; the flag puts
    // a bounty on the ship, blows against the ship's motion and its pole takes the ship's material.
    [Fact]
    public void PartDeathEffectsBuffsFlagAndMaterial()
    {
        shipManager sm = Host(Ship((Prefabs.Crate, 1, 1, 1, 0, -1), (Prefabs.Armour, 0, -1, 0, 90, -1), (Prefabs.Armour, 0, -1, 1, 0, -1), (Prefabs.Flag, 0, 2, 0, 0, -1), (Prefabs.Lookout, -1, 1, 1, 0, -1)));
        shipPart crate = Part(sm, Prefabs.Crate);
        int Parcels() => GMData.GMDataScript.allParcels.Count(p => p);
        Hit(crate, 250);
        Assert.Equal(1, Parcels());
        Hit(crate, 60);
        Assert.Equal(1, Parcels());
        Hit(crate, 40);
        Assert.Equal(2, Parcels());
        Assert.Equal(0, Count("Crate Splinters"));
        Hit(crate, 50);
        Assert.Equal(1, Count("Crate Splinters"));
        Engine.RunFrames(250);
        Assert.Equal(0, Count("Crate Splinters"));

        shipPart mast = Part(sm, Prefabs.Lookout), nest = mast.slaves[0];
        Assert.Equal((true, 50, 33), (nest.alive, nest.hp, sm.livingParts));
        Hit(mast, 150);
        Assert.Equal((false, 0, 31), (nest.alive, nest.hp, sm.livingParts));

        shipPart[] armour = sm.sProps.parts.Where(p => p.name.StartsWith("Broadside Armour")).ToArray();
        Assert.Equal(new[] { 900, 300 }, armour.Select(a => a.props.maxHp));
        Assert.Equal(new[] { 900, 300 }, armour.Select(a => a.hp));

        shipPart flag = Part(sm, Prefabs.Flag);
        Assert.Equal((15, 15), (sm.bounty, sm.startBounty));
        Assert.Same(sm.universalPartMaterial, flag.GetComponentInChildren<GrabShipMaterial>().GetComponent<Renderer>().sharedMaterial);
        sm.rb.velocity = Vector3.forward * 4f;
        Engine.RunFrames(1);
        Cloth cloth = flag.GetComponentInChildren<Cloth>();
        Assert.InRange(cloth.externalAcceleration.z, -8.5f, -7.5f);
        Assert.True(cloth.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    // J30, J31, J35: a part killed outright by a hit past its hp loses what a hit of the hp it had left
    // takes: a balloon its lift, a damaged engine the pressure it still gave, a crate a parcel, a prop its
    // thrust and torque. A standalone part with no ship (a barrel) dies too.
    [Fact]
    public void PartKilledOutrightLosesLiftPressureAndParcel()
    {
        shipManager sm = Host(Ship((Prefabs.Crate, 1, 1, 1, 0, -1)));
        shipPart engine = Part(sm, Prefabs.EngineBlock);
        Hit(engine, 200);
        Hit(engine, 1000);
        Hit(sm.sProps.parts[16], 500);
        Hit(Part(sm, Prefabs.Crate), 1000);
        Assert.Equal((0, 16, 1), (sm.pressureMax, sm.totalLift, GMData.GMDataScript.allParcels.Count(p => p)));
        Hit(Part(sm, Prefabs.Propellor), 1000);
        Assert.Equal((1, 1, 5, 5f), (sm.sProps.propCount, sm.sProps.thrustPartsCt, sm.sProps.PropellorThrust, sm.sProps.PropellorTorque));

        shipPart barrel = Make<shipPart>("Barrel");
        barrel.standalone = true;
        barrel.props = new partProps { maxHp = 10 };
        Engine.RunFrames(1);
        damageManager.instantKillPart(barrel);
        Assert.False(barrel.alive || barrel.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    // J10: the icon studio shoots each build part it had at start into images/parts/<name>.png, the
    // camera framing the part.
    [Fact]
    public void PictureTakerWritesAPngPerPart()
    {
        Prefabs.Register();
        Directory.CreateDirectory(Application.dataPath + "/images/parts");
        pictureTaker pt = Prefabs.PictureTaker(32);
        Engine.RunFrames(1);
        pt.parts = pt.parts.Append(Engine.Prefab("Late Part", typeof(cubeProps))).ToArray();
        pt.TakePictures();

        string[] files = Directory.GetFiles(Application.dataPath + "/images/parts").Select(Path.GetFileName).OrderBy(f => f).ToArray();
        Assert.Equal(Prefabs.Parts().Select(p => p.GetComponent<cubeProps>().cubeName + ".png").OrderBy(f => f), files);
        byte[] png = File.ReadAllBytes(Application.dataPath + "/images/parts/Hull Block.png");
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(32, png[19]);
        Assert.Equal(new Vector3(0f, 0f, -4f), ((Camera)Engine.Get(pt, "cam")).transform.position);
        Assert.Contains("done", Engine.Logs);
        Assert.Empty(Engine.Exceptions);
    }
}
