using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Puts target at destination's position and rotation at the event's start (warping its
/// NavMeshAgent, if any); rewinding puts it back.
/// </summary>
[Serializable]
public class TeleportEvent : TimeLineEvent
{
    public Transform target;
    public Transform destination;

    Vector3 startPosition;
    Quaternion startRotation;

    public override void OnStart()
    {
        if (target == null || destination == null)
        {
            return;
        }
        startPosition = target.position;
        startRotation = target.rotation;
        Place(destination.position, destination.rotation);
    }

    public override void OnReverse()
    {
        if (target != null && destination != null)
        {
            Place(startPosition, startRotation);
        }
    }

    void Place(Vector3 position, Quaternion rotation)
    {
        NavMeshAgent agent = target.GetComponent<NavMeshAgent>();
        if (agent != null && agent.enabled)
        {
            agent.Warp(position);
        }
        target.position = position;
        target.rotation = rotation;
    }
}
