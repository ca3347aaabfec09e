/*
 * Shows the icon only when progression records the black medallion, refreshed at Start and on each
 * enable, and skipped without a GameController instance.
 */
using UnityEngine;

public class UIBlackMedallion : MonoBehaviour
{
	public GameObject icon;

	private void Start()
	{
		if (GameController.instance != null)
		{
			icon.SetActive(GameController.instance.Progression.BlackMedallion);
		}
	}

	private void OnEnable()
	{
		if (isActiveAndEnabled)
		{
			if (GameController.instance != null)
			{
				icon.SetActive(GameController.instance.Progression.BlackMedallion);
			}
		}
	}
}
