/*
 * Tracks whether a door is open and drives its Animator through the "Open" and "Close" states.
 * SetOpen and SetClosed jump straight to the end of a state and always play the sound. Open and
 * Close act only on a real change, play the state from its start, play the sound and start a
 * coroutine that waits out any Animator transition. Start makes the Animator match the isOpen
 * value set in the inspector.
 */
using UnityEngine;
using System.Collections;

//Control the opening of the door
public class Door : MonoBehaviour
{
	[Tooltip("Current door state")]
        public bool isOpen = false;

    public AudioSource _audioSource = null;
    public AudioClip _audioClip = null;

	public readonly int OpenState = Animator.StringToHash("Open");
	public readonly int ClosedState = Animator.StringToHash("Closed");

	Animator animator;

	public bool isClosed
	{
		get
		{
			return !isOpen;
		}
	}

	// Found in Awake: CloseDoorOnEnter and SaveDoor set the door from their own Start.
	void Awake ()
	{
			animator = GetComponent<Animator>();
	}

	void Start ()
	{
            if (isOpen)
            {
                // A normalized time of 1.0 starts the state at its end, so the door appears
                // already in place.
                animator.Play("Open", 0, 1.0f);
            }
            else
            {
                animator.Play("Close", 0, 1.0f);
            }

        }

    /// <summary>
    /// Runs unconditionally, so the sound plays even if the door is already open.
    /// </summary>
    public void SetOpen()
    {
        animator.Play("Open", 0, 1.0f);
        isOpen = true;
            if ((_audioClip != null) && (_audioSource != null))
                _audioSource.PlayOneShot(_audioClip);
    }

    public void SetClosed()
    {
        animator.Play("Close", 0, 1.0f);
        isOpen = false;
            if ((_audioClip != null) && (_audioSource != null))
                _audioSource.PlayOneShot(_audioClip);
    }

    public void Open()
	{
		// Repeated calls while open do nothing, not even the sound.
		if (!isOpen)
		{
			isOpen = true;
			
			// No time is given, unlike SetOpen, so the opening motion plays out.
			animator.Play("Open", 0);
			
			StartCoroutine(DoorMoving());
				if ((_audioClip != null) && (_audioSource != null))
					_audioSource.PlayOneShot(_audioClip);
			}
	}

	public void Close(bool instant = false)
	{
		if (!isClosed)
		{
			isOpen = false;
			
			animator.Play("Close", 0);
			
			StartCoroutine(DoorMoving());
				if ((_audioClip != null) && (_audioSource != null))
					_audioSource.PlayOneShot(_audioClip);
			}
	}

	IEnumerator DoorMoving()
	{
		// Waits a frame before polling the transition. The coroutine only waits and does nothing
		// when it finishes.
		yield return null;
		
		while (animator.IsInTransition(0))
		{
			yield return null;
		}
	}
}
