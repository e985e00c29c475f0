using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class MatchTests : EngineTest
{
    // The host match the job tests build on (J17): from the lobby into the battle, each player's
    // commands gets its private channel (seen by its connection only) and its auxiliary one (its
    // connection's to command), the captain's ship is built and registered; a player who leaves
    // takes both channels along.
    [Fact]
    public void HostMatchJoinsBothPlayersWithTheirChannelsAndTheCaptainsShip()
    {
        MatchScene.Register();
        MatchScene.Match m = MatchScene.Host();

        Assert.Empty(Engine.Exceptions);
        Assert.Same(m.host.pc, playercontrol.localPC);
        Assert.True(commands.cmds.CompareTag("network"));
        foreach (commands p in new[] { m.host, m.second })
        {
            Assert.True(p.completelyLoadedIn);
            Assert.Same(p.pc, p.onlyThisUser.pc);
            Assert.Equal(new[] { p.connectionToClient }, p.onlyThisUser.GetComponent<NetworkIdentity>().observers);
            Assert.True(p.auxiliaryCommands.auxiliary);
            Assert.Same(p.connectionToClient, p.auxiliaryCommands.GetComponent<NetworkIdentity>().clientAuthorityOwner);
            Assert.Equal(0, p.pc.hpModule.team);
            Assert.Contains(p.pc.hpModule, GMData.GMDataScript.teamData[0].livingPlayers);
        }
        Assert.Same(m.hostLobby, m.host.lpm);
        Assert.True(m.host.pc.hpModule.isCaptain);
        Assert.Equal("Second", m.second.pc.hpModule.alias);

        shipManager ship = m.HostShip;
        SaveData3 design = Prefabs.SmallShip();
        Assert.True(ship.IsDone());
        Assert.Same(ship, m.second.pc.homeShip);
        Assert.Same(ship, GMData.GMDataScript.teamData[0].flagShip);
        Assert.Equal(new[] { ship }, GMData.GMDataScript.allAirships);
        Assert.Contains(ship, CellManager.cellManager.GetCellData(ship.currentCell).shipsInCell);
        Assert.Equal(design.objID.Length, ship.livingParts);
        Assert.Equal(buildPrefabs.bpf.GetMassFromSave(design), ship.rb.mass, 3);
        Assert.Equal(24, ship.totalLift);

        commands solo = m.second.onlyThisUser, aux = m.second.auxiliaryCommands;
        m.secondConnection.Disconnect();
        Engine.RunFrames(1);
        Assert.False(m.second);
        Assert.False(solo);
        Assert.False(aux);
        Assert.True(m.host.onlyThisUser && m.host.auxiliaryCommands);
    }
}
