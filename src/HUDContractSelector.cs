/*
 * Builds and drives a HUD panel that lists contracts or deployment regions and shows the action
 * buttons for one mode at a time: plain contracts, faction factory, bunker, listening post,
 * resupply, redeploy, or initial deployment. Each Open method destroys the rows left by the
 * previous open and records its mode and provider. It then toggles the fixed buttons and clones a
 * prototype for each row it shows. The provider's transform is stored as an anchor, and the
 * extract, repair and refill handlers use it, so they depend on an earlier provider-based open
 * having set it. Refresh replays only the redeploy and initial-deploy modes, and closing or
 * disabling the panel while choosing an initial spawn sends a spawn request with index -1.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HUDContractSelector : MonoBehaviour
{
    /// <summary>
    /// Two row prototypes, cloned under their own parent for each list entry, and the action
    /// buttons that each Open method shows or hides explicitly.
    /// </summary>
    [SerializeField]
    GameObject
        contractDisplayProto,
        redployDisplayProto,
        extractionButton,
        scrapRefillButton,
        repairButton,
        toolRefillButton,
        extractCargoButton,
        changeShipButton,
        abandonShipButton,
        abandonContractsButton,
        enemyIntelButton,
        refreshButton;

    [SerializeField]
    UnityEngine.UI.Text headerText, explanationText;

    [SerializeField]
    UnityEngine.UI.ScrollRect scrollRect;

    /// <summary>
    /// Every cloned row is kept here so that the next Open call or UpdateContracts can destroy it;
    /// a row that was never added would stay in the list after a rebuild.
    /// </summary>
    List<GameObject> createdSelectors = new List<GameObject>();
    /// <summary>
    /// Set by every provider-based Open method but not by OpenForSpawnSelect, so after a
    /// spawn-select open it still holds the last provider's transform, or null if there was none.
    /// </summary>
    private Transform lastActivatedWorldAnchor;
    /// <summary>
    /// Holds an EMRefreshOption value cast to int, with -1 meaning nothing has been opened yet;
    /// Refresh does nothing for -1.
    /// </summary>
    int lastOpenReason = -1;

    /// <summary>
    /// Only OpenForSpawnSelect sets this to true, and every other Open method clears it. While it
    /// is true, CloseMenu and OnDisable send the fallback spawn request.
    /// </summary>
    public bool openedToSelectInitialSpawn = false;
    /// <summary>
    /// Cleared in OnDisable, so it only survives while the panel stays enabled; Refresh passes it
    /// to OpenForRedeploy.
    /// </summary>
    private ContractProvider lastProvider;
    void OnEnable()
    {
        // Each time the panel is shown, the scroll view goes back to its left edge, whichever list
        // is then built.
        scrollRect.horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// Lists every available contract from the provider with no faction check and hides all action
    /// buttons.
    /// </summary>
    public void OpenForProvider(ContractProvider cp)
    {
        lastOpenReason = (int)EMRefreshOption.getContracts;
        lastProvider = cp;
        openedToSelectInitialSpawn = false;
        // Rows from the previous open are destroyed before the list is cleared, so the panel never
        // shows two lists at once.
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }

        createdSelectors.Clear();
        refreshButton.SetActive(false);
        extractionButton.SetActive(false);
        scrapRefillButton.SetActive(false);
        toolRefillButton.SetActive(false);
        repairButton.SetActive(false);
        extractCargoButton.SetActive(false);
        abandonShipButton.SetActive(false);
        changeShipButton.SetActive(false);
        abandonContractsButton.SetActive(false);
        enemyIntelButton.SetActive(false);
        lastActivatedWorldAnchor = cp.transform;

        headerText.text = "Available Contracts";
        explanationText.text = "Browse and accept contracts. Completing contracts provides their listed reward.";
        // idx starts at -1 and is incremented before the skip check, so storedInProviderSlot is
        // the index in cp.availableContracts, not among shown rows. For example, if slot 0 is null
        // and slot 1 is available, the single row gets slot 1.
        int idx = -1;
        foreach (ContractProvider.AvailableContract ac in cp.availableContracts)
        {
            idx++;
            if (ac == null || !ac.IsAvailable())
                continue;
            // Cloning under the prototype's parent puts the row in the same layout as the
            // prototype; the row is only activated after it has been configured.
            ContractSelector s = Instantiate(contractDisplayProto, contractDisplayProto.transform.parent).GetComponent<ContractSelector>();
            s.providerLocation = cp.transform;
            s.storedInProviderSlot = idx;
            s.provider = cp;
            s.Configure(ac.contractData);
            s.hideOnSelect = ac.hideOnSelect;
            s.gameObject.SetActive(true);
            createdSelectors.Add(s.gameObject);
        }
    }

    /// <summary>
    /// Same contract list as OpenForProvider, but rows and the scrap, tool and repair buttons
    /// appear only when the faction occupancy rule below passes.
    /// </summary>
    public void OpenFactionFactoryMenu(ContractProvider cp)
    {
        lastOpenReason = (int)EMRefreshOption.getContracts;
        lastProvider = cp;
        openedToSelectInitialSpawn = false;
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }

        createdSelectors.Clear();
        bool occupiedToOurs = false;
        // The rule needs a local player in a clan (clanId > 0). It then passes if the cell has no
        // main influencer or the player's clan is that influencer, or if the clan controls fewer
        // than one factory. Example: clan 3, a cell held by clan 5, and clan 3 holding 0 factories
        // still passes. Without a clan it always fails.
        if (playercontrol.localPC && playercontrol.localPC.hpModule.clanId > 0)
        {
            if (cp.cd.mainInfluencer == null || cp.cd.mainInfluencer.factionID == playercontrol.localPC.hpModule.clanId)
                occupiedToOurs = true;
            if (GMData.GMDataScript.GetClanData(playercontrol.localPC.hpModule.clanId).factoriesControlled < 1)
                occupiedToOurs = true;
        }

        refreshButton.SetActive(false);
        extractionButton.SetActive(false);
        // The three resupply buttons follow the same flag as the contract rows; extraction and the
        // other buttons stay hidden here.
        scrapRefillButton.SetActive(occupiedToOurs);
        toolRefillButton.SetActive(occupiedToOurs);
        repairButton.SetActive(occupiedToOurs);
        extractCargoButton.SetActive(false);
        abandonShipButton.SetActive(false);
        changeShipButton.SetActive(false);
        abandonContractsButton.SetActive(false);
        enemyIntelButton.SetActive(false);
        lastActivatedWorldAnchor = cp.transform;


        headerText.text = "Faction Factory";
        // When the rule fails, no rows are built and only the explanation text is changed.
        if (occupiedToOurs)
        {
            explanationText.text = "Browse and accept contracts. Completing contracts provides their listed reward.";
            int idx = -1;
            foreach (ContractProvider.AvailableContract ac in cp.availableContracts)
            {
                idx++;
                if (ac == null || !ac.IsAvailable())
                    continue;
                ContractSelector s = Instantiate(contractDisplayProto, contractDisplayProto.transform.parent).GetComponent<ContractSelector>();
                s.providerLocation = cp.transform;
                s.storedInProviderSlot = idx;
                s.provider = cp;
                s.Configure(ac.contractData);
                s.hideOnSelect = ac.hideOnSelect;
                s.gameObject.SetActive(true);
                createdSelectors.Add(s.gameObject);
            }
        }
        else
        {
            explanationText.text = "This territroy must be controlled by your faction or unoccupied to accept contracts.";
        }

    }

    /// <summary>
    /// Uses the same occupancy rule as the factory menu but leaves every action button hidden, so
    /// only contract rows can appear.
    /// </summary>
    public void OpenFactionBunkerMenu(ContractProvider cp)
    {
        lastOpenReason = (int)EMRefreshOption.getContracts;
        lastProvider = cp;
        openedToSelectInitialSpawn = false;
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }

        createdSelectors.Clear();

        refreshButton.SetActive(false);
        extractionButton.SetActive(false);
        scrapRefillButton.SetActive(false);
        toolRefillButton.SetActive(false);
        repairButton.SetActive(false);
        extractCargoButton.SetActive(false);
        abandonShipButton.SetActive(false);
        changeShipButton.SetActive(false);
        abandonContractsButton.SetActive(false);
        enemyIntelButton.SetActive(false);
        lastActivatedWorldAnchor = cp.transform;


        headerText.text = "Faction Bunker";
        bool occupiedToOurs = false;
        if (playercontrol.localPC && playercontrol.localPC.hpModule.clanId > 0)
        {
            if (cp.cd.mainInfluencer == null || cp.cd.mainInfluencer.factionID == playercontrol.localPC.hpModule.clanId)
                occupiedToOurs = true;
            if (GMData.GMDataScript.GetClanData(playercontrol.localPC.hpModule.clanId).factoriesControlled < 1)
                occupiedToOurs = true;
        }
        if (occupiedToOurs)
        {
            explanationText.text = "Browse and accept contracts. Completing contracts provides their listed reward.";
            int idx = -1;
            foreach (ContractProvider.AvailableContract ac in cp.availableContracts)
            {
                idx++;
                if (ac == null || !ac.IsAvailable())
                    continue;
                ContractSelector s = Instantiate(contractDisplayProto, contractDisplayProto.transform.parent).GetComponent<ContractSelector>();
                s.providerLocation = cp.transform;
                s.storedInProviderSlot = idx;
                s.provider = cp;
                s.Configure(ac.contractData);
                s.hideOnSelect = ac.hideOnSelect;
                s.gameObject.SetActive(true);
                createdSelectors.Add(s.gameObject);
            }
        }
        else
        {
            explanationText.text = "This territroy must be controlled by your faction or unoccupied to accept contracts.";
        }
    }

    /// <summary>
    /// A stricter rule than the factory and bunker menus: the cell must have a main influencer
    /// equal to the player's clan. Neither an unoccupied cell nor holding no factories is enough.
    /// </summary>
    public void OpenListeningPostMenu(ContractProvider cp)
    {
        lastOpenReason = (int)EMRefreshOption.getContracts;
        lastProvider = cp;
        openedToSelectInitialSpawn = false;
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }

        createdSelectors.Clear();
        bool occupiedToOurs = false;
        if (playercontrol.localPC && playercontrol.localPC.hpModule.clanId > 0 && cp.cd.mainInfluencer != null && cp.cd.mainInfluencer.factionID == playercontrol.localPC.hpModule.clanId)
        {
            occupiedToOurs = true;
        }

        refreshButton.SetActive(false);
        extractionButton.SetActive(false);
        scrapRefillButton.SetActive(false);
        toolRefillButton.SetActive(false);
        repairButton.SetActive(false);
        extractCargoButton.SetActive(false);
        abandonShipButton.SetActive(false);
        changeShipButton.SetActive(false);
        abandonContractsButton.SetActive(false);
        // The enemy intel button is the one action shown here, and only when the player's clan
        // holds the cell.
        enemyIntelButton.SetActive(occupiedToOurs);
        lastActivatedWorldAnchor = cp.transform;

        headerText.text = "Listening Post";
        if (occupiedToOurs)
        {
            explanationText.text = "Browse and accept contracts. Completing contracts provides their listed reward.";
            int idx = -1;
            foreach (ContractProvider.AvailableContract ac in cp.availableContracts)
            {
                idx++;
                if (ac == null || !ac.IsAvailable())
                    continue;
                ContractSelector s = Instantiate(contractDisplayProto, contractDisplayProto.transform.parent).GetComponent<ContractSelector>();
                s.providerLocation = cp.transform;
                s.storedInProviderSlot = idx;
                s.provider = cp;
                s.Configure(ac.contractData);
                s.hideOnSelect = ac.hideOnSelect;
                s.gameObject.SetActive(true);
                createdSelectors.Add(s.gameObject);
            }
        }
        else
        {
            explanationText.text = "This territroy must be controlled by your faction to accept contracts.";
        }
    }

    /// <summary>
    /// Rebuilds only the rows. Mode, provider, anchor, buttons and texts are left unchanged. It
    /// always uses the factory and bunker occupancy rule whichever Open method built the list, and
    /// if that rule fails, the list ends up empty.
    /// </summary>
    public void UpdateContracts(ContractProvider cp)
    {
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }

        createdSelectors.Clear();
        bool occupiedToOurs = false;
        if (playercontrol.localPC && playercontrol.localPC.hpModule.clanId > 0)
        {
            if (cp.cd.mainInfluencer == null || cp.cd.mainInfluencer.factionID == playercontrol.localPC.hpModule.clanId)
                occupiedToOurs = true;
            if (GMData.GMDataScript.GetClanData(playercontrol.localPC.hpModule.clanId).factoriesControlled < 1)
                occupiedToOurs = true;
        }

        if (occupiedToOurs)
        {
            int idx = -1;
            foreach (ContractProvider.AvailableContract ac in cp.availableContracts)
            {
                idx++;
                if (ac == null || !ac.IsAvailable())
                    continue;
                ContractSelector s = Instantiate(contractDisplayProto, contractDisplayProto.transform.parent).GetComponent<ContractSelector>();
                s.providerLocation = cp.transform;
                s.storedInProviderSlot = idx;
                s.provider = cp;
                s.Configure(ac.contractData);
                s.hideOnSelect = ac.hideOnSelect;
                s.gameObject.SetActive(true);
                createdSelectors.Add(s.gameObject);
            }
        }
    }

    /// <summary>
    /// Shows no rows and turns on every resupply-related button except refresh and enemy intel;
    /// Refresh has no case for this mode.
    /// </summary>
    public void OpenForResupply(ContractProvider cp)
    {
        lastOpenReason = (int)EMRefreshOption.resupplyOptions;
        lastProvider = cp;
        openedToSelectInitialSpawn = false;
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }

        createdSelectors.Clear();
        refreshButton.SetActive(false);
        extractionButton.SetActive(true);
        scrapRefillButton.SetActive(true);
        toolRefillButton.SetActive(true);
        repairButton.SetActive(true);
        extractCargoButton.SetActive(true);
        abandonShipButton.SetActive(true);
        changeShipButton.SetActive(true);
        abandonContractsButton.SetActive(true);
        enemyIntelButton.SetActive(false);
        lastActivatedWorldAnchor = cp.transform;

        headerText.text = "Resupply Options";
        explanationText.text = "Select a resupply option.";
    }

    /// <summary>
    /// Lists one row per spawn region that has at least one usable ship location; each row asks for
    /// a redeploy to that region, anchored at the provider.
    /// </summary>
    public void OpenForRedeploy(ContractProvider cp)
    {
        lastOpenReason = (int)EMRefreshOption.redeployOptions;
        lastProvider = cp;
        openedToSelectInitialSpawn = false;
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }
        createdSelectors.Clear();
        refreshButton.SetActive(true);
        extractionButton.SetActive(true);
        scrapRefillButton.SetActive(false);
        toolRefillButton.SetActive(false);
        repairButton.SetActive(false);
        extractCargoButton.SetActive(false);
        abandonShipButton.SetActive(true);
        changeShipButton.SetActive(true);
        abandonContractsButton.SetActive(false);
        enemyIntelButton.SetActive(false);
        lastActivatedWorldAnchor = cp.transform;


        headerText.text = "Deployment Options";
        explanationText.text = "Select a region to redeploy. Redeploying completes your expedition and starts a new one.";
        // idx counts every region, including skipped ones, so regionIndex is the region's position
        // in emd.regionalSpawnLocations, not its row position.
        int idx = -1;
        // The cast throws InvalidCastException if the current map data is not ExpeditionMapData.
        ExpeditionMapData emd = (ExpeditionMapData)GMData.GMDataScript.md;
        foreach (ExpeditionMapData.SpawnRegion sr in emd.regionalSpawnLocations)
        {
            bool availableShip = false;
            bool safeForAir = false;
            bool safeForLand = false;
            bool safeForWater = false;
            idx++;
            int enemyBountyCount = 0;
            // Several spawn locations can share a cell, so each cell's ship bounties are summed
            // once. Example: two locations in the same cell holding ships with bounties 3 and 4
            // give 7, not 14.
            HashSet<Vector2Int> uniqueCells = new HashSet<Vector2Int>();
            foreach (ExpeditionMapData.ShipSpawnLocation ssl in sr.redployLocations)
            {
                // Bounty is added before the availability checks, so blocked locations still raise
                // the region's threat level.
                CellData cd = CellManager.cellManager.GetCellData(ssl.cell);
                if (uniqueCells.Add(ssl.cell))
                {
                    foreach(shipManager sm in cd.shipsInCell)
                        enemyBountyCount += sm.bounty;
                }
                // A location is skipped if ssl.user is set, if cd.IsShipNearby is true for the
                // local player's team, if it is the installation cell, or if the cell's
                // synthesizer is active.
                if (ssl.user)
                    continue;
                if (cd.IsShipNearby(playercontrol.localPC.hpModule.team))
                    continue;
                if (GMData.GMDataScript.installationCell && GMData.GMDataScript.installationCell.location == ssl.cell)
                    continue;
                if (cd.synthesizer && cd.synthesizer.active)
                    continue;
                availableShip = true;
                // The three flags are ORed over usable locations only, so the row lists a craft
                // type if any one usable location accepts it.
                safeForAir |= ssl.safeForAir;
                safeForLand |= ssl.safeForLand;
                safeForWater |= ssl.safeForBoats;
            }
            if (availableShip)
            {
                GameObject g = Instantiate(redployDisplayProto, redployDisplayProto.transform.parent);
                RedeploySelector rs = g.GetComponent<RedeploySelector>();
                rs.button.onClick.AddListener(rs.RequestRedeployHere);
                rs.allowAir = safeForAir;
                rs.allowLand = safeForLand;
                rs.allowWater = safeForWater;
                rs.worldAnchor = cp.transform;
                rs.regionIndex = idx;
                rs.regionNameText.text = sr.regionName;
                // The thresholds give 0 to 5 as Low, 6 to 15 as Medium and 16 or more as High; for
                // example, a bounty sum of 7 shows Medium.
                if (enemyBountyCount <= 5)
                    rs.regionThreatText.text = "Low";
                else if (enemyBountyCount <= 15)
                    rs.regionThreatText.text = "Medium";
                else
                    rs.regionThreatText.text = "High";
                rs.regionAccommodationsText.text = string.Empty;
                // firstField records that something has already been written, so a newline goes
                // only between entries. Example: air and water give "Airships\nWatercraft", and
                // land alone gives "Landships".
                bool firstField = false;
                if (safeForAir)
                {
                    rs.regionAccommodationsText.text += "Airships";
                    firstField = true;
                }
                if (safeForLand)
                {
                    if (firstField)
                    {
                        firstField = false;
                        rs.regionAccommodationsText.text += "\n";

                    }

                    rs.regionAccommodationsText.text += "Landships";
                    firstField = true;
                }
                if (safeForWater)
                {
                    if (firstField)
                    {
                        firstField = false;
                        rs.regionAccommodationsText.text += "\n";

                    }
                    rs.regionAccommodationsText.text += "Watercraft";
                }
                rs.regionDescriptionText.text = sr.regionDescription;
                g.gameObject.SetActive(true);
                createdSelectors.Add(g);
            }
        }
    }

    /// <summary>
    /// Tells the server through CallCmdThinkingAboutInitialSpawn before building the rows. It does
    /// not touch lastProvider or the anchor, and its rows call RequestSpawnHere instead of
    /// RequestRedeployHere.
    /// </summary>
    public void OpenForSpawnSelect()
    {
        lastOpenReason = (int)EMRefreshOption.deployOptions;
        playercontrol.localPC.cmds.CallCmdThinkingAboutInitialSpawn();
        // From here until the panel closes or another mode opens, leaving the panel sends an
        // initial spawn request with index -1.
        openedToSelectInitialSpawn = true;
        foreach (GameObject g in createdSelectors)
        {
            Destroy(g);
        }
        createdSelectors.Clear();
        refreshButton.SetActive(true);
        extractionButton.SetActive(false);
        scrapRefillButton.SetActive(false);
        toolRefillButton.SetActive(false);
        repairButton.SetActive(false);
        extractCargoButton.SetActive(false);
        abandonShipButton.SetActive(false);
        changeShipButton.SetActive(false);
        abandonContractsButton.SetActive(false);
        enemyIntelButton.SetActive(false);
        headerText.text = "Deployment Options";
        explanationText.text = "Select a region to deploy. If the selected region is unavailable, a random region will be selected.";

        // The region scan below matches OpenForRedeploy, so the same region can be offered in both
        // modes under the same rules.
        int idx = -1;
        ExpeditionMapData emd = (ExpeditionMapData)GMData.GMDataScript.md;
        foreach (ExpeditionMapData.SpawnRegion sr in emd.regionalSpawnLocations)
        {
            bool availableShip = false;
            bool safeForAir = false;
            bool safeForLand = false;
            bool safeForWater = false;
            idx++;
            int enemyBountyCount = 0;
            HashSet<Vector2Int> uniqueCells = new HashSet<Vector2Int>();
            foreach (ExpeditionMapData.ShipSpawnLocation ssl in sr.redployLocations)
            {
                CellData cd = CellManager.cellManager.GetCellData(ssl.cell);
                if (uniqueCells.Add(ssl.cell))
                {
                    foreach (shipManager sm in cd.shipsInCell)
                        enemyBountyCount += sm.bounty;
                }
                if (ssl.user)
                    continue;
                if (cd.IsShipNearby(playercontrol.localPC.hpModule.team))
                    continue;
                if (GMData.GMDataScript.installationCell && GMData.GMDataScript.installationCell.location == ssl.cell)
                    continue;
                if (cd.synthesizer && cd.synthesizer.active)
                    continue;
                availableShip = true;
                safeForAir |= ssl.safeForAir;
                safeForLand |= ssl.safeForLand;
                safeForWater |= ssl.safeForBoats;
            }
            if (availableShip)
            {
                GameObject g = Instantiate(redployDisplayProto, redployDisplayProto.transform.parent);
                RedeploySelector rs = g.GetComponent<RedeploySelector>();
                // Spawn rows get a reference to this panel instead of a world anchor, unlike
                // redeploy rows.
                rs.contractSelector = this;
                rs.button.onClick.AddListener(rs.RequestSpawnHere);
                rs.allowAir = safeForAir;
                rs.allowLand = safeForLand;
                rs.allowWater = safeForWater;
                rs.regionIndex = idx;
                rs.regionNameText.text = sr.regionName;
                if (enemyBountyCount <= 5)
                    rs.regionThreatText.text = "Low";
                else if (enemyBountyCount <= 15)
                    rs.regionThreatText.text = "Medium";
                else
                    rs.regionThreatText.text = "High";
                rs.regionAccommodationsText.text = string.Empty;
                bool firstField = false;
                if (safeForAir)
                {
                    rs.regionAccommodationsText.text += "Airships";
                    firstField = true;
                }
                if (safeForLand)
                {
                    if (firstField)
                    {
                        firstField = false;
                        rs.regionAccommodationsText.text += "\n";

                    }

                    rs.regionAccommodationsText.text += "Landships";
                    firstField = true;
                }
                if (safeForWater)
                {
                    if (firstField)
                    {
                        firstField = false;
                        rs.regionAccommodationsText.text += "\n";

                    }
                    rs.regionAccommodationsText.text += "Watercraft";
                }
                rs.regionDescriptionText.text = sr.regionDescription;
                g.gameObject.SetActive(true);
                createdSelectors.Add(g);
            }
        }
    }

    /// <summary>
    /// Only the two region lists are rebuilt. The contract and resupply modes, and -1 before any
    /// open, fall through with no effect.
    /// </summary>
    public void Refresh()
    {
        switch (lastOpenReason)
        {
            case (int)EMRefreshOption.redeployOptions:
                OpenForRedeploy(lastProvider);
                break;
            case (int)EMRefreshOption.deployOptions:
                OpenForSpawnSelect();
                break;
        }
    }
    /// <summary>
    /// Client-side gates, checked in order: expedition mode (silent return), captain, PVE, a home
    /// ship, not destroyed, and near the stored anchor. Each refusal except the first posts a red
    /// chat message, and only then is the extraction command sent.
    /// </summary>
    public void ExtractHere()
    {
        if (GMData.GMDataScript.GameMode != GameModesData.GameModes.expedition)
            return;
        if (!playercontrol.localPC.hpModule.isCaptain)
        {
            ChatManager.chatManager.AddMessage("Failed: Only the captain can extract the ship.", null, Color.red);
            return;
        }
        if (lobbyPlayerManager.localLobbyPM.expeditionGameMode != lobbyPlayerManager.ExpeditionGameMode.PVE)
        {
            ChatManager.chatManager.AddMessage("Failed: You cannot extract in this game mode.", null, Color.red);
            return;
        }
        shipManager sm = playercontrol.localPC.homeShip;
        if (!sm)
        {
            ChatManager.chatManager.AddMessage("Failed: No ship to extract.", null, Color.red);
            return;
        }
        if (sm.sProps.destroyed)
        {
            ChatManager.chatManager.AddMessage("Failed: A destroyed ship cannot extract.", null, Color.red);
            return;
        }
        // The anchor comes from the last provider-based open, so extraction is checked against the
        // provider whose menu was opened.
        if (!Contracts.ShipNearby(sm.transform, lastActivatedWorldAnchor))
        {
            ChatManager.chatManager.AddMessage("Failed: Homeship is not nearby.", null, Color.red);
            return;
        }
        playercontrol.localPC.cmds.ExtractFromFort(sm.gameObject);
    }
    
    /// <summary>
    /// The local check refuses only when QuestManager.qm exists and slot 0 of its stockpile, which
    /// the message calls gold, is below 2. Without qm the request is sent unchecked.
    /// </summary>
    public void RepairHere()
    {
        if (QuestManager.qm && QuestManager.qm.resourceStockpile.resources[0] < 2)
        {
            ChatManager.chatManager.AddMessage("Ship Repair Denied: Insufficient gold to purchase.", null, Color.red);
            return;
        }
        // The request goes with the stored anchor, so the provider's location travels with it.
        ResupplyStation.ClientTryRequestingRepairs(lastActivatedWorldAnchor);
    }

    /// <summary>
    /// Same stockpile gate and anchor as RepairHere, for a scrap refill.
    /// </summary>
    public void RefillScrapHere()
    {
        if (QuestManager.qm && QuestManager.qm.resourceStockpile.resources[0] < 2)
        {
            ChatManager.chatManager.AddMessage("Scrap Refill Denied: Insufficient gold to purchase.", null, Color.red);
            return;
        }
        ResupplyStation.ClientTryRequestingRefillScrap(lastActivatedWorldAnchor);
    }

    /// <summary>
    /// Same stockpile gate and anchor as RepairHere, for a tool refill.
    /// </summary>
    public void RefillToolsHere()
    {
        if (QuestManager.qm && QuestManager.qm.resourceStockpile.resources[0] < 2)
        {
            ChatManager.chatManager.AddMessage("Tool Refill Denied: Insufficient gold to purchase.", null, Color.red);
            return;
        }
        ResupplyStation.ClientTryRequestingRefillTools(lastActivatedWorldAnchor);
    }
    /// <summary>
    /// Checks run in a different order from ExtractHere: the proximity check comes before the
    /// captain check, and there is no PVE or destroyed-ship check.
    /// </summary>
    public void ExtractCargoHere()
    {
        if (GMData.GMDataScript.GameMode != GameModesData.GameModes.expedition)
            return;
        shipManager sm = playercontrol.localPC.homeShip;
        if (!sm)
        {
            ChatManager.chatManager.AddMessage("Failed: No ship to extract cargo from.", null, Color.red);
            return;
        }
        if (!Contracts.ShipNearby(sm.transform, lastActivatedWorldAnchor))
        {
            ChatManager.chatManager.AddMessage("Failed: Homeship is not nearby.", null, Color.red);
            return;
        }
        if (!playercontrol.localPC.hpModule.isCaptain)
        {
            ChatManager.chatManager.AddMessage("Failed: Only the captain can extract cargo.", null, Color.red);
            return;
        }
        playercontrol.localPC.cmds.lastFortress = null;
        // The request is sent for the home ship with the literal argument 1.
        playercontrol.localPC.cmds.CallCmdRequestCargoExtraction(sm.gameObject, 1);
    }

    /// <summary>
    /// Uses the same mode, captain, PVE and home-ship gates as ExtractHere, but with no proximity
    /// or destroyed-ship check.
    /// </summary>
    public void AbandonShip()
    {
        if (GMData.GMDataScript.GameMode != GameModesData.GameModes.expedition)
            return;
        if (!playercontrol.localPC.hpModule.isCaptain)
        {
            ChatManager.chatManager.AddMessage("Failed: Only the captain can abandon the ship.", null, Color.red);
            return;
        }
        if (lobbyPlayerManager.localLobbyPM.expeditionGameMode != lobbyPlayerManager.ExpeditionGameMode.PVE)
        {
            ChatManager.chatManager.AddMessage("Failed: You cannot abandon ship in this game mode.", null, Color.red);
            return;
        }
        shipManager sm = playercontrol.localPC.homeShip;
        if (!sm)
        {
            ChatManager.chatManager.AddMessage("Failed: No ship to abandon.", null, Color.red);
            return;
        }
        playercontrol.localPC.cmds.CallCmdAbandonShip(sm.gameObject);
    }

    /// <summary>
    /// Does nothing without a main menu; otherwise it activates the menu's UI root and object
    /// before asking the team manager to show the PivotalGear menu.
    /// </summary>
    public void ChangeHangarShip()
    {
        if (!DMManager.mainMenu)
        {
            return;
        }
        DMManager.mainMenu.allUIObjects.SetActive(true);
        DMManager.mainMenu.gameObject.SetActive(true);
        DMTeamManager.DMTM.EMShowMenu((int)Menus.PivotalGear);
    }

    /// <summary>
    /// Captain-only and rate-limited to once every 900 units of matchTime. Example: last abandon at
    /// 1000 and now 1300 leaves 600 remaining, and that value is what gets formatted.
    /// </summary>
    public void AbandonContracts()
    {
        if (!playercontrol.localPC.hpModule.isCaptain)
        {
            ChatManager.chatManager.AddMessage("Only the captain can abandon contracts.", null, Color.red);
            return;
        }
        float timeSinceLastAbandonMission = GMData.GMDataScript.matchTime - GMData.GMDataScript.lastContractAbandonTime;
        if (timeSinceLastAbandonMission < 900f)
        {
            ChatManager.chatManager.AddMessage("Contract abandon available in: " + ContractAbandoner.FormatTime(900f - timeSinceLastAbandonMission), null, Color.red);
            return;
        }
        playercontrol.localPC.cmds.CallCmdAbandonContracts();
        // The timestamp is recorded locally as soon as the command is sent, so the cooldown starts
        // on this client even before any server reply.
        GMData.GMDataScript.lastContractAbandonTime = GMData.GMDataScript.matchTime;
    }

    /// <summary>
    /// Sends the rival-location request with no local checks.
    /// </summary>
    public void RequestEnemyIntel()
    {
        playercontrol.localPC.cmds.CallCmdRequestFactionRivalLocation();
    }

    public void RedeployToFort()
    {
    }

    /// <summary>
    /// The flag is cleared before the -1 spawn request, so if opening the last menu disables this
    /// panel, OnDisable does not send a second request.
    /// </summary>
    public void CloseMenu()
    {
        if (openedToSelectInitialSpawn)
        {
            openedToSelectInitialSpawn = false;
            playercontrol.localPC.cmds.CallCmdRequestInitialSpawn(-1);
        }
        UI_HUDManager.HUDCanvas.OpenLastMenu();
    }
    /// <summary>
    /// Covers the panel being hidden by some path other than CloseMenu, then drops the provider so
    /// that a later Refresh reopens redeploy with no provider.
    /// </summary>
    void OnDisable()
    {
        if (openedToSelectInitialSpawn)
        {
            openedToSelectInitialSpawn = false;
            playercontrol.localPC.cmds.CallCmdRequestInitialSpawn(-1);
        }
        lastProvider = null;
    }
}
