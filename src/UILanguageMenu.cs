/*
 * Shows the localized names of the available languages in a spinner, with the current language
 * preselected. On submit it switches the language, saves its iso code in the settings, and at the
 * end of the frame refreshes every UILocalizeText in the scene before going back. Cancel uses the
 * base back behaviour and changes nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILanguageMenu : UIMenuScreen
{
    private int currentLanguage;
    private int currentQualityLevel;
    public UISpinner language;
    private string[] isoKeys;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnBecomeActive()
    {
        UpdateKeys();

        string iso = GameSettings.language;

        if (string.IsNullOrEmpty(iso)) // use the current language if no language has been set.
        {
            iso = Localizations.CurrentLanguage().iso;
        }   
        currentLanguage = Localizations.CurrentLanguageIndex();
        
        language.values.Clear();
        // Spinner positions match the language indices, so the selection can be passed straight to
        // ChangeLanguage.
        language.values.AddRange(isoKeys); // fill languages for the spinner to have.

        // set values for the spinner
        language.Set(currentLanguage, false, true);
    }

    protected override void HandleApplyChanges()
    {        
        if (canvasGroup.interactable && menuManager.interactable && GameService.controllerManager.GetButtonDown("UISubmit"))
        {
            ApplyChanges();
        }
    }

    private void UpdateKeys()
    {
        var languages = Localizations.GetLanguages();

        // The array is sized only on first use and reused later; each entry is the "#LANG_" text
        // for that language, not its iso code.
        if (isoKeys == null) isoKeys = new string[languages.Count];

        for (int i = 0; i < isoKeys.Length; i++)
        {
            isoKeys[i] = Localizations.GetText("#LANG_" + languages[i].iso);
        }
    }

    private void ApplyChanges()
    {
        // change localization first so the back of our menus has the action reflected immediately when we return back.
        currentLanguage = language.selection;
        Localizations.ChangeLanguage(currentLanguage);          
        GameSettings.language = Localizations.GetLanguageIso(currentLanguage);
        GameSettings.SaveSettings();

        StartCoroutine(ApplySettingsCoro());        
    }

    private IEnumerator ApplySettingsCoro()
    {
        // Waiting lets the language change settle before texts are refreshed.
        yield return new WaitForEndOfFrame();
        // FindObjectsOfType returns only active objects, so only texts visible now are refreshed
        // here.
        UILocalizeText[] allLocalizedTexts = FindObjectsOfType<UILocalizeText>();
        foreach (var text in allLocalizedTexts)
        {
            text.UpdateText();
        }
        MenuEvent_OnConfirm();
        OnBack();
    }
}
