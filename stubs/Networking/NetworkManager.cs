// Stand-in for UNet's NetworkManager, NetworkLobbyManager, NetworkLobbyPlayer and NetworkMigrationManager
// (UnityEngine.Networking; not Unity's code): the manager reads the state of NetworkServer and NetworkClient, the
// lobby's slots are its connections' lobby players, and a client that lost its host can become the new host.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public List<GameObject> spawnPrefabs = new List<GameObject>();
		public bool isNetworkActive => NetworkServer.active || NetworkClient.active;

		void Awake()
		{
			if (singleton == null) singleton = this;
		}
		public void StopClient() => (NetworkServer.active ? NetworkServer.localConnection : NetworkClient.connection)?.Disconnect();
	}

	public class NetworkLobbyManager : NetworkManager
	{
		public NetworkLobbyPlayer[] lobbySlots => NetworkServer.connections.SelectMany(c => c.playerControllers)
			.Select(p => p.gameObject ? p.gameObject.GetComponent<NetworkLobbyPlayer>() : null).Where(s => s != null).ToArray();
	}

	public class NetworkLobbyPlayer : NetworkBehaviour { }

	public class NetworkMigrationManager : MonoBehaviour
	{
		public enum SceneChangeOption { StayInOnlineScene, SwitchToOfflineScene }

		protected virtual void OnClientDisconnectedFromHost(NetworkConnection conn, out SceneChangeOption sceneChange) => sceneChange = SceneChangeOption.StayInOnlineScene;

		// What the client calls when its connection to the host is lost.
		public bool LostHostOnClient(NetworkConnection conn)
		{
			OnClientDisconnectedFromHost(conn, out var sceneChange);
			return sceneChange == SceneChangeOption.StayInOnlineScene;
		}

		// The client's copies become the server's objects with the same netIds, its local player the host's player.
		// No port is opened.
		public bool BecomeNewHost(int port)
		{
			if (NetworkServer.active || !NetworkClient.active) return false;
			NetworkClient.connection = null;
			var local = NetworkServer.StartHost();
			foreach (var id in ClientScene.objects.Values.ToArray())
			{
				NetworkServer.Register(id, id.netId);
				if (id.localPlayer) NetworkServer.AddPlayerForConnection(local, id.gameObject);
			}
			return true;
		}
	}
}
