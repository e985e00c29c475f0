using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Kind = Contracts.Contract.ContractType;
using Category = BuildPart.PartCategories;

// The assets the game's code loads or instantiates, as the editor would have made them: the ship
// parts (build part with its cubeProps, battle prefab with its part scripts), the ship root
// "ShipBase", the players, the cargo table, the map and its cells with their contract sites.
public static class Prefabs
{
    // Part ids: the index in buildPrefabs.prefabs and SaveData3.objID.
    public const int Helm = 0, Hull = 1, Balloon = 2, Ballast = 3, Propellor = 4, EngineBlock = 5, Capacitor = 6, Cannon = 7, Mount = 8, Door = 9;
    public const int AltitudeHold = 10, Manometer = 11, AutoRepairer = 12, MagDrive = 13, Repulsor = 14, RamBow = 15, Crate = 16, Armour = 17, Flag = 18, Lookout = 19;
    public const int SiegeConsole = 20;
    public const int Ladder = 21, ReconPod = 22, Pad = 23, Bailer = 24, Hopper = 25, Teleporter = 26;
    public const int RailGun = 27, MissileLauncher = 28, Harpoon = 29, DroneSwarm = 30;
    public const int FlakCannon = 31, RocketTurret = 32, SeekerLauncher = 33, ShardLauncher = 34, HunterSwarm = 35, ShardSwarm = 36, DivingSwarm = 37;
    public const int Turret = 38, Sail = 39, Spotlight = 40, Seat = 41, SubDock = 42, SubVehicle = 43, Refinery = 44, ToolCabinet = 45;
    public const int RiggedHelm = 46, Float = 47;
    public const string Map = "Maps/Test Expedition";
    // The sandbox's maps, as the hangar offers them (PlayerPrefs "sandboxMap"): the expedition's cells by day, at dusk, in fog.
    public static readonly string[] SandboxMaps = { Map, "Maps/Sandbox Dusk", "Maps/Sandbox Fog" };
    public const int MapSize = 12;
    public static readonly Vector2Int[] Islands = { new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(1, 1) };

    static GameObject[] parts;

    // Registers what Resources.Load finds (ship root, cargo table, the map and its cells); call
    // once after Engine.Reset.
    public static void Register()
    {
        parts = null;
        Engine.RegisterResource(AirshipGenerator.shipBase, ShipBase());
        Engine.RegisterResource("CargoDatas", CargoDatas());
        GameObject map = ExpeditionMap();
        Engine.RegisterResource(Map, map);
        Engine.RegisterResource(SandboxMaps[1], SandboxMap(map, SandboxMaps[1], new Color(1f, 0.5f, 0.3f), 3000f));
        Engine.RegisterResource(SandboxMaps[2], SandboxMap(map, SandboxMaps[2], Color.gray, 600f));
    }

    // The hangar's and the battle's part table (a scene object, as buildPrefabs is in each scene).
    public static buildPrefabs BuildPrefabs()
    {
        GameObject go = new GameObject("Build Prefabs");
        go.SetActive(false);
        buildPrefabs bpf = go.AddComponent<buildPrefabs>();
        bpf.prefabs = Parts();
        Engine.Set(bpf, "resourceStockpileCaps", new[] { 9999, 9999, 9999, 9999, 9999 });
        Engine.Set(bpf, "resourceCostDeductions", new[] { 0, 10 }); // 10 wood off every ship
        Engine.Set(bpf, "deliverableCargo", new[] { CargoParcel.CargoItem.wood, CargoParcel.CargoItem.food });
        Engine.Set(bpf, "rewardCargo", new[] { CargoParcel.CargoItem.gold });
        Engine.Set(bpf, "cargoShipCargo", new[] { CargoParcel.CargoItem.supplies, CargoParcel.CargoItem.wood });
        Engine.Set(bpf, "smugglingCargo", new[] { CargoParcel.CargoItem.driedapples });
        go.SetActive(true);
        return bpf;
    }

