using System.Collections.Generic;
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shared steps of the enemy tests: the player at the origin, the enemies' director, a clean log.</summary>
    public abstract class EnemyTestBase : TestBase
    {
        protected static Teseo Player() => PlayerFixture.Build(Vector3.zero);

        // Moves the player as his motor would; the enemies see it at their next tick.
        protected static void PlayerAt(Teseo player, Vector3 position) => player.transform.position = position;

        /// <summary>
        /// The log collects lines from every step since the base class cleared it, so one call at
        /// the end of a test covers all of its frames.
        /// </summary>
        protected static void NoExceptions() => Assert.DoesNotContain(Engine.LogLines, l => l.StartsWith("[Exception]"));

        // Counts the ticks the director gives each enemy over the frames stepped.
        protected static int[] CountTicks(int frames, params Enemy[] enemies)
        {
            // The starting lastUpdate values are saved first, so a tick on the very first stepped
            // frame is counted too.
            var last = new float[enemies.Length];
            var ticks = new int[enemies.Length];
            for (int i = 0; i < enemies.Length; i++) last[i] = enemies[i].lastUpdate;
            for (int f = 0; f < frames; f++)
            {
                // Stepping one frame at a time lets a change in lastUpdate mark at most one tick
                // per frame. Two ticks in one frame would count as one.
                Step(1);
                for (int i = 0; i < enemies.Length; i++)
                {
                    // A tick is counted when the value changed this frame. For example, if
                    // lastUpdate changes on 25 of 60 frames, the count is 25.
                    if (enemies[i].lastUpdate != last[i]) ticks[i]++;
                    last[i] = enemies[i].lastUpdate;
                }
            }
            return ticks;
        }
    }

    public class EnemyDirectorTests : EnemyTestBase
    {
        [Fact]
        public void RegisteredEnemiesAreTickedFromTheNearAndFarHeapsAtTheirRatesWithTheirGroupsLod()
        {
            Player();
            EnemyFixture.Director();
            // One frame runs the director's start before any enemy is registered.
            Step(1);
            var near = EnemyFixture.Build(new Vector3(0f, 0f, 8f));
            var far = EnemyFixture.Build(new Vector3(0f, 0f, 80f));
            AIDirector.RegisterEnemies(new List<Enemy> { near, far });

            int[] ticks = CountTicks(60, near, far);

            // In 60 frames the enemy 8 m away gets a tick about every two to three frames, and the
            // one 80 m away about every six to seven.
            Assert.InRange(ticks[0], 20, 30);
            Assert.InRange(ticks[1], 8, 10);
            Assert.Equal(0, near.GetCurrentLod());
            Assert.Equal(1, far.GetCurrentLod());
            Assert.True(near.manualUpdate);
            NoExceptions();
        }

        [Fact]
        public void AnEnemyJoinsTheNearGroupBelowNearDistanceAndReturnsToFarOnlyBeyondFarDistance()
        {
            var player = Player();
            // A non-aggressive enemy does not chase, so its distance changes only when the test
            // moves the player.
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 50f), configure: e => e.agressive = false);
            EnemyFixture.StartDirector();
            // At 50 m the enemy starts in the far group and gets 4 to 5 ticks in 30 frames.
            Assert.InRange(CountTicks(30, enemy)[0], 4, 5);

            // At 35 m it drops below the near distance and joins the near group within 10 frames.
            PlayerAt(player, new Vector3(0f, 0f, 15f));
            Step(10);
            Assert.Equal(0, enemy.GetCurrentLod());
            PlayerAt(player, Vector3.zero);
            // Back at 50 m it stays near, now getting 10 to 15 ticks in 30 frames. Joining and
            // leaving use different distances.
            Assert.InRange(CountTicks(30, enemy)[0], 10, 15);
            Assert.Equal(0, enemy.GetCurrentLod());

            // At 65 m it is beyond the far distance, so it returns to LOD 1 and the far rate.
            PlayerAt(player, new Vector3(0f, 0f, -15f));
            Step(10);
            Assert.Equal(1, enemy.GetCurrentLod());
            Assert.InRange(CountTicks(30, enemy)[0], 4, 5);
        }

        [Fact]
        public void UnRegisterEnemiesRemovesOnlyTheEnemiesItIsGiven()
        {
            Player();
            EnemyFixture.Director();
            Step(1);
            var leaving = EnemyFixture.Build(new Vector3(-3f, 0f, 8f));
            var staying = EnemyFixture.Build(new Vector3(3f, 0f, 8f));
            // Each enemy is registered through its own list, so the unregister call can be handed
            // just one of them.
            var sector1 = new List<Enemy> { leaving };
            AIDirector.RegisterEnemies(sector1);
            AIDirector.RegisterEnemies(new List<Enemy> { staying });
            Step(5);

            AIDirector.UnRegisterEnemies(sector1);

            Assert.Equal(new[] { staying }, AIDirector.AllEnemies);
            int[] ticks = CountTicks(30, leaving, staying);
            // An unregistered enemy gets no ticks at all, while the other keeps the near rate of
            // 10 to 15 per 30 frames.
            Assert.Equal(0, ticks[0]);
            Assert.InRange(ticks[1], 10, 15);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RespawningAllEnemiesRevivesTheLivingAndTheRespawnableDeadAtTheirStart(bool respawnable)
        {
            var player = Player();
            var living = EnemyFixture.Build(new Vector3(2f, 0f, 8f));
            var dead = EnemyFixture.Build(new Vector3(-2f, 0f, 8f), configure: e => e.respawnable = respawnable);
            EnemyFixture.StartDirector();
            // Sixty frames of chasing move both enemies off their start positions, which the
            // assertion below confirms for the living one.
            Step(60);
            living.currentHealth = 30;
            // Health is set directly, and five more frames let the enemy with zero health go into
            // its dead state.
            dead.currentHealth = 0;
            Step(5);
            Assert.True(dead.isDead);
            Assert.NotEqual(new Vector3(2f, 0f, 8f), living.transform.position);

            // The respawn pass is followed by OnRespawn, and the assertions below check the state
            // after both calls.
            AIDirector.RespawnAllEnemies();
            AIDirector.OnRespawn();

            Assert.Equal(100, living.currentHealth);
            Assert.Equal(new Vector3(2f, 0f, 8f), living.transform.position);
            // A dead enemy comes back only when it is respawnable. Otherwise it stays dead at zero
            // health.
            Assert.Equal(!respawnable, dead.isDead);
            Assert.Equal(respawnable ? 100 : 0, dead.currentHealth);
            Assert.False(living.shouldRespawn);
            NoExceptions();
        }
    }

    public class EnemySenseTests : EnemyTestBase
    {
        [Fact]
        public void AnEnemySeesThePlayerChasesHimStrafesCloseByLosesHimFarAwayAndWalksHome()
        {
            var player = Player();
            // A patrol speed of 1 sets how fast the enemy walks home at the end of the test.
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 8f), configure: e => e.patrolSpeed = 1f);
            EnemyFixture.StartDirector();
            Step(10);
            Assert.True(enemy.context.playerDetected);
            Assert.True(enemy.context.chasingTarget);
            Assert.True(enemy.animator.GetFloat("Speed") > 0f);

            // Seven seconds of chasing bring the enemy within 3 m of the player at the origin,
            // where it strafes instead of closing in.
            StepSeconds(7f);
            Assert.True(enemy.transform.position.z < 3f);
            Assert.True(enemy.strafing);
            Assert.True(enemy.animator.GetBool("Strafing"));

            // With the enemy near z 3 and the player at z -30, about 33 m separate them, beyond
            // the lost distance.
            PlayerAt(player, new Vector3(0f, 0f, -30f));
            Step(10);
            Assert.False(enemy.context.playerDetected);
            Assert.False(enemy.context.chasingTarget);
            StepSeconds(10f);
            // The walk home of about 5 m at 1 m/s fits within the ten seconds.
            Assert.True(Vector3.Distance(enemy.transform.position, enemy.startPosition) < 0.6f);
            NoExceptions();
        }

        [Fact]
        public void ASeenPlayerIsKeptUpToTheLostDistanceButOnlySpottedWithinTheDetectDistance()
        {
            var player = Player();
            // A chase speed of zero keeps the enemy at z 15, so each player position gives an
            // exact distance.
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 15f), configure: e => e.chaseSpeed = 0f);
            EnemyFixture.StartDirector();
            Step(10);
            Assert.False(enemy.context.playerDetected);

            // At 8 m the player is spotted, while at 15 m he was not.
            PlayerAt(player, new Vector3(0f, 0f, 7f));
            Step(10);
            Assert.True(enemy.context.playerDetected);

            // Back at 15 m, a player already seen is still kept.
            PlayerAt(player, Vector3.zero);
            Step(10);
            Assert.True(enemy.context.playerDetected);

            // At 21 m he is past the lost distance and the enemy drops him.
            PlayerAt(player, new Vector3(0f, 0f, -6f));
            Step(10);
            Assert.False(enemy.context.playerDetected);
        }

        [Theory]
        [InlineData(3f, false, true)]
        [InlineData(6f, false, false)]
        [InlineData(3f, true, false)]
        public void BehindTheEnemyThePlayerIsNoticedOnlyCloserThanTheMinDetectDistanceWithNothingBetween(float distance, bool wall, bool detected)
        {
            Player();
            // With the identity rotation the enemy faces +Z, away from the player at the origin,
            // so the player stands behind it.
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, distance), configure: e => e.transform.rotation = Quaternion.identity);
            if (wall)
            {
                var box = new GameObject("Wall").AddComponent<BoxCollider>();
                // The wall sits halfway between them at chest height and is wide and tall enough
                // to block the line between them.
                box.transform.position = new Vector3(0f, 1f, distance / 2f);
                box.size = new Vector3(4f, 4f, 0.2f);
            }
            EnemyFixture.StartDirector();
            Step(10);
            Assert.Equal(detected, enemy.context.playerDetected);
        }

        [Fact]
        public void AHitFromAnUnseenPlayerAlertsTheEnemyWideningItsSightUntilTheAlertRunsOut()
        {
            var player = Player();
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 25f), configure: e => e.chaseSpeed = 0f);
            EnemyFixture.StartDirector();
            Step(10);
            Assert.False(enemy.context.playerDetected);

            // The hit names the player as its sender, and he is 25 m away and unseen.
            enemy.TakeDamage(new Damage { value = 1, sender = player.transform, attackID = 1, ignoreDefense = true });
            Step(10);
            Assert.True(enemy.context.alerted);
            Assert.True(enemy.context.playerDetected);

            // After two seconds the alert has run out, and 25 m is again too far to see him.
            StepSeconds(2f);
            Assert.False(enemy.context.alerted);
            Assert.False(enemy.context.playerDetected);
        }

        [Fact]
        public void WithAWaypointAreaTheEnemyPatrolsFromPointToPointStayingAtEachAWhile()
        {
            Player();
            var area = new GameObject("Area").AddComponent<Invector.vWaypointArea>();
            var points = new List<vWaypoint>();
            foreach (var at in new[] { new Vector3(20f, 0f, 20f), new Vector3(24f, 0f, 20f) })
            {
                var w = new GameObject("Waypoint").AddComponent<vWaypoint>();
                w.transform.position = at;
                w.timeToStay = 3f;
                area.waypoints.Add(w);
                points.Add(w);
            }
            // The start point is about 4.5 m from both waypoints, and each waypoint holds the
            // enemy for 3 seconds.
            var enemy = EnemyFixture.Build(new Vector3(22f, 0f, 16f), configure: e =>
            {
                e.patrolSpeed = 1f;
                EnemyFixture.Patrol(e).pathArea = area;
            });
            EnemyFixture.StartDirector();

            StepSeconds(6f);
            Assert.True(points[1].IsOnWay(enemy.transform));
            Assert.True(Vector3.Distance(enemy.transform.position, points[1].position) < 1f);

            // Six more seconds cover the 3-second stay and the start of the walk, so the enemy has
            // left point 1 and is on its way to point 0.
            StepSeconds(6f);
            Assert.False(points[1].IsOnWay(enemy.transform));
            Assert.True(points[0].IsOnWay(enemy.transform));
            NoExceptions();
        }
    }
}
