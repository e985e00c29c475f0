// Stand-in for Steamworks.NET's ids, enums and callback structs (not the real Steamworks.NET): plain values,
// only the members the game uses.
namespace Steamworks
{
	public struct CSteamID
	{
		public static readonly CSteamID Nil = new CSteamID();
		public ulong m_SteamID;

		public CSteamID(ulong id) { m_SteamID = id; }
		public static explicit operator ulong(CSteamID id) => id.m_SteamID;
		public static explicit operator CSteamID(ulong id) => new CSteamID(id);
		public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
		public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
		public override bool Equals(object other) => other is CSteamID id && id == this;
		public override int GetHashCode() => m_SteamID.GetHashCode();
		public override string ToString() => m_SteamID.ToString();
	}

	public struct AppId_t
	{
		public uint m_AppId;
		public static explicit operator AppId_t(uint id) => new AppId_t { m_AppId = id };
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
	}

	public enum EChatEntryType { k_EChatEntryTypeInvalid = 0, k_EChatEntryTypeChatMsg = 1 }
	public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2, k_ELobbyTypeInvisible = 3 }
	public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_None = 0 }
	public enum EP2PSend { k_EP2PSendReliable = 2 }
	/// <summary>
	/// Only the success code exists here, so nothing in these stubs can report a failure, whereas
	/// Steamworks.NET's EResult has many failure values.
	/// </summary>
	public enum EResult { k_EResultOK = 1 }

	public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; public CSteamID m_steamIDFriend; }
	public struct GameServerChangeRequested_t { public string m_rgchServer; }
	public struct LobbyChatMsg_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUser; public byte m_eChatEntryType; public uint m_iChatID; }
	public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
	public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDMember; }
	public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
	public struct LobbyGameCreated_t { public ulong m_ulSteamIDLobby; }
	public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }

	// A server of the game server list (ServerBrowser keeps one per server).
	public class gameserveritem_t { public int m_nPlayers; public int m_nPing; }
}
