/*
 * Fades an AudioSource between silence and the volume it had at Start. One coroutine moves a
 * progress value t in steps scaled by fadeTime each frame, and FadeOut stops playback once t
 * reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeInOutAudioSource : MonoBehaviour {

    public float fadeTime;

    private AudioSource audioSource;
    private float originalVolume;
    private int fadeType;
    private bool fading = false;
	
	void Start () {
        audioSource = GetComponent<AudioSource>();
        originalVolume = audioSource.volume;
	}

    void OnDisable()
    {
        StopAllCoroutines();
        fading = false;
    }

    public void FadeIn()
    {
        fadeType = 1;
        // A call made during a running fade only flips fadeType, so the coroutine reverses from
        // its current t instead of restarting.
        if (!fading)
        {
            audioSource.volume = 0.0f; //reset volume
            audioSource.Play();
            StartCoroutine(FadeMusic());
        }
    }

    public void FadeOut()
    {
        fadeType = -1;
        if (!fading)
        {
            StartCoroutine(FadeMusic());
        }
    }

    IEnumerator FadeMusic()
    {
        fading = true;

        float volume = audioSource.volume;
        float t = volume / originalVolume;
        while (fading)
        {
            yield return null;
            // Example: with fadeTime 2 and deltaTime 0.5, t moves by 0.25 per frame; Lerp clamps t
            // to the range 0 to 1 before it is scaled.
            t += fadeType * Time.deltaTime / fadeTime;
            volume = originalVolume * Mathf.Lerp(0.0f, 1.0f, t);
            audioSource.volume = volume;

            if (fadeType == -1 && t <= 0.0f)
            {
                fading = false;
                audioSource.Stop();
            }
            else if (fadeType == 1 && t >= 1.0f)
            {
                fading = false;
            }
        }
    }
}
