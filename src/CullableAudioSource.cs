/*
 * Plays its clip through AudioManager at this object's current world position and keeps the
 * returned handle so volume and Stop reach that sound.
 */
using UnityEngine;

public class CullableAudioSource : MonoBehaviour
{
	public AudioTag	    cue			= default;
	public AudioClip    clip        = default;
    public bool		    playOnStart	= default;

    IAudioSourceInstance	audioInstance = null;

    /// <summary>
    /// Reads 0 and ignores writes while no sound is held, including when AudioManager refused to
    /// play.
    /// </summary>
    public float volume
    {
        get
        {
            if ( audioInstance != null )
            {
                return audioInstance.volume;
            }

            return 0f;
        }
        set
        {
            if ( audioInstance != null )
            {
                audioInstance.volume = value;
            }
        }
    }

    void Start()
	{
        audioInstance = null;
		if( playOnStart )
		{
			Play();
		}
	}

    public void Play()
	{
        // Any previous sound is stopped first, so at most one handle is kept.
        if ( audioInstance != null )
        {
            audioInstance.Stop( true );
        }

        audioInstance = AudioManager.PlaySound( clip, cue, transform.position );
	}

    public void PlayOnShot(AudioClip clip )
    {
       // The handle is not kept, so Stop and volume do not affect this sound.
       AudioManager.PlaySound( clip, cue, transform.position );
    }

	public void Stop( bool immediate = false )
    {
        if ( audioInstance != null )
        {
            audioInstance.Stop( immediate );
            audioInstance = null;
        }
	}
}
