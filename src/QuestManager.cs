/*
 * Holds challenge counters, quest objectives, map discovery and the resource stockpile in one
 * instance that survives scene loads and is reached through qm. It writes all of them as a single
 * JSON string under one PlayerPrefs key after every change. Awake picks the instance and loads
 * saved values over the inspector defaults, and every method that changes progress ends by calling
 * Save. Challenge progress is an array indexed by each Challenge value's number and checked
 * against challengeGoals. The instance also shows a timed popup text and switches between three
 * menu panels that share one spot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The player's progress between matches: challenges, quests, explored islands and the resource
// stockpile (saved in PlayerPrefs), cosmetics, the hangar's progress menus and the menu screen to return to.
// One instance lives across scenes.
public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. MapToExplore.DiscoverMap saves through it, so an instance must exist
    /// before that is called.
    /// </summary>
    public static QuestManager qm;

    /// <summary>
    /// Values are used as indices into challengeProgress and challengeGoals and are saved by
    /// position, so inserting or reordering entries moves saved progress onto other challenges.
    /// </summary>
    public enum Challenge
    {
        none, achGhostShipDestroyed, achMechalodonKill, achPirateHunter, airshipHijacks, allMeatBeat, beatAnyMeat,
        claimInstallationCaches, dailyEasyBountyCollectExtract, dailyEasyBountyGetExtract, dailyEasySingleBountyCollect,
        dailyHardBountyCollectExtract, dailyHardBountyGetExtract, dailyHardSiegeComplete, dailyHardSingleBountyCollect,
        dailyMediumBountyCollectExtract, dailyMediumBountyGetExtract, dailyMediumGhostShipDefeated,
        dailyMediumInstallationComplete, dailyMediumSiegeWavesComplete, dailyMediumSingleBountyCollect,
        defeatTaintedMeat, defeatUnstableMeat, defeatVanillaMeat, distancePiloted, dutchmanDestroyer, escortWins,
        ghostShipHunter, pirateKing, pirateLord, sharksDefeated, siegeWins, skullBountiesClaimedAsKing,
        snowyMatchPlayed, snowyVictory, spookeningMatchPlayed, spookeningMatchWin, spookeningUndying, waterCraftVictory,
        // What a shell's quest hooks, a part's reverse engineering and an island's discovery advance (projectile, shipPart, CellData).
        enginesDestroyed, weaponsDestroyed, turretsDestroyed, propsDestroyed, ruddersDestroyed, balloonsDestroyed, playersKilled,
        rocketTurretReverseEngineered, treasureIslandDiscovered
    }

    // Cosmetic ids; the items themselves are set up on the player dummies.
    public enum Cosmetic { none }

    [Serializable]
    public class ColorSwap
    {
        public Cosmetic requiredCosmetic;
        public Vector2Int palleteLocation;
        public Color newColor;
    }

    [Serializable]
    public class MapToExplore
    {
        public bool mapDiscovered;
        public int[] resourcesToDiscover = new int[0];
        public bool[] resourceDiscorvered = new bool[0];

        // True only the first time.
        public bool DiscoverMap()
        {
            if (mapDiscovered) return false;
            mapDiscovered = true;
            // Persists the flag right away through the singleton.
            qm.Save();
            return true;
        }
    }

    [Serializable]
    public class ExplorationProgress { public MapToExplore[] mapsToExplore = new MapToExplore[0]; }

    [Serializable]
    public class Stockpile { public int[] resources = new int[0]; }

    [Serializable]
    public class Quest
    {
        public string title;
        public int[] goals = new int[0];
        public int[] progress = new int[0];
        public bool claimed;

        /// <summary>
        /// A goal counts as met only when its matching progress entry exists and reaches it. With
        /// goals {3,1} and progress {3}, the second entry is missing, so this is false. A quest
        /// with no goals is claimable as long as it is unclaimed.
        /// </summary>
        public bool Claimable => !claimed && goals.Select((g, i) => i < progress.Length && progress[i] >= g).All(b => b);
    }

    [Serializable]
    class SavedProgress
    {
        /// <summary>
        /// Load reads back only progress and claimed from quests and only mapDiscovered and
        /// resourceDiscorvered from maps. The other fields are written but keep their inspector
        /// values on load.
        /// </summary>
        public int[] challenges, resources;
        public Quest[] quests;
        public MapToExplore[] maps;
    }

    public menu.MenuMode leftFromMenu = menu.MenuMode.splashMenu;
    public GameObject researchMenu, challengeMenu, cosmeticMenu, stockpileMenu, cargoHaulMenu, tutorialMenu;
    public Transform questMenu;
    public Text challengePopupText;
    public float popupTime = 4f;
    public ColorSwap[] colorSwapOptions = new ColorSwap[0];
    public Texture2D shipColorPaletteBase;
    public Cosmetic[] defaultCosmetics = new Cosmetic[0];
    // Count needed per challenge, by its number; 1 where none is given.
    public int[] challengeGoals = new int[0];
    public Quest[] quests = new Quest[0];
    public ExplorationProgress explorationProgress = new ExplorationProgress();
    public Stockpile resourceStockpile = new Stockpile();
    // The last haul added and the bounties the match reported.
    public int[] lastHaul = new int[0];
    public int lastHaulReason, lastCollectedBounty, lastAcquiredBounty;

    /// <summary>
    /// Sized to the enum's count, so every Challenge value has a slot.
    /// </summary>
    int[] challengeProgress = new int[Enum.GetValues(typeof(Challenge)).Length];
    /// <summary>
    /// Time.time at which Update hides the popup.
    /// </summary>
    float hidePopupAt;
    const string saveKey = "questProgress";

    void Awake()
    {
        // A second copy arriving with a later scene destroys itself, which keeps the first
        // instance and its loaded progress.
        if (qm && qm != this)
        {
            Destroy(gameObject);
            return;
        }
        qm = this;
        DontDestroyOnLoad(gameObject);
        // Loads during Awake, so saved values are in place before this object's first Update.
        Load();
    }

    void Update()
    {
        if (challengePopupText && challengePopupText.gameObject.activeSelf && Time.time >= hidePopupAt)
            challengePopupText.gameObject.SetActive(false);
    }

    #region Challenges and quests
    /// <summary>
    /// An index past the array, or a value of zero or less, gives 1. With challengeGoals {0, 0, 5},
    /// index 2 needs 5 and index 7 needs 1.
    /// </summary>
    int Goal(Challenge c) => (int)c < challengeGoals.Length && challengeGoals[(int)c] > 0 ? challengeGoals[(int)c] : 1;

    public bool IsChallengeComplete(Challenge c) => challengeProgress[(int)c] >= Goal(c);

    /// <summary>
    /// The popup shows only on the call that crosses the goal. With goal 3 and progress 2, an
    /// amount of 5 gives 7 and one popup; later calls keep counting without one. An amount of zero
    /// or less is ignored, and so is none.
    /// </summary>
    public void AdvanceChallenge(Challenge c, int amount = 1)
    {
        if (c == Challenge.none || amount <= 0) return;
        bool wasComplete = IsChallengeComplete(c);
        challengeProgress[(int)c] += amount;
        if (!wasComplete && IsChallengeComplete(c)) ChallengePopup("Challenge complete: " + c);
        Save();
    }

    public void AdvanceQuestObjective(int quest, int objective)
    {
        // Out-of-range quest or objective indices are ignored.
        if (quest < 0 || quest >= quests.Length || objective < 0 || objective >= quests[quest].goals.Length) return;
        Quest q = quests[quest];
        // Pads progress when the saved or inspector array is shorter than goals, so the index is
        // valid.
        if (q.progress.Length < q.goals.Length) Array.Resize(ref q.progress, q.goals.Length);
        // Caps at the goal: with a goal of 2, a third call leaves progress at 2.
        q.progress[objective] = Mathf.Min(q.progress[objective] + 1, q.goals[objective]);
        Save();
    }

    public bool AnyClaimableQuests() => quests.Any(q => q.Claimable);

    public void ChallengePopup(string text)
    {
        if (!challengePopupText) return;
        challengePopupText.text = text;
        challengePopupText.gameObject.SetActive(true);
        // Each new popup restarts the timer, so the latest text stays up for popupTime seconds.
        hidePopupAt = Time.time + popupTime;
    }

    public void OutputChallengeData()
    {
        foreach (Challenge c in Enum.GetValues(typeof(Challenge)))
            if (c != Challenge.none) Debug.Log(c + ": " + challengeProgress[(int)c] + "/" + Goal(c));
    }
    #endregion

    #region Stockpile
    // Ship costs and refunds scale with the cost setting picked in the lobby: free, half or full.
    public static void ApplyShipCostMultiplier(int[] costs)
    {
        // A playerSelectedDifficulty of 0, 1 or 2 gives 0, 0.5 or 1, and higher values clamp to 1.
        // Without a local lobby player, costs are unchanged. A cost of 150 at setting 1 becomes
        // 75.
        float m = lobbyPlayerManager.localLobbyPM ? Mathf.Clamp01(lobbyPlayerManager.localLobbyPM.playerSelectedDifficulty / 2f) : 1f;
        // Changes the caller's array in place.
        for (int i = 0; i < costs.Length; i++) costs[i] = Mathf.RoundToInt(costs[i] * m);
    }

    // Amounts by resource index (0 is gold); the two bounty reasons report the match's bounties instead.
    public void AddToStockpile(int[] amounts, int reason)
    {
        // The two bounty reasons only record amounts[0] and return, so they never touch the
        // stockpile, lastHaul or the save.
        if (reason == (int)CargoParcel.CargoDestroyType.collectableReferenceReset) { lastCollectedBounty = amounts[0]; return; }
        if (reason == (int)CargoParcel.CargoDestroyType.acquireableReferenceReset) { lastAcquiredBounty = amounts[0]; return; }
        // Grows the stockpile to fit longer input. Stockpile entries beyond the length of amounts
        // are left as they are.
        if (resourceStockpile.resources.Length < amounts.Length) Array.Resize(ref resourceStockpile.resources, amounts.Length);
        for (int i = 0; i < amounts.Length; i++) resourceStockpile.resources[i] += amounts[i];
        // Copies the array, so later changes to the caller's array don't alter lastHaul.
        lastHaul = (int[])amounts.Clone();
        lastHaulReason = reason;
        Save();
    }

    public void SaveResources() => Save();
    #endregion

    #region Cosmetics
    /// <summary>
    /// Null gives an empty set, and repeated ids collapse into one entry.
    /// </summary>
    public static HashSet<Cosmetic> IntToCosmeticLoadout(int[] ids) => new HashSet<Cosmetic>((ids ?? new int[0]).Select(i => (Cosmetic)i));

    public HashSet<Cosmetic> DefaultLoadout() => new HashSet<Cosmetic>(defaultCosmetics);
    #endregion

    #region Menus
    public void ToggleChallengeMenu(bool on) => ShowOnly(challengeMenu, on);
    public void ToggleCosmeticMenu(bool on) => ShowOnly(cosmeticMenu, on);
    public void ToggleResearchMenu(bool on) => ShowOnly(researchMenu, on);

    // These three panels share a place; opening one closes the others.
    void ShowOnly(GameObject panel, bool on)
    {
        // Passing on as false, or a panel that is not one of the three, closes all three.
        // Unassigned panels are skipped.
        foreach (GameObject g in new[] { challengeMenu, cosmeticMenu, researchMenu })
            if (g) g.SetActive(on && g == panel);
    }
    #endregion

    void Load()
    {
        // When parsing yields null, nothing changes and the inspector defaults stay.
        SavedProgress s = JsonUtility.FromJson<SavedProgress>(PlayerPrefs.GetString(saveKey));
        if (s == null) return;
        // Copies only the overlapping indices, so a save made with more or fewer challenges still
        // loads.
        for (int i = 0; i < Mathf.Min(s.challenges.Length, challengeProgress.Length); i++) challengeProgress[i] = s.challenges[i];
        // Replaces the stockpile array outright with the saved one, whatever its length.
        resourceStockpile.resources = s.resources;
        // Saved quests are matched to inspector quests by position. Titles and goals keep their
        // inspector values.
        for (int i = 0; i < Mathf.Min(s.quests.Length, quests.Length); i++)
        {
            quests[i].progress = s.quests[i].progress;
            quests[i].claimed = s.quests[i].claimed;
        }
        MapToExplore[] maps = explorationProgress.mapsToExplore;
        for (int i = 0; i < Mathf.Min(s.maps.Length, maps.Length); i++)
        {
            maps[i].mapDiscovered = s.maps[i].mapDiscovered;
            maps[i].resourceDiscorvered = s.maps[i].resourceDiscorvered;
        }
    }

    void Save()
    {
        // Writes everything on each call, whether one counter changed or many.
        PlayerPrefs.SetString(saveKey, JsonUtility.ToJson(new SavedProgress
        {
            challenges = challengeProgress, resources = resourceStockpile.resources, quests = quests, maps = explorationProgress.mapsToExplore
        }));
    }
}
