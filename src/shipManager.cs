/*
 * Builds a ship's physics body from its parts and then drives it each physics step. Parts call the
 * Subscribe, Condense and Add methods while AirshipGenerator creates them. FinishBuild initializes
 * the parts, fixes mass, inertia and size, combines the meshes and sets done; until then
 * FixedUpdate and Update do nothing. Each step, the parts' pressure draws and capacitor callbacks
 * set efficiency, and the controls come from the helm's playerInput fields or the autopilot. Every
 * force is then scaled and applied on the side with authority, and the per-step force sums are
 * cleared. Server-side changes such as bounty, buffs, AI gunners and refills are applied locally
 * first, then sent to clients through commands.cmds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

/// <summary>
/// The ship root: its parts register lift, thrust, pressure draw and the like here as they
/// initialize; each physics step it balances pressure, takes the helm's (or the autopilot's)
/// controls and applies the parts' forces to its Rigidbody. It also keeps the ship's team,
/// bounty, buffs, damage timing and combined meshes.
/// </summary>
public class shipManager : NetworkBehaviour
{
    /// <summary>
    /// Each subscriber adds its own draw to the shared int passed by ref, so invoking the multicast
    /// delegate sums all draws.
    /// </summary>
    public delegate void PressureDraw(ref int draw);
    public delegate void ShipEvent(shipManager sm);

    /// <summary>
    /// A set of sources played by type: weapon sounds per group, and sounds lent out to parts.
    /// </summary>
    [Serializable]
    public class AudioSet
    {
        public AudioSource[] audios = new AudioSource[0];

        /// <summary>
        /// A source already playing isn't restarted, so repeated requests in one volley don't cut
        /// it off; type must be a valid index into audios.
        /// </summary>
        public void RequestPlay(int type)
        {
            if (!audios[type].isPlaying)
            {
                audios[type].Play();
            }
        }
    }

    [NonSerialized] public shipProps sProps;
    [NonSerialized] public Rigidbody rb;
    [NonSerialized] public NetworkIdentity networkIdentity;
    [NonSerialized] public syncPos positionSync;
    [NonSerialized] public AutoPilot aiBrain;

    public int team;
    public int spawnedOnTeam;
    public bool isAI;
    public GameObject pilot;
    [NonSerialized] public shipManager master;
    /// <summary>
    /// How many masters sit above this ship: Enslave sets it one above its master's, so a ship
    /// towed by a ship that is itself towed has depth 2.
    /// </summary>
    [NonSerialized] public int slaveDepth;
    [NonSerialized] public bool slavedControls;
    /// <summary>
    /// Above zero, an AI ship takes the playerInput fields instead of steering itself
    /// (SetControls).
    /// </summary>
    [NonSerialized] public int overrideAI;
    [NonSerialized] public ulong originalCreator;
    [NonSerialized] public bool captainSpawningIn;

    // 0 is close to the camera; 4 is a ship no camera sees (a server).
    [NonSerialized] public int qualityLevel = 4;
    /// <summary>
    /// The share of the parts' pressure demand that is met, from 0 to 1; every thruster's force is
    /// multiplied by it.
    /// </summary>
    [NonSerialized] public float efficiency = 1f;

    // Pressure is balanced each physics step: engines supply pressureMax, the parts' draws make
    // pressureReq, capacitors store a surplus or cover a shortfall (capacitorPressure).
    [NonSerialized] public int pressureMax;
    [NonSerialized] public int pressureReq;
    [NonSerialized] public int capacitorPressure;
    /// <summary>
    /// Reset to zero at the start of each BalancePressure, before the capacitor callbacks run.
    /// </summary>
    [NonSerialized] public uint availableCapcitorPressure;
    public Action giveCapacitorPressure;
    public Action getCapacitorPressure;
    private PressureDraw draws;

    // Lift in tonnes held up, at the centre of lift CoL (ship space).
    [NonSerialized] public int totalLift;
    [NonSerialized] public Vector3 CoL;
    [NonSerialized] public int BalCt;
    [NonSerialized] public float submersibleBuoyancy;
    // Forces in ship space added by parts and other ships, applied and cleared each step.
    [NonSerialized] public Vector3 totalRelativeRawForce;
    [NonSerialized] public Vector3 totalRelativeForce;
    [NonSerialized] public Vector3 localUp = Vector3.up;
    [NonSerialized] public float worldYVelocity;
    public Vector3 wind;

    // The helm writes playerInput*; each step they (or the autopilot) become the controls.
    [NonSerialized] public float playerInputFThrust, playerInputVTurn, playerInputULift;
    [NonSerialized] public bool playerInputFirePort, playerInputFireStarboard, playerInputFireForward, playerInputFireAft;
    /// <summary>
    /// The controls in effect this step, copied by SetControls from the helm inputs or set by the
    /// autopilot's Steer.
    /// </summary>
    [NonSerialized] public float fThrust, vTurn, uLift;
    [NonSerialized] public bool firePort, fireStarboard, fireForward, fireAft;
    /// <summary>
    /// Eases toward vTurn times 45 at 90 per second, so a full turn input takes half a second to go
    /// from 0 to 45.
    /// </summary>
    [NonSerialized] public float turnTime;
    [NonSerialized] public bool maintainAltitude;
    [NonSerialized] public float altitudeMaintainLift;
    [NonSerialized] public AICrewOrderType crewOrders;
    [NonSerialized] public int targetingAggression;
    /// <summary>
    /// One owner per weapon group 0 to 3; an empty entry falls back to the pilot.
    /// </summary>
    private readonly GameObject[] weaponGroupOwners = new GameObject[4];

    public AudioSet[] WeaponAudios = new AudioSet[0];
    public AudioSet rentASound;
    public AudioSource propSpin;
    public AudioSource autoRepairSound;
    public AudioSource engineDestroyedSound;
    public Material universalPartMaterial;

    public ShipEvent shipDestroyedCallback;

    [NonSerialized] public int bounty;
    [NonSerialized] public int startBounty;
    [NonSerialized] public int collectedBounty;
    [NonSerialized] public bool everHadABounty;
    [NonSerialized] public playerHP lastDamagedBy;
    /// <summary>
    /// Starts far in the past so a fresh ship does not count as recently damaged.
    /// </summary>
    [NonSerialized] public float timeLastDamaged = -1000f;
    [NonSerialized] public float timeLastDamagedExtract = -1000f;
    public float recentDamageTime = 30f;

    [NonSerialized] public float dmgBuff = 1f;
    [NonSerialized] public float hpBuff = 1f;
    [NonSerialized] public syncEffects.ShipBuffEffects buffEffect;
    /// <summary>
    /// The hp multiplier the parts' hp currently carry; ApplyHpBuff scales by the ratio of the new
    /// buff to this.
    /// </summary>
    private float appliedHpBuff = 1f;
    public float accuracyMultiplier = 1f;
    [NonSerialized] public int firepower;
    [NonSerialized] public int captainAimableFirepower;
    [NonSerialized] public List<shipPart> firepowerParts = new List<shipPart>();

    [NonSerialized] public int livingParts;
    [NonSerialized] public int partCount;
    [NonSerialized] public bool combinesComplete;
    [NonSerialized] public bool doRebuildCombines;
    /// <summary>
    /// Per mesh group, the ship-space vertices the combined meshes are rebuilt from; each renderer
    /// owns the range vStart to vEnd in its group.
    /// </summary>
    [NonSerialized] public Vector3[][] combineVerts = new Vector3[0][];
    private readonly List<GroupableRend> groupables = new List<GroupableRend>();
    private Mesh[] combinedMeshes = new Mesh[0];

    [NonSerialized] public int[] colorSwapsApplied = new int[0];
    private Texture2D palette;

    public int special;
    [NonSerialized] public bool playerFortress;
    [NonSerialized] public bool canFastTravel;
    [NonSerialized] public bool waterCraft;
    [NonSerialized] public bool siegeShip;
    [NonSerialized] public bool serverDistributed;
    [NonSerialized] public bool extracted;
    [NonSerialized] public bool despawned;
    [NonSerialized] public bool cleanedUp;
    [NonSerialized] public bool dontDespawnForSoloTransition;
    [NonSerialized] public float rammingCD;
    public float maxRamDamage = 3000f;

    [NonSerialized] public Vector2Int currentCell;
    private bool inCell;
    private float cellTimer;
    [NonSerialized] public List<shipManager> nearbyShips = new List<shipManager>();
    public float nearbyRange = 400f;

    private bool done;
    private Action finalize;
    /// <summary>
    /// One shared data object per part type, created on first request and ticked from Update and
    /// FixedUpdate.
    /// </summary>
    private readonly Dictionary<Type, ShipWidePartData> shipWideData = new Dictionary<Type, ShipWidePartData>();
    private float startMass;
    private int startLift, startEngines;
    private toolCabinent[] toolCabinents = new toolCabinent[0];
    /// <summary>
    /// Counts as built, index-matched with toolCabinents and scrapBoxes; the refill methods top up
    /// to these.
    /// </summary>
    private int[] fullTools = new int[0];
    private scrapBox[] scrapBoxes = new scrapBox[0];
    private float[] fullScrap = new float[0];

    public int capacitorCount => sProps.capacitors.Count;
    public float damageMultiplier => dmgBuff;
    // A ship that flies a bounty from the start (a pirate flag) marks its team with a skull bounty.
    public bool skullBounty => startBounty > 0;

    private void Awake()
    {
        sProps = GetComponent<shipProps>();
        sProps.sm = this;
        rb = GetComponent<Rigidbody>();
        networkIdentity = GetComponent<NetworkIdentity>();
        positionSync = GetComponent<syncPos>();
        // Each ship recolours its own copy (ApplyPaletteSwap).
        if (universalPartMaterial)
        {
            universalPartMaterial = new Material(universalPartMaterial);
        }
    }

    private void Start()
    {
        // Registered here and removed in OnDestroy; Update scans this list for nearby ships.
        GMData.GMDataScript.allAirships.Add(this);
    }

    public bool IsDone()
    {
        return done;
    }

    public bool HasAuthority()
    {
        // A ship no client owns is driven by the server; an owned one is driven by its owning
        // client.
        return hasAuthority || (isServer && networkIdentity.clientAuthorityOwner == null);
    }

    public void SubscribeDraw(PressureDraw d)
    {
        draws += d;
    }

    public void UnsubscribeDraw(PressureDraw d)
    {
        draws -= d;
    }

    public void SubscribeFinalize(Action a)
    {
        // Callbacks subscribed before FinishBuild run once at its end; a subscription made
        // afterwards is stored but not run by FinishBuild.
        finalize += a;
    }

    public T GetShipWidePartData<T>() where T : ShipWidePartData, new()
    {
        if (!shipWideData.TryGetValue(typeof(T), out ShipWidePartData d))
        {
            // The instance is stored before Create runs, so a call back into this method from
            // Create gets the same object rather than a second one.
            shipWideData[typeof(T)] = d = new T();
            d.Create(this);
        }
        return (T)d;
    }

    #region Build
    public void Condense(GroupableRend[] rends)
    {
        // Must happen before FinishBuild: CombineMeshes folds only the renderers gathered by then.
        groupables.AddRange(rends);
    }

    /// <summary>
    /// Called by AirshipGenerator once every part exists: initializes the parts, sums their mass,
    /// centre of mass and inertia into the Rigidbody, measures the ship, combines the meshes and
    /// runs the finalize callbacks.
    /// </summary>
    public void FinishBuild()
    {
        partCount = sProps.parts.Length;
        // Initializing every part first lets the parts register lift, engines and draws, so the
        // totals read below are complete.
        foreach (shipPart sp in sProps.parts)
        {
            sp.initialize?.Invoke();
        }

        float mass = 0f;
        Vector3 com = Vector3.zero;
        // The bounds start at the first part's position with zero size, so the ship's origin isn't
        // counted unless a part sits there.
        Bounds bounds = new Bounds(sProps.parts.Length > 0 ? sProps.parts[0].transform.localPosition : Vector3.zero, Vector3.zero);
        foreach (shipPart sp in sProps.parts)
        {
            mass += sp.props.mass;
            com += sp.props.mass * sp.localCenterOfMass;
            if (!sp.standalone) bounds.Encapsulate(sp.transform.localPosition);
        }
        // A mass-weighted mean: 2 t at z 0 and 1 t at z 3 give z 1. The floor keeps a massless
        // ship from dividing by zero.
        com /= Mathf.Max(mass, 0.001f);
        // Point masses about the centre of mass, the same terms shipPart removes when a part dies.
        Vector3 inertia = Vector3.zero;
        foreach (shipPart sp in sProps.parts)
        {
            Vector3 d = sp.localCenterOfMass - com;
            // Each part adds its mass times its squared distance from each axis: 1 t at (0,0,2)
            // from the centre adds 4 about x and y, and nothing about z.
            inertia += sp.props.mass * new Vector3(d.y * d.y + d.z * d.z, d.x * d.x + d.z * d.z, d.x * d.x + d.y * d.y);
        }
        rb.mass = startMass = Mathf.Max(mass, 0.001f);
        rb.centerOfMass = com;
        // Adding the mass on each axis keeps every component above zero, even for a one-part ship
        // whose point-mass sum is zero.
        rb.inertiaTensor = inertia + Vector3.one * rb.mass;

        sProps.geoCenter = bounds.center;
        sProps.width = bounds.size.x + 1f;
        sProps.length = bounds.size.z + 1f;
        sProps.berth = Mathf.Max(Mathf.Max(sProps.width, sProps.length), bounds.size.y + 1f);
        // Half-extents from the ship origin, taking the larger side per axis: parts spanning x -3
        // to 5 give 5.5 here, while width is 9.
        sProps.size = new Vector3(Mathf.Max(-bounds.min.x, bounds.max.x), Mathf.Max(-bounds.min.y, bounds.max.y), Mathf.Max(-bounds.min.z, bounds.max.z)) + Vector3.one * 0.5f;
        if (sProps.buildInstructions != null)
        {
            sProps.shipCost = buildPrefabs.bpf.GetShipCostFromSave(sProps.buildInstructions.save);
        }

        // Baselines for CheckIfDisabled and the refills, taken after every part has registered.
        startLift = totalLift;
        startEngines = sProps.engineCount;
        // A ship with no lift but with starting buoyancy counts as a water craft.
        waterCraft = totalLift <= 0 && sProps.startBuoyancy > 0;
        toolCabinents = GetComponentsInChildren<toolCabinent>();
        fullTools = Array.ConvertAll(toolCabinents, t => t.toolCount);
        scrapBoxes = GetComponentsInChildren<scrapBox>();
        fullScrap = Array.ConvertAll(scrapBoxes, s => s.scrapCount);

        // Buffs granted before the build are applied now, since ApplyBuffClient skips the hp
        // scaling until done.
        ApplyHpBuff();
        CombineMeshes();
        done = true;
        // The callback list is detached before it runs, so a callback that subscribes again isn't
        // run in this pass.
        Action callbacks = finalize;
        finalize = null;
        callbacks?.Invoke();
    }

    /// <summary>
    /// Folds the part renderers into one mesh per mesh group (vertices in ship space); a dead
    /// part's range is zeroed (shipPart) and the meshes are refreshed in LateUpdate.
    /// </summary>
    private void CombineMeshes()
    {
        int groups = 0;
        foreach (GroupableRend g in groupables)
        {
            // The group count is one more than the highest meshGroup; groups no renderer uses end
            // up with empty meshes.
            groups = Mathf.Max(groups, g.meshGroup + 1);
        }
        List<Vector3>[] verts = new List<Vector3>[groups];
        Material[] materials = new Material[groups];
        foreach (GroupableRend g in groupables)
        {
            List<Vector3> v = verts[g.meshGroup] ??= new List<Vector3>();
            g.vStart = v.Count;
            foreach (Vector3 p in g.GetComponent<MeshFilter>().sharedMesh.vertices)
            {
                // Vertices are moved into ship space because the combined object sits at the
                // ship's origin with no rotation or scale of its own.
                v.Add(transform.InverseTransformPoint(g.transform.TransformPoint(p)));
            }
            g.vEnd = v.Count;
            Renderer r = g.GetComponent<Renderer>();
            // The first renderer seen in a group decides that group's material.
            materials[g.meshGroup] ??= r.sharedMaterial;
            // The part renderers are hidden; from here on only the combined meshes draw.
            r.enabled = false;
        }
        combineVerts = new Vector3[groups][];
        combinedMeshes = new Mesh[groups];
        for (int i = 0; i < groups; i++)
        {
            combineVerts[i] = verts[i] == null ? new Vector3[0] : verts[i].ToArray();
            GameObject go = new GameObject("Combined " + i);
            go.transform.SetParent(transform, false);
            go.AddComponent<MeshFilter>().sharedMesh = combinedMeshes[i] = new Mesh { vertices = combineVerts[i] };
            go.AddComponent<MeshRenderer>().sharedMaterial = materials[i];
        }
        combinesComplete = true;
    }
    #endregion

    #region Physics
    private void FixedUpdate()
    {
        if (!done)
        {
            return;
        }
        BalancePressure();
        foreach (ShipWidePartData d in shipWideData.Values)
        {
            d.FixedUpdate();
        }
        // The cooldown only counts down while positive; the step that takes it to zero or below
        // lets the rams hit parts again.
        if (rammingCD > 0 && (rammingCD -= Time.fixedDeltaTime) <= 0)
        {
            foreach (Ram r in sProps.rams)
            {
                r.ResetHitParts();
            }
        }

        // Only the side with authority moves the ship; a ship towed by another follows its master.
        rb.isKinematic = !HasAuthority() || master;
        if (!rb.isKinematic)
        {
            SetControls();
            ApplyForces();
        }
        // Cleared every step, whether the ship moved or not, so forces added by parts don't pile
        // up across steps.
        totalRelativeForce = totalRelativeRawForce = Vector3.zero;
    }

    private void BalancePressure()
    {
        pressureReq = 0;
        // Draws are summed fresh each step, so a part that stops drawing stops counting at once.
        draws?.Invoke(ref pressureReq);
        capacitorPressure = 0;
        availableCapcitorPressure = 0;
        if (pressureReq > pressureMax)
        {
            // Under a shortfall the get callbacks run, otherwise the give callbacks; what they
            // leave in capacitorPressure counts toward supply below.
            getCapacitorPressure?.Invoke();
        }
        else
        {
            giveCapacitorPressure?.Invoke();
        }
        // Example: 100 supplied, 20 from capacitors and 150 demanded give 0.8; with no demand the
        // result is 1, and a surplus is clamped to 1.
        efficiency = pressureReq > 0 ? Mathf.Clamp01((float)(pressureMax + capacitorPressure) / pressureReq) : 1f;
    }

    private void SetControls()
    {
        // The autopilot steers only an AI ship that has a brain and no override; otherwise the
        // helm's inputs are copied in.
        if (isAI && overrideAI <= 0 && aiBrain)
        {
            aiBrain.Steer();
        }
        else
        {
            fThrust = playerInputFThrust;
            vTurn = playerInputVTurn;
            // Holding altitude applies only while the lift input is zero; any lift input overrides
            // it.
            uLift = maintainAltitude && playerInputULift == 0 ? altitudeMaintainLift : playerInputULift;
            firePort = playerInputFirePort;
            fireStarboard = playerInputFireStarboard;
            fireForward = playerInputFireForward;
            fireAft = playerInputFireAft;
        }
        foreach (fixedCannon fc in sProps.fixedCannons)
        {
            // Fixed cannons fire only while their group's fire flag is set; a group outside 0 to 3
            // never fires.
            fc.sp.active = GetWeaponGroup(fc.sp.groupNum);
        }
        turnTime = Mathf.MoveTowards(turnTime, vTurn * 45f, 90f * Time.fixedDeltaTime);
    }

    private void ApplyForces()
    {
        float g = -Physics.gravity.y;
        localUp = transform.InverseTransformDirection(Vector3.up);
        worldYVelocity = rb.velocity.y;

        // Forward props also steer by thrusting unevenly; side props turn by where they sit.
        foreach (propellor p in sProps.thrustParts)
        {
            Vector3 arm = p.localThrustPoint - rb.centerOfMass;
            // sideMode 0 is forward thrust steered by side: with thrust 1 and turn 0.5, a prop at
            // positive x gets 0.5 and one at negative x gets 1.5, clamped to 1. sideMode 1 turns
            // by fore or aft position; any other mode gives lift.
            float power = p.sideMode == 0 ? fThrust - vTurn * Mathf.Sign(arm.x) : p.sideMode == 1 ? vTurn * Mathf.Sign(arm.z) : uLift;
            // The clamped power becomes a target from -150 to 150 for the prop's spool.
            p.SpoolToDesiredSpeed((int)(Mathf.Clamp(power, -1f, 1f) * 150f));
            p.GetThrust();
            rb.AddForceAtPosition(transform.TransformDirection(p.thrust) * efficiency, transform.TransformPoint(p.localThrustPoint));
        }
        foreach (ballast b in sProps.uThrustParts)
        {
            b.GetThrust();
            rb.AddForceAtPosition(transform.TransformDirection(b.thrust) * efficiency, transform.TransformPoint(b.localThrustLocation));
        }

        // Balloons hold up totalLift tonnes, fading over the 50 m above the altitude ceiling.
        float air = 1f - Mathf.Clamp01((rb.position.y - GMData.GMDataScript.ceilingStart) / 50f);
        // air is 1 up to ceilingStart and 0 from 50 m above it: at 25 m over the ceiling, lift is
        // halved.
        rb.AddForceAtPosition(Vector3.up * (totalLift * g * air), transform.TransformPoint(CoL));

        // Hulls float by their buoyancy (tonnes per metre under water), submersibles by theirs.
        Vector3 worldCom = transform.TransformPoint(rb.centerOfMass);
        float depth = GMData.GMDataScript.GetSeaLevel(worldCom) - worldCom.y;
        if (depth > 0)
        {
            // Depth is capped at 1, so hull buoyancy is full once the centre of mass is a metre
            // under water; submersibleBuoyancy isn't scaled by depth.
            rb.AddForce(Vector3.up * (g * (sProps.startBuoyancy * Mathf.Min(depth, 1f) + submersibleBuoyancy)));
            // The water holds back a hull's rise and fall (a second's worth of its buoyancy), so it comes to rest.
            rb.AddForce(Vector3.down * (rb.velocity.y * g * sProps.startBuoyancy * Mathf.Min(depth, 1f)));
        }

        // Drag works against the air, so the wind carries the ship along.
        rb.AddForce(wind * (rb.drag * rb.mass));
        rb.AddRelativeForce(totalRelativeForce);
    }
    #endregion

    private void Update()
    {
        if (!done)
        {
            return;
        }
        foreach (ShipWidePartData d in shipWideData.Values)
        {
            d.Update();
        }
        UpdateQuality();
        // Once a second, the cell is updated and nearbyShips is rebuilt, comparing squared
        // distances, so a range of 400 means under 160000. The ship is within range of itself, so
        // it appears in its own list.
        if ((cellTimer -= Time.deltaTime) <= 0)
        {
            cellTimer = 1f;
            UpdateCell();
            nearbyShips.Clear();
            foreach (shipManager s in GMData.GMDataScript.allAirships)
            {
                if (s && (s.transform.position - transform.position).sqrMagnitude < nearbyRange * nearbyRange)
                {
                    nearbyShips.Add(s);
                }
            }
        }
    }

    private void LateUpdate()
    {
        // Parts only set doRebuildCombines, so any number of changes in one frame cost a single
        // upload per mesh here.
        if (doRebuildCombines && combinesComplete)
        {
            doRebuildCombines = false;
            for (int i = 0; i < combinedMeshes.Length; i++)
            {
                combinedMeshes[i].vertices = combineVerts[i];
            }
        }
    }

    /// <summary>
    /// Detail by distance to the main camera; parts hide their hideFromDistance renderers beyond
    /// level 1.
    /// </summary>
    private void UpdateQuality()
    {
        Camera cam = Camera.main;
        float d = cam ? (cam.transform.position - transform.position).magnitude : float.MaxValue;
        // Example: 200 m away gives 1 and 1000 m gives 3; with no main camera the distance is
        // float.MaxValue and the level is 4.
        int q = d < 150f ? 0 : d < 400f ? 1 : d < 900f ? 2 : cam ? 3 : 4;
        // Renderers are touched only when the level changes, not every frame.
        if (q == qualityLevel)
        {
            return;
        }
        qualityLevel = q;
        foreach (shipPart sp in sProps.parts)
        {
            if (sp && sp.hideFromDistance != null)
            {
                foreach (Renderer r in sp.hideFromDistance.renderers)
                {
                    // Levels 0 and 1 show these renderers; levels 2 and above hide them.
                    r.enabled = q < 2;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the cell grid told which cell the ship is in and which 3x3 block it is near.
    /// </summary>
    private void UpdateCell()
    {
        if (!CellManager.cellManager)
        {
            return;
        }
        Vector2Int cell = CellManager.cellManager.GetCellOfPosition(transform.position);
        // Nothing is re-registered while the ship stays in its cell.
        if (inCell && cell == currentCell)
        {
            return;
        }
        // On the first call there is no old cell, so the new cell is passed as both.
        CellManager.cellManager.RegisterShipInCell(this, inCell ? currentCell : cell, cell);
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                if (inCell)
                {
                    // Old neighbours are dropped before new ones are added, so a cell in both
                    // blocks ends up registered.
                    CellManager.cellManager.UnregisterShipNearbyCell(this, currentCell + new Vector2Int(x, y));
                }
                CellManager.cellManager.RegisterShipNearbyCell(this, cell + new Vector2Int(x, y));
            }
        }
        currentCell = cell;
        inCell = true;
    }

    #region Weapon groups
    /// <summary>
    /// Groups 0 to 3 are port, starboard, forward and aft.
    /// </summary>
    public bool GetWeaponGroup(int group)
    {
        switch (group)
        {
            case 0: return firePort;
            case 1: return fireStarboard;
            case 2: return fireForward;
            case 3: return fireAft;
            default: return false;
        }
    }

    public void SetWeaponGroupOwner(int group, GameObject owner)
    {
        // A part in no group (-1) has nothing to own.
        if (group >= 0 && group < 4)
        {
            weaponGroupOwners[group] = owner;
        }
    }

    /// <summary>
    /// The player manning the group, or else the pilot.
    /// </summary>
    public GameObject GetWeaponGroupOwner(int group)
    {
        return group >= 0 && group < 4 && weaponGroupOwners[group] ? weaponGroupOwners[group] : pilot;
    }

    public void IncreaseFirepower(int fp)
    {
        firepower += fp;
    }

    public void AddFirepowerPart(shipPart sp)
    {
        firepowerParts.Add(sp);
    }

    public void IncreaseCaptainAimableFirepower(int fp)
    {
        captainAimableFirepower += fp;
    }

    public void AddAIGunner()
    {
        foreach (shipPart sp in sProps.parts)
        {
            turret t = sp.GetComponent<turret>();
            // Only the first living turret with no AI and no user is manned; the method returns
            // after one.
            if (t && sp.alive && !t.isAI && !t.user)
            {
                // Applied on the server at once, then sent to clients as a sync entry for that
                // part.
                AddAIGunnerClient(sp.partNum);
                shipPart.BuildableSyncMessage m = new shipPart.BuildableSyncMessage(gameObject, commands.cmds);
                m.AddEntry(sp.partNum, 16);
                commands.cmds.CallRpcSendSyncBatch(m.GetFinal());
                return;
            }
        }
    }

    public void AddAIGunnerClient(ushort partNum)
    {
        turret t = sProps.parts[partNum].GetComponent<turret>();
        t.isAI = true;
        t.DetermineIfActive();
    }

    public void RemoveAIGunner()
    {
        foreach (shipPart sp in sProps.parts)
        {
            turret t = sp.GetComponent<turret>();
            if (t && t.isAI)
            {
                t.isAI = false;
                t.DetermineIfActive();
                return;
            }
        }
    }

    public bool VerifyTarget(shipManager s)
    {
        // A target must exist, be another ship, be fully built, not be destroyed and not be a
        // player fortress.
        return s && s != this && s.done && !s.sProps.destroyed && !s.playerFortress;
    }

    public Vector3 GetWorldCOM(Vector3 offset)
    {
        return transform.TransformPoint(rb.centerOfMass + offset);
    }

    /// <summary>
    /// The mass the ship was built with, in kilograms.
    /// </summary>
    public int GetStartMass()
    {
        // startMass is in tonnes: 2.5 gives 2500.
        return Mathf.RoundToInt(startMass * 1000f);
    }
    #endregion

    #region Parts
    public void AddCapacitor(Capacitor c)
    {
        sProps.capacitors.Add(c);
    }

    public void RemoveCapacitor(Capacitor c)
    {
        sProps.capacitors.Remove(c);
    }

    public void decreaseRootCt()
    {
        sProps.rootCt--;
    }

    /// <summary>
    /// Auto repairs of the group that are off cooldown each try one repair wave.
    /// </summary>
    public void ActivateAutoRepairs(int group)
    {
        foreach (AutoRepair ar in sProps.autoRepairs)
        {
            // The cooldown restarts only when RepairWave reports that a repair happened.
            if (ar.sp.groupNum == group && ar.sp.alive && ar.cooldownTimer <= 0 && ar.RepairWave(Time.time))
            {
                ar.cooldownTimer = ar.cooldown;
            }
        }
    }

    public void PlayEngineDestroyedSound(Vector3 position)
    {
        engineDestroyedSound.transform.position = position;
        engineDestroyedSound.Play();
    }

    public float ClampRamDamage(float damage)
    {
        return Mathf.Min(damage, maxRamDamage);
    }

    /// <summary>
    /// A ship is beaten once its last engine is gone or half of its lift is lost.
    /// </summary>
    public void CheckIfDisabled()
    {
        // startLift / 2 is integer division: with 11 lift at the start the ship is beaten below 5,
        // so at 5 it still flies. Ships built with no engines or no lift skip that test.
        if ((startEngines > 0 && sProps.engineCount <= 0) || (startLift > 0 && totalLift < startLift / 2))
        {
            Defeat();
        }
    }

    public void Defeat()
    {
        // Defeat runs once; later calls don't raise shipDefeatedEvent again.
        if (sProps.defeated)
        {
            return;
        }
        sProps.defeated = true;
        sProps.shipDefeatedEvent?.Invoke(this);
    }

    public void EjectJoints()
    {
        foreach (JointLinker jl in GetComponentsInChildren<JointLinker>())
        {
            if (jl.connected)
            {
                jl.Eject();
            }
        }
    }

    public void Enslave(shipManager m)
    {
        master = m;
        slavedControls = true;
        // A master with depth 0 gives this ship depth 1.
        slaveDepth = m.slaveDepth + 1;
    }

    public void DesignateSiegeShip()
    {
        siegeShip = true;
    }

    public void ServerSetExtracted()
    {
        extracted = true;
    }
    #endregion

    #region Services
    /// <summary>
    /// Server: heals every damaged living part by a third of its max hp; false once nothing
    /// needed it.
    /// </summary>
    public bool RepairShip()
    {
        bool repaired = false;
        foreach (shipPart sp in sProps.parts)
        {
            if (sp.alive && sp.hp < sp.props.maxHp)
            {
                // Negative damage heals: maxHp 100 heals 33, and a part with maxHp 2 still gets 1.
                commands.cmds.DamagePart(sp, -Mathf.Max(1, sp.props.maxHp / 3));
                repaired = true;
            }
        }
        // False when every living part was already at full hp.
        return repaired;
    }

    /// <summary>
    /// Server: one tool back into each cabinet short of what it was built with.
    /// </summary>
    public bool RefillTools()
    {
        List<Component> refilled = new List<Component>();
        for (int i = 0; i < toolCabinents.Length; i++)
        {
            // One tool per call, so a cabinet three short needs three calls.
            if (toolCabinents[i] && toolCabinents[i].toolCount < fullTools[i])
            {
                toolCabinents[i].toolCount++;
                refilled.Add(toolCabinents[i]);
            }
        }
        return SyncParts(refilled);
    }

    /// <summary>
    /// Server: each scrap box short of what it was built with gets up to amount back.
    /// </summary>
    public bool RefillScrap(int amount)
    {
        List<Component> refilled = new List<Component>();
        for (int i = 0; i < scrapBoxes.Length; i++)
        {
            if (scrapBoxes[i] && scrapBoxes[i].scrapCount < fullScrap[i])
            {
                // Capped at the built amount: 7 of 10 with amount 5 becomes 10.
                scrapBoxes[i].scrapCount = Mathf.Min(fullScrap[i], scrapBoxes[i].scrapCount + amount);
                refilled.Add(scrapBoxes[i]);
            }
        }
        return SyncParts(refilled);
    }

    // Sends the parts' sync entries to every client; false when there were no parts.
    private bool SyncParts(List<Component> changed)
    {
        if (changed.Count == 0)
        {
            return false;
        }
        shipPart.BuildableSyncMessage m = new shipPart.BuildableSyncMessage(gameObject, commands.cmds);
        foreach (Component c in changed)
        {
            c.GetComponent<shipPart>().syncState?.Invoke(m);
        }
        // Parts with no sync callback add nothing; the method still returns true because counts
        // changed.
        if (m.GetSize() > 0)
        {
            commands.cmds.CallRpcSendSyncBatch(m.GetFinal());
        }
        return true;
    }

    /// <summary>
    /// Empties the cargo pads; the parcels are destroyed or, with destroyParcels false, left
    /// loose. keepOnPads leaves them where they are.
    /// </summary>
    public void DestroyCargoOnShip(bool destroyParcels, bool keepOnPads)
    {
        foreach (CargoPad pad in sProps.cargoPads)
        {
            for (int i = 0; i < pad.GetCapacity(); i++)
            {
                if (pad.SlotOccupied(i))
                {
                    GameObject parcel = pad.GetCargoInSlot(i).gameObject;
                    // Without keepOnPads the parcel is first taken out of its slot; without
                    // destroyParcels it is then left loose.
                    if (!keepOnPads)
                    {
                        pad.RemoveCargoFromSlot(parcel);
                    }
                    if (destroyParcels)
                    {
                        Destroy(parcel);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Debug: fills every cargo pad with random cargo-ship cargo.
    /// </summary>
    public void FillCargoHoldWithJunk()
    {
        foreach (CargoPad pad in sProps.cargoPads)
        {
            while (pad.CanAcceptMoreCargo())
            {
                int id = CargoParcel.SpawnParcel(buildPrefabs.bpf.GetRandomShipCargo(), pad.transform.position);
                // Stops on a failed spawn (a negative id) or a refused parcel, so a pad that won't
                // take cargo can't loop forever.
                if (id < 0 || !pad.ForceAddCargo(CargoParcel.GetParcel(id)))
                {
                    break;
                }
            }
        }
    }
    #endregion

    #region Bounty, damage and buffs
    public void GiveBounty(int amount)
    {
        // Applies the new total on the server first, then sends the total rather than the
        // increment, so clients end up equal.
        AddClientBounty(bounty + amount);
        commands.cmds.CallRpcSyncBounty(gameObject, bounty);
    }

    public void AddClientBounty(int total)
    {
        bounty = total;
        // Stays true once any positive total has been seen, even after the bounty drops back to
        // zero.
        everHadABounty |= total > 0;
    }

    public void DamageByPlayer(playerHP p)
    {
        lastDamagedBy = p;
    }

    public void SetRecentlyDamaged(float time, bool countsForExtraction)
    {
        timeLastDamaged = time;
        if (countsForExtraction)
        {
            timeLastDamagedExtract = time;
        }
    }

    /// <summary>
    /// Damage within the last 30 s blocks repairs, refills and (forExtraction) extraction.
    /// </summary>
    public bool IsRecentlyDamaged(bool forExtraction = false)
    {
        // Example: a match time of 100 with last damage at 80 is 20 s ago, under 30, so the ship
        // counts as recently damaged.
        return GMData.GMDataScript.matchTime - (forExtraction ? timeLastDamagedExtract : timeLastDamaged) < recentDamageTime;
    }

    public void ServerBuffShip(float damageMult, int effect, float hpMult)
    {
        ApplyBuffClient(damageMult, effect, hpMult);
        commands.cmds.CallRpcSyncBuff(gameObject, damageMult, effect, hpMult);
    }

    public void ApplyBuffClient(float damageMult, int effect, float hpMult)
    {
        dmgBuff = damageMult;
        buffEffect = (syncEffects.ShipBuffEffects)effect;
        hpBuff = hpMult;
        // Before the build ends the hp isn't scaled here; FinishBuild applies it.
        if (done)
        {
            ApplyHpBuff();
        }
    }

    // Scales the parts' max and current hp from the multiplier already applied to hpBuff.
    private void ApplyHpBuff()
    {
        // Scales by the change since the last call: going from 1 to 1.5 turns maxHp 100 into 150,
        // and going back to 1 divides by 1.5 to give 100.
        float factor = hpBuff / appliedHpBuff;
        appliedHpBuff = hpBuff;
        foreach (shipPart sp in sProps.parts)
        {
            sp.props.maxHp = Mathf.RoundToInt(sp.props.maxHp * factor);
            sp.hp = Mathf.RoundToInt(sp.hp * factor);
        }
    }

    public void ApplyPaletteSwap(int[] cosmetics)
    {
        ApplyPaletteSwap(QuestManager.IntToCosmeticLoadout(cosmetics));
    }

    /// <summary>
    /// Recolours the ship's palette with the colour swaps the loadout unlocks.
    /// </summary>
    public void ApplyPaletteSwap(HashSet<QuestManager.Cosmetic> loadout)
    {
        List<int> applied = new List<int>();
        foreach (QuestManager.ColorSwap s in QuestManager.qm.colorSwapOptions)
        {
            if (loadout.Contains(s.requiredCosmetic))
            {
                // The base palette is copied once per ship and put on this ship's material copy,
                // so the shared base isn't altered.
                if (!palette)
                {
                    palette = Instantiate(QuestManager.qm.shipColorPaletteBase);
                    universalPartMaterial.mainTexture = palette;
                }
                palette.SetPixel(s.palleteLocation.x / 4, s.palleteLocation.y / 4, s.newColor);
                applied.Add((int)s.requiredCosmetic);
            }
        }
        if (palette)
        {
            // One upload after all the pixels are set.
            palette.Apply();
        }
        // Records the applied swaps as ints.
        colorSwapsApplied = applied.ToArray();
    }
    #endregion

    private void OnDestroy()
    {
        if (GMData.GMDataScript)
        {
            GMData.GMDataScript.allAirships.Remove(this);
        }
        // Mirrors UpdateCell: leaves the current cell and the 3x3 block around it.
        if (inCell && CellManager.cellManager)
        {
            CellData cd = CellManager.cellManager.GetCellData(currentCell);
            if (cd)
            {
                cd.ShipExit(this);
            }
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    CellManager.cellManager.UnregisterShipNearbyCell(this, currentCell + new Vector2Int(x, y));
                }
            }
        }
        shipDestroyedCallback?.Invoke(this);
        // Cleared after firing so listeners are called only once.
        shipDestroyedCallback = null;
        cleanedUp = true;
    }

    #region Network
    [ClientRpc]
    public void RpcSyncOrders(int orders)
    {
        crewOrders = (AICrewOrderType)orders;
    }

    [ClientRpc]
    public void RpcSyncColorPalette(int[] cosmetics)
    {
        ApplyPaletteSwap(cosmetics);
    }

    /// <summary>
    /// An AI ship is sent to a cell (an attacker called to an island).
    /// </summary>
    [ClientRpc]
    public void RpcCallToCell(int x, int y)
    {
        // Only ships with an autopilot take the target.
        if (aiBrain)
        {
            aiBrain.journeyTarget = new Vector2Int(x, y);
        }
    }

    private static int kRpcRpcSyncOrders;
    private static int kRpcRpcSyncColorPalette;
    private static int kRpcRpcCallToCell;

    public void CallRpcSyncOrders(int orders)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncOrders called on client.");
            return;
        }
        // Same layout as the other RPCs here: the size placeholder, kind 2, the method hash, the
        // netId, then the arguments.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSyncOrders);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)orders);
        SendRPCInternal(networkWriter, 0, "RpcSyncOrders");
    }

    public void CallRpcSyncColorPalette(int[] cosmetics)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncColorPalette called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSyncColorPalette);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Length first, then each value, in the order InvokeRpcRpcSyncColorPalette reads them.
        networkWriter.WritePackedUInt32((uint)cosmetics.Length);
        foreach (int c in cosmetics)
        {
            networkWriter.WritePackedUInt32((uint)c);
        }
        SendRPCInternal(networkWriter, 0, "RpcSyncColorPalette");
    }

    public void CallRpcCallToCell(int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcCallToCell called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcCallToCell);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)x);
        networkWriter.WritePackedUInt32((uint)y);
        SendRPCInternal(networkWriter, 0, "RpcCallToCell");
    }

    protected static void InvokeRpcRpcSyncOrders(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncOrders called on server.");
            return;
        }
        ((shipManager)obj).RpcSyncOrders((int)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcSyncColorPalette(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncColorPalette called on server.");
            return;
        }
        int[] cosmetics = new int[reader.ReadPackedUInt32()];
        for (int i = 0; i < cosmetics.Length; i++)
        {
            cosmetics[i] = (int)reader.ReadPackedUInt32();
        }
        ((shipManager)obj).RpcSyncColorPalette(cosmetics);
    }

    protected static void InvokeRpcRpcCallToCell(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCallToCell called on server.");
            return;
        }
        ((shipManager)obj).RpcCallToCell((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Registers each hash so incoming RPCs reach their Invoke method; the hashes must match the
    /// ones on the sending side.
    /// </summary>
    static shipManager()
    {
        kRpcRpcSyncOrders = 1467731041;
        NetworkBehaviour.RegisterRpcDelegate(typeof(shipManager), kRpcRpcSyncOrders, InvokeRpcRpcSyncOrders);
        kRpcRpcSyncColorPalette = -1127462018;
        NetworkBehaviour.RegisterRpcDelegate(typeof(shipManager), kRpcRpcSyncColorPalette, InvokeRpcRpcSyncColorPalette);
        kRpcRpcCallToCell = 724196347;
        NetworkBehaviour.RegisterRpcDelegate(typeof(shipManager), kRpcRpcCallToCell, InvokeRpcRpcCallToCell);
        NetworkCRC.RegisterBehaviour("shipManager", 0);
    }
    #endregion
}
