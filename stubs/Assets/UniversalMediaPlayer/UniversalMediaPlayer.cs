// Stand-in for UniversalMediaPlayer: no decoding; Play prepares on the next frame, then plays for Length ms of unscaled time and reports the end.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UniversalMediaPlayer : MonoBehaviour
{
    // Duration of the media in milliseconds; there is no file to read it from, so it is given here.
    public long Length;
    public GameObject[] RenderingObjects = new GameObject[0];

    readonly List<Action> playingListeners = new List<Action>();
    readonly List<Action> endReachedListeners = new List<Action>();

    bool preparing;
    double timeMs;

    public bool IsReady { get; private set; }
    public bool IsPlaying { get; private set; }
    public long Time { get { return (long)timeMs; } }

    public void AddPlayingEvent(Action listener)
    {
        playingListeners.Add(listener);
    }

    public void AddEndReachedEvent(Action listener)
    {
        endReachedListeners.Add(listener);
    }

    public void Play()
    {
        if (IsPlaying)
        {
            return;
        }
        if (IsReady)
        {
            if (timeMs >= Length)
            {
                timeMs = 0;
            }
            StartPlaying();
        }
        else
        {
            preparing = true;
        }
    }

    public void Stop()
    {
        preparing = false;
        IsPlaying = false;
        IsReady = false;
        timeMs = 0;
    }

    void StartPlaying()
    {
        IsPlaying = true;
        foreach (Action listener in playingListeners.ToArray())
        {
            listener();
        }
    }

    void Update()
    {
        if (preparing)
        {
            // Prepared: each rendering object's RawImage receives the video texture.
            preparing = false;
            IsReady = true;
            timeMs = 0;
            Texture2D frame = new Texture2D(16, 9);
            foreach (GameObject obj in RenderingObjects)
            {
                RawImage image = obj != null ? obj.GetComponent<RawImage>() : null;
                if (image != null)
                {
                    image.texture = frame;
                }
            }
            StartPlaying();
        }
        else if (IsPlaying)
        {
            timeMs += UnityEngine.Time.unscaledDeltaTime * 1000.0;
        }

        if (IsPlaying && timeMs >= Length)
        {
            timeMs = Length;
            IsPlaying = false;
            foreach (Action listener in endReachedListeners.ToArray())
            {
                listener();
            }
        }
    }
}
