/*
 * Fires one of two fixed Animator triggers on request: one for the cinematic loop transition and
 * one to advance to the next animation.
 */
using UnityEngine;

public class CinematicManager : MonoBehaviour
{
    public Animator animator;

    public void TransitionLoopTrue()
    {
        animator.SetTrigger("TransitionLoopCinematic");
    }
    public void NextAnimation()
    {
        animator.SetTrigger("NextAnimation");
    }
}
