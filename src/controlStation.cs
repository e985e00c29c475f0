/*
 * Lets a player pilot the ship from this part. Mount hands the local player's movement to the
 * station, requests ship authority, can switch the ship's team and raises the ship's AI override
 * count, and Dismount reverses this. While a local player is mounted, Update reads input for
 * weapon groups, crew orders, the camera, dismounting and steering, and writes the ship's
 * playerInput values. Toggle steering sets -1, 0 or 1 directly, and incremental steering ramps the
 * values at adjustmentSpeed. Other players' mounts go through RemoteMount and RemoteDismount.
 * Update also drives the lever and wheel animations and the rider's sway whenever quality allows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// adds a method of pilot control for a ship
/// intended for synergy with shipPart attachments like ShipSails, JetPods, PropulsionPods ect.
/// </summary>
public class controlStation : Activatable
{
    public playercontrol user;
    public bool isActive;
    public Transform wheel;
    public Animator a;
    /// <summary>
    /// Shown through the crosshair tooltip when a player mounts.
    /// </summary>
    [SerializeField] [TextArea] string toolTipString = "1234: Activate Weapon Groups\n" +
            "WASD+Shift/Space: Control Ship\n" +
            "Q: Issue Orders";
    [SerializeField] Animator wheelAnim;//steering wheel animator
    /// <summary>
    /// Units per second: at 0.25, holding a key from 0 reaches full power 1 in four seconds;
    /// braking and the remote smoothing use the same rate.
    /// </summary>
    [SerializeField]
    float adjustmentSpeed = 0.25f;//rate at which continuous steering acquires full power
    [SerializeField] Transform windDirectionIndicator;
    /// <summary>
    /// Scales the sampled velocity before it is clamped to maxSway; maxSway also normalises the
    /// input to swaySoftener.
    /// </summary>
    [SerializeField] float swayMagnitude = 0.05f;
    [SerializeField] float maxSway = 0.1f;
    [SerializeField] Vector3 swayScale = Vector3.one;
    //animation hashes
    int g1;
    int g2;
    int g3;
    int g4;
    int wheelHash;
    int fThrustHash;
    int uThrustHash;

    /// <summary>
    /// Starts true so the first Update pushes animation values; it goes false when quality rises
    /// above 2.
    /// </summary>
    bool playingAnimation = true;
    /// <summary>
    /// Set by Mount so that the key press which mounted the station is not read as a dismount in
    /// the first input frame.
    /// </summary>
    bool activationFrame;
    float fThrust;//used to ensure old continuous steering values dont persist
    float vTurn;//used to ensure old continuous steering values dont persist
    float uLift;//used to ensure old continuous steering values dont persist
    /// <summary>
    /// Seconds accumulated toward the next distance-piloted challenge update.
    /// </summary>
    float distanceTimer;

    [SerializeField] SteeringMode steeringMode;

    /// <summary>
    /// Makes the destroyed-ship extraction warning appear only once per station.
    /// </summary>
    bool warnedCannotExtract;

    /// <summary>
    /// Optional weapon the pilot fires with left click and channels with right click.
    /// </summary>
    [SerializeField] Turnable riggedTurnable;

    [SerializeField] Rideable rideable;
    /// <summary>
    /// Rest position of the rider's body anchor; sway is added to it fresh each frame so offsets do
    /// not build up.
    /// </summary>
    Vector3 defaultPlayerPosition;
    /// <summary>
    /// Holds the ship's velocity at this station's position, sampled in FixedUpdate and read by the
    /// sway code.
    /// </summary>
    Vector3 acceleration;
    [SerializeField] AnimationCurve swaySoftener;

    //is this script serverside only?
    bool serverMode;
    /// <summary>
    /// True from a crew-orders press until the key is released; the release issues the orders
    /// chosen in the menu.
    /// </summary>
    bool ordersWentDown;
    enum SteeringMode
    {
        toggle,
        incremental,
    }
    public override void Awake()
    {
        base.Awake();
        // Hashed once so the animator calls in Update skip string lookups.
        g1 = Animator.StringToHash("g1");
        g2 = Animator.StringToHash("g2");
        g3 = Animator.StringToHash("g3");
        g4 = Animator.StringToHash("g4");
        wheelHash = Animator.StringToHash("wheel");
        fThrustHash = Animator.StringToHash("fThrust");
        uThrustHash = Animator.StringToHash("uThrust");
        // initialize registers the station with the ship, disablePart unregisters it and dismounts
        // any user, and syncState adds the pilot to ship snapshots.
        sp.initialize += initProps;
        sp.disablePart += disableSpecial;
        sp.syncState += SyncState;
        if (rideable)
        {
            defaultPlayerPosition = rideable.bodyAnchor.localPosition;
        }
    }
    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        //add mounted player
        if (user)
        {
            // Entry type 9 carries the pilot's network id; nothing is added when the station is
            // free.
            syncMessage.AddEntry(sp.partNum, 9, user.GetComponent<NetworkIdentity>().netId.Value);
        }
    }
    public void initProps()
    {
        // Each station's init overwrites the single controlStation reference, so it ends up as the
        // last one initialised, while the list holds every station.
        sm.sProps.controlStation = this.gameObject;
        sm.sProps.controlStations.Add(this);
        if (!sm.isClient)
        {
            // A ship that is not a client makes Update return immediately.
            serverMode = true;
        }
    }

    public override string GetNote()
    {
        if (user == null)
        {
            return "E: Pilot Airship";
        }
        else if (user == playercontrol.localPC)
        {
            return "E: Dismount";
        }
        return "Busy";
    }

    public override bool Activate(playercontrol activator)
    {
        // Refuses, returning false, while the player is already under a movement override, such as
        // when mounted elsewhere.
        if (activator.movementOverride)
        {
            return false;
        }
        // Only sends the mount request; no local state changes here.
        activator.cmds.CallCmdWheelMountRequest(sm.gameObject, sp.partNum);
        return true;
    }
    public override void Deactivate(playercontrol activator)
    {
        // Dismounts locally right after sending the command instead of waiting for a reply; user
        // must be set.
        user.cmds.CallCmdWheelDismount(sm.gameObject, sp.partNum, user.gameObject);
        Dismount();
    }
    public override float GetConditionalChannelSpeedMultiplier(playercontrol pc)
    {
        if (sm)
        {
            // Allied players and players whose original home ship is this one channel at normal
            // speed, and everyone else gets the enemy multiplier.
            if (GMData.GMDataScript.AreTeamsAllied(pc.hpModule.team, sm.team))
            {
                return 1f;
            }
            else if (pc.originalHomeShip == sm.gameObject)
            {
                return 1f;
            }
            return enemyTeamChannelSpeedMultiplier;
        }
        return 1f;
    }
    public void Mount(GameObject activator)
    {
        activationFrame = true;
        user = activator.GetComponent<playercontrol>();
        CrosshairManager.crosshair.ToggleDot(false);
        ordersWentDown = false;
        isActive = true;
        playerHP user_hpModule = user.hpModule;

        user_hpModule.lastPilotedShip = sm;

        user.movementOverride = true;

        user.fpam.a.SetBool("hideArms", true);
        // Puts the player at the local offset (0, 0.9, 0.75) from the station, before the
        // platform-relative position is recorded.
        user.transform.position = transform.TransformPoint(new Vector3(0, 0.9f, 0.75f));

        user.activePlatform = transform;

        user.GetPlatformRelativePosition();
        user.brain.activePart = this.gameObject;
        user.stabilizeCamera = user.freeLookOnControlStations;
        user.inventory.setActiveTool(-1);

        //request authority
        user.CallCmdGiveOwnership(sm.gameObject);
        //enter pilot
        sm.pilot = user.gameObject;
        //change team
        if (!sm.playerFortress)
        {
            if (user_hpModule.team != sm.team)
            {
                QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.airshipHijacks, 1);
            }
            sm.team = user_hpModule.team;
            user.cmds.CallCmdSetShipTeam(sm.gameObject);
        }
        // Counter, not a flag; Dismount decrements it, so every Mount must be paired with one
        // Dismount.
        sm.overrideAI++;
        // Seeds the player fire toggles from the current firing state, so mounting leaves weapon
        // groups as they were.
        sm.playerInputFireAft = sm.fireAft;
        sm.playerInputFireForward = sm.fireForward;
        sm.playerInputFirePort = sm.firePort;
        sm.playerInputFireStarboard = sm.fireStarboard;
        CrosshairManager.crosshair.SetToolTip(toolTipString);
        // Starts the orders menu from the ship's current orders and targeting.
        UI_HUDManager.HUDCanvas.lastOrderApplied = (int)sm.crewOrders;
        UI_HUDManager.HUDCanvas.lastTargettingApplied = (int)sm.targetingAggression;
        if (CrosshairManager.crosshair.showToolTips)
        {
            menus.mainMenu.defaultControlsPilot.SetActive(true);
            menus.mainMenu.defaultControlsMan.SetActive(false);
        }

        if (rideable)
        {
            rideable.MountLocalPlayer();
        }


    }

    public void Dismount()
    {
        // On a host, cleanup is applied to the local player whatever user held.
        if (sm.isServer && playercontrol.localPC)
        {
            user = playercontrol.localPC;
        }
        isActive = false;
        CrosshairManager.crosshair.ToggleDot(true);
        // Ends an active channel on the rigged weapon before control is released.
        if (riggedTurnable && riggedTurnable.channelled && user)
        {
            //disrupt channel if needed
            user.brain.EndChannel();
        }
        if (user)
        {
            user.movementOverride = false;
            user.ridingEnabled = true;
            user.fpam.a.SetBool("hideArms", false);
            user.brain.activePart = null;
            user.hpModule.lastPilotedShip = null;
            user.camCon.ReturnFace();
            user.SnapToPosition(user.transform.position, sm?.transform);
            user.stabilizeCamera = false;
            // Clears the tracked left click so the next mount starts with no pending release.
            fireButtonDown = false;
        }

        user = null;
        sm.overrideAI--;
        UI_HUDManager.HUDCanvas.HideOrdersMenu();
        if (CrosshairManager.crosshair.showToolTips)
        {
            menus.mainMenu.defaultControlsPilot.SetActive(false);
            menus.mainMenu.defaultControlsMan.SetActive(true);
        }
        if (rideable)
        {
            rideable.DismountUser();
        }
    }
    /// <summary>
    /// Mirrors a mount by another player: it sets the pilot, flags and rider pose without touching
    /// local input, camera or UI.
    /// </summary>
    public void RemoteMount(playercontrol pc)
    {
        sm.pilot = pc.gameObject;
        user = pc;
        isActive = true;
        pc.hpModule.piloting = true;
        if (rideable)
        {
            rideable.MountRemotePlayer(pc);
        }
    }
    public void RemoteDismount(playercontrol pc)
    {
        user = null;
        isActive = false;
        if (pc)
        {
            pc.hpModule.piloting = false;
            pc.cmds.positionSync.SnapToPosition(pc.transform.position, pc.transform.rotation);
            if (rideable)
            {
                rideable.DismountUser();
            }
        }

    }
    /// <summary>
    /// Local pilots get the full Dismount and remote pilots only the state reset.
    /// </summary>
    public void disableSpecial()
    {
        sm.sProps.controlStations.Remove(this);
        //remove active user if the shipPart is destroyed, cannot call directly w/o playercontrol
        if (user)
        {
            if (user.isLocalPlayer)
            {
                Dismount();
            }
            else
            {
                RemoteDismount(user);
            }
        }
    }
    private void OnDisable()
    {
        //remove active user if the shipPart is disabled, cannot call directly w/o playercontrol
        if (user)
        {
            if (user.isLocalPlayer)
            {
                Dismount();
            }
            else
            {
                RemoteDismount(user);
            }
        }
    }
    protected void SetSteeringValues()
    {
        // Holding the brake overrides both steering modes for that frame.
        if (!Brake())
        {
            switch (steeringMode)
            {
                case (SteeringMode.toggle):
                    ToggleSteering();
                    break;
                case (SteeringMode.incremental):
                    ContinuousSteering();
                    break;
                default:
                    break;
            }
        }
    }
    bool fireButtonDown;
    /// <summary>
    /// Left click drives the weapon group selected by groupNum (0 port, 1 starboard, 2 forward, 3
    /// aft), and holding right click channels the rigged weapon.
    /// </summary>
    void GetGunnerInput()
    {
        if (riggedTurnable)
        { 
            if (!UI_HUDManager.HUDCanvas.OrdersMenuOpen())
            {
                bool fireButtonWentDown = UniversalInput.currentInput.GetButtonDown(UniversalControl.leftClick);
                if (fireButtonWentDown)
                {
                    fireButtonDown = true;
                }
                // A press turns an idle group on; once the group fires, releasing the button after
                // a seen press turns it off, so click-and-hold fires. Groups switched on by number
                // keys stay on because fireButtonDown is false for them.
                if (!sm.GetWeaponGroup(sp.groupNum))
                {
                    if (fireButtonWentDown)
                    {
                        switch (sp.groupNum)
                        {
                            case 0:
                                sm.playerInputFirePort = true;
                                break;
                            case 1:
                                sm.playerInputFireStarboard = true;
                                break;
                            case 2:
                                sm.playerInputFireForward = true;
                                break;
                            case 3:
                                sm.playerInputFireAft = true;
                                break;
                        }
                    }                
                }
                else if (!UniversalInput.currentInput.GetButton(UniversalControl.leftClick) && fireButtonDown)
                {
                    fireButtonDown = false;
                    switch (sp.groupNum)
                    {
                        case 0:
                            sm.playerInputFirePort = false;
                            break;
                        case 1:
                            sm.playerInputFireStarboard = false;
                            break;
                        case 2:
                            sm.playerInputFireForward = false;
                            break;
                        case 3:
                            sm.playerInputFireAft = false;
                            break;
                    }
                }
            }
            else
            {
                // A press held while the orders menu is open will not turn the group off on
                // release.
                fireButtonDown = false;
            }

            if (riggedTurnable.channelling)
            {
                // The channel lasts only while right click is held.
                if (!UniversalInput.currentInput.GetButton(UniversalControl.rightClick))
                {
                    user.brain.EndChannel();
                }
            }
            else if (UniversalInput.currentInput.GetButton(UniversalControl.rightClick))
            {
                riggedTurnable.TryActivate(user);
            }
        }
    }
    void Update()
    {
        if (serverMode)
        {
            return;
        }
        //point wind direction arrow in wind direction
        windDirectionIndicator.localRotation = Quaternion.Euler(57.188f, 0, Vector3.SignedAngle(Vector3.forward, Vector3.Scale(sm.transform.InverseTransformDirection(sm.wind), new Vector3(1, 0, 1)).normalized, Vector3.up));
        if (isActive && user && user.isLocalPlayer)
        {
            distanceTimer += Time.deltaTime;
            // Every three seconds the challenge advances by speed × 3, roughly the distance
            // covered: 10 units/s adds 30.
            if (distanceTimer > 3)
            {
                distanceTimer -= 3;
                if (QuestManager.qm)
                {
                    QuestManager.qm.AdvanceChallenge(QuestManager.Challenge.distancePiloted, (int)(sm.rb.velocity.magnitude * 3));
                }
            }
            //local player, send target ai values
            if (UI_HUDManager.HUDCanvas.huds == UI_HUDManager.HudState.hud || UI_HUDManager.HUDCanvas.huds == UI_HUDManager.HudState.none)
            {
                if (UniversalInput.currentInput.GetButtonDown(UniversalControl.spectate))
                {
                    // Backup camera distance grows with ship size: berth 20 gives 20 × 0.6 + 5 =
                    // 17.
                    user.camCon.ToggleBackupedUpCamera(sm.sProps.berth * 0.6f + 5f);

                }
                GetGunnerInput();
                // Number keys toggle each weapon group independently of mouse firing.
                if (UniversalInput.currentInput.GetButtonDown(UniversalControl.group1))
                {
                    sm.playerInputFirePort = !sm.playerInputFirePort;
                }
                if (UniversalInput.currentInput.GetButtonDown(UniversalControl.group2))
                {
                    sm.playerInputFireStarboard = !sm.playerInputFireStarboard;
                }
                if (UniversalInput.currentInput.GetButtonDown(UniversalControl.group3))
                {
                    sm.playerInputFireForward = !sm.playerInputFireForward;
                }
                if (UniversalInput.currentInput.GetButtonDown(UniversalControl.group4))
                {
                    sm.playerInputFireAft = !sm.playerInputFireAft;
                }
                if (UniversalInput.currentInput.GetButtonDown(UniversalControl.crewOrders))
                {
                    ordersWentDown = true;
                    UI_HUDManager.HUDCanvas.ShowOrdersMenu(sm);
                }
                else if (ordersWentDown && !UniversalInput.currentInput.GetButton(UniversalControl.crewOrders))
                {
                    ordersWentDown = false;
                    UI_HUDManager.HUDCanvas.IssueOrders();
                }
                SetSteeringValues();

                // Either key dismounts, except on the frame flagged by Mount, which clears the
                // flag instead.
                if ((UniversalInput.currentInput.GetButtonDown(UniversalControl.activate) || UniversalInput.currentInput.GetButtonDown(UniversalControl.dismount)) && !activationFrame)
                {
                    user.cmds.CallCmdWheelDismount(sm.gameObject, sp.partNum, user.gameObject);
                    Dismount();
                }
                else if (activationFrame)
                {
                    activationFrame = false;
                }
            }
            // In expedition mode, piloting within 50 units of the extraction point extracts once,
            // and the extracted flag blocks repeats.
            if (GMData.GMDataScript.GameMode == GameModesData.GameModes.expedition
                && GMData.GMDataScript.distanceFromExtraction < 50 && !GMData.GMDataScript.extracted)
            {
                if (!sm.sProps.destroyed)
                {
                    Debug.Log("Successful Extration");
                    GMData.GMDataScript.extracted = true;
                    playercontrol.localPC.cmds.CallCmdExtractWithShip(sm.gameObject);
                }
                else
                {
                    if (!warnedCannotExtract)
                    {
                        warnedCannotExtract = true;
                        ChatManager.chatManager.AddMessage("A destroyed ship cannot extract.", null, Color.red);
                    }
                }
            }
        }

        if (playingAnimation)
        {
            //Animation handling is fully contained here so steering buildables can be used without the animator setup (lost performance on ai ships)
            a.SetBool(g1, sm.firePort);
            a.SetBool(g2, sm.fireStarboard);
            a.SetBool(g3, sm.fireForward);
            a.SetBool(g4, sm.fireAft);
            switch (steeringMode)
            {
                case (SteeringMode.toggle):
                    // The wheel follows the ship's turn time divided by 45: a turnTime of 22.5
                    // gives 0.5.
                    wheelAnim.SetFloat(wheelHash, sm.turnTime / 45f);

                    break;
                case (SteeringMode.incremental):
                    // Without authority the local values approach the synced ship values at
                    // adjustmentSpeed so remote wheels move smoothly; with authority they are the
                    // values ContinuousSteering writes.
                    if (!sm.hasAuthority)
                    {
                        //smooth all control values if theres no authority
                        float changeValue = adjustmentSpeed * Time.deltaTime;
                        vTurn = Mathf.MoveTowards(vTurn, sm.vTurn, changeValue);
                        fThrust = Mathf.MoveTowards(fThrust, sm.fThrust, changeValue);
                        uLift = Mathf.MoveTowards(uLift, sm.uLift, changeValue);
                    }
                    // Halves the turn so -1..1 maps to -0.5..0.5 on the wheel parameter.
                    wheelAnim.SetFloat(wheelHash, vTurn * 0.5f);
                    wheelAnim.SetFloat(fThrustHash, fThrust);
                    wheelAnim.SetFloat(uThrustHash, uLift);
                    break;
                default:
                    break;
            }

            // Above quality 2 the animator is switched off; the branch at the end switches it back
            // on once quality drops below 3.
            if (sm.qualityLevel > 2)
            {
                a.enabled = false;
                playingAnimation = false;
            }
            if (rideable)
            {
                rideable.bodyAnchor.localPosition = defaultPlayerPosition;
                // Scaled velocity is clamped to maxSway in length and turned into the anchor's
                // local space.
                Vector3 accelerationAngular = rideable.bodyAnchor.InverseTransformDirection(Vector3.ClampMagnitude(acceleration * swayMagnitude, maxSway));
                float swayApplication = accelerationAngular.magnitude;
                // Normalises the direction, and the zero check avoids dividing by zero when the
                // ship is still.
                if (swayApplication > 0)
                {
                    accelerationAngular /= swayApplication;
                }
                // The curve takes a 0..1 fraction of maxSway: a length of 0.05 with maxSway 0.1
                // becomes Evaluate(0.5) × 0.1.
                swayApplication = swaySoftener.Evaluate(swayApplication / maxSway) * maxSway;

                //apply through animation curve
                accelerationAngular *= swayApplication;
                rideable.bodyAnchor.localPosition += Vector3.Scale(accelerationAngular, swayScale);
            }
        }
        else if (sm.qualityLevel < 3)
        {
            a.enabled = true;
            playingAnimation = true;
        }
    }
    private void FixedUpdate()
    {
        // Sampled at the physics rate and read in Update for sway.
        acceleration = sm.rb.GetPointVelocity(transform.position);
    }
    private void LateUpdate()
    {
        // On the server an active station with no user is reset and a dismount with no player is
        // broadcast.
        if (sm.isServer && isActive && user == null)
        {
            isActive = false;
            commands.cmds.CallRpcDismountWheel(sm.gameObject, sp.partNum, null);
        }
    }
    bool Brake()
    {
        if (UniversalInput.currentInput.GetButton(UniversalControl.pilotBrake))
        {
            // Each axis moves toward zero at adjustmentSpeed: thrust at 0.5 with 0.25 per second
            // stops in two seconds.
            float changeValue = adjustmentSpeed * Time.deltaTime;
            fThrust = Mathf.MoveTowards(fThrust, 0, changeValue);
            sm.playerInputFThrust = fThrust;
            vTurn = Mathf.MoveTowards(vTurn, 0, changeValue);
            sm.playerInputVTurn = vTurn;
            uLift = Mathf.MoveTowards(uLift, 0, changeValue);
            sm.playerInputULift = uLift;
            return true;
        }
        else
        {
            return false;
        }
    }
    void ToggleSteering()
    {

        // Forward wins if both keys are held, and with neither held thrust and the stored field
        // return to 0.
        if (UniversalInput.currentInput.GetButton(UniversalControl.pilotForward))
        {

            sm.playerInputFThrust = 1;
        }
        else if (UniversalInput.currentInput.GetButton(UniversalControl.pilotReverse))
        {
            sm.playerInputFThrust = -1;
        }
        else
        {
            fThrust = 0;
            sm.playerInputFThrust = fThrust;
        }

        if (UniversalInput.currentInput.GetButton(UniversalControl.pilotTurnRight))
        {

            sm.playerInputVTurn = 1;
        }
        else if (UniversalInput.currentInput.GetButton(UniversalControl.pilotTurnLeft))
        {

            sm.playerInputVTurn = -1;
        }
        else
        {
            vTurn = 0;
            sm.playerInputVTurn = vTurn;
        }

        if (UniversalInput.currentInput.GetButton(UniversalControl.pilotAscend))
        {

            sm.playerInputULift = 1;
        }
        else if (UniversalInput.currentInput.GetButton(UniversalControl.pilotDescend))
        {

            sm.playerInputULift = -1;
        }
        else
        {
            // Unlike thrust and turn, no stored lift field is reset here.
            sm.playerInputULift = 0;
        }
    }
    bool stopThrust;
    bool stopTurn;
    bool stopLift;
    void ContinuousSteering()
    {
        // Key-down events for each axis only clear that axis's stop lock below.
        bool fpw = UniversalInput.currentInput.GetButtonDown(UniversalControl.pilotForward);
        bool bpw = UniversalInput.currentInput.GetButtonDown(UniversalControl.pilotReverse);
        bool fpa = UniversalInput.currentInput.GetButtonDown(UniversalControl.pilotTurnRight);
        bool bpa = UniversalInput.currentInput.GetButtonDown(UniversalControl.pilotTurnLeft);
        bool fpp = UniversalInput.currentInput.GetButtonDown(UniversalControl.pilotAscend);
        bool bpp = UniversalInput.currentInput.GetButtonDown(UniversalControl.pilotDescend);
        if (fpw || bpw)
        {
            stopThrust = false;
        }
        if (fpa || bpa)
        {
            stopTurn = false;
        }
        if (fpp || bpp)
        {
            stopLift = false;
        }
        // Each axis adds the net held direction × adjustmentSpeed × deltaTime and clamps to -1..1.
        // When the value crosses zero it snaps to 0 and the axis locks until a new key press. For
        // example, thrust at 0.01 with reverse held and a dt of 0.1 becomes -0.015, so it is set
        // to 0 and locked, stopping at neutral instead of running into reverse.
        float pastValue = fThrust;
        if(!stopThrust)
        { 
            fThrust += Mathf.Clamp((UniversalInput.currentInput.GetButton(UniversalControl.pilotForward) ? 1 : 0) + (UniversalInput.currentInput.GetButton(UniversalControl.pilotReverse) ? -1 : 0), -1, 1) * adjustmentSpeed * Time.deltaTime;
        }
        fThrust = Mathf.Clamp(fThrust, -1, 1);
        // Starting from exactly 0 never locks, because pastValue must be nonzero.
        if (Mathf.Sign(pastValue) != Mathf.Sign(fThrust) && pastValue != 0)
        {
            fThrust = 0;
            stopThrust = true;
        }
        sm.playerInputFThrust = fThrust;

        pastValue = vTurn;
        if (!stopTurn)
        {
            vTurn += Mathf.Clamp((UniversalInput.currentInput.GetButton(UniversalControl.pilotTurnRight) ? 1 : 0) + (UniversalInput.currentInput.GetButton(UniversalControl.pilotTurnLeft) ? -1 : 0), -1, 1) * adjustmentSpeed * Time.deltaTime;
        }
        vTurn = Mathf.Clamp(vTurn, -1, 1);
        if (Mathf.Sign(pastValue) != Mathf.Sign(vTurn) && pastValue != 0)
        {
            vTurn = 0;
            stopTurn = true;
        }
        sm.playerInputVTurn = vTurn;

        pastValue = uLift;
        if (!stopLift)
        {
            uLift += Mathf.Clamp((UniversalInput.currentInput.GetButton(UniversalControl.pilotAscend) ? 1 : 0) + (UniversalInput.currentInput.GetButton(UniversalControl.pilotDescend) ? -1 : 0), -1, 1) * adjustmentSpeed * Time.deltaTime;
        }
        uLift = Mathf.Clamp(uLift, -1, 1);
        if (Mathf.Sign(pastValue) != Mathf.Sign(uLift) && pastValue != 0)
        {
            uLift = 0;
            stopLift = true;
        }
        sm.playerInputULift = uLift;
    }
}
