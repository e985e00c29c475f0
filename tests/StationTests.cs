using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using Unity;
using Xunit;

// The stations and cargo parts a player uses (J36-J40), on the host's ship built as the game builds it
// (Prefabs.StationShip), used through the player's brain: the host's player looks at the part and presses
// or holds the activate key; the second player's client sends its commands (MatchScene.Send) and reads
// what the server sent it (MatchScene.Sent).
public class StationTests : EngineTest
{
    static InputAction Key(UniversalControl c) => UniversalInput.currentInput.inputCallbacks[(int)c];

    static MatchScene.Match Start(bool secondIsCaptain = false)
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host(secondIsCaptain, Prefabs.StationShip());
        Engine.RunUntil(() => !m.host.pc.hpModule.dead, 500);
        return m;
    }

    // The host's player stands off the part (from, in the ship's axes), looks at it and holds activate.
    static void Use(playercontrol pc, Component part, Vector3 from, int frames = 1)
    {
        Vector3 eye = part.transform.position + part.transform.root.TransformDirection(from);
        pc.transform.rotation = Quaternion.LookRotation(part.transform.position - eye);
        pc.SnapToPosition(eye - pc.transform.rotation * pc.camCon.eyeOffset, part.transform.root);
        Engine.RunFrames(1);
        Hold(UniversalControl.activate, frames);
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
}
