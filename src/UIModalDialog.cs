/*
 * Reusable modal with up to three buttons: each Choice overload shows the panel, sets the message,
 * rewires the buttons it uses to run the caller's action and then close, hides the rest, and gives
 * yes the initial focus.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIModalDialog : MonoBehaviour
{
    public Text message;
	public Button yesButton;
	public Button noButton;
	public Button cancelButton;

    public UISetFocusOnEnable focusHelper;

    public void Choice(string question, UnityEngine.Events.UnityAction yesEvent) {
        gameObject.SetActive(true);
		// Listeners are cleared first so handlers from an earlier question never fire again. The one
		// button shown is yes, so it carries the action.
		this.yesButton.onClick.RemoveAllListeners();
        this.yesButton.onClick.AddListener(yesEvent);
		this.yesButton.onClick.AddListener(ClosePanel);
        message.text = question;
		this.yesButton.gameObject.SetActive(true);
		this.noButton.gameObject.SetActive(false);
		this.cancelButton.gameObject.SetActive(false);
        focusHelper.elementWithFocus = this.yesButton.gameObject;
    }

    /// <summary>
    /// Yes and no are both rewired and shown; cancel stays hidden, so its listeners can't be
    /// reached.
    /// </summary>
    public void Choice(string question, UnityEngine.Events.UnityAction yesEvent, UnityEngine.Events.UnityAction noEvent) {
        gameObject.SetActive(true);
		this.yesButton.onClick.RemoveAllListeners();
		this.yesButton.onClick.AddListener(yesEvent);
		this.yesButton.onClick.AddListener(ClosePanel);
		// No gets a cleared listener list too, so an earlier dialog's no handler never runs.
		this.noButton.onClick.RemoveAllListeners();
		this.noButton.onClick.AddListener(noEvent);
		this.noButton.onClick.AddListener(ClosePanel);
        message.text = question;
		this.yesButton.gameObject.SetActive(true);
		this.noButton.gameObject.SetActive(true);
		this.cancelButton.gameObject.SetActive(false);
        focusHelper.elementWithFocus = this.yesButton.gameObject;
    }

	/// <summary>
	/// All three buttons are rewired and shown, and focus still starts on yes.
	/// </summary>
	public void Choice(string question, UnityEngine.Events.UnityAction yesEvent, UnityEngine.Events.UnityAction noEvent, UnityEngine.Events.UnityAction cancelEvent) {
		gameObject.SetActive(true);
		this.yesButton.onClick.RemoveAllListeners();
		this.yesButton.onClick.AddListener(yesEvent);
		this.yesButton.onClick.AddListener(ClosePanel);
		this.noButton.onClick.RemoveAllListeners();
		this.noButton.onClick.AddListener(noEvent);
		this.noButton.onClick.AddListener(ClosePanel);
		this.cancelButton.onClick.RemoveAllListeners();
		this.cancelButton.onClick.AddListener(cancelEvent);
		this.cancelButton.onClick.AddListener(ClosePanel);
		message.text = question;
		this.yesButton.gameObject.SetActive(true);
		this.noButton.gameObject.SetActive(true);
		this.cancelButton.gameObject.SetActive(true);
		focusHelper.elementWithFocus = this.yesButton.gameObject;
	}

	/// <summary>
	/// Each Choice adds this after the caller's action, so the action runs first and then the panel
	/// deactivates; any shown button therefore closes the dialog.
	/// </summary>
	private void ClosePanel() {
		this.gameObject.SetActive(false);
	}
}
