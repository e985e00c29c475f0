// Stand-in for UNet's NetworkBehaviour, its attributes and NetworkCRC (UnityEngine.Networking; not Unity's code):
// a script's network state comes from the NetworkIdentity on its object; commands and RPCs travel as bytes to the
// delegates registered under their ids, in this process.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		// Commands and RPCs share one table keyed by the id alone; the first handler stored under a key stays.
		static readonly Dictionary<int, (Type type, bool rpc, CmdDelegate call)> invokers = new Dictionary<int, (Type, bool, CmdDelegate)>();

		NetworkIdentity identity => GetComponent<NetworkIdentity>();
		public bool isServer => identity?.isServer ?? false;
		public bool isClient => identity?.isClient ?? false;
		public bool isLocalPlayer => identity?.isLocalPlayer ?? false;
		public bool hasAuthority => identity?.hasAuthority ?? false;
		public NetworkConnection connectionToClient => identity?.connectionToClient;

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
		public virtual void PreStartClient() { }
		public virtual void OnStartAuthority() { }

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => Register(invokeClass, cmdHash, false, func);
		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => Register(invokeClass, cmdHash, true, func);
		static void Register(Type type, int hash, bool rpc, CmdDelegate call)
		{
			if (!invokers.ContainsKey(hash)) invokers[hash] = (type, rpc, call);
		}

		// The message goes to the server: the host's own connection, or the outbox of a client's connection to it.
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			var conn = NetworkServer.active ? NetworkServer.localConnection : NetworkClient.connection;
			if (conn == null || !NetworkClient.active) { Debug.LogError("Command " + cmdName + " sent with no connection to a server"); return; }
			conn.Send(Finish(writer), channelId);
		}
		// The message goes to every ready observer: the host's local client runs it here, the others keep it.
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			var id = identity;
			if (id == null || !id.isServer) { Debug.LogWarning("ClientRpc " + rpcName + " called on un-spawned object: " + name); return; }
			byte[] bytes = Finish(writer);
			foreach (var conn in id.observerList.ToArray())
				if (conn.isReady) conn.Send(bytes, channelId);
		}
		// Fills the leading size slot with the length after the 4-byte header.
		static byte[] Finish(NetworkWriter writer)
		{
			byte[] bytes = writer.ToArray();
			BinaryPrimitives.WriteUInt16LittleEndian(bytes, (ushort)(bytes.Length - 4));
			return bytes;
		}

		internal static void Invoke(NetworkIdentity target, int hash, bool rpc, NetworkReader reader)
		{
			string kind = rpc ? "ClientRpc" : "Command";
			if (!invokers.TryGetValue(hash, out var inv) || inv.rpc != rpc) { Debug.LogError("Found no receiver for incoming " + kind + " [" + hash + "] on " + target.name); return; }
			if (target.GetComponent(inv.type) is NetworkBehaviour b) inv.call(b, reader);
			else Debug.LogWarning(kind + " [" + hash + "] for " + inv.type.Name + ", which " + target.name + " does not have");
		}
	}

	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }

	public static class NetworkCRC
	{
		/// <summary>The behaviour names registered for the script check, with their channel.</summary>
		public static Dictionary<string, int> scripts { get; } = new Dictionary<string, int>();
		public static void RegisterBehaviour(string name, int channel) => scripts[name] = channel;
	}
}

// A type of the namespace, so that `using UnityEngine.Networking.NetworkSystem;` resolves against the library.
namespace UnityEngine.Networking.NetworkSystem
{
	internal static class MsgType
	{
		internal const short Rpc = 2, Command = 5;
	}
}
