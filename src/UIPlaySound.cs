/*
 * Holds one AudioSource for UI sounds and exposes it through a static instance, so other code can
 * call Play without a reference.
 */
using UnityEngine;

/// <summary>
/// Contains a reference to AudioSource for playing UI sounds
/// </summary>
public class UIPlaySound : MonoBehaviour
{
    [SerializeField]
    AudioSource audioSource = null;

    static UIPlaySound instance;

    void Awake()
    {
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
        }

        // AudioListener pause doesn't silence these sounds, so menu sounds still play while
        // listener audio is paused.
        audioSource.ignoreListenerPause = true;
        // The latest Awake wins; OnDestroy clears the static only if it still points here.
        instance = this;
    }

    void OnDestroy()
    {
        if (System.Object.ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    public void PlaySound(AudioClip clip, float volume = 1.0f)
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(clip, volume);
        }
    }

    public static void Play(AudioClip clip, float volume = 1.0f)
    {
        if (instance == null)
        {
            instance = FindObjectOfType<UIPlaySound>();
        }
        if (instance != null)
        {
            instance.PlaySound(clip, volume);
        }
    }
}
