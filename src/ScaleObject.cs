/*
 * Interpolates target's local scale from the value captured in OnStart to scale, following the
 * eased progress. OnReverse puts the captured scale back.
 */
using System;
using UnityEngine;

/// <summary>
/// Scales target from its current local scale to scale over the event's duration.
/// </summary>
[Serializable]
public class ScaleObject : TimeLineEvent
{
    public Transform target;
    public Vector3 scale = Vector3.one;
    public EaseFunctions.EaseType easeType = EaseFunctions.EaseType.Linear;

    Vector3 startScale;

    public override void OnStart()
    {
        if (target != null)
        {
            startScale = target.localScale;
        }
    }

    public override void OnUpdate(float time, float deltaTime)
    {
        if (target != null)
        {
            // Unclamped, so a progress above 1 would scale past the target value. For example,
            // start (1,1,1), scale (2,2,2) and progress 0.5 give (1.5,1.5,1.5).
            target.localScale = Vector3.LerpUnclamped(startScale, scale, Progress(time, easeType));
        }
    }

    public override void OnReverse()
    {
        if (target != null)
        {
            target.localScale = startScale;
        }
    }
}
