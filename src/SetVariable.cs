/*
 * Writes a fixed value to a named Animator integer on state enter (on by default) and/or on exit.
 */
using UnityEngine;

public class SetVariable : StateMachineBehaviour
{
    public string variable;
    public int value;
    public bool onExit;
    public bool onEnter = true;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(onEnter)
            animator.SetInteger(variable, value);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(onExit)
            animator.SetInteger(variable, value);
    }
}
