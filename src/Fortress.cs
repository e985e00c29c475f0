using UnityEngine;

/// <summary>
/// A contract fort. Contracts taken on its boards remember it, so finishing them earns its
/// reputation; what its reputation unlocks is shown once the reputation challenge is complete.
/// </summary>
public class Fortress : MonoBehaviour
{
    public Transform mapMarkerTransform;
    public CFDeliveryPoint[] deliveryPoints;
    public QuestManager.Challenge reputationChallenge;
    public GameObject[] reputationUnlocks;
    [System.NonSerialized] public CellData homeCell;

    private void Start()
    {
        UpdateLevel();
    }

    public void TakeContract(ContractWorldDisplay cwd)
    {
        if (Contracts.TakeContract(cwd.contractData, transform, out Contracts.QuickContract next))
        {
            playercontrol.localPC.cmds.lastFortress = this;
            cwd.SetContract(next);
        }
    }

    public void UpdateLevel()
    {
        bool reputed = QuestManager.qm && QuestManager.qm.IsChallengeComplete(reputationChallenge);
        foreach (GameObject g in reputationUnlocks)
            g.SetActive(reputed);
    }
}
