/*
 * Covers what frightens, distracts or hurts the companion. Enemies and dementor notices make her
 * crouch, and interests such as a well or a timeline object draw her in when her sensor finds
 * them. Those interests also save and reload their used or inactive state, and damage, traps and
 * immunity decide whether she survives. The tests share the CompanionTestBase readers and a local
 * Well builder, which gives both the sensor and the arrival logic a tagged trigger sphere with a
 * rim target. Each test builds its scene through fixtures and Engine.Build, steps time, and
 * asserts her animator flags, state, position, save values or alive status.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Fear, interests, damage and death.</summary>
    public class CompanionThreatTests : CompanionTestBase
    {
        [Fact]
        public void AnEnemyHerSensorFindsMakesHerCrouchUntilASecondAfterItLeaves()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            // The enemy stands 3 m to her side, level with her spawn at z -2.
            Enemy enemy = EnemyFixture.Build(new Vector3(3f, 0f, -2f));
            StepSeconds(0.5f);
            Assert.True(Crouched(arianna));

            arianna.player.transform.position = new Vector3(0f, 0f, 8f);
            StepSeconds(1f);
            // z staying at -2 while the player is 10 m away shows that crouching holds her in
            // place.
            Assert.Equal(-2f, arianna.transform.position.z);

            // Moving the enemy 30 m off counts as it leaving. She is still crouched 0.6 s later,
            // but by about 2.1 s she has stood up and started following (z above -1).
            enemy.transform.position = new Vector3(30f, 0f, -2f);
            StepSeconds(0.6f);
            Assert.True(Crouched(arianna));
            StepSeconds(1.5f);
            Assert.False(Crouched(arianna));
            Assert.True(arianna.transform.position.z > -1f);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EnemiesEngagingThePlayerNearbyOrDementorsSpawningAlsoMakeHerCrouch(bool dementors)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Enemy enemy = EnemyFixture.Build(new Vector3(0f, 0f, 9f));
            Step(1);
            if (dementors)
                arianna.OnDementorSpawn(3); // the ring spawner's notice when its dementors appear
            else // a chasing enemy's claim on the player's battle circle
                enemy.GetComponent<GroupBehavior>().RequestSlot();
            Step(2);
            Assert.True(Crouched(arianna));
            // Only the dementor notice plays the non-spatial sound; the battle-circle claim leaves
            // it silent.
            Assert.Equal(dementors, arianna.GetComponent<AriannaSounds>().nonSpatialSource.isPlaying);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HandInHandOrForcedToFollowSheKeepsGoingPastASensedEnemy(bool handInHand)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            // With the player 3 m ahead, holding the button does not start hand in hand, as
            // asserted below, so this case covers the forced follow instead.
            if (!handInHand) arianna.player.transform.position = new Vector3(0f, 0f, 3f);
            InputDevice.Hold("Arianna");
            StepSeconds(0.5f);
            Assert.Equal(handInHand, arianna.IsHandByHand);

            EnemyFixture.Build(arianna.transform.position + new Vector3(3f, 0f, 0f));
            StepSeconds(1f);
            // The sensor still detects the enemy; only her crouch reaction is suppressed.
            Assert.True(arianna.interestSensor.enemyDetected);
            Assert.False(Crouched(arianna));
        }

        [Fact]
        public void SheWalksToAWellSheSeesAndSitsOnItsRim()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            AriannaWell well = null;
            // The well is placed within a couple of metres of her spawn, inside her sensor's view.
            Engine.Build(() => well = Well(new Vector3(1.5f, 0f, -1f), "Well"));
            StepSeconds(0.5f);
            Assert.True(arianna.IsState(AriannaState.Interested));

            StepSeconds(4f);
            Assert.True(arianna.IsState(AriannaState.Sit));
            Assert.True(InAnimatorState(arianna, "SitDownLoop"));
            // The well is disabled once she has used it.
            Assert.False(well.enabled);
            Vector3 fromWell = arianna.transform.position - well.transform.position;
            fromWell.y = 0f;
            // y is zeroed so only the ground-plane distance is compared with wellRadius, to two
            // decimal places.
            Assert.Equal(well.wellRadius, fromWell.magnitude, 2);
        }

        [Fact]
        public void HerSensorCountsAVisibleInterestOnceAndForgetsItOnceItIsOutOfRange()
        {
            InterestSensor sensor = null;
            AriannaWell well = null;
            Engine.Build(() =>
            {
                sensor = new GameObject("Sensor").AddComponent<InterestSensor>();
                sensor.radius = 15f;
                sensor.layerMask = LayerMask.GetMask("Default");
                // With a sense period of 0.25 s, the one-second step covers four senses. The count
                // still ends at 1, so repeated sightings of the same well do not add up.
                sensor.sensePeriod = 0.25f;
                well = Well(new Vector3(1.5f, 0f, -1f), "Well");
            });
            StepSeconds(1f);
            Assert.Equal(1, sensor.numVisibleInterests);

            // 50 m is beyond the 15 m radius, and 0.5 s covers two sense periods, which is enough
            // for her to forget it.
            well.transform.position = new Vector3(50f, 0f, 0f);
            StepSeconds(0.5f);
            Assert.Equal(0, sensor.numVisibleInterests);
        }

        // A well her sensor can find (tag Interest, trigger sphere) with its rim target, used on arrival.
        static AriannaWell Well(Vector3 position, string key)
        {
            // The Interest tag and the trigger sphere are what make the well findable by her
            // sensor.
            var go = new GameObject("Well") { tag = "Interest" };
            go.transform.position = position;
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 0.5f;
            var well = go.AddComponent<AriannaWell>();
            well.key = key;
            well.objectCollider = sphere;
            well.interactWhenArrived = true;
            well.wellRadius = 1f;
            var rim = new GameObject("Rim").AddComponent<MatchTargetHelper>();
            rim.transform.SetParent(go.transform, false);
            rim.avatarTarget = AvatarTarget.Root;
            rim.bodyWeight = new Vector3(1f, 0f, 1f);
            rim.rotWeight = 1f;
            rim.endTime = 0.5f;
            // matchTarget is assigned by field name through the fixture rather than through a
            // public member.
            PlayerFixture.Set(well, "matchTarget", rim);
            return well;
        }

        /// <summary>
        /// The saved codes are 0 for active and unused, 1 for active and used, and -1 for inactive
        /// and unused.
        /// </summary>
        [Theory]
        [InlineData(true, true, 0)]
        [InlineData(true, false, 1)]
        [InlineData(false, true, -1)]
        public void AnInterestSavesUnusedUsedOrInactiveAndLoadsBackTheSame(bool active, bool unused, int saved)
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            AriannaWell well = null, reloaded = null;
            // Both wells share the key "Well", so the second one reads back what the first saved.
            Engine.Build(() => { well = Well(Vector3.zero, "Well"); reloaded = Well(Vector3.one, "Well"); });
            if (!unused) well.DisableInteraction();
            well.gameObject.SetActive(active);

            well.Save(save.context);
            // -2 matches none of the expected codes, so the assert fails unless LoadInt writes a
            // value.
            int value = -2;
            save.context.gameData.LoadInt("Well", ref value);
            Assert.Equal(saved, value);

            reloaded.Load(save.context);
            Assert.Equal(active, reloaded.gameObject.activeSelf);
            // The reloaded well's enabled flag mirrors the unused flag.
            Assert.Equal(unused, reloaded.enabled);
        }

        [Fact]
        public void ReachingATimelineInterestPlaysItsTimelineAndSavesItUsed()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            AriannaTimelineInterest bell = null;
            Interactor timeline = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Bell") { tag = "Interest" };
                // The bell is 2.5 m from her spawn along x, within her reach as an interest.
                go.transform.position = new Vector3(2.5f, 0f, -2f);
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1.5f, 2f, 1.5f);
                timeline = go.AddComponent<Interactor>();
                timeline.moveObject.Add(new MoveObject { target = new GameObject("Clapper").transform, offset = Vector3.up, duration = 5f });
                bell = go.AddComponent<AriannaTimelineInterest>();
                bell.key = "Bell";
                bell.objectCollider = box;
            });

            StepSeconds(3f);
            Assert.True(timeline.isPlaying);
            Assert.False(bell.enabled);
            int value = -2;
            save.context.gameData.LoadInt("Bell", ref value);
            // 1 is the used code, the same as for the well.
            Assert.Equal(1, value);
        }

        [Fact]
        public void AHitKillsHerAndAfterTheDeathAnimationSheDissolvesAndTheLevelHearsIt()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            int heard = 0;
            EventDispatcher.AddListener(GameEvent.AriannaDead, () => heard++);

            arianna.TakeDamage(new Damage { value = 1, attackID = 11 });
            Step(1);
            Assert.False(arianna.IsAlive);
            Assert.True(arianna.animator.GetBool("Dead"));
            Assert.True(GameController.instance.Progression.RespawnArianna);
            // The dead event is not raised at the hit itself; it waits for the death animation.
            Assert.Equal(0, heard);

            arianna.animator.Play("Dead"); // the controller's transition on the Dead parameter
            // 2.2 s into the Dead state the event has fired exactly once and dissolving has begun.
            StepSeconds(2.2f);
            Assert.Equal(1, heard);
            // The private materials list is read by field name; its first entry is checked for the
            // dissolve keyword and amount.
            Material body = ((System.Collections.Generic.List<Material>)PlayerFixture.Get(arianna.GetComponent<AriannaDissolve>(), "materials"))[0];
            Assert.True(body.IsKeywordEnabled("DISSOLVE_ON"));
            Assert.True(body.GetFloat("_Dissolve") > 0f);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(3, false)]
        [InlineData(0, true)]
        public void ATrapsZeroHitKnocksHerDownWhileAHitOrDamageOverTimeKillsHerWithTheTrapsRespawnPoint(int damage, bool overTime)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            // This is registered before Build so that the Resources.Load call below returns a
            // TrapDamage object.
            Engine.RegisterPrefab("Fx/TrapDamage", () => new GameObject("TrapDamage").AddComponent<TrapDamage>().gameObject);
            BasicTrap trap = null;
            Engine.Build(() =>
            {
                if (overTime)
                {
                    var burning = InteractFixture.Trigger<Trap>(arianna.transform.position, Vector3.one * 2f);
                    burning.damageRate = 2f;
                    burning.damageObject = Resources.Load<GameObject>("Fx/TrapDamage");
                    trap = burning;
                }
                else trap = InteractFixture.Trigger<BasicTrap>(arianna.transform.position, Vector3.one * 2f);
                // The CompanionAI tag collection makes the trap react to her.
                trap.tagsCollection = InteractFixture.Tags("CompanionAI");
                trap.damageOnEnter = damage;
                trap.knockdown = 100;
                trap.ariannaRespawn = new GameObject("TrapRespawn").transform;
            });
            Step(2);
            // A zero-damage entry only knocks her down, while 3 damage kills her.
            bool dies = damage > 0;
            Assert.Equal(dies, !arianna.IsAlive);
            if (overTime)
            {
                // 0.5 s at 2 damage a second gives 1 damage, the same value that kills her in the
                // hit test.
                StepSeconds(0.5f); // 2 a second
                dies = true;
                Assert.False(arianna.IsAlive);
            }
            Assert.Equal(!dies, arianna.animator.GetBool("Stunned"));
            // The trap's respawn point becomes hers only when she dies; after a knockdown hers
            // stays null.
            Assert.Equal(dies ? trap.ariannaRespawn : null, arianna.respawnPoint);
        }

        [Theory]
        [InlineData("immune")]
        [InlineData("enemy damage off")]
        [InlineData("same attack")]
        public void SheIgnoresHitsWhileImmuneEnemyHitsWhenTheyAreOffAndASecondHitOfOneAttack(string why)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            if (why == "immune") arianna.SetImmunity();
            if (why == "enemy damage off") arianna.allowEnemyDamage = false;
            // A harmless first hit uses attack ID 5, so the lethal hit below, which has the same
            // ID, is ignored.
            if (why == "same attack") arianna.TakeDamage(new Damage { value = 0, attackID = 5 });

            arianna.TakeDamage(new Damage { value = 1, attackID = 5 });
            Step(1);
            // In all three cases the lethal hit leaves her alive.
            Assert.True(arianna.IsAlive);
        }
    }
}
