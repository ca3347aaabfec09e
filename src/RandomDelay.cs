/*
 * At start, sets up the default clip of the Animation component. It can jump to a random point in
 * the clip so copies of the object do not move in step, then sets the wrap mode and overrides the
 * speed when it is positive. playEffect plays audioClip once if both source and clip exist.
 */
using UnityEngine;

public class RandomDelay : MonoBehaviour
{
    public bool randomDelay;
    public float speed;

    public WrapMode wrapModeAnimation; //Set to "Loop"

    public AudioClip audioClip;

    private Animation animationComponent;
    private string animationName;
    private AudioSource audioSource;


	void Start ()
	{
		audioSource = GetComponent<AudioSource>();

		animationComponent = GetComponent<Animation>();
        animationName = animationComponent.clip.name;
        if (randomDelay)
            animationComponent[animationName].time = Random.Range(0f, animationComponent[animationName].length);

        animationComponent.wrapMode = wrapModeAnimation;

        // A speed of zero or less keeps the clip's own speed.
        if (speed > 0)
        {
            animationComponent[animationName].speed = speed;
        }
	}

    public void playEffect()
	{
		if (audioSource != null && audioClip != null)
		{
			audioSource.PlayOneShot(audioClip);
		}
	}
}
