/*
 * Covers the tutorial toast raised by TutorialAction and LevelManager. Tutorial clears an action's
 * progression flag and then places an auto-acting TutorialAction spot just above
 * LevelFixture.DefaultCheckpoint. The player that StartLevel spawns is then inside the spot and
 * triggers it within three frames. Learned reads the same progression flag back, so tests can
 * check that finishing or displacing a hint records the action. The toast's private icon is
 * reached through PlayerFixture.Get.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>UIActionToast: tutorial hints from TutorialAction and LevelManager, closed once the action is done.</summary>
    public class HudToastTests : HudTestBase
    {
        // A tutorial spot (auto action) for the action right where the player stands.
        static Interactable Tutorial(PlayerAction action, string message)
        {
            // The flag must be false first. Once an action is learned, its TutorialAction
            // terminates at once and shows nothing, as the end of the roll test checks.
            GameController.instance.Progression.variables.Set(action.ToString(), false);
            Interactable spot = null;
            Engine.Build(() =>
            {
                spot = InteractFixture.Trigger<Interactable>(LevelFixture.DefaultCheckpoint + Vector3.up, new Vector3(3f, 3f, 3f));
                spot.autoAction = true;
                var tutorial = spot.gameObject.AddComponent<TutorialAction>();
                tutorial.actionToExecute = action;
                tutorial.message = message;
                spot.interactObject = tutorial;
            });
            Step(3);
            return spot;
        }

        static bool Learned(PlayerAction action) => GameController.instance.Progression.variables[action.ToString()].BoolValue;

        [Fact]
        public void ATutorialSpotShowsItsHintUntilThePlayerRollsThenRecordsTheRoll()
        {
            var level = StartLevel();
            // ActionFlags is set to the ACT_Roll value. Once the roll hint has shown, the test
            // expects it back at 0.
            level.manager.GetLevelVariable("ActionFlags").IntValue = (int)PlayerAction.ACT_Roll;
            var spot = Tutorial(PlayerAction.ACT_Roll, "#TUT_ROLL");
            Assert.Equal(new[] { "Roll to dodge" }, Lines);
            Assert.Equal(0, level.manager.GetLevelVariable("ActionFlags").IntValue);
            // The toast's glyph for a roll on the keyboard is expected to be the "Space" sprite.
            Assert.Equal("Space", PlayerFixture.Get(level.toast, "icon") is UIGameActionIcon icon ? icon.sprite.name : null);

            // The player moves forward for 10 frames before rolling, then gets 15 frames for the
            // roll to be registered and the toast closed.
            InputDevice.SetAxis("Vertical", 1f);
            Step(10);
            InputDevice.Press("Roll");
            Step(15);
            Assert.Empty(Lines);
            Assert.True(Learned(PlayerAction.ACT_Roll));
            Assert.False(spot.inInteraction);

            // Learned, the hint is never shown again.
            var tutorial = spot.GetComponent<TutorialAction>();
            // Calling StartInteraction again after the roll is learned terminates the tutorial at
            // once, without showing the toast.
            tutorial.StartInteraction(level.player);
            Assert.True(tutorial.terminated);
            Assert.Empty(Lines);
        }

        [Fact]
        public void AnotherHintOverAnOpenOneCountsTheFirstAsLearnedAndEndsItsSpot()
        {
            var level = StartLevel();
            var spot = Tutorial(PlayerAction.ACT_Roll, "#TUT_ROLL");
            // The radar hint replaces the open roll hint, and the roll counts as learned. The
            // argument is its display time in seconds: after StepSeconds(1f) the toast is empty.
            level.manager.ShowRadarDisabled(1f);
            Step(1);
            Assert.Equal(new[] { "The path cannot be shown here" }, Lines);
            Assert.True(Learned(PlayerAction.ACT_Roll));
            Assert.False(spot.inInteraction);
            StepSeconds(1f);
            Assert.Empty(Lines);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(64, false)]
        public void TheFindHerHintShowsUnlessSearchingWasDoneAndClosesAtOnceWhileSheIsFree(int actionFlags, bool shown)
        {
            var level = StartLevel();
            GameController.instance.Progression.variables.Set("ACT_Search", false);
            level.manager.GetLevelVariable("ActionFlags").IntValue = actionFlags;
            // Whether the hint shows depends on ActionFlags: with 0 it shows and with 64 it does
            // not. A shown hint closes on the next frame and records ACT_Search as learned.
            level.manager.ShowFindJail();
            Assert.Equal(shown, level.toast.gameObject.activeSelf);
            if (!shown) return;
            Assert.Equal(new[] { "Find her" }, Lines);
            Step(1);
            Assert.False(level.toast.gameObject.activeSelf);
            Assert.True(Learned(PlayerAction.ACT_Search));
        }

        [Fact]
        public void TheReviveHintShowsOnceForItsTimeAndThePlayersDeathClosesAnyHint()
        {
            var level = StartLevel();
            // The revive hint shows with its action icon disabled and lasts the 2 seconds it is
            // given. A second call is expected to show nothing.
            level.manager.ShowReviveArianna(2f);
            Assert.Equal(new[] { "Bring her back to life" }, Lines);
            Assert.False(((UIGameActionIcon)PlayerFixture.Get(level.toast, "icon")).enabled);
            StepSeconds(2f);
            Assert.Empty(Lines);
            level.manager.ShowReviveArianna(2f);
            Assert.Empty(Lines);

            // A hint with a duration of 0 is opened first, and the toast must still be closed by
            // the player's death, reported through CheckHealth.
            level.manager.ShowRadarDisabled(0f);
            level.player.currentHealth = 0;
            level.player.CheckHealth();
            Step(2);
            Assert.False(level.toast.gameObject.activeSelf);
        }
    }
}
