using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One region row of the outpost menu. Its button asks the server to redeploy there, or to spawn
/// there at the start; the row knows which vessel kinds the region can take.
/// </summary>
public class RedeploySelector : MonoBehaviour
{
    public Button button;
    public Text regionNameText, regionThreatText, regionAccommodationsText, regionDescriptionText;
    [System.NonSerialized] public bool allowAir, allowLand, allowWater;
    [System.NonSerialized] public int regionIndex;
    [System.NonSerialized] public Transform worldAnchor;
    [System.NonSerialized] public HUDContractSelector contractSelector;

    /// <summary>An airship can use any safe location; other vessels need their own kind.</summary>
    private bool Fits()
    {
        lobbyPlayerManager lpm = lobbyPlayerManager.localLobbyPM;
        if ((lpm.airship && (allowAir || allowLand || allowWater)) || (lpm.landship && allowLand) || (lpm.waterCraft && allowWater))
            return true;
        ChatManager.chatManager.AddMessage("Failed: This region cannot take your vessel.", null, Color.red);
        return false;
    }

    public void RequestRedeployHere()
    {
        shipManager sm = playercontrol.localPC.homeShip;
        if (sm && !sm.sProps.destroyed && !Contracts.ShipNearby(sm.transform, worldAnchor))
        {
            ChatManager.chatManager.AddMessage("Failed: Homeship is not nearby.", null, Color.red);
            return;
        }
        if (Fits())
            playercontrol.localPC.cmds.CallCmdRequestRedeploy(regionIndex);
    }

    /// <summary>The choice answers the pending spawn request, so closing the menu sends no fallback.</summary>
    public void RequestSpawnHere()
    {
        if (!Fits())
            return;
        contractSelector.openedToSelectInitialSpawn = false;
        playercontrol.localPC.cmds.CallCmdRequestInitialSpawn(regionIndex);
        contractSelector.CloseMenu();
    }
}
