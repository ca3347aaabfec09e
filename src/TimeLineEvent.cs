using System;

/// <summary>
/// One event on a TimelinePlayer: OnStart at start seconds, OnUpdate with the local time each
/// update while running, OnEnd once duration has passed; OnReverse undoes it when the timeline
/// is rewound.
/// </summary>
[Serializable]
public abstract class TimeLineEvent
{
    public float start;
    public float duration;

    [NonSerialized]
    internal bool started;
    [NonSerialized]
    internal bool ended;

    public float end
    {
        get { return start + duration; }
    }

    public virtual void OnStart()
    {
    }

    /// <summary>
    /// time is measured from the event's start, 0..duration.
    /// </summary>
    public virtual void OnUpdate(float time, float deltaTime)
    {
    }

    public virtual void OnEnd()
    {
    }

    public virtual void OnReverse()
    {
    }

    /// <summary>
    /// Fraction of the event done at local time, eased; an event without duration is done at once.
    /// </summary>
    protected float Progress(float time, EaseFunctions.EaseType easeType)
    {
        float t = duration > 0f ? time / duration : 1f;
        return EaseFunctions.Ease(easeType, 0f, 1f, t);
    }
}
