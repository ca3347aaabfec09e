/*
 * Runs a timed weapon boost with particles and sound. Each Activate plays the activation clip and
 * resets the timer, but starts the particles and looping sound only when no boost is running.
 * Update changes the emission rate as the timer runs down and disables the component at zero.
 * OnDisable then stops the particles and the sound.
 */
using UnityEngine;
using Xft;

public class WeaponBoostEffect : MonoBehaviour
{
    private ParticleSystem particles;
	private AudioSource audioSource;
	[SerializeField] private AudioClip effectActivation;
	[SerializeField] private AudioClip effectLoop;
	[SerializeField] private float loopStartDelay;

	private float timer;
    private float duration;
    private float initialRate;

    // Use this for initialization
    void Start ()
    {
        InitComponents();
	}

	public void Activate(float effectDuration)
	{            
		// A call during a running boost only restarts the timer and replays the activation clip.
		if (timer <= 0.0f)
        {
            InitComponents();
            particles.Play();
			audioSource.clip = effectLoop;
			audioSource.loop = true;
			audioSource.PlayDelayed (loopStartDelay);
        }

		audioSource.PlayOneShot (effectActivation);

		timer = effectDuration;
        duration = effectDuration;
        enabled = true;
	}

    private void InitComponents()
    {
        // Components are looked up only when missing, and initialRate is read from the first child
        // system found.
        if (particles == null || audioSource == null)
		{
            particles = GetComponentInChildren<ParticleSystem>();
			audioSource = GetComponent<AudioSource> ();
            initialRate = particles.emission.rateOverTime.constant;
        }
    }

    void OnDisable()
	{
        particles.Stop();
		audioSource.Stop ();
	}

	public void Deactivate()
	{
        enabled = false;
    }

    public void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            var emission = particles.emission;
            var rate = particles.emission.rateOverTime;
            // At the start, with timer equal to duration, the rate is 20% of initialRate, and it
            // rises to full as the timer nears zero. With initialRate 50, halfway through gives
            // 30.
            rate.constant = Mathf.Lerp(initialRate, initialRate * 0.2f, timer / duration);
            emission.rateOverTime = rate;
        }
        else
        {
            enabled = false;
        }
    }
}
