/*
 * Brightness screen whose slider writes GameSettings.brightness live on every change. Submit saves
 * the value and pushes it to testBrightnessMat. Cancel restores the value captured when the screen
 * opened.
 */
using UnityEngine;

public class UIOptionsBrightness : UIMenuScreen
{
    public UICustomSlider brightness;
    public Material testBrightnessMat;

    float oldBrightness;

    protected override void Start()
    {
        base.Start();

        brightness.onValueChanged.AddListener(OnSettingChanged);
    }

    protected override void OnBecomeActive()
    {        
        // The range is set before the stored value, so the slider shows it within 0.75–1.35.
        brightness.minValue = 0.75f;
        brightness.maxValue = 1.35f;
        
        brightness.value = GameSettings.brightness;

        // Snapshot used by HandleCancelOrBack to undo the live slider edits.
        oldBrightness = GameSettings.brightness;
    }

    private void OnSettingChanged(float value)
    {
        GameSettings.brightness = brightness.value;
    }

    private void ApplyChanges()
    {        
        GameSettings.brightness = brightness.value;
        GameSettings.SaveSettings();

        testBrightnessMat.SetFloat("_Brightness", GameSettings.brightness); // just in case it finds its way remaining active when we leave...

        MenuEvent_OnConfirm();
        OnBack();
    }

    protected override void HandleApplyChanges()
    {        
        if (canvasGroup.interactable && menuManager.interactable && GameService.controllerManager.GetButtonDown("UISubmit"))
        {
            ApplyChanges();
        }
    }

    protected override void HandleCancelOrBack()
    {
        GameSettings.brightness = oldBrightness;

        base.HandleCancelOrBack();
    }
}
