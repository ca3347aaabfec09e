/*
 * Game-over flow: Show clears the UI selection and starts ShowGameOver, which branches on the
 * global ARIANNA_DEAD variable and either presents a menu (main menu or continue) or restarts the
 * level after a delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPermaDeath : MonoBehaviour {
	
	public float timeBeforeRestart, timeBeforeRestart2;

	public bool useGrayScale;

	public GameObject background;
	public GameObject gameOverText;
	public GameObject developerMessage;
	public GameObject controls;

	public UIAriannaHUD ariannaHUD;

	public void Show() {
        EventSystem.current.SetSelectedGameObject(null);
        StartCoroutine(ShowGameOver());
	}

	void OnDisable() {
		// Grayscale is switched off whenever this disables, matching the switch-on in
		// ShowGameOver.
		if (useGrayScale) {
			UIController.current.GrayEffect(false);
		}
	}

	IEnumerator ShowGameOver() {
		EventSystem.current.SetSelectedGameObject(null);
		controls.gameObject.SetActive(false);
        developerMessage.SetActive(false);
		
		// With value 1 it applies the gray effect and shows the game-over text for
		// timeBeforeRestart scaled seconds, then shows the menu with the second child of controls
		// selected, pauses, and hides the HUD.
		if (GameController.instance.GetGlobalVariable("ARIANNA_DEAD").IntValue == 1) {
			if (useGrayScale) {
				UIController.current.GrayEffect(true);
			}

			gameOverText.SetActive(true);
			yield return new WaitForSeconds(timeBeforeRestart);

			background.SetActive(true);
			controls.gameObject.SetActive(true);
            developerMessage.SetActive(true);
			gameOverText.SetActive(false);
            yield return new WaitForEndOfFrame();

			// controls needs at least two children.
			EventSystem.current.SetSelectedGameObject(controls.transform.GetChild(1).gameObject);

			UIController.current.Pause();
            UIController.current.ShowHUD(false);
        } else {
			background.SetActive(false);
			gameOverText.gameObject.SetActive(false);
			// A realtime wait, so it still elapses when Time.timeScale is zero.
			yield return new WaitForSecondsRealtime(timeBeforeRestart2);

			UIController.current.Pause();
			GameController.instance.RestartLevel();
			ariannaHUD.heartRate.Hide();
		}
	}

	public void ReturnToMainMenu() {
		if (GameController.instance != null) {
			ariannaHUD.heartRate.Hide();
			UIController.current.HidePanels();
			GameController.instance.BackToMainMenu();
			UIController.current.CloseTopPanel();
		}
	}

	public void Continue() {
		if (GameController.instance != null) {
			GameController.instance.RestartLevel();
		}
	}
}
