/*
 * Clears the isWait animator bool whenever its state is entered.
 */
using UnityEngine;

public class WaitAIBehaviour : StateMachineBehaviour  {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(AnimatorStatics.isWait,false);
    }
}
