/*
 * Shows a tutorial popup as an interaction and finishes when the popup closes. Starting finds the
 * popup if none is assigned, fills in its localized text and font size, locks the character's
 * movement, shows it and listens for its closed event. Closing removes that listener, unlocks
 * movement and ends the interaction. Ending hides the popup and applies the configured outcomes:
 * it hides the rune, plays the particle and enables its Destroy_Parent_Shuriken, activates an
 * object, and sets a level bool variable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ShowUIDialogInteractor : InteractObject
{
    public GameObject dialog;
    public GameObject rune;
    public ParticleSystem particle;
    public GameObject gameObjectToActivate;
    public string levelManagerVar;
    [LocalizedText]
    public string text;
    public int fontSize;
    protected Invector.vCharacter thePlayer;
    public bool lockPlayerWhenOpen = true;

    protected override void OnStartInteraction(Invector.vCharacter player)
    {
        if (this.dialog == null)
        {
            if (UIController.current != null)
            {
                this.dialog = UIController.current.tutorialPopup;
            }
            else
            {
                this.dialog = UIEndGameHUD.current.tutorialPopup;
            }
        }
        // The popup is still hidden here, so its inactive text is searched too.
        TextMeshProUGUI componentInChildren = this.dialog.GetComponentInChildren<TextMeshProUGUI>(true);
        componentInChildren.text = Localizations.GetText(this.text);
        componentInChildren.fontSize = (float)this.fontSize;
        this.thePlayer = player;
        player.lockMovement = true;
        this.dialog.SetActive(true);
        this.dialog.GetComponent<UISimpleDialog>().closedEvent.AddListener(new UnityAction(this.OnDialogClosed));
    }

    protected void OnDialogClosed()
    {
        // A new delegate for the same method still removes the listener, because delegates compare
        // equal by target and method.
        this.dialog.GetComponent<UISimpleDialog>().closedEvent.RemoveListener(new UnityAction(this.OnDialogClosed));
        this.thePlayer.lockMovement = false;
        this.EndInteraction();
    }

    protected override void OnEndInteraction()
    {
        // Removal is repeated here because the interaction can end without the popup closing;
        // removing an absent listener does nothing.
        this.dialog.GetComponent<UISimpleDialog>().closedEvent.RemoveListener(new UnityAction(this.OnDialogClosed));
        this.dialog.SetActive(false);
        if (this.thePlayer != null)
        {
            this.thePlayer.lockMovement = false;
        }
        if (this.rune != null)
        {
            this.rune.SetActive(false);
        }
        if (this.particle != null)
        {
            this.particle.Play();
            this.particle.GetComponent<Destroy_Parent_Shuriken>().enabled = true;
        }
        if (this.gameObjectToActivate != null && !this.gameObjectToActivate.activeSelf)
        {
            this.gameObjectToActivate.SetActive(true);
        }
        // The level variable is written only when a name is given, and only ever set to true.
        if (!string.IsNullOrEmpty(this.levelManagerVar))
        {
            VariantValue levelVariable = GameController.instance.GetLevelVariable(this.levelManagerVar);
            levelVariable.BoolValue = true;
        }
    }
}
