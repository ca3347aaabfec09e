/*
 * Drives the companion through scripted scenarios and checks how she moves and reacts. Each test
 * spawns her with fixture helpers, moves the player or presses or holds the "Arianna" input, and
 * steps simulated time. It then asserts her state, her animator state, her position and the bits
 * in the level's ActionFlags. CompanionTestBase holds the shared readers that both this class and
 * the threat tests inherit, plus a helper that marks hints as seen and a builder for a trophy
 * manager. Most asserted ranges are tied to the stepped durations, so changing a StepSeconds value
 * can push a position or state outside its range.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public abstract class CompanionTestBase : TestBase
    {
        /// <summary>
        /// The test is a bitwise AND, so an action whose enum value spans several bits counts as
        /// present if any one of them is set. For example, flags 0b0101 and action 0b0110 give
        /// 0b0100, which is true.
        /// </summary>
        protected static bool Has(PlayerAction action) => (GameController.instance.GetLevelVariable("ActionFlags").IntValue & (int)action) != 0;

        /// <summary>
        /// Crouching is observed only through the animator's Crouch parameter, not through her
        /// state machine.
        /// </summary>
        protected static bool Crouched(Arianna arianna) => arianna.animator.GetBool("Crouch");

        /// <summary>
        /// Only layer 0 and only the current state are checked, so during a cross-fade this reports
        /// the state being left until the transition completes.
        /// </summary>
        protected static bool InAnimatorState(Arianna arianna, string state) => arianna.animator.GetCurrentAnimatorStateInfo(0).IsName(state);

        // The hints these jobs show were already seen (no HUD in these scenes): find the jail, carry her.
        protected static void HintsSeen() => GameController.instance.GetLevelVariable("ActionFlags").IntValue |= (int)(PlayerAction.ACT_Search | PlayerAction.ACT_Carry);

        // The boot scene's trophy manager, listing the trophies in TrophyIDS order.
        protected static TrophyManager Trophies()
        {
            // This is assigned inside the Build callback, so the returned value relies on Build
            // running the callback before it returns.
            TrophyManager manager = null;
            Engine.Build(() =>
            {
                var trophies = ScriptableObject.CreateInstance<TrophyCollection>();
                // The names come straight from TrophyIDS, so each trophy's list index is its
                // position in the enum.
                trophies.trophies = new System.Collections.Generic.List<string>(System.Enum.GetNames(typeof(TrophyIDS)));
                manager = new GameObject("TrophyManager").AddComponent<TrophyManager>();
                manager.trophyCollection = trophies;
            });
            return manager;
        }
    }

    public class CompanionTests : CompanionTestBase
    {
        [Fact]
        public void SheFollowsThePlayerAndStopsShortOfHim()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Assert.True(arianna.IsState(AriannaState.Follow));

            // The player jumps 10 m ahead along z, and 8 seconds gives her time to walk up and
            // settle.
            arianna.player.transform.position = new Vector3(0f, 0f, 10f);
            StepSeconds(8f);

            // She aims followDistance (1.5 m) short of him and her agent stops within followStopDistance (2 m) of that.
            Assert.InRange(arianna.transform.position.z, 6.5f, 6.6f);
            // x stays exactly 0 because she and the player both lie on the z axis, so her path has
            // no sideways part.
            Assert.Equal(0f, arianna.transform.position.x);
        }

        [Fact]
        public void LeftAloneInACampfiresSafeAreaSheWaitsSeatedByTheFireUntilThePlayerComesBack()
        {
            Teseo player = PlayerFixture.Build(Vector3.zero, withCompanion: false);
            CompanionFixture.Campfire(new Vector3(0f, 0f, -10f), 10f);
            // She starts 8 m from the fire, inside its 10 m area, and in Stay so she does not
            // follow.
            Arianna arianna = CompanionFixture.Spawn(player, new Vector3(0f, 0f, -2f), AriannaState.Stay);

            // The player moves 30 m from the fire, well outside its area.
            player.transform.position = new Vector3(0f, 0f, 20f);
            // After 3.5 s left alone she moves from Stay to WaitPlayer.
            StepSeconds(3.5f);
            Assert.True(arianna.IsState(AriannaState.WaitPlayer));

            StepSeconds(6f);
            Assert.True(InAnimatorState(arianna, "SitBonFire"));
            // The distance of 1.4 to 2.1 m from the fire's centre places her beside the fire
            // rather than at its centre.
            Assert.InRange(Vector3.Distance(arianna.transform.position, new Vector3(0f, 0f, -10f)), 1.4f, 2.1f);

            // The player comes back 4 m from the fire, inside its area, and two frames are enough
            // for her to resume following.
            player.transform.position = new Vector3(0f, 0f, -6f);
            Step(2);
            Assert.True(arianna.IsState(AriannaState.Follow));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SeatedSheStandsUpAndFollowsWhenThePlayerGoesFarOrCallsHer(bool call)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            arianna.SitDown();
            // 1.5 s lets the sit-down reach its loop; the extra second then checks she stays
            // seated when nothing prompts her.
            StepSeconds(1.5f);
            Assert.True(arianna.IsState(AriannaState.Sit));
            Assert.True(InAnimatorState(arianna, "SitDownLoop"));
            StepSeconds(1f);
            Assert.True(arianna.IsState(AriannaState.Sit));

            // Holding the button is the call; otherwise the player moves 6 m ahead.
            if (call) InputDevice.Hold("Arianna");
            else arianna.player.transform.position = new Vector3(0f, 0f, 6f);
            StepSeconds(0.5f);
            // Half a second in she is playing the stand-up animation, and 1.5 s later she is
            // following again.
            Assert.True(InAnimatorState(arianna, "SitUp"));
            StepSeconds(1.5f);
            Assert.True(arianna.IsState(AriannaState.Follow));
        }

        [Fact]
        public void ACutscenesGotoPointWalksHerThereImmuneAndPlaysItsSequenceOnArrival()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            var gate = new GameObject("Gate").transform;
            GotoPoint point = null;
            Interactor cutscene = null;
            Engine.Build(() =>
            {
                point = Make<GotoPoint>();
                point.destination = new GameObject("Spot").transform;
                point.destination.position = new Vector3(4f, 0f, -2f);
                point.arianna = arianna;
                point.safeCheck = 20f;
                point.interactor = point.gameObject.AddComponent<Interactor>();
                // The point's own interactor is the sequence played on arrival; its 5 s move keeps
                // it playing when it is checked after she arrives.
                point.interactor.moveObject.Add(new MoveObject { target = gate, offset = Vector3.up, duration = 5f });
                // The cutscene's timeline sends "startGoto" to the point, as scenes wire it.
                cutscene = Make<Interactor>();
                cutscene.isCinematic = true;
                cutscene.messages.Add(new SendMessageEvent { target = point.gameObject, message = "startGoto" });
                // The 7 s camera-rig move keeps the cinematic running through her walk and
                // arrival, so her immunity can be checked while it lasts.
                cutscene.moveObject.Add(new MoveObject { target = new GameObject("Camera rig").transform, offset = Vector3.up, duration = 7f });
            });

            cutscene.Play();
            // Three frames are enough for the message to reach the point and start her walk with
            // immunity.
            Step(3);
            Assert.True(arianna.IsState(AriannaState.Goto));
            Assert.True(arianna.immunity);

            StepSeconds(5f);
            // x between 3.5 and 4 shows she has reached the spot at x 4, and she is back in Follow
            // while still immune because the cutscene is still running.
            Assert.InRange(arianna.transform.position.x, 3.5f, 4f);
            Assert.True(point.interactor.isPlaying);
            Assert.True(arianna.IsState(AriannaState.Follow));
            Assert.True(arianna.immunity);

            // About 7.5 s after Play, past the 7 s camera move, the cinematic has ended and both
            // her cinematic flag and her immunity are cleared.
            StepSeconds(2.5f);
            Assert.False(arianna.cinematic);
            Assert.False(arianna.immunity);
        }

        [Fact]
        public void OutsideACutsceneAGotoPointWalksHerToItsSpotAndSheFollowsAgainOnArrival()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            GotoPoint point = null;
            Engine.Build(() =>
            {
                point = Make<GotoPoint>();
                point.destination = new GameObject("Spot").transform;
                point.destination.position = new Vector3(4f, 0f, -2f);
                point.arianna = arianna;
                point.safeCheck = 20f;
            });

            // The message is sent directly rather than from a cinematic, so she gains no immunity
            // on the way.
            point.SendMessage("startGoto");
            StepSeconds(5f);
            Assert.True(arianna.IsState(AriannaState.Follow));
            Assert.False(arianna.immunity);
        }

        [Fact]
        public void TappingTheButtonMakesHerStayAndTappingAgainMakesHerFollow()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();

            // A press rather than a hold is the tap that toggles between Stay and Follow.
            InputDevice.Press("Arianna");
            Step(3);
            Assert.True(arianna.IsState(AriannaState.Stay));
            Assert.True(InAnimatorState(arianna, "Stay"));
            Assert.True(arianna.GetComponent<AriannaSounds>().spatialSource.isPlaying);
            // Stay sets the Stay bit and clears the Follow bit in ActionFlags.
            Assert.True(Has(PlayerAction.ACT_Stay));
            Assert.False(Has(PlayerAction.ACT_Follow));

            arianna.player.transform.position = new Vector3(0f, 0f, 10f);
            StepSeconds(2f);
            // After 2 s with the player 10 m away she is still exactly at her spawn spot, so Stay
            // holds her in place.
            Assert.Equal(new Vector3(0f, 0f, -2f), arianna.transform.position);

            InputDevice.Press("Arianna");
            Step(3);
            Assert.True(arianna.IsState(AriannaState.Follow));
            Assert.True(Has(PlayerAction.ACT_Follow));
            StepSeconds(2f);
            // z above 0 shows she has moved from her spawn at -2 toward the player at 10.
            Assert.True(arianna.transform.position.z > 0f);
        }

        [Fact]
        public void HoldingTheButtonNearHerWalksHandInHandUntilReleased()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            Teseo player = arianna.player;
            // The short cross-fade and fast lerp let the hand node settle within the one-second
            // step; 0.6 is the speed the player is clamped to, as asserted below.
            player.actionHbH.crossFade = 0.5f;
            player.actionHbH.lerpSpeed = 100f;
            player.actionHbH.handByHandSpeed = 0.6f;
            // The stat is read first so the test checks that it grows, whatever value earlier runs
            // left in it.
            float before = GameStats.GetFloat(GameStats.SECONDS_HAND_BY_HAND);

            InputDevice.Hold("Arianna");
            StepSeconds(1f);
            Assert.True(arianna.IsHandByHand);
            // The shared hand node halfway between the chests; the player slowed to the hand-in-hand speed.
            Vector3 between = Vector3.Lerp(arianna.animator.GetBoneTransform(HumanBodyBones.Chest).position, player.animator.GetBoneTransform(HumanBodyBones.Chest).position, 0.5f);
            Assert.True(Vector3.Distance(between, player.actionHbH.handByhandNode.position) < 0.01f);
            // The lower bound of 0.55 accepts a clamp that is just short of 0.6.
            Assert.InRange(player.clampedSpeed, 0.55f, 0.6f);
            Assert.True(Has(PlayerAction.ACT_HandNormal));
            Assert.True(GameStats.GetFloat(GameStats.SECONDS_HAND_BY_HAND) > before);

            player.transform.position = new Vector3(0f, 0f, 4f);
            StepSeconds(3f);
            // Her destination is the slot at the player's right.
            Assert.Equal(new Vector3(0.6f, 0f, 4f), arianna.agent.destination);

            InputDevice.Release("Arianna");
            Step(3);
            Assert.False(arianna.IsHandByHand);
            // Releasing the button restores the player's full clamp of 1.
            Assert.Equal(1f, player.clampedSpeed);
        }

        [Theory]
        [InlineData("scared")]
        [InlineData("seated at the start")]
        [InlineData("cinematic")]
        public void TheButtonLeavesHerAsSheIsWhenScaredSeatedAtTheStartOrInACinematic(string why)
        {
            Teseo player = PlayerFixture.Build(Vector3.zero, withCompanion: false);
            GameController.instance.GetLevelVariables().Set("AriannaCall", why == "seated at the start"); // she waits to be called
            Arianna arianna = CompanionFixture.Spawn(player, new Vector3(0f, 0f, -2f), AriannaState.Sit);
            if (why == "scared") arianna.SetScared();
            if (why == "cinematic") arianna.StartCinematic(false);
            Step(1);
            // Her state is recorded before the press because the seated-at-start case can differ
            // from the others, and the press must leave that state unchanged.
            bool following = arianna.IsState(AriannaState.Follow);

            InputDevice.Press("Arianna");
            Step(3);
            Assert.Equal(following, arianna.IsState(AriannaState.Follow));
            Assert.False(arianna.IsState(AriannaState.Stay));
            Assert.False(Has(PlayerAction.ACT_Stay));
            // Only the seated-at-start case is in the Barile animator state.
            Assert.Equal(why == "seated at the start", InAnimatorState(arianna, "Barile"));
        }

        [Theory]
        [InlineData("cinematic")]
        [InlineData("breathless")]
        public void HandInHandEndsWhenACinematicStartsOrSheRunsOutOfBreath(string why)
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            // A curve that tires her even standing (the scene's curve maps her speed to the stamina she spends).
            if (why == "breathless") PlayerFixture.Set(arianna, "staminaConsumeSpeed", AnimationCurve.Constant(0f, 1f, 1f));
            InputDevice.Hold("Arianna");
            StepSeconds(0.5f);
            Assert.True(arianna.IsHandByHand);

            if (why == "cinematic")
            {
                Interactor cutscene = null;
                Engine.Build(() =>
                {
                    cutscene = Make<Interactor>();
                    cutscene.isCinematic = true;
                    cutscene.moveObject.Add(new MoveObject { target = new GameObject("Camera rig").transform, offset = Vector3.up, duration = 3f });
                });
                cutscene.Play();
                Step(3);
            }
            else
            {
                // At 0.5 + 3.5 = 4 s in she is still hand in hand; the further 0.7 s brings
                // Breathless.
                StepSeconds(3.5f);
                Assert.True(arianna.IsHandByHand);
                StepSeconds(0.7f); // 100 stamina at 25 a second
                Assert.True(arianna.animator.GetBool("Breathless"));
            }
            Assert.False(arianna.IsHandByHand);
            // Either way of ending hand in hand restores the player's full speed clamp of 1.
            Assert.Equal(1f, arianna.player.clampedSpeed);
        }

        [Fact]
        public void EnteringTheRealWorldWithNoCampfireAroundSheStays()
        {
            Arianna arianna = CompanionFixture.SpawnWithPlayer();
            // The lightsource manager gets one frame before the player enters the real world; no
            // campfire exists in this scene.
            Engine.Build(() => new GameObject("LightsourceManager").AddComponent<LightsourceManager>());
            Step(1);
            arianna.player.EnterRealLifeWorld(); // the real world's entrance, as the scene wires it
            Step(3);
            Assert.True(arianna.IsState(AriannaState.Stay));
            arianna.player.transform.position = new Vector3(0f, 0f, 10f);
            StepSeconds(1f);
            // She is still exactly at her spawn spot 1 s after the player moves 12 m away, so she
            // is staying.
            Assert.Equal(new Vector3(0f, 0f, -2f), arianna.transform.position);
        }
    }
}
