using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using Unity;
using Xunit;

// The stations and cargo parts a player uses (J36-J40), on the host's ship built as the game builds it
// (Prefabs.StationShip, or CrewShip for the parts its crew mans), used through the player's brain: the host's player looks at the part and presses
// or holds the activate key; the second player's client sends its commands (MatchScene.Send) and reads
// what the server sent it (MatchScene.Sent).
public class StationTests : EngineTest
{
    static InputAction Key(UniversalControl c) => UniversalInput.currentInput.inputCallbacks[(int)c];

    static MatchScene.Match Start(bool secondIsCaptain = false, SaveData3 ship = null)
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(secondIsCaptain, ship ?? Prefabs.StationShip());
        Engine.RunUntil(() => !m.host.pc.hpModule.dead, 500);
        return m;
    }

    // The host's player stands off the part (from, in the ship's axes), looks at it and holds activate.
    static void Use(playercontrol pc, Component part, Vector3 from, int frames = 1)
    {
        Look(pc, part, from);
        Hold(UniversalControl.activate, frames);
    }

    static void Look(playercontrol pc, Component part, Vector3 from)
    {
        Vector3 eye = part.transform.position + part.transform.root.TransformDirection(from);
        pc.transform.rotation = Quaternion.LookRotation(part.transform.position - eye);
        pc.SnapToPosition(eye - pc.transform.rotation * pc.camCon.eyeOffset, part.transform.root);
        Engine.RunFrames(1);
    }

    static void Hold(UniversalControl c, int frames = 1)
    {
        Key(c).Press();
        Engine.RunFrames(frames);
        Key(c).Release();
        Engine.RunFrames(1);
    }

    static int Sent(MatchScene.Match m, string rpc) => MatchScene.Sent(m, rpc).Count;

    static void Part(MatchScene.Match m, string cmd, Component part, System.Action<NetworkWriter> args = null) =>
        MatchScene.Send(m, cmd, w => { w.Write(part.transform.root.gameObject); w.WritePackedUInt32(part.GetComponent<shipPart>().partNum); args?.Invoke(w); });

    static readonly Vector3 above = new Vector3(0f, 2f, -0.3f), behind = new Vector3(0f, 0.5f, -2f);

    // J36: activate at the helm asks the server, which mounts the host (RpcMountWheel, sent to the second
    // player too); the keys throttle, steer and lift the ship, toggle weapon groups and give the order picked
    // in the orders menu; activate again dismounts.

    [Fact]
    public void HelmMountsSteersTogglesGroupsGivesOrdersAndDismounts()
    {
        MatchScene.Match m = Start();
        shipManager ship = m.HostShip;
        playercontrol pc = m.host.pc;
        controlStation helm = ship.sProps.controlStations[0];
        Assert.Equal("E: Pilot Airship", helm.GetNote());

        Use(pc, helm, behind);
        Assert.Same(pc, helm.user);
        Assert.True(pc.movementOverride && ship.pilot == pc.gameObject && ship.overrideAI == 1);
        Assert.Equal("E: Dismount", helm.GetNote());
        Assert.Contains("; Crosshair \"1234: Activate Weapon Groups, ", MenuScene.Shown()); // the helm's tip
        Assert.False(CrosshairManager.crosshair.dot.activeInHierarchy);
        Assert.True(Activatable.menus.mainMenu.defaultControlsPilot.activeSelf);
        Assert.Equal(1, Sent(m, "RpcMountWheel"));

        UniversalControl[] keys = { UniversalControl.pilotForward, UniversalControl.pilotTurnLeft, UniversalControl.pilotAscend };
        foreach (UniversalControl k in keys) Key(k).Press();
        Engine.RunFrames(50);
        Assert.Equal((1f, -1f, 1f), (ship.fThrust, ship.vTurn, ship.uLift));
        propellor[] props = ship.sProps.thrustParts.OrderBy(p => p.localThrustPoint.x).ToArray();
        Assert.True(props[0].thrust == Vector3.zero && props[1].thrust.z > 0f); // the right one turns the ship left
        foreach (UniversalControl k in keys) Key(k).Release();
        Engine.RunFrames(2);
        Assert.Equal((0f, 0f, 0f), (ship.fThrust, ship.vTurn, ship.uLift));

        Hold(UniversalControl.group1);
        Hold(UniversalControl.group3);
        Assert.Equal((true, false, true, false), (ship.firePort, ship.fireStarboard, ship.fireForward, ship.fireAft));
        Hold(UniversalControl.group1);
        Assert.False(ship.firePort);

        Key(UniversalControl.crewOrders).Press();
        Engine.RunFrames(1);
        Assert.True(UI_HUDManager.HUDCanvas.OrdersMenuOpen());
        UI_HUDManager.HUDCanvas.lastOrderApplied = 2; // the order picked in the menu
        Key(UniversalControl.crewOrders).Release();
        Engine.RunFrames(1);
        Assert.Equal(2, (int)ship.crewOrders);
        Assert.False(UI_HUDManager.HUDCanvas.OrdersMenuOpen());
        Engine.RunFrames(5); // given once, not again every frame after the release
        int syncOrders = (int)typeof(shipManager).GetField("kRpcRpcSyncOrders", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.Single(m.secondConnection.outbox, o => { NetworkReader r = new NetworkReader(o.bytes); r.ReadInt16(); return r.ReadInt16() == 2 && (int)r.ReadPackedUInt32() == syncOrders; });

        Hold(UniversalControl.activate);
        Assert.Null(helm.user);
        Assert.False(pc.movementOverride);
        Assert.Equal(0, ship.overrideAI);
        Assert.True(Activatable.menus.mainMenu.defaultControlsMan.activeSelf && CrosshairManager.crosshair.dot.activeInHierarchy);
        Assert.Equal(1, Sent(m, "RpcDismountWheel"));
        Assert.Empty(Engine.Exceptions);
    }

    // J36: the rigged helm steers incrementally: the throttle steps a quarter a second while the key is held, stays
    // when it is let go and stops at zero on the way back. LMB fires its group while held; RMB takes the mount rigged to
    // it, joined to the mount beside it, and aims that group at the crosshair until it is let go or the pilot dismounts.
    [Fact]
    public void RiggedHelmStepsItsThrottleFiresItsGroupAndAimsItsMount()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(false, Prefabs.RiggedShip());
        Engine.RunUntil(() => !m.host.pc.hpModule.dead, 500);
        shipManager ship = m.HostShip;
        playercontrol pc = m.host.pc;
        controlStation helm = ship.sProps.controlStations[1];
        Turnable rig = helm.GetComponent<Turnable>();
        Assert.Equal(2, rig.connectedTurnables.Count);
        Use(pc, helm, above);
        Assert.Same(pc, helm.user);

        Key(UniversalControl.pilotForward).Press();
        Engine.RunFrames(50);
        Key(UniversalControl.pilotForward).Release();
        Engine.RunFrames(10);
        Assert.Equal(0.25f, ship.fThrust, 2);
        Key(UniversalControl.pilotReverse).Press();
        Engine.RunFrames(100);
        Key(UniversalControl.pilotReverse).Release();
        Assert.Equal(0f, ship.fThrust);

        Key(UniversalControl.leftClick).Press();
        Engine.RunFrames(3);
        Assert.True(ship.firePort);
        Assert.All(ship.sProps.fixedCannons, c => Assert.Equal(1, c.pArray.Count(p => p.gameObject.activeSelf)));
        Key(UniversalControl.leftClick).Release();
        Engine.RunFrames(2);
        Assert.False(ship.firePort);

        shipManager other = MatchScene.SpawnShip(Prefabs.SmallShip(), ship.transform.TransformPoint(new Vector3(15f, 3f, 40f)), 2, false);
        Key(UniversalControl.rightClick).Press();
        for (int i = 0; i < 60; i++)
        {
            pc.transform.rotation = Quaternion.LookRotation(other.transform.position - pc.camCon.transform.position);
            pc.SnapToPosition(pc.transform.position, ship.transform);
            Engine.RunFrames(1);
        }
        Assert.True(rig.channelling);
        Assert.All(rig.connectedTurnables, t => Assert.True(t.IsPlayerUser(pc.hpModule)));
        Vector3 aimed = pc.camCon.GetNearestTargetUnderCrosshair(ship.transform);
        Assert.All(rig.connectedTurnables, t => Assert.InRange(Vector3.Angle(-((Transform)Engine.Get(t, "turnTransform")).forward, aimed - ((Transform)Engine.Get(t, "tiltTransform")).position), 0f, 2f));
        Key(UniversalControl.rightClick).Release();
        Engine.RunFrames(1);
        Assert.False(rig.channelling);
        Assert.All(rig.connectedTurnables, t => Assert.False(t.IsPlayerUser(pc.hpModule)));
        Key(UniversalControl.rightClick).Press(); // taken again, then the pilot dismounts
        Engine.RunFrames(2);
        Assert.True(rig.channelling);
        Hold(UniversalControl.activate);
        Assert.False(rig.channelling || helm.user);
        Key(UniversalControl.rightClick).Release();
        Assert.Empty(Engine.Exceptions);
    }

    // J36, J42: while the second player mans the mount of the cannons' group (so they fire them), the pilot's double
    // toggle of that group reloads its loaded cannons early (the long reload), here and for the other player.
    [Fact]
    public void PilotsDoubleToggleReloadsAMannedGroupEarly()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(false, Prefabs.Warship());
        Engine.RunUntil(() => !m.host.pc.hpModule.dead, 500);
        shipManager ship = m.HostShip;
        Part(m, "CmdMountTurnable", ship.GetComponentInChildren<Turnable>());
        Use(m.host.pc, ship.sProps.controlStations[0], behind);
        Hold(UniversalControl.group1);
        Hold(UniversalControl.group1);
        Assert.All(ship.sProps.fixedCannons, c => Assert.True(!c.cloaded && c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("longReloading")));
        Assert.All(ship.sProps.fixedCannons, c => Assert.DoesNotContain(c.pArray, p => p.gameObject.activeSelf));
        Assert.Equal(2, Sent(m, "RpcEarlyReloadOne"));
        Engine.RunFrames(110);
        Assert.All(ship.sProps.fixedCannons, c => Assert.True(c.cloaded));

        // An AI ship with no pilot: its brain turns its port group on and off within 0.2 s as the host's ship passes
        // its port side and leaves its range, and the host reloads that group early, for the other player too.
        shipManager ai = MatchScene.SpawnShip(Prefabs.Warship(), new Vector3(500f, 200f, 500f), 1);
        void Put(Vector3 at) { ship.transform.position = at; ship.rb.velocity = Vector3.zero; Engine.RunFrames(5); }
        Put(ai.transform.position - ai.transform.right * 100f);
        Put(ai.transform.position + Vector3.right * 2000f);
        Assert.All(ai.sProps.fixedCannons.Where(c => c.sp.groupNum == 0), c => Assert.False(c.cloaded));
        Assert.Equal(4, Sent(m, "RpcEarlyReloadOne"));
        Assert.Empty(Engine.Exceptions);
    }

    // J36: a crewmate's request is refused while the wheel is taken; with the wheel free the server mounts
    // them and tells every client; the captain's request forces them off.
    [Fact]
    public void HelmRefusesACrewmateWhileTakenAndTheCaptainForcesThemOff()
    {
        MatchScene.Match m = Start();
        playercontrol pc = m.host.pc, crew = m.second.pc;
        controlStation helm = m.HostShip.sProps.controlStations[0];
        Use(pc, helm, behind);
        Part(m, "CmdWheelMountRequest", helm);
        Engine.RunFrames(1);
        Assert.Same(pc, helm.user);
        Assert.Equal(1, Sent(m, "RpcMountWheel"));

        Hold(UniversalControl.activate);
        Part(m, "CmdWheelMountRequest", helm);
        Engine.RunFrames(1);
        Assert.Same(crew, helm.user);
        Assert.True(crew.hpModule.piloting && m.HostShip.pilot == crew.gameObject);
        Assert.Equal(2, Sent(m, "RpcMountWheel"));

        Use(pc, helm, behind);
        Assert.Same(pc, helm.user);
        Assert.False(crew.hpModule.piloting);
        Assert.Equal(1, Sent(m, "RpcForceDismountWheel"));
        Assert.Empty(Engine.Exceptions);
    }

    // J37: holding activate on a mount channels it: the movement keys turn and tilt its group (the two
    // linked mounts) up to their end stops, the poses go to the other player in batches about ten times a
    // second, and letting go ends the channel. Meanwhile the other player's mount request is refused and
    // their poses ignored; once the mount is free they take it and their batch turns the group back.
    [Fact]
    public void MountTurnsItsGroupWithinItsLimitsAndSyncsInBatches()
    {
        MatchScene.Match m = Start();
        Turnable[] mounts = m.HostShip.GetComponentsInChildren<Turnable>();
        Assert.Equal(mounts.ToHashSet(), mounts[0].connectedTurnables);
        void Batch(float pose) => Part(m, "CmdSetTurnableBatch", mounts[0], w => GeneratedNetworkCode._WriteArrayTurnablePosition_None(w,
            new[] { new Turnable.TurnablePosition(pose, pose), new Turnable.TurnablePosition(pose, pose) }));

        Key(UniversalControl.moveHorizontal).Set(1f);
        Key(UniversalControl.moveForward).Set(1f);
        Use(m.host.pc, mounts[0], above);
        Assert.Contains("; Crosshair \"E: Turn Mount\"", MenuScene.Shown()); // the note of the mount looked at
        Key(UniversalControl.activate).Press();
        Engine.RunFrames(59);
        Assert.True(mounts[0].channelling);
        Assert.Contains("; Crosshair \"Turning\" \"Hold W/S: Turn, ", MenuScene.Shown()); // its channelling note and turning tip
        Part(m, "CmdMountTurnable", mounts[0]);
        Batch(0f);
        Engine.RunFrames(1);
        Assert.Equal(1, Sent(m, "RpcDismountTurnable"));
        foreach (Turnable t in mounts)
        {
            Assert.Equal((1f, 1f), (t.turn, t.tilt));
            Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(30f, 225f, 0f), ((Transform)Engine.Get(t, "turnTransform")).localRotation), 2); // barrel out of its back: 45 right, 30 up
        }
        var batches = MatchScene.Sent(m, "RpcSetTurnableBatch");
        Assert.InRange(batches.Count, 10, 12);
        NetworkReader last = batches.Last().args;
        last.ReadGameObject();
        last.ReadPackedUInt32();
        Assert.All(GeneratedNetworkCode._ReadArrayTurnablePosition_None(last), p => Assert.Equal(new Turnable.TurnablePosition(1f, 1f), p));

        Key(UniversalControl.activate).Release();
        Key(UniversalControl.moveHorizontal).Set(0f);
        Key(UniversalControl.moveForward).Set(0f);
        Engine.RunFrames(1);
        Assert.False(mounts[0].channelling);
        Part(m, "CmdMountTurnable", mounts[0]);
        Batch(0.25f);
        Engine.RunFrames(40);
        Assert.Equal(1, Sent(m, "RpcDismountTurnable"));
        Assert.All(mounts, t => Assert.Equal((0.25f, 0.25f), (t.turn, t.tilt)));
        Engine.RunFrames(200); // the tip goes 5 s after it came
        Assert.DoesNotContain("Hold W/S", MenuScene.Shown());

        int used = 0; // activated from the second player's client, the mount activates once on the host
        mounts[0].onActivate.AddListener(() => used++);
        Part(m, "CmdActivateFromClient", mounts[0]);
        Engine.RunFrames(1);
        Assert.Equal(1, used);
        Assert.Empty(Engine.Exceptions);
    }

    // J37: a mount whose barrel would meet something (a crate on deck) stops there while the rest of its group turns
    // on; holding RMB instead aims each mount of the group at what the crosshair is on, a little above it for the
    // shells' drop, as its tip says.
    [Fact]
    public void MountStopsAtWhatItWouldHitAndAimsItsGroupAtTheCrosshair()
    {
        MatchScene.Match m = Start();
        shipManager ship = m.HostShip;
        playercontrol pc = m.host.pc;
        Turnable[] mounts = ship.GetComponentsInChildren<Turnable>().OrderBy(t => t.transform.localPosition.x).ToArray();
        GameObject crate = new GameObject("Crate", typeof(BoxCollider));
        crate.transform.SetParent(ship.transform, false);
        crate.transform.localPosition = new Vector3(1.4f, 1.75f, 2.75f); // right ahead of the right mount's barrel
        crate.transform.localScale = Vector3.one * 0.3f;
        Key(UniversalControl.moveHorizontal).Set(1f);
        Use(pc, mounts[0], above);
        Key(UniversalControl.activate).Press();
        Engine.RunFrames(60);
        Assert.Equal(1f, mounts[0].turn);
        Assert.InRange(mounts[1].turn, 0.55f, 0.7f);
        Assert.Contains("Hold RMB: Aim", MenuScene.Shown());
        Key(UniversalControl.moveHorizontal).Set(0f);

        shipManager other = MatchScene.SpawnShip(Prefabs.SmallShip(), ship.transform.TransformPoint(new Vector3(-25f, 5f, 40f)), 2, false);
        Key(UniversalControl.rightClick).Press();
        for (int i = 0; i < 60; i++) // the player keeps the crosshair on it
        {
            pc.transform.rotation = Quaternion.LookRotation(other.transform.position - pc.camCon.transform.position);
            pc.SnapToPosition(pc.transform.position, ship.transform);
            Engine.RunFrames(1);
        }
        Vector3 aimed = pc.camCon.GetNearestTargetUnderCrosshair(ship.transform);
        foreach (Turnable t in mounts)
        {
            Vector3 barrel = -((Transform)Engine.Get(t, "turnTransform")).forward, line = aimed - ((Transform)Engine.Get(t, "tiltTransform")).position;
            Assert.InRange(Vector3.Angle(barrel, line), 0f, 1f);
            Assert.True(barrel.y > line.normalized.y);
        }
        Key(UniversalControl.rightClick).Release();
        Key(UniversalControl.activate).Release();
        Engine.RunFrames(1);
        Assert.Empty(Engine.Exceptions);
    }

    // J38: activate opens the door and deploys the ladder through the server, which tells the other player;
    // the door's animation and the rungs follow; the other player's commands close and stow them again. A
    // ladder stops short of what lies under its foot.
    [Fact]
    public void DoorAndLadderOpenAndDeployForBothPlayers()
    {
        MatchScene.Match m = Start();
        Door door = m.HostShip.GetComponentInChildren<Door>();
        deployableLadder ladder = m.HostShip.GetComponentInChildren<deployableLadder>();
        Assert.Equal(("Open", "Deploy"), (door.GetNote(), ladder.GetNote()));

        Use(m.host.pc, door, above);
        Use(m.host.pc, ladder, new Vector3(-2f, 0.3f, 0f));
        Assert.Equal(("Close", "Retract"), (door.GetNote(), ladder.GetNote()));
        Assert.Equal((1, 1), (Sent(m, "RpcSendDoorState"), Sent(m, "RpcPropagateActiveState")));
        Engine.RunFrames(150);
        Assert.Equal(1f, door.a.GetFloat("active"), 3);
        Assert.All(ladder.rungs, r => Assert.Equal(ladder.downPos, r.transform.localPosition.y, 3));

        Part(m, "CmdSendDoorState", door, w => w.Write(false));
        Part(m, "CmdSendActiveState", ladder, w => w.Write(false));
        Engine.RunFrames(150);
        Assert.False(door.isActive || ladder.isActive);
        Assert.Equal(-1f, door.a.GetFloat("active"), 3);
        Assert.All(ladder.rungs, r => Assert.Equal(ladder.upPos, r.transform.localPosition.y, 3));
        Assert.Equal((2, 2), (Sent(m, "RpcSendDoorState"), Sent(m, "RpcPropagateActiveState")));

        GameObject crate = new GameObject("Crate", typeof(BoxCollider));
        crate.transform.SetParent(m.HostShip.transform, false);
        crate.transform.position = ladder.rungs[1].transform.position - ladder.transform.up * 0.8f;
        Use(m.host.pc, ladder, new Vector3(-2f, 0.3f, 0f));
        Engine.RunFrames(50);
        Assert.True(ladder.isActive);
        Assert.All(ladder.rungs, r => Assert.Equal(ladder.upPos, r.transform.localPosition.y, 3));
        Assert.Empty(Engine.Exceptions);
    }

    // J38, J39 (door.cs:51 mended): an enemy ship's door is locked and stays shut, its pod says so and
    // channels at half speed; once that team allies with the host's, the door shows "Open" and opens.
    [Fact]
    public void EnemyDoorIsLockedUntilAlliedAndItsPodChannelsSlowly()
    {
        MatchScene.Match m = Start(secondIsCaptain: true);
        shipManager enemy = m.second.pc.homeShip;
        Door door = enemy.GetComponentInChildren<Door>();
        reconPod pod = enemy.GetComponentInChildren<reconPod>();
        Assert.Equal(1, enemy.team);
        Assert.Equal(("Locked", "Enemy Ship"), (door.GetNote(), pod.GetNote()));
        Use(m.host.pc, door, above);
        Assert.False(door.isActive);
        Use(m.host.pc, pod, above, 30);
        Assert.Equal(0.3f, pod.channelProgress, 3);

        MatchScene.Send(m, "CmdAddAlly", w => { w.Write(m.host.gameObject); w.Write(true); });
        Engine.RunFrames(1);
        Assert.Equal("Open", door.GetNote());
        Use(m.host.pc, door, above);
        Assert.True(door.isActive);
        Assert.Empty(Engine.Exceptions);
    }

    // J39: holding activate on an allied ship's recon pod for its channel time makes that ship home; a
    // player who dies there respawns in the pod, which is busy meanwhile and estimates the progress. A fort's
    // teleporter console extracts its captain's fort, and refuses another player's request.
    [Fact]
    public void ReconPodSetsTheHomeShipAndRespawnsThereAndTheTeleporterExtractsTheFort()
    {
        MatchScene.Match m = Start();
        playercontrol pc = m.host.pc;
        Vector3 at = m.HostShip.transform.position;
        shipManager other = MatchScene.SpawnShip(Prefabs.StationShip(), at + new Vector3(40f, 0f, 0f), 0, false);
        reconPod pod = other.GetComponentInChildren<reconPod>();
        Assert.Equal("Hold E: Set Homeship", pod.GetNote());
        Use(pc, pod, above, 30);
        Assert.Same(m.HostShip, pc.homeShip);
        Use(pc, pod, above, 55);
        Assert.Same(other, pc.homeShip);
        Assert.Equal("Current Homeship", pod.GetNote());

        MatchScene.Send(m, "CmdSendPlayerDamage", w => { w.WritePackedUInt32(100); w.Write(pc.gameObject); });
        Engine.RunFrames(126);
        Assert.True(pc.hpModule.dead && pod.busy);
        Assert.Equal(0.5f, pod.estimatedProgress, 1);
        Engine.RunUntil(() => !pc.hpModule.dead, 200);
        Assert.False(pod.busy);
        Assert.Equal(pod.transform.TransformPoint(pod.respawnPosition), pc.transform.position);

        shipManager fort = MatchScene.SpawnShip(Prefabs.Fort(), at + new Vector3(0f, 0f, 300f), 0, false);
        fort.originalCreator = m.hostLobby.steamID; // as the captain's spawn records its fort
        MatchScene.Send(m, "CmdRequestFortExtract", w => w.Write(fort.gameObject));
        Engine.RunFrames(1);
        Assert.Equal(1, MatchScene.Sent(m, "RpcExtractingFortFailed").Count(s => s.to == m.second.onlyThisUser.gameObject));
        Activatable console = fort.GetComponentInChildren<CastleTeleporter>().GetComponentInChildren<Activatable>();
        Use(pc, console, behind);
        Assert.False(fort);
        Assert.True(m.HostShip);
        Assert.Empty(Engine.Exceptions);
    }

    // J40: parcels spawned on the server reach both players; the hopper loads those it touches onto the pad
    // it joins until the pad is full; holding activate on a slot hands its parcel to the player (hidden for
    // both), a tap stores it back; with the bailer's group on, it dumps a parcel out of its chute every
    // timeBetweenDumps (1.5 s here; CargoBailer.cs:37 mended), unless a parcel blocks the chute: a dumped one falls clear.
    [Fact]
    public void HopperLoadsThePadThePadHandsOutAndTheBailerDumps()
    {
        MatchScene.Match m = Start();
        shipManager ship = m.HostShip;
        playercontrol pc = m.host.pc;
        CargoPad pad = ship.GetComponentInChildren<CargoPad>();
        CargoHopper hopper = ship.GetComponentInChildren<CargoHopper>();
        CargoBailer bailer = ship.GetComponentInChildren<CargoBailer>();
        for (int i = 0; i < 3; i++)
            m.host.CallCmdRequestParcel(hopper.transform.position + Vector3.up * 3f, i + 1);
        CargoParcel[] parcels = GMData.GMDataScript.allParcels.Where(p => p).ToArray();
        Assert.Equal(3, Sent(m, "RpcRequestParcel"));
        foreach (CargoParcel p in parcels)
            Engine.Call(hopper, "OnTriggerEnter", p.GetComponent<Collider>());
        Assert.Equal(new[] { parcels[0], parcels[1] }, new[] { pad.GetCargoInSlot(0), pad.GetCargoInSlot(1) });
        Assert.Equal(2, Sent(m, "RpcAddCargoToPad"));

        CargoOnPad slot = pad.GetComponentsInChildren<CargoOnPad>()[0];
        Assert.Equal("Capacity Full\nHold E: Take wood parcel", slot.GetNote());
        Use(pc, slot, new Vector3(0f, 1.5f, -0.3f), 30);
        Assert.Same(parcels[0], pc.activeTool.GetComponent<InventoryCargo>().cargoParcel);
        Assert.False(parcels[0].gameObject.activeSelf);
        Assert.Equal(new[] { parcels[1], null }, new[] { pad.GetCargoInSlot(0), pad.GetCargoInSlot(1) });
        Assert.Equal(1, Sent(m, "RpcTakeCargoFromPad"));
        Assert.Equal("E: Store Parcel\nHold E: Take dragoncrystal parcel", slot.GetNote());
        Hold(UniversalControl.activate);
        Assert.Null(pc.activeTool);
        Assert.Same(parcels[0], pad.GetCargoInSlot(1));

        Use(pc, ship.sProps.controlStations[0], behind);
        Hold(UniversalControl.group4);
        Engine.RunUntil(() => !pad.GetCargoInSlot(1), 75);
        Transform chute = (Transform)Engine.Get(bailer, "dumpLocation");
        Assert.Equal(new[] { parcels[0], null }, new[] { pad.GetCargoInSlot(0), pad.GetCargoInSlot(1) });
        Assert.Equal(chute.position, parcels[1].transform.position);
        Assert.True(parcels[1].gameObject.activeSelf);
        Assert.Equal(1, Sent(m, "RpcMoveParcel"));

        Engine.RunFrames(150);
        Assert.True(parcels[1].transform.position.y < chute.position.y - 1f);
        Assert.Null(pad.GetCargoInSlot(0));
        Assert.Equal(2, Sent(m, "RpcMoveParcel"));
        Assert.Empty(Engine.Exceptions);
    }

    // J58: the turret shows its note; activate mounts the host (RpcMountTurret to the second player) and its view
    // turns the head; LMB and RMB spool the left and right cannons (RpcSpoolLeft/Right), which fire through their
    // master (RpcFireCannon), and again stop them; the dismount key leaves it (RpcDismountTurret). An AI ship's
    // turret is manned by its AI gunner (turret.cs, turretAI.cs mended), which fires on the host's ship and keeps it.
    [Fact]
    public void TurretMountsAimsSpoolsItsCannonsAndAnAIShipsGunnerMansIt()
    {
        MatchScene.Match m = Start(ship: Prefabs.CrewShip());
        shipManager ship = m.HostShip;
        playercontrol pc = m.host.pc;
        turret t = ship.GetComponentInChildren<turret>();
        Look(pc, t, above);
        Assert.Contains("; Crosshair \"E: Man Turret\"", MenuScene.Shown());
        Hold(UniversalControl.activate);
        Engine.RunFrames(1);
        Assert.Same(pc, t.user);
        Assert.True(pc.movementOverride);
        Assert.Equal(1, Sent(m, "RpcMountTurret"));

        pc.transform.rotation = ship.transform.rotation * Quaternion.Euler(0f, 60f, 0f); // the player looks 60 degrees right
        pc.GetPlatformRelativePosition();
        Engine.RunFrames(50);
        Assert.Equal(60f, t.head.localEulerAngles.y, 0);
        Hold(UniversalControl.leftClick);
        Engine.RunFrames(10);
        Hold(UniversalControl.rightClick);
        Engine.RunFrames(10);
        Assert.True(t.g1On && t.g2On);
        Assert.All(t.leftCannons.Concat(t.rightCannons), c => Assert.Contains(c.pArray, p => p.gameObject.activeSelf));
        Hold(UniversalControl.leftClick);
        Hold(UniversalControl.rightClick);
        Assert.False(t.g1On || t.g2On);
        Assert.Equal((2, 2, 2), (Sent(m, "RpcSpoolLeft"), Sent(m, "RpcSpoolRight"), Sent(m, "RpcFireCannon")));
        Hold(UniversalControl.dismount);
        Assert.Null(t.user);
        Assert.False(pc.movementOverride);
        Assert.Equal(1, Sent(m, "RpcDismountTurret"));

        shipManager ai = MatchScene.SpawnShip(Prefabs.CrewShip(), ship.transform.position + ship.transform.forward * 100f, 1);
        turret gunner = ai.GetComponentInChildren<turret>();
        Assert.True(gunner.isAI && gunner.activeAIModule.enabled);
        Assert.True(Engine.RunUntil(() => gunner.leftCannons[0].pArray.Any(p => p.gameObject.activeSelf), 300));
        Assert.Same(ship.gameObject, Engine.Get(gunner.activeAIModule, "target"));
        Assert.Equal(4, Sent(m, "RpcFireCannon")); // both its cannons
        Use(pc, gunner, above);
        Assert.Null(gunner.user);
        Assert.Equal(2, Sent(m, "RpcMountTurret"));
        Assert.Empty(Engine.Exceptions);
    }

    // J59: holding activate on the sail, D turns it and S furls it (30 degrees, half furled in a second); letting go
    // sends the trim (RpcSetSailTrim). A wind (the ship root's, which no code sets) moves the ship further with the
    // sail out than with it furled by the second player (CmdSetSailTrim).
    [Fact]
    public void SailTrimsByHoldingUseAndTheWindPushesItWhenOut()
    {
        MatchScene.Match m = Start(ship: Prefabs.CrewShip());
        shipManager ship = m.HostShip;
        Sail sail = ship.GetComponentInChildren<Sail>();
        Key(UniversalControl.moveHorizontal).Set(1f);
        Key(UniversalControl.moveForward).Set(-1f);
        Use(m.host.pc, sail, above, 50);
        Key(UniversalControl.moveHorizontal).Set(0f);
        Key(UniversalControl.moveForward).Set(0f);
        NetworkReader trim = MatchScene.Sent(m, "RpcSetSailTrim").Single().args;
        trim.ReadGameObject();
        trim.ReadPackedUInt32();
        Assert.Equal((30f, 0.5f), ((float)System.Math.Round(trim.ReadSingle(), 2), (float)System.Math.Round(trim.ReadSingle(), 2)));
        Engine.RunFrames(50);
        Assert.Equal((30f, 0.5f), ((float)System.Math.Round(sail.boom.localEulerAngles.y, 2), (float)System.Math.Round(sail.canvas.localScale.y, 2)));

        float Drift(float folded)
        {
            Part(m, "CmdSetSailTrim", sail, w => { w.Write(0f); w.Write(folded); });
            Engine.RunFrames(100);
            ship.wind = ship.transform.forward * 5f;
            ship.rb.velocity = Vector3.zero;
            Vector3 start = ship.transform.position;
            Engine.RunFrames(100);
            ship.wind = Vector3.zero;
            return Vector3.Dot(ship.transform.position - start, ship.transform.forward);
        }
        Assert.True(Drift(0f) > 5f * Drift(1f));
        Assert.Equal(3, Sent(m, "RpcSetSailTrim"));
        Assert.Empty(Engine.Exceptions);
    }

    // J60: while the host holds activate on the spotlight's mount, LMB switches its light on and off again, and the
    // second player gets each state (RpcSendLightState); the second player's own command switches it for the host.
    [Fact]
    public void SpotlightSwitchesByLeftClickForBothPlayers()
    {
        MatchScene.Match m = Start(ship: Prefabs.CrewShip());
        TurnableSpotlight spot = m.HostShip.GetComponentInChildren<TurnableSpotlight>();
        Look(m.host.pc, spot, above);
        Assert.Contains("; Crosshair \"E: Turn Spotlight\"", MenuScene.Shown());
        Key(UniversalControl.activate).Press();
        Engine.RunFrames(1);
        Hold(UniversalControl.leftClick);
        Assert.True(spot.on && spot.lightObject.activeSelf);
        Hold(UniversalControl.leftClick);
        Key(UniversalControl.activate).Release();
        Engine.RunFrames(1);
        Assert.False(spot.on || spot.lightObject.activeSelf);
        Part(m, "CmdSendLightState", spot, w => w.Write(true));
        Engine.RunFrames(1);
        Assert.True(spot.lightObject.activeSelf);
        Assert.Equal(new[] { true, false, true }, MatchScene.Sent(m, "RpcSendLightState").Select(s => { s.args.ReadGameObject(); s.args.ReadPackedUInt32(); return s.args.ReadBoolean(); }));
        Assert.Empty(Engine.Exceptions);
    }

    // J61: activate on the seat mounts the host (RpcMountRideable) and holds them at its anchor; activate again rides
    // hands-free (RpcToggleHandsFreeRideable; Rideable.cs mended, as the brain passes no press while riding) and the
    // dismount key gets off (RpcDismountRideable). The second player's commands do the same on the host's copy. The
    // helm's own seat holds its pilot.
    [Fact]
    public void SeatMountsRidesHandsFreeAndDismountsForBothPlayers()
    {
        MatchScene.Match m = Start(ship: Prefabs.CrewShip());
        playercontrol pc = m.host.pc;
        Rideable seat = m.HostShip.GetComponentsInChildren<Rideable>().Single(r => !r.GetComponent<controlStation>());
        Use(pc, seat, above);
        Assert.Same(pc, seat.rider);
        Assert.Equal(seat.bodyAnchor.position, pc.transform.position);
        Assert.Equal("E: Hands Free", seat.GetNote());
        Hold(UniversalControl.activate);
        Assert.True(seat.handsFree);
        Hold(UniversalControl.dismount);
        Assert.Null(seat.rider);
        Assert.False(pc.movementOverride);
        Assert.Equal((1, 1, 1), (Sent(m, "RpcMountRideable"), Sent(m, "RpcToggleHandsFreeRideable"), Sent(m, "RpcDismountRideable")));

        Part(m, "CmdMountRideable", seat);
        Part(m, "CmdToggleHandsFreeRideable", seat, w => w.Write(true));
        Assert.Same(m.second.pc, seat.rider);
        Assert.True(seat.handsFree);
        Assert.Equal("Occupied", seat.GetNote());
        Part(m, "CmdDismountRideable", seat);
        Assert.Null(seat.rider);
        Assert.Equal((2, 2, 2), (Sent(m, "RpcMountRideable"), Sent(m, "RpcToggleHandsFreeRideable"), Sent(m, "RpcDismountRideable")));

        controlStation helm = m.HostShip.sProps.controlStations[0];
        Use(pc, helm, behind);
        Assert.Same(pc, helm.GetComponent<Rideable>().rider);
        Assert.Equal(helm.GetComponent<Rideable>().bodyAnchor.position, pc.transform.position);
        Assert.Empty(Engine.Exceptions);
    }

    // J62: the sub vehicle (a small ship of its own, spawned by the server at the dock) docks when the host uses the
    // dock and launches on the next use (RpcDockSubVehicle each time). Its pilot's client sends its position: the
    // host's reaches the second player (RpcSendSubVehiclePostion), the second player's (CmdSendSubVehiclePosition)
    // moves the host's copy. Out of range the dock takes nothing; within range it docks it again.
    [Fact]
    public void SubVehicleLaunchesSendsItsPilotsPositionAndDocksWithinRange()
    {
        MatchScene.Match m = Start(ship: Prefabs.CrewShip());
        playercontrol pc = m.host.pc;
        SubVehicleDock dock = m.HostShip.GetComponentInChildren<SubVehicleDock>();
        shipManager sub = MatchScene.SpawnShip(Prefabs.SubShip(), dock.dockPoint.position, 0, false);
        SubVehicle v = sub.GetComponentInChildren<SubVehicle>();
        Use(pc, dock, above);
        Assert.Same(v, dock.dockedVehicle);
        Assert.Equal("E: Launch", dock.GetNote());
        Use(pc, dock, above);
        Assert.Null(v.dock);
        Assert.Equal(2, Sent(m, "RpcDockSubVehicle"));

        controlStation helm = sub.sProps.controlStations[0];
        Use(pc, helm, behind);
        Engine.RunFrames(50);
        Assert.Same(m.host, v.lastUser);
        Assert.InRange(Sent(m, "RpcSendSubVehiclePostion"), 7, 9); // about every tenth of a second
        Hold(UniversalControl.activate);

        Part(m, "CmdWheelMountRequest", helm);
        void Report(Vector3 at) => MatchScene.Send(m, "CmdSendSubVehiclePosition", w => GeneratedNetworkCode._WriteSubVehiclePositionMessage_SubVehicle(w,
            new SubVehicle.SubVehiclePositionMessage { ship = sub.gameObject, partNum = v.sp.partNum, position = at }));
        Engine.RunFrames(1);
        Report(dock.dockPoint.position + Vector3.right * 50f);
        Assert.Equal(dock.dockPoint.position + Vector3.right * 50f, sub.transform.position);
        Use(pc, dock, above);
        Assert.Null(dock.dockedVehicle);
        Report(dock.dockPoint.position + Vector3.right * 5f);
        Use(pc, dock, above);
        Assert.Same(v, dock.dockedVehicle);
        Assert.Equal(3, Sent(m, "RpcDockSubVehicle"));
        Assert.Empty(Engine.Exceptions);
    }

    // The host's player uses the home island's outpost console of a menu; the HUD shows that menu.
    static HUDContractSelector Outpost(playercontrol pc, string console)
    {
        Use(pc, CellManager.cellManager.GetCellData(0, 0).GetComponentsInChildren<Activatable>().Single(a => a.name == console + " Console"), behind);
        return UI_HUDManager.HUDCanvas.contractContainer;
    }

    static void Click(Component menu, string button) => menu.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == button).Click();

    // J63, J56: the outpost's refining contract, taken, advances as its food waits beside the ship. A food parcel taken
    // from the pad goes into the refinery (RpcAddRefineryParcel), a wood parcel stays in hand; 30 s later
    // (RpcFinishSmelt once; ResourceRefiner.cs mended) the host takes out a parcel of dried apples (RpcGiveRefineryParcel).
    [Fact]
    public void RefinerySmeltsTheFoodOfARefiningContract()
    {
        MatchScene.Match m = Start(ship: Prefabs.CrewShip());
        shipManager ship = m.HostShip;
        playercontrol pc = m.host.pc;
        QuestManager.qm.resourceStockpile.resources[0] = 10;
        HUDContractSelector menu = Outpost(pc, "Contracts");
        Click(menu.GetComponentsInChildren<ContractSelector>()[6], "Select");
        Engine.RunFrames(5);
        menu.CloseMenu();
        Assert.True(pc.inventory.GetContract(0).completed);
        Assert.Equal(1, Sent(m, "RpcSetContractProgress"));

        CargoHopper hopper = ship.GetComponentInChildren<CargoHopper>();
        CargoParcel food = GMData.GMDataScript.allParcels.First(p => p && p.cargoType == CargoParcel.CargoItem.food);
        m.host.CallCmdRequestParcel(hopper.transform.position, (int)CargoParcel.CargoItem.wood);
        CargoParcel wood = GMData.GMDataScript.allParcels.Single(p => p && p.cargoType == CargoParcel.CargoItem.wood);
        foreach (CargoParcel p in new[] { food, wood })
            Engine.Call(hopper, "OnTriggerEnter", p.GetComponent<Collider>());
        CargoOnPad slot = ship.GetComponentInChildren<CargoOnPad>();
        ResourceRefiner refinery = ship.GetComponentInChildren<ResourceRefiner>();
        Use(pc, slot, new Vector3(0f, 1.5f, -0.3f), 30);
        Use(pc, refinery, above);
        Assert.Equal((1, "E: Add food parcel (1/3)"), (refinery.parcels, refinery.GetNote()));
        Assert.Null(pc.activeTool);
        Use(pc, slot, new Vector3(0f, 1.5f, -0.3f), 30);
        Use(pc, refinery, above);
        Assert.Same(wood, pc.activeTool.GetComponent<InventoryCargo>().cargoParcel);
        Assert.Equal(1, refinery.parcels);
        Use(pc, slot, new Vector3(0f, 1.5f, -0.3f));

        Engine.RunFrames(1450);
        Assert.Equal(0, refinery.readyParcels);
        Engine.RunFrames(50);
        Assert.Equal((0, 1, "E: Take driedapples parcel"), (refinery.parcels, refinery.readyParcels, refinery.GetNote()));
        Use(pc, refinery, above);
        Assert.Equal(CargoParcel.CargoItem.driedapples, pc.activeTool.GetComponent<InventoryCargo>().cargoParcel.cargoType);
        Assert.Equal(0, refinery.readyParcels);
        Assert.Equal((1, 1, 1), (Sent(m, "RpcAddRefineryParcel"), Sent(m, "RpcFinishSmelt"), Sent(m, "RpcGiveRefineryParcel")));
        Assert.Empty(Engine.Exceptions);
    }

    // J64: the cabinet's note counts its tools; activate takes one into the host's hand (RpcDecrementToolCount) and,
    // holding it, puts it back (RpcIncrementToolCount); the second player takes both, and the empty cabinet gives none.
    // The outpost's tool refill fills it again, its count sent to the second player in a sync batch.
    [Fact]
    public void ToolCabinetHandsOutToolsAndTheOutpostRefillsIt()
    {
        MatchScene.Match m = Start(ship: Prefabs.CrewShip());
        playercontrol pc = m.host.pc;
        toolCabinent cabinet = m.HostShip.GetComponentInChildren<toolCabinent>();
        Look(pc, cabinet, above);
        Assert.Contains("; Crosshair \"E: Take Tool (2)\"", MenuScene.Shown());
        Hold(UniversalControl.activate);
        Assert.Equal((0, 1), (pc.activeTool.toolID, cabinet.toolCount));
        Hold(UniversalControl.activate);
        Assert.Null(pc.activeTool);
        Assert.Equal(2, cabinet.toolCount);
        Part(m, "CmdDecrementToolCount", cabinet);
        Part(m, "CmdDecrementToolCount", cabinet);
        Assert.Equal((0, "Empty"), (cabinet.toolCount, cabinet.GetNote()));
        Hold(UniversalControl.activate);
        Assert.Null(pc.activeTool);
        Assert.Equal((3, 1), (Sent(m, "RpcDecrementToolCount"), Sent(m, "RpcIncrementToolCount")));

        QuestManager.qm.resourceStockpile.resources[0] = 10;
        Click(Outpost(pc, "Resupply"), "toolRefill");
        Engine.RunFrames(60);
        Assert.Equal(2, cabinet.toolCount);
        shipPart.SyncMessage sync = GeneratedNetworkCode._ReadSyncMessage_shipPart(MatchScene.Sent(m, "RpcSendSyncBatch").Last().args);
        Assert.Equal((cabinet.GetComponent<shipPart>().partNum, (ushort)1, 2u), (sync.partNumbers.Single(), sync.operations.Single(), sync.values.Single()));
        Assert.Empty(Engine.Exceptions);
    }
}
