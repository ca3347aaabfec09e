/*
 * Plays an assigned timeline Interactor and skips the call while it is already playing.
 */
using UnityEngine;

public class OnDeadEvent : MonoBehaviour {

    public Interactor timelineToPlay;

    public void PlayTimeline()
    {
        if (timelineToPlay != null && !timelineToPlay.isPlaying)
        {
            timelineToPlay.Play();
        }
    }
}
