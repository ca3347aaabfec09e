/*
 * Tests the dementors that rise around the companion when she strays from the player, and those
 * that spawn points and spawn groups produce. Companion builds the scene these need. It puts the
 * player at the origin and her at a chosen spot, links a checkpoint to a jail with Cage,
 * jailTransform and jailOut children, and gives the ring spawner its prefab and permission. Tests
 * then step time and check how many live dementors exist, where they stand, and that they go
 * inactive once she is jailed or dead.
 */
using System.Collections.Generic;
using System.Linq;
using AI;
using Game.Tests.Fixtures;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixtures.EnemyFixture;

namespace Game.Tests
{
    public class EnemyDementorTests : EnemyTestBase
    {
        // The player at the origin, the companion staying at companionAt, the level's "Default" checkpoint linked
        // to a jail (the find-her hint already seen); the ring spawner spawns the dementor prefab once progression
        // allows it.
        static Arianna Companion(Vector3 companionAt, bool canSpawn = true, bool campfire = false, AIPattern pattern = null)
        {
            // The player is built without the fixture's own companion, so the one spawned next is
            // the only companion.
            var player = PlayerFixture.Build(Vector3.zero, withCompanion: false);
            if (campfire) CompanionFixture.Campfire(companionAt, 4f);
            var arianna = CompanionFixture.Spawn(player, companionAt, AriannaState.Stay);

            var jail = new GameObject("Jail").transform;
            jail.position = new Vector3(30f, 0f, 0f);
            new GameObject("Cage").transform.SetParent(jail, false);
            new GameObject("jailTransform").transform.SetParent(jail.Find("Cage"), false);
            new GameObject("jailOut").transform.SetParent(jail, false);
            var checkpoint = LevelFixture.Checkpoint("Default", new Vector3(10f, 0f, 0f));
            checkpoint.gameObject.AddComponent<JailLink>().nearestJail = jail;
            GameController.instance.GetGlobalVariables().Set("ARIANNA_RADAR", false);
            GameController.instance.GetLevelVariables().Set("ActionFlags", (int)PlayerAction.ACT_Search);
            GameController.GetInstance<LevelManager>().SetCheckpoint(checkpoint);

            // The prefab is installed before progression allows spawning, so the first ring
            // already uses the given pattern.
            DementorSpawnerAroundObject.instance.prefabs = new[] { DementorPrefab(pattern) };
            GameController.instance.Progression.CanSpawnDementor = canSpawn;
            return arianna;
        }

        /// <summary>
        /// Dead dementors are filtered out so that only live ones are counted.
        /// </summary>
        static Dementor[] Dementors() => Object.FindObjectsOfType<Dementor>().Where(d => !d.isDead).ToArray();

        /// <summary>
        /// ignoreDefense lets 100 damage through in one call, which the spawn test shows leaves 0
        /// health.
        /// </summary>
        static void Kill(Dementor dementor) =>
            dementor.TakeDamage(new Damage { value = 100, sender = Teseo.current.transform, attackID = 99, ignoreDefense = true });

        [Fact]
        public void DementorsRiseAroundTheStrayingCompanionHuntHerIntoTheirCircleAndVanishOnceSheIsJailed()
        {
            var arianna = Companion(new Vector3(0f, 0f, -20f));
            var spawner = DementorSpawnerAroundObject.instance;
            // At 20 m nothing has spawned after 2.5 s. By 3.5 s exactly three have, each 3.5 to
            // 5.1 m from her, and the spawner's count matches.
            StepSeconds(2.5f);
            Assert.Empty(Dementors());

            StepSeconds(1f);
            var dementors = Dementors();
            Assert.Equal(3, dementors.Length);
            Assert.Equal(3, spawner.numDementorsAround);
            Assert.All(dementors, d => Assert.InRange(Vector3.Distance(d.transform.position, arianna.transform.position), 3.5f, 5.1f));

            // Another 1.5 s brings them within 3.1 m, each holding a slot from 0 to 3, while she
            // is being kidnapped.
            StepSeconds(1.5f);
            Assert.All(dementors, d => Assert.True(Vector3.Distance(d.transform.position, arianna.transform.position) < 3.1f));
            Assert.All(dementors, d => Assert.InRange(d.groupBehavior.GetSlotAssigned(), 0, 3));
            Assert.True(arianna.animator.GetBool("Kidnapping"));

            // After 5.5 s more she is in the jail, every dementor is inactive and the spawner's
            // count is back to zero.
            StepSeconds(5.5f);
            Assert.True(arianna.InJail);
            Assert.All(dementors, d => Assert.False(d.gameObject.activeSelf));
            Assert.Equal(0, spawner.numDementorsAround);
            NoExceptions();
        }

        [Fact]
        public void DementorsVanishWhenTheCompanionDies()
        {
            var arianna = Companion(new Vector3(0f, 0f, -20f));
            StepSeconds(3.5f);
            var dementors = Dementors();
            Assert.Equal(3, dementors.Length);

            // 5 damage with every defense ignored is expected to kill her. Her death kills all the
            // dementors within three frames, and two seconds later they are inactive.
            arianna.TakeDamage(new Damage { value = 5, ignoreDefense = true, ignoreRollOrDash = true, attackID = 1 });
            Step(3);
            Assert.True(arianna.isDead);
            Assert.All(dementors, d => Assert.True(d.isDead));
            StepSeconds(2f);
            Assert.All(dementors, d => Assert.False(d.gameObject.activeSelf));
            Assert.Equal(0, DementorSpawnerAroundObject.instance.numDementorsAround);
            NoExceptions();
        }

