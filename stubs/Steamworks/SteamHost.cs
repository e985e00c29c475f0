// Host side of the Steam stand-in (not part of Steamworks.NET): the in-memory state behind SteamFriends,
// SteamMatchmaking, SteamNetworking and SteamUserStats, and the calls a host uses to play the other users.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamHost
	{
		public class Lobby
		{
			public CSteamID id, owner;
			public ELobbyType type;
			public int maxMembers;
			public bool joinable = true;
			public readonly List<CSteamID> members = new List<CSteamID>();
			public readonly Dictionary<string, string> data = new Dictionary<string, string>();
			public readonly List<(CSteamID sender, byte[] body)> chat = new List<(CSteamID, byte[])>();
			public bool hasGameServer;
			public uint serverIP;
			public ushort serverPort;
			public CSteamID serverID;
		}

		public static readonly CSteamID localUser = new CSteamID(76561198000000001);
		public static string personaName = "Player";
		public static bool steamRunning = true; // false: SteamAPI.Init fails, as without a Steam client
		public static readonly Dictionary<CSteamID, string> friends = new Dictionary<CSteamID, string>();
		public static readonly Dictionary<CSteamID, Lobby> lobbies = new Dictionary<CSteamID, Lobby>();
		public static readonly List<(CSteamID remote, byte[] data, EP2PSend type)> p2pSent = new List<(CSteamID, byte[], EP2PSend)>();
		public static readonly List<uint> storePagesOpened = new List<uint>();

		internal static bool initialized;
		internal static readonly List<Action> pending = new List<Action>();
		internal static readonly List<object> handlers = new List<object>();
		internal static List<CSteamID> lobbyList = new List<CSteamID>();
		internal static readonly Dictionary<string, object> stats = new Dictionary<string, object>();
		internal static readonly Dictionary<string, object> storedStats = new Dictionary<string, object>();
		internal static readonly Dictionary<string, object> globalStats = new Dictionary<string, object>();
		internal static bool globalStatsReceived;
		static ulong nextCall, nextLobby;

		public static void AddFriend(CSteamID id, string name) => friends[id] = name;

		// A lobby made by someone else (or by the game, with localUser as owner); the owner is its first member.
		public static CSteamID AddLobby(CSteamID owner, ELobbyType type, int maxMembers)
		{
			var lobby = new Lobby { id = new CSteamID(0x0186000000000000UL | ++nextLobby), owner = owner, type = type, maxMembers = maxMembers };
			lobby.members.Add(owner);
			lobbies[lobby.id] = lobby;
			return lobby.id;
		}

		public static void AddLobbyMember(CSteamID lobby, CSteamID user) => lobbies[lobby].members.Add(user);

		// A friend asks the local user to join their lobby (Steam's "Join game" in the friends list).
		public static void RequestJoin(CSteamID friend, CSteamID lobby) =>
			Post(new GameLobbyJoinRequested_t { m_steamIDFriend = friend, m_steamIDLobby = lobby });

		// Steam asks the game to connect to a server ("ip:port"), e.g. from the server browser or a friend's invite.
		public static void RequestGameServerChange(string server) =>
			Post(new GameServerChangeRequested_t { m_rgchServer = server });

		// Another member sends a chat message to a lobby.
		public static void ReceiveLobbyChat(CSteamID lobby, CSteamID sender, byte[] body) => AddChat(lobbies[lobby], sender, body);

		public static void Reset()
		{
			personaName = "Player";
			steamRunning = true;
			initialized = globalStatsReceived = false;
			nextCall = nextLobby = 0;
			foreach (var list in new System.Collections.IList[] { p2pSent, storePagesOpened, pending, handlers, lobbyList }) list.Clear();
			foreach (var dict in new System.Collections.IDictionary[] { friends, lobbies, stats, storedStats, globalStats }) dict.Clear();
			SteamManager.s_instance = null;
		}

		internal static SteamAPICall_t NewCall() => new SteamAPICall_t { m_SteamAPICall = ++nextCall };

		internal static Lobby Find(CSteamID id) => lobbies.TryGetValue(id, out var lobby) ? lobby : null;

		internal static bool Owns(CSteamID id) => Find(id) is Lobby lobby && lobby.owner == localUser;

		// Queues a result for delivery by RunCallbacks: to the CallResult waiting for that call, and to the Callbacks of its type.
		internal static void Post<T>(T data, SteamAPICall_t call = default) where T : struct => pending.Add(() =>
		{
			foreach (var handler in handlers.ToArray())
			{
				if (handler is CallResult<T> result && result.Waits(call)) result.Deliver(data);
				else if (handler is Callback<T> callback && handlers.Contains(callback)) callback.Deliver(data);
			}
		});

		// Posts to the local user only when they are in the lobby.
		internal static void PostToMembers<T>(Lobby lobby, T data) where T : struct
		{
			if (lobby.members.Contains(localUser)) Post(data);
		}

		internal static void AddChat(Lobby lobby, CSteamID sender, byte[] body)
		{
			lobby.chat.Add((sender, body));
			PostToMembers(lobby, new LobbyChatMsg_t { m_ulSteamIDLobby = (ulong)lobby.id, m_ulSteamIDUser = (ulong)sender,
				m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg, m_iChatID = (uint)lobby.chat.Count - 1 });
		}
	}
}
