/*
 * Runs the boot scene. InitFlow starts the splash sequence and at once begins loading the
 * main-menu scene in the background with activation held back. Each splash is shown and waited on
 * until it disables itself; save data then loads, with a loading panel while the save manager is
 * busy. A result of None activates the preloaded menu, and any other result shows the error panel,
 * whose buttons retry the load or go on to the menu anyway.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class FirstSceneController : MonoBehaviour
{
    public SplashScreen[] splashList;
    private int currentSplash;
    public CanvasGroup errorCanvasGroup;
    public CanvasGroup loadingCanvasGroup;
    public int sceneToLoad;
    public float loadOkTime = 1.0f;
    AsyncOperation mainMenuAsync;

    public void InitFlow()
    {
        StartCoroutine(SceneFSM());
        LoadMainMenuAsync();
    }

	IEnumerator SceneFSM()
	{
		yield return null;
        currentSplash = 0;
		while (currentSplash < splashList.Length)
		{
			splashList[currentSplash].Show();
			// The do-while always yields one frame before the first check, then keeps waiting
			// while the splash is active and enabled.
			do
			{
				yield return null;
			} while (splashList[currentSplash].isActiveAndEnabled);
			++currentSplash;
		}
        StartCoroutine(LoadGameData());
    }

    IEnumerator LoadGameData()
    {
        GameService.saveManager.Load();
        if (GameService.saveManager.isBusy)
        {
            loadingCanvasGroup.gameObject.SetActive(true);
            while (GameService.saveManager.isBusy) yield return null;
            loadingCanvasGroup.gameObject.SetActive(false);
        }

        if (GameService.saveManager.result == SaveManager.EResult.None)
        {
            
            LoadMainMenu();
        }
        else
        {
            errorCanvasGroup.gameObject.SetActive(true);
        }
    }

    void LoadMainMenuAsync()
    {
        mainMenuAsync = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single);
        mainMenuAsync.allowSceneActivation = false;
    }

    public void LoadError_Retry()
    {
        errorCanvasGroup.gameObject.SetActive(false);
        StartCoroutine(LoadGameData());
    }

    public void LoadError_Continue()
    {
        errorCanvasGroup.gameObject.SetActive(false);
        LoadMainMenu();
    }

	void LoadMainMenu()
	{
        Localizations.RemoveAllListeners();
        // If the background load was never started, a new load is issued; otherwise allowing
        // activation lets the held-back load finish.
        if(mainMenuAsync == null)
        {
            SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single);
        }
        else
        {
            mainMenuAsync.allowSceneActivation = true;
        }
	}
}
