using UnityEngine;

/// <summary>
/// addition to shipPart that allows the Activatable to open or close a ships door, tracks when its open or closed for network setup
/// </summary>
public class Door : Activatable
{
    public Animator a;
    int activeHash;
    bool _isActive;
    public bool isActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;
        }
    }
    public override void  Awake()
    {
        base.Awake();
        activeHash = Animator.StringToHash("active");
    }

    void Start()
    {
        //on the sending of a ship snapshot, add the ships isActive to that snapshot for clients to use
        GetComponent<shipPart>().syncState += SyncState;
    }
    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        if(isActive)
        {
            // Entry type 11 marks the door as open. A closed door adds nothing.
            syncMessage.AddEntry(sp.partNum, 11, 0);
        }
    }
    void Update()
    {
        // CompareTo gives +1 when open and -1 when closed, so the parameter moves across the full
        // -1..1 range in 3 seconds.
        a.SetFloat(activeHash, Mathf.Clamp(a.GetFloat(activeHash)+isActive.CompareTo(!isActive) * Time.deltaTime / 1.5f,-1, 1));
    }
    public override string GetNote()
    {
        // Locked unless the player is allied with the current or the spawning team, the same test
        // Activate uses.
        if (!GMData.GMDataScript.AreTeamsAllied(sm.team, playercontrol.localPC.hpModule.team) && !GMData.GMDataScript.AreTeamsAllied(sm.spawnedOnTeam, playercontrol.localPC.hpModule.team))
        {
            return "Locked";
        }
        if (isActive)
        {
            return "Close";
        }
        return "Open";
    }
    public override bool Activate(playercontrol activator)
    {
        //make this activatable a toggle, only for allied teams
        if (GMData.GMDataScript.AreTeamsAllied(sm.team, activator.hpModule.team) || GMData.GMDataScript.AreTeamsAllied(sm.spawnedOnTeam, activator.hpModule.team))
        {
            if (!isActive)
            {
                activator.cmds.CallCmdSendDoorState(sm.gameObject, sp.partNum, true);
                isActive = true;
            }
            else if (isActive)
            {
                activator.cmds.CallCmdSendDoorState(sm.gameObject, sp.partNum, false);
                isActive = false;
            }
            return true;
        }
        return false;
    }
}
