using UnityEngine;

/// <summary>
/// An expedition map: a cell map like FFA's, with the places captains' ships and forts may
/// spawn, grouped into regions for (re)deployment.
/// </summary>
public class ExpeditionMapData : FFAMapData
{
    /// <summary>A spawn place in a cell; user is the captain spawning there, if any.</summary>
    [System.Serializable]
    public class ShipSpawnLocation
    {
        public Vector2Int cell;
        public Vector3 subLocation;
        public bool safeForAir = true;
        public bool safeForLand;
        public bool safeForBoats;
        [System.NonSerialized] public commands user;

        /// <summary>Position on the whole map, cells counted from the map's corner.</summary>
        public Vector3 GetGlobalPosition()
        {
            return new Vector3(cell.x * 1024f, 0f, cell.y * 1024f) + subLocation;
        }
    }

    [System.Serializable]
    public class SpawnRegion
    {
        public string regionName;
        public string regionDescription;
        public ShipSpawnLocation[] redployLocations;

        /// <summary>
        /// True when some free location of the region takes the team's vessel, with no hostile
        /// ship near it, outside the installation's cell and without an active synthesizer.
        /// </summary>
        public bool SafeToSpawn(bool airship, bool landship, bool watercraft, int team)
        {
            foreach (ShipSpawnLocation l in redployLocations)
            {
                CellData cd = CellManager.cellManager.GetCellData(l.cell);
                if (l.user || cd.IsShipNearby(team) || (cd.synthesizer && cd.synthesizer.active))
                    continue;
                if (GMData.GMDataScript.installationCell && GMData.GMDataScript.installationCell.location == l.cell)
                    continue;
                if ((airship && l.safeForAir) || ((landship || airship) && l.safeForLand) || ((watercraft || airship) && l.safeForBoats))
                    return true;
            }
            return false;
        }
    }

    public float metersAcross = 10240f;
    public bool allowEdgeExtraction;
    public ShipSpawnLocation[] fortSpawnLocations;
    public SpawnRegion[] regionalSpawnLocations;
}
