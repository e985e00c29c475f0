using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a built ship is made of: its parts (indexed by partNum), the registries its part scripts
/// fill on initialize, its build and cost, and its size.
/// </summary>
public class shipProps : MonoBehaviour
{
    [Serializable]
    public class BuildInstructions
    {
        public SaveData3 save;
        public bool ai;
    }

    [NonSerialized] public shipManager sm;
    [NonSerialized] public shipPart[] parts = new shipPart[0];
    [NonSerialized] public BuildInstructions buildInstructions;
    [NonSerialized] public int[] shipCost = new int[0];

    public bool installationShip;
    [NonSerialized] public bool destroyed;
    [NonSerialized] public bool defeated;
    public shipManager.ShipEvent shipDefeatedEvent;

    // Size, measured from the parts when the ship is built: berth is the longest extent,
    // size the half extents from the root.
    [NonSerialized] public float berth, width, length;
    [NonSerialized] public Vector3 size, geoCenter;

    [NonSerialized] public int rootCt;
    [NonSerialized] public Vector3 rootCenter;

    [NonSerialized] public int ballastThrust;
    [NonSerialized] public float startBuoyancy;
    [NonSerialized] public int propCount, thrustPartsCt, PropellorThrust;
    [NonSerialized] public float PropellorTorque;
    [NonSerialized] public bool canPointTurn;
    [NonSerialized] public int engineCount, autoRepairCount, weaponCount;
    [NonSerialized] public GameObject controlStation;

    public readonly List<balloon> liftParts = new List<balloon>();
    public readonly List<ballast> uThrustParts = new List<ballast>();
    public readonly List<propellor> thrustParts = new List<propellor>();
    public readonly List<engine> engines = new List<engine>();
    public readonly List<Capacitor> capacitors = new List<Capacitor>();
    public readonly List<controlStation> controlStations = new List<controlStation>();
    public readonly List<CargoPad> cargoPads = new List<CargoPad>();
    public readonly List<AutoRepair> autoRepairs = new List<AutoRepair>();
    public readonly List<Ram> rams = new List<Ram>();
    public readonly List<reconPod> reconPods = new List<reconPod>();
    public readonly List<fixedCannon> fixedCannons = new List<fixedCannon>();
    public readonly List<shipPart> portsideCannons = new List<shipPart>();
    public readonly List<shipPart> starboardCannons = new List<shipPart>();
    public readonly List<shipPart> forwardCannons = new List<shipPart>();
    public readonly List<shipPart> aftCannons = new List<shipPart>();

    public void AddEngineOnShip()
    {
        engineCount++;
    }

    public void RemoveEngineOnShip()
    {
        engineCount--;
    }

    public void AddWeaponOnShip(shipPart sp)
    {
        weaponCount++;
    }

    public void RemoveWeaponOnShip(shipPart sp)
    {
        weaponCount--;
    }

    /// <summary>
    /// A cost that is cleared is not charged to the captain (ChargeCaptainForShips).
    /// </summary>
    public void ClearShipCost()
    {
        shipCost = new int[shipCost.Length];
    }

    /// <summary>
    /// The hash packs partNum << 16 + amount (shipPart.GetDamageHash); a negative amount borrows
    /// one from the part bits, which negative gives back.
    /// </summary>
    public shipPart GetPartFromHash(int hash, bool negative)
    {
        return parts[(hash >> 16) + (negative ? 1 : 0)];
    }
}
