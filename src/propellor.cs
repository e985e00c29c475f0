/*
 * Propeller parts drive ship thrust. On the part's initialize event, InitProps links to the ship,
 * subscribes a pressure draw and sorts the thrust axis into forward, side or vertical. Each of
 * these adds to shared sProps totals, which disableSpecial takes back. SpoolToDesiredSpeed ramps
 * speedMod toward a demanded power. GetThrust turns speedMod into a thrust vector and a normalised
 * share of ship.totalRelativeRawForce. Update spins the blades. ship is only set in InitProps, so
 * GetThrust, Update and disableSpecial need it to have run first.
 */
using UnityEngine;

public class propellor : MonoBehaviour
{
	[SerializeField]
	private int spoolSpeed = 2;

	public int speedMod;

	[SerializeField]
	public bool excludeAudio = true;

	public shipPart partData;

	private shipManager ship;

	[SerializeField]
	private Animator a;

	public Vector3 thrustDirection;

	public Vector3 thrustOff;

	public int aSpeed;

	public int sideMode;

	[SerializeField]
	private int pressureDraw;

	private int maxSpeed = 150;

	private int maxForwardSpeed = 150;

	private int maxReverseSpeed = 50;

	private Vector3 thrustContribution;

	public Vector3 thrust;

	[SerializeField]
	private int thrustForce;

	public Vector3 localThrustPoint;

	[SerializeField]
	private bool usesAnimator;

	[SerializeField]
	private Transform propBladeTransform;

	[SerializeField]
	private float spinSpeed = 10f;

	private bool playingAnimation = true;

	private void Awake()
	{
		aSpeed = Animator.StringToHash("Speed");
		partData.initialize += InitProps;
		partData.disablePart += disableSpecial;
		// True only when an Animator is assigned, which picks between animator-driven and
		// transform-driven blade spin.
		usesAnimator = a;
	}

	private void Start()
	{
		// With no local player but a CellManager, the animator is removed and the component
		// disabled, so Update never runs.
		if (!playercontrol.localPC && CellManager.cellManager && a)
		{
			Object.Destroy(a);
			enabled = false;
		}
	}

	private void GetPressureDraw(ref int draw)
	{
		// Pressure is drawn only while the propeller turns, meaning speedMod is nonzero.
		draw += ((speedMod != 0) ? pressureDraw : 0);
	}

	public void InitProps()
	{
		ship = partData.sm;
		ship.SubscribeDraw(GetPressureDraw);
		ship.sProps.propCount++;
		Quaternion localRotation = transform.localRotation;
		// Direction and thrust point are moved into the parent's space via the part's local
		// rotation and position.
		thrustDirection = localRotation * thrustDirection;
		localThrustPoint = transform.localPosition + localRotation * thrustOff;
		// Blades on the negative-x side without an animator are mirrored and spin reversed.
		// Backward-facing thrust reverses the spin once more.
		if (localThrustPoint.x < 0f && !usesAnimator)
		{
			spinSpeed *= -1f;
			propBladeTransform.localScale = new Vector3(-1f, 1f, 1f);
		}
		if (thrustDirection.z < 0f)
		{
			spinSpeed *= -1f;
		}
		ship.propSpin.Play();
		shipProps sProps = ship.sProps;
		// Axes are tested z, then x, then y at 0.9. A direction matching none joins no bucket and
		// keeps sideMode 0. Torque is force times lever arm, e.g. 1000 at x = 2 adds 2000.
		if (Mathf.Abs(thrustDirection.z) > 0.9f)
		{
			sProps.thrustParts.Add(this);
			sProps.thrustPartsCt++;
			ship.pressureReq += partData.props.pressureDraw;
			sProps.PropellorTorque += (float)thrustForce * Mathf.Abs(localThrustPoint.x);
			sProps.PropellorThrust += thrustForce;
			if (localThrustPoint.x > 0.5f)
			{
				sProps.canPointTurn = true;
			}
		}
		else if (Mathf.Abs(thrustDirection.x) > 0.9f)
		{
			sideMode = 1;
			sProps.thrustParts.Add(this);
			sProps.thrustPartsCt++;
			ship.pressureReq += partData.props.pressureDraw;
			sProps.PropellorTorque += (float)thrustForce * Mathf.Abs(localThrustPoint.x);
			if (thrustDirection.x < 0f)
			{
				// For a thruster facing negative x the limits swap, so forward is capped at 50 and
				// reverse at 150.
				int oldForwardSpeed = maxForwardSpeed;
				maxForwardSpeed = maxReverseSpeed;
				maxReverseSpeed = oldForwardSpeed;
			}
		}
		else if (Mathf.Abs(thrustDirection.y) > 0.9f)
		{
			sideMode = 2;
			sProps.thrustParts.Add(this);
			sProps.thrustPartsCt++;
			ship.pressureReq += partData.props.pressureDraw;
			ship.sProps.ballastThrust += thrustForce;
			if (thrustDirection.y < 0f)
			{
				int oldForwardSpeed = maxForwardSpeed;
				maxForwardSpeed = maxReverseSpeed;
				maxReverseSpeed = oldForwardSpeed;
			}
		}
		// Components are made positive here, so from now on speedMod's sign alone carries the
		// direction.
		thrustDirection.x = Mathf.Abs(thrustDirection.x);
		thrustDirection.y = Mathf.Abs(thrustDirection.y);
		thrustDirection.z = Mathf.Abs(thrustDirection.z);
	}

