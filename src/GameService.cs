/*
 * Static hub for game-wide managers and flags that other code assigns. saveDisabled reports true
 * when no save manager exists and forwards writes only when one does. SetPause freezes or resumes
 * scaled time. A PlayerPrefs flag, set on start and cleared by SetAppClosed, lets WasAppKilled
 * detect a session that did not close through that call.
 */
using UnityEngine;

public static class GameService
{
    private static int currentGameMode;
    public static SaveManager saveManager;
    public static StatsManager statsManager;
    public static TrophyManager trophyManager;
    public static Localizations textManager;
    public static ControllerManager controllerManager;
    public static WorldStreaming worldStreamer;

    public static bool loading;
    public static bool quitting;
    private static bool paused;

    public static bool saveDisabled
    {
        get
        {
            return (saveManager == null || saveManager.disableSaves);
        }
        set
        {
            // Setting the value with no manager present does nothing, so the getter keeps
            // returning true.
            if (saveManager != null)
            {
                saveManager.disableSaves = value;
            }
        }
    }

    public static void SetPause(bool pause)
    {
        if (pause)
        {
            Time.timeScale = 0;
            paused = true;
        }
        else
        {
            Time.timeScale = 1;
            paused = false;
        }
    }

    public static bool isPaused
    {
        get
        {
            return paused;
        }
    }

    public static int GameMode
    {
        get { return currentGameMode; }
        set { currentGameMode = value; }
    }

    public static void SetAppStarted()
    {
        PlayerPrefs.SetInt("FOL_Started", 1);
    }

    public static void SetAppClosed()
    {
        PlayerPrefs.SetInt("FOL_Started", 0);
    }

    public static bool WasAppKilled()
    {
        return PlayerPrefs.GetInt("FOL_Started", 0) != 0;
    }

    public static bool canQuitApp = true;
}
