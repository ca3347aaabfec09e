/*
 * Plays one clip on the attached AudioSource and returns the object to the pool when the clip
 * stops or once delay seconds have passed since the component was enabled. Update checks this only
 * after PlayOneShot. The timer keeps counting while the source is idle.
 */
using UnityEngine.Audio;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class vAudioSurfaceControl : MonoBehaviour
{
    public AudioSource source;
    private bool isWorking;
    private float killTime;
    public float delay = 1;
    private void Start()
    {
        killTime = delay;
    }

    private void OnEnable()
    {
        // A pooled object is re-enabled on reuse, so this restarts its timer.
        killTime = delay;
    }

    public void PlayOneShot(AudioClip clip)
    {
        source.clip = clip;
        source.loop = false;
        source.Play();
        isWorking = true;
    }

    public AudioMixerGroup outputAudioMixerGroup
    {
        set
        {
            // Fetches the source if it is unassigned, so the group can be set before Start.
            if (!source)
                source = GetComponent<AudioSource>();
            source.outputAudioMixerGroup = value;
        }
    }

    void Update()
    {
        killTime -= Time.deltaTime;
        if (isWorking)
            if (killTime <= 0 || !source.isPlaying)
            {
                source.Stop();
                source.clip = null;
                isWorking = false;
                ObjectPoolSystem.DestroyGameObject(this.gameObject, 0f);
            }
    }
}
