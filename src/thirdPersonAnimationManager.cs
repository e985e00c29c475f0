using UnityEngine;

// Plays another player's actions on their third-person model, as the commands mirror them.
public class thirdPersonAnimationManager : TpAttachmentManager
{
    public Animator anim;
    public GameObject model;
    public Transform grapplingHook;

    public override void rightHandGrip(bool grip, int tool)
    {
        base.rightHandGrip(grip, tool);
        anim.SetInteger("tool", activeToolID);
    }

    public void PrimaryAttack()
    {
        anim.SetTrigger("primaryAttack");
    }

    public void SecondaryAttack()
    {
        anim.SetTrigger("secondaryAttack");
    }

    // The held gun turns to the target before the shot plays.
    public void FireRevolver(Vector3 target)
    {
        if (activeToolID > -1)
            tools[activeToolID].transform.LookAt(target);
        anim.SetTrigger("fireRevolver");
    }

    public void StartGrapplingGunFire()
    {
        anim.SetTrigger("grappleFire");
    }

    public void FireGrapplingGun(Vector3 pos, Vector3 dir)
    {
        grapplingHook.position = pos;
        grapplingHook.rotation = Quaternion.LookRotation(dir);
        grapplingHook.gameObject.SetActive(true);
    }

    // Shows (true) or hides (false) the model: shown while alive and visible.
    public void Disable(bool show)
    {
        model.SetActive(show);
    }

    public void OverrideAnimation(int animation)
    {
        anim.SetInteger("override", animation);
    }
}
