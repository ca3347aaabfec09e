using System;
using UnityEngine;

/// <summary>
/// Plays a particle system (with its children) at the event's start and, if stopOnEnd, stops it
/// at the end.
/// </summary>
[Serializable]
public class ParticleSystemEvent : TimeLineEvent
{
    public ParticleSystem particles;
    public bool stopOnEnd;

    public override void OnStart()
    {
        if (particles != null)
        {
            particles.gameObject.SetActive(true);
            particles.Play(true);
        }
    }

    public override void OnEnd()
    {
        if (particles != null && stopOnEnd)
        {
            particles.Stop(true);
        }
    }

    public override void OnReverse()
    {
        if (particles != null)
        {
            particles.Stop(true);
        }
    }
}
