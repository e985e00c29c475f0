/*
 * Ties one engine part to its ship's pressure budget: on initialize it joins the ship's engine
 * list and adds its pressure to the ship's maximum, and on disable it leaves the list, drops smoke
 * and has the ship recheck whether it is disabled. Each physics step it checks whether the exhaust
 * point is below sea level. It removes its effectiveness-scaled pressure when the exhaust
 * submerges and restores it when it surfaces, and the submerged flag limits each change to one per
 * transition. Damage events rescale the pressure contribution.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class engine : MonoBehaviour
{
    private void Awake()
    {
        partData.initialize += initProps;
        partData.disablePart += disableSpecial;
        partData.SubscribeDamageEvent(damageEngine);
        // Submersible engines turn the component off, so FixedUpdate never runs and a submerged
        // exhaust never costs them pressure.
        if (submersible)
        {
            enabled = false;
        }
    }

    public void initProps()
    {
        ship = partData.sm;
        if (ps)
        {
            psEmits = ps.emission;
        }
        ship.sProps.engines.Add(this);
        ship.pressureMax += partData.props.pressure;
        ship.sProps.AddEngineOnShip();
        if (!NetworkClient.active && ps)
        {
            Destroy(ps.gameObject);
        }
    }

    private void OnDestroy()
    {
        if (ps)
        {
            Destroy(ps.gameObject);
        }
    }

    public void disableSpecial()
    {
        ship.sProps.engines.Remove(this);
        if (smokeScreenPrefab && ship.qualityLevel < 3 && ship.isClient)
        {
            Destroy(Instantiate(smokeScreenPrefab, transform.TransformPoint(partData.props.COMOff), Quaternion.identity), 35f);
            if (ship.qualityLevel < 2)
            {
                ship.PlayEngineDestroyedSound(transform.position);
            }
        }
        ship.sProps.RemoveEngineOnShip();
        if (ps)
        {
            // Unparenting, activating and stopping the system lets the smoke already emitted play
            // out instead of vanishing with the part.
            ps.transform.parent = null;
            ps.gameObject.SetActive(true);
            ps.Stop();
        }
        ship.CheckIfDisabled();
    }

    private bool ExhaustUnderWater()
    {
        if (ship.qualityLevel < 2)
        {
            return exhaustPoint.position.y < GMData.GMDataScript.GetSeaLevel(exhaustPoint.position);
        }
        return exhaustPoint.position.y < GMData.GMDataScript.GetBaseSeaLevel();
    }

    private void CheckForClearExhaust()
    {
        if (!submerged)
        {
            if (ps)
            {
                if (ship.pressureMax > 0)
                {
                    // The rate is 8 times demand over maximum, capped at 1.5, plus 1.5: demand 50
                    // against a maximum of 100 gives 8 * 0.5 + 1.5 = 5.5, and demand at 1.5 times
                    // the maximum or more gives 13.5.
                    psEmits.rateOverTimeMultiplier = 8f * Mathf.Clamp((float)ship.pressureReq / ship.pressureMax, 0f, 1.5f) + 1.5f;
                }
                else
                {
                    psEmits.rateOverTimeMultiplier = 0f;
                }
            }
            if (ExhaustUnderWater())
            {
                ship.pressureMax -= (int)((float)partData.props.pressure * partData.effectiveness);
                if (ps)
                {
                    psEmits.rateOverTimeMultiplier = 0f;
                }
                submerged = true;
            }
        }
        else if (!ExhaustUnderWater())
        {
            submerged = false;
            ship.pressureMax += (int)((float)partData.props.pressure * partData.effectiveness);
        }
    }

    private void FixedUpdate()
    {
        CheckForClearExhaust();
    }

    public void DropSmokeScreen()
    {
        if (smokeScreenPrefab && ship.qualityLevel < 3 && ship.isClient)
        {
            Destroy(Instantiate(smokeScreenPrefab, transform.TransformPoint(partData.props.COMOff), Quaternion.identity), 35f);
        }
    }

    public void damageEngine(int damage)
    {
        if (!submerged)
        {
            // a is the fraction after the hit and b rebuilds the one before it from hp + damage;
            // each is doubled and capped at 1. With pressure 100, maxHp 100, hp + damage of 80 and
            // hpPercent() at 0.4, the ship loses 100 and regains 80. This is skipped while
            // submerged, because that contribution has already been removed.
            float a = Mathf.Clamp01(2f * partData.hpPercent());
            float b = Mathf.Clamp01(2f * (float)(partData.hp + damage) / (float)partData.props.maxHp);
            ship.pressureMax -= (int)((float)partData.props.pressure * b);
            ship.pressureMax += (int)((float)partData.props.pressure * a);
        }
    }

    public shipPart partData;

    public ParticleSystem ps;

    public ParticleSystem.EmissionModule psEmits;

    private shipManager ship;

    [SerializeField]
    private Transform exhaustPoint;

    public bool submerged = false;

    private const float baseEmit = 1.5f;

    private const float emitScaling = 13.5f;

    private const float minEmit = 0f;

    private const float maxEmit = 2f;

    public bool canSmoke;

    [SerializeField]
    private bool submersible = false;

    [SerializeField]
    private GameObject smokeScreenPrefab;
}
