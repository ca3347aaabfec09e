/*
 * Keeps the player's display, audio, quality, language and brightness options as static fields
 * backed by PlayerPrefs. The static constructor runs on first use of the class. It builds and
 * initialises the resolution helper, loads the saved values and sets cursor visibility, so any
 * read of these fields sees loaded settings. SaveSettings writes the fields back under the same
 * keys that LoadSettings reads.
 */
using UnityEngine;

public static class GameSettings
{
	public static int qualitySettings;

	public static int masterVolume;

	public static int fullscreen;

	public static int resolutionWidth;
	public static int resolutionHeight;
	public static int refreshRate;

	public static string language;
	 
	public static float brightness;

	public static ResolutionHelper resolutionHelper;

	public const float MIN_BRIGHTNESS = 0.75f;
	public const float MAX_BRIGHTNESS = 1.35f;
	public const float DEF_BRIGHTNESS = 1.05f;

	public const int LOW_SETTINGS = 0;
	public const int NORMAL_SETTINGS = 1;
	public const int HIGH_SETTINGS = 2;

	static GameSettings() 
	{
		resolutionHelper = new ResolutionHelper();
		resolutionHelper.Init();

		LoadSettings();
		ShowHideCursor();
	}

	public static void LoadSettings()
	{
		// Missing keys fall back to the current screen size, so a first run keeps the resolution
		// the game started with.
		resolutionWidth = PlayerPrefs.GetInt("ScreenManager Resolution Width", Screen.width);
		resolutionHeight = PlayerPrefs.GetInt("ScreenManager Resolution Height", Screen.height);
		refreshRate = PlayerPrefs.GetInt("Settings.RefreshRate", 60);
		fullscreen = PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 0);			//NOTE: It seems some integrated graphics hangs when changing resolution when going to or from fullscreen

        masterVolume = PlayerPrefs.GetInt("Settings.Volume", 100);

		qualitySettings = PlayerPrefs.GetInt("Settings.Quality", 2);
		language = PlayerPrefs.GetString("Settings.Language", string.Empty);

		brightness = PlayerPrefs.GetFloat("Settings.Brightness", DEF_BRIGHTNESS);
		// A stored value above MAX_BRIGHTNESS, such as 1.5, is capped to 1.35; lower values are
		// kept as read.
		if (brightness > MAX_BRIGHTNESS)
			brightness = MAX_BRIGHTNESS;
	}

	public static void SaveSettings()
	{
		PlayerPrefs.SetInt("ScreenManager Resolution Width", resolutionWidth);
		PlayerPrefs.SetInt("ScreenManager Resolution Height", resolutionHeight);
		PlayerPrefs.SetInt("Settings.RefreshRate", refreshRate);
		PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", fullscreen);
        PlayerPrefs.SetInt("Settings.Volume", masterVolume);

		PlayerPrefs.SetInt("Settings.Quality", qualitySettings);
		PlayerPrefs.SetFloat("Settings.Brightness", brightness);
		PlayerPrefs.SetString("Settings.Language", language);

		PlayerPrefs.Save();
	}

	public static void ApplyVolumeSettings()
	{
		AudioListener.volume = GetVolume();
    }

    public static void SetVolume(float volume)
    {
        // Takes a 0-100 percentage like masterVolume but only sets the listener, without storing
        // it; for example, 50 gives 0.5.
        AudioListener.volume = volume / 100f;
    }

    public static float GetVolume()
	{
		return (float)masterVolume / 100f;
	}

	public static void ShowHideCursor()
	{
		// The cursor is hidden when either the saved fullscreen flag or the current screen state
		// is fullscreen.
		if (fullscreen != 0 || Screen.fullScreen)
			Cursor.visible = false;
		else
			Cursor.visible = true;
	}
}
