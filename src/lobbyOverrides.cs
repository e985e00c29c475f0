using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// The game's lobby manager: whether this client may take over as host when the host goes (not after
// being kicked), the connections that finished syncing into the battle, and each game player's start
// in the battle from its lobby player.
public class lobbyOverrides : NetworkLobbyManager
{
    public bool dontRehost;
    public List<NetworkConnection> connectionsReadyForBattle = new List<NetworkConnection>();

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
        player.onlyThisUser.ResyncPlayer(player.connectionToClient, player.gameObject, lobbyPlayer);
    }
}
