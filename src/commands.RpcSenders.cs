/*
 * Builds server-side remote procedure call messages and hands each one to the networking layer's
 * SendRPCInternal for delivery to clients. Every public method follows the same sequence: refuse
 * to run unless a server is active, create a fresh NetworkWriter, write two short header fields,
 * the method's kRpc identifier and this object's netId, then write the arguments in a fixed order
 * and send under the method's name. No state is shared between calls beyond this component's own
 * identity, and each message owns its writer. Whatever reads these messages must decode the same
 * fields in the same order and encoding, so changing any write sequence here breaks the matching
 * reader.
 */
using Unity;
using UnityEngine;
using UnityEngine.Networking;

public partial class commands : NetworkBehaviour
{
    /// <summary>
    /// Sends a player's new HP together with the object it applies to. The value sent is the
    /// resulting HP, not a damage amount.
    /// </summary>
    public void CallRpcSendPlayerDamage(int newHP, GameObject target)
    {
        // With no active server the method only logs and sends nothing, so a pure client calling
        // it has no effect on others. A host, where the server is active, still sends.
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendPlayerDamage called on client.");
            return;
        }
        // A new writer for each call keeps messages independent. Reusing one writer across calls
        // would append the next message onto the previous buffer.
        NetworkWriter networkWriter = new NetworkWriter();
        // The two shorts form a fixed header that comes before the identifier in every sender in
        // this class. Their values and position must stay the same across all senders, because the
        // payload offsets follow from them.
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        // The kRpc constant selects which handler the receiving side runs. It must match the
        // constant the reader registers, otherwise the message lands on the wrong handler or none.
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendPlayerDamage);
        // The netId tells receivers which networked object the message belongs to, so the call
        // reaches the matching component on that object. The NetworkIdentity is looked up on every
        // call rather than cached.
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Casting int to uint keeps the bits, so a negative HP such as -5 is sent as 4294967291
        // and takes the widest packed form. The reader has to cast back to int to get -5 again.
        networkWriter.WritePackedUInt32((uint)newHP);
        // A GameObject argument is written as a network reference, not as its state. It must
        // therefore be an object the clients can resolve on their side.
        networkWriter.Write(target);
        // Channel 0 is used here and in most senders in this class. Only the chat and ping senders
        // pass channel 1.
        SendRPCInternal(networkWriter, 0, "RpcSendPlayerDamage");
    }

    /// <summary>
    /// The message holds only the header, the identifier and this object's netId, with no
    /// arguments.
    /// </summary>
    public void CallRpcOrbitYourShip()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcOrbitYourShip called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcOrbitYourShip);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcOrbitYourShip");
    }

    /// <summary>
    /// Sends everything needed to place a ship: a target reference, rotation, position, save data,
    /// an ai flag and a team. The fields are written in parameter order.
    /// </summary>
    public void CallRpcBuildAirship(GameObject targ, Quaternion rot, Vector3 pos, SaveData3 save, bool ai, int team)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBuildAirship called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcBuildAirship);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(targ);
        // Quaternion and Vector3 go through NetworkWriter's own overloads as raw floats: four for
        // the rotation and three for the position.
        networkWriter.Write(rot);
        networkWriter.Write(pos);
        // SaveData3 is a game type with no NetworkWriter overload, so a helper on
        // GeneratedNetworkCode serialises it. Any change to SaveData3's fields changes the layout
        // of this message through that helper.
        GeneratedNetworkCode._WriteSaveData3_None(networkWriter, save);
        networkWriter.Write(ai);
        // team is packed like the other ints. Small non-negative team numbers cost a single byte.
        networkWriter.WritePackedUInt32((uint)team);
        SendRPCInternal(networkWriter, 0, "RpcBuildAirship");
    }

    /// <summary>
    /// Sends a team number for the given object reference, in the same reference-then-int shape as
    /// the end of the airship message.
    /// </summary>
    public void CallRpcFirstSetShipTeam(GameObject targ, int team)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFirstSetShipTeam called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFirstSetShipTeam);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(targ);
        networkWriter.WritePackedUInt32((uint)team);
        SendRPCInternal(networkWriter, 0, "RpcFirstSetShipTeam");
    }

    /// <summary>
    /// Sends a chat line, its sender reference and a team number, in that order.
    /// </summary>
    public void CallRpcSendChatMessage(string m, GameObject sender, int team)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendChatMessage called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendChatMessage);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // The string goes through NetworkWriter's string overload, so its length is encoded ahead
        // of its characters.
        networkWriter.Write(m);
        networkWriter.Write(sender);
        networkWriter.WritePackedUInt32((uint)team);
        // Channel 1 is passed here instead of the channel 0 that most senders use.
        SendRPCInternal(networkWriter, 1, "RpcSendChatMessage");
    }

    /// <summary>
    /// Carries one int, w, packed after the header. Any negative value is sent in its uint bit
    /// pattern.
    /// </summary>
    public void CallRpcStartEarlyEnd(int w)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartEarlyEnd called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcStartEarlyEnd);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)w);
        SendRPCInternal(networkWriter, 0, "RpcStartEarlyEnd");
    }

    /// <summary>
    /// The message holds only the header, the identifier and the netId.
    /// </summary>
    public void CallRpcEndEarlyEnd()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEndEarlyEnd called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEndEarlyEnd);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcEndEarlyEnd");
    }

    /// <summary>
    /// Sends a victory point value. A value of 0 packs into one byte, while larger values grow the
    /// packed form.
    /// </summary>
    public void CallRpcSyncVictoryPoints(int vp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncVictoryPoints called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSyncVictoryPoints);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)vp);
        SendRPCInternal(networkWriter, 0, "RpcSyncVictoryPoints");
    }

    /// <summary>
    /// Sends a dropable reference, the ship it relates to, a ushort index and a local position and
    /// rotation.
    /// </summary>
    public void CallRpcSendDropable(GameObject dropable, GameObject ship, ushort p, Vector3 lPos, Quaternion lRot)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendDropable called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendDropable);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(dropable);
        networkWriter.Write(ship);
        // The ushort p is zero-extended by the cast, so it never turns negative. Values up to 240
        // take one byte, and 65535 takes three.
        networkWriter.WritePackedUInt32((uint)p);
        // lPos and lRot are written after p and in that order. The reader must consume them in the
        // same sequence.
        networkWriter.Write(lPos);
        networkWriter.Write(lRot);
        SendRPCInternal(networkWriter, 0, "RpcSendDropable");
    }

    /// <summary>
    /// The message holds only the header, the identifier and the netId.
    /// </summary>
    public void CallRpcMeleeHitEffect()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMeleeHitEffect called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcMeleeHitEffect);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcMeleeHitEffect");
    }

    /// <summary>
    /// Same shape as CallRpcMeleeHitEffect but with its own identifier, so the two reach different
    /// handlers.
    /// </summary>
    public void CallRpcSecMeleeHitEffect()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSecMeleeHitEffect called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSecMeleeHitEffect);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcSecMeleeHitEffect");
    }

    /// <summary>
    /// Sends a ship reference and a ushort index. This ship-then-index pair opens many of the
    /// messages below.
    /// </summary>
    public void CallRpcEarlyReload(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEarlyReload called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEarlyReload);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcEarlyReload");
    }

    /// <summary>
    /// After the ship and index, the angle and fold floats are written raw at four bytes each, with
    /// no packing.
    /// </summary>
    public void CallRpcSetSailTrim(GameObject ship, ushort p, float angle, float fold)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetSailTrim called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetSailTrim);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        networkWriter.Write(angle);
        networkWriter.Write(fold);
        SendRPCInternal(networkWriter, 0, "RpcSetSailTrim");
    }

    /// <summary>
    /// Sends one Turnable.TurnablePosition for the ship and index. It is serialised by a
    /// GeneratedNetworkCode helper because NetworkWriter has no overload for that type.
    /// </summary>
    public void CallRpcSetTurnable(GameObject ship, ushort p, Turnable.TurnablePosition tp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetTurnable called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetTurnable);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        // The helper decides how the position's fields are laid out. The reader must use the
        // matching read helper.
        GeneratedNetworkCode._WriteTurnablePosition_Turnable(networkWriter, tp);
        SendRPCInternal(networkWriter, 0, "RpcSetTurnable");
    }

    /// <summary>
    /// Sends many TurnablePosition values at once for a single ship and index, instead of one
    /// message per value.
    /// </summary>
    public void CallRpcSetTurnableBatch(GameObject ship, ushort p, Turnable.TurnablePosition[] tp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetTurnableBatch called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetTurnableBatch);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        // The array helper writes the whole array, so the element count becomes part of the
        // message layout.
        GeneratedNetworkCode._WriteArrayTurnablePosition_None(networkWriter, tp);
        SendRPCInternal(networkWriter, 0, "RpcSetTurnableBatch");
    }

    /// <summary>
    /// Sends the ship reference and index only.
    /// </summary>
    public void CallRpcSpookyTeleporterUsed(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSpookyTeleporterUsed called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSpookyTeleporterUsed);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcSpookyTeleporterUsed");
    }

    /// <summary>
    /// Same ship-and-index payload as CallRpcEarlyReload but with its own identifier. Sending on
    /// one of them does not trigger the other.
    /// </summary>
    public void CallRpcEarlyReloadOne(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEarlyReloadOne called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEarlyReloadOne);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcEarlyReloadOne");
    }

    /// <summary>
    /// Sends a tool number packed as a uint and then a bool written as a single byte.
    /// </summary>
    public void CallRpcEquipEquipment(int tool, bool equip)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEquipEquipment called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEquipEquipment);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)tool);
        networkWriter.Write(equip);
        SendRPCInternal(networkWriter, 0, "RpcEquipEquipment");
    }

    /// <summary>
    /// The message holds only the header, the identifier and the netId.
    /// </summary>
    public void CallRpcFireGrappling()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireGrappling called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFireGrappling);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcFireGrappling");
    }

    /// <summary>
    /// Sends one packed int w, the same payload shape as CallRpcStartEarlyEnd but with a different
    /// identifier.
    /// </summary>
    public void CallRpcSyncWeather(int w)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncWeather called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSyncWeather);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)w);
        SendRPCInternal(networkWriter, 0, "RpcSyncWeather");
    }

    /// <summary>
    /// x and y are packed separately in that order. A negative coordinate such as -1 becomes
    /// 4294967295 and takes the widest packed form.
    /// </summary>
    public void CallRpcSetCell(int x, int y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetCell called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetCell);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)x);
        networkWriter.WritePackedUInt32((uint)y);
        SendRPCInternal(networkWriter, 0, "RpcSetCell");
    }

    /// <summary>
    /// Sends two Vector3 values, a position and a direction, each as three raw floats, for 24 bytes
    /// of payload.
    /// </summary>
    public void CallRpcLaunchHookGrappling(Vector3 pos, Vector3 dir)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcLaunchHookGrappling called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcLaunchHookGrappling);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(pos);
        networkWriter.Write(dir);
        SendRPCInternal(networkWriter, 0, "RpcLaunchHookGrappling");
    }

    /// <summary>
    /// Sends the ship reference and index only.
    /// </summary>
    public void CallRpcFinishSmelt(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFinishSmelt called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFinishSmelt);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcFinishSmelt");
    }

    /// <summary>
    /// Shares the ship-and-index payload with CallRpcAddRefineryParcel. Only the kRpc identifier
    /// tells the two apart.
    /// </summary>
    public void CallRpcGiveRefineryParcel(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcGiveRefineryParcel called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcGiveRefineryParcel);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcGiveRefineryParcel");
    }

    /// <summary>
    /// Sends the ship reference and index only.
    /// </summary>
    public void CallRpcAddRefineryParcel(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddRefineryParcel called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAddRefineryParcel);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcAddRefineryParcel");
    }

    /// <summary>
    /// Sends one float t, written raw rather than packed.
    /// </summary>
    public void CallRpcPing(float t)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPing called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcPing);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(t);
        // Channel 1 is passed here, as in CallRpcSendChatMessage, instead of channel 0.
        SendRPCInternal(networkWriter, 1, "RpcPing");
    }

    /// <summary>
    /// Sends an absolute count c for the ship and index, unlike the increment and decrement senders
    /// below, which carry no number.
    /// </summary>
    public void CallRpcSetToolCount(GameObject ship, ushort p, int c)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetToolCount called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetToolCount);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        networkWriter.WritePackedUInt32((uint)c);
        SendRPCInternal(networkWriter, 0, "RpcSetToolCount");
    }

    /// <summary>
    /// Sends no amount, only the ship and index.
    /// </summary>
    public void CallRpcDecrementToolCount(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDecrementToolCount called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcDecrementToolCount);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcDecrementToolCount");
    }

    /// <summary>
    /// Sends no amount, only the ship and index, under its own identifier.
    /// </summary>
    public void CallRpcIncrementToolCount(GameObject ship, ushort p)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcIncrementToolCount called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcIncrementToolCount);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        SendRPCInternal(networkWriter, 0, "RpcIncrementToolCount");
    }

    /// <summary>
    /// The scrap amount is a raw float written after the ship and index.
    /// </summary>
    public void CallRpcDecrementScrap(GameObject ship, ushort p, float scrapAmt)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDecrementScrap called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcDecrementScrap);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        networkWriter.Write(scrapAmt);
        SendRPCInternal(networkWriter, 0, "RpcDecrementScrap");
    }

    /// <summary>
    /// Sends a bool state for the ship and index, using the same layout as CallRpcSendLightState.
    /// </summary>
    public void CallRpcSendDoorState(GameObject ship, ushort p, bool s)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendDoorState called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendDoorState);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        networkWriter.Write(s);
        SendRPCInternal(networkWriter, 0, "RpcSendDoorState");
    }

    /// <summary>
    /// Layout matches CallRpcSendDoorState, so only the identifier decides which handler receives
    /// it.
    /// </summary>
    public void CallRpcSendLightState(GameObject ship, ushort p, bool s)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendLightState called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendLightState);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        networkWriter.Write(s);
        SendRPCInternal(networkWriter, 0, "RpcSendLightState");
    }

    /// <summary>
    /// Sends two int arrays through the same GeneratedNetworkCode helper.
    /// </summary>
    public void CallRpcShareZoneSequence(int[] x, int[] y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShareZoneSequence called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcShareZoneSequence);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Each array is written on its own, so nothing in the message forces x and y to have the
        // same length.
        GeneratedNetworkCode._WriteArrayInt32_None(networkWriter, x);
        GeneratedNetworkCode._WriteArrayInt32_None(networkWriter, y);
        SendRPCInternal(networkWriter, 0, "RpcShareZoneSequence");
    }

    /// <summary>
    /// Sends a parcel id as a packed int and then a raw Vector3 position.
    /// </summary>
    public void CallRpcMoveParcel(int parcelId, Vector3 position)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMoveParcel called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcMoveParcel);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)parcelId);
        networkWriter.Write(position);
        SendRPCInternal(networkWriter, 0, "RpcMoveParcel");
    }

    /// <summary>
    /// Sends a tree value t and short grid coordinates x and y.
    /// </summary>
    public void CallRpcDamageTree(int t, short x, short y)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDamageTree called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcDamageTree);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)t);
        // Casting a short to uint sign-extends it, so x = -1 becomes 4294967295 rather than 65535.
        // The reader has to cast back through int or short to recover -1.
        networkWriter.WritePackedUInt32((uint)x);
        networkWriter.WritePackedUInt32((uint)y);
        SendRPCInternal(networkWriter, 0, "RpcDamageTree");
    }

    /// <summary>
    /// Extends the CallRpcDamageTree payload with an hp value packed last.
    /// </summary>
    public void CallRpcSyncTree(int t, short x, short y, int hp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncTree called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSyncTree);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)t);
        networkWriter.WritePackedUInt32((uint)x);
        networkWriter.WritePackedUInt32((uint)y);
        networkWriter.WritePackedUInt32((uint)hp);
        SendRPCInternal(networkWriter, 0, "RpcSyncTree");
    }

    /// <summary>
    /// Sends three packed ints and then a ship reference.
    /// </summary>
    public void CallRpcSetContractProgress(int objective, int progress, int contractSlot, GameObject ship)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetContractProgress called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetContractProgress);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)objective);
        networkWriter.WritePackedUInt32((uint)progress);
        networkWriter.WritePackedUInt32((uint)contractSlot);
        // Here the ship is written last, after the ints, unlike the ship-first messages above. The
        // reader must follow this order.
        networkWriter.Write(ship);
        SendRPCInternal(networkWriter, 0, "RpcSetContractProgress");
    }

    /// <summary>
    /// Sends four packed ints in the order sx, sy, tx, ty. Swapping any pair in either the sender
    /// or the reader would silently exchange coordinates.
    /// </summary>
    public void CallRpcWarnOfContract(int sx, int sy, int tx, int ty)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcWarnOfContract called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcWarnOfContract);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)sx);
        networkWriter.WritePackedUInt32((uint)sy);
        networkWriter.WritePackedUInt32((uint)tx);
        networkWriter.WritePackedUInt32((uint)ty);
        SendRPCInternal(networkWriter, 0, "RpcWarnOfContract");
    }

    /// <summary>
    /// Sends resource, amount and goldRefund as three packed ints, in that order.
    /// </summary>
    public void CallRpcSendContractReward(int resource, int amount, int goldRefund)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendContractReward called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendContractReward);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)resource);
        networkWriter.WritePackedUInt32((uint)amount);
        networkWriter.WritePackedUInt32((uint)goldRefund);
        SendRPCInternal(networkWriter, 0, "RpcSendContractReward");
    }

    /// <summary>
    /// Has the same three-int shape as CallRpcSendContractReward, with wave in the last slot, but a
    /// different identifier.
    /// </summary>
    public void CallRpcSendSiegeReward(int resource, int amount, int wave)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendSiegeReward called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendSiegeReward);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)resource);
        networkWriter.WritePackedUInt32((uint)amount);
        networkWriter.WritePackedUInt32((uint)wave);
        SendRPCInternal(networkWriter, 0, "RpcSendSiegeReward");
    }

    /// <summary>
    /// Sends the ship reference, the index and then a parcel id, all after the header.
    /// </summary>
    public void CallRpcAddCargoToPad(GameObject ship, ushort p, int parcelId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddCargoToPad called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAddCargoToPad);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ship);
        networkWriter.WritePackedUInt32((uint)p);
        networkWriter.WritePackedUInt32((uint)parcelId);
        SendRPCInternal(networkWriter, 0, "RpcAddCargoToPad");
    }
}
