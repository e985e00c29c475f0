/*
 * Main menu controller. Every switch between building, the parts menu, settings, quest-related
 * panels and the splash menu goes through the menuMode property. The setter hides each panel that
 * does not belong to the new mode, opens the new mode's panel, sets the cursor, and records both
 * the previous mode and the mode QuestManager remembers. Start restores that remembered mode,
 * stores the player alias, selects the sandbox map and applies saved key rebinds. Other public
 * methods start the multiplayer lobby with an autosaved ship, toggle quest menus, and show or hide
 * the demo intro.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class menu : MonoBehaviour
{
    /// <summary>
    /// Updated on every mode change, so calling OpenLastMenu twice switches back and forth between
    /// the same two modes.
    /// </summary>
    private MenuMode lastMenuMode;
    private MenuMode _menuMode = MenuMode.settings;

    [SerializeField]
    private GameObject splashMenus;
    [SerializeField]
    private GameObject partMenus;
    [SerializeField]
    private GameObject optionsMenu;
    [SerializeField]
    private GameObject buildHUD;
    [SerializeField]
    private focus foc;

    public GameObject frame;
    public GameObject ground;
    public GameObject mainScript;
    public GameObject undoSlider;
    public GameObject partsMenu;
    public GameObject optMenu;
    public GameObject optButton;
    public GameObject clericalButtons;
    public GameObject tileSelector;
    [SerializeField]
    private Dropdown sandboxMapDropDown;
    private Canvas canv;
    public GameObject player;
    public GameObject cam;
    [SerializeField]
    private GameObject welcomeMessage;
    [SerializeField]
    private GameObject claimableQuestPopup;


    public SettingsMenu settingsMenu;
    [SerializeField]
    private cubeDepot depot;

    [SerializeField]
    private GameObject[] KeyBinders;

    [SerializeField]
    private GameObject bottle;
    [SerializeField]
    private GameObject[] sandboxMaps;

    public GameObject demoMenu;

    /// <summary>
    /// Converts a UI event's int into a mode by enum order; for example 3 gives splashMenu. A
    /// number outside the enum closes the panels without opening a new one.
    /// </summary>
    public void SetMenuMode(int mm)
    {
        menuMode = (MenuMode)mm;
    }

    public MenuMode menuMode
    {
        get { return _menuMode; }
        set
        {
            // Setting the current mode again does nothing at all, including not reopening its
            // panel or changing the cursor.
            if (value != menuMode)
            {
                lastMenuMode = _menuMode;
                QuestManager.qm.leftFromMenu = value;
                _menuMode = value;

                if (splashMenus.activeSelf && value != MenuMode.splashMenu)
                {
                    splashMenus.SetActive(false);
                }
                if (partMenus.activeSelf && value != MenuMode.building && value != MenuMode.partsMenu)
                {
                    partMenus.SetActive(false);

                }
                if (buildHUD.activeSelf && value != MenuMode.building)
                {
                    buildHUD.SetActive(false);

                }
                if (optionsMenu.activeSelf && value != MenuMode.settings)
                {
                    optionsMenu.SetActive(false);
                    
                }

                if (QuestManager.qm.researchMenu.activeSelf && value != MenuMode.research)
                {
                    QuestManager.qm.researchMenu.SetActive(false);

                }
                if (QuestManager.qm.challengeMenu.activeSelf && value != MenuMode.challenges)
                {
                    QuestManager.qm.challengeMenu.SetActive(false);

                }
                if (QuestManager.qm.cosmeticMenu.activeSelf && value != MenuMode.cosmetics)
                {
                    QuestManager.qm.cosmeticMenu.SetActive(false);

                }

                if (QuestManager.qm.questMenu.gameObject.activeSelf && value != MenuMode.quests)
                {
                    QuestManager.qm.questMenu.gameObject.SetActive(false);
                }

                // The save tile selector is hidden on every mode change, whatever the new mode.
                if (garage.garageObj.saveTileSelector.gameObject.activeSelf)
                {
                    garage.garageObj.saveTileSelector.gameObject.SetActive(false);
                }

                if (QuestManager.qm.stockpileMenu.activeSelf && value != MenuMode.stockpile)
                {
                    QuestManager.qm.stockpileMenu.SetActive(false);
                }

                // _menuMode already holds the new value here, so menuMode reads the new mode.
                if (QuestManager.qm.cargoHaulMenu.activeSelf && MenuMode.partsMenu != menuMode)
                {
                    QuestManager.qm.cargoHaulMenu.SetActive(false);
                }

                // Focus menu handling is on for every mode except building and none.
                focus.menuTog = value != MenuMode.building && value != MenuMode.none;

                switch (value)
                {
                    case MenuMode.none:
                        break;
                    case MenuMode.building:
                        if (!partMenus.activeSelf)
                        {
                            partMenus.SetActive(true);
                        }
                        if (!buildHUD.activeSelf)
                        {
                            buildHUD.SetActive(true);
                        }
                        // Building locks and hides the cursor and slides both side menus shut; the
                        // parts menu below shows the cursor and slides them open.
                        HideCursor();
                        partsMenu.GetComponent<partMenuManager>().toggleMenu(false);
                        clericalButtons.GetComponent<optionsMenuManager>().toggleMenu(false);
                        depot.CloseFoldoutMenu();
                        garage.garageObj.updateChalkBoards = true;
                        break;
                    case MenuMode.partsMenu:
                        if (!partMenus.activeSelf)
                        {
                            partMenus.SetActive(true);
                        }
                        ShowCursor();
                        partsMenu.GetComponent<partMenuManager>().toggleMenu(true);
                        clericalButtons.GetComponent<optionsMenuManager>().toggleMenu(true);
                        // The search bar only takes focus when the cargo haul menu is not shown.
                        if (!QuestManager.qm.cargoHaulMenu.activeSelf)
                        {
                            depot.FocusSearchBar();
                        }

                        break;
                    case MenuMode.verifying:
                        HideCursor();
                        break;
                    case MenuMode.splashMenu:
                        splashMenus.SetActive(true);
                        claimableQuestPopup.SetActive(QuestManager.qm.AnyClaimableQuests());
                        ShowCursor();
                        break;
                    case MenuMode.settings:
                        optionsMenu.SetActive(true);
                        ShowCursor();
                        break;
                    case MenuMode.research:
                        QuestManager.qm.researchMenu.SetActive(true);
                        ShowCursor();
                        break;
                    case MenuMode.challenges:
                        QuestManager.qm.challengeMenu.SetActive(true);
                        ShowCursor();
                        break;
                    case MenuMode.cosmetics:
                        QuestManager.qm.cosmeticMenu.SetActive(true);
                        ShowCursor();
                        break;
                    case MenuMode.quests:
                        QuestManager.qm.questMenu.gameObject.SetActive(true);
                        ShowCursor();
                        break;
                    case MenuMode.stockpile:
                        QuestManager.qm.stockpileMenu.SetActive(true);
                        ShowCursor();
                        break;
                    // Tutorials opens its panel but leaves the cursor state as it was.
                    case MenuMode.tutorials:
                        QuestManager.qm.tutorialMenu.SetActive(true);
                        break;
                }
            }
        }
    }

    private void Start()
    {
        Shader.SetGlobalFloat("_Wetness", 0);
        Shader.SetGlobalFloat("_Frost", 1);
        // Start opens whatever mode was left last in place of the default mode (settings); a saved
        // settings mode starts from the main menu, so the setter opens its panel too and Back returns there.
        if (QuestManager.qm.leftFromMenu == menuMode) _menuMode = MenuMode.splashMenu;
        // Assigning through the property runs the full panel setup for the remembered mode.
        menuMode = QuestManager.qm.leftFromMenu;
        welcomeMessage.gameObject.SetActive(true);
        // With Steam running, the Steam persona name is saved as the alias, with one specific name
        // swapped for another; without Steam the stored alias stays as it is.
        if (SteamManager.Initialized)
        {
            string name = SteamFriends.GetPersonaName();
            if (name == "Example Studio")
            {
                name = "Bronze Johnson";
            }
            PlayerPrefs.SetString("playerAlias", name);
        }
        else
        {
            Debug.Log("non steam start");
        }
        // Assigning a value equal to the current one raises no change event on a Dropdown, so in
        // that case SetSandboxMap is called directly to update the map objects.
        if (sandboxMapDropDown.value != PlayerPrefs.GetInt("sandboxMap"))
        {
            sandboxMapDropDown.value = PlayerPrefs.GetInt("sandboxMap");
        }
        else
        {
            SetSandboxMap(PlayerPrefs.GetInt("sandboxMap"));
        }
        
        // The options menu is briefly enabled so the key binders are active and can apply saved
        // rebinds, then hidden again unless the settings are open.
        optionsMenu.SetActive(true);

        // Binders that are inactive are skipped; each active one has to implement
        // CheckToApplySavedRebind.
        foreach (GameObject binder in KeyBinders)
        {
            if (binder.activeSelf)
                binder.SendMessage("CheckToApplySavedRebind");
        }
        optionsMenu.SetActive(menuMode == MenuMode.settings);

        // Checked again at the end, so the popup reflects the claimable quests whatever mode was
        // opened.
        claimableQuestPopup.SetActive(QuestManager.qm.AnyClaimableQuests());

    }

    public void OpenLastMenu()
    {
        menuMode = lastMenuMode;
    }

    private void HideCursor()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void ShowCursor()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void EnterServerBrowser(bool autoExpedition)
    {
        // In the demo, the button only opens the store page and nothing is saved.
        if (DemoManager.DMM)
        {
            DemoManager.DMM.OpenStorePage();
            return;
        }
        garage garageScript = garage.garageObj;
        // The current ship name is remembered before the save name is switched to the autosave
        // slot.
        PlayerPrefs.SetString("lastShip", garageScript.saveName);
        garageScript.saveName = "autosave";
        garageScript.HardSave(2048);
        if (ChatManager.chatManager)
        {
            ChatManager.chatManager.AddMessage("Autosave ship updated!", null, Color.gray);
        }
        // The spawned bottle carries the garage's raw save into the lobby scene.
        Instantiate(bottle).GetComponent<localPlayer>().shipFile = AirshipGenerator.GarageToRawSave();
        if (autoExpedition)
        {
            // Set on the static local bottle before the lobby scene loads.
            localPlayer.localBottle.instantSiege = true;
        }

        SceneManager.LoadScene("multiplayerLobby");

    }


    public void SetSandboxMap(int m)
    {
        PlayerPrefs.SetInt("sandboxMap", m);
        // Exactly one sandbox map, the one at index m, is left active; if m is out of range, every
        // map is turned off. For example, m = 1 with three maps activates only the second.
        for (int i = 0; i < sandboxMaps.Length; i++)
        {
            sandboxMaps[i].SetActive(m == i);
        }
    }

    public void setAlias(string newAlias)
    {
        PlayerPrefs.SetString("playerAlias", newAlias);
    }

    /// <summary>
    /// Each toggle hides the tile selector and then flips the menu's active state through
    /// QuestManager.
    /// </summary>
    public void ToggleChallengeMenu()
    {
        tileSelector.gameObject.SetActive(false);
        QuestManager.qm.ToggleChallengeMenu(!QuestManager.qm.challengeMenu.activeSelf);
    }

    public void ToggleCosmeticMenu()
    {
        tileSelector.gameObject.SetActive(false);
        QuestManager.qm.ToggleCosmeticMenu(!QuestManager.qm.cosmeticMenu.activeSelf);
    }

    public void ToggleResearchMenu()
    {
        tileSelector.gameObject.SetActive(false);
        QuestManager.qm.ToggleResearchMenu(!QuestManager.qm.researchMenu.activeSelf);
    }


    public void toggleMenus(bool state)
    {
        // Clears the event system's selection so no UI element keeps keyboard focus.
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void OpenDemoIntro()
    {
        // Menus are switched on through focus before the intro opens, and closing reverses both
        // steps in the opposite order.
        mainScript.GetComponent<focus>().togMenus(true);
        demoMenu.SetActive(true);
    }

    public void CloseDemoIntro()
    {
        demoMenu.SetActive(false);
        mainScript.GetComponent<focus>().togMenus(false);
    }

    /// <summary>
    /// SetMenuMode casts ints to these values by position, so reordering them changes what UI
    /// events open.
    /// </summary>
    public enum MenuMode
    {
        building,
        partsMenu,
        verifying,
        splashMenu,
        settings,
        research,
        challenges,
        cosmetics,
        quests,
        stockpile,
        tutorials,
        none
    }
}
