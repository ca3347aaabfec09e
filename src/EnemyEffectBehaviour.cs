using UnityEngine;

/// <summary>
/// Fires the EnemyEffect on the same Animator object each time this state is entered.
/// </summary>
public class EnemyEffectBehaviour : StateMachineBehaviour
{
    private EnemyEffect EnemyEffectManager;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        startEffect(animator);
    }

    private void startEffect(Animator animator)
    {
        if (EnemyEffectManager == null)
        {
            // The lookup is cached after the first entry. A missing EnemyEffect component throws
            // on the next line.
            EnemyEffectManager = animator.GetComponent<EnemyEffect>();
        }
        EnemyEffectManager.StartEffect();
    }
}
