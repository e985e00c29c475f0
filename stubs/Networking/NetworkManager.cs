// Stand-in for UNet's NetworkManager, NetworkLobbyManager, NetworkLobbyPlayer and NetworkMigrationManager
// (UnityEngine.Networking; not Unity's code): the manager reads the state of NetworkServer and NetworkClient, the
// lobby's slots are its connections' lobby players, each of them gets a game player in the play scene, a stopped
// client or host loads the offline scene (when one is set), and a client that lost its host can become the new host.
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
			// The manager stays through scene changes, so a scene loaded again does not make a second one.
			else if (singleton != this && singleton.gameObject != gameObject) { Destroy(gameObject); return; }
			DontDestroyOnLoad(gameObject);
		}
		public string offlineScene = "";
		public void StopClient() { (NetworkServer.active ? NetworkServer.localConnection : NetworkClient.connection)?.Disconnect(); Offline(); }
		void Offline() { if (offlineScene != "") SceneManagement.SceneManager.LoadScene(offlineScene); }

		// Starting opens no socket: a host is server and client here, a client's far end is its connection's outbox.
		public string networkAddress = "localhost";
		// The host's own client asks for its player at once.
		public void StartHost() => OnServerAddPlayer(NetworkServer.StartHost(), 0);
		public void StartClient() => NetworkClient.StartClient();
		public void StopHost() { NetworkServer.Reset(); Offline(); }
		// The scene loads at the end of the frame; the server spawns its networked objects, then OnServerSceneChanged.
		public void ServerChangeScene(string newSceneName)
		{
			void Loaded(SceneManagement.Scene s, SceneManagement.LoadSceneMode m)
			{
				SceneManagement.SceneManager.sceneLoaded -= Loaded;
				if (!NetworkServer.active || !this) return;
				foreach (var id in FindObjectsOfType<NetworkIdentity>()) if (!id.isServer) NetworkServer.Spawn(id.gameObject);
				OnServerSceneChanged(s.name);
			}
			if (Engine.SceneIndex(newSceneName) >= 0) SceneManagement.SceneManager.sceneLoaded += Loaded;
			SceneManagement.SceneManager.LoadScene(newSceneName);
		}
		/// <summary>A client asks for its player; the host calls it for a connection it added.</summary>
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
		public virtual void OnServerSceneChanged(string sceneName) { }
	}

	// Players join the lobby as lobby players; in the play scene each slot's connection also gets a game player,
	// which OnLobbyServerSceneLoadedForPlayer sees before it is added (false: it is not).
	public class NetworkLobbyManager : NetworkManager
	{
		public NetworkLobbyPlayer lobbyPlayerPrefab;
		public GameObject gamePlayerPrefab;
		public string playScene = "";

		public NetworkLobbyPlayer[] lobbySlots => NetworkServer.connections.SelectMany(c => c.playerControllers)
			.Select(p => p.gameObject ? p.gameObject.GetComponent<NetworkLobbyPlayer>() : null).Where(s => s != null).ToArray();

		public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			NetworkServer.AddPlayerForConnection(conn, Instantiate(lobbyPlayerPrefab.gameObject));
		}
		public override void OnServerSceneChanged(string sceneName)
		{
			if (sceneName != playScene) return;
			foreach (var slot in lobbySlots)
			{
				var conn = slot.connectionToClient;
				var game = Instantiate(gamePlayerPrefab);
				if (!OnLobbyServerSceneLoadedForPlayer(slot.gameObject, game)) { Destroy(game); continue; }
				NetworkServer.ReplacePlayerForConnection(conn, game, 0);
			}
		}
		public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) => true;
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
