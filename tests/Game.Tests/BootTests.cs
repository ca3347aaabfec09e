/*
 * Boots the loader scene on the test engine and checks three outcomes. First, splashes show in
 * turn and then the main menu opens with the saved slots read. Second, an unreadable slot stops on
 * an error panel that is driven by simulated input. Third, a build passed true ends in a quit
 * request. Boot registers a menu scene that only makes a named marker object, so the menu's
 * arrival is found by looking for that marker.
 */
using System.IO;
using Host;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : TestBase
    {
        FirstSceneController Boot()
        {
            // Stays null until the engine runs the loader's builder; the tests use the result at
            // once, so they rely on LoadScene building the scene before it returns.
            FirstSceneController controller = null;
            Engine.RegisterScene(GameConstants.LVL_LOADER, "Boot", () => controller = BootScene.Build(false));
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", () => new GameObject("MainMenuMarker"));
            Engine.LoadScene(GameConstants.LVL_LOADER);
            return controller;
        }

        [Fact]
        public void BootShowsTheSplashesInTurnReadsTheSavedSlotsThenActivatesTheMenu()
        {
            SaveFixture.NewNormalGame(2).Save();
            Engine.Reset();
            var controller = Boot();
            var first = controller.splashList[0];
            var second = controller.splashList[1];

            // Five frames in, only the first splash is up. After 2.5 s more the second has
            // replaced it, and 3 s after that, about 5.5 s from the start, the menu has loaded.
            Step(5);
            Assert.True(first.isActiveAndEnabled);
            Assert.False(second.isActiveAndEnabled);

            StepSeconds(2.5f);
            Assert.False(first.isActiveAndEnabled);
            Assert.True(second.isActiveAndEnabled);
            Assert.Null(GameObject.Find("MainMenuMarker"));

            StepSeconds(3f);
            Assert.NotNull(GameObject.Find("MainMenuMarker"));
            Assert.Equal(GameConstants.LVL_MAINMENU, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(SaveManager.EResult.None, GameService.saveManager.result);
            Assert.True(GameService.saveManager.IsValidSlot(2));
            Assert.False(GameService.saveManager.HasDataInSlot(0));
        }

        [Fact]
        public void ACorruptSlotShowsTheErrorPanelWithRetryAndContinue()
        {
            Directory.CreateDirectory(Path.Combine(dataDir, "SaveGame"));
            // Sixteen bytes stand where slot 1's save is read; the boot stops on the error panel
            // instead of opening the menu.
            File.WriteAllBytes(Path.Combine(dataDir, "SaveGame", "Slot1.sav"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            var controller = Boot();

            StepSeconds(6f);
            Assert.True(controller.errorCanvasGroup.gameObject.activeSelf);
            Assert.Null(GameObject.Find("MainMenuMarker"));

            Assert.Contains("> Retry", ScreenReader.Read());
            int logged = Engine.LogLines.Count;
            InputDevice.Press("UISubmit");
            Step(3);
            Assert.True(Engine.LogLines.Count > logged);
            Assert.True(controller.errorCanvasGroup.gameObject.activeSelf);

            // Holding the vertical axis down for two frames moves the selection from Retry to
            // Continue. The axis is then set back to 0 so the selection moves no further.
            InputDevice.SetAxis("UIVertical", -1f);
            Step(2);
            InputDevice.SetAxis("UIVertical", 0f);
            Assert.Contains("> Continue", ScreenReader.Read());
            InputDevice.Press("UISubmit");
            Step(3);
            Assert.NotNull(GameObject.Find("MainMenuMarker"));
        }

        [Fact]
        public void TheSteamLicenceCheckQuitsTheGameWhenSteamManagerWakes()
        {
            Engine.RegisterScene(GameConstants.LVL_LOADER, "Boot", () => BootScene.Build(true));
            Engine.LoadScene(GameConstants.LVL_LOADER);
            Step(1);

            Assert.True(Engine.QuitRequested);
            Assert.False(Engine.Running);
        }
    }
}