    public static GameObject[] Parts()
    {
        if (parts != null)
            return parts;
        parts = new GameObject[Float + 1];
        Station(Helm, "Helm");
        Part(Hull, "Hull Block", 300, 1f);

        cubeProps cp = Part(Balloon, "Balloon", 150, 0.3f, typeof(balloon));
        cp.isBalloon = true;
        balloon bl = cp.battlePF.GetComponent<balloon>();
        bl.partData = bl.GetComponent<shipPart>();
        bl.lift = 8;
        bl.centerOfLift = Vector3.up;
        Engine.Set(bl, "dragCoefficient", 1000f);

        Part(Ballast, "Ballast", 150, 0.5f, typeof(ballast)).battlePF.GetComponent<ballast>().lift = 2;

        // A float holds up 10 t a metre under water (a ship of floats and no balloons is a watercraft); a tenth of it
        // holds under water too (submersible), less as the float is hurt.
        cp = Part(Float, "Float", 150, 0.3f, typeof(balloon));
        cp.buoyancy = 10;
        balloon fl = cp.battlePF.GetComponent<balloon>();
        fl.partData = fl.GetComponent<shipPart>();
        fl.buoyancy = 10f;
        fl.submersible = true;

        cp = Part(Propellor, "Propellor", 100, 0.4f, typeof(propellor));
        cp.pressureDraw = 10;
        propellor p = cp.battlePF.GetComponent<propellor>();
        p.partData = p.GetComponent<shipPart>();
        p.thrustDirection = Vector3.forward;
        Engine.Set(p, "propBladeTransform", Child(p.gameObject, "Blades", Vector3.zero));
        Engine.Set(p, "thrustForce", 5);
        Engine.Set(p, "pressureDraw", 10);

        cp = Part(EngineBlock, "Engine", 250, 1.5f, typeof(engine));
        cp.pressure = 40;
        engine e = cp.battlePF.GetComponent<engine>();
        e.partData = e.GetComponent<shipPart>();
        Engine.Set(e, "exhaustPoint", Child(e.gameObject, "Exhaust", Vector3.zero));
        e.ps = Child(e.gameObject, "Smoke", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
        Engine.Set(e, "smokeScreenPrefab", Engine.Prefab("Smoke Screen", typeof(ParticleSystem)));

        cp = Part(Capacitor, "Capacitor", 150, 0.5f, typeof(Capacitor));
        Capacitor c = cp.battlePF.GetComponent<Capacitor>();
        c.partData = c.GetComponent<shipPart>();
        c.pressureMax = 100;
        Engine.Set(c, "smokeScreenPrefab", Engine.Get(e, "smokeScreenPrefab")); // the engine's, left where it dies

        cp = Part(Cannon, "Fixed Cannon", 200, 0.8f, typeof(fixedCannon));
        cp.firepower = 100;
        fixedCannon fc = cp.battlePF.GetComponent<fixedCannon>();
        fc.sp = fc.GetComponent<shipPart>();
        fc.barrel = Child(fc.gameObject, "Barrel", Vector3.zero).gameObject;
        fc.projSpawnPosition = Child(fc.barrel, "Muzzle", Vector3.zero);
        fc.pArray = new[] { Shell<projectile>(fc, 0, 150f, 2f, 60), Shell<projectile>(fc, 1, 150f, 2f, 60) };
        Engine.Set(fc, "pCount", 2u);
        Engine.Set(fc, "tempGain", 2f);
        fc.baseAccuracy = 1f;
        Reloads(fc);
        Engine.Set(fc, "reloadable", true); // the pilot's double toggle of its group reloads it early

        cp = Part(Mount, "Turnable Mount", 200, 0.8f, typeof(Turnable));
        Turnable t = cp.battlePF.GetComponent<Turnable>();
        t.channelled = true;
        t.activateText = "E: Turn Mount";
        Engine.Set(t, "channelingNote", "Turning");
        Engine.Set(t, "connect", true);
        Transform tilt = Pivots(t);
        Engine.Set(t, "canFireGroup", true);
        // Held RMB aims it at the crosshair's target, raised for the drop of the cannons' shells (speed 150, drop 5); a
        // turn that would swing its barrel into something stops.
        Engine.Set(t, "cameraControlled", true);
        t.projectileSpeed = 150f;
        t.dropRate = 5f;
        BoxCollider barrel = Child(tilt.gameObject, "Barrel", Vector3.zero).gameObject.AddComponent<BoxCollider>();
        barrel.center = new Vector3(0f, 0.65f, -0.75f); // over the block, clear of the blocks beside it
        barrel.size = new Vector3(0.2f, 0.2f, 0.5f);
        Engine.Set(t, "checkCollisions", true);
        Engine.Set(t, "collidersToCheck", new[] { barrel });
        Engine.Set(t, "collidersToHide", new Collider[] { t.GetComponent<BoxCollider>(), barrel });

        HelmParts();

        Door door = Part(Door, "Door", 100, 0.2f, typeof(Door)).battlePF.GetComponent<Door>();
        door.a = door.gameObject.AddComponent<Animator>();
        ShipJobParts();

        // A siege fort's console: using it starts the next wave of its island's siege.
        Part(SiegeConsole, "Siege Console", 300, 1f, typeof(SiegeStarter));
        StationParts();
        WeaponParts();
        CrewParts();
        WeaponKinds();
        // A part of no kind a kill counts for has an empty list, as the editor serializes it.
        foreach (shipPart sp in parts.Where(p => p).SelectMany(p => p.GetComponent<cubeProps>().battlePF.GetComponentsInChildren<shipPart>(true)))
            sp.partTypes ??= new Category[0];
        return parts;
    }

    // A turnable's pivots, its barrel pointing out of their back as the weapons' barrels do (the camera's aim is read
    // so): from 45 degrees left through straight ahead to 45 right, from 10 down to 30 up. Returns the tilt pivot.
    static Transform Pivots(Turnable t)
    {
        Transform turn = Child(t.gameObject, "Turn", Vector3.zero), tilt = Child(turn.gameObject, "Tilt", Vector3.zero);
        Engine.Set(t, "turnTransform", turn);
        Engine.Set(t, "turnTransform0", Child(t.gameObject, "Turn Left", new Vector3(0f, 135f, 0f)));
        Engine.Set(t, "turnTransform1", Child(t.gameObject, "Turn Right", new Vector3(0f, 225f, 0f)));
        Engine.Set(t, "tiltTransform", tilt);
        Engine.Set(t, "tiltTransform0", Child(turn.gameObject, "Tilt Down", new Vector3(-10f, 0f, 0f)));
        Engine.Set(t, "tiltTransform1", Child(turn.gameObject, "Tilt Up", new Vector3(30f, 0f, 0f)));
        return tilt;
    }

    // A helm: its wheel, the wind's arrow and their animators; the ship's root (a part no longer joined to a helm
    // through living parts falls).
    static controlStation Station(int id, string name)
    {
        cubeProps cp = Part(id, name, 200, 0.5f, typeof(controlStation));
        cp.controlStation = true;
        cp.battlePF.GetComponent<shipPart>().root = true;
        controlStation helm = cp.battlePF.GetComponent<controlStation>();
        helm.wheel = Child(helm.gameObject, "Wheel", Vector3.zero);
        Engine.Set(helm, "windDirectionIndicator", Child(helm.gameObject, "Wind Arrow", Vector3.zero));
        helm.a = helm.gameObject.AddComponent<Animator>();
        Engine.Set(helm, "wheelAnim", helm.wheel.gameObject.AddComponent<Animator>());
        return helm;
    }

    // A second helm, a root as the first: its pilot's throttle, turn and lift step while the keys are held
    // (incremental steering); LMB fires its weapon group, RMB takes the mount rigged to it, a turnable of no type of
    // its own (-1) that joins the mounts beside it and aims their group at the crosshair while RMB is held.
    static void HelmParts()
    {
        controlStation helm = Station(RiggedHelm, "Rigged Helm");
        Engine.Set(helm, "steeringMode", System.Enum.Parse(typeof(controlStation).GetNestedType("SteeringMode", System.Reflection.BindingFlags.NonPublic), "incremental"));
        Turnable rig = helm.gameObject.AddComponent<Turnable>(); // after the helm, so the player uses the helm
        rig.turnableType = -1;
        rig.channelled = true;
        Engine.Set(rig, "connect", true);
        Engine.Set(rig, "cameraControlled", true);
        Pivots(rig);
        Engine.Set(helm, "riggedTurnable", rig);
    }

    // Parts that hold altitude, show pressure, repair, launch, repulse, ram, spill cargo, armour a
    // broadside, fly a flag and carry a crow's nest that falls with its mast.
    static void ShipJobParts()
    {
        Engine.Call(Part(AltitudeHold, "Altitude Holder", 100, 0.3f, typeof(AltitudeMaintainer)).battlePF.GetComponent<AltitudeMaintainer>(), "Reset");

        manometer gauge = Part(Manometer, "Manometer", 100, 0.2f, typeof(manometer)).battlePF.GetComponent<manometer>();
        gauge.controller = gauge.gameObject.AddComponent<Animator>();

        AutoRepair ar = Part(AutoRepairer, "Auto Repair", 150, 0.5f, typeof(AutoRepair)).battlePF.GetComponent<AutoRepair>();
        ar.sp = ar.GetComponent<shipPart>();
        Engine.Set(ar, "pressureCost", 40);
        scrapBox sb = ar.gameObject.AddComponent<scrapBox>();
        sb.scrapCount = 3;
        Engine.Set(ar, "sb", sb);
        Engine.Set(ar, "a", ar.gameObject.AddComponent<Animation>());

        MagneticDrive md = Part(MagDrive, "Magnetic Drive", 200, 1f, typeof(MagneticDrive)).battlePF.GetComponent<MagneticDrive>();
        Engine.Set(md, "sp", md.GetComponent<shipPart>());
        Engine.Set(md, "a", md.gameObject.AddComponent<Animator>());
        Engine.Set(md, "pressureToCharge", 20);
        Engine.Set(md.gameObject.AddComponent<ForceWeaponGroup>(), "group", 2);

        MagneticShipRepulsor msr = Part(Repulsor, "Repulsor", 200, 1f, typeof(MagneticShipRepulsor)).battlePF.GetComponent<MagneticShipRepulsor>();
        Engine.Call(msr, "Reset");
        Engine.Set(msr, "particlePrefab", Engine.Prefab("Repulsor Field", typeof(ParticleSystem)));
        Engine.Set(msr, "droneAudioPrefab", Engine.Prefab("Repulsor Hum", typeof(AudioSource)));
        Engine.Set(msr, "activateAudPrefab", Engine.Prefab("Repulsor Click", typeof(AudioSource)));
        Engine.Set(msr, "massWorthOfForce", 50f);

        Ram ram = Part(RamBow, "Ram", 400, 2f, typeof(Ram)).battlePF.GetComponent<Ram>();
        ram.GetComponent<BoxCollider>().isTrigger = true;
        ram.aud = ram.gameObject.AddComponent<AudioSource>();
        Transform shell = Child(ram.gameObject, "Ram Shell", Vector3.zero);
        shell.gameObject.SetActive(false);
        Engine.Set(ram, "p", shell.gameObject.AddComponent<projectile>());
        Engine.Set(ram, "noDamageDirection", Vector3.right);
        Engine.Set(ram, "damageProfiles", new[] { new Ram.RamDamageProfile { freeDamage = 50, velocityThreshhold = 2f, momentumMultiplier = 10f, ramDirection = Vector3.forward } });
        // Its spike, a metre out of the block: a second collider whose hits count for the ram.
        Transform spike = Child(ram.gameObject, "Ram Spike", Vector3.zero);
        spike.gameObject.layer = 8;
        spike.localPosition = new Vector3(0f, 0f, 1f);
        spike.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1f);
        spike.gameObject.AddComponent<subPart>().rootPart = ram.gameObject;

        DropParcelWhenDamaged drop = Part(Crate, "Cargo Crate", 400, 0.5f, typeof(DropParcelWhenDamaged)).battlePF.GetComponent<DropParcelWhenDamaged>();
        Engine.Set(drop, "sp", drop.GetComponent<shipPart>());
        Engine.Set(drop, "resource", CargoParcel.CargoItem.wood);
        Engine.Set(drop, "dropPoint", Child(drop.gameObject, "Spill", Vector3.zero));
        DebrisDropPoint splinters = Child(drop.gameObject, "Splinters", Vector3.zero).gameObject.AddComponent<DebrisDropPoint>();
        Engine.Set(splinters, "sp", drop.GetComponent<shipPart>());
        Engine.Set(splinters, "debris", Engine.Prefab("Crate Splinters"));

        cubeProps plate = Part(Armour, "Broadside Armour", 300, 2f, typeof(BroadsideBuff));
        plate.battlePF.GetComponent<shipPart>().debris = Engine.Prefab("Armour Debris");
        plate.damageReduction = 50; // percent, less the shot's penetration
        plate.blastResist = true; // a blast is shared among the armour it reaches

        PirateFlag flag = Part(Flag, "Pirate Flag", 50, 0.1f, typeof(PirateFlag)).battlePF.GetComponent<PirateFlag>();
        Engine.Set(flag, "cloth", Child(flag.gameObject, "Cloth", Vector3.zero).gameObject.AddComponent<Cloth>());
        GameObject pole = Child(flag.gameObject, "Pole", Vector3.zero).gameObject;
        pole.AddComponent<MeshRenderer>();
        pole.AddComponent<GrabShipMaterial>();

        shipPart mast = Part(Lookout, "Lookout Mast", 150, 0.4f).battlePF.GetComponent<shipPart>();
        GameObject nest = Engine.Prefab("Crow's Nest", typeof(shipPart), typeof(DestructionChain));
        nest.transform.SetParent(mast.transform, false);
        nest.transform.localPosition = Vector3.up;
        nest.GetComponent<shipPart>().props = new partProps { maxHp = 50, mass = 0.1f };
        Engine.Set(nest.GetComponent<DestructionChain>(), "parentPart", mast);
        mast.hasSlaves = true;
        mast.slaves = new[] { nest.GetComponent<shipPart>() };
    }

