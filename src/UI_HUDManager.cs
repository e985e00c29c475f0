using System.Collections.Generic;
using TMPro;
using UnityEngine;

// The in-match HUD: the screen that is up, compass markers, the resync overlay and progress,
// popups one after another, the spawn button and the crew orders menu.
public class UI_HUDManager : MonoBehaviour
{
    public enum HudState { none, hud, chat, menus, contracts, objectives, map }

    // A marker's target: a transform, or a location in a map cell (with cell zero, a location in
    // absolute world coordinates).
    public class CompassMarker
    {
        public Transform target;
        public Vector2Int cell;
        public Vector3 location;
        public float range;
        public bool removeWithTarget;
        public int type;
        public string label;
        public bool onCompass, onMap, showDistance;

        public CompassMarker() { }

        public CompassMarker(Vector2Int cell, Vector3 location)
        {
            this.cell = cell;
            this.location = location;
        }

        public CompassMarker(Transform target, float range, bool removeWithTarget)
        {
            this.target = target;
            this.range = range;
            this.removeWithTarget = removeWithTarget;
        }
    }

    public static UI_HUDManager HUDCanvas;

    // One panel per HudState, shown while that state is up.
    public GameObject[] statePanels;
    public GameObject selectSpawnButton;
    public GameObject reconnectOverlay;
    public TMP_Text syncProgressText;
    public GameObject popup;
    public TMP_Text popupTitle, popupText, popupSubText;
    public float popupTime = 4f;
    public GameObject ordersMenu;
    public HUDContractSelector contractContainer;

    public HudState lastSetHUD = HudState.hud;
    // Set on every change of huds, so whoever set a state can tell whether another one came since.
    public bool hudChanged;
    public int lastOrderApplied, lastTargettingApplied;
    public readonly Dictionary<int, CompassMarker> markers = new Dictionary<int, CompassMarker>();

    HudState state = HudState.hud;
    int nextMarker;
    float popupTimer;
    readonly Queue<string[]> popups = new Queue<string[]>();
    shipManager orderShip;

    // lastSetHUD keeps the state before the current one, chat left out, for going back.
    public HudState huds
    {
        get { return state; }
        set
        {
            if (value == state)
                return;
            if (state != HudState.chat)
                lastSetHUD = state;
            state = value;
            hudChanged = true;
            for (int i = 0; i < statePanels.Length; i++)
                statePanels[i].SetActive(i == (int)value);
            LockCursor();
        }
    }

    void Awake()
    {
        HUDCanvas = this;
        LockCursor();
    }

    // In play (hud, none) the cursor is locked and hidden for looking and firing; the screens free it.
    void LockCursor()
    {
        bool play = state == HudState.hud || state == HudState.none;
        Cursor.visible = !play;
        Cursor.lockState = play ? CursorLockMode.Locked : CursorLockMode.None;
    }

    void Update()
    {
        // Tab opens the map screen from play and closes it; cancel leaves it for the HUD.
        if (UniversalInput.currentInput.GetButtonDown(UniversalControl.tab) && (state == HudState.hud || state == HudState.map))
            huds = state == HudState.map ? HudState.hud : HudState.map;
        else if (state == HudState.map && UniversalInput.currentInput.GetButtonDown(UniversalControl.cancel))
            huds = HudState.hud;
        if (popupTimer > 0f)
        {
            popupTimer -= Time.deltaTime;
            if (popupTimer <= 0f)
                popup.SetActive(false);
        }
        if (popupTimer <= 0f && popups.Count > 0)
        {
            string[] p = popups.Dequeue();
            popupTitle.text = p[0];
            popupText.text = p[1];
            popupSubText.text = p[2];
            popup.SetActive(true);
            popupTimer = popupTime;
        }
    }

    public void QuestCompletePopup(string title, string text, string subText = "")
    {
        popups.Enqueue(new[] { title, text, subText });
    }

    public bool PopupOpen()
    {
        return popupTimer > 0f;
    }

    public int AddCompassMarker(int type, CompassMarker marker, string label = "", bool onCompass = true, bool onMap = true, bool showDistance = false)
    {
        marker.type = type;
        marker.label = label;
        marker.onCompass = onCompass;
        marker.onMap = onMap;
        marker.showDistance = showDistance;
        markers[nextMarker] = marker;
        return nextMarker++;
    }

    public void RemoveMarker(int id)
    {
        markers.Remove(id);
    }

    public void UpdateSyncProgress(float progress, string reason)
    {
        syncProgressText.text = reason + " " + Mathf.RoundToInt(progress * 100f) + "%";
    }

    public void ShowReconnectOverlay(bool show)
    {
        reconnectOverlay.SetActive(show);
    }

    public void OpenLastMenu()
    {
        huds = lastSetHUD;
    }

    public void ShowOrdersMenu(shipManager sm)
    {
        orderShip = sm;
        ordersMenu.SetActive(true);
    }

    public bool OrdersMenuOpen()
    {
        return ordersMenu.activeSelf;
    }

    public void HideOrdersMenu()
    {
        ordersMenu.SetActive(false);
    }

    // Gives the ship the order picked in the menu (lastOrderApplied); the server passes it on.
    public void IssueOrders()
    {
        if (orderShip)
        {
            orderShip.crewOrders = (AICrewOrderType)lastOrderApplied;
            if (orderShip.isServer)
                orderShip.CallRpcSyncOrders(lastOrderApplied);
        }
        HideOrdersMenu();
    }
}
