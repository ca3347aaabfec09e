/*
 * Level controller for the closing scene. It overrides GameController so that RestartLevel does
 * nothing and GetCheckpoint returns null. Its InitFSM mutes audio and disables player input while
 * saved progression loads, then hides the loading screen, restores volume, snaps the camera and
 * re-enables input. EndGame saves with GameCompleted set and unlocks the configured trophy. It
 * then fades in the credits, lets them scroll, shows an exit button after exitButtonTime seconds
 * and loads the main menu once scrolling stops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Invector;

public class EndGameLevelManager : GameController
{
    public CanvasGroup credits;
    public CanvasGroup exitButton;
    public float fadeInTime;
    public float exitButtonTime;
    public UIScrollRectScroller scroller;
    public TrophyIDS completionTrophy;

    private void Start()
    {
        exitButton.alpha = 0;
        credits.alpha = 0;
        exitButton.gameObject.SetActive(false);
        credits.gameObject.SetActive(false);
        scroller.enabled = false;
    }

    public void EndGame()
    {
        SaveGame();
        GameAchievements.UnlockTrophy(completionTrophy);
        credits.gameObject.SetActive(true);
        scroller.Reset();
        StartCoroutine(FadeCredits());
    }

    public override void RestartLevel()
    {
    }

    public override Transform GetCheckpoint()
    {
        return null;
    }

    protected override IEnumerator InitFSM()
    {
        // A MasterVolume of -100 on the mixer silences output while loading; it is set back to 0
        // once the loading screen is hidden.
        audioMixer.SetFloat("MasterVolume", -100);
        vCharacter character = FindObjectOfType<vCharacter>();
        character.GetComponent<vThirdPersonInput>().enabled = false;

        yield return new WaitForEndOfFrame();

        SaveDataContext data = GameService.saveManager.context;

        // Progress is loaded only when saving is enabled and the save context passes validation;
        // otherwise runtimeData keeps the copy made in Awake.
        if (!GameService.saveDisabled && SaveManager.IsContexValid(data))
        {
            InternalLoadLevelData(data);
        }

        yield return new WaitForEndOfFrame();

        LoadingManager.HideLoadingScreen();
        audioMixer.SetFloat("MasterVolume", 0);
        Camera.main.GetComponent<v3rdPersonCamera>().Teleport();

        if (fadeComponent != null)
        {
            fadeComponent.FadeOut();
        }
        character.GetComponent<vThirdPersonInput>().enabled = true;
        yield return null;
        

    }


    protected override void InternalSaveLevelData(SaveDataContext context)
    {
        // Copies total play time into CompletedTime before runtimeData is written to the context,
        // then writes to storage.
        runtimeData.CompletedTime = runtimeData.PlayTime;
        context.gameData.SetBool("GameCompleted", true);
        runtimeData.Save(context);
        GameService.saveManager.Save();
    }

    protected override void InternalLoadLevelData(SaveDataContext context)
    {
        // carica i dati del gioco
        runtimeData.Load(context);
    }
    protected override void OnAwake()
    {
    }

    IEnumerator FadeCredits()
    {

        FindObjectOfType<vThirdPersonInput>().enabled = false;

        float alpha = 0;
        while (alpha < 1)
        {
            // Alpha rises by deltaTime/fadeInTime per frame: with fadeInTime 2 at 60 fps it grows
            // about 0.0083 a frame and reaches 1 after about two seconds; a fadeInTime of 0 gives
            // infinity, which Clamp01 caps at 1.
            alpha += Time.deltaTime / fadeInTime;
            alpha = Mathf.Clamp01(alpha);
            credits.alpha = alpha;
            yield return null;
        }
        // The deadline is set only once the fade has finished, so exitButtonTime counts from full
        // credit opacity.
        float exitTime = Time.time + exitButtonTime;
        scroller.enabled = true;
        while (scroller.isScrolling)
        {
            if (Time.time > exitTime)
            {
                if (exitButton.alpha < 1)
                {
                    exitButton.gameObject.SetActive(true);
                    exitButton.interactable = true;
                    // The button gains four alpha units per second, fully visible in about a
                    // quarter second, and only while the credits are still scrolling.
                    exitButton.alpha += 4 * Time.deltaTime;
                }
            }
            yield return null;
        }
        
        Localizations.RemoveAllListeners();
        SceneManager.LoadSceneAsync(GameConstants.LVL_MAINMENU);
    }
}
