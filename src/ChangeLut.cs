/*
 * Swaps an AmplifyColorEffect's exposure and LUT textures between the values it had at startup and
 * an alternate set from the inspector. changeLut applies the alternate set and originalLut
 * restores the startup one.
 */
using UnityEngine;

public class ChangeLut : MonoBehaviour
{
    public AmplifyColorEffect colorCamera = null;
    public float blendChange;
    public Texture LutChange;
    public Texture LutBlendChange;

    private float blend;
    private Texture LutTexture;
    private Texture LutBlendTexture;

    // Use this for initialization
    void Start()
    {
        // Captured only once in Start, so originalLut returns to these values and not to any later
        // change.
        blend = colorCamera.Exposure;
        LutTexture = colorCamera.LutTexture;
        LutBlendTexture = colorCamera.LutBlendTexture;
    }

    public void changeLut()
    {
        colorCamera.Exposure = blendChange;
        colorCamera.LutTexture = LutChange;
        colorCamera.LutBlendTexture = LutBlendChange;
    }

    public void originalLut()
    {
        colorCamera.Exposure = blend;
        colorCamera.LutTexture = LutTexture;
        colorCamera.LutBlendTexture = LutBlendTexture;
    }
}
