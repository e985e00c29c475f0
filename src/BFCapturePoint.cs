/*
 * Turns a pseudoTree into a battlefield capture point whose treeHP is capture progress: 0 means
 * team 0 holds the island, maxHP means team 1 holds it, and half is neutral. On the server, Update
 * samples nearby airborne ships every few seconds, moves treeHP toward the team that is alone on
 * the point, and broadcasts the new value with RpcSyncTree. When the value changes, DamageEffects
 * or HealEffects run CaptureLevelChanged, which moves the CellData island owner and team points at
 * either end of the range, and ShowProgress. Ownership changes then recompute which teams may
 * capture this cell and its neighbours through DetermineLockStates and SetLockedState.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BFCapturePoint : pseudoTree
{
    /// <summary>
    /// Squared 100-unit radius, compared against the squared horizontal distance in Update so no
    /// square root is needed.
    /// </summary>
    private float captureRadiusSquared = Mathf.Pow(100, 2);
    /// <summary>
    /// Seconds between capture ticks in Update.
    /// </summary>
    private float pointDistributionTimer = 6;
    private float t;
    private CellData cd;

    [SerializeField] private SpriteRenderer controlSpriteMap;
    [SerializeField] private SpriteRenderer lockedControlSpriteMap;
    [SerializeField] private SpriteRenderer controlSpriteHUD;

    private bool correctGameMode;

    private int baseCaptureSpeed = 5;
    /// <summary>
    /// Each unit of ship mass adds this many points per tick, so 6000 mass adds one point on top of
    /// baseCaptureSpeed.
    /// </summary>
    private float massCaptureSpeed = 1.0f / 6000;

    public bool blueCanCapture;
    public bool redCanCapture;

    /// <summary>
    /// Set on clients in Start so only the server runs the capture logic in Update and clients just
    /// receive the synced value.
    /// </summary>
    bool dontCapture = false;

    void Start()
    {
        if(!NetworkServer.active)
        {
            dontCapture = true;
        }
    }

    /// <summary>
    /// Restores the starting progress from the island owner: neutral starts at half, team 0 at 0
    /// and any other owner at full, then restores maxHP and reactivates the object. Outside
    /// battlefield mode it stops right after Initialize.
    /// </summary>
    public override void Reset(System.Random r)
    {
        Initialize();

        //capture points are only used in battlefield mode
        if (!correctGameMode)
            return;

        if (cd.islandOwner == -1)
        {
            treeHP = startHP / 2;
        }
        else if (cd.islandOwner == 0)
        {
            treeHP = 0;
        }
        else
        {
            treeHP = startHP;
        }

        maxHP = startHP;

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
    }

    /// <summary>
    /// Each call adds one to pointsToWin and registers this point with its cell's CellData.
    /// </summary>
    protected override void ExtraInitialize()
    {
        GMData.GMDataScript.pointsToWin++;

        // The CellData is found through the root before the object is unparented at the end of
        // this method, after which transform.root would be this object itself.
        cd = transform.root.GetComponent<CellData>();
        cd.capturePoint = this;
        treeHP /= 2;

        //only the host should attempt to determine capture points status, then share with clients
        if (NetworkServer.active)
        {
            //only the host should actually do the cap
            if (cd.islandOwner == -1)
            {
                treeHP = startHP / 2;
            }
            else if (cd.islandOwner == 0)
            {
                treeHP = 0;
            }
            else
            {
                treeHP = startHP;
            }
        }

        if (GMData.GMDataScript.GameMode != GameModesData.GameModes.battlefield)
        {
            gameObject.SetActive(false);
        }
        else
        {
            correctGameMode = true;
        }

        transform.parent = null;
    }

    private void Update()
    {
        if (dontCapture)
            return;
        // Subtracting the interval instead of zeroing keeps the leftover time, so ticks average
        // one every 6 seconds even with uneven frame times.
        t += Time.deltaTime;
        if (t > pointDistributionTimer)
        {
            t -= pointDistributionTimer;

            Vector3 mv = transform.position;
            mv.y = 0;

            bool blueActive = false;
            bool redActive = false;
            float blueMass = 0;
            float redMass = 0;

            foreach (shipManager ship in GMData.GMDataScript.allAirships)
            {
                // A ship counts only if it is above 20 altitude, inside the radius horizontally
                // and not destroyed, and only for a team whose capture flag is set.
                Vector3 v = ship.transform.localPosition;
                float alt = v.y;
                v.y = 0;

                if (Vector3.SqrMagnitude(v - mv) < captureRadiusSquared && alt > 20 && !ship.sProps.destroyed)
                {
                    if (ship.team == 0 && blueCanCapture)
                    {
                        blueActive = true;
                        blueMass += ship.rb.mass;
                    }
                    else if (ship.team == 1 && redCanCapture)
                    {
                        redActive = true;
                        redMass += ship.rb.mass;
                    }
                }
            }

            // While the island still has undefeated defenders, the owner's opponent cannot
            // capture; on a neutral island neither team can.
            if (cd.undefeatedDefenders > 0)
            {
                if (cd.islandOwner == 0)
                {
                    redActive = false;
                }
                else if (cd.islandOwner == 1)
                {
                    blueActive = false;
                }
                else
                {
                    blueActive = false;
                    redActive = false;
                }
            }

            //only cap if one team has more on it than the other team
            if (!(redActive == blueActive) && (blueActive || redActive))
            {
                // Example: red alone with 12000 total mass adds 5 + 2 = 7 per tick, capped at
                // maxHP; blue alone subtracts the same way, floored at 0. Both present or neither
                // present changes nothing.
                int lastHP = treeHP;

                //give progress to the appropriate team
                if (redActive)
                {
                    treeHP = Mathf.Min(treeHP + baseCaptureSpeed + (int)(redMass * massCaptureSpeed), maxHP);
                }
                else
                {
                    treeHP = Mathf.Max(treeHP - baseCaptureSpeed - (int)(blueMass * massCaptureSpeed), 0);
                }

                // Only real changes are broadcast, so a point already at its cap sends nothing.
                if (lastHP != treeHP)
                    commands.cmds.CallRpcSyncTree(treeID, (short)cd.location.x, (short)cd.location.y, treeHP);
            }
        }
    }

    /// <summary>
    /// t acts as a team index: 0 sets progress to 0 and 1 sets it to startHP, the two ownership
    /// ends.
    /// </summary>
    public void GiveToTeam(int t)
    {
        treeHP = startHP * t;
        commands.cmds.CallRpcSyncTree(treeID, (short)cd.location.x, (short)cd.location.y, treeHP);
    }

    public override void DamageEffects(int newHP)
    {
        CaptureLevelChanged(newHP);
        ShowProgress(newHP);
    }

    public override void HealEffects(int newHP)
    {
        CaptureLevelChanged(newHP);
        ShowProgress(newHP);
    }

    private void ShowProgress(int p)
    {
        // Only a player standing in this cell sees the popup; team 0 is shown maxHP - p so its
        // count rises as it gains control, e.g. p 30 of 100 shows 70/100.
        if (playercontrol.localPC && playercontrol.localPC.cmds.cell == cd.location)
        {
            if(GMData.GMDataScript.GetOriginalTeam() == 0)
            {
                p = maxHP - p;
            }

            string potential = cd.cellName + " control. (" + p.ToString() + "/" + maxHP.ToString() + ")";
            QuestManager.qm.ChallengePopup(potential);
        }
    }

    /// <summary>
    /// Stores the capture flags and picks the map sprite for the local team: the unlocked sprite
    /// shows when the local team can capture, or when the other team can capture an island the
    /// local team holds. Without a local lobby player manager the team 1 branch is used.
    /// </summary>
    public void SetLockedState(bool blueLocked, bool redLocked)
    {
        blueCanCapture = !blueLocked;
        redCanCapture = !redLocked;

        if (lobbyPlayerManager.localLobbyPM && lobbyPlayerManager.localLobbyPM.playerTeamNum == 0)
        {
            if (blueCanCapture || (redCanCapture && cd.islandOwner == 0))
            {
                controlSpriteMap.gameObject.SetActive(true);
                lockedControlSpriteMap.gameObject.SetActive(false);
            }
            else
            {
                controlSpriteMap.gameObject.SetActive(false);
                lockedControlSpriteMap.gameObject.SetActive(true);
            }
        }
        else
        {
            if (redCanCapture || (blueCanCapture && cd.islandOwner == 1))
            {
                controlSpriteMap.gameObject.SetActive(true);
                lockedControlSpriteMap.gameObject.SetActive(false);
            }
            else
            {
                controlSpriteMap.gameObject.SetActive(false);
                lockedControlSpriteMap.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Ownership changes only at the ends of the range: reaching 0 gives team 0 the island,
    /// reaching maxHP gives team 1 the island. The previous owner, if any, loses a point, the new
    /// owner gains one, and all three sprites take the new team colour.
    /// </summary>
    private void CaptureLevelChanged(int cp)
    {
        Color c;

        //change control
        if (cp == 0)
        {
            if (cd.islandOwner != 0)
            {
                if(cd.islandOwner > -1)
                {
                    GMData.GMDataScript.GiveTeamPoints(-1, cd.islandOwner);
                }

                GMData.GMDataScript.GiveTeamPoints(1, 0);

                cd.islandOwner = 0;
                controlSpriteHUD.color = controlSpriteMap.color = lockedControlSpriteMap.color = c = GMData.GMDataScript.blueTeamColor;

                if (playercontrol.localPC && !playercontrol.localPC.spectating)
                {
                    if (playercontrol.localPC.hpModule.team == 0)
                    {
                        UI_HUDManager.HUDCanvas.QuestCompletePopup(cd.cellName + " Captured by Allies", "", "");
                    }
                    else if (playercontrol.localPC.hpModule.team == 1)
                    {
                        UI_HUDManager.HUDCanvas.QuestCompletePopup(cd.cellName + " Captured by Enemies", "", "");
                    }
                }
            }

            // Runs whenever progress reaches 0, even when team 0 already owned the island.
            DetermineLockStates();
        }
        else if (cp == maxHP && cd.islandOwner != 1)
        {
            if (cd.islandOwner > -1)
            {
                GMData.GMDataScript.GiveTeamPoints(-1, cd.islandOwner);
            }

            GMData.GMDataScript.GiveTeamPoints(1, 1);

            cd.islandOwner = 1;
            controlSpriteHUD.color = controlSpriteMap.color = lockedControlSpriteMap.color = c = GMData.GMDataScript.redTeamColor;

            if (playercontrol.localPC && !playercontrol.localPC.spectating)
            {
                if (playercontrol.localPC.hpModule.team == 1)
                {
                    UI_HUDManager.HUDCanvas.QuestCompletePopup(cd.cellName + " Captured by Allies", "", "");
                }
                else if (playercontrol.localPC.hpModule.team == 0)
                {
                    UI_HUDManager.HUDCanvas.QuestCompletePopup(cd.cellName + " Captured by Enemies", "", "");
                }
            }

            DetermineLockStates();
        }
    }

    //grabs the control information from this cell's island owner - just syncs it so all cells are showing the same information in case they weren't initialized in the same order
    public void SyncToOwner()
    {
        Color c;
        if (cd.islandOwner == 0)
        {
            controlSpriteHUD.color = controlSpriteMap.color = lockedControlSpriteMap.color = c = GMData.GMDataScript.blueTeamColor;
        }else if(cd.islandOwner == 1)
        {
            controlSpriteHUD.color = controlSpriteMap.color = lockedControlSpriteMap.color = c = GMData.GMDataScript.redTeamColor;
        }else
        {
            // Neutral islands use the gold colour.
            controlSpriteHUD.color = controlSpriteMap.color = lockedControlSpriteMap.color = c = GMData.GMDataScript.goldColor;
        }

        DetermineLockStates();
    }

    /// <summary>
    /// Recomputes capture locks for this cell and each neighbouring cell. A neutral cell bordering
    /// an island owned by a team is locked for that team; an owned cell bordering an island owned
    /// by the other team is locked for both. Flags start true and each bordering island can only
    /// clear them. Every neighbouring cell needs a capturePoint.
    /// </summary>
    private void DetermineLockStates()
    {
        // These locals shadow the fields; the final SetLockedState call writes the result to the
        // fields.
        bool blueCanCapture = true;
        bool redCanCapture = true;

        foreach (Vector2Int ncd in cd.neighboringCellDatas)
        {
            CellData nb1 = CellManager.cellManager.GetCellData(ncd);

            bool blueCanCapture1 = true;
            bool redCanCapture1 = true;

            foreach (Vector2Int ncd2 in nb1.neighboringCellDatas)
            {
                CellData nb2 = CellManager.cellManager.GetCellData(ncd2);

                if(nb2.islandOwner != -1 && nb1.islandOwner != nb2.islandOwner)
                {
                    //if one island is owned, other is not
                    if(nb1.islandOwner == -1)
                    {
                        if(nb2.islandOwner == 0)
                        {
                            blueCanCapture1 = false;
                        }
                        if(nb2.islandOwner == 1)
                        {
                            redCanCapture1 = false;
                        }
                    }else
                    {
                        blueCanCapture1 = false;
                        redCanCapture1 = false;
                    }
                }
            }

            nb1.capturePoint.SetLockedState(blueCanCapture1, redCanCapture1);

            if(nb1.islandOwner != -1 && cd.islandOwner != nb1.islandOwner)
            {
                //if one island is owned, other is not
                if (cd.islandOwner == -1)
                {
                    if (nb1.islandOwner == 0)
                    {
                        blueCanCapture = false;
                    }
                    if (nb1.islandOwner == 1)
                    {
                        redCanCapture = false;
                    }
                }
                else
                {
                    blueCanCapture = false;
                    redCanCapture = false;
                }
            }
        }

        SetLockedState(blueCanCapture, redCanCapture);
    }
}
