/*
 * Drives the Animator's Blend parameter from the root ship's pressure ratio, and removes itself
 * and the Animator when there is no local player control.
 */
using UnityEngine;

public class manometer : MonoBehaviour
{
    private shipManager ship;
    public Animator controller;
    public float dampTime;
    private int blendHash;

    void Start()
    {
        if (!playercontrol.localPC)
        {
            Destroy(this);
            enabled = false;
            Destroy(controller);
            return;
        }

        ship = transform.root.GetComponent<shipManager>();
        blendHash = Animator.StringToHash("Blend");
    }

    void Update()
    {
        // Blend reaches 0.49 when pressureReq equals pressureMax, and a zero pressureMax skips the
        // update.
        if(ship.pressureMax > 0)
            controller.SetFloat(blendHash, (float)ship.pressureReq / ship.pressureMax * .49f, dampTime, Time.deltaTime);
    }
}
