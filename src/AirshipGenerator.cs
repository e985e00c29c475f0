using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

/// <summary>
/// Turns saved ships (SaveData3) into ships: the ship root comes from the resource "ShipBase"
/// (shipManager, shipProps, syncPos, Rigidbody, NetworkIdentity), each part is the battle prefab
/// of its build part (buildPrefabs.prefabs[objID]), placed over a few frames; shipManager.IsDone
/// tells when the ship is complete. Also checks designs and settles a ship's worth at extraction.
/// </summary>
public static class AirshipGenerator
{
    public enum AirshipType
    {
        PlayerHome = 5,
        // Spawned by the server for the world rather than for a player's own crew.
        ServerDistributed = 7
    }

    public enum BuildType
    {
        ship,
        fort
    }

    public delegate void VerificationResponse(lobbyPlayerManager lpm, SaveData3 ship, BuildType type, bool airship, bool landship, bool waterCraft);

    public static readonly VerificationResponse DefaultVerificationResponse = AcceptShip;

    public const string shipBase = "ShipBase";
    private const int partsPerFrame = 25;
    // Parts whose places are this close (one grid step) are neighbours.
    private const float neighborDistance = 1.05f;

    /// <summary>
    /// Ship files hold a SaveData3 as JSON text.
    /// </summary>
    public static SaveData3 TextToSave(byte[] bytes)
    {
        return JsonUtility.FromJson<SaveData3>(Encoding.UTF8.GetString(bytes));
    }

    public static bool DoConnectionFacesMatch(int a, int b)
    {
        return a == b;
    }

    /// <summary>
    /// Server: spawns a ship of the save for every player and starts building it.
    /// </summary>
    public static GameObject AsyncFileToShip(SaveData3 save, Vector3 position, Quaternion rotation, commands cmds, int airshipType, int team, bool ai = false)
    {
        GameObject ship = Object.Instantiate(Resources.Load<GameObject>(shipBase), position, rotation);
        StartBuild(ship, save, ai, airshipType, team);
        NetworkServer.Spawn(ship);
        cmds.CallRpcBuildAirship(ship, rotation, position, save, ai, team);
        return ship;
    }

    /// <summary>
    /// Client: builds the parts of a ship root the server spawned.
    /// </summary>
    public static GameObject BuildShipForClient(GameObject targ, Quaternion rotation, Vector3 position, SaveData3 save, bool ai, int airshipType, int team)
    {
        targ.transform.position = position;
        targ.transform.rotation = rotation;
        StartBuild(targ, save, ai, airshipType, team);
        return targ;
    }

    private static void StartBuild(GameObject ship, SaveData3 save, bool ai, int airshipType, int team)
    {
        shipManager sm = ship.GetComponent<shipManager>();
        sm.sProps.buildInstructions = new shipProps.BuildInstructions { save = save, ai = ai };
        sm.isAI = ai;
        sm.team = sm.spawnedOnTeam = team;
        sm.serverDistributed = airshipType != (int)AirshipType.PlayerHome;
        sm.rb.isKinematic = true;
        if (ai)
        {
            sm.aiBrain = ship.AddComponent<AutoPilot>();
        }
        sm.StartCoroutine(Build(sm, save));
    }

