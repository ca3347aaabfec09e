/*
 * Plays the end-of-cycle sequence. A heart-rate monitor, rendered by its own camera into a render
 * texture shown on a raw image, plays a single blip. Then the game is paused through UIController,
 * and the cycle number from the global variable CYCLE_COUNT is shown and fades out. Show starts
 * the coroutine and needs the texture that Awake creates. Hide stops the sequence early, and
 * OnDestroy detaches and frees the texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEndCycle : MonoBehaviour {

    public SWP_HeartRateMonitor rateMonitor;
    public RawImage rawImage;
    public Text cycleText;
    public int TextureWidth;
    public int TextureHeight;

    [Header("Params")]
    public float timeBeforeBip;
    public float timeBeforeCycleCount;
    public float timeBeforeFadeCycle;
    public float timeFadeCycle;


    Camera heartRateCamera;
    float timer;
    RenderTexture renderTexture;
    string localizedCycleText;


    void Awake()
    {
        // The size is read from the inspector fields only here, so later changes to them do not
        // resize the texture; depth 0 means no depth buffer.
        renderTexture = new RenderTexture(TextureWidth, TextureHeight, 0, RenderTextureFormat.ARGB32);
        rawImage.texture = renderTexture;
        localizedCycleText = cycleText.text;

        renderTexture.autoGenerateMips = false;
        renderTexture.anisoLevel = 0;
    }

    void OnDisable()
    {
    }

    public void Hide()
    {
        StopAllCoroutines();
        rateMonitor.Stop();
        rateMonitor.gameObject.SetActive(false);
        rawImage.enabled = false;
        this.enabled = false;
    }

    public void Show()
    {
        heartRateCamera = rateMonitor.GetComponentInChildren<Camera>(true);
        heartRateCamera.targetTexture = renderTexture;

        this.enabled = true;
        StartCoroutine(EndCycleRoutine());
    }

    void OnDestroy() 
    {
        if(heartRateCamera)
            heartRateCamera.targetTexture = null;

        if(rawImage)
            rawImage.texture = null;

        if(renderTexture != null)
        {
            Destroy(renderTexture);
            renderTexture = null;
        }
    }

    IEnumerator EndCycleRoutine()
    {
        AudioManager.DisableGameSounds();
        rateMonitor.BeatsPerMinute = 0;
        rateMonitor.gameObject.SetActive(true);
        rateMonitor.Play();
        rawImage.enabled = true;
        // The first two waits use scaled time and happen before the game is paused; the later
        // waits use real time, which ignores Time.timeScale.
        yield return new WaitForSeconds(timeBeforeBip);

        rateMonitor.DoBlip();
        yield return new WaitForSeconds(timeBeforeCycleCount);

        rateMonitor.gameObject.SetActive(false);
        rawImage.enabled = false;

        UIController.current.Pause();

        var cycleCount = GameController.instance.GetGlobalVariable("CYCLE_COUNT");
        // The localized word kept in Awake is the prefix, so the count is never added twice.
        cycleText.text = string.Format(localizedCycleText + " {0}", cycleCount.IntValue);
        cycleText.enabled = true;
        Color color = cycleText.color;
        color.a = 1f;
        cycleText.color = color;
        // Resets any earlier CrossFadeAlpha to full opacity at once, so a repeated show starts
        // visible before the timed fade to zero.
        cycleText.CrossFadeAlpha(1f, 0f, true);

        yield return new WaitForSecondsRealtime(timeBeforeFadeCycle);

        cycleText.CrossFadeAlpha(0, timeFadeCycle, true);
        
        yield return new WaitForSecondsRealtime(timeFadeCycle);
        
        cycleText.enabled = false;

        this.enabled = false;
    }
}
