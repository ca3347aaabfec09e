/*
 * Plays particles and a looping sound that run until Deactivate or OnDisable; nothing stops them
 * on a timer.
 */
using UnityEngine;

public class HpAbsorbeEffect : MonoBehaviour
{
    public ParticleSystem particles;
    public AudioClip sfx;
    public float sfxStartTime;
    public Vector3 offset;

    private AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void OnDisable()
    {
        particles.Stop();
        audioSource.Stop();
    }

    public void Activate()
    {
        particles.Play();
        audioSource.clip = sfx;
        // Looping keeps the sound going for as long as the absorb lasts, until Deactivate or
        // OnDisable stops it.
        audioSource.loop = true;
        audioSource.PlayDelayed(sfxStartTime);
    }

    public void Deactivate()
    {
        audioSource.Stop();
        particles.Stop();
    }
}
