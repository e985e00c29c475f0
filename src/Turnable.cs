/*
 * Drives a two-axis mount on a ship part, such as a turret, by keeping normalized turn and tilt
 * values in 0..1 that interpolate between two reference rotations per axis. After the ship
 * finalizes, a breadth-first search over part neighbours merges nearby connectable mounts into one
 * shared TurnGroup. While a player channels a mount, or the AI calls AdjustAI, camera aim or
 * keyboard input sets desiredTurn/desiredTilt on every live member, and collision probes can veto
 * a move. Each Update steps current values toward the desired ones and applies the rotations.
 * Desired values go out in a batch every 0.1 s, and members mounted upside down get mirrored
 * values (1 - v).
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Turnable : Activatable
{
	/// <summary>
	/// State shared by every merged member: all of them point at the same instance after a merge,
	/// so the member set, collision flag and control-station count stay consistent across the
	/// group.
	/// </summary>
	private class TurnGroup
	{
		/// <summary>
		/// Counts members whose type was -1; Awake adds one for such a mount, and merges add the
		/// counts together.
		/// </summary>
		public int controlStations;

		public bool checksCollisions;

		[System.NonSerialized]
		public HashSet<Turnable> connectedTurnables = new HashSet<Turnable>();
	}

	/// <summary>
	/// One member's desired turn and tilt as sent over the network in a batch.
	/// </summary>
	[System.Serializable]
	public struct TurnablePosition
	{
		public float turn;

		public float tilt;

		public TurnablePosition(float turn, float tilt)
		{
			this.turn = turn;
			this.tilt = tilt;
		}
	}

	/// <summary>
	/// Current normalized position: 0 is the rotation of turnTransform0 (or tiltTransform0), 1 is
	/// that of the second reference, and 0.5 lies midway.
	/// </summary>
	public float turn = 0.5f;

	public float tilt = 0.5f;

	/// <summary>
	/// Target that SeekDesiredValues moves turn toward at turnSpeed each frame.
	/// </summary>
	public float desiredTurn = 0.5f;

	public float desiredTilt = 0.5f;

	/// <summary>
	/// Position the brake input eases back toward; with nonDefaultStart it is the start angle.
	/// </summary>
	public float dfTurn = 0.5f;

	public float dfTilt = 0.5f;

	/// <summary>
	/// Fraction of the range crossed per second; with loopInput it is full revolutions per second,
	/// because the step is scaled by 360 degrees.
	/// </summary>
	[SerializeField]
	public float turnSpeed = 1f;

	[SerializeField]
	public float tiltSpeed = 1f;

	/// <summary>
	/// Sign applied to keyboard tilt input only.
	/// </summary>
	[SerializeField]
	private float tiltDirection = 1f;

	/// <summary>
	/// Merges are only allowed between equal types or with a -1 mount, and a -1 mount takes on its
	/// partner's type.
	/// </summary>
	[SerializeField]
	public int turnableType;

	/// <summary>
	/// Type before any merge, so FindNewCameraRefrence can still tell which members started as -1.
	/// </summary>
	[NonSerialized]
	public int originalTurnableType;

	[SerializeField]
	private bool requireSameGroup;

	[SerializeField]
	private bool requireAlignment;

	/// <summary>
	/// Accumulates channel time so batches are sent at most every 0.1 s.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	private float timeChanneled;

	/// <summary>
	/// Only mounts with this set start a search or are accepted as neighbours.
	/// </summary>
	[SerializeField]
	private bool connect;

	[SerializeField]
	public float dropRate;

	[SerializeField]
	public float projectileSpeed = 1f;

	/// <summary>
	/// Starts as a private group holding only this mount, and is replaced by a shared one when
	/// merged.
	/// </summary>
	private TurnGroup turnGroup = new TurnGroup();

	[SerializeField]
	private Transform turnTransform;

	[SerializeField]
	private Transform turnTransform0;

	private Quaternion turn0;

	[SerializeField]
	private Transform turnTransform1;

	private Quaternion turn1;

	[SerializeField]
	private Transform tiltTransform;

	[SerializeField]
	private Transform tiltTransform0;

	private Quaternion tilt0;

	[SerializeField]
	private Transform tiltTransform1;

	private Quaternion tilt1;

	[SerializeField]
	private bool cameraControlled;

	[SerializeField]
	private bool keyboardControlled = true;

	[SerializeField]
	private int turnAxis = 1;

	[SerializeField]
	private int tiltAxis;

	/// <summary>
	/// Degrees added to the tilt angle that GetCameraTurn reads back.
	/// </summary>
	[SerializeField]
	private float cameratiltCorrection = 180f;

	/// <summary>
	/// Created in Awake only when cameraControlled is set; GetCameraTurn needs it, and OnDestroy
	/// destroys it.
	/// </summary>
	private Transform transformHelper;

	/// <summary>
	/// Layer mask passed to every Physics.CheckBox probe.
	/// </summary>
	private int collisionLayer = 1074268417;

	/// <summary>
	/// Set to -1 in InitializeTurnable when the mount faces away from ship up, so its values are
	/// mirrored against non-inverted members.
	/// </summary>
	private float inversion = 1f;

	[SerializeField]
	private bool checkCollisions;

	[SerializeField]
	private BoxCollider[] collidersToCheck;

	/// <summary>
	/// Disabled during probes so the mount's own colliders cannot report a hit.
	/// </summary>
	[SerializeField]
	private Collider[] collidersToHide;

	/// <summary>
	/// When set, both axes are applied to turnTransform alone, and tiltTransform is left untouched
	/// by MoveTransformsToValues.
	/// </summary>
	[SerializeField]
	private bool singlePivot = true;

	/// <summary>
	/// Makes turn wrap around a full circle instead of stopping at the two reference rotations.
	/// </summary>
	[SerializeField]
	public bool loopInput;

	/// <summary>
	/// Normalized units per degree. Example: references 90 degrees apart give 1/90 ≈ 0.0111; with
	/// loopInput it is 1/360.
	/// </summary>
	private float oneDegreeTurn;

	private float oneDegreeTilt;

	[SerializeField]
	private bool nonDefaultStart;

	[SerializeField]
	private float startTurnAngle;

	[SerializeField]
	private float startTiltAngle;

	private playerHP user;

	[SerializeField]
	private bool animateInput;

	/// <summary>
	/// Member whose inversion sets input direction and whose values AI mode reads; it starts as
	/// this mount.
	/// </summary>
	[NonSerialized]
	public Turnable cameraRefrence;

	[SerializeField]
	private bool canFireGroup;

	private float firingSlow = 0.2f;

	/// <summary>
	/// Starts high so there is no slow-down; ApplyFiringSlow sets it to -2.
	/// </summary>
	private float firingSlowTimer = 100f;

	/// <summary>
	/// Desired values recorded at StartChannel; ActivateAbortion compares against them to decide
	/// whether to send a final batch.
	/// </summary>
	private float startTurn;

	private float startTilt;

	[SerializeField]
	public int maxDepth = 3;

	/// <summary>
	/// While true, the keyboard branch stops writing targets, so members keep their camera-set aim
	/// after RMB is released until a key is pressed.
	/// </summary>
	private bool lastControlWasCamera;

	[SerializeField]
	private string channelingNote;

	[SerializeField]
	private bool liteCrosshairControl;

	private readonly string channelingToolTip = "Hold W/S: Turn\nHold A/D: Tilt\nHold F:Recenter";

	private readonly string channelingToolTipCameraControl = "Hold W/S: Turn\nHold A/D: Tilt\nHold F:Recenter\nHold RMB: Aim";

	public HashSet<Turnable> connectedTurnables => turnGroup.connectedTurnables;

	/// <summary>
	/// Awake must cache the reference rotations before the start angles are converted. Example:
	/// startTurnAngle 45 with references 90 degrees apart gives turn 45 / 90 = 0.5.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		sp.syncState += SyncState;
		sp.initialize += InitializeTurnable;
		turn0 = turnTransform0.localRotation;
		turn1 = turnTransform1.localRotation;
		if (loopInput)
		{
			oneDegreeTurn = 1f / 360f;
		}
		else
		{
			oneDegreeTurn = 1f / Quaternion.Angle(turn0, turn1);
		}
		tilt0 = tiltTransform0.localRotation;
		tilt1 = tiltTransform1.localRotation;
		oneDegreeTilt = 1f / Quaternion.Angle(tilt0, tilt1);
		connectedTurnables.Add(this);
		if (nonDefaultStart)
		{
			dfTurn = desiredTurn = turn = startTurnAngle * oneDegreeTurn;
			dfTilt = desiredTilt = tilt = startTiltAngle * oneDegreeTilt;
		}
		if (cameraControlled)
		{
			transformHelper = new GameObject().transform;
		}
		cameraRefrence = this;
		originalTurnableType = turnableType;
		if (turnableType == -1)
		{
			turnGroup.controlStations++;
		}
		turnGroup.checksCollisions = checkCollisions;
	}

	/// <summary>
	/// Runs from the part's initialize callback. The search is deferred to the ship's finalize
	/// subscription so neighbour data is in place. A dot below -0.25 means the up vectors differ by
	/// more than about 104 degrees.
	/// </summary>
	public void InitializeTurnable()
	{
		sm = transform.root.GetComponent<shipManager>();
		if (sm.isAI)
		{
			maxDepth += 4;
		}
		if (connect)
		{
			sm.SubscribeFinalize(FindConnectedTurnables);
		}
		if (Vector3.Dot(sm.transform.up, transform.up) < -0.25f)
		{
			inversion = -1f;
		}
	}

	private void FindConnectedTurnables()
	{
		CheckForConnectedTurnablesBreadth(sp, maxDepth);
	}

	private void CheckForConnectedTurnablesDepth(shipPart s, int depth, int depthMax, HashSet<int> checkedParts)
	{
		if (depth > depthMax || !checkedParts.Add(s.partNum))
		{
			return;
		}
		foreach (int neighbor in s.props.neighbors)
		{
			if (neighbor == s.partNum)
			{
				continue;
			}
			Turnable neighborTurnable = sm.sProps.parts[neighbor].GetComponent<Turnable>();
			if (neighborTurnable && neighborTurnable.connect)
			{
				if (!connectedTurnables.Contains(neighborTurnable) && (!requireAlignment || !(Vector3.Dot(sm.sProps.parts[neighbor].transform.forward, transform.forward) < 0.9f)) && (!requireSameGroup || neighborTurnable.sp.groupNum == sp.groupNum))
				{
					connectedTurnables.Add(neighborTurnable);
					CheckForConnectedTurnablesDepth(sm.sProps.parts[neighbor], 0, neighborTurnable.maxDepth, new HashSet<int>());
				}
			}
			else
			{
				CheckForConnectedTurnablesDepth(sm.sProps.parts[neighbor], depth + 1, depthMax, checkedParts);
			}
		}
	}

	/// <summary>
	/// Walks outward ring by ring from the start part. Parts join visitedParts only when their ring
	/// is expanded, and every part is traversed whether or not it is a mount. With maxDepth 3,
	/// neighbours up to 3 hops away are examined. The loop also stops early once a ring adds
	/// nothing new.
	/// </summary>
	private void CheckForConnectedTurnablesBreadth(shipPart startPart, int depthMax)
	{
		HashSet<int> visitedParts = new HashSet<int>();
		int depth = 0;
		int newNeighbors = 1;
		HashSet<int> ring = new HashSet<int> { startPart.partNum };
		while (newNeighbors != 0 & depth < depthMax)
		{
			HashSet<int> nextRing = new HashSet<int>();
			newNeighbors = 0;
			foreach (int partNum in ring)
			{
				visitedParts.Add(partNum);
				foreach (int neighbor in sm.sProps.parts[partNum].props.neighbors)
				{
					if (visitedParts.Contains(neighbor))
					{
						continue;
					}
					nextRing.Add(neighbor);
					newNeighbors++;
					Turnable neighborTurnable = sm.sProps.parts[neighbor].GetComponent<Turnable>();
					// Skips members already in this group, so a mount is never merged twice.
					if (neighborTurnable && neighborTurnable.connect && neighborTurnable.turnGroup != turnGroup)
					{
						if (requireAlignment && Vector3.Dot(neighborTurnable.transform.forward, transform.forward) < 0.9f)
						{
							continue;
						}
						if (requireSameGroup && neighborTurnable.sp.groupNum != sp.groupNum)
						{
							continue;
						}
						// Rejects the pair when both have different non -1 types, when both are
						// -1, or when the -1 side would join a group already holding more than 3
						// control stations.
						if (!(neighborTurnable.turnableType != turnableType && turnableType != -1 && neighborTurnable.turnableType != -1) && !(turnableType == -1 && neighborTurnable.turnableType == -1) && !(neighborTurnable.turnGroup.controlStations > 3 && turnableType == -1) && !(turnGroup.controlStations > 3 && neighborTurnable.turnableType == -1))
						{
							// The -1 side copies its partner's type, position, camera reference
							// and loop flag, so the merged group starts from one shared pose.
							if (turnableType == -1)
							{
								turnableType = neighborTurnable.turnableType;
								dfTurn = turn = desiredTurn = neighborTurnable.turn;
								dfTilt = tilt = desiredTilt = neighborTurnable.tilt;
								cameraRefrence = neighborTurnable.cameraRefrence;
								loopInput |= neighborTurnable.loopInput;
							}
							else if (neighborTurnable.turnableType == -1)
							{
								neighborTurnable.turnableType = turnableType;
								neighborTurnable.dfTurn = neighborTurnable.turn = neighborTurnable.desiredTurn = turn;
								neighborTurnable.dfTilt = neighborTurnable.tilt = neighborTurnable.desiredTilt = tilt;
								neighborTurnable.cameraRefrence = cameraRefrence;
								neighborTurnable.loopInput |= loopInput;
							}
							// Builds a new set, then repoints every member at this TurnGroup,
							// dropping the neighbour's old group object.
							HashSet<Turnable> mergedTurnables = new HashSet<Turnable>(connectedTurnables);
							mergedTurnables.UnionWith(neighborTurnable.connectedTurnables);
							turnGroup.connectedTurnables = mergedTurnables;
							turnGroup.checksCollisions |= neighborTurnable.turnGroup.checksCollisions;
							turnGroup.controlStations += neighborTurnable.turnGroup.controlStations;
							foreach (Turnable member in mergedTurnables)
							{
								member.turnGroup = turnGroup;
							}
						}
					}
				}
			}
			ring = nextRing;
			depth++;
		}
	}

	/// <summary>
	/// Picks the first live member, in set enumeration order, that did not start as type -1, and
	/// falls back to this mount.
	/// </summary>
	private void FindNewCameraRefrence()
	{
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			if (connectedTurnable.originalTurnableType != -1 & connectedTurnable.sp.alive)
			{
				cameraRefrence = connectedTurnable;
				return;
			}
		}
		cameraRefrence = this;
	}

	private void MinimizeSpeeds(Turnable t)
	{
		t.turnSpeed = turnSpeed = Mathf.Min(turnSpeed, t.turnSpeed);
		t.tiltSpeed = tiltSpeed = Mathf.Min(tiltSpeed, t.tiltSpeed);
	}

	private void SyncState(shipPart.BuildableSyncMessage syncMessage)
	{
		// Reinterprets the float's bits as a uint without numeric conversion, so turn and tilt
		// round-trip exactly.
		syncMessage.AddEntry(sp.partNum, 19, BitConverter.ToUInt32(BitConverter.GetBytes(turn), 0));
		syncMessage.AddEntry(sp.partNum, 20, BitConverter.ToUInt32(BitConverter.GetBytes(tilt), 0));
	}

	/// <summary>
	/// True for the mounted player, and also for the pilot when the ship is AI-controlled.
	/// </summary>
	public bool IsPlayerUser(playerHP php)
	{
		if (user == php)
		{
			return true;
		}
		if (sm.isAI && sm.pilot == php.gameObject)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fails while anyone is mounted. Otherwise it sets the user on every member, including this
	/// one, then gives the player ownership of the weapon group.
	/// </summary>
	public bool SetUser(playerHP php)
	{
		if (user)
		{
			return false;
		}
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			connectedTurnable.SyncUser(php);
		}
		sm.SetWeaponGroupOwner(sp.groupNum, php.gameObject);
		return true;
	}

	public void SyncUser(playerHP php)
	{
		user = php;
	}

	/// <summary>
	/// Only the current user can clear the seat, and the group owner is cleared with it.
	/// </summary>
	public void DismountUser(playerHP php)
	{
		if (user == php)
		{
			foreach (Turnable connectedTurnable in connectedTurnables)
			{
				connectedTurnable.SyncUser(null);
			}
			sm.SetWeaponGroupOwner(sp.groupNum, null);
		}
	}

	protected virtual void Update()
	{
		// Adds frame time to the timer that GetFiringSlow reads.
		firingSlowTimer += Time.deltaTime;
		if (animateInput)
		{
			// The handle value becomes 1 when desired exceeds current, 0 when it is lower and 0.5
			// when equal, so the transforms show a lever pushed toward the motion at 50 degrees
			// per second rather than the real position.
			float turnHandle = desiredTurn - turn;
			turnHandle = (turnHandle != 0f) ? Mathf.Clamp01(Mathf.Sign(turnHandle)) : 0.5f;
			float tiltHandle = desiredTilt - tilt;
			tiltHandle = (tiltHandle != 0f) ? Mathf.Clamp01(Mathf.Sign(tiltHandle)) : 0.5f;
			turnTransform.localRotation = Quaternion.RotateTowards(turnTransform.localRotation, Quaternion.Lerp(turn0, turn1, turnHandle), Time.deltaTime * 50f);
			tiltTransform.localRotation = Quaternion.RotateTowards(tiltTransform.localRotation, Quaternion.Lerp(tilt0, tilt1, tiltHandle), Time.deltaTime * 50f);
			SeekDesiredValues();
		}
		else
		{
			// Steps the values before applying them, so the rotation reflects this frame's move.
			SeekDesiredValues();
			MoveTransformsToValues();
		}
	}

	public void ApplyFiringSlow()
	{
		firingSlowTimer = -2f;
	}

	private float GetFiringSlow()
	{
		// Lerp clamps its parameter. After ApplyFiringSlow the timer is -2, giving 0.2 for two
		// seconds; then it ramps, for example timer 0.25 gives 0.6, and it reaches 1 from 0.5 s
		// on.
		return Mathf.Lerp(firingSlow, 1f, firingSlowTimer / 0.5f);
	}

	private void MoveTransformsToValues()
	{
		if (singlePivot)
		{
			turnTransform.localRotation = Quaternion.Lerp(turn0, turn1, turn) * Quaternion.Lerp(tilt0, tilt1, tilt);
			return;
		}
		if (loopInput)
		{
			// Rotates about Y by turn × 360 in the parent's frame before applying the base
			// rotation, so any turn value maps to a valid angle.
			turnTransform.localRotation = Quaternion.Euler(0f, turn * 360f, 0f) * turn0;
		}
		else
		{
			turnTransform.localRotation = Quaternion.Lerp(turn0, turn1, turn);
		}
		tiltTransform.localRotation = Quaternion.Slerp(tilt0, tilt1, tilt);
	}

	private void SeekDesiredValues()
	{
		if (loopInput)
		{
			// MoveTowardsAngle takes the short way round. Example: turn 0.95 toward 0.05 moves up
			// through 360 degrees, and the result is not wrapped, so turn can pass 1.
			turn = Mathf.MoveTowardsAngle(turn * 360f, desiredTurn * 360f, Time.deltaTime * turnSpeed * 360f * GetFiringSlow()) / 360f;
		}
		else
		{
			turn = Mathf.MoveTowards(turn, desiredTurn, Time.deltaTime * turnSpeed * GetFiringSlow());
		}
		tilt = Mathf.MoveTowards(tilt, desiredTilt, Time.deltaTime * tiltSpeed * GetFiringSlow());
	}

	public void GetCameraTurn(out float dtr, out float dtl, Vector3 dir)
	{
		// Returns the normalized turn and tilt that would point this mount along dir. It keeps
		// only the axis component of the helper's angles in each reference frame, then scales by
		// the per-degree factors.
		Vector3 localEulerAngles = default(Vector3);
		transformHelper.forward = dir;
		// Reparenting keeps the helper's world rotation, so its local angles become dir expressed
		// relative to turnTransform0.
		transformHelper.parent = turnTransform0;
		transformHelper.localPosition = Vector3.zero;
		for (int i = 0; i < 3; i++)
		{
			localEulerAngles[i] = ((i != turnAxis) ? 0f : (transformHelper.localEulerAngles[i] + 180f));
		}
		transformHelper.localEulerAngles = localEulerAngles;
		dtr = transformHelper.localEulerAngles[turnAxis];
		// Without looping, angles above 180 read as 0. Example: 45 degrees over a 90 degree range
		// gives 0.5, and 200 gives 0.
		if (!loopInput & (dtr > 180f))
		{
			dtr = 0f;
		}
		dtr *= oneDegreeTurn;
		dtr = Mathf.Clamp01(dtr);
		// The turn transform is moved temporarily to the target turn so the tilt helper is
		// measured in that frame. It is restored at the end of the method.
		Quaternion localRotation = turnTransform.localRotation;
		if (loopInput)
		{
			turnTransform.localRotation = Quaternion.Euler(0f, dtr * 360f, 0f) * turn0;
		}
		else
		{
			turnTransform.localRotation = Quaternion.Lerp(turn0, turn1, dtr);
		}
		// Tilt is measured in the frame the turn transform would have at dtr; the original
		// rotation is restored at the end.
		transformHelper.forward = dir;
		transformHelper.parent = tiltTransform0;
		transformHelper.localPosition = Vector3.zero;
		for (int j = 0; j < 3; j++)
		{
			localEulerAngles[j] = ((j != tiltAxis) ? 0f : (transformHelper.localEulerAngles[j] + cameratiltCorrection));
		}
		transformHelper.localEulerAngles = localEulerAngles;
		dtl = transformHelper.localEulerAngles[tiltAxis];
		if (dtl > 180f)
		{
			dtl = 0f;
		}
		dtl *= oneDegreeTilt;
		dtl = Mathf.Clamp01(dtl);
		turnTransform.localRotation = localRotation;
	}

	/// <summary>
	/// Limits a requested target to one frame's step from the current values, so collision probes
	/// and targets only move as far as this frame allows.
	/// </summary>
	private void SpeedClampAdjustments(float dtr, float dtl, out float dtrClamped, out float dtlClamped)
	{
		if (loopInput)
		{
			dtrClamped = Mathf.MoveTowardsAngle(turn * 360f, dtr * 360f, Time.deltaTime * turnSpeed * 360f * GetFiringSlow()) / 360f;
		}
		else
		{
			dtrClamped = Mathf.MoveTowards(turn, dtr, Time.deltaTime * turnSpeed * GetFiringSlow());
		}
		dtlClamped = Mathf.MoveTowards(tilt, dtl, Time.deltaTime * tiltSpeed * GetFiringSlow());
	}

	public override void BeingChanneled()
	{
		// Fires every fixed cannon in this part's group only while the cursor is hidden, the local
		// player owns the group and left click is held.
		if (canFireGroup && !Cursor.visible && sm.GetWeaponGroupOwner(sp.groupNum) == playercontrol.localPC.gameObject && UniversalInput.currentInput.GetButton(UniversalControl.leftClick))
		{
			foreach (fixedCannon cannon in sm.sProps.fixedCannons)
			{
				if (cannon.sp.groupNum == sp.groupNum)
				{
					cannon.AttemptDirectFire(playercontrol.localPC);
				}
			}
		}
		AdjustCollision();
	}

	private void AdjustCollision()
	{
		if (!cameraRefrence.sp.alive)
		{
			FindNewCameraRefrence();
		}
		// Keyboard directions follow the reference member's inversion, so pressing the same key
		// turns both orientations the same visible way.
		float referenceInversion = cameraRefrence.inversion;
		float targetTurn = turn;
		float targetTilt = tilt;
		if (liteCrosshairControl)
		{
			CrosshairManager.crosshair.baseBloomMult = 1f;
		}
		// Camera aiming is computed per member from its own tilt pivot, so mounts at different
		// positions converge on one target point.
		if (cameraControlled && UniversalInput.currentInput.GetButton(UniversalControl.rightClick))
		{
			Vector3 nearestTargetUnderCrosshair = playercontrol.localPC.camCon.GetNearestTargetUnderCrosshair(sm.transform);
			foreach (Turnable connectedTurnable in connectedTurnables)
			{
				if (!connectedTurnable.sp.alive)
				{
					continue;
				}
				Vector3 aimDirection = nearestTargetUnderCrosshair - connectedTurnable.tiltTransform.position;
				if (connectedTurnable.dropRate > 0f)
				{
					// Replaces the height with the aim height that compensates for projectile
					// drop.
					aimDirection.y = GetDropAdjustment(connectedTurnable.dropRate, connectedTurnable.projectileSpeed, aimDirection);
				}
				aimDirection.Normalize();
				// Collision-checking members get a one-step clamp and a probe, while the others
				// take the clamped target directly.
				if (connectedTurnable.checkCollisions)
				{
					connectedTurnable.GetCameraTurn(out var dtr, out var dtl, aimDirection);
					connectedTurnable.SpeedClampAdjustments(dtr, dtl, out dtr, out dtl);
					connectedTurnable.TryToMoveCollisions(dtr, dtl, connectedTurnable.inversion);
				}
				else
				{
					connectedTurnable.GetCameraTurn(out var dtr, out var dtl, aimDirection);
					connectedTurnable.SpeedClampAdjustments(dtr, dtl, out dtr, out dtl);
					connectedTurnable.desiredTurn = dtr;
					connectedTurnable.desiredTilt = dtl;
				}
			}
			CrosshairManager.crosshair.baseBloomMult = 1.5f;
			lastControlWasCamera = true;
		}
		else if (keyboardControlled)
		{
			// Targets start from this mount's current position and move one frame step. The
			// moveForward axis drives tilt, moveHorizontal drives turn, and the brake eases each
			// axis toward its default.
			bool keyPressed = false;
			if (UniversalInput.currentInput.GetAxis(UniversalControl.moveForward) > 0f)
			{
				targetTilt = Mathf.Clamp01(targetTilt + Time.deltaTime * tiltSpeed * referenceInversion * tiltDirection * GetFiringSlow());
				keyPressed = true;
			}
			else if (UniversalInput.currentInput.GetAxis(UniversalControl.moveForward) < 0f)
			{
				targetTilt = Mathf.Clamp01(targetTilt - Time.deltaTime * tiltSpeed * referenceInversion * tiltDirection * GetFiringSlow());
				keyPressed = true;
			}
			else if (UniversalInput.currentInput.GetButton(UniversalControl.pilotBrake))
			{
				targetTilt = Mathf.MoveTowards(targetTilt, dfTilt, Time.deltaTime * tiltSpeed * GetFiringSlow());
				keyPressed = true;
			}
			if (UniversalInput.currentInput.GetAxis(UniversalControl.moveHorizontal) > 0f)
			{
				// Looping turns wrap with Repeat, for example 0.99 + 0.02 gives 0.01; other turns
				// clamp at the ends.
				targetTurn = loopInput ? Mathf.Repeat(targetTurn + Time.deltaTime * turnSpeed * referenceInversion * GetFiringSlow(), 1f) : Mathf.Clamp01(targetTurn + Time.deltaTime * turnSpeed * referenceInversion * GetFiringSlow());
				keyPressed = true;
			}
			else if (UniversalInput.currentInput.GetAxis(UniversalControl.moveHorizontal) < 0f)
			{
				targetTurn = loopInput ? Mathf.Repeat(targetTurn - Time.deltaTime * turnSpeed * referenceInversion * GetFiringSlow(), 1f) : Mathf.Clamp01(targetTurn - Time.deltaTime * turnSpeed * referenceInversion * GetFiringSlow());
				keyPressed = true;
			}
			else if (UniversalInput.currentInput.GetButton(UniversalControl.pilotBrake))
			{
				targetTurn = Mathf.MoveTowards(targetTurn, dfTurn, Time.deltaTime * turnSpeed * GetFiringSlow());
				keyPressed = true;
			}
			if (keyPressed)
			{
				lastControlWasCamera = false;
			}
			// Members that check collisions are probed first. The others take the target
			// unchanged, and dead members are skipped in both passes.
			if (!lastControlWasCamera)
			{
				foreach (Turnable connectedTurnable in connectedTurnables)
				{
					if (connectedTurnable.checkCollisions && connectedTurnable.sp.alive)
					{
						connectedTurnable.SpeedClampAdjustments(targetTurn, targetTilt, out var dtrClamped, out var dtlClamped);
						connectedTurnable.TryToMoveCollisions(dtrClamped, dtlClamped, inversion);
					}
				}
				foreach (Turnable connectedTurnable in connectedTurnables)
				{
					if (!connectedTurnable.checkCollisions && connectedTurnable.sp.alive)
					{
						connectedTurnable.desiredTurn = targetTurn;
						connectedTurnable.desiredTilt = targetTilt;
					}
				}
			}
		}
		// Sends the group's desired positions at most every 0.1 s, keyed by this part's number.
		timeChanneled += Time.deltaTime;
		if (timeChanneled > 0.1f)
		{
			timeChanneled = 0f;
			playercontrol.localPC.cmds.CallCmdSetTurnableBatch(sm.gameObject, sp.partNum, BuildTurnablePositions());
		}
	}

	/// <summary>
	/// Assigns entries by set enumeration order. Extra entries are ignored, and members beyond a
	/// short array keep their targets.
	/// </summary>
	public void ReceiveTurnableBatch(TurnablePosition[] tps)
	{
		if (tps == null)
		{
			return;
		}
		int index = 0;
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			if (index >= tps.Length)
			{
				break;
			}
			connectedTurnable.desiredTurn = tps[index].turn;
			connectedTurnable.desiredTilt = tps[index].tilt;
			index++;
		}
	}

	/// <summary>
	/// Sends desired rather than current values, in the same enumeration order the receivers use.
	/// </summary>
	private TurnablePosition[] BuildTurnablePositions()
	{
		TurnablePosition[] positions = new TurnablePosition[connectedTurnables.Count];
		int index = 0;
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			positions[index].turn = connectedTurnable.desiredTurn;
			positions[index].tilt = connectedTurnable.desiredTilt;
			index++;
		}
		return positions;
	}

	/// <summary>
	/// Mirrors the request when inversions differ (1 - v, so 0.8 becomes 0.2). If the full move
	/// collides, it tries tilt alone with the old turn, then turn alone, and moves nothing if all
	/// three collide.
	/// </summary>
	public void TryToMoveCollisions(float dtr, float dtl, float inv)
	{
		if (inversion == inv)
		{
			if (MovementWouldCollide(dtr, dtl))
			{
				if (MovementWouldCollide(desiredTurn, dtl))
				{
					if (!MovementWouldCollide(dtr, desiredTilt))
					{
						desiredTurn = dtr;
					}
				}
				else
				{
					desiredTilt = dtl;
				}
			}
			else
			{
				desiredTurn = dtr;
				desiredTilt = dtl;
			}
		}
		else if (MovementWouldCollide(0.5f - (dtr - 0.5f), 0.5f - (dtl - 0.5f)))
		{
			if (MovementWouldCollide(desiredTurn, 0.5f - (dtl - 0.5f)))
			{
				if (!MovementWouldCollide(0.5f - (dtr - 0.5f), desiredTilt))
				{
					desiredTurn = 0.5f - (dtr - 0.5f);
				}
			}
			else
			{
				desiredTilt = 0.5f - (dtl - 0.5f);
			}
		}
		else
		{
			desiredTurn = 0.5f - (dtr - 0.5f);
			desiredTilt = 0.5f - (dtl - 0.5f);
		}
	}

	/// <summary>
	/// Mirrors first, then tries the full move and then turn alone. If both collide, it lowers tilt
	/// by one frame step when that is free.
	/// </summary>
	public void TryToMoveCollisionsAI(float dtr, float dtl, float inv)
	{
		if (inversion != inv)
		{
			dtr = 0.5f - (dtr - 0.5f);
			dtl = 0.5f - (dtl - 0.5f);
		}
		if (MovementWouldCollide(dtr, dtl))
		{
			if (MovementWouldCollide(dtr, desiredTilt))
			{
				float loweredTilt = Mathf.Clamp01(desiredTilt - Time.deltaTime * tiltSpeed * GetFiringSlow());
				if (!MovementWouldCollide(desiredTurn, loweredTilt))
				{
					desiredTilt = loweredTilt;
				}
			}
			else
			{
				desiredTurn = dtr;
			}
		}
		else
		{
			desiredTurn = dtr;
			desiredTilt = dtl;
		}
	}

	/// <summary>
	/// Applies the same full, tilt-only, turn-only order to each live collision-checking member,
	/// mirroring for opposite inversion, and returns true in every case.
	/// </summary>
	public bool CheckConnectedCollisions(float dtr, float dtl, float inv)
	{
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			if (!connectedTurnable.checkCollisions || !connectedTurnable.sp.alive)
			{
				continue;
			}
			if (connectedTurnable.inversion == inv)
			{
				if (!connectedTurnable.MovementWouldCollide(dtr, dtl))
				{
					connectedTurnable.desiredTurn = dtr;
					connectedTurnable.desiredTilt = dtl;
				}
				else if (!connectedTurnable.MovementWouldCollide(connectedTurnable.desiredTurn, dtl))
				{
					connectedTurnable.desiredTilt = dtl;
				}
				else if (!connectedTurnable.MovementWouldCollide(dtr, connectedTurnable.desiredTilt))
				{
					connectedTurnable.desiredTurn = dtr;
				}
			}
			else if (!connectedTurnable.MovementWouldCollide(0.5f - (dtr - 0.5f), 0.5f - (dtl - 0.5f)))
			{
				connectedTurnable.desiredTurn = 0.5f - (dtr - 0.5f);
				connectedTurnable.desiredTilt = 0.5f - (dtl - 0.5f);
			}
			else if (!connectedTurnable.MovementWouldCollide(connectedTurnable.desiredTurn, 0.5f - (dtl - 0.5f)))
			{
				connectedTurnable.desiredTilt = 0.5f - (dtl - 0.5f);
			}
			else if (!connectedTurnable.MovementWouldCollide(0.5f - (dtr - 0.5f), connectedTurnable.desiredTilt))
			{
				connectedTurnable.desiredTurn = 0.5f - (dtr - 0.5f);
			}
		}
		return true;
	}

	/// <summary>
	/// With camera control, the angles come from the reference member's geometry but are clamped
	/// against this mount's current values; otherwise the reference's desired values are copied to
	/// the group.
	/// </summary>
	public void AdjustAI(Vector3 dir)
	{
		if (!cameraRefrence.sp.alive)
		{
			FindNewCameraRefrence();
		}
		float dtr;
		float dtl;
		float inv = cameraRefrence.inversion;
		if (cameraControlled)
		{
			cameraRefrence.GetCameraTurn(out dtr, out dtl, dir);
			SpeedClampAdjustments(dtr, dtl, out dtr, out dtl);
		}
		else
		{
			dtr = cameraRefrence.desiredTurn;
			dtl = cameraRefrence.desiredTilt;
		}
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			if (connectedTurnable.checkCollisions)
			{
				connectedTurnable.TryToMoveCollisionsAI(dtr, dtl, inv);
			}
			else if (connectedTurnable.inversion == inv)
			{
				connectedTurnable.desiredTurn = dtr;
				connectedTurnable.desiredTilt = dtl;
			}
			else
			{
				connectedTurnable.desiredTurn = 0.5f - (dtr - 0.5f);
				connectedTurnable.desiredTilt = 0.5f - (dtl - 0.5f);
			}
		}
		timeChanneled += Time.deltaTime;
		if (timeChanneled > 0.1f)
		{
			timeChanneled = 0f;
			// Sent through the pilot's command component, keyed by the reference member's part
			// number.
			sm.pilot.GetComponent<commands>().CallCmdSetTurnableBatch(sm.gameObject, cameraRefrence.sp.partNum, BuildTurnablePositions());
		}
	}

	/// <summary>
	/// Probes a three-degree step toward the request, not the whole move. It rotates the transforms
	/// temporarily, box-tests each collider, then restores the rotations and re-enables the hidden
	/// colliders. No motion means no collision.
	/// </summary>
	public bool MovementWouldCollide(float dtr, float dtl)
	{
		if (dtr == turn && dtl == tilt)
		{
			return false;
		}
		foreach (Collider collider in collidersToHide)
		{
			collider.enabled = false;
		}
		Quaternion turnRotation = turnTransform.localRotation;
		Quaternion tiltRotation = tiltTransform.localRotation;
		if (dtr != turn)
		{
			if (loopInput)
			{
				// For looping turns, a gap over half a turn flips direction. Example: turn 0.9
				// toward 0.1 gives -0.8, so the probe steps upward past 1.
				float step = dtr - turn;
				if (Mathf.Abs(step) > 0.5f)
				{
					step = -step;
				}
				step = Mathf.Sign(step);
				turnTransform.localRotation = Quaternion.Euler(0f, (step * oneDegreeTurn * 3f + turn) * 360f, 0f) * turn0;
			}
			else
			{
				// Slerp clamps its parameter, so near an end the probe stays at the limit.
				turnTransform.localRotation = Quaternion.Slerp(turn0, turn1, Mathf.Sign(dtr - turn) * oneDegreeTurn * 3f + turn);
			}
		}
		if (dtl != tilt)
		{
			tiltTransform.localRotation = Quaternion.Slerp(tilt0, tilt1, Mathf.Sign(dtl - tilt) * oneDegreeTilt * 3f + tilt);
		}
		bool collides = false;
		foreach (BoxCollider boxCollider in collidersToCheck)
		{
			Vector3 center = boxCollider.transform.position + boxCollider.transform.TransformVector(boxCollider.center);
			// Half extents scale by the x component of lossyScale only, so the boxes assume
			// uniform scale.
			Vector3 halfExtents = boxCollider.size * (boxCollider.transform.lossyScale.x / 2f);
			collides |= Physics.CheckBox(center, halfExtents, boxCollider.transform.rotation, collisionLayer);
		}
		turnTransform.localRotation = turnRotation;
		tiltTransform.localRotation = tiltRotation;
		foreach (Collider collider in collidersToHide)
		{
			collider.enabled = true;
		}
		return collides;
	}

	/// <summary>
	/// Sets this mount's targets; connectable mounts also copy them to every member, mirrored for
	/// opposite inversion.
	/// </summary>
	public void SetTurn(TurnablePosition tp)
	{
		desiredTurn = tp.turn;
		desiredTilt = tp.tilt;
		if (!connect)
		{
			return;
		}
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			if (connectedTurnable.inversion == inversion)
			{
				connectedTurnable.desiredTurn = desiredTurn;
				connectedTurnable.desiredTilt = desiredTilt;
			}
			else
			{
				connectedTurnable.desiredTurn = -(desiredTurn - 0.5f) + 0.5f;
				connectedTurnable.desiredTilt = -(desiredTilt - 0.5f) + 0.5f;
			}
		}
	}

	public void SetTurnBatch(TurnablePosition[] tp)
	{
		if (tp == null)
		{
			return;
		}
		int index = 0;
		foreach (Turnable connectedTurnable in connectedTurnables)
		{
			if (index >= tp.Length)
			{
				break;
			}
			connectedTurnable.desiredTurn = tp[index].turn;
			connectedTurnable.desiredTilt = tp[index].tilt;
			index++;
		}
	}

	public override void ActivateAbortion(playercontrol activator)
	{
		base.ActivateAbortion(activator);
		// Sends a final batch only when the targets changed since StartChannel, then requests the
		// dismount.
		if (desiredTurn - startTurn != 0f || desiredTilt - startTilt != 0f)
		{
			playercontrol.localPC.cmds.CallCmdSetTurnableBatch(sm.gameObject, sp.partNum, BuildTurnablePositions());
		}
		activator.cmds.CallCmdDismountTurnable(sm.gameObject, sp.partNum);
	}

	public override string GetNote()
	{
		if (channelling)
		{
			return channelingNote;
		}
		return activateText;
	}

	public override void CrosshairEffects()
	{
		if (!liteCrosshairControl)
		{
			base.CrosshairEffects();
		}
	}

	/// <summary>
	/// Shows the control tooltip for 5 s unless lite crosshair control is on, records the starting
	/// targets and resets the send timer before asking to mount.
	/// </summary>
	protected override void StartChannel()
	{
		if (!liteCrosshairControl)
		{
			string toolTip = cameraControlled ? channelingToolTipCameraControl : channelingToolTip;
			if (canFireGroup)
			{
				toolTip += "\nLMB: Fire";
			}
			CrosshairManager.crosshair.SetToolTip(toolTip, 5f, persistent: false);
			CrosshairManager.crosshair.actText.text = channelingNote;
		}
		else
		{
			CrosshairManager.crosshair.actText.text = string.Empty;
		}
		timeChanneled = 0f;
		startTurn = desiredTurn;
		startTilt = desiredTilt;
		playercontrol.localPC.cmds.CallCmdMountTurnable(sm.gameObject, sp.partNum);
	}

	private void OnDestroy()
	{
		if (transformHelper)
		{
			Destroy(transformHelper.gameObject);
		}
	}

	/// <summary>
	/// Returns the aim height for the flatter launch angle: slope = (v² - sqrt(v⁴ - g(g·x² +
	/// 2·y·v²))) / (g·x). Example: v 10, g 10, x 10, y 0 gives slope 1, so it aims 10 up (45
	/// degrees).
	/// </summary>
	private static float GetDropAdjustment(float dropRate, float speed, Vector3 worldSpaceTargetDirection)
	{
		float speedSquared = speed * speed;
		float speedToTheFourth = speedSquared * speedSquared;
		float y = worldSpaceTargetDirection.y;
		worldSpaceTargetDirection.y = 0f;
		float magnitude = worldSpaceTargetDirection.magnitude;
		float launchSlope = (speedSquared - Mathf.Sqrt(speedToTheFourth - dropRate * (dropRate * magnitude * magnitude + 2f * y * speedSquared))) / (dropRate * magnitude);
		return magnitude * launchSlope;
	}
}
