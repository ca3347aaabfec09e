using System;
using UnityEngine;

/// <summary>
/// Plays a clip through AudioManager at the position of source (or the origin) and, if stopOnEnd,
/// fades it out at the end.
/// </summary>
[Serializable]
public class AudioEvent : TimeLineEvent
{
    public AudioClip clip;
    public AudioTag audioTag;
    public Transform source;
    public bool stopOnEnd;

    IAudioSourceInstance instance;

    public override void OnStart()
    {
        if (clip != null && audioTag != null)
        {
            instance = AudioManager.PlaySound(clip, audioTag, source != null ? source.position : Vector3.zero);
        }
    }

    public override void OnEnd()
    {
        if (stopOnEnd)
        {
            StopSound(false);
        }
    }

    public override void OnReverse()
    {
        StopSound(true);
    }

    void StopSound(bool immediate)
    {
        if (instance != null)
        {
            instance.Stop(immediate);
            instance = null;
        }
    }
}
