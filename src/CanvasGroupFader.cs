/*
 * Fades a CanvasGroup's alpha in or out over a given time, advanced frame by frame in Update
 * instead of by a coroutine. FadeIn and FadeOut set the direction, the start alpha and the
 * duration; Update lerps toward 1 or 0 until the fade completes. A zero duration sets the alpha at
 * once. A finished fade-out can deactivate the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasGroupFader : MonoBehaviour
{
	public CanvasGroup canvasGroup;
    public bool disableOnFadeOut;

	private float fadeTime;
    private float finalAlpha;
    
    private IEnumerator currentRoutine;

    /// <summary>
    /// Direction of the running fade: 1 fades in, -1 fades out, 0 is idle.
    /// </summary>
    private int fading = 0;
    private float timeForLerp;
    private float alphaStart;

    void OnDisable()
    {
        // Disabling cancels the fade and leaves alpha where it stopped; re-enabling does not
        // resume it.
        fading = 0;
    }

    void Update()
    {
        if(fading > 0)
        {
            // Alpha is written before t advances. On the frame after t reaches 1, the exact target
            // is written and the fade stops. Mathf.Lerp clamps t, so overshoot is harmless.
            canvasGroup.alpha = Mathf.Lerp(alphaStart, 1.0f, timeForLerp);
            if(timeForLerp < 1.0f)
            {
                // Example: duration 0.5 at 60 fps adds about 0.033 per frame, which takes about 30
                // frames.
                timeForLerp += Time.deltaTime / fadeTime;
            }
            else
            {
                fading = 0;
            }
        }
        else if(fading < 0)
        {
            canvasGroup.alpha = Mathf.Lerp(alphaStart, 0.0f, timeForLerp);
            if(timeForLerp < 1.0f)
            {
                timeForLerp += Time.deltaTime / fadeTime;
            }
            else
            {
                fading = 0;
                if(disableOnFadeOut)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

	public void FadeIn(float duration, bool forceStartFromZero = true)
	{
        // A zero duration is handled here so Update never divides by a zero fadeTime.
        if(duration == 0.0f)
        {
            fadeTime = 0.0f;
            timeForLerp = 1.0f;
            canvasGroup.alpha = 1.0f;
            fading = 0;
        }
        else
        {
            fading = 1;
            fadeTime = duration;
            timeForLerp = 0.0f;
            if(forceStartFromZero)
            {
                alphaStart = 0.0f;
            }
            else
            {
                // Passing false resumes from the current alpha, for example to reverse a fade
                // midway; the full duration still applies over the shorter distance.
                alphaStart = canvasGroup.alpha;
            }
        }
	}

	public void FadeOut(float duration, bool forceStartFromOne = true)
	{
        if(duration == 0.0f)
        {
            fadeTime = 0.0f;
            timeForLerp = 1.0f;
            canvasGroup.alpha = 0.0f;
            fading = 0;
        }
        else
        {
            fading = -1;
            fadeTime = duration;
            timeForLerp = 0.0f;
            if(forceStartFromOne)
            {
                alphaStart = 1.0f;
            }
            else
            {
                alphaStart = canvasGroup.alpha;
            }
        }
	}
	
}
