/*
 * Opens the Rewired ControlMapper from a menu. It hides the menu canvas, deactivates the current
 * screen, applies the current language and opens the mapper. When the mapper closes, the canvas
 * returns and the screen is reactivated, with focus and interactivity restored a frame later.
 * Language assets are loaded in GameConstants.SupportedLanguages order, so
 * Localizations.CurrentLanguageIndex must use the same order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Rewired.UI.ControlMapper;

public class ShowControlMapper : MonoBehaviour
{
    public UIMenuManager menuManager;
    public Rewired.UI.ControlMapper.ControlMapper controlMapper;
    
    private List<LanguageData> controllerLanguages;

    // Use this for initialization
    void Start()
    {
        controlMapper.ScreenClosedEvent += OnScreenClosed;
        controlMapper.rewiredInputManager = FindObjectOfType<Rewired.InputManager>();
        controllerLanguages = new List<LanguageData>();
        foreach (string lang in GameConstants.SupportedLanguages) {
            controllerLanguages.Add(Resources.Load<Rewired.UI.ControlMapper.LanguageData>("ControlMapper/Languages/" + lang));
        }

    }

    public void ShowControlMenu()
    {
        GetComponentInParent<Canvas>().enabled = false;
        // The input manager is looked up again on each open rather than kept from Start.
        controlMapper.rewiredInputManager = FindObjectOfType<Rewired.InputManager>();
        menuManager.ActiveScreen.Deactivate();
        
        SetControlMapperLang();
        controlMapper.Open();
    }

    public void OnScreenClosed() {
        GetComponentInParent<Canvas>().enabled = true;
        menuManager.interactable = false;
        
        StartCoroutine(DelayActivation());
    }

    /// <summary>
    /// The screen is activated at once, but focus and interactivity wait one frame. interactable
    /// stays false until then.
    /// </summary>
    private IEnumerator DelayActivation() {
        menuManager.ActiveScreen.Activate();
        yield return null;
        menuManager.ActiveScreen.GainFocus();
        menuManager.interactable = true;
    }

    void SetControlMapperLang() {
        int index = Localizations.CurrentLanguageIndex();
        controlMapper.language = controllerLanguages[index];
    }

}
