/*
 * Carries the `commands` component's remote commands across the network in both directions. The
 * static `InvokeCmd…` methods run where a command message arrives. Each one refuses to act unless
 * the server is active, then reads the arguments from the `NetworkReader` in a fixed order and
 * calls the matching `Cmd` method on the target `commands` instance. The `CallCmd…` methods run on
 * the client. On a host they call the `Cmd` method directly. Otherwise they write a header, a
 * command identifier, this object's `netId` and the arguments into a `NetworkWriter` and pass it
 * to `SendCommandInternal`. The write order on the sending side and the read order on the
 * receiving side must match field for field, or every later value is misread.
 */
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public partial class commands : NetworkBehaviour
{
    /// <summary>
    /// Receiving side of `CmdRequestDumpContents`. It reads three packed unsigned integers and
    /// casts each to `int`. The reads happen left to right as the arguments are evaluated, so the
    /// first value on the wire becomes the first parameter. The `(int)` cast turns any value above
    /// `int.MaxValue` back into a negative number. For example, -1 sent as the packed value
    /// 4294967295 arrives as -1 again.
    /// </summary>
    protected static void InvokeCmdCmdRequestDumpContents(NetworkBehaviour obj, NetworkReader reader)
    {
        // Commands must only execute where the server is running. A process with no active server
        // logs the problem and skips the call rather than running server logic locally.
        if (!NetworkServer.active)
        {
            // On this path the reader is left unread and the `Cmd` method is not called, so the
            // command has no effect beyond the log entry.
            Debug.LogError("Command CmdRequestDumpContents called on client.");
        }
        else
            ((commands) obj).CmdRequestDumpContents((int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same pattern as the dump-contents receiver, but with five packed integers. Adding, removing
    /// or reordering a parameter of `CmdRequestParcelFromDump` requires the identical change on the
    /// writing side.
    /// </summary>
    protected static void InvokeCmdCmdRequestParcelFromDump(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestParcelFromDump called on client.");
        }
        else
            ((commands) obj).CmdRequestParcelFromDump((int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Takes no arguments, so the reader is ignored. The command itself carries all the meaning,
    /// and the target instance comes from the object the message was addressed to.
    /// </summary>
    protected static void InvokeCmdCmdSecondaryAttack(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSecondaryAttack called on client.");
        }
        else
            ((commands) obj).CmdSecondaryAttack();
    }

    /// <summary>
    /// Reads a boolean first and then a packed integer. Swapping these reads would interpret the
    /// integer's bytes as the flag.
    /// </summary>
    protected static void InvokeCmdCmdAdjustGrip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAdjustGrip called on client.");
        }
        else
            ((commands) obj).CmdAdjustGrip(reader.ReadBoolean(), (int) reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdPrimaryAttack(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPrimaryAttack called on client.");
        }
        else
            ((commands) obj).CmdPrimaryAttack();
    }

    /// <summary>
    /// The only payload is a `Vector3`, read as raw floats, so it arrives with full precision and
    /// no packing.
    /// </summary>
    protected static void InvokeCmdCmdFireRevolver(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireRevolver called on client.");
        }
        else
            ((commands) obj).CmdFireRevolver(reader.ReadVector3());
    }

    /// <summary>
    /// Reads a single boolean and forwards it unchanged.
    /// </summary>
    protected static void InvokeCmdCmdToggleVisibility(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdToggleVisibility called on client.");
        }
        else
            ((commands) obj).CmdToggleVisibility(reader.ReadBoolean());
    }

    /// <summary>
    /// Reads two pairs, each made of a `GameObject` reference followed by a packed value cast to
    /// `ushort`. The cast keeps only the low 16 bits, so a sender value of 65536 arrives as 0,
    /// while anything from 0 to 65535 arrives intact.
    /// </summary>
    protected static void InvokeCmdCmdLinkJoints(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdLinkJoints called on client.");
        }
        else
            ((commands) obj).CmdLinkJoints(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdEjectJoints(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdEjectJoints called on client.");
        }
        else
            ((commands) obj).CmdEjectJoints(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads one object reference and one `ushort`. Like the other object-plus-`ushort` receivers,
    /// it depends on the sender writing the object before the number.
    /// </summary>
    protected static void InvokeCmdCmdEjectJoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdEjectJoint called on client.");
        }
        else
            ((commands) obj).CmdEjectJoint(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Passes along a single `GameObject` read from the message. The crew and ship receivers that
    /// follow all use this same one-object shape.
    /// </summary>
    protected static void InvokeCmdCmdSetShipTeam(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetShipTeam called on client.");
        }
        else
            ((commands) obj).CmdSetShipTeam(reader.ReadGameObject());
    }

    protected static void InvokeCmdCmdKickCrewMember(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdKickCrewMember called on client.");
        }
        else
            ((commands) obj).CmdKickCrewMember(reader.ReadGameObject());
    }

    protected static void InvokeCmdCmdKickLobbyCrew(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdKickLobbyCrew called on client.");
        }
        else
            ((commands) obj).CmdKickLobbyCrew(reader.ReadGameObject());
    }

    protected static void InvokeCmdCmdDestroyPoon2(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyPoon2 called on client.");
        }
        else
            ((commands) obj).CmdDestroyPoon2(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads, in order, an object, three `ushort` values, an `int` and a `Vector3`. This is the
    /// longest fixed argument list in this group, so it is the easiest to get out of step with the
    /// sender.
    /// </summary>
    protected static void InvokeCmdCmdAttachToTree2(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAttachToTree2 called on client.");
        }
        else
            ((commands) obj).CmdAttachToTree2(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), (ushort) reader.ReadPackedUInt32(), (ushort) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads an object and `ushort` pair twice and then a `Vector3`, in the same wire order as the
    /// parameter list of `CmdAttachHarpoon2`.
    /// </summary>
    protected static void InvokeCmdCmdAttachHarpoon2(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAttachHarpoon2 called on client.");
        }
        else
            ((commands) obj).CmdAttachHarpoon2(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), reader.ReadVector3());
    }

    protected static void InvokeCmdCmdSendCrewInvite(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendCrewInvite called on client.");
        }
        else
            ((commands) obj).CmdSendCrewInvite(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads an object followed by two packed integers cast to `int`.
    /// </summary>
    protected static void InvokeCmdCmdDeliverRescueShip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDeliverRescueShip called on client.");
        }
        else
            ((commands) obj).CmdDeliverRescueShip(reader.ReadGameObject(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Two packed integers, passed in the same order they were read.
    /// </summary>
    protected static void InvokeCmdCmdRequestCellSync(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestCellSync called on client.");
        }
        else
            ((commands) obj).CmdRequestCellSync((int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// No payload is read. The call is made purely on receipt.
    /// </summary>
    protected static void InvokeCmdCmdRequestFactionRivalLocation(
        NetworkBehaviour obj,
        NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestFactionRivalLocation called on client.");
        }
        else
            ((commands) obj).CmdRequestFactionRivalLocation();
    }

    protected static void InvokeCmdCmdRequestFortExtract(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestFortExtract called on client.");
        }
        else
            ((commands) obj).CmdRequestFortExtract(reader.ReadGameObject());
    }

    protected static void InvokeCmdCmdExtractFromFort(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdExtractFromFort called on client.");
        }
        else
            ((commands) obj).CmdExtractFromFort(reader.ReadGameObject());
    }

    protected static void InvokeCmdCmdAbandonShip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAbandonShip called on client.");
        }
        else
            ((commands) obj).CmdAbandonShip(reader.ReadGameObject());
    }

    /// <summary>
    /// Reads a single packed integer and forwards it as an `int`.
    /// </summary>
    protected static void InvokeCmdCmdRequestRedeploy(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestRedeploy called on client.");
        }
        else
            ((commands) obj).CmdRequestRedeploy((int) reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdRequestInitialSpawn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestInitialSpawn called on client.");
        }
        else
            ((commands) obj).CmdRequestInitialSpawn((int) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Argument-free receiver, which has the same shape as the reconnect check-in receiver further
    /// down.
    /// </summary>
    protected static void InvokeCmdCmdThinkingAboutInitialSpawn(
        NetworkBehaviour obj,
        NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdThinkingAboutInitialSpawn called on client.");
        }
        else
            ((commands) obj).CmdThinkingAboutInitialSpawn();
    }

    protected static void InvokeCmdCmdExtractWithShip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdExtractWithShip called on client.");
        }
        else
            ((commands) obj).CmdExtractWithShip(reader.ReadGameObject());
    }

    /// <summary>
    /// The whole argument is decoded by `GeneratedNetworkCode._ReadSaveData3_None`, so the layout
    /// of that data type is defined there. Any change to it must be mirrored by the matching
    /// writer.
    /// </summary>
    protected static void InvokeCmdCmdSendShip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendShip called on client.");
        }
        else
            ((commands) obj).CmdSendShip(GeneratedNetworkCode._ReadSaveData3_None(reader));
    }

    protected static void InvokeCmdCmdSendLockRequest(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendLockRequest called on client.");
        }
        else
            ((commands) obj).CmdSendLockRequest(reader.ReadBoolean());
    }

    /// <summary>
    /// Reads a raw single-precision float, so fractional values survive the trip unchanged.
    /// </summary>
    protected static void InvokeCmdCmdSetTimeOfDay(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetTimeOfDay called on client.");
        }
        else
            ((commands) obj).CmdSetTimeOfDay(reader.ReadSingle());
    }

    /// <summary>
    /// Reads three packed integers in parameter order.
    /// </summary>
    protected static void InvokeCmdCmdRequestProviderContracts(
        NetworkBehaviour obj,
        NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestProviderContracts called on client.");
        }
        else
            ((commands) obj).CmdRequestProviderContracts((int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdAbandonContracts(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAbandonContracts called on client.");
        }
        else
            ((commands) obj).CmdAbandonContracts();
    }

    /// <summary>
    /// The contract value is decoded by the `GeneratedNetworkCode` helper before the `GameObject`
    /// is read. The sender therefore has to write the contract first.
    /// </summary>
    protected static void InvokeCmdCmdRequestContract(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestContract called on client.");
        }
        else
            ((commands) obj).CmdRequestContract(GeneratedNetworkCode._ReadQuickContract_Contracts(reader), reader.ReadGameObject());
    }

    /// <summary>
    /// Reads a `NetworkInstanceId` rather than a `GameObject`. The command receives the identifier
    /// itself instead of a resolved object.
    /// </summary>
    protected static void InvokeCmdCmdRequestShipUpdate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestShipUpdate called on client.");
        }
        else
            ((commands) obj).CmdRequestShipUpdate(reader.ReadNetworkId());
    }

    /// <summary>
    /// Reads a boolean first, then a packed integer.
    /// </summary>
    protected static void InvokeCmdCmdShipCheckIn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdShipCheckIn called on client.");
        }
        else
            ((commands) obj).CmdShipCheckIn(reader.ReadBoolean(), (int) reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdGotNoHomeShip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdGotNoHomeShip called on client.");
        }
        else
            ((commands) obj).CmdGotNoHomeShip();
    }

    /// <summary>
    /// Reads two object and `ushort` pairs, the same layout as the joint-linking receiver.
    /// </summary>
    protected static void InvokeCmdCmdSyncDroneSwarmTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSyncDroneSwarmTarget called on client.");
        }
        else
            ((commands) obj).CmdSyncDroneSwarmTarget(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The third value is cast to `byte`, which keeps only the low 8 bits. A sent value of 300
    /// therefore arrives as 44, and only 0 to 255 round-trips exactly. The `Vector3` is read last.
    /// </summary>
    protected static void InvokeCmdCmdDeployDrone(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDeployDrone called on client.");
        }
        else
            ((commands) obj).CmdDeployDrone(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), (byte) reader.ReadPackedUInt32(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads an object, a `ushort` and a `byte`, with the same 8-bit truncation as the drone
    /// deployment receiver.
    /// </summary>
    protected static void InvokeCmdCmdRequestTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestTarget called on client.");
        }
        else
            ((commands) obj).CmdRequestTarget(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), (byte) reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdReverseDrone(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdReverseDrone called on client.");
        }
        else
            ((commands) obj).CmdReverseDrone(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads an object, a `ushort`, an `int` and a `Vector3`, in that order.
    /// </summary>
    protected static void InvokeCmdCmdFireDrone(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireDrone called on client.");
        }
        else
            ((commands) obj).CmdFireDrone(reader.ReadGameObject(), (ushort) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), reader.ReadVector3());
    }

    protected static void InvokeCmdCmdReconnectCheckIn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdReconnectCheckIn called on client.");
        }
        else
            ((commands) obj).CmdReconnectCheckIn();
    }

    /// <summary>
    /// Client-side sender for `CmdRequestCargoExtraction`. It reaches the server either by a direct
    /// call on a host or by a serialized command message. Every sender below follows the same
    /// three-way branch, and only the arguments written differ.
    /// </summary>
    public void CallCmdRequestCargoExtraction(GameObject ship, float efficiency)
    {
        // A process without an active client connection cannot send commands, so it logs an error
        // and does nothing.
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestCargoExtraction called on server.");
        }
        else if (isServer)
        {
            // When this instance is also the server, the command runs immediately in-process. The
            // arguments are passed as they are, with no packing, casting or network round trip.
            // Host behaviour can therefore differ from remote clients for values that would be
            // truncated on the wire.
            CmdRequestCargoExtraction(ship, efficiency);
        }
        else
        {
            // A fresh writer per call means no state is carried between commands.
            NetworkWriter networkWriter = new NetworkWriter();
            // The message starts with two fixed `short` values, 0 and then 5. Every sender in this
            // class writes the same pair before the command identifier.
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            // The `kCmd…` identifier tells the receiving side which command this message carries.
            networkWriter.WritePackedUInt32((uint) kCmdCmdRequestCargoExtraction);
            // The `netId` of this object's `NetworkIdentity` addresses the message, so the command
            // is delivered to this object on the server.
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // The arguments follow in parameter order: the ship reference, then the efficiency as
            // a raw float.
            networkWriter.Write(ship);
            networkWriter.Write(efficiency);
            // Channel 0 is passed here. The name string is passed alongside the writer.
            SendCommandInternal(networkWriter, 0, "CmdRequestCargoExtraction");
        }
    }

    /// <summary>
    /// Argument-free sender. After the header, the identifier and the `netId`, nothing else is
    /// written.
    /// </summary>
    public void CallCmdStartConfirmation()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdStartConfirmation called on server.");
        }
        else if (isServer)
        {
            CmdStartConfirmation();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdStartConfirmation);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 0, "CmdStartConfirmation");
        }
    }

    /// <summary>
    /// Same argument-free shape as `CallCmdStartConfirmation`, with its own command identifier.
    /// </summary>
    public void CallCmdBounceTest()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBounceTest called on server.");
        }
        else if (isServer)
        {
            CmdBounceTest();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdBounceTest);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 0, "CmdBounceTest");
        }
    }

    /// <summary>
    /// Writes the player reference first and then the boolean. The receiving side has to read them
    /// in that order.
    /// </summary>
    public void CallCmdAddAlly(GameObject player, bool ally)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddAlly called on server.");
        }
        else if (isServer)
        {
            CmdAddAlly(player, ally);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdAddAlly);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(player);
            networkWriter.Write(ally);
            SendCommandInternal(networkWriter, 0, "CmdAddAlly");
        }
    }

    /// <summary>
    /// Damage is sent as a packed unsigned value.
    /// </summary>
    public void CallCmdSendPlayerDamage(int damage, GameObject target)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendPlayerDamage called on server.");
        }
        else if (isServer)
        {
            CmdSendPlayerDamage(damage, target);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdSendPlayerDamage);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // The `(uint)` cast keeps the bit pattern, so negative damage such as -5 is written as
            // 4294967291. A receiver casting back to `int` recovers -5.
            networkWriter.WritePackedUInt32((uint) damage);
            networkWriter.Write(target);
            SendCommandInternal(networkWriter, 0, "CmdSendPlayerDamage");
        }
    }

    /// <summary>
    /// Sends a string, a sender reference and a team number.
    /// </summary>
    public void CallCmdSendChatMessage(string m, GameObject sender, int team)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendChatMessage called on server.");
        }
        else if (isServer)
        {
            CmdSendChatMessage(m, sender, team);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdSendChatMessage);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(m);
            networkWriter.Write(sender);
            networkWriter.WritePackedUInt32((uint) team);
            // This sender passes channel 1 to `SendCommandInternal`, while every other sender in
            // this class passes channel 0.
            SendCommandInternal(networkWriter, 1, "CmdSendChatMessage");
        }
    }

    public void CallCmdCleanUpDropable(GameObject dropable)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdCleanUpDropable called on server.");
        }
        else if (isServer)
        {
            CmdCleanUpDropable(dropable);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdCleanUpDropable);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(dropable);
            SendCommandInternal(networkWriter, 0, "CmdCleanUpDropable");
        }
    }

    /// <summary>
    /// Writes a packed id, the ship, a packed `ushort`, a local position and a local rotation. Five
    /// values must be read back in exactly this order.
    /// </summary>
    public void CallCmdSendDropable(int id, GameObject ship, ushort p, Vector3 lPos, Quaternion lRot)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendDropable called on server.");
        }
        else if (isServer)
        {
            CmdSendDropable(id, ship, p, lPos, lRot);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdSendDropable);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // The `int` id is reinterpreted as unsigned for packing. Negative ids survive only if
            // the receiver casts back to `int`.
            networkWriter.WritePackedUInt32((uint) id);
            networkWriter.Write(ship);
            networkWriter.WritePackedUInt32((uint) p);
            networkWriter.Write(lPos);
            // The rotation is written as a `Quaternion` rather than Euler angles.
            networkWriter.Write(lRot);
            SendCommandInternal(networkWriter, 0, "CmdSendDropable");
        }
    }

    /// <summary>
    /// Argument-free sender for the primary melee hit effect.
    /// </summary>
    public void CallCmdMeleeHitEffect()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMeleeHitEffect called on server.");
        }
        else if (isServer)
        {
            CmdMeleeHitEffect();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdMeleeHitEffect);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 0, "CmdMeleeHitEffect");
        }
    }

    /// <summary>
    /// Argument-free sender, parallel to `CallCmdMeleeHitEffect`, with its own identifier.
    /// </summary>
    public void CallCmdSecMeleeHitEffect()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSecMeleeHitEffect called on server.");
        }
        else if (isServer)
        {
            CmdSecMeleeHitEffect();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdSecMeleeHitEffect);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 0, "CmdSecMeleeHitEffect");
        }
    }

    /// <summary>
    /// Writes the ship and then the `ushort`. The `ushort` widens to `uint` without loss.
    /// </summary>
    public void CallCmdEarlyReload(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdEarlyReload called on server.");
        }
        else if (isServer)
        {
            CmdEarlyReload(ship, p);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdEarlyReload);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(ship);
            networkWriter.WritePackedUInt32((uint) p);
            SendCommandInternal(networkWriter, 0, "CmdEarlyReload");
        }
    }

    /// <summary>
    /// Writes the ship, the `ushort`, and then two raw floats, angle before fold. Swapping the two
    /// floats on either side would silently exchange the values.
    /// </summary>
    public void CallCmdSetSailTrim(GameObject ship, ushort p, float angle, float fold)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetSailTrim called on server.");
        }
        else if (isServer)
        {
            CmdSetSailTrim(ship, p, angle, fold);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdSetSailTrim);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(ship);
            networkWriter.WritePackedUInt32((uint) p);
            networkWriter.Write(angle);
            networkWriter.Write(fold);
            SendCommandInternal(networkWriter, 0, "CmdSetSailTrim");
        }
    }

    /// <summary>
    /// The turnable position struct is written by the `GeneratedNetworkCode` helper after the ship
    /// and the `ushort`.
    /// </summary>
    public void CallCmdSetTurnable(GameObject ship, ushort p, Turnable.TurnablePosition tp)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetTurnable called on server.");
        }
        else if (isServer)
        {
            CmdSetTurnable(ship, p, tp);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdSetTurnable);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(ship);
            networkWriter.WritePackedUInt32((uint) p);
            // Serialization of `Turnable.TurnablePosition` is delegated to the helper, so its
            // field layout is defined there and not here.
            GeneratedNetworkCode._WriteTurnablePosition_Turnable(networkWriter, tp);
            SendCommandInternal(networkWriter, 0, "CmdSetTurnable");
        }
    }

    /// <summary>
    /// Batch form of `CallCmdSetTurnable`. It sends a whole array of positions for one ship and
    /// `ushort` in a single message instead of one message per element.
    /// </summary>
    public void CallCmdSetTurnableBatch(GameObject ship, ushort p, Turnable.TurnablePosition[] tp)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetTurnableBatch called on server.");
        }
        else if (isServer)
        {
            CmdSetTurnableBatch(ship, p, tp);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short) 0);
            networkWriter.Write((short) 5);
            networkWriter.WritePackedUInt32((uint) kCmdCmdSetTurnableBatch);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(ship);
            networkWriter.WritePackedUInt32((uint) p);
            // The array, including its length, is encoded by the `GeneratedNetworkCode` array
            // helper. On the host path the array reference is handed over directly without
            // copying.
            GeneratedNetworkCode._WriteArrayTurnablePosition_None(networkWriter, tp);
            SendCommandInternal(networkWriter, 0, "CmdSetTurnableBatch");
        }
    }
}
