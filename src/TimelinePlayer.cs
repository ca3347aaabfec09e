using System.Collections.Generic;

/// <summary>
/// Plays a list of timeline events against its own clock, advanced by Update. Playback completes
/// once every event has ended; Stop ends it early as stopMode says.
/// </summary>
public class TimelinePlayer
{
    /// <summary>
    /// What Stop does with the events not yet ended: Skip runs them to their end at once, Hold
    /// ends the running ones where they are and drops the rest, Rewind undoes everything started.
    /// </summary>
    public enum StopMode
    {
        Skip,
        Hold,
        Rewind
    }

    public readonly List<TimeLineEvent> events = new List<TimeLineEvent>();

    public StopMode stopMode { get; set; }
    public float time { get; private set; }
    public bool playing { get; private set; }
    public bool completed { get; private set; }

    public bool isPlaying
    {
        get { return playing; }
    }

    /// <summary>
    /// Null events (unset fields) are ignored.
    /// </summary>
    public void AddEvent(TimeLineEvent timelineEvent)
    {
        if (timelineEvent != null)
        {
            events.Add(timelineEvent);
        }
    }

    /// <summary>
    /// Starts from time 0. Playing again while playing first ends the events still running.
    /// </summary>
    public void Play()
    {
        if (playing)
        {
            EndRunning();
        }

        foreach (TimeLineEvent e in events)
        {
            e.started = false;
            e.ended = false;
        }
        time = 0f;
        completed = false;
        playing = true;
    }

    public void Update(float deltaTime)
    {
        if (!playing)
        {
            return;
        }

        time += deltaTime;
        bool allEnded = true;

        foreach (TimeLineEvent e in events)
        {
            if (e.ended)
            {
                continue;
            }
            if (!e.started)
            {
                if (time < e.start)
                {
                    allEnded = false;
                    continue;
                }
                e.started = true;
                e.OnStart();
            }
            if (time >= e.end)
            {
                Finish(e, deltaTime);
            }
            else
            {
                e.OnUpdate(time - e.start, deltaTime);
                allEnded = false;
            }
        }

        if (allEnded)
        {
            playing = false;
            completed = true;
        }
    }

    public void Stop()
    {
        if (!playing)
        {
            return;
        }

        switch (stopMode)
        {
            case StopMode.Skip:
                foreach (TimeLineEvent e in events)
                {
                    if (!e.ended)
                    {
                        if (!e.started)
                        {
                            e.started = true;
                            e.OnStart();
                        }
                        Finish(e, 0f);
                    }
                    if (e.end > time)
                    {
                        time = e.end;
                    }
                }
                playing = false;
                completed = true;
                break;
            case StopMode.Hold:
                EndRunning();
                playing = false;
                break;
            default:
                EndRunning();
                Rewind();
                break;
        }
    }

    /// <summary>
    /// Undoes every started event, last first, and goes back to time 0, stopped.
    /// </summary>
    public void Rewind()
    {
        for (int i = events.Count - 1; i >= 0; i--)
        {
            TimeLineEvent e = events[i];
            if (e.started)
            {
                e.OnReverse();
            }
            e.started = false;
            e.ended = false;
        }
        time = 0f;
        playing = false;
        completed = false;
    }

    void Finish(TimeLineEvent e, float deltaTime)
    {
        e.OnUpdate(e.duration, deltaTime);
        e.ended = true;
        e.OnEnd();
    }

    void EndRunning()
    {
        foreach (TimeLineEvent e in events)
        {
            if (e.started && !e.ended)
            {
                e.ended = true;
                e.OnEnd();
            }
        }
    }
}
