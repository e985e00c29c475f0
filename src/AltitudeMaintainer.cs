/*
 * Holds the ship at a captured height with a proportional-integral lift controller while the
 * part's group is on and this client has authority, writing a clamped command to the ship manager
 * each physics step; it also adds a pressure draw while the group is on, and disabling the part
 * releases the hold and the draw.
 */
using UnityEngine;
public class AltitudeMaintainer : MonoBehaviour
{
    private shipManager sm;
    [SerializeField]
    private shipPart sp;
    [SerializeField]
    private int pressureDraw = 50;

    private bool maintain;
    private float maintainAt = 100f;

    [SerializeField]
    private float pGain;
    [SerializeField]
    private float iGain;
    private float eTotal;

    private float e;

    void Start()
    {
        sm = sp.sm;
        sm.SubscribeDraw(GetPressureDraw);
        sp.disablePart += DisableSelf;
    }

    private void DisableSelf()
    {
        if (maintain) { sm.maintainAltitude = false; }
        sm.UnsubscribeDraw(GetPressureDraw);
    }

    private void GetPressureDraw(ref int draw)
    {
        if (sm.GetWeaponGroup(sp.groupNum)) { draw += pressureDraw; }
    }

    void FixedUpdate()
    {
        bool hasAuth = sm.HasAuthority();
        maintain = sm.GetWeaponGroup(sp.groupNum) && hasAuth;

        // Retargets on the first held step and on every step with player lift input; the integral
        // is reset only when the last error was above 3 units.
        if ((maintain && !sm.maintainAltitude) || sm.playerInputULift != 0)
        {
            maintainAt = sm.transform.position.y;
            if (Mathf.Abs(e) > 3f) { eTotal = 0f; }
        }
        sm.maintainAltitude = maintain;

        if (hasAuth && maintain)
        {
            float currAlt = sm.transform.position.y;
            e = maintainAt - currAlt;

            float dragFactor = sm.rb.drag / sm.sProps.ballastThrust;
            eTotal += e * dragFactor * iGain;
            eTotal = Mathf.Clamp(eTotal, -1f, 1f);

            sm.altitudeMaintainLift = Mathf.Clamp(e * pGain * dragFactor + eTotal, -1f, 1f);
        }
    }


    private void Reset()
    {
        sp = GetComponent<shipPart>();
        iGain = 0.1f;
        pGain = 500f;
    }
}
