/*
 * Records an animator's transform pose and root-motion setting when a timeline event starts, and
 * puts them back later. OnStart takes the snapshot. OnReverse restores position, rotation and
 * applyRootMotion. OnEnd restores only applyRootMotion and keeps the pose the animation reached.
 * OnUpdate does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Experimental.Director;

[Serializable]
public class AnimatorEvent : TimeLineEvent
{
    public AnimatorEvent.EventType eventType;
    public float animationSpeed = 1f;
    public AnimationClip animationClip;
    public RuntimeAnimatorController animController;
    public Animator animator;
    public bool applyRootMotion;
    /// <summary>
    /// Captured in OnStart and written back by both OnEnd and OnReverse.
    /// </summary>
    private bool wasRootMotion;
    private RuntimeAnimatorController oldAnimatorController;
    private AnimationClipPlayable playable;
    private Vector3 lastPosition;
    private Quaternion lastRotation;

    public override void OnStart()
    {
        if (this.animator == null)
        {
            // With no animator, nothing is captured, so the snapshot fields keep their defaults.
            return;
        }
        this.lastPosition = this.animator.transform.position;
        this.lastRotation = this.animator.transform.rotation;
        this.wasRootMotion = this.animator.applyRootMotion;
    }

    public override void OnUpdate(float time, float deltaTime)
    {
    }

    public override void OnEnd()
    {
        // The pose is read before root motion is switched back and reassigned after it, so the
        // object stays where the event left it rather than at its starting pose.
        Transform transform = this.animator.transform;
        Vector3 position = transform.position;
        Quaternion rotation = transform.rotation;
        this.animator.applyRootMotion = this.wasRootMotion;
        transform.position = position;
        transform.rotation = rotation;
    }

    public override void OnReverse()
    {
        // Reversing returns to the pose captured in OnStart, undoing any movement made during the
        // event.
        this.animator.transform.position = this.lastPosition;
        this.animator.transform.rotation = this.lastRotation;
        this.animator.applyRootMotion = this.wasRootMotion;
    }

    public enum EventType
    {
        Clip,
        Controller
    }
}
