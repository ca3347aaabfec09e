/*
 * Moves an animator to a named state on one layer, either cross-fading over crossFadeTime or
 * switching at once. On reverse it plays back the state that was current when the event started.
 */
using System;
using UnityEngine;

[Serializable]
public class MecanimEvent : TimeLineEvent
{
    public Animator animator;
    public string animatorState;
    public int layer;
    public float crossFadeTime = 0.25f;
    public bool blend = true;
    private int originalStateHash;

    public override void OnStart()
    {
        if (this.animator == null)
        {
            return;
        }
        // The full-path hash of the starting state is kept so OnReverse can return to exactly that
        // state.
        this.originalStateHash = this.animator.GetCurrentAnimatorStateInfo(this.layer).fullPathHash;
        if (this.blend)
        {
            this.animator.CrossFadeInFixedTime(this.animatorState, this.crossFadeTime, this.layer);
        }
        else
        {
            this.animator.Play(this.animatorState, this.layer);
        }
    }

    public override void OnEnd()
    {
        if (this.animator == null)
        {
            return;
        }
    }

    public override void OnReverse()
    {
        if (this.animator != null && this.originalStateHash != -1)
        {
            this.animator.Play(this.originalStateHash, this.layer);
        }
    }
}
