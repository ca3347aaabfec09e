/*
 * Fades a full-screen Image toward fully opaque or fully clear over fadeInTime using the chosen
 * ease. It uses unscaled time, so fades still run when Time.timeScale is 0. FadeIn and
 * FadeInToWhite pick the colour, target opacity and restart the timer. FadeOut targets clear, and
 * SetBlack jumps straight to opaque. Update eases the alpha and disables the image once it is
 * fully clear. WaitForFade hands coroutines one shared yield instruction that waits while
 * IsFading.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasFade : MonoBehaviour
{
    public Image image;

    public float fadeInTime = 0.25f;
    public EaseFunctions.EaseType easeType = EaseFunctions.EaseType.QuadraticOut;

    Color fadeColor = Color.black;

    float wantedAlpha;
    float fadeTime;

    WaitFade waitFade;

    void Awake()
    {
        waitFade = new WaitFade(this);
    }

    void Update()
    {

        if (!Mathf.Approximately(fadeColor.a, wantedAlpha))
        {

            // Each frame adds at most 0.1 s, so a long hitch cannot jump past most of a fade. With
            // fadeInTime 0.25, a fade takes at least 3 frames.
            fadeTime += Mathf.Min(Time.unscaledDeltaTime, 0.1f);;
            // A fade-in always eases from 0 and a fade-out always eases from 1, whatever the alpha
            // was when the fade was started.
            if (wantedAlpha > 0)
                fadeColor.a = EaseFunctions.Ease(easeType, 0, wantedAlpha, fadeTime / fadeInTime);
            else
                fadeColor.a = EaseFunctions.Ease(easeType, 1, wantedAlpha, fadeTime / fadeInTime);


        }

        if (fadeColor.a > 0)
        {
            image.enabled = true;
            image.color = fadeColor;
        }
        else
        {
            image.enabled = false;
        }

    }

    public bool IsFading { get { return !Mathf.Approximately(wantedAlpha, fadeColor.a); } }

    public void SetBlack()
    {
        fadeTime = fadeInTime;
        wantedAlpha = 1;
        fadeColor.a = 1;
    }

    public void FadeIn()
    {
        fadeTime = 0;
        fadeColor.r = 0;
        fadeColor.g = 0;
        fadeColor.b = 0;
        wantedAlpha = 1;
    }
    public void FadeInToWhite()
    {
        fadeTime = 0;
        fadeColor.r = 1;
        fadeColor.g = 1;
        fadeColor.b = 1;
        wantedAlpha = 1;
    }

    public void FadeOut()
    {
        wantedAlpha = 0;
        fadeTime = 0;
    }

    public CustomYieldInstruction WaitForFade() { return waitFade; }

    private class WaitFade : CustomYieldInstruction
    {
        CanvasFade fadeComponent;

        public WaitFade(CanvasFade cameraFade)
        {
            fadeComponent = cameraFade;
        }

        /// <summary>
        /// A destroyed component ends the wait, so a yielding coroutine is released.
        /// </summary>
        public override bool keepWaiting { get { return fadeComponent != null && fadeComponent.IsFading; } }
    }
}
