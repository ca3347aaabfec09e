/*
 * Shared boot helpers for the service tests, plus tests for saved settings, the resolution helper
 * and localized labels. ServicesBase.Boot registers the loader and main menu scenes and loads the
 * loader, and Unlocked lists the cached trophy unlocks. The settings tests write through
 * GameSettings, reset the engine over the same PlayerPrefs and load again. Their Dispose reloads
 * the defaults so the static settings do not carry into later tests. The localization tests wait
 * one frame for the text manager, build UILocalizeText labels over a Text, and read the screen.
 */
using System;
using System.Linq;
using Host;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The boot scene's services (scene 0 without SteamManager), loaded and started; the menu it preloads is empty.</summary>
    public abstract class ServicesBase : TestBase
    {
        protected static void Boot()
        {
            // Registration maps each scene index to a builder. Loading the loader index then runs
            // BootScene.Build(false).
            Engine.RegisterScene(GameConstants.LVL_LOADER, "Boot", () => BootScene.Build(false));
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", () => { });
            Engine.LoadScene(GameConstants.LVL_LOADER);
        }

        protected static TrophyIDS[] Unlocked()
        {
            // Filters in enum order, so every expected array the tests compare against must list
            // trophies in that order.
            return Enum.GetValues<TrophyIDS>().Where(t => GameService.trophyManager.IsTrophyUnlocked(t)).ToArray();
        }
    }

    public class ServicesSettingsTests : TestBase
    {
        public override void Dispose()
        {
            base.Dispose();
            GameSettings.LoadSettings(); // the defaults again (no PlayerPrefs left) for the tests that follow
            // The reloaded volume is applied as well, not just read back.
            GameSettings.ApplyVolumeSettings();
        }

        [Fact]
        public void SettingsAreSavedToPlayerPrefsAndLoadedBackAfterARestart()
        {
            GameSettings.resolutionWidth = 1280;
            GameSettings.resolutionHeight = 720;
            GameSettings.refreshRate = 144;
            GameSettings.fullscreen = 1;
            GameSettings.masterVolume = 40;
            GameSettings.qualitySettings = GameSettings.LOW_SETTINGS;
            GameSettings.language = "IT";
            GameSettings.brightness = 0.8f;
            // Everything above is written to PlayerPrefs here. The engine reset that follows keeps
            // the same file.
            GameSettings.SaveSettings();

            Engine.Reset(); // the game quits and starts again over the same PlayerPrefs file
            GameSettings.LoadSettings();
            Assert.Equal((1280, 720, 144, 1), (GameSettings.resolutionWidth, GameSettings.resolutionHeight, GameSettings.refreshRate, GameSettings.fullscreen));
            Assert.Equal((40, GameSettings.LOW_SETTINGS, "IT", 0.8f), (GameSettings.masterVolume, GameSettings.qualitySettings, GameSettings.language, GameSettings.brightness));

            Engine.Build(() => Make<AudioListenerSettings>());
            Step();
            // A masterVolume of 40 reaches the listener as 0.4 after one frame, compared to four
            // decimals.
            Assert.Equal(0.4f, AudioListener.volume, 4);
        }

        [Fact]
        public void WithNothingSavedTheSettingsAreTheScreenAndTheDefaults()
        {
            GameSettings.LoadSettings();

            // With empty PlayerPrefs: the current screen size, 60 Hz, windowed (0), volume 100,
            // high quality, an empty language and the default brightness.
            Assert.Equal((Screen.width, Screen.height, 60, 0), (GameSettings.resolutionWidth, GameSettings.resolutionHeight, GameSettings.refreshRate, GameSettings.fullscreen));
            Assert.Equal((100, GameSettings.HIGH_SETTINGS, "", GameSettings.DEF_BRIGHTNESS), (GameSettings.masterVolume, GameSettings.qualitySettings, GameSettings.language, GameSettings.brightness));
        }

        [Theory]
        [InlineData(1.5f, GameSettings.MAX_BRIGHTNESS)]
        [InlineData(0.5f, 0.5f)]
        public void AStoredBrightnessIsCappedAtTheMaximumOnly(float stored, float loaded)
        {
            // The key is written directly, so the cap applies on load: 1.5 becomes MAX_BRIGHTNESS,
            // while 0.5 is kept as is.
            PlayerPrefs.SetFloat("Settings.Brightness", stored);
            GameSettings.LoadSettings();
            Assert.Equal(loaded, GameSettings.brightness);
        }

        [Fact]
        public void ResolutionHelperListsTheModesOfAtLeast1024x720AndAppliesTheChosenOne()
        {
            ResolutionHelper helper = GameSettings.resolutionHelper;
            Assert.NotEmpty(helper.availableResolutions);
            // Every listed mode is at least 1024 by 720, so 800 by 600 is not found and gives -1.
            Assert.All(helper.availableResolutions, r => Assert.True(r.width >= 1024 && r.height >= 720));
            Assert.Equal(-1, helper.FindResolutionIndex(800, 600));
            int index = helper.FindResolutionIndex(1366, 768);
            Assert.Equal("1366 x 768", helper.resolutionNames[index]);

            // As the graphics options apply a choice: the chosen size into the settings, then the index.
            GameSettings.resolutionWidth = 1366;
            GameSettings.resolutionHeight = 768;
            GameSettings.fullscreen = 0;
            // fullscreen 0 gives a window with the cursor shown. The second call, with fullscreen
            // 1, gives full screen with the cursor hidden.
            helper.ChangeResolution(index);
            Assert.Equal((1366, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.True(Cursor.visible);

            GameSettings.fullscreen = 1;
            helper.ChangeResolution(index);
            Assert.True(Screen.fullScreen);
            Assert.False(Cursor.visible);
        }
    }

    public class ServicesLocalizationTests : TestBase
    {
        public override void Dispose()
        {
            // The language is set back to English only when localizations were loaded, so later
            // tests start in English.
            if (GameService.textManager != null)
            {
                Localizations.ChangeLanguage(SystemLanguage.English);
            }
            base.Dispose();
        }

        // The game's [RuntimeInitializeOnLoadMethod] loads Resources/Localizations.json on the first frame.
        static void LoadLocalizations()
        {
            Step();
            Assert.NotNull(GameService.textManager);
        }

        static UILocalizeText Label(string key)
        {
            var label = Make<UILocalizeText>(key);
            // The Text sits on the same object, and the label writes its string there.
            label.gameObject.AddComponent<Text>();
            label.key = key;
            return label;
        }

        [Fact]
        public void LabelsShowTheirKeysTextAndFollowALanguageChange()
        {
            LoadLocalizations();
            Engine.Build(() =>
            {
                Label("#BTN_CANCEL");
                Label("#BTN_HELP");
                Label("#NO_SUCH_KEY");
            });
            Step();
            // Labels read in creation order. A key with no text shows as __UNDEF__ followed by the
            // key.
            Assert.Equal("Cancel\nHelp\n__UNDEF__#NO_SUCH_KEY", ScreenReader.Read());

            Localizations.ChangeLanguage("IT");
            // NotifyLanguageChanged refreshes the live labels. #BTN_HELP has no Italian text, so
            // it turns undefined.
            Localizations.NotifyLanguageChanged();
            Assert.Equal("Annulla\n__UNDEF__#BTN_HELP\n__UNDEF__#NO_SUCH_KEY", ScreenReader.Read());
        }

        [Fact]
        public void ALanguageIsChosenBySystemLanguageIsoOrIndexAndAnUnknownOneFallsBackToTheSystemLanguage()
        {
            LoadLocalizations();
            for (int i = 0; i < GameConstants.SupportedLanguages.Length; i++)
            {
                // GetLanguageIso(i) is expected to return the i-th entry of SupportedLanguages.
                Assert.Equal(GameConstants.SupportedLanguages[i], Localizations.GetLanguageIso(i));
            }

            Localizations.ChangeLanguage(SystemLanguage.Italian);
            // Italian sits at index 1. Japanese is not supported, so the language falls back to
            // EN.
            Assert.Equal((1, "Incubo"), (Localizations.CurrentLanguageIndex(), Localizations.GetText("#MODE_NIGHTMARE")));
            Localizations.ChangeLanguage(SystemLanguage.Japanese);
            Assert.Equal("EN", Localizations.CurrentLanguage().iso);

            Localizations.ChangeLanguage("FR");
            Assert.Equal("Français", Localizations.GetText("#LANG_FR"));
            // An unknown iso code also ends at EN.
            Localizations.ChangeLanguage("XX");
            Assert.Equal("EN", Localizations.CurrentLanguage().iso);

            // Index 8 is accepted and gives HU. Index 9 throws ArgumentOutOfRangeException.
            Localizations.ChangeLanguage(8);
            Assert.Equal("HU", Localizations.CurrentLanguage().iso);
            Assert.Throws<ArgumentOutOfRangeException>(() => Localizations.ChangeLanguage(9));
        }

        [Fact]
        public void AHiddenLabelSkipsTheChangeAndTakesTheNewLanguageWhenShown()
        {
            LoadLocalizations();
            UILocalizeText label = null;
            Engine.Build(() => label = Label("#BTN_CLOSE"));
            Step();
            // The label is hidden before the change, so it must not refresh.
            label.gameObject.SetActive(false);

            Localizations.ChangeLanguage("IT");
            Localizations.NotifyLanguageChanged();
            Assert.Equal("Close", label.GetComponent<Text>().text);

            // Showing the label again takes the new language at once, with no Step.
            label.gameObject.SetActive(true);
            Assert.Equal("Chiudi", ScreenReader.Read());
        }
    }
}
