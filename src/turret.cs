/*
 * Runs a crewed turret that a local player, a remote player or an AI gunner can occupy. Mounting
 * and dismounting, aim and the two cannon spools are sent through command calls, and the results
 * arrive through mount, dismount, MountRemoteUser and DismountRemoteUser. Every instance turns its
 * head toward desiredRot and passes g1On and g2On to its cannons each frame, whoever sent them.
 * Only the local user's instance reads input and sends its aim. DetermineIfActive must run after
 * any change to user or isAI so that aiModule runs only with an AI and no player.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A manned turret: a player (or the ship's AI gunner) mounts it and turns its head toward
/// desiredRot; the two spools (g1On left, g2On right) fire the slave cannons it masters.
/// </summary>
public class turret : Activatable
{
    public Transform head;
    public Transform seat;
    public float turnSpeed = 90f;
    public fixedCannon[] leftCannons;
    public fixedCannon[] rightCannons;
    [SerializeField] turretAI aiModule;
    [SerializeField] [TextArea] string toolTipString = "Mouse: Aim\nLMB/RMB: Toggle Left/Right Cannon";

    [System.NonSerialized] public playercontrol user;
    [System.NonSerialized] public bool isAI;
    [System.NonSerialized] public bool g1On;
    [System.NonSerialized] public bool g2On;
    [System.NonSerialized] public Quaternion desiredRot = Quaternion.identity;
    // Set while an AI gunner crews the turret; it only aims and fires while no player is on it.
    [System.NonSerialized] public turretAI activeAIModule;
    /// <summary>
    /// Time since the last aim was sent, reset after each send.
    /// </summary>
    float sendTimer;

    public override void Awake()
    {
        base.Awake();
        // An AI ship's turrets are manned by AI gunners, through the server's own commands.
        sp.initialize += () =>
        {
            if (sm.isAI && sm.isServer)
            {
                commands.cmds.TurretMountRequest(sm.gameObject, sp.partNum);
            }
        };
        sp.syncState += SyncState;
        sp.disablePart += () =>
        {
            if (user && user.isLocalPlayer)
            {
                user.cmds.CallCmdTurretDismount(sm.gameObject, sp.partNum, user.gameObject);
            }
        };
        // Sets up activeAIModule and aiModule.enabled before any mount, with isAI still false.
        DetermineIfActive();
    }

    // Entry 6 carries the user's netId, or 0 for an AI gunner.
    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        if (user)
        {
            // A player user takes precedence, so an AI-crewed turret with a player on it reports
            // the player's netId.
            syncMessage.AddEntry(sp.partNum, 6, user.GetComponent<NetworkIdentity>().netId.Value);
        }
        else if (isAI)
        {
            syncMessage.AddEntry(sp.partNum, 6, 0);
        }
    }

    public void DetermineIfActive()
    {
        activeAIModule = isAI ? aiModule : null;
        // A player on the turret disables the AI even when isAI is set, and dismounting the player
        // enables it again.
        aiModule.enabled = isAI && !user;
    }

    public override string GetNote()
    {
        if (!user)
        {
            return activateText;
        }
        return user == playercontrol.localPC ? "E: Dismount" : "Busy";
    }

    public override bool Activate(playercontrol activator)
    {
        // Activating again on a turret you are using acts as a dismount toggle.
        if (user == activator)
        {
            activator.cmds.CallCmdTurretDismount(sm.gameObject, sp.partNum, activator.gameObject);
            return true;
        }
        // An activator whose movement is already overridden, such as one on another turret, is
        // refused.
        if (activator.movementOverride)
        {
            return false;
        }
        // This only requests the mount; user is not set until mount runs.
        activator.cmds.CallCmdTurretMountRequest(sm.gameObject, sp.partNum);
        return true;
    }

    public void mount(GameObject player)
    {
        user = player.GetComponent<playercontrol>();
        user.movementOverride = true;
        user.transform.position = seat.position;
        user.activePlatform = transform;
        user.GetPlatformRelativePosition();
        user.brain.activePart = gameObject;
        user.inventory.setActiveTool(-1);
        CrosshairManager.crosshair.SetToolTip(toolTipString);
        DetermineIfActive();
    }

    public void dismount()
    {
        if (user)
        {
            user.movementOverride = false;
            user.brain.activePart = null;
        }
        user = null;
        DetermineIfActive();
    }

    // No player: an AI gunner.
    public void MountRemoteUser(GameObject player)
    {
        // A null player means an AI gunner; isAI is never cleared in this class once set.
        user = player ? player.GetComponent<playercontrol>() : null;
        if (user)
        {
            user.tpam.OverrideAnimation(1);
        }
        else
        {
            isAI = true;
        }
        DetermineIfActive();
    }

    public void DismountRemoteUser(GameObject player)
    {
        // Ignores a dismount for a player who is not the current user, so a stale message cannot
        // remove someone else.
        if (user && user.gameObject == player)
        {
            user.tpam.OverrideAnimation(0);
            user = null;
        }
        DetermineIfActive();
    }

    public void EarlyReload(bool force)
    {
        foreach (fixedCannon c in leftCannons)
        {
            c.EarlyReload(force);
        }
        foreach (fixedCannon c in rightCannons)
        {
            c.EarlyReload(force);
        }
    }

    void Update()
    {
        // The turn is capped at turnSpeed degrees per second, so at 90 and 60 frames per second it
        // moves at most 1.5 degrees per frame.
        head.localRotation = Quaternion.RotateTowards(head.localRotation, desiredRot, turnSpeed * Time.deltaTime);
        foreach (fixedCannon c in leftCannons)
        {
            c.fireOverride = g1On;
        }
        foreach (fixedCannon c in rightCannons)
        {
            c.fireOverride = g2On;
        }
        if (!user || user != playercontrol.localPC)
        {
            return;
        }
        // The local user aims at what is under the crosshair and sends the aim ten times a second.
        Vector3 dir = user.camCon.GetNearestTargetUnderCrosshair(sm.transform) - head.position;
        // Rebased into the head parent's space because desiredRot is applied to localRotation.
        desiredRot = Quaternion.Inverse(head.parent.rotation) * Quaternion.LookRotation(dir);
        sendTimer += Time.deltaTime;
        // The aim is sent only when more than 0.1 seconds have built up, at most about ten times a
        // second whatever the frame rate.
        if (sendTimer > 0.1f)
        {
            sendTimer = 0f;
            user.cmds.CallCmdRotateTurret(sm.gameObject, sp.partNum, desiredRot);
        }
        if (UniversalInput.currentInput.GetButtonDown(UniversalControl.leftClick))
        {
            // Sends the opposite of the current spool state; g1On itself changes only when the
            // state comes back.
            user.cmds.CallCmdSpoolLeft(sm.gameObject, sp.partNum, !g1On);
        }
        if (UniversalInput.currentInput.GetButtonDown(UniversalControl.rightClick))
        {
            user.cmds.CallCmdSpoolRight(sm.gameObject, sp.partNum, !g2On);
        }
        if (UniversalInput.currentInput.GetButtonDown(UniversalControl.dismount))
        {
            user.cmds.CallCmdTurretDismount(sm.gameObject, sp.partNum, user.gameObject);
        }
    }
}
