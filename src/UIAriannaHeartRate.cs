/*
 * Shows a heart-rate monitor through a RawImage, fed by a camera under rateMonitor that renders
 * into a RenderTexture created at Start if the image has none. Show and Hide switch the image, the
 * monitor and the camera together, and the shown flag makes repeated calls do nothing. The
 * normalizedTime setter maps a remaining-time value onto four bands of BPM, flatline state and
 * colour. OnDestroy detaches the texture and destroys it only if this component created it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAriannaHeartRate : MonoBehaviour {

    public int normalBPM;
    public int badBPM;
    public int critialBPM;

    public float badTimeThreshold;
    public float criticalTimeThreshold;

    public int TextureWidth;
    public int TextureHeight;

    public RawImage rawImage;
    public SWP_HeartRateMonitor rateMonitor;
    public Camera heartRateCamera;

    float timer;
    bool initialized;

    RenderTexture renderTexture;

    bool shown;

    void Start() {
        // This replaces any inspector-assigned camera with the first Camera under the monitor.
        heartRateCamera = rateMonitor.GetComponentInChildren<Camera>();

        // If the image already has a texture, the camera target is left as configured and
        // renderTexture stays null.
        if (rawImage.texture == null) {
            renderTexture = new RenderTexture (TextureWidth, TextureHeight, 0, RenderTextureFormat.ARGB32);
            rawImage.texture = renderTexture;

            renderTexture.autoGenerateMips = false;
            renderTexture.anisoLevel = 0;
            heartRateCamera.targetTexture = renderTexture;
        }
        // Start hides only the monitor and clears shown; it does not deactivate the RawImage or
        // disable the camera.
        rateMonitor.gameObject.SetActive(false);
        shown = false;
    }

    public void Disable() {
        Hide();
    }

    public void Hide() {
        // Because of the shown guard, a second Show does not call Play again, and a second Hide
        // does not call Stop again.
        if (shown) {
            if (rawImage != null) {
                rawImage.gameObject.SetActive(false);
            }
            if (rateMonitor != null) {
                rateMonitor.Stop();
                rateMonitor.gameObject.SetActive(false);
            }

            if (heartRateCamera) { heartRateCamera.enabled = false;}

            shown = false;
        }
    }

    public void Show() {
        if (! shown) {
            if (rawImage != null) {
                rawImage.gameObject.SetActive(true);
            }
            if (rateMonitor != null) {
                rateMonitor.gameObject.SetActive(true);
                rateMonitor.Play();
            }

            if (heartRateCamera) { heartRateCamera.enabled = true;}

            shown = true;
        }
    }

    void OnDestroy() {
        shown = false;
        // References to the texture are cleared before it is destroyed, so the camera and image do
        // not point at a released texture.
        if (heartRateCamera) {
            heartRateCamera.targetTexture = null;
        }
        if (rawImage) {
            rawImage.texture = null;
        }

        if (renderTexture != null) {
            Destroy (renderTexture);
            renderTexture = null;
        }
    }

    /// <summary>
    /// The value is stored and compared exactly as given, with no scaling.
    /// </summary>
    public float normalizedTime {
        get {
            return timer;
        }
        set {
            timer = value;
            // Bands are tested from the highest down, so badTimeThreshold is meant to exceed
            // criticalTimeThreshold. For example, with thresholds 10 and 3: 12 gives normal, 5
            // gives bad, 1 gives critical, and 0 or below gives a flatline at the critical BPM.
            if (timer > badTimeThreshold) {
                rateMonitor.BeatsPerMinute = normalBPM;
                rateMonitor.FlatLine = false;
                rateMonitor.SetHeartRateColour (rateMonitor.NormalColour);
            }
            else if (timer > criticalTimeThreshold) {
                rateMonitor.BeatsPerMinute = badBPM;
                rateMonitor.FlatLine = false;
                rateMonitor.SetHeartRateColour (rateMonitor.MediumColour);
            }
            else if (timer > 0) {
                rateMonitor.BeatsPerMinute = critialBPM;
                rateMonitor.FlatLine = false;
                rateMonitor.SetHeartRateColour (rateMonitor.BadColour);
            }
            else {
                rateMonitor.BeatsPerMinute = critialBPM;
                rateMonitor.FlatLine = true;
                rateMonitor.SetHeartRateColour (rateMonitor.FlatlineColour);
            }

        }
    }
}
