using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using Xunit;

// The weapons (J41 to J46) in a host match where the second player captains its own ship (team 1): the host's
// weapons fire through their group (the helm's group key), the second player's through its connection.
public class WeaponTests : EngineTest
{
    MatchScene.Match m;
    shipManager host, enemy;

    void Match(SaveData3 ship = null)
    {
        MatchScene.Register();
        m = MatchScene.Host(true, ship ?? Prefabs.Warship());
        host = m.HostShip;
        enemy = m.second.pc.homeShip;
        Engine.RunUntil(() => !m.host.pc.hpModule.dead, 300); // the host's player respawns (5 s) after its resync
        // 50 m above the spawn, clear of the island's contract board 30 m ahead of it.
        Place(host, new Vector3(100f, 200f, 100f));
    }

    // Holds a ship still at a place; for the second player's ship this is the pose its client reports.
    static void Place(shipManager s, Vector3 at, float yaw = 0f)
    {
        s.transform.position = s.positionSync.netPosition = at;
        s.transform.rotation = s.positionSync.netRotation = Quaternion.Euler(0f, yaw, 0f);
        s.rb.velocity = s.rb.angularVelocity = Vector3.zero;
    }

    // The RPCs the server sent the second player's client from outbox entry `from` on.
    string[] Rpcs(int from) => m.secondConnection.outbox.Skip(from).Select(o =>
    {
        NetworkReader r = new NetworkReader(o.bytes);
        r.ReadInt16();
        r.ReadInt16();
        int id = (int)r.ReadPackedUInt32();
        return typeof(commands).GetFields(BindingFlags.NonPublic | BindingFlags.Static).FirstOrDefault(f => f.Name.StartsWith("kRpc") && (int)f.GetValue(null) == id)?.Name.Substring(4);
    }).ToArray();

    static int Progress(QuestManager.Challenge c) => ((int[])Engine.Get(QuestManager.qm, "challengeProgress"))[(int)c];

    // J41, J42 auto fire: the port group on, the host's port cannon fires aft; its shell drops as it flies, hits the
    // enemy's propellor (60 a shell), detonates for both players with a hit effect that follows the struck ship until
    // its particles end. The cannon heats and reloads (its animator's reload state), fires again and the kill
    // advances the quest; a shell through the second player hurts it.
    [Fact]
    public void CannonShellsDropHitTheEnemyAndDetonateForBothPlayers()
    {
        Match();
        Place(enemy, new Vector3(99f, 199f, 80f), 180f);
        fixedCannon port = host.sProps.fixedCannons.First(c => c.transform.position.x < 100f);
        shipPart prop = enemy.sProps.parts.First(p => p.GetComponent<propellor>() && p.transform.position.x == 98f);
        int sent = m.secondConnection.outbox.Count, destroyed = Progress(QuestManager.Challenge.dutchmanDestroyer);

        host.playerInputFirePort = true;
        Engine.RunUntil(() => port.pArray.Any(p => p.gameObject.activeSelf), 10);
        projectile shell = port.pArray.First(p => p.gameObject.activeSelf);
        Engine.RunFrames(1);
        float fall = shell.moveForce.y;
        Engine.RunFrames(4);
        Assert.Equal(fall - 5f * 0.02f * 4, shell.moveForce.y, 3);
        Engine.RunUntil(() => !shell.gameObject.activeSelf, 100);

        Assert.Equal(40, prop.hp);
        Assert.False(port.cloaded);
        Assert.InRange(port.temp, 1.5f, 2f);
        Assert.Subset(Rpcs(sent).ToHashSet(), new[] { "RpcFireCannon", "RpcDamageManyParts", "RpcDetonateCannonShot" }.ToHashSet());
        ProjectileExplosion puff = shell.hitPuff;
        Assert.True(puff.gameObject.activeSelf);
        Assert.Equal(98f, puff.transform.position.x, 1);
        Vector3 offset = puff.transform.position - enemy.transform.position;
        Place(enemy, new Vector3(99f, 199f, 75f), 180f);
        Engine.RunFrames(1);
        Assert.Equal(offset, puff.transform.position - enemy.transform.position);
        Engine.RunUntil(() => !puff.gameObject.activeSelf, 60);
        Assert.False(puff.gameObject.activeSelf);

        // Reloaded, the cannon fires its other shell, which kills the propellor.
        Engine.RunUntil(() => port.cloaded, 150);
        Place(host, new Vector3(100f, 200f, 100f));
        Engine.RunUntil(() => !prop.alive, 100);
        Assert.False(prop.alive);
        Assert.Equal(destroyed + 1, Progress(QuestManager.Challenge.dutchmanDestroyer));

        // The second player stands in the line of fire.
        playerHP second = m.second.pc.hpModule;
        Place(enemy, new Vector3(99f, 199f, 1000f));
        Engine.RunUntil(() => port.cloaded, 150);
        second.transform.position = new Vector3(98f, 200f, 80f);
        Place(host, new Vector3(100f, 200f, 100f));
        Engine.RunFrames(60);
        Assert.Equal(40, second.hp);
        Assert.Empty(Engine.Exceptions);
    }

    // J41 flak: a shell that meets nothing bursts where it expires (1 s, 150 m out) with its hit effect, for both
    // players; fired at the enemy 60 m ahead, its fuse bursts it short of the hull and the blast damages the parts around.
    [Fact]
    public void FlakShellsBurstWhereTheyExpireAndNearTheirTarget()
    {
        Match(Prefabs.Warship(Prefabs.FlakCannon));
        Place(enemy, new Vector3(100f, 200f, 900f));
        fixedCannon flak = host.sProps.fixedCannons.Single(c => c.sp.groupNum == 1);
        projectile Fire()
        {
            host.playerInputFireStarboard = true;
            Engine.RunUntil(() => flak.pArray.Any(p => p.gameObject.activeSelf), 10);
            host.playerInputFireStarboard = false;
            projectile shell = flak.pArray.First(p => p.gameObject.activeSelf);
            Engine.RunUntil(() => !shell.gameObject.activeSelf, 100);
            return shell;
        }
        int sent = m.secondConnection.outbox.Count;

        projectile shell = Fire();
        Assert.InRange(shell.timeAlive, 1f, 1.05f);
        Assert.True(shell.hitPuff.gameObject.activeSelf);
        Assert.InRange(shell.hitPuff.transform.position.z, 250f, 255f);
        Assert.Contains("RpcDetonateCannonShot", Rpcs(sent));
        Assert.DoesNotContain("RpcDamageManyParts", Rpcs(sent));

        Engine.RunUntil(() => flak.cloaded, 150);
        Place(host, new Vector3(100f, 200f, 100f));
        Place(enemy, new Vector3(100f, 200f, 160f));
        shell = Fire();
        Assert.InRange(shell.transform.position.z, 150f, 156f); // the hull's face is at 157.5
        Assert.Contains(enemy.sProps.parts, p => p.hp == p.props.maxHp - 60);
        Assert.Contains("RpcDamageManyParts", Rpcs(sent));
        Assert.Empty(Engine.Exceptions);
    }

