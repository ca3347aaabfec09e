/*
 * On entering its state, clears the character's stunned flag, the Stunned bool and the Knockdown
 * integer. The Down integer is reset only when the character is the player.
 */
using UnityEngine;
using Invector;

public class ResetStunBehavior : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        vCharacter character = animator.GetComponent<vCharacter>();
        character.stunned = false;
        animator.SetBool(AnimatorStatics.Stunned, false);
        animator.SetInteger(AnimatorStatics.Knockdown, 0);
        if (character.isPlayer)
            animator.SetInteger(AnimatorStatics.Down, 0);
    }
}
