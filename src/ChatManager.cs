/*
 * Runs the in-game chat panel, routes Steam lobby and friend join requests, and handles slash
 * commands, all through one scene-surviving singleton stored in the static chatManager. Typed text
 * goes from the input field through SendChatMessage and HandleChatString, then either to a Steam
 * chat lobby or to the network server. The server side (RecieveMessage, ParseCommand) runs or
 * forwards commands and sends plain text back out to clients. Every visible line is written by
 * AddMessage into a fixed ring of text rows that OnGUI reorders, and the same slot index keys
 * messageDetails, which /mute searches. Other panels can borrow the chat container with
 * KidnapChat; it goes back to the most recent remaining borrower or to its original parent.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using TMPro;

/// <summary>
/// Awake makes the first instance the singleton, and Start then keeps its root alive across scene
/// loads. Static entry points such as RecieveMessage and ParseCommand reach instance state only
/// through chatManager, so they need that instance to exist.
/// </summary>
public class ChatManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake. It stays null if the first instance was destroyed because DemoManager.DMM
	/// already existed.
	/// </summary>
	public static ChatManager chatManager;
	/// <summary>
	/// Starts true only in the editor; the /debug command flips it.
	/// </summary>
	public static bool debug;
    public Canvas canvas;
    public TMP_InputField ipf;
    /// <summary>
    /// Lookup set that mirrors the steamIDs in mutedUsers. Incoming Steam lobby messages and
    /// AddMessage both test it, so the list and the set must be changed together, as AddMutedUser
    /// and RemoveMutedUser do.
    /// </summary>
    public HashSet<ulong> mutedIDs = new HashSet<ulong>();
    /// <summary>
    /// Persisted record of muted players with the alias they had when muted; /unmute searches this
    /// record by alias.
    /// </summary>
    private PlayerList mutedUsers = new PlayerList();
    /// <summary>
    /// Backing field of the ring cursor that marks the next slot to fill in chatMessages and
    /// chatRects.
    /// </summary>
    private int _messages;
    /// <summary>
    /// Wraps only single steps. Setting exactly maxMessages gives 0 and setting -1 gives
    /// maxMessages-1, so with 10 rows a decrement from 0 lands on 9. Larger jumps are stored
    /// unwrapped.
    /// </summary>
    public int message
    {
        get {
            return _messages;
        }
        set {
            if (value == maxMessages) _messages = 0;
            else if (value == -1) _messages = maxMessages-1;
            else _messages = value;
        }
    }

    /// <summary>
    /// Number of chat rows, copied from chatMessages.Length in Start. Until then it is 0, and the
    /// message setter wraps nothing.
    /// </summary>
    private int maxMessages;
    /// <summary>
    /// When true, Update counts activeTimer down and hides the container once it goes below zero.
    /// ChatSceneChanged sets it true only for the "deathmatch" scene.
    /// </summary>
    public bool fade;
    /// <summary>
    /// Server-wide mute toggled by the /mute 0 or /mute 1 command; while set, RecieveMessage relays
    /// only senders with permissionLevel above 0.
    /// </summary>
    public bool mute; 
    /// <summary>
    /// Hide requested from code through SetHideChat; IsChatHidden ORs it with playerHide.
    /// </summary>
    bool hide;
    /// <summary>
    /// Hide toggled by the player's /hide command.
    /// </summary>
    bool playerHide;
    [SerializeField] private int mode; // 0 = match chat, 1 = global, 2 = team, 3 = nearby
    /// <summary>
    /// Parallel to chatMessages. Each slot records who wrote the line now shown in that row, so
    /// /mute can find a sender by alias among the visible history.
    /// </summary>
    private ChatMessageDetails[] messageDetails;
    /// <summary>
    /// Base seconds a message keeps the faded chat open; AddMessage clamps the running timer to
    /// three times this value.
    /// </summary>
    private float activeTime = 6;
    /// <summary>
    /// Row transforms that RedrawChat reorders as siblings. Start reads each row's TextMeshProUGUI
    /// into chatMessages, so both arrays must have the same length and order.
    /// </summary>
    public RectTransform[] chatRects;
    public TextMeshProUGUI[] chatMessages;
    public RectTransform messagesAnchor;
	[SerializeField] public GameObject chatContainer;
    public bool chatting;
    bool initialized;
    /// <summary>
    /// While true, KidnapChat only queues requests in stoppedStealers. UnlockStealing clears it on
    /// the first Update after a scene change.
    /// </summary>
    public bool stopTheSteal;
    /// <summary>
    /// Transform that currently holds the chat container, or null when the container is at
    /// chatParent.
    /// </summary>
    Transform chatKidnapContainer;
    /// <summary>
    /// Stack of borrowers in request order. When the owner releases the chat, ReturnChat hands it
    /// to the last entry.
    /// </summary>
    List<Transform> kidnapperList = new List<Transform>();
    /// <summary>
    /// Borrow requests queued while stopTheSteal is set; only the newest one that still exists is
    /// applied later.
    /// </summary>
    List<Transform> stoppedStealers = new List<Transform>();
    /// <summary>
    /// Releases deferred by TakeBackChatWhenConvenient, processed in the next Update.
    /// </summary>
    List<Transform> chatReturnees = new List<Transform>();
    bool wantsChatBack;
    /// <summary>
    /// Original parent, captured in Awake before any borrowing, so ReturnChat() can always restore
    /// the container.
    /// </summary>
    Transform chatParent;
    /// <summary>
    /// Colour for ally chat lines when the local player's team is 0; any other team uses
    /// teamChatColorRed.
    /// </summary>
    [SerializeField] private Color teamChatColorBlue = new Color(1, 1, 1);
    [SerializeField] private Color teamChatColorRed  = new Color(1, 1, 1);

    /// <summary>
    /// Moves the chat container under newParent, resets its local position, matches its size to the
    /// new parent's rect, and pushes newParent onto kidnapperList. During a scene change the
    /// request is only queued.
    /// </summary>
    public void KidnapChat(Transform newParent)
    {
        if (stopTheSteal) {
            stoppedStealers.Add(newParent);
        } else {
            chatKidnapContainer = newParent;
            chatContainer.transform.SetParent(newParent, false);
            chatContainer.transform.localPosition = Vector3.zero;
            chatContainer.GetComponent<RectTransform>().sizeDelta = newParent.GetComponent<RectTransform>().rect.size;

            kidnapperList.Add(newParent);
        }
    }

    /// <summary>
    /// Gives the chat back only if suspectedOwner is its current holder; a caller that no longer
    /// holds it leaves it untouched.
    /// </summary>
    public void ReturnChatIfOwned(Transform suspectedOwner)
    {
        if (chatKidnapContainer == suspectedOwner) ReturnChat();
    }

    /// <summary>
    /// Removes every copy of chat from the borrower stack. If chat was the holder, the container
    /// moves to the newest remaining borrower. If there is none, or that borrower was destroyed, it
    /// goes home through ReturnChat(). A non-holder is only removed from the list.
    /// </summary>
    public void ReturnChat(Transform chat)
    {
        bool wasOwner = chatKidnapContainer == chat && chat != null;
        kidnapperList.RemoveAll(t => t == chat);
        if (wasOwner)
        {
            if (kidnapperList.Count > 0)
            {
                Transform newTransform = kidnapperList[kidnapperList.Count-1];
                if (newTransform)
                {
                    chatKidnapContainer = newTransform;
                    chatContainer.transform.SetParent(newTransform, false);
                    chatContainer.transform.localPosition = Vector3.zero;
                    chatContainer.GetComponent<RectTransform>().sizeDelta = newTransform.GetComponent<RectTransform>().rect.size;
                }
                else ReturnChat();
            }
            else ReturnChat();
        }
    }

    /// <summary>
    /// Queues a release instead of doing it now; Update runs ReturnChat(Transform) for each queued
    /// transform on the next frame, newest first.
    /// </summary>
    public void TakeBackChatWhenConvenient(Transform chat)
    {
        wantsChatBack = true;
        chatReturnees.Add(chat);
    }

    /// <summary>
    /// Puts the container back under chatParent at zero offset, sized to chatParent's sizeDelta,
    /// and clears the holder. Nothing happens if either object has been destroyed.
    /// </summary>
    public void ReturnChat()
    {
        if (chatContainer && chatParent)
        {
            chatContainer.transform.SetParent(chatParent, false);
            chatContainer.transform.localPosition = Vector3.zero;
            chatContainer.GetComponent<RectTransform>().sizeDelta = chatParent.GetComponent<RectTransform>().sizeDelta;
            chatKidnapContainer = null;
        }
    }

    /// <summary>
    /// Entry point for a join request from the Steam friends list. It asks Steam for the lobby's
    /// data and, if the request is accepted, stores the request and registers a one-shot
    /// LobbyDataUpdate callback. JoinFriendsLobby then does the work and unregisters it.
    /// </summary>
    public void OnFriendsListJoin(GameLobbyJoinRequested_t req)
    {
        if (SteamMatchmaking.RequestLobbyData(req.m_steamIDLobby))
        {
            joinRequestData = req;
            m_LobbyDataUpdate = Callback<LobbyDataUpdate_t>.Create(JoinFriendsLobby);
        }
        else { Debug.Log("No lobby data available"); }
    }

    /// <summary>
    /// Decides from the lobby's "gm" key what the friend is doing. With "battle" and a game server
    /// set, it joins that server, connecting directly or first leaving the hangar. Otherwise, in
    /// build index 0 and not already connected, a "build" value starts a P2P contact. Every path
    /// ends by unregistering the data-update callback.
    /// </summary>
    public void JoinFriendsLobby(LobbyDataUpdate_t lobbyData)
    {
        GameLobbyJoinRequested_t req = joinRequestData;
        string dataType = SteamMatchmaking.GetLobbyData((CSteamID)lobbyData.m_ulSteamIDLobby, "gm");
        uint ipAddress;
        ushort port;
        CSteamID gsID;
        if (dataType == "battle" && SteamMatchmaking.GetLobbyGameServer(req.m_steamIDLobby, out ipAddress, out port, out gsID))
        {
            // An address of 0 is what ClearLobbyGameServer writes, so a zeroed game server reads
            // as not joinable.
            if (ipAddress == 0)
            {
                AddMessage("Player is not in a joinable lobby.");
                m_LobbyDataUpdate.Unregister();
                return;
            }
            // Converts the packed IPv4 value into the text form that submitIP expects.
            string ip = ServerBrowser.ipToString(ipAddress);
            if (currentScene == 2)
            {
                // Connects only when the menu exists and no network session is running; otherwise
                // it tells the player they are in a game.
                if (DMManager.mainMenu && NetworkManager.singleton && !NetworkManager.singleton.isNetworkActive)
                {
                    AddMessage("Joining game...");
                    DMManager.mainMenu.submitIP(ip);
                    DMManager.mainMenu.connect2IP(false);
                }
                else
                {
                    AddMessage("Cannot join while in-game.");
                }
            }
            else if (currentScene == 0)
            {
                // leave hangar to join the match

                if (dataType == "battle")
                {
                    // Leaving the hangar: saves the current build as "autosave", dismantles it,
                    // loads "multiplayerLobby", and lets the coroutine connect once build index 2
                    // is active.
                    garage g = garage.garageObj.GetComponent<garage>();
                    g.saveName = "autosave";
                    g.HardSave(2048);
                    g.dismantle(true, false);
                    g.battleMTB.EnterBattle("multiplayerLobby");
                    StartCoroutine(JoinWhenLobbySceneLoaded(ip));
                }
            }
            else
            {
                AddMessage("Cannot join while in-game.");
            }
        }
        else if (currentScene == 0 && !garage.garageObj.GetComponent<garage>().fc.mbm.connected)
        {
            if (dataType == "build")
            {
                chatManager.AddMessage("Connecting to: " + SteamFriends.GetFriendPersonaName(req.m_steamIDFriend));
                // Sends an 8-byte zeroed reliable packet to the friend and prints whether the send
                // succeeded.
                chatManager.AddMessage("Send attempt: " + SteamNetworking.SendP2PPacket(req.m_steamIDFriend, new byte[8], 8, EP2PSend.k_EP2PSendReliable).ToString());
            }
            else
            {
                AddMessage("Friend is not in hangar " + SteamFriends.GetFriendPersonaName(req.m_steamIDFriend));
            }
        }
        m_LobbyDataUpdate.Unregister();
    }

    /// <summary>
    /// Polls every frame until the scene with build index 2 is active, waits two more frames, then
    /// connects to ip if the menu exists and no network session is running. It stops after the one
    /// check, whether or not it connected.
    /// </summary>
    private IEnumerator JoinWhenLobbySceneLoaded(string ip)
    {
        while (true)
        {
            if (currentScene == 2)
            {
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                if (DMManager.mainMenu && NetworkManager.singleton && !NetworkManager.singleton.isNetworkActive)
                {
                    AddMessage("Joining game...");
                    DMManager.mainMenu.submitIP(ip);
                    DMManager.mainMenu.connect2IP(false);
                }
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public void ExternalJoin(GameServerChangeRequested_t req)
    {
        string ip = req.m_rgchServer.Split(new char[]{':'}, 2)[0];
        if (currentScene == 2)
        {
            AddMessage("Joining game at: " + ip);
            if (DMManager.mainMenu && NetworkManager.singleton && !NetworkManager.singleton.isNetworkActive)
            {
                DMManager.mainMenu.submitIP(ip);
                DMManager.mainMenu.connect2IP(false);
            }
        }
        else if (currentScene == 0)
        {
            AddMessage("Joining game at: " + ip);
            // leave hangar to join the match

            garage g = garage.garageObj.GetComponent<garage>();
            g.saveName = "autosave";
            g.HardSave(2048);
            g.dismantle(true, false);
            g.battleMTB.EnterBattle("multiplayerLobby");
            StartCoroutine(JoinWhenLobbySceneLoaded(ip));
        }
        else
        {
            AddMessage("Cannot join while in-game.");
        }
    }
    
    /// <summary>
    /// These Callback fields hold the registrations made in Awake. They live as long as this
    /// object, so each handler keeps receiving events.
    /// </summary>
    Callback<LobbyGameCreated_t> m_LobbyGameCreated;
    Callback<LobbyEnter_t> m_LobbyEntered;
    Callback<LobbyCreated_t> m_LobbyCreated;
    Callback<LobbyChatMsg_t> m_LobbyChatRecieved;
    Callback<GameServerChangeRequested_t> m_ExternalJoin;
    Callback<GameLobbyJoinRequested_t> m_ExternalFriendJoin;
    Callback<LobbyDataUpdate_t> m_LobbyDataUpdate;
    /// <summary>
    /// Request saved by OnFriendsListJoin for JoinFriendsLobby, because the data-update callback
    /// does not carry the friend's ID.
    /// </summary>
    GameLobbyJoinRequested_t joinRequestData;
    /// <summary>
    /// Friends-only lobby created in Start that advertises this player's state through its "gm"
    /// key. It stays Nil until LobbyEntered records it.
    /// </summary>
    public CSteamID gameLobbyID = CSteamID.Nil;
    Callback<GameLobbyJoinRequested_t> m_GameLobbyJoinRequested;
    SteamAPICall_t lobbyCreationQuery;
    /// <summary>
    /// Receive buffer reused for every Steam lobby chat entry; GetLobbyChatEntry is asked for at
    /// most 4096 bytes.
    /// </summary>
    byte[] chatData = new byte[4096];
    public UnityEngine.UI.VerticalLayoutGroup lg;

    /// <summary>
    /// Keeps a single chat instance. A second one, or any chat while DemoManager.DMM exists,
    /// destroys its whole root and returns before registering callbacks. initialized therefore
    /// stays false on it, and its OnDestroy leaves no lobbies.
    /// </summary>
    void Awake() {
        if(chatManager == null && DemoManager.DMM == null) {
            chatManager = this;
        } else {
            Destroy(transform.root.gameObject);
            return;
        }
        
        debug = Application.isEditor;
        
        initialized = true;
        m_LobbyChatRecieved = Callback<LobbyChatMsg_t>.Create(LobbyChatRecieved);
        if(m_LobbyChatRecieved == null) Debug.Log("Null Delegate");
        
        m_LobbyEntered = Callback<LobbyEnter_t>.Create(LobbyEntered);
        if(m_LobbyEntered == null) Debug.Log("Null Delegate");

        m_LobbyCreated = Callback<LobbyCreated_t>.Create(LobbyCreated);
        if(m_LobbyCreated == null) Debug.Log("Null Delegate");

        m_ExternalJoin = Callback<GameServerChangeRequested_t>.Create(ExternalJoin);
        if (m_ExternalJoin == null) Debug.Log("Null Delegate");

        m_GameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnFriendsListJoin);
        if (m_GameLobbyJoinRequested == null) Debug.Log("Null Delegate");

		m_LobbyGameCreated = Callback<LobbyGameCreated_t>.Create(OnGameServerLobbyCreated);
        if (m_LobbyGameCreated == null) Debug.Log("Null Delegate");

        // Captured here, before any KidnapChat, so ReturnChat() knows the container's home.
        chatParent = chatContainer.transform.parent;
    }

    /// <summary>
    /// Steam lobby used for global chat. It is set when LobbyEntered sees joinGlobalChatLobby, and
    /// cleared before leaving.
    /// </summary>
    CSteamID chatLobbyID;
    SteamAPICall_t lobbyJoinQuery;
    [SerializeField] private TextMeshProUGUI chatTypeText;
    /// <summary>
    /// Tells LobbyEntered that the next lobby entered is the global chat lobby; set by
    /// ConnectToGlobalChatLobby.
    /// </summary>
    bool joinGlobalChatLobby;
    /// <summary>
    /// Tells LobbyEntered that the next lobby entered is the game lobby created in Start.
    /// </summary>
    public bool setLobbyGameServer;
    bool allowMatchChat;
    bool allowTeamChat;
    /// <summary>
    /// Build index of the active scene, updated in ChatSceneChanged; other methods test it against
    /// 0, 2 and 3.
    /// </summary>
    int currentScene;
    bool updateAfterSceneChange;
    /// <summary>
    /// Set when Enter submits a message, so Update does not reopen the chat on that same key press;
    /// Update clears it at the end of the frame.
    /// </summary>
    bool justSubmitted;
    /// <summary>
    /// Seconds left before a faded chat hides; AddMessage adds to it and Update subtracts frame
    /// time.
    /// </summary>
    float activeTimer;
    /// <summary>
    /// Count of messages written but not yet placed by RedrawChat. New messages use it to pick a
    /// free slot before OnGUI catches up.
    /// </summary>
    int doRedrawChat;

    /// <summary>
    /// Reads one entry from the global Steam lobby and drops it if the sender is muted. It
    /// deserializes the text with a binder whose BindToType always throws, so any payload that
    /// makes the formatter ask for a type fails with SerializationException. It then records the
    /// sender in the slot AddMessage is about to fill and shows the line.
    /// </summary>
    public void LobbyChatRecieved(LobbyChatMsg_t msg) {
        CSteamID senderID;
        EChatEntryType chatEntryType;
        SteamMatchmaking.GetLobbyChatEntry((CSteamID)msg.m_ulSteamIDLobby, (int)msg.m_iChatID, out senderID, chatData, 4096, out chatEntryType);
        
        if (mutedIDs.Contains(senderID.m_SteamID))
            return;
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new ChatDataBinder();
        string chatText = "[Global]" + (string)formatter.Deserialize(new MemoryStream(chatData));
        if (76561198025177116 == msg.m_ulSteamIDUser)
        {
            chatText = "[Dev]" + chatText;
        }
        // Same slot formula as AddMessage, skipping rows still waiting for a redraw. With 10 rows,
        // cursor 3 and one pending redraw, the index is (3 - 1 + 10) % 10 = 2.
        int messageIndex = (message - doRedrawChat % chatMessages.Length + chatMessages.Length) % chatMessages.Length;
        {
            // Filled here because AddGlobalMessage passes no sender, and this record is what lets
            // /mute find global speakers.
            var chatMessageDetails = messageDetails[messageIndex];
            chatMessageDetails.message = chatText;
            chatMessageDetails.sentUnderAlias = SteamFriends.GetFriendPersonaName(senderID);
            chatMessageDetails.senderSteamID = senderID.m_SteamID;
        }
        AddGlobalMessage(chatText);
    }

	public void OnGameServerLobbyCreated(LobbyGameCreated_t result) {
	}

    /// <summary>
    /// Clears chatLobbyID before leaving, so nothing keeps sending to a lobby that is being left.
    /// </summary>
    public void LeaveChatLobby()
    {
        if (SteamManager.Initialized)
        {
            CSteamID lobbyToLeave = chatLobbyID;
            chatLobbyID = CSteamID.Nil;
            AddMessage("Leaving chat lobby...", null, Color.gray, FontStyles.Italic);
            SteamMatchmaking.LeaveLobby(lobbyToLeave);
        }
    }

    /// <summary>
    /// Does nothing when no game lobby was recorded; otherwise clears the ID first and then leaves.
    /// </summary>
    public void LeaveGameLobby()
    {
        if (gameLobbyID != CSteamID.Nil)
        {
            CSteamID lobbyToLeave = gameLobbyID;
            gameLobbyID = CSteamID.Nil;
            AddMessage("Leaving game lobby...", null, Color.gray, FontStyles.Italic);
            SteamMatchmaking.LeaveLobby(lobbyToLeave);
        }
    }

    /// <summary>
    /// Zeroes the game server on the game lobby. JoinFriendsLobby treats an address of 0 as not
    /// joinable.
    /// </summary>
    public void ClearLobbyGameServer()
    {
        SteamMatchmaking.SetLobbyGameServer(chatManager.gameLobbyID, 0, 0, CSteamID.Nil);
    }

    public void LobbyCreated(LobbyCreated_t result) {
        if (result.m_eResult == EResult.k_EResultOK)
        {
            chatManager.AddMessage("Lobby created!", null, Color.gray, FontStyles.Italic);
        }
    }

    /// <summary>
    /// Two lobby entries arrive in sequence. The global-chat check runs before the game-lobby
    /// branch, so when the game lobby is entered joinGlobalChatLobby is still false. That branch
    /// then sets the flag through ConnectToGlobalChatLobby for the next entry.
    /// </summary>
    public void LobbyEntered(LobbyEnter_t lob) {
        if (joinGlobalChatLobby)
        {
            joinGlobalChatLobby = false;
            chatLobbyID = (CSteamID)lob.m_ulSteamIDLobby;
            AddMessage("Lobby of " + SteamMatchmaking.GetNumLobbyMembers(chatLobbyID) + " entered!", null, Color.gray, FontStyles.Italic);
            // The code's own comment calls build index 2 the main menu; there the input switches
            // to match chat, or falls back to global through SetMode.
            if (currentScene == 2) // on main menu
            {
                SetMode(0);
            }
        }
        if (setLobbyGameServer)
        {
            // Marks the new lobby as a hangar lobby with "gm"="build" and makes it joinable, which
            // is what JoinFriendsLobby reads on the friend's side.
            gameLobbyID = (CSteamID)lob.m_ulSteamIDLobby;
            SteamMatchmaking.SetLobbyData(gameLobbyID, "gm", "build");
            setLobbyGameServer = false;
            SteamMatchmaking.SetLobbyJoinable(gameLobbyID, true);
            ConnectToGlobalChatLobby();
        }
    }

    /// <summary>
    /// Result of the lobby list request. It joins the first listed lobby with fewer than 240
    /// members that is not the game lobby; if every one is full, or none were found, it creates an
    /// invisible lobby for 249 members. LobbyEntered records the result either way.
    /// </summary>
    public void GotAllLobbies(LobbyMatchList_t matchList, bool failure)
    {
        AddMessage("Found " + matchList.m_nLobbiesMatching + " chat lobbies", null, Color.gray, FontStyles.Italic);
        if (matchList.m_nLobbiesMatching > 0)
        {
            // A do-while with a uint counter is safe here because the loop is only reached when
            // the count is above zero.
            uint i = 0;
            do
            {
                CSteamID lobby = SteamMatchmaking.GetLobbyByIndex((int)i);
                if (SteamMatchmaking.GetNumLobbyMembers(lobby) < 240 && lobby != gameLobbyID)
                {
                    AddMessage("Joining chat lobby...", null, Color.gray, FontStyles.Italic);
                    lobbyJoinQuery = SteamMatchmaking.JoinLobby(lobby);
                    return;
                }
            } while (++i < matchList.m_nLobbiesMatching);
            AddMessage("Creating chat lobby...", null, Color.gray, FontStyles.Italic);
            lobbyCreationQuery = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeInvisible, 249);
        }
        else
        {
            AddMessage("Creating chat lobby...", null, Color.gray, FontStyles.Italic);
            lobbyCreationQuery = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeInvisible, 249);
        }
    }

    SteamAPICall_t lobbyListRequestQuery;
    CallResult<LobbyMatchList_t> m_CallResultLobbyMatchList = new CallResult<LobbyMatchList_t>();

    /// <summary>
    /// Does nothing without Steam or when the player set showGlobalChat to -1. Otherwise it
    /// switches the input to global mode, flags the next lobby entry as the chat lobby, and hands
    /// the list result to GotAllLobbies.
    /// </summary>
    public void ConnectToGlobalChatLobby()
    {
        if (!SteamManager.Initialized || PlayerPrefs.GetInt("showGlobalChat") == -1)
            return;
        joinGlobalChatLobby = true;
        SetMode(1);
        lobbyListRequestQuery = SteamMatchmaking.RequestLobbyList();
		m_CallResultLobbyMatchList.Set(lobbyListRequestQuery, GotAllLobbies);
    }

    /// <summary>
    /// Start runs the lobby setup chain: it creates the friends-only game lobby, LobbyEntered
    /// records it, and then the global chat lobby is joined. It also pairs chatMessages with
    /// chatRects, loads the saved mute list and hooks scene changes.
    /// </summary>
    void Start()
    {
        messageDetails = new ChatMessageDetails[chatMessages.Length];
        for (int i = 0; i < chatMessages.Length; ++i)
        {
            // Overwrites any inspector value in chatMessages with the text component on the
            // matching row, keeping both arrays aligned.
            chatMessages[i] = chatRects[i].GetComponent<TextMeshProUGUI>();
            messageDetails[i] = new ChatMessageDetails();
        }
        SetMode(mode);
        if (SceneManager.GetActiveScene().name == "build")
        {
            SetSide(1);
        }
        // Set before CreateLobby so that LobbyEntered treats the created lobby as the game lobby.
        setLobbyGameServer = true;
        if (SteamManager.SafeInstance && SteamManager.Initialized)
        {
            lobbyCreationQuery = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 50);
        }
        SceneManager.activeSceneChanged += ChatSceneChanged;
        // Must be set before the first AddMessage and RedrawChat, since the ring cursor wraps on
        // this value.
        maxMessages = chatMessages.Length;
        AddMessage("Chat Initialized", null, Color.gray, FontStyles.Italic);
        DontDestroyOnLoad(transform.root.gameObject);
        if (SteamManager.SafeInstance && SteamManager.Initialized)
        {
            SteamUserStats.RequestGlobalStats(1000);
        }
        // Restores the persisted mute list into both the record list and the lookup set.
        foreach (var user in ListSerializer.GetLists("mutelist").users)
        {
            mutedUsers.users.Add(user);
            mutedIDs.Add(user.steamID);
        }
    }

    /// <summary>
    /// Stops the chatting state when the panel is disabled, so Update does not act as if the player
    /// were typing.
    /// </summary>
    void OnDisable()
    {
        if (this == chatManager)
            chatManager.chatting = false;
    }

    /// <summary>
    /// Only the instance that passed Awake leaves lobbies, and only while Steam is up.
    /// </summary>
    void OnDestroy()
    {
        if (initialized && (SteamManager.SafeInstance && SteamManager.Initialized))
        {
            LeaveChatLobby();
            LeaveGameLobby();
        }
    }

    /// <summary>
    /// Side 0 pins the panel 12 px from the left; any other value pins it 12 px from the right of
    /// the root canvas. With a 1920-wide root and a 400-wide panel, x = 1920 - 12 - 400 = 1508. Row
    /// text and the layout group are aligned to match.
    /// </summary>
    public void SetSide(int s)
    {
        RectTransform thisTransform = GetComponent<RectTransform>();
        if (s == 0)
        {
            thisTransform.anchoredPosition = new Vector2(12, 13);
            foreach (var message in chatMessages)
            {
                message.alignment = TextAlignmentOptions.MidlineLeft;
            }
            lg.childAlignment = TextAnchor.LowerLeft;
        }
        else
        {
            thisTransform.anchoredPosition = new Vector2(thisTransform.root.GetComponent<RectTransform>().sizeDelta.x - 12 - thisTransform.sizeDelta.x, 13);
            foreach (var message in chatMessages)
            {
                message.alignment = TextAlignmentOptions.MidlineRight;
            }
            lg.childAlignment = TextAnchor.LowerRight;
        }
    }

    /// <summary>
    /// Stores m and sets the prefix label. A channel the current scene forbids falls back, team and
    /// nearby to match and match to global, by recursing, so mode holds the final choice.
    /// SetMode(3) in "battle" ends at 1 with "[Global]:". Values outside 0–3 are stored without a
    /// label change.
    /// </summary>
    public void SetMode(int m)
    {
        mode = m;
        switch (m)
        {
            case 0:
                if (!allowMatchChat)
                {
                    SetMode(1);
                    break;
                }
                chatTypeText.text = "[Match]:";
                break;
            case 1:
                chatTypeText.text = "[Global]:";
                break;
            case 2:
                if (!allowTeamChat)
                {
                    SetMode(0);
                    break;
                }
                chatTypeText.text = "[Ally]:";
                break;
            case 3:
                if (!allowTeamChat)
                {
                    SetMode(0);
                    break;
                }
                chatTypeText.text = "[Nearby]:";
                break;
        }
    }

    /// <summary>
    /// Sets which channels each scene name allows, which side the panel sits on, and whether it
    /// fades. The fade branches together come to fade = (scene is "deathmatch"). It then closes any
    /// open input and asks the next Update to release queued borrow requests.
    /// </summary>
    public void ChatSceneChanged(Scene s1, Scene s2)
    {
        switch (s2.name)
        {
            case "deathmatch":
                allowMatchChat = true;
                allowTeamChat = true;
                SetSide(0);
                break;
            case "battle":
                allowMatchChat = false;
                allowTeamChat = false;
                SetSide(0);
                break;
            case "build":
                allowMatchChat = false;
                // Re-advertises the game lobby as "build" when returning to the hangar, so friends
                // joining see it as a hangar again.
                if (SteamManager.Initialized) SteamMatchmaking.SetLobbyData(chatManager.gameLobbyID, "gm", "build");
                allowTeamChat = false;
                SetSide(1);
                break;
			case "multiplayerLobby":
				allowMatchChat = true;
				allowTeamChat = false;
				SetSide(0);
				break;
        }
        currentScene = s2.buildIndex;
        if (s2.name != "deathmatch" && s2.name != "multiplayerLobby" && chatManager != null)
        {
            fade = false;
        }
        else if (s2.name == "deathmatch")
        {
            fade = true;
        }
        else
        {
            fade = false;
        }
        CloseChat();
        updateAfterSceneChange = true;
    }

    /// <summary>
    /// Allows borrowing again and applies only the newest queued borrower that still exists: the
    /// list is reversed and the first live entry taken. All other queued requests are dropped.
    /// </summary>
    private void UnlockStealing()
    {
        stopTheSteal = false;
        stoppedStealers.Reverse();
        foreach (Transform stealer in stoppedStealers)
        {
            if (stealer)
            {
                KidnapChat(stealer);
                break;
            }
        }
        stoppedStealers.Clear();
    }

	/// <summary>
	/// Per frame, Update first applies deferred work: it releases the borrow lock after a scene
	/// change and processes deferred returns. It then runs the fade countdown while the player is
	/// not typing, and handles channel cycling and the keys that open the chat.
	/// </summary>
	void Update () {
        if (updateAfterSceneChange)
        {
            updateAfterSceneChange = false;
            UnlockStealing();
        }
        if (wantsChatBack)
        {
            wantsChatBack = false;
            // Reversed so the most recent release request is processed first.
            chatReturnees.Reverse();
            foreach (Transform returnee in chatReturnees)
            {
                if (returnee)
                {
                    ReturnChat(returnee);
                }
            }
            chatReturnees.Clear();
        }
        // Counts down only while the player is not actively typing. Below zero the chat closes and
        // the container is hidden.
        if (!ipf.isFocused || !chatting) {
            if (fade && chatContainer.activeSelf) {
                if(activeTimer < 0) {
                    CloseChat ();
                    chatContainer.SetActive (false);
                } else {
                    activeTimer -= Time.deltaTime;
                }
            }
        } 
        // In global mode with focus.menuTog set in build index 0, all key handling for chat is
        // skipped for this frame.
        if ((mode == 1) && focus.menuTog && (currentScene == 0))
        {
            return;
        }

        if (ipf.isFocused && UniversalInput.currentInput.GetButtonDown(UniversalControl.swapChatChannel))
        {
            // Each press moves to the next channel; SetMode's fallbacks skip any channel this
            // scene does not allow.
            SetMode((mode + 1) % 4);
        }
        bool teamInput = false;
        // The separate team-chat key works only in build index 3, and opening with it switches to
        // ally chat first.
        if (currentScene == 3)
            teamInput = UniversalInput.currentInput.GetButtonDown(UniversalControl.openTeamChat);
        if ((UniversalInput.currentInput.GetButtonDown(UniversalControl.openChat) || teamInput) && !justSubmitted && !chatting) {
            if (teamInput)
            {
                SetMode(2);
            }
			// Switches the HUD to its chat state unless the chat is borrowed by another panel.
			// hudChanged is cleared so SendChatMessage can tell whether something else changed the
			// HUD meanwhile.
			if (UI_HUDManager.HUDCanvas != null && !chatKidnapContainer)
			{
				UI_HUDManager.HUDCanvas.huds = UI_HUDManager.HudState.chat;
                UI_HUDManager.HUDCanvas.hudChanged = false;
			}
            
            if (!chatContainer.activeSelf) {
                chatContainer.SetActive (true);
            }
            ipf.Select ();
            chatting = true;
        }
        if(justSubmitted) justSubmitted = false;
    }

    /// <summary>
    /// Drops typing state and clears UI selection, unless the event system is in the middle of a
    /// selection, where clearing it would re-enter SetSelectedGameObject.
    /// </summary>
    public void CloseChat() {
        chatting = false;
        if (!EventSystem.current.alreadySelecting)
            EventSystem.current.SetSelectedGameObject (null);
    }

    /// <summary>
    /// Server-side handling of a chat line. Commands from a sender with no lobbyPlayerManager, with
    /// permissionLevel above 0, or from the local player are run through ParseCommand. Other
    /// players' commands are only checked for a "cheating" report, which is logged. Plain text goes
    /// either to nearby players or back out through the sender's RPC.
    /// </summary>
    public static void RecieveMessage(string m, GameObject sender, int team = -1, commands from = null) {
        lobbyPlayerManager lp = null;
        if(sender != null) {
            lp = sender.GetComponent<lobbyPlayerManager>();
        }
        if (lp == null || lp.permissionLevel > 0 || lp.isLocalPlayer)
        {
            if(m.StartsWith("/")) {
                m = m.Substring(1);
                // Splits into at most three parts, so "/kick bob now please" gives "kick", "bob"
                // and "now please". Missing arguments are passed as a single space so ParseCommand
                // always gets three strings.
                string[] command = m.Split(new char[]{' '}, 3);
                if(command.Length > 2){
                    ParseCommand(command[0], command[1], command[2], sender, from);
                }
                else if(command.Length > 1){
                    ParseCommand(command[0], command[1], " ", sender, from);
                }
                else if(command.Length > 0){
                    ParseCommand(command[0], " ", " ", sender, from);
                }
                if (command.Length >= 2)
                {
                    switch (command[0])
                    {   
                        case "cheating":
                            Debug.Log(lp.alias + " " + lp.steamID + " is cheating " + command[1]);
                            break;
                        default:
                            break;
                    }
                }
                return;
            }
        }
        else if (m.StartsWith("/"))
        {
            m = m.Substring(1);
            string[] command = m.Split(new char[] { ' ' }, 3);
            if (command.Length >= 2)
            {
                switch (command[0])
                {
                    case "cheating":
                        Debug.Log(lp.alias + " " + lp.steamID + " is cheating " + command[1]);
                        break;
                    default:
                        break;
                }
            }
            return;
        }
        // Nearby chat (team -2): sends only to players whose position is under 1500 units from the
        // speaker's controller, each through that player's own RPC.
        if (from && team == -2 && GMData.GMDataScript)
        {
            Vector3 pos = from.pc.transform.position;
            foreach (playerHP player in GMData.GMDataScript.allPlayers)
            {
                if ((player.transform.position - pos).magnitude < 1500)
                {
                    player.pc.cmds.onlyThisUser.CallRpcSendChatMessage(m, sender, team);
                }
            }
            return;
        }
		// With the server mute on, only privileged senders are relayed; a message with no
		// lobbyPlayerManager is never relayed here.
		if(!chatManager.mute || (lp && lp.permissionLevel > 0)) {
			if(lp)
                lp.CallRpcSendChatMessage(m, sender, team);
		}
    }

    /// <summary>
    /// Client-side display of a relayed line. Team values below 0 (all and nearby) always show. A
    /// team value is shown only once the match has started and the sender's mapped team is allied
    /// with the local team. Team lines take the local team's colour.
    /// </summary>
    public void ClientReceiveChat(string m, GameObject sender, int team)
    {
        int i = 0;
        if (playercontrol.localPC)
        {
            i = playercontrol.localPC.hpModule.team;
        }
        if (team < 0 || (GMData.GMDataScript && GMData.GMDataScript.matchStarted && GMData.GMDataScript.AreTeamsAllied(i, GMData.GMDataScript.AlterTeam(team))))
        {
            string pretext;
            if (team == -2)
            {
                pretext = "[Nearby]";
            }
            else
            {
                pretext = string.Empty;
            }

            Color c = Color.white;
            if (team > -1)
            {
                c = playercontrol.localPC.hpModule.team == 0 ? teamChatColorBlue : teamChatColorRed;
            }

			chatManager.AddMessage(m, sender, c, FontStyles.Normal, false, false, pretext);
        }
    }

    /// <summary>
    /// Runs a server command chosen by the active scene's name; the command word is lower-cased
    /// first. Players are found by case-insensitive alias prefix and the first match wins, so
    /// "/kick a" hits the first alias starting with "a". Numeric arguments mostly use int.Parse.
    /// </summary>
    private static void ParseCommand(string c, string a1, string a2, GameObject sender, commands cmds = null)
    {
        c = c.ToLower();
        lobbyPlayerManager lp = null;
        if (sender != null)
        {
            lp = sender.GetComponent<lobbyPlayerManager>();
        }
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "multiplayerLobby")
        {
            switch (c)
            {
                case "setbonusmass":
                    DMTeamManager.DMTM.serverInfo.bonusTeamMass = int.Parse(a1);
                    break;
                case "gm":
                    // The gm command sets the mode directly for a sender with the Nil steamID or
                    // the fixed ID compared here. Any other sender goes through
                    // DropDownSelectGameMode, while a sender with no lobbyPlayerManager sets it
                    // directly.
                    if (lp)
                    {
                        if (lp.steamID == CSteamID.Nil.m_SteamID || lp.steamID == 76561198025177116)
                        {
                            DMTeamManager.DMTM.ServerSetGameMode(int.Parse(a1));
                        }
                        else
                        {
                            DMTeamManager.DMTM.DropDownSelectGameMode(int.Parse(a1));
                        }
                    }
                    else
                    {
                        DMTeamManager.DMTM.ServerSetGameMode(int.Parse(a1));
                    }
                    break;
                case "map":
                    DMTeamManager.DMTM.ServerSetMap(int.Parse(a1));
                    break;
                case "setstrict":
                    if (a1 == "2")
                    {
                        DMTeamManager.DMTM.strictness = 2;
                        if (lp) lp.CallRpcSendChatMessage("Lobby strictness set to 2", null, -1);
                    }
                    else if (a1 == "1")
                    {
                        DMTeamManager.DMTM.strictness = 1;
                        if (lp) lp.CallRpcSendChatMessage("Lobby strictness set to 1", null, -1);
                    }
                    else if (a1 == "0")
                    {
                        DMTeamManager.DMTM.strictness = 0;
                        if (lp) lp.CallRpcSendChatMessage("Lobby strictness set to 0", null, -1);
                    }
                    break;
                case "captain":
                    // Here the second argument is the team and the first is the alias prefix, so
                    // "/captain bob 1" makes the first "bob…" captain of team 1.
                    int captainTeam = int.Parse(a2);
                    foreach (NetworkLobbyPlayer slot in ((NetworkLobbyManager)NetworkManager.singleton).lobbySlots)
                    {
                        if (slot != null && slot.GetComponent<lobbyPlayerManager>().alias.ToLower().StartsWith(a1.ToLower()))
                        {
                            lobbyPlayerManager captain = slot.GetComponent<lobbyPlayerManager>();
                            DMTeamManager.DMTM.SmartRegisterCaptain(captainTeam, captain, captain.playerShip);
                            return;
                        }
                    }
                    break;
                case "start":
                    DMManager.mainMenu.launchDM();
                    break;
                case "abandon":
                    foreach (NetworkConnection conn in NetworkServer.connections)
                    {
                        if (conn != null && conn.playerControllers[0].gameObject.GetComponent<lobbyPlayerManager>().alias.ToLower().StartsWith(a1.ToLower()))
                        {
                            DMTeamManager.DMTM.abandonPost(conn.playerControllers[0].gameObject);
                            return;
                        }
                    }
                    break;
                case "mute":
                    if (a1 == "0")
                    {
                        chatManager.mute = false;
                    }
                    else if (a1 == "1")
                    {
                        chatManager.mute = true;
                    }
                    break;
                case "kick":
                    foreach (NetworkConnection conn in NetworkServer.connections)
                    {
                        if (conn != null && conn.playerControllers[0].gameObject.GetComponent<lobbyPlayerManager>().alias.ToLower().StartsWith(a1.ToLower()))
                        {
                            conn.Disconnect();
                            return;
                        }
                    }
                    break;
                case "mod":
                    // Granting moderator needs permissionLevel 2 or more, unless the sender has no
                    // lobbyPlayerManager. The player's steamID is appended to the server's
                    // moderator list, and the level is raised to at least 1.
                    if (lp != null && lp.permissionLevel < 2)
                        return;
                    foreach (lobbyPlayerManager player in DMTeamManager.DMTM.lobbyPlayerManagers)
                    {
                        if (player.alias.ToLower().StartsWith(a1.ToLower()))
                        {
                            List<ulong> moderators = new List<ulong>(DMTeamManager.DMTM.serverInfo.steamModerators);
                            moderators.Add(player.steamID);
                            DMTeamManager.DMTM.serverInfo.steamModerators = moderators.ToArray();
                            DMTeamManager.DMTM.UpdateServerInfo();
                            player.permissionLevel = Mathf.Max(1, player.permissionLevel);
                            return;
                        }
                    }
                    break;
                case "ban":
                    foreach (lobbyPlayerManager player in DMTeamManager.DMTM.lobbyPlayerManagers)
                    {
                        if (player.alias.ToLower().StartsWith(a1.ToLower()))
                        {
                            // Arrays are rebuilt through a List to append. The updated server info
                            // is sent after the disconnect.
                            List<ulong> bans = new List<ulong>(DMTeamManager.DMTM.serverInfo.steamBans);
                            bans.Add(player.steamID);
                            DMTeamManager.DMTM.serverInfo.steamBans = bans.ToArray();
                            player.connectionToClient.Disconnect();
                            DMTeamManager.DMTM.UpdateServerInfo();
                            return;
                        }
                    }
                    break;
                case "update":
                    DMTeamManager.DMTM.UpdateServerInfo();
                    break;
            }
        }
        else if (sceneName == "deathmatch")
        {
            switch (c)
            {
                case "end":
                    DMTeamManager.DMTM.endDeathmatch(-1);
                    break;
                case "ban":
                    string target = a1.ToLower();
                    // For each connection it checks the in-match player first and then the lobby
                    // player, banning and disconnecting the first one whose alias starts with the
                    // target.
                    foreach (NetworkConnection conn in NetworkServer.connections)
                    {
                        if (conn != null)
                        {
                            playerHP hp = conn.playerControllers[0].gameObject.GetComponent<playerHP>();
                            lobbyPlayerManager lobbyPlayer = conn.playerControllers[0].gameObject.GetComponent<lobbyPlayerManager>();
                            if (hp && hp.alias.ToLower().StartsWith(target))
                            {
                                List<ulong> bans = new List<ulong>(DMTeamManager.DMTM.serverInfo.steamBans);
                                bans.Add(hp.pc.cmds.lpm.steamID);
                                DMTeamManager.DMTM.serverInfo.steamBans = bans.ToArray();
                                hp.connectionToClient.Disconnect();
                                DMTeamManager.DMTM.UpdateServerInfo();
                                return;
                            }
                            if (lobbyPlayer && lobbyPlayer.alias.ToLower().StartsWith(target))
                            {
                                List<ulong> bans = new List<ulong>(DMTeamManager.DMTM.serverInfo.steamBans);
                                bans.Add(lobbyPlayer.steamID);
                                DMTeamManager.DMTM.serverInfo.steamBans = bans.ToArray();
                                lobbyPlayer.connectionToClient.Disconnect();
                                DMTeamManager.DMTM.UpdateServerInfo();
                                return;
                            }
                        }
                    }
                    break;
                case "banid":
                    ulong bannedID;
                    // A non-numeric ID ends the command without effect; otherwise the ID is
                    // matched exactly, with the same match-then-lobby order as ban.
                    if (!ulong.TryParse(a1, out bannedID))
                        break;
                    foreach (NetworkConnection conn in NetworkServer.connections)
                    {
                        if (conn != null)
                        {
                            playerHP hp = conn.playerControllers[0].gameObject.GetComponent<playerHP>();
                            lobbyPlayerManager lobbyPlayer = conn.playerControllers[0].gameObject.GetComponent<lobbyPlayerManager>();
                            if (hp && hp.steamId == bannedID)
                            {
                                List<ulong> bans = new List<ulong>(DMTeamManager.DMTM.serverInfo.steamBans);
                                bans.Add(hp.pc.cmds.lpm.steamID);
                                DMTeamManager.DMTM.serverInfo.steamBans = bans.ToArray();
                                hp.connectionToClient.Disconnect();
                                DMTeamManager.DMTM.UpdateServerInfo();
                                return;
                            }
                            if (lobbyPlayer && lobbyPlayer.steamID == bannedID)
                            {
                                List<ulong> bans = new List<ulong>(DMTeamManager.DMTM.serverInfo.steamBans);
                                bans.Add(lobbyPlayer.steamID);
                                DMTeamManager.DMTM.serverInfo.steamBans = bans.ToArray();
                                lobbyPlayer.connectionToClient.Disconnect();
                                DMTeamManager.DMTM.UpdateServerInfo();
                                return;
                            }
                        }
                    }
                    break;
                case "saveinf":
                    GMData.GMDataScript.SaveMapStatus();
                    break;
                case "tod":
                    GMData.GMDataScript.SetTimeOfDay(float.Parse(a1));
                    commands.cmds.CallRpcSetTimeOfDay(float.Parse(a1));
                    break;
                case "kick":
                    // Looks for a match among in-match players first and falls back to lobby
                    // players only if none was kicked.
                    bool kicked = false;
                    foreach (playerHP player in GMData.GMDataScript.allPlayers)
                    {
                        if (player != null && player.alias.ToLower().StartsWith(a1.ToLower()))
                        {
                            player.connectionToClient.Disconnect();
                            kicked = true;
                            break;
                        }
                    }
                    if (kicked)
                        break;
                    foreach (lobbyPlayerManager lobbyPlayer in DMTeamManager.DMTM.lobbyPlayerManagers)
                    {
                        if (lobbyPlayer != null && lobbyPlayer.alias.ToLower().StartsWith(a1.ToLower()))
                        {
                            lobbyPlayer.connectionToClient.Disconnect();
                            return;
                        }
                    }
                    break;
                case "extractall":
                    // Iterates over a copy because extraction can change allAirships. Only
                    // player-piloted, non-distributed ships on their pilot's team are extracted.
                    foreach (shipManager ship in new List<shipManager>(GMData.GMDataScript.allAirships))
                    {
                        if (ship && !ship.isAI && ship.pilot && !ship.serverDistributed && ship.team == ship.pilot.GetComponent<playerHP>().team)
                        {
                            ship.pilot.GetComponent<commands>().ExtractWithShip(ship, true, true);
                        }
                    }
                    break;
                case "tp":
                    // Unparseable coordinates stay 0, so a bad argument teleports to cell 0 on
                    // that axis.
                    int teleportX = 0;
                    int teleportY = 0;
                    int.TryParse(a1, out teleportX);
                    int.TryParse(a2, out teleportY);
                    Teleport(teleportX, teleportY, lp);
                    break;
                case "autotp":
                    chatManager.StartCoroutine(chatManager.TeleportAround(lp));
                    break;
                case "spawn":
                    int difficulty = 0;
                    int spawnIndex = 0;
                    // The single & makes both TryParse calls run so both values are filled. The
                    // ship appears at the centre of the sender's cell at height 100, e.g. cell
                    // (2,5) gives (2048, 100, 5120).
                    if (int.TryParse(a1, out difficulty) & int.TryParse(a2, out spawnIndex))
                    {
                        CellData.ShipSpawn spawn = CellManager.cellManager.airshipSpawnsByDifficulty[difficulty].shipSpawns[spawnIndex];
                        SaveData3 spawnSave = AirshipGenerator.TextToSave(spawn.airship.bytes);
                        Vector2Int spawnCell = CellManager.cellManager.GetCellOfPosition(sender.transform.position);
                        GameObject spawnedShip = AirshipGenerator.AsyncFileToShip(spawnSave, new Vector3(spawnCell.x * 1024f, 100f, spawnCell.y * 1024f), Quaternion.identity, commands.cmds, 7, GMData.GMDataScript.teamData.Length - 1, true);
                        if (spawn.bounty > 0)
                        {
                            spawnedShip.GetComponent<shipManager>().GiveBounty(spawn.bounty);
                        }
                    }
                    break;
                case "spawncargo":
                    int cargoIndex = 0;
                    if (int.TryParse(a1, out cargoIndex))
                    {
                        CellData.ShipSpawn cargoSpawn = CellManager.cellManager.cargoShipSpawns.shipSpawns[cargoIndex];
                        SaveData3 cargoSave = AirshipGenerator.TextToSave(cargoSpawn.airship.bytes);
                        Vector2Int cargoCell = CellManager.cellManager.GetCellOfPosition(sender.transform.position);
                        GameObject cargoShip = AirshipGenerator.AsyncFileToShip(cargoSave, new Vector3(cargoCell.x * 1024f, 100f, cargoCell.y * 1024f), Quaternion.identity, commands.cmds, 7, GMData.GMDataScript.teamData.Length - 1, true);
                        if (cargoSpawn.bounty > 0)
                        {
                            cargoShip.GetComponent<shipManager>().GiveBounty(cargoSpawn.bounty);
                        }
                    }
                    break;
                case "darudecargostorm":
                    chatManager.StartCoroutine(chatManager.CargoStorm(int.Parse(a1)));
                    break;
                case "banpart":
                    List<int> bannedParts = new List<int>(DMTeamManager.DMTM.serverInfo.bannedParts);
                    bannedParts.Add(int.Parse(a1));
                    DMTeamManager.DMTM.serverInfo.bannedParts = bannedParts.ToArray();
                    DMTeamManager.DMTM.UpdateServerInfo();
                    break;
                case "log":
                    Debug.unityLogger.logEnabled = true;
                    break;
                case "easymode":
                    shipManager specialShip = null;
                    foreach (shipManager airship in GMData.GMDataScript.allAirships)
                    {
                        if (airship.special == 2)
                        {
                            specialShip = airship;
                            break;
                        }
                    }
                    SharkManager shark = null;
                    // Finds the first airship whose special is 2 and calls EasyMode on the first
                    // SharkManager among its parts.
                    foreach (shipPart part in specialShip.sProps.parts)
                    {
                        shark = part.GetComponent<SharkManager>();
                        if (shark)
                            break;
                    }
                    shark.EasyMode();
                    break;
                case "weather":
                    GMData.GMDataScript.ForceWeather(int.Parse(a1));
                    break;
                case "race":
                    GMData.GMDataScript.raceManager.AnnounceRace(GMData.GMDataScript.matchTime + 10, int.Parse(a1));
                    break;
                case "isblocked":
                    int region = 0;
                    int.TryParse(a1, out region);
                    // Reports on a region's redeploy points, replying only to the caller as
                    // "occupied/nearbyShips/0/nearbyPlayers/installations:total". Four points with
                    // one occupied and none near anything give "1/0/0/0/0:4".
                    ExpeditionMapData.SpawnRegion spawnRegion = ((ExpeditionMapData)GMData.GMDataScript.md).regionalSpawnLocations[region];
                    int occupied = 0;
                    int nearbyShips = 0;
                    int nearbyPlayers = 0;
                    int installations = 0;
                    int total = 0;
                    foreach (ExpeditionMapData.ShipSpawnLocation location in spawnRegion.redployLocations)
                    {
                        CellData cellData = CellManager.cellManager.GetCellData(location.cell);
                        total++;
                        if (location.user)
                            occupied++;
                        if (cellData.GetNearbyAirships() > 0)
                            nearbyShips++;
                        if (cellData.nearbyPlayers.Count > 0)
                            nearbyPlayers++;
                        if (GMData.GMDataScript.installationCell && GMData.GMDataScript.installationCell.location == location.cell)
                            installations++;
                    }
                    cmds.onlyThisUser.CallRpcSendChatMessage(occupied + "/" + nearbyShips + "/0/" + nearbyPlayers + "/" + installations + ":" + total, null, -1);
                    break;
            }
        }
    }

    /// <summary>
    /// Alternates the player between cells (3,3) and (7,3) every 3 seconds and stops as soon as the
    /// lobbyPlayerManager is destroyed.
    /// </summary>
    public IEnumerator TeleportAround(lobbyPlayerManager lb)
    {
        while (lb)
        {
            Teleport(3, 3, lb);
            yield return new WaitForSeconds(3);
            if (!lb)
                yield break;
            Teleport(7, 3, lb);
            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// Converts cell coordinates to world space at 1024 units per cell, at the map's ceilingStart
    /// height; (3,3) becomes (3072, ceilingStart, 3072). The RPC goes only to that player.
    /// </summary>
    private static void Teleport(int x, int y, lobbyPlayerManager lb)
    {
        lb.connectionToClient.playerControllers[0].gameObject.GetComponent<commands>().onlyThisUser.CallRpcTeleport(new Vector3(x * 1024f, GMData.GMDataScript.ceilingStart, y * 1024f));
    }

    /// <summary>
    /// Submit handler of the input field. Text is sent only when Enter was pressed this frame, so
    /// losing focus just discards it. Every path clears the field, restores the HUD if nothing else
    /// changed it, hides a hidden chat and clears UI selection.
    /// </summary>
    public void SendChatMessage(string m)
    {
        chatting = false;
        if (Keyboard.current.enterKey.wasPressedThisFrame)
        {
            if (m.Length > 0)
            {
                HandleChatString(m);
            }
            // Restarts the fade timer and marks the submit, so Update does not reopen the chat on
            // the same key press.
            activeTimer = activeTime;
            justSubmitted = true;
        }
        ipf.text = "";
        if (UI_HUDManager.HUDCanvas != null && !UI_HUDManager.HUDCanvas.hudChanged)
        {
            UI_HUDManager.HUDCanvas.huds = UI_HUDManager.HUDCanvas.lastSetHUD;
        }
        if (IsChatHidden())
        {
            chatManager.chatContainer.SetActive(false);
        }
        if (!EventSystem.current.alreadySelecting)
            EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Local commands that ParseLocalCommand consumes stop here; any other "/" text is sent on to
    /// the server. Plain text in match or ally mode is echoed locally. Global mode sends
    /// non-commands to the Steam chat lobby; everything else goes to the network session.
    /// </summary>
    private void HandleChatString(string m)
    {
        bool isCommand = m[0] == '/';
        if (isCommand)
        {
            if (ParseLocalCommand(m.Substring(1)))
                return;
        }
        else if (mode == 0)
        {
            AddMessage(m, lobbyPlayerManager.localLobbyPlayer);
        }
        else if (mode == 2 && playercontrol.localPC)
        {
            if (playercontrol.localPC.hpModule.team == 0)
            {
                AddMessage(m, lobbyPlayerManager.localLobbyPlayer, teamChatColorBlue);
            }
            else
            {
                AddMessage(m, lobbyPlayerManager.localLobbyPlayer, teamChatColorRed);
            }
        }
        if (mode == 1 && !isCommand)
        {
            if (SteamManager.Initialized)
            {
                // The text is serialized into a fixed 2048-byte buffer and the whole buffer is
                // sent, which LobbyChatRecieved reads back.
                byte[] data = new byte[2048];
                Stream stream = new MemoryStream(data, 0, 2048);
                new BinaryFormatter().Serialize(stream, SteamManager.Instance.steamName + ": " + m);
                SteamMatchmaking.SendLobbyChatMsg(chatLobbyID, data, data.Length);
            }
        }
        else
        {
            if (NetworkClient.active)
            {
                // In build index 2 the line goes through the lobby player's command with no team.
                if (SceneManager.GetActiveScene().buildIndex == 2)
                {
                    lobbyPlayerManager.localLobbyPM.CallCmdSendChatMessage(m, lobbyPlayerManager.localLobbyPlayer);
                    return;
                }
                if (mode == 2)
                {
                    // Ally chat is tagged with the player's original team rather than the current
                    // one.
                    playercontrol.localPC.cmds.CallCmdSendChatMessage(m, lobbyPlayerManager.localLobbyPlayer, GMData.GMDataScript.GetOriginalTeam());
                    return;
                }
                int team;
                if (mode == 3)
                {
                    // -2 is the nearby marker that RecieveMessage and ClientReceiveChat test for.
                    team = -2;
                }
                else
                {
                    team = -1;
                }
                playercontrol.localPC.cmds.CallCmdSendChatMessage(m, lobbyPlayerManager.localLobbyPlayer, team);
            }
            else if (NetworkServer.active)
            {
                // A server with no local client handles the line itself, with no sender.
                RecieveMessage(m, null);
            }
        }
    }

    /// <summary>
    /// Adds a player to both mute stores and saves the list under "mutelist". An already muted ID
    /// only prints a notice and does not change the stores.
    /// </summary>
    public void AddMutedUser(ulong steamID, string alias)
    {
        if (!mutedIDs.Contains(steamID))
        {
            AddMessage("Chat muted player: " + alias, null, Color.white, FontStyles.Italic);
            mutedUsers.users.Add(new PlayerList.UserRecord { steamID = steamID, recordedUnderAlias = alias });
            mutedIDs.Add(steamID);
            ListSerializer.SaveList<PlayerList>(mutedUsers, "mutelist", "MutedUsers");
            return;
        }
        AddMessage(alias + " is already muted.", null, Color.white, FontStyles.Italic);
    }

    /// <summary>
    /// Removes every record with this ID from both stores and saves. It returns whether any record
    /// was removed, so a repeat call returns false.
    /// </summary>
    public bool RemoveMutedUser(ulong steamID)
    {
        int removed = mutedUsers.users.RemoveAll(ur => ur.steamID == steamID);
        mutedIDs.Remove(steamID);
        ListSerializer.SaveList<PlayerList>(mutedUsers, "mutelist", "MutedUsers");
        return removed > 0;
    }

    /// <summary>
    /// Runs client-side commands and returns true when one was handled. False makes
    /// HandleChatString send the text to the server. Cases that end with break instead of return
    /// fall through to later checks and, unless matched there, also return false and are forwarded.
    /// </summary>
    public bool ParseLocalCommand(string c)
    {
        // At most three parts. Cases that read args[1] or args[2] without checking Length throw
        // when an argument is missing.
        string[] args = c.Split(new char[] { ' ' }, 3);
        args[0] = args[0].ToLower();
        c = args[0];
        switch (c)
        {
            case "pixelperfect":
                Canvas rootCanvas = transform.root.GetComponent<Canvas>();
                rootCanvas.pixelPerfect = !rootCanvas.pixelPerfect;
                return true;
            case "mute":
                // Matches a case-insensitive substring of an alias among the senders of the lines
                // currently held in the ring, so only players seen in recent chat can be muted.
                // The first matching slot wins.
                foreach (ChatMessageDetails details in messageDetails)
                {
                    if (args.Length > 1 && details.sentUnderAlias != null && details.sentUnderAlias.ToLower().Contains(args[1].ToLower()))
                    {
                        AddMutedUser(details.senderSteamID, details.sentUnderAlias);
                        return true;
                    }
                }
                AddMessage("Could not find player by that name.", null, Color.white, FontStyles.Italic);
                return true;
            case "unmute":
                // Without a name, /unmute is not handled here and goes to the server as text.
                if (args.Length < 2)
                    return false;
                bool found = false;
                string alias = string.Empty;
                ulong steamID = 0;
                foreach (PlayerList.UserRecord record in mutedUsers.users)
                {
                    // First record whose saved alias contains the text (case-insensitive). It is
                    // removed from the set here, and RemoveMutedUser then clears both stores and
                    // saves.
                    if (record.recordedUnderAlias.ToLower().Contains(args[1].ToLower()))
                    {
                        found = true;
                        alias = record.recordedUnderAlias;
                        steamID = record.steamID;
                        mutedIDs.Remove(record.steamID);
                        break;
                    }
                }
                if (found)
                {
                    RemoveMutedUser(steamID);
                    AddMessage("Unmuted player: " + alias, null, Color.white, FontStyles.Italic);
                    return true;
                }
                AddMessage("Could not find player by that name.", null, Color.white, FontStyles.Italic);
                return true;
        }
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "multiplayerLobby")
        {
            switch (c)
            {
                case "getship":
                    GameObject[] go = GameObject.FindGameObjectsWithTag("Player");
                    for (int i = 0; i < go.Length; i++)
                    {
                        if (args.Length > 1 && go[i].GetComponent<lobbyPlayerManager>().alias.ToLower().StartsWith(args[1].ToLower())) {
                            DMTeamManager.DMTM.brManager.BuildShip(go[i].GetComponent<lobbyPlayerManager>().playerShip);
                            return true;
                        }
                    }
                    return true;
				case "hide":
					ToggleHideChat();
					return true;
                case "gm":
                    if (NetworkServer.active)
                    {
                        if (lobbyPlayerManager.localLobbyPM)
                        {
                            // Same rule as the server gm command: the Nil steamID or the fixed ID
                            // sets the mode, anyone else uses the dropdown path. Only a running
                            // server acts on it.
                            if (lobbyPlayerManager.localLobbyPM.steamID == CSteamID.Nil.m_SteamID || lobbyPlayerManager.localLobbyPM.steamID == 76561198025177116)
                            {
                                DMTeamManager.DMTM.ServerSetGameMode(int.Parse(args[1]));
                            }
                            else
                            {
                                DMTeamManager.DMTM.DropDownSelectGameMode(int.Parse(args[1]));
                            }
                        }
                        else
                        {
                            DMTeamManager.DMTM.ServerSetGameMode(int.Parse(args[1]));
                        }
                    }
                    return true;
                case "siege":
                    DMTeamManager.DMTM.ClientRequestSiege();
                    return true;
            }
        }
        else if (sceneName == "build") {
            switch (c) {
                case "sandbox":
                    garage.garageObj.sandboxMTB.EnterBattle("battle");
                    return true;
                case "sandboxmap":
                    PlayerPrefs.SetInt("sandboxMap", int.Parse(args[1]));
                    return true;
				case "hide":
					ToggleHideChat();
					return true;
                case "savedestination":
                    chatManager.AddMessage(Application.persistentDataPath + "/");
                    return true;
                case "screenshot":
                    garage.garageObj.HardSave(2048);
                    return true;
                case "verify":
                    foreach (var part in garage.garageObj.partsThatExist)
                    {
                        part.gameObject.SetActive(false);
                    }
                    StartCoroutine(AirshipGenerator.HangarVerification(garage.garageObj, null, string.Empty));
                    return true;
                case "getstatint":
                    long intStat = 0;
                    SteamUserStats.GetGlobalStat(args[1], out intStat);
                    print(intStat);
                    return true;
                case "getstatfloat":
                    double floatStat = 0;
                    SteamUserStats.GetGlobalStat(args[1], out floatStat);
                    print(floatStat);
                    return true;
                case "hideui":
                     garage.garageObj.menus.SetMenuMode(11);
                    break;
                case "updatechallenges":
                    QuestManager.qm.OutputChallengeData();
                    break;
                case "showautohammered":
                    garage.garageObj.fc.PaintAutohammeredParts();
                    break;
                case "test":
                    print("(" + (1f).ToString("###.") + "%)!");
                    break;
                case "saveai":
                    SaveData3 rawData = AirshipGenerator.GarageToRawSave();
                    BinaryFormatter bf = new BinaryFormatter();
                    // Writes the current build to Application.dataPath under the ships folder,
                    // named by args[1] plus ".bytes".
                    FileStream file = File.Create(Application.dataPath + "/prefabs/battle/ships/Ship Files/" + args[1] + ".bytes"); 
                    bf.Serialize(file, rawData);
                    file.Close();
                    break;
            }
        }
        else if (sceneName == "battle") {
            switch (c) {
                case "race":
                    GMData.GMDataScript.raceManager.AnnounceRace(GMData.GMDataScript.matchTime + 10, int.Parse(args[1]));
                    return true;
                case "equip":
                    playercontrol.localPC.inventory.pickUpTool(int.Parse(args[1]));
                    return true;
                case "vsync":
                    QualitySettings.vSyncCount = int.Parse(args[1]);
                    return true;
                case "checkcells":
                    foreach (CellData cd in CellManager.cellManager.cellsOnMap)
                    {
                        if (!Contracts.IsThereADestinationWithinRange(cd.location, 4, 5))
                            Debug.Log(cd.name);
                    }
                    break;
                case "tod":
                    GMData.GMDataScript.SetTimeOfDay(float.Parse(args[1]));
                    return true;
				case "hide":
					ToggleHideChat();
					return true;
                case "contract":
                    Contracts.RescueContractData contractGenerator = new Contracts.RescueContractData();
                    // Builds a rescue contract from a fixed template: difficulty from args[1],
                    // giver at (2,7), contract type 5, a random seed. The rolled contract is given
                    // to the local player.
                    Contracts.QuickContract contractTemplate = new Contracts.QuickContract
                    {
                        difficulty = int.Parse(args[1]),
                        givenByX = 2,
                        givenByY = 7,
                        seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue),
                        contractType = 5,
                        providerIndex = -1
                    };

                    contractGenerator.RollContract(contractTemplate);
                    Contracts.Contract contract = contractGenerator.BuildContract(GMData.GMDataScript.teamData[playercontrol.localPC.hpModule.team]);
                    contract.baseContract = contractTemplate;
                    playercontrol.localPC.inventory.AssignContract(contract);
                    return true;
                case "cargo":
                    playercontrol.localPC.originalHomeShip.GetComponent<shipManager>().FillCargoHoldWithJunk();
                    return true;
                case "darudecargostorm":
                    StartCoroutine(CargoStorm(int.Parse(args[1])));
                    return true;
                case "rerollmap":
                    StartCoroutine(RollAllCells());
                    return true;
                case "spawn":
                    GMData.GMDataScript.SpawnLocalShipByName(args[1]);
                    return true;
                case "shipshader":
                    GMData.GMDataScript.airshipMaterial.maximumLOD = int.Parse(args[1]);
                    return true;
                case "benchmark":
                    GMData.GMDataScript.Benchmark();
                    return true;
                case "endlessspawn":
                    GMData.GMDataScript.EndlessSpawn();
                    return true;
                case "damageall":
                    GMData.GMDataScript.DamageAll();
                    return true;
				case "weakenall":
					GMData.GMDataScript.WeakenAll();
					return true;
                case "destroysome":
                    GMData.GMDataScript.DestroySome();
                    return true;
                case "destroyall":
                    GMData.GMDataScript.DestroyAll();
                    return true;
                case "damageengines":
                    foreach (shipManager m in GMData.GMDataScript.allAirships)
                    {
                        commands.cmds.DamageShipEngines(m.gameObject, 200);
                    }
                    return true;
                case "disablecollisions":
                    GMData.GMDataScript.DisableCollisions();
                    return true;
                case "storm":
                    // Subcommands that change the storm's rendering or state. The "lq" subcommand
                    // works only in the editor; an unknown subcommand does nothing but still
                    // counts as handled.
                    switch (args[1].ToLower())
                    {
                        case "ff":
                            Camera.main.renderingPath = RenderingPath.Forward;
                            break;
                        case "fade":
                            GMData.GMDataScript.stormMaterial.SetFloat("_Cutoff", float.Parse(args[2]));
                            break;
                        case "crap":
                            GMData.GMDataScript.lqStormClouds.SetActive(!GMData.GMDataScript.lqStormClouds.activeSelf);
                            GMData.GMDataScript.stormClouds.gameObject.SetActive(false);
                            break;
                        case "lq":
                            if (Application.isEditor)
                            {
                                GMData.GMDataScript.CloudMaterial.shader.maximumLOD = int.Parse(args[2]);
                            }
                            break;
                        case "spin":
                            var system = GMData.GMDataScript.stormClouds;
                            var rotateOverLifetime = system.rotationOverLifetime;
                            rotateOverLifetime.enabled = false;
                            system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                            system.Play();
                            break;
                        case "lowdensity":
                            var main = GMData.GMDataScript.stormClouds.main;
                            main.maxParticles = 1;
                            GMData.GMDataScript.stormClouds.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                            GMData.GMDataScript.stormClouds.Play();
                            break;
                        case "on":
                            GMData.GMDataScript.stormClouds.gameObject.SetActive(true);
                            break;
                        case "off":
                            GMData.GMDataScript.stormClouds.gameObject.SetActive(false);
                            break;
                        case "scale":
                            GMData.GMDataScript.stormClouds.transform.localScale = Vector3.one * float.Parse(args[2]);
                            break;
                        case "call":
                            GMData.GMDataScript.activeStorm = !GMData.GMDataScript.activeStorm;
                            break;
                    }
                    return true;
                case "gibcargo":
                    int parcel = CargoParcel.SpawnParcel((CargoParcel.CargoItem)int.Parse(args[1]), playercontrol.localPC.transform.position);
                    CargoParcel.GetParcel(parcel).hiddenBecausePickedUp = true;
                    playercontrol.localPC.cmds.CallRpcRequestParcelPickup(parcel);
                    return true;
                case "weather":
					GMData.GMDataScript.ForceWeather(int.Parse(args[1]));
                    break;
                case "unload":
                    Resources.UnloadUnusedAssets();
                    break;
				case "hideui":
					UI_HUDManager.HUDCanvas.huds = UI_HUDManager.HudState.none;
					break;
				case "showui":
					UI_HUDManager.HUDCanvas.huds = UI_HUDManager.HudState.hud;
					break;
                case "notify":
                    NotificationCenter.Notify(args[1]);
                    break;
                case "collect":
                    System.GC.Collect();
                    Debug.Log("collected");
                    break;
            }
        }
        else if (sceneName == "deathmatch") {
            switch (c) {
				case "showui":
					UI_HUDManager.HUDCanvas.huds = UI_HUDManager.HudState.hud;
					break;
				case "hideui":
					UI_HUDManager.HUDCanvas.huds = UI_HUDManager.HudState.none;
					break;
				case "hide":
					ToggleHideChat();
					return true;
                case "bounce":
                    playercontrol.localPC.cmds.CallCmdBounceTest();
                    return true;
                case "invite":
                    GameObject[] go = GameObject.FindGameObjectsWithTag("Player");
                    for (int i = 0; i < go.Length; i++) {
                        if (args.Length > 1 && go[i].GetComponent<lobbyPlayerManager>() && go[i].GetComponent<lobbyPlayerManager>().alias.ToLower().StartsWith(args[1].ToLower())) {
                            playercontrol.localPC.cmds.CallCmdSendCrewInvite(go[i]);
                            return true;
                        }
                    }
                    return true;
                case "private":
                    DMTeamManager.DMTM.TogglePrivateCrew();
                    return true;
                case "kick":
                    if (playercontrol.localPC.hpModule.isCaptain || playercontrol.localPC.hpModule.isMod)
                    {
                        bool foundPlayer = false;
                        foreach (GMData.GameTeamData team in GMData.GMDataScript.teamData)
                        {
                            foreach (playerHP player in team.livingPlayers)
                            {
                                if (player && player.gameObject != playercontrol.localPC.gameObject && args.Length > 1 && player.GetComponent<playerHP>() && player.GetComponent<playerHP>().alias.ToLower().StartsWith(args[1].ToLower()))
                                {
                                    foundPlayer = true;
                                    playercontrol.localPC.cmds.CallCmdKickCrewMember(player.gameObject);
                                }
                                if (foundPlayer) break;
                            }
                            if (foundPlayer) break;
                        }
                        if (!foundPlayer)
                        {
                            chatManager.AddMessage("Could not find player by that name.", null, Color.white, FontStyles.Italic);
                        }
                    }
                    else
                    {
                        chatManager.AddMessage("Only the captain can kick crew members.", null, Color.white, FontStyles.Italic);
                    }
                    return true;
                case "time":
                    chatManager.AddMessage(GMData.GMDataScript.matchTime.ToString());
                    return true;
                case "disconnect":
                    NetworkManager.singleton.StopClient();
                    return true;
                case "nohost":
                    chatManager.AddMessage("Rehosting disabled.", null, Color.white, FontStyles.Italic);
                    NetworkManager.singleton.GetComponent<lobbyOverrides>().dontRehost = true;
                    return true;
            }
        }
        // Game mode 0 commands. /tp moves the home ship relative to the current cell, so target
        // (5,4) from cell (3,3) gives (2048, ceilingStart, 1024). The single & parses both
        // coordinates before either is checked.
        if (GMData.GMDataScript && GMData.GMDataScript.GameMode == 0) {
            switch (c) {
                case "tp":
                    int x, y;
                    if(int.TryParse(args[1], out x) & int.TryParse(args[2], out y)) {
                        Vector2Int vec = new Vector2Int(x, y);
                        vec -= CellManager.cellManager.currentCell;
                        playercontrol.localPC.homeShip.transform.position = new Vector3(vec.x * 1024, GMData.GMDataScript.ceilingStart, vec.y * 1024);
                    }
                    return true;
                case "cell":
                    chatManager.AddMessage("Current Cell: " + CellManager.cellManager.currentCell.ToString());
                    return true;
            }
        }
        switch (c)
        {
            case "debug":
                debug = !debug;
                return true;
            case "roll":
                int seed = 0;
                if (args.Length > 1 && int.TryParse(args[1], out seed))
                {
                    // Seeded, so the same seed always prints the same ten values, each from 0 to
                    // 19.
                    System.Random generator = new System.Random(seed);
                    string s = "";
                    for(int i = 0; i < 10; i++)
                    {
                        s += generator.Next(20).ToString() + " ";
                    }
                    chatManager.AddMessage(s);
                }
                return true;
        }
        return false;
    }

    /// <summary>
    /// Never ends: every second it re-rolls the resources of the next cell on the map, wrapping
    /// with the modulo, until the object is destroyed or the coroutine is stopped.
    /// </summary>
    IEnumerator RollAllCells()
    {
        for (int i = 0; true; i++) {
            CellManager.cellManager.cellsOnMap[i % CellManager.cellManager.cellsOnMap.Length].RollResources(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Spawns 30 parcels of item c at the local player, one per physics step, each announced by
    /// RPC.
    /// </summary>
    IEnumerator CargoStorm(int c)
    {
        for (int i = 0; i < 30; i++)
        {
            commands.cmds.CallRpcRequestParcel(CargoParcel.SpawnParcel((CargoParcel.CargoItem)c, playercontrol.localPC.transform.position), playercontrol.localPC.transform.position, c);
            yield return new WaitForFixedUpdate();
        }
    }

    public void StartProfiling()
    {
        StartCoroutine(QuickProfiling());
    }

    /// <summary>
    /// Records five seconds of profiler data to the binary log "profilerLog", then turns profiling
    /// off.
    /// </summary>
    System.Collections.IEnumerator QuickProfiling()
    {
        Debug.Log("Starting profiling");
        UnityEngine.Profiling.Profiler.logFile = "profilerLog";
        UnityEngine.Profiling.Profiler.enableBinaryLog = true;
        UnityEngine.Profiling.Profiler.enabled = true;
        yield return new WaitForSeconds(5);
        UnityEngine.Profiling.Profiler.enabled = false;
        UnityEngine.Profiling.Profiler.enableBinaryLog = false;
        Debug.Log("Finished profiling");
    }

	/// <summary>
	/// Flips the player's own hide flag and shows the container only if neither hide flag is set.
	/// </summary>
	private void ToggleHideChat()
	{
		playerHide = !playerHide;

		chatContainer.SetActive(!IsChatHidden());
	}

	/// <summary>
	/// Sets the code-driven hide flag. When the chat is no longer hidden, the fade timer restarts
	/// so it does not vanish at once.
	/// </summary>
	public void SetHideChat(bool hide)
	{
		this.hide = hide;

		if (IsChatHidden())
			chatContainer.SetActive(false);
		else
			activeTimer = activeTime;
	}

	public bool IsChatHidden()
	{
		return hide || playerHide;
	}

    /// <summary>
    /// OnGUI can run several times per frame, so it drains all pending redraws rather than one per
    /// call.
    /// </summary>
    void OnGUI() 
    {
        while (doRedrawChat > 0)
        {
            RedrawChat();
            --doRedrawChat;
        }
    }

    /// <summary>
    /// Reorders the rows so the row at the cursor is last (bottom) and the row just after it sits
    /// directly above, so the newest line is at the bottom. It then moves the cursor back one,
    /// through the wrapping setter, to the slot the next message will fill.
    /// </summary>
    private void RedrawChat()
    {
        for (int i = 0; i < maxMessages; ++i) {
            int index = (i + message) % maxMessages;
            chatRects[index].SetAsFirstSibling();
        }
        --message;
    }

    /// <summary>
    /// Global lines carry no sender; LobbyChatRecieved records the sender in messageDetails before
    /// calling this.
    /// </summary>
    public void AddGlobalMessage(string m) {
        AddMessage(m, null, default, FontStyles.Normal, false, true);
    }

    /// <summary>
    /// Writes one line into the next free ring slot: the cursor minus any redraws still pending. It
    /// drops muted senders, records who wrote the line, removes a leftover Button unless this line
    /// is one, shows the container unless hidden, and extends the fade timer. OnGUI then puts the
    /// row in place.
    /// </summary>
    public void AddMessage(string m, GameObject sender = null, Color? c = null, FontStyles f = FontStyles.Normal, bool isButton = false, bool globalChat = false, string preface = null) {
        int messageIndex = (message - doRedrawChat % chatMessages.Length + chatMessages.Length) % chatMessages.Length;
        string displayName = string.Empty;

        if (sender != null)
        {
            lobbyPlayerManager lp = sender.GetComponent<lobbyPlayerManager>();
            // Assumes sender has a lobbyPlayerManager, since its steamID is read without a check.
            if (mutedIDs.Contains(lp.steamID))
                return;
            var chatMessageDetails = messageDetails[messageIndex];
            chatMessageDetails.message = m;
            chatMessageDetails.sentUnderAlias = lp.alias;
            chatMessageDetails.senderSteamID = lp.steamID;
            displayName = lp.alias + ": ";
            UIAudiomanager.UIAM.mouseover.Play();
        }
        if (!isButton && chatMessages[messageIndex].GetComponent<UnityEngine.UI.Button>() != null) {
            Destroy(chatMessages[messageIndex].GetComponent<UnityEngine.UI.Button>());
        }
        
        if (!chatContainer.activeSelf && !IsChatHidden()) {
            chatContainer.SetActive(true);
        }
        // Adds the larger of 3 + length/7 seconds or activeTime, then caps the total at three
        // times activeTime. With activeTime 6, a 70-character line adds 13, and the timer can
        // never exceed 18.
        activeTimer += Mathf.Max(3 + (m.Length / 7f), activeTime);
        activeTimer = Mathf.Clamp(activeTimer, 0, activeTime*3);
        chatMessages[messageIndex].text = preface + displayName + m;
        chatMessages[messageIndex].color = c ?? Color.white;
        chatMessages[messageIndex].fontStyle = f;
        ++doRedrawChat;
    }

    /// <summary>
    /// Sender record kept per ring slot so chat commands can find a player by a name they recently
    /// used.
    /// </summary>
    private class ChatMessageDetails
    {
        public string message;
        public string sentUnderAlias;
        public ulong senderSteamID;
    }

    /// <summary>
    /// BindToType always throws, so a chat payload that needs type resolution is rejected instead
    /// of being read.
    /// </summary>
    private class ChatDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            throw new SerializationException("Unexpected type in chat data: " + typeName);
        }
    }
}
