/*
 * Shows a loading screen that survives the scene change. It loads the scene at build index
 * levelToLoad asynchronously and keeps the screen up until the load is done and at least
 * minTimeOnScreen unscaled seconds have passed. Awake marks the game as loading, turns off the
 * controller manager and starts the wait. When the wait ends, it unpauses, calls InitLevel on the
 * first GameController found and hides the loading screen if hideWhenFinished is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour
{
	public int levelToLoad;
	public Slider loadingProgress;
	public Image loadingIndicator;
	public bool hideWhenFinished { get; set; }
	public float minTimeOnScreen = 1.0f;
	public float spinSpeed = 1.0f;
	float timeSinceStarted;

	AsyncOperation currentLoading;

	void Awake()
	{
		currentLoading = null;
		GameService.loading = true;
		GameService.controllerManager.enabled = false;
		StartCoroutine(WaitLoadingCompleted());
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		AudioListener[] listeners = FindObjectsOfType<AudioListener>();
		foreach (AudioListener listener in listeners)
		{
			// Only the AudioListener on this loader's own GameObject stays enabled. Every other
			// listener in the scene is switched off.
			listener.enabled = ReferenceEquals(listener.gameObject, gameObject);
		}
	}

	IEnumerator WaitLoadingCompleted()
	{
		// Defers the load by one frame, so Start has already switched the audio listeners before
		// loading begins.
		yield return null;

		currentLoading = SceneManager.LoadSceneAsync(levelToLoad);
		// Both conditions must be met. For example, if the load finishes after 0.4 s and
		// minTimeOnScreen is 1.0, the loop keeps running about 0.6 s longer.
		while (!currentLoading.isDone || timeSinceStarted < minTimeOnScreen)
		{
			yield return null;

			timeSinceStarted += Time.unscaledDeltaTime;

			if (loadingIndicator != null)
				loadingIndicator.transform.Rotate(0, 0, spinSpeed);

			if (loadingProgress != null)
				loadingProgress.value = currentLoading.progress;
		}

		GameService.SetPause(false);

		GameController levelManager = FindObjectOfType<GameController>();
		if (levelManager != null)
			levelManager.GetComponent<GameController>().InitLevel();

		if(hideWhenFinished)
			LoadingManager.HideLoadingScreen();
	}
}
