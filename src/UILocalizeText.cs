/*
 * Fills the sibling Text with the localized string for key, and re-applies it on language changes
 * while active or on the next enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocalizeText : MonoBehaviour, ILocalizationListener
{
	[LocalizedText]
	public string key;

	Text text;

	void Awake()
	{
		// Registration needs a text manager, and OnDestroy checks the same condition before
		// unregistering.
		if (GameService.textManager != null)
        {
            Localizations.Register(this);
        }
	}

	void OnDestroy() {
		if (GameService.textManager != null) {
			Localizations.Unregister(this);
		}
	}

	public void OnLanguageChanged()
	{
		if (this.gameObject.activeInHierarchy && base.isActiveAndEnabled)
		{
			UpdateText();
		}
	}

	void Start()
	{
		text = GetComponent<Text>();
		if(text != null && !string.IsNullOrEmpty(key))
		{
			text.text = Localizations.GetText (key);
		}
	}

	void OnEnable()
	{
		UpdateText();
	}

	public void UpdateText()
	{
		if( text != null && !string.IsNullOrEmpty(key))
		{
			text.text = Localizations.GetText (key);
		}
	}
}
