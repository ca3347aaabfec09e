using UnityEngine;

public class UIMainMenuManager : UIMenuManager
{
    private bool quittingApp;
     
    /// <summary>
    /// The last slot is restored before loading save data, and settings are loaded before the
    /// language and quality are applied from them.
    /// </summary>
    void Start()
    {
        // return to the previous settings.
        int last = PlayerPrefs.GetInt("LastSelectedSlot", -1);
        if (last >= 0)
        {
            GameService.saveManager.SetCurrentSlot(last);
        }

        GameService.saveManager.LoadDataIfNeeded();
        GameSettings.LoadSettings();

        Localizations.ChangeLanguage(GameSettings.language); // read the default language, if none was entered it will use the default (original)
        QualitySettings.SetQualityLevel(GameSettings.qualitySettings, true);
        
        Show();
    }

    /// <summary>
    /// The flag makes repeated quit requests run the save and quit only once.
    /// </summary>
    public void QuitTheGame()
    {
        if (!quittingApp)
        {
            quittingApp = true;
            ActiveScreen.DisableInteraction();
            GameService.SetAppClosed(); // save whatever needs to be saved.
            Application.Quit();
        }
        
    }    
}
