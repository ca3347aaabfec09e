using UnityEngine;

/// <summary>
/// Changes take effect at once for preview. They are saved only on UISubmit and rolled back on
/// cancel.
/// </summary>
public class UIOptionsAudio : UIMenuScreen
{        
    public UICustomSlider audioVolume;

    protected override void Start()
    {
        base.Start();
        audioVolume.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(float value)
    {
        // set the volume directly so the player hears the change while moving the slider.
        // we apply the value to the saved settings if we do apply changes, that's all.
        GameSettings.SetVolume(value);
    }

    protected override void OnBecomeActive()
    {
        audioVolume.value = GameSettings.masterVolume;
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
        // Restores the saved volume, undoing the slider preview.
        GameSettings.ApplyVolumeSettings(); // return the volume to the original state now.

        base.HandleCancelOrBack();
    }

    private void ApplyChanges()
    {
        // The slider value is floored before it is saved, so 0.9 becomes 0.
        GameSettings.masterVolume = Mathf.FloorToInt(audioVolume.value);
        GameSettings.SaveSettings();
        
        GameSettings.ApplyVolumeSettings();

        MenuEvent_OnConfirm();
        OnBack();
    }
}
