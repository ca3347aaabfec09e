/*
 * Shows each key icon from the progression flags at Start and on each later enable.
 */
using UnityEngine;

public class UIKeySlot : MonoBehaviour
{
	private bool started;
	public GameObject diamondKeyIcon;
	public GameObject squareKeyIcon;
	public GameObject pentagonKeyIcon;

	private void Start() {
		started = true;
		UpdateKeys();
	}

	private void OnEnable() {
		if (isActiveAndEnabled) {
			UpdateKeys();
		}
	}

	private void UpdateKeys() {
		// The first OnEnable runs before Start while started is still false, so nothing is read
		// until Start has run.
		if (started) {
			diamondKeyIcon.SetActive(GameController.instance.Progression.DiamondKey);
			squareKeyIcon.SetActive(GameController.instance.Progression.SquareKey);
			pentagonKeyIcon.SetActive(GameController.instance.Progression.PolygonKey);
		}
	}
}
