using UnityEngine;

/// <summary>
/// Animator state behaviour that asks the boss's BossBattle2 component to raise a barrier each time
/// the state is entered.
/// </summary>
public class BarrierInteractorAIBehaviour : StateMachineBehaviour
{
    private BossBattle2 bossBattle2;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        startBarrier(animator);
    }

    private void startBarrier(Animator animator)
    {
        // The component is looked up once and cached, so later entries skip GetComponent.
        if (bossBattle2 == null)
        {
            bossBattle2 = animator.GetComponent<BossBattle2>();
        }
        bossBattle2.barrierPlay();
    }
}
