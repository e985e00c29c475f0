using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tool's model (held or shown): its id, hit sounds and the cosmetic variants of its model.
/// </summary>
public class toolBase : MonoBehaviour
{
    [System.Serializable]
    public class CosmeticModel
    {
        public QuestManager.Cosmetic cosmetic;
        public GameObject model;
    }

    public int toolID;
    public AudioSource primaryHitAudioSource;
    public AudioSource secondaryHitAudioSource;
    public GameObject defaultModel;
    public CosmeticModel[] cosmeticModels;
    // Quest credit for what is done with the tool in hand.
    public QuestManager.Challenge damageChallenge = QuestManager.Challenge.none;
    public QuestManager.Challenge partsDestroyedChallenge = QuestManager.Challenge.none;

    public void RegisterPartDamage(shipPart part, int damage, bool destroyed)
    {
        if (damageChallenge != QuestManager.Challenge.none)
        {
            QuestManager.qm.AdvanceChallenge(damageChallenge, damage);
        }
        if (destroyed && partsDestroyedChallenge != QuestManager.Challenge.none)
        {
            QuestManager.qm.AdvanceChallenge(partsDestroyedChallenge, 1);
        }
    }

    /// <summary>
    /// Shows the first variant whose cosmetic is in the loadout, else the default model.
    /// </summary>
    public void ApplyCosmeticChanges(HashSet<QuestManager.Cosmetic> loadout)
    {
        bool swapped = false;
        foreach (CosmeticModel cm in cosmeticModels)
        {
            bool on = !swapped && loadout.Contains(cm.cosmetic);
            cm.model.SetActive(on);
            swapped |= on;
        }
        defaultModel.SetActive(!swapped);
    }
}
