/*
 * Builds the network dispatch table for the commands behaviour. It holds 125 command ids and 182
 * RPC ids as static int fields, and a static constructor pairs each id with its Invoke method.
 * RegisterCommandDelegate handles the client-to-server direction and RegisterRpcDelegate the
 * server-to-client direction. A message carrying one of these ids is routed to the matching Invoke
 * method, which reads the call's arguments from the message. Once both tables are filled, the
 * behaviour's name is recorded with NetworkCRC, so dispatch is ready before any commands instance
 * is created or any static member is read.
 */
using UnityEngine;
using UnityEngine.Networking;

public partial class commands : NetworkBehaviour
{
	/// <summary>
	/// First of the command ids. Its only assignment in this class is in the static constructor,
	/// which also registers it. C# runs that constructor before any static member of commands is
	/// read, so code reading this field never sees the default 0. The field is not readonly, but a
	/// later write would not move the handler: the library keeps the value that was passed at
	/// registration time.
	/// </summary>
	private static int kCmdCmdRequestCargoExtraction;
	/// <summary>
	/// StartConfirmation has a command id here and an RPC id under kRpcRpcStartConfirmation. The
	/// two are separate fields with separate values, so a message in one direction can never be
	/// dispatched to the other direction's Invoke method.
	/// </summary>
	private static int kCmdCmdStartConfirmation;
	/// <summary>
	/// BounceTest is another name that has both a command id and an RPC id. RpcSoloTest, further
	/// down, has an RPC id only, so no client-to-server message can be routed to a SoloTest handler
	/// through this table.
	/// </summary>
	private static int kCmdCmdBounceTest;
	/// <summary>
	/// AddAlly has an id in both directions. RpcSyncAllies also exists on the RPC side and has no
	/// command id of its own.
	/// </summary>
	private static int kCmdCmdAddAlly;
	/// <summary>
	/// SendPlayerDamage is registered in both directions. The RPC list also has
	/// RpcServerDamagePlayer, which is a separate id with its own Invoke method and no command
	/// counterpart.
	/// </summary>
	private static int kCmdCmdSendPlayerDamage;
	private static int kCmdCmdSendChatMessage;
	/// <summary>
	/// CleanUpDropable has a command id but no RPC field of that name. SendDropable, on the next
	/// line, has both.
	/// </summary>
	private static int kCmdCmdCleanUpDropable;
	private static int kCmdCmdSendDropable;
	private static int kCmdCmdMeleeHitEffect;
	private static int kCmdCmdSecMeleeHitEffect;
	/// <summary>
	/// EarlyReload and EarlyReloadOne are separate ids in both lists, so each variant reaches its
	/// own Invoke method and its own argument reader.
	/// </summary>
	private static int kCmdCmdEarlyReload;
	private static int kCmdCmdSetSailTrim;
	private static int kCmdCmdSetTurnable;
	/// <summary>
	/// The batch form of SetTurnable has its own id, distinct from the single form above it, in
	/// both the command and RPC lists. A batch message is therefore never parsed by the single-item
	/// reader, or the reverse.
	/// </summary>
	private static int kCmdCmdSetTurnableBatch;
	private static int kCmdCmdSpookyTeleporterUsed;
	private static int kCmdCmdEarlyReloadOne;
	private static int kCmdCmdEquipEquipment;
	private static int kCmdCmdFireGrappling;
	/// <summary>
	/// SetCell appears in both directions. The RPC list also has RpcSyncCell and
	/// RpcRollCellResources, which have no command ids.
	/// </summary>
	private static int kCmdCmdSetCell;
	/// <summary>
	/// LaunchHookGrappling and FireGrappling have ids in both directions. GrapplingHit, on the next
	/// line, has a command id only.
	/// </summary>
	private static int kCmdCmdLaunchHookGrappling;
	private static int kCmdCmdGrapplingHit;
	/// <summary>
	/// FinishSmelt exists in both lists. The two refinery request commands that follow have no RPC
	/// ids with their own names. The RPC list instead holds RpcGiveRefineryParcel and
	/// RpcAddRefineryParcel, which are separate registrations.
	/// </summary>
	private static int kCmdCmdFinishSmelt;
	private static int kCmdCmdRequestRefineryParcel;
	private static int kCmdCmdRequestAddRefineryParcel;
	/// <summary>
	/// Ping has an id in both directions. IssuePing, further down, is a different pair of ids, so
	/// the two kinds of message never share a handler.
	/// </summary>
	private static int kCmdCmdPing;
	/// <summary>
	/// DecrementToolCount, IncrementToolCount and DecrementScrap have ids in both directions. The
	/// RPC side adds RpcSetToolCount, which has no command id.
	/// </summary>
	private static int kCmdCmdDecrementToolCount;
	private static int kCmdCmdIncrementToolCount;
	private static int kCmdCmdDecrementScrap;
	/// <summary>
	/// Door state and light state each have an id in both directions, and each is registered
	/// separately.
	/// </summary>
	private static int kCmdCmdSendDoorState;
	private static int kCmdCmdSendLightState;
	/// <summary>
	/// DamageTree has an id in both directions. RpcSyncTree and RpcSyncMultipleTreeDamage exist
	/// only on the RPC side.
	/// </summary>
	private static int kCmdCmdDamageTree;
	private static int kCmdCmdMoveParcel;
	/// <summary>
	/// This is the first of four MissingCargo command ids; the others are the pad add, the pad take
	/// and the pickup. None of the four has an RPC field in this class.
	/// </summary>
	private static int kCmdCmdMissingCargoMove;
	/// <summary>
	/// IncreaseContractProgress and SetContractProgress are both command ids, but only
	/// SetContractProgress has an RPC id with the same name.
	/// </summary>
	private static int kCmdCmdIncreaseContractProgress;
	private static int kCmdCmdSetContractProgress;
	/// <summary>
	/// The two Hunt ids have command entries only. No RPC field with Hunt in its name is declared
	/// here.
	/// </summary>
	private static int kCmdCmdHuntShipDefeated;
	private static int kCmdCmdRequestHuntSpawn;
	/// <summary>
	/// The pad ids run in two lists. AddCargoToPad, DestroyParcelOnPad and TakeCargoFromPad appear
	/// in both, and the RPC list also has RpcAddCargoFailed.
	/// </summary>
	private static int kCmdCmdAddCargoToPad;
	private static int kCmdCmdMissingCargoAddCargoToPad;
	private static int kCmdCmdDestroyParcelOnPad;
	/// <summary>
	/// DestroyParcel is separate from DestroyParcelOnPad in both lists. The RPC side also has
	/// RpcBatchDestroyParcels and RpcBatchSpawnParcels as their own ids.
	/// </summary>
	private static int kCmdCmdDestroyParcel;
	private static int kCmdCmdTakeCargoFromPad;
	private static int kCmdCmdMissingCargoTakenFromPad;
	/// <summary>
	/// RequestParcel and RequestParcelPickup have ids in both directions. RequestParcelToInventory
	/// has a command id only.
	/// </summary>
	private static int kCmdCmdRequestParcel;
	private static int kCmdCmdRequestParcelToInventory;
	private static int kCmdCmdRequestParcelPickup;
	private static int kCmdCmdMissingCargoPickedup;
	/// <summary>
	/// SendActiveState on the command side corresponds by position to RpcPropagateActiveState on
	/// the RPC side. The names differ, and each is registered under its own id.
	/// </summary>
	private static int kCmdCmdSendActiveState;
	/// <summary>
	/// The left and right spool ids are separate in both directions, so a message for one side is
	/// never read by the other side's Invoke method.
	/// </summary>
	private static int kCmdCmdSpoolLeft;
	private static int kCmdCmdSpoolRight;
	/// <summary>
	/// TurretMountRequest and TurretDismount have command ids. The RPC list uses the names
	/// RpcMountTurret and RpcDismountTurret, each with its own id.
	/// </summary>
	private static int kCmdCmdTurretMountRequest;
	private static int kCmdCmdTurretDismount;
	/// <summary>
	/// The rideable mount, hands-free toggle and dismount ids have the same names in both lists.
	/// </summary>
	private static int kCmdCmdMountRideable;
	private static int kCmdCmdToggleHandsFreeRideable;
	private static int kCmdCmdDismountRideable;
	/// <summary>
	/// DockSubVehicle exists in both lists. SendSubVehiclePosition has a command id, and
	/// RpcSendSubVehiclePostion on the RPC side is spelled as it stands there.
	/// </summary>
	private static int kCmdCmdDockSubVehicle;
	private static int kCmdCmdSendSubVehiclePosition;
	/// <summary>
	/// MountTurnable has a command id only. DismountTurnable has ids in both directions.
	/// </summary>
	private static int kCmdCmdMountTurnable;
	private static int kCmdCmdDismountTurnable;
	/// <summary>
	/// The four activate ids (NetworkPart, plain, FromClient, Gyro) appear in both lists, each with
	/// its own value.
	/// </summary>
	private static int kCmdCmdActivateNetworkPart;
	private static int kCmdCmdActivate;
	private static int kCmdCmdActivateFromClient;
	private static int kCmdCmdActivateGyro;
	/// <summary>
	/// The wheel mount and dismount commands have RPC counterparts named RpcMountWheel and
	/// RpcDismountWheel. RpcForceDismountWheel is a third, RPC-only id.
	/// </summary>
	private static int kCmdCmdWheelMountRequest;
	private static int kCmdCmdWheelDismount;
	/// <summary>
	/// EndMagDriveCharge and RequestMatchTimeUpdate each have an id in both directions.
	/// </summary>
	private static int kCmdCmdEndMagDriveCharge;
	private static int kCmdCmdRequestMatchTimeUpdate;
	/// <summary>
	/// There are four damage command ids: standalone part, its NoGrief variant, many parts, and
	/// many parts with projectile. On the RPC side, only DamageManyParts shares a name;
	/// RpcDamagePart and RpcPropagateDamage are RPC-only.
	/// </summary>
	private static int kCmdCmdDamageStandalonePart;
	private static int kCmdCmdDamageStandalonePartNoGrief;
	private static int kCmdCmdDamageManyParts;
	private static int kCmdCmdDamageManyPartsWithProjectile;
	/// <summary>
	/// RequestShipRepairs has no RPC id of the same name. The RPC list instead holds
	/// RpcAcceptRepairs and RpcRefuseRepairs.
	/// </summary>
	private static int kCmdCmdRequestShipRepairs;
	private static int kCmdCmdRequestShipDestruction;
	/// <summary>
	/// The tool refill and scrap refill requests have command ids only.
	/// </summary>
	private static int kCmdCmdRequestToolRefill;
	private static int kCmdCmdRequestScrapRefill;
	/// <summary>
	/// The turret target sync ids (part and player) and RotateTurret appear in both lists.
	/// </summary>
	private static int kCmdCmdSyncTurretPartTarget;
	private static int kCmdCmdSyncTurretPlayerTarget;
	private static int kCmdCmdRotateTurret;
	/// <summary>
	/// IssuePing exists in both lists, and RpcSyncIssuedPing is an extra RPC-only id.
	/// </summary>
	private static int kCmdCmdIssuePing;
	/// <summary>
	/// FireCannon, DetonateCannonShot and FireRailGun have ids in both directions, each registered
	/// under a distinct value.
	/// </summary>
	private static int kCmdCmdFireCannon;
	private static int kCmdCmdDetonateCannonShot;
	private static int kCmdCmdFireRailGun;
	/// <summary>
	/// ShipEnteredRaceCheckpoint has a command id. The RPC list has RpcSyncRaceCheckpoint,
	/// RpcSyncRaceRoute and RpcEndRace instead, none with a command counterpart.
	/// </summary>
	private static int kCmdCmdShipEnteredRaceCheckpoint;
	/// <summary>
	/// The two dump requests have command ids only. The RPC list has RpcSendDumpConents, RpcAddDump
	/// and RpcSyncDump under their own names.
	/// </summary>
	private static int kCmdCmdRequestDumpContents;
	private static int kCmdCmdRequestParcelFromDump;
	/// <summary>
	/// Secondary attack, grip adjustment, primary attack and revolver fire have ids in both
	/// directions. RpcSyncTool is an additional RPC-only id.
	/// </summary>
	private static int kCmdCmdSecondaryAttack;
	private static int kCmdCmdAdjustGrip;
	private static int kCmdCmdPrimaryAttack;
	private static int kCmdCmdFireRevolver;
	/// <summary>
	/// ToggleVisibility, LinkJoints, EjectJoints and EjectJoint appear in both lists. EjectJoints
	/// and EjectJoint are separate ids, so the plural and singular forms reach different Invoke
	/// methods.
	/// </summary>
	private static int kCmdCmdToggleVisibility;
	private static int kCmdCmdLinkJoints;
	private static int kCmdCmdEjectJoints;
	private static int kCmdCmdEjectJoint;
	/// <summary>
	/// SetShipTeam has an id in both directions. RpcFirstSetShipTeam and RpcSetPlayerTeam are
	/// separate RPC-only ids.
	/// </summary>
	private static int kCmdCmdSetShipTeam;
	/// <summary>
	/// The two kick commands have no RPC ids with matching names. The RPC list holds RpcSelfKick
	/// and RpcCanBeKicked.
	/// </summary>
	private static int kCmdCmdKickCrewMember;
	private static int kCmdCmdKickLobbyCrew;
	/// <summary>
	/// The three ids ending in 2 are used in both directions under the same names.
	/// </summary>
	private static int kCmdCmdDestroyPoon2;
	private static int kCmdCmdAttachToTree2;
	private static int kCmdCmdAttachHarpoon2;
	/// <summary>
	/// SendCrewInvite, DeliverRescueShip, RequestCellSync and RequestFactionRivalLocation are
	/// command ids. None of them has an RPC field of the same name.
	/// </summary>
	private static int kCmdCmdSendCrewInvite;
	private static int kCmdCmdDeliverRescueShip;
	private static int kCmdCmdRequestCellSync;
	private static int kCmdCmdRequestFactionRivalLocation;
	/// <summary>
	/// RequestFortExtract and ExtractFromFort are command ids. RpcExtractingFortFailed is the only
	/// RPC id in this class that names a fort.
	/// </summary>
	private static int kCmdCmdRequestFortExtract;
	private static int kCmdCmdExtractFromFort;
	/// <summary>
	/// AbandonShip, RequestRedeploy, RequestInitialSpawn, ThinkingAboutInitialSpawn and
	/// ExtractWithShip are command-only names. On the RPC side, RpcRedeployAccepted and
	/// RpcAskForPreferedSpawn are RPC-only.
	/// </summary>
	private static int kCmdCmdAbandonShip;
	private static int kCmdCmdRequestRedeploy;
	private static int kCmdCmdRequestInitialSpawn;
	private static int kCmdCmdThinkingAboutInitialSpawn;
	private static int kCmdCmdExtractWithShip;
	/// <summary>
	/// SendShip and SendLockRequest have command ids only.
	/// </summary>
	private static int kCmdCmdSendShip;
	private static int kCmdCmdSendLockRequest;
	/// <summary>
	/// SetTimeOfDay and RequestProviderContracts have ids in both directions. AbandonContracts and
	/// RequestContract are command-only, and RpcAssignContract is RPC-only.
	/// </summary>
	private static int kCmdCmdSetTimeOfDay;
	private static int kCmdCmdRequestProviderContracts;
	private static int kCmdCmdAbandonContracts;
	private static int kCmdCmdRequestContract;
	/// <summary>
	/// RequestShipUpdate, ShipCheckIn and GotNoHomeShip are command-only. RpcDoYouHaveThisShip is
	/// an RPC-only id.
	/// </summary>
	private static int kCmdCmdRequestShipUpdate;
	private static int kCmdCmdShipCheckIn;
	private static int kCmdCmdGotNoHomeShip;
	/// <summary>
	/// The drone ids for swarm target, deploy, reverse and fire appear in both lists. RequestTarget
	/// has a command id only.
	/// </summary>
	private static int kCmdCmdSyncDroneSwarmTarget;
	private static int kCmdCmdDeployDrone;
	private static int kCmdCmdRequestTarget;
	private static int kCmdCmdReverseDrone;
	private static int kCmdCmdFireDrone;
	/// <summary>
	/// ReconnectCheckIn is the last command id. The fields after it are RPC ids, registered with
	/// RegisterRpcDelegate rather than RegisterCommandDelegate.
	/// </summary>
	private static int kCmdCmdReconnectCheckIn;
	/// <summary>
	/// First of the RPC ids. These map server-to-client messages to their Invoke methods, and like
	/// the command ids they are set and registered only in the static constructor.
	/// </summary>
	private static int kRpcRpcAttachAux;
	private static int kRpcRpcRewardReputation;
	private static int kRpcRpcStartConfirmation;
	private static int kRpcRpcBounceTest;
	private static int kRpcRpcSoloTest;
	private static int kRpcRpcSyncAllies;
	private static int kRpcRpcAddAlly;
	private static int kRpcRpcSendPlayerDamage;
	private static int kRpcRpcOrbitYourShip;
	private static int kRpcRpcBuildAirship;
	private static int kRpcRpcFirstSetShipTeam;
	private static int kRpcRpcSendChatMessage;
	/// <summary>
	/// The early-end start and end ids and the victory point sync are RPC-only, with no command ids
	/// of those names.
	/// </summary>
	private static int kRpcRpcStartEarlyEnd;
	private static int kRpcRpcEndEarlyEnd;
	private static int kRpcRpcSyncVictoryPoints;
	private static int kRpcRpcSendDropable;
	private static int kRpcRpcMeleeHitEffect;
	private static int kRpcRpcSecMeleeHitEffect;
	private static int kRpcRpcEarlyReload;
	private static int kRpcRpcSetSailTrim;
	private static int kRpcRpcSetTurnable;
	private static int kRpcRpcSetTurnableBatch;
	private static int kRpcRpcSpookyTeleporterUsed;
	private static int kRpcRpcEarlyReloadOne;
	private static int kRpcRpcEquipEquipment;
	private static int kRpcRpcFireGrappling;
	/// <summary>
	/// SyncWeather is RPC-only. The storm ids further down (RpcStartStorm, RpcSyncStormState) are
	/// separate registrations.
	/// </summary>
	private static int kRpcRpcSyncWeather;
	private static int kRpcRpcSetCell;
	private static int kRpcRpcLaunchHookGrappling;
	private static int kRpcRpcFinishSmelt;
	private static int kRpcRpcGiveRefineryParcel;
	private static int kRpcRpcAddRefineryParcel;
	private static int kRpcRpcPing;
	private static int kRpcRpcSetToolCount;
	private static int kRpcRpcDecrementToolCount;
	private static int kRpcRpcIncrementToolCount;
	private static int kRpcRpcDecrementScrap;
	private static int kRpcRpcSendDoorState;
	private static int kRpcRpcSendLightState;
	/// <summary>
	/// ShareZoneSequence has an RPC id and no command id.
	/// </summary>
	private static int kRpcRpcShareZoneSequence;
	private static int kRpcRpcMoveParcel;
	private static int kRpcRpcDamageTree;
	private static int kRpcRpcSyncTree;
	private static int kRpcRpcSetContractProgress;
	/// <summary>
	/// The contract warning and the two reward ids (contract and siege) are RPC-only.
	/// </summary>
	private static int kRpcRpcWarnOfContract;
	private static int kRpcRpcSendContractReward;
	private static int kRpcRpcSendSiegeReward;
	private static int kRpcRpcAddCargoToPad;
	private static int kRpcRpcAddCargoFailed;
	private static int kRpcRpcDestroyParcelOnPad;
	private static int kRpcRpcDestroyParcel;
	private static int kRpcRpcTakeCargoFromPad;
	private static int kRpcRpcBatchDestroyParcels;
	private static int kRpcRpcBatchSpawnParcels;
	private static int kRpcRpcRequestParcel;
	private static int kRpcRpcRequestParcelPickup;
	private static int kRpcRpcPropagateActiveState;
	private static int kRpcRpcSpoolLeft;
	private static int kRpcRpcSpoolRight;
	private static int kRpcRpcDismountTurret;
	private static int kRpcRpcMountTurret;
	private static int kRpcRpcMountRideable;
	private static int kRpcRpcToggleHandsFreeRideable;
	private static int kRpcRpcDismountRideable;
	private static int kRpcRpcDockSubVehicle;
	private static int kRpcRpcSendSubVehiclePostion;
	/// <summary>
	/// SyncGun is RPC-only.
	/// </summary>
	private static int kRpcRpcSyncGun;
	private static int kRpcRpcDismountTurnable;
	private static int kRpcRpcActivateNetworkPart;
	/// <summary>
	/// The storm start id and the four siege ids (start, finish wave, join wave success, sync ship)
	/// are RPC-only.
	/// </summary>
	private static int kRpcRpcStartStorm;
	private static int kRpcRpcStartSiege;
	private static int kRpcRpcFinishSiegeWave;
	private static int kRpcRpcJoinSiegeWaveSuccess;
	private static int kRpcRpcSyncSiegeShip;
	private static int kRpcRpcActivate;
	private static int kRpcRpcActivateFromClient;
	private static int kRpcRpcActivateGyro;
	private static int kRpcRpcForceDismountWheel;
	private static int kRpcRpcDismountWheel;
	private static int kRpcRpcMountWheel;
	/// <summary>
	/// SyncWellPressure is an RPC-only id.
	/// </summary>
	private static int kRpcRpcSyncWellPressure;
	private static int kRpcRpcEndMagDriveCharge;
	private static int kRpcRpcRequestMatchTimeUpdate;
	/// <summary>
	/// ShipDestroyedReward, CallLightning and ServerDamagePlayer are RPC-only ids.
	/// </summary>
	private static int kRpcRpcShipDestroyedReward;
	private static int kRpcRpcCallLightning;
	private static int kRpcRpcServerDamagePlayer;
	private static int kRpcRpcDamageManyParts;
	private static int kRpcRpcDamagePart;
	private static int kRpcRpcPropagateDamage;
	private static int kRpcRpcAcceptRepairs;
	private static int kRpcRpcRefuseRepairs;
	private static int kRpcRpcSyncTurretPartTarget;
	private static int kRpcRpcSyncTurretPlayerTarget;
	private static int kRpcRpcRotateTurret;
	private static int kRpcRpcSyncIssuedPing;
	private static int kRpcRpcIssuePing;
	/// <summary>
	/// SendNotification and SummonPlayer are RPC-only.
	/// </summary>
	private static int kRpcRpcSendNotification;
	private static int kRpcRpcSummonPlayer;
	private static int kRpcRpcDetonateCannonShot;
	private static int kRpcRpcFireCannon;
	private static int kRpcRpcFireRailGun;
	private static int kRpcRpcSyncRaceCheckpoint;
	private static int kRpcRpcSyncRaceRoute;
	private static int kRpcRpcEndRace;
	private static int kRpcRpcSendDumpConents;
	private static int kRpcRpcAddDump;
	private static int kRpcRpcSyncDump;
	private static int kRpcRpcSecondaryAttack;
	private static int kRpcRpcAdjustGrip;
	private static int kRpcRpcSyncTool;
	private static int kRpcRpcPrimaryAttack;
	private static int kRpcRpcFireRevolver;
	/// <summary>
	/// The four escort ids are RPC-only. They are registered in this order, but since dispatch
	/// looks ids up by value, the order does not matter.
	/// </summary>
	private static int kRpcRpcSetEscortTargetPosition;
	private static int kRpcRpcSetEscortPosition;
	private static int kRpcRpcDeliverEscort;
	private static int kRpcRpcUpdateEscortProgress;
	private static int kRpcRpcToggleVisibility;
	private static int kRpcRpcLinkJoints;
	/// <summary>
	/// SyncSlave is RPC-only, and it sits between LinkJoints and EjectJoints in both the field list
	/// and the registration list.
	/// </summary>
	private static int kRpcRpcSyncSlave;
	private static int kRpcRpcEjectJoints;
	private static int kRpcRpcEjectJoint;
	/// <summary>
	/// The three synthesizer ids are RPC-only.
	/// </summary>
	private static int kRpcRpcSetActiveSynthesizer;
	private static int kRpcRpcDeactivateSynthesizer;
	private static int kRpcRpcSetSynthesizerController;
	private static int kRpcRpcSetShipTeam;
	private static int kRpcRpcSelfKick;
	private static int kRpcRpcCanBeKicked;
	private static int kRpcRpcDestroyPoon2;
	private static int kRpcRpcAttachToTree2;
	private static int kRpcRpcAttachHarpoon2;
	/// <summary>
	/// This run of RPC-only ids (captain, ownership, cosmetics, pilot, cell resources, teleport)
	/// has no command counterparts.
	/// </summary>
	private static int kRpcRpcMakeCaptain;
	private static int kRpcRpcShareOwnership;
	private static int kRpcRpcSetShipCosmetics;
	private static int kRpcRpcSetPilot;
	private static int kRpcRpcRollCellResources;
	private static int kRpcRpcTeleport;
	private static int kRpcRpcSyncMultipleTreeDamage;
	/// <summary>
	/// SendRivalLocationPing is RPC-only. It is the RPC-side name closest to
	/// CmdRequestFactionRivalLocation, but the two are separate registrations.
	/// </summary>
	private static int kRpcRpcSendRivalLocationPing;
	/// <summary>
	/// SendSyncBatch and SetSyncProgress, along with RpcStartResync and RpcFinishResync further
	/// down, are RPC-only ids.
	/// </summary>
	private static int kRpcRpcSendSyncBatch;
	private static int kRpcRpcSetSyncProgress;
	private static int kRpcRpcExtractingFortFailed;
	/// <summary>
	/// AskForPreferedSpawn is spelled as it stands. Renaming the field changes nothing on the wire,
	/// because only its integer value is registered.
	/// </summary>
	private static int kRpcRpcAskForPreferedSpawn;
	private static int kRpcRpcRedeployAccepted;
	private static int kRpcRpcServerRequestFailed;
	/// <summary>
	/// PostGameStats, SendCargoHaul and SyncIslandOwners are RPC-only ids.
	/// </summary>
	private static int kRpcRpcPostGameStats;
	private static int kRpcRpcSendCargoHaul;
	private static int kRpcRpcSyncIslandOwners;
	private static int kRpcRpcStartResync;
	/// <summary>
	/// The influence ids (cell influence, influence bomb, bonus influence activity) are RPC-only.
	/// </summary>
	private static int kRpcRpcSyncCellInfluence;
	private static int kRpcRpcInfluenceBomb;
	private static int kRpcRpcSyncPirateKing;
	/// <summary>
	/// SaveShipForSolo, StopOrbiting and OrbitYourShip are RPC-only. StopOrbiting and OrbitYourShip
	/// are separate ids.
	/// </summary>
	private static int kRpcRpcSaveShipForSolo;
	private static int kRpcRpcStopOrbiting;
	/// <summary>
	/// The installation ids (location, and the installation ship below) are RPC-only.
	/// </summary>
	private static int kRpcRpcSyncInstallationLocation;
	private static int kRpcRpcSyncShipAttackTarget;
	private static int kRpcRpcSetTimeOfDay;
	private static int kRpcRpcRequestProviderContracts;
	private static int kRpcRpcAssignContract;
	/// <summary>
	/// SyncBonusInfluenceActivity, DoYouHaveThisShip, SyncJourneyTarget and SyncAllAirshipHPs have
	/// RPC ids only.
	/// </summary>
	private static int kRpcRpcSyncBonusInfluenceActivity;
	private static int kRpcRpcDoYouHaveThisShip;
	private static int kRpcRpcSyncJourneyTarget;
	private static int kRpcRpcSyncAllAirshipHPs;
	/// <summary>
	/// ChargeCaptain and LinkPlayers are RPC-only. RpcMakeCaptain is a separate id.
	/// </summary>
	private static int kRpcRpcChargeCaptain;
	private static int kRpcRpcLinkPlayers;
	private static int kRpcRpcFinishResync;
	/// <summary>
	/// SyncHP and SyncCell are RPC-only. SyncHP is distinct from RpcSyncAllAirshipHPs, so the
	/// single and the all-ship forms reach different Invoke methods.
	/// </summary>
	private static int kRpcRpcSyncHP;
	private static int kRpcRpcSyncCell;
	private static int kRpcRpcSyncDroneSwarmTarget;
	private static int kRpcRpcDeployDrone;
	private static int kRpcRpcReverseDrone;
	private static int kRpcRpcFireDrone;
	/// <summary>
	/// The bounty, installation ship, island defender, cell defense and buff ids are RPC-only.
	/// </summary>
	private static int kRpcRpcSyncBounty;
	private static int kRpcRpcSyncInstallationShip;
	private static int kRpcRpcIslandDefenderShip;
	private static int kRpcRpcSyncCellDefense;
	private static int kRpcRpcSyncBuff;
	/// <summary>
	/// GenericConfirmation and RequestAirshipCompleteConfirmation are RPC-only ids.
	/// RpcStartConfirmation, which has a command counterpart, is separate from both.
	/// </summary>
	private static int kRpcRpcGenericConfirmation;
	private static int kRpcRpcRequestAirshipCompleteConfirmation;
	private static int kRpcRpcSetPlayerTeam;
	private static int kRpcRpcSendExtractionPoint;
	private static int kRpcRpcReleaseAllPlayers;
	/// <summary>
	/// SyncStormState is the last RPC id, and its registration is the last delegate added before
	/// the NetworkCRC call.
	/// </summary>
	private static int kRpcRpcSyncStormState;
	/// <summary>
	/// Static constructor. It runs once, before the first use of commands, and fills both dispatch
	/// tables. Every id is written to its field immediately before the same field is passed to the
	/// register call, so the value registered is always the value just assigned.
	/// </summary>
	static commands()
	{
		// Worked example: after these two lines, a command message carrying 1546798108 that
		// targets a commands behaviour is dispatched to InvokeCmdCmdRequestCargoExtraction. The
		// library passes that method the behaviour instance and a reader for the message's
		// arguments.
		kCmdCmdRequestCargoExtraction = 1546798108;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestCargoExtraction, InvokeCmdCmdRequestCargoExtraction);
		// Ids are signed ints, so negative values such as this one are ordinary dictionary keys.
		// Only equality with the id in an incoming message matters.
		kCmdCmdStartConfirmation = -1191679281;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdStartConfirmation, InvokeCmdCmdStartConfirmation);
		// The typeof(commands) argument records which class owns the delegate. It is the same on
		// every line here, so every entry belongs to this behaviour.
		kCmdCmdBounceTest = 668691746;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdBounceTest, InvokeCmdCmdBounceTest);
		kCmdCmdAddAlly = -1004620207;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdAddAlly, InvokeCmdCmdAddAlly);
		kCmdCmdSendPlayerDamage = 2113139008;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendPlayerDamage, InvokeCmdCmdSendPlayerDamage);
		kCmdCmdSendChatMessage = 106828799;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendChatMessage, InvokeCmdCmdSendChatMessage);
		kCmdCmdCleanUpDropable = -387115323;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdCleanUpDropable, InvokeCmdCmdCleanUpDropable);
		kCmdCmdSendDropable = 569722969;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendDropable, InvokeCmdCmdSendDropable);
		kCmdCmdMeleeHitEffect = 319848920;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMeleeHitEffect, InvokeCmdCmdMeleeHitEffect);
		kCmdCmdSecMeleeHitEffect = 807199673;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSecMeleeHitEffect, InvokeCmdCmdSecMeleeHitEffect);
		kCmdCmdEarlyReload = 368847348;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdEarlyReload, InvokeCmdCmdEarlyReload);
		kCmdCmdSetSailTrim = 1093722445;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSetSailTrim, InvokeCmdCmdSetSailTrim);
		// SetTurnable and SetTurnableBatch, on the next pair, have different ids. A single update
		// and a batch update are therefore each read by their own Invoke method, with their own
		// argument layout.
		kCmdCmdSetTurnable = -628348687;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSetTurnable, InvokeCmdCmdSetTurnable);
		kCmdCmdSetTurnableBatch = -1109611319;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSetTurnableBatch, InvokeCmdCmdSetTurnableBatch);
		kCmdCmdSpookyTeleporterUsed = -1763763992;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSpookyTeleporterUsed, InvokeCmdCmdSpookyTeleporterUsed);
		kCmdCmdEarlyReloadOne = 1805080530;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdEarlyReloadOne, InvokeCmdCmdEarlyReloadOne);
		kCmdCmdEquipEquipment = 1063313702;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdEquipEquipment, InvokeCmdCmdEquipEquipment);
		kCmdCmdFireGrappling = 1069363662;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdFireGrappling, InvokeCmdCmdFireGrappling);
		kCmdCmdSetCell = 2129002492;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSetCell, InvokeCmdCmdSetCell);
		kCmdCmdLaunchHookGrappling = -1974181234;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdLaunchHookGrappling, InvokeCmdCmdLaunchHookGrappling);
		kCmdCmdGrapplingHit = 1940945295;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdGrapplingHit, InvokeCmdCmdGrapplingHit);
		kCmdCmdFinishSmelt = -1415641512;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdFinishSmelt, InvokeCmdCmdFinishSmelt);
		kCmdCmdRequestRefineryParcel = -759270364;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestRefineryParcel, InvokeCmdCmdRequestRefineryParcel);
		kCmdCmdRequestAddRefineryParcel = -1863278921;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestAddRefineryParcel, InvokeCmdCmdRequestAddRefineryParcel);
		// CmdPing's id is registered as a command. RpcPing gets its own id further down, and the
		// two are registered through different calls.
		kCmdCmdPing = 66736474;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdPing, InvokeCmdCmdPing);
		kCmdCmdDecrementToolCount = -135407380;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDecrementToolCount, InvokeCmdCmdDecrementToolCount);
		kCmdCmdIncrementToolCount = -1530916464;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdIncrementToolCount, InvokeCmdCmdIncrementToolCount);
		kCmdCmdDecrementScrap = 1287879910;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDecrementScrap, InvokeCmdCmdDecrementScrap);
		kCmdCmdSendDoorState = -407065613;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendDoorState, InvokeCmdCmdSendDoorState);
		kCmdCmdSendLightState = 520703147;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendLightState, InvokeCmdCmdSendLightState);
		kCmdCmdDamageTree = 214525333;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDamageTree, InvokeCmdCmdDamageTree);
		kCmdCmdMoveParcel = 305498402;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMoveParcel, InvokeCmdCmdMoveParcel);
		// This is the first of four MissingCargo command registrations. Each one gets its own
		// value, distinct from the regular cargo commands near it.
		kCmdCmdMissingCargoMove = -112173361;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMissingCargoMove, InvokeCmdCmdMissingCargoMove);
		kCmdCmdIncreaseContractProgress = 1081855913;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdIncreaseContractProgress, InvokeCmdCmdIncreaseContractProgress);
		kCmdCmdSetContractProgress = -1650760455;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSetContractProgress, InvokeCmdCmdSetContractProgress);
		kCmdCmdHuntShipDefeated = -1468242295;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdHuntShipDefeated, InvokeCmdCmdHuntShipDefeated);
		kCmdCmdRequestHuntSpawn = -2005201471;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestHuntSpawn, InvokeCmdCmdRequestHuntSpawn);
		kCmdCmdAddCargoToPad = 596461141;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdAddCargoToPad, InvokeCmdCmdAddCargoToPad);
		kCmdCmdMissingCargoAddCargoToPad = 236129279;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMissingCargoAddCargoToPad, InvokeCmdCmdMissingCargoAddCargoToPad);
		kCmdCmdDestroyParcelOnPad = -1865606855;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDestroyParcelOnPad, InvokeCmdCmdDestroyParcelOnPad);
		kCmdCmdDestroyParcel = -1759003205;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDestroyParcel, InvokeCmdCmdDestroyParcel);
		kCmdCmdTakeCargoFromPad = -1984497860;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdTakeCargoFromPad, InvokeCmdCmdTakeCargoFromPad);
		kCmdCmdMissingCargoTakenFromPad = 572975808;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMissingCargoTakenFromPad, InvokeCmdCmdMissingCargoTakenFromPad);
		kCmdCmdRequestParcel = 2086538384;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestParcel, InvokeCmdCmdRequestParcel);
		kCmdCmdRequestParcelToInventory = 712271473;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestParcelToInventory, InvokeCmdCmdRequestParcelToInventory);
		kCmdCmdRequestParcelPickup = 1486903084;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestParcelPickup, InvokeCmdCmdRequestParcelPickup);
		kCmdCmdMissingCargoPickedup = -475239655;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMissingCargoPickedup, InvokeCmdCmdMissingCargoPickedup);
		kCmdCmdSendActiveState = 413780891;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendActiveState, InvokeCmdCmdSendActiveState);
		kCmdCmdSpoolLeft = 385678542;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSpoolLeft, InvokeCmdCmdSpoolLeft);
		kCmdCmdSpoolRight = -923206091;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSpoolRight, InvokeCmdCmdSpoolRight);
		// The turret mount request and dismount are registered as two separate command ids, so
		// each message reaches only its own handler.
		kCmdCmdTurretMountRequest = -399579346;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdTurretMountRequest, InvokeCmdCmdTurretMountRequest);
		kCmdCmdTurretDismount = 1733382979;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdTurretDismount, InvokeCmdCmdTurretDismount);
		kCmdCmdMountRideable = -289878365;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMountRideable, InvokeCmdCmdMountRideable);
		kCmdCmdToggleHandsFreeRideable = 2010065670;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdToggleHandsFreeRideable, InvokeCmdCmdToggleHandsFreeRideable);
		kCmdCmdDismountRideable = -877183067;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDismountRideable, InvokeCmdCmdDismountRideable);
		kCmdCmdDockSubVehicle = -1158477497;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDockSubVehicle, InvokeCmdCmdDockSubVehicle);
		kCmdCmdSendSubVehiclePosition = -2023116379;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendSubVehiclePosition, InvokeCmdCmdSendSubVehiclePosition);
		kCmdCmdMountTurnable = 1370004392;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdMountTurnable, InvokeCmdCmdMountTurnable);
		kCmdCmdDismountTurnable = 782699690;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDismountTurnable, InvokeCmdCmdDismountTurnable);
		kCmdCmdActivateNetworkPart = -933815450;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdActivateNetworkPart, InvokeCmdCmdActivateNetworkPart);
		// The plain activate, activate-from-client and gyro activate commands each get their own
		// value. A message for one can never trigger another's Invoke method.
		kCmdCmdActivate = -1470664485;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdActivate, InvokeCmdCmdActivate);
		kCmdCmdActivateFromClient = -1323284656;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdActivateFromClient, InvokeCmdCmdActivateFromClient);
		kCmdCmdActivateGyro = -615537110;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdActivateGyro, InvokeCmdCmdActivateGyro);
		kCmdCmdWheelMountRequest = 1309825097;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdWheelMountRequest, InvokeCmdCmdWheelMountRequest);
		kCmdCmdWheelDismount = -289961506;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdWheelDismount, InvokeCmdCmdWheelDismount);
		kCmdCmdEndMagDriveCharge = -1426138018;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdEndMagDriveCharge, InvokeCmdCmdEndMagDriveCharge);
		kCmdCmdRequestMatchTimeUpdate = -1872066316;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestMatchTimeUpdate, InvokeCmdCmdRequestMatchTimeUpdate);
		// The four damage commands are registered one after another, each with its own id. This
		// includes the NoGrief and WithProjectile variants, which are separate from their base
		// forms.
		kCmdCmdDamageStandalonePart = -2139998449;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDamageStandalonePart, InvokeCmdCmdDamageStandalonePart);
		kCmdCmdDamageStandalonePartNoGrief = -774802769;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDamageStandalonePartNoGrief, InvokeCmdCmdDamageStandalonePartNoGrief);
		kCmdCmdDamageManyParts = -276105174;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDamageManyParts, InvokeCmdCmdDamageManyParts);
		kCmdCmdDamageManyPartsWithProjectile = -740046311;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDamageManyPartsWithProjectile, InvokeCmdCmdDamageManyPartsWithProjectile);
		kCmdCmdRequestShipRepairs = -2008382333;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestShipRepairs, InvokeCmdCmdRequestShipRepairs);
		kCmdCmdRequestShipDestruction = -852762577;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestShipDestruction, InvokeCmdCmdRequestShipDestruction);
		kCmdCmdRequestToolRefill = 1058989813;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestToolRefill, InvokeCmdCmdRequestToolRefill);
		kCmdCmdRequestScrapRefill = -184044224;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestScrapRefill, InvokeCmdCmdRequestScrapRefill);
		kCmdCmdSyncTurretPartTarget = -282433257;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSyncTurretPartTarget, InvokeCmdCmdSyncTurretPartTarget);
		kCmdCmdSyncTurretPlayerTarget = 373003461;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSyncTurretPlayerTarget, InvokeCmdCmdSyncTurretPlayerTarget);
		kCmdCmdRotateTurret = -2065632749;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRotateTurret, InvokeCmdCmdRotateTurret);
		kCmdCmdIssuePing = 1634298627;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdIssuePing, InvokeCmdCmdIssuePing);
		kCmdCmdFireCannon = 887323835;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdFireCannon, InvokeCmdCmdFireCannon);
		kCmdCmdDetonateCannonShot = 254061503;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDetonateCannonShot, InvokeCmdCmdDetonateCannonShot);
		kCmdCmdFireRailGun = -2134794160;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdFireRailGun, InvokeCmdCmdFireRailGun);
		kCmdCmdShipEnteredRaceCheckpoint = 143015116;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdShipEnteredRaceCheckpoint, InvokeCmdCmdShipEnteredRaceCheckpoint);
		kCmdCmdRequestDumpContents = 1724715125;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestDumpContents, InvokeCmdCmdRequestDumpContents);
		kCmdCmdRequestParcelFromDump = -1816936082;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestParcelFromDump, InvokeCmdCmdRequestParcelFromDump);
		kCmdCmdSecondaryAttack = 1460868084;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSecondaryAttack, InvokeCmdCmdSecondaryAttack);
		kCmdCmdAdjustGrip = -329574039;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdAdjustGrip, InvokeCmdCmdAdjustGrip);
		kCmdCmdPrimaryAttack = -252939262;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdPrimaryAttack, InvokeCmdCmdPrimaryAttack);
		kCmdCmdFireRevolver = -2123009503;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdFireRevolver, InvokeCmdCmdFireRevolver);
		kCmdCmdToggleVisibility = -2010573458;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdToggleVisibility, InvokeCmdCmdToggleVisibility);
		// LinkJoints, EjectJoints and EjectJoint are registered as three separate command ids.
		kCmdCmdLinkJoints = -1724791893;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdLinkJoints, InvokeCmdCmdLinkJoints);
		kCmdCmdEjectJoints = 1754434674;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdEjectJoints, InvokeCmdCmdEjectJoints);
		kCmdCmdEjectJoint = 1996257313;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdEjectJoint, InvokeCmdCmdEjectJoint);
		kCmdCmdSetShipTeam = -1280005037;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSetShipTeam, InvokeCmdCmdSetShipTeam);
		kCmdCmdKickCrewMember = 801204265;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdKickCrewMember, InvokeCmdCmdKickCrewMember);
		kCmdCmdKickLobbyCrew = -1279273015;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdKickLobbyCrew, InvokeCmdCmdKickLobbyCrew);
		kCmdCmdDestroyPoon2 = -749064222;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDestroyPoon2, InvokeCmdCmdDestroyPoon2);
		kCmdCmdAttachToTree2 = -1170838100;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdAttachToTree2, InvokeCmdCmdAttachToTree2);
		kCmdCmdAttachHarpoon2 = -57943000;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdAttachHarpoon2, InvokeCmdCmdAttachHarpoon2);
		kCmdCmdSendCrewInvite = -1061914790;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendCrewInvite, InvokeCmdCmdSendCrewInvite);
		kCmdCmdDeliverRescueShip = 188192396;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDeliverRescueShip, InvokeCmdCmdDeliverRescueShip);
		kCmdCmdRequestCellSync = 1617993188;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestCellSync, InvokeCmdCmdRequestCellSync);
		kCmdCmdRequestFactionRivalLocation = -2131735830;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestFactionRivalLocation, InvokeCmdCmdRequestFactionRivalLocation);
		kCmdCmdRequestFortExtract = -308859633;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestFortExtract, InvokeCmdCmdRequestFortExtract);
		kCmdCmdExtractFromFort = -1668836786;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdExtractFromFort, InvokeCmdCmdExtractFromFort);
		kCmdCmdAbandonShip = -1997089431;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdAbandonShip, InvokeCmdCmdAbandonShip);
		kCmdCmdRequestRedeploy = 1755698081;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestRedeploy, InvokeCmdCmdRequestRedeploy);
		// RequestInitialSpawn and ThinkingAboutInitialSpawn get distinct ids, so the two messages
		// are dispatched to different Invoke methods.
		kCmdCmdRequestInitialSpawn = 2089804254;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestInitialSpawn, InvokeCmdCmdRequestInitialSpawn);
		kCmdCmdThinkingAboutInitialSpawn = -879979508;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdThinkingAboutInitialSpawn, InvokeCmdCmdThinkingAboutInitialSpawn);
		kCmdCmdExtractWithShip = -1364522277;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdExtractWithShip, InvokeCmdCmdExtractWithShip);
		kCmdCmdSendShip = 1432729036;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendShip, InvokeCmdCmdSendShip);
		kCmdCmdSendLockRequest = 2053943636;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSendLockRequest, InvokeCmdCmdSendLockRequest);
		kCmdCmdSetTimeOfDay = 2140383518;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSetTimeOfDay, InvokeCmdCmdSetTimeOfDay);
		kCmdCmdRequestProviderContracts = 2020602825;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestProviderContracts, InvokeCmdCmdRequestProviderContracts);
		kCmdCmdAbandonContracts = 1960512148;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdAbandonContracts, InvokeCmdCmdAbandonContracts);
		kCmdCmdRequestContract = 1968642009;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestContract, InvokeCmdCmdRequestContract);
		kCmdCmdRequestShipUpdate = -1493118164;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestShipUpdate, InvokeCmdCmdRequestShipUpdate);
		kCmdCmdShipCheckIn = 1318242697;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdShipCheckIn, InvokeCmdCmdShipCheckIn);
		kCmdCmdGotNoHomeShip = -1842569376;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdGotNoHomeShip, InvokeCmdCmdGotNoHomeShip);
		kCmdCmdSyncDroneSwarmTarget = -63019116;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdSyncDroneSwarmTarget, InvokeCmdCmdSyncDroneSwarmTarget);
		kCmdCmdDeployDrone = 1500823945;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdDeployDrone, InvokeCmdCmdDeployDrone);
		kCmdCmdRequestTarget = -2093908456;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdRequestTarget, InvokeCmdCmdRequestTarget);
		kCmdCmdReverseDrone = 482038078;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdReverseDrone, InvokeCmdCmdReverseDrone);
		kCmdCmdFireDrone = 1138432922;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdFireDrone, InvokeCmdCmdFireDrone);
		// Last command registration. From the next line on, ids go into the RPC table through
		// RegisterRpcDelegate.
		kCmdCmdReconnectCheckIn = -387326754;
		NetworkBehaviour.RegisterCommandDelegate(typeof(commands), kCmdCmdReconnectCheckIn, InvokeCmdCmdReconnectCheckIn);
		// RegisterRpcDelegate fills the server-to-client table. A client receiving an RPC message
		// for a commands object looks up this id and calls the Invoke method found.
		kRpcRpcAttachAux = -622305215;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAttachAux, InvokeRpcRpcAttachAux);
		kRpcRpcRewardReputation = -1952158522;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRewardReputation, InvokeRpcRpcRewardReputation);
		kRpcRpcStartConfirmation = 201829817;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcStartConfirmation, InvokeRpcRpcStartConfirmation);
		// RpcBounceTest's value differs from CmdBounceTest's. A name shared by a command and an
		// RPC still yields two entries, one in each table.
		kRpcRpcBounceTest = -1467531912;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcBounceTest, InvokeRpcRpcBounceTest);
		kRpcRpcSoloTest = 1619374031;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSoloTest, InvokeRpcRpcSoloTest);
		kRpcRpcSyncAllies = 1433413199;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncAllies, InvokeRpcRpcSyncAllies);
		kRpcRpcAddAlly = 1764668859;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAddAlly, InvokeRpcRpcAddAlly);
		kRpcRpcSendPlayerDamage = 1742448918;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendPlayerDamage, InvokeRpcRpcSendPlayerDamage);
		kRpcRpcOrbitYourShip = -589986693;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcOrbitYourShip, InvokeRpcRpcOrbitYourShip);
		kRpcRpcBuildAirship = -1591905546;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcBuildAirship, InvokeRpcRpcBuildAirship);
		kRpcRpcFirstSetShipTeam = 865264681;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFirstSetShipTeam, InvokeRpcRpcFirstSetShipTeam);
		kRpcRpcSendChatMessage = -1152054935;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendChatMessage, InvokeRpcRpcSendChatMessage);
		kRpcRpcStartEarlyEnd = -1604051460;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcStartEarlyEnd, InvokeRpcRpcStartEarlyEnd);
		kRpcRpcEndEarlyEnd = 1692840437;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEndEarlyEnd, InvokeRpcRpcEndEarlyEnd);
		kRpcRpcSyncVictoryPoints = -689139012;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncVictoryPoints, InvokeRpcRpcSyncVictoryPoints);
		kRpcRpcSendDropable = 653155119;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendDropable, InvokeRpcRpcSendDropable);
		kRpcRpcMeleeHitEffect = -1106233554;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcMeleeHitEffect, InvokeRpcRpcMeleeHitEffect);
		kRpcRpcSecMeleeHitEffect = -2094258525;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSecMeleeHitEffect, InvokeRpcRpcSecMeleeHitEffect);
		kRpcRpcEarlyReload = -1429576610;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEarlyReload, InvokeRpcRpcEarlyReload);
		kRpcRpcSetSailTrim = -704701513;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetSailTrim, InvokeRpcRpcSetSailTrim);
		// RpcSetTurnable and RpcSetTurnableBatch are registered with different values, so a batch
		// RPC is never parsed as a single one.
		kRpcRpcSetTurnable = 1868194651;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetTurnable, InvokeRpcRpcSetTurnable);
		kRpcRpcSetTurnableBatch = -1480301409;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetTurnableBatch, InvokeRpcRpcSetTurnableBatch);
		kRpcRpcSpookyTeleporterUsed = 1406858686;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSpookyTeleporterUsed, InvokeRpcRpcSpookyTeleporterUsed);
		kRpcRpcEarlyReloadOne = 378998056;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEarlyReloadOne, InvokeRpcRpcEarlyReloadOne);
		kRpcRpcEquipEquipment = -362768772;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEquipEquipment, InvokeRpcRpcEquipEquipment);
		kRpcRpcFireGrappling = -639206984;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFireGrappling, InvokeRpcRpcFireGrappling);
		kRpcRpcSyncWeather = -673851813;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncWeather, InvokeRpcRpcSyncWeather);
		kRpcRpcSetCell = 603324262;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetCell, InvokeRpcRpcSetCell);
		kRpcRpcLaunchHookGrappling = 1453232888;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcLaunchHookGrappling, InvokeRpcRpcLaunchHookGrappling);
		kRpcRpcFinishSmelt = 1080901826;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFinishSmelt, InvokeRpcRpcFinishSmelt);
		kRpcRpcGiveRefineryParcel = -439101364;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcGiveRefineryParcel, InvokeRpcRpcGiveRefineryParcel);
		kRpcRpcAddRefineryParcel = 42303904;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAddRefineryParcel, InvokeRpcRpcAddRefineryParcel);
		kRpcRpcPing = 612801072;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcPing, InvokeRpcRpcPing);
		kRpcRpcSetToolCount = 1760420563;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetToolCount, InvokeRpcRpcSetToolCount);
		kRpcRpcDecrementToolCount = 113701698;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDecrementToolCount, InvokeRpcRpcDecrementToolCount);
		kRpcRpcIncrementToolCount = -1281807386;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcIncrementToolCount, InvokeRpcRpcIncrementToolCount);
		kRpcRpcDecrementScrap = -138202564;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDecrementScrap, InvokeRpcRpcDecrementScrap);
		kRpcRpcSendDoorState = -2115636259;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendDoorState, InvokeRpcRpcSendDoorState);
		kRpcRpcSendLightState = -905379327;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendLightState, InvokeRpcRpcSendLightState);
		kRpcRpcShareZoneSequence = 118549774;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcShareZoneSequence, InvokeRpcRpcShareZoneSequence);
		// RpcMoveParcel is registered here. Its command counterpart, kCmdCmdMoveParcel, has a
		// different value in the command table.
		kRpcRpcMoveParcel = -1830725256;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcMoveParcel, InvokeRpcRpcMoveParcel);
		kRpcRpcDamageTree = -1921698325;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDamageTree, InvokeRpcRpcDamageTree);
		kRpcRpcSyncTree = 1950664343;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncTree, InvokeRpcRpcSyncTree);
		kRpcRpcSetContractProgress = 1776653667;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetContractProgress, InvokeRpcRpcSetContractProgress);
		kRpcRpcWarnOfContract = 1970077293;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcWarnOfContract, InvokeRpcRpcWarnOfContract);
		kRpcRpcSendContractReward = -1860142905;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendContractReward, InvokeRpcRpcSendContractReward);
		kRpcRpcSendSiegeReward = -588112042;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendSiegeReward, InvokeRpcRpcSendSiegeReward);
		kRpcRpcAddCargoToPad = -1112109505;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAddCargoToPad, InvokeRpcRpcAddCargoToPad);
		kRpcRpcAddCargoFailed = -528638218;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAddCargoFailed, InvokeRpcRpcAddCargoFailed);
		kRpcRpcDestroyParcelOnPad = -1616497777;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDestroyParcelOnPad, InvokeRpcRpcDestroyParcelOnPad);
		kRpcRpcDestroyParcel = 827393445;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDestroyParcel, InvokeRpcRpcDestroyParcel);
		kRpcRpcTakeCargoFromPad = 1939779346;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcTakeCargoFromPad, InvokeRpcRpcTakeCargoFromPad);
		// The batch destroy and batch spawn parcel RPCs each have their own id, separate from the
		// single RpcDestroyParcel registration above.
		kRpcRpcBatchDestroyParcels = 1766323596;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcBatchDestroyParcels, InvokeRpcRpcBatchDestroyParcels);
		kRpcRpcBatchSpawnParcels = -1574861333;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcBatchSpawnParcels, InvokeRpcRpcBatchSpawnParcels);
		kRpcRpcRequestParcel = 377967738;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRequestParcel, InvokeRpcRpcRequestParcel);
		kRpcRpcRequestParcelPickup = 619349910;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRequestParcelPickup, InvokeRpcRpcRequestParcelPickup);
		kRpcRpcPropagateActiveState = -225037568;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcPropagateActiveState, InvokeRpcRpcPropagateActiveState);
		kRpcRpcSpoolLeft = -1207252552;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSpoolLeft, InvokeRpcRpcSpoolLeft);
		kRpcRpcSpoolRight = 1235537547;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSpoolRight, InvokeRpcRpcSpoolRight);
		kRpcRpcDismountTurret = 554622041;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDismountTurret, InvokeRpcRpcDismountTurret);
		kRpcRpcMountTurret = 911382507;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcMountTurret, InvokeRpcRpcMountTurret);
		kRpcRpcMountRideable = -1998449011;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcMountRideable, InvokeRpcRpcMountRideable);
		kRpcRpcToggleHandsFreeRideable = -1185474960;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcToggleHandsFreeRideable, InvokeRpcRpcToggleHandsFreeRideable);
		kRpcRpcDismountRideable = -1247873157;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDismountRideable, InvokeRpcRpcDismountRideable);
		kRpcRpcDockSubVehicle = 1710407325;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDockSubVehicle, InvokeRpcRpcDockSubVehicle);
		kRpcRpcSendSubVehiclePostion = -1391173290;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendSubVehiclePostion, InvokeRpcRpcSendSubVehiclePostion);
		kRpcRpcSyncGun = 1171290919;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncGun, InvokeRpcRpcSyncGun);
		kRpcRpcDismountTurnable = 412009600;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDismountTurnable, InvokeRpcRpcDismountTurnable);
		kRpcRpcActivateNetworkPart = -1801368624;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcActivateNetworkPart, InvokeRpcRpcActivateNetworkPart);
		kRpcRpcStartStorm = -1731017755;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcStartStorm, InvokeRpcRpcStartStorm);
		kRpcRpcStartSiege = -1731355415;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcStartSiege, InvokeRpcRpcStartSiege);
		kRpcRpcFinishSiegeWave = 700696501;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFinishSiegeWave, InvokeRpcRpcFinishSiegeWave);
		kRpcRpcJoinSiegeWaveSuccess = -195074907;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcJoinSiegeWaveSuccess, InvokeRpcRpcJoinSiegeWaveSuccess);
		kRpcRpcSyncSiegeShip = 1164182128;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncSiegeShip, InvokeRpcRpcSyncSiegeShip);
		kRpcRpcActivate = -1522049359;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcActivate, InvokeRpcRpcActivate);
		kRpcRpcActivateFromClient = -1074175578;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcActivateFromClient, InvokeRpcRpcActivateFromClient);
		kRpcRpcActivateGyro = -532104960;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcActivateGyro, InvokeRpcRpcActivateGyro);
		// The three wheel RPCs (force dismount, dismount, mount) are registered separately, so a
		// forced dismount has its own Invoke method apart from the regular dismount.
		kRpcRpcForceDismountWheel = -1126969117;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcForceDismountWheel, InvokeRpcRpcForceDismountWheel);
		kRpcRpcDismountWheel = 1267187410;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDismountWheel, InvokeRpcRpcDismountWheel);
		kRpcRpcMountWheel = 1140148480;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcMountWheel, InvokeRpcRpcMountWheel);
		kRpcRpcSyncWellPressure = 1302181676;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncWellPressure, InvokeRpcRpcSyncWellPressure);
		kRpcRpcEndMagDriveCharge = -32628920;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEndMagDriveCharge, InvokeRpcRpcEndMagDriveCharge);
		kRpcRpcRequestMatchTimeUpdate = -35485622;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRequestMatchTimeUpdate, InvokeRpcRpcRequestMatchTimeUpdate);
		kRpcRpcShipDestroyedReward = -1435612082;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcShipDestroyedReward, InvokeRpcRpcShipDestroyedReward);
		kRpcRpcCallLightning = 1876533006;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcCallLightning, InvokeRpcRpcCallLightning);
		kRpcRpcServerDamagePlayer = -1589891503;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcServerDamagePlayer, InvokeRpcRpcServerDamagePlayer);
		// The damage RPCs (many parts, single part, propagate) are three separate registrations.
		kRpcRpcDamageManyParts = -1534988908;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDamageManyParts, InvokeRpcRpcDamageManyParts);
		kRpcRpcDamagePart = -1921833408;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDamagePart, InvokeRpcRpcDamagePart);
		kRpcRpcPropagateDamage = -1415212934;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcPropagateDamage, InvokeRpcRpcPropagateDamage);
		// Accept and refuse repairs are separate RPC ids, so the client is told the outcome by
		// which Invoke method runs.
		kRpcRpcAcceptRepairs = -1405658784;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAcceptRepairs, InvokeRpcRpcAcceptRepairs);
		kRpcRpcRefuseRepairs = 1009707220;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRefuseRepairs, InvokeRpcRpcRefuseRepairs);
		kRpcRpcSyncTurretPartTarget = -1406777875;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncTurretPartTarget, InvokeRpcRpcSyncTurretPartTarget);
		kRpcRpcSyncTurretPlayerTarget = -2085383141;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncTurretPlayerTarget, InvokeRpcRpcSyncTurretPlayerTarget);
		kRpcRpcRotateTurret = -1982200599;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRotateTurret, InvokeRpcRpcRotateTurret);
		kRpcRpcSyncIssuedPing = 985042678;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncIssuedPing, InvokeRpcRpcSyncIssuedPing);
		kRpcRpcIssuePing = 41367533;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcIssuePing, InvokeRpcRpcIssuePing);
		kRpcRpcSendNotification = -1257927599;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendNotification, InvokeRpcRpcSendNotification);
		kRpcRpcSummonPlayer = 561206752;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSummonPlayer, InvokeRpcRpcSummonPlayer);
		kRpcRpcDetonateCannonShot = 503170581;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDetonateCannonShot, InvokeRpcRpcDetonateCannonShot);
		kRpcRpcFireCannon = -1248899823;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFireCannon, InvokeRpcRpcFireCannon);
		kRpcRpcFireRailGun = 361749178;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFireRailGun, InvokeRpcRpcFireRailGun);
		kRpcRpcSyncRaceCheckpoint = 1400019698;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncRaceCheckpoint, InvokeRpcRpcSyncRaceCheckpoint);
		kRpcRpcSyncRaceRoute = 65090207;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncRaceRoute, InvokeRpcRpcSyncRaceRoute);
		kRpcRpcEndRace = 1306503374;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEndRace, InvokeRpcRpcEndRace);
		kRpcRpcSendDumpConents = 191529136;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendDumpConents, InvokeRpcRpcSendDumpConents);
		kRpcRpcAddDump = 1764766903;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAddDump, InvokeRpcRpcAddDump);
		kRpcRpcSyncDump = 1950190829;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncDump, InvokeRpcRpcSyncDump);
		kRpcRpcSecondaryAttack = 201984350;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSecondaryAttack, InvokeRpcRpcSecondaryAttack);
		kRpcRpcAdjustGrip = 1829169599;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAdjustGrip, InvokeRpcRpcAdjustGrip);
		kRpcRpcSyncTool = 1950661777;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncTool, InvokeRpcRpcSyncTool);
		kRpcRpcPrimaryAttack = -1961509908;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcPrimaryAttack, InvokeRpcRpcPrimaryAttack);
		kRpcRpcFireRevolver = -2039577353;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFireRevolver, InvokeRpcRpcFireRevolver);
		kRpcRpcSetEscortTargetPosition = -980603814;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetEscortTargetPosition, InvokeRpcRpcSetEscortTargetPosition);
		kRpcRpcSetEscortPosition = 123426729;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetEscortPosition, InvokeRpcRpcSetEscortPosition);
		kRpcRpcDeliverEscort = 1578391523;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDeliverEscort, InvokeRpcRpcDeliverEscort);
		kRpcRpcUpdateEscortProgress = 874450320;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcUpdateEscortProgress, InvokeRpcRpcUpdateEscortProgress);
		kRpcRpcToggleVisibility = 1913703748;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcToggleVisibility, InvokeRpcRpcToggleVisibility);
		kRpcRpcLinkJoints = 433951745;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcLinkJoints, InvokeRpcRpcLinkJoints);
		kRpcRpcSyncSlave = 339947006;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncSlave, InvokeRpcRpcSyncSlave);
		kRpcRpcEjectJoints = -43989284;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEjectJoints, InvokeRpcRpcEjectJoints);
		kRpcRpcEjectJoint = -139966345;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcEjectJoint, InvokeRpcRpcEjectJoint);
		kRpcRpcSetActiveSynthesizer = 257462046;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetActiveSynthesizer, InvokeRpcRpcSetActiveSynthesizer);
		kRpcRpcDeactivateSynthesizer = 2132539254;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDeactivateSynthesizer, InvokeRpcRpcDeactivateSynthesizer);
		kRpcRpcSetSynthesizerController = 1281768896;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetSynthesizerController, InvokeRpcRpcSetSynthesizerController);
		kRpcRpcSetShipTeam = 1216538301;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetShipTeam, InvokeRpcRpcSetShipTeam);
		// SelfKick and CanBeKicked are separate RPC registrations, apart from the command-side
		// kick ids.
		kRpcRpcSelfKick = 1325695344;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSelfKick, InvokeRpcRpcSelfKick);
		kRpcRpcCanBeKicked = -146566918;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcCanBeKicked, InvokeRpcRpcCanBeKicked);
		kRpcRpcDestroyPoon2 = -665632072;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDestroyPoon2, InvokeRpcRpcDestroyPoon2);
		kRpcRpcAttachToTree2 = 1415558550;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAttachToTree2, InvokeRpcRpcAttachToTree2);
		kRpcRpcAttachHarpoon2 = -1484025474;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAttachHarpoon2, InvokeRpcRpcAttachHarpoon2);
		kRpcRpcMakeCaptain = 1586453208;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcMakeCaptain, InvokeRpcRpcMakeCaptain);
		kRpcRpcShareOwnership = -975488626;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcShareOwnership, InvokeRpcRpcShareOwnership);
		kRpcRpcSetShipCosmetics = 1779886884;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetShipCosmetics, InvokeRpcRpcSetShipCosmetics);
		kRpcRpcSetPilot = 1535308084;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetPilot, InvokeRpcRpcSetPilot);
		kRpcRpcRollCellResources = -1601343128;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRollCellResources, InvokeRpcRpcRollCellResources);
		kRpcRpcTeleport = -1226276631;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcTeleport, InvokeRpcRpcTeleport);
		kRpcRpcSyncMultipleTreeDamage = -536898026;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncMultipleTreeDamage, InvokeRpcRpcSyncMultipleTreeDamage);
		kRpcRpcSendRivalLocationPing = -1876349493;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendRivalLocationPing, InvokeRpcRpcSendRivalLocationPing);
		kRpcRpcSendSyncBatch = -247637063;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendSyncBatch, InvokeRpcRpcSendSyncBatch);
		kRpcRpcSetSyncProgress = 874358764;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetSyncProgress, InvokeRpcRpcSetSyncProgress);
		kRpcRpcExtractingFortFailed = 1001792583;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcExtractingFortFailed, InvokeRpcRpcExtractingFortFailed);
		kRpcRpcAskForPreferedSpawn = 141529054;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAskForPreferedSpawn, InvokeRpcRpcAskForPreferedSpawn);
		kRpcRpcRedeployAccepted = 1951679071;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRedeployAccepted, InvokeRpcRpcRedeployAccepted);
		kRpcRpcServerRequestFailed = -825047893;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcServerRequestFailed, InvokeRpcRpcServerRequestFailed);
		kRpcRpcPostGameStats = -1092794353;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcPostGameStats, InvokeRpcRpcPostGameStats);
		kRpcRpcSendCargoHaul = -860551802;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendCargoHaul, InvokeRpcRpcSendCargoHaul);
		kRpcRpcSyncIslandOwners = -907087730;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncIslandOwners, InvokeRpcRpcSyncIslandOwners);
		// RpcStartResync is registered here, and RpcFinishResync further on. The two have
		// different values and are dispatched independently.
		kRpcRpcStartResync = 2130668498;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcStartResync, InvokeRpcRpcStartResync);
		kRpcRpcSyncCellInfluence = 1065490650;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncCellInfluence, InvokeRpcRpcSyncCellInfluence);
		kRpcRpcInfluenceBomb = 1977755705;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcInfluenceBomb, InvokeRpcRpcInfluenceBomb);
		kRpcRpcSyncPirateKing = -1378679351;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncPirateKing, InvokeRpcRpcSyncPirateKing);
		kRpcRpcSaveShipForSolo = -1623583183;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSaveShipForSolo, InvokeRpcRpcSaveShipForSolo);
		kRpcRpcStopOrbiting = 670531640;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcStopOrbiting, InvokeRpcRpcStopOrbiting);
		kRpcRpcSyncInstallationLocation = 1614661896;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncInstallationLocation, InvokeRpcRpcSyncInstallationLocation);
		kRpcRpcSyncShipAttackTarget = -1079193650;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncShipAttackTarget, InvokeRpcRpcSyncShipAttackTarget);
		kRpcRpcSetTimeOfDay = -2071151628;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetTimeOfDay, InvokeRpcRpcSetTimeOfDay);
		kRpcRpcRequestProviderContracts = 1743091103;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRequestProviderContracts, InvokeRpcRpcRequestProviderContracts);
		kRpcRpcAssignContract = 2043959903;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcAssignContract, InvokeRpcRpcAssignContract);
		kRpcRpcSyncBonusInfluenceActivity = -705619586;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncBonusInfluenceActivity, InvokeRpcRpcSyncBonusInfluenceActivity);
		kRpcRpcDoYouHaveThisShip = -672498376;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDoYouHaveThisShip, InvokeRpcRpcDoYouHaveThisShip);
		kRpcRpcSyncJourneyTarget = -1848495464;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncJourneyTarget, InvokeRpcRpcSyncJourneyTarget);
		kRpcRpcSyncAllAirshipHPs = 1615665613;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncAllAirshipHPs, InvokeRpcRpcSyncAllAirshipHPs);
		kRpcRpcChargeCaptain = -2134566190;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcChargeCaptain, InvokeRpcRpcChargeCaptain);
		kRpcRpcLinkPlayers = 1504694746;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcLinkPlayers, InvokeRpcRpcLinkPlayers);
		kRpcRpcFinishResync = -887369601;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFinishResync, InvokeRpcRpcFinishResync);
		// RpcSyncHP and RpcSyncCell follow RpcFinishResync in the registration order. Since lookup
		// is by value, their position here does not affect dispatch.
		kRpcRpcSyncHP = 591972897;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncHP, InvokeRpcRpcSyncHP);
		kRpcRpcSyncCell = 1950145627;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncCell, InvokeRpcRpcSyncCell);
		kRpcRpcSyncDroneSwarmTarget = -1187363734;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncDroneSwarmTarget, InvokeRpcRpcSyncDroneSwarmTarget);
		kRpcRpcDeployDrone = -297600013;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcDeployDrone, InvokeRpcRpcDeployDrone);
		kRpcRpcReverseDrone = 565470228;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcReverseDrone, InvokeRpcRpcReverseDrone);
		kRpcRpcFireDrone = -454498172;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcFireDrone, InvokeRpcRpcFireDrone);
		kRpcRpcSyncBounty = 1465086308;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncBounty, InvokeRpcRpcSyncBounty);
		kRpcRpcSyncInstallationShip = -277109489;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncInstallationShip, InvokeRpcRpcSyncInstallationShip);
		kRpcRpcIslandDefenderShip = 1460826546;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcIslandDefenderShip, InvokeRpcRpcIslandDefenderShip);
		kRpcRpcSyncCellDefense = -1087586971;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncCellDefense, InvokeRpcRpcSyncCellDefense);
		kRpcRpcSyncBuff = 1950131020;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncBuff, InvokeRpcRpcSyncBuff);
		kRpcRpcGenericConfirmation = -463113426;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcGenericConfirmation, InvokeRpcRpcGenericConfirmation);
		kRpcRpcRequestAirshipCompleteConfirmation = -1329470493;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcRequestAirshipCompleteConfirmation, InvokeRpcRpcRequestAirshipCompleteConfirmation);
		kRpcRpcSetPlayerTeam = 1650187234;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSetPlayerTeam, InvokeRpcRpcSetPlayerTeam);
		kRpcRpcSendExtractionPoint = 833804483;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSendExtractionPoint, InvokeRpcRpcSendExtractionPoint);
		kRpcRpcReleaseAllPlayers = -1934529478;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcReleaseAllPlayers, InvokeRpcRpcReleaseAllPlayers);
		// Final delegate registration. After this line, every field above has been assigned and
		// handed to one of the two register calls.
		kRpcRpcSyncStormState = 678000993;
		NetworkBehaviour.RegisterRpcDelegate(typeof(commands), kRpcRpcSyncStormState, InvokeRpcRpcSyncStormState);
		// Records the behaviour name "commands" with the value 0 in NetworkCRC's table. The
		// library uses this table when it compares script information between peers. It runs after
		// the delegate registrations, as the last step of the static constructor.
		NetworkCRC.RegisterBehaviour("commands", 0);
	}
}
