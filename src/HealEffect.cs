/*
 * Plays heal particles and a delayed sound, and schedules Deactivate after duration. Disabling the
 * component stops both and cancels the pending call.
 */
using UnityEngine;

public class HealEffect : MonoBehaviour {

	public float duration;

	public ParticleSystem particles;

	public AudioClip sfx;

	public float sfxStartTime;

	private AudioSource audioSource;

	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource>();
	}

	public void Activate()
	{
		
		// IsInvoking sees the pending Deactivate, so an Activate while the effect is still running
		// is ignored.
		if (!IsInvoking())
		{
			particles.Play();
			audioSource.clip = sfx;
			audioSource.PlayDelayed(sfxStartTime);
			Invoke("Deactivate", duration);   
		}
	}

	void OnDisable()
	{
		particles.Stop();
		audioSource.Stop();
		CancelInvoke("Deactivate");
	}

	public void Deactivate()
	{
		audioSource.Stop();
		particles.Stop();

	}
}
