/*
 * Turns target's world rotation from what it had at the event's start toward destination's
 * rotation. The destination is read anew each update, so a moving destination is followed.
 * OnReverse restores the captured start.
 */
using System;
using UnityEngine;

/// <summary>
/// Turns target until it matches destination's rotation, over the event's duration.
/// </summary>
[Serializable]
public class RotateTo : TimeLineEvent
{
    public Transform target;
    public Transform destination;
    public EaseFunctions.EaseType easeType = EaseFunctions.EaseType.Linear;

    Quaternion startRotation;

    public override void OnStart()
    {
        if (target != null)
        {
            startRotation = target.rotation;
        }
    }

    public override void OnUpdate(float time, float deltaTime)
    {
        if (target != null && destination != null)
        {
            // Slerp clamps progress to 0..1, so at 0.5 the result is the halfway rotation. Without
            // a destination, the update changes nothing.
            target.rotation = Quaternion.Slerp(startRotation, destination.rotation, Progress(time, easeType));
        }
    }

    public override void OnReverse()
    {
        if (target != null)
        {
            target.rotation = startRotation;
        }
    }
}
