/*
 * Rotates target away from the local rotation it had when the event started, reaching the full
 * angles at the end. OnStart must run first, because OnUpdate and OnReverse both build on that
 * stored rotation.
 */
using System;
using UnityEngine;

/// <summary>
/// Turns target by the euler angles (local axes) over the event's duration.
/// </summary>
[Serializable]
public class RotateObject : TimeLineEvent
{
    public Transform target;
    public Vector3 angles;
    public EaseFunctions.EaseType easeType = EaseFunctions.EaseType.Linear;

    Quaternion startRotation;

    public override void OnStart()
    {
        if (target != null)
        {
            startRotation = target.localRotation;
        }
    }

    public override void OnUpdate(float time, float deltaTime)
    {
        if (target != null)
        {
            // The start rotation is multiplied on the left, so the turn is about target's own
            // axes. For example, angles (0,90,0) at progress 0.5 give 45° about its local y.
            target.localRotation = startRotation * Quaternion.Euler(angles * Progress(time, easeType));
        }
    }

    public override void OnReverse()
    {
        if (target != null)
        {
            target.localRotation = startRotation;
        }
    }
}
