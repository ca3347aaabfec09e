/*
 * Runs two timed transitions. StartChangeLight blends the camera background from its current
 * colour to a fixed colour while blending lightEnd's intensity toward lightEndTarget.
 * StartfadeTitle activates titleScreen and fades its CanvasGroup alpha up to 1. Both use the same
 * duration and step rule, then set their end values once the loop is done. StartChangeLight is
 * private and is not called within this class.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;

public class changeCameraColor : MonoBehaviour
{
    [Header("Camera Background")]
    public Camera mainCamera;
    public Light lightEnd;
    public float lightEndTarget;
    /// <summary>
    /// Target colour components; the three-argument Color constructor sets alpha to 1.
    /// </summary>
    float CameraRedC_target = 1f;
    float CameraGreenC_target = 0.92941177f;
    float CameraBlueC_target = 0.62352943f;
    Color CameraC;
    Color CameraC_target;
    float lightEndStart;
    public float duration;

    [Header("Title Screen")]
    public GameObject titleScreen;
    CanvasGroup canvasGroup;
    float alphaStart;

    float vignetting;
    float blur;
    VignetteAndChromaticAberration vignetteComponent;


    void StartChangeLight()
    {
        // The start values are captured once, so the blend runs from whatever was set when it
        // began.
        CameraC = mainCamera.backgroundColor;
        CameraC_target = new Color(CameraRedC_target, CameraGreenC_target, CameraBlueC_target);
        lightEndStart = lightEnd.intensity;
        StartCoroutine(ChangeLight());
    }

    IEnumerator ChangeLight()
    {
        float smoothness = 0.01f;
        // The same step rule as the title fades: the factor grows by 0.01 / duration every 0.01 s,
        // so the change lasts about duration seconds.
        float increment = smoothness / duration;
        float timeForLerp = 0.0f;
        while (timeForLerp < 1.0f)
        {
            mainCamera.backgroundColor = Color.Lerp(CameraC, CameraC_target, timeForLerp);
            lightEnd.intensity = Mathf.Lerp(lightEndStart, lightEndTarget, timeForLerp);
            timeForLerp = timeForLerp + increment;
            yield return new WaitForSeconds(smoothness);
        }
        // The loop's last step uses a factor below 1, so the end values are assigned here
        // explicitly.
        mainCamera.backgroundColor = CameraC_target;
        lightEnd.intensity = lightEndTarget;
    }

    public void StartfadeTitle()
    {
        if (!titleScreen.activeSelf)
        {
            titleScreen.SetActive(true);
        }
        canvasGroup = titleScreen.GetComponent<CanvasGroup>();
        alphaStart = canvasGroup.alpha;
        StartCoroutine(fadeCoroutine());
    }

    IEnumerator fadeCoroutine()
    {
        float smoothness = 0.01f;
        // With duration 0 the increment is infinite, so the loop runs once and the final
        // assignment sets alpha to 1 at once.
        float increment = smoothness / duration;
        float timeForLerp = 0.0f;
        while (timeForLerp < 1.0f)
        {
            canvasGroup.alpha = Mathf.Lerp(alphaStart, 1.0f, timeForLerp);
            timeForLerp = timeForLerp + increment;
            yield return new WaitForSeconds(smoothness);
        }
        // Sets full opacity regardless of where the last step landed.
        canvasGroup.alpha = 1.0f;
    }



}
