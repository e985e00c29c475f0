using System;
using UnityEngine;

/// <summary>
/// A sail: the wind across it pushes the ship along the sail's normal, scaled by how far it is
/// unfurled and by the part's health. A player holding use on it trims it (A/D turn it within
/// maxAngle, W/S unfurl or furl); letting go shares the trim through CmdSetSailTrim.
/// </summary>
public class Sail : Activatable
{
    public Transform boom;
    public Transform canvas;
    public float maxAngle = 60f;
    public float turnSpeed = 30f;
    public float foldSpeed = 0.5f;
    public float forcePerWind = 100f;
    [NonSerialized] public float desiredAngle;
    [NonSerialized] public float desiredFolded;
    float angle;
    float folded;

    public override void Awake()
    {
        base.Awake();
        channelled = true;
        // Entry 17 carries desiredFolded as float bits.
        sp.syncState += m => m.AddEntry(sp.partNum, 17, BitConverter.ToUInt32(BitConverter.GetBytes(desiredFolded), 0));
    }

    public void SetTrim(float angle, float fold)
    {
        desiredAngle = angle;
        desiredFolded = fold;
    }

    public override void BeingChanneled()
    {
        desiredAngle = Mathf.Clamp(desiredAngle + UniversalInput.currentInput.GetAxisRaw(UniversalControl.moveHorizontal) * turnSpeed * Time.deltaTime, -maxAngle, maxAngle);
        desiredFolded = Mathf.Clamp01(desiredFolded - UniversalInput.currentInput.GetAxisRaw(UniversalControl.moveForward) * foldSpeed * Time.deltaTime);
    }

    public override void ActivateAbortion(playercontrol activator)
    {
        activator.cmds.CallCmdSetSailTrim(sm.gameObject, sp.partNum, desiredAngle, desiredFolded);
    }

    void Update()
    {
        angle = Mathf.MoveTowards(angle, desiredAngle, turnSpeed * Time.deltaTime);
        folded = Mathf.MoveTowards(folded, desiredFolded, foldSpeed * Time.deltaTime);
        boom.localRotation = Quaternion.Euler(0f, angle, 0f);
        canvas.localScale = new Vector3(1f, 1f - folded, 1f);
    }

    void FixedUpdate()
    {
        if (!sm || !sp.alive || !sm.HasAuthority())
        {
            return;
        }
        Vector3 normal = boom.forward;
        Vector3 wind = sm.wind;
        float across = Vector3.Dot(wind - sm.rb.velocity, normal);
        sm.rb.AddForceAtPosition(normal * across * forcePerWind * (1f - folded) * sp.effectiveness, boom.position);
    }
}
