/*
 * Steps the companion through the test engine's frames to check her capture and recovery. It
 * covers dementor claims that kidnap her into the jail, a release that leaves her stunned, freeing
 * her from the jail, respawn from each state, the lifeless timer with its fading light, refilling
 * in a sunray, and being carried. Each test spawns her with the player through the fixture, and
 * several place a jail or mark hints as seen before changing her state. The asserts read her state
 * flags, animator state, light, saved progression, events and trophies.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Kidnapping and jail, lifeless, respawn.</summary>
    public class CompanionJailTests : CompanionTestBase
    {
        // A dementor's claim on her circle, as its GroupBehavior makes it.
        static GroupBehavior Dementor(int weight)
        {
            var group = new GameObject("Dementor").AddComponent<GroupBehavior>();
            group.attackWeight = weight;
            return group;
        }

        [Fact]
        public void DementorsHoldingHerKidnapHerIntoTheCheckpointsJail()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Transform jail = CompanionFixture.Jail(new Vector3(20f, 0f, 0f));
            HintsSeen();
            int jailed = 0;
            EventDispatcher.AddListener(GameEvent.AriannaJailed, () => jailed++);

            // One claim is enough to start the kidnap: within two frames she is in the Kidnapping
            // state and the circle's black hole shows.
            arianna.dementorsCircle.RequestSlot(Dementor(1));
            Step(2);
            Assert.True(arianna.IsKidnapping);
            Assert.True(arianna.IsState(AriannaState.Kidnapping));
            Assert.True(arianna.dementorsCircle.blackHole.activeSelf);
            // The second claim of weight 1 makes the total weight 2, which halves the 3 s kidnap
            // time.
            arianna.dementorsCircle.RequestSlot(Dementor(1));

            // kidnapTime 3 s runs at 1 per weight once she is held (Kidnapped, after the 1 s start): 1.5 s here.
            StepSeconds(2f);
            // About 2 s after the second claim she is still short of the 1 s start plus 1.5 s
            // held. The next 1.5 s covers the rest of that and the dissolve.
            Assert.False(arianna.InJail);
            StepSeconds(1.5f); // then the dissolve
            Assert.True(arianna.InJail);
            Assert.Equal(jail.Find("Cage/jailTransform").position, arianna.transform.position);
            Assert.True(InAnimatorState(arianna, "Prisoned"));
            Assert.Equal(1, jailed);
            Assert.Equal(GameConstants.ARIANNA_JAILED, GameController.instance.Progression.AriannaState);
        }

        [Fact]
        public void WhenTheDementorsLetGoSheLiesStunnedAWhileThenFollowsAgain()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            GroupBehavior dementor = Dementor(1);
            arianna.dementorsCircle.RequestSlot(dementor);
            StepSeconds(1.5f);
            Assert.True(InAnimatorState(arianna, "Kidnapped"));

            // Releasing the only claim clears IsKidnapping at once, before any frame is stepped.
            arianna.dementorsCircle.ReleaseSlot(dementor);
            Assert.False(arianna.IsKidnapping);
            arianna.animator.Play("KidnapFailed"); // the controller's transition when Kidnapping clears
            StepSeconds(0.5f);
            // Half a second into the fail she is still in the Kidnapping state and crouched, not
            // yet following.
            Assert.True(arianna.IsState(AriannaState.Kidnapping));
            Assert.True(Crouched(arianna));
            StepSeconds(1f); // her fear fades in a second
            Assert.True(arianna.IsState(AriannaState.Follow));
        }

        [Fact]
        public void FreedFromJailSheStepsOutAndFollowsAndTheTrophyUnlocks()
        {
            TrophyManager trophies = Trophies();
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Transform jail = CompanionFixture.Jail(new Vector3(20f, 0f, 0f));
            HintsSeen();
            int freed = 0;
            EventDispatcher.AddListener(GameEvent.AriannaFree, () => freed++);
            // SetInJail puts her straight in the jail with no kidnap, so no dementors are needed.
            arianna.SetInJail();
            StepSeconds(1.5f);
            Assert.True(arianna.InJail);

            arianna.FreeFromJail(); // the jail's opening, as the scene wires it
            // She is moved to the jail's jailOut point at once, before any frame. Leaving the
            // jail, the Follow state, the event, the cleared progression and the trophy all follow
            // within three frames.
            Assert.Equal(jail.Find("jailOut").position, arianna.transform.position);
            Step(3);
            Assert.False(arianna.InJail);
            Assert.True(arianna.IsState(AriannaState.Follow));
            Assert.Equal(1, freed);
            Assert.Equal(0, GameController.instance.Progression.AriannaState);
            Assert.True(trophies.IsTrophyUnlocked(TrophyIDS.ONE_TIME_FREEJAIL));
        }

        /// <summary>
        /// Each case leaves her in one state for 3 s and then respawns her at a spot. Jailed, she
        /// ignores the spot and goes back to the cage. Lifeless, she lies there again with her
        /// light dimmed. Dead, she comes back following and the saved state is 0.
        /// </summary>
        [Theory]
        [InlineData("jailed", GameConstants.ARIANNA_JAILED)]
        [InlineData("lifeless", GameConstants.ARIANNA_LIFELESS)]
        [InlineData("dead", 0)]
        public void OnRespawnSheStaysInJailLiesLifelessAgainOrComesBackFollowing(string before, int savedState)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Transform jail = CompanionFixture.Jail(new Vector3(20f, 0f, 0f));
            HintsSeen();
            if (before == "jailed") arianna.SetInJail();
            if (before == "lifeless") arianna.SetLifeless();
            if (before == "dead") arianna.TakeDamage(new Damage { value = 1, attackID = 3 });
            StepSeconds(3f);

            Vector3 spot = new Vector3(-5f, 0f, 5f);
            arianna.OnRespawn(spot, Quaternion.identity);
            Assert.Equal(before == "jailed" ? jail.Find("Cage/jailTransform").position : spot, arianna.transform.position);
            Step(2);
            Assert.True(arianna.IsAlive);
            Assert.Equal(before == "jailed", arianna.InJail);
            Assert.Equal(before == "lifeless", arianna.CanInteractWithLight());
            Assert.Equal(before == "dead", arianna.IsState(AriannaState.Follow));
            // The light values fit 2 scaled by the share left of a 10 s timer. After 3 s, 7/10 is
            // left, which gives 1.4, and the respawn keeps that value rather than restoring 2.
            Assert.Equal(before == "lifeless" ? 1.4f : 2f, arianna.GetComponentInChildren<Light>().intensity, 2);
            Assert.Equal(savedState, GameController.instance.Progression.AriannaState);
        }

        [Fact]
        public void LifelessHerLightFadesWithTheTimerAndWhenItRunsOutSheIsLostForGood()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Light light = arianna.GetComponentInChildren<Light>();
            arianna.SetLifeless(); // as the scene's event makes her
            StepSeconds(5f);
            // Halfway through the 10 s timer the light is at 1, half of 2.
            Assert.Equal(1f, light.intensity, 1);
            Assert.True(InAnimatorState(arianna, "LifelessOnGround"));
            Assert.Equal(GameConstants.ARIANNA_LIFELESS, GameController.instance.Progression.AriannaState);

            // The 5.2 s more passes the 10 s end: she is lost, the light is out, the global
            // ARIANNA_DEAD is set and the player is immune.
            StepSeconds(5.2f);
            Assert.False(arianna.IsAlive);
            Assert.Equal(0f, light.intensity, 2);
            Assert.Equal(1, GameController.instance.GetGlobalVariable("ARIANNA_DEAD").IntValue);
            Assert.True(arianna.player.immunity);
        }

        [Fact]
        public void InASunraySheRefillsHerLifeAndTheRayIsSpentSavedAndRewarded()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            TrophyManager trophies = Trophies();
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            arianna.SetLifeless();
            StepSeconds(4f);
            // The ray is built on her spot as a 3 m trigger tagged HpSource, so she is inside it
            // from its first frame.
            Sunray ray = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Sunray") { tag = "HpSource" };
                go.transform.position = arianna.transform.position;
                go.AddComponent<BoxCollider>().isTrigger = true;
                go.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
                ray = go.AddComponent<Sunray>();
                ray.key = "Sunray1";
                ray.rayShaft = go.AddComponent<ParticleSystem>();
                ray.rayLight = go.AddComponent<Light>();
                ray.rayLight.intensity = 1f;
            });

            StepSeconds(0.5f);
            Assert.True(arianna.animator.GetBool("Recovery"));
            StepSeconds(1f); // 6 s left of 10, refilled at 10 per lifelessRestoreTime (2 s)
            Assert.False(arianna.CanInteractWithLight());
            Assert.True(arianna.IsState(AriannaState.Follow));
            Assert.Equal(0, GameController.instance.Progression.AriannaState);
            // Starting at -2 shows that the 0 was read from the save and not left unchanged.
            int value = -2;
            save.context.gameData.LoadInt("Sunray1", ref value);
            Assert.Equal(0, value);
            Assert.True(trophies.IsTrophyUnlocked(TrophyIDS.ONE_TIME_SUNRAY));
            StepSeconds(1.2f);
            // The spent ray's object is switched off a little after she has recovered.
            Assert.False(ray.gameObject.activeSelf);
        }

        [Fact]
        public void CarriedSheHasNoColliderAndCountsAsCarriedUntilPutDown()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            HintsSeen();
            arianna.SetLifeless();
            StepSeconds(2.5f);
            Teseo player = arianna.player;
            // The player stands 1.5 m from her along z, close enough for holding the Arianna input
            // to start the carry.
            player.transform.position = new Vector3(0f, 0f, -1.5f);
            InputDevice.Hold("Arianna");
            Step(2);
            Assert.True(player.actionCarry.carrying);

            player.actionCarry.CompanionCarryFromGround(); // the grab animation reaching carryTime
            arianna.animator.Play("Carried"); // the controller's move on Carried 1
            Step(1);
            // While carried, her agent no longer moves her and her collider is off. Putting her
            // down turns the collider back on at once, before any frame is stepped.
            Assert.False(arianna.agent.updatePosition);
            Assert.False(arianna.capsuleCollider.enabled);
            Assert.True(arianna.IsCarriedByPlayer());
            Assert.False(arianna.CanInteractWithLight());

            player.actionCarry.InterruptCarry(); // put down
            Assert.True(arianna.capsuleCollider.enabled);
            Assert.False(arianna.IsCarriedByPlayer());
        }
    }
}
