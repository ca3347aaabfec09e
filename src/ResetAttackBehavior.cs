/*
 * On entering its animator state, ends the character's current attack and switches off the weapon
 * trails on both hands.
 */
using UnityEngine;
using Invector;

public class ResetAttackBehavior : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<vCharacter>().FinishAttack();
        AnimatorStatics.DisableTrail(animator);
    }

}
