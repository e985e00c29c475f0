// Stand-in for UNet's NetworkServer, NetworkClient, ClientScene and NetworkConnection (UnityEngine.Networking; not
// Unity's code). One process is the host (server and local client at once), a dedicated server, or a client of a
// server elsewhere. Connections are objects, not sockets: what is sent to the host's own client runs here, what is
// sent to a far end that is not in this process is kept in that connection's outbox, and Receive hands a message in.
using System.Buffers.Binary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
		static uint lastNetId;
		internal static NetworkConnection localConnection;

		public static bool active { get; private set; }
		public static ReadOnlyCollection<NetworkConnection> connections => connectionList.AsReadOnly();
		/// <summary>The spawned objects by netId.</summary>
		public static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

		// ---- host calls (not Unity's API) ----
		/// <summary>Server and local client in this process; returns the local client's connection.</summary>
		public static NetworkConnection StartHost()
		{
			active = NetworkClient.active = true;
			return localConnection = AddConnection(true);
		}
		/// <summary>A dedicated server: no local client.</summary>
		public static void StartServer() => active = true;
		/// <summary>A ready connection to a player whose client is elsewhere; it observes every spawned object.</summary>
		public static NetworkConnection AddRemoteConnection() => AddConnection(false);
		static NetworkConnection AddConnection(bool local)
		{
			var conn = new NetworkConnection(local) { isReady = true };
			connectionList.Add(conn);
			foreach (var id in objects.Values) id.AddObserver(conn);
			return conn;
		}
		/// <summary>Makes the object the connection's player (spawning it if it is not yet): it belongs to that
		/// connection, and is the local player when the connection is the host's own.</summary>
		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player)
		{
			var id = player.GetComponent<NetworkIdentity>();
			if (id == null) { Debug.LogError("AddPlayer: " + player + " has no NetworkIdentity"); return false; }
			bool had = id.hasAuthority;
			conn.playerControllers.Add(new PlayerController { gameObject = player });
			id.connectionToClient = conn;
			id.localPlayer = conn.local;
			if (!id.isServer) Spawn(player);
			else if (!had) id.StartAuthority();
			return true;
		}
		/// <summary>The player takes the connection's player slot playerControllerId; unlike UNet's, the one it replaces
		/// (the lobby player) stays the connection's, after the others.</summary>
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			if (!AddPlayerForConnection(conn, player)) return false;
			conn.playerControllers.Insert(playerControllerId, conn.playerControllers[^1]);
			conn.playerControllers.RemoveAt(conn.playerControllers.Count - 1);
			return true;
		}
		public static void Reset()
		{
			active = NetworkClient.active = false;
			NetworkClient.connection = localConnection = null;
			connectionList.Clear(); objects.Clear(); ClientScene.objects.Clear();
			lastNetId = 0;
			NetworkConnection.localRpcs.Clear();
		}

		// ---- Unity's calls ----
		public static void Spawn(GameObject obj)
		{
			var id = obj.GetComponent<NetworkIdentity>();
			if (!active || id == null) { Debug.LogError("SpawnObject for " + obj + ": " + (active ? "it has no NetworkIdentity" : "NetworkServer is not active")); return; }
			if (id.isServer) return;
			Register(id, new NetworkInstanceId(lastNetId + 1));
			if (!NetworkClient.active) return;
			id.onClient = true;
			ClientScene.objects[id.netId] = id;
			id.StartClient();
		}
		public static GameObject FindLocalObject(NetworkInstanceId netId) => objects.TryGetValue(netId, out var id) && id ? id.gameObject : null;

		internal static void Register(NetworkIdentity id, NetworkInstanceId netId)
		{
			id.id = netId;
			id.onServer = true;
			id.observerList = connectionList.Where(c => c.isReady).ToList();
			objects[netId] = id;
			lastNetId = Math.Max(lastNetId, netId.Value);
		}
		// A connection that leaves: it observes and owns nothing any more, and its players are destroyed.
		internal static void Remove(NetworkConnection conn)
		{
			if (!connectionList.Remove(conn)) return;
			if (conn == localConnection) localConnection = null;
			foreach (var id in objects.Values.ToArray())
			{
				id.RemoveObserver(conn);
				if (id.clientAuthorityOwner == conn) id.RemoveClientAuthority(conn);
			}
			foreach (var p in conn.playerControllers.ToArray()) Object.Destroy(p.gameObject);
		}
	}

	public class NetworkClient
	{
		public static bool active { get; internal set; }
		internal static NetworkConnection connection;

		/// <summary>Host call (not Unity's API): this process is a client of a server elsewhere. Its commands go to the
		/// returned connection's outbox; Receive on that connection hands in what the server sends.</summary>
		public static NetworkConnection StartClient()
		{
			active = true;
			return connection = new NetworkConnection(false) { isReady = true };
		}
		/// <summary>Host call (not Unity's API), on a client: its host goes away. As UNet's client does, it tells the
		/// network manager's migration manager, and stops (to the offline scene) unless that one keeps it in the online scene.</summary>
		public static void LoseHost()
		{
			if (connection == null) return;
			var migration = NetworkManager.singleton ? NetworkManager.singleton.GetComponent<NetworkMigrationManager>() : null;
			if (!migration || !migration.LostHostOnClient(connection)) { if (NetworkManager.singleton) NetworkManager.singleton.StopClient(); else Stop(); }
		}
		internal static void Stop()
		{
			active = false;
			connection = null;
			ClientScene.objects.Clear();
		}
	}

	public static class ClientScene
	{
		/// <summary>The local client's objects by netId; on a host, the server's own objects.</summary>
		public static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

		/// <summary>Host call (not Unity's API), on a client: the object is this client's copy of the server's object netId.</summary>
		public static void Spawn(GameObject obj, uint netId, bool isLocalPlayer = false, bool hasAuthority = false)
		{
			var id = obj.GetComponent<NetworkIdentity>();
			id.id = new NetworkInstanceId(netId);
			id.onClient = true;
			id.localPlayer = isLocalPlayer;
			id.clientAuthority = hasAuthority;
			objects[id.id] = id;
			id.StartClient();
		}
	}

	public class NetworkConnection
	{
		internal readonly bool local;
		public bool isReady;
		public readonly List<PlayerController> playerControllers = new List<PlayerController>();
		/// <summary>Not Unity's API: the messages sent to this connection's far end, which is not in this process.</summary>
		public readonly List<(int channel, byte[] bytes)> outbox = new List<(int, byte[])>();

		internal NetworkConnection(bool local) { this.local = local; }

		public void Disconnect()
		{
			isReady = false;
			if (local || this == NetworkClient.connection) NetworkClient.Stop();
			NetworkServer.Remove(this);
		}

		// The host's own client gets RPCs with its next network update, at the start of the next frame, as UNet's
		// local client queues them; commands to the host's own server run at once.
		internal static readonly List<byte[]> localRpcs = new List<byte[]>();
		internal void Send(byte[] bytes, int channelId)
		{
			if (!local) outbox.Add((channelId, bytes));
			else if (BinaryPrimitives.ReadInt16LittleEndian(bytes.AsSpan(2)) == MsgType.Rpc) localRpcs.Add(bytes);
			else Receive(bytes);
		}
		internal static void DeliverLocal()
		{
			var due = localRpcs.ToArray();
			localRpcs.Clear();
			foreach (var bytes in due) if (NetworkServer.localConnection != null) NetworkServer.localConnection.Receive(bytes);
		}
		/// <summary>Host call (not Unity's API): a message arrives on this connection: a command from its client (on
		/// the server, run only when this connection owns the object) or an RPC from the server (on a client).</summary>
		public void Receive(byte[] bytes)
		{
			var reader = new NetworkReader(bytes);
			reader.ReadInt16();
			short type = reader.ReadInt16();
			int hash = (int)reader.ReadPackedUInt32();
			var netId = reader.ReadNetworkId();
			NetworkIdentity target;
			if (type == MsgType.Command)
			{
				if (!NetworkServer.active || !NetworkServer.objects.TryGetValue(netId, out target)) { Debug.LogWarning("Instance not found when handling Command message [netId=" + netId + "]"); return; }
				if ((target.clientAuthorityOwner ?? target.connectionToClient) != this) { Debug.LogWarning("Command for object without authority [netId=" + netId + "]"); return; }
			}
			else if (type == MsgType.Rpc)
			{
				if (!NetworkClient.active || !ClientScene.objects.TryGetValue(netId, out target)) { Debug.LogWarning("Did not find target for RPC message for " + netId); return; }
			}
			else { Debug.LogError("Unknown message type " + type); return; }
			NetworkBehaviour.Invoke(target, hash, type == MsgType.Rpc, reader);
		}
	}

	public class PlayerController
	{
		public GameObject gameObject;
	}

	public class NetworkMessage { }
}
