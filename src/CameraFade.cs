/*
 * Draws a full-screen tinted overlay in OnGUI whose alpha eases toward a target. FadeIn and
 * FadeOut only set that target (opaque or clear) and restart the timer, while SetBlack jumps
 * straight to opaque. Each OnGUI call with alpha off target advances an unscaled timer and
 * recomputes alpha from the ease curve over fadeInTime. WaitForFade hands out one shared yield
 * instruction that holds a coroutine until that timer reaches fadeInTime.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour {
    public Color fadeColor = new Color(0, 0, 0, 0);
    public float fadeInTime = 0.25f;
    public EaseFunctions.EaseType easeType = EaseFunctions.EaseType.QuadraticOut;

    private float wantedAlpha;
    private float fadeTime;

    private WaitFade waitFade;

    private void Awake()
    {
        waitFade = new WaitFade(this);
    }

    void OnGUI() {
        // Once alpha approximately equals the target, the timer stops advancing. A fade toward
        // zero always eases down from 1, not from the current alpha.
        if (!Mathf.Approximately(fadeColor.a, wantedAlpha)) {
            // Unscaled time keeps fades running while Time.timeScale is 0.
            fadeTime += Time.unscaledDeltaTime;
            if (wantedAlpha > 0)
                fadeColor.a = EaseFunctions.Ease(easeType, 0, wantedAlpha, fadeTime / fadeInTime);
            else
                fadeColor.a = EaseFunctions.Ease(easeType, 1, wantedAlpha, fadeTime / fadeInTime);
        }

        if (fadeColor.a > 0f) {
            GUI.color = fadeColor;
            GUI.DrawTexture(UIRuntimeTools.screenRect, UIRuntimeTools.whiteTexture);
            GUI.color = Color.white;
        }
    }

    public void SetBlack()
    {
        fadeTime = 0;
        wantedAlpha = 1;
        fadeColor.a = 1;
    }

    public void FadeIn() {
        fadeTime = 0;
        wantedAlpha = 1;
    }

    public void FadeOut() {
        wantedAlpha = 0;
        fadeTime = 0;
    }


    class WaitFade : CustomYieldInstruction
    {
        CameraFade fadeComponent;
        public WaitFade(CameraFade cameraFade)
        {
            this.fadeComponent = cameraFade;
        }
        public override bool keepWaiting
        {
            // The null check ends the wait if the component has been destroyed.
            get { return fadeComponent != null && fadeComponent.fadeTime < fadeComponent.fadeInTime; }
        }
    }

    public CustomYieldInstruction WaitForFade()
    {
        return waitFade;
    }
}
