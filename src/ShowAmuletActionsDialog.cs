/*
 * Shows the shared tutorial popup like the base class, but treats the localized text as a format
 * string filled with the glyph names of the Heal and BoostMode actions. While enabled it listens
 * for input-type changes and rebuilds the text so the glyphs match the current controller.
 * Starting locks movement, shows the popup and subscribes to its close event, which the base class
 * handles by unlocking and ending.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ShowAmuletActionsDialog : ShowUIDialogInteractor
{
    private void OnEnable()
    {
        // Subscribed on enable and removed on disable, so a disabled component receives no
        // input-type changes.
        GameService.controllerManager.onInputTypeChanged += new Action(this.OnControllerChanged);
    }

    private void OnDisable()
    {
        GameService.controllerManager.onInputTypeChanged -= new Action(this.OnControllerChanged);
    }

    private void OnControllerChanged()
    {
        // Before the first interaction there is no popup yet, so there is nothing to refresh.
        if (this.dialog != null)
        {
            this.SetupText();
        }
    }

    protected override void OnStartInteraction(Invector.vCharacter player)
    {
        if (this.dialog == null)
        {
            // The popup is looked up once, from the gameplay UI when UIController.current exists,
            // otherwise from the end-game HUD.
            if (UIController.current != null)
            {
                this.dialog = UIController.current.tutorialPopup;
            }
            else
            {
                this.dialog = UIEndGameHUD.current.tutorialPopup;
            }
        }
        this.SetupText();
        this.thePlayer = player;
        player.lockMovement = true;
        this.dialog.SetActive(true);
        this.dialog.GetComponent<UISimpleDialog>().closedEvent.AddListener(new UnityAction(this.OnDialogClosed));
    }

    private void SetupText()
    {
        // The popup is still hidden here, so its inactive text is searched too.
        TextMeshProUGUI componentInChildren = this.dialog.GetComponentInChildren<TextMeshProUGUI>(true);
        Sprite inputActionSprite = ControllerGlyphMap.GetInputActionSprite("Heal", 0);
        Sprite sprite = ControllerGlyphMap.GetInputActionSprite("BoostMode", 0);
        string text = Localizations.GetText(this.text);
        // Each missing glyph becomes "Undef" in its slot. For example, if only Heal is found, the
        // text is format(text, healName, "Undef").
        if (inputActionSprite != null && sprite != null)
        {
            componentInChildren.text = string.Format(text, inputActionSprite.name, sprite.name);
        }
        else if (inputActionSprite != null)
        {
            componentInChildren.text = string.Format(text, inputActionSprite.name, "Undef");
        }
        else if (sprite != null)
        {
            componentInChildren.text = string.Format(text, "Undef", sprite.name);
        }
        else
        {
            componentInChildren.text = string.Format(text, "Undef", "Undef");
        }
        // The configured font size is reapplied on every rebuild.
        componentInChildren.fontSize = (float)this.fontSize;
    }
}
