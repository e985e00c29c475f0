/*
 * Vertical thruster that pushes along the ship's up axis by the lift input when its group is on.
 * On initialize it registers with the ship's thrust list, its ballast total and its pressure draw,
 * and on disable it removes them. GetThrust adds the raw force to the ship total and then scales
 * thrust by vertical velocity; submerged-only parts give nothing above sea level.
 */
using System.Collections.Generic;
using UnityEngine;

public class ballast : MonoBehaviour
{
    public shipPart partData;
    public int lift;

    private shipManager ship;
    [SerializeField]
    private int pressureDraw;

    public float power;
    public Vector3 thrust;
    private Vector3 limitedThrust;
    public Vector3 localThrustLocation;

    [SerializeField]
    private bool mustBeSumberged;
    public bool inv;

	private void Awake ()
	{
		partData = GetComponent<shipPart>();
        partData.initialize += initProps;
        partData.disablePart += disableSpecial;
	}

    void GetPressureDraw(ref int draw)
    {
        // Draws pressure only while output is nonzero, in either direction.
        draw += pressureDraw * (power != 0 ? 1 : 0);
    }

    public void initProps()
    {
        ship = partData.sm;
        ship.SubscribeDraw(GetPressureDraw);
        ship.sProps.uThrustParts.Add(this);
        ship.sProps.ballastThrust += lift;
        localThrustLocation = transform.localPosition + (transform.localRotation * partData.props.COMOff);
    }

    public void GetThrust()
    {
        if (mustBeSumberged)
        {
            Vector3 position = transform.TransformPoint(partData.props.COMOff);
            if (GMData.GMDataScript.GetAboveSeaLevel(position))
            {
                power = 0;
                thrust = Vector3.zero;
                return;
            }
        }
        power = ship.uLift * (ship.GetWeaponGroup(partData.groupNum) ? 1 : 0) * (inv ? -1 : 1);
        thrust = ship.localUp * (lift * power * partData.effectiveness);
        ship.totalRelativeRawForce += thrust;

        // Scaled after the raw total is recorded: 20 minus vertical speed in the push direction,
        // so pushing up while rising at 5 gives 15 and while falling at 5 gives 25.
        thrust *= 20f - ship.worldYVelocity * Mathf.Sign(power);
    }

    public void disableSpecial()
    {
        ship.UnsubscribeDraw(GetPressureDraw);
        ship.sProps.uThrustParts.Remove(this);
        ship.sProps.ballastThrust -= lift;
    }
}
