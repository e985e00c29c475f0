// Stand-in for Steamworks.NET's SteamMatchmaking (not the real Steamworks.NET): lobbies, their data, game server
// and chat kept in memory (SteamHost.lobbies); results arrive through SteamAPI.RunCallbacks.
using System;
using System.Linq;

namespace Steamworks
{
	public static class SteamMatchmaking
	{
		public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
		{
			SteamAPICall_t call = SteamHost.NewCall();
			// The lobby is made at once, and the result is always k_EResultOK. Steam answers over
			// the network and can report a failure code in LobbyCreated_t.
			CSteamID lobby = SteamHost.AddLobby(SteamHost.localUser, eLobbyType, cMaxMembers);
			SteamHost.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = (ulong)lobby }, call);
			SteamHost.Post(new LobbyEnter_t { m_ulSteamIDLobby = (ulong)lobby });
			return call;
		}

		// Answers with the lobbies a search finds: public and invisible ones that are joinable.
		public static SteamAPICall_t RequestLobbyList()
		{
			SteamAPICall_t call = SteamHost.NewCall();
			SteamHost.lobbyList = SteamHost.lobbies.Values.Where(l => l.joinable
				&& (l.type == ELobbyType.k_ELobbyTypePublic || l.type == ELobbyType.k_ELobbyTypeInvisible)).Select(l => l.id).ToList();
			SteamHost.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)SteamHost.lobbyList.Count }, call);
			return call;
		}

		public static CSteamID GetLobbyByIndex(int iLobby) =>
			iLobby >= 0 && iLobby < SteamHost.lobbyList.Count ? SteamHost.lobbyList[iLobby] : CSteamID.Nil;

		// Entering a full, closed or unknown lobby fails, but LobbyEnter_t still arrives.
		public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
		{
			SteamAPICall_t call = SteamHost.NewCall();
			SteamHost.Lobby lobby = SteamHost.Find(steamIDLobby);
			if (lobby != null && lobby.joinable && lobby.members.Count < lobby.maxMembers && !lobby.members.Contains(SteamHost.localUser))
				lobby.members.Add(SteamHost.localUser);
			// The posted LobbyEnter_t carries no response code. Steamworks.NET's LobbyEnter_t has
			// m_EChatRoomEnterResponse, which tells a failed entry apart; here only the member
			// list shows one.
			SteamHost.Post(new LobbyEnter_t { m_ulSteamIDLobby = (ulong)steamIDLobby }, call);
			return call;
		}

		public static void LeaveLobby(CSteamID steamIDLobby)
		{
			SteamHost.Lobby lobby = SteamHost.Find(steamIDLobby);
			// No member-change callback is posted to the other members, whereas Steam sends
			// LobbyChatUpdate_t to the remaining members when someone leaves.
			if (lobby == null || !lobby.members.Remove(SteamHost.localUser)) return;
			if (lobby.members.Count == 0) SteamHost.lobbies.Remove(steamIDLobby);
			else if (lobby.owner == SteamHost.localUser) lobby.owner = lobby.members[0];
		}

		public static int GetNumLobbyMembers(CSteamID steamIDLobby) => SteamHost.Find(steamIDLobby)?.members.Count ?? 0;

		public static bool RequestLobbyData(CSteamID steamIDLobby)
		{
			if (SteamHost.Find(steamIDLobby) == null) return false;
			SteamHost.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = (ulong)steamIDLobby, m_ulSteamIDMember = (ulong)steamIDLobby });
			return true;
		}

		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) =>
			SteamHost.Find(steamIDLobby) is SteamHost.Lobby lobby && lobby.data.TryGetValue(pchKey, out string value) ? value : "";

		public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			if (!SteamHost.Owns(steamIDLobby)) return false;
			SteamHost.Lobby lobby = SteamHost.Find(steamIDLobby);
			lobby.data[pchKey] = pchValue;
			SteamHost.PostToMembers(lobby, new LobbyDataUpdate_t { m_ulSteamIDLobby = (ulong)steamIDLobby, m_ulSteamIDMember = (ulong)steamIDLobby });
			return true;
		}

		public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
		{
			if (!SteamHost.Owns(steamIDLobby)) return false;
			SteamHost.Find(steamIDLobby).joinable = bLobbyJoinable;
			return true;
		}

		public static void SetLobbyGameServer(CSteamID steamIDLobby, uint unGameServerIP, ushort unGameServerPort, CSteamID steamIDGameServer)
		{
			if (!SteamHost.Owns(steamIDLobby)) return;
			SteamHost.Lobby lobby = SteamHost.Find(steamIDLobby);
			lobby.hasGameServer = true;
			lobby.serverIP = unGameServerIP;
			lobby.serverPort = unGameServerPort;
			lobby.serverID = steamIDGameServer;
			SteamHost.PostToMembers(lobby, new LobbyGameCreated_t { m_ulSteamIDLobby = (ulong)steamIDLobby });
		}

		public static bool GetLobbyGameServer(CSteamID steamIDLobby, out uint punGameServerIP, out ushort punGameServerPort, out CSteamID psteamIDGameServer)
		{
			SteamHost.Lobby lobby = SteamHost.Find(steamIDLobby);
			bool set = lobby != null && lobby.hasGameServer;
			punGameServerIP = set ? lobby.serverIP : 0;
			punGameServerPort = set ? lobby.serverPort : (ushort)0;
			psteamIDGameServer = set ? lobby.serverID : CSteamID.Nil;
			return set;
		}

		// The local user's message goes to every member, the sender included.
		public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
		{
			SteamHost.Lobby lobby = SteamHost.Find(steamIDLobby);
			if (lobby == null || !lobby.members.Contains(SteamHost.localUser)) return false;
			SteamHost.AddChat(lobby, SteamHost.localUser, pvMsgBody.Take(cubMsgBody).ToArray());
			return true;
		}

		// Copies the message into pvData (at most cubData bytes) and returns the bytes copied.
		public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID pSteamIDUser, byte[] pvData, int cubData, out EChatEntryType peChatEntryType)
		{
			SteamHost.Lobby lobby = SteamHost.Find(steamIDLobby);
			pSteamIDUser = CSteamID.Nil;
			peChatEntryType = EChatEntryType.k_EChatEntryTypeInvalid;
			if (lobby == null || iChatID < 0 || iChatID >= lobby.chat.Count) return 0;
			(CSteamID sender, byte[] body) = lobby.chat[iChatID];
			pSteamIDUser = sender;
			peChatEntryType = EChatEntryType.k_EChatEntryTypeChatMsg;
			int length = Math.Min(cubData, body.Length);
			Array.Copy(body, pvData, length);
			return length;
		}
	}
}
