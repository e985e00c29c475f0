using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// Lobby settings kept on the network manager: whether this client may take over as host when the host
// goes (not after being kicked), and the connections that finished syncing into the battle.
public class lobbyOverrides : MonoBehaviour
{
    public bool dontRehost;
    public List<NetworkConnection> connectionsReadyForBattle = new List<NetworkConnection>();
}
