/*
 * Swaps a button label's font size to a highlight size while Unity's event system has the button
 * selected, and restores the recorded size on deselect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButtonIcon : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public Text textButton;
    public int fontHighlight;
    private int fontSize;

    // Use this for initialization
    private void Awake()
    {
        if (textButton == null)
        {
            textButton = this.GetComponentInChildren<Text>();
        }
        // Recorded once in Awake, before any selection, so OnDeselect restores the label's
        // starting size.
        fontSize = textButton.fontSize;
    }

    public void OnSelect(BaseEventData data)
    {
        textButton.fontSize = fontHighlight;
    }

    public void OnDeselect(BaseEventData data)
    {
        textButton.fontSize = fontSize;
    }
}
