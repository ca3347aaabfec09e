using UnityEngine;

/// <summary>
/// this helper sets the weight of the named animator layer
/// while the animator is in this state and resets it to zero on exit.
/// </summary>
public class SetLayerWeight : StateMachineBehaviour
{
    public float layerWeight;

    public string layer;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // GetLayerIndex returns -1 for an unknown layer name.
        animator.SetLayerWeight(animator.GetLayerIndex(layer), layerWeight);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Exiting always sets zero, not the weight the layer had before.
        animator.SetLayerWeight(animator.GetLayerIndex(layer), 0);
    }
}
