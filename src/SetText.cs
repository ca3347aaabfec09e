/*
 * Writes the localized text for the key in testo into a UI Text field on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetText : MonoBehaviour
{
    public Text textField;
    [LocalizedText]
    public string testo;

    public void SetTextScreen()
    {
        textField.text = Localizations.GetText(testo);
    }
}
