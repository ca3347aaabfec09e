/*
 * Tests of the main menu itself. They check that it starts with the saved settings and lists Load
 * game when a save exists, that submit and cancel move between screens with a sound, and the ways
 * the program quits or starts from the start page. One test quits the engine and restarts it with
 * Engine.Reset to check what survives between runs.
 */
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.MenuFixture;

namespace Game.Tests
{
    public class MenuTests : TestBase
    {
        [Fact]
        public void TheMenuStartsWithTheSavedSettingsAndOffersTheSavedGame()
        {
            Services();
            // A saved game in slot 1 makes Load game appear. The saved IT language and quality
            // level 0 are applied at start.
            SeedSlot(1, GameConstants.NORMAL_MODE);
            PlayerPrefs.SetString("Settings.Language", "IT");
            PlayerPrefs.SetInt("Settings.Quality", 0);

            MenuFixture.Start();

            Assert.Equal("IT", Localizations.CurrentLanguage().iso);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal("Annulla\n> New game\nLoad game\nOptions\nQuit", ScreenReader.Read());
        }

        [Fact]
        public void TheSlotLastChosenIsCurrentAgainWhenTheGameStartsNextTime()
        {
            Services();
            SeedSlot(0, GameConstants.NORMAL_MODE);
            SeedSlot(2, GameConstants.NORMAL_MODE);
            MenuFixture.Start();
            Push("UIVertical", -1);
            Tap("UISubmit");
            // Slots 0 and 2 are saved, and the left push selects slot 2, which is then loaded.
            Push("UIHorizontal", -1);
            Tap("UISubmit");
            StepSeconds(2f);
            Assert.Equal(GameConstants.LVL_GAME, SceneManager.GetActiveScene().buildIndex);
            // Quitting and resetting the engine keeps the last choice, so the restarted menu makes
            // slot 2 current again.
            Application.Quit();
            Step();

            Engine.Reset();
            var menu = MenuFixture.Start();

            Assert.Equal(2, menu.Save.CurrentSlotIndex);
        }

        [Fact]
        public void SubmitOpensAScreenAndCancelReturnsToTheEntryThatOpenedIt()
        {
            var menu = MenuFixture.Start();
            Assert.Equal("Cancel\n> New game\nOptions\nQuit", ScreenReader.Read());

            // A move plays the menu sound, which has ended 0.2 s later. Submit plays nothing,
            // while cancel plays the sound again.
            Push("UIVertical", -1);
            Assert.True(menu.Sound.isPlaying);
            StepSeconds(0.2f);
            Tap("UISubmit");
            Assert.Equal("Cancel\n> Audio\nGraphics\nBrightness\nLanguage\nControls", ScreenReader.Read());
            Assert.False(menu.Sound.isPlaying);

            Push("UIVertical", -1);
            StepSeconds(0.2f);
            Tap("UICancel");
            Assert.True(menu.Sound.isPlaying);
            // Cancel puts focus back on Options, the entry that opened the screen, not on the
            // first entry.
            Assert.Equal("Cancel\nNew game\n> Options\nQuit", ScreenReader.Read());

            Tap("UISubmit");
            Assert.Contains("> Audio", ScreenReader.Read());
        }

        [Fact]
        public void QuitAsksTheApplicationToQuitAndMarksACleanExit()
        {
            // FOL_Started is 1 before the run. Quitting through the menu stops the engine and sets
            // it to 0, which is checked after Reset.
            PlayerPrefs.SetInt("FOL_Started", 1);
            MenuFixture.Start();
            Push("UIVertical", -1);
            Push("UIVertical", -1);

            Tap("UISubmit");

            Assert.False(Engine.Running);
            Engine.Reset();
            Assert.Equal(0, PlayerPrefs.GetInt("FOL_Started", -1));
        }

        [Fact]
        public void EscapeQuitsWhereExitGameIsInTheScene()
        {
            // An ExitGame component on its own in the scene quits on Escape.
            Make<ExitGame>();
            Step();

            Tap("Escape");

            Assert.False(Engine.Running);
        }

        [Fact]
        public void TheStartActionOnTheStartPageLoadsTheGameScene()
        {
            Services();
            RegisterTargets();
            StartPage page = null;
            Engine.Build(() =>
            {
                page = Make<StartPage>();
                page.gameScene = GameConstants.LVL_GAME;
                // StartPage is given the scene to load and a Start button whose icon child uses a
                // Glyph child as its image.
                page.startButton = new GameObject("Start");
                HudFixture.Child<UIControllerIcon>(page.startButton.transform, "Icon").image = HudFixture.Child<UnityEngine.UI.Image>(page.startButton.transform, "Glyph");
            });
            Step();

            Tap("Start");
            // After the Start action, the game scene is active within 1.5 seconds.
            StepSeconds(1.5f);

            Assert.Equal(GameConstants.LVL_GAME, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
