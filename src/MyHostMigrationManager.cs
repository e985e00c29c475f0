using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class MyHostMigrationManager : NetworkMigrationManager {

    /// <summary>
    /// Stays in the online scene and tries to become the new host on port 7777, logging the result.
    /// </summary>
    protected override void OnClientDisconnectedFromHost(NetworkConnection conn, out SceneChangeOption sceneChange) {
        sceneChange = SceneChangeOption.StayInOnlineScene;
        // A client that was kicked or turned rehosting off ("/nohost") leaves instead.
        if (NetworkManager.singleton.GetComponent<lobbyOverrides>().dontRehost) { sceneChange = SceneChangeOption.SwitchToOfflineScene; return; }

        Debug.Log(BecomeNewHost(7777));

    }
}
