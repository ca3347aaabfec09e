/*
 * On leaving its state, gives position control back to the NavMeshAgent and tells Arianna she is
 * ready to move.
 */
using UnityEngine;

public class SitUp : StateMachineBehaviour {

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<Arianna>().agent.updatePosition = true;
        animator.GetComponent<Arianna>().ReadyToMove();
    }
}
