/*
 * Shows the level's "Fragment" variable as an integer in the counter text, read at Start and again
 * on each enable; without a GameController instance the text is left untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFragment : MonoBehaviour {
	public Text fragmentCounter;

	private void Start()
	{
		if (GameController.instance != null)
		{
			VariantValue fragmentValue = GameController.instance.GetLevelVariable("Fragment");
			fragmentCounter.text = fragmentValue.IntValue.ToString();
		}
	}

	private void OnEnable()
	{
		if (isActiveAndEnabled)
		{
			if (GameController.instance != null)
			{
				VariantValue fragmentValue = GameController.instance.GetLevelVariable("Fragment");
				fragmentCounter.text = fragmentValue.IntValue.ToString();
			}
		}
	}
}
