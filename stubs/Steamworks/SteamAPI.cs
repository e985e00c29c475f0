// Stand-in for Steamworks.NET's SteamAPI, Callback<T> and CallResult<T> (not the real Steamworks.NET): results
// and callbacks are queued when the action happens and delivered by SteamAPI.RunCallbacks, as Steam does.
using System;

namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init() => SteamHost.initialized = SteamHost.steamRunning;

		public static void Shutdown()
		{
			SteamHost.initialized = false;
			SteamHost.pending.Clear();
		}

		// Delivers what was queued before this call; what the handlers queue waits for the next call.
		public static void RunCallbacks()
		{
			for (int n = SteamHost.pending.Count; n > 0 && SteamHost.initialized && SteamHost.pending.Count > 0; n--)
			{
				Action deliver = SteamHost.pending[0];
				SteamHost.pending.RemoveAt(0);
				deliver();
			}
		}
	}

	public class Callback<T> where T : struct
	{
		Action<T> func;

		public static Callback<T> Create(Action<T> func)
		{
			var callback = new Callback<T> { func = func };
			SteamHost.handlers.Add(callback);
			return callback;
		}

		public void Unregister() => SteamHost.handlers.Remove(this);

		internal void Deliver(T data) => func(data);
	}

	public class CallResult<T> where T : struct
	{
		Action<T, bool> func;
		ulong call;

		public void Set(SteamAPICall_t hAPICall, Action<T, bool> func)
		{
			this.func = func;
			call = hAPICall.m_SteamAPICall;
			if (!SteamHost.handlers.Contains(this)) SteamHost.handlers.Add(this);
		}

		internal bool Waits(SteamAPICall_t hAPICall) => call != 0 && call == hAPICall.m_SteamAPICall;

		internal void Deliver(T data)
		{
			call = 0;
			SteamHost.handlers.Remove(this);
			func(data, false);
		}
	}
}
