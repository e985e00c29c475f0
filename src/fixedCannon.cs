/*
 * Drives one fixed weapon: when its part is triggered, loaded and legal, and this machine holds
 * authority, it fires pooled projectiles and sends the first pool slot so that peers replay the
 * shot through NetFire. An Animator runs the reload cycle, and its reload and drain state
 * behaviours are given a reference to this cannon. The cloaded flag links firing and reloading:
 * StartRecoil clears it and FinishReload sets it again. Each shot adds heat that decays every
 * frame, reload speed follows ship efficiency and part health, and a part-seeded RNG with a roll
 * counter keeps peers in step.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class fixedCannon : MonoBehaviour
{
    public AudioSource audSrc;

    public GameObject reloadAudioGO;

    public AudioSource reloadedSound;

    public int aiRange = 200;

    public bool slaveMode = false;

    public turret master;

    public float baseAccuracy;

    public GameObject lastShot;

    public GameObject barrel;

    public bool fireOverride;

    [SerializeField]
    private int extraForceFireShots;

    public bool aimable = true;

    /// <summary>
    /// Loaded flag: ManageActivation and AttemptDirectFire require it, StartRecoil, EarlyReload and
    /// Unload clear it, and FinishReload sets it. While it is clear, the cannon adds pressureDraw
    /// to the ship's draw.
    /// </summary>
    public bool cloaded = true;

    [SerializeField]
    private int projectilesPerShot = 1;

    [SerializeField]
    private int projectilesPerBurst = 1;

    /// <summary>
    /// Number of pool slots in use; pIndex, NetFire and OnDestroy index pArray modulo or up to this
    /// count.
    /// </summary>
    [SerializeField]
    private uint pCount = 1u;

    /// <summary>
    /// Slot most recently handed out by pIndex or set by NetFire; the next search starts just after
    /// it, and the fire paths send it as the shot's first slot.
    /// </summary>
    private ushort indexer = 0;

    public bool increaseGriefScore = true;

    public projectile p;

    public projectile[] pArray;

    /// <summary>
    /// Heat added by StartRecoil and decayed in Update; Bloom reports half of it.
    /// </summary>
    public float temp;

    [SerializeField]
    private float tempGain = 3f;

    [SerializeField]
    private float tempDecaySpeed = 0.25f;

    [SerializeField]
    private float minTempDecay = 1f;

    [SerializeField]
    private float psuedoSecondsPerShot = 1f;

    public Transform projSpawnPosition;

    [SerializeField]
    private Transform particleSpawnPosition;

    [SerializeField]
    private GameObject smokePuff;

    [SerializeField]
    private GameObject smokePuffSubmerged;

    [SerializeField]
    private ParticleSystem submergedParticleSys;

    public ParticleSystem shells;

    public ParticleSystem.MainModule shellsM;

    public ParticleSystem longReloadPS;

    [SerializeField]
    private float smokePuffAliveTime = 4f;

    public shipManager shipMan;

    protected System.Random r;

    public shipPart sp;

    [SerializeField]
    protected Animator a;

    public int fireHash;

    public int reloadSpeedHash;

    public int longReloadTagHash;

    private int earlyReloadHash;

    private int reloadingHash;

    [SerializeField]
    private float BaseReloadSpeedMult = 1f;

    public bool doShells;

    [SerializeField]
    protected bool fireUnderwater;

    public int pressureDraw;

    [SerializeField]
    public int fireAudioType;

    [SerializeField]
    private int reloadAudioType;

    [SerializeField]
    public int fireAudioRentType;

    [SerializeField]
    private int reloadAudioRentType;

    [SerializeField]
    private bool explodeOnDeath;

    [SerializeField]
    private bool deathExplosionHitPlayers;

    [SerializeField]
    private int deathExplosionDamage;

    [SerializeField]
    private float deathExplosionRadius;

    [SerializeField]
    private int deathExplosionPen;

    public int activeShots = 0;

    [SerializeField]
    private int maxActiveShots = 5;

    [SerializeField]
    private GameObject firer;

    public bool captainAimableFirepower;

    /// <summary>
    /// lastFlag, waitingForDouble and dcTimer let TryToReload detect sp.active flipping twice
    /// within a short window.
    /// </summary>
    private bool lastFlag;

    private bool waitingForDouble;

    private float dcTimer;

    /// <summary>
    /// Packed ids keep partNum in the low 11 bits and a pool slot above them: partNum 5 with slot 3
    /// gives 5 + (3 &lt;&lt; 11) = 6149.
    /// </summary>
    public readonly ushort MaskPart = 11;

    [SerializeField]
    private bool reloadable = false;

    /// <summary>
    /// Counts the draws taken from r; SyncState sends it so another peer can replay that many draws
    /// through StartScroll.
    /// </summary>
    public uint numbersRolled = 0u;

    [SerializeField]
    private float maxFireDelay;

    /// <summary>
    /// Redrawn after each fire attempt as maxFireDelay times a value from 0 to 1; fireDelayTimer
    /// must reach it before the next attempt.
    /// </summary>
    private float randomFireDelay;

    private float fireDelayTimer;

    [SerializeField]
    private float insufficientPressurePenalty = 0.6f;

    private Turnable turnable;

    public bool preventGriefing;

    [SerializeField]
    private bool playEffectsInForcedFire;

    [SerializeField]
    private bool forceRentedFireAudio;

    [SerializeField]
    private bool playSelfAudio;

    [SerializeField]
    private bool playAudioInForcedFire = true;

    public uint GetPCount()
    {
        return pCount;
    }

    /// <summary>
    /// The level at which heat gained per pseudo second equals proportional decay, tempGain /
    /// psuedoSecondsPerShot = temp * tempDecaySpeed; with the defaults this is 3 / 1 / 0.25 = 12.
    /// </summary>
    public float GetMaxTemp()
    {
        return tempGain / psuedoSecondsPerShot / tempDecaySpeed;
    }

    private uint pIndex
    {
        get
        {
            // Scans forward from the slot after indexer, wrapping, for the first inactive
            // projectile and records it in indexer; with pCount 4 and indexer 2 it checks slots 3,
            // 0, 1 and 2. If every slot is active, it resets to slot 0 and hands that slot out
            // anyway.
            for (ushort i = 1; i <= pCount; i++)
            {
                if (!pArray[(i + indexer) % pCount].gameObject.activeSelf)
                {
                    indexer = (ushort)((i + indexer) % pCount);
                    return indexer;
                }
            }
            indexer = 0;
            return 0u;
        }
    }

    public virtual void GetPressureDraw(ref int draw)
    {
        // Draw is added only while the cannon is unloaded, so reloading costs pressure and a
        // loaded gun costs none.
        draw += (cloaded ? 0 : pressureDraw);
    }

    public void initProps()
    {
        shipMan = sp.sm;
        if (!sp.standalone)
        {
            shipMan.SubscribeDraw(GetPressureDraw);
        }
        if (captainAimableFirepower)
        {
            shipMan.IncreaseCaptainAimableFirepower(sp.props.fp);
        }
        shipMan.sProps.AddWeaponOnShip(sp);
        if (!NetworkClient.active)
        {
            if (longReloadPS)
            {
                Destroy(longReloadPS.gameObject);
            }
            if (shells)
            {
                Destroy(shells.gameObject);
            }
        }
        // Projectiles are unparented so they fly free of the ship, which is why OnDestroy destroys
        // them explicitly; they start inactive so that pIndex treats them as free.
        foreach (projectile shot in pArray)
        {
            shot.transform.parent = null;
            shot.gameObject.SetActive(false);
        }
        // Seeding with the part number gives every peer the same random sequence for this cannon.
        Seed(sp.partNum);
        if (!slaveMode)
        {
            // Group numbers 0 to 3 choose the portside, starboard, forward or aft list; any other
            // number joins only fixedCannons, and slave cannons join none.
            if (sp.groupNum == 0)
            {
                shipMan.sProps.portsideCannons.Add(sp);
            }
            else if (sp.groupNum == 1)
            {
                shipMan.sProps.starboardCannons.Add(sp);
            }
            else if (sp.groupNum == 2)
            {
                shipMan.sProps.forwardCannons.Add(sp);
            }
            else if (sp.groupNum == 3)
            {
                shipMan.sProps.aftCannons.Add(sp);
            }
            shipMan.sProps.fixedCannons.Add(this);
        }
    }

    public void PreventProjectileGriefing()
    {
        preventGriefing = true;
        for (ushort i = 0; i < pArray.Length; i++)
        {
            if (pArray[i] != null)
            {
                pArray[i].canIncreaseGriefScore = false;
            }
        }
    }

    protected virtual void Awake()
    {
        fireHash = Animator.StringToHash("Fire");
        reloadSpeedHash = Animator.StringToHash("ReloadSpeed");
        earlyReloadHash = Animator.StringToHash("EarlyReload");
        reloadingHash = Animator.StringToHash("reloading");
        longReloadTagHash = Animator.StringToHash("longReloading");
        sp.initialize += initProps;
        sp.disablePart += disableSpecial;
        sp.syncState += SyncState;
        turnable = GetComponent<Turnable>();
    }

    public void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        // Sends the roll count under entry 12, and only once some draws have happened and the part
        // is alive.
        if (numbersRolled != 0 && sp.alive)
        {
            syncMessage.AddEntry(sp.partNum, 12, numbersRolled);
        }
    }

    public void StartScroll(uint target)
    {
        if (gameObject.activeInHierarchy)
        {
            // StartCoroutine needs an active object, so an inactive cannon skips the catch-up.
            StartCoroutine(ScrollRng(target));
        }
    }

    private IEnumerator ScrollRng(uint target)
    {
        // Makes one draw per frame until target draws are done; each RandomInt also adds to
        // numbersRolled.
        for (uint rolls = 0u; rolls < target; rolls++)
        {
            RandomInt();
            yield return new WaitForEndOfFrame();
        }
    }

    public void Seed(int s)
    {
        r = new System.Random(s);
    }

    public virtual void Start()
    {
        if (!slaveMode)
        {
            sp = gameObject.GetComponent<shipPart>();
        }
        doShells = GMData.GMDataScript.weaponsEmitShells;
        if (!doShells && shells)
        {
            Destroy(shells.gameObject);
            shells = null;
        }
        if (!slaveMode)
        {
            audSrc = gameObject.GetComponent<AudioSource>();
            if (reloadAudioGO)
            {
                reloadedSound = reloadAudioGO.GetComponent<AudioSource>();
            }
        }
        else
        {
            if (reloadAudioGO)
            {
                reloadedSound = reloadAudioGO.GetComponent<AudioSource>();
            }
            audSrc = gameObject.GetComponent<AudioSource>();
        }
        // Hands this cannon to every reload and drain-magazine state behaviour on the Animator.
        StateMachineBehaviour[] behaviours = a.GetBehaviours<SMReload>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            ((SMReload)behaviours[i]).fc = this;
        }
        behaviours = a.GetBehaviours<SMDrainMag>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            ((SMDrainMag)behaviours[i]).fc = this;
        }
        if (shells)
        {
            shellsM = shells.main;
        }
        foreach (projectile shot in pArray)
        {
            // Each projectile's shipWideId uses the MaskPart packing with its own pool index.
            shot.shipWideId = (ushort)(sp.partNum + (shot.index << MaskPart));
        }
    }

    private void OnEnable()
    {
        // On each enable, relinks the first reload and drain behaviours when a reload behaviour
        // exists.
        if (a.GetBehaviour<SMReload>() != null)
        {
            a.GetBehaviour<SMReload>().fc = this;
            a.GetBehaviour<SMDrainMag>().fc = this;
        }
    }

    public void disableSpecial()
    {
        shipMan.sProps.RemoveWeaponOnShip(sp);
        if (!sp.standalone)
        {
            shipMan.UnsubscribeDraw(GetPressureDraw);
        }
        if (sp != null && !slaveMode)
        {
            shipMan.sProps.fixedCannons.Remove(this);
            if (sp.groupNum == 0)
            {
                shipMan.sProps.portsideCannons.Remove(sp);
            }
            else if (sp.groupNum == 1)
            {
                shipMan.sProps.starboardCannons.Remove(sp);
            }
            else if (sp.groupNum == 2)
            {
                shipMan.sProps.forwardCannons.Remove(sp);
            }
            else if (sp.groupNum == 3)
            {
                shipMan.sProps.aftCannons.Remove(sp);
            }
        }
        // The death explosion runs only where the ship has authority, so its damage is applied by
        // one machine.
        if (explodeOnDeath && shipMan.HasAuthority())
        {
            damageManager.Explosion(transform.TransformPoint(sp.props.COMOff), deathExplosionRadius, deathExplosionDamage, deathExplosionPen, deathExplosionHitPlayers);
        }
        if (lastShot != null && lastShot.GetComponent<AttachingProjectile>() != null)
        {
            lastShot.GetComponent<AttachingProjectile>().TryToDestroy();
        }
    }

    private void ManageReloadSpeed()
    {
        // Reload speed is 0 while the last shot still exists or activeShots has reached
        // maxActiveShots. Otherwise it is efficiency * BaseReloadSpeedMult, zeroed at 30% health
        // or below, and multiplied by insufficientPressurePenalty when efficiency is under 0.999.
        // Efficiency 0.8 with multiplier 1 gives 0.8 * 0.6 = 0.48, while full efficiency gives 1.
        if (lastShot || activeShots >= maxActiveShots)
        {
            a.SetFloat(reloadSpeedHash, 0f);
        }
        else
        {
            a.SetFloat(reloadSpeedHash, shipMan.efficiency * BaseReloadSpeedMult * (GetHPPercent() > 0.3f ? 1f : 0f) * (shipMan.efficiency >= 0.999f ? 1f : insufficientPressurePenalty));
        }
    }

    private float GetHPPercent()
    {
        if (slaveMode)
        {
            return master.sp.hpPercent();
        }
        return sp.hpPercent();
    }

    public void longReloadStart()
    {
        if (longReloadPS)
        {
            longReloadPS.Play();
        }
    }

    public virtual int GetAmmo()
    {
        return a.GetInteger("Magazine");
    }

    public virtual bool EarlyReload(bool forceReload)
    {
        if (cloaded || forceReload)
        {
            cloaded = false;
            a.SetTrigger(earlyReloadHash);
            return true;
        }
        return false;
    }

    public void Unload()
    {
        cloaded = false;
    }

    protected bool AllowedToFire()
    {
        if (slaveMode)
        {
            return master.sp.firepowerLegal;
        }
        return sp.firepowerLegal;
    }

    public virtual void Update()
    {
        if (shipMan)
        {
            // Standalone parts skip heat and pressure and reload at speed 1 whenever no last shot
            // exists.
            if (sp.standalone)
            {
                if (lastShot)
                {
                    a.SetFloat(reloadSpeedHash, 0f);
                }
                else
                {
                    a.SetFloat(reloadSpeedHash, 1f);
                }
            }
            else
            {
                if (shipMan.qualityLevel < 2)
                {
                    if (temp > 0f)
                    {
                        // Per second, heat falls by temp * tempDecaySpeed, tripled when the spawn
                        // point is below sea level, but never by less than minTempDecay. At temp
                        // 12 with decay 0.25 and a 0.02 s frame it drops by 3 * 0.02 = 0.06, or by
                        // 0.18 underwater.
                        temp -= Mathf.Clamp(Time.deltaTime * Mathf.Max((GMData.GMDataScript.GetAboveSeaLevel(projSpawnPosition.position) ? 1f : 3f) * temp * tempDecaySpeed, minTempDecay), 0f, float.PositiveInfinity);
                    }
                }
                else if (temp > 0f)
                {
                    temp -= Mathf.Clamp(Time.deltaTime * Mathf.Max(temp * tempDecaySpeed, minTempDecay), 0f, float.PositiveInfinity);
                }
                if (shipMan.qualityLevel < 3)
                {
                    ManageReloadSpeed();
                }
            }
            // Activation and the double-toggle check run every frame for both standalone and
            // ship-mounted parts.
            ManageActivation();
        }
    }

    private void ManageActivation()
    {
        // Fires only when the cannon is triggered (fireOverride in slave mode, sp.active
        // otherwise), loaded and legal, and GetAuthority places control on this machine.
        if ((((slaveMode && fireOverride) || (!slaveMode && sp.active)) && cloaded && AllowedToFire()) && GetAuthority())
        {
            fireDelayTimer += Time.deltaTime;
            if (fireDelayTimer < randomFireDelay)
            {
                return;
            }
            // The timer and the next random delay are reset before the underwater check, so a shot
            // blocked underwater waits a fresh delay before it retries.
            fireDelayTimer = 0f;
            randomFireDelay = maxFireDelay * UnityEngine.Random.value;
            if (!GMData.GMDataScript.GetAboveSeaLevel(projSpawnPosition.position) && !fireUnderwater)
            {
                return;
            }
            if (slaveMode)
            {
                if (master.isAI && !master.user)
                {
                    firer = master.sm.pilot;
                }
                else
                {
                    firer = master.user?.gameObject;
                }
            }
            else
            {
                firer = shipMan.GetWeaponGroupOwner(sp.groupNum);
                // AI ships hold fire when ClearShot finds an object of their own hierarchy in the
                // way.
                if (shipMan.isAI && !ClearShot())
                {
                    return;
                }
            }
            // With a player firer, the packed part and first slot go out through the local
            // player's command; with no firer they go out as an RPC through commands.cmds. In both
            // cases StartRecoil then plays effects and clears the loaded flag.
            if (a != null)
            {
                ushort first = 0;
                if (firer)
                {
                    for (int i = 0; i < projectilesPerShot; i++)
                    {
                        GetProjectile().fire();
                        if (i == 0) { first = indexer; }
                    }
                    // The local projectiles are fired first, and then the pool index of the first
                    // is sent so the other peers fire the same slots from it.
                    playercontrol.localPC.cmds.CallCmdFireCannon(shipMan.gameObject, (ushort)(sp.partNum + (first << MaskPart)));
                }
                else
                {
                    for (int j = 0; j < projectilesPerShot; j++)
                    {
                        GetProjectile().fire();
                        if (j == 0) { first = indexer; }
                    }
                    commands.cmds.CallRpcFireCannon(shipMan.gameObject, (ushort)(sp.partNum + (first << MaskPart)));
                }
                StartRecoil();
            }
        }
        // Runs even when the cannon cannot fire, so the double-toggle window keeps ticking.
        TryToReload();
    }

    public virtual bool AttemptDirectFire(playercontrol pc)
    {
        // Direct fire by a given player skips the active and authority checks but keeps the delay
        // and underwater rules.
        if (cloaded && AllowedToFire())
        {
            fireDelayTimer += Time.deltaTime;
            if (fireDelayTimer < randomFireDelay)
            {
                return false;
            }
            fireDelayTimer = 0f;
            randomFireDelay = maxFireDelay * UnityEngine.Random.value;
            if (!GMData.GMDataScript.GetAboveSeaLevel(projSpawnPosition.position) && !fireUnderwater)
            {
                return false;
            }
            ushort first = 0;
            for (int i = 0; i < projectilesPerShot; i++)
            {
                GetProjectile().fire();
                if (i == 0) { first = indexer; }
            }
            pc.cmds.CallCmdFireCannon(shipMan.gameObject, (ushort)(sp.partNum + (first << MaskPart)));
            StartRecoil();
            return true;
        }
        return false;
    }

    public bool GetAuthority()
    {
        if (slaveMode)
        {
            // Slave cannons without a user defer to the ship's authority, and with a user they
            // fire only on that user's local machine. Other cannons fire on the machine whose
            // local player owns the weapon group.
            if ((master.isAI && !master.user) || !master.user)
            {
                return shipMan.HasAuthority();
            }
            return master.user.isLocalPlayer;
        }
        return shipMan.GetWeaponGroupOwner(sp.groupNum) == playercontrol.localPC?.gameObject;
    }

    public bool ClearShot()
    {
        RaycastHit hitInfo;
        // Casts 10 units along the barrel's negative forward axis from the spawn point; the shot
        // counts as blocked only when the first hit shares this cannon's root transform.
        return !Physics.Raycast(new Ray(projSpawnPosition.position, -barrel.transform.forward), out hitInfo, 10f, 655617) || hitInfo.transform.root != transform.root;
    }

    private projectile GetProjectile()
    {
        return pArray[pIndex];
    }

    public virtual void NetFire(ushort pIndexToFire, bool animate)
    {
        // Replays a remote shot from the received slot: it fires projectilesPerShot consecutive
        // slots, wrapping, and indexer follows them so that local pool searches continue from
        // there. From slot 3 with pCount 4 and two per shot, slots 3 and 0 fire. If a slot is
        // already active, it returns without recoil or damage reset.
        for (int i = 0; i < projectilesPerShot; i++)
        {
            indexer = (ushort)((pIndexToFire + i) % pCount);
            projectile projectile = pArray[(pIndexToFire + i) % pCount];
            if (projectile.gameObject.activeSelf)
            {
                return;
            }
            projectile.NetFire();
        }
        // Clears damageDealt on projectilesPerBurst slots, starting at the received one.
        for (uint slot = pIndexToFire; slot < pIndexToFire + projectilesPerBurst; slot++)
        {
            pArray[slot % pCount].damageDealt = 0;
        }
        StartRecoil();
    }

    public void ForceFire()
    {
        // Clearing sp.active keeps ManageActivation from firing again on the next frame.
        if (sp && !slaveMode)
        {
            sp.active = false;
        }
        if (GetAuthority())
        {
            if (slaveMode)
            {
                if (master.isAI && shipMan.isClient)
                {
                    firer = master.sm.pilot;
                }
                else
                {
                    firer = (master.user ? master.user.gameObject : null);
                }
            }
            else
            {
                firer = shipMan.GetWeaponGroupOwner(sp.groupNum);
            }
            if (firer != null)
            {
                // Runs extraForceFireShots + projectilesPerShot times, so 2 extra with 1 per shot
                // fires 3 projectiles; peers without authority play the same count through
                // NetFire. Neither path calls StartRecoil, so the loaded flag and heat are left
                // unchanged.
                for (int i = -extraForceFireShots; i < projectilesPerShot; i++)
                {
                    GetProjectile().fire();
                }
            }
        }
        else
        {
            for (int j = -extraForceFireShots; j < projectilesPerShot; j++)
            {
                GetProjectile().NetFire();
            }
        }
        if (playSelfAudio)
        {
            audSrc.Play();
        }
        else if (shipMan.qualityLevel < 2 && playAudioInForcedFire)
        {
            if (slaveMode || forceRentedFireAudio)
            {
                if (!forceRentedFireAudio && !master.isAI)
                {
                    audSrc.Play();
                }
                else
                {
                    shipMan.rentASound.RequestPlay(fireAudioRentType);
                }
            }
            else if (!shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].isPlaying)
            {
                shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].Play();
            }
        }
        if (((playEffectsInForcedFire && shipMan.qualityLevel < 3) || sp.standalone) && shipMan.isClient)
        {
            Destroy(Instantiate(smokePuff, particleSpawnPosition), smokePuffAliveTime);
        }
    }

    public void TryToReload()
    {
        // Only non-slave reloadable cannons controlled by this machine's pilot, or those on a
        // pilotless AI ship on the server, watch for a double toggle.
        if (!slaveMode && reloadable && ((shipMan.pilot == (playercontrol.localPC ? playercontrol.localPC.gameObject : null)) || (!shipMan.pilot && shipMan.isServer && shipMan.isAI)))
        {
            // A first change of sp.active opens a window, and a second change before dcTimer
            // reaches 0.25 requests an early reload both locally and through a command. dcTimer
            // grows by fixedDeltaTime on each call, so with 0.02 it starts at 0.02 and the window
            // lasts about 12 calls.
            if (sp.active != lastFlag && shipMan.isClient)
            {
                lastFlag = sp.active;
                if (!waitingForDouble)
                {
                    dcTimer = Time.fixedDeltaTime;
                    waitingForDouble = true;
                }
                else if (waitingForDouble)
                {
                    EarlyReload(false);
                    // A pilotless AI ship's server sends it through commands.cmds.
                    (shipMan.pilot ? shipMan.pilot.GetComponent<commands>() : commands.cmds).CallCmdEarlyReloadOne(shipMan.gameObject, sp.partNum);
                    return;
                }
            }
            if (waitingForDouble)
            {
                dcTimer += Time.fixedDeltaTime;
                if (dcTimer >= 0.25f)
                {
                    waitingForDouble = false;
                }
            }
        }
    }

    public virtual float Spin()
    {
        // Reports progress through either reload state on layer 0, or 0 when the Animator is in
        // neither.
        AnimatorStateInfo currentAnimatorStateInfo = a.GetCurrentAnimatorStateInfo(0);
        if (currentAnimatorStateInfo.tagHash == longReloadTagHash)
        {
            return currentAnimatorStateInfo.normalizedTime;
        }
        if (currentAnimatorStateInfo.tagHash == reloadingHash)
        {
            return currentAnimatorStateInfo.normalizedTime;
        }
        return 0f;
    }

    public virtual float Bloom()
    {
        return temp / 2f;
    }

    public Vector2 randomCV2()
    {
        // Counts two draws because the angle and the radius each take one; the radius lies in [0,
        // 1), so the point falls inside the unit circle.
        numbersRolled += 2u;
        Vector2 point = Vector2.zero;
        float angle = (float)(r.NextDouble() * 2.0 * Mathf.PI);
        point.x = Mathf.Cos(angle);
        point.y = Mathf.Sin(angle);
        point *= (float)r.NextDouble();
        return point;
    }

    public float RandomFloat()
    {
        numbersRolled++;
        return (float)r.NextDouble();
    }

    public int RandomInt()
    {
        numbersRolled++;
        return r.Next();
    }

    public virtual void StartRecoil()
    {
        // Effects and heat apply only when a shot fires projectiles, but every call clears the
        // loaded flag and sets the Animator's fire trigger.
        if (projectilesPerShot > 0)
        {
            if (turnable)
            {
                turnable.ApplyFiringSlow();
            }
            if (smokePuff && (shipMan.qualityLevel < 3 || sp.standalone) && shipMan.isClient)
            {
                if (smokePuffSubmerged && !GMData.GMDataScript.GetAboveSeaLevel(projSpawnPosition.position))
                {
                    Destroy(Instantiate(smokePuffSubmerged, particleSpawnPosition), smokePuffAliveTime);
                }
                else
                {
                    Destroy(Instantiate(smokePuff, particleSpawnPosition), smokePuffAliveTime);
                }
            }
            if (shipMan.qualityLevel < 2 || sp.standalone)
            {
                if (playSelfAudio)
                {
                    audSrc.Play();
                }
                else if (slaveMode || forceRentedFireAudio)
                {
                    if (!forceRentedFireAudio && !master.isAI)
                    {
                        audSrc.Play();
                    }
                    else
                    {
                        shipMan.rentASound.RequestPlay(fireAudioRentType);
                    }
                }
                else if (!shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].isPlaying)
                {
                    shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].Play();
                }
            }
            // Heat is added only below 30, so temp can end up as much as one tempGain above it.
            if (temp < 30f)
            {
                temp += tempGain;
            }
        }
        cloaded = false;
        if (a)
        {
            a.SetTrigger(fireHash);
        }
    }

    public void StartReload()
    {
        if (shells != null && doShells)
        {
            // Particle start rotations take radians, so the negated Euler angles are converted;
            // shells play only where the owning ship is not the server.
            Vector3 shellRotation = -transform.rotation.eulerAngles;
            if ((sp != null && !shipMan.isServer) || (slaveMode && !master.sm.isServer))
            {
                shellsM.startRotationX = Mathf.Deg2Rad * shellRotation.x;
                shellsM.startRotationY = Mathf.Deg2Rad * shellRotation.y;
                shellsM.startRotationZ = Mathf.Deg2Rad * shellRotation.z;
                shells.Play();
            }
        }
    }

    public void FinishReload()
    {
        if (shipMan.qualityLevel < 2 || sp.standalone)
        {
            if (playSelfAudio)
            {
                if (reloadedSound)
                {
                    reloadedSound.Play();
                }
            }
            else if (slaveMode)
            {
                if (!master.isAI)
                {
                    reloadedSound.Play();
                }
                else
                {
                    shipMan.rentASound.RequestPlay(reloadAudioRentType);
                }
            }
            else if (!shipMan.WeaponAudios[sp.groupNum].audios[reloadAudioType].isPlaying)
            {
                shipMan.WeaponAudios[sp.groupNum].audios[reloadAudioType].Play();
            }
        }
        // Setting the loaded flag here is what allows ManageActivation and AttemptDirectFire to
        // fire again.
        cloaded = true;
    }

    protected virtual void OnDestroy()
    {
        // The projectiles were unparented in initProps and are not removed with this object, so
        // they are destroyed here explicitly.
        for (int i = 0; i < pCount; i++)
        {
            if (pArray[i])
            {
                Destroy(pArray[i].gameObject);
            }
        }
        pArray = null;
        shipMan = null;
        sp = null;
        firer = null;
        shells = null;
        a.runtimeAnimatorController = null;
    }
}
