/*
 * Tracks everything attached to one map cell and spawns and despawns its content: ships, players,
 * parcels and deployables inside or near it, its resources, treasure, defenders and AI encounters.
 * On the server, the first player to come near spawns the cell's resources and encounters, and the
 * last one to leave despawns them. CanBeCleanedUp reads the counters kept beside the Add/Remove
 * sets, so each counter should move only when its set really changes. Clan control lives in three
 * influence slots that ApplyInfluence recomputes and InfluenceBomb spreads to the eight
 * surrounding cells. Render detail follows ConfigureForQuality, and an optional extra-props prefab
 * is loaded from Resources while the component is enabled and destroyed when it is disabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using Steamworks;
using UnityEngine.Networking;

/// <summary>
/// Runs in edit mode as well, so OnEnable and OnDisable load and unload the extra props in the
/// editor too; UnloadExtraProps uses DestroyImmediate there because the application is not playing.
/// </summary>
[ExecuteInEditMode]
public class CellData : MonoBehaviour
{
    /// <summary>
    /// Filled at runtime rather than serialized; InitializeCellFeatures calls InitializeFeature on
    /// each entry, and ShipEnter/ShipExit forward to every non-null entry.
    /// </summary>
    [NonSerialized]public List<CellFeature> cellFeatures = new List<CellFeature>();
    /// <summary>
    /// Paired with parcelsInCell: AddParcel and RemoveParcel change the counter only when the set
    /// really changes, so registering the same parcel twice counts once.
    /// </summary>
    private HashSet<CargoParcel> cargoParcels = new HashSet<CargoParcel>();
    /// <summary>
    /// Paired with deployablesCount in the same way as the parcel set and counter.
    /// </summary>
    public HashSet<DeployableTarget> deployableTargets = new HashSet<DeployableTarget>();
    [NonSerialized]public List<CFDeliveryPoint> cfDeliveryPoints = new List<CFDeliveryPoint>();
    public int index = -1;
    public LayerCake lc;
    public NavNetManager navNet;
    public GameObject props;
    /// <summary>
    /// Grid coordinates of the cell; world positions for spawning are built as (location minus
    /// CellManager.currentCell) times 1024 on x and z.
    /// </summary>
    public Vector2Int location;
    public float mapMarkerScale = 500;
    private int deployablesCount;
    /// <summary>
    /// SyncCell sends its request only while this is false and then sets it, so each cell asks the
    /// server once until something else clears it.
    /// </summary>
    public bool cellSynced;
    [SerializeField] public bool discoverable = true;
    public Sprite mapMarkerSprite;
    public SpriteRenderer mapMarker;
    public string cellName;
    public GameObject castlePrefab;
    public Vector3 castleLocation;
    public Fortress fortress;
    /// <summary>
    /// Team index that owns the island; ShipEnter pairs 0 with the red capture flag and 1 with the
    /// blue one, and SpawnDefenses passes it to GetMassDisadvantage.
    /// </summary>
    public int islandOwner = -1;
    public bool hasInstallation;
    public SpawnSet[] installationSpawnSets;
    public ResourceCache[] resourceCaches;
    public CaptureSynthesizer synthesizer;
    public bool hasEscortArtifact;
    /// <summary>
    /// Ships registered by AddDefender; each is removed when its defeated event fires.
    /// </summary>
    public HashSet<shipManager> defenderShips = new HashSet<shipManager>();
    /// <summary>
    /// Counts defenders until they are destroyed (ReduceDefenders); SpawnCellEncounters only spawns
    /// new defenses while this is zero.
    /// </summary>
    public int defenders;
    /// <summary>
    /// Counts defenders until they are defeated; DefenderDefeated stamps the defeat time when it
    /// reaches zero, and ShipEnter only sends attackers while it is above zero.
    /// </summary>
    public int undefeatedDefenders;
    /// <summary>
    /// Starting at float.MinValue makes the 900-second cooldown in SpawnDefenses pass on the first
    /// call, since elapsed time minus this is huge.
    /// </summary>
    private float defenersLastDefeatedAt = float.MinValue;
    public bool captureable;
    public BFCapturePoint capturePoint;
    public ExpeditionMapData.ShipSpawnLocation playerShipSpawnPoint;
    public QuestManager.Challenge discoveryChallenge = QuestManager.Challenge.none;
    public Vector2Int[] contractDestinations = new Vector2Int[0];
    /// <summary>
    /// Registration order defines each provider's savedToIndex, so
    /// GetContractProvider(savedToIndex) returns the same provider as long as nothing is removed.
    /// </summary>
    private List<ContractProvider> providersInCell = new List<ContractProvider>();
    private List<CargoDump> dumpsInCell = new List<CargoDump>();
    /// <summary>
    /// Three slots for the clans with influence here; null means empty. ApplyInfluence rewrites
    /// them and SyncInfluencers overwrites them from network data.
    /// </summary>
    private ClanInfluence[] influencers = new ClanInfluence[3];
    [NonSerialized]public string factionFacilitiesDescription = "";
    
    public Vector2Int[] neighboringCellDatas;
    
    public InfluenceMapDisplay influenceMapDisplay;
    /// <summary>
    /// The slot whose influence reached controlInfluence; GetOwnerID reports its factionID and null
    /// means no clan controls the cell.
    /// </summary>
    [NonSerialized] public ClanInfluence mainInfluencer;
    
    /// <summary>
    /// Lets only one treasure be live at a time; TreasureClaimed clears it once the treasure group
    /// is empty.
    /// </summary>
    private bool activeTreasure;
    public List<CargoDump> treasureCaches = new List<CargoDump>();
    public bool noWaves;
    public GameObject waveGeneratorPrefab;

    /// <summary>
    /// 3 best, 2 medium, 1 low, 0 none; ConfigureCloudQuality reads it after extra props finish
    /// loading to reapply cloud visibility.
    /// </summary>
    private int currentQualityLevel;

    private int parcelsInCell;

    /// <summary>
    /// nearbyAirships is counted beside this set but separately: Add and Remove change the counter
    /// on every call, whether or not the set changed.
    /// </summary>
    private HashSet<shipManager> nearbyShips = new HashSet<shipManager>();
    public HashSet<playercontrol> nearbyPlayers = new HashSet<playercontrol>();

    private int nearbyAirships;
    private int nearbyPlayerCount;


    [SerializeField]public bool hasExtraProps;

    /// <summary>
    /// Resources path handed to Resources.LoadAsync by StartLoadingExtraProps.
    /// </summary>
    [SerializeField]private string extraPropsAddress;
    /// <summary>
    /// Loaded and loading together form a small state machine: loading is cleared to cancel a
    /// pending load, and the completion callback checks it before instantiating.
    /// </summary>
    [NonSerialized] public bool extraPropsLoaded;
    private bool extraPropsLoading;
    [NonSerialized] public GameObject extraProps;

    private UnityEngine.Object loadedAsset;
    
    /// <summary>
    /// Returns the controlling clan's faction ID, or the nil Steam ID cast to ulong when no slot
    /// holds control.
    /// </summary>
    public ulong GetOwnerID()
    {
        if (mainInfluencer != null)
        {
            return mainInfluencer.factionID;
        }
        else
        {
            return (ulong)CSteamID.Nil;
        }
    }
    /// <summary>
    /// Editor-only markers: red at genericSafeSpawnPoint, green at the first installation spawn set
    /// and the first siege's wave spawns, blue at that siege's fortress spawn and red at its ship
    /// spawn. Only index 0 of each array is drawn.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (genericSafeSpawnPoint)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(genericSafeSpawnPoint.transform.position, 20f);
        }
        Gizmos.color = Color.green;
        if (hasInstallation)
        {
            // Reads installationSpawnSets[0], so hasInstallation relies on the array having at
            // least one set.
            for (int i = 0; i < installationSpawnSets[0].spawnPoints.Length; i++)
            {
                Gizmos.DrawSphere(installationSpawnSets[0].spawnPoints[i].position, 25f);
            }
        }

        if(expeditionSieges != null && expeditionSieges.Length > 0)
        {
            Gizmos.color = Color.green;
            foreach (var ws in expeditionSieges[0].waveSpawns)
            {
                for (int i = 0; i < ws.spawnPoints.Length; i++)
                {
                    Gizmos.DrawSphere(ws.spawnPoints[i].position, 25f);
                }
            }

            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(expeditionSieges[0].fortressSpawn.position, 25f);
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(expeditionSieges[0].shipSpawn.position, 25f);
        }
    }

    /// <summary>
    /// The counter follows the HashSet result, so adding an already-registered parcel leaves
    /// parcelsInCell unchanged.
    /// </summary>
    public void AddParcel(CargoParcel parcel)
    {
        if (cargoParcels.Add(parcel))
        {
            parcelsInCell++;
        }
    }

    public void RemoveParcel(CargoParcel parcel)
    {
        if (cargoParcels.Remove(parcel))
        {
            parcelsInCell--;
        }
    }

    /// <summary>
    /// True only when every tracked counter is zero; one leftover parcel, ship, deployable, nearby
    /// airship or nearby player keeps the cell alive.
    /// </summary>
    public bool CanBeCleanedUp()
    {
        return (parcelsInCell == 0 & shipsInCellCount == 0 & deployablesCount == 0 & nearbyAirships == 0 & nearbyPlayerCount == 0);
    }
    
    public void AddDeployable(DeployableTarget dp)
    {
        if (deployableTargets.Add(dp))
        {
            deployablesCount++;
        }
    }

    public void RemoveDeployable(DeployableTarget dp)
    {
        if (deployableTargets.Remove(dp))
        {
            deployablesCount--;;
        }
    }

    /// <summary>
    /// When contract forts are enabled the fortress is linked back to this cell and its map marker
    /// is unparented at the fortress's world position; otherwise the fortress object is
    /// deactivated.
    /// </summary>
    public void InitializeCellFeatures()
    {
        if (fortress)
        {
            if (GMData.GMDataScript.spawnContractForts)
            {
                fortress.homeCell = this;
                if (fortress.mapMarkerTransform)
                {
                    fortress.mapMarkerTransform.parent = null;
                    fortress.mapMarkerTransform.position = fortress.transform.position;
                }
            }
            else
            {
                fortress.gameObject.SetActive(false);
            }
        }

        // Random starting direction for GetNearbySpawnPoint, which advances it before use, so a
        // start of 3 makes the first spawn use index 0 (forward).
        huntSpawnLocation = UnityEngine.Random.Range(0, 4);
        
        foreach (CellFeature cf in cellFeatures)
        {
            cf.InitializeFeature();
        }
    }

    /// <summary>
    /// Written by SpawnCellResources and RollResources and sent to clients so every peer rolls the
    /// same trees.
    /// </summary>
    public int seed;
    /// <summary>
    /// Copies the set into an array first because RemoveParcel changes the set during the loop.
    /// Parcels hidden because they were picked up stay registered; the ids of the rest are handed
    /// in one batch to a CellManager coroutine.
    /// </summary>
    public void DestroyCellParcels()
    {
        CargoParcel[] parcelAr = new CargoParcel[cargoParcels.Count];
        List<int> ids = new List<int>();
        cargoParcels.CopyTo(parcelAr);
        foreach (CargoParcel parcel in parcelAr)
        {
            if (!parcel.hiddenBecausePickedUp)
            {
                RemoveParcel(parcel);
                // A parcel whose object is already destroyed is still removed from the set, but
                // its id is not collected.
                if (parcel) { ids.Add(parcel.id); }
            }
        }
        
        CellManager.cellManager.StartCoroutine(CellManager.cellManager.DestroyCargoBatch(ids));
    }
    /// <summary>
    /// Shifts each ship's netPosition by the current cell's index times 1024 plus 512 on x and z,
    /// so p must be in that frame. Example: current cell (2,3) gives offset (2560, 0, 3584).
    /// Returns true if any ship in the cell is within 100 units of p.
    /// </summary>
    public bool IsShipBlockingPoint(Vector3 p)
    {
        Vector3 offset;
        offset.x = (CellManager.cellManager.currentCell.x * 1024f) + 512f;
        offset.z = (CellManager.cellManager.currentCell.y * 1024f) + 512f;
        offset.y = 0;
        foreach (shipManager sm in shipsInCell)
        {
            if ((sm.positionSync.netPosition + offset - p).magnitude < 100f)
            {
                return true;
            }
        }
        return false;
    }

    public int GetNearbyAirships()
    {
        return nearbyAirships;
    }

    /// <summary>
    /// True when any nearby ship is not allied with team t and is not destroyed.
    /// </summary>
    public bool IsShipNearby(int t)
    {
        foreach (shipManager sm in nearbyShips)
        {
            if (!GMData.GMDataScript.IsTeamAlly(sm.team, t) & !sm.sProps.destroyed)
            {
                return true;
            }
        }
        return false;
    }

    public HashSet<shipManager> GetNearbyShips()
    {
        return nearbyShips;
    }

    /// <summary>
    /// The counter drops on every call even if the ship was not in the set; Mathf.Max keeps it from
    /// going below zero.
    /// </summary>
    public void RemoveNearbyAirship(shipManager sm)
    {
        nearbyShips.Remove(sm);
        nearbyAirships -= 1;
        nearbyAirships = Mathf.Max(nearbyAirships, 0);
    }
    /// <summary>
    /// Increments on every call, even when the ship was already in the set.
    /// </summary>
    public void AddNearbyAirship(shipManager sm)
    {
        nearbyShips.Add(sm);
        nearbyAirships += 1;
        nearbyAirships = Mathf.Max(nearbyAirships, 0);
    }

    /// <summary>
    /// Duplicate adds return at once so the counter and the server events fire once per player.
    /// </summary>
    public void AddNearbyPlayer(playercontrol pc){
        if (!nearbyPlayers.Add(pc))
        {
            return;
        }
        
        // nearbyPlayerCount is still the value from before this player, so 0 means this is the
        // first player near the cell; only the server spawns content.
        if (nearbyPlayerCount == 0 & pc.isServer)
        {
            SpawnCellResources();
            
            // Encounters are skipped when the player is already inside this cell or ships are
            // already present.
            if (pc.currentCell != location && shipsInCellCount == 0)
            {
                SpawnCellEncounters(pc);
            }
        }

        if (pc.isServer)
        {
            // Listeners such as SyncTreasure get every player arriving on the server, not only the
            // first.
            onPlayerEnterCellServer?.Invoke(pc);
        }

        nearbyPlayerCount++;
    }

    /// <summary>
    /// When the last nearby player leaves on the server the cell despawns its AI, parcels and
    /// resources.
    /// </summary>
    public void RemoveNearbyPlayer(playercontrol pc)
    {
        if (!nearbyPlayers.Remove(pc))
        {
            return;
        }
        nearbyPlayerCount--;
        if (nearbyPlayerCount == 0 & pc.isServer)
        {
            DespawnCell();
        }
    }
    
    /// <summary>
    /// Marks open water: SpawnCellEncounters rolls an open-water encounter instead of an island
    /// one, and GetNearbySpawnPoint treats such cells as free.
    /// </summary>
    [SerializeField] public bool emptyCell;

    public bool tempCell;

    public SpawnSetSimple[] spawnSets;
    public ExpeditionSiege[] expeditionSieges;
    
    /// <summary>
    /// Runs checks in a fixed order: installation placement can end the method early, then
    /// defenses, race, escort artifact and synthesizer each roll on their own, and finally either
    /// an open-water or an island airship encounter.
    /// </summary>
    public void SpawnCellEncounters(playercontrol pc)
    {
        if (GMData.GMDataScript.spawnInstallations)
        {
            // With no active installation, a 50% roll asks CellManager for a cell and syncs the
            // chosen location to clients by RPC.
            if (GMData.GMDataScript.NoActiveInstallation() && UnityEngine.Random.Range(0f, 1f) > 0.5f)
            {
                CellData destinationCell = CellManager.cellManager.GetInstallationSpawnCell();
                if (destinationCell)
                {
                    GMData.GMDataScript.SetInstallationLocation(destinationCell.location.x, destinationCell.location.y);
                    commands.cmds.CallRpcSyncInstallationLocation(destinationCell.location.x, destinationCell.location.y);
                }
            }

            // If the installation is assigned to this cell, it either spawns now for the player's
            // team or, when it cannot yet, the method returns so this cell gets no other
            // encounter.
            if (GMData.GMDataScript.CanSpawnInstallation() & GMData.GMDataScript.installationCell == this)
            {
                SpawnInstallation(pc.hpModule.team);
                return;
            }
            else if (GMData.GMDataScript.installationCell == this)
            {
                return;
            }
        }

        if (hasInstallation & GMData.GMDataScript.spawnIslandDefenses & defenders==0 & captureable)
        {
            SpawnDefenses();
        }

        // A roll above 0.2 gives an 80% chance to announce a race starting 180 seconds after the
        // current match time.
        if (GMData.GMDataScript.CanSpawnRace() & UnityEngine.Random.Range(0f, 1f) > 0.2f)
        {
            GMData.GMDataScript.raceManager.AnnounceRace(GMData.GMDataScript.matchTime + 180f);
        }

        if (this.hasEscortArtifact & GMData.GMDataScript.CanSpawnEscortArtifact() & UnityEngine.Random.Range(0f, 1f) > 0.5f)
        {
            GMData.GMDataScript.escortArtifact.SnapToPosition(transform.position);
            commands.cmds.CallRpcSetEscortPosition(transform.position);
        }

        // The synthesizer is activated in whatever cell CellManager picks, not necessarily this
        // one.
        if (GMData.GMDataScript.CanSpawnSynthesizer() & UnityEngine.Random.Range(0f, 1f) > 0.5f)
        {
            CellData otherCell = CellManager.cellManager.GetSynthesizerSpawnCell();
            if (otherCell)
            {
                otherCell.synthesizer.ActivateSynthesizer(0);
            }
        }
        
        if (emptyCell)
        {
            SpawnOpenWaterEncounter();
        }
        else
        {
            SpawnAirshipEncounter(pc);
        }
    }

    /// <summary>
    /// Bonus is (10000 plus the start mass of every ship allied with team) divided by 1000 in
    /// integer math. Example: allied masses 20000 and 15000 give 45000 / 1000 = 45. A random
    /// installation spawn set is used.
    /// </summary>
    public void SpawnInstallation(int team)
    {
        int bonus = 10000;
        foreach (shipManager sm in GMData.GMDataScript.allAirships)
        {
            if(GMData.GMDataScript.AreTeamsAllied(team, sm.team))
                bonus += sm.GetStartMass();
        }
        bonus = bonus / 1000;
        
        CellManager.cellManager.StartSpawningInstallation(installationSpawnSets[UnityEngine.Random.Range(0, installationSpawnSets.Length)], this, bonus);
    }

    /// <summary>
    /// Defenses wait 900 seconds after the last full defeat. Bonus is (8000 plus the owner's mass
    /// disadvantage) / 1000, truncated; a disadvantage of 4500 gives 12.
    /// </summary>
    private void SpawnDefenses()
    {
        if(GMData.GMDataScript.matchTimeElapsed - defenersLastDefeatedAt < 900f) { return; }
        int bonus = 8000 + GMData.GMDataScript.GetMassDisadvantage(islandOwner);
        bonus = bonus / 1000;

        CellManager.cellManager.StartSpawningDefenses(installationSpawnSets[UnityEngine.Random.Range(0, installationSpawnSets.Length)], this, bonus);
    }
    /// <summary>
    /// Raises both defender counters. On a client with a local player, teams 0, 1 and 2 get compass
    /// marker types 1, 2 and 8; other teams get no marker and mark stays -1. The defeat lambda
    /// captures mark so the right marker is removed later.
    /// </summary>
    public void AddDefender(shipManager sm)
    {
        
        undefeatedDefenders++;
        defenders++;
        defenderShips.Add(sm);
        int mark = -1;
        if (playercontrol.localPC)
        {
            int markerType = -1;
            switch (sm.team)
            {
                case 0:
                    markerType = 1;
                    break;
                case 1:
                    markerType = 2;
                    break;
                case 2:
                    markerType = 8;
                    break;
            }

            if (markerType > -1)
            {
                mark = UI_HUDManager.HUDCanvas.AddCompassMarker(markerType, 
                    new UI_HUDManager.CompassMarker(sm.transform, 600, true));
            }
        }
        sm.sProps.shipDefeatedEvent += (s) => { DefenderDefeated(s, mark); };
        sm.shipDestroyedCallback += ReduceDefenders;
    }
    /// <summary>
    /// Removes the defender and its marker. The defeat time is stamped only when the last
    /// undefeated defender falls without being despawned, so despawning does not start the
    /// SpawnDefenses cooldown.
    /// </summary>
    public void DefenderDefeated(shipManager sm, int mapMarker)
    {
        undefeatedDefenders--;
        defenderShips.Remove(sm);
        if (mapMarker > -1)
        {
            UI_HUDManager.HUDCanvas.RemoveMarker(mapMarker);
        }

        if (!sm.despawned && undefeatedDefenders == 0)
        {
            defenersLastDefeatedAt = GMData.GMDataScript.matchTimeElapsed;
        }
    }

    /// <summary>
    /// Runs from shipDestroyedCallback, separate from defeat, and brings defenders back toward the
    /// zero that allows new defenses.
    /// </summary>
    public void ReduceDefenders(shipManager sm)
    {
        defenders--;
    }

    /// <summary>
    /// Compared with a uniform roll, so 0.05 gives a 5% chance per call.
    /// </summary>
    private float openWaterEncounterChance = 0.05f;
    /// <summary>
    /// Rolls a cargo ship from CellManager's table and spawns it at this cell's origin relative to
    /// the current cell, at height 30. Example: location (5,2) with current cell (4,2) gives (1024,
    /// 30, 0).
    /// </summary>
    public void SpawnOpenWaterEncounter()
    {
        if(!GMData.GMDataScript.spawnCargoShips)
        {
            return;
        }
        if (UnityEngine.Random.Range(0f, 1f) < openWaterEncounterChance)
        {
            int bounty = 0;
            SaveData3 res = ShipSpawn.RollOnSpawnSet(CellManager.cellManager.cargoShipSpawns.shipSpawns, out bounty);
            if (res != null)
            {
                // Default team is the last team index; it is replaced when a team with players
                // belongs to the clan controlling this cell, and that ship then gets no bounty.
                int place = GMData.GMDataScript.teamData.Length-1;
                bool playerIsMain = false;
                foreach (var gtd in GMData.GMDataScript.teamData)
                {
                    if (gtd.playersOnTeam > 0 & gtd.clanID != 0 && mainInfluencer != null && mainInfluencer.factionID == gtd.clanID)
                    {
                        place = gtd.teamNumber;
                        playerIsMain = true;
                        break;
                       
                    }
                }
                Vector3 spawnPosition = new Vector3((location.x - CellManager.cellManager.currentCell.x) * 1024f,
                    30f, (location.y - CellManager.cellManager.currentCell.y) * 1024f);
                GameObject await = AirshipGenerator.AsyncFileToShip(res, spawnPosition, Quaternion.identity,
                    commands.cmds, 7, place);
                if (bounty > 0 & !playerIsMain)
                {
                    await.GetComponent<shipManager>().GiveBounty(bounty);
                }
            }
        }
    }
    
    [NonSerialized] public int dumpsInCellCt;
    
    /// <summary>
    /// savedToIndex is set to the provider's list position, using the running count before it is
    /// incremented.
    /// </summary>
    public void RegisterContractProvider(ContractProvider cp)
    {
        providersInCell.Add(cp);
        cp.savedToIndex = providersInCellCt;
        providersInCellCt += 1;
    }

    public ContractProvider GetContractProvider(int i)
    {
        return providersInCell[i];
    }

    /// <summary>
    /// Same indexing scheme as contract providers: savedToIndex equals the dump's position in
    /// dumpsInCell.
    /// </summary>
    public void RegisterCargoDump(CargoDump cd)
    {
        dumpsInCell.Add(cd);
        cd.savedToIndex = dumpsInCellCt;
        dumpsInCellCt += 1;;
    }

    public CargoDump GetCargoDump(int i)
    {
        return dumpsInCell[i];
    }

    /// <summary>
    /// Four fixed templates of two stacks each; SpawnTreasure picks one at random and copies it.
    /// </summary>
    static readonly CargoDump.CargoGroup.CargoStack[][] possibleCargoStacks = new CargoDump.CargoGroup.CargoStack[][]
    {
        new CargoDump.CargoGroup.CargoStack[]
        {
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.dragoncrystal_1, amount = 4 },
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.dragoncrystal_2, amount = 4 },
        },
        new CargoDump.CargoGroup.CargoStack[]
        {
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.driedapples, amount = 4 },
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.dragoncrystal_2, amount = 4 },
        },
        new CargoDump.CargoGroup.CargoStack[]
        {
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.pure_dragoncrystal, amount = 4 },
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.reinforcments, amount = 4 },
        },
        new CargoDump.CargoGroup.CargoStack[]
        {
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.wood, amount = 4 },
            new CargoDump.CargoGroup.CargoStack { cargo = (int)SerializeItem.reinforcments, amount = 4 },
        },
    };

    /// <summary>
    /// Does nothing while a treasure is active or when the cell has no caches. Otherwise picks a
    /// random cache, takes the next rolling collection identifier, fills it from a random template
    /// and watches it until it is emptied.
    /// </summary>
    public void SpawnTreasure()
    {
        if (activeTreasure)
        {
            return;
        }
        if (UnityEngine.Random.value > 1.1f)
        {
            return;
        }

        if (treasureCaches.Count == 0)
        {
            return;
        }
        activeTreasure = true;
        int treasureCacheIndex = UnityEngine.Random.Range(0, treasureCaches.Count);
        CargoDump treasureCache = treasureCaches[treasureCacheIndex];
        
        this.treasureDump = treasureCache;
        int collectionIdentifier = CargoDump.rollingIdentifier;
        CargoDump.rollingIdentifier++;
        
        CargoDump.CargoGroup.CargoStack[] cargoToBeCollected = possibleCargoStacks[UnityEngine.Random.Range(0, possibleCargoStacks.Length)];
        // New stack objects are made so that claiming cargo cannot change the shared static
        // templates.
        CargoDump.CargoGroup.CargoStack[] newArr = new CargoDump.CargoGroup.CargoStack[cargoToBeCollected.Length];
        for (int i = 0; i < cargoToBeCollected.Length; i++)
        {
            newArr[i] = new CargoDump.CargoGroup.CargoStack()
                { cargo = cargoToBeCollected[i].cargo, amount = cargoToBeCollected[i].amount };
        }
        
        var group = new CargoDump.CargoGroupFancy(newArr, collectionIdentifier);
        group.onCargoModified += TreasureClaimed;
        
        treasureCache.AddCollection(collectionIdentifier, group, false);
        // From now on each player entering on the server is sent the cache contents;
        // TreasureClaimed unsubscribes this.
        onPlayerEnterCellServer += SyncTreasure;

    }

    private void SyncTreasure(playercontrol pc)
    {
        treasureDump.SendContents(pc);
    }

    /// <summary>
    /// Fires on every change to the group but resets the treasure state only once the group is
    /// empty.
    /// </summary>
    private void TreasureClaimed(CargoDump.CargoGroup cg)
    {
        if (cg.IsEmpty())
        {
            activeTreasure = false;
            treasureDump = null;
            onPlayerEnterCellServer -= SyncTreasure;
        }
    }
    public delegate void SpawnCellCallback();
    public delegate void DespawnCellCallback();
    public delegate void PlayerEnterCellCallback(playercontrol pc);
    public SpawnCellCallback onSpawnCell;
    public DespawnCellCallback onDespawnCell;
    public PlayerEnterCellCallback onPlayerEnterCellServer;
    
    private CargoDump treasureDump;
    /// <summary>
    /// Runs spawn listeners, tries a treasure, then, if the cell has a LayerCake, rolls a seed,
    /// applies it locally and sends it by RPC so clients roll the same trees. Location is sent as
    /// ushort, so coordinates must fit 0 to 65535.
    /// </summary>
    public void SpawnCellResources()
    {
        if (onSpawnCell != null)
        {
            onSpawnCell();
        }
        
        SpawnTreasure();
        if (lc)
        {
            // Random.Range with ints excludes the upper bound, so Int32.MaxValue itself is never
            // chosen.
            seed = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
            RollResources(seed);
            commands.cmds.CallRpcRollCellResources((ushort)location.x, (ushort)location.y, seed);
        }
    }

    public void SetCellAsEmpty()
    {
        emptyCell = true;
    }

    /// <summary>
    /// Rolls from the table for the given difficulty, spawns beside the cell facing back toward it
    /// (the negated offset) and returns null when the roll yields no ship.
    /// </summary>
    public shipManager SpawnHuntShip(int difficulty, int team, bool giveBounty = true, bool ai = true)
    {
        int theBounty = 0;
        SaveData3 res = ShipSpawn.RollOnSpawnSet(CellManager.cellManager.airshipSpawnsByDifficulty[difficulty].shipSpawns, out theBounty);
        // The bounty is still rolled but zeroed, so GiveBounty below receives 0.
        if(!giveBounty) { theBounty = 0; }
        if (res != null)
        {
            Vector3 nearbyPoint;
            Vector3 nearbyPointOffset;
            GetNearbySpawnPoint(out nearbyPoint, out nearbyPointOffset, 0);
            var go = AirshipGenerator.AsyncFileToShip(res, nearbyPoint, Quaternion.LookRotation(-nearbyPointOffset),
                commands.cmds, 7, team, ai);
            shipManager sm = go.GetComponent<shipManager>();
            sm.GiveBounty(theBounty);
            return sm;
        }
        Debug.Log("null ship");
        return null;
    }

    private int huntSpawnLocation;

    /// <summary>
    /// Order forward, right, back, left; huntSpawnLocation walks it cyclically.
    /// </summary>
    private Vector3[] cardinalDirections = new Vector3[]
        {Vector3.forward, Vector3.right, Vector3.back, Vector3.left};
    
    /// <summary>
    /// Compared with squared distances, so ships must be at least 300 units away.
    /// </summary>
    private readonly float minimumSafeSpawnDistance = 90000f;
    
    public HashSet<shipManager> shipsInCell = new HashSet<shipManager>();
    public Transform genericSafeSpawnPoint;
    
    /// <summary>
    /// Steps to the next cardinal direction, 900 units from this cell's origin (relative to the
    /// current cell) plus up to 200 units of random jitter. If the cell there exists and is not
    /// open water, a crowded cell sends the search on with depth+1, a cell with
    /// genericSafeSpawnPoint uses that point, and otherwise the point is lifted to 50 below the
    /// ceiling.
    /// </summary>
    private void GetNearbySpawnPoint(out Vector3 spawnPoint, out Vector3 spawnOffset, int depth = 0)
    {
        huntSpawnLocation = (huntSpawnLocation + 1) % 4;


        spawnOffset = cardinalDirections[huntSpawnLocation] * 900f;

        spawnPoint = new Vector3((location.x - CellManager.cellManager.currentCell.x) * 1024f,
                             30f, (location.y - CellManager.cellManager.currentCell.y) * 1024f) + spawnOffset;

        Vector2Int actualDestinationCell = CellManager.cellManager.GetCellOfPosition(spawnPoint);
        CellData nearbyCell = CellManager.cellManager.GetCellDataSafe(actualDestinationCell);

        Vector2 randomPositionInNearbyCell = UnityEngine.Random.insideUnitCircle * 200f;
        spawnPoint.x += randomPositionInNearbyCell.x;
        spawnPoint.z += randomPositionInNearbyCell.y;

        if (nearbyCell && !nearbyCell.emptyCell)
        {
            // depth/4 is integer division, so depths 0–3 need an empty cell, 4–7 allow one ship
            // and so on; the tolerance keeps rising until some direction passes.
            if (nearbyCell.shipsInCellCount > depth/4)
            {
                GetNearbySpawnPoint(out spawnPoint, out spawnOffset, depth + 1);
                return;
            }

            if (nearbyCell.genericSafeSpawnPoint)
            {
                spawnPoint = nearbyCell.genericSafeSpawnPoint.position;
                // The offset is recomputed from this cell's transform with y zeroed so callers
                // still face the ship toward this cell.
                spawnOffset = spawnPoint - transform.position;
                spawnOffset.y = 0f;
                return;
            }

            spawnPoint.y = GMData.GMDataScript.ceilingStart - 50f;
        }
    }
    
    /// <summary>
    /// Same as SpawnHuntShip but uses the rescue table, and an AI ship is also ordered to this cell
    /// by RPC; returns the GameObject.
    /// </summary>
    public GameObject SpawnRescueShip(int difficulty, int team, bool giveBounty = true, bool ai = true)
    {
        int theBounty = 0;
        SaveData3 res = ShipSpawn.RollOnSpawnSet(CellManager.cellManager.airshipSpawnsByRescueDifficulty[difficulty].shipSpawns, out theBounty);
        if(!giveBounty) { theBounty = 0; }
        if (res != null)
        {
            Vector3 nearbyPoint;
            Vector3 nearbyPointOffset;
            GetNearbySpawnPoint(out nearbyPoint, out nearbyPointOffset, 0);
            var go = AirshipGenerator.AsyncFileToShip(res, nearbyPoint, Quaternion.LookRotation(-nearbyPointOffset),
                commands.cmds, 7, team, ai);
            shipManager sm = go.GetComponent<shipManager>();
            sm.GiveBounty(theBounty);
            if (ai)
            {
                sm.CallRpcCallToCell(this.location.x, this.location.y);
            }
            return go;
        }
        Debug.Log("null ship");
        return null;
    }

    /// <summary>
    /// Returns whether a ship was spawned. The skip chance is Clamp01((airships − 3) / 9): 3 or
    /// fewer ships never skip, 7 skip 4/9 of the time, 12 or more always skip.
    /// </summary>
    public bool SpawnAirshipEncounter(playercontrol spawnedByPlayer)
    {
        if (!GMData.GMDataScript.spawnEnemyAIOnIslands)
        {
            return false;
        }

        // Don't spwan AI islands when there are a lot of AI islands around lol
        if (UnityEngine.Random.value < Mathf.Clamp01(((GMData.GMDataScript.allAirships.Count - 3f) / 9f)))
        {
            return false;
        }

        // Don't spawn AI islands right next to the player's current cell.  It's a bit jarring.
        if ((spawnedByPlayer.currentCell - location).magnitude < 1.5f)
        {
            return false;
        }

        // Weighted pick: odds 3 and 1 total 4, so rolls 0–2 choose set 0 and roll 3 chooses set 1.
        // With total 0 the roll is 0, no set matches and the method returns false.
        int totalSpawnOdds = 0;

        foreach (var spawnSet in spawnSets)
        {
            totalSpawnOdds += spawnSet.odds;
        }
        
        int rollResult = UnityEngine.Random.Range(0, totalSpawnOdds);

        totalSpawnOdds = 0;
        
        for (int i = 0; i < spawnSets.Length; i++)
        {
            totalSpawnOdds += spawnSets[i].odds;

            if (rollResult < totalSpawnOdds)
            {
                return SpawnAirshipFromSet(i);
            }
        }

        return false;
    }

    /// <summary>
    /// Second weighted roll over the chosen set's ships, then a random spawn point offset from the
    /// cell's position. The spawn is abandoned if any airship is within 100 units.
    /// </summary>
    private bool SpawnAirshipFromSet(int spawnSet)
    {
        int totalSpawnOdds = 0;
        
        foreach (ShipSpawn shipSpawn in spawnSets[spawnSet].shipSpawns.spawns)
        {
            totalSpawnOdds += shipSpawn.spawnOdds;
        }
        
        int ship = UnityEngine.Random.Range(0, totalSpawnOdds);

        totalSpawnOdds = 0;
        
        foreach (ShipSpawn shipSpawn in spawnSets[spawnSet].shipSpawns.spawns)
        {
            totalSpawnOdds += shipSpawn.spawnOdds;
            
            if (ship < totalSpawnOdds)
            {
                SimpleSpawnPoint point = spawnSets[spawnSet].spawnPoints[
                    UnityEngine.Random.Range(0, spawnSets[spawnSet].spawnPoints.Length)];
                // The stored position is added to the cell's position without rotation, so spawn
                // points are world-axis offsets.
                Vector3 place = point.position + transform.position;

                foreach (var ship1 in GMData.GMDataScript.allAirships)
                {
                    Vector3 offset = place - ship1.positionSync.netPosition;
                    if (offset.magnitude < 100f)
                    {
                        return false;
                    }
                }

                Quaternion spot = point.rotation;
                int place2 = GMData.GMDataScript.teamData.Length - 1;
                bool playerIsMain = false;
                foreach (var gtd in GMData.GMDataScript.teamData)
                {
                    if (gtd.playersOnTeam > 0 & gtd.clanID != 0 && mainInfluencer != null && mainInfluencer.factionID == gtd.clanID)
                    {
                        place2 = gtd.teamNumber;
                        playerIsMain = true;
                        break;
                       
                    }
                }

                GameObject await = AirshipGenerator.AsyncFileToShip(shipSpawn.GetShip(), place,
                    spot, commands.cmds, 7, place2);
                shipManager sm = await.GetComponent<shipManager>();

                
                
                // Buff choice: an active synthesizer gives one buff; otherwise, when the cell is
                // not held by a playing team's clan, time of day is below 0.2 and a 5% roll
                // passes, another buff plus 10 extra bounty; else the default buff.
                int bounty = playerIsMain ? 0 : shipSpawn.bounty;
                if (synthesizer && synthesizer.active)
                {
                    sm.ServerBuffShip(1f, 0, 2f);
                }
                else if (!playerIsMain && GMData.GMDataScript.GetTimeOfDay() < 0.2f && UnityEngine.Random.Range(0f, 1f) > 0.95f)
                {
                    sm.ServerBuffShip(1f, 1, 1f);
                    bounty += 10;
                }
                else
                {
                    sm.ServerBuffShip(0.5f, 0, 1f);
                }

                sm.GiveBounty(bounty);
                // Ships are built asynchronously, so the defend order is given now if the ship is
                // already finished, or queued on its finalize callback.
                if (sm.IsDone())
                {
                    AutoPilot.AIDefendCell(sm, location);
                }
                else
                {
                    sm.SubscribeFinalize(() =>
                    {
                        AutoPilot.AIDefendCell(sm, location);
                    });
                }
                commands.cmds.CallRpcSyncCellDefense(sm.gameObject, location.x, location.y);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks a random siege and maps team -1 to 0. Returns null if any airship is within 300 units
    /// of the fortress spawn; otherwise spawns the non-AI fortress, gives the captain the pilot
    /// seat, records it as the active siege and copies the team flagship's palette.
    /// </summary>
    public shipManager SpawnSiegeFort(int forTeam, playercontrol captain)
    {
        int theFort = UnityEngine.Random.Range(0, expeditionSieges.Length);
        ExpeditionSiege expedition = expeditionSieges[theFort];
        if (forTeam == -1)
        {
            forTeam = 0;
        }

        Vector3 place = expedition.fortressSpawn.position;

        foreach (var ship1 in GMData.GMDataScript.allAirships)
        {
            Vector3 offset = place - ship1.transform.position;
            if (offset.sqrMagnitude < minimumSafeSpawnDistance)
            {
                return null;
            }
        }

        Quaternion spot = expedition.fortressSpawn.rotation;

        GameObject await = AirshipGenerator.AsyncFileToShip(expedition.fortress.GetShip(), place,
            spot, commands.cmds, 7, forTeam, false);
        shipManager sm = await.GetComponent<shipManager>();
        
        captain.cmds.SetShipPilot(await, true);

        GMData.GMDataScript.activeSiege = await;

        if (GMData.GMDataScript.teamData[forTeam].GetFlagShip())
        {
            sm.ApplyPaletteSwap(GMData.GMDataScript.teamData[forTeam].GetFlagShip().colorSwapsApplied);
            sm.CallRpcSyncColorPalette(sm.colorSwapsApplied);
        }

        return sm;
    }

    /// <summary>
    /// System.Random seeded from s gives the same sequence on every peer, so trees match as long as
    /// AllTrees has the same order everywhere. Trees with zero spawn chance draw no number.
    /// Example: chance 0.3 with a draw of 0.25 resets the tree, and a draw of 0.4 hides it.
    /// </summary>
    public void RollResources(int s)
    {
        seed = s;
        System.Random random = new System.Random(seed);
        foreach (var tree in lc.AllTrees)
        {
            if (tree.spawnChance > 0)
            {
                if ((float)random.NextDouble() < tree.spawnChance)
                {
                    tree.Reset(random);
                }
                else
                {
                    tree.HideTree();
                }
            }
        }
    }

    public void ResetResources()
    {
        if (lc)
        {
            foreach (var tree in lc.AllTrees)
            {
                tree.ResetForDespawn();
            }
        }
    }

    private void TryToDestroyAI()
    {
        // Loops over a copy so shipsInCell can change while ships are destroyed.
        foreach (shipManager sm in new List<shipManager>(shipsInCell))
        {
            if (sm && sm.isAI)
            {
                damageManager.DestroyShip(sm);
            }
        }
    }
    
    /// <summary>
    /// Listeners and tree reset run on every peer; destroying AI ships and parcels happens only
    /// while a network server is active.
    /// </summary>
    public void DespawnCell()
    {
        if (onDespawnCell != null)
        {
            onDespawnCell();
        }
        ResetResources();
        if (NetworkServer.active)
        {
            TryToDestroyAI();
            DestroyCellParcels();
        }
    }

    public int shipsInCellCount;
    /// <summary>
    /// Acts only when the ship is new to the set. It notifies features and listeners, and on the
    /// server can send one attacker wave against a human ship entering an enemy-owned island whose
    /// defenders still stand and whose capture point allows that owner's side to capture.
    /// </summary>
    public void ShipEnter(shipManager sm)
    {
        if (shipsInCell.Add(sm))
        {
            shipsInCellCount += 1;
            foreach (var cf in cellFeatures)
            {
                if (cf)
                {
                    cf.ShipEnteredCell(sm);
                }
            }
            if (shipEnteredCellEvent != null)
            {
                shipEnteredCellEvent(this, sm);
            }

            if (NetworkServer.active & GMData.GMDataScript.spawnIslandAttackers && !sm.isAI & sm.team != islandOwner & undefeatedDefenders > 0 & attackingAirships == 0 && ((islandOwner == 0 & capturePoint.redCanCapture) | (islandOwner == 1 & capturePoint.blueCanCapture)))
            {
                int diff = GMData.GMDataScript.GetMassDisadvantage(sm.team);
                // Difficulty is the mass disadvantage divided by 9000 and clamped to 0–3. Example:
                // 20000 gives 2, 40000 gives 4 clamped to 3, a negative value gives 0.
                diff = Mathf.Clamp(diff / 9000, 0, 3);
                SpawnAttackerShip(diff, sm.team);
            }
        }
    }
    public delegate void ShipEnteredCellEvent(CellData cd, shipManager sm);
    public ShipEnteredCellEvent shipEnteredCellEvent;

    /// <summary>
    /// Raised per attacker and lowered by each one's destroyed callback; ShipEnter only sends
    /// attackers while it is zero.
    /// </summary>
    private int attackingAirships;
    public GameObject SpawnAttackerShip(int difficulty, int t, bool giveBounty = false)
    {
        int theBounty = 0;
        SaveData3 res = ShipSpawn.RollOnSpawnSet(CellManager.cellManager.airshipSpawnsByDifficulty[difficulty].shipSpawns, out theBounty);
        if(res != null)
        {
            Vector3 nearbyPoint;
            Vector3 nearbyPointOffset;
            GetNearbySpawnPoint(out nearbyPoint, out nearbyPointOffset, 0);
            var go = AirshipGenerator.AsyncFileToShip(res, nearbyPoint, Quaternion.LookRotation(-nearbyPointOffset),
                commands.cmds, 7, t, true);
            shipManager sm = go.GetComponent<shipManager>();
            sm.CallRpcCallToCell(this.location.x, this.location.y);
            attackingAirships += 1;
            sm.shipDestroyedCallback += (shipManager s) => { attackingAirships -= 1; };
            if (giveBounty)
            {
                sm.GiveBounty(theBounty);
            }

            return go;
        }
        Debug.Log("null ship");
        return null;
    }
    
    /// <summary>
    /// Mirrors ShipEnter: the count and feature callbacks change only if the ship was in the set.
    /// </summary>
    public void ShipExit(shipManager sm)
    {
        if (shipsInCell.Remove(sm))
        {
            shipsInCellCount -= 1;
            foreach (var cf in cellFeatures)
            {
                if (cf)
                {
                    cf.ShipExitedCell(sm);
                }
            }
        }
    }
    /// <summary>
    /// Without a local player q is forced to 10 and the cell is hidden. Thresholds: below 2 best,
    /// below 3 medium, below 4 low, else none; e.g. 2.5 gives medium.
    /// </summary>
    public void ConfigureForQuality(float q)
    {
        if(!playercontrol.localPC)
        {
            q = 10f;
        }
        if (q < 2f)
        {
            SetBestQuality();
        }
        else if (q < 3f)
        {
            SetMediumQuality();
        }
        else if (q < 4f)
        {
            SetLowQuality();
        }
        else
        {
            SetNoQuality();
        }
    }

    /// <summary>
    /// Only the best and medium levels call this, so a client asks the server for the cell's state
    /// the first time it is shown at those levels.
    /// </summary>
    private void SyncCell()
    {
        if (!cellSynced && playercontrol.localPC)
        {
            cellSynced = true;
            playercontrol.localPC.cmds.CallCmdRequestCellSync(location.x, location.y);
        }
    }
    /// <summary>
    /// Best shows the LayerCake with its component enabled, trees and high-quality clouds, and
    /// hides the low-quality clouds.
    /// </summary>
    public void SetBestQuality()
    {
        currentQualityLevel = 3;
        SyncCell();
        if (!lc.gameObject.activeSelf) { lc.gameObject.SetActive(true); }

        lc.enabled = true;
        if (lc.treeContainer && !lc.treeContainer.gameObject.activeSelf) { lc.treeContainer.gameObject.SetActive(true); }

        if (lc.hqCloudContainer && !lc.hqCloudContainer.activeSelf) { lc.hqCloudContainer.gameObject.SetActive(true); }
        if (lc.lqCloudContainer && lc.lqCloudContainer.activeSelf) { lc.lqCloudContainer.gameObject.SetActive(false); }
    }
    public void SetMediumQuality()
    {
        currentQualityLevel = 2;
        SyncCell();
        if (!lc.gameObject.activeSelf) { lc.gameObject.SetActive(true); }

        lc.enabled = false;
        if (lc.treeContainer && !lc.treeContainer.gameObject.activeSelf) { lc.treeContainer.gameObject.SetActive(true); }

        if (lc.hqCloudContainer && lc.hqCloudContainer.activeSelf) { lc.hqCloudContainer.gameObject.SetActive(false); }
        if (lc.lqCloudContainer && !lc.lqCloudContainer.activeSelf) { lc.lqCloudContainer.gameObject.SetActive(true); }
    }
    /// <summary>
    /// Low keeps the LayerCake object active but disables its component, hides trees and shows only
    /// low-quality clouds; it does not request a sync.
    /// </summary>
    public void SetLowQuality()
    {
        currentQualityLevel = 1;
        if (!lc.gameObject.activeSelf) { lc.gameObject.SetActive(true); }

        lc.enabled = false;
        if (lc.treeContainer && lc.treeContainer.gameObject.activeSelf) { lc.treeContainer.gameObject.SetActive(false); }
        if (lc.hqCloudContainer && lc.hqCloudContainer.activeSelf) { lc.hqCloudContainer.gameObject.SetActive(false); }
        if (lc.lqCloudContainer && !lc.lqCloudContainer.activeSelf) { lc.lqCloudContainer.gameObject.SetActive(true); }
    }
    /// <summary>
    /// Deactivating the whole object also triggers OnDisable, which unloads any extra props.
    /// </summary>
    public void SetNoQuality()
    {
        currentQualityLevel = 0;
        if (gameObject.activeSelf) { gameObject.SetActive(false); }

        if (lc) { lc.enabled = false; }
    }
    /// <summary>
    /// Reapplies cloud visibility after the cloud containers are replaced by freshly loaded props;
    /// level 0 leaves them untouched.
    /// </summary>
    private void ConfigureCloudQuality()
    {

        switch (currentQualityLevel)
        {
            case 3:
                if (lc.hqCloudContainer && !lc.hqCloudContainer.activeSelf)
                {
                    lc.hqCloudContainer.gameObject.SetActive(true);
                }

                if (lc.lqCloudContainer && lc.lqCloudContainer.activeSelf)
                {
                    lc.lqCloudContainer.gameObject.SetActive(false);
                }

                return;
            case 1:
            case 2:
                if (lc.hqCloudContainer && lc.hqCloudContainer.activeSelf)
                {
                    lc.hqCloudContainer.gameObject.SetActive(false);
                }

                if (lc.lqCloudContainer && !lc.lqCloudContainer.activeSelf)
                {
                    lc.lqCloudContainer.gameObject.SetActive(true);
                }

                break;
        }
    }
    
    /// <summary>
    /// Skips when there are no extra props, a load is running or done, or the game is playing
    /// without an active network client. In edit mode it always loads.
    /// </summary>
    private void StartLoadingExtraProps()
    {
        if (!hasExtraProps)
        {
            return;
        }

        if (extraPropsLoading)
        {
            return;
        }

        if (extraPropsLoaded)
        {
            return;
        }
        
        if (!NetworkClient.active && Application.isPlaying)
        {
            return;
        }

        extraPropsLoading = true;

        // The request is kept so OnDestroy can detach the callback while it is still pending.
        rr = Resources.LoadAsync(extraPropsAddress);
        rr.completed += ExtraPropsDoneLoading;
    }

    private ResourceRequest rr;
    /// <summary>
    /// If the load was cancelled by UnloadExtraProps or the object is now inactive, the result is
    /// dropped. Otherwise the prefab is instantiated under this cell and the LayerCake is pointed
    /// at its cloud containers.
    /// </summary>
    private void ExtraPropsDoneLoading(AsyncOperation handler)
    {
        if (!extraPropsLoading | !gameObject.activeSelf)
        {
            rr = null;
            extraPropsLoading = false;
            return;
        }

        rr = null;
        extraPropsLoading = false;
        extraPropsLoaded = true;
        loadedAsset = ((ResourceRequest)handler).asset;
        GameObject prefab = (GameObject)loadedAsset;
        extraProps = Instantiate(prefab, transform);
        // DontSave keeps the runtime instance out of the saved scene when it is created in edit
        // mode.
        extraProps.hideFlags = HideFlags.DontSave;

        ExtraPropsLinker epl = extraProps.GetComponent<ExtraPropsLinker>();
        lc.hqCloudContainer = epl.hqCloudContainer;
        lc.lqCloudContainer = epl.lqCloudContainer;
        ConfigureCloudQuality();
    }

    /// <summary>
    /// A pending load is cancelled only by clearing the loading flag; the completion callback then
    /// discards the asset. A finished load is destroyed and the cloud references are cleared.
    /// </summary>
    private void UnloadExtraProps()
    {
        if (!hasExtraProps)
        {
            return;
        }

        if (!extraPropsLoaded && !extraPropsLoading)
        {
            return;
        }

        if (extraPropsLoading)
        {
            extraPropsLoading = false;
            return;
        }

        extraPropsLoaded = false;

        if (extraProps)
        {
            if (Application.isPlaying)
            {
                Destroy(extraProps);
            }
            else
            {
                DestroyImmediate(extraProps);
            }
        }

        extraProps = null;

        loadedAsset = null;

        lc.hqCloudContainer = null;
        lc.lqCloudContainer =  null;
    }

    private void OnEnable()
    {
        StartLoadingExtraProps();
    }

    private void OnDisable()
    {
        UnloadExtraProps();
    }

    /// <summary>
    /// Detaches a still-pending load callback so it does not run against a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (rr!=null && !rr.isDone)
        {
            rr.completed -=ExtraPropsDoneLoading;
        }
    }
    
    private int providersInCellCt;
    
    /// <summary>
    /// Applies the stacks fully here (divisor 1) and at half strength to each of the eight
    /// surrounding cells (divisor 2). Every cell whose controller changed, plus its neighbours, has
    /// its influence display refreshed; the set removes duplicates.
    /// </summary>
    public void InfluenceBomb(InfluenceStack[] stacksApplied)
    {
        HashSet<Vector2Int> cellsToUpdate = new HashSet<Vector2Int>();
        CellData cell;

        if (ApplyInfluence(stacksApplied, 1))
        {
            cellsToUpdate.Add(location);
            foreach(Vector2Int dir in neighborDirections)
            {
                cellsToUpdate.Add(dir + location);
            }
        }
        

        foreach (Vector2Int dir in neighborDirections)
        {
            cell = CellManager.cellManager.GetCellData(location + dir);
            
            if (cell && cell.ApplyInfluence(stacksApplied, 2))
            {
                cellsToUpdate.Add(cell.location);
                foreach(Vector2Int innerDir in neighborDirections)
                {
                    cellsToUpdate.Add(innerDir + cell.location);
                }
            }
        }

        foreach (var cellLocation in cellsToUpdate)
        {
            cell = CellManager.cellManager.GetCellData(cellLocation);
            if (cell)
            {
                if (cell.influenceMapDisplay)
                {
                    cell.influenceMapDisplay.UpdateDisplay();
                }
            }
        }
    }

    /// <summary>
    /// All eight surrounding offsets, diagonals included.
    /// </summary>
    private static Vector2Int[] neighborDirections = new Vector2Int[]
    {
        new Vector2Int(1, 0),
        new Vector2Int(-1, 1),
        new Vector2Int(1, -1),
        new Vector2Int(-1, 0),
        new Vector2Int(0, 1),
        new Vector2Int(-1, -1),
        new Vector2Int(1, 1),
        new Vector2Int(0, -1),
    };
    
    /// <summary>
    /// Existing slots take control at 600 or more, while newly filled slots and SyncInfluencers
    /// need more than 600; slots are clamped to 0–1000.
    /// </summary>
    public static readonly int controlInfluence = 600;
    private static readonly int maxInfluence = 1000;
    
    
    /// <summary>
    /// Receives the new controlling clan's data, or null when control is lost.
    /// </summary>
    public InfluencerChange influencerChangedEvent;
    
    public delegate void InfluencerChange(GMData.ClanData newOwner);
    

    /// <summary>
    /// Returns true when the controlling clan changed. Each clan's change is its own push minus the
    /// pushes of all other clans, divided by divisor. Example: slot A at 500, stacks B 300 and clan
    /// 0 100, divisor 1: B's net push is 200, A changes by −200 to 300, and B fills an empty slot
    /// with 200.
    /// </summary>
    private bool ApplyInfluence(InfluenceStack[] originalStacks, int divisor)
    {
        bool retVal = false;
        ClanInfluence cl;
        // Stacks are copied because the dictionary entries are mutated in place below.
        InfluenceStack[] stacksApplied = new InfluenceStack[originalStacks.Length];
        for (int i = 0; i < originalStacks.Length; i++)
        {
            stacksApplied[i] = new InfluenceStack(originalStacks[i].clanID, originalStacks[i].inf);
        }
        Dictionary<ulong, InfluenceStack> combinedClanInfluenceDic = new Dictionary<ulong, InfluenceStack>();
        int commonInfluence = 0;
        // Stacks with the same clan are summed into the first one; every clan 0 stack goes into
        // commonInfluence and never enters the dictionary.
        foreach (InfluenceStack stack in stacksApplied)
        {
            if (combinedClanInfluenceDic.TryGetValue(stack.clanID, out InfluenceStack val))
            {
                val.inf += stack.inf;
            }
            else
            {
                if (stack.clanID == 0)
                {
                    commonInfluence += stack.inf;
                }
                else
                {
                    combinedClanInfluenceDic.Add(stack.clanID, stack);
                }
            }
        }

        Dictionary<ulong, int> influenceForClan = new Dictionary<ulong, int>();
        foreach (var stack in combinedClanInfluenceDic)
        {
            // Clan 0 influence is subtracted from every clan's push; influenceForClan keeps these
            // net pushes for the next step.
            stack.Value.inf -= commonInfluence;
            influenceForClan.Add(stack.Key, stack.Value.inf);
        }

        //zero out existing influence 
        for (int i = 0; i < influencers.Length; i++)
        {
            cl = influencers[i];
            // Slot holders that pushed nothing get a zero entry so they still lose influence to
            // the other clans' pushes.
            if (cl != null && !combinedClanInfluenceDic.TryGetValue(cl.factionID, out InfluenceStack temp))
            {
                combinedClanInfluenceDic.Add(cl.factionID, new InfluenceStack(cl.factionID, 0));
            }
        }
        
        //take existing inf from all
        foreach (InfluenceStack val in combinedClanInfluenceDic.Values)
        {
            // Each entry loses every other clan's net push. Example: pushes A 200 and B 50 give A
            // 150 and B −150, and a non-pushing slot holder C −250.
            foreach (var kvp in influenceForClan)
            {
                if (val.clanID != kvp.Key && kvp.Key != 0)
                {
                    val.inf -= kvp.Value;
                }
            }
        }
        //reapply inf
        for (int i = 0; i < influencers.Length; i++)
        {
            cl = influencers[i];
            if (cl != null && combinedClanInfluenceDic.TryGetValue(cl.factionID, out InfluenceStack val))
            {
                // Integer division truncates toward zero, so a change of −201 at divisor 2 becomes
                // −100.
                cl.influence += val.inf / divisor;
            }
        }

        for (int i = 0; i < influencers.Length; i++)
        {
            cl = influencers[i];
            if (cl != null)
            {
                cl.influence = Mathf.Clamp(cl.influence, 0, maxInfluence);


                if (cl.influence >= controlInfluence)
                {
                    if (mainInfluencer != cl)
                    {
                        if (influencerChangedEvent != null)
                        {
                            influencerChangedEvent(GMData.GMDataScript.GetClanData(cl.factionID));
                        }

                        retVal = true;
                    }

                    mainInfluencer = cl;
                }

                
                // A slot that reaches zero is freed, but cl is still checked below so a fallen
                // controller also loses control.
                if (cl.influence <= 0)
                {
                    influencers[i] = null;
                }

                if (cl == mainInfluencer & cl.influence < controlInfluence)
                {
                    if (mainInfluencer != null)
                    {
                        if (influencerChangedEvent != null)
                        {
                            influencerChangedEvent(null);
                        }

                        retVal = true;
                    }

                    mainInfluencer = null;
                }
                // Removing the clan leaves only clans without a slot for the fill step.
                combinedClanInfluenceDic.Remove(cl.factionID);
            }
        }
        
        //fill empty slots
        for (int i = 0; i < influencers.Length; i++)
        {
            cl = influencers[i];
            if (cl == null)
            {
                // Stops once no candidate clans remain.
                if (combinedClanInfluenceDic.Count < 1)
                {
                    break;
                }

                int max = 0;
                InfluenceStack temp = null;
                foreach (var kvp in combinedClanInfluenceDic)
                {
                    // Only positive changes qualify, and the largest wins; on a tie the first
                    // found in dictionary order is kept.
                    if (kvp.Value.inf > max & kvp.Value.clanID != 0)
                    {
                        max = kvp.Value.inf;
                        temp = kvp.Value;
                    }
                }

                if (temp == null)
                {
                    break;
                }

                // A new slot's influence is its change divided by divisor and clamped to 0–1000.
                influencers[i] = new ClanInfluence()
                    { factionID = temp.clanID, influence = Mathf.Clamp(temp.inf / divisor, 0, maxInfluence) };
                cl = influencers[i];

                if (cl.influence > controlInfluence)
                {
                    if (mainInfluencer != cl)
                    {
                        if (influencerChangedEvent != null)
                        {
                            influencerChangedEvent(GMData.GMDataScript.GetClanData(cl.factionID));
                        }

                        retVal = true;
                    }

                    mainInfluencer = cl;
                }

                combinedClanInfluenceDic.Remove(cl.factionID);
            }
        }
        return retVal;
    }

    /// <summary>
    /// Returns the live slot array itself, so changes made by the caller affect this cell.
    /// </summary>
    public ClanInfluence[] GetInfluences()
    {
        return influencers;
    }

    /// <summary>
    /// Reads three entries from newInfluencers starting at startAt. Null or faction-0 entries leave
    /// the existing slot as it is. Any entry above controlInfluence becomes the controller and
    /// fires the event, even if it already held control; mainInfluencer is only set here, never
    /// cleared.
    /// </summary>
    public void SyncInfluencers(ClanInfluence[] newInfluencers, int startAt)
    {
        for (int i = 0; i < 3; i++)
        {
            ClanInfluence cl = newInfluencers[i + startAt];
            if (cl != null && cl.factionID != 0)
            {
                influencers[i] = cl;
                if (cl.influence > controlInfluence)
                {
                    mainInfluencer = cl;
                    if (influencerChangedEvent != null)
                    {
                        influencerChangedEvent(GMData.GMDataScript.GetClanData(cl.factionID));
                    }
                }
            }
        }
    }

    /// <summary>
    /// influence stays within 0–1000 after ApplyInfluence's clamp.
    /// </summary>
    [Serializable]
    public class ClanInfluence
    {
        public ulong factionID;
        public int influence;
    }
    
    [Serializable]
    public class ShipSpawn
    {
        public TextAsset airship;
        public int spawnOdds;
        public bool starterShipSafe;

        /// <summary>
        /// Converts the airship asset's bytes into save data on every call.
        /// </summary>
        public SaveData3 GetShip()
        {
            return AirshipGenerator.TextToSave(airship.bytes);
        }

        /// <summary>
        /// Weighted roll: odds 5, 0 and 2 total 7, so rolls 0–4 pick the first entry and 5–6 the
        /// third; zero-odds entries are never picked. An empty set or all-zero odds returns null
        /// with bounty 0.
        /// </summary>
        public static SaveData3 RollOnSpawnSet(ShipSpawn[] spawnSet, out int bounty)
        {
            int totalOdds = 0;
            
            foreach (var ss in spawnSet)
            {
                totalOdds += ss.spawnOdds;
            }

            int roll = UnityEngine.Random.Range(0, totalOdds);
            totalOdds = 0;
            
            foreach (var ss in spawnSet)
            {
                totalOdds += ss.spawnOdds;
                if (roll < totalOdds)
                {
                    bounty = ss.bounty;
                    return ss.GetShip();
                }
            }

            bounty = 0;
            return null;
        }

        /// <summary>
        /// Bounty handed out for this spawn unless a caller zeroes it.
        /// </summary>
        public int bounty = 10;
    }

    /// <summary>
    /// Uses Transform spawn points; used for installation spawns and siege waves.
    /// </summary>
    [Serializable]
    public class SpawnSet
    {
        public ShipSpawn[] shipSpawns;
        public Transform[] spawnPoints;
        public int odds;
        public bool starterShipSafe;
    }
    
    /// <summary>
    /// Like SpawnSet but stores plain positions and rotations, which SpawnAirshipFromSet adds to
    /// the cell's position.
    /// </summary>
    [Serializable]
    public class SpawnSetSimple
    {
        public ShipSpawnList shipSpawns;
        public SimpleSpawnPoint[] spawnPoints;
        public int odds;
        public bool starterShipSafe;
    }
    
    [Serializable]
    public struct SimpleSpawnPoint
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    [Serializable]
    public class ExpeditionSiege
    {
        public ShipSpawn fortress;
        public Transform fortressSpawn; 
        public Transform shipSpawn;
        public SpawnSet[] waveSpawns;

        public bool allowLandships;
        public bool allowWatercraft = true;


    }
    
    /// <summary>
    /// A class, so dictionary entries in ApplyInfluence share and change the same object; that is
    /// why the incoming stacks are copied first.
    /// </summary>
    [Serializable]
    public class InfluenceStack
    {
        public ulong clanID;
        public int inf;

        public InfluenceStack()
        {
        }

        public InfluenceStack(ulong clanID, int inf)
        {
            this.inf = inf;
            this.clanID = clanID;
        }
    }
}
