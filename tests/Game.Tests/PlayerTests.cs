/*
 * Fails any player test whose run logged an exception, and then covers movement: camera-relative
 * walking and turning, sprinting against stamina, and the roll button. That button rolls while the
 * player moves and dashes when the player stands still, unless a direction arrives in time. Flags,
 * stamina, state names and the roll and dash counters are read after fixed numbers of steps, so
 * each test's step counts are part of what it checks.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player tests' base: a test also fails when the game logged an exception while it ran.</summary>
    public abstract class PlayerTestBase : TestBase
    {
        public override void Dispose()
        {
            // Exceptions are gathered before teardown and asserted after it, so base.Dispose still
            // runs when the assertion fails.
            var exceptions = Engine.LogLines.Where(l => l.StartsWith("[Exception]")).ToList();
            base.Dispose();
            Assert.Empty(exceptions);
        }
    }

    public class PlayerMovementTests : PlayerTestBase
    {
        /// <summary>
        /// Each test takes its own reading before acting and expects that reading plus one, so
        /// whatever count earlier tests left behind does not matter.
        /// </summary>
        static int Rolls => GameStats.Get(GameStats.ROLLS);
        static int Dashes => GameStats.Get(GameStats.DASH);

        [Fact]
        public void WalkingTurnsThePlayerToTheCameraRelativeInput()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            InputDevice.SetAxis("Horizontal", 1f);
            // Sixty steps give the player time to finish turning before the 5° check.
            Step(60);
            Assert.True(player.onGround);
            Assert.Equal(1f, player.speed, 2);
            Assert.True(Vector3.Angle(player.transform.forward, Vector3.right) < 5f);
            Assert.True(player.animator.GetFloat("Speed") > 0.9f);

            // The camera turns to look along world +X: the same input now leads to its right, world -Z.
            Camera.main.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Step(60);
            Assert.True(Vector3.Angle(player.transform.forward, Vector3.back) < 5f);
        }

        [Fact]
        public void HoldingSprintWhileMovingDrainsStaminaAndAddsSpeedUntilReleased()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            InputDevice.SetAxis("Vertical", 1f);
            InputDevice.Hold("Sprint");
            StepSeconds(1f);
            Assert.True(player.sprinting);
            // Stamina must sit between 70 and 85 after one second of sprinting, so the check
            // covers the rate of drain as well as the fact that stamina drains.
            Assert.InRange(player.currentStamina, 70f, 85f);
            Assert.True(player.speed > 1.4f);

            InputDevice.Release("Sprint");
            StepSeconds(1f);
            Assert.False(player.sprinting);
            Assert.Equal(1f, player.speed, 2);
        }

        [Fact]
        public void RollWhileMovingPlaysTheRollPaysStaminaAndEndsWithTheState()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            int rolls = Rolls;
            InputDevice.SetAxis("Vertical", 1f);
            // Ten steps of forward input first make the player count as moving, which turns the
            // Roll press into a roll rather than the dash of the next test.
            Step(10);
            InputDevice.Press("Roll");
            Step(2);
            Assert.True(player.rolling);
            Step(12);
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("RollForward"));
            Assert.Equal(75f, player.currentStamina, 0);
            Assert.Equal(rolls + 1, Rolls);

            StepSeconds(1f);
            Assert.False(player.rolling);
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("Locomotion"));
        }

        [Fact]
        public void RollPressedStandingStillDashesAndTheDashEndsOnItsExitTransition()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            int dashes = Dashes;
            InputDevice.Press("Roll");
            Step(14);
            Assert.True(player.dashing);
            Assert.False(player.rolling);
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("Dash"));
            Assert.Equal(70f, player.currentStamina, 0);
            Assert.Equal(dashes + 1, Dashes);

            // A second press after the dash has ended must dash again, which shows the dashing
            // flag was cleared when the state was left.
            StepSeconds(1f);
            Assert.False(player.dashing);
            InputDevice.Press("Roll");
            Step(14);
            Assert.True(player.dashing);
        }

        [Theory]
        [InlineData(1f, 0f, "RollRight")]
        [InlineData(-1f, 0f, "RollLeft")]
        [InlineData(0f, -1f, "RollForward")]
        public void ADirectionHeldWhenTheDashWindowClosesRollsThatWay(float x, float y, string state)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            InputDevice.Press("Roll");
            // The direction arrives after 5 steps, inside the 14 steps (5 + 9) that the dash test
            // needs to reach Dash, so a roll happens in place of the dash.
            Step(5);
            InputDevice.SetAxis("Horizontal", x);
            InputDevice.SetAxis("Vertical", y);
            Step(9);
            Assert.True(player.rolling);
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName(state));
        }

        [Fact]
        public void RollNeedsMoreStaminaThanItsCost()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            InputDevice.SetAxis("Vertical", 1f);
            Step(10);
            // Stamina exactly equal to the cost must be refused. The 10 s recovery delay keeps
            // stamina from refilling during the 14 steps, so the final equality shows nothing was
            // spent.
            player.currentStamina = player.roll.staminaCost;
            player.staminaRecoveryDelay = 10f;
            InputDevice.Press("Roll");
            Step(14);
            Assert.False(player.rolling);
            Assert.False(player.dashing);
            Assert.Equal(player.roll.staminaCost, player.currentStamina);
        }
    }
}
