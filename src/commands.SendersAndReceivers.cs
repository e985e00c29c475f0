/*
 * Turns calls on a commands component into network messages, and turns received messages back into
 * calls. Each CallCmd method runs on a client: on a host it runs the matching Cmd body directly,
 * and otherwise it writes a header, this object's netId and the arguments, then hands the buffer
 * to SendCommandInternal for the server. Each CallRpc method runs on the server, writes the same
 * way and passes the buffer to SendRPCInternal for clients. The static InvokeCmd and InvokeRpc
 * handlers are the receiving half: they read the arguments back in the order the sender wrote them
 * and call the body with the same name.
 */
using Unity;
using UnityEngine;
using UnityEngine.Networking;

public partial class commands : NetworkBehaviour
{
    /// <summary>
    /// Asks the server to run CmdSecondaryAttack for this object. With no arguments, the message
    /// holds only the header, the command identifier and the netId. Every CallCmd method in the
    /// class takes the same steps in the same order: check that a client is running, take the host
    /// shortcut if there is one, write the header, identifier and netId, write the arguments, then
    /// send. The notes on the steps here therefore apply to all of them.
    /// </summary>
    public void CallCmdSecondaryAttack()
    {
        // NetworkClient.active is false on a process that runs only as a server and has no client
        // to send from. In that case the call is logged and dropped rather than sent, and the Cmd
        // body never runs.
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSecondaryAttack called on server.");
            return;
        }
        // On a host the server lives in this same process, so the body runs at once with the
        // caller's own arguments. Nothing is serialized and nothing is sent, and the Cmd has
        // finished before this method returns. A remote client, by contrast, gets the body run
        // later, on the server, with arguments rebuilt from bytes.
        if (isServer)
        {
            CmdSecondaryAttack();
            return;
        }
        // A new writer is made on every call, so two sends never share a buffer, and the buffer
        // can be handed off without being cleared first.
        NetworkWriter writer = new NetworkWriter();
        // This short is a placeholder for the message length, which the library fills in when the
        // message is finished inside SendCommandInternal. It has to be the first value written so
        // that the length lands at the start of the buffer.
        writer.Write((short)0);
        // The second short is the message type the receiver dispatches on. Commands use 5, the
        // library's MsgType.Command, and every CallRpc method uses 2, MsgType.Rpc. Writing the
        // wrong one would route the buffer to the wrong dispatcher.
        writer.Write((short)5);
        // kCmdCmdSecondaryAttack selects which Invoke handler the server runs. It must hold the
        // same value on both ends, or the server would run a different handler and read the
        // payload with the wrong layout.
        writer.WritePackedUInt32((uint)kCmdCmdSecondaryAttack);
        // The netId names this object on the receiving side, so the handler is called on the same
        // commands component there and not on some other instance.
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // Channel 0 carries almost every message in this class. The library also declines to send
        // a command from an object this client has no authority over, so calling this on another
        // player's object sends nothing.
        SendCommandInternal(writer, 0, "CmdSecondaryAttack");
    }

    /// <summary>
    /// Sends the grip flag and then the tool number. The server's reader must take them in that
    /// same order, a bool first and then a packed int.
    /// </summary>
    public void CallCmdAdjustGrip(bool grip, int tool)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAdjustGrip called on server.");
            return;
        }
        if (isServer)
        {
            CmdAdjustGrip(grip, tool);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdAdjustGrip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(grip);
        // The (uint) cast keeps the bit pattern. tool = 3 packs into one byte, while tool = -1
        // becomes 4294967295, takes the longest packed form, and comes back as -1 once the
        // receiver casts to int.
        writer.WritePackedUInt32((uint)tool);
        SendCommandInternal(writer, 0, "CmdAdjustGrip");
    }

    /// <summary>
    /// Same shape as CallCmdSecondaryAttack: a header, kCmdCmdPrimaryAttack and the netId with no
    /// payload. The Cmd body therefore has no arguments to read and learns only which object sent
    /// it.
    /// </summary>
    public void CallCmdPrimaryAttack()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdPrimaryAttack called on server.");
            return;
        }
        if (isServer)
        {
            CmdPrimaryAttack();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdPrimaryAttack);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdPrimaryAttack");
    }

    /// <summary>
    /// Sends targetPoint as a Vector3, written as three raw floats. The body receives exactly the
    /// coordinates the caller passed, and this sender does not convert them or check their range.
    /// </summary>
    public void CallCmdFireRevolver(Vector3 targetPoint)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireRevolver called on server.");
            return;
        }
        if (isServer)
        {
            CmdFireRevolver(targetPoint);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdFireRevolver);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(targetPoint);
        SendCommandInternal(writer, 0, "CmdFireRevolver");
    }

    /// <summary>
    /// Carries one bool, and a host's Cmd sees the same value without a round trip.
    /// CallRpcToggleVisibility further down sends the same single-bool payload from server to
    /// clients.
    /// </summary>
    public void CallCmdToggleVisibility(bool state)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdToggleVisibility called on server.");
            return;
        }
        if (isServer)
        {
            CmdToggleVisibility(state);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdToggleVisibility);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(state);
        SendCommandInternal(writer, 0, "CmdToggleVisibility");
    }

    /// <summary>
    /// The ship travels as a network reference, not as data: the writer records its
    /// NetworkIdentity's id. A null ship, or one without a NetworkIdentity, is sent as id 0, and
    /// the server then reads it back as null.
    /// </summary>
    public void CallCmdSetShipTeam(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetShipTeam called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetShipTeam(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetShipTeam);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdSetShipTeam");
    }

    /// <summary>
    /// Names the player to remove by network reference only. Any rule about who may kick whom
    /// belongs to the CmdKickCrewMember body, because this sender does nothing but pack the
    /// reference.
    /// </summary>
    public void CallCmdKickCrewMember(GameObject player)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdKickCrewMember called on server.");
            return;
        }
        if (isServer)
        {
            CmdKickCrewMember(player);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdKickCrewMember);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(player);
        SendCommandInternal(writer, 0, "CmdKickCrewMember");
    }

    /// <summary>
    /// Identifies a part as a ship reference plus p. p is a ushort widened to uint for the packed
    /// encoding, so any value from 0 to 65535 fits and is narrowed back with a (ushort) cast on the
    /// far side. This ship-plus-p pair recurs throughout the class.
    /// </summary>
    public void CallCmdDestroyPoon2(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyPoon2 called on server.");
            return;
        }
        if (isServer)
        {
            CmdDestroyPoon2(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDestroyPoon2);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendCommandInternal(writer, 0, "CmdDestroyPoon2");
    }

    /// <summary>
    /// Writes six values in a fixed order: ship, p, x, y, treeID and localPoint. x and y are ushort
    /// here, so negative values cannot be passed, while treeID is a signed int. treeID = 42 packs
    /// into a single byte, and localPoint is three raw floats.
    /// </summary>
    public void CallCmdAttachToTree2(GameObject ship, ushort p, ushort x, ushort y, int treeID, Vector3 localPoint)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAttachToTree2 called on server.");
            return;
        }
        if (isServer)
        {
            CmdAttachToTree2(ship, p, x, y, treeID, localPoint);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdAttachToTree2);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.WritePackedUInt32((uint)treeID);
        writer.Write(localPoint);
        SendCommandInternal(writer, 0, "CmdAttachToTree2");
    }

    /// <summary>
    /// Sends two part references, poonShip with p1 and targetShip with p2, followed by pos. The two
    /// pairs have identical types, so a swapped read order would not be caught on the far side. The
    /// server's reader must follow this exact order.
    /// </summary>
    public void CallCmdAttachHarpoon2(GameObject poonShip, ushort p1, GameObject targetShip, ushort p2, Vector3 pos)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAttachHarpoon2 called on server.");
            return;
        }
        if (isServer)
        {
            CmdAttachHarpoon2(poonShip, p1, targetShip, p2, pos);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdAttachHarpoon2);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(poonShip);
        writer.WritePackedUInt32((uint)p1);
        writer.Write(targetShip);
        writer.WritePackedUInt32((uint)p2);
        writer.Write(pos);
        SendCommandInternal(writer, 0, "CmdAttachHarpoon2");
    }

    /// <summary>
    /// Sends only the invitee reference. If the invitee has no NetworkIdentity it goes out as id 0
    /// and reaches the Cmd body as null.
    /// </summary>
    public void CallCmdSendCrewInvite(GameObject invitee)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendCrewInvite called on server.");
            return;
        }
        if (isServer)
        {
            CmdSendCrewInvite(invitee);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSendCrewInvite);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(invitee);
        SendCommandInternal(writer, 0, "CmdSendCrewInvite");
    }

    /// <summary>
    /// x and y are signed ints here, unlike the ushort coordinates in CallCmdAttachToTree2. A
    /// negative value such as -2 still round-trips through the packed encoding, but it costs five
    /// bytes instead of one.
    /// </summary>
    public void CallCmdRequestCellSync(int x, int y)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestCellSync called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestCellSync(x, y);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestCellSync);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        SendCommandInternal(writer, 0, "CmdRequestCellSync");
    }

    /// <summary>
    /// Has no payload, so the request is identified only by kCmdCmdRequestFactionRivalLocation and
    /// the sender's netId. CallRpcSendRivalLocationPing, near the end, is the server-side sender
    /// that carries a Vector3 to clients.
    /// </summary>
    public void CallCmdRequestFactionRivalLocation()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestFactionRivalLocation called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestFactionRivalLocation();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestFactionRivalLocation);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdRequestFactionRivalLocation");
    }

    /// <summary>
    /// Sends a single ship reference. CallCmdExtractFromFort near the end has the same
    /// one-reference payload but a different identifier, so the two reach different Cmd bodies.
    /// </summary>
    public void CallCmdRequestFortExtract(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestFortExtract called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestFortExtract(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestFortExtract);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdRequestFortExtract");
    }

    /// <summary>
    /// The ship reference is resolved again on the server, so that object must still exist there
    /// when the message arrives. If it has been destroyed in the meantime, the body receives null.
    /// </summary>
    public void CallCmdAbandonShip(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAbandonShip called on server.");
            return;
        }
        if (isServer)
        {
            CmdAbandonShip(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdAbandonShip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdAbandonShip");
    }

    /// <summary>
    /// region is a signed int sent in packed form, so region = 2 takes one byte.
    /// CallCmdRequestRedeploy near the end has the identical payload shape but its own identifier.
    /// </summary>
    public void CallCmdRequestInitialSpawn(int region)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestInitialSpawn called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestInitialSpawn(region);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestInitialSpawn);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)region);
        SendCommandInternal(writer, 0, "CmdRequestInitialSpawn");
    }

    /// <summary>
    /// A bare notification with no arguments: the server learns only which object sent it.
    /// </summary>
    public void CallCmdThinkingAboutInitialSpawn()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdThinkingAboutInitialSpawn called on server.");
            return;
        }
        if (isServer)
        {
            CmdThinkingAboutInitialSpawn();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdThinkingAboutInitialSpawn);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdThinkingAboutInitialSpawn");
    }

    /// <summary>
    /// Sends one ship reference with the same encoding as CallCmdRequestFortExtract. The two differ
    /// only in their kCmd identifier and therefore in the body they reach.
    /// </summary>
    public void CallCmdExtractWithShip(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdExtractWithShip called on server.");
            return;
        }
        if (isServer)
        {
            CmdExtractWithShip(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdExtractWithShip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdExtractWithShip");
    }

    /// <summary>
    /// Writes three packed ints in the order x, y, cpid. CallRpcRequestProviderContracts shares the
    /// name but carries an array of Contracts.QuickContract, so the two directions have unrelated
    /// payloads and separate identifiers.
    /// </summary>
    public void CallCmdRequestProviderContracts(int x, int y, int cpid)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestProviderContracts called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestProviderContracts(x, y, cpid);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestProviderContracts);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.WritePackedUInt32((uint)cpid);
        SendCommandInternal(writer, 0, "CmdRequestProviderContracts");
    }

    /// <summary>
    /// No payload; the identifier alone selects the body.
    /// </summary>
    public void CallCmdAbandonContracts()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAbandonContracts called on server.");
            return;
        }
        if (isServer)
        {
            CmdAbandonContracts();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdAbandonContracts);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdAbandonContracts");
    }

    /// <summary>
    /// Takes a NetworkInstanceId directly rather than a GameObject. The id is written as it is and
    /// is never resolved on this side, so it is sent even when the caller holds no live object with
    /// that id.
    /// </summary>
    public void CallCmdRequestShipUpdate(NetworkInstanceId id)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestShipUpdate called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestShipUpdate(id);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestShipUpdate);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(id);
        SendCommandInternal(writer, 0, "CmdRequestShipUpdate");
    }

    /// <summary>
    /// Writes a bool and then a packed int. checkID uses the same encoding as checkID in
    /// CallRpcDoYouHaveThisShip, so a value carried through both arrives unchanged, negatives
    /// included.
    /// </summary>
    public void CallCmdShipCheckIn(bool shipWasNull, int checkID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdShipCheckIn called on server.");
            return;
        }
        if (isServer)
        {
            CmdShipCheckIn(shipWasNull, checkID);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdShipCheckIn);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(shipWasNull);
        writer.WritePackedUInt32((uint)checkID);
        SendCommandInternal(writer, 0, "CmdShipCheckIn");
    }

    /// <summary>
    /// No payload; only the sender's identity reaches the server.
    /// </summary>
    public void CallCmdGotNoHomeShip()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdGotNoHomeShip called on server.");
            return;
        }
        if (isServer)
        {
            CmdGotNoHomeShip();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdGotNoHomeShip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdGotNoHomeShip");
    }

    /// <summary>
    /// Sends two part references: the ship and p first, then targetShip and targetPart.
    /// CallRpcSyncDroneSwarmTarget writes the same four values in the same order, so the argument
    /// lists line up one for one.
    /// </summary>
    public void CallCmdSyncDroneSwarmTarget(GameObject ship, ushort p, GameObject targetShip, ushort targetPart)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSyncDroneSwarmTarget called on server.");
            return;
        }
        if (isServer)
        {
            CmdSyncDroneSwarmTarget(ship, p, targetShip, targetPart);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSyncDroneSwarmTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(targetShip);
        writer.WritePackedUInt32((uint)targetPart);
        SendCommandInternal(writer, 0, "CmdSyncDroneSwarmTarget");
    }

    /// <summary>
    /// droneIndex is a byte widened to uint for the packed encoding, and normal is three raw
    /// floats. All 256 byte values fit, and how the receiver narrows droneIndex again is up to its
    /// reader.
    /// </summary>
    public void CallCmdDeployDrone(GameObject ship, ushort p, byte droneIndex, Vector3 normal)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDeployDrone called on server.");
            return;
        }
        if (isServer)
        {
            CmdDeployDrone(ship, p, droneIndex, normal);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDeployDrone);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)droneIndex);
        writer.Write(normal);
        SendCommandInternal(writer, 0, "CmdDeployDrone");
    }

    /// <summary>
    /// Sends the same ship, p and byte droneIndex as CallCmdDeployDrone, but without the normal
    /// vector.
    /// </summary>
    public void CallCmdRequestTarget(GameObject ship, ushort p, byte droneIndex)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestTarget called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestTarget(ship, p, droneIndex);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)droneIndex);
        SendCommandInternal(writer, 0, "CmdRequestTarget");
    }

    /// <summary>
    /// Sends just the part reference: the ship and p.
    /// </summary>
    public void CallCmdReverseDrone(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdReverseDrone called on server.");
            return;
        }
        if (isServer)
        {
            CmdReverseDrone(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdReverseDrone);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendCommandInternal(writer, 0, "CmdReverseDrone");
    }

    /// <summary>
    /// Here droneIndex is an int, not the byte used by CallCmdDeployDrone and CallCmdRequestTarget,
    /// so the server must read it as an int. hitPoint follows as three raw floats.
    /// </summary>
    public void CallCmdFireDrone(GameObject ship, ushort p, int droneIndex, Vector3 hitPoint)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireDrone called on server.");
            return;
        }
        if (isServer)
        {
            CmdFireDrone(ship, p, droneIndex, hitPoint);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdFireDrone);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)droneIndex);
        writer.Write(hitPoint);
        SendCommandInternal(writer, 0, "CmdFireDrone");
    }

    /// <summary>
    /// No payload; the server sees only which object checked in.
    /// </summary>
    public void CallCmdReconnectCheckIn()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdReconnectCheckIn called on server.");
            return;
        }
        if (isServer)
        {
            CmdReconnectCheckIn();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdReconnectCheckIn);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdReconnectCheckIn");
    }

    /// <summary>
    /// The first of the server-to-client senders. NetworkServer.active is the only guard, and there
    /// is no local shortcut, so even on a host the Rpc body runs only when the library delivers the
    /// message. ids is written by GeneratedNetworkCode._WriteArrayInt32_None, and
    /// InvokeRpcRpcBatchDestroyParcels reads it back with the matching _ReadArrayInt32_None.
    /// </summary>
    public void CallRpcBatchDestroyParcels(int[] ids)
    {
        // Only a running server may send an Rpc. On a client-only process the call is logged and
        // nothing is sent.
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBatchDestroyParcels called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        // Message type 2 sends the buffer to the client-side RPC dispatcher instead of the command
        // dispatcher.
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcBatchDestroyParcels);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, ids);
        // SendRPCInternal sends to the ready clients that observe this object, so a client that
        // does not observe it never receives the message.
        SendRPCInternal(writer, 0, "RpcBatchDestroyParcels");
    }

    /// <summary>
    /// Sends an array of CargoSync, written by _WriteArrayCargoSync_None.
    /// InvokeRpcRpcBatchSpawnParcels reads it back with _ReadArrayCargoSync_None, so the element
    /// layout is defined by that pair in GeneratedNetworkCode.
    /// </summary>
    public void CallRpcBatchSpawnParcels(CargoSync[] batch)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBatchSpawnParcels called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcBatchSpawnParcels);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayCargoSync_None(writer, batch);
        SendRPCInternal(writer, 0, "RpcBatchSpawnParcels");
    }

    /// <summary>
    /// Writes parcelId, position and cargoType, and InvokeRpcRpcRequestParcel reads them in that
    /// order. The command with the same name, read by InvokeCmdCmdRequestParcel, carries only
    /// position and cargoType, so the two directions are not mirror images.
    /// </summary>
    public void CallRpcRequestParcel(int parcelId, Vector3 position, int cargoType)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRequestParcel called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRequestParcel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);
        writer.Write(position);
        writer.WritePackedUInt32((uint)cargoType);
        SendRPCInternal(writer, 0, "RpcRequestParcel");
    }

    /// <summary>
    /// Sends one packed int. InvokeRpcRpcAddCargoFailed reads it with an (int) cast, so a parcelId
    /// of -5 arrives as -5.
    /// </summary>
    public void CallRpcAddCargoFailed(int parcelId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddCargoFailed called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAddCargoFailed);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);
        SendRPCInternal(writer, 0, "RpcAddCargoFailed");
    }

    /// <summary>
    /// Writes ship, p and parcelId in that order. InvokeRpcRpcTakeCargoFromPad reads a GameObject,
    /// a ushort and an int to match.
    /// </summary>
    public void CallRpcTakeCargoFromPad(GameObject ship, ushort p, int parcelId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTakeCargoFromPad called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcTakeCargoFromPad);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)parcelId);
        SendRPCInternal(writer, 0, "RpcTakeCargoFromPad");
    }

    /// <summary>
    /// Sends the part reference plus the state bool. These are the same types, in the same order,
    /// that InvokeCmdCmdSendActiveState reads, so the values a command receives can be forwarded
    /// here unchanged.
    /// </summary>
    public void CallRpcPropagateActiveState(GameObject ship, ushort p, bool state)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPropagateActiveState called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcPropagateActiveState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(state);
        SendRPCInternal(writer, 0, "RpcPropagateActiveState");
    }

    /// <summary>
    /// Sends the ship and p, and nothing else.
    /// </summary>
    public void CallRpcDismountTurnable(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDismountTurnable called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDismountTurnable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcDismountTurnable");
    }

    /// <summary>
    /// Sends one packed parcelId, which InvokeRpcRpcRequestParcelPickup reads back.
    /// </summary>
    public void CallRpcRequestParcelPickup(int parcelId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRequestParcelPickup called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRequestParcelPickup);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);
        SendRPCInternal(writer, 0, "RpcRequestParcelPickup");
    }

    /// <summary>
    /// Sends one ship reference. A client that has not spawned that ship yet cannot resolve the id
    /// and reads it as null.
    /// </summary>
    public void CallRpcSyncSiegeShip(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncSiegeShip called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncSiegeShip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcSyncSiegeShip");
    }

    /// <summary>
    /// Writes ship, p and a player reference. CallRpcForceDismountWheel writes the same three
    /// values under its own identifier, so clients can tell the two apart only by which Rpc body
    /// runs.
    /// </summary>
    public void CallRpcDismountWheel(GameObject ship, ushort p, GameObject player)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDismountWheel called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDismountWheel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(player);
        SendRPCInternal(writer, 0, "RpcDismountWheel");
    }

    /// <summary>
    /// Same payload as CallRpcDismountWheel; only kRpcRpcForceDismountWheel differs.
    /// </summary>
    public void CallRpcForceDismountWheel(GameObject ship, ushort p, GameObject player)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcForceDismountWheel called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcForceDismountWheel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(player);
        SendRPCInternal(writer, 0, "RpcForceDismountWheel");
    }

    /// <summary>
    /// Sends only the ship and p; unlike the two dismount senders above, no player reference goes
    /// with it.
    /// </summary>
    public void CallRpcMountWheel(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMountWheel called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcMountWheel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcMountWheel");
    }

    /// <summary>
    /// Uses the name pnum where the other part senders use p, but the encoding is the same packed
    /// ushort.
    /// </summary>
    public void CallRpcEndMagDriveCharge(GameObject ship, ushort pnum)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEndMagDriveCharge called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcEndMagDriveCharge);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)pnum);
        SendRPCInternal(writer, 0, "RpcEndMagDriveCharge");
    }

    /// <summary>
    /// t is a float written as four raw bytes, so it arrives bit for bit. The command with the same
    /// name, read by InvokeCmdCmdRequestMatchTimeUpdate, carries no arguments.
    /// </summary>
    public void CallRpcRequestMatchTimeUpdate(float t)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRequestMatchTimeUpdate called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRequestMatchTimeUpdate);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(t);
        SendRPCInternal(writer, 0, "RpcRequestMatchTimeUpdate");
    }

    /// <summary>
    /// Writes damage first and target second. A negative damage value survives the packed encoding
    /// and the (int) cast on the far side unchanged.
    /// </summary>
    public void CallRpcServerDamagePlayer(int damage, GameObject target)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcServerDamagePlayer called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcServerDamagePlayer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)damage);
        writer.Write(target);
        SendRPCInternal(writer, 0, "RpcServerDamagePlayer");
    }

    /// <summary>
    /// Sends a ship reference followed by an int array of hpHashes. The command with the same name,
    /// read by InvokeCmdCmdDamageManyParts, adds two packed ints after the array, so the two
    /// directions do not share a layout.
    /// </summary>
    public void CallRpcDamageManyParts(GameObject ship, int[] hpHashes)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDamageManyParts called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDamageManyParts);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, hpHashes);
        SendRPCInternal(writer, 0, "RpcDamageManyParts");
    }

    /// <summary>
    /// Sends a whole shipPart.DamageMessage through _WriteDamageMessage_shipPart. The same layout
    /// is read by _ReadDamageMessage_shipPart in the two standalone-part command handlers.
    /// </summary>
    public void CallRpcDamagePart(shipPart.DamageMessage dm)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDamagePart called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDamagePart);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteDamageMessage_shipPart(writer, dm);
        SendRPCInternal(writer, 0, "RpcDamagePart");
    }

    /// <summary>
    /// Puts the array first and the ship second, the reverse of CallRpcDamageManyParts. Each reader
    /// has to follow its own sender's order, not its neighbour's.
    /// </summary>
    public void CallRpcPropagateDamage(int[] killedPartIDs, GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPropagateDamage called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcPropagateDamage);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, killedPartIDs);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcPropagateDamage");
    }

    /// <summary>
    /// Sends cost as one packed int; negative values round-trip like any other int in this class.
    /// </summary>
    public void CallRpcAcceptRepairs(int cost)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAcceptRepairs called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAcceptRepairs);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)cost);
        SendRPCInternal(writer, 0, "RpcAcceptRepairs");
    }

    /// <summary>
    /// Sends t as one raw float.
    /// </summary>
    public void CallRpcRefuseRepairs(float t)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRefuseRepairs called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRefuseRepairs);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(t);
        SendRPCInternal(writer, 0, "RpcRefuseRepairs");
    }

    /// <summary>
    /// Uses channel 1 instead of 0. What that channel guarantees about delivery and ordering is set
    /// by the connection's channel configuration, not here. The payload is two part references:
    /// ship and p, then target and subTarget.
    /// </summary>
    public void CallRpcSyncTurretPartTarget(GameObject ship, ushort p, GameObject target, ushort subTarget)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncTurretPartTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncTurretPartTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(target);
        writer.WritePackedUInt32((uint)subTarget);
        SendRPCInternal(writer, 1, "RpcSyncTurretPartTarget");
    }

    /// <summary>
    /// Also uses channel 1, with one part reference and a player-style target reference. A null
    /// target goes out as id 0.
    /// </summary>
    public void CallRpcSyncTurretPlayerTarget(GameObject ship, ushort p, GameObject target)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncTurretPlayerTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncTurretPlayerTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(target);
        SendRPCInternal(writer, 1, "RpcSyncTurretPlayerTarget");
    }

    /// <summary>
    /// Uses channel 2, the only sender besides CallRpcSendSubVehiclePostion to use it. desiredRot
    /// is written as four raw floats and is not normalized on the way.
    /// </summary>
    public void CallRpcRotateTurret(GameObject ship, ushort p, Quaternion desiredRot)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRotateTurret called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRotateTurret);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(desiredRot);
        SendRPCInternal(writer, 2, "RpcRotateTurret");
    }

    /// <summary>
    /// Writes four values: globalLocation, pingType, fromCaptain and t. Here t is a packed int,
    /// unlike the float t in several other senders.
    /// </summary>
    public void CallRpcSyncIssuedPing(Vector3 globalLocation, int pingType, bool fromCaptain, int t)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncIssuedPing called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncIssuedPing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(globalLocation);
        writer.WritePackedUInt32((uint)pingType);
        writer.Write(fromCaptain);
        writer.WritePackedUInt32((uint)t);
        SendRPCInternal(writer, 0, "RpcSyncIssuedPing");
    }

    /// <summary>
    /// Sends globalLocation and pingType, the two values InvokeCmdCmdIssuePing reads. A received
    /// ping can therefore be passed on with its arguments unchanged.
    /// </summary>
    public void CallRpcIssuePing(Vector3 globalLocation, int pingType)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcIssuePing called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcIssuePing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(globalLocation);
        writer.WritePackedUInt32((uint)pingType);
        SendRPCInternal(writer, 0, "RpcIssuePing");
    }

    /// <summary>
    /// Sends one Vector3 as raw floats.
    /// </summary>
    public void CallRpcSummonPlayer(Vector3 v)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSummonPlayer called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSummonPlayer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(v);
        SendRPCInternal(writer, 0, "RpcSummonPlayer");
    }

    /// <summary>
    /// Writes ship, p, poi, i and onTarget, the same types in the same order that
    /// InvokeCmdCmdDetonateCannonShot reads. onTarget may be null, which goes out as id 0.
    /// </summary>
    public void CallRpcDetonateCannonShot(GameObject ship, ushort p, Vector3 poi, ushort i, GameObject onTarget)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDetonateCannonShot called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDetonateCannonShot);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(poi);
        writer.WritePackedUInt32((uint)i);
        writer.Write(onTarget);
        SendRPCInternal(writer, 0, "RpcDetonateCannonShot");
    }

    /// <summary>
    /// Sends the ship and p, the same pair InvokeCmdCmdFireCannon reads.
    /// </summary>
    public void CallRpcFireCannon(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireCannon called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFireCannon);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcFireCannon");
    }

    /// <summary>
    /// Sends one gun reference, matching what InvokeCmdCmdFireRailGun reads.
    /// </summary>
    public void CallRpcFireRailGun(GameObject gun)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireRailGun called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFireRailGun);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(gun);
        SendRPCInternal(writer, 0, "RpcFireRailGun");
    }

    /// <summary>
    /// Sends a ship reference and checkpointID, the same types and order that
    /// InvokeCmdCmdShipEnteredRaceCheckpoint reads.
    /// </summary>
    public void CallRpcSyncRaceCheckpoint(GameObject ship, int checkpointID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncRaceCheckpoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncRaceCheckpoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)checkpointID);
        SendRPCInternal(writer, 0, "RpcSyncRaceCheckpoint");
    }

    /// <summary>
    /// Sends routeID as a packed int and startTime as a raw float.
    /// </summary>
    public void CallRpcSyncRaceRoute(int routeID, float startTime)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncRaceRoute called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncRaceRoute);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)routeID);
        writer.Write(startTime);
        SendRPCInternal(writer, 0, "RpcSyncRaceRoute");
    }

    /// <summary>
    /// Writes x, y and cpIndex as packed ints, followed by an array of CargoDump.CargoGroup from
    /// _WriteArrayCargoGroup_None. A client must read the three ints before it can reach the array.
    /// </summary>
    public void CallRpcSendDumpConents(int x, int y, int cpIndex, CargoDump.CargoGroup[] groups)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendDumpConents called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSendDumpConents);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.WritePackedUInt32((uint)cpIndex);
        GeneratedNetworkCode._WriteArrayCargoGroup_None(writer, groups);
        SendRPCInternal(writer, 0, "RpcSendDumpConents");
    }

    /// <summary>
    /// Writes four packed ints and then one CargoGroup. The single group goes through
    /// _WriteCargoGroup_CargoDump rather than the array writer.
    /// </summary>
    public void CallRpcSyncDump(int x, int y, int cpIndex, int id, CargoDump.CargoGroup cost)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncDump called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncDump);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.WritePackedUInt32((uint)cpIndex);
        writer.WritePackedUInt32((uint)id);
        GeneratedNetworkCode._WriteCargoGroup_CargoDump(writer, cost);
        SendRPCInternal(writer, 0, "RpcSyncDump");
    }

    /// <summary>
    /// No payload. It shares its name with CallCmdSecondaryAttack near the top but has its own kRpc
    /// identifier.
    /// </summary>
    public void CallRpcSecondaryAttack()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSecondaryAttack called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSecondaryAttack);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcSecondaryAttack");
    }

    /// <summary>
    /// Sends the same grip bool and packed tool that CallCmdAdjustGrip sends, now from server to
    /// clients.
    /// </summary>
    public void CallRpcAdjustGrip(bool grip, int tool)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAdjustGrip called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAdjustGrip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(grip);
        writer.WritePackedUInt32((uint)tool);
        SendRPCInternal(writer, 0, "RpcAdjustGrip");
    }

    /// <summary>
    /// Writes player, grip, tool and equipment. Compared with CallRpcAdjustGrip it adds a player
    /// reference first and equipment last.
    /// </summary>
    public void CallRpcSyncTool(GameObject player, bool grip, int tool, int equipment)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncTool called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncTool);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(player);
        writer.Write(grip);
        writer.WritePackedUInt32((uint)tool);
        writer.WritePackedUInt32((uint)equipment);
        SendRPCInternal(writer, 0, "RpcSyncTool");
    }

    /// <summary>
    /// No payload; only the identifier and netId are sent.
    /// </summary>
    public void CallRpcPrimaryAttack()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPrimaryAttack called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcPrimaryAttack);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcPrimaryAttack");
    }

    /// <summary>
    /// Sends targetPoint as three raw floats, the same payload as CallCmdFireRevolver.
    /// </summary>
    public void CallRpcFireRevolver(Vector3 targetPoint)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireRevolver called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFireRevolver);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(targetPoint);
        SendRPCInternal(writer, 0, "RpcFireRevolver");
    }

    /// <summary>
    /// Sends the Vector3 p as three raw floats.
    /// </summary>
    public void CallRpcSetEscortPosition(Vector3 p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetEscortPosition called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetEscortPosition);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(p);
        SendRPCInternal(writer, 0, "RpcSetEscortPosition");
    }

    /// <summary>
    /// Sends a single bool, like CallCmdToggleVisibility.
    /// </summary>
    public void CallRpcToggleVisibility(bool state)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcToggleVisibility called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcToggleVisibility);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(state);
        SendRPCInternal(writer, 0, "RpcToggleVisibility");
    }

    /// <summary>
    /// Writes two part references, ship1 with part1 and then ship2 with part2. Because both pairs
    /// have the same types, the receiver must keep this order to avoid swapping the ends.
    /// </summary>
    public void CallRpcLinkJoints(GameObject ship1, ushort part1, GameObject ship2, ushort part2)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcLinkJoints called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcLinkJoints);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship1);
        writer.WritePackedUInt32((uint)part1);
        writer.Write(ship2);
        writer.WritePackedUInt32((uint)part2);
        SendRPCInternal(writer, 0, "RpcLinkJoints");
    }

    /// <summary>
    /// Sends only the ship reference. CallRpcEjectJoint just below adds p to name a single part.
    /// </summary>
    public void CallRpcEjectJoints(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEjectJoints called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcEjectJoints);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcEjectJoints");
    }

    /// <summary>
    /// Sends the ship and p.
    /// </summary>
    public void CallRpcEjectJoint(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEjectJoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcEjectJoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcEjectJoint");
    }

    /// <summary>
    /// Sends one ship reference, like CallCmdSetShipTeam.
    /// </summary>
    public void CallRpcSetShipTeam(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetShipTeam called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetShipTeam);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcSetShipTeam");
    }

    /// <summary>
    /// Sends reason as one packed int.
    /// </summary>
    public void CallRpcSelfKick(int reason)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSelfKick called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSelfKick);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)reason);
        SendRPCInternal(writer, 0, "RpcSelfKick");
    }

    /// <summary>
    /// Same ship-and-p payload as CallCmdDestroyPoon2, sent from server to clients.
    /// </summary>
    public void CallRpcDestroyPoon2(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyPoon2 called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDestroyPoon2);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcDestroyPoon2");
    }

    /// <summary>
    /// Same six values and order as CallCmdAttachToTree2: ship, p, x, y, treeID, localPoint.
    /// </summary>
    public void CallRpcAttachToTree2(GameObject ship, ushort p, ushort x, ushort y, int treeID, Vector3 localPoint)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAttachToTree2 called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAttachToTree2);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.WritePackedUInt32((uint)treeID);
        writer.Write(localPoint);
        SendRPCInternal(writer, 0, "RpcAttachToTree2");
    }

    /// <summary>
    /// Same order as CallCmdAttachHarpoon2: poonShip, p1, targetShip, p2, pos.
    /// </summary>
    public void CallRpcAttachHarpoon2(GameObject poonShip, ushort p1, GameObject targetShip, ushort p2, Vector3 pos)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAttachHarpoon2 called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAttachHarpoon2);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(poonShip);
        writer.WritePackedUInt32((uint)p1);
        writer.Write(targetShip);
        writer.WritePackedUInt32((uint)p2);
        writer.Write(pos);
        SendRPCInternal(writer, 0, "RpcAttachHarpoon2");
    }

    /// <summary>
    /// Sends a ship reference followed by one bool.
    /// </summary>
    public void CallRpcShareOwnership(GameObject ship, bool setCosmetics)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShareOwnership called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcShareOwnership);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.Write(setCosmetics);
        SendRPCInternal(writer, 0, "RpcShareOwnership");
    }

    /// <summary>
    /// Sends a ship reference followed by an int array written by _WriteArrayInt32_None.
    /// </summary>
    public void CallRpcSetShipCosmetics(GameObject ship, int[] cosmetics)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetShipCosmetics called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetShipCosmetics);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, cosmetics);
        SendRPCInternal(writer, 0, "RpcSetShipCosmetics");
    }

    /// <summary>
    /// Sends two references, ship and then pilot. A null pilot goes out as id 0 and is read back as
    /// null.
    /// </summary>
    public void CallRpcSetPilot(GameObject ship, GameObject pilot)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetPilot called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetPilot);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.Write(pilot);
        SendRPCInternal(writer, 0, "RpcSetPilot");
    }

    /// <summary>
    /// x and y are ushort, and seed is a signed int. A seed with the top bit set, such as -123,
    /// round-trips correctly but takes five bytes.
    /// </summary>
    public void CallRpcRollCellResources(ushort x, ushort y, int seed)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRollCellResources called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRollCellResources);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.WritePackedUInt32((uint)seed);
        SendRPCInternal(writer, 0, "RpcRollCellResources");
    }

    /// <summary>
    /// Sends one Vector3 as raw floats.
    /// </summary>
    public void CallRpcTeleport(Vector3 v)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTeleport called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcTeleport);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(v);
        SendRPCInternal(writer, 0, "RpcTeleport");
    }

    /// <summary>
    /// Writes x and y as packed ushorts, then the TreeSyncBatch array, so all entries in one
    /// message share the same x and y.
    /// </summary>
    public void CallRpcSyncMultipleTreeDamage(ushort x, ushort y, TreeSyncBatch[] batch)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncMultipleTreeDamage called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncMultipleTreeDamage);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        GeneratedNetworkCode._WriteArrayTreeSyncBatch_None(writer, batch);
        SendRPCInternal(writer, 0, "RpcSyncMultipleTreeDamage");
    }

    /// <summary>
    /// Sends a single shipPart.SyncMessage through _WriteSyncMessage_shipPart.
    /// </summary>
    public void CallRpcSendSyncBatch(shipPart.SyncMessage syncMessage)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendSyncBatch called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSendSyncBatch);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteSyncMessage_shipPart(writer, syncMessage);
        SendRPCInternal(writer, 0, "RpcSendSyncBatch");
    }

    /// <summary>
    /// Writes the reason string, then progress and outOf as separate raw floats. Any ratio, such as
    /// 3 of 12, is left to the receiver to compute.
    /// </summary>
    public void CallRpcSetSyncProgress(string reason, float progress, float outOf)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetSyncProgress called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetSyncProgress);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(reason);
        writer.Write(progress);
        writer.Write(outOf);
        SendRPCInternal(writer, 0, "RpcSetSyncProgress");
    }

    /// <summary>
    /// No payload.
    /// </summary>
    public void CallRpcExtractingFortFailed()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcExtractingFortFailed called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcExtractingFortFailed);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcExtractingFortFailed");
    }

    /// <summary>
    /// No payload; clients learn only that this object sent it.
    /// </summary>
    public void CallRpcAskForPreferedSpawn()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAskForPreferedSpawn called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAskForPreferedSpawn);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcAskForPreferedSpawn");
    }

    /// <summary>
    /// No payload.
    /// </summary>
    public void CallRpcRedeployAccepted()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRedeployAccepted called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRedeployAccepted);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcRedeployAccepted");
    }

    /// <summary>
    /// Writes reason as a packed int, then value as a raw float.
    /// </summary>
    public void CallRpcServerRequestFailed(int reason, float value)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcServerRequestFailed called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcServerRequestFailed);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)reason);
        writer.Write(value);
        SendRPCInternal(writer, 0, "RpcServerRequestFailed");
    }

    /// <summary>
    /// Writes totalAcquiredBounty, then ship, then totalCollectedBounty. The two ints sit on either
    /// side of the reference, so a reader must not group them together.
    /// </summary>
    public void CallRpcPostGameStats(int totalAcquiredBounty, GameObject ship, int totalCollectedBounty)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPostGameStats called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcPostGameStats);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)totalAcquiredBounty);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)totalCollectedBounty);
        SendRPCInternal(writer, 0, "RpcPostGameStats");
    }

    /// <summary>
    /// Writes the haul array first, then reason, collectedBounty and acquiredBounty as packed ints.
    /// This bounty order is the reverse of CallRpcPostGameStats, where acquired comes before
    /// collected.
    /// </summary>
    public void CallRpcSendCargoHaul(int[] haul, int reason, int collectedBounty, int acquiredBounty)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendCargoHaul called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSendCargoHaul);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, haul);
        writer.WritePackedUInt32((uint)reason);
        writer.WritePackedUInt32((uint)collectedBounty);
        writer.WritePackedUInt32((uint)acquiredBounty);
        SendRPCInternal(writer, 0, "RpcSendCargoHaul");
    }

    /// <summary>
    /// Sends an array of IslandOwnerSync written by _WriteArrayIslandOwnerSync_None.
    /// </summary>
    public void CallRpcSyncIslandOwners(IslandOwnerSync[] owners)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncIslandOwners called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncIslandOwners);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayIslandOwnerSync_None(writer, owners);
        SendRPCInternal(writer, 0, "RpcSyncIslandOwners");
    }

    /// <summary>
    /// No payload. CallRpcFinishResync further down is the sender that carries a newHomeShip
    /// reference.
    /// </summary>
    public void CallRpcStartResync()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartResync called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStartResync);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcStartResync");
    }

    /// <summary>
    /// Writes three arrays one after another: x, y and influences. Each goes through its own writer
    /// call, so the receiver must read all three in this order.
    /// </summary>
    public void CallRpcSyncCellInfluence(int[] x, int[] y, CellData.ClanInfluence[] influences)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncCellInfluence called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncCellInfluence);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, x);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, y);
        GeneratedNetworkCode._WriteArrayClanInfluence_None(writer, influences);
        SendRPCInternal(writer, 0, "RpcSyncCellInfluence");
    }

    /// <summary>
    /// Sends one ship reference.
    /// </summary>
    public void CallRpcSyncPirateKing(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncPirateKing called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncPirateKing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcSyncPirateKing");
    }

    /// <summary>
    /// Sends one ship reference.
    /// </summary>
    public void CallRpcSaveShipForSolo(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSaveShipForSolo called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSaveShipForSolo);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcSaveShipForSolo");
    }

    /// <summary>
    /// No payload.
    /// </summary>
    public void CallRpcStopOrbiting()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStopOrbiting called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStopOrbiting);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcStopOrbiting");
    }

    /// <summary>
    /// Sends x and y as signed packed ints.
    /// </summary>
    public void CallRpcSyncInstallationLocation(int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncInstallationLocation called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncInstallationLocation);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        SendRPCInternal(writer, 0, "RpcSyncInstallationLocation");
    }

    /// <summary>
    /// Sends two references, ship and then target. Either one may be null and would arrive as null.
    /// </summary>
    public void CallRpcSyncShipAttackTarget(GameObject ship, GameObject target)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncShipAttackTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncShipAttackTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.Write(target);
        SendRPCInternal(writer, 0, "RpcSyncShipAttackTarget");
    }

    /// <summary>
    /// Sends tod as a raw float.
    /// </summary>
    public void CallRpcSetTimeOfDay(float tod)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetTimeOfDay called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetTimeOfDay);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(tod);
        SendRPCInternal(writer, 0, "RpcSetTimeOfDay");
    }

    /// <summary>
    /// Sends an array of Contracts.QuickContract. The command with the same name carries three ints
    /// instead.
    /// </summary>
    public void CallRpcRequestProviderContracts(Contracts.QuickContract[] contracts)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRequestProviderContracts called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRequestProviderContracts);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayQuickContract_None(writer, contracts);
        SendRPCInternal(writer, 0, "RpcRequestProviderContracts");
    }

    /// <summary>
    /// Writes a single QuickContract through _WriteQuickContract_Contracts, then the ship
    /// reference, then toSlot as a packed int.
    /// </summary>
    public void CallRpcAssignContract(Contracts.QuickContract playerContract, GameObject ship, int toSlot)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAssignContract called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAssignContract);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteQuickContract_Contracts(writer, playerContract);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)toSlot);
        SendRPCInternal(writer, 0, "RpcAssignContract");
    }

    /// <summary>
    /// Sends the int a in packed form.
    /// </summary>
    public void CallRpcSyncBonusInfluenceActivity(int a)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncBonusInfluenceActivity called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncBonusInfluenceActivity);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)a);
        SendRPCInternal(writer, 0, "RpcSyncBonusInfluenceActivity");
    }

    /// <summary>
    /// Sends a ship reference and checkID. checkID is encoded the same way as in
    /// CallCmdShipCheckIn.
    /// </summary>
    public void CallRpcDoYouHaveThisShip(GameObject ship, int checkID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDoYouHaveThisShip called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDoYouHaveThisShip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)checkID);
        SendRPCInternal(writer, 0, "RpcDoYouHaveThisShip");
    }

    /// <summary>
    /// Writes ship, then x and y as packed ints.
    /// </summary>
    public void CallRpcSyncJourneyTarget(GameObject ship, int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncJourneyTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncJourneyTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        SendRPCInternal(writer, 0, "RpcSyncJourneyTarget");
    }

    /// <summary>
    /// Sends a ship reference followed by a ushort array written by _WriteArrayUInt16_None.
    /// </summary>
    public void CallRpcSyncAllAirshipHPs(GameObject ship, ushort[] hps)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncAllAirshipHPs called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncAllAirshipHPs);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        GeneratedNetworkCode._WriteArrayUInt16_None(writer, hps);
        SendRPCInternal(writer, 0, "RpcSyncAllAirshipHPs");
    }

    /// <summary>
    /// Sends resourceCosts as an int array.
    /// </summary>
    public void CallRpcChargeCaptain(int[] resourceCosts)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcChargeCaptain called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcChargeCaptain);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, resourceCosts);
        SendRPCInternal(writer, 0, "RpcChargeCaptain");
    }

    /// <summary>
    /// Sends two references, lobbyPlayer and then player.
    /// </summary>
    public void CallRpcLinkPlayers(GameObject lobbyPlayer, GameObject player)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcLinkPlayers called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcLinkPlayers);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(lobbyPlayer);
        writer.Write(player);
        SendRPCInternal(writer, 0, "RpcLinkPlayers");
    }

    /// <summary>
    /// Sends one reference, newHomeShip, which may be null.
    /// </summary>
    public void CallRpcFinishResync(GameObject newHomeShip)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFinishResync called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFinishResync);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(newHomeShip);
        SendRPCInternal(writer, 0, "RpcFinishResync");
    }

    /// <summary>
    /// Writes a player reference, then damage as a packed int.
    /// </summary>
    public void CallRpcSyncHP(GameObject player, int damage)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncHP called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncHP);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(player);
        writer.WritePackedUInt32((uint)damage);
        SendRPCInternal(writer, 0, "RpcSyncHP");
    }

    /// <summary>
    /// Writes a player reference, then x and y.
    /// </summary>
    public void CallRpcSyncCell(GameObject player, int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncCell called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncCell);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(player);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        SendRPCInternal(writer, 0, "RpcSyncCell");
    }

    /// <summary>
    /// Same four values as CallCmdSyncDroneSwarmTarget: ship, p, targetShip, targetPart.
    /// </summary>
    public void CallRpcSyncDroneSwarmTarget(GameObject ship, ushort p, GameObject targetShip, ushort targetPart)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncDroneSwarmTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncDroneSwarmTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(targetShip);
        writer.WritePackedUInt32((uint)targetPart);
        SendRPCInternal(writer, 0, "RpcSyncDroneSwarmTarget");
    }

    /// <summary>
    /// Same payload as CallCmdDeployDrone: ship, p, byte droneIndex and a normal vector.
    /// </summary>
    public void CallRpcDeployDrone(GameObject ship, ushort p, byte droneIndex, Vector3 normal)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDeployDrone called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDeployDrone);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)droneIndex);
        writer.Write(normal);
        SendRPCInternal(writer, 0, "RpcDeployDrone");
    }

    /// <summary>
    /// Sends the ship and p, the same pair as CallCmdReverseDrone.
    /// </summary>
    public void CallRpcReverseDrone(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcReverseDrone called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcReverseDrone);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcReverseDrone");
    }

    /// <summary>
    /// Same as CallCmdFireDrone, with droneIndex as an int rather than a byte.
    /// </summary>
    public void CallRpcFireDrone(GameObject ship, ushort p, int droneIndex, Vector3 hitPoint)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireDrone called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFireDrone);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)droneIndex);
        writer.Write(hitPoint);
        SendRPCInternal(writer, 0, "RpcFireDrone");
    }

    /// <summary>
    /// Sends a ship reference followed by bounty as a packed int.
    /// </summary>
    public void CallRpcSyncBounty(GameObject ship, int bounty)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncBounty called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncBounty);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)bounty);
        SendRPCInternal(writer, 0, "RpcSyncBounty");
    }

    /// <summary>
    /// Sends one ship reference.
    /// </summary>
    public void CallRpcSyncInstallationShip(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncInstallationShip called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncInstallationShip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcSyncInstallationShip");
    }

    /// <summary>
    /// Writes ship, then x and y. CallRpcSyncCellDefense just below has the identical layout under
    /// a different identifier.
    /// </summary>
    public void CallRpcIslandDefenderShip(GameObject ship, int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcIslandDefenderShip called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcIslandDefenderShip);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        SendRPCInternal(writer, 0, "RpcIslandDefenderShip");
    }

    /// <summary>
    /// Same layout as CallRpcIslandDefenderShip: ship, cellLocationX, cellLocationY.
    /// </summary>
    public void CallRpcSyncCellDefense(GameObject ship, int cellLocationX, int cellLocationY)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncCellDefense called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncCellDefense);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)cellLocationX);
        writer.WritePackedUInt32((uint)cellLocationY);
        SendRPCInternal(writer, 0, "RpcSyncCellDefense");
    }

    /// <summary>
    /// Writes damageMult as a raw float, effect as a packed int, then hpMult as a raw float. The
    /// overload that takes syncEffects.ShipBuffEffects near the end converts the enum to int and
    /// calls this method.
    /// </summary>
    public void CallRpcSyncBuff(GameObject ship, float damageMult, int effect, float hpMult)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncBuff called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSyncBuff);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.Write(damageMult);
        writer.WritePackedUInt32((uint)effect);
        writer.Write(hpMult);
        SendRPCInternal(writer, 0, "RpcSyncBuff");
    }

    /// <summary>
    /// No payload.
    /// </summary>
    public void CallRpcGenericConfirmation()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcGenericConfirmation called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcGenericConfirmation);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcGenericConfirmation");
    }

    /// <summary>
    /// Sends one ship reference.
    /// </summary>
    public void CallRpcRequestAirshipCompleteConfirmation(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRequestAirshipCompleteConfirmation called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRequestAirshipCompleteConfirmation);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcRequestAirshipCompleteConfirmation");
    }

    /// <summary>
    /// Sends x and y as packed ints.
    /// </summary>
    public void CallRpcSendExtractionPoint(int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendExtractionPoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSendExtractionPoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        SendRPCInternal(writer, 0, "RpcSendExtractionPoint");
    }

    /// <summary>
    /// Sends mt as a raw float.
    /// </summary>
    public void CallRpcReleaseAllPlayers(float mt)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcReleaseAllPlayers called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcReleaseAllPlayers);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(mt);
        SendRPCInternal(writer, 0, "RpcReleaseAllPlayers");
    }

    /// <summary>
    /// The first of the receiving handlers, with the static shape the library calls: the object the
    /// message targets, and a reader already past the header and netId. It reads two packed ints
    /// and calls CmdSetCell. C# evaluates arguments from left to right, so the two reads take the
    /// values in the order the sender wrote them.
    /// </summary>
    protected static void InvokeCmdCmdSetCell(NetworkBehaviour obj, NetworkReader reader)
    {
        // A command only makes sense on the server. Anywhere else the message is logged and its
        // payload is left unread.
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetCell called on client.");
        }
        else
            ((commands)obj).CmdSetCell((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads two Vector3 values in order: the first one read becomes the first argument.
    /// </summary>
    protected static void InvokeCmdCmdLaunchHookGrappling(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdLaunchHookGrappling called on client.");
        }
        else
            ((commands)obj).CmdLaunchHookGrappling(reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// No payload to read. The cast to commands assumes the message was dispatched to a commands
    /// component.
    /// </summary>
    protected static void InvokeCmdCmdGrapplingHit(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdGrapplingHit called on client.");
        }
        else
            ((commands)obj).CmdGrapplingHit();
    }

    /// <summary>
    /// Reads a GameObject, then a ushort part number. The (ushort) cast keeps only the low 16 bits,
    /// so a sent value of 65537 would arrive as 1.
    /// </summary>
    protected static void InvokeCmdCmdFinishSmelt(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFinishSmelt called on client.");
        }
        else
            ((commands)obj).CmdFinishSmelt(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same ship-and-part read as InvokeCmdCmdFinishSmelt, passed to CmdRequestRefineryParcel.
    /// </summary>
    protected static void InvokeCmdCmdRequestRefineryParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestRefineryParcel called on client.");
        }
        else
            ((commands)obj).CmdRequestRefineryParcel(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same two reads, passed to CmdRequestAddRefineryParcel.
    /// </summary>
    protected static void InvokeCmdCmdRequestAddRefineryParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestAddRefineryParcel called on client.");
        }
        else
            ((commands)obj).CmdRequestAddRefineryParcel(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one raw float. InvokeRpcRpcPing reads the same single float in the other direction.
    /// </summary>
    protected static void InvokeCmdCmdPing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPing called on client.");
        }
        else
            ((commands)obj).CmdPing(reader.ReadSingle());
    }

    /// <summary>
    /// Reads a part reference. InvokeCmdCmdIncrementToolCount just below reads the identical
    /// layout.
    /// </summary>
    protected static void InvokeCmdCmdDecrementToolCount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDecrementToolCount called on client.");
        }
        else
            ((commands)obj).CmdDecrementToolCount(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same ship-and-part layout as the decrement handler above.
    /// </summary>
    protected static void InvokeCmdCmdIncrementToolCount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdIncrementToolCount called on client.");
        }
        else
            ((commands)obj).CmdIncrementToolCount(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a part reference followed by one raw float.
    /// </summary>
    protected static void InvokeCmdCmdDecrementScrap(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDecrementScrap called on client.");
        }
        else
            ((commands)obj).CmdDecrementScrap(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads a part reference followed by a bool.
    /// </summary>
    protected static void InvokeCmdCmdSendDoorState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendDoorState called on client.");
        }
        else
            ((commands)obj).CmdSendDoorState(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Same three reads as InvokeCmdCmdSendDoorState, in the same order.
    /// </summary>
    protected static void InvokeCmdCmdSendLightState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendLightState called on client.");
        }
        else
            ((commands)obj).CmdSendLightState(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads an int and then two shorts, each from a packed uint. The (short) cast restores
    /// negatives: a sent -3 travels as 4294967293 and the cast turns its low 16 bits back into -3.
    /// </summary>
    protected static void InvokeCmdCmdDamageTree(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDamageTree called on client.");
        }
        else
            ((commands)obj).CmdDamageTree((int)reader.ReadPackedUInt32(), (short)reader.ReadPackedUInt32(), (short)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a packed int and then a Vector3, the reverse of the order used by
    /// InvokeCmdCmdRequestParcel.
    /// </summary>
    protected static void InvokeCmdCmdMoveParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMoveParcel called on client.");
        }
        else
            ((commands)obj).CmdMoveParcel((int)reader.ReadPackedUInt32(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeCmdCmdMissingCargoMove(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMissingCargoMove called on client.");
        }
        else
            ((commands)obj).CmdMissingCargoMove((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads three packed ints and then a GameObject. InvokeCmdCmdSetContractProgress just below
    /// reads the same layout.
    /// </summary>
    protected static void InvokeCmdCmdIncreaseContractProgress(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdIncreaseContractProgress called on client.");
        }
        else
            ((commands)obj).CmdIncreaseContractProgress((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Same four reads as the increase handler above, passed to CmdSetContractProgress.
    /// </summary>
    protected static void InvokeCmdCmdSetContractProgress(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetContractProgress called on client.");
        }
        else
            ((commands)obj).CmdSetContractProgress((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads two packed ints and then a GameObject.
    /// </summary>
    protected static void InvokeCmdCmdHuntShipDefeated(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdHuntShipDefeated called on client.");
        }
        else
            ((commands)obj).CmdHuntShipDefeated((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads two packed ints.
    /// </summary>
    protected static void InvokeCmdCmdRequestHuntSpawn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestHuntSpawn called on client.");
        }
        else
            ((commands)obj).CmdRequestHuntSpawn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a parcel id, in that order.
    /// </summary>
    protected static void InvokeCmdCmdAddCargoToPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAddCargoToPad called on client.");
        }
        else
            ((commands)obj).CmdAddCargoToPad(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same layout as InvokeCmdCmdAddCargoToPad.
    /// </summary>
    protected static void InvokeCmdCmdMissingCargoAddCargoToPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMissingCargoAddCargoToPad called on client.");
        }
        else
            ((commands)obj).CmdMissingCargoAddCargoToPad(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same ship, p and int layout.
    /// </summary>
    protected static void InvokeCmdCmdDestroyParcelOnPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyParcelOnPad called on client.");
        }
        else
            ((commands)obj).CmdDestroyParcelOnPad(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeCmdCmdDestroyParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyParcel called on client.");
        }
        else
            ((commands)obj).CmdDestroyParcel((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and an int, the same order that CallRpcTakeCargoFromPad writes.
    /// </summary>
    protected static void InvokeCmdCmdTakeCargoFromPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTakeCargoFromPad called on client.");
        }
        else
            ((commands)obj).CmdTakeCargoFromPad(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the int first and the part reference after, unlike the other cargo-pad handlers, which
    /// start with the ship.
    /// </summary>
    protected static void InvokeCmdCmdMissingCargoTakenFromPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMissingCargoTakenFromPad called on client.");
        }
        else
            ((commands)obj).CmdMissingCargoTakenFromPad((int)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a Vector3 and then a packed int, with no parcel id before them as the Rpc of the same
    /// name has.
    /// </summary>
    protected static void InvokeCmdCmdRequestParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestParcel called on client.");
        }
        else
            ((commands)obj).CmdRequestParcel(reader.ReadVector3(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeCmdCmdRequestParcelToInventory(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestParcelToInventory called on client.");
        }
        else
            ((commands)obj).CmdRequestParcelToInventory((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeCmdCmdRequestParcelPickup(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestParcelPickup called on client.");
        }
        else
            ((commands)obj).CmdRequestParcelPickup((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeCmdCmdMissingCargoPickedup(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMissingCargoPickedup called on client.");
        }
        else
            ((commands)obj).CmdMissingCargoPickedup((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a bool.
    /// </summary>
    protected static void InvokeCmdCmdSendActiveState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendActiveState called on client.");
        }
        else
            ((commands)obj).CmdSendActiveState(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads ship, p and a bool. InvokeCmdCmdSpoolRight reads the identical layout.
    /// </summary>
    protected static void InvokeCmdCmdSpoolLeft(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpoolLeft called on client.");
        }
        else
            ((commands)obj).CmdSpoolLeft(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Same three reads as the left-spool handler.
    /// </summary>
    protected static void InvokeCmdCmdSpoolRight(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpoolRight called on client.");
        }
        else
            ((commands)obj).CmdSpoolRight(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdTurretMountRequest(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTurretMountRequest called on client.");
        }
        else
            ((commands)obj).CmdTurretMountRequest(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a second GameObject. The second reference arrives as null if the server
    /// cannot resolve its id.
    /// </summary>
    protected static void InvokeCmdCmdTurretDismount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTurretDismount called on client.");
        }
        else
            ((commands)obj).CmdTurretDismount(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdMountRideable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMountRideable called on client.");
        }
        else
            ((commands)obj).CmdMountRideable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a bool.
    /// </summary>
    protected static void InvokeCmdCmdToggleHandsFreeRideable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdToggleHandsFreeRideable called on client.");
        }
        else
            ((commands)obj).CmdToggleHandsFreeRideable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdDismountRideable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDismountRideable called on client.");
        }
        else
            ((commands)obj).CmdDismountRideable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads two part references in order: a ship and part number, then a second ship and part
    /// number.
    /// </summary>
    protected static void InvokeCmdCmdDockSubVehicle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDockSubVehicle called on client.");
        }
        else
            ((commands)obj).CmdDockSubVehicle(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a whole SubVehiclePositionMessage through GeneratedNetworkCode, and
    /// CallRpcSendSubVehiclePostion writes the matching layout. The reader and writer have to agree
    /// field for field.
    /// </summary>
    protected static void InvokeCmdCmdSendSubVehiclePosition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendSubVehiclePosition called on client.");
        }
        else
            ((commands)obj).CmdSendSubVehiclePosition(GeneratedNetworkCode._ReadSubVehiclePositionMessage_SubVehicle(reader));
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdMountTurnable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMountTurnable called on client.");
        }
        else
            ((commands)obj).CmdMountTurnable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdDismountTurnable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDismountTurnable called on client.");
        }
        else
            ((commands)obj).CmdDismountTurnable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a single GameObject with no part number.
    /// </summary>
    protected static void InvokeCmdCmdActivateNetworkPart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdActivateNetworkPart called on client.");
        }
        else
            ((commands)obj).CmdActivateNetworkPart(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdActivate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdActivate called on client.");
        }
        else
            ((commands)obj).CmdActivate(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdActivateFromClient(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdActivateFromClient called on client.");
        }
        else
            ((commands)obj).CmdActivateFromClient(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdActivateGyro(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdActivateGyro called on client.");
        }
        else
            ((commands)obj).CmdActivateGyro(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdWheelMountRequest(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdWheelMountRequest called on client.");
        }
        else
            ((commands)obj).CmdWheelMountRequest(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a GameObject, the same layout as CallRpcDismountWheel writes.
    /// </summary>
    protected static void InvokeCmdCmdWheelDismount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdWheelDismount called on client.");
        }
        else
            ((commands)obj).CmdWheelDismount(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdEndMagDriveCharge(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdEndMagDriveCharge called on client.");
        }
        else
            ((commands)obj).CmdEndMagDriveCharge(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// No arguments, even though CallRpcRequestMatchTimeUpdate sends a float in the other
    /// direction.
    /// </summary>
    protected static void InvokeCmdCmdRequestMatchTimeUpdate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestMatchTimeUpdate called on client.");
        }
        else
            ((commands)obj).CmdRequestMatchTimeUpdate();
    }

    /// <summary>
    /// Reads a DamageMessage through _ReadDamageMessage_shipPart, the same layout CallRpcDamagePart
    /// writes.
    /// </summary>
    protected static void InvokeCmdCmdDamageStandalonePart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDamageStandalonePart called on client.");
        }
        else
            ((commands)obj).CmdDamageStandalonePart(GeneratedNetworkCode._ReadDamageMessage_shipPart(reader));
    }

    /// <summary>
    /// Same DamageMessage read as the handler above, passed to CmdDamageStandalonePartNoGrief.
    /// </summary>
    protected static void InvokeCmdCmdDamageStandalonePartNoGrief(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDamageStandalonePartNoGrief called on client.");
        }
        else
            ((commands)obj).CmdDamageStandalonePartNoGrief(GeneratedNetworkCode._ReadDamageMessage_shipPart(reader));
    }

    /// <summary>
    /// Reads a ship, an int array and then two packed ints. The array read must finish before the
    /// ints can be reached.
    /// </summary>
    protected static void InvokeCmdCmdDamageManyParts(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDamageManyParts called on client.");
        }
        else
            ((commands)obj).CmdDamageManyParts(reader.ReadGameObject(), GeneratedNetworkCode._ReadArrayInt32_None(reader), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a ship, an int array, a second GameObject and a ushort, in that order.
    /// </summary>
    protected static void InvokeCmdCmdDamageManyPartsWithProjectile(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDamageManyPartsWithProjectile called on client.");
        }
        else
            ((commands)obj).CmdDamageManyPartsWithProjectile(reader.ReadGameObject(), GeneratedNetworkCode._ReadArrayInt32_None(reader), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one ship reference.
    /// </summary>
    protected static void InvokeCmdCmdRequestShipRepairs(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestShipRepairs called on client.");
        }
        else
            ((commands)obj).CmdRequestShipRepairs(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads one ship reference.
    /// </summary>
    protected static void InvokeCmdCmdRequestShipDestruction(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestShipDestruction called on client.");
        }
        else
            ((commands)obj).CmdRequestShipDestruction(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads one GameObject.
    /// </summary>
    protected static void InvokeCmdCmdRequestToolRefill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestToolRefill called on client.");
        }
        else
            ((commands)obj).CmdRequestToolRefill(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads one GameObject.
    /// </summary>
    protected static void InvokeCmdCmdRequestScrapRefill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestScrapRefill called on client.");
        }
        else
            ((commands)obj).CmdRequestScrapRefill(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads two part references, the same order CallRpcSyncTurretPartTarget writes.
    /// </summary>
    protected static void InvokeCmdCmdSyncTurretPartTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSyncTurretPartTarget called on client.");
        }
        else
            ((commands)obj).CmdSyncTurretPartTarget(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a part reference and then a target GameObject.
    /// </summary>
    protected static void InvokeCmdCmdSyncTurretPlayerTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSyncTurretPlayerTarget called on client.");
        }
        else
            ((commands)obj).CmdSyncTurretPlayerTarget(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads a part reference and then a Quaternion of four raw floats.
    /// </summary>
    protected static void InvokeCmdCmdRotateTurret(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRotateTurret called on client.");
        }
        else
            ((commands)obj).CmdRotateTurret(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadQuaternion());
    }

    /// <summary>
    /// Reads a Vector3 and then a packed int.
    /// </summary>
    protected static void InvokeCmdCmdIssuePing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdIssuePing called on client.");
        }
        else
            ((commands)obj).CmdIssuePing(reader.ReadVector3(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeCmdCmdFireCannon(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireCannon called on client.");
        }
        else
            ((commands)obj).CmdFireCannon(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads five values: ship, p, a Vector3, a ushort and a GameObject, matching
    /// CallRpcDetonateCannonShot.
    /// </summary>
    protected static void InvokeCmdCmdDetonateCannonShot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDetonateCannonShot called on client.");
        }
        else
            ((commands)obj).CmdDetonateCannonShot(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadVector3(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads one GameObject.
    /// </summary>
    protected static void InvokeCmdCmdFireRailGun(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireRailGun called on client.");
        }
        else
            ((commands)obj).CmdFireRailGun(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads a ship and a packed int.
    /// </summary>
    protected static void InvokeCmdCmdShipEnteredRaceCheckpoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdShipEnteredRaceCheckpoint called on client.");
        }
        else
            ((commands)obj).CmdShipEnteredRaceCheckpoint(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The first client-side handler. It checks NetworkClient.active, because an Rpc only makes
    /// sense where a client runs, and it reads a single GameObject.
    /// </summary>
    protected static void InvokeRpcRpcAttachAux(NetworkBehaviour obj, NetworkReader reader)
    {
        // On a process with no client the message is logged and its payload is left unread.
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAttachAux called on server.");
        }
        else
            ((commands)obj).RpcAttachAux(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeRpcRpcRewardReputation(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcRewardReputation called on server.");
        }
        else
            ((commands)obj).RpcRewardReputation((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcStartConfirmation(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartConfirmation called on server.");
        }
        else
            ((commands)obj).RpcStartConfirmation();
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcBounceTest(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBounceTest called on server.");
        }
        else
            ((commands)obj).RpcBounceTest();
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcSoloTest(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSoloTest called on server.");
        }
        else
            ((commands)obj).RpcSoloTest();
    }

    /// <summary>
    /// Reads a packed int, an int array, a bool and then a packed 64-bit value, in that order. The
    /// 64-bit read uses the wider packed form, so it must match a 64-bit write on the sender.
    /// </summary>
    protected static void InvokeRpcRpcSyncAllies(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncAllies called on server.");
        }
        else
            ((commands)obj).RpcSyncAllies((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayInt32_None(reader), reader.ReadBoolean(), reader.ReadPackedUInt64());
    }

    /// <summary>
    /// Reads a GameObject and then a bool.
    /// </summary>
    protected static void InvokeRpcRpcAddAlly(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddAlly called on server.");
        }
        else
            ((commands)obj).RpcAddAlly(reader.ReadGameObject(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads damage as a packed int and then a GameObject.
    /// </summary>
    protected static void InvokeRpcRpcSendPlayerDamage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendPlayerDamage called on server.");
        }
        else
            ((commands)obj).RpcSendPlayerDamage((int)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcOrbitYourShip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcOrbitYourShip called on server.");
        }
        else
            ((commands)obj).RpcOrbitYourShip();
    }

    /// <summary>
    /// Reads six values in order: a GameObject, a Quaternion, a Vector3, a SaveData3 through
    /// GeneratedNetworkCode, a bool and a packed int. Each later read depends on every earlier one
    /// consuming exactly its bytes.
    /// </summary>
    protected static void InvokeRpcRpcBuildAirship(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBuildAirship called on server.");
        }
        else
            ((commands)obj).RpcBuildAirship(reader.ReadGameObject(), reader.ReadQuaternion(), reader.ReadVector3(), GeneratedNetworkCode._ReadSaveData3_None(reader), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a ship reference and a packed int.
    /// </summary>
    protected static void InvokeRpcRpcFirstSetShipTeam(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFirstSetShipTeam called on server.");
        }
        else
            ((commands)obj).RpcFirstSetShipTeam(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a string, a GameObject and then a packed int.
    /// </summary>
    protected static void InvokeRpcRpcSendChatMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendChatMessage called on server.");
        }
        else
            ((commands)obj).RpcSendChatMessage(reader.ReadString(), reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeRpcRpcStartEarlyEnd(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartEarlyEnd called on server.");
        }
        else
            ((commands)obj).RpcStartEarlyEnd((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcEndEarlyEnd(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEndEarlyEnd called on server.");
        }
        else
            ((commands)obj).RpcEndEarlyEnd();
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeRpcRpcSyncVictoryPoints(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncVictoryPoints called on server.");
        }
        else
            ((commands)obj).RpcSyncVictoryPoints((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads two GameObjects, a ushort, a Vector3 and a Quaternion.
    /// </summary>
    protected static void InvokeRpcRpcSendDropable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendDropable called on server.");
        }
        else
            ((commands)obj).RpcSendDropable(reader.ReadGameObject(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadQuaternion());
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcMeleeHitEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMeleeHitEffect called on server.");
        }
        else
            ((commands)obj).RpcMeleeHitEffect();
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcSecMeleeHitEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSecMeleeHitEffect called on server.");
        }
        else
            ((commands)obj).RpcSecMeleeHitEffect();
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcEarlyReload(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEarlyReload called on server.");
        }
        else
            ((commands)obj).RpcEarlyReload(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a part reference and then two raw floats. The first float read becomes the first float
    /// argument.
    /// </summary>
    protected static void InvokeRpcRpcSetSailTrim(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetSailTrim called on server.");
        }
        else
            ((commands)obj).RpcSetSailTrim(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads a part reference and then one TurnablePosition through GeneratedNetworkCode.
    /// </summary>
    protected static void InvokeRpcRpcSetTurnable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetTurnable called on server.");
        }
        else
            ((commands)obj).RpcSetTurnable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadTurnablePosition_Turnable(reader));
    }

    /// <summary>
    /// Reads a part reference and then a TurnablePosition array.
    /// </summary>
    protected static void InvokeRpcRpcSetTurnableBatch(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetTurnableBatch called on server.");
        }
        else
            ((commands)obj).RpcSetTurnableBatch(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayTurnablePosition_None(reader));
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcSpookyTeleporterUsed(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSpookyTeleporterUsed called on server.");
        }
        else
            ((commands)obj).RpcSpookyTeleporterUsed(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcEarlyReloadOne(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEarlyReloadOne called on server.");
        }
        else
            ((commands)obj).RpcEarlyReloadOne(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a packed int and then a bool.
    /// </summary>
    protected static void InvokeRpcRpcEquipEquipment(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEquipEquipment called on server.");
        }
        else
            ((commands)obj).RpcEquipEquipment((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// No payload.
    /// </summary>
    protected static void InvokeRpcRpcFireGrappling(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireGrappling called on server.");
        }
        else
            ((commands)obj).RpcFireGrappling();
    }

    /// <summary>
    /// Reads one packed int.
    /// </summary>
    protected static void InvokeRpcRpcSyncWeather(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncWeather called on server.");
        }
        else
            ((commands)obj).RpcSyncWeather((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads two packed ints, the same layout InvokeCmdCmdSetCell reads on the server.
    /// </summary>
    protected static void InvokeRpcRpcSetCell(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetCell called on server.");
        }
        else
            ((commands)obj).RpcSetCell((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads two Vector3 values in order.
    /// </summary>
    protected static void InvokeRpcRpcLaunchHookGrappling(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcLaunchHookGrappling called on server.");
        }
        else
            ((commands)obj).RpcLaunchHookGrappling(reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcFinishSmelt(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFinishSmelt called on server.");
        }
        else
            ((commands)obj).RpcFinishSmelt(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcGiveRefineryParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcGiveRefineryParcel called on server.");
        }
        else
            ((commands)obj).RpcGiveRefineryParcel(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcAddRefineryParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddRefineryParcel called on server.");
        }
        else
            ((commands)obj).RpcAddRefineryParcel(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one raw float.
    /// </summary>
    protected static void InvokeRpcRpcPing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPing called on server.");
        }
        else
            ((commands)obj).RpcPing(reader.ReadSingle());
    }

    /// <summary>
    /// Reads ship, p and a packed int.
    /// </summary>
    protected static void InvokeRpcRpcSetToolCount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetToolCount called on server.");
        }
        else
            ((commands)obj).RpcSetToolCount(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcDecrementToolCount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDecrementToolCount called on server.");
        }
        else
            ((commands)obj).RpcDecrementToolCount(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the ship and p.
    /// </summary>
    protected static void InvokeRpcRpcIncrementToolCount(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcIncrementToolCount called on server.");
        }
        else
            ((commands)obj).RpcIncrementToolCount(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a part reference and a raw float.
    /// </summary>
    protected static void InvokeRpcRpcDecrementScrap(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDecrementScrap called on server.");
        }
        else
            ((commands)obj).RpcDecrementScrap(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads ship, p and a bool.
    /// </summary>
    protected static void InvokeRpcRpcSendDoorState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendDoorState called on server.");
        }
        else
            ((commands)obj).RpcSendDoorState(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads ship, p and a bool.
    /// </summary>
    protected static void InvokeRpcRpcSendLightState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendLightState called on server.");
        }
        else
            ((commands)obj).RpcSendLightState(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads two int arrays one after the other. Because arguments are evaluated from left to
    /// right, the first array written becomes the first argument.
    /// </summary>
    protected static void InvokeRpcRpcShareZoneSequence(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShareZoneSequence called on server.");
        }
        else
            ((commands)obj).RpcShareZoneSequence(GeneratedNetworkCode._ReadArrayInt32_None(reader), GeneratedNetworkCode._ReadArrayInt32_None(reader));
    }

    /// <summary>
    /// Reads a packed int and then a Vector3.
    /// </summary>
    protected static void InvokeRpcRpcMoveParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMoveParcel called on server.");
        }
        else
            ((commands)obj).RpcMoveParcel((int)reader.ReadPackedUInt32(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads an int and two shorts; the (short) casts restore negative values as in
    /// InvokeCmdCmdDamageTree.
    /// </summary>
    protected static void InvokeRpcRpcDamageTree(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDamageTree called on server.");
        }
        else
            ((commands)obj).RpcDamageTree((int)reader.ReadPackedUInt32(), (short)reader.ReadPackedUInt32(), (short)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads an int, two shorts and then a fourth int.
    /// </summary>
    protected static void InvokeRpcRpcSyncTree(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncTree called on server.");
        }
        else
            ((commands)obj).RpcSyncTree((int)reader.ReadPackedUInt32(), (short)reader.ReadPackedUInt32(), (short)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads three packed ints and a GameObject.
    /// </summary>
    protected static void InvokeRpcRpcSetContractProgress(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetContractProgress called on server.");
        }
        else
            ((commands)obj).RpcSetContractProgress((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads four packed ints.
    /// </summary>
    protected static void InvokeRpcRpcWarnOfContract(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcWarnOfContract called on server.");
        }
        else
            ((commands)obj).RpcWarnOfContract((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads three packed ints.
    /// </summary>
    protected static void InvokeRpcRpcSendContractReward(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendContractReward called on server.");
        }
        else
            ((commands)obj).RpcSendContractReward((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads three packed ints, the same layout as InvokeRpcRpcSendContractReward.
    /// </summary>
    protected static void InvokeRpcRpcSendSiegeReward(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendSiegeReward called on server.");
        }
        else
            ((commands)obj).RpcSendSiegeReward((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a packed int.
    /// </summary>
    protected static void InvokeRpcRpcAddCargoToPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddCargoToPad called on server.");
        }
        else
            ((commands)obj).RpcAddCargoToPad(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one packed int, the one CallRpcAddCargoFailed writes.
    /// </summary>
    protected static void InvokeRpcRpcAddCargoFailed(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddCargoFailed called on server.");
        }
        else
            ((commands)obj).RpcAddCargoFailed((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a packed int, the values CallRpcDestroyParcelOnPad writes.
    /// </summary>
    protected static void InvokeRpcRpcDestroyParcelOnPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyParcelOnPad called on server.");
        }
        else
            ((commands)obj).RpcDestroyParcelOnPad(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one packed int, the one CallRpcDestroyParcel writes.
    /// </summary>
    protected static void InvokeRpcRpcDestroyParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyParcel called on server.");
        }
        else
            ((commands)obj).RpcDestroyParcel((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and an int, the order CallRpcTakeCargoFromPad writes.
    /// </summary>
    protected static void InvokeRpcRpcTakeCargoFromPad(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTakeCargoFromPad called on server.");
        }
        else
            ((commands)obj).RpcTakeCargoFromPad(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the int array that CallRpcBatchDestroyParcels writes.
    /// </summary>
    protected static void InvokeRpcRpcBatchDestroyParcels(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBatchDestroyParcels called on server.");
        }
        else
            ((commands)obj).RpcBatchDestroyParcels(GeneratedNetworkCode._ReadArrayInt32_None(reader));
    }

    /// <summary>
    /// Reads the CargoSync array that CallRpcBatchSpawnParcels writes.
    /// </summary>
    protected static void InvokeRpcRpcBatchSpawnParcels(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBatchSpawnParcels called on server.");
        }
        else
            ((commands)obj).RpcBatchSpawnParcels(GeneratedNetworkCode._ReadArrayCargoSync_None(reader));
    }

    /// <summary>
    /// Reads parcelId, position and cargoType, the order CallRpcRequestParcel writes.
    /// </summary>
    protected static void InvokeRpcRpcRequestParcel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcRequestParcel called on server.");
        }
        else
            ((commands)obj).RpcRequestParcel((int)reader.ReadPackedUInt32(), reader.ReadVector3(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the one packed int that CallRpcRequestParcelPickup writes.
    /// </summary>
    protected static void InvokeRpcRpcRequestParcelPickup(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcRequestParcelPickup called on server.");
        }
        else
            ((commands)obj).RpcRequestParcelPickup((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads ship, p and a bool, matching CallRpcPropagateActiveState.
    /// </summary>
    protected static void InvokeRpcRpcPropagateActiveState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPropagateActiveState called on server.");
        }
        else
            ((commands)obj).RpcPropagateActiveState(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads ship, p and a bool, matching CallRpcSpoolLeft.
    /// </summary>
    protected static void InvokeRpcRpcSpoolLeft(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSpoolLeft called on server.");
        }
        else
            ((commands)obj).RpcSpoolLeft(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads ship, p and a bool, matching CallRpcSpoolRight.
    /// </summary>
    protected static void InvokeRpcRpcSpoolRight(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSpoolRight called on server.");
        }
        else
            ((commands)obj).RpcSpoolRight(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads ship, p and a player reference, matching CallRpcDismountTurret.
    /// </summary>
    protected static void InvokeRpcRpcDismountTurret(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDismountTurret called on server.");
        }
        else
            ((commands)obj).RpcDismountTurret(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads ship, p and a player reference, matching CallRpcMountTurret.
    /// </summary>
    protected static void InvokeRpcRpcMountTurret(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMountTurret called on server.");
        }
        else
            ((commands)obj).RpcMountTurret(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads the ship and p, matching CallRpcMountRideable.
    /// </summary>
    protected static void InvokeRpcRpcMountRideable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMountRideable called on server.");
        }
        else
            ((commands)obj).RpcMountRideable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Sends one ship reference. It follows the same server-only send sequence as the other CallRpc
    /// methods.
    /// </summary>
    public void CallRpcSetSynthesizerController(GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetSynthesizerController called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetSynthesizerController);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendRPCInternal(writer, 0, "RpcSetSynthesizerController");
    }

    /// <summary>
    /// Writes x and y as packed ints and then t as a raw float.
    /// </summary>
    public void CallRpcSetActiveSynthesizer(int x, int y, float t)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetActiveSynthesizer called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetActiveSynthesizer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.Write(t);
        SendRPCInternal(writer, 0, "RpcSetActiveSynthesizer");
    }

    /// <summary>
    /// Writes x, y, startedByTeam and wave as packed ints, then the fort reference, then p. The
    /// part number comes last here, after the reference, rather than straight after a ship as in
    /// most senders.
    /// </summary>
    public void CallRpcStartSiege(int x, int y, int startedByTeam, int wave, GameObject fort, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartSiege called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStartSiege);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        writer.WritePackedUInt32((uint)startedByTeam);
        writer.WritePackedUInt32((uint)wave);
        writer.Write(fort);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcStartSiege");
    }

    /// <summary>
    /// Writes bounty, the sm reference and special, with the reference between the two ints.
    /// </summary>
    public void CallRpcShipDestroyedReward(int bounty, GameObject sm, int special)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShipDestroyedReward called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcShipDestroyedReward);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)bounty);
        writer.Write(sm);
        writer.WritePackedUInt32((uint)special);
        SendRPCInternal(writer, 0, "RpcShipDestroyedReward");
    }

    /// <summary>
    /// Writes nine values in a fixed order: two references, team and crew as packed ints, two
    /// bools, the cosmetics array, the alias string, and clanID as a packed 64-bit value. Small
    /// clanID values take few bytes, and larger ones use more.
    /// </summary>
    public void CallRpcSetPlayerTeam(GameObject player, GameObject lobbyPlayer, int team, int crew, bool captain, bool mod, int[] cosmetics, string alias, ulong clanID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetPlayerTeam called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSetPlayerTeam);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(player);
        writer.Write(lobbyPlayer);
        writer.WritePackedUInt32((uint)team);
        writer.WritePackedUInt32((uint)crew);
        writer.Write(captain);
        writer.Write(mod);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, cosmetics);
        writer.Write(alias);
        writer.WritePackedUInt64(clanID);
        SendRPCInternal(writer, 0, "RpcSetPlayerTeam");
    }

    /// <summary>
    /// Sends one Vector3, the counterpart to the argument-free CallCmdRequestFactionRivalLocation.
    /// </summary>
    public void CallRpcSendRivalLocationPing(Vector3 p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendRivalLocationPing called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSendRivalLocationPing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(p);
        SendRPCInternal(writer, 0, "RpcSendRivalLocationPing");
    }

    /// <summary>
    /// Sends the ship and p, which InvokeRpcRpcMountRideable reads back.
    /// </summary>
    public void CallRpcMountRideable(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMountRideable called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcMountRideable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcMountRideable");
    }

    /// <summary>
    /// Writes the fort reference, p and waveCompleted.
    /// </summary>
    public void CallRpcFinishSiegeWave(GameObject fort, ushort p, int waveCompleted)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFinishSiegeWave called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFinishSiegeWave);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(fort);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)waveCompleted);
        SendRPCInternal(writer, 0, "RpcFinishSiegeWave");
    }

    /// <summary>
    /// Sends winner as one packed int.
    /// </summary>
    public void CallRpcEndRace(int winner)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEndRace called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcEndRace);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)winner);
        SendRPCInternal(writer, 0, "RpcEndRace");
    }

    /// <summary>
    /// Sends x and y, the same two values CallRpcSetActiveSynthesizer starts with, but without the
    /// float.
    /// </summary>
    public void CallRpcDeactivateSynthesizer(int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDeactivateSynthesizer called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDeactivateSynthesizer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)x);
        writer.WritePackedUInt32((uint)y);
        SendRPCInternal(writer, 0, "RpcDeactivateSynthesizer");
    }

    /// <summary>
    /// Follows the same command sequence as the earlier CallCmd methods, carrying one bool. On a
    /// host, CmdSendLockRequest runs before this method returns.
    /// </summary>
    public void CallCmdSendLockRequest(bool s)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendLockRequest called on server.");
            return;
        }
        if (isServer)
        {
            CmdSendLockRequest(s);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSendLockRequest);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(s);
        SendCommandInternal(writer, 0, "CmdSendLockRequest");
    }

    /// <summary>
    /// Same payload shape as CallCmdRequestInitialSpawn: one packed region int under its own
    /// identifier.
    /// </summary>
    public void CallCmdRequestRedeploy(int region)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestRedeploy called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestRedeploy(region);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestRedeploy);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)region);
        SendCommandInternal(writer, 0, "CmdRequestRedeploy");
    }

    /// <summary>
    /// Writes a QuickContract through _WriteQuickContract_Contracts and then the ship reference. On
    /// a host, the Cmd receives baseContract exactly as the caller passed it, without going through
    /// serialization.
    /// </summary>
    public void CallCmdRequestContract(Contracts.QuickContract baseContract, GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestContract called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestContract(baseContract, ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRequestContract);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteQuickContract_Contracts(writer, baseContract);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdRequestContract");
    }

    /// <summary>
    /// Lets callers pass the enum. The (int) cast sends the enum's underlying number, which
    /// CallRpcSyncBuff then writes as a packed int.
    /// </summary>
    public void CallRpcSyncBuff(GameObject ship, float damageMult, syncEffects.ShipBuffEffects effect, float hpMult) => CallRpcSyncBuff(ship, damageMult, (int)effect, hpMult);

    /// <summary>
    /// Sends one ship reference under kCmdCmdExtractFromFort, separate from
    /// CallCmdRequestFortExtract.
    /// </summary>
    public void CallCmdExtractFromFort(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdExtractFromFort called on server.");
            return;
        }
        if (isServer)
        {
            CmdExtractFromFort(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdExtractFromFort);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdExtractFromFort");
    }

    /// <summary>
    /// Sends the ship and p to clients. CallRpcActivateFromClient and CallRpcActivateGyro below
    /// share this exact layout and differ only in identifier.
    /// </summary>
    public void CallRpcActivate(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcActivate called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcActivate);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcActivate");
    }

    /// <summary>
    /// Same ship-and-p layout as CallRpcActivate.
    /// </summary>
    public void CallRpcActivateFromClient(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcActivateFromClient called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcActivateFromClient);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcActivateFromClient");
    }

    /// <summary>
    /// Same ship-and-p layout as CallRpcActivate.
    /// </summary>
    public void CallRpcActivateGyro(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcActivateGyro called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcActivateGyro);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcActivateGyro");
    }

    /// <summary>
    /// Sends one part reference, the same single GameObject that InvokeCmdCmdActivateNetworkPart
    /// reads.
    /// </summary>
    public void CallRpcActivateNetworkPart(GameObject part)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcActivateNetworkPart called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcActivateNetworkPart);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(part);
        SendRPCInternal(writer, 0, "RpcActivateNetworkPart");
    }

    /// <summary>
    /// Sends one packed parcelId, which InvokeRpcRpcDestroyParcel reads.
    /// </summary>
    public void CallRpcDestroyParcel(int parcelId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyParcel called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDestroyParcel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)parcelId);
        SendRPCInternal(writer, 0, "RpcDestroyParcel");
    }

    /// <summary>
    /// Writes ship, p and parcelId, which InvokeRpcRpcDestroyParcelOnPad reads in the same order.
    /// </summary>
    public void CallRpcDestroyParcelOnPad(GameObject ship, ushort p, int parcelId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyParcelOnPad called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDestroyParcelOnPad);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.WritePackedUInt32((uint)parcelId);
        SendRPCInternal(writer, 0, "RpcDestroyParcelOnPad");
    }

    /// <summary>
    /// Sends the ship and p.
    /// </summary>
    public void CallRpcDismountRideable(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDismountRideable called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDismountRideable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        SendRPCInternal(writer, 0, "RpcDismountRideable");
    }

    /// <summary>
    /// Writes ship, p and a player reference. CallRpcMountTurret below has the same layout.
    /// </summary>
    public void CallRpcDismountTurret(GameObject ship, ushort p, GameObject player)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDismountTurret called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDismountTurret);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(player);
        SendRPCInternal(writer, 0, "RpcDismountTurret");
    }

    /// <summary>
    /// Writes two part references: dockShip with pd, then vehicleShip with pv. This mirrors the
    /// four reads in InvokeCmdCmdDockSubVehicle.
    /// </summary>
    public void CallRpcDockSubVehicle(GameObject dockShip, ushort pd, GameObject vehicleShip, ushort pv)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDockSubVehicle called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDockSubVehicle);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(dockShip);
        writer.WritePackedUInt32((uint)pd);
        writer.Write(vehicleShip);
        writer.WritePackedUInt32((uint)pv);
        SendRPCInternal(writer, 0, "RpcDockSubVehicle");
    }

    /// <summary>
    /// Same ship, p and player layout as CallRpcDismountTurret.
    /// </summary>
    public void CallRpcMountTurret(GameObject ship, ushort p, GameObject player)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMountTurret called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcMountTurret);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(player);
        SendRPCInternal(writer, 0, "RpcMountTurret");
    }

    /// <summary>
    /// Uses channel 2, like CallRpcRotateTurret, and writes the whole message through
    /// _WriteSubVehiclePositionMessage_SubVehicle. InvokeCmdCmdSendSubVehiclePosition reads the
    /// same layout.
    /// </summary>
    public void CallRpcSendSubVehiclePostion(SubVehicle.SubVehiclePositionMessage svpm)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendSubVehiclePostion called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSendSubVehiclePostion);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteSubVehiclePositionMessage_SubVehicle(writer, svpm);
        SendRPCInternal(writer, 2, "RpcSendSubVehiclePostion");
    }

    /// <summary>
    /// Writes ship, p and state, the layout InvokeRpcRpcSpoolLeft reads.
    /// </summary>
    public void CallRpcSpoolLeft(GameObject ship, ushort p, bool state)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSpoolLeft called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSpoolLeft);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(state);
        SendRPCInternal(writer, 0, "RpcSpoolLeft");
    }

    /// <summary>
    /// Writes ship, p and state, the layout InvokeRpcRpcSpoolRight reads.
    /// </summary>
    public void CallRpcSpoolRight(GameObject ship, ushort p, bool state)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSpoolRight called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcSpoolRight);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(state);
        SendRPCInternal(writer, 0, "RpcSpoolRight");
    }

    /// <summary>
    /// Writes ship, p and handsFree, the same layout InvokeCmdCmdToggleHandsFreeRideable reads on
    /// the server.
    /// </summary>
    public void CallRpcToggleHandsFreeRideable(GameObject ship, ushort p, bool handsFree)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcToggleHandsFreeRideable called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcToggleHandsFreeRideable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint)p);
        writer.Write(handsFree);
        SendRPCInternal(writer, 0, "RpcToggleHandsFreeRideable");
    }
}
