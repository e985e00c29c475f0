/*
 * Keeps a grid of map cells around a floating origin. The player stays near world zero: once they
 * drift past a cell's edge, RelocateCenterCell advances currentCell, shifts every registered
 * CellTransform back by whole cells, and raises the swap and shift events. Awake builds the grid
 * once from the island prefabs listed in cellsOnMap and cellAddresses and fills every other slot
 * with empty cells. Recentring happens only after SetPlayer supplies the tracked transform. Ships,
 * players, cargo and deployables are registered into the cell they occupy, and coordinates outside
 * the grid get temporary cells in offMapCells that are destroyed once CanBeCleanedUp allows. The
 * remaining methods pick spawn cells or locations and spawn installation or defender ships in
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Contracts;
using UnityStandardAssets.Water;

public class CellManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; any later instance destroys its own GameObject instead.
    /// </summary>
    public static CellManager cellManager;
    public Vector2Int currentCell;
    public float cellSize;
    /// <summary>
    /// Cached in Awake from cellSize; it is the cell boundary used by GetCurrentCellOffset.
    /// </summary>
    float halfCellSize;
    float maxDrift;
    Transform player;

    /// <summary>
    /// Transforms moved by whole cells on every recentre; entries come from
    /// AddToEmptyCellTransformSlot.
    /// </summary>
    List<CellTransform> cellTransforms = new List<CellTransform>();
    /// <summary>
    /// Transforms snapped to the player's x and z every frame by CenterTransformsOnPlayer.
    /// </summary>
    public List<CellTransform> centerOnPlayerTransforms = new List<CellTransform>();

    /// <summary>
    /// Temporary cells for coordinates that fail CellOnMap, created on demand and keyed by
    /// coordinate.
    /// </summary>
    public Dictionary<Vector2Int, CellData> offMapCells = new Dictionary<Vector2Int, CellData>();

    [SerializeField]
    public CellData[,] cellPropsGrid;
    public int mapSize = 60;

    public Texture2D emptyDepthTex;

    public CellData.ShipSpawn[] universalAirshipSpawns;
    public CellData.SpawnSet[] airshipSpawnsByDifficulty;
    public CellData.SpawnSet[] airshipSpawnsByRescueDifficulty;
    public CellData.SpawnSet cargoShipSpawns;
    public CellData.SpawnSet outpostSpawns;

    public CellData[] cellsOnMap;
    /// <summary>
    /// Resource path for the cellsOnMap entry at the same index, so this array must be at least as
    /// long as cellsOnMap.
    /// </summary>
    public string[] cellAddresses;

    public WaterBase water;
    public GameObject mapMarkerPrefab;
    public GameObject jetStreamMarkerPrefab;
    public Sprite undiscoveredIslandSprite;
    public GameObject influenceMapDisplayPrefab;

    public delegate void CellShift(Vector3 shift);
    /// <summary>
    /// Invoked by RelocateCenterCell with the world offset applied to all cell transforms.
    /// </summary>
    public CellShift CellShiftEventHandler;
    public delegate void CellSwap(Vector2Int newCell);
    /// <summary>
    /// Invoked by RelocateCenterCell with the new centre cell, before CellShiftEventHandler.
    /// </summary>
    public CellSwap CellSwapEventHandler;

    public Contract[] globalContracts;

    /// <summary>
    /// When set, the next Update drops destroyed entries from cellTransforms.
    /// </summary>
    bool cleanUpCellTransforms;

    /// <summary>
    /// Shader property name written with the water time on each recentre.
    /// </summary>
    string phase = "_Phase";
    string slip = "_Slip";

    playercontrol pc;

    void Awake ()
    {

        if (cellManager == null)
        {
            cellManager = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
        // Allocated before any island is placed, so the slot assignments below have a target.
        cellPropsGrid = new CellData[mapSize, mapSize];
        halfCellSize = cellSize / 2f;
        // Provide a max offset, just to give some slack
        // If we just centered transforms on cells the instant the player stepped over the threshhold
        // some spawned transforms (like clouds or jets) can end up jarringly resetting their positions
        // depending on his velocity.
        maxDrift = halfCellSize * 1.1f;

        // With no islands configured, the grid stays all null and no empty cells or influence
        // displays are created.
        if (cellsOnMap != null && cellsOnMap.Length > 0)
        {
            CellData newIsland;
            Vector2Int coords = Vector2Int.zero;
            int cellCount = 0;
            coords = Vector2Int.zero;
            GameObject objToSpawn;
            int dist;
            Vector2Int relCell;
            for (cellCount = 0; cellCount < cellsOnMap.Length; cellCount++)
            {
                // The prefab's own location decides which grid slot it fills, so two prefabs with
                // the same location would overwrite each other.
                newIsland = ((GameObject)Resources.Load(cellAddresses[cellCount])).GetComponent<CellData>();
                coords = newIsland.location;
                // Placed at its absolute cell coordinate times cellSize; with cellSize 1000, cell
                // (3,7) lands at (3000, 0, 7000).
                cellPropsGrid[coords.x, coords.y] = Instantiate(newIsland.gameObject, new Vector3(coords.x * cellSize, 0f, coords.y * cellSize), Quaternion.identity).GetComponent<CellData>();
                cellPropsGrid[coords.x, coords.y].location = coords;
                relCell = cellPropsGrid[coords.x, coords.y].location - currentCell;
                // Chebyshev distance from the centre cell: with currentCell (5,5) and an island at
                // (7,4), relCell is (2,-1) and dist is 2.
                dist = Mathf.Max(Mathf.Abs(relCell.x), Mathf.Abs(relCell.y));
                cellPropsGrid[coords.x, coords.y].ConfigureForQuality(dist);
                // Replaces the asset reference with the scene instance and records its position,
                // which later indexes QuestManager's mapsToExplore.
                cellsOnMap[cellCount] = cellPropsGrid[coords.x, coords.y];
                cellsOnMap[cellCount].index = cellCount;
                if (newIsland.discoverable)
                {
                    GameObject mmObj;
                    // Check if island already has a map marker
                    if (cellsOnMap[cellCount].mapMarker)
                    {
                        mmObj = cellsOnMap[cellCount].mapMarker.gameObject;
                        // The reused marker is moved to the scene root, so it no longer follows
                        // the island's transform.
                        mmObj.transform.parent = null;
                    }
                    else
                    {
                        mmObj = Instantiate(mapMarkerPrefab, cellsOnMap[cellCount].transform.position, mapMarkerPrefab.transform.rotation) as GameObject;
                    }
                    SpriteRenderer newMarker = mmObj.GetComponent<SpriteRenderer>();
                    cellsOnMap[cellCount].mapMarker = newMarker;
                    // Without a QuestManager, the marker keeps the prefab's sprite. mapsToExplore
                    // is read at cellCount, so its order must match cellsOnMap.
                    if (QuestManager.qm)
                    {
                        if (QuestManager.qm.explorationProgress.mapsToExplore[cellCount].mapDiscovered)
                        {
                            newMarker.sprite = cellsOnMap[cellCount].mapMarkerSprite;
                            newMarker.GetComponent<Note>().note = newIsland.cellName;
                            newMarker.GetComponent<Transform>().localScale = Vector3.one * newIsland.mapMarkerScale;
                        }
                        else
                        {
                            newMarker.sprite = undiscoveredIslandSprite;
                        }
                    }
                }
                newIsland = null;
            }

            // A single GameObject that hosts the CellData of every empty slot.
            objToSpawn = new GameObject();
            objToSpawn.AddComponent<CellTransform>();
            objToSpawn.name = "Empty Cell";


            for (int i = 0; i < cellPropsGrid.GetLength(0); i++)
            {
                for (int j = 0; j < cellPropsGrid.GetLength(1); j++)
                {
                    if (!cellPropsGrid[i, j])
                    {
                        // Each empty slot gets its own CellData component, but all of them sit on
                        // the same Empty Cell object and therefore share one transform at the
                        // world origin.
                        cellPropsGrid[i, j] = objToSpawn.AddComponent<CellData>();
                        coords.x = i;
                        coords.y = j;
                        cellPropsGrid[i, j].location = coords;
                        cellPropsGrid[i, j].SetCellAsEmpty();
                    }
                }
            }
            // Runs only after the first pass has left no slot null. Each cell gets its own
            // influence display, placed at the cell's transform position, which is the shared
            // Empty Cell position for empty slots.
            for (int i = 0; i < cellPropsGrid.GetLength(0); i++)
            {
                for (int j = 0; j < cellPropsGrid.GetLength(1); j++)
                {
                    cellPropsGrid[i, j].InitializeCellFeatures();
                    cellPropsGrid[i, j].influenceMapDisplay = Instantiate(influenceMapDisplayPrefab).GetComponent<InfluenceMapDisplay>();
                    cellPropsGrid[i, j].influenceMapDisplay.transform.position = cellPropsGrid[i, j].transform.position;
                    cellPropsGrid[i, j].influenceMapDisplay.cd = cellPropsGrid[i, j];
                }
            }
        }
       

        if (commands.cmds != null)
        {
            // Switches the command object into cell mode when one exists at this point.
            commands.cmds.cellMode = true;
        }

    }

    // Use this for initialization
    void Start()
    {
        // Replaces any inspector-assigned water with the one held by GMData and subscribes its
        // CellShift to swap events, so it receives the new centre cell on each recentre.
        water = GMData.GMDataScript.waterBase;
        CellSwapEventHandler += new CellSwap(water.CellShift);
    }

    public Vector3 GetPointInEmptyCell()
    {
        // Stays zero when no cell qualifies, so callers cannot tell "none" apart from a point at
        // the origin.
        Vector3 outForce = Vector3.zero;

        List<Vector2Int> emptyCells = new List<Vector2Int>();
        int count = 0;
        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                // Keeps the cells with no airship nearby. It returns a random point within one of
                // them relative to the current centre, or zero if none qualify.
                if (cellPropsGrid[i, j].GetNearbyAirships() <= 0)
                {
                    emptyCells.Add(cellPropsGrid[i, j].location);
                    count++;
                }
            }
        }
        if (count > 0)
        {
            Vector2Int toCell = emptyCells[Random.Range(0, count)];
            // The result is relative to the centre because the world is recentred. With
            // currentCell (5,5), chosen cell (7,4) and cellSize 1000, this gives (2000±500, 0,
            // -1000±500).
            toCell -= currentCell;
            outForce = new Vector3(toCell.x * cellSize + Random.Range(-(cellSize / 2), cellSize / 2), 0, toCell.y * cellSize + Random.Range(-(cellSize / 2), cellSize / 2));
        }
        return outForce;
    }

    public void AddToEmptyCellTransformSlot(CellTransform ct)
    {
        cellTransforms.Add(ct);
    }

    public void RemoveCellTransform(CellTransform ct)
    {
        cellTransforms.Remove(ct);
    }

    public CFDeliveryPoint GetRandomNearbyDeliveryPoint(int r)
    {
        return null;
    }

    public Fortress GetRandomFortress(int r)
    {
        // Only fortresses that have at least one delivery point are eligible.
        List<Fortress> shortListOfForts = new List<Fortress>();
        int totalFortress = 0;
        foreach(CellData cell in cellsOnMap)
        {
            if(cell.fortress && cell.fortress.deliveryPoints.Length > 0)
            {
                shortListOfForts.Add(cell.fortress);
                totalFortress++;
            }
        }
        // Requires at least one eligible fortress; otherwise the modulo divides by zero. With r =
        // -7 and three forts, 7 % 3 = 1 selects the second.
        return shortListOfForts[Mathf.Abs(r) % totalFortress];
    }

    public Vector2Int GetRandomCell(System.Random r)
    {
        // Uses the caller's System.Random, so a generator built with the same seed picks the same
        // cells. Every cellsOnMap entry is eligible, discoverable or not.
        int i = r.Next(cellsOnMap.Length);
        return cellsOnMap[i].location;
    }

    public Vector2Int GetRandomCell(System.Random r, Vector2Int[] possibilities)
    {
        int i = r.Next(possibilities.Length);
        return possibilities[i];
    }

    public List<ExpeditionMapData.ShipSpawnLocation> GetFortSpawnLocations(int maximumNearbyShips, bool airfort, bool landfort, bool waterfort, bool airship, bool watercraft, bool landship)
    {
        List<ExpeditionMapData.ShipSpawnLocation> possibles = new List<ExpeditionMapData.ShipSpawnLocation>();
        // When the player has an installation, locations near it are excluded below.
        bool ownsInstallation = !GMData.GMDataScript.NoActiveInstallation();
        foreach (ExpeditionMapData.ShipSpawnLocation sl in GMData.GMDataScript.md.fortSpawnLocations)
        {
            if (sl.user)
                continue;
            if (ownsInstallation)
            {
                // Euclidean distance in cells: an offset of (1,1) gives 1.41 and is skipped, while
                // (2,0) gives exactly 2 and is kept.
                if ((GMData.GMDataScript.installationCell.location - sl.cell).magnitude < 2)
                    continue;
            }

            // Fort filter: an air fort accepts air-safe or boat-safe spots, a land fort needs
            // land-safe spots, and a water fort needs boat-safe spots.
            if (
                    (airfort && (sl.safeForAir || sl.safeForBoats)) ||
                    (landfort && sl.safeForLand) ||
                    (waterfort && sl.safeForBoats)
                )
            {
                // Ship filter: an airship accepts any of the three safety flags, a landship needs
                // land-safe and watercraft needs boat-safe.
                if (
                    (airship && sl.safeForAir) ||
                    ((landship || airship) && sl.safeForLand) ||
                    ((watercraft || airship) && sl.safeForBoats)
                )
                {
                    // Strictly fewer nearby airships than the limit, unlike the inclusive limit in
                    // GetSiegeFortSpawnCells.
                    if (GetCellData(sl.cell).GetNearbyAirships() < maximumNearbyShips)
                    {
                        possibles.Add(sl);
                    }
                }
            }
        }
        return possibles;
    }

    public List<CellData> GetSiegeFortSpawnCells(int maximumNearbyShips, lobbyPlayerManager lpm, bool playerHasShip)
    {
        List<CellData> possibles = new List<CellData>();
        foreach (CellData cd in cellsOnMap)
        {
            // Inclusive limit, and it counts ships inside the cell rather than nearby airships.
            if(cd.shipsInCellCount <= maximumNearbyShips)
            {
                if (cd.expeditionSieges.Length > 0 && GMData.GMDataScript.installationCell != cd)
                {
                    if(playerHasShip)
                    {
                        // Only the first siege entry is checked. An airship always passes,
                        // whatever that siege allows.
                        CellData.ExpeditionSiege siege = cd.expeditionSieges[0];
                        if((siege.allowLandships && lpm.landship) || (siege.allowWatercraft && lpm.waterCraft) || lpm.airship)
                        {
                            possibles.Add(cd);
                        }
                    } 
                    else
                    {
                        possibles.Add(cd);
                    }
                }
            }            
        }
        return possibles;
    }

    public CellData GetSynthesizerSpawnCell()
    {
        List<CellData> possibles = new List<CellData>();
        int count = 0;
        foreach (CellData cd in cellsOnMap)
        {
            // Picks with UnityEngine.Random, so the result is not reproducible from a seed.
            // Returns null when no synthesizer cell is free of nearby airships.
            if (cd.GetNearbyAirships() <= 0 && cd.synthesizer)
            {
                possibles.Add(cd);
                count++;
            }
        }
        if (count > 0)
        {
            return possibles[Random.Range(0, count)];
        }
        return null;
    }

    public CellData GetInstallationSpawnCell()
    {
        List<CellData> possibles = new List<CellData>();
        int count = 0;
        foreach (CellData cd in cellsOnMap)
        {
            // Same selection as GetSynthesizerSpawnCell, but filtered on hasInstallation.
            if (cd.GetNearbyAirships() <= 0 && cd.hasInstallation)
            {
                possibles.Add(cd);
                count++;
            }
        }
        if (count > 0)
        {
            return possibles[Random.Range(0, count)];
        }
        return null;
    }

    public Vector2Int[] GetRandomUniqueCellSet(System.Random r, int count)
    {
        // Draws without replacement from discoverable cells only. count must not exceed the number
        // of discoverable cells, or the calls to r.Next run out of candidates and throw.
        Vector2Int[] results = new Vector2Int[count];
        List<int> valid = new List<int>();
        int validCount = 0;
        for (int i = 0; i < cellsOnMap.Length; i++)
        {
            if (cellsOnMap[i].discoverable)
            {
                valid.Add(i);
                validCount++;
            }
        }
        int j;
        for (int i = 0; i < count; i++)
        {
            // The range shrinks by one each round as a picked index is removed. Example: valid
            // [0,2,5], Next(3)=1 takes cell 2 and leaves [0,5], then Next(2) picks from those two.
            j = r.Next(validCount - i);
            results[i] = cellsOnMap[valid[j]].location;
            valid.RemoveAt(j);
        }
        return results;
    }

    public Vector2Int[] GetRandomUniqueCellSet(System.Random r, int count, Vector2Int[] possibilities)
    {
        // Same unique draw over the given array; count must not exceed possibilities.Length.
        Vector2Int[] results = new Vector2Int[count];
        List<int> valid = new List<int>();
        int validCount = 0;
        for (int i = 0; i < possibilities.Length; i++)
        {
            valid.Add(i);
            validCount++;
        }
        int j;
        for (int i = 0; i < count; i++)
        {
            j = r.Next(validCount - i);
            results[i] = possibilities[valid[j]];
            valid.RemoveAt(j);
        }
        return results;
    }

    public CellData GetCellData(int x, int y)
    {
        // No bounds or off-map check; an index outside the grid throws.
        return cellPropsGrid[x, y];
    }

    public CellData GetCellData(ushort x, ushort y)
    {
        return cellPropsGrid[x, y];
    }

    public CellData GetCellData(Vector2Int v)
    {
        // On-grid coordinates read the grid. Off-grid ones only look up an existing temp cell and
        // return null if none exists; this never creates one.
        if (CellOnMap(v))
            return cellPropsGrid[v.x, v.y];
        else
        {
            if (offMapCells.TryGetValue(v, out CellData cd))
                return cd;
            return null;
        }
    }

    /// <summary>
    /// Like GetCellData but ensures the returned CellData is actually in that location by returning null if it is not.
    /// </summary>
    public CellData GetCellDataSafe(Vector2Int v)
    {
        if (CellOnMap(v))
            return cellPropsGrid[v.x, v.y];
        else
        {
            if (offMapCells.TryGetValue(v, out CellData cd))
                return cd;
            return null;
        }
    }

    /// <summary>
    /// Like GetCellData but ensures the returned CellData is actually in that location by returning null if it is not.
    /// </summary>
    public CellData GetCellDataSafe(int x, int y)
    {
        if (CellOnMap(x, y))
            return cellPropsGrid[x, y];
        else
        {
            if (offMapCells.TryGetValue(new Vector2Int(x, y), out CellData cd))
                return cd;
            return null;
        }
    }

    /// <summary>
    /// Sets up the CellManager to track this transform.
    /// </summary>
    public void SetPlayer(Transform p)
    {
        player = p;
        // pc must be set before RelocateCenterCell, which reads its active platform and health
        // module.
        pc = p.GetComponent<cameraControl>().pc;
        RelocateCenterCell();            // This line figures out what cells are appropriate for quality settings
        playercontrol.localPC.cmds.CellSwap(currentCell);   // This line makes sure that they're registered by the server
    }


    public void RegisterCargoToCell(CargoParcel parcel, Vector2Int oldCell, Vector2Int newCell)
    {
        // For a source off the grid, only an existing temp cell is updated. It is destroyed right
        // away if that leaves it with nothing to track.
        if (CellOnMap(oldCell))
            cellPropsGrid[oldCell.x, oldCell.y].RemoveParcel(parcel);
        else
        {
            CellData tempCell = GetTempCell(oldCell);
            if (tempCell)
            {
                tempCell.RemoveParcel(parcel);
                TryDestroyingTempCell(tempCell);
            }
        }

        // An off-grid destination gets a temp cell created on demand, so the parcel stays tracked
        // outside the grid.
        if (CellOnMap(newCell))
            cellPropsGrid[newCell.x, newCell.y].AddParcel(parcel);
        else
            CreateOrGetTempCell(newCell).AddParcel(parcel);
    }

    public void RegisterShipInCell(shipManager sm, Vector2Int oldCell, Vector2Int newCell)
    {
        // Same old-cell and new-cell handling as RegisterCargoToCell, applied to ship exit and
        // entry.
        if (CellOnMap(oldCell))
            cellPropsGrid[oldCell.x, oldCell.y].ShipExit(sm);
        else
        {
            CellData tempCell = GetTempCell(oldCell);
            if (tempCell)
            {
                tempCell.ShipExit(sm);
                TryDestroyingTempCell(tempCell);
            }
        }

        if (CellOnMap(newCell))
            cellPropsGrid[newCell.x, newCell.y].ShipEnter(sm);
        else
            CreateOrGetTempCell(newCell).ShipEnter(sm);
    }

    public void RegisterShipNearbyCell(shipManager sm, Vector2Int newCell)
    {
        // Nearby registrations off the grid also create temp cells on demand.
        if (CellOnMap(newCell))
            cellPropsGrid[newCell.x, newCell.y].AddNearbyAirship(sm);
        else
            CreateOrGetTempCell(newCell).AddNearbyAirship(sm);
    }

    public void UnregisterShipNearbyCell(shipManager sm, Vector2Int oldCell)
    {
        // Temp cells are not destroyed here; the flag makes the next Update sweep every temp cell
        // instead.
        tempCellsMayNeedCleaning = true;
        if (CellOnMap(oldCell))
            cellPropsGrid[oldCell.x, oldCell.y].RemoveNearbyAirship(sm);
        else
        {
            CellData tempCell = GetTempCell(oldCell);
            if (tempCell)
            {
                tempCell.RemoveNearbyAirship(sm);
            }
        }
    }

    public void RegisterPlayerNearbyCell(playercontrol pc, Vector2Int newCell)
    {
        if (CellOnMap(newCell))
            cellPropsGrid[newCell.x, newCell.y].AddNearbyPlayer(pc);
        else
            CreateOrGetTempCell(newCell).AddNearbyPlayer(pc);
    }

    public void UnregisterPlayerNearbyCell(playercontrol pc, Vector2Int oldCell)
    {
        tempCellsMayNeedCleaning = true;
        if (CellOnMap(oldCell))
            cellPropsGrid[oldCell.x, oldCell.y].RemoveNearbyPlayer(pc);
        else
        {
            CellData tempCell = GetTempCell(oldCell);
            if (tempCell)
            {
                tempCell.RemoveNearbyPlayer(pc);
            }
        }
    }

    public void RegisterDeployable(DeployableTarget dp, Vector2Int newCell)
    {
        if (CellOnMap(newCell))
            cellPropsGrid[newCell.x, newCell.y].AddDeployable(dp);
        else
            CreateOrGetTempCell(newCell).AddDeployable(dp);
    }

    public void UnregisterDeployable(DeployableTarget dp, Vector2Int oldCell)
    {
        tempCellsMayNeedCleaning = true;
        if (CellOnMap(oldCell))
            cellPropsGrid[oldCell.x, oldCell.y].RemoveDeployable(dp);
        else
        {
            CellData tempCell = GetTempCell(oldCell);
            if (tempCell)
            {
                tempCell.RemoveDeployable(dp);
            }
        }
    }

    /// <summary>
    /// Used so off screen cells are properly tracked
    /// </summary>
    private CellData CreateOrGetTempCell(Vector2Int location)
    {
        // Reuses the existing temp cell, so each off-grid coordinate has at most one.
        if (offMapCells.TryGetValue(location, out CellData cell))
            return cell;

        GameObject objToSpawn = new GameObject();
        objToSpawn.AddComponent<CellTransform>();
        cell = objToSpawn.AddComponent<CellData>();
        cell.location = location;
        // Marked as temporary and empty so it carries no island content and can later pass
        // CanBeCleanedUp.
        cell.tempCell = true;
        cell.emptyCell = true;
        offMapCells.Add(location, cell);
        return cell;
    }

    private CellData GetTempCell(Vector2Int location)
    {
        if(offMapCells.TryGetValue(location, out CellData cell))
        {
            return cell;
        }
        return null;
    }

    public void TryDestroyingTempCell(CellData cd)
    {
        // Destroys the whole GameObject, including the CellTransform added when the temp cell was
        // created.
        if(cd.CanBeCleanedUp())
        {
            offMapCells.Remove(cd.location);
            Destroy(cd.gameObject);
        }
    }

    bool tempCellsMayNeedCleaning = false;
    private void CleanUpEmptyTempCells()
    {
        // Iterates a copy because TryDestroyingTempCell removes entries from offMapCells, which
        // would break enumeration of the live collection.
        foreach(CellData cd in new List<CellData>(offMapCells.Values))
        {
            TryDestroyingTempCell(cd);
        }
    }

    public IEnumerator DestroyCargoBatch(List<int> parcels)
    {
        // Starts one physics step after the call.
        yield return new WaitForFixedUpdate();
        // One buffer of 16 ids, refilled for each RPC.
        int[] batch = new int[16];
        int count = 0;
        foreach (int p in parcels)
        {
            CargoParcel parcel = CargoParcel.GetParcel(p);
            if (parcel)
            {
                // Only parcels that still resolve are destroyed and sent; ids with no parcel are
                // skipped.
                Destroy(parcel.gameObject);
                batch[count] = p;
                ++count;
                if (count == 16)
                {
                    count = 0;
                    commands.cmds.CallRpcBatchDestroyParcels(batch);
                    // Waits a quarter second after each full batch before filling the next.
                    yield return new WaitForSeconds(0.25f);
                }
            }            
        }
        if (count != 0)
        {
            // Pads a partial batch with -1. With 20 parcels found, one full batch of 16 is sent,
            // then 4 ids followed by 12 entries of -1.
            while (count < 16)
            {
                batch[count] = -1;
                ++count;
            }
            commands.cmds.CallRpcBatchDestroyParcels(batch);
        }
    }

    public void UnregisterCargoToCell(CargoParcel parcel, Vector2Int newCell)
    {
        // Off-grid cells are ignored here, so a parcel registered to a temp cell is not removed
        // from it by this call.
        if (CellOnMap(newCell))
            cellPropsGrid[newCell.x, newCell.y].RemoveParcel(parcel);
    }

    public void RelocateCenterCell()
    {
        // Transform syncing to physics is suspended while many objects move, and restored at the
        // end of this method.
        Physics.autoSyncTransforms = false;
        Vector2Int c = currentCell;
        currentCell += GetCurrentCellOffset(player.position);
        // Offset is old minus new: crossing into the next cell on +x moves currentCell.x from 5 to
        // 6, so co.x is -1 and everything shifts by -cellSize on x.
        Vector2Int co = c - currentCell;
        Vector3 newMapOffset = Vector3.zero;
        newMapOffset.x += co.x * cellSize;
        newMapOffset.z += co.y * cellSize;

        Vector2Int relCell;
        CellData tempCell;
        HashSet<Vector2Int> colorChecked = new HashSet<Vector2Int>();
        // A 12 by 12 window from -6 to +5 around both the old and new centre. The HashSet
        // configures overlapping cells once, and only cells with a LayerCake are touched.
        for (int i=-6;i< 6; i++)
        { 
            for (int j = -6; j < 6; j++)
            {
                relCell = c + new Vector2Int(i, j);
                if (colorChecked.Add(relCell))
                {
                    if (CellOnMap(relCell) &&
                        (tempCell = cellPropsGrid[relCell.x, relCell.y]).lc)
                    {
                        Vector2Int dif = tempCell.location - currentCell;
                        // Uses Euclidean float distance here, whereas Awake uses the integer
                        // Chebyshev distance.
                        tempCell.ConfigureForQuality(dif.magnitude);
                    }
                }
                relCell = currentCell + new Vector2Int(i, j);
                if (colorChecked.Add(relCell))
                {
                    if (CellOnMap(relCell) &&
                        (tempCell = cellPropsGrid[relCell.x, relCell.y]).lc)
                    {
                        Vector2Int dif = tempCell.location - currentCell;
                        tempCell.ConfigureForQuality(dif.magnitude);
                    }
                }
            }
        }

        bool movement = false;
        Vector3 oldPosition = Vector3.zero;
        // Recorded before the shift so the code can detect whether the platform itself was moved
        // by it.
        if (pc.activePlatform)
            oldPosition = pc.activePlatform.position;
        foreach (CellTransform ct in cellTransforms)
        {
            ct.t.position += newMapOffset;
        }

        // Swap listeners run before shift listeners.
        if (CellSwapEventHandler != null)
            CellSwapEventHandler(currentCell);

        if (CellShiftEventHandler != null)
            CellShiftEventHandler(newMapOffset);

        if (pc.activePlatform)
        {
            if (oldPosition != pc.activePlatform.position)
                movement = true;
        }

        // If the shift moved the platform, the player is re-seated on it; otherwise only their
        // platform-relative position is refreshed.
        if (movement)
        {
            pc.RelocateOnPlatform(true);
        }
        else
        {
            pc.GetPlatformRelativePosition();
        }

        // Only grid cells with an index of 0 or more, which Awake assigns to islands, and only
        // while the player is alive, trigger discovery handling.
        if (CellOnMap(currentCell) && cellPropsGrid[currentCell.x, currentCell.y].index > -1 && !pc.hpModule.dead)
        {
            tempCell = cellPropsGrid[currentCell.x, currentCell.y];
            if(tempCell.discoverable)
            {
                // The resource list is built from the flags before DiscoverMap is called, so it
                // shows names only for resources already discovered and "????" for the rest.
                string newItems = string.Empty;
                if (QuestManager.qm)
                {
                    QuestManager.MapToExplore mapToExplore = QuestManager.qm.explorationProgress.mapsToExplore[cellPropsGrid[currentCell.x, currentCell.y].index];
                    for (int i = 0; i < mapToExplore.resourceDiscorvered.Length; i++)
                    {
                        if (mapToExplore.resourceDiscorvered[i])
                        {
                            newItems = newItems + CargoParcel.GetResourceName(mapToExplore.resourcesToDiscover[i]) + "\n";
                        }
                        else
                        {
                            newItems = newItems + "????" + "\n";
                        }
                    }
                    // A true result switches the marker to the island's own sprite, name and
                    // scale, matching what Awake does for islands already discovered.
                    if (mapToExplore.DiscoverMap())
                    {
                        UI_HUDManager.HUDCanvas.QuestCompletePopup("Discovered Island", tempCell.cellName, newItems);
                        tempCell.mapMarker.sprite = tempCell.mapMarkerSprite;
                        tempCell.mapMarker.GetComponent<Note>().note = tempCell.cellName;
                        tempCell.mapMarker.transform.localScale = Vector3.one * tempCell.mapMarkerScale;
                    }
                    else
                    {
                        UI_HUDManager.HUDCanvas.QuestCompletePopup(tempCell.cellName, "Resources", newItems);
                    }
                    // The challenge advances by one on every qualifying entry into the cell, not
                    // only on first discovery.
                    if (tempCell.discoveryChallenge != QuestManager.Challenge.none)
                    {
                        QuestManager.qm.AdvanceChallenge(tempCell.discoveryChallenge, 1);
                    }
                }
            }
        }

        if (GMData.GMDataScript.waterMaterial)
        {
            // Pushes the current water time into the water shader's phase property after each
            // recentre.
            GMData.GMDataScript.waterMaterial.SetFloat(phase, GMData.GMDataScript.waterTime);
        }

        Physics.autoSyncTransforms = true;
    }

    /// <summary>
    /// Wraps each component into [0, m), where m defaults to about 2π; 7.0 becomes about 0.717 and
    /// -1.0 becomes about 5.283.
    /// </summary>
    Vector4 ModVector(Vector4 v, float m = 6.283185f)
    {
        for (int i = 0; i < 4; i++)
        {
            v[i] = Mathf.Repeat(v[i], m);
        }
        return v;
    }

    #region CELL TRANSLATION
    void Update()
    {

        if (player != null)
        {
            // With cellSize 1000, maxDrift is 550, so a player at x = 560 triggers a recentre.
            if (Mathf.Abs(player.transform.position.x) > maxDrift|| Mathf.Abs(player.transform.position.z) > maxDrift)
            {
                RelocateCenterCell();
            }
            // Runs after any recentre so these transforms follow the player's post-shift position.
            CenterTransformsOnPlayer();

        }
        if (cleanUpCellTransforms)
        {
            cleanUpCellTransforms = false;
            // Unity's overloaded null check also matches destroyed objects, so destroyed
            // transforms are removed.
            cellTransforms.RemoveAll(item => item == null);
        }

        if (tempCellsMayNeedCleaning)
        {
            tempCellsMayNeedCleaning = false;
            CleanUpEmptyTempCells();
        }
    }

    Vector3 playerXZ;
    private void CenterTransformsOnPlayer()
    {
        // Each transform keeps its own height and takes only the player's x and z.
        playerXZ = player.position;
        Transform t;
        foreach (CellTransform ct in centerOnPlayerTransforms)
        {
            t = ct.t;
            playerXZ.y = t.position.y;
            t.position = playerXZ;
            if (ct.matchRotaiton)
            {
                t.rotation = player.root.rotation;
            }
        }
    }

    public LayerCake GetNearestLayerCake(Vector3 v)
    {
        // Returns null when the cell is off the grid or its slot is empty.
        Vector2Int v2 = GetCellOfPosition(v);
        if (CellOnMap(v2) && cellPropsGrid[v2.x, v2.y])
            return cellPropsGrid[v2.x, v2.y].lc;
        return null;
    }

    public Vector3 WorldPositionOfCell(Vector2Int cell)
    {
        Vector2Int crelative = cell - currentCell;
        // Returns the cell's offset from currentCell scaled by 1024 on x and z; cell (7,4) with
        // centre (5,5) gives (2048, 0, -1024).
        return new Vector3(crelative.x, 0f, crelative.y) * 1024f;
    }

    public Vector2Int GetCurrentCellOffset(Vector3 v)
    {
        // Cell offset from the origin cell, which spans ±half a cell. With cellSize 1000: x = 600
        // gives ceil(0.1) = 1, x = 450 gives ceil(-0.05) = 0, and x = -1600 gives -ceil(1.1) = -2.
        int x = (v.x >= 0f ? 1 : -1) * Mathf.CeilToInt((Mathf.Abs(v.x) - halfCellSize) / cellSize);
        int y = (v.z >= 0f ? 1 : -1) * Mathf.CeilToInt((Mathf.Abs(v.z) - halfCellSize) / cellSize);
        return new Vector2Int(x, y);
    }

    public static bool CellOnMap(Vector2Int v)
    {
        // Accepts coordinates 0 through 11 on each axis; anything else is routed to offMapCells by
        // the callers above.
        return v.x < 12 && v.y < 12 && v.x > -1 && v.y > -1;
    }

    public static bool CellOnMap(int x, int y)
    {
        return x < 12 && y < 12 && x > -1 && y > -1;
    }

    public Vector2Int GetCellOfPosition(Vector3 v)
    {
        // Absolute cell index: the centre cell plus the offset of the local position.
        return currentCell + GetCurrentCellOffset(v);
    }
    #endregion
    #region DYNAMIC CELL FEATURES
    public void StartSpawningInstallation(CellData.SpawnSet shipSet, CellData cell, int difficulty)
    {
        // Runs on this behaviour, so the spawn stops if this object is destroyed or deactivated.
        StartCoroutine(SpawnInstallation(shipSet, cell, difficulty));

    }

    IEnumerator SpawnInstallation(CellData.SpawnSet shipSet, CellData cell, int difficulty)
    {
        int shipsToSpawn = shipSet.shipSpawns.Length;
        int totalBountySpawned = 0;
        int maxBounty = 0;
        float maxB = 0;
        float hpBuff = 1f;
        bool buffingHP = false;
        for (int i = 0; i < shipsToSpawn; i++)
        {
            CellData.ShipSpawn shipToSpawn = shipSet.shipSpawns[i];
            maxBounty += shipToSpawn.bounty;
        }
        maxB = maxBounty;
        // Difficulty above the set's total bounty, capped at half that total. With bounties 100,
        // 100 and 200 (total 400), difficulty 500 gives 100 and a buff of Lerp(1, 2, 100/200) =
        // 1.5; difficulty 700 gives 200 and a buff of 2.
        int extraDifficulty = Mathf.Clamp(difficulty - maxBounty, 0, maxBounty / 2);
        if (difficulty > maxBounty)
        {
            hpBuff = Mathf.Lerp(1f, 2f, extraDifficulty / (maxB / 2f));
            buffingHP = true;
        }
        int x = cell.location.x;
        int y = cell.location.y;
        // The installation location is set locally and sent to clients before any ship spawns.
        GMData.GMDataScript.SetInstallationLocation(x, y);
        commands.cmds.CallRpcSyncInstallationLocation(x, y);
        for (int i = 0; i < shipsToSpawn; i++)
        {
            CellData.ShipSpawn shipToSpawn = shipSet.shipSpawns[i];
            // Installation ships join the last team index.
            GameObject shipObj = AirshipGenerator.AsyncFileToShip(AirshipGenerator.TextToSave(shipToSpawn.airship.bytes), shipSet.spawnPoints[i].position, shipSet.spawnPoints[i].rotation, commands.cmds, 7, GMData.GMDataScript.teamData.Length - 1, true);
            shipManager sm = shipObj.GetComponent<shipManager>();
            sm.GiveBounty(shipToSpawn.bounty);
            GMData.GMDataScript.AddInstallationShip(sm);
            commands.cmds.CallRpcSyncInstallationShip(shipObj);
            if (buffingHP)
            {
                sm.ServerBuffShip(1f, 0, hpBuff);
            }

            totalBountySpawned += shipToSpawn.bounty;
            // The ship that pushes the total past the difficulty is still spawned. With difficulty
            // 300 and bounties 100, 100 and 200, all three spawn and the loop ends at 400.
            if (totalBountySpawned > difficulty)
            {
                break;
            }

            // The next ship waits until this one finishes building or is destroyed, plus 0.1
            // seconds.
            yield return new WaitUntil(() => !sm || sm.IsDone());
            yield return new WaitForSeconds(0.1f);
        }
        // Integer split across caches; the cell needs at least one resource cache, or this divides
        // by zero. With a total of 400, extra of 100 and two caches, each cache gets 250.
        int resourceBounty = (totalBountySpawned + extraDifficulty) / cell.resourceCaches.Length;
        cubeProps.ResourceCost[] rsc;
        foreach (ResourceCache rc in cell.resourceCaches)
        {
            rsc = new cubeProps.ResourceCost[3];
            for (int i = 0; i < rsc.Length; i++)
            {
                rsc[i] = new cubeProps.ResourceCost();
                int j = buildPrefabs.bpf.GetRandomReward();
                rsc[i].resource = (CargoParcel.CargoItem)j;
                // Example: resourceBounty 250 and goldValue 50 give 250 * 5000 / 50 = 25000. The
                // first entry is then doubled to 50000.
                rsc[i].cost = resourceBounty * 5000 / CargoParcel.allCargoDatas.cargoDatas[j].goldValue;
            }
            rsc[0].cost *= 2;
            rc.cacheContents = new cubeProps.PartCost(rsc);
        }
    }


    public void StartSpawningDefenses(CellData.SpawnSet shipSet, CellData cell, int difficulty)
    {
        StartCoroutine(SpawnDefenses(shipSet, cell, difficulty));

    }

    IEnumerator SpawnDefenses(CellData.SpawnSet shipSet, CellData cell, int difficulty)
    {
        int shipsToSpawn = shipSet.shipSpawns.Length;
        int totalBountySpawned = 0;
        int maxBounty = 0;
        float maxB = 0;
        float hpBuff = 1f;
        bool buffingHP = false;
        int team = cell.islandOwner;
        // Unowned islands, with islandOwner -1, get defenders on the last team index.
        if (team == -1) team = GMData.GMDataScript.teamData.Length - 1;
        for (int i = 0; i < shipsToSpawn; i++)
        {
            CellData.ShipSpawn shipToSpawn = shipSet.shipSpawns[i];
            maxBounty += shipToSpawn.bounty;
        }
        maxB = maxBounty;
        int extraDifficulty = Mathf.Clamp(difficulty - maxBounty, 0, maxBounty / 2);
        if (difficulty > maxBounty)
        {
            hpBuff = Mathf.Lerp(1f, 2f, extraDifficulty / (maxB / 2f));
            buffingHP = true;
        }
        for (int i = 0; i < shipsToSpawn; i++)
        {
            CellData.ShipSpawn shipToSpawn = shipSet.shipSpawns[i];
            GameObject shipObj = AirshipGenerator.AsyncFileToShip(AirshipGenerator.TextToSave(shipToSpawn.airship.bytes), shipSet.spawnPoints[i].position, shipSet.spawnPoints[i].rotation, commands.cmds, 7, team, true);
            shipManager sm = shipObj.GetComponent<shipManager>();
            cell.AddDefender(sm);
            commands.cmds.CallRpcIslandDefenderShip(sm.gameObject, cell.location.x, cell.location.y);
            // AI defence is assigned immediately if the ship is already built, otherwise once it
            // finalizes.
            if (sm.IsDone())
            {
                AutoPilot.AIDefendCell(sm, cell.location);
            }
            else
            {
                sm.SubscribeFinalize(delegate
                {
                    AutoPilot.AIDefendCell(sm, cell.location);
                }
                );
            }
            if (buffingHP)
            {
                sm.ServerBuffShip(1f, 0, hpBuff);
            }

            totalBountySpawned += shipToSpawn.bounty;
            if (totalBountySpawned > difficulty)
            {
                break;
            }

            yield return new WaitUntil(() => !sm || sm.IsDone());
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion
}
