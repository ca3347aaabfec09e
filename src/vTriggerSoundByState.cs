/*
 * Plays one randomly chosen clip from a pooled audio-source object once per visit to an animator
 * state. OnStateEnter resets the flag and plays at once when triggerStartAt is zero; otherwise
 * OnStateUpdate plays on the first frame whose normalized time reaches triggerStartAt.
 */
using UnityEngine;
using System.Collections.Generic;

public class vTriggerSoundByState : StateMachineBehaviour {

	public GameObject audioSource;
	public List<AudioClip> sounds;
	public float triggerStartAt;

	private vFisherYatesRandom _random;

	private bool triggered;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (_random == null)
		{
			_random = new vFisherYatesRandom ();
		}


		triggered = false;
		if (triggerStartAt == 0)
		{
			TriggerSound(animator.transform.position, animator);
		}
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (stateInfo.normalizedTime >= triggerStartAt && !triggered)
		{
			TriggerSound(animator.transform.position, animator);
		}
	}

	private void TriggerSound(Vector3 position, Animator animator)
	{
		GameObject objAudioSource = null;
		
		if (audioSource != null)
		{
			objAudioSource = ObjectPoolSystem.InstantiateGameObject(audioSource.gameObject, position, Quaternion.identity, null);
			if (objAudioSource != null)
			{
				AudioSource sp = objAudioSource.gameObject.GetComponent<AudioSource>();
				// sounds must not be empty, since Next picks an index below Count.
				AudioClip clp = sounds[_random.Next(sounds.Count)];
		        sp.PlayOneShot(clp);
			}
		}

		// Set even without an audio source, so the state stops retrying until it is entered again.
		triggered = true;
	}
}