	public void GetThrust()
	{
		// Example: direction (0,0,1), speedMod 75, thrustForce 200 gives 15000; the relative force
		// adds 15000/150 = 100 and thrust ends at 100. speedMod -25 gives -5000/50 = -100 relative
		// force.
		thrust = thrustDirection * (float)(speedMod * thrustForce);
		ship.totalRelativeRawForce += thrust / (float)((speedMod > 0) ? maxForwardSpeed : maxReverseSpeed);
		thrust /= maxSpeed;
	}

	public void disableSpecial()
	{
		ship.UnsubscribeDraw(GetPressureDraw);
		ship.sProps.propCount--;
		// Only a part InitProps put in a bucket takes its bucket's share back.
		if (ship.sProps.thrustParts.Remove(this))
		{
			ship.sProps.thrustPartsCt--;
			// Mirrors InitProps: vertical units return ballast thrust, side units return torque
			// only, and forward units return torque and thrust.
			if (sideMode == 2)
			{
				ship.sProps.ballastThrust -= thrustForce;
			}
			else
			{
				ship.sProps.PropellorTorque -= (float)thrustForce * Mathf.Abs(localThrustPoint.x);
				if (sideMode == 0)
				{
					ship.sProps.PropellorThrust -= thrustForce;
				}
			}
		}
	}

	public void SpoolToDesiredSpeed(int desiredPower)
	{
		// Moves at most spoolSpeed per call, then clamps to the limits. Example: from 0 toward 100
		// with spoolSpeed 2 gives 2. Demanding -80 stops at -50.
		speedMod += Mathf.Clamp(desiredPower - speedMod, -spoolSpeed, spoolSpeed);
		speedMod = Mathf.Clamp(speedMod, -maxReverseSpeed, maxForwardSpeed);
	}

	private void Update()
	{
		if (usesAnimator)
		{
			if (playingAnimation)
			{
				// Above quality level 2 the animator is switched off. It comes back once the level
				// drops below 3.
				a.SetFloat(aSpeed, ship.efficiency * (float)speedMod * 10f * spinSpeed);
				if (ship.qualityLevel > 2)
				{
					a.enabled = false;
					playingAnimation = false;
				}
			}
			else if (ship.qualityLevel < 3)
			{
				a.enabled = true;
				playingAnimation = true;
			}
		}
		else
		{
			// Scaling by deltaTime*60 keeps spin rate independent of frame rate; at 60 fps it is
			// one step per frame.
			propBladeTransform.Rotate(0f, 0f, spinSpeed * ship.efficiency * (float)speedMod * Time.deltaTime * 60f, Space.Self);
		}
	}
}
