using UnityEngine;

/// <summary>
/// Tells its listener the short name hash of every state it is entered with.
/// </summary>
public class AnimatorStateChange : StateMachineBehaviour
{
    public AnimatorStageListener listener;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (listener != null)
        {
            listener.OnAnimatorStateChange(stateInfo.shortNameHash);
        }
    }
}
