using UnityEngine;

public class vRandomAttackBehaviour : StateMachineBehaviour
{
    public int attackCount;

    /// <summary>
    /// when Animator enter the attack animation, randomize "RandomAttack" ID and cache it for Upper Body Animation
    /// </summary>    
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // The integer Range excludes attackCount, so an attackCount of 3 yields 0, 1 or 2.
        animator.SetInteger("RandomAttack", Random.Range(0, attackCount));
    }
}
