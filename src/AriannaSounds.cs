/*
 * Plays the companion's voice through a spatial and a non-spatial AudioSource. Moaning and
 * breathlessness are limited by per-category timers that Update counts down each frame. A new clip
 * of a category is refused until its timer reaches zero, which takes the clip length plus that
 * category's interval. soundType remembers which limited category last took the spatial source, so
 * StopSoundByType silences only that category. The other cues use PlayOneShot, which leaves the
 * source's assigned clip untouched.
 */
using UnityEngine;

public class AriannaSounds : MonoBehaviour
{
    public AudioClip[] moaningClips;
    public AudioClip[] breathlessness;
    public AudioClip[] scream;
    public AudioClip fear;
    public AudioClip dead;
    public AudioClip hit;
    public AudioClip[] followClip;
    public AudioClip[] stayClip;
    public AudioClip giggle;
    public AudioSource spatialSource;
    public AudioSource nonSpatialSource;

    [Tooltip("Time in seconds in between two moaning clips")]
    public float moaningInterval;
    [Tooltip("Time in seconds in between two breathless clips")]
    public float breathelssInterval;
    [Tooltip("Time in seconds in between two scream clips")]
    public float screamInterval;

    /// <summary>
    /// Category ids stored in soundType and passed to StopSoundByType. Start sets soundType to -1,
    /// meaning no category yet.
    /// </summary>
    public const int TYPE_MOANING = 0;
    public const int TYPE_BREATH = 1;
    public const int TYPE_SCREAM = 2;

    float moaningTimer;
    float breathTimer;
    float screamTimer;
    int soundType;

    void Start()
    {
        moaningTimer = 0f;
        soundType = -1;
    }

    /// <summary>
    /// A timer can end up slightly below zero after its last frame; any value at or below zero
    /// counts as ready.
    /// </summary>
    void Update()
    {
        if (moaningTimer > 0f)
        {
            moaningTimer -= Time.deltaTime;
        }

        if (breathTimer > 0f)
        {
            breathTimer -= Time.deltaTime;
        }

        if (screamTimer > 0f)
        {
            screamTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// A 3 s clip with moaningInterval 2 blocks the next moan for 5 s. Stop comes before the swap,
    /// so a playing breath or scream is cut off.
    /// </summary>
    public void PlayRandomMoaning()
    {
        if (moaningClips == null || moaningTimer > 0f)
        {
            return;
        }

        var clip = RandomUtils.Choice(moaningClips);
        moaningTimer = clip.length + moaningInterval;
        soundType = TYPE_MOANING;

        spatialSource.Stop();
        spatialSource.clip = clip;
        spatialSource.Play();
    }

    public void PlayRandomBreathlessness()
    {
        if (breathlessness == null || breathTimer > 0f)
        {
            return;
        }

        var clip = RandomUtils.Choice(breathlessness);
        breathTimer = clip.length + breathelssInterval;
        soundType = TYPE_BREATH;

        spatialSource.Stop();
        spatialSource.clip = clip;
        spatialSource.Play();
    }

    /// <summary>
    /// Acts only if the latest limited clip belongs to the given category and the source is still
    /// playing.
    /// </summary>
    public void StopSoundByType(int type)
    {
        if (spatialSource.isPlaying && soundType == type)
        {
            spatialSource.Stop();
        }
    }

    /// <summary>
    /// Does nothing while the spatial source is busy. Each call also takes one frame's time off
    /// screamTimer on top of Update's countdown. When the timer reaches zero, a random scream plays
    /// without looping and the timer restarts at screamInterval.
    /// </summary>
    public void PlayScream()
    {
        if (spatialSource.isPlaying) return;
        screamTimer -= Time.deltaTime;
        if (screamTimer <= 0f)
        {
            screamTimer = screamInterval;
            var clip = RandomUtils.Choice(scream);
            soundType = TYPE_SCREAM;

            spatialSource.clip = clip;
            spatialSource.loop = false;
            spatialSource.Play();
        }
    }

    /// <summary>
    /// The integer overload of Random.Range excludes the upper bound, so any non-empty array gives
    /// a valid index; an empty array leaves none.
    /// </summary>
    public void PlayFollow()
    {
        int random = UnityEngine.Random.Range(0, followClip.Length);
        spatialSource.PlayOneShot(followClip[random]);
    }

    public void PlayStay()
    {
        int random = UnityEngine.Random.Range(0, stayClip.Length);
        spatialSource.PlayOneShot(stayClip[random]);
    }

    /// <summary>
    /// Goes through the second source, so it neither replaces the spatial clip nor is stopped by
    /// StopSoundByType.
    /// </summary>
    public void PlayFearScream()
    {
        nonSpatialSource.PlayOneShot(fear);
    }

    public void PlayDead()
    {
        spatialSource.PlayOneShot(dead);
    }

    public void PlayLifelessDead()
    {
        spatialSource.PlayOneShot(dead);
    }

    public void PlayGiggle()
    {
        spatialSource.PlayOneShot(giggle);
    }

    public void PlaySound(AudioClip clip)
    {
        spatialSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Stops both sources; soundType keeps its last value.
    /// </summary>
    public void Stop()
    {
        spatialSource.Stop();
        nonSpatialSource.Stop();
    }
}
