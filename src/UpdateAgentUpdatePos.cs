/*
 * On entering its state, sets whether the NavMeshAgent moves the transform and whether the capsule
 * collider is enabled, both from inspector values.
 */
using UnityEngine;
using UnityEngine.AI;

public class UpdateAgentUpdatePos : StateMachineBehaviour
{

    public bool wantedUpdateState;
    public bool enableCollider;
    

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<NavMeshAgent>().updatePosition = wantedUpdateState;
        animator.GetComponent<CapsuleCollider>().enabled = enableCollider;
    }
}
