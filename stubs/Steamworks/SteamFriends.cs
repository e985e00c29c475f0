// Stand-in for Steamworks.NET's SteamFriends, SteamUser, SteamNetworking and SteamUserStats (not the real Steamworks.NET):
// names, sent packets, opened store pages and stats kept in memory (SteamHost).
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID() => SteamHost.localUser;
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() => SteamHost.personaName;

		public static string GetFriendPersonaName(CSteamID steamIDFriend) =>
			steamIDFriend == SteamHost.localUser ? SteamHost.personaName
			: SteamHost.friends.TryGetValue(steamIDFriend, out string name) ? name : "[unknown]";

		public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) => SteamHost.storePagesOpened.Add(nAppID.m_AppId);
	}

	public static class SteamNetworking
	{
		public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
		{
			byte[] data = new byte[cubData];
			Array.Copy(pubData, data, cubData);
			SteamHost.p2pSent.Add((steamIDRemote, data, eP2PSendType));
			return true;
		}
	}

	// A stat is an int or a float as first set; reading it as the other type fails, as in Steam. StoreStats adds
	// what changed since the last store to the global totals (long or double), which RequestGlobalStats makes readable.
	public static class SteamUserStats
	{
		public static bool GetStat(string pchName, out int pData) => Read(SteamHost.stats, pchName, out pData);
		public static bool GetStat(string pchName, out float pData) => Read(SteamHost.stats, pchName, out pData);
		public static bool SetStat(string pchName, int nData) => Write(pchName, nData);
		public static bool SetStat(string pchName, float fData) => Write(pchName, fData);

		public static bool StoreStats()
		{
			foreach (var stat in SteamHost.stats)
			{
				SteamHost.storedStats.TryGetValue(stat.Key, out object old);
				SteamHost.globalStats.TryGetValue(stat.Key, out object total);
				SteamHost.globalStats[stat.Key] = stat.Value is int i ? (object)((long)(total ?? 0L) + i - (int)(old ?? 0))
					: (double)(total ?? 0d) + (float)stat.Value - (float)(old ?? 0f);
				SteamHost.storedStats[stat.Key] = stat.Value;
			}
			return true;
		}

		public static SteamAPICall_t RequestGlobalStats(int nHistoryDays)
		{
			SteamAPICall_t call = SteamHost.NewCall();
			SteamHost.pending.Add(() => SteamHost.globalStatsReceived = true);
			return call;
		}

		public static bool GetGlobalStat(string pchStatName, out long pData) => Read(SteamHost.globalStats, pchStatName, out pData);
		public static bool GetGlobalStat(string pchStatName, out double pData) => Read(SteamHost.globalStats, pchStatName, out pData);

		static bool Read<T>(Dictionary<string, object> stats, string name, out T value)
		{
			bool found = (stats != SteamHost.globalStats || SteamHost.globalStatsReceived) && stats.TryGetValue(name, out object v) && v is T;
			value = found ? (T)stats[name] : default;
			return found;
		}

		static bool Write(string name, object value)
		{
			if (SteamHost.stats.TryGetValue(name, out object old) && old.GetType() != value.GetType()) return false;
			SteamHost.stats[name] = value;
			return true;
		}
	}
}
