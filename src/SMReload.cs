using UnityEngine;

/// <summary>
/// On a cannon animator's reload states: entering one starts the reload (and the long-reload effect
/// on a long reload), leaving it loads the cannon; a long reload may refill the "Magazine" count.
/// </summary>
public class SMReload : StateMachineBehaviour
{
    public fixedCannon fc;
    public int refillMagazine;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        fc.StartReload();
        if (stateInfo.tagHash == fc.longReloadTagHash)
        {
            fc.longReloadStart();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (refillMagazine > 0)
        {
            animator.SetInteger("Magazine", refillMagazine);
        }
        fc.FinishReload();
    }
}
