using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class LobbyTests : EngineTest
{
    [Fact]
    public void LosingTheHostMakesThisClientTheNewHost()
    {
        var toHost = NetworkClient.StartClient();
        var player = new GameObject("player", typeof(NetworkIdentity));
        ClientScene.Spawn(player, 5, isLocalPlayer: true, hasAuthority: true);
        var migration = new GameObject("migration").AddComponent<MyHostMigrationManager>();

        Assert.True(migration.LostHostOnClient(toHost));

        Assert.Contains("True", Engine.Logs);
        Assert.True(NetworkServer.active);
        Assert.Same(player, NetworkServer.FindLocalObject(new NetworkInstanceId(5)));
        Assert.True(player.GetComponent<NetworkIdentity>().isServer);

        // Already hosting: a second loss cannot make it host again.
        migration.LostHostOnClient(toHost);
        Assert.Equal("False", Engine.Logs[^1]);
    }
}
