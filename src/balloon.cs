/*
 * Lift part that, on initialize, adds its lift, drag, buoyancy and count to the ship and keeps a
 * lift-weighted center of lift. Damage events shift the ship's lift and center by the change in
 * the part's factor, and submersible balloons also adjust submersible buoyancy. Disabling only
 * removes it from the list and the count.
 */
using System.Collections.Generic;
using UnityEngine;

public class balloon : MonoBehaviour
{
    public shipPart partData;
    public int lift;
    public static readonly float balloonDragMultiplier = 364000;
    [SerializeField]
    private float dragCoefficient;
    private shipManager sm;
    [SerializeField]
    public Vector3 centerOfLift;
    public float buoyancy;
    public bool submersible;
    
    public float GetDragCoefficient() { return dragCoefficient / balloonDragMultiplier; }

    private void Awake ()
	{
        partData.initialize += initProps;
        partData.disablePart += disableSpecial;

        if (lift > 0) { partData.SubscribeDamageEvent(RecalcLift); }
        if (submersible) { partData.SubscribeDamageEvent(RecalcSubmersibleBuoyancy); }

    }

    public void initProps()
    {
        sm = partData.sm;
        sm.sProps.liftParts.Add(this);
        sm.totalLift += lift;
        sm.BalCt++;
        sm.sProps.startBuoyancy += buoyancy;
        if (lift > 0)
        {
            // Running weighted mean: the center moves toward this balloon by lift over the new
            // total, so 100 added to 300 moves it a quarter of the way.
            sm.CoL += (transform.localPosition + (transform.localRotation * centerOfLift) - sm.CoL) * lift / (float)sm.totalLift;
        }
        if (submersible) { sm.submersibleBuoyancy += buoyancy / 10; }
        sm.rb.drag += lift * GetDragCoefficient();
    }

    public void disableSpecial()
    {
        sm.sProps.liftParts.Remove(this);
        sm.BalCt--;
    }

    /// <summary>
    /// newEff comes from hp plus damage at double rate, so hp at or above half of max gives 1; the
    /// method removes lift times that factor and adds lift times the current effectiveness, moving
    /// the center out and back in by the same weighted mean.
    /// </summary>
    public void RecalcLift(int damage)
    {
        float prevEff = partData.effectiveness;
        float newEff = Mathf.Clamp01(2f * (partData.hp + damage) / partData.props.maxHp);

        sm.totalLift -= (int)(lift * newEff);
        if (sm.totalLift > 0)
        {
            // Inverse of the weighted mean in initProps; a total of zero or less resets the center
            // to zero.
            sm.CoL -= ((transform.localPosition + (transform.localRotation * centerOfLift)) - sm.CoL) * lift * newEff / sm.totalLift;
        }
        else
        {
            sm.CoL = Vector3.zero;
        }

        sm.totalLift += (int)(lift * prevEff);
        if (sm.totalLift > 0)
        {
            sm.CoL += ((transform.localPosition + (transform.localRotation * centerOfLift)) - sm.CoL) * lift * prevEff / sm.totalLift;
        }
        else
        {
            sm.CoL = Vector3.zero;
        }

        sm.CheckIfDisabled();
    }

    public void RecalcSubmersibleBuoyancy(int damage)
    {
        float prevEff = partData.effectiveness;
        float newEff = Mathf.Clamp01(2f * (partData.hp + damage) / partData.props.maxHp);
        
        sm.submersibleBuoyancy -= (buoyancy / 10) * (newEff - prevEff);
    }
}
