using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Only one load runs at a time; the flag clears when Unity reports the scene loaded.
/// </summary>
internal static class LoadingManager
{
    private static LevelLoader currentLoader = null;
    private static bool loading = false;

    static LoadingManager()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public static bool isLoading
    {
        get { return loading; }
    }

    public static bool hasLoader
    {
        get { return currentLoader != null; }
    }

    public static void LoadIntro()
    {
        if (isLoading)
        {
            dbg.LogError("Cannot load while a loading operation is in progress");
            return;
        }

        loading = true;
        // The intro is loaded directly, without a loading page.
        SceneManager.LoadSceneAsync(GameConstants.LVL_INTRO);
    }

    public static LevelLoader LoadLevel(int level, bool autoHideLoad = false)
    {
        if (isLoading)
        {
            dbg.LogError("Cannot load while a loading operation is in progress");
            return currentLoader;
        }

        // Flag is set so a second request is refused until the spawned LevelLoader's scene
        // has finished loading.
        loading = true;

        GameObject loadingPageTemplate = Resources.Load<GameObject>("UI/LoadingPage");

        GameObject obj = Object.Instantiate(loadingPageTemplate);


        currentLoader = obj.GetComponent<LevelLoader>();
        currentLoader.levelToLoad = level;
        currentLoader.hideWhenFinished = autoHideLoad;

        // Listeners are removed before the new level so stale UI does not receive localisation
        // changes.
        Localizations.RemoveAllListeners();

        // Just like the main menu, this will disable gameplay
        // and any systems that might complicate things.
        GameService.loading = true;
        GameService.controllerManager.enabled = false;

        return currentLoader;
    }

    public static void HideLoadingScreen()
    {
        LevelLoader loader = Object.FindObjectOfType<LevelLoader>();
        if (loader != null)
        {
            Object.Destroy(loader.gameObject);
        }

        currentLoader = null;

        GameService.loading = false;
        GameService.controllerManager.enabled = true;


        // Frees assets from the previous level once the loading page is gone.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loading = false;
    }
}
