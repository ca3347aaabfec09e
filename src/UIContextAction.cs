/*
 * Shows a prompt for an interactable. SetAction hides the prompt for null or auto actions;
 * otherwise it fills in the localized message and the input glyph, then activates the prompt. The
 * message is built from the object tagged "Player", which is looked up in Start or lazily in
 * SetAction.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIContextAction : MonoBehaviour {
    [Tooltip("Icon that describe the action")]
    public Image button;
    [Tooltip("The action message")]
    public Text message;

    Invector.vCharacter player;

    // Use this for initialization
    void Start() {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Invector.vCharacter>();
    }

    public void SetAction(Interactable actionTrigger) {
        if (actionTrigger == null  || actionTrigger.autoAction) {
            gameObject.SetActive(false);
        }
        else {
            // Text and icon are filled only when the prompt becomes visible. While the prompt is
            // already shown, a different interactable keeps the earlier message and icon.
            if (!gameObject.activeSelf) {
                if (player == null) {
                    player = GameObject.FindGameObjectWithTag("Player").GetComponent<Invector.vCharacter>();
                }
                message.text = Localizations.GetText(actionTrigger.GetMessage(player));
                UpdateButtonImage(actionTrigger.action);
            }
            gameObject.SetActive(true);
        }
    }

    public void UpdateButtonImage(string action) {
        var img = ControllerGlyphMap.GetInputActionSprite(action);
        // A null glyph keeps the previous sprite.
        if (img != null) {
            button.sprite = img;
        }
    }

}
