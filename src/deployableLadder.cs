using UnityEngine;

public class deployableLadder : Activatable
{
    public bool isActive;
    public float upPos = -0.05f;
    public float downPos = -1.3f;
    //each part of the ladder that moves in/out to go up and down, based on isActive
    public GameObject[] rungs;
    //for raycasting to avoid finishing its action clipping through the ground
    [SerializeField]Transform raycastPoint;


    void Start()
    {
        //on the sending of a ship snapshot, add the ships isActive to that snapshot for clients to use
        GetComponent<shipPart>().syncState += SyncState;
        // The ladder is animated only where a local player exists; on a dedicated server Update is
        // off but state still syncs.
        if (!playercontrol.localPC)
        {
            enabled = false;
        }
    }
    void SyncState(shipPart.BuildableSyncMessage syncMessage)
    {
        //on the sending of a ship snapshot, add the ships isActive to that snapshot for clients to use
        if (isActive)
        {
            // Entry type 10 marks the ladder as deployed. Nothing is added when it is retracted.
            syncMessage.AddEntry(sp.partNum, 10 , 0);
        }
    }

    private void Update()
    {
        //the ladder transitioning between different states of activity, the checked value being the y local position of the first rung
        if (!isActive)
        {
            // The rungs move at 1 unit per second until the first rung reaches its target.
            if (Mathf.Abs(upPos - rungs[0].transform.localPosition.y) > 0)
            {
                foreach (GameObject rung in rungs)
                {
                    Vector3 newPos = rung.transform.localPosition;
                    newPos.y = upPos;
                    rung.transform.localPosition = Vector3.MoveTowards(rung.transform.localPosition, newPos, Time.deltaTime);
                }
            }
        }
        else
        {
            if (Mathf.Abs(downPos - rungs[0].transform.localPosition.y) > 0)
            {
                // Extension stops while something within 0.5 units below is hit on layers 0, 8 or
                // 20, so the ladder does not push into it.
                if (!Physics.Raycast(new Ray(raycastPoint.position, -transform.up), 0.5f, (1 << 20) | (1 << 8) | 1, QueryTriggerInteraction.Ignore))
                {
                    foreach (GameObject rung in rungs)
                    {
                        Vector3 newPos = rung.transform.localPosition;
                        newPos.y = downPos;
                        rung.transform.localPosition = Vector3.MoveTowards(rung.transform.localPosition, newPos, Time.deltaTime);
                    }
                }
            }
        }
    }
    public override string GetNote()
    {
        //display on the player UI when looking at the ladders script
        if (!isActive)
        {
            return "Deploy";
        }
        else
        {
            return "Retract";
        }
    }
    public override bool Activate(playercontrol activator)
    {
        if (!isActive)
        {
            //if the ladder isn't deployed upon activation, deploy it
            activator.cmds.CallCmdSendActiveState(sm.gameObject, sp.partNum, true);
            isActive = true;
        }
        else if (isActive)
        {
            //if the ladder is deployed upon activation, retract it
            activator.cmds.CallCmdSendActiveState(sm.gameObject, sp.partNum, false);
            isActive = false;
        }
        return true;
    }
}
