using UnityEngine;

/// <summary>
/// A spotlight on a Turnable mount: the player aiming the mount switches it with the left mouse
/// button, and everyone follows through CmdSendLightState.
/// </summary>
public class TurnableSpotlight : MonoBehaviour
{
    public GameObject lightObject;
    [System.NonSerialized] public bool on;
    Turnable turnable;

    void Awake()
    {
        turnable = GetComponent<Turnable>();
        shipPart sp = GetComponent<shipPart>();
        // Entry 21 marks the light as on.
        sp.syncState += m =>
        {
            if (on)
            {
                m.AddEntry(sp.partNum, 21, 0);
            }
        };
    }

    public void Toggle(bool s)
    {
        on = s;
        lightObject.SetActive(s);
    }

    public void SpotlightOn()
    {
        Toggle(true);
    }

    void Update()
    {
        if (turnable.channelling && Activatable.localChannel == turnable && UniversalInput.currentInput.GetButtonDown(UniversalControl.leftClick))
        {
            playercontrol.localPC.cmds.CallCmdSendLightState(turnable.sm.gameObject, turnable.sp.partNum, !on);
        }
    }
}
