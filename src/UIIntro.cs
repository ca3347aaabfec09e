/*
 * Plays the intro video, optionally with VSync off, then loads the level for the current game
 * mode.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIIntro : MonoBehaviour {
	public UIVideoPlayer videoPlayer;
	public Canvas canvas;
    public bool disableVSync;
    public float secondsBeforeLoadAfterVideo = 1f;

	/// <summary>
	/// Order: apply the VSync choice, play, wait for the video to stop, pause
	/// secondsBeforeLoadAfterVideo (skipped at 0 or less), restore VSync, request the load, hide
	/// the canvas.
	/// </summary>
	private IEnumerator Start() {
		DisableVSync(disableVSync);
		videoPlayer.Play();
		yield return null;
		while (videoPlayer.isPlaying) {
			yield return null;
		}
        if (secondsBeforeLoadAfterVideo > 0f) {
            yield return new WaitForSeconds(secondsBeforeLoadAfterVideo);
        }
		DisableVSync(false);
        LoadNextScene();
		canvas.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears FirstPlaying in the save data, then picks the level by GameService.GameMode; an
	/// unknown mode logs an error and falls back to the normal level.
	/// </summary>
	private void LoadNextScene() {
        SaveDataContext context = GameService.saveManager.context;
        context.gameData.SetBool("FirstPlaying", false);
        if (GameService.GameMode == GameConstants.NORMAL_MODE) {
            LoadingManager.LoadLevel(GameConstants.LVL_GAME, false);
        }
        else if (GameService.GameMode == GameConstants.NIGHTMARE_MODE) {
            LoadingManager.LoadLevel(GameConstants.LVL_NIGHTMARE, false);
		}
		else {
            dbg.LogError("Unknown game mode. Loading normal");
            LoadingManager.LoadLevel(GameConstants.LVL_GAME, false);
        }
    }

	private void DisableVSync(bool disable) {
		if  (disable) {
			// vSyncCount 0 hands pacing to targetFrameRate, and -1 uses the platform default rate.
			Application.targetFrameRate = -1;
			QualitySettings.vSyncCount = 0;
		} else {
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = -1;
		}
	}
}
