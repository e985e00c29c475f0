// Stand-in for UNet's NetworkIdentity and NetworkInstanceId (UnityEngine.Networking; not Unity's code): an object's
// netId, whether this process holds it as server and/or client, who owns it and which connections observe it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
	public class NetworkIdentity : MonoBehaviour
	{
		public bool localPlayerAuthority;
		[NonSerialized] internal NetworkInstanceId id;
		[NonSerialized] internal bool onServer, onClient, localPlayer, clientAuthority;
		[NonSerialized] internal List<NetworkConnection> observerList;

		public NetworkInstanceId netId => id;
		public bool isServer => onServer && NetworkServer.active;
		public bool isClient => onClient && NetworkClient.active;
		public bool isLocalPlayer => localPlayer && isClient;
		// On the server the owner's client has authority (the host's when it is the local one), else the server
		// unless the object waits for a player's authority; a client's copy has what the server gave it.
		public bool hasAuthority => isServer ? (clientAuthorityOwner ?? connectionToClient)?.local ?? !localPlayerAuthority : isClient && clientAuthority;
		/// <summary>The connection whose player this object is.</summary>
		[field: NonSerialized] public NetworkConnection connectionToClient { get; internal set; }
		[field: NonSerialized] public NetworkConnection clientAuthorityOwner { get; private set; }
		public ReadOnlyCollection<NetworkConnection> observers => observerList?.AsReadOnly();

		public void AddObserver(NetworkConnection conn)
		{
			if (observerList != null && !observerList.Contains(conn)) observerList.Add(conn);
		}
		public void RemoveObserver(NetworkConnection conn) => observerList?.Remove(conn);

		public bool AssignClientAuthority(NetworkConnection conn)
		{
			if (!isServer || conn == null || clientAuthorityOwner != null && clientAuthorityOwner != conn)
			{
				Debug.LogError("AssignClientAuthority for " + name + " failed: " + (isServer ? "it has another owner" : "it is not spawned on the server"));
				return false;
			}
			bool had = hasAuthority;
			clientAuthorityOwner = conn;
			if (!had) StartAuthority();
			return true;
		}
		public bool RemoveClientAuthority(NetworkConnection conn)
		{
			if (conn == null || clientAuthorityOwner != conn) { Debug.LogError("RemoveClientAuthority for " + name + ": the connection is not its owner"); return false; }
			clientAuthorityOwner = null;
			return true;
		}

		internal void StartClient()
		{
			foreach (var b in GetComponents<NetworkBehaviour>()) b.PreStartClient();
			StartAuthority();
		}
		internal void StartAuthority()
		{
			if (hasAuthority && isClient) foreach (var b in GetComponents<NetworkBehaviour>()) b.OnStartAuthority();
		}

		void OnDestroy()
		{
			if (NetworkServer.objects.TryGetValue(id, out var s) && ReferenceEquals(s, this)) NetworkServer.objects.Remove(id);
			if (ClientScene.objects.TryGetValue(id, out var c) && ReferenceEquals(c, this)) ClientScene.objects.Remove(id);
			connectionToClient?.playerControllers.RemoveAll(p => ReferenceEquals(p.gameObject, gameObject));
		}
	}

	[Serializable]
	public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
		readonly uint value;
		public NetworkInstanceId(uint value) { this.value = value; }
		public uint Value => value;
		public bool Equals(NetworkInstanceId other) => value == other.value;
		public override bool Equals(object obj) => obj is NetworkInstanceId other && value == other.value;
		public override int GetHashCode() => (int)value;
		public override string ToString() => value.ToString();
		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.value == b.value;
		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.value != b.value;
	}
}
