/*
 * Shows a localized title banner. It restarts the banner object, fills its Text with the localized
 * string, then fades the banner's CanvasGroup in, holds it and fades it out. A coroutine waits
 * startDelay, raises alpha to 1 over fadeTime, waits duration, lowers alpha over fadeTime and
 * calls Hide. Starting a new banner stops any running sequence. In the editor, OnValidate copies
 * the text, object and field from a SetTitle component on the same object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CinematicTitleBanner : MonoBehaviour
{
    [LocalizedText]
    public string textToShow;
    public GameObject titleCinematic;
    public Text textField;
    public float startDelay = 0.1f;
    public float fadeTime = 1.0f;
    public float duration = 3.5f;

    CanvasGroup canvasGroup;
    float alphaStart;


	/// <summary>
	/// When a SetTitle is present, its values overwrite these fields each time the component is
	/// validated in the editor.
	/// </summary>
	void OnValidate()
	{
		SetTitle setTitleTrigger = GetComponent<SetTitle>();
        if(setTitleTrigger != null)
        {
            textToShow = setTitleTrigger.testo;
            titleCinematic = setTitleTrigger.titleCinematic;
            textField = setTitleTrigger.textField;
        }
	}

    public void SetTextScreen()
    {
        ShowBanner(textToShow);
    }

    public void Show()
    { 
        ShowBanner(textToShow);
    }


   public void ShowBanner(string textID)
    {
		// Deactivating and then reactivating restarts the banner object even if it is already
		// showing.
		titleCinematic.SetActive(false);
        titleCinematic.SetActive(true);

		if (textField == null)
		{
			// The found Text is cached in the field for later calls.
			textField = titleCinematic.GetComponentInChildren<Text>();
		}
		textField.text = Localizations.GetText(textID);
        // Stopping first makes a new banner restart its timing instead of overlapping a sequence
        // already running.
        this.StopAllCoroutines();
        StartCoroutine(ShowCoroutine());
    }

    public void Hide()
    {
        this.StopAllCoroutines();
        titleCinematic.SetActive(false);
    }

    IEnumerator ShowCoroutine()
    {
        if(startDelay > 0.0f)
        {
            yield return new WaitForSeconds(startDelay);
        }
        float timeForLerp = 0.0f;

        canvasGroup = titleCinematic.GetComponent<CanvasGroup>();
        // The fade-in starts from the current alpha, so a banner that is interrupted while visible
        // does not flash back to transparent.
        alphaStart = canvasGroup.alpha;
        
        while(timeForLerp < 1.0f)
        {
            timeForLerp += Time.deltaTime / fadeTime;
            canvasGroup.alpha = Mathf.Lerp(alphaStart, 1.0f, timeForLerp);
            yield return null;
        }
        timeForLerp = 0.0f;
        
        yield return new WaitForSeconds(duration);
        while(timeForLerp < 1.0f)
        {
            canvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, timeForLerp);
            timeForLerp += Time.deltaTime / fadeTime;
            yield return null;
        }

        // Hide also stops coroutines and deactivates the banner.
        Hide();
    }
}
