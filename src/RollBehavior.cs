/*
 * Sends FinishRolling to the animated object once per state visit, on exit. The message needs no
 * receiver. endRolling is reset on each enter so every new roll reports again.
 */
using UnityEngine;

public class RollBehavior : StateMachineBehaviour {

    public float allowMovementAt = 0.75f;
    private bool endRolling;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        endRolling = false;
    }
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!endRolling)
        {
            animator.gameObject.SendMessage("FinishRolling", SendMessageOptions.DontRequireReceiver);
            endRolling = true;
        }
    }
}
