/*
 * Drives the companion heart-rate widget: it is hidden while the Arianna found by the
 * "CompanionAI" tag is alive, shown with progress timer/time while lifeless, and disabled on each
 * Respawn event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAriannaHUD : MonoBehaviour {
	private Arianna arianna;

	public UIAriannaHeartRate heartRate;

	public Text ariannaState;

	private void Start() {
		arianna = GameObject.FindGameObjectWithTag("CompanionAI").GetComponent<Arianna>();
		EventDispatcher.AddListener(GameEvent.Respawn, OnRespawn);
		heartRate.Hide();
	}

	private void OnDestroy() {
		EventDispatcher.RemoveListener(GameEvent.Respawn, OnRespawn);
	}

	private void OnRespawn() {
		heartRate.Disable();
	}

	private void Update() {
		UpdateHeartRate();
	}

	private void UpdateHeartRate() {
		if (!arianna.lifeless) {
			heartRate.Hide();
		} else {
			heartRate.Show();
			if (arianna.lifeless) {
				// A timer of 3 out of 10 gives 0.3.
				heartRate.normalizedTime = arianna.lifelessTimer / arianna.lifelessTime;
			}
		}
	}
}
