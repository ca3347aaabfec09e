using UnityEngine;

/// <summary>
///  Script to enable and disable immunity via Animator
/// </summary>

public class ImmunityBehaviour : StateMachineBehaviour
{
    private Enemy enemy;

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Immunity lasts exactly while the animator is in this state: set on enter, cleared on
        // exit.
        SetImmunity(animator);
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ResetImmunity(animator);
    }

    void SetImmunity(Animator animator)
    {
        if (enemy == null)
        {
            // The Enemy on the animator's object is fetched once and cached for later calls.
            enemy = animator.GetComponent<Enemy>();
        }
        enemy.SetImmunity();
    }

    void ResetImmunity(Animator animator)
    {
        if (enemy == null)
        {
            enemy = animator.GetComponent<Enemy>();
        }
        enemy.ResetImmunity();
    }
}