    // What else a crew uses: a ladder, a recon pod (hold to make it home), a cargo pad whose slots hand
    // out parcels (hold to take), a bailer and a hopper joined to the pads they touch, a fort's teleporter
    // with its console.
    static void StationParts()
    {
        deployableLadder ladder = Part(Ladder, "Ladder", 100, 0.2f, typeof(deployableLadder)).battlePF.GetComponent<deployableLadder>();
        ladder.rungs = new[] { Child(ladder.gameObject, "Rung 0", Vector3.zero).gameObject, Child(ladder.gameObject, "Rung 1", Vector3.zero).gameObject };
        foreach (GameObject rung in ladder.rungs)
            rung.transform.localPosition = new Vector3(0f, ladder.upPos, 0f);
        Engine.Set(ladder, "raycastPoint", ladder.rungs[1].transform);

        cubeProps cp = Part(ReconPod, "Recon Pod", 150, 0.3f, typeof(reconPod));
        cp.pressureDraw = 5;
        reconPod pod = cp.battlePF.GetComponent<reconPod>();
        pod.channelled = true;
        pod.channelTime = 1f;
        pod.fb = Child(pod.gameObject, "Button", Vector3.zero).gameObject.AddComponent<FloatingButton>();
        pod.podDoor = Child(pod.gameObject, "Door", Vector3.zero).gameObject;
        pod.respawnPosition = new Vector3(0f, 0.5f, 0f);

        CargoPad pad = Part(Pad, "Cargo Pad", 150, 0.2f, typeof(CargoPad)).battlePF.GetComponent<CargoPad>();
        Transform[] slots = { Child(pad.gameObject, "Slot 0", Vector3.zero), Child(pad.gameObject, "Slot 1", Vector3.zero) };
        Engine.Set(pad, "slots", slots);
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].localPosition = new Vector3(i * 0.6f - 0.3f, 0.8f, 0f);
            slots[i].gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
            CargoOnPad take = slots[i].gameObject.AddComponent<CargoOnPad>();
            take.channelled = true;
            take.channelTime = 0.5f;
            Engine.Set(take, "pad", pad);
            Engine.Set(take, "slot", i);
        }

        foreach (var (id, name, script, chute) in new[] { (Bailer, "Cargo Bailer", typeof(CargoBailer), new Vector3(-2f, 0f, 0f)), (Hopper, "Cargo Hopper", typeof(CargoHopper), Vector3.zero) })
        {
            GameObject go = Part(id, name, 100, 0.1f, script).battlePF;
            CargoTube tube = go.AddComponent<CargoTube>();
            Engine.Set(tube, "sp", go.GetComponent<shipPart>());
            Component c = go.GetComponent(script);
            Engine.Set(c, "sp", go.GetComponent<shipPart>());
            Engine.Set(c, "cargoTube", tube);
            Transform dump = Child(go, "Chute", Vector3.zero);
            dump.localPosition = chute;
            Engine.Set(c, "dumpLocation", dump);
        }
        Engine.Set(parts[Bailer].GetComponent<cubeProps>().battlePF.GetComponent<CargoBailer>(), "timeBetweenDumps", 1.5f);
        parts[Hopper].GetComponent<cubeProps>().battlePF.GetComponent<BoxCollider>().isTrigger = true;

        CastleTeleporter ct = Part(Teleporter, "Castle Teleporter", 300, 2f, typeof(CastleTeleporter)).battlePF.GetComponent<CastleTeleporter>();
        Engine.Set(ct, "sp", ct.GetComponent<shipPart>());
        Engine.Set(ct, "a", ct.gameObject.AddComponent<Animator>());
        Engine.Set(ct, "arrivingPS", Child(ct.gameObject, "Arriving", Vector3.zero).gameObject.AddComponent<ParticleSystem>());
        Engine.Set(ct, "departingPS", Child(ct.gameObject, "Departing", Vector3.zero).gameObject.AddComponent<ParticleSystem>());
        Engine.Set(ct, "arrivingAS", ct.gameObject.AddComponent<AudioSource>());
        Engine.Set(ct, "departingAS", ct.gameObject.AddComponent<AudioSource>());
        Engine.Set(ct, "mapMarker", Child(ct.gameObject, "Map Marker", Vector3.zero));
        Transform console = Child(ct.gameObject, "Console", Vector3.zero);
        console.localPosition = new Vector3(0f, 1f, 0f);
        console.gameObject.AddComponent<BoxCollider>();
        Activatable extract = console.gameObject.AddComponent<Activatable>();
        extract.activateText = "E: Extract Fort";
        extract.onActivate.AddPersistentListener(ct, "RequestExtraction");
    }

    // The bow weapons (they fire forward): a rail gun, a missile launcher, a harpoon and a drone swarm.
    static void WeaponParts()
    {
        railGun rg = Weapon<railGun>(RailGun, "Rail Gun");
        rg.range = 60f;
        rg.blastRadius = 0.4f;
        rg.armorPenetration = 10;
        Engine.Set(rg, "damagePerTick", 40);
        Engine.Set(rg, "pCount", 0u);
        Engine.Set(rg, "trailPS", Child(rg.gameObject, "Beam", Vector3.zero).gameObject.AddComponent<ParticleSystem>());
        Engine.Set(rg, "chargingPS", Child(rg.gameObject, "Charge", Vector3.zero).gameObject.AddComponent<ParticleSystem>());
        rg.lExhaustEmitter = Child(rg.gameObject, "Exhaust", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
        // The beam's hits are matched to a stand-in shell for the quests; its fire state charges for a second, then
        // fires the beam, deals its damage and recoils.
        rg.p = Child(rg.gameObject, "Beam Damage", Vector3.zero).gameObject.AddComponent<projectile>();
        rg.p.c = rg;
        rg.p.gameObject.SetActive(false);
        AnimatorState charge = rg.GetComponent<Animator>().runtimeAnimatorController.states[1];
        charge.length = 1.5f;
        charge.events.AddRange(new[] { (0f, "StartChargeEffects"), (1f, "EndChargeEffects"), (1f, "StartRecoil"), (1.05f, "TryToDealDamage"), (1.4f, "FinishRecoil") });

        fixedCannon ml = Launcher(MissileLauncher, "Missile Launcher");
        // It blows up when it dies, with its missiles' blast, hurting players too.
        Engine.Set(ml, "explodeOnDeath", true);
        Engine.Set(ml, "deathExplosionRadius", 2f);
        Engine.Set(ml, "deathExplosionDamage", 80);
        Engine.Set(ml, "deathExplosionPen", 10);
        Engine.Set(ml, "deathExplosionHitPlayers", true);
        foreach (Missile mi in ml.pArray)
            Engine.Set(mi, "destructable", true); // a double toggle of the launcher's group blows it up in flight

        fixedCannon hc = Weapon<fixedCannon>(Harpoon, "Harpoon");
        AttachingProjectile poon = Shell<AttachingProjectile>(hc, 0, 100f, 2f, 30);
        poon.choke = Child(poon.gameObject, "Choke", Vector3.zero);
        poon.choke.localPosition = new Vector3(0f, 0f, 0.5f);
        poon.doHits = true;
        poon.hitsChallenge = QuestManager.Challenge.achPirateHunter;
        Engine.Set(poon, "drop", 0f);
        hc.pArray = new projectile[] { poon };

        Swarm(DroneSwarm, "Drone Swarm", global::Drone.DroneMovementStyle.circle);
    }

    // A drone swarm: two drones of a movement style, launched a second apart from its deploy point 2 m ahead.
    static DroneSwarm Swarm(int id, string name, global::Drone.DroneMovementStyle style)
    {
        DroneSwarm ds = Part(id, name, 150, 0.6f, typeof(DroneSwarm)).battlePF.GetComponent<DroneSwarm>();
        ds.sp = ds.GetComponent<shipPart>();
        ds.deployPoint = Child(ds.gameObject, "Deploy Point", Vector3.zero);
        ds.deployPoint.localPosition = new Vector3(0f, 0f, 2f);
        Engine.Set(ds, "deployPS", ds.deployPoint.gameObject.AddComponent<ParticleSystem>());
        Engine.Set(ds, "timeBetweenDeploys", 1f);
        Engine.Set(ds, "droneCount", 2);
        ds.drones = new[] { Drone(ds, 0), Drone(ds, 1) };
        foreach (global::Drone d in ds.drones)
            Engine.Set(d, "droneMovementStyle", style);
        return ds;
    }

    // The other kinds of weapon that the shell, missile and drone code tell apart. First a flak cannon, whose shells
    // burst near a target, or where they expire, and blast the parts around.
    static void WeaponKinds()
    {
        fixedCannon flak = Weapon<fixedCannon>(FlakCannon, "Flak Cannon");
        flak.pArray = new[] { Shell<projectile>(flak, 0, 150f, 1f, 60), Shell<projectile>(flak, 1, 150f, 1f, 60) };
        Engine.Set(flak, "pCount", 2u);
        foreach (projectile p in flak.pArray)
        {
            Engine.Set(p, "explodeOnExpire", true);
            Engine.Set(p, "blastRadius", 4f);
            // Its burst primes once clear of its own ship.
            Engine.Set(p, "airburst", true);
            Engine.Set(p, "airburstRadius", 3f);
            Engine.Set(p, "airburstPrimeTime", 0.2f);
            // Its kills advance the challenges of their kinds.
            foreach (string kind in new[] { "Engines", "Weapons", "Turrets", "Props", "Rudders", "Balloons" })
            {
                Engine.Set(p, "do" + kind + "Destroyed", true);
                Engine.Set(p, kind.ToLower() + "DestroyedChallenge", System.Enum.Parse<QuestManager.Challenge>(kind.ToLower() + "Destroyed"));
            }
            Engine.Set(p, "doPlayersKilled", true);
            Engine.Set(p, "playersKilledChallenge", QuestManager.Challenge.playersKilled);
        }

        // A rocket turret: a mount (held like one, LMB fires its group) turning its own launcher. Its rockets fly on
        // their thrust, wobble, and are steered back onto the barrel's line as it turns; the ship's accuracy (its
        // captain's aim) scales their spread and steering, and its firepower counts as the captain's.
        fixedCannon rt = Weapon<fixedCannon>(RocketTurret, "Rocket Turret");
        rt.captainAimableFirepower = true;
        rt.baseAccuracy = 1f;
        Turnable t = rt.gameObject.AddComponent<Turnable>();
        t.channelled = true;
        t.activateText = "E: Aim Rockets";
        Engine.Set(t, "channelingNote", "Aiming");
        Engine.Set(t, "canFireGroup", true);
        Transform turn = Child(t.gameObject, "Turn", Vector3.zero);
        Engine.Set(t, "turnTransform", turn);
        Engine.Set(t, "turnTransform0", Child(t.gameObject, "Turn Left", new Vector3(0f, -90f, 0f)));
        Engine.Set(t, "turnTransform1", Child(t.gameObject, "Turn Right", new Vector3(0f, 90f, 0f)));
        Engine.Set(t, "tiltTransform", Child(turn.gameObject, "Tilt", Vector3.zero));
        Engine.Set(t, "tiltTransform0", Child(turn.gameObject, "Tilt Down", new Vector3(10f, 0f, 0f)));
        Engine.Set(t, "tiltTransform1", Child(turn.gameObject, "Tilt Up", new Vector3(-30f, 0f, 0f)));
        rt.barrel.transform.SetParent(turn, false);
        rt.pArray = new[] { Shell<projectile>(rt, 0, 30f, 6f, 60), Shell<projectile>(rt, 1, 30f, 6f, 60) };
        Engine.Set(rt, "pCount", 2u);
        rt.sp.reverseEngineeringChallenge = QuestManager.Challenge.rocketTurretReverseEngineered;
        foreach (projectile p in rt.pArray)
        {
            p.drop = 0f;
            Engine.Set(p, "rocketThrust", true);
            Engine.Set(p, "wobble", true);
            Engine.Set(p, "guided", true);
            Engine.Set(p, "guidancePower", 3f);
            Engine.Set(p, "maxGuidance", 3f);
        }

        // Missile launchers that target by priority: a seeker locks on a ship by distance, a shard launcher on its own
        // side's drones tagged as shards (tag 1), which lead it to their target. Locked on, a missile speeds toward its
        // target for the rest of its life; the seeker's leads the ship as it moves (a shard has no ship to lead).
        foreach (var (id, name, priority) in new[] { (SeekerLauncher, "Seeker Launcher", Missile.TargetPriority.distance), (ShardLauncher, "Shard Launcher", Missile.TargetPriority.shards) })
        {
            foreach (Missile mi in Launcher(id, name).pArray)
            {
                Engine.Set(mi, "targetPriority", priority);
                Engine.Set(mi, "speedOnLockOn", true);
                Engine.Set(mi, "lockOnSpeed", 20f);
                Engine.Set(mi, "predictTargetDestination", priority != Missile.TargetPriority.shards);
            }
        }

        // Drone swarms of the other kinds: a hunter swarm, whose drones circle above an enemy player and fire on them, a
        // shard swarm, whose drones charge the enemy ship's engine and are shards for the shard launcher, and a diving
        // swarm, whose drones' orbit swings in through the enemy ship and out again.
        Swarm(HunterSwarm, "Hunter Swarm", global::Drone.DroneMovementStyle.circleAbove).targetType = global::DroneSwarm.DroneSwarmTargetType.airmen;
        foreach (global::Drone d in Swarm(ShardSwarm, "Shard Swarm", global::Drone.DroneMovementStyle.charge).drones)
            d.GetComponent<DeployableTarget>().tagMask = 1;
        Swarm(DivingSwarm, "Diving Swarm", global::Drone.DroneMovementStyle.circleAndDive);

        // The kinds of part a kill counts for; the ship steers by its propellors.
        void Kinds(int id, params Category[] kinds) => parts[id].GetComponent<cubeProps>().battlePF.GetComponent<shipPart>().partTypes = kinds;
        Kinds(EngineBlock, Category.Engine);
        Kinds(Balloon, Category.Lift);
        Kinds(Propellor, Category.Propulsion, Category.Rudder);
        Kinds(RocketTurret, Category.Weapon, Category.Turret);
        Kinds(Turret, Category.Weapon, Category.Turret);
        foreach (int id in new[] { Cannon, RailGun, MissileLauncher, Harpoon, DroneSwarm, FlakCannon, SeekerLauncher, ShardLauncher, HunterSwarm, ShardSwarm, DivingSwarm })
            Kinds(id, Category.Weapon);
    }

    // What a crew mans besides the helm: a turret whose head carries a cannon each side, a sail (its boom turns, its
    // canvas furls), a spotlight on a mount, a seat, a sub vehicle's dock and clamp, a refinery, a tool cabinet.
    static void CrewParts()
    {
        turret tu = Part(Turret, "Turret", 300, 2f, typeof(turret)).battlePF.GetComponent<turret>();
        tu.activateText = "E: Man Turret";
        tu.head = Child(tu.gameObject, "Head", Vector3.zero);
        tu.head.localPosition = new Vector3(0f, 0.5f, 0f);
        tu.seat = Child(tu.gameObject, "Seat", Vector3.zero);
        tu.seat.localPosition = new Vector3(0f, 0f, -1f);
        turretAI ai = tu.gameObject.AddComponent<turretAI>();
        ai.t = tu;
        Engine.Set(tu, "aiModule", ai);
        tu.leftCannons = new[] { TurretCannon(tu, "Left Cannon", -0.5f) };
        tu.rightCannons = new[] { TurretCannon(tu, "Right Cannon", 0.5f) };

        Sail sail = Part(Sail, "Sail", 150, 0.3f, typeof(Sail)).battlePF.GetComponent<Sail>();
        sail.activateText = "Hold E: Trim Sail";
        sail.boom = Child(sail.gameObject, "Boom", Vector3.zero);
        sail.canvas = Child(sail.boom.gameObject, "Canvas", Vector3.zero);

        TurnableSpotlight spot = Part(Spotlight, "Spotlight", 100, 0.3f, typeof(Turnable)).battlePF.AddComponent<TurnableSpotlight>();
        Turnable lamp = spot.GetComponent<Turnable>();
        lamp.channelled = true;
        lamp.activateText = "E: Turn Spotlight";
        Engine.Set(lamp, "channelingNote", "Turning");
        // Its turn stops a quarter turn each way, its tilt 45 degrees down and up; the light on the tilt, off.
        foreach (var (field, parent, euler) in new[] { ("turnTransform", "", 0f), ("turnTransform0", "", -90f), ("turnTransform1", "", 90f),
            ("tiltTransform", "turnTransform", 0f), ("tiltTransform0", "turnTransform", 45f), ("tiltTransform1", "turnTransform", -45f) })
        {
            GameObject on = parent == "" ? spot.gameObject : ((Transform)Engine.Get(lamp, parent)).gameObject;
            Engine.Set(lamp, field, Child(on, field, field.StartsWith("turn") ? new Vector3(0f, euler, 0f) : new Vector3(euler, 0f, 0f)));
        }
        spot.lightObject = Child(((Transform)Engine.Get(lamp, "tiltTransform")).gameObject, "Light", Vector3.zero).gameObject;
        spot.lightObject.AddComponent<Light>();
        spot.lightObject.SetActive(false);

        Rideable seat = Part(Seat, "Seat", 100, 0.2f, typeof(Rideable)).battlePF.GetComponent<Rideable>();
        seat.activateText = "E: Sit";
        seat.bodyAnchor = Child(seat.gameObject, "Body Anchor", Vector3.zero);
        seat.bodyAnchor.localPosition = new Vector3(0f, 0.5f, 0f);
        // The helm's own seat holds its pilot where mounting puts them, swaying with the ship.
        controlStation helm = parts[Helm].GetComponent<cubeProps>().battlePF.GetComponent<controlStation>();
        Rideable wheelSeat = helm.gameObject.AddComponent<Rideable>();
        wheelSeat.bodyAnchor = Child(helm.gameObject, "Body Anchor", Vector3.zero);
        wheelSeat.bodyAnchor.localPosition = new Vector3(0f, 0.9f, 0.75f);
        Engine.Set(helm, "rideable", wheelSeat);
        Engine.Set(helm, "swaySoftener", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));

        // A dock holding its sub vehicle three metres out and one down, and the part that makes a ship one.
        SubVehicleDock dock = Part(SubDock, "Sub Vehicle Dock", 200, 0.5f, typeof(SubVehicleDock)).battlePF.GetComponent<SubVehicleDock>();
        dock.activateText = "E: Dock";
        dock.dockPoint = Child(dock.gameObject, "Dock Point", Vector3.zero);
        dock.dockPoint.localPosition = new Vector3(3f, -1f, 0f);
        Part(SubVehicle, "Sub Vehicle Clamp", 100, 0.3f, typeof(SubVehicle));

        // A refinery smelting food into dried apples (what the outposts' refining contracts load), and a cabinet
        // of two of the tool the players' inventories hold at 0.
        ResourceRefiner refinery = Part(Refinery, "Refinery", 300, 4f, typeof(ResourceRefiner)).battlePF.GetComponent<ResourceRefiner>();
        refinery.acceptsResource = CargoParcel.CargoItem.food;
        refinery.returnsResource = CargoParcel.CargoItem.driedapples;
        toolCabinent cabinet = Part(ToolCabinet, "Tool Cabinet", 100, 0.5f, typeof(toolCabinent)).battlePF.GetComponent<toolCabinent>();
        cabinet.activateText = "E: Take Tool";
        cabinet.toolCount = 2;
    }

    // A turret's cannon: a slave part of the turret on its head, fired along the head's forward when its
    // master spools it, with its own fire and reload sounds.
    static fixedCannon TurretCannon(turret master, string name, float x)
    {
        GameObject go = Child(master.head.gameObject, name, Vector3.zero).gameObject;
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        shipPart sp = Slave(master.GetComponent<shipPart>(), go, 100);
        sp.standalone = false;
        fixedCannon fc = go.AddComponent<fixedCannon>();
        fc.slaveMode = true;
        fc.master = master;
        fc.sp = sp;
        fc.barrel = Child(go, "Barrel", new Vector3(0f, 180f, 0f)).gameObject;
        fc.projSpawnPosition = Child(fc.barrel, "Muzzle", Vector3.zero);
        fc.projSpawnPosition.localPosition = new Vector3(0f, 0f, -0.8f);
        fc.pArray = new[] { Shell<projectile>(fc, 0, 150f, 2f, 60), Shell<projectile>(fc, 1, 150f, 2f, 60) };
        Engine.Set(fc, "pCount", 2u);
        fc.baseAccuracy = 1f;
        go.AddComponent<AudioSource>();
        fc.reloadAudioGO = Child(go, "Reload Sound", Vector3.zero).gameObject;
        fc.reloadAudioGO.AddComponent<AudioSource>();
        Reloads(fc);
        return fc;
    }

    // A missile launcher (a bow weapon) pooling as many missiles as it lets fly at once, each picking up speed, turning
    // toward its target once primed and blasting what is within 2 m of it.
    static fixedCannon Launcher(int id, string name)
    {
        fixedCannon ml = Weapon<fixedCannon>(id, name);
        ml.pArray = Enumerable.Range(0, (int)Engine.Get(ml, "maxActiveShots")).Select(i => (projectile)Shell<Missile>(ml, (ushort)i, 0f, 8f, 80)).ToArray();
        Engine.Set(ml, "pCount", (uint)ml.pArray.Length);
        foreach (Missile mi in ml.pArray)
        {
            Engine.Set(mi, "speedOverLifeTime", new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 1f)));
            Engine.Set(mi, "primeTime", 0.5f);
            Engine.Set(mi, "turnSpeed", 2f);
            Engine.Set(mi, "maxTurn", 45f);
            Engine.Set(mi, "blastRadius", 2f);
            Engine.Set(mi, "sphereDetection", true);
            Engine.Set(mi, "col", mi.gameObject.AddComponent<BoxCollider>());
            Engine.Set(mi, "col2", mi.gameObject.AddComponent<SphereCollider>());
        }
        return ml;
    }

    // A bow weapon part with its barrel turned about (shots leave along -barrel.forward, the part's forward), its
    // muzzle in front and its reload animator.
    static T Weapon<T>(int id, string name) where T : fixedCannon
    {
        cubeProps cp = Part(id, name, 200, 0.8f, typeof(T));
        cp.firepower = 100;
        T fc = cp.battlePF.GetComponent<T>();
        fc.sp = fc.GetComponent<shipPart>();
        fc.barrel = Child(fc.gameObject, "Barrel", new Vector3(0f, 180f, 0f)).gameObject;
        fc.projSpawnPosition = Child(fc.barrel, "Muzzle", Vector3.zero);
        fc.projSpawnPosition.localPosition = new Vector3(0f, 0f, -0.8f);
        Reloads(fc);
        return fc;
    }

    // The weapon's animator and its controller: from Idle the Fire trigger plays the fire state (SMDrainMag takes the
    // shot from the magazine), then the reload (SMReload, at the ReloadSpeed the weapon sets) back to Idle; the
    // EarlyReload trigger plays the long reload, which empties the magazine first.
    static void Reloads(fixedCannon fc)
    {
        Engine.Set(fc, "a", fc.gameObject.AddComponent<Animator>());
        AnimatorState idle = new AnimatorState { name = "Idle", tag = "idle" }, fire = new AnimatorState { name = "Fire", length = 0.2f };
        AnimatorState load = new AnimatorState { name = "Reload", tag = "reloading", length = 2f, speedParameter = "ReloadSpeed" };
        AnimatorState early = new AnimatorState { name = "Long Reload", tag = "longReloading", length = 2f, speedParameter = "ReloadSpeed" };
        SMDrainMag drainAll = ScriptableObject.CreateInstance<SMDrainMag>();
        drainAll.drainAll = true;
        fire.behaviours.Add(ScriptableObject.CreateInstance<SMDrainMag>());
        load.behaviours.Add(ScriptableObject.CreateInstance<SMReload>());
        early.behaviours.AddRange(new StateMachineBehaviour[] { drainAll, ScriptableObject.CreateInstance<SMReload>() });
        idle.transitions.Add(new AnimatorStateTransition { destination = "Fire", trigger = "Fire" });
        idle.transitions.Add(new AnimatorStateTransition { destination = "Long Reload", trigger = "EarlyReload" });
        fire.transitions.Add(new AnimatorStateTransition { destination = "Reload", exitTime = 1f });
        load.transitions.Add(new AnimatorStateTransition { destination = "Idle", exitTime = 1f });
        early.transitions.Add(new AnimatorStateTransition { destination = "Idle", exitTime = 1f });
        var controller = new RuntimeAnimatorController();
        controller.states.AddRange(new[] { idle, fire, load, early });
        fc.GetComponent<Animator>().runtimeAnimatorController = controller;
    }

    // A pooled shell of the weapon (slot index), with its hit effect (a puff of a second, not looping) and sound; full
    // damage over its flight.
    // Shells that can be hit or cut (missiles, harpoons) are standalone parts of the ship, slaves of the weapon.
    static T Shell<T>(fixedCannon fc, ushort index, float speed, float lifeTime, int damage) where T : projectile
    {
        GameObject go = Child(fc.gameObject, "Shell " + index, Vector3.zero).gameObject;
        if (typeof(T) != typeof(projectile))
            Slave(fc.sp, go, 20);
        T p = go.AddComponent<T>();
        p.c = fc;
        p.index = index;
        p.speed = speed;
        p.lifeTime = lifeTime;
        if (p is AttachingProjectile ap)
            Engine.Set(ap, "sp", go.GetComponent<shipPart>());
        Engine.Set(p, "damage", damage);
        Engine.Set(p, "armorPenetration", 10);
        Engine.Set(p, "damageFalloff", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
        Engine.Set(p, "doPartsDestroyed", true);
        Engine.Set(p, "partsDestroyedChallenge", QuestManager.Challenge.dutchmanDestroyer);
        p.hitPuff = Child(go, "Hit Puff", Vector3.zero).gameObject.AddComponent<ProjectileExplosion>();
        ParticleSystem.MainModule puff = p.hitPuff.gameObject.AddComponent<ParticleSystem>().main;
        puff.duration = 1f;
        puff.loop = false;
        Engine.Set(p.hitPuff, "ps", p.hitPuff.GetComponent<ParticleSystem>());
        AudioSource sound = Child(go, "Hit Sound", Vector3.zero).gameObject.AddComponent<AudioSource>();
        sound.clip = AudioClip.Create("Hit", 44100, 1, 44100, false);
        Engine.Set(p, "audSrc", sound);
        return p;
    }

    // A standalone part riding on a part (a shell, a drone): one of its slaves, numbered with the ship's parts.
    static shipPart Slave(shipPart master, GameObject go, int hp)
    {
        shipPart sp = go.AddComponent<shipPart>();
        sp.standalone = true;
        sp.props = new partProps { maxHp = hp };
        master.hasSlaves = true;
        master.slaves = new System.Collections.Generic.List<shipPart>(master.slaves ?? new shipPart[0]) { sp }.ToArray();
        return sp;
    }

    // A drone of the swarm: a standalone part that orbits the swarm's target and fires its beam, tracked by aim
    // assist (DeployableTarget); it sits on layer 17, which its own obstacle checks do not see.
    static Drone Drone(DroneSwarm ds, int index)
    {
        GameObject go = Child(ds.gameObject, "Drone " + index, Vector3.zero).gameObject;
        go.layer = 17;
        go.AddComponent<SphereCollider>();
        shipPart sp = Slave(ds.sp, go, 30);
        DeployableTarget dt = go.AddComponent<DeployableTarget>();
        dt.sp = sp;
        Drone d = go.AddComponent<Drone>();
        d.sp = sp;
        d.ds = ds;
        d.index = index;
        d.timeBetweenAttacks = 1f;
        Engine.Set(d, "canReverse", true);
        Engine.Set(d, "detonationBounds", Vector3.one * 0.5f);
        Engine.Set(d, "firingPoint", Child(go, "Firing Point", Vector3.zero));
        Engine.Set(d, "firingPS", Child(go, "Beam", Vector3.zero).gameObject.AddComponent<ParticleSystem>());
        Engine.Set(d, "beamTransform", Child(go, "Beam Scale", Vector3.zero));
        Engine.Set(d, "hitPS", Child(go, "Beam Hit", Vector3.zero));
        Engine.Set(d, "detonationPS", Engine.Prefab("Drone Explosion", typeof(ParticleSystem)));
        Engine.Set(d, "explodeOnDeath", true); // its end blasts what is within its attack range
        AudioSource sound = go.AddComponent<AudioSource>();
        sound.clip = AudioClip.Create("Beam", 44100, 1, 44100, false);
        Engine.Set(d, "firingAudioSource", sound);
        return d;
    }

    // The small ship with weapons on its bow, in the starboard group (1), from the middle out; its mount joins
    // the cannons' group (0), so its gunner fires them.
    public static SaveData3 Warship(params int[] weapons)
    {
        SaveData3 s = SmallShip();
        int n = s.objID.Length;
        s.groupNum[System.Array.IndexOf(s.objID, Mount)] = 0;
        System.Array.Resize(ref s.objID, n + weapons.Length);
        System.Array.Resize(ref s.position, n + weapons.Length);
        System.Array.Resize(ref s.rotation, n + weapons.Length);
        System.Array.Resize(ref s.groupNum, n + weapons.Length);
        for (int i = 0; i < weapons.Length; i++)
        {
            s.objID[n + i] = weapons[i];
            s.position[n + i] = new Vector3((i + 1) / 2 * (i % 2 == 0 ? 1 : -1), 0f, 3f);
            s.rotation[n + i] = Quaternion.identity;
            s.groupNum[n + i] = 1;
        }
        return s;
    }

    // The small ship with the rigged helm beside its mount, both in the cannons' group (0).
    public static SaveData3 RiggedShip() => With(Warship(), (RiggedHelm, new Vector3(1, 1, 2), 0));

    // A build part and its battle prefab: shipPart plus the part's own script, on the ship parts' layer (8:
    // weapons hit it, a missile's sight does not stop at it).
    static cubeProps Part(int id, string name, float hp, float mass, System.Type script = null)
    {
        GameObject battle = Engine.Prefab(name, typeof(BoxCollider), typeof(shipPart));
        battle.layer = 8;
        if (script != null)
            battle.AddComponent(script);
        cubeProps cp = Engine.Prefab(name, typeof(MeshRenderer), typeof(cubeProps)).GetComponent<cubeProps>();
        cp.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
        cp.cubeName = name;
        cp.handScale = 0.2f;
        cp.objID = id;
        cp.maxHp = hp;
        cp.mass = mass;
        cp.battlePF = battle;
        cp.allowed = new allowForPart();
        cp.partCost = new cubeProps.PartCost(CargoParcel.CargoItem.wood, (int)(mass * 10));
        parts[id] = cp.gameObject;
        return cp;
    }

    static Transform Child(GameObject parent, string name, Vector3 euler)
    {
        Transform t = Engine.Prefab(name).transform;
        t.SetParent(parent.transform, false);
        t.localEulerAngles = euler;
        return t;
    }

    // The editor's icon studio: a camera drawing into a square texture, and the build parts to shoot.
    public static pictureTaker PictureTaker(int size)
    {
        GameObject studio = new GameObject("Picture Taker");
        studio.SetActive(false);
        pictureTaker pt = studio.AddComponent<pictureTaker>();
        Camera cam = new GameObject("Icon Camera", typeof(Camera)).GetComponent<Camera>();
        cam.targetTexture = new RenderTexture(size, size, 24);
        Engine.Set(pt, "cam", cam);
        pt.imageSize = size;
        pt.camOffset = new Vector3(0f, 0f, -4f);
        pt.parts = Parts();
        studio.SetActive(true);
        return pt;
    }

    // The ship root AirshipGenerator instantiates for every ship.
    static GameObject ShipBase()
    {
        GameObject ship = Engine.Prefab("ShipBase", typeof(Rigidbody), typeof(NetworkIdentity), typeof(CellTransform), typeof(shipProps), typeof(syncPos), typeof(shipManager));
        ship.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
        shipManager sm = ship.GetComponent<shipManager>();
        sm.propSpin = ship.AddComponent<AudioSource>();
        sm.autoRepairSound = ship.AddComponent<AudioSource>();
        sm.engineDestroyedSound = Child(ship, "Part Destroyed Sound", Vector3.zero).gameObject.AddComponent<AudioSource>(); // moved to where a part dies
        sm.universalPartMaterial = new Material(Shader.Find("Standard"));
        // Each weapon group's fire and reload sounds, and the sounds lent to parts.
        shipManager.AudioSet Sounds(string name) => new shipManager.AudioSet
        {
            audios = new[] { Child(ship, name + " Fire", Vector3.zero).gameObject.AddComponent<AudioSource>(), Child(ship, name + " Reload", Vector3.zero).gameObject.AddComponent<AudioSource>() }
        };
        sm.WeaponAudios = new[] { Sounds("Port"), Sounds("Starboard"), Sounds("Forward"), Sounds("Aft") };
        sm.rentASound = Sounds("Rented");
        return ship;
    }

    // A small airship: helm on a hull deck with balloons, ballast, propellors, an engine, a
    // capacitor, a cannon each side, a turnable mount and a door.
    public static SaveData3 SmallShip()
    {
        var ids = new System.Collections.Generic.List<int>();
        var pos = new System.Collections.Generic.List<Vector3>();
        void Add(int id, float x, float y, float z) { ids.Add(id); pos.Add(new Vector3(x, y, z)); }
        for (int x = -1; x <= 1; x++)
            for (int z = -2; z <= 2; z++)
                Add(Hull, x, 0, z);
        Add(Helm, 0, 1, -2);
        Add(Balloon, -1, 1, 0); Add(Balloon, 1, 1, 0); Add(Balloon, 0, 1, 1);
        Add(Ballast, 0, 1, 0);
        Add(Propellor, -1, 1, -2); Add(Propellor, 1, 1, -2);
        Add(EngineBlock, 0, 1, -1);
        Add(Capacitor, -1, 1, -1);
        Add(Cannon, -2, 0, 0); Add(Cannon, 2, 0, 0);
        Add(Mount, 0, 1, 2);
        Add(Door, 1, 1, -1);
        return new SaveData3
        {
            objID = ids.ToArray(),
            position = pos.ToArray(),
            rotation = pos.ConvertAll(_ => Quaternion.identity).ToArray(),
            groupNum = ids.ConvertAll(id => id == Cannon ? 0 : -1).ToArray()
        };
    }

    // The small ship as a boat: floats in place of its balloons.
    public static SaveData3 Boat()
    {
        SaveData3 s = SmallShip();
        s.objID = s.objID.Select(id => id == Balloon ? Float : id).ToArray();
        return s;
    }

    // The small airship with two cargo pads (two parcels each) at the bow.
    public static SaveData3 CargoShip() => With(SmallShip(), (Pad, new Vector3(-1, 1, 2), -1), (Pad, new Vector3(1, 1, 2), -1));

    // The small airship fitted out for its crew: a second mount beside the first (one group), a ladder,
    // a recon pod, a cargo pad with a hopper and a bailer (aft group) beside it.
    public static SaveData3 StationShip() => With(SmallShip(), (Mount, new Vector3(1, 1, 2), -1), (Ladder, new Vector3(-2, 0, -2), -1),
        (ReconPod, new Vector3(1, 1, 1), -1), (Pad, new Vector3(-1, 1, 1), -1), (Hopper, new Vector3(-2, 1, 1), -1), (Bailer, new Vector3(-1, 1, 2), 3));

    // The station ship with what else its crew mans: a turret, a spotlight and a seat at the bow, a sail over the
    // deck between a refinery and a balloon that carries them all (a little less than their weight, as a sail would
    // tip a rising ship over), a sub vehicle's dock aft and a tool cabinet on the port side.
    public static SaveData3 CrewShip() => With(StationShip(), (Turret, new Vector3(0, 1, 3), -1), (Spotlight, new Vector3(-1, 1, 3), -1),
        (Seat, new Vector3(1, 1, 3), -1), (Sail, new Vector3(0, 2, 0), -1), (SubDock, new Vector3(2, 1, -2), -1), (Refinery, new Vector3(0, 2, 1), -1),
        (ToolCabinet, new Vector3(-2, 1, -1), -1), (Balloon, new Vector3(0, 2, -1), -1));

    // A sub vehicle: a small ship of its own, its clamp beside the helm, as heavy as its balloon lifts.
    public static SaveData3 SubShip() => With(new SaveData3 { objID = new int[0], position = new Vector3[0], rotation = new Quaternion[0], groupNum = new int[0] },
        (Hull, new Vector3(0, 0, 0), -1), (Hull, new Vector3(0, 0, -1), -1), (Hull, new Vector3(0, 0, 1), -1), (Hull, new Vector3(-1, 0, 0), -1),
        (Hull, new Vector3(1, 0, 0), -1), (Helm, new Vector3(0, 1, -1), -1), (Balloon, new Vector3(0, 1, 0), -1), (Propellor, new Vector3(0, 1, 1), -1),
        (EngineBlock, new Vector3(-1, 1, 0), -1), (SubVehicle, new Vector3(1, 1, 0), -1));

    // The layout with more parts (id, place, group).
    static SaveData3 With(SaveData3 s, params (int id, Vector3 at, int group)[] extra)
    {
        s.objID = s.objID.Concat(extra.Select(e => e.id)).ToArray();
        s.position = s.position.Concat(extra.Select(e => e.at)).ToArray();
        s.rotation = s.rotation.Concat(extra.Select(_ => Quaternion.identity)).ToArray();
        s.groupNum = s.groupNum.Concat(extra.Select(e => e.group)).ToArray();
        return s;
    }

    // A fort: a helm and the teleporter on a hull floor.
    public static SaveData3 Fort()
    {
        Vector3[] floor = { new Vector3(-1, 0, 0), new Vector3(0, 0, 0), new Vector3(1, 0, 0) };
        return new SaveData3
        {
            objID = new[] { Hull, Hull, Hull, Helm, Teleporter },
            position = floor.Concat(new[] { new Vector3(-1, 1, 0), new Vector3(0, 1, 0) }).ToArray(),
            rotation = Enumerable.Repeat(Quaternion.identity, 5).ToArray(),
            groupNum = Enumerable.Repeat(-1, 5).ToArray()
        };
    }

    // The player's game object, as the lobby manager's game player prefab: its body's collider,
    // commands with its private and auxiliary channel prefabs, control, hp, inventory, position
    // sync and brain, a camera and a third-person model.
    public static GameObject Player()
    {
        GameObject player = Engine.Prefab("Player", typeof(BoxCollider), typeof(NetworkIdentity), typeof(CellTransform), typeof(commands), typeof(playerHP),
            typeof(playerInventory), typeof(syncPlayerPos), typeof(playercontrol), typeof(playercontrol.Brain), typeof(playercontrol.FirstPersonArms));
        player.tag = "Player";
        player.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
        commands c = player.GetComponent<commands>();
        c.onlyThisUserPrefab = Engine.Prefab("Solo Commands", typeof(NetworkIdentity), typeof(commands), typeof(NetworkIdentitySolo));
        c.auxiliaryCommandsPrefab = Engine.Prefab("Auxiliary Commands", typeof(NetworkIdentity), typeof(commands));
        c.auxiliaryCommandsPrefab.GetComponent<commands>().auxiliary = true;
        c.positionSync = player.GetComponent<syncPlayerPos>();
        playercontrol pc = player.GetComponent<playercontrol>();
        pc.fpam = player.GetComponent<playercontrol.FirstPersonArms>();
        pc.fpam.a = Child(player, "Arms", Vector3.zero).gameObject.AddComponent<Animator>();

        GameObject eye = Engine.Prefab("Camera", typeof(Camera), typeof(cameraControl));
        eye.transform.SetParent(player.transform, false);
        pc.camCon = eye.GetComponent<cameraControl>();
        pc.camCon.pc = pc;
        pc.cam = eye.GetComponent<Camera>();
        eye.tag = "MainCamera";

        GameObject model = Engine.Prefab("Model", typeof(Animator), typeof(thirdPersonAnimationManager));
        model.transform.SetParent(player.transform, false);
        pc.tpam = model.GetComponent<thirdPersonAnimationManager>();
        pc.tpam.anim = model.GetComponent<Animator>();
        pc.tpam.model = model;

        GameObject hand = Engine.Prefab("Hand");
        hand.transform.SetParent(player.transform, false);
        player.GetComponent<playerInventory>().hand = hand.transform;
        toolBase cargo = Engine.Prefab("Cargo", typeof(toolBase), typeof(InventoryCargo)).GetComponent<toolBase>();
        cargo.toolID = (int)Tool.cargo;
        player.GetComponent<playerInventory>().toolPrefabs = new toolBase[(int)Tool.cargo + 1];
        player.GetComponent<playerInventory>().toolPrefabs[(int)Tool.cargo] = cargo;
        // Tool 0, which the ships' tool cabinets hold.
        player.GetComponent<playerInventory>().toolPrefabs[0] = Engine.Prefab("Tool", typeof(toolBase)).GetComponent<toolBase>();
        return player;
    }

    // What players place on ship parts (the network manager's spawn prefabs): 0, an armed charge, pinging over its
    // 3 s fuse, that blows 100 (or a tenth of the part's hp) into its part, or tumbles off once disarmed.
    public static GameObject ArmedCharge()
    {
        GameObject go = Engine.Prefab("Armed Charge", typeof(NetworkIdentity), typeof(ArmedCharge));
        ArmedCharge ac = go.GetComponent<ArmedCharge>();
        ac.fuse = 3f;
        Engine.Set(ac, "damage", 100);
        Engine.Set(ac, "rotationCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(2f, 0f)));
        AudioSource Sound(GameObject on, string name)
        {
            AudioSource a = on.AddComponent<AudioSource>();
            a.clip = AudioClip.Create(name, 44100, 1, 44100, false);
            return a;
        }
        ac.detonationPS = Child(go, "Blast", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
        ac.detonationSound = Sound(ac.detonationPS.gameObject, "Blast");
        ac.placementSound = Sound(go, "Placed");
        ac.disarmSound = Sound(go, "Disarmed");
        GameObject ping = Child(go, "Ping", Vector3.zero).gameObject;
        Engine.Set(ac, "ping", ping);
        Engine.Set(ac, "pingSprite", Child(ping, "Sprite", Vector3.zero));
        projectile charge = Child(go, "Charge Damage", Vector3.zero).gameObject.AddComponent<projectile>();
        charge.gameObject.SetActive(false);
        Engine.Set(ac, "pseudoProjectile", charge);
        return go;
    }

    // A player in the lobby, as the lobby manager's lobby player prefab.
    public static NetworkLobbyPlayer LobbyPlayer()
    {
        GameObject lp = Engine.Prefab("Lobby Player", typeof(NetworkIdentity), typeof(NetworkLobbyPlayer), typeof(lobbyPlayerManager));
        lp.tag = "Player";
        lp.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
        Avatar().transform.SetParent(lp.transform, false);
        return lp.GetComponent<NetworkLobbyPlayer>();
    }

    // A lobby player's block in the lobby's roster: its name tag; a click asks to join the player's crew.
    public static PlayerBlock PlayerBlock()
    {
        PlayerBlock b = Engine.Prefab("Player Block", typeof(RectTransform), typeof(Button), typeof(PlayerBlock)).GetComponent<PlayerBlock>();
        b.rt = (RectTransform)b.transform;
        b.nameTag = Child(b.gameObject, "Name", Vector3.zero).gameObject.AddComponent<Text>();
        b.GetComponent<Button>().onClick.AddPersistentListener(b, "JoinCrew");
        return b;
    }

    // The lobby player's avatar: a body in its team's colour, a right foot, a head and a back to hang
    // cosmetics on, and the cosmetics it can wear: 1 a hat in team colours, 2 a cape with its clasp, 3 a
    // peg leg (the foot goes), 4 red paint (a colour swap of the palette, QuestManager's colorSwapOptions).
    static PlayerDummy Avatar()
    {
        PlayerDummy d = Engine.Prefab("Avatar", typeof(PlayerDummy)).GetComponent<PlayerDummy>();
        d.origin = d;
        Material Paint(string name, Color c) => new Material(Shader.Find("Standard")) { name = name, color = c };
        Engine.Set(d, "teamMaterials", new[] { Paint("Team -2", Color.gray), Paint("Team -1", Color.white), Paint("Team 0", Color.blue), Paint("Team 1", Color.red) });
        TeamColoredRender body = Child(d.gameObject, "Body", Vector3.zero).gameObject.AddComponent<TeamColoredRender>();
        body.gameObject.AddComponent<MeshRenderer>();
        d.teamColoredRends = new[] { body };
        d.rightFoot = Child(d.gameObject, "Right Foot", Vector3.zero).gameObject;
        d.cosmeticParents = new[] { Child(d.gameObject, "Head", Vector3.zero), Child(d.gameObject, "Back", Vector3.zero) };
        PlayerCosmeticAnchor Cosmetic(int id, string name, int parent)
        {
            PlayerCosmeticAnchor a = Engine.Prefab(name, typeof(MeshRenderer), typeof(PlayerCosmeticAnchor)).GetComponent<PlayerCosmeticAnchor>();
            a.parentIndex = parent;
            a.cosmeticInformation = new PlayerDummy.CosmeticPart { id = (QuestManager.Cosmetic)id, cosmetic = a.gameObject, renderersInCosmetic = new Renderer[] { a.GetComponent<MeshRenderer>() }, takeMeWithYous = new PlayerCosmeticAnchor[0] };
            return a;
        }
        PlayerCosmeticAnchor hat = Cosmetic(1, "Hat", 0), cape = Cosmetic(2, "Cape", 1), peg = Cosmetic(3, "Peg Leg", 1), paint = Cosmetic(4, "Red Paint", 0);
        hat.gameObject.AddComponent<TeamColoredRender>();
        cape.cosmeticInformation.takeMeWithYous = new[] { Cosmetic(5, "Clasp", 0) };
        peg.cosmeticInformation.hideFoot = true;
        paint.cosmeticInformation.cosmetic = null;
        paint.cosmeticInformation.colorSwap = true;
        d.cosmeticAnchors = new[] { hat, cape, peg, paint };
        // The palette materials (slot 1 becomes the universal one on the first swap).
        System.Type gen = typeof(PlayerDummy).GetNestedType("GeneratableMaterial", System.Reflection.BindingFlags.NonPublic);
        System.Array generated = System.Array.CreateInstance(gen, 2);
        for (int i = 0; i < 2; i++)
        {
            object g = System.Activator.CreateInstance(gen);
            Engine.Set(g, "material", Paint("Palette " + i, Color.white));
            Engine.Set(g, "palletteX", 8 * i);
            Engine.Set(g, "palletteY", 12 * i);
            generated.SetValue(g, i);
        }
        Engine.Set(d, "generatedMaterials", generated);
        Engine.Set(d, "universalMaterial", Paint("Universal", Color.white));
        return d;
    }

    // One parcel prefab per cargo item; the first five are the stockpile's resources.
    static CargoParcel.CargoDatabase CargoDatas()
    {
        var db = ScriptableObject.CreateInstance<CargoParcel.CargoDatabase>();
        string[] names = System.Enum.GetNames(typeof(CargoParcel.CargoItem));
        db.cargoDatas = new CargoParcel.CargoData[names.Length];
        for (int i = 0; i < names.Length; i++)
            db.cargoDatas[i] = new CargoParcel.CargoData
            {
                cargoName = names[i],
                prefab = Parcel(names[i]),
                givesResource = (CargoParcel.CargoItem)(i < 5 ? i : 0),
                capacity = 10,
                goldValue = 5 + i
            };
        db.acquireableCargoCount = 5;
        return db;
    }

    // Parcels lie on their own layer (9), which the bailer keeps its chute clear of, fall and shift with the world.
    static GameObject Parcel(string name)
    {
        GameObject parcel = Engine.Prefab("Parcel " + name, typeof(BoxCollider), typeof(Rigidbody), typeof(CellTransform), typeof(CargoParcel));
        parcel.layer = 9;
        parcel.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
        return parcel;
    }

    // The expedition map on the cell grid (12 cells a side, as CellManager.CellOnMap counts it): four
    // islands under "Cells/<name>" near the corner, and two spawn rows three cells apart, so a ship in
    // one is not near the other; a third region on the jet stream's island (0, 1).
    static GameObject ExpeditionMap()
    {
        ExpeditionMapData md = Engine.Prefab("Test Expedition", typeof(ExpeditionMapData)).GetComponent<ExpeditionMapData>();
        md.metersAcross = MapSize * 1024f;
        md.allowEdgeExtraction = true;
        md.lightingData = new MapData.LightingData { sunAngle = 35f, lightColor = new Color(1f, 0.9f, 0.8f), ambientIntensity = 1.2f, fogColor = new Color(0.5f, 0.6f, 0.7f), fogStart = 200f, fogEnd = 2500f };
        md.cellManager = CellManagerPrefab();
        md.regionalSpawnLocations = new ExpeditionMapData.SpawnRegion[3];
        for (int y = 0; y < 3; y++)
            md.regionalSpawnLocations[y] = new ExpeditionMapData.SpawnRegion
            {
                regionName = y < 2 ? "Row " + y : "Jet Stream",
                redployLocations = new[] { new ExpeditionMapData.ShipSpawnLocation { cell = new Vector2Int(0, y < 2 ? 3 * y : 1), subLocation = new Vector3(100f, 150f, 100f) } }
            };
        md.fortSpawnLocations = new[] { new ExpeditionMapData.ShipSpawnLocation { cell = new Vector2Int(1, 1), subLocation = new Vector3(0f, 50f, 0f), safeForLand = true } };
        return md.gameObject;
    }

    // The expedition map's cells and spawn regions under another light.
    static GameObject SandboxMap(GameObject of, string name, Color light, float fogEnd)
    {
        ExpeditionMapData md = Engine.Prefab(name, typeof(ExpeditionMapData)).GetComponent<ExpeditionMapData>(), from = of.GetComponent<ExpeditionMapData>();
        md.metersAcross = from.metersAcross;
        md.cellManager = from.cellManager;
        md.regionalSpawnLocations = from.regionalSpawnLocations;
        md.lightingData = new MapData.LightingData { lightColor = light, fogEnd = fogEnd };
        return md.gameObject;
    }

    static GameObject CellManagerPrefab()
    {
        CellManager cm = Engine.Prefab("Cell Manager", typeof(CellManager)).GetComponent<CellManager>();
        cm.cellSize = 1024f;
        cm.mapSize = MapSize;
        cm.cellsOnMap = new CellData[Islands.Length];
        cm.cellAddresses = new string[Islands.Length];
        cm.influenceMapDisplayPrefab = InfluenceDisplay();
        cm.mapMarkerPrefab = Engine.Prefab("Map Marker", typeof(SpriteRenderer), typeof(Note), typeof(BoxCollider));
        cm.mapMarkerPrefab.layer = 25;
        cm.mapMarkerPrefab.GetComponent<BoxCollider>().isTrigger = true;
        cm.mapMarkerPrefab.GetComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
        cm.undiscoveredIslandSprite = new Sprite();
        // Hunt and rescue quarries of each difficulty: the small airship.
        cm.airshipSpawnsByDifficulty = Enumerable.Range(0, 5).Select(_ => new CellData.SpawnSet { shipSpawns = AiShips() }).ToArray();
        cm.airshipSpawnsByRescueDifficulty = cm.airshipSpawnsByDifficulty;
        // The cargo ships met on open water: the AI's airship.
        cm.cargoShipSpawns = new CellData.SpawnSet { shipSpawns = AiShips() };
        for (int i = 0; i < Islands.Length; i++)
        {
            CellData cd = Engine.Prefab("Island " + Islands[i], typeof(CellTransform), typeof(CellData), typeof(LayerCake)).GetComponent<CellData>();
            cd.location = Islands[i];
            cd.cellName = "Island " + Islands[i].x + " " + Islands[i].y;
            cd.seed = i + 1;
            cd.lc = cd.GetComponent<LayerCake>(); // on the root: a cell hidden when far comes back with it
            ContractSites(cd);
            IslandLife(cd);
            Encounters(cd);
            Ground(cd);
            cm.cellAddresses[i] = "Cells/" + cd.cellName;
            Engine.RegisterResource(cm.cellAddresses[i], cd.gameObject);
        }
        return cm.gameObject;
    }

    // An island's ground, under its trees, 200 by 160 m and level with the sea: its root is terrain, where a harpoon
    // anchors.
    static void Ground(CellData cd)
    {
        cd.gameObject.tag = "terrain";
        Transform ground = Child(cd.gameObject, "Ground", Vector3.zero);
        ground.localPosition = new Vector3(0f, -10f, 0f);
        ground.gameObject.AddComponent<BoxCollider>().size = new Vector3(200f, 20f, 160f);
    }

    // The AI's airship (the small ship) as the spawn lists hold it, a saved ship file.
    static CellData.ShipSpawn[] AiShips() => new[] { ShipFile(SmallShip(), "Skiff") };

    // A spawn list's entry: the saved ship file, under its name.
    static CellData.ShipSpawn ShipFile(SaveData3 ship, string name) =>
        new CellData.ShipSpawn { airship = new TextAsset(System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(ship))) { name = name }, spawnOdds = 1 };

    static CellData.SpawnSet SpawnSet(GameObject cell, params Vector3[] points)
    {
        var set = new CellData.SpawnSet { shipSpawns = AiShips(), odds = 1, spawnPoints = new Transform[points.Length] };
        for (int i = 0; i < points.Length; i++)
            (set.spawnPoints[i] = Child(cell, "Spawn Point", new Vector3(0f, 90f * i, 0f))).localPosition = points[i];
        return set;
    }

    // What lives on an island: 20 trees and a capture point in its terrain, its map marker sprite, the
    // AI's spawn points around it, its neighbours on the map. The owners, installation, treasure, siege
    // and safe spawn point differ per island.
    static void IslandLife(CellData cd)
    {
        Vector2Int at = cd.location;
        cd.mapMarkerSprite = new Sprite();
        cd.lc.treeContainer = Child(cd.gameObject, "Trees", Vector3.zero);
        for (int i = 0; i < 20; i++)
        {
            pseudoTree tree = Child(cd.lc.treeContainer.gameObject, "Tree", Vector3.zero).gameObject.AddComponent<pseudoTree>();
            tree.transform.localPosition = new Vector3(i % 5 * 40f - 80f, 10f, i / 5 * 40f - 60f);
            tree.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 20f, 2f); // 20 m tall
            tree.spawnChance = i < 16 ? 1f : 0.5f;
        }
        GameObject point = Child(cd.lc.treeContainer.gameObject, "Capture Point", Vector3.zero).gameObject;
        Engine.Set(point.AddComponent<CellTransform>(), "doNotMoveIfChild", true);
        BFCapturePoint cp = point.AddComponent<BFCapturePoint>();
        cp.startHP = 20;
        cp.doNotDespawn = true;
        cp.blueCanCapture = cp.redCanCapture = true;
        foreach (string sprite in new[] { "controlSpriteMap", "lockedControlSpriteMap", "controlSpriteHUD" })
            Engine.Set(cp, sprite, Child(point, sprite, Vector3.zero).gameObject.AddComponent<SpriteRenderer>());
        cd.neighboringCellDatas = System.Array.FindAll(Islands, n => n != at);
        cd.islandOwner = at == Islands[0] ? 0 : at == Islands[3] ? 1 : -1;
        cd.captureable = true;
        var spawns = ScriptableObject.CreateInstance<ShipSpawnList>();
        spawns.spawns = AiShips();
        // Four points 300 out, each facing the island.
        cd.spawnSets = new[] { new CellData.SpawnSetSimple { shipSpawns = spawns, odds = 1, spawnPoints = Enumerable.Range(0, 4).Select(i =>
            new CellData.SimpleSpawnPoint { position = Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(0f, 80f, -300f), rotation = Quaternion.Euler(0f, 90f * i, 0f) }).ToArray() } };
        if (at == Islands[1])
        {
            // The unowned island with an installation that its defenders guard from the next cell east (so the spawn
            // region beside the island, on (0, 0), is not near them), and a safe place to appear by it.
            cd.hasInstallation = true;
            cd.installationSpawnSets = new[] { SpawnSet(cd.gameObject, new Vector3(700f, 80f, 300f), new Vector3(700f, 80f, -300f)) };
            cd.resourceCaches = new[] { Child(cd.gameObject, "Cache", Vector3.zero).gameObject.AddComponent<ResourceCache>() };
            cd.genericSafeSpawnPoint = Child(cd.gameObject, "Safe Spawn", Vector3.zero);
            cd.genericSafeSpawnPoint.localPosition = new Vector3(-200f, 60f, 200f);
            // Its extra props, loaded on a player's client while the island shows, with the high and low detail clouds.
            GameObject props = Engine.Prefab("Extra Props", typeof(ExtraPropsLinker));
            props.GetComponent<ExtraPropsLinker>().hqCloudContainer = Child(props, "HQ Clouds", Vector3.zero).gameObject;
            props.GetComponent<ExtraPropsLinker>().lqCloudContainer = Child(props, "LQ Clouds", Vector3.zero).gameObject;
            cd.hasExtraProps = true;
            Engine.Set(cd, "extraPropsAddress", "Cells/" + cd.cellName + " Props");
            Engine.RegisterResource("Cells/" + cd.cellName + " Props", props);
        }
        if (at == Islands[2])
        {
            cd.treasureCaches.Add(Child(cd.gameObject, "Treasure", Vector3.zero).gameObject.AddComponent<CargoDump>());
            cd.discoveryChallenge = QuestManager.Challenge.treasureIslandDiscovered;
            // A jet stream blowing east high over the island's south side (clear of where ships spawn in its region):
            // a captain spawned in this cell takes its heading.
            Transform stream = Child(cd.gameObject, "Jet Stream", new Vector3(0f, 90f, 0f));
            stream.localPosition = new Vector3(0f, 200f, -400f);
            stream.gameObject.AddComponent<CFJetStream>();
        }
        if (at == Islands[3])
        {
            Transform fort = Child(cd.gameObject, "Fort Spawn", Vector3.zero), ship = Child(cd.gameObject, "Ship Spawn", Vector3.zero);
            fort.localPosition = new Vector3(0f, 50f, 0f);
            ship.localPosition = new Vector3(200f, 80f, 0f);
            // Its siege: the fort (the small airship with the Siege Console) and where it spawns; three waves, one per
            // SiegeStarter reward: the first sends no ships, the second one AI ship, the third two, 400 m off.
            cd.expeditionSieges = new[] { new CellData.ExpeditionSiege { fortressSpawn = fort, shipSpawn = ship,
                fortress = ShipFile(With(SmallShip(), (SiegeConsole, new Vector3(-1, 1, 1), -1)), "Siege Fort"),
                waveSpawns = new[] { new CellData.SpawnSet { shipSpawns = new CellData.ShipSpawn[0], spawnPoints = new Transform[0] },
                    SpawnSet(cd.gameObject, new Vector3(400f, 80f, 0f)), SpawnSet(cd.gameObject, new Vector3(-400f, 80f, 0f), new Vector3(0f, 80f, 400f)) } } };
            // Its installation, guarded as (1, 0)'s from the next cell east, (2, 1), away from the spawn regions on (0, 0) and (0, 3).
            cd.hasInstallation = true;
            cd.installationSpawnSets = new[] { SpawnSet(cd.gameObject, new Vector3(700f, 80f, 0f)) };
        }
    }

    // The events an island offers: (1, 0) is where the escort's artifact appears, (0, 1) holds a synthesizer (its field
    // on show while it runs), and (1, 1)'s installation has a cache for its reward.
    static void Encounters(CellData cd)
    {
        cd.hasEscortArtifact = cd.location == Islands[1];
        if (cd.location == Islands[2])
        {
            cd.synthesizer = Site<CaptureSynthesizer>(cd, "Synthesizer", new Vector3(0f, 120f, 50f));
            cd.synthesizer.activeEffect = Child(cd.synthesizer.gameObject, "Synthesizer Field", Vector3.zero).gameObject;
            cd.synthesizer.activeEffect.SetActive(false);
        }
        if (cd.location == Islands[3])
            cd.resourceCaches = new[] { Child(cd.gameObject, "Cache", Vector3.zero).gameObject.AddComponent<ResourceCache>() };
    }

    // An island's contract sites, beside where row 0's ships spawn: an outpost offering a slot of each
    // kind (the rescue is withdrawn once taken), a board showing one of each kind it rolls, side by side (a
    // display the player activates takes its contract) and a delivery point. Its quarries and caches are at the island itself.
    static void ContractSites(CellData cd)
    {
        cd.contractDestinations = new[] { cd.location };
        ContractProvider cp = Site<ContractProvider>(cd, "Outpost", new Vector3(130f, 150f, 100f));
        cp.serverManagedContracts = true;
        var offers = new[] { (Kind.delivery, 0), (Kind.hunt, 1), (Kind.smuggling, 0), (Kind.rescue, 0), (Kind.capture, 2), (Kind.harvest, 1), (Kind.refining, 0) };
        cp.availableContracts = offers.Select(o => new ContractProvider.AvailableContract
        {
            contractData = new Contracts.QuickContract { contractType = (int)o.Item1, difficulty = o.Item2 },
            hideOnSelect = o.Item1 == Kind.rescue
        }).ToArray();
        // Its consoles side by side, one per menu it offers on the HUD.
        string[] menus = { "OpenContracts", "OpenFactory", "OpenBunker", "OpenListeningPost", "OpenResupply", "OpenRedeploy" };
        for (int i = 0; i < menus.Length; i++)
        {
            string name = menus[i].Substring(4);
            Transform console = Child(cp.gameObject, name + " Console", Vector3.zero);
            console.localPosition = new Vector3(2f * i, 0f, 0f);
            console.gameObject.AddComponent<BoxCollider>();
            Activatable use = console.gameObject.AddComponent<Activatable>();
            use.activateText = "E: " + name;
            use.onActivate.AddPersistentListener(cp, menus[i]);
        }

        ContractBoard board = Site<ContractBoard>(cd, "Contract Board", new Vector3(100f, 150f, 130f));
        board.cell = cd.location;
        GameObject canvas = Child(board.gameObject, "Canvas", Vector3.zero).gameObject;
        Engine.Set(board, "canvas", canvas);
        Engine.Set(board, "contractDisplays", new[] { Kind.delivery, Kind.harvest, Kind.hunt, Kind.smuggling, Kind.capture }.Select((k, i) =>
        {
            ContractWorldDisplay d = Child(canvas, k.ToString(), Vector3.zero).gameObject.AddComponent<ContractWorldDisplay>();
            d.transform.localPosition = new Vector3(2f * i, 0f, 0f);
            d.gameObject.AddComponent<BoxCollider>();
            d.contractType = k;
            d.difficulty = i % 2;
            d.texts = Enumerable.Range(0, 5).Select(t => Child(d.gameObject, "Text " + t, Vector3.zero).gameObject.AddComponent<Text>()).ToArray();
            d.onActivate.AddPersistentListener(board, "TakeContract", d);
            return d;
        }).ToArray());

        CFDeliveryPoint point = Site<CFDeliveryPoint>(cd, "Delivery Point", new Vector3(70f, 150f, 100f));
        point.landshipAccessible = cd.location.x == 0;
        point.watercraftAccessible = true;
    }

    static T Site<T>(CellData cd, string name, Vector3 position) where T : Component
    {
        Transform t = Child(cd.gameObject, name, Vector3.zero);
        t.localPosition = position;
        return t.gameObject.AddComponent<T>();
    }

    // A cell's influence borders: four sides and four corners, the corners with their meshes.
    static GameObject InfluenceDisplay()
    {
        InfluenceMapDisplay d = Engine.Prefab("Influence Display", typeof(InfluenceMapDisplay)).GetComponent<InfluenceMapDisplay>();
        MeshRenderer Border(string name) => Child(d.gameObject, name, Vector3.zero).gameObject.AddComponent<MeshRenderer>();
        d.northBorder = Border("North");
        d.southBorder = Border("South");
        d.eastBorder = Border("East");
        d.westBorder = Border("West");
        d.northEastBorder = Border("North East");
        d.southEastBorder = Border("South East");
        d.northWestBorder = Border("North West");
        d.southWestBorder = Border("South West");
        d.northEastBorderMesh = d.northEastBorder.gameObject.AddComponent<MeshFilter>();
        d.southEastBorderMesh = d.southEastBorder.gameObject.AddComponent<MeshFilter>();
        d.northWestBorderMesh = d.northWestBorder.gameObject.AddComponent<MeshFilter>();
        d.southWestBorderMesh = d.southWestBorder.gameObject.AddComponent<MeshFilter>();
        d.cornerMeshes = new[] { new Mesh(), new Mesh(), new Mesh(), new Mesh() };
        return d.gameObject;
    }
}
