/*
 * Sets the Animator trigger named by stateName when StartAnimationSequence is called.
 */
using UnityEngine;

public class PlaySequenceAnimation : MonoBehaviour
{
    public Animator animator;
    public string stateName;

    public void StartAnimationSequence()
    {
        animator.SetTrigger(stateName);        
    }
}
