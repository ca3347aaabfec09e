/*
 * Awake makes the canvas group transparent and hides the object; Show activates it and runs a
 * sequence that starts the video, fades in, waits for the video to stop playing (or for a fixed
 * duration when there is no player), fades out, and hides the object again.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Show the splash screens for our publisher and us using one video.
/// </summary>
public class SplashScreen : MonoBehaviour
{
    public float duration;
    public float fadeoutTime;
    public float fadeinTime;

    public CanvasGroup groupToFade;
    public UIVideoPlayer videoPlayer;
    void Awake()
    {
        groupToFade.alpha = 0;
        gameObject.SetActive( false);
    }

    public void Show()
    {
        // The object must be active first, because Unity does not start coroutines on an inactive
        // GameObject, and Awake left it inactive.
        gameObject.SetActive(true);
        StartCoroutine(ShowCoroutine());
    }

    IEnumerator ShowCoroutine()
    {
        // play the video
        if (videoPlayer != null)
        {
             videoPlayer.Play();
        }

        // Yielding the nested coroutine means the wait below starts only after the fade-in loop
        // finishes.
        yield return StartCoroutine(FadeCoroutine(0.0f, 1.0f, fadeinTime));

        // wait until the video player is done playing
        if (videoPlayer != null)
            yield return new WaitWhile(() =>
                {
                    return videoPlayer.isPlaying;
                });
        else
            yield return new WaitForSeconds(duration);
        yield return StartCoroutine(FadeCoroutine(1.0f, 0.0f, fadeoutTime));
        gameObject.SetActive(false);
    }

    IEnumerator FadeCoroutine(float startAlpha, float endAlpha, float time)
    {
        // Waits one frame, then steps the lerp factor by deltaTime each frame; e.g. time 0.5 at
        // 0.1 per frame gives factors 0, 0.2, 0.4, 0.6, 0.8, 1.0.
        yield return null;
        float fade = 0.0f;
        groupToFade.alpha = startAlpha;
        while (fade <= time)
        {
            groupToFade.alpha = Mathf.Lerp(startAlpha, endAlpha, fade / time);
            fade += Time.deltaTime;
            yield return null;
        }
    }
}
