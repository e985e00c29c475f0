using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

// The game's lobby manager: whether this client may take over as host when the host goes (not after
// being kicked), the connections that finished syncing into the battle, and each game player's start
// in the battle from its lobby player.
public class lobbyOverrides : NetworkLobbyManager
{
    public bool dontRehost;
    public List<NetworkConnection> connectionsReadyForBattle = new List<NetworkConnection>();

    // A player who joins while the battle runs gets its lobby player and, at once, its game player, brought up
    // to date as the launch brings the lobby's players.
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);
        if (SceneManager.GetActiveScene().name != playScene) return;
        GameObject game = Instantiate(gamePlayerPrefab);
        OnLobbyServerSceneLoadedForPlayer(conn.playerControllers[^1].gameObject, game);
        NetworkServer.ReplacePlayerForConnection(conn, game, playerControllerId);
    }

    public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
    {
        StartCoroutine(SyncWhenSpawned(lobbyPlayer, gamePlayer.GetComponent<commands>()));
        return true;
    }

    // Once the game player is its connection's, it gets its private channels, and the private one
    // brings it up to date from the lobby player.
    IEnumerator SyncWhenSpawned(GameObject lobbyPlayer, commands player)
    {
        yield return new WaitUntil(() => !player || player.connectionToClient != null);
        if (!player) yield break;
        player.SpawnSoloCommands();
        // NetworkIdentitySolo keeps the private channel to its connection from its first Update on; a joiner's
        // resync sends at once, the match having begun.
        yield return null;
        player.onlyThisUser.ResyncPlayer(player.connectionToClient, player.gameObject, lobbyPlayer);
    }
}
