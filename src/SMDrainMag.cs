using UnityEngine;

/// <summary>
/// On a cannon animator's fire and early-reload states: a shot takes one from the "Magazine" count,
/// an early reload (drainAll) empties it.
/// </summary>
public class SMDrainMag : StateMachineBehaviour
{
    public fixedCannon fc;
    public bool drainAll;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("Magazine", drainAll ? 0 : Mathf.Max(fc.GetAmmo() - 1, 0));
    }
}
