/*
 * On entering its animator state, hands control to the BossBattle3 on the same object. The first
 * entry starts phase 2; later entries check the minion count and call a new wave only once that
 * count has dropped to zero.
 */
using UnityEngine;

public class CallMinionBehaviour : StateMachineBehaviour
{
    private BossBattle3 bossBattle3;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The component lookup is cached on the first entry.
        if(bossBattle3 == null)
        {
            bossBattle3 = animator.GetComponent<BossBattle3>();
        }
        if(animator.GetBool("startPhase2") == false)
        {
            startPhase2(animator);
        }
        else
        {
            callMinion(animator);
        }
    }

    private void startPhase2(Animator animator)
    {
        bossBattle3.startPhase2Combat();
    }
    private void callMinion(Animator animator)
    {
        bossBattle3.CheckMinion();
        if(animator.GetBool("callMinion") == true)
        {
            bossBattle3.callMinion();
        }
       
    }
}
