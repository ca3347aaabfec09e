/*
 * Keeps a character stunned for as long as the StunTime animator float says. stunTime starts at
 * minus the clip length, so counting only begins after one full play of the state. For example, a
 * 1.5 s clip with StunTime 2 ends the stun 3.5 s after entry. After that, the Stunned bool is
 * cleared when not in a transition. With resetStun, the character flag and the bool are also
 * cleared, and cleared again on exit.
 */
using UnityEngine;
using Invector;

public class Stunned : StateMachineBehaviour
{
    public float handIkFadeOutSpeed = 2f;
    public float handIkFadeInSpeed = 2f;
    public bool resetStun = true;
    protected IKHands ikHands;
    private float stunTime;
    vCharacter character;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        stunTime = -stateInfo.length;
        character = animator.GetComponent<vCharacter>();
        character.stunned = true;
        animator.SetBool(AnimatorStatics.Stunned, true);
    }
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        stunTime += Time.deltaTime;
        if (stunTime >= animator.GetFloat(AnimatorStatics.StunTime))
        {
            if (!animator.IsInTransition(layerIndex))
                animator.SetBool(AnimatorStatics.Stunned, false);

            if (resetStun)
            {
                character.stunned = false;
                animator.SetBool(AnimatorStatics.Stunned, false);
            }
        }
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (resetStun)
        {
            character.stunned = false;
            animator.SetBool(AnimatorStatics.Stunned, false);
        }
    }
}
