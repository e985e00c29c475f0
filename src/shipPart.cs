/*
 * Represents one ship part, or a standalone physics object, and tracks its hit points, alive state
 * and its share of the owning ship's totals. Awake hooks InitSelf onto the initialize delegate and
 * DisableSelf onto disablePart. Once sm is assigned, initialization registers the part's
 * firepower, center of mass, root status and living count with the ship manager. Disabling undoes
 * most of that: it spawns debris, collapses the part's vertices in the ship's combined mesh and
 * subtracts its mass and inertia from the ship rigidbody. Incoming network state arrives as
 * operation/value pairs in ApplySync and as hit points in SyncHP, and outgoing pairs are collected
 * in BuildableSyncMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using UnityEngine;
using UnityEngine.Networking;
using static GMData;

public class shipPart : MonoBehaviour
{
    /// <summary>
    /// Owning ship manager, assigned at runtime. DisableSelf and SyncHP test it for null before
    /// use, because standalone objects may have none.
    /// </summary>
    [NonSerialized]
    public shipManager sm;
    [NonSerialized]
    public shipProps sProps;
    /// <summary>
    /// Holds maxHp, fp, mass and COMOff. syncProps fills it from buildGO, and InitSelf halves maxHp
    /// on AI ships.
    /// </summary>
    public partProps props;

    /// <summary>
    /// Identifies the part on its ship. It goes into the high 16 bits of the damage and hitpoint
    /// hashes and is sent with cargo and AI gunner calls.
    /// </summary>
    public ushort partNum;

    public bool alive;

    public GameObject debris;

    /// <summary>
    /// Root parts are counted into sProps.rootCt and averaged into rootCenter by InitSelf, and are
    /// removed again through decreaseRootCt in DisableSelf.
    /// </summary>
    public bool root;

    public int hp;

    public int groupNum;

    public bool active;

    public bool autoRepairable = true;

    public bool firepowerLegal = true;

    /// <summary>
    /// Part center of mass in ship-local space, set by InitSelf and read by AdjustShipPhysics when
    /// the part is lost.
    /// </summary>
    [NonSerialized]
    public Vector3 localCenterOfMass = Vector3.zero;

    /// <summary>
    /// Written over the part's vertices in the combined mesh so its triangles collapse to a point.
    /// </summary>
    private Vector3 zero = Vector3.zero;

    /// <summary>
    /// Standalone parts set their own hp in Start and skip living-part counting, mesh collapsing
    /// and ship physics adjustment.
    /// </summary>
    [SerializeField]
    public bool standalone;	//useful for physics objects like barrels that aren't necessarily built on a ship like parts;

    public GameObject buildGO;

    public QuestManager.Challenge reverseEngineeringChallenge = QuestManager.Challenge.none;

    public BuildPart.PartCategories[] partTypes;
    public RendererGroup hideFromDistance;

    public bool hasSlaves;
    public shipPart[] slaves;

    public SyncState syncState;
    /// <summary>
    /// InitSelf is attached in Awake and reads sm, so sm must be assigned before this delegate is
    /// invoked.
    /// </summary>
    public InitPart initialize;

    public delegate void SyncState(BuildableSyncMessage syncMessage);
    public delegate void InitPart();

    public float lastRepairTime = 0.0f;

    /// <summary>
    /// When true, SyncHP ignores network hit point updates entirely.
    /// </summary>
    [SerializeField]
    private bool dontSyncHP = false;

    /// <summary>
    /// DisableSelf is attached in Awake, and other handlers may be chained onto the same delegate.
    /// </summary>
    public DisablePart disablePart;

    /// <summary>
    /// Invoked by ResetAlive after hp and alive are restored.
    /// </summary>
    public DisablePart resetPart;

    /// <summary>
    /// Guards ExecuteDamageEffects so it never invokes DamagePartEvent while no subscribers are
    /// present.
    /// </summary>
    [NonSerialized]
    public bool hasDamageEffects = false;
    public delegate void DamagePartCallback(int damage);
    private DamagePartCallback DamagePartEvent;

    public GroupableRend[] groupableRends;

    public void ExecuteDamageEffects(int damage)
    {
        if (hasDamageEffects)
        {
            DamagePartEvent(damage);
        }
    }

    public void SubscribeDamageEvent(DamagePartCallback dpc)
    {
        hasDamageEffects = true;
        DamagePartEvent += dpc;
    }

    /// <summary>
    /// The flag is cleared only when the last subscriber has been removed and the delegate becomes
    /// null.
    /// </summary>
    public void UnsubscribeDamageEvent(DamagePartCallback dpc)
    {
        DamagePartEvent -= dpc;
        if (DamagePartEvent == null)
        {
            hasDamageEffects = false;
        }
    }

    /// <summary>
    /// Reaches full strength at half hp or more. With maxHp 100, hp 30 gives 0.6, and hp 60 gives
    /// 1.2, which is clamped to 1.
    /// </summary>
    public float effectiveness
    {
        get { return Mathf.Clamp01((2.0f*hp) / props.maxHp); }
    }

    /// <summary>
    /// Values start at 25, so droneStartPosX through droneSubTargetPartNum are 25 to 32, matching
    /// the drone cases in ApplySync.
    /// </summary>
    public enum SyncIdentifier { droneStartPosX = 25, droneStartPosY, droneStartPosZ, droneStartNorX, droneStartNorY, droneStartNorZ, droneTargetNetId, droneSubTargetPartNum }

    /// <summary>
    /// Builds an outgoing sync. Each AddEntry appends one element to all three lists so index i
    /// describes one entry, and size counts the entries.
    /// </summary>
    public class BuildableSyncMessage
    {
        public GameObject ship;
        public List<ushort> partNumbers = new List<ushort>();
        public List<ushort> operations = new List<ushort>();
        public List<uint> values = new List<uint>();
        private int size;
        public commands cmds;

        public BuildableSyncMessage(GameObject s, commands c)
        {
            ship = s;
            cmds = c;
        }

        public int GetSize()
        {
            return size;
        }
        
        /// <summary>
        /// Value defaults to 0 for operations that carry no payload.
        /// </summary>
        public void AddEntry(ushort p, ushort o, uint v = 0u)
        {
            partNumbers.Add(p);
            operations.Add(o);
            values.Add(v);
            size++;
        }

        /// <summary>
        /// Copies the lists into arrays for the serializable SyncMessage.
        /// </summary>
        public SyncMessage GetFinal()
        {
            return new SyncMessage
            {
                ship = ship,
                partNumbers = partNumbers.ToArray(),
                operations = operations.ToArray(),
                values = values.ToArray()
            };
        }
    }

    [Serializable]
    public class SyncMessage
    {
        public GameObject ship;
        public ushort[] partNumbers;
        public ushort[] operations;
        public uint[] values;
    }

    /// <summary>
    /// damageHash packs the part number and an amount into one int; see GetDamageHash.
    /// </summary>
    [Serializable]
    public class DamageMessage
    {
        public GameObject ship;
        public int damageHash;

        public DamageMessage(shipManager sm, int damage)
        {
            ship = sm.gameObject;
            damageHash = damage;
        }
        public DamageMessage()
        {
            
        }
    }

    /// <summary>
    /// Yields 0 below 30% of maxHp and 1 otherwise. For example, hp 29 of 100 gives 0.
    /// </summary>
    public int isDisabled
    {
        get
        {
            if (hpPercent() < 0.3f)
            {
                return 0;
            }
            return 1;
        }
    }

    /// <summary>
    /// Returns a fraction of maxHp, not a percentage. The float cast avoids integer division, which
    /// would give 0 for any hp below maxHp.
    /// </summary>
    public float hpPercent()
    {
        return ((float) hp / props.maxHp);
    }

    public delegate void DisablePart();

	// Use this for initialization
	private void Awake ()
    {
        // Subscribing in Awake ensures both handlers exist before any caller invokes initialize or
        // disablePart.
        initialize += InitSelf;
        disablePart += DisableSelf;
    }

    /// <summary>
    /// Standalone objects are not initialized through a ship, so they load props and full hp here.
    /// </summary>
    public void Start()
    {
        if (standalone)
        {
            syncProps();
            hp = props.maxHp;
            alive = true;
        }
    }

    /// <summary>
    /// Restores only hp, alive and resetPart handlers. The ship counters changed by InitSelf and
    /// DisableSelf are not touched here.
    /// </summary>
    public void ResetAlive()
    {
        hp = props.maxHp;
        alive = true;
        resetPart?.Invoke();
    }

    /// <summary>
    /// Damage is the drop from the old value: hp 80 and newHP 50 pass 30 to damageEffects, and a
    /// rise yields negative damage. The kill runs only while alive, so repeated zero updates do not
    /// kill twice, and the ship is flagged to rebuild its combined meshes.
    /// </summary>
    public void SyncHP(ushort newHP)
    {
        if (dontSyncHP)
        {
            return;
        }

        int damage = hp - newHP;

        hp = newHP;

        damageManager.damageEffects(this, damage);

        if (hp <= 0 && alive)
        {
            damageManager.instantKillPart(this);
            if (sm)
            {
                sm.doRebuildCombines = true;
            }
        }
    }

    /// <summary>
    /// Dispatches a network operation code to a component on this GameObject, so the code must
    /// match the part's type or GetComponent returns null. Float payloads are the uint's bits
    /// reinterpreted through BitConverter, not a numeric conversion. Object payloads are network
    /// instance ids looked up in ClientScene.objects.
    /// </summary>
    public void ApplySync(ushort operation, uint value)
    {
        switch (operation) {
            case 0:
                Debug.Log("should not have been received");
                break;
            case 1:
                GetComponent<toolCabinent>().toolCount = (int)value;
                break;
            case 2:
                // The value travels in tenths: 125 becomes 12.5.
                GetComponent<scrapBox>().scrapCount = value / 10f;
                break;
            case 3:
                GetComponent<Capacitor>().pressureStored = (int)value;
                break;
            case 4:
                break; //HUD status - deprecated
            case 5:
                GetComponent<Activatable>().ForceActivate();
                break;
            case 6:
                turret t = GetComponent<turret>();
                // A nonzero value is the new user's network id, and zero clears the user.
                if (value != 0) //if receiving user
                {
                    GameObject user = null;
                    NetworkIdentity userId;
                    if (
                        ClientScene.objects.TryGetValue(new NetworkInstanceId(value), out userId) &&
                        (user = userId.gameObject)
                    ) //if remote user exists
                    {
                        if (user) //if remote user is a player
                        {
                            t.user = user ? user.GetComponent<playercontrol>() : null;
                            t.DetermineIfActive();
                        }
                        if (user)
                        {
                            user.GetComponent<playercontrol>().tpam.OverrideAnimation(1); //only declare turret if controller
                        }
                    }
                }
                else //otherwise, if clearing user
                {
                    // Clearing the user hands the turret back to AI control.
                    if (!t.isAI)
                    {
                        t.isAI = true;
                        t.DetermineIfActive();
                    }
                }
                
                break;
            case 7:
                GetComponent<Activatable>().ForceActivate();
                break;
            case 8:
                CargoPad pad = GetComponent<CargoPad>();
                CargoParcel parcel = CargoParcel.GetParcel((int)value);
                if (parcel)
                {
                    pad.ForceAddCargo(parcel);
                }
                else
                {
                    Debug.Log("no target");
                    // The parcel is not known locally, so the server is asked to add it using the
                    // ship, part number and parcel id.
                    playercontrol.localPC.cmds.CallCmdMissingCargoAddCargoToPad(sm.gameObject, partNum, (int)value);
                }
                break;
            case 9:
                NetworkIdentity pilotId;
                if (ClientScene.objects.TryGetValue(new NetworkInstanceId(value), out pilotId)) {
                    GameObject pilot = pilotId.gameObject;
                    GetComponent<controlStation>().RemoteMount(pilot.GetComponent<playercontrol>());
                }
                else
                {
                    Debug.Log("no pilot found for sync");
                }
                break;
            case 10:
                GetComponent<deployableLadder>().isActive = true;
                break;
            case 11:
                GetComponent<Door>().isActive = true;
                break;
            case 16:
                sm.AddAIGunnerClient(partNum);
                break;
            case 12:
                GetComponent<fixedCannon>().StartScroll(value);
                break;
            case 13:
                AttachingProjectile ap = GetComponent<AttachingProjectile>();
                if (ap && ap.c)
                {
                    ap.c.StartRecoil();
                    gameObject.SetActive(true);
                }
                break;
            case 14:
                Vector3 pos = transform.position;
                pos.y = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                transform.position = pos;
                break;
            case 15:
                pos = transform.position;
                pos.z = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                transform.position = pos;
                // Only the z update applies the cell shift; the x and y cases (35 and 14) write
                // the raw value.
                transform.position = commands.cmds.ApplyCellShift(transform.position);
                break;
            case 17:
                GetComponent<Sail>().desiredFolded = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 18:
                break;
            case 41:
                GetComponent<Rideable>().EnableHandsFree();
                break;
            case 19:
                GetComponent<Turnable>().desiredTurn = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 20:
                GetComponent<Turnable>().desiredTilt = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 21:
                GetComponent<TurnableSpotlight>().SpotlightOn();
                break;
            case 22:
                GMDataScript.activeStorm = true;
                // The value is a cell coordinate, and the offset from the current cell times 1024
                // gives the local position. Cell 5 while in cell 3 gives 2048.
                GMDataScript.stormEyeParameters.x = ((int)value - CellManager.cellManager.currentCell.x) * 1024f;
                break;
            case 23:
                GMDataScript.stormEyeParameters.y = ((int)value - CellManager.cellManager.currentCell.y) * 1024f;
                break;
            case 24:
                GetComponent<SiegeStarter>().ApplySync((int)value);
                break;
            case 25:
                // Cases 25 to 30 each set one drone component. Case 30 triggers SyncDeploy, so it
                // must arrive after the other five.
                GetComponent<Drone>().position.x = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 26:
                GetComponent<Drone>().position.y = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 27:
                GetComponent<Drone>().position.z = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 28:
                GetComponent<Drone>().normal.x = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 29:
                GetComponent<Drone>().normal.y = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                break;
            case 30:
                Drone d = GetComponent<Drone>();
                d.normal.z = BitConverter.ToSingle(BitConverter.GetBytes(value),0);
                d.SyncDeploy();
                break;
            case 31:
                NetworkIdentity targId;
                if (ClientScene.objects.TryGetValue(new NetworkInstanceId(value), out targId)) 
                {
                    GameObject targeted = targId.gameObject;
                    var s = GetComponent<DroneSwarm>();
                    // Only ship and airman target types are handled; any other type leaves the
                    // target unchanged.
                    switch (s.targetType)
                    {
                        case DroneSwarm.DroneSwarmTargetType.ships:
                        {
                            s.target = targeted;
                            s.targetShip = targeted.GetComponent<shipManager>();
                            break;
                        }
                        case DroneSwarm.DroneSwarmTargetType.airmen:
                        {
                            s.target = targeted;
                            break;
                        }
                    }
                }
                break;
            case 32:
                DroneSwarm s2 = GetComponent<DroneSwarm>();
                if (s2.targetShip)
                {
                    // The value indexes the target ship's parts. It is skipped until case 31 has
                    // set targetShip.
                    s2.subTarget = s2.targetShip.sProps.parts[(int) value];
                }
                break;
            case 33:
                GetComponent<ResourceRefiner>().SyncParcels((int) value);
                break;
            case 34:
                GetComponent<ResourceRefiner>().SyncReadyParcel((int) value);
                break;
            case 35:
                Vector3 posx = transform.position;
                posx.x = BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
                transform.position = posx;
                break;
            case 36:
                NetworkIdentity riderId;
                if (ClientScene.objects.TryGetValue(new NetworkInstanceId(value), out riderId)) {
                    GameObject rider = riderId.gameObject;
                    if (rider) //if remote user is a player
                    {
                        GetComponent<Rideable>().MountRemotePlayer(rider.GetComponent<playercontrol>());
                    }
                }
                else
                {
                    Debug.Log("no player to ride");
                }
                break;
            case 37:
                NetworkIdentity userId2;
                if (ClientScene.objects.TryGetValue(new NetworkInstanceId(value), out userId2)) {
                    GameObject user = userId2.gameObject;
                    if (user) //if remote user is a player
                    {
                        GetComponent<SubVehicle>().SyncLastUser(user.GetComponent<commands>());
                    }
                }
                else
                {
                    Debug.Log("no player to last user");
                }
                break;
            case 38:
                GetComponent<SubVehicle>().UndockSelf();
                break;
            case 39:
                // Stores the dock ship for case 40, which reads it back. Case 39 must therefore
                // precede case 40 for docking to happen.
                if (ClientScene.objects.TryGetValue(new NetworkInstanceId(value), out NetworkIdentity targetedNI))
                {
                    playercontrol.localPC.cmds.onlyThisUser.savedSyncGameObject = targetedNI.gameObject;
                }
                else
                {
                    playercontrol.localPC.cmds.onlyThisUser.savedSyncGameObject = null;
                }
                break;
            case 40:
                GameObject newObj = playercontrol.localPC.cmds.onlyThisUser.savedSyncGameObject;
                if (newObj)
                {
                    // The value is the index of the dock part on the stored ship.
                    newObj.GetComponent<shipProps>().parts[(int) value].GetComponent<SubVehicleDock>().DockVehicle(GetComponent<SubVehicle>());
                }
                else
                {
                    Debug.Log("ship not prepared for dock");
                }
                break;
        }
    }

    public DamageMessage GetDamageMessage(int damage)
    {
        return new DamageMessage(sm, GetDamageHash(damage));
    }

    public DamageMessage GetHitpointMessage()
    {
        return new DamageMessage(sm, GetHitpointHash());
    }

    /// <summary>
    /// The part number sits in the high 16 bits: partNum 3 and damage 50 give 196608 + 50 = 196658.
    /// Damage must stay within 0 to 65535 for the halves to separate cleanly.
    /// </summary>
    public int GetDamageHash(int damage)
    {
        return (damage + (partNum << 16));
    }

    public int GetHitpointHash()
    {
        return (hp + (partNum << 16));
    }


    /// <summary>
    /// Requires sm to be set. AI ships halve maxHp before hp is filled, so AI parts start at the
    /// reduced value.
    /// </summary>
    private void InitSelf()
    {
        if (sm.isAI)
        {
            props.maxHp /= 2;
        }
        
        sProps = sm.sProps;
        sm.IncreaseFirepower(props.fp);
        if (props.fp > 0)
        {
            sm.AddFirepowerPart(this);
        }

        hp = props.maxHp;
        alive = true;
        
        sm.Condense(groupableRends); //vectical condensing 

        if (!standalone)
        {
            sm.livingParts++;
        }

        // Rotating the center offset into the parent's frame and adding the local position gives
        // the part center in ship space.
        localCenterOfMass = transform.localPosition + transform.localRotation * props.COMOff;

        if (root)
        {
            sm.sProps.rootCt++;
            // Incremental mean: a first root at x 2 gives center 2, and a second at x 4 adds (4 -
            // 2) / 2, giving 3.
            sm.sProps.rootCenter += (localCenterOfMass - sm.sProps.rootCenter) / sm.sProps.rootCt;
        }
    }

    private void DisableSelf()
    {
        // Debris appears only on clients, at the part's world center of mass, and is destroyed
        // after 2 seconds.
        if (sm && debris && sm.isClient)
        {
            Destroy(Instantiate(debris,transform.TransformPoint(props.COMOff),transform.rotation),2.0f); //local center of mass
        }

        // Zeroing the part's vertex range hides it in the combined mesh without a rebuild. This
        // needs the combines to exist first.
        if (sm && sm.isClient && !standalone && sm.combinesComplete)
        {
            foreach (var gr in groupableRends)
            {
                for (int i = gr.vStart; i < gr.vEnd; ++i)
                {
                    sm.combineVerts[gr.meshGroup][i] = zero;
                }
            }
        }

        alive = false;
        if (standalone)
        {
            //standalone objects could be things like barrels, which don't have a ship manager attached;
            if (GetComponent<Missile>() != null)
            {
                GetComponent<projectile>().Detonate();
            }
        }
        else
        {
            if (sm)
            {
                AdjustShipPhysics();
                sm.IncreaseFirepower(-props.fp);
            }
            if (root)
            {
                sm.decreaseRootCt();
            }
        }
    }

    /// <summary>
    /// Removes the part's contribution using the parallel-axis rule, treating inertiaTensor as
    /// per-axis moments. Mass is reduced first, so moveRatio uses the remaining mass, and Max with
    /// 1 avoids dividing by a near-zero mass. Example: a 2-tonne part 3 units above the center on a
    /// 10-tonne ship leaves 8, so the ratio is 0.25 and the center drops 0.75. The x moment loses
    /// 2*9 and then 8*0.0625*9.
    /// </summary>
    private void AdjustShipPhysics()
    {
        Vector3 displacement = localCenterOfMass - sm.rb.centerOfMass;
        Vector3 inertiaTensorDisplacement;
        Vector3 newInertiaTensor = sm.rb.inertiaTensor;

        inertiaTensorDisplacement.x = displacement.y * displacement.y + displacement.z * displacement.z;
        inertiaTensorDisplacement.y = displacement.x * displacement.x + displacement.z * displacement.z;
        inertiaTensorDisplacement.z = displacement.x * displacement.x + displacement.y * displacement.y;

        sm.rb.mass -= props.mass;

        float moveRatio = props.mass / Mathf.Max(sm.rb.mass, 1);

        newInertiaTensor -= props.mass * inertiaTensorDisplacement;
        displacement *= moveRatio;
        newInertiaTensor -= sm.rb.mass * moveRatio * moveRatio * inertiaTensorDisplacement;

        sm.rb.centerOfMass -= displacement;
        sm.rb.inertiaTensor = newInertiaTensor;
        sm.livingParts--;
    }

    /// <summary>
    /// Does nothing without buildGO. Otherwise it copies build stats into props, rounding maxHp and
    /// damage reduction to integers.
    /// </summary>
    public void syncProps()
    {
        if (!buildGO)
        {
            return;
        }

        cubeProps CP = buildGO.GetComponent<cubeProps>();
        props.fp = CP.firepower / 10;
        props.maxHp = Mathf.RoundToInt(CP.maxHp);
        props.mass = CP.mass; //in metric tonnes;
        props.COMOff = CP.COMOffset;
        props.pressure = CP.pressure;
        props.pressureDraw = CP.pressureDraw;
        props.blastResist = CP.blastResist;
        props.damageReductionPercent = Mathf.RoundToInt(CP.damageReduction);
    }

    /// <summary>
    /// Clears delegates and references so a destroyed part keeps no handlers or ship manager
    /// reachable.
    /// </summary>
    void OnDestroy()
    {
        disablePart = null;
        resetPart = null;
        syncState = null;
        initialize = null;
        if (hasDamageEffects)
        {
            DamagePartEvent = null;
        }
        sm = null;
        props = null;
        slaves = null;
    }

}
