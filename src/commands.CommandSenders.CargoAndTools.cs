/*
 * Client-side senders for server commands about ship parts, cargo parcels, contracts, grappling,
 * tree damage and pings, each turning a local call into a direct call or a network message. Every
 * method takes the same three-way path: with no active client it logs an error and drops the call;
 * on a host it runs the matching Cmd method in place; otherwise it builds a NetworkWriter message
 * and passes it to SendCommandInternal. Each message starts with two shorts, the method's kCmd key
 * and this object's netId, then the arguments in the order the method writes them, so the reading
 * side must consume them in exactly that sequence.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class commands : NetworkBehaviour
{
	/// <summary>
	/// Writes the ship object, then p. p is a ushort widened to uint for packed writing, which
	/// loses nothing, so p = 65535 arrives as 65535. Every sender below whose parameters begin with
	/// ship and p writes them in this same order.
	/// </summary>
	public void CallCmdSpookyTeleporterUsed(GameObject ship, ushort p)
	{
		// NetworkClient.active is false on a server with no local client, so the call is logged as
		// an error and dropped; the Cmd method is not reached at all in that case.
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdSpookyTeleporterUsed called on server.");
			return;
		}
		// On a host the server is local, so the Cmd method runs at once with the original
		// arguments and no message is built or sent.
		if (isServer)
		{
			CmdSpookyTeleporterUsed(ship, p);
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		// Two short values open every message here, ahead of the command key. The receiving side
		// reads them before anything else, so they must stay first and in this order in every
		// sender.
		writer.Write((short)0);
		writer.Write((short)5);
		// The kCmd key is what separates one command from another on the wire, since many senders
		// share the same argument layout; packed writing keeps it compact.
		writer.WritePackedUInt32((uint)kCmdCmdSpookyTeleporterUsed);
		// The netId lets the receiver find this same networked object, and so this component, to
		// run the command on. It is looked up through GetComponent on every call.
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.Write(ship);
		writer.WritePackedUInt32((uint)p);
		// Every sender except CallCmdPing passes channel 0 here, along with the command's name.
		SendCommandInternal(writer, 0, "CmdSpookyTeleporterUsed");
	}

	/// <summary>
	/// Same wire layout as CallCmdSpookyTeleporterUsed, so only the kCmd key written below tells
	/// the receiver which of the two commands was meant.
	/// </summary>
	public void CallCmdEarlyReloadOne(GameObject ship, ushort p)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdEarlyReloadOne called on server.");
			return;
		}
		if (isServer)
		{
			CmdEarlyReloadOne(ship, p);
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)5);
		writer.WritePackedUInt32((uint)kCmdCmdEarlyReloadOne);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.Write(ship);
		writer.WritePackedUInt32((uint)p);
		SendCommandInternal(writer, 0, "CmdEarlyReloadOne");
	}

	/// <summary>
	/// Sends a tool index and an equip flag. The int goes through an unchecked cast to uint, so a
	/// negative index keeps its bit pattern: tool = -1 is written as 4294967295 and takes the
	/// widest packed form.
	/// </summary>
	public void CallCmdEquipEquipment(int tool, bool equip)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdEquipEquipment called on server.");
            return;
        }

        if (isServer)
        {
            CmdEquipEquipment(tool, equip);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdEquipEquipment);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // The tool value must come before the bool, because the reading side takes the fields in
        // this order.
        writer.WritePackedUInt32((uint)tool);
        // The bool is written unpacked, after the tool value.
        writer.Write(equip);

        SendCommandInternal(writer, 0, "CmdEquipEquipment");
    }

    /// <summary>
    /// Carries no arguments, so the message is only the header, the key and the netId; the key
    /// alone tells the receiver what to do.
    /// </summary>
    public void CallCmdFireGrappling()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireGrappling called on server.");
            return;
        }

        if (isServer)
        {
            CmdFireGrappling();
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdFireGrappling);
        writer.Write(GetComponent<NetworkIdentity>().netId);

        SendCommandInternal(writer, 0, "CmdFireGrappling");
    }

    /// <summary>
    /// Sends a pair of coordinates, x first and then y, both as packed uints. A negative coordinate
    /// survives only as its bit pattern, e.g. x = -2 is written as 4294967294.
    /// </summary>
    public void CallCmdSetCell(int x, int y)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetCell called on server.");
            return;
        }

        if (isServer)
        {
            CmdSetCell(x, y);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetCell);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // Swapping these two writes would swap the coordinates on the receiving side, since
        // nothing else marks which value is which.
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);

        SendCommandInternal(writer, 0, "CmdSetCell");
    }

    /// <summary>
    /// Both vectors are written through the writer's Vector3 overload, pos before dir; nothing here
    /// normalizes dir or checks its length.
    /// </summary>
    public void CallCmdLaunchHookGrappling(Vector3 pos, Vector3 dir)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdLaunchHookGrappling called on server.");
            return;
        }

        if (isServer)
        {
            CmdLaunchHookGrappling(pos, dir);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdLaunchHookGrappling);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // pos must precede dir to match the order the receiver reads them in.
        writer.Write(pos);
        writer.Write(dir);

        SendCommandInternal(writer, 0, "CmdLaunchHookGrappling");
    }

    /// <summary>
    /// Like CallCmdFireGrappling it sends no arguments; the two grappling commands differ only by
    /// their kCmd keys.
    /// </summary>
    public void CallCmdGrapplingHit()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdGrapplingHit called on server.");
            return;
        }

        if (isServer)
        {
            CmdGrapplingHit();
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdGrapplingHit);
        writer.Write(GetComponent<NetworkIdentity>().netId);

        SendCommandInternal(writer, 0, "CmdGrapplingHit");
    }

    /// <summary>
    /// Uses the ship-then-p layout; on a host the smelt command runs directly with the same ship
    /// and p.
    /// </summary>
    public void CallCmdFinishSmelt(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFinishSmelt called on server.");
            return;
        }

        if (isServer)
        {
            CmdFinishSmelt(ship, p);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdFinishSmelt);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);

        SendCommandInternal(writer, 0, "CmdFinishSmelt");
    }

    /// <summary>
    /// Shares its exact layout with CallCmdRequestAddRefineryParcel below, so the kCmd key is the
    /// only thing telling the two requests apart.
    /// </summary>
    public void CallCmdRequestRefineryParcel(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestRefineryParcel called on server.");
            return;
        }

        if (isServer)
        {
            CmdRequestRefineryParcel(ship, p);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestRefineryParcel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);

        SendCommandInternal(writer, 0, "CmdRequestRefineryParcel");
    }

    /// <summary>
    /// The same ship and p pair as the refinery request above, sent under its own key.
    /// </summary>
    public void CallCmdRequestAddRefineryParcel(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestAddRefineryParcel called on server.");
            return;
        }

        if (isServer)
        {
            CmdRequestAddRefineryParcel(ship, p);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestAddRefineryParcel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);

        SendCommandInternal(writer, 0, "CmdRequestAddRefineryParcel");
    }

    /// <summary>
    /// Sends a single float t, written raw rather than packed, so its full value is kept.
    /// </summary>
    public void CallCmdPing(float t)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdPing called on server.");
            return;
        }

        if (isServer)
        {
            CmdPing(t);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdPing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(t);

        // This is the only sender in the set that passes channel 1 instead of channel 0.
        SendCommandInternal(writer, 1, "CmdPing");
    }

    /// <summary>
    /// The decrement and increment tool-count senders have identical layouts; only their kCmd keys
    /// differ.
    /// </summary>
    public void CallCmdDecrementToolCount(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDecrementToolCount called on server.");
            return;
        }

        if (isServer)
        {
            CmdDecrementToolCount(ship, p);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDecrementToolCount);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);

        SendCommandInternal(writer, 0, "CmdDecrementToolCount");
    }

    /// <summary>
    /// Mirror of CallCmdDecrementToolCount with its own key. Each call sends exactly one message.
    /// </summary>
    public void CallCmdIncrementToolCount(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdIncrementToolCount called on server.");
            return;
        }

        if (isServer)
        {
            CmdIncrementToolCount(ship, p);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdIncrementToolCount);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);

        SendCommandInternal(writer, 0, "CmdIncrementToolCount");
    }

    /// <summary>
    /// Extends the ship-then-p layout with a float amount. The amount is written raw after p, so
    /// the receiver must read ship, p and then a float.
    /// </summary>
    public void CallCmdDecrementScrap(GameObject ship, ushort p, float scrapAmt)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDecrementScrap called on server.");
            return;
        }

        if (isServer)
        {
            CmdDecrementScrap(ship, p, scrapAmt);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDecrementScrap);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        // scrapAmt goes out as given; no range or sign check is made before sending.
        writer.Write(scrapAmt);

        SendCommandInternal(writer, 0, "CmdDecrementScrap");
    }

    /// <summary>
    /// Ship, p and a bool flag, in that order. CallCmdSendLightState, CallCmdSendActiveState and
    /// the two spool senders use the same three-field layout.
    /// </summary>
    public void CallCmdSendDoorState(GameObject ship, ushort p, bool s)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendDoorState called on server.");
            return;
        }

        if (isServer)
        {
            CmdSendDoorState(ship, p, s);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSendDoorState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(s);

        SendCommandInternal(writer, 0, "CmdSendDoorState");
    }

    /// <summary>
    /// Identical in layout to the door-state sender, so the kCmd key alone separates light changes
    /// from door changes.
    /// </summary>
    public void CallCmdSendLightState(GameObject ship, ushort p, bool s)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendLightState called on server.");
            return;
        }

        if (isServer)
        {
            CmdSendLightState(ship, p, s);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSendLightState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(s);

        SendCommandInternal(writer, 0, "CmdSendLightState");
    }

    /// <summary>
    /// t is an int, while x and y are shorts. All three are packed as uint, so t is written first
    /// and then the two coordinates.
    /// </summary>
    public void CallCmdDamageTree(int t, short x, short y)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDamageTree called on server.");
            return;
        }

        if (isServer)
        {
            CmdDamageTree(t, x, y);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDamageTree);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)t);
        // Casting a negative short to uint sign-extends it: x = -3 becomes 4294967293 rather than
        // 65533, which then takes the widest packed form.
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);

        SendCommandInternal(writer, 0, "CmdDamageTree");
    }

    /// <summary>
    /// Writes the parcel id as a packed uint, then the full position vector.
    /// </summary>
    public void CallCmdMoveParcel(int parcelId, Vector3 position)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMoveParcel called on server.");
            return;
        }

        if (isServer)
        {
            CmdMoveParcel(parcelId, position);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMoveParcel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);
        writer.Write(position);

        SendCommandInternal(writer, 0, "CmdMoveParcel");
    }

    /// <summary>
    /// Sends only a parcel id, with no position or ship attached.
    /// </summary>
    public void CallCmdMissingCargoMove(int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMissingCargoMove called on server.");
            return;
        }

        if (isServer)
        {
            CmdMissingCargoMove(parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMissingCargoMove);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdMissingCargoMove");
    }

    /// <summary>
    /// Three packed ints, objective, progress and contractSlot, followed by the ship. Here the ship
    /// comes last, unlike the ship-part senders where it comes first.
    /// </summary>
    public void CallCmdIncreaseContractProgress(int objective, int progress, int contractSlot, GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdIncreaseContractProgress called on server.");
            return;
        }

        if (isServer)
        {
            CmdIncreaseContractProgress(objective, progress, contractSlot, ship);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdIncreaseContractProgress);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)objective);
        // progress goes through the same unchecked uint cast, so a negative value such as -5 is
        // written as 4294967291.
        writer.WritePackedUInt32((uint)progress);
        writer.WritePackedUInt32((uint)contractSlot);
        writer.Write(ship);

        SendCommandInternal(writer, 0, "CmdIncreaseContractProgress");
    }

    /// <summary>
    /// Same four fields in the same order as CallCmdIncreaseContractProgress; only the key differs,
    /// so the increase and set commands cannot be told apart by payload.
    /// </summary>
    public void CallCmdSetContractProgress(int objective, int progress, int contractSlot, GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetContractProgress called on server.");
            return;
        }

        if (isServer)
        {
            CmdSetContractProgress(objective, progress, contractSlot, ship);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetContractProgress);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)objective);
        writer.WritePackedUInt32((uint)progress);
        writer.WritePackedUInt32((uint)contractSlot);
        writer.Write(ship);

        SendCommandInternal(writer, 0, "CmdSetContractProgress");
    }

    /// <summary>
    /// slot is written before objective here, which is the reverse of the contract-progress
    /// senders. Each receiver has to read its own order, so the two sequences must not be unified
    /// without changing both sides.
    /// </summary>
    public void CallCmdHuntShipDefeated(int slot, int objective, GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdHuntShipDefeated called on server.");
            return;
        }

        if (isServer)
        {
            CmdHuntShipDefeated(slot, objective, ship);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdHuntShipDefeated);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)slot);
        writer.WritePackedUInt32((uint)objective);
        writer.Write(ship);

        SendCommandInternal(writer, 0, "CmdHuntShipDefeated");
    }

    /// <summary>
    /// Same slot-then-objective order as CallCmdHuntShipDefeated, but with no ship object.
    /// </summary>
    public void CallCmdRequestHuntSpawn(int slot, int objective)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestHuntSpawn called on server.");
            return;
        }

        if (isServer)
        {
            CmdRequestHuntSpawn(slot, objective);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestHuntSpawn);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)slot);
        writer.WritePackedUInt32((uint)objective);

        SendCommandInternal(writer, 0, "CmdRequestHuntSpawn");
    }

    /// <summary>
    /// Ship, p and then the parcel id. The pad senders below that share these parameters write them
    /// in this same order.
    /// </summary>
    public void CallCmdAddCargoToPad(GameObject ship, ushort p, int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddCargoToPad called on server.");
            return;
        }

        if (isServer)
        {
            CmdAddCargoToPad(ship, p, parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdAddCargoToPad);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdAddCargoToPad");
    }

    /// <summary>
    /// Same layout as CallCmdAddCargoToPad, under its own key.
    /// </summary>
    public void CallCmdMissingCargoAddCargoToPad(GameObject ship, ushort p, int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMissingCargoAddCargoToPad called on server.");
            return;
        }

        if (isServer)
        {
            CmdMissingCargoAddCargoToPad(ship, p, parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMissingCargoAddCargoToPad);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdMissingCargoAddCargoToPad");
    }

    /// <summary>
    /// Writes ship, p and parcelId like the other pad senders; no check is made here that the
    /// parcel is on that pad.
    /// </summary>
    public void CallCmdDestroyParcelOnPad(GameObject ship, ushort p, int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyParcelOnPad called on server.");
            return;
        }

        if (isServer)
        {
            CmdDestroyParcelOnPad(ship, p, parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDestroyParcelOnPad);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdDestroyParcelOnPad");
    }

    /// <summary>
    /// Takes only a parcel id, with no ship or pad index, unlike CallCmdDestroyParcelOnPad.
    /// </summary>
    public void CallCmdDestroyParcel(int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyParcel called on server.");
            return;
        }

        if (isServer)
        {
            CmdDestroyParcel(parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDestroyParcel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdDestroyParcel");
    }

    /// <summary>
    /// Same field order as the other pad senders: ship, p, parcelId.
    /// </summary>
    public void CallCmdTakeCargoFromPad(GameObject ship, ushort p, int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTakeCargoFromPad called on server.");
            return;
        }

        if (isServer)
        {
            CmdTakeCargoFromPad(ship, p, parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdTakeCargoFromPad);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdTakeCargoFromPad");
    }

    /// <summary>
    /// Its parameters start with parcelId, so it is written first, before ship and p. That is the
    /// reverse of the other pad senders, and the reading side has to follow this order.
    /// </summary>
    public void CallCmdMissingCargoTakenFromPad(int parcelId, GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMissingCargoTakenFromPad called on server.");
            return;
        }

        if (isServer)
        {
            CmdMissingCargoTakenFromPad(parcelId, ship, p);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMissingCargoTakenFromPad);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // Putting ship first here, as the sibling pad senders do, would break the match with the
        // receiver, which expects parcelId first.
        writer.WritePackedUInt32((uint)parcelId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);

        SendCommandInternal(writer, 0, "CmdMissingCargoTakenFromPad");
    }

    /// <summary>
    /// The position vector is written before the packed cargo type, matching the parameter order.
    /// </summary>
    public void CallCmdRequestParcel(Vector3 position, int cargoType)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestParcel called on server.");
            return;
        }

        if (isServer)
        {
            CmdRequestParcel(position, cargoType);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestParcel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(position);
        writer.WritePackedUInt32((uint)cargoType);

        SendCommandInternal(writer, 0, "CmdRequestParcel");
    }

    /// <summary>
    /// Sends only the cargo type. There is no position, unlike CallCmdRequestParcel.
    /// </summary>
    public void CallCmdRequestParcelToInventory(int cargoType)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestParcelToInventory called on server.");
            return;
        }

        if (isServer)
        {
            CmdRequestParcelToInventory(cargoType);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestParcelToInventory);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)cargoType);

        SendCommandInternal(writer, 0, "CmdRequestParcelToInventory");
    }

    /// <summary>
    /// Sends a single packed parcel id, the same layout as CallCmdMissingCargoPickedup below; only
    /// the keys differ.
    /// </summary>
    public void CallCmdRequestParcelPickup(int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestParcelPickup called on server.");
            return;
        }

        if (isServer)
        {
            CmdRequestParcelPickup(parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestParcelPickup);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdRequestParcelPickup");
    }

    /// <summary>
    /// One packed parcel id, under its own key.
    /// </summary>
    public void CallCmdMissingCargoPickedup(int parcelId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMissingCargoPickedup called on server.");
            return;
        }

        if (isServer)
        {
            CmdMissingCargoPickedup(parcelId);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMissingCargoPickedup);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);

        SendCommandInternal(writer, 0, "CmdMissingCargoPickedup");
    }

    /// <summary>
    /// Ship, p and a bool state, in the same three-field layout as the door and light senders.
    /// </summary>
    public void CallCmdSendActiveState(GameObject ship, ushort p, bool state)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendActiveState called on server.");
            return;
        }

        if (isServer)
        {
            CmdSendActiveState(ship, p, state);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSendActiveState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(state);

        SendCommandInternal(writer, 0, "CmdSendActiveState");
    }

    /// <summary>
    /// Same ship, p and state layout as CallCmdSpoolRight; the left and right spool commands differ
    /// only by their kCmd keys.
    /// </summary>
    public void CallCmdSpoolLeft(GameObject ship, ushort p, bool state)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpoolLeft called on server.");
            return;
        }

        if (isServer)
        {
            CmdSpoolLeft(ship, p, state);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSpoolLeft);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(state);

        SendCommandInternal(writer, 0, "CmdSpoolLeft");
    }

    /// <summary>
    /// Mirror of CallCmdSpoolLeft with its own key; the state flag is written last.
    /// </summary>
    public void CallCmdSpoolRight(GameObject ship, ushort p, bool state)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpoolRight called on server.");
            return;
        }

        if (isServer)
        {
            CmdSpoolRight(ship, p, state);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSpoolRight);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(state);

        SendCommandInternal(writer, 0, "CmdSpoolRight");
    }
}
