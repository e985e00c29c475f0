/*
 * Keeps one networked player record alive from the lobby into the match, and carries its profile,
 * crew requests, chat and slot changes between clients and the server. Start registers the record
 * with DMTeamManager and builds its lobby block. On the owning client only, Start also fills in
 * the alias, Steam ID, cosmetics and ship, then pushes them to the server through SendProfile. The
 * server applies that profile in CmdSetProfile and hands the player to DMTeamManager for checking.
 * Slot changes come back through RpcSetCrew and chat through RpcSendChatMessage. Each Call* method
 * encodes its arguments in a fixed order, and the matching Invoke* method must read them back in
 * that same order.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

// A player in the multiplayer lobby (it stays with them into the match): who they are, their crew slot,
// their ship and settings, and the lobby's chat and crew messages.
public class lobbyPlayerManager : NetworkBehaviour
{
    /// <summary>
    /// Set only by the owning client's copy in Start, and cleared in OnDestroy when that same copy
    /// goes, so other players' records never touch it.
    /// </summary>
    public static lobbyPlayerManager localLobbyPM;
    public static GameObject localLobbyPlayer;

    public static class ExpeditionGameMode
    {
        /// <summary>
        /// PVE expeditions use the squad mode's number from DMTeamManager's mode enum.
        /// </summary>
        public const int PVE = (int)DMTeamManager.DMGameModes.squad;
    }

    public string alias = "";
    public ulong steamID;
    public ulong clanID;
    public int permissionLevel;
    /// <summary>
    /// -1 means no team or no captain slot; IsCaptain and IsCrew both treat a team of -1 as not in
    /// a crew.
    /// </summary>
    public int playerTeamNum = -1, playerCaptainNum = -1;
    public bool captain;
    public int expeditionGameMode;
    public int playerSelectedDifficulty = 2;
    public int captainShares = 2, crewShares = 1;
    public SaveData3 playerShip, fortSave;
    public TextAsset defaultShip;
    public bool airship = true, landship, waterCraft, airfort, landfort, waterfort, selectedSiegeShip;
    public bool launched;
    public HashSet<QuestManager.Cosmetic> cosmeticLoadout = new HashSet<QuestManager.Cosmetic>();
    public PlayerBlock block;

    // Lobby players stay from the lobby into the battle, until the network session ends.
    void Start()
    {
        // Kept across scene loads so the record survives from the lobby into the battle; Update
        // removes it once neither a server nor a client is running.
        DontDestroyOnLoad(gameObject);
        // The Contains check keeps the manager list free of duplicates.
        if (DMTeamManager.DMTM && !DMTeamManager.DMTM.lobbyPlayerManagers.Contains(this))
            DMTeamManager.DMTM.lobbyPlayerManagers.Add(this);
        if (DMTeamManager.DMTM && DMTeamManager.DMTM.playerList)
        {
            // A block is only built when a player list exists to hold it; ShowSlot and ClearScp
            // both tolerate a missing block.
            block = Instantiate(DMTeamManager.DMTM.playerBlock, DMTeamManager.DMTM.playerList);
            block.lb = this;
        }
        // This first ShowSlot shows every copy, remote ones included, with whatever fields it has;
        // the owning client calls it again once its own profile is filled.
        ShowSlot();
        if (!isLocalPlayer) return;
        localLobbyPM = this;
        localLobbyPlayer = gameObject;
        // The saved alias wins; without one the Steam persona name is used, or "Player" when Steam
        // isn't initialized.
        alias = PlayerPrefs.GetString("playerAlias", SteamManager.Initialized ? SteamFriends.GetPersonaName() : "Player");
        if (SteamManager.Initialized) steamID = SteamUser.GetSteamID().m_SteamID;
        if (QuestManager.qm) cosmeticLoadout = QuestManager.qm.DefaultLoadout();
        if (localPlayer.localBottle) playerShip = localPlayer.localBottle.shipFile;
        ShowSlot();
        // Only the owning client sends a profile, and only after every field above is set.
        SendProfile();
    }

    void Update()
    {
        // Runs every frame on every copy: once the network session has ended on this machine the
        // record destroys itself, which runs OnDestroy.
        if (!NetworkServer.active && !NetworkClient.active) Destroy(gameObject);
    }

    void OnDestroy()
    {
        ClearScp();
        if (DMTeamManager.DMTM) DMTeamManager.DMTM.lobbyPlayerManagers.Remove(this);
        // Only the local player's copy owns the statics, so a remote player leaving doesn't clear
        // them.
        if (localLobbyPM != this) return;
        localLobbyPM = null;
        localLobbyPlayer = null;
    }

    /// <summary>
    /// A player in no team (-1) is neither captain nor crew, even if captain is still set.
    /// </summary>
    public bool IsCaptain() => playerTeamNum > -1 && captain;
    public bool IsCrew() => playerTeamNum > -1 && !captain;

    public SaveData3 LoadDefaultShip() => AirshipGenerator.TextToSave(defaultShip.bytes);

    // The lobby's block for this player goes once their match player takes over.
    public void ClearScp()
    {
        if (block) Destroy(block.gameObject);
    }

    // The lobby's block shows the player's name and slot, the avatar the team's colours.
    public void ShowSlot()
    {
        // The avatar is recoloured even without a block, so the early return below only skips the
        // block's name and slot.
        GetComponentInChildren<PlayerDummy>().ChangeTeam(playerTeamNum);
        if (!block) return;
        block.nameTag.text = alias;
        block.team = playerTeamNum;
        block.captain = playerCaptainNum;
    }

    public void SendProfile()
    {
        // Cosmetics travel as an int array, one enum value each; CmdSetProfile turns them back
        // into a set.
        CallCmdSetProfile(alias, steamID, clanID, expeditionGameMode, playerSelectedDifficulty, cosmeticLoadout.Select(c => (int)c).ToArray());
    }

    [Command]
    void CmdSetProfile(string a, ulong id, ulong clan, int mode, int difficulty, int[] cosmetics)
    {
        alias = a;
        steamID = id;
        clanID = clan;
        expeditionGameMode = mode;
        playerSelectedDifficulty = difficulty;
        cosmeticLoadout = QuestManager.IntToCosmeticLoadout(cosmetics);
        PlayerDummy avatar = GetComponentInChildren<PlayerDummy>();
        // The avatar's cosmetics are cleared before the new loadout is applied, so items dropped
        // from the loadout don't linger.
        avatar.ResetCosmeticState();
        avatar.ConfigureCosmetics(cosmeticLoadout, playerTeamNum);
        ShowSlot();
        // Runs last so DMTeamManager checks the player with the profile just received.
        DMTeamManager.DMTM.ServerCheckPlayer(this);
    }

    [Command(channel = 1)]
    void CmdSendChatMessage(string m, GameObject sender)
    {
        ChatManager.RecieveMessage(m, sender);
    }

    [Command]
    void CmdSendCrewRequest(int team, int crew)
    {
        // The server decides whether the join goes through; the client only asks.
        DMTeamManager.DMTM.ServerJoinCrew(this, team, crew);
    }

    [ClientRpc(channel = 1)]
    void RpcSendChatMessage(string m, GameObject sender, int team)
    {
        if (sender && sender == localLobbyPlayer) return; // the sender's chat showed it when sending
        ChatManager.chatManager.ClientReceiveChat(m, sender, team);
    }

    [ClientRpc]
    void RpcSendCrewInvite(GameObject invitee)
    {
        // Sent to every client but shown only by the invitee; alias is this object's, so the
        // server must raise it on the inviter's record.
        if (invitee && invitee == localLobbyPlayer)
            ChatManager.chatManager.AddMessage(alias + " has invited you to their crew.");
    }

    [ClientRpc]
    void RpcSetLaunched()
    {
        launched = true;
    }

    [ClientRpc]
    void RpcSetCrew(int team, int crew, bool isCaptain, bool privateCrew)
    {
        // On the host, which is server and client at once, this is skipped; only remote clients
        // apply the slot through SetSlot.
        if (isServer) return;
        DMTeamManager.DMTM.SetSlot(this, team, crew, isCaptain, privateCrew);
    }

    #region Network plumbing
    /// <summary>
    /// Each hash tags one method's messages; sender and receiver must use the same value, so
    /// changing one cuts that method off from the other side.
    /// </summary>
    static readonly int kCmdCmdSetProfile = -537895238, kCmdCmdSendChatMessage = -1772506470, kCmdCmdSendCrewRequest = -1877060111;
    static readonly int kRpcRpcSendChatMessage = 1072489475, kRpcRpcSendCrewInvite = 1386330962, kRpcRpcSetLaunched = -57165850, kRpcRpcSetCrew = 1850939021;

    /// <summary>
    /// Registers each hash with its Invoke method, so a message arriving with that hash is read and
    /// dispatched to the right method.
    /// </summary>
    static lobbyPlayerManager()
    {
        RegisterCommandDelegate(typeof(lobbyPlayerManager), kCmdCmdSetProfile, InvokeCmdCmdSetProfile);
        RegisterCommandDelegate(typeof(lobbyPlayerManager), kCmdCmdSendChatMessage, InvokeCmdCmdSendChatMessage);
        RegisterCommandDelegate(typeof(lobbyPlayerManager), kCmdCmdSendCrewRequest, InvokeCmdCmdSendCrewRequest);
        RegisterRpcDelegate(typeof(lobbyPlayerManager), kRpcRpcSendChatMessage, InvokeRpcRpcSendChatMessage);
        RegisterRpcDelegate(typeof(lobbyPlayerManager), kRpcRpcSendCrewInvite, InvokeRpcRpcSendCrewInvite);
        RegisterRpcDelegate(typeof(lobbyPlayerManager), kRpcRpcSetLaunched, InvokeRpcRpcSetLaunched);
        RegisterRpcDelegate(typeof(lobbyPlayerManager), kRpcRpcSetCrew, InvokeRpcRpcSetCrew);
        NetworkCRC.RegisterBehaviour("lobbyPlayerManager", 0);
    }

    /// <summary>
    /// Writes the message head: a short left at zero for the message size, the message kind (5 for
    /// commands, 2 for RPCs, as in UNET's MsgType), the method hash, and the netId the receiver
    /// finds the target by.
    /// </summary>
    NetworkWriter Begin(short kind, int hash)
    {
        NetworkWriter w = new NetworkWriter();
        w.Write((short)0);
        w.Write(kind);
        w.WritePackedUInt32((uint)hash);
        w.Write(GetComponent<NetworkIdentity>().netId);
        return w;
    }

    // A command runs in place on the host and is sent by any other client.
    bool SendsCommand(string name)
    {
        if (!NetworkClient.active) Debug.LogError("Command function " + name + " called on server.");
        // True only for a client that is not also the server; a host gets false and runs the
        // command in place.
        return NetworkClient.active && !isServer;
    }

    bool SendsRpc(string name)
    {
        if (NetworkServer.active) return true;
        Debug.LogError("RPC Function " + name + " called on client.");
        return false;
    }

    public void CallCmdSetProfile(string a, ulong id, ulong clan, int mode, int difficulty, int[] cosmetics)
    {
        if (!SendsCommand("CmdSetProfile"))
        {
            // The host runs the command directly; a server with no client drops it after the
            // logged error.
            if (NetworkClient.active) CmdSetProfile(a, id, clan, mode, difficulty, cosmetics);
            return;
        }
        NetworkWriter w = Begin(5, kCmdCmdSetProfile);
        w.Write(a);
        w.WritePackedUInt64(id);
        w.WritePackedUInt64(clan);
        w.WritePackedUInt32((uint)mode);
        w.WritePackedUInt32((uint)difficulty);
        // The array goes as its length followed by each value; InvokeCmdCmdSetProfile reads it
        // back in this order.
        w.WritePackedUInt32((uint)cosmetics.Length);
        foreach (int c in cosmetics) w.WritePackedUInt32((uint)c);
        SendCommandInternal(w, 0, "CmdSetProfile");
    }

    public void CallCmdSendChatMessage(string m, GameObject sender)
    {
        if (!SendsCommand("CmdSendChatMessage"))
        {
            if (NetworkClient.active) CmdSendChatMessage(m, sender);
            return;
        }
        NetworkWriter w = Begin(5, kCmdCmdSendChatMessage);
        w.Write(m);
        w.Write(sender);
        // Chat goes on channel 1, as does RpcSendChatMessage; the other messages use channel 0.
        SendCommandInternal(w, 1, "CmdSendChatMessage");
    }

    public void CallCmdSendCrewRequest(int team, int crew)
    {
        if (!SendsCommand("CmdSendCrewRequest"))
        {
            if (NetworkClient.active) CmdSendCrewRequest(team, crew);
            return;
        }
        NetworkWriter w = Begin(5, kCmdCmdSendCrewRequest);
        // Ints are cast to uint for packing: a team of -1 travels as 4294967295 and casts back to
        // -1 on the other side.
        w.WritePackedUInt32((uint)team);
        w.WritePackedUInt32((uint)crew);
        SendCommandInternal(w, 0, "CmdSendCrewRequest");
    }

    public void CallRpcSendChatMessage(string m, GameObject sender, int team)
    {
        if (!SendsRpc("RpcSendChatMessage")) return;
        NetworkWriter w = Begin(2, kRpcRpcSendChatMessage);
        w.Write(m);
        w.Write(sender);
        w.WritePackedUInt32((uint)team);
        SendRPCInternal(w, 1, "RpcSendChatMessage");
    }

    public void CallRpcSendCrewInvite(GameObject invitee)
    {
        if (!SendsRpc("RpcSendCrewInvite")) return;
        NetworkWriter w = Begin(2, kRpcRpcSendCrewInvite);
        w.Write(invitee);
        SendRPCInternal(w, 0, "RpcSendCrewInvite");
    }

    public void CallRpcSetLaunched()
    {
        if (!SendsRpc("RpcSetLaunched")) return;
        // Nothing follows the head: the message only names the method and the object.
        SendRPCInternal(Begin(2, kRpcRpcSetLaunched), 0, "RpcSetLaunched");
    }

    public void CallRpcSetCrew(int team, int crew, bool isCaptain, bool privateCrew)
    {
        if (!SendsRpc("RpcSetCrew")) return;
        NetworkWriter w = Begin(2, kRpcRpcSetCrew);
        w.WritePackedUInt32((uint)team);
        w.WritePackedUInt32((uint)crew);
        w.Write(isCaptain);
        w.Write(privateCrew);
        SendRPCInternal(w, 0, "RpcSetCrew");
    }

    static bool OnServer(string name)
    {
        if (NetworkServer.active) return true;
        Debug.LogError("Command " + name + " called on client.");
        return false;
    }

    static bool OnClient(string name)
    {
        if (NetworkClient.active) return true;
        Debug.LogError("RPC " + name + " called on server.");
        return false;
    }

    protected static void InvokeCmdCmdSetProfile(NetworkBehaviour obj, NetworkReader reader)
    {
        // Fields are read in the order CallCmdSetProfile wrote them; a mismatch would misread
        // every later field.
        if (!OnServer("CmdSetProfile")) return;
        string a = reader.ReadString();
        ulong id = reader.ReadPackedUInt64(), clan = reader.ReadPackedUInt64();
        int mode = (int)reader.ReadPackedUInt32(), difficulty = (int)reader.ReadPackedUInt32();
        int[] cosmetics = new int[reader.ReadPackedUInt32()];
        for (int i = 0; i < cosmetics.Length; i++) cosmetics[i] = (int)reader.ReadPackedUInt32();
        ((lobbyPlayerManager)obj).CmdSetProfile(a, id, clan, mode, difficulty, cosmetics);
    }

    protected static void InvokeCmdCmdSendChatMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (OnServer("CmdSendChatMessage")) ((lobbyPlayerManager)obj).CmdSendChatMessage(reader.ReadString(), reader.ReadGameObject());
    }

    protected static void InvokeCmdCmdSendCrewRequest(NetworkBehaviour obj, NetworkReader reader)
    {
        // C# evaluates arguments left to right, so the two reads happen in the order team then
        // crew, as they were written.
        if (OnServer("CmdSendCrewRequest")) ((lobbyPlayerManager)obj).CmdSendCrewRequest((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcSendChatMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (OnClient("RpcSendChatMessage")) ((lobbyPlayerManager)obj).RpcSendChatMessage(reader.ReadString(), reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcSendCrewInvite(NetworkBehaviour obj, NetworkReader reader)
    {
        if (OnClient("RpcSendCrewInvite")) ((lobbyPlayerManager)obj).RpcSendCrewInvite(reader.ReadGameObject());
    }

    protected static void InvokeRpcRpcSetLaunched(NetworkBehaviour obj, NetworkReader reader)
    {
        if (OnClient("RpcSetLaunched")) ((lobbyPlayerManager)obj).RpcSetLaunched();
    }

    protected static void InvokeRpcRpcSetCrew(NetworkBehaviour obj, NetworkReader reader)
    {
        // The two packed ints are read before the two booleans, matching CallRpcSetCrew's write
        // order.
        if (OnClient("RpcSetCrew")) ((lobbyPlayerManager)obj).RpcSetCrew((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadBoolean());
    }
    #endregion
}
