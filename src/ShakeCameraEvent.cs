using System;
using UnityEngine;

/// <summary>
/// Shakes the main camera's CameraShake at the start, by severity or, when it is zero, by the
/// camera's preset trauma; stopOnEnd calms it at the end.
/// </summary>
[Serializable]
public class ShakeCameraEvent : TimeLineEvent
{
    public float severity;
    public bool stopOnEnd;

    public override void OnStart()
    {
        CameraShake shake = GetCameraShake();
        if (shake == null)
        {
            return;
        }
        if (severity > 0f)
        {
            shake.Shake(severity);
        }
        else
        {
            shake.Shake();
        }
    }

    public override void OnEnd()
    {
        if (stopOnEnd)
        {
            OnReverse();
        }
    }

    public override void OnReverse()
    {
        CameraShake shake = GetCameraShake();
        if (shake != null)
        {
            shake.Stop();
        }
    }

    static CameraShake GetCameraShake()
    {
        Camera camera = Camera.main;
        return camera != null ? camera.GetComponent<CameraShake>() : null;
    }
}
