using System;
using UnityEngine;

/// <summary>
/// Sets Time.timeScale for the event's window and restores the previous scale at its end.
/// </summary>
[Serializable]
public class SlowMoEvent : TimeLineEvent
{
    public float timeScale = 0.5f;

    float previousScale = 1f;
    bool applied;

    public override void OnStart()
    {
        previousScale = Time.timeScale;
        Time.timeScale = timeScale;
        applied = true;
    }

    public override void OnEnd()
    {
        Restore();
    }

    public override void OnReverse()
    {
        Restore();
    }

    void Restore()
    {
        if (applied)
        {
            Time.timeScale = previousScale;
            applied = false;
        }
    }
}
