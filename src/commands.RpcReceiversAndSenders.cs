/*
 * Handles this component's client RPCs in both directions using UNet's high-level networking. On
 * the receiving side, static Invoke stubs are handed a target NetworkBehaviour and a reader that
 * is already positioned at the arguments. Each stub checks that a client is running, casts the
 * target to commands, reads the fields and calls the matching Rpc method. On the sending side,
 * Call stubs check that a server is running, then build a NetworkWriter holding a header, the RPC
 * hash, this object's netId and the arguments, and pass it to SendRPCInternal. The only thing the
 * two sides share is the wire contract: the hash constant and the order and width of every field.
 */
using Unity;
using UnityEngine;
using UnityEngine.Networking;

public partial class commands : NetworkBehaviour
{
	/// <summary>
	/// Receive-side stubs below share one shape: they run only where NetworkClient.active, and read
	/// arguments in exactly the order the sender wrote them. Reordering, adding or retyping a read
	/// without changing the sender shifts every later field and silently corrupts the call.
	/// </summary>
	protected static void InvokeRpcRpcAttachToTree2(NetworkBehaviour obj, NetworkReader reader)
	{
		// A host is both server and client, so NetworkClient.active is true there and the RPC
		// still runs; only a dedicated server with no local client takes the error branch and
		// drops the call.
		if (!NetworkClient.active)
		{
			// Only an error is logged here. Nothing is sent back and the rest of the reader is
			// left unread, so a server-only process drops the message quietly.
			Debug.LogError("RPC RpcAttachToTree2 called on server.");
		}
		else
		{
			((commands)obj).RpcAttachToTree2(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector3());
		}
	}

