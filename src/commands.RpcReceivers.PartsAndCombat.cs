/*
 * Dispatches incoming client rpcs for parts, combat, sieges, races, cargo dumps, escorts,
 * synthesizers and kicks on the commands component. Each static invoker checks that a client is
 * running, then reads the payload from the NetworkReader in the sender's order. Packed unsigned
 * ints are converted to int or ushort, and the matching Rpc method is called on the target object.
 * Object references come back through ReadGameObject, and structs and arrays come back through
 * dedicated _Read helpers.
 */
using Unity;
using UnityEngine;
using UnityEngine.Networking;

public partial class commands : NetworkBehaviour
{
    /// <summary>
    /// Each invoker reads its arguments in exactly the order the sender wrote them. The stream
    /// carries no field names, so reordering, adding or removing one read here misaligns every
    /// value after it. The matching send side has to change in step.
    /// </summary>
    protected static void InvokeRpcRpcToggleHandsFreeRideable(NetworkBehaviour obj, NetworkReader reader)
    {
        // NetworkClient.active is also true on a host, so a host runs these handlers too. Only a
        // process with no active client takes the error branch. That branch only logs: the reader
        // is left unread and the handler is never called.
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcToggleHandsFreeRideable called on server.");
        }
        else
        {
            ((commands)obj).RpcToggleHandsFreeRideable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadBoolean());
        }
    }

    /// <summary>
    /// Reads the ship object, then the part number. The part is a packed uint truncated to ushort,
    /// so a sent 70000 would read as 4464.
    /// </summary>
    protected static void InvokeRpcRpcDismountRideable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDismountRideable called on server.");
        }
        else
        {
            ((commands)obj).RpcDismountRideable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Reads two object-and-part pairs alternately. RpcSyncTurretPartTarget and RpcLinkJoints use
    /// the same layout.
    /// </summary>
    protected static void InvokeRpcRpcDockSubVehicle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDockSubVehicle called on server.");
        }
        else
        {
            ((commands)obj).RpcDockSubVehicle(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// The whole position message is read by _ReadSubVehiclePositionMessage_SubVehicle, so that
    /// helper and its writer fix the struct's field order.
    /// </summary>
    protected static void InvokeRpcRpcSendSubVehiclePostion(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendSubVehiclePostion called on server.");
        }
        else
        {
            ((commands)obj).RpcSendSubVehiclePostion(GeneratedNetworkCode._ReadSubVehiclePositionMessage_SubVehicle(reader));
        }
    }

    /// <summary>
    /// Unlike most part payloads, the third value stays a uint and is passed on without a cast.
    /// </summary>
    protected static void InvokeRpcRpcSyncGun(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncGun called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncGun(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// ReadGameObject yields null when the object is not spawned on this client, which is why
    /// receiving handlers such as RpcSyncDroneSwarmTarget test the ship first.
    /// </summary>
    protected static void InvokeRpcRpcDismountTurnable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDismountTurnable called on server.");
        }
        else
        {
            ((commands)obj).RpcDismountTurnable(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// The only argument is a single object reference.
    /// </summary>
    protected static void InvokeRpcRpcActivateNetworkPart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcActivateNetworkPart called on server.");
        }
        else
        {
            ((commands)obj).RpcActivateNetworkPart(reader.ReadGameObject());
        }
    }

    /// <summary>
    /// Two ints, each read as a packed uint; smaller values take fewer bytes on the wire.
    /// </summary>
    protected static void InvokeRpcRpcStartStorm(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartStorm called on server.");
        }
        else
        {
            ((commands)obj).RpcStartStorm((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Six reads: four ints, then an object and its part. If a sender wrote only three ints, the
    /// object read would start inside the part number and every later value would shift.
    /// </summary>
    protected static void InvokeRpcRpcStartSiege(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartSiege called on server.");
        }
        else
        {
            ((commands)obj).RpcStartSiege((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Reads the object and part, then an int.
    /// </summary>
    protected static void InvokeRpcRpcFinishSiegeWave(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFinishSiegeWave called on server.");
        }
        else
        {
            ((commands)obj).RpcFinishSiegeWave(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// No arguments, so the payload is empty and nothing can misalign.
    /// </summary>
    protected static void InvokeRpcRpcJoinSiegeWaveSuccess(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcJoinSiegeWaveSuccess called on server.");
        }
        else
        {
            ((commands)obj).RpcJoinSiegeWaveSuccess();
        }
    }

    /// <summary>
    /// A single ship reference.
    /// </summary>
    protected static void InvokeRpcRpcSyncSiegeShip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncSiegeShip called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncSiegeShip(reader.ReadGameObject());
        }
    }

    /// <summary>
    /// RpcActivate and RpcActivateFromClient share the object-plus-part layout; only the invoker
    /// chosen tells them apart.
    /// </summary>
    protected static void InvokeRpcRpcActivate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcActivate called on server.");
        }
        else
        {
            ((commands)obj).RpcActivate(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Same layout as RpcActivate: object, then part.
    /// </summary>
    protected static void InvokeRpcRpcActivateFromClient(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcActivateFromClient called on server.");
        }
        else
        {
            ((commands)obj).RpcActivateFromClient(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Object and part, like the other activation handlers.
    /// </summary>
    protected static void InvokeRpcRpcActivateGyro(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcActivateGyro called on server.");
        }
        else
        {
            ((commands)obj).RpcActivateGyro(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Reads the ship, the part, then a second object. RpcDismountWheel reads the same three
    /// values.
    /// </summary>
    protected static void InvokeRpcRpcForceDismountWheel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcForceDismountWheel called on server.");
        }
        else
        {
            ((commands)obj).RpcForceDismountWheel(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
        }
    }

    /// <summary>
    /// Identical layout to RpcForceDismountWheel.
    /// </summary>
    protected static void InvokeRpcRpcDismountWheel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDismountWheel called on server.");
        }
        else
        {
            ((commands)obj).RpcDismountWheel(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
        }
    }

    /// <summary>
    /// Only the ship and part, with no trailing object, unlike the two dismount handlers.
    /// </summary>
    protected static void InvokeRpcRpcMountWheel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMountWheel called on server.");
        }
        else
        {
            ((commands)obj).RpcMountWheel(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Pressure arrives as a packed uint cast to int. A negative int written as its uint bit
    /// pattern reads back to the same negative value.
    /// </summary>
    protected static void InvokeRpcRpcSyncWellPressure(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncWellPressure called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncWellPressure(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Object and part.
    /// </summary>
    protected static void InvokeRpcRpcEndMagDriveCharge(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEndMagDriveCharge called on server.");
        }
        else
        {
            ((commands)obj).RpcEndMagDriveCharge(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// One float, read as four bytes by ReadSingle.
    /// </summary>
    protected static void InvokeRpcRpcRequestMatchTimeUpdate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcRequestMatchTimeUpdate called on server.");
        }
        else
        {
            ((commands)obj).RpcRequestMatchTimeUpdate(reader.ReadSingle());
        }
    }

    /// <summary>
    /// Reads an int, an object, then an int. The object sits between the two numbers, so both sides
    /// must agree on that position.
    /// </summary>
    protected static void InvokeRpcRpcShipDestroyedReward(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShipDestroyedReward called on server.");
        }
        else
        {
            ((commands)obj).RpcShipDestroyedReward((int)reader.ReadPackedUInt32(), reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// The Vector3 is read as three floats in x, y, z order.
    /// </summary>
    protected static void InvokeRpcRpcCallLightning(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCallLightning called on server.");
        }
        else
        {
            ((commands)obj).RpcCallLightning(reader.ReadVector3());
        }
    }

    /// <summary>
    /// The damage int comes first, then the object, the same order InvokeCmdCmdSendPlayerDamage
    /// uses.
    /// </summary>
    protected static void InvokeRpcRpcServerDamagePlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcServerDamagePlayer called on server.");
        }
        else
        {
            ((commands)obj).RpcServerDamagePlayer((int)reader.ReadPackedUInt32(), reader.ReadGameObject());
        }
    }

    /// <summary>
    /// The object comes first, then an int array read by _ReadArrayInt32_None.
    /// </summary>
    protected static void InvokeRpcRpcDamageManyParts(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDamageManyParts called on server.");
        }
        else
        {
            ((commands)obj).RpcDamageManyParts(reader.ReadGameObject(), GeneratedNetworkCode._ReadArrayInt32_None(reader));
        }
    }

    /// <summary>
    /// The damage message struct is read entirely by its helper, so no other reads surround it.
    /// </summary>
    protected static void InvokeRpcRpcDamagePart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDamagePart called on server.");
        }
        else
        {
            ((commands)obj).RpcDamagePart(GeneratedNetworkCode._ReadDamageMessage_shipPart(reader));
        }
    }

    /// <summary>
    /// The array comes first, then the object, the reverse of RpcDamageManyParts.
    /// </summary>
    protected static void InvokeRpcRpcPropagateDamage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPropagateDamage called on server.");
        }
        else
        {
            ((commands)obj).RpcPropagateDamage(GeneratedNetworkCode._ReadArrayInt32_None(reader), reader.ReadGameObject());
        }
    }

    /// <summary>
    /// Accepting carries an int, while RpcRefuseRepairs carries a float.
    /// </summary>
    protected static void InvokeRpcRpcAcceptRepairs(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAcceptRepairs called on server.");
        }
        else
        {
            ((commands)obj).RpcAcceptRepairs((int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// A single float.
    /// </summary>
    protected static void InvokeRpcRpcRefuseRepairs(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcRefuseRepairs called on server.");
        }
        else
        {
            ((commands)obj).RpcRefuseRepairs(reader.ReadSingle());
        }
    }

    /// <summary>
    /// Same two-pair layout as RpcDockSubVehicle: ship, part, target ship, target part.
    /// </summary>
    protected static void InvokeRpcRpcSyncTurretPartTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncTurretPartTarget called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncTurretPartTarget(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Reads the ship and part, then a player object; a player not spawned here reads as null.
    /// </summary>
    protected static void InvokeRpcRpcSyncTurretPlayerTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncTurretPlayerTarget called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncTurretPlayerTarget(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
        }
    }

    /// <summary>
    /// The rotation is read as four floats after the ship and part.
    /// </summary>
    protected static void InvokeRpcRpcRotateTurret(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcRotateTurret called on server.");
        }
        else
        {
            ((commands)obj).RpcRotateTurret(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadQuaternion());
        }
    }

    /// <summary>
    /// Reads a position, an int, a bool and an int. RpcIssuePing reads only the first two of these.
    /// </summary>
    protected static void InvokeRpcRpcSyncIssuedPing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncIssuedPing called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncIssuedPing(reader.ReadVector3(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// A position, then an int.
    /// </summary>
    protected static void InvokeRpcRpcIssuePing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcIssuePing called on server.");
        }
        else
        {
            ((commands)obj).RpcIssuePing(reader.ReadVector3(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// One length-prefixed string.
    /// </summary>
    protected static void InvokeRpcRpcSendNotification(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendNotification called on server.");
        }
        else
        {
            ((commands)obj).RpcSendNotification(reader.ReadString());
        }
    }

    /// <summary>
    /// A single Vector3.
    /// </summary>
    protected static void InvokeRpcRpcSummonPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSummonPlayer called on server.");
        }
        else
        {
            ((commands)obj).RpcSummonPlayer(reader.ReadVector3());
        }
    }

    /// <summary>
    /// Five reads: ship, part, point, a second part number, then another object, which may be null
    /// if it is not spawned here.
    /// </summary>
    protected static void InvokeRpcRpcDetonateCannonShot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDetonateCannonShot called on server.");
        }
        else
        {
            ((commands)obj).RpcDetonateCannonShot(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadVector3(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject());
        }
    }

    /// <summary>
    /// Ship and part.
    /// </summary>
    protected static void InvokeRpcRpcFireCannon(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireCannon called on server.");
        }
        else
        {
            ((commands)obj).RpcFireCannon(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Object only.
    /// </summary>
    protected static void InvokeRpcRpcFireRailGun(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireRailGun called on server.");
        }
        else
        {
            ((commands)obj).RpcFireRailGun(reader.ReadGameObject());
        }
    }

    /// <summary>
    /// Reads the object, then the checkpoint int.
    /// </summary>
    protected static void InvokeRpcRpcSyncRaceCheckpoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncRaceCheckpoint called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncRaceCheckpoint(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// An int, then a float.
    /// </summary>
    protected static void InvokeRpcRpcSyncRaceRoute(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncRaceRoute called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncRaceRoute((int)reader.ReadPackedUInt32(), reader.ReadSingle());
        }
    }

    /// <summary>
    /// One int.
    /// </summary>
    protected static void InvokeRpcRpcEndRace(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEndRace called on server.");
        }
        else
        {
            ((commands)obj).RpcEndRace((int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Three ints, then an array of cargo groups read by _ReadArrayCargoGroup_None.
    /// </summary>
    protected static void InvokeRpcRpcSendDumpConents(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendDumpConents called on server.");
        }
        else
        {
            ((commands)obj).RpcSendDumpConents((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayCargoGroup_None(reader));
        }
    }

    /// <summary>
    /// Four ints, then one cargo group. RpcSyncDump reads exactly the same layout, so one payload
    /// shape serves both.
    /// </summary>
    protected static void InvokeRpcRpcAddDump(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddDump called on server.");
        }
        else
        {
            ((commands)obj).RpcAddDump((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadCargoGroup_CargoDump(reader));
        }
    }

    /// <summary>
    /// Same layout as RpcAddDump.
    /// </summary>
    protected static void InvokeRpcRpcSyncDump(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncDump called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncDump((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadCargoGroup_CargoDump(reader));
        }
    }

    /// <summary>
    /// No arguments.
    /// </summary>
    protected static void InvokeRpcRpcSecondaryAttack(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSecondaryAttack called on server.");
        }
        else
        {
            ((commands)obj).RpcSecondaryAttack();
        }
    }

    /// <summary>
    /// The bool comes before the int; reading them the other way would take the bool's byte as the
    /// start of the packed int.
    /// </summary>
    protected static void InvokeRpcRpcAdjustGrip(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAdjustGrip called on server.");
        }
        else
        {
            ((commands)obj).RpcAdjustGrip(reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// The flag, tool ID and equipment are the values SyncPlayerHitpoints passes to
    /// CallRpcSyncTool. A toolID of -1 sent as its uint bit pattern reads back as -1 through the
    /// int cast.
    /// </summary>
    protected static void InvokeRpcRpcSyncTool(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncTool called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncTool(reader.ReadGameObject(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// No arguments.
    /// </summary>
    protected static void InvokeRpcRpcPrimaryAttack(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPrimaryAttack called on server.");
        }
        else
        {
            ((commands)obj).RpcPrimaryAttack();
        }
    }

    /// <summary>
    /// The hit point, as a Vector3.
    /// </summary>
    protected static void InvokeRpcRpcFireRevolver(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireRevolver called on server.");
        }
        else
        {
            ((commands)obj).RpcFireRevolver(reader.ReadVector3());
        }
    }

    /// <summary>
    /// The target position vector. RpcSetEscortPosition reads the same single vector.
    /// </summary>
    protected static void InvokeRpcRpcSetEscortTargetPosition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetEscortTargetPosition called on server.");
        }
        else
        {
            ((commands)obj).RpcSetEscortTargetPosition(reader.ReadVector3());
        }
    }

    /// <summary>
    /// One Vector3.
    /// </summary>
    protected static void InvokeRpcRpcSetEscortPosition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetEscortPosition called on server.");
        }
        else
        {
            ((commands)obj).RpcSetEscortPosition(reader.ReadVector3());
        }
    }

    /// <summary>
    /// No arguments.
    /// </summary>
    protected static void InvokeRpcRpcDeliverEscort(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDeliverEscort called on server.");
        }
        else
        {
            ((commands)obj).RpcDeliverEscort();
        }
    }

    /// <summary>
    /// Progress, as a float.
    /// </summary>
    protected static void InvokeRpcRpcUpdateEscortProgress(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUpdateEscortProgress called on server.");
        }
        else
        {
            ((commands)obj).RpcUpdateEscortProgress(reader.ReadSingle());
        }
    }

    /// <summary>
    /// One bool, read as a single byte.
    /// </summary>
    protected static void InvokeRpcRpcToggleVisibility(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcToggleVisibility called on server.");
        }
        else
        {
            ((commands)obj).RpcToggleVisibility(reader.ReadBoolean());
        }
    }

    /// <summary>
    /// Two object-and-part pairs, the same as RpcDockSubVehicle.
    /// </summary>
    protected static void InvokeRpcRpcLinkJoints(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcLinkJoints called on server.");
        }
        else
        {
            ((commands)obj).RpcLinkJoints(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Two objects, then an int.
    /// </summary>
    protected static void InvokeRpcRpcSyncSlave(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncSlave called on server.");
        }
        else
        {
            ((commands)obj).RpcSyncSlave(reader.ReadGameObject(), reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Object only; RpcEjectJoint adds a part number.
    /// </summary>
    protected static void InvokeRpcRpcEjectJoints(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEjectJoints called on server.");
        }
        else
        {
            ((commands)obj).RpcEjectJoints(reader.ReadGameObject());
        }
    }

    /// <summary>
    /// Object and part.
    /// </summary>
    protected static void InvokeRpcRpcEjectJoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEjectJoint called on server.");
        }
        else
        {
            ((commands)obj).RpcEjectJoint(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Two ints and a float.
    /// </summary>
    protected static void InvokeRpcRpcSetActiveSynthesizer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetActiveSynthesizer called on server.");
        }
        else
        {
            ((commands)obj).RpcSetActiveSynthesizer((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadSingle());
        }
    }

    /// <summary>
    /// Two ints, without the float that RpcSetActiveSynthesizer carries.
    /// </summary>
    protected static void InvokeRpcRpcDeactivateSynthesizer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDeactivateSynthesizer called on server.");
        }
        else
        {
            ((commands)obj).RpcDeactivateSynthesizer((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// One object.
    /// </summary>
    protected static void InvokeRpcRpcSetSynthesizerController(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetSynthesizerController called on server.");
        }
        else
        {
            ((commands)obj).RpcSetSynthesizerController(reader.ReadGameObject());
        }
    }

    /// <summary>
    /// One object.
    /// </summary>
    protected static void InvokeRpcRpcSetShipTeam(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetShipTeam called on server.");
        }
        else
        {
            ((commands)obj).RpcSetShipTeam(reader.ReadGameObject());
        }
    }

    /// <summary>
    /// One int, cast from a packed uint.
    /// </summary>
    protected static void InvokeRpcRpcSelfKick(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSelfKick called on server.");
        }
        else
        {
            ((commands)obj).RpcSelfKick((int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// No arguments.
    /// </summary>
    protected static void InvokeRpcRpcCanBeKicked(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCanBeKicked called on server.");
        }
        else
        {
            ((commands)obj).RpcCanBeKicked();
        }
    }

    /// <summary>
    /// The ship object, then its part number as a truncated ushort.
    /// </summary>
    protected static void InvokeRpcRpcDestroyPoon2(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyPoon2 called on server.");
        }
        else
        {
            ((commands)obj).RpcDestroyPoon2(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
        }
    }
}
