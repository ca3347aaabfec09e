// Stand-in for SWP Heart Rate Monitor: counts beats at BeatsPerMinute while playing, keeps its colours; its child Camera renders nothing.
using UnityEngine;

public class SWP_HeartRateMonitor : MonoBehaviour
{
    public int BeatsPerMinute = 90;
    public bool FlatLine;

    public Color NormalColour = Color.green;
    public Color MediumColour = Color.yellow;
    public Color BadColour = Color.red;
    public Color FlatlineColour = Color.red;

    public Color CurrentColour { get; private set; }
    public bool IsPlaying { get; private set; }
    public int Beats { get; private set; }

    float sinceBeat;

    void Awake()
    {
        CurrentColour = NormalColour;
        // The monitor's prefab draws through a child camera; one is made when the object has none.
        if (GetComponentInChildren<Camera>(true) == null)
        {
            GameObject cameraObject = new GameObject("HeartRateCamera");
            cameraObject.transform.SetParent(transform, false);
            cameraObject.AddComponent<Camera>();
        }
    }

    public void Play()
    {
        IsPlaying = true;
        sinceBeat = 0f;
    }

    public void Stop()
    {
        IsPlaying = false;
    }

    public void SetHeartRateColour(Color colour)
    {
        CurrentColour = colour;
    }

    // One beat now, whatever the rate.
    public void DoBlip()
    {
        Beats++;
        sinceBeat = 0f;
    }

    void Update()
    {
        if (!IsPlaying || FlatLine || BeatsPerMinute <= 0)
        {
            return;
        }
        sinceBeat += Time.deltaTime;
        float interval = 60f / BeatsPerMinute;
        while (sinceBeat >= interval)
        {
            sinceBeat -= interval;
            Beats++;
        }
    }
}
