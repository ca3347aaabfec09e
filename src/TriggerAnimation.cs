/*
 * Plays a start clip on each listed Animation when a tagged collider enters, and an end clip when
 * one leaves, both after delayBeforeStart. Start applies a custom speed to the start clip only.
 */
using UnityEngine;
using System.Collections;

public class TriggerAnimation : MonoBehaviour 
{
    public Animation[] animationComponent;
    public string animationClipName;
    public string animationClipNameEnd;
    public float delayBeforeStart = 0.0f;

    public AudioClip activate;
    public TagsCollection tags;
	
	public float speed = 0;
	
	AudioSource audioSource;
    // Use this for initialization
    void Start () 
    {
		// An AudioSource on this object is needed for the activation sound.
		audioSource = GetComponent<AudioSource>();
		for (int i = 0; i < animationComponent.Length; i++)
		{
			// A speed of 0 keeps each clip's own speed, and the end clip always plays at its own
			// speed.
			if (speed > 0)
			{
				animationComponent[i][animationClipName].speed = speed;
			}
		}
	}

    // when an object enter in the collider start the animation
    void OnTriggerEnter(Collider other)
    {
        // Trigger messages still arrive while the component is disabled; this guard ignores them.
        if (!isActiveAndEnabled)
            return;
        if (tags.IsTagInList(other.gameObject))
        {
            // Earlier coroutines are not stopped, so an enter and an exit within the delay both
            // fire, each after its own wait.
            StartCoroutine(playAnimation());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!isActiveAndEnabled)
            return;

        if (tags.IsTagInList(other.gameObject))
        {
            StartCoroutine(stopAnimation());
        }
    }

    IEnumerator playAnimation()
    {
        yield return new WaitForSeconds(delayBeforeStart);
        audioSource.PlayOneShot(activate);
        for (int i=0; i<animationComponent.Length; i++)
            animationComponent[i].Play(animationClipName);
    }

    IEnumerator stopAnimation()
    {
        // The end clip uses the same delay as the start clip.
        yield return new WaitForSeconds(delayBeforeStart);
        for (int i=0; i<animationComponent.Length; i++)
            animationComponent[i].Play(animationClipNameEnd);
    }
}
