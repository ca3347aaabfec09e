using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a clip on one randomly picked Animation when a tagged collider enters or stays. After
/// delayBeforeEnd it plays the end clip.
/// </summary>
public class TriggerAutoAnimation : MonoBehaviour 
{
    public Animation[] animationComponent;
    public string animationClipName;
    public string animationClipNameEnd;
    public float delayBeforeStart = 0.0f;
    public float delayBeforeEnd = 0.0f;
    public float randomDelay = 0.0f;

    public AudioClip activate;
    public TagsCollection tags;
	bool isPlaying = false;
    private int rndOrder;
	AudioSource audioSource;

	public float speed = 0.0f;

    // Use this for initialization
    void Start () 
    {
		isPlaying = false;
		audioSource = GetComponent<AudioSource>();
		calculateSpeedAnimation();
	}

	void calculateSpeedAnimation()
	{
		for (int index = 0; index < animationComponent.Length; index ++)
		{
			if (speed > 0)
			{
				// A speed of zero or less keeps each clip's own speed.
				animationComponent[index][animationClipName].speed = speed;
			}
		}
	}

    int randomOrder()
    {
        // The int overload of Random.Range excludes its upper bound, so any entry can be picked.
        rndOrder = Random.Range(0, animationComponent.Length);
        return rndOrder;
    }

    // when an object enter in the collider start the animation
    void OnTriggerEnter(Collider other)
    {
        if (!isActiveAndEnabled)
            return;	
		
		if (tags.IsTagInList(other.gameObject))
        {
            // With every entry already playing the clip there is none to pick.
            if (System.Array.TrueForAll(animationComponent, a => a.IsPlaying(animationClipName)))
                return;
            int index;
            do
            {
                // This loops until it finds an entry that is not playing the clip.
                index = randomOrder();
            }
            while (animationComponent[index].IsPlaying(animationClipName));

            StartCoroutine(playAnimation(index));
        }
    }

	void OnTriggerStay (Collider other)  
	{
		// OnTriggerStay starts a new animation only when none is running. OnTriggerEnter has no
		// such check.
		if (!isPlaying)
		{
			if (!isActiveAndEnabled)
				return;
			
			if (tags.IsTagInList(other.gameObject))
			{
				if (System.Array.TrueForAll(animationComponent, a => a.IsPlaying(animationClipName)))
					return;
				int index;
				do
				{
					index = randomOrder();
				}
				while (animationComponent[index].IsPlaying(animationClipName));
				
				StartCoroutine(playAnimation(index));
			}
		}
	}

    IEnumerator playAnimation(int item)
    {		
		
		// The flag is shared by all entries, so overlapping coroutines clear it as soon as the
		// first one ends.
		isPlaying = true;

        yield return new WaitForSeconds(delayBeforeStart);
        audioSource.PlayOneShot(activate);
        animationComponent[item].Play(animationClipName);


		yield return new WaitForSeconds(delayBeforeEnd);
        animationComponent[item].Play(animationClipNameEnd);

		isPlaying = false;
    }
}
