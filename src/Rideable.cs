using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A seat a player rides (the helm's seat too): the rider is held at bodyAnchor. Riding hands-free
/// leaves the rider's tools usable. A seat of its own is mounted through the server
/// (CmdMountRideable); a station's seat is filled by the station (MountLocalPlayer/MountRemotePlayer).
/// </summary>
public class Rideable : Activatable
{
    public Transform bodyAnchor;
    [System.NonSerialized] public playercontrol rider;
    [System.NonSerialized] public bool handsFree;
    // The local rider got on through this seat's own mount, so the seat also lets them off and takes
    // their later presses of activate (the player's brain passes none while they ride).
    bool seated;
    int seatedFrame;

    public override void Awake()
    {
        base.Awake();
        sp.syncState += SyncState;
    }

    // Entry 36 carries the rider's netId; 41 marks hands-free riding.
    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        if (rider)
        {
            syncMessage.AddEntry(sp.partNum, 36, rider.GetComponent<NetworkIdentity>().netId.Value);
            if (handsFree)
            {
                syncMessage.AddEntry(sp.partNum, 41, 0);
            }
        }
    }

    public override string GetNote()
    {
        if (!rider)
        {
            return activateText;
        }
        if (rider == playercontrol.localPC)
        {
            return handsFree ? "E: Hold On" : "E: Hands Free";
        }
        return "Occupied";
    }

    /// <summary>
    /// Gets on an empty seat; the rider's own press toggles hands-free riding.
    /// </summary>
    public override bool Activate(playercontrol activator)
    {
        if (rider == activator)
        {
            activator.cmds.CallCmdToggleHandsFreeRideable(sm.gameObject, sp.partNum, !handsFree);
            if (handsFree)
            {
                DisableHandsFree(true);
            }
            else
            {
                EnableHandsFree();
            }
            return true;
        }
        if (rider || activator.movementOverride)
        {
            return false;
        }
        activator.cmds.CallCmdMountRideable(sm.gameObject, sp.partNum);
        return true;
    }

    public void AttemptMountServer(playercontrol pc, commands c)
    {
        if (rider)
        {
            return;
        }
        c.CallRpcMountRideable(sm.gameObject, sp.partNum);
        SyncMount(pc);
    }

    public void SyncMount(playercontrol pc)
    {
        if (pc == playercontrol.localPC)
        {
            seated = true;
            seatedFrame = Time.frameCount;
            pc.movementOverride = true;
            MountLocalPlayer();
        }
        else
        {
            MountRemotePlayer(pc);
        }
    }

    public void MountLocalPlayer()
    {
        rider = playercontrol.localPC;
        rider.ridingEnabled = false;
        if (!handsFree)
        {
            rider.inventory.setActiveTool(-1);
        }
    }

    public void MountRemotePlayer(playercontrol pc)
    {
        rider = pc;
    }

    public void DismountUser()
    {
        if (seated && rider)
        {
            rider.movementOverride = false;
            rider.ridingEnabled = true;
        }
        seated = false;
        rider = null;
        handsFree = false;
    }

    public void EnableHandsFree()
    {
        handsFree = true;
    }

    public void DisableHandsFree(bool holsterTool)
    {
        handsFree = false;
        if (holsterTool)
        {
            rider.inventory.setActiveTool(-1);
        }
    }

    void Update()
    {
        if (seated && Time.frameCount != seatedFrame && UniversalInput.currentInput.GetButtonDown(UniversalControl.activate))
        {
            Activate(rider);
        }
        if (seated && UniversalInput.currentInput.GetButtonDown(UniversalControl.dismount))
        {
            rider.cmds.CallCmdDismountRideable(sm.gameObject, sp.partNum);
            DismountUser();
        }
    }

    void LateUpdate()
    {
        if (rider)
        {
            rider.transform.position = bodyAnchor.position;
        }
    }
}
