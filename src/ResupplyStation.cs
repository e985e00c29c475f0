/*
 * Each request first runs ShipAt. ShipAt returns the local player's home ship only if that ship
 * exists, is not destroyed and passes the Contracts.ShipNearby check against the station.
 * Otherwise it posts a red chat message and nothing is sent. On success, the matching server
 * command is sent for that ship.
 */
using UnityEngine;

/// <summary>Outpost services for the local player's home ship, which must be at the outpost.</summary>
public static class ResupplyStation
{
    public static void ClientTryRequestingRepairs(Transform station)
    {
        shipManager sm = ShipAt(station);
        if (sm)
            playercontrol.localPC.cmds.CallCmdRequestShipRepairs(sm.gameObject);
    }

    public static void ClientTryRequestingRefillScrap(Transform station)
    {
        shipManager sm = ShipAt(station);
        if (sm)
            playercontrol.localPC.cmds.CallCmdRequestScrapRefill(sm.gameObject);
    }

    public static void ClientTryRequestingRefillTools(Transform station)
    {
        shipManager sm = ShipAt(station);
        if (sm)
            playercontrol.localPC.cmds.CallCmdRequestToolRefill(sm.gameObject);
    }

    static shipManager ShipAt(Transform station)
    {
        shipManager sm = playercontrol.localPC.homeShip;
        if (!sm || sm.sProps.destroyed)
            ChatManager.chatManager.AddMessage("Failed: No ship to resupply.", null, Color.red);
        else if (!Contracts.ShipNearby(sm.transform, station))
            ChatManager.chatManager.AddMessage("Failed: Homeship is not nearby.", null, Color.red);
        else
            return sm;
        return null;
    }
}
