/*
 * Drives a started level through the companion's permanent death, the game over menu, the player's
 * death and the end of a cycle. Each test builds its level with StartLevel from HudTestBase and
 * advances time with Step and StepSeconds. It then asserts on the HUD text lines, the pause flag,
 * the player's position and the end-cycle heart monitor at chosen moments of each timer or fade.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>UIPermaDeath after the companion's permanent death, and UIEndCycle after the player's.</summary>
    public class HudDeathTests : HudTestBase
    {
        // The player walked off and the companion left lifeless until her time runs out (10 s): her permanent death.
        static LevelFixture.Level PermanentDeath(int earlierDeaths)
        {
            var level = StartLevel();
            // Moving the player 5 units away from the checkpoint lets the later restart be checked
            // by the player returning to DefaultCheckpoint.
            level.player.transform.position = LevelFixture.DefaultCheckpoint + new Vector3(0f, 0f, 5f);
            // The ARIANNA_DEAD counter chooses the path. With 0 the game over menu appears, and
            // with 1 the level restarts by itself, as the two tests below show.
            GameController.instance.GetGlobalVariable("ARIANNA_DEAD").IntValue = earlierDeaths;
            level.companion.SetLifeless();
            // 10.2 s passes the companion's 10 s with a small margin, so her permanent death has
            // fired before the caller asserts.
            StepSeconds(10.2f);
            return level;
        }

        [Fact]
        public void AfterHerFirstPermanentDeathTheGameOverMenuOffersContinueWhichRestartsTheLevel()
        {
            var level = PermanentDeath(0);
            // Game over shows alone at first. The menu appears a second later, and the game is
            // paused by then.
            Assert.Equal(new[] { "Game over" }, Lines);
            StepSeconds(1f);
            Assert.Equal(new[] { "Thanks for playing", "Main menu", "> Continue" }, Lines);
            Assert.True(GameService.isPaused);

            // Continue is the focused entry, so submit picks it. The 3 s step lets the restart
            // finish before pause and position are checked.
            MenuFixture.Tap("UISubmit");
            StepSeconds(3f);
            Assert.False(level.gameOver.gameObject.activeSelf);
            Assert.False(GameService.isPaused);
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.player.transform.position);
            // Pause opening the pause menu shows that input is handled again after the restart.
            MenuFixture.Tap("Pause");
            Assert.True(level.ui.pauseMenuPanel.activeSelf);
        }

        [Fact]
        public void AfterALaterPermanentDeathTheLevelRestartsByItself()
        {
            var level = PermanentDeath(1);
            // With one earlier death no game over text appears. After 4 s the counter has gone
            // from 1 to 2, so this death was counted, and the level has restarted unpaused.
            Assert.Empty(Lines);
            StepSeconds(4f);
            Assert.Equal(2, GameController.instance.GetGlobalVariable("ARIANNA_DEAD").IntValue);
            Assert.False(level.gameOver.gameObject.activeSelf);
            Assert.False(GameService.isPaused);
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.player.transform.position);
        }

        [Fact]
        public void TheGameOverMenusMainMenuLeavesForTheMainMenu()
        {
            var level = StartLevel();
            LevelFixture.LoadingPage();
            // The loading page and a registered main menu scene must both exist before submit can
            // load that scene.
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", () => new GameObject("MainMenu"));
            GameController.instance.GetGlobalVariable("ARIANNA_DEAD").IntValue = 1;
            level.ui.ShowGameOver();
            StepSeconds(1.1f);
            // Pushing the vertical axis by +1 moves focus up from Continue to Main menu.
            MenuFixture.Push("UIVertical", 1f);
            Assert.Equal(new[] { "Thanks for playing", "> Main menu", "Continue" }, Lines);
            MenuFixture.Tap("UISubmit");
            StepSeconds(2f);
            Assert.Equal(GameConstants.LVL_MAINMENU, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.False(GameService.isPaused);
        }

        [Fact]
        public void ThePlayersDeathHidesTheHudUntilTheRestartShowsItAgain()
        {
            var level = StartLevel();
            // Two Empty lines are the HUD's idle text. The player's death hides them, and the
            // restart about 6 s later brings them back without a pause.
            Assert.Equal("Empty\nEmpty", Screen);
            LevelFixture.Kill(level.player);
            Assert.DoesNotContain("Empty", Screen);
            StepSeconds(6f);
            Assert.Equal("Empty\nEmpty", Screen);
            Assert.False(GameService.isPaused);
        }

        [Fact]
        public void TheEndOfACycleFlatlinesBeepsThenShowsTheCycleCountAndFadesIt()
        {
            var level = StartLevel();
            // CYCLE_COUNT 3 is the number later shown as Cycle 3.
            GameController.instance.GetGlobalVariable("CYCLE_COUNT").IntValue = 3;
            var monitor = level.endCycle.rateMonitor;
            level.ui.ShowEndCycle();
            // One frame after ShowEndCycle the monitor plays flat at 0 BPM and audio is paused.
            // Half a second later it has beaten once, and after a second the monitor is off and
            // the paused game shows the count.
            Step(1);
            Assert.True(monitor.IsPlaying && level.endCycle.rawImage.enabled);
            Assert.Equal(0, monitor.BeatsPerMinute);
            Assert.True(AudioListener.pause);
            StepSeconds(0.5f);
            Assert.Equal(1, monitor.Beats);
            StepSeconds(0.5f);
            Assert.False(monitor.gameObject.activeSelf);
            Assert.Equal(new[] { "Cycle 3" }, Lines);
            Assert.True(GameService.isPaused);
            // 1.2 s more fades the count out and disables the endCycle component. The game stays
            // paused until HideEndCycle is called.
            StepSeconds(1.2f);
            Assert.Empty(Lines);
            Assert.False(level.endCycle.enabled);

            level.ui.HideEndCycle();
            Assert.False(GameService.isPaused);
            Assert.False(level.endCycle.gameObject.activeSelf);
        }
    }
}
