/*
 * Checks lock-on targeting through PlayerAimingHelper. Targets spawns the player at the origin
 * with enemies at the given points and steps once, and Target reads the current target's transform
 * or null. The tests cover choosing and cycling targets, facing and strafing while locked, and
 * three ways the lock is dropped.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerLockOnTests : PlayerTestBase
    {
        // The player at the origin facing +Z with enemies at the given points, all started.
        static (Teseo player, PlayerAimingHelper aiming, Enemy[] enemies) Targets(params Vector3[] positions)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var enemies = new Enemy[positions.Length];
            for (int i = 0; i < positions.Length; i++) enemies[i] = EnemyFixture.Build(positions[i]);
            Step(1);
            return (player, player.GetComponent<PlayerAimingHelper>(), enemies);
        }

        static Transform Target(PlayerAimingHelper aiming) => aiming.GetCurrentTarget()?.transform;

        [Fact]
        public void LockOnPicksTheEnemyNearestTheScreenCentreAndTheCycleInputMovesAlongTheOthers()
        {
            // All three enemies are 5 m ahead; the one at x 0.5 lies closest to the straight-ahead
            // line, so it is chosen over those at x 2 and x -4.
            var (player, aiming, e) = Targets(new Vector3(-4f, 0f, 5f), new Vector3(0.5f, 0f, 5f), new Vector3(2f, 0f, 5f));
            InputDevice.Press("LockOn");
            Step(3);
            Assert.True(aiming.isLockOn);
            Assert.Same(e[1].transform, Target(aiming));
            Assert.True(player.strafing);

            // Presses move from x 0.5 to x 2, then wrap to x -4; a negative axis steps back from x
            // -4 to x 2, so cycling follows horizontal order and wraps both ways.
            InputDevice.Press("LockOnCycle");
            Step(3);
            Assert.Same(e[2].transform, Target(aiming));
            InputDevice.Press("LockOnCycle");
            Step(3);
            Assert.Same(e[0].transform, Target(aiming));
            InputDevice.SetAxis("LockOnCycle", -1f);
            Step(3);
            Assert.Same(e[2].transform, Target(aiming));
        }

        [Fact]
        public void LockedOnThePlayerFacesTheTargetAndSideInputStrafes()
        {
            var (player, aiming, e) = Targets(new Vector3(5f, 0f, 5f));
            InputDevice.Press("LockOn");
            Step(3);
            InputDevice.SetAxis("Horizontal", 1f);
            StepSeconds(2f);
            Assert.Same(e[0].transform, Target(aiming));
            // The enemy at (5, 0, 5) lies 45 degrees to the right, so facing it means forward is
            // within 5 degrees of (1, 0, 1).
            Assert.True(Vector3.Angle(player.transform.forward, new Vector3(1f, 0f, 1f)) < 5f);
            Assert.True(player.animator.GetBool("Strafing"));
            Assert.True(player.animator.GetFloat("Direction") > 0.5f);
        }

        [Theory]
        [InlineData("sprint")]
        [InlineData("out of range")]
        [InlineData("sheath")]
        public void LockOnIsDropped(string how)
        {
            var (player, aiming, e) = Targets(new Vector3(0f, 0f, 5f));
            InputDevice.Press("LockOn");
            Step(3);
            Assert.True(player.strafing);

            if (how == "sprint") InputDevice.Hold("Sprint");
            // At 30 m the enemy is beyond the lock range the test expects; holding Sprint and
            // sheathing are the other two triggers, each given a second to take effect.
            if (how == "out of range") e[0].transform.position = new Vector3(0f, 0f, 30f);
            if (how == "sheath") player.SheathWeapon();
            StepSeconds(1f);
            Assert.False(aiming.isLockOn);
            Assert.Null(Target(aiming));
            Assert.False(player.strafing);
        }
    }
}