    // J41 quest hooks: the flak's kills advance the challenges of the kinds of part they destroy (an engine; a cannon
    // and the rocket turret, weapons; the turret; a propellor, the ship's rudder too; a balloon), the rocket turret's
    // reverse engineering, and that of a player it kills. The parts stand in a row before a row of hull, spawned for team 1.
    [Fact]
    public void FlakKillsAdvanceTheChallengesOfWhatTheyDestroy()
    {
        Match(Prefabs.Warship(Prefabs.FlakCannon));
        Place(enemy, new Vector3(100f, 200f, -900f));
        QuestManager.Challenge[] kinds = "enginesDestroyed weaponsDestroyed turretsDestroyed propsDestroyed ruddersDestroyed balloonsDestroyed playersKilled rocketTurretReverseEngineered"
            .Split(' ').Select(Enum.Parse<QuestManager.Challenge>).ToArray();
        int[] before = kinds.Select(Progress).ToArray();
        int[] Advanced() => kinds.Select((c, i) => Progress(c) - before[i]).ToArray();
        bool Firing(Func<bool> until) => Engine.RunUntil(() => { Place(host, new Vector3(100f, 200f, 100f)); return until(); }, 1500);
        host.playerInputFireStarboard = true;

        playerHP second = m.second.pc.hpModule;
        Assert.True(Firing(() => { second.transform.position = new Vector3(100f, 200f, 120f); return second.hp <= 0; }));
        Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 1, 0 }, Advanced());

        int[] ids = { Prefabs.EngineBlock, Prefabs.Cannon, Prefabs.RocketTurret, Prefabs.Propellor, Prefabs.Balloon, Prefabs.Hull, Prefabs.Hull, Prefabs.Hull, Prefabs.Hull, Prefabs.Hull };
        SaveData3 row = new SaveData3 { objID = ids, position = ids.Select((_, i) => new Vector3(i % 5 - 2, 0f, i / 5 * 3)).ToArray(),
            rotation = ids.Select(_ => Quaternion.identity).ToArray(), groupNum = ids.Select(_ => -1).ToArray() };
        second.transform.position = new Vector3(0f, 200f, 0f);
        shipManager target = MatchScene.SpawnShip(row, new Vector3(100f, 200f, 160f), 1, false);
        Assert.True(Firing(() => { Place(target, new Vector3(100f, 200f, 160f)); return target.sProps.parts.Take(5).All(p => !p.alive); }));
        host.playerInputFireStarboard = false;
        Assert.Equal(new[] { 1, 2, 1, 1, 1, 1, 1, 1 }, Advanced());
        Assert.Empty(Engine.Exceptions);
    }

    // J41, J42 rocket turret: its firepower counts as the captain's (100 / 10). Its gunner holds activate on it and
    // clicks; the rocket leaves along the barrel plus the seeded spread, scaled by the ship's accuracy multiplier (a
    // value of the ship root), wobbles off the barrel's line and, once the gunner turns the turret, is pulled onto the
    // new line. At an accuracy of 4 the spread is four times as wide and the pull too weak to bring it back as soon.
    [Fact]
    public void GuidedRocketsWobbleAndFollowTheTurretsLineAsTheCaptainsAimAllows()
    {
        Match(Prefabs.Warship(Prefabs.RocketTurret));
        Place(enemy, new Vector3(100f, 200f, -900f));
        fixedCannon rt = host.sProps.fixedCannons.Single(c => c.sp.groupNum == 1);
        Assert.Equal(10, host.captainAimableFirepower);
        void Hold(int frames, Func<bool> until = null) => Engine.RunUntil(() => { Place(host, new Vector3(100f, 200f, 100f)); return --frames < 0 && (until == null || until()); }, 1000);
        float Off(projectile r, Vector3 line) => Vector3.ProjectOnPlane(r.transform.position - rt.transform.position, line).magnitude;
        InputAction Key(UniversalControl c) => UniversalInput.currentInput.inputCallbacks[(int)c];
        playercontrol gunner = m.host.pc;
        gunner.transform.rotation = Quaternion.LookRotation(Vector3.down); // from 2 m above
        gunner.SnapToPosition(rt.transform.position + 2f * Vector3.up - gunner.transform.rotation * gunner.camCon.eyeOffset, host.transform);
        Key(UniversalControl.activate).Press();
        System.Random seed = new System.Random(rt.sp.partNum);

        foreach (float accuracy in new[] { 1f, 4f })
        {
            host.accuracyMultiplier = accuracy;
            Hold(0, () => rt.temp <= 0f && rt.pArray.All(p => !p.gameObject.activeSelf)); // cooled down: only the base accuracy spreads it
            Key(UniversalControl.leftClick).Press();
            Engine.RunUntil(() => rt.pArray.Any(p => p.gameObject.activeSelf), 10);
            Key(UniversalControl.leftClick).Release();
            projectile rocket = rt.pArray.Single(p => p.gameObject.activeSelf);
            seed.NextDouble(); // the wobble's two seeds come first
            seed.NextDouble();
            float angle = (float)(seed.NextDouble() * 2.0 * Math.PI);
            Vector2 spread = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (float)seed.NextDouble();
            Vector3 line = -rt.barrel.transform.forward;
            Assert.Equal(0f, Vector3.Angle(line + rt.barrel.transform.TransformDirection(spread) / 300f * accuracy, rocket.transform.forward), 2);
            Hold(25);
            if (accuracy == 1f)
                Assert.InRange(Off(rocket, line), 0.3f, 2f);

            Key(UniversalControl.moveHorizontal).Set(accuracy == 1f ? 1f : -1f);
            Hold(15);
            Key(UniversalControl.moveHorizontal).Set(0f);
            Assert.InRange(Vector3.Angle(line, -rt.barrel.transform.forward), 10f, 15f);
            line = -rt.barrel.transform.forward;
            Hold(25);
            Assert.True(accuracy == 1f ? Off(rocket, line) < 2f : Off(rocket, line) > 2f);
        }
        Key(UniversalControl.activate).Release();
        Assert.Empty(Engine.Exceptions);
    }

    // J42 direct and remote fire: the host's gunner holds the mount of the cannons' group and clicks, and both cannons
    // fire; the second player's client fires its port cannon's slot 1 (part 24 + 1 << 11) and the host's copy of the
    // shell leaves along the barrel plus the spread the cannon's seeded generator (the part number) draws, as the
    // shooter's did; a sync scrolls that generator by the shots fired (RpcSyncGun); the client's detonation places
    // the shell. A cannon numbered 1024 or more is still found; a command naming a part that is no cannon is logged.
    [Fact]
    public void CannonsFireFromTheirMountAndForTheSecondPlayerWithTheSharedSpread()
    {
        Match();
        Place(enemy, new Vector3(100f, 200f, 200f));
        playercontrol gunner = m.host.pc;
        gunner.transform.position = new Vector3(98f, 199.4f, 102f); // eyes level with the mount
        gunner.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        UniversalInput.currentInput.iam.FindAction("activate").Press(); // in play the HUD keeps the cursor locked
        UniversalInput.currentInput.iam.FindAction("Lmb").Press();
        Engine.RunFrames(3);
        UniversalInput.currentInput.iam.FindAction("Lmb").Release();
        UniversalInput.currentInput.iam.FindAction("activate").Release();
        Assert.All(host.sProps.fixedCannons, c => Assert.Equal(1, c.pArray.Count(p => p.gameObject.activeSelf)));

        fixedCannon port = enemy.sProps.fixedCannons.First(c => c.sp.partNum == 24);
        int sent = m.secondConnection.outbox.Count;
        MatchScene.Send(m, "CmdFireCannon", w => { w.Write(enemy.gameObject); w.WritePackedUInt32(24 + (1 << 11)); });
        projectile shell = port.pArray[1];
        Assert.True(shell.gameObject.activeSelf);
        Assert.False(shell.hasAuthority);
        System.Random seed = new System.Random(24);
        float angle = (float)(seed.NextDouble() * 2.0 * Math.PI);
        Vector2 spread = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (float)seed.NextDouble();
        Vector3 dir = -port.barrel.transform.forward + port.barrel.transform.TransformDirection(spread) / 300f * port.baseAccuracy;
        Assert.True(Vector3.Angle(dir, shell.transform.forward) < 0.01f);
        Assert.Equal(new[] { "RpcFireCannon" }, Rpcs(sent));

        NetworkWriter rpc = new NetworkWriter();
        rpc.Write((short)0);
        rpc.Write((short)2);
        rpc.WritePackedUInt32((uint)(int)Engine.Get(m.host, "kRpcRpcSyncGun"));
        rpc.Write(m.host.GetComponent<NetworkIdentity>().netId);
        rpc.Write(enemy.gameObject);
        rpc.WritePackedUInt32(24);
        rpc.WritePackedUInt32(3);
        NetworkServer.connections.First(c => c != m.secondConnection).Receive(rpc.ToArray());
        Engine.RunFrames(5);
        Assert.Equal(2u + 3u, port.numbersRolled);

        Vector3 hit = new Vector3(98f, 200f, 150f);
        MatchScene.Send(m, "CmdDetonateCannonShot", w => { w.Write(enemy.gameObject); w.WritePackedUInt32(24); w.Write(hit); w.WritePackedUInt32(1); w.Write((GameObject)null); });
        Assert.False(shell.gameObject.activeSelf);
        Assert.Equal(hit, shell.transform.position);
        // From a client a cell east, a point on a target is the target's own and takes no cell shift.
        m.second.cell = new Vector2Int(1, 0);
        MatchScene.Send(m, "CmdDetonateCannonShot", w => { w.Write(enemy.gameObject); w.WritePackedUInt32(24); w.Write(Vector3.up); w.WritePackedUInt32(0); w.Write(host.gameObject); });
        Assert.Equal(host.transform.TransformPoint(Vector3.up), port.pArray[0].transform.position);
        m.second.cell = Vector2Int.zero;

        // A ship of 1024 hull blocks and a cannon (part 1024), spawned for the world.
        SaveData3 big = Prefabs.SmallShip();
        big.objID = Enumerable.Repeat(Prefabs.Hull, 1024).Append(Prefabs.Cannon).ToArray();
        big.position = Enumerable.Range(0, 1024).Select(i => new Vector3(i % 32, 0f, i / 32)).Append(new Vector3(32f, 0f, 0f)).ToArray();
        big.rotation = big.objID.Select(_ => Quaternion.identity).ToArray();
        big.groupNum = big.objID.Select(_ => 0).ToArray();
        shipManager fort = MatchScene.SpawnShip(big, new Vector3(300f, 150f, 300f), 2, false);
        fixedCannon far = fort.sProps.fixedCannons.Single();
        MatchScene.Send(m, "CmdFireCannon", w => { w.Write(fort.gameObject); w.WritePackedUInt32(1024); });
        Assert.True(far.pArray[0].gameObject.activeSelf);
        MatchScene.Send(m, "CmdDamageManyPartsWithProjectile", w => { w.Write(enemy.gameObject); Unity.GeneratedNetworkCode._WriteArrayInt32_None(w, new[] { 0 }); w.Write(fort.gameObject); w.WritePackedUInt32(1024); });
        Assert.Equal(240, enemy.sProps.parts[0].hp);

        MatchScene.Send(m, "CmdFireCannon", w => { w.Write(enemy.gameObject); w.WritePackedUInt32(0); });
        Assert.Contains(Engine.Logs, l => l.Contains("Fired a non-cannon: 0"));
        Assert.Empty(Engine.Exceptions);
    }

    // J42 two shells a shot: the port cannon sends the first slot it fired, so a peer, firing its copy from that slot
    // on, gives each slot the spread the shooter gave it (the same part number seeds both ships' cannons).
    [Fact]
    public void CannonFiringTwoShellsAShotSendsItsFirstSlot()
    {
        Match();
        Place(enemy, new Vector3(100f, 200f, 1000f));
        fixedCannon ours = host.sProps.fixedCannons.First(c => c.sp.partNum == 24), theirs = enemy.sProps.fixedCannons.First(c => c.sp.partNum == 24);
        Engine.Set(ours, "projectilesPerShot", 2);
        Engine.Set(theirs, "projectilesPerShot", 2);
        int sent = m.secondConnection.outbox.Count;
        host.playerInputFirePort = true;
        Engine.RunUntil(() => ours.pArray.All(p => p.gameObject.activeSelf), 10);
        NetworkReader r = new NetworkReader(m.secondConnection.outbox[sent + Array.IndexOf(Rpcs(sent), "RpcFireCannon")].bytes);
        r.ReadInt16(); r.ReadInt16(); r.ReadPackedUInt32(); r.ReadPackedUInt32(); r.ReadPackedUInt32();
        theirs.NetFire((ushort)(r.ReadPackedUInt32() >> 11), true);
        Assert.All(new[] { 0, 1 }, k => Assert.True(Vector3.Angle(ours.pArray[k].transform.forward, theirs.pArray[k].transform.forward) < 0.1f));
        Assert.Empty(Engine.Exceptions);
    }

    // J42 rail gun: with its group on, an idle gun charges (trigger Fire); its animator plays the charge and its events,
    // and the beam damages the enemy's parts along its line up to the first blocker plus the penetration, never the
    // own ship's. Only the group's owner deals beam damage; the second player's gun charges and fires on its command.
    [Fact]
    public void RailGunChargesAndItsBeamDamagesThePartsInLine()
    {
        Match(Prefabs.Warship(Prefabs.RailGun));
        Place(enemy, new Vector3(100f, 200f, 140f));
        railGun gun = host.GetComponentInChildren<railGun>();
        int sent = m.secondConnection.outbox.Count;

        host.playerInputFireStarboard = true;
        Engine.RunFrames(2);
        Assert.False(gun.cloaded);
        Assert.True(((ParticleSystem)Engine.Get(gun, "chargingPS")).isPlaying);
        Engine.RunUntil(() => { Place(host, new Vector3(100f, 200f, 100f)); return gun.cloaded; }, 100); // held still while it charges
        Assert.True(gun.cloaded);
        shipPart[] hit = enemy.sProps.parts.Where(p => p.hp < p.props.maxHp).ToArray();
        Assert.Contains(enemy.sProps.parts[5], hit);
        Assert.Equal(260, enemy.sProps.parts[5].hp);
        Assert.All(hit, p => Assert.Equal(new Vector2(100f, 200f), new Vector2(p.transform.position.x, p.transform.position.y)));
        Assert.All(hit, p => Assert.InRange(p.transform.position.z, 138f, 143f));
        Assert.DoesNotContain(host.sProps.parts, p => p.hp < p.props.maxHp);
        Assert.Contains("RpcDamageManyParts", Rpcs(sent));

        railGun theirs = enemy.GetComponentInChildren<railGun>();
        Place(host, new Vector3(100f, 200f, 160f));
        MatchScene.Send(m, "CmdFireCannon", w => { w.Write(enemy.gameObject); w.WritePackedUInt32(theirs.sp.partNum); });
        Assert.False(theirs.cloaded);
        Assert.True(theirs.GetComponent<Animator>().GetBool("Fire"));
        Engine.RunUntil(() => { Place(host, new Vector3(100f, 200f, 160f)); return theirs.cloaded; }, 100);
        Assert.True(theirs.cloaded);
        Assert.DoesNotContain(host.sProps.parts, p => p.hp < p.props.maxHp);
        Assert.Empty(Engine.Exceptions);
    }

    // J43 missiles: fired ahead, a missile picks the enemy ship once primed and turns onto it, detonates beside it
    // and its blast damages the parts around (80 each); its sync entries (late joiners) carry x, y and z. With
    // no enemy in range it flies straight on, and the launcher held fires steadily.
    [Fact]
    public void MissileHomesOnTheEnemyAndItsBlastDamagesTheShip()
    {
        Match(Prefabs.Warship(Prefabs.MissileLauncher));
        Place(enemy, new Vector3(130f, 200f, 200f));
        fixedCannon launcher = host.sProps.fixedCannons.Single(c => c.pArray[0] is Missile);
        int sent = m.secondConnection.outbox.Count;

        host.playerInputFireStarboard = true;
        Engine.RunUntil(() => launcher.activeShots > 0, 10);
        host.playerInputFireStarboard = false;
        Missile missile = (Missile)launcher.pArray.First(p => p.gameObject.activeSelf);
        Engine.RunFrames(10);
        Assert.True(Vector3.Angle(Vector3.forward, missile.transform.forward) < 1f);
        Assert.True(Engine.RunUntil(() => missile.transform.forward.x > 0.3f, 20)); // its sweep passes the island's defender too

        shipPart.BuildableSyncMessage sync = new shipPart.BuildableSyncMessage(host.gameObject, commands.cmds);
        missile.GetComponent<shipPart>().syncState(sync);
        Vector3 at = missile.transform.position;
        missile.transform.position = Vector3.zero;
        m.host.RpcSendSyncBatch(sync.GetFinal());
        Assert.Equal(at, missile.transform.position);

        Engine.RunUntil(() => !missile.gameObject.activeSelf, 300);
        Assert.Equal(0, launcher.activeShots);
        Assert.True((missile.transform.position - enemy.transform.position).magnitude < 5f);
        Assert.Contains(enemy.sProps.parts, p => p.hp == p.props.maxHp - 80);
        Assert.Subset(Rpcs(sent).ToHashSet(), new[] { "RpcFireCannon", "RpcDamageManyParts", "RpcDetonateCannonShot" }.ToHashSet());

        Engine.RunUntil(() => launcher.cloaded, 150);
        Place(host, new Vector3(100f, 200f, 100f));
        Place(enemy, new Vector3(100f, 200f, -900f));
        host.playerInputFireStarboard = true;
        Engine.RunUntil(() => launcher.activeShots > 0, 10);
        Assert.True(Vector3.Angle(Vector3.forward, launcher.pArray.Single(p => p.gameObject.activeSelf).transform.forward) < 1f);

        // Held for 40 s, it launches every 2.26 s, each time a missile not in flight: none is pulled back.
        int launches = 0;
        for (float end = Time.time + 40f; Time.time < end;)
        {
            var flying = launcher.pArray.Where(p => p.gameObject.activeSelf).ToList();
            Place(host, new Vector3(100f, 200f, 100f));
            Engine.RunFrames(1);
            launches += launcher.pArray.Count(p => p.gameObject.activeSelf && !flying.Contains(p));
            Assert.Equal(launcher.activeShots, launcher.pArray.Count(p => p.gameObject.activeSelf));
        }
        Assert.Equal(17, launches);
        Assert.Empty(Engine.Exceptions);
    }

    // J43 seeker missiles: fired with the enemy crossing 120 m ahead at 20 m/s, a missile locks on it once primed, with
    // 5 s of life left from then, and speeds up from under 40 to over 55 m/s. It leads the enemy: it flies on near its
    // firing line to meet it (a chase would swing it 12 m toward where the enemy is) and its blast damages the ship.
    [Fact]
    public void SeekerMissileSpeedsUpOnLockAndLeadsAMovingShip()
    {
        Match(Prefabs.Warship(Prefabs.SeekerLauncher));
        fixedCannon launcher = host.sProps.fixedCannons.Single(c => c.sp.groupNum == 1);
        float start = Time.time;
        void Frame()
        {
            Vector3 v = new Vector3(20f, 0f, 0f);
            Place(enemy, new Vector3(60f, 200f, 220f) + v * (Time.time - start));
            enemy.rb.velocity = v;
            Place(host, new Vector3(100f, 200f, 100f));
            Engine.RunFrames(1);
        }
        host.playerInputFireStarboard = true;
        while (launcher.activeShots == 0) Frame();
        host.playerInputFireStarboard = false;
        Missile missile = (Missile)launcher.pArray.Single(p => p.gameObject.activeSelf);
        Vector3 at = missile.transform.position;
        float before = 0f, speed = 0f, closest = 100f;
        while (!(Transform)Engine.Get(missile, "target"))
        {
            Frame();
            (before, speed) = (speed, (missile.transform.position - at).magnitude / Time.fixedDeltaTime);
            at = missile.transform.position;
        }
        Assert.Same(enemy.transform, Engine.Get(missile, "target"));
        Assert.Equal(missile.lifeTime - 5f, missile.timeAlive, 1);
        Assert.InRange(before, 20f, 40f);
        Assert.InRange(speed, 55f, 80f);

        while (missile.gameObject.activeSelf)
        {
            closest = Mathf.Min(closest, missile.transform.position.x);
            Frame();
        }
        Assert.InRange(closest, 97f, 100f);
        Assert.True((missile.transform.position - enemy.transform.position).magnitude < 5f);
        Assert.Contains(enemy.sProps.parts, p => p.hp == p.props.maxHp - 80);
        Assert.Empty(Engine.Exceptions);
    }

    // J42: the missile launcher blows up when it dies, with its missiles' blast (80 within 2 m): the parts around it and
    // the player beside it are hurt, the parts further off are not.
    [Fact]
    public void MissileLauncherBlowsUpWhenItDies()
    {
        Match(Prefabs.Warship(Prefabs.MissileLauncher));
        shipPart launcher = host.sProps.fixedCannons.Single(c => c.pArray[0] is Missile).sp;
        playerHP second = m.second.pc.hpModule;
        second.transform.position = launcher.transform.position + launcher.transform.right * 1.5f;
        MatchScene.Send(m, "CmdDamageManyParts", w => { w.Write(host.gameObject); Unity.GeneratedNetworkCode._WriteArrayInt32_None(w, new[] { (int)launcher.partNum }); w.WritePackedUInt32(1000); w.WritePackedUInt32(0); });
        Engine.RunFrames(2);
        Assert.False(launcher.alive);
        shipPart[] hurt = host.sProps.parts.Where(p => p.alive && p.hp < p.props.maxHp).ToArray();
        Assert.Contains(hurt, p => p.transform.localPosition == new Vector3(0f, 0f, 2f)); // the hull block behind it
        Assert.All(hurt, p => Assert.Equal(p.props.maxHp - 80, p.hp));
        Assert.All(hurt, p => Assert.InRange((p.transform.position - launcher.transform.position).magnitude, 0.9f, 2.5f));
        Assert.Equal(20, second.hp);
        Assert.Empty(Engine.Exceptions);
    }

    // J43: a primed missile blows up where it is when its launcher's group is toggled twice within a quarter second,
    // for both players. Its search for a ship, with no ship in the list, finds none and it flies on.
    [Fact]
    public void DoubleToggleDetonatesAMissileInFlight()
    {
        Match(Prefabs.Warship(Prefabs.MissileLauncher));
        Place(enemy, new Vector3(100f, 200f, -900f));
        fixedCannon launcher = host.sProps.fixedCannons.Single(c => c.pArray[0] is Missile);
        GMData.GMDataScript.allAirships.Clear();
        host.playerInputFireStarboard = true;
        Engine.RunUntil(() => launcher.activeShots > 0, 10);
        host.playerInputFireStarboard = false;
        Missile missile = (Missile)launcher.pArray.First(p => p.gameObject.activeSelf);
        Engine.RunFrames(30);
        int sent = m.secondConnection.outbox.Count;
        host.playerInputFireStarboard = true;
        Engine.RunFrames(3);
        host.playerInputFireStarboard = false;
        Engine.RunFrames(3);
        Assert.False(missile.gameObject.activeSelf);
        Assert.InRange((missile.transform.position - host.transform.position).magnitude, 20f, 40f);
        Assert.Equal(0, launcher.activeShots);
        Assert.Contains("RpcDetonateCannonShot", Rpcs(sent));
        Assert.Empty(Engine.Exceptions);
    }

    // J41, J43 armour: a shell's 60 loses the armour's 50% less its penetration (10) on an armour plate, and a missile's
    // blast (80) is shared among the plates it reaches, while the launcher between them takes it whole.
    [Fact]
    public void ArmourTakesLessFromAShellAndSharesABlast()
    {
        Match(Prefabs.Warship(Prefabs.MissileLauncher, Prefabs.Armour, Prefabs.Armour));
        Place(enemy, new Vector3(99f, 200f, 70f));
        shipPart[] plates = enemy.sProps.parts.Where(p => p.name.StartsWith("Broadside Armour")).OrderBy(p => p.transform.position.x).ToArray();
        host.playerInputFirePort = true;
        Engine.RunUntil(() => plates[0].hp < 300, 60);
        host.playerInputFirePort = false;
        Assert.Equal(300 - 36, plates[0].hp);

        Place(host, new Vector3(100f, 200f, 100f));
        Place(enemy, new Vector3(100f, 200f, 200f), 180f);
        fixedCannon launcher = host.sProps.fixedCannons.Single(c => c.pArray[0] is Missile);
        host.playerInputFireStarboard = true;
        Engine.RunUntil(() => launcher.activeShots > 0, 10);
        host.playerInputFireStarboard = false;
        Engine.RunUntil(() => launcher.activeShots == 0, 300);
        Assert.Equal((300 - 36 - 24, 300 - 24), (plates[0].hp, plates[1].hp));
        Assert.Equal(200 - 80, enemy.sProps.fixedCannons.Single(c => c.pArray[0] is Missile).sp.hp);
        Assert.Empty(Engine.Exceptions);
    }

    // J43 harpoons: the harpoon hits the enemy (30 damage, the hit quest), attaches and rides with the ship; a double
    // toggle of its group detaches it for everyone. Reloaded, it attaches to the island's tree, and to a tree with no
    // ID as to ground; one through the second player's body (a child collider) hurts it and never attaches; one into
    // the island's ground anchors there; one in the enemy's ram spike (a collider of the ram) is in the ship's resync.
    [Fact]
    public void HarpoonAttachesToAShipAndATreeAndDetaches()
    {
        Match(Prefabs.Warship(Prefabs.Harpoon, Prefabs.RamBow));
        Place(enemy, new Vector3(100f, 200f, 140f));
        fixedCannon gun = host.sProps.fixedCannons.Single(c => c.pArray[0] is AttachingProjectile);
        AttachingProjectile poon = (AttachingProjectile)gun.pArray[0];
        int sent = m.secondConnection.outbox.Count, hits = Progress(QuestManager.Challenge.achPirateHunter);

        host.playerInputFireStarboard = true;
        Engine.RunUntil(() => poon.pooned, 60);
        Assert.Equal(0, poon.lastTargetType);
        Assert.Same(enemy.transform, poon.transform.parent);
        Assert.Equal(270, enemy.sProps.parts[5].hp);
        Assert.Equal(hits + 1, Progress(QuestManager.Challenge.achPirateHunter));
        Place(enemy, new Vector3(90f, 200f, 140f));
        Engine.RunFrames(20);
        Assert.Equal(90f, poon.transform.position.x, 3);
        Assert.True(poon.gameObject.activeSelf);

        host.playerInputFireStarboard = false;
        Engine.RunFrames(3);
        host.playerInputFireStarboard = true;
        Engine.RunFrames(3);
        Assert.False(poon.gameObject.activeSelf);
        Assert.False(poon.pooned);
        Assert.Null(poon.transform.parent);
        Assert.Contains("RpcDestroyPoon2", Rpcs(sent));

        Engine.RunUntil(() => gun.cloaded, 150);
        Place(host, new Vector3(0f, 10f, -40f));
        Engine.RunUntil(() => poon.pooned, 60);

        Assert.Equal(2, poon.lastTargetType);
        pseudoTree tree = poon.transform.parent.GetComponent<pseudoTree>();
        Assert.NotNull(tree);
        Assert.Contains("RpcAttachToTree2", Rpcs(sent));
        void Detach()
        {
            host.playerInputFireStarboard = false;
            Engine.RunFrames(3);
            host.playerInputFireStarboard = true;
            Engine.RunFrames(3);
            Engine.RunUntil(() => gun.cloaded, 150);
        }

        Detach();
        int id = tree.treeID;
        tree.treeID = -1;
        Place(host, new Vector3(0f, 10f, -40f));
        Engine.RunUntil(() => poon.pooned, 60);
        Engine.RunFrames(5);
        Assert.True(poon.pooned && poon.gameObject.activeSelf);
        Assert.Equal(1, poon.lastTargetType);
        tree.treeID = id;

        Detach();
        playerHP second = m.second.pc.hpModule;
        second.GetComponent<BoxCollider>().enabled = false;
        Make<BoxCollider>("Body", second.transform);
        second.transform.position = new Vector3(0f, 10f, -30f);
        Place(host, new Vector3(0f, 10f, -40f));
        Engine.RunUntil(() => second.hp < 100, 60);
        Engine.RunFrames(1);
        Assert.Equal(70, second.hp);
        Assert.False(poon.pooned);

        // Fired down into the island, it anchors in its ground where it struck, for both players.
        int attached = MatchScene.Sent(m, "RpcAttachHarpoon2").Count;
        Engine.RunUntil(() =>
        {
            Place(host, new Vector3(20f, 8f, -40f));
            host.transform.rotation = host.positionSync.netRotation = Quaternion.Euler(30f, 0f, 0f);
            return poon.pooned;
        }, 200);
        Assert.Equal(1, poon.lastTargetType);
        Assert.Null(poon.transform.parent);
        Assert.Equal(0f, poon.choke.position.y, 2);
        (GameObject to, NetworkReader args) rpc = MatchScene.Sent(m, "RpcAttachHarpoon2").Skip(attached).Single();
        rpc.args.ReadGameObject();
        rpc.args.ReadPackedUInt32();
        Assert.Null(rpc.args.ReadGameObject());

        Detach();
        Engine.RunUntil(() =>
        {
            Place(host, new Vector3(100f, 200f, 100f));
            Place(enemy, new Vector3(99f, 200f, 140f), 180f);
            return poon.pooned;
        }, 60);
        attached = MatchScene.Sent(m, "RpcAttachHarpoon2").Count;
        foreach (shipPart p in host.sProps.parts) // what the server's resync of the ship gathers
            p.syncState?.Invoke(new shipPart.BuildableSyncMessage(host.gameObject, commands.cmds));
        rpc = MatchScene.Sent(m, "RpcAttachHarpoon2").Skip(attached).Single();
        rpc.args.ReadGameObject();
        rpc.args.ReadPackedUInt32();
        Assert.Same(enemy.gameObject, rpc.args.ReadGameObject());
        Assert.Equal(enemy.GetComponentInChildren<Ram>().GetComponent<shipPart>().partNum, rpc.args.ReadPackedUInt32());
        Assert.Empty(Engine.Exceptions);
    }

    // J44 armed charges: the host places a charge on the enemy's balloon (spawn prefab 0); its ping turns over the
    // fuse, then it blows 100 into the balloon and is cleaned up. A disarmed charge tumbles
    // off and goes in 2 s without a blast; one whose part dies is cleaned up unfired; an unknown prefab id places none.
    [Fact]
    public void ArmedChargeFusesAndDetonatesOrIsDisarmed()
    {
        Match();
        Place(enemy, new Vector3(100f, 200f, 140f));
        shipPart balloon = enemy.sProps.parts.First(p => p.GetComponent<balloon>());
        ArmedCharge Placed()
        {
            m.host.CallCmdSendDropable(0, enemy.gameObject, balloon.partNum, Vector3.up * 0.5f, Quaternion.identity);
            return UnityEngine.Object.FindObjectsOfType<ArmedCharge>().Last();
        }

        ArmedCharge charge = Placed();
        Assert.Same(balloon.transform, charge.parent);
        Assert.True(charge.locallyOwned);
        Engine.RunFrames(50);
        Assert.Equal(-180f, ((Transform)Engine.Get(charge, "pingSprite")).localEulerAngles.z - 360f, 0);
        Assert.Equal(150, balloon.hp);
        Engine.RunFrames(101);
        Assert.False(charge);
        Assert.Equal(50, balloon.hp);

        charge = Placed();
        Engine.RunFrames(10);
        charge.Disarm();
        Assert.False(((GameObject)Engine.Get(charge, "ping")).activeSelf);
        Assert.True(charge.disarmSound.isPlaying);
        Engine.RunFrames(60);
        Assert.True(charge.transform.localScale.x < 0.4f);
        Engine.RunFrames(50);
        Assert.False(charge);
        Assert.Equal(50, balloon.hp);

        charge = Placed();
        damageManager.instantKillPart(balloon);
        Engine.RunFrames(2);
        Assert.False(charge);
        int count = UnityEngine.Object.FindObjectsOfType<ArmedCharge>().Length;
        m.host.CallCmdSendDropable(1, enemy.gameObject, balloon.partNum, Vector3.zero, Quaternion.identity);
        Assert.Equal(count, UnityEngine.Object.FindObjectsOfType<ArmedCharge>().Length);
        Assert.Empty(Engine.Exceptions);
    }

    // J45, J46 drones: with its group on, the swarm picks the enemy ahead (its engine the subtarget) and launches a
    // drone, which registers in the nine cells around its own; it orbits the enemy and fires its beam (50 into the
    // part it hits). When its own ship leaves it 600 behind the drone self-destructs, its blast taking 50 from every
    // part of the enemy around it, back in the swarm's pool and out of those cells. A spooky teleporter's use launches
    // one drone at the enemy in range. A deploy command for a drone the swarm lacks is ignored.
    [Fact]
    public void DroneSwarmLaunchesDronesThatOrbitFireAndSelfDestruct()
    {
        Match(Prefabs.Warship(Prefabs.DroneSwarm));
        Place(enemy, new Vector3(100f, 200f, 200f));
        DroneSwarm swarm = host.GetComponentInChildren<DroneSwarm>();
        Drone drone = swarm.drones[0];
        int sent = m.secondConnection.outbox.Count;
        CellData[] near = Enumerable.Range(0, 9).Select(i => CellManager.cellManager.GetCellData(new Vector2Int(i % 3 - 1, i / 3 - 1))).ToArray();

        host.playerInputFireStarboard = true;
        Engine.RunUntil(() => drone.gameObject.activeSelf, 500);
        Assert.Same(enemy.gameObject, swarm.target);
        Assert.Same(enemy.sProps.engines[0].partData, swarm.subTarget);
        Assert.All(near, c => Assert.Contains(drone.GetComponent<DeployableTarget>(), c.deployableTargets));
        Assert.Subset(Rpcs(sent).ToHashSet(), new[] { "RpcSyncDroneSwarmTarget", "RpcDeployDrone" }.ToHashSet());

        Engine.RunUntil(() => enemy.sProps.parts.Any(p => p.hp < p.props.maxHp), 1000); // an orbit that meets the hull detonates it; it is sent again
        Assert.InRange((drone.transform.position - enemy.transform.position).magnitude, 3f, 8f);
        Assert.Contains(enemy.sProps.parts, p => p.hp == p.props.maxHp - 50);
        Assert.Contains("RpcFireDrone", Rpcs(sent));

        host.playerInputFireStarboard = false;
        int[] before = enemy.sProps.parts.Select(p => p.hp).ToArray();
        Place(host, new Vector3(100f, 200f, -600f));
        Engine.RunUntil(() => !drone.gameObject.activeSelf, 10);
        Assert.False(drone.sp.alive);
        Engine.RunFrames(1);
        Assert.All(enemy.sProps.parts.Where(p => p.alive && !p.standalone), p => Assert.Equal(before[p.partNum] - 50, p.hp));
        Assert.Equal(0, (int)Engine.Get(swarm, "activeDrones"));
        Assert.All(near, c => Assert.DoesNotContain(drone.GetComponent<DeployableTarget>(), c.deployableTargets));

        Place(host, new Vector3(100f, 200f, 100f));
        m.host.CallCmdSpookyTeleporterUsed(host.gameObject, swarm.sp.partNum);
        Engine.RunFrames(2);
        Assert.Equal(1, (int)Engine.Get(swarm, "activeDrones"));
        Assert.Single(swarm.drones, d => d.gameObject.activeSelf);

        DroneSwarm theirs = enemy.GetComponentInChildren<DroneSwarm>();
        MatchScene.Send(m, "CmdDeployDrone", w => { w.Write(enemy.gameObject); w.WritePackedUInt32(theirs.sp.partNum); w.WritePackedUInt32(5); w.Write(Vector3.up); });
        Assert.DoesNotContain(theirs.drones, d => d.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    // J45 hunter swarm: with its group on, the swarm takes the enemy player ahead as its target, for both players, and
    // launches a drone, which circles 16.4 m above them, 20.8 m out, and fires its beam at them (50 a hit).
    [Fact]
    public void HunterSwarmCirclesAboveAnEnemyPlayerAndFiresOnThem()
    {
        Match(Prefabs.Warship(Prefabs.HunterSwarm));
        Place(enemy, new Vector3(100f, 200f, -900f));
        DroneSwarm swarm = host.GetComponentInChildren<DroneSwarm>();
        playerHP second = m.second.pc.hpModule;
        Vector3 at = new Vector3(100f, 200f, 160f);
        int sent = m.secondConnection.outbox.Count;
        bool Hunted(Func<bool> until) => Engine.RunUntil(() => { Place(host, new Vector3(100f, 200f, 100f)); second.transform.position = at; return until(); }, 800);

        host.playerInputFireStarboard = true;
        Assert.True(Hunted(() => swarm.drones[0].gameObject.activeSelf));
        Assert.Same(second, swarm.playerTarget);
        Assert.Same(second.gameObject, swarm.target);
        Assert.Contains("RpcSyncDroneSwarmTarget", Rpcs(sent));
        Drone drone = swarm.drones[0];
        float settled = Time.time + 4f;
        Hunted(() => Time.time > settled); // it leaves straight, then curves to its place
        Vector3 from = drone.transform.position - at;
        Assert.True(Hunted(() => second.hp < 100));
        Vector3 to = drone.transform.position - at;
        Assert.Equal(50, second.hp);
        Assert.Equal(from.y, to.y, 1);
        Assert.Equal(from.magnitude, to.magnitude, 1);
        Assert.InRange(from.y, 1f, 20f);
        Assert.True(Vector3.Angle(new Vector3(from.x, 0f, from.z), new Vector3(to.x, 0f, to.z)) > 30f);
        Assert.Subset(Rpcs(sent).ToHashSet(), new[] { "RpcFireDrone", "RpcSendPlayerDamage" }.ToHashSet());
        Assert.Empty(Engine.Exceptions);
    }

    // J43, J45 shards: with its group on, the shard swarm's drone charges straight at its subtarget, the enemy's engine,
    // and detonates on it. The shard launcher (in the forward group), fired as the drone nears, picks that drone, its own
    // side's shard, over the enemy ship ahead and follows it onto the engine, where its blast (80) damages the ship on top
    // of the drone's own death blast (50 to every part within its 30 m attack range). Set to lead its target, it leads
    // a ship only: a drone has no rigidbody.
    [Fact]
    public void ShardMissileFollowsItsSidesChargingDroneOntoTheEnemy()
    {
        SaveData3 ship = Prefabs.Warship(Prefabs.ShardSwarm, Prefabs.ShardLauncher);
        ship.groupNum[ship.groupNum.Length - 1] = 2;
        Match(ship);
        DroneSwarm swarm = host.GetComponentInChildren<DroneSwarm>();
        fixedCannon launcher = host.sProps.fixedCannons.Single(c => c.pArray[0] is Missile);
        foreach (projectile p in launcher.pArray) Engine.Set(p, "predictTargetDestination", true); // it leads ships only
        Drone drone = swarm.drones[0];
        Transform engine = enemy.sProps.engines[0].transform;
        bool Run(Func<bool> until) => Engine.RunUntil(() => { Place(host, new Vector3(100f, 200f, 100f)); Place(enemy, new Vector3(100f, 200f, 220f)); return until(); }, 500);

        host.playerInputFireStarboard = true;
        Assert.True(Run(() => drone.gameObject.activeSelf));
        host.playerInputFireStarboard = false;
        Assert.Same(enemy.sProps.engines[0].partData, swarm.subTarget);
        Run(() => (drone.transform.position - engine.position).magnitude < 40f);
        host.playerInputFireForward = true;
        Run(() => launcher.activeShots > 0);
        host.playerInputFireForward = false;
        Missile missile = (Missile)launcher.pArray.Single(p => p.gameObject.activeSelf);
        Assert.True(Run(() => (Transform)Engine.Get(missile, "target") != null));
        Assert.Same(drone.transform, Engine.Get(missile, "target"));

        float closest = float.MaxValue;
        Run(() => !missile.gameObject.activeSelf);
        Assert.True((missile.transform.position - engine.position).magnitude < 5f);
        Assert.True(Run(() => { closest = Mathf.Min(closest, (drone.transform.position - engine.position).magnitude); return !drone.gameObject.activeSelf; }));
        Assert.InRange(closest, 0f, 2f); // an orbit keeps 0.7 berth (4.2) from the ship's pivot, 1.4 from the engine
        Assert.Contains(enemy.sProps.parts, p => p.hp == p.props.maxHp - 80 - 50);
        Assert.Empty(Engine.Exceptions);
    }

    // J45 diving swarm: once launched at the enemy, its drone's place about the ship swings in through the ship's pivot
    // and out to the orbit's 4.2 (0.7 berth) as the match's clock turns, so reaching the ship it dives in and detonates.
    [Fact]
    public void DivingSwarmsDroneSwingsInThroughTheEnemyShip()
    {
        Match(Prefabs.Warship(Prefabs.DivingSwarm));
        Drone drone = host.GetComponentInChildren<DroneSwarm>().drones[0];
        bool Run(Func<bool> until) => Engine.RunUntil(() => { Place(host, new Vector3(100f, 200f, 100f)); Place(enemy, new Vector3(100f, 200f, 200f)); return until(); }, 500);
        host.playerInputFireStarboard = true;
        Assert.True(Run(() => drone.gameObject.activeSelf));
        host.playerInputFireStarboard = false;

        float near = float.MaxValue, far = 0f, end = GMData.GMDataScript.matchTime + Mathf.PI;
        Run(() => { near = Mathf.Min(near, drone.position.magnitude); far = Mathf.Max(far, drone.position.magnitude); return GMData.GMDataScript.matchTime > end; });
        Assert.InRange(near, 0f, 0.5f);
        Assert.InRange(far, 3f, 4.3f);
        Assert.True(Run(() => !drone.gameObject.activeSelf));
        Assert.False(drone.sp.alive);
        Assert.True((drone.transform.position - enemy.transform.position).magnitude < 3f);
        Assert.Empty(Engine.Exceptions);
    }
}
