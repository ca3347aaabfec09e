/*
 * Writes a fixed value to a named Animator bool on state enter, on exit, or both, depending on the
 * flags. With both flags off it does nothing.
 */
using UnityEngine;

/// <summary>
/// Set Animator bool
/// </summary>
public class SetAnimatorBool : StateMachineBehaviour {
    public string paramName;
    public bool value;
    public bool onEnter;
    public bool onExit;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (onEnter)
        { 
            animator.SetBool(paramName, value);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (onExit)
        {
            animator.SetBool(paramName, value);
        }
    }

}
