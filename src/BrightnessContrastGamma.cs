/*
 * Copies the global brightness setting onto the Beautify component on this object each frame in
 * LateUpdate.
 */
using UnityEngine;
using BeautifyEffect;

public class BrightnessContrastGamma : MonoBehaviour
{
    private Beautify beautify_component;

    private void Start()
    {
        beautify_component = GetComponent<Beautify>();        
    }

    public void LateUpdate()
    {
        beautify_component.brightness = GameSettings.brightness;
    }
}