	/// <summary>
	/// The wire order is object, short, object, short, vector. Both pairs have the same types, so
	/// if one side swapped them the other would get the wrong pair and nothing would notice.
	/// </summary>
	protected static void InvokeRpcRpcAttachHarpoon2(NetworkBehaviour obj, NetworkReader reader)
	{
		// The cast of obj to commands further down assumes the dispatcher only passes instances of
		// this class. Any other NetworkBehaviour would make that cast throw InvalidCastException.
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcAttachHarpoon2 called on server.");
		}
		else
		{
			((commands)obj).RpcAttachHarpoon2(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadVector3());
		}
	}

	/// <summary>
	/// This carries a single flag. Which object it applies to comes from the dispatch target, not
	/// from the message body.
	/// </summary>
	protected static void InvokeRpcRpcMakeCaptain(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcMakeCaptain called on server.");
		}
		else
		{
			((commands)obj).RpcMakeCaptain(reader.ReadBoolean());
		}
	}

	/// <summary>
	/// The object is read first and the flag second, which is the order the sender must use.
	/// </summary>
	protected static void InvokeRpcRpcShareOwnership(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcShareOwnership called on server.");
		}
		else
		{
			((commands)obj).RpcShareOwnership(reader.ReadGameObject(), reader.ReadBoolean());
		}
	}

	/// <summary>
	/// The int array is read with a generated helper, so its element count comes from the stream
	/// rather than from a fixed size in this code.
	/// </summary>
	protected static void InvokeRpcRpcSetShipCosmetics(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSetShipCosmetics called on server.");
		}
		else
		{
			((commands)obj).RpcSetShipCosmetics(reader.ReadGameObject(), GeneratedNetworkCode._ReadArrayInt32_None(reader));
		}
	}

	/// <summary>
	/// Both arguments are GameObjects, so swapping them on one side would still type-check and
	/// would silently exchange the two roles.
	/// </summary>
	protected static void InvokeRpcRpcSetPilot(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSetPilot called on server.");
		}
		else
		{
			((commands)obj).RpcSetPilot(reader.ReadGameObject(), reader.ReadGameObject());
		}
	}

	/// <summary>
	/// The first two values are read as packed uint and narrowed to ushort. Any value above 65535
	/// keeps only its low 16 bits; for example, 70000 arrives as 70000 - 65536 = 4464.
	/// </summary>
	protected static void InvokeRpcRpcRollCellResources(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcRollCellResources called on server.");
		}
		else
		{
			((commands)obj).RpcRollCellResources((ushort)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// A Vector3 is read as three floats in x, y, z order.
	/// </summary>
	protected static void InvokeRpcRpcTeleport(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcTeleport called on server.");
		}
		else
		{
			((commands)obj).RpcTeleport(reader.ReadVector3());
		}
	}

	/// <summary>
	/// Two ushort values come first, then a batch array read by its own generated helper. The
	/// helper must see exactly the bytes the sender's matching writer produced.
	/// </summary>
	protected static void InvokeRpcRpcSyncMultipleTreeDamage(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncMultipleTreeDamage called on server.");
		}
		else
		{
			((commands)obj).RpcSyncMultipleTreeDamage((ushort)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayTreeSyncBatch_None(reader));
		}
	}

	/// <summary>
	/// Only a position is carried, with no object reference.
	/// </summary>
	protected static void InvokeRpcRpcSendRivalLocationPing(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSendRivalLocationPing called on server.");
		}
		else
		{
			((commands)obj).RpcSendRivalLocationPing(reader.ReadVector3());
		}
	}

	/// <summary>
	/// The whole payload is one message read by a generated helper, so that helper alone decides
	/// the field layout.
	/// </summary>
	protected static void InvokeRpcRpcSendSyncBatch(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSendSyncBatch called on server.");
		}
		else
		{
			((commands)obj).RpcSendSyncBatch(GeneratedNetworkCode._ReadSyncMessage_shipPart(reader));
		}
	}

	/// <summary>
	/// The string is read before the two floats. Moving it would make the float reads consume
	/// string bytes.
	/// </summary>
	protected static void InvokeRpcRpcSetSyncProgress(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSetSyncProgress called on server.");
		}
		else
		{
			((commands)obj).RpcSetSyncProgress(reader.ReadString(), (float)reader.ReadSingle(), (float)reader.ReadSingle());
		}
	}

	/// <summary>
	/// There are no arguments, so the reader is never touched after dispatch.
	/// </summary>
	protected static void InvokeRpcRpcExtractingFortFailed(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcExtractingFortFailed called on server.");
		}
		else
		{
			((commands)obj).RpcExtractingFortFailed();
		}
	}

	/// <summary>
	/// Like the stub above, this takes no arguments.
	/// </summary>
	protected static void InvokeRpcRpcAskForPreferedSpawn(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcAskForPreferedSpawn called on server.");
		}
		else
		{
			((commands)obj).RpcAskForPreferedSpawn();
		}
	}

	/// <summary>
	/// This also takes no arguments.
	/// </summary>
	protected static void InvokeRpcRpcRedeployAccepted(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcRedeployAccepted called on server.");
		}
		else
		{
			((commands)obj).RpcRedeployAccepted();
		}
	}

	/// <summary>
	/// The code is narrowed back from uint to int, so a negative value written as a large uint
	/// comes back negative. A float follows it.
	/// </summary>
	protected static void InvokeRpcRpcServerRequestFailed(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcServerRequestFailed called on server.");
		}
		else
		{
			((commands)obj).RpcServerRequestFailed((int)reader.ReadPackedUInt32(), (float)reader.ReadSingle());
		}
	}

	/// <summary>
	/// The order is int, object, int. Both ints share a width, so only their order tells them
	/// apart.
	/// </summary>
	protected static void InvokeRpcRpcPostGameStats(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcPostGameStats called on server.");
		}
		else
		{
			((commands)obj).RpcPostGameStats((int)reader.ReadPackedUInt32(), reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// The variable-length int array comes before the three fixed ints. Its helper must finish
	/// reading before the ints can be reached.
	/// </summary>
	protected static void InvokeRpcRpcSendCargoHaul(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSendCargoHaul called on server.");
		}
		else
		{
			((commands)obj).RpcSendCargoHaul(GeneratedNetworkCode._ReadArrayInt32_None(reader), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// The single argument is an array read by a generated helper specific to its element type.
	/// </summary>
	protected static void InvokeRpcRpcSyncIslandOwners(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncIslandOwners called on server.");
		}
		else
		{
			((commands)obj).RpcSyncIslandOwners(GeneratedNetworkCode._ReadArrayIslandOwnerSync_None(reader));
		}
	}

	/// <summary>
	/// This takes no arguments.
	/// </summary>
	protected static void InvokeRpcRpcStartResync(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcStartResync called on server.");
		}
		else
		{
			((commands)obj).RpcStartResync();
		}
	}

	/// <summary>
	/// Two int arrays are read back to back, then a third array. Each helper consumes all of its
	/// array before the next one starts, so the sender must write them in this same order.
	/// </summary>
	protected static void InvokeRpcRpcSyncCellInfluence(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncCellInfluence called on server.");
		}
		else
		{
			((commands)obj).RpcSyncCellInfluence(GeneratedNetworkCode._ReadArrayInt32_None(reader), GeneratedNetworkCode._ReadArrayInt32_None(reader), GeneratedNetworkCode._ReadArrayClanInfluence_None(reader));
		}
	}

	/// <summary>
	/// Two ints come before the array. The array helper only begins after both packed values have
	/// been consumed.
	/// </summary>
	protected static void InvokeRpcRpcInfluenceBomb(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcInfluenceBomb called on server.");
		}
		else
		{
			((commands)obj).RpcInfluenceBomb((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayInfluenceStack_None(reader));
		}
	}

	/// <summary>
	/// A single object reference.
	/// </summary>
	protected static void InvokeRpcRpcSyncPirateKing(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncPirateKing called on server.");
		}
		else
		{
			((commands)obj).RpcSyncPirateKing(reader.ReadGameObject());
		}
	}

	/// <summary>
	/// A single object reference.
	/// </summary>
	protected static void InvokeRpcRpcSaveShipForSolo(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSaveShipForSolo called on server.");
		}
		else
		{
			((commands)obj).RpcSaveShipForSolo(reader.ReadGameObject());
		}
	}

	/// <summary>
	/// This takes no arguments.
	/// </summary>
	protected static void InvokeRpcRpcStopOrbiting(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcStopOrbiting called on server.");
		}
		else
		{
			((commands)obj).RpcStopOrbiting();
		}
	}

	/// <summary>
	/// Two packed ints, narrowed back from uint so that negatives come through intact.
	/// </summary>
	protected static void InvokeRpcRpcSyncInstallationLocation(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncInstallationLocation called on server.");
		}
		else
		{
			((commands)obj).RpcSyncInstallationLocation((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// Two GameObjects whose order alone gives their meaning.
	/// </summary>
	protected static void InvokeRpcRpcSyncShipAttackTarget(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncShipAttackTarget called on server.");
		}
		else
		{
			((commands)obj).RpcSyncShipAttackTarget(reader.ReadGameObject(), reader.ReadGameObject());
		}
	}

	/// <summary>
	/// A single float, read at full width and not packed.
	/// </summary>
	protected static void InvokeRpcRpcSetTimeOfDay(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSetTimeOfDay called on server.");
		}
		else
		{
			((commands)obj).RpcSetTimeOfDay((float)reader.ReadSingle());
		}
	}

	/// <summary>
	/// An array of contract records, read by a helper that matches its element type.
	/// </summary>
	protected static void InvokeRpcRpcRequestProviderContracts(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcRequestProviderContracts called on server.");
		}
		else
		{
			((commands)obj).RpcRequestProviderContracts(GeneratedNetworkCode._ReadArrayQuickContract_None(reader));
		}
	}

	/// <summary>
	/// One contract is read with a single-record helper, not the array helper used above. An object
	/// and an int follow it.
	/// </summary>
	protected static void InvokeRpcRpcAssignContract(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcAssignContract called on server.");
		}
		else
		{
			((commands)obj).RpcAssignContract(GeneratedNetworkCode._ReadQuickContract_Contracts(reader), reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// One packed int only; a sender writing a different width here would desynchronise the stream.
	/// </summary>
	protected static void InvokeRpcRpcSyncBonusInfluenceActivity(NetworkBehaviour obj, NetworkReader reader)
	{
		// The stub is gated like the others, so a dedicated server logs an error and skips the
		// call.
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncBonusInfluenceActivity called on server.");
		}
		else
		{
			((commands)obj).RpcSyncBonusInfluenceActivity((int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// An object followed by an int.
	/// </summary>
	protected static void InvokeRpcRpcDoYouHaveThisShip(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcDoYouHaveThisShip called on server.");
		}
		else
		{
			((commands)obj).RpcDoYouHaveThisShip(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// An object followed by two ints in sender order.
	/// </summary>
	protected static void InvokeRpcRpcSyncJourneyTarget(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncJourneyTarget called on server.");
		}
		else
		{
			((commands)obj).RpcSyncJourneyTarget(reader.ReadGameObject(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// The ushort array uses its own generated helper rather than per-value packed casts, so the
	/// helper sets the width of each element.
	/// </summary>
	protected static void InvokeRpcRpcSyncAllAirshipHPs(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncAllAirshipHPs called on server.");
		}
		else
		{
			((commands)obj).RpcSyncAllAirshipHPs(reader.ReadGameObject(), GeneratedNetworkCode._ReadArrayUInt16_None(reader));
		}
	}

	/// <summary>
	/// A single int array.
	/// </summary>
	protected static void InvokeRpcRpcChargeCaptain(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcChargeCaptain called on server.");
		}
		else
		{
			((commands)obj).RpcChargeCaptain(GeneratedNetworkCode._ReadArrayInt32_None(reader));
		}
	}

	/// <summary>
	/// Two GameObjects; their order carries the meaning.
	/// </summary>
	protected static void InvokeRpcRpcLinkPlayers(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcLinkPlayers called on server.");
		}
		else
		{
			((commands)obj).RpcLinkPlayers(reader.ReadGameObject(), reader.ReadGameObject());
		}
	}

	/// <summary>
	/// A single object reference.
	/// </summary>
	protected static void InvokeRpcRpcFinishResync(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcFinishResync called on server.");
		}
		else
		{
			((commands)obj).RpcFinishResync(reader.ReadGameObject());
		}
	}

	/// <summary>
	/// An object followed by an int.
	/// </summary>
	protected static void InvokeRpcRpcSyncHP(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncHP called on server.");
		}
		else
		{
			((commands)obj).RpcSyncHP(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// An object followed by two ints.
	/// </summary>
	protected static void InvokeRpcRpcSyncCell(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncCell called on server.");
		}
		else
		{
			((commands)obj).RpcSyncCell(reader.ReadGameObject(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// Two object and ushort pairs. Each ushort is narrowed from a packed uint, so values above
	/// 65535 wrap.
	/// </summary>
	protected static void InvokeRpcRpcSyncDroneSwarmTarget(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncDroneSwarmTarget called on server.");
		}
		else
		{
			((commands)obj).RpcSyncDroneSwarmTarget(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// The third value is narrowed to byte, so only its low 8 bits survive. For example, 300
	/// arrives as 300 - 256 = 44.
	/// </summary>
	protected static void InvokeRpcRpcDeployDrone(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcDeployDrone called on server.");
		}
		else
		{
			((commands)obj).RpcDeployDrone(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (byte)reader.ReadPackedUInt32(), reader.ReadVector3());
		}
	}

	/// <summary>
	/// An object followed by a ushort narrowed from a packed uint.
	/// </summary>
	protected static void InvokeRpcRpcReverseDrone(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcReverseDrone called on server.");
		}
		else
		{
			((commands)obj).RpcReverseDrone(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// The order is object, ushort, int, vector. The ushort and the int share the packed encoding
	/// on the wire but are narrowed differently.
	/// </summary>
	protected static void InvokeRpcRpcFireDrone(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcFireDrone called on server.");
		}
		else
		{
			((commands)obj).RpcFireDrone(reader.ReadGameObject(), (ushort)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector3());
		}
	}

	/// <summary>
	/// An object followed by an int.
	/// </summary>
	protected static void InvokeRpcRpcSyncBounty(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncBounty called on server.");
		}
		else
		{
			((commands)obj).RpcSyncBounty(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// A single object reference.
	/// </summary>
	protected static void InvokeRpcRpcSyncInstallationShip(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncInstallationShip called on server.");
		}
		else
		{
			((commands)obj).RpcSyncInstallationShip(reader.ReadGameObject());
		}
	}

	/// <summary>
	/// An object followed by two ints.
	/// </summary>
	protected static void InvokeRpcRpcIslandDefenderShip(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcIslandDefenderShip called on server.");
		}
		else
		{
			((commands)obj).RpcIslandDefenderShip(reader.ReadGameObject(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// An object followed by two ints, the same shape as the cell sync stub above.
	/// </summary>
	protected static void InvokeRpcRpcSyncCellDefense(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncCellDefense called on server.");
		}
		else
		{
			((commands)obj).RpcSyncCellDefense(reader.ReadGameObject(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// The floats and the int alternate as float, int, float. Every read must keep that
	/// interleaving.
	/// </summary>
	protected static void InvokeRpcRpcSyncBuff(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncBuff called on server.");
		}
		else
		{
			((commands)obj).RpcSyncBuff(reader.ReadGameObject(), (float)reader.ReadSingle(), (int)reader.ReadPackedUInt32(), (float)reader.ReadSingle());
		}
	}

	/// <summary>
	/// This takes no arguments.
	/// </summary>
	protected static void InvokeRpcRpcGenericConfirmation(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcGenericConfirmation called on server.");
		}
		else
		{
			((commands)obj).RpcGenericConfirmation();
		}
	}

	/// <summary>
	/// A single object reference.
	/// </summary>
	protected static void InvokeRpcRpcRequestAirshipCompleteConfirmation(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcRequestAirshipCompleteConfirmation called on server.");
		}
		else
		{
			((commands)obj).RpcRequestAirshipCompleteConfirmation(reader.ReadGameObject());
		}
	}

	/// <summary>
	/// This is the longest layout in the file: two objects, two ints, two bools, an int array, a
	/// string and a packed 64-bit value. A change to any one of them shifts every field after it.
	/// </summary>
	protected static void InvokeRpcRpcSetPlayerTeam(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSetPlayerTeam called on server.");
		}
		else
		{
			((commands)obj).RpcSetPlayerTeam(reader.ReadGameObject(), reader.ReadGameObject(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadBoolean(), GeneratedNetworkCode._ReadArrayInt32_None(reader), reader.ReadString(), reader.ReadPackedUInt64());
		}
	}

	/// <summary>
	/// Two ints in sender order.
	/// </summary>
	protected static void InvokeRpcRpcSendExtractionPoint(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSendExtractionPoint called on server.");
		}
		else
		{
			((commands)obj).RpcSendExtractionPoint((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}
	}

	/// <summary>
	/// A single float.
	/// </summary>
	protected static void InvokeRpcRpcReleaseAllPlayers(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcReleaseAllPlayers called on server.");
		}
		else
		{
			((commands)obj).RpcReleaseAllPlayers((float)reader.ReadSingle());
		}
	}

	/// <summary>
	/// A packed 64-bit value, so it is not limited to the 32-bit range used by the other packed
	/// reads.
	/// </summary>
	protected static void InvokeRpcRpcSyncStormState(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSyncStormState called on server.");
		}
		else
		{
			((commands)obj).RpcSyncStormState(reader.ReadPackedUInt64());
		}
	}

	/// <summary>
	/// Send-side stubs below run only where NetworkServer.active; on a pure client they log and
	/// return before building anything.
	/// </summary>
	public void CallRpcAttachAux(GameObject player)
	{
		// On a host NetworkServer.active is true, so the send goes ahead. Only a pure client takes
		// this branch and builds nothing.
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcAttachAux called on client.");
			return;
		}
		// Message layout: a short placeholder, the short message type 2, the packed RPC hash, then
		// this object's netId, then the arguments. The leading zero is the slot SendRPCInternal is
		// expected to overwrite with the final length, so it must stay first.
		NetworkWriter networkWriter = new NetworkWriter();
		// A fresh writer is created on every call, so no bytes from an earlier send can leak into
		// this one.
		networkWriter.Write((short)0);
		// The value 2 is the library's Rpc message type, which is how the receiving side routes
		// this message to RPC handling.
		networkWriter.Write((short)2);
		// The hash constant identifies which handler the receiver dispatches to; it must match the
		// registered receive stub.
		networkWriter.WritePackedUInt32((uint)kRpcRpcAttachAux);
		// The receiver uses this netId to find the target object, so the component must sit on an
		// object with a NetworkIdentity or GetComponent returns null here.
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		// The GameObject is written after the netId, so it is the first argument the receive stub
		// reads.
		networkWriter.Write(player);
		// Channel 0 is used for every send in this file.
		SendRPCInternal(networkWriter, 0, "RpcAttachAux");
	}

	/// <summary>
	/// This follows the same build sequence as the send above, and only the hash and the single int
	/// argument differ.
	/// </summary>
	public void CallRpcRewardReputation(int rep)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcRewardReputation called on client.");
			return;
		}
		// A fresh writer per call, as in the other senders.
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)2);
		// The hash constant selects the receive handler and has to be the one registered for this
		// RPC.
		networkWriter.WritePackedUInt32((uint)kRpcRpcRewardReputation);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		// A negative rep is cast to uint and survives the trip only because the receiver casts
		// back to int; for example -5 goes out as 4294967291 and returns as -5.
		networkWriter.WritePackedUInt32((uint)rep);
		SendRPCInternal(networkWriter, 0, "RpcRewardReputation");
	}

	/// <summary>
	/// The header and netId are the whole message here.
	/// </summary>
	public void CallRpcStartConfirmation()
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcStartConfirmation called on client.");
			return;
		}
		// A fresh writer per call.
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)2);
		networkWriter.WritePackedUInt32((uint)kRpcRpcStartConfirmation);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		// No arguments follow the netId, so the receiver reads nothing further.
		SendRPCInternal(networkWriter, 0, "RpcStartConfirmation");
	}

	/// <summary>
	/// This has the same shape as the confirmation send above; only the hash and the name passed to
	/// SendRPCInternal differ.
	/// </summary>
	public void CallRpcBounceTest()
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcBounceTest called on client.");
			return;
		}
		// A fresh writer per call.
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)2);
		networkWriter.WritePackedUInt32((uint)kRpcRpcBounceTest);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		SendRPCInternal(networkWriter, 0, "RpcBounceTest");
	}

	/// <summary>
	/// Another RPC with no arguments, which differs from the others only in its hash and name.
	/// </summary>
	public void CallRpcSoloTest()
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcSoloTest called on client.");
			return;
		}
		// A fresh writer per call.
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)2);
		networkWriter.WritePackedUInt32((uint)kRpcRpcSoloTest);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		SendRPCInternal(networkWriter, 0, "RpcSoloTest");
	}

	/// <summary>
	/// Argument order on the wire is team, ally array, flag, clan id; the receiving reads must use
	/// the same order and widths.
	/// </summary>
	public void CallRpcSyncAllies(int forTeam, int[] allies, bool skullBounty, ulong clanID)
	{
		// The same server gate as above: a pure client logs an error and sends nothing.
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcSyncAllies called on client.");
			return;
		}
		// A fresh writer per call.
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)2);
		networkWriter.WritePackedUInt32((uint)kRpcRpcSyncAllies);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		// forTeam goes out as a packed uint, so a negative team survives only if the receiver
		// narrows it back to int.
		networkWriter.WritePackedUInt32((uint)forTeam);
		// The generated helper writes the array together with its length so the receiver can size
		// it.
		GeneratedNetworkCode._WriteArrayInt32_None(networkWriter, allies);
		// The flag is written after the array, so the receiver can only reach it after the whole
		// array has been read.
		networkWriter.Write(skullBounty);
		// The clan id is written packed as 64 bits, so ids above the uint32 range are preserved.
		networkWriter.WritePackedUInt64(clanID);
		// The name string passed here is the one that appears in SendRPCInternal's handling of
		// this send.
		SendRPCInternal(networkWriter, 0, "RpcSyncAllies");
	}

	/// <summary>
	/// The payload is an object and a flag, in that order.
	/// </summary>
	public void CallRpcAddAlly(GameObject player, bool ally)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcAddAlly called on client.");
			return;
		}
		// A fresh writer per call.
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)2);
		// This hash must match the registered handler for this RPC.
		networkWriter.WritePackedUInt32((uint)kRpcRpcAddAlly);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		// A GameObject is written as its network id; the receiver resolves it locally, so the
		// player must already exist on clients when this is sent.
		networkWriter.Write(player);
		// The flag follows the object, so the receiver has to read the object before it reads the
		// bool.
		networkWriter.Write(ally);
		SendRPCInternal(networkWriter, 0, "RpcAddAlly");
	}
}
