using UnityEngine;

public class AttachingProjectile : projectile
{
    /// <summary>
    /// Layer bitmask for the hit raycast.
    /// </summary>
    protected int hitMask = 1074399489;
    public bool pooned;
    protected shipManager targetSM;

    protected GameObject target;
    public Transform choke;
    public int lastTargetType = -1;
    protected float dcTimer;
    [SerializeField] protected shipPart sp;

    protected override void Awake()
    {
        base.Awake();

        sp.syncState += SyncState;

        c.lastShot = gameObject;
    }

    protected override void Start()
    {
        base.Start();

        sp.sm.shipDestroyedCallback += ShipDestroyed;
    }

    private void ShipDestroyed(shipManager sm)
    {
        // Guards against the callback firing after this object has already been destroyed.
        if (this && gameObject)
        {
            Destroy(gameObject);
        }
    }

    //since harpoons are destroyed whenever not active, only need to worry about syncing full harpoon projectiles
    protected void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        //only sync active harpoons (for the moment anyway)
        if (!gameObject.activeSelf)
            return;

        // 0 is a ship part, 1 is terrain, 2 is a tree; any other value sends nothing.
        switch (lastTargetType)
        {
            case 0:
                if (target)
                    syncMessage.cmds.CallRpcAttachHarpoon2(sp.sm.gameObject, sp.partNum, target.GetRootPart().sm.gameObject, target.GetRootPart().partNum, transform.localPosition);
                break;
            case 1:
                // Terrain attachments send a world position and no target.
                syncMessage.cmds.CallRpcAttachHarpoon2(sp.sm.gameObject, sp.partNum, null, 0, transform.position);
                break;
            case 2:
                if (target)
                {
                    CellData r = target.transform.root.GetComponent<CellData>();
                    pseudoTree t = target.GetComponent<pseudoTree>();

                    syncMessage.cmds.CallRpcAttachToTree2(sp.sm.gameObject, sp.partNum, (ushort)r.location.x, (ushort)r.location.y, t.treeID, transform.localPosition);
                }
                break;
            default:
                break;
        }
    }

    protected virtual void Update()
    {

    }

    public override void FixedUpdate()
    {
        if(!pooned)
        {
            MoveUnconnected();
        }
        else
        {
            PullTarget();
        }

        //owner should always be able to manually detach the poon
        if(c.GetAuthority())
        {
            // Runs whether or not the harpoon is attached, so the owner can always detach it.
            ManageIfOwnerWantsToDetach();
        }
    }

    protected bool lastFlag = false;
    bool waitingForDouble = false;

    /// <summary>
    /// Outside slave mode a detach takes two changes of c.sp.active within about 0.25 seconds; a
    /// single change times out and is dropped.
    /// </summary>
    private void ManageIfOwnerWantsToDetach()
    {
        //times when harpoon isn't connected to a head always detaches
        if (c.slaveMode)
        {
            if (c.master.g2On)
                TryToDestroy();
        }
        else
        {
                //if the s state has changed since last check, increase the double check timer
                if (c.sp.active != lastFlag)
                {
                    lastFlag = c.sp.active;

                    if (!waitingForDouble)
                    {
                        dcTimer = Time.fixedDeltaTime;
                        waitingForDouble = true;
                    }
                    else if (waitingForDouble)
                    {
                        waitingForDouble = false;
                        TryToDestroy();
                    }
                }

                if (waitingForDouble)
                {
                    dcTimer += Time.fixedDeltaTime;
                    if (dcTimer >= 0.25f)
                    {
                        waitingForDouble = false;
                        return;
                    }
                }
        }
    }

    protected virtual void MoveUnconnected ()
    {
        moveForce = transform.forward * speed;
        moveForce += Time.fixedDeltaTime * drop * Vector3.down;

        transform.forward = moveForce;
        timeAlive += Time.fixedDeltaTime;

        //locally owned harpoons are responsible for collision detection
        if (c.GetAuthority() && Physics.Raycast(new Ray(transform.position, transform.forward), out predict, moveForce.magnitude * Time.fixedDeltaTime * 1.1f, hitMask))
        {
            target = predict.collider.gameObject;
            //apply auth damage
            shipPart p = target.GetRootPart();
            if (p)
            {
                int realDMG = damageManager.ApplyDamageReduction(damage, armorPenetration, p.props.damageReductionPercent, 1);

                // A server without a client applies the damage itself; otherwise the command is sent,
                // through the auxiliary path for AI ships.
                if (!c.shipMan.isClient)
                {
                    commands.cmds.DamagePart(p, realDMG);
                }
                else if (c.shipMan.isAI)
                {
                    playercontrol.localPC.cmds.auxiliaryCommands.CallCmdDamageStandalonePart(p.GetDamageMessage(realDMG));
                }
                else
                {
                    playercontrol.localPC.cmds.CallCmdDamageStandalonePart(p.GetDamageMessage(realDMG));
                }
                
            }
            pointOfImpact = predict.point;
            Poon();
        }

        //trail updates must always happen every update since its being independently moved anyway
        if (!pooned)
            transform.Translate(moveForce * Time.fixedDeltaTime, Space.World);
        if (tr)
            tr.UpdateTrail();
        if (c != null && timeAlive > lifeTime)
            TryToDestroy();
    }

    protected virtual void PullTarget()
    {
        //cut a plug if we attached to some place with no authority
        if((!(lastTargetType == 1) && (!target || !target.activeInHierarchy)) || !c.gameObject.activeInHierarchy)
        {
            TryToDestroy();
        }
        if (tr)
            tr.UpdateTrail();
    }

    public virtual void Poon()
    {
        //locally owned poons check if they hit a harpoonable target
        //poons are targetable if: they hit a shipPart, they hit a pseudotree, or they hit terrain
        if (c.GetAuthority())
        {
            shipPart newPart = target.GetRootPart();
            //if it hit a shippart, attach to a shippart
            if (newPart)
            {
                lastTargetType = 0;
                Affix();
                PropagoateAttachment(newPart);

                if (doHits)
                {
                    QuestManager.qm.AdvanceChallenge(hitsChallenge, 1);
                }
            }
            //if it hit a player, send infomation to harpooned player
            else if (target.transform.root.GetComponent<playerHP>())
            {
                // The player's hp and network identity are on its root, whichever of its colliders
                // was hit.
                target = target.transform.root.gameObject;
                // The host applies player damage itself; a client sends it only while the target
                // still has HP.
                if (!c.shipMan.isClient)
                {
                    commands.cmds.CallRpcServerDamagePlayer(damage, target);
                    target.GetComponent<playerHP>().hp -= damage;
                }
                else if(target.GetComponent<playerHP>().hp > 0)
                {
                    if(c.shipMan.isAI)
                        playercontrol.localPC.cmds.auxiliaryCommands.CallCmdSendPlayerDamage(damage, target);
                    else
                    {
                        playercontrol.localPC.cmds.CallCmdSendPlayerDamage(damage, target);
                        target.GetComponent<playerHP>().hp -= damage;
                    }
                }
                // Hitting a player never attaches; the shot is always removed.
                TryToDestroy();
                return;
            }
            //if it hit a pseudo tree, attach to it
            else if (target.GetComponent<pseudoTree>())
            {
                lastTargetType = 2;
                // Trees with a negative ID are attached to like terrain, with no target, and sent
                // as a world point.
                if (target.GetComponent<pseudoTree>().treeID < 0)
                {
                    lastTargetType = 1;
                    target = null;
                    Affix();
                    PropagoateAttachment(null);
                }
                else
                {
                    Affix();
                    CellData r = target.transform.root.GetComponent<CellData>();
                    // The hit point is sent in the tree's local space so every peer places it on
                    // the same tree.
                    playercontrol.localPC.cmds.CallCmdAttachToTree2(sp.sm.gameObject, sp.partNum, (ushort)r.location.x, (ushort)r.location.y, target.GetComponent<pseudoTree>().treeID, target.transform.InverseTransformPoint(transform.position));
                }
            }
            //if it hit terrain, attach to the world
            else if (target.transform.root.CompareTag("terrain"))
            {
                lastTargetType = 1;

                target = null;
                Affix();

                ///TERRAIN POON
                PropagoateAttachment(null);
            }
            //if it hit some bullshit we don't want to attach to, just destroy the poon shot
            else
            {
                TryToDestroy();
            }
        }
    }

    public override void ExtraFire()
    {
        //un-parent harpoon from back
        transform.parent = null;
        //reset all info from wire
        sp.ResetAlive();
    }

    protected virtual void OnEnable()
    {
        if(gameObject.activeSelf)
        {
            pooned = false;
            if (c)
                c.lastShot = gameObject;
        }
    }

    protected virtual void HarpoonDestroyed()
    {
        // Unity objects compare as null once destroyed; this skips cleanup on a destroyed harpoon.
        if(!this)
        {
            Debug.Log("detached null harpoon");
            return;
        }

        //headconnected data reset methods
        if (targetSM && !targetSM.cleanedUp)
        {
            targetSM.shipDestroyedCallback -= AttachedShipDestroyed;
        }
        target = null;
        targetSM = null;
        if (c)
        {
            c.lastShot = null;
        }
        lastTargetType = -1;
        //un-parent harpoon to pool
        if (gameObject && !gameObject.activeSelf)
            transform.parent = null;
    }

    protected void AttachedShipDestroyed(shipManager sm)
    {
        HarpoonDestroyed();
    }

    protected bool dontKillOnDisable = false;
    protected virtual void OnDisable()
    {
        //if the projectile is being disabled to use its localscale for a trail display, dont actually disable
        if (dontKillOnDisable)
        {
            return;
        }

        //since poons disable themselves when they hit somewhere, all poons that get disabled should be removed
        if(c)
        {
            c.lastShot = null;
            lastTargetType = -1;
        }
        // When the target's root was deactivated, only local state is reset and no destroy is
        // requested.
        if (target && !target.transform.root.gameObject.activeSelf)
        {
            HarpoonDestroyed();
        }
        else
        {
            TryToDestroy();
        }
    }

    public virtual void TryToDestroy()
    {
        // Only the owner asks for removal; AI ships have no local player controller, so they call
        // the command directly.
        if (c.GetAuthority() && sp.sm)
        {
            //ai need to use a different authority system than players
            if (playercontrol.localPC)
                playercontrol.localPC.cmds.CallCmdDestroyPoon2(sp.sm.gameObject, sp.partNum);
            else
                commands.cmds.DestroyPoon2(sp.sm.gameObject, sp.partNum);
        }
    }

    public virtual void ForceAttach(GameObject t, Vector3 pos)
    {
        targetSM = null;
        if (t)
        {
            pointOfImpact = t.transform.TransformPoint(pos);
        }else
        {
            pointOfImpact = pos;
        }
        target = t;
        Affix();
    }

    protected virtual void PropagoateAttachment(shipPart attachTo)
    {
        if (attachTo)
        {
            playercontrol.localPC.cmds.CallCmdAttachHarpoon2(sp.sm.gameObject, sp.partNum, attachTo.sm.gameObject, attachTo.partNum, attachTo.transform.InverseTransformPoint(pointOfImpact));
        }
        else
        {
            playercontrol.localPC.cmds.CallCmdAttachHarpoon2(sp.sm.gameObject, sp.partNum, null, 0, pointOfImpact);
        }
    }

    protected virtual void Affix()
    {
        pooned = true;
        // Moves the harpoon so its choke point, not its pivot, sits on the impact point.
        transform.position = pointOfImpact + transform.position - choke.position;

        if (target)
        {
            // Reparenting can fire OnDisable; this flag keeps that from destroying the harpoon
            // while attaching.
            dontKillOnDisable = true;
            pseudoTree t = target.GetComponent<pseudoTree>();

            // Trees with a valid ID are parented directly, other targets to their root so they
            // move with the whole ship.
            if (t && t.treeID > -1)
                transform.parent = target.transform;
            else
                transform.parent = target.transform.root;

            targetSM = target.transform.root.GetComponent<shipManager>();
            if (targetSM)
            {
                targetSM.shipDestroyedCallback += AttachedShipDestroyed;
            }
            dontKillOnDisable = false;
        }else
        {
            transform.parent = null;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(targetSM)
        {
            targetSM.shipDestroyedCallback -= AttachedShipDestroyed;
        }
    }
}