        [Theory]
        [InlineData(20f, true, false, 3)]
        [InlineData(6f, true, false, 0)]
        [InlineData(20f, false, false, 0)]
        [InlineData(20f, true, true, 0)]
        public void TheRingSpawnsOnlyWhenSheIsFarFromThePlayerOutsideASafeAreaAndProgressionAllows(float distance, bool canSpawn, bool campfire, int spawned)
        {
            // The player stands at the origin, so distance is her distance from him. At 20 m three
            // spawn and at 6 m none; none spawn either when progression forbids it or a campfire
            // stands at her spot.
            Companion(new Vector3(0f, 0f, -distance), canSpawn, campfire);
            StepSeconds(4f);
            Assert.Equal(spawned, Dementors().Length);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AKilledDementorsDeathReachesTheSpawnPointOrGroupThatAskedForItWhichSpawnsTheNext(bool group)
        {
            // At 2 m she is too close for the ring, as the range test shows. The only dementors
            // are therefore those the asker spawns, and the spawner's count stays zero.
            Companion(new Vector3(0f, 0f, -2f));
            Behaviour asker = null;
            StandIn.Engine.Build(() =>
            {
                var at = new GameObject("SpawnAt").transform;
                at.position = new Vector3(0f, 0f, -12f);
                if (group)
                {
                    var g = at.gameObject.AddComponent<DementorSpawnGroup>();
                    g.spawnPoints = new[] { at };
                    g.spawnInterval = 0.2f;
                    // At most one is active and two spawn in all, so the second can appear only
                    // after the first dies.
                    g.maxActiveDementor = 1;
                    g.maxToSpawn = 2;
                    asker = g;
                }
                else
                {
                    var p = at.gameObject.AddComponent<DementorSpawnPoint>();
                    // Two spawns in all, so a second dementor follows only when the first one's
                    // death is reported back.
                    p.spawnCount = 2;
                    asker = p;
                }
            });
            Step(1);
            asker.enabled = true; // as the area's trigger switches it on
            StepSeconds(0.5f);
            var first = Assert.Single(Dementors());

            // The death has to reach the asker. Within two frames the first is dead at 0 health,
            // and 0.5 s later exactly one new dementor is alive.
            Kill(first);
            Step(2);
            Assert.True(first.isDead);
            Assert.Equal(0, first.currentHealth);
            StepSeconds(0.5f);

            var second = Assert.Single(Dementors());
            Assert.NotSame(first, second);
            Assert.Equal(0, DementorSpawnerAroundObject.instance.numDementorsAround);
            NoExceptions();
        }

        [Fact]
        public void AStrafingDementorChangesSidesNoSoonerThanItsSwapTime()
        {
            Companion(new Vector3(0f, 0f, -2f)).SetImmunity(); // immune, she is circled but not taken
            var at = new GameObject("SpawnAt").transform;
            at.position = new Vector3(0f, 0f, -5f);
            // Spawn is called directly, with the spawner as the asker, placing one dementor 3 m
            // from her.
            DementorSpawnerAroundObject.instance.Spawn(0f, at, DementorSpawnerAroundObject.instance);
            Step(3);
            var dementor = Assert.Single(Dementors());
            var chase = (DementorChase)PlayerFixture.Get(dementor, "chaseBehavior");
            // Equal minimum and maximum swap times fix every swap at 3 s.
            chase.minStrafeSwape = chase.maxStrafeSwape = 3f;

            var changes = new List<int>();
            float side = 0f;
            for (int frame = 0; frame < 1800; frame++)
            {
                Step(1);
                // The side is the sign of the destination's offset along the dementor's right
                // axis, so each sign change is a swap. The first frame only seeds side.
                float now = Mathf.Sign(Vector3.Dot(dementor.agent.destination - dementor.transform.position, dementor.transform.right));
                if (side != 0f && now != side) changes.Add(frame);
                side = now;
            }
            // At least two changes are needed to give a gap; every gap must be no shorter than the
            // swap time.
            Assert.NotEmpty(changes.Skip(1));
            Assert.All(changes.Zip(changes.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= 179)); // 3 s, less a frame
        }

        [Fact]
        public void ADementorsPatternAdvancesOnceAFrame()
        {
            var defense = Node<Defense>(n => n.duration = 100f);
            var pause = Node<Pause>(n => n.duration = 1f, defense);
            Companion(new Vector3(0f, 0f, -2f), pattern: Pattern(pause, defense));
            var at = new GameObject("SpawnAt").transform;
            at.position = new Vector3(0f, 0f, -12f);
            DementorSpawnerAroundObject.instance.Spawn(0f, at, DementorSpawnerAroundObject.instance);
            Step(3);
            var dementor = Assert.Single(Dementors());

            // The pause hands over to the long defense after 1 s: it is still the pause at 0.7 s
            // and the defense by 1.2 s.
            StepSeconds(0.7f);
            Assert.Same(pause, CurrentNode(dementor));
            StepSeconds(0.5f);
            Assert.Same(defense, CurrentNode(dementor));
        }
    }
}
