/*
 * Timeline event that slides a transform along a world-space offset, eased by easeType, from
 * wherever it stands when the event starts.
 */
using System;
using UnityEngine;

/// <summary>
/// Moves target by offset (world space) over the event's duration.
/// </summary>
[Serializable]
public class MoveObject : TimeLineEvent
{
    public Transform target;
    public Vector3 offset;
    public EaseFunctions.EaseType easeType = EaseFunctions.EaseType.Linear;

    /// <summary>
    /// Captured in OnStart; both OnUpdate and OnReverse measure from it.
    /// </summary>
    Vector3 startPosition;

    public override void OnStart()
    {
        if (target != null)
        {
            startPosition = target.position;
        }
    }

    public override void OnUpdate(float time, float deltaTime)
    {
        if (target != null)
        {
            target.position = startPosition + offset * Progress(time, easeType);
        }
    }

    public override void OnReverse()
    {
        if (target != null)
        {
            target.position = startPosition;
        }
    }
}
