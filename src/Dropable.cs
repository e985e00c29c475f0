using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Something a player places on a ship part (CmdSendDropable): it rides with the part's ship, and the
/// placer's machine has it cleaned up once that part is gone or dead.
/// </summary>
public class Dropable : NetworkBehaviour
{
    [System.NonSerialized] public GameObject placer;
    [System.NonSerialized] public Transform parent;
    [System.NonSerialized] public bool locallyOwned;

    public virtual void Update()
    {
        CheckIfParentAlive();
    }

    public void CheckIfParentAlive()
    {
        if (locallyOwned && (!parent || !parent.GetComponent<shipPart>().alive))
        {
            // Cleared first so the request goes once and the owner does no more with it.
            locallyOwned = false;
            placer.GetComponent<commands>().CallCmdCleanUpDropable(gameObject);
        }
    }
}
