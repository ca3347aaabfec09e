/*
 * Shows a localized title and fades its CanvasGroup in and out. SetTextScreen fills the text,
 * looking up a Text under titleCinematic if none is assigned, activates the title and fades from
 * its current alpha to 1. RemoveTextScreen fades from 1 to 0. Both fades use the canvasGroup that
 * SetTextScreen stores, so SetTextScreen must run before RemoveTextScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SetTitle : MonoBehaviour 
{
    public GameObject titleCinematic;
    public Text textField;
    [LocalizedText]
    public string testo;

    public float duration;
    CanvasGroup canvasGroup;
    float alphaStart;

    public void SetTextScreen()
    {
        if (!textField)
        {
            // Inactive children are searched too, since the title may still be hidden at this
            // point.
            textField = titleCinematic.GetComponentInChildren<Text>(true);
        }

        textField.text = Localizations.GetText(testo);
        if (!titleCinematic.activeSelf)
        {
            titleCinematic.SetActive(true);
        }
        canvasGroup = titleCinematic.GetComponent<CanvasGroup>();
        alphaStart = canvasGroup.alpha;
        StartCoroutine(fadeInCoroutine());
    }
    IEnumerator fadeInCoroutine()
    {
        float smoothness = 0.01f;
        // Each step adds 0.01 / duration to the lerp factor every 0.01 s, so the fade lasts about
        // duration seconds.
        float increment = smoothness / duration;
        // With duration 0 the increment is infinite, so the loop runs once and sets alpha to the
        // start value only.
        float timeForLerp = 0.0f;
        while (timeForLerp < 1.0f)
        {
            canvasGroup.alpha = Mathf.Lerp(alphaStart, 1.0f, timeForLerp);
            timeForLerp = timeForLerp + increment;
            // Each wait lasts at least one frame, so at 60 fps a step takes about 0.017 s; a
            // duration of 1 gives 100 steps and roughly 1.7 s in real time.
            yield return new WaitForSeconds(smoothness);
        }
    }
    public void RemoveTextScreen()
    {
        StartCoroutine(fadeOutCoroutine());
    }
    IEnumerator fadeOutCoroutine()
    {
        float smoothness = 0.01f;
        float increment = smoothness / duration;
        // Starts from 1 rather than the current alpha, and no running fade is stopped first, so a
        // fade-out during a fade-in makes both coroutines write alpha.
        float timeForLerp = 0.0f;
        while (timeForLerp < 1.0f)
        {
            canvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, timeForLerp);
            timeForLerp = timeForLerp + increment;
            yield return new WaitForSeconds(smoothness);
        }
    }



}
