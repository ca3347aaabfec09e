/*
 * Graphics options screen. Its spinners are filled with the resolution names and localized
 * fullscreen and quality labels, and each is preset from GameSettings. On submit it writes
 * fullscreen, quality and resolution width and height to GameSettings, saves them and applies the
 * camera's quality settings at once. At the end of the frame it then sets Unity's quality level,
 * changes the resolution, plays the confirm sound and goes back. The camera component is looked up
 * on the MainCamera-tagged object on every activation.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOptionsGraphics : UIMenuScreen
{    
    private int currentResolution;
  
    public UISpinner resolutions;
    public UISpinner fullScreen;
    public UISpinner quality;

    CameraPerfSettings CameraSettings;
    
    protected override void OnBecomeActive()
    {
        currentResolution = GameSettings.resolutionHelper.FindResolutionIndex(GameSettings.resolutionWidth, GameSettings.resolutionHeight);

        resolutions.values = GameSettings.resolutionHelper.resolutionNames;

        fullScreen.values.Clear();
        // Off is index 0 and On is index 1, matching the integer stored in
        // GameSettings.fullscreen.
        fullScreen.values.Add(Localizations.GetText("#OPT_OFF"));
        fullScreen.values.Add(Localizations.GetText("#OPT_ON"));

        quality.values.Clear();
        // Indices 0–2 are stored as qualitySettings and passed straight to
        // QualitySettings.SetQualityLevel.
        quality.values.Add(Localizations.GetText("#QUALITY_LOW"));
        quality.values.Add(Localizations.GetText("#QUALITY_NORMAL"));
        quality.values.Add(Localizations.GetText("#QUALITY_HIGH"));

        CameraSettings = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraPerfSettings>();

        // set values for the spinner
        resolutions.Set(currentResolution, false, true);
        fullScreen.Set(GameSettings.fullscreen, false, true);
        quality.Set(GameSettings.qualitySettings, false, true);
    }

    protected override void HandleApplyChanges()
    {   
        if (canvasGroup.interactable && menuManager.interactable && GameService.controllerManager.GetButtonDown("UISubmit"))
        {
            ApplyChanges();
        }
    }
    
    private void ApplyChanges()
    {        
        GameSettings.fullscreen = fullScreen.selection;
        GameSettings.qualitySettings = quality.selection;
        // The spinner index is used both into availableResolutions and for ChangeResolution, so it
        // relies on resolutionNames sharing that order.
        GameSettings.resolutionWidth = GameSettings.resolutionHelper.availableResolutions[resolutions.selection].width;
        GameSettings.resolutionHeight = GameSettings.resolutionHelper.availableResolutions[resolutions.selection].height;
        GameSettings.SaveSettings();

        // Graphiscs updates are done immediately to make sure it works right in the menu.
        currentResolution = resolutions.selection;
        CameraSettings.ApplyQualitySettings();

        // apply other settings
        StartCoroutine(ApplySettingsCoro());
    }

    private System.Collections.IEnumerator ApplySettingsCoro()
    {
        yield return new WaitForEndOfFrame();
        // Passing true lets Unity apply its expensive quality changes as well.
        QualitySettings.SetQualityLevel(GameSettings.qualitySettings, true);
        GameSettings.resolutionHelper.ChangeResolution(currentResolution);
        MenuEvent_OnConfirm();
        OnBack();
    }
}