    private static IEnumerator Build(shipManager sm, SaveData3 save)
    {
        Transform t = sm.transform;
        // The parts wait in an inactive holder, so that none runs before the ship initializes them all.
        Transform holder = new GameObject("Parts").transform;
        holder.gameObject.SetActive(false);
        holder.SetParent(t, false);
        shipPart[] parts = sm.sProps.parts = new shipPart[save.objID.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            // The first parts wait a frame, so the ship is spawned on the network first.
            if (i % partsPerFrame == 0)
            {
                yield return null;
            }
            GameObject buildPart = buildPrefabs.bpf.prefabs[save.objID[i]];
            cubeProps cp = buildPart.GetComponent<cubeProps>();
            shipPart sp = Object.Instantiate(cp.battlePF, t.TransformPoint(save.position[i]), t.rotation * save.rotation[i], holder).GetComponent<shipPart>();
            sp.sm = sm;
            sp.partNum = (ushort)i;
            sp.groupNum = save.groupNum[i];
            sp.buildGO = buildPart;
            sp.props = new partProps();
            sp.syncProps();
            sp.props.thrustOff = cp.thrustOffset;
            parts[i] = sp;
        }
        // A part's slaves (its shells, drones...) are parts of the ship too, numbered after the saved parts.
        List<shipPart> all = new List<shipPart>(parts);
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].props.neighbors = Neighbors(save, i).ToArray();
            parts[i].transform.SetParent(t, true);
            foreach (shipPart s in parts[i].hasSlaves ? parts[i].slaves : new shipPart[0])
            {
                s.sm = sm;
                s.partNum = (ushort)all.Count;
                all.Add(s);
            }
        }
        sm.sProps.parts = all.ToArray();
        Object.Destroy(holder.gameObject);
        sm.FinishBuild();
    }

    private static List<int> Neighbors(SaveData3 save, int part)
    {
        List<int> near = new List<int>();
        for (int j = 0; j < save.position.Length; j++)
        {
            if (j != part && (save.position[j] - save.position[part]).sqrMagnitude <= neighborDistance * neighborDistance)
            {
                near.Add(j);
            }
        }
        return near;
    }

    /// <summary>
    /// The ship standing in the garage, in the garage's space.
    /// </summary>
    public static SaveData3 GarageToRawSave()
    {
        List<cubeProps> parts = new List<cubeProps>();
        foreach (cubeProps cp in garage.garageObj.partsThatExist)
        {
            parts.Add(cp);
        }
        return new SaveData3
        {
            objID = parts.ConvertAll(cp => cp.objID).ToArray(),
            position = parts.ConvertAll(cp => cp.transform.localPosition).ToArray(),
            rotation = parts.ConvertAll(cp => cp.transform.localRotation).ToArray(),
            groupNum = parts.ConvertAll(cp => cp.groupNum).ToArray()
        };
    }

    /// <summary>
    /// Checks a design: known parts allowed for the build type and the kind of ship, a helm, and
    /// every part joined to the first. The kind is an airship with balloons, else a water craft
    /// with buoyancy, else a landship. connected marks the parts joined to the first.
    /// </summary>
    private static string Check(SaveData3 save, BuildType type, out bool airship, out bool landship, out bool waterCraft, bool[] connected)
    {
        airship = landship = waterCraft = false;
        if (save.objID.Length == 0)
        {
            return "no parts";
        }
        cubeProps[] props = new cubeProps[save.objID.Length];
        float buoyancy = 0;
        bool helm = false;
        for (int i = 0; i < props.Length; i++)
        {
            if (save.objID[i] < 0 || save.objID[i] >= buildPrefabs.bpf.prefabs.Length)
            {
                return "unknown part " + save.objID[i];
            }
            props[i] = buildPrefabs.bpf.prefabs[save.objID[i]].GetComponent<cubeProps>();
            airship |= props[i].isBalloon;
            buoyancy += props[i].buoyancy;
            helm |= props[i].controlStation;
        }
        waterCraft = !airship && buoyancy > 0;
        landship = !airship && !waterCraft;

        Queue<int> open = new Queue<int>();
        connected[0] = true;
        open.Enqueue(0);
        while (open.Count > 0)
        {
            foreach (int n in Neighbors(save, open.Dequeue()))
            {
                if (!connected[n])
                {
                    connected[n] = true;
                    open.Enqueue(n);
                }
            }
        }

        string failure = helm ? null : "no helm";
        for (int i = 0; i < props.Length; i++)
        {
            cubeProps cp = props[i];
            if (type == BuildType.ship ? cp.fortsOnly : !cp.allowedOnForts)
            {
                failure = cp.cubeName + " is not allowed on a " + type;
            }
            else if (cp.allowed != null && !(airship ? cp.allowed.airship : waterCraft ? cp.allowed.waterCraft : cp.allowed.landship))
            {
                failure = cp.cubeName + " is not allowed on this kind of ship";
            }
            else if (!connected[i])
            {
                failure = cp.cubeName + " is not connected";
            }
        }
        return failure;
    }

    /// <summary>
    /// Garage: checks the standing ship, marks the parts that fail and shows the parts that
    /// pass a few at a time, then reports the result.
    /// </summary>
    public static IEnumerator HangarVerification(garage g, Action<bool> verified, string shipName)
    {
        List<cubeProps> parts = new List<cubeProps>();
        foreach (cubeProps cp in g.partsThatExist)
        {
            parts.Add(cp);
        }
        SaveData3 save = GarageToRawSave();
        bool[] connected = new bool[parts.Count];
        string failure = Check(save, BuildType.ship, out _, out _, out _, connected);
        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].failedVerification = !connected[i];
            parts[i].gameObject.SetActive(connected[i]);
            if (i % 10 == 9)
            {
                yield return null;
            }
        }
        if (failure != null)
        {
            Debug.Log(shipName + " failed verification: " + failure);
        }
        verified?.Invoke(failure == null);
    }

    /// <summary>
    /// Server: checks a design a player sent, also against the map's rules for water craft and
    /// landships, and hands a good one to the response.
    /// </summary>
    public static IEnumerator IndependentVerification(SaveData3 ship, lobbyPlayerManager lpm, bool allowWaterCraft, bool allowLandships, BuildType type, VerificationResponse response)
    {
        yield return null;
        string failure = Check(ship, type, out bool airship, out bool landship, out bool waterCraft, new bool[ship.objID.Length]);
        if (failure == null && (waterCraft && !allowWaterCraft || landship && !allowLandships))
        {
            failure = "this map does not allow this kind of ship";
        }
        if (failure != null)
        {
            Debug.Log(lpm.steamID + " sent a ship that failed verification: " + failure);
            yield break;
        }
        response(lpm, ship, type, airship, landship, waterCraft);
    }

    private static void AcceptShip(lobbyPlayerManager lpm, SaveData3 ship, BuildType type, bool airship, bool landship, bool waterCraft)
    {
        if (type == BuildType.ship)
        {
            lpm.playerShip = ship;
            lpm.airship = airship;
            lpm.landship = landship;
            lpm.waterCraft = waterCraft;
        }
        else
        {
            lpm.fortSave = ship;
            lpm.airfort = airship;
            lpm.landfort = landship;
            lpm.waterfort = waterCraft;
        }
    }

    /// <summary>
    /// Hands a ship whose pilot is gone to the nearest living player of its team.
    /// </summary>
    public static void FindNewAirshipOwner(shipManager s)
    {
        playerHP owner = null;
        float best = float.MaxValue;
        foreach (playerHP p in GMData.GMDataScript.teamData[s.team].livingPlayers)
        {
            float d = p ? (p.transform.position - s.transform.position).sqrMagnitude : float.MaxValue;
            if (d < best)
            {
                owner = p;
                best = d;
            }
        }
        if (owner)
        {
            owner.pc.cmds.SetShipPilot(s.gameObject);
        }
    }

    /// <summary>
    /// The build cost of the ship's living parts, per acquirable cargo slot, when refunded, less the
    /// deductions its cost was charged with.
    /// </summary>
    public static int[] DismantleShip(shipManager sm, bool refund)
    {
        int[] total = new int[CargoParcel.allCargoDatas.acquireableCargoCount];
        if (refund)
        {
            foreach (shipPart sp in sm.sProps.parts)
            {
                if (sp.alive && !sp.standalone)
                {
                    sp.buildGO.GetComponent<cubeProps>().partCost.AddToTotal(total, 1);
                }
            }
            for (int i = 0; i < total.Length; i++)
                total[i] = Mathf.Max(0, total[i] - buildPrefabs.bpf.GetCostDeduction(CargoItemExtensions.TransformIndexToCargo(i)));
        }
        return total;
    }

    /// <summary>
    /// The resources in the parcels on the ship's cargo pads, per acquirable cargo slot, and the
    /// influence they give.
    /// </summary>
    public static int[] CollectCargo(shipManager sm, out int bonusInfluence)
    {
        int[] cargo = new int[CargoParcel.allCargoDatas.acquireableCargoCount];
        bonusInfluence = 0;
        foreach (CargoPad cp in sm.sProps.cargoPads)
        {
            for (int i = 0; i < cp.GetCapacity(); i++)
            {
                if (cp.SlotOccupied(i))
                {
                    CargoParcel parcel = cp.GetCargoInSlot(i);
                    int amount = buildPrefabs.bpf.UnboxParcel((CargoParcel.CargoItem)parcel.cargoType, out int item);
                    cargo[CargoItemExtensions.CargoToIndex((CargoParcel.CargoItem)item)] += amount;
                    bonusInfluence += CargoParcel.allCargoDatas.cargoDatas[(int)parcel.cargoType].bonusInfluence;
                }
            }
        }
        return cargo;
    }

    /// <summary>
    /// Parts brought home intact advance the research they unlock by reverse engineering.
    /// </summary>
    public static void AwardResearchShortcuts(shipPart[] parts)
    {
        foreach (shipPart sp in parts)
        {
            if (sp && sp.alive && sp.reverseEngineeringChallenge != QuestManager.Challenge.none)
            {
                QuestManager.qm.AdvanceChallenge(sp.reverseEngineeringChallenge, 1);
            }
        }
    }
}
