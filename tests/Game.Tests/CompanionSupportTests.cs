/*
 * Checks the companion's support pieces on the test engine. These are the aura that buffs a
 * matching weapon near her, the path finder that shows the way to her or to where she must go, nav
 * points, her off-mesh link mover, the controller the player steers her with in the ending, the
 * interaction conditions, an effect that targets her, and calling her from her seat. Most tests
 * spawn her with the player through the fixtures and build extra objects inside Engine.Build. The
 * finder helper sets the finder's fields by name and returns the particle system whose position
 * marks where the path ends.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>AriannaAura, AriannaFinder and NavPoint, AgentLinkMover, AriannaCharacterController, conditions and effects.</summary>
    public class CompanionSupportTests : CompanionTestBase
    {
        [Fact]
        public void TheAuraLightsAMatchingWeaponNearHerAndGoesOutOnlyPastItsExitRange()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Teseo player = arianna.player;
            vCollectableMelee sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            sword.meleeWeapon.specialAbilities.stun = 50;
            sword.GetComponent<WeaponEffects>().AuraEffect = sword.gameObject.AddComponent<ParticleSystem>();
            PlayerFixture.Equip(player, sword);
            GameController.instance.GetGlobalVariables().Set("STELE_STUN", 1);
            InputDevice.Press("Arianna"); // she stays where she is
            Step(3);
            ParticleSystem aura = sword.GetComponent<WeaponEffects>().AuraEffect;

            // The order tests the gap between the two ranges. She is 2, 7.5, 8.5, 7.5 and 6.5 m
            // away in turn. The first 7.5 keeps an aura that is already lit, but the same 7.5
            // after leaving does not light it again; only 6.5, inside the 7 m enter range, does.
            foreach (var (z, inside) in new[] { (0f, true), (5.5f, true), (6.5f, false), (5.5f, false), (4.5f, true) })
            {
                player.transform.position = new Vector3(0f, 0f, z); // 2 m behind him she is z + 2 away: enter 7, exit 8
                Step(2);
                // Inside, the stun bonus reads 20 for this sword with STELE_STUN set; outside it
                // is 0 and the aura has stopped.
                Assert.Equal(inside ? 20 : 0, player.meleeManager.hitProperties.abilitiesBonus.stun);
                Assert.Equal(inside, aura.isPlaying);
            }
        }

        // The path finder (pathLen 50, yOffset 0.5) with its particles carried along the path at 10 m/s.
        static ParticleSystem Finder()
        {
            ParticleSystem particles = null;
            Engine.Build(() =>
            {
                var finder = Make<AriannaFinder>();
                finder.pathLen = 50f;
                finder.maxVertices = 16;
                finder.yOffset = 0.5f;
                particles = new GameObject("PathParticles").AddComponent<ParticleSystem>();
                var line = finder.gameObject.AddComponent<ParticleLinesFollower>();
                line.speed = 10f;
                line.maxNodes = 16;
                line.enabled = false;
                // The finder's particles, audio source and line follower are set by field name.
                PlayerFixture.Set(finder, "pSystem", particles);
                PlayerFixture.Set(finder, "audioSource", finder.gameObject.AddComponent<AudioSource>());
                PlayerFixture.Set(finder, "lineEmitter", line);
            });
            return particles;
        }

        [Theory]
        [InlineData("dead")]
        [InlineData("jailed")]
        [InlineData("lifeless")]
        public void ThePathLeadsToHerBodyToTheJailExitOrToTheNearestSunray(string state)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            ParticleSystem path = Finder();
            Transform jail = CompanionFixture.Jail(new Vector3(20f, 0f, 0f));
            HintsSeen();
            foreach (float x in new[] { 10f, -20f })
                new GameObject("Sunray") { tag = "HpSource" }.transform.position = new Vector3(x, 0f, 0f);
            // The target is taken before her state changes, so for death it is where her body
            // lies. Lifeless, she is led to the nearer sunray at x 10 rather than the one at x
            // -20.
            Vector3 target = state == "dead" ? arianna.transform.position : state == "jailed" ? jail.Find("jailOut").position : new Vector3(10f, 0f, 0f);
            if (state == "dead") arianna.TakeDamage(new Damage { value = 1, attackID = 9 });
            if (state == "jailed") arianna.SetInJail();
            if (state == "lifeless") arianna.SetLifeless();
            StepSeconds(1.5f);

            arianna.player.SendMessage("ShowAriannaPath"); // the ShowPath clip's animation event
            // Once the animation event has fired, the path shows and plays, is gone again 2.5 s
            // later, and its particles rest yOffset 0.5 above the target.
            Step(2);
            Assert.True(AriannaFinder.IsPathShown());
            Assert.True(path.isPlaying);
            StepSeconds(2.5f);
            Assert.False(AriannaFinder.IsPathShown());
            Assert.Equal(target + new Vector3(0f, 0.5f, 0f), path.transform.position);
        }

        [Fact]
        public void TheLastChosenNavPointEndsThePathEvenAfterAnotherWasChosen()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            ParticleSystem path = Finder();
            NavPoint first = null, second = null;
            Engine.Build(() =>
            {
                first = Make<NavPoint>();
                first.tag = "NavPoint";
                first.transform.position = new Vector3(5f, 0f, 5f);
                second = Make<NavPoint>();
                second.tag = "NavPoint";
                second.transform.position = new Vector3(-5f, 0f, 5f);
            });
            Step(1);
            // Choosing the second point deactivates the first. The path then ends at the second,
            // whatever start and end positions ShowPath is given.
            first.SetCurrentNav(); // as the scene's triggers choose them
            second.SetCurrentNav();
            Assert.Same(second.gameObject, NavPoint.GetCurrentNavPoint());
            Assert.False(first.gameObject.activeSelf);

            AriannaFinder.ShowPath(arianna.player.transform.position, arianna.transform.position, 10f);
            StepSeconds(1.5f);
            Assert.Equal(second.transform.position + new Vector3(0f, 0.5f, 0f), path.transform.position);

            second.ResetCurrentNav();
            Assert.Null(NavPoint.GetCurrentNavPoint());
        }

        [Theory]
        [InlineData(OffMeshLinkMoveMethod.Parabola, 2f)]
        [InlineData(OffMeshLinkMoveMethod.NormalSpeed, 0f)]
        public void HerLinkMoverCarriesHerOverAnOffMeshLinkOnHerWay(OffMeshLinkMoveMethod method, float top)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            arianna.GetComponent<AgentLinkMover>().method = method;
            // The link spans z 1 to 4 and the player waits at z 10, so her way to him crosses it.
            NavMeshMarks.Link(new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 4f));
            arianna.player.transform.position = new Vector3(0f, 0f, 10f);

            float highest = 0f;
            bool onLink = false;
            // The frames are stepped one at a time to record her highest y and whether she was
            // ever on the link. Parabola is expected to lift her to 2 m, while NormalSpeed keeps
            // her at ground height 0.
            for (int i = 0; i < 300; i++)
            {
                Step(1);
                highest = Mathf.Max(highest, arianna.transform.position.y);
                onLink |= arianna.agent.isOnOffMeshLink;
            }
            Assert.True(onLink);
            // By the end she has left the link on its far side.
            Assert.False(arianna.agent.isOnOffMeshLink);
            Assert.Equal(top, highest, 1);
            Assert.True(arianna.transform.position.z >= 4f);
        }

        [Fact]
        public void InTheEndingThePlayerSteersHerWithTheStickExceptInCinematicsAndCustomActions()
        {
            AriannaCharacterController her = null;
            // Built without the fixtures: a ground box whose top is at y 0, a controller manager,
            // and her body. Her animator has a looping Locomotion state and a 2 s Hug tagged
            // CUSTOM_ACTION that returns to Locomotion.
            Engine.Build(() =>
            {
                var ground = new GameObject("Ground");
                ground.transform.position = new Vector3(0f, -0.5f, 0f);
                ground.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
                new GameObject("ControllerManager").AddComponent<ControllerManager>();
                var go = new GameObject("Arianna") { tag = "CompanionAI", layer = LayerMask.NameToLayer("CompanionAI") };
                go.AddComponent<CapsuleCollider>().radius = 0.25f;
                go.AddComponent<Rigidbody>();
                var controller = new RuntimeAnimatorController();
                controller.states.Add(new AnimatorStateDefinition { name = "Locomotion", loop = true });
                controller.states.Add(new AnimatorStateDefinition { name = "Hug", tag = "CUSTOM_ACTION", length = 2f, next = "Locomotion" });
                go.AddComponent<Animator>().runtimeAnimatorController = controller;
                go.AddComponent<vThirdPersonInput>();
                go.AddComponent<CharacterInteraction>();
                her = go.AddComponent<AriannaCharacterController>();
            });
            Step(1);
            // Holding the horizontal axis fully right for 1.5 s sets her animator's Horizontal to
            // 1 and Speed above 0.9, and turns her to face +x.
            InputDevice.SetAxis("Horizontal", 1f);
            StepSeconds(1.5f);
            Assert.Equal(1f, her.animator.GetFloat("Horizontal"));
            Assert.True(her.animator.GetFloat("Speed") > 0.9f);
            Assert.True(her.animator.GetBool("OnGround"));
            Assert.True(her.transform.forward.x > 0.99f);

            her.StartCinematic(true); // as the level's cinematic stack freezes her
            Step(2);
            Assert.Equal(0f, her.animator.GetFloat("Horizontal"));
            her.EndCinematic();
            Step(4); // re-enabled input is skipped for 3 frames
            Assert.Equal(1f, her.animator.GetFloat("Horizontal"));

            // Hug carries the CUSTOM_ACTION tag, and while it plays her Horizontal reads 0 even
            // though the axis is still held at 1.
            her.animator.Play("Hug");
            Step(3);
            Assert.Equal(0f, her.animator.GetFloat("Horizontal"));
        }

        /// <summary>
        /// Each row gives her state and the expected results of the not-kidnapping, not-lifeless
        /// and this-jail checks. While she is being kidnapped the not-lifeless check fails too, and
        /// in jail she counts as neither kidnapped nor lifeless.
        /// </summary>
        [Theory]
        [InlineData("free", true, true, false)]
        [InlineData("kidnapping", false, false, false)]
        [InlineData("lifeless", true, false, false)]
        [InlineData("jailed", true, true, true)]
        public void InteractionConditionsReadWhetherSheIsKidnappedLifelessOrInThisJail(string state, bool notKidnapping, bool notLifeless, bool inJail)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Transform jail = CompanionFixture.Jail(new Vector3(20f, 0f, 0f));
            HintsSeen();
            if (state == "kidnapping") arianna.dementorsCircle.RequestSlot(new GameObject("Dementor").AddComponent<GroupBehavior>());
            if (state == "lifeless") arianna.SetLifeless();
            if (state == "jailed") arianna.SetInJail();
            StepSeconds(1.5f);

            var kidnapCondition = ScriptableObject.CreateInstance<AriannaNotKidnapping>();
            var lifelessCondition = ScriptableObject.CreateInstance<AriannaNotLifeless>();
            var inverted = ScriptableObject.CreateInstance<AriannaNotLifeless>();
            inverted.InvertCondition = true;
            var jailCondition = ScriptableObject.CreateInstance<JailCondition>();
            jailCondition.jailRootTransform = jail;
            var otherJail = ScriptableObject.CreateInstance<JailCondition>();
            // A condition that points at another, empty jail root fails in every case.
            otherJail.jailRootTransform = new GameObject("Other jail").transform;

            // Each check is passed null and still finds her state on its own.
            Assert.Equal(notKidnapping, kidnapCondition.CheckCondition(null));
            Assert.Equal(notLifeless, lifelessCondition.CheckCondition(null));
            Assert.Equal(!notLifeless, inverted.CheckCondition(null));
            Assert.Equal(inJail, jailCondition.CheckCondition(null));
            Assert.False(otherJail.CheckCondition(null));
        }

        [Fact]
        public void WithoutHerTheCompanionConditionsFailEvenInverted()
        {
            // With no companion spawned both conditions fail, and InvertCondition does not turn
            // that failure into true.
            var inverted = ScriptableObject.CreateInstance<AriannaNotLifeless>();
            inverted.InvertCondition = true;
            Assert.False(ScriptableObject.CreateInstance<AriannaNotKidnapping>().CheckCondition(null));
            Assert.False(inverted.CheckCondition(null));
        }

        [Fact]
        public void AnEffectAimedAtTheCompanionTakesHerAsItsTarget()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            EffectSettings effect = null;
            Engine.Build(() =>
            {
                effect = Make<EffectSettings>();
                // TargetAriannaEffect sets the effect's Target to her object within one frame.
                effect.gameObject.AddComponent<TargetAriannaEffect>();
            });
            Step(1);
            Assert.Same(arianna.gameObject, effect.Target);
        }

        [Fact]
        public void CallingHerFromHerSeatSheStandsComesCloseAndTheHandInHandLessonStarts()
        {
            // The player is built without her so she can be spawned sitting at z -6, in the Barile
            // state.
            Teseo player = PlayerFixture.Build(Vector3.zero, withCompanion: false);
            // AriannaCall is set here so the test can check that the call clears it once she
            // arrives.
            GameController.instance.GetLevelVariables().Set("AriannaCall", true);
            GameController.instance.GetGlobalVariables().Set("ACT_HandNormal", true); // the lesson is known: no toast
            Arianna arianna = CompanionFixture.Spawn(player, new Vector3(0f, 0f, -6f), AriannaState.Sit);
            Assert.True(InAnimatorState(arianna, "Barile"));
            CallAriannaInteractor call = null;
            Engine.Build(() =>
            {
                // The call trigger stands on the player with a 4 m distance to start moving.
                // Within two frames of its building, he is locked in place.
                call = InteractFixture.Trigger<CallAriannaInteractor>(new Vector3(0f, 1f, 0f), Vector3.one);
                call.gameObject.AddComponent<SphereCollider>().isTrigger = true;
                call.distanceToStartMove = 4f;
                call.rotateSpeed = 5f;
                call.handByHandAction = call.gameObject.AddComponent<TutorialAction>();
                call.handByHandAction.actionToExecute = PlayerAction.ACT_HandNormal;
            });
            Step(2);
            Assert.True(player.lockMovement);

            // Within 5 s she stands and comes to within 4 m, and the call ends: its trigger is
            // off, the player is free, AriannaCall is cleared and the hand-in-hand lesson has run.
            call.StartInteraction(player); // as its Interactable's reaction starts it
            StepSeconds(5f);
            Assert.True(arianna.IsState(AriannaState.Follow));
            Assert.True(arianna.companionDistance <= 4f);
            Assert.False(call.gameObject.activeSelf);
            Assert.False(player.lockMovement);
            Assert.False(GameController.instance.GetLevelVariable("AriannaCall").BoolValue);
            Assert.True(call.handByHandAction.enabled && call.handByHandAction.terminated); // started, and done at once
        }
    }
}
