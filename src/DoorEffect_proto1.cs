/*
 * Plays door sounds from animation calls. When the door moves it plays a move clip. When it
 * finishes closing it stops any sound, plays the closed clip and fires the particle effect. When
 * it finishes opening it only stops the sound.
 */
using UnityEngine;

public class DoorEffect_proto1 : MonoBehaviour
{
    public ParticleSystem particleEffect;
    public AudioClip doorMove;
    public AudioClip doorClosed;

    private AudioSource audioSource;
    

    void Start()
    {
        // The methods below use an AudioSource on the same object without a null check.
        audioSource = GetComponent<AudioSource>();
    }

    public void doorAnimationMove()
    {
        audioSource.loop = true;
        audioSource.PlayOneShot(doorMove);
    }

    public void doorAnimationEndClose()
    {
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        audioSource.loop = false;
        audioSource.PlayOneShot(doorClosed);

        particleEffect.Play();
    }

    public void doorAnimationEndOpen()
    {
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
    }
}
