/*
 * Shows the title screen, then fades its canvas group from its starting alpha up toward fully
 * opaque over about duration seconds. When the camera has a vignette component, it also raises
 * that component's intensity toward 0.2 and its blur toward 0.3. Start caches the components and
 * launches the coroutine. The coroutine waits in real time, so the fade does not depend on
 * Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;


public class FadeTitleScreen : MonoBehaviour
{
    public Camera mainCamera;
    public float duration;
    public GameObject titleScreen;

    CanvasGroup canvasGroup;
    float alphaStart;

    float vignetting = 0;
    float blur = 0;
    VignetteAndChromaticAberration vignetteComponent;

    // Start is called before the first frame update
    public void Start()
    {
        titleScreen.SetActive(true);

        canvasGroup = titleScreen.GetComponent<CanvasGroup>();

        vignetteComponent = mainCamera.GetComponent<VignetteAndChromaticAberration>();
        if(vignetteComponent != null)
        {
            vignetteComponent.enabled = true;
        }

        alphaStart = canvasGroup.alpha;
        StartCoroutine(fadeCoroutine());
    }

    IEnumerator fadeCoroutine()
    {
        float smoothness = 0.01f;
        // Each step waits 0.01 s and adds 0.01/duration, so the fade lasts about duration
        // seconds.
        float increment = smoothness / duration;

        float timeForLerp = 0;
        // Values are set before the increment, so the last pass uses a time below 1 and the final
        // values may stop short of 1, 0.2 and 0.3. With duration 0 the increment is infinite and
        // the loop runs only once, at time 0.
        while (timeForLerp < 1f)
        {
            canvasGroup.alpha = Mathf.Lerp(alphaStart, 1.0f, timeForLerp);
            if(vignetteComponent != null)
            {
                vignetteComponent.intensity = Mathf.Lerp(0f, 0.2f, timeForLerp);
                vignetteComponent.blur = Mathf.Lerp(0f, 0.3f, timeForLerp);
            }
            
            timeForLerp += increment;
            yield return new WaitForSecondsRealtime(smoothness);
        }

    }

}
