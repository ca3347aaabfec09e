/*
 * Runs the debug and test scripts unchanged and presses their GUI buttons by label through
 * InputDevice. Each test borrows builders from the other fixtures (player, enemy, pool prefab,
 * audio manager, path finder), steps the engine, and checks the effect on those objects.
 */
using System.Linq;
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The debug and test scripts, run as they are written: their GUI buttons are clicked through the input device.</summary>
    public class FxDebugTests : TestBase
    {
        [Fact]
        public void TheTestMenuShowsAndHidesThePathToTheCompanion()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // Only the particle system returned here is checked; its follower is given speed 2 and
            // 8 nodes and left disabled.
            var (ps, _) = FxEffectsTests.Finder<ParticleLinesFollower>(f => { f.speed = 2f; f.maxNodes = 8; f.enabled = false; });
            Engine.Build(() =>
            {
                var menu = Make<TestMenu>();
                menu.player = player;
                // The menu's arianna field is the spawned player's companion, which the path is
                // shown to.
                menu.arianna = player.companion;
            });

            InputDevice.Press("Show Path");
            Step(2);
            // Two frames are allowed before both the finder's path flag and the particle system
            // are expected to be on.
            Assert.True(AriannaFinder.IsPathShown() && ps.isPlaying);

            InputDevice.Press("Hide Path");
            Step();
            Assert.False(ps.isPlaying);
        }

        [Fact]
        public void TheDebugCharacterPanelMirrorsThePlayersHealthAndSendsItsReactions()
        {
            var player = PlayerFixture.Build(Vector3.zero);
            UIDebugCharacter panel = null;
            Slider slider = null;
            Text text = null;
            Engine.Build(() =>
            {
                panel = Make<UIDebugCharacter>("DebugPanel");
                slider = Make<Slider>("Health", panel.transform);
                text = Make<Text>("HealthText", panel.transform);
                PlayerFixture.Set(panel, "healthSlider", slider);
                PlayerFixture.Set(panel, "healthText", text);
            });
            Step(2);
            player.currentHealth = 12;
            Step();
            // The slider's maximum is expected to be 20, the fixture player's health, and the text
            // is expected to show health 12 with two decimals.
            Assert.Equal((20f, 12f, "12.00"), (slider.maxValue, slider.value, text.text));

            panel.Knockdown();
            // Each panel call is checked straight after it, on the player's animator: Knockdown
            // sets the integer to -1, and Disarm and Stun set their bools.
            Assert.Equal(-1, player.animator.GetInteger(AnimatorStatics.Knockdown));
            panel.Disarm();
            Assert.True(player.animator.GetBool(AnimatorStatics.Disarm));
            panel.Stun();
            Assert.True(player.animator.GetBool(AnimatorStatics.Stunned));
        }

        [Fact]
        public void TestAiLaysItsEnemiesOutInAGrid()
        {
            var prefab = FxPoolTests.Prefab("Dummy");
            Engine.Build(() =>
            {
                var test = Make<Test_AI>();
                test.prefab = prefab;
                test.numEnemies = 5;
                test.numRow = 3;
                test.dist = 2f;
            });
            Step();

            var clones = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Dummy(Clone)").Select(t => t.position).ToList();
            // With five enemies, three per row and spacing 2, the test expects clones at (4,0,0)
            // and (2,0,2).
            Assert.Equal(5, clones.Count);
            Assert.Contains(new Vector3(2f, 0f, 2f), clones);
            Assert.Contains(new Vector3(4f, 0f, 0f), clones);
        }

        [Fact]
        public void TestRumbleStartsAndStopsTheJoysticksVibration()
        {
            // A connected joystick has to be set before the build so that player 0 has a
            // Joysticks[0] to vibrate.
            InputDevice.JoystickConnected = true;
            Engine.Build(() => Make<Test_Rumble>());
            var pad = Rewired.ReInput.players.GetPlayer(0).controllers.Joysticks[0];

            InputDevice.Press("Start Rumble");
            Step();
            // Start Rumble sets the left motor to 0.1, and Stop Rumble sets it back to 0.
            Assert.Equal(0.1f, pad.vibrationLeftMotor);

            InputDevice.Press("Stop Rumble");
            Step();
            Assert.Equal(0f, pad.vibrationLeftMotor);
        }

        [Fact]
        public void TestAudioPlaysOnceOnItsSourceOrThroughTheManager()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = FxAudioTests.Tag("Test");
            FxAudioTests.Manager(tag);
            TestAudio direct = null, pooled = null;
            Engine.Build(() =>
            {
                direct = Make<TestAudio>("Direct");
                direct.clip = FxAudioTests.Clip("a", 5f);
                direct.source = direct.gameObject.AddComponent<AudioSource>();
                direct.source.playOnAwake = false;
                pooled = Make<TestAudio>("Pooled");
                pooled.clip = FxAudioTests.Clip("b", 5f);
                pooled.audioTag = tag;
            });
            // Both flags are raised after the build; each script plays once and clears its flag.
            direct.play = pooled.play = true;

            Step(3);
            Assert.Equal((true, false), (direct.source.isPlaying, direct.play));
            Assert.False(pooled.play);
            // The pooled script plays through the tag's manager, so exactly one source anywhere
            // must be playing its clip.
            Assert.Equal(1, Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying && s.clip == pooled.clip));
        }

        [Fact]
        public void TestHitReactionsShieldThePlayerAndHitTheCharacter()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 5f));
            Engine.Build(() =>
            {
                var test = Make<TestHitReations>();
                test.character = enemy;
                test.damage.value = 1;
            });
            Step();
            // Start-up alone is expected to make the player immune to damage.
            Assert.True(player.noDamage);
            int health = enemy.currentHealth;

            InputDevice.Press("Hit");
            Step();
            // Each Hit press is expected to lower the enemy's health by damage.value, here 1.
            Assert.Equal(health - 1, enemy.currentHealth);
        }

        [Fact]
        public void TheRopeTestHangsATwelveMetreRope()
        {
            Engine.Build(() => Make<WelnoLio.RopeGenerator.Test>());
            Step();

            Assert.NotNull(GameObject.Find("MyTestRope"));
            // Segment23 at y -11.5 to three decimals matches 23 half-metre steps down from the
            // origin.
            Assert.Equal(-11.5f, GameObject.Find("Segment23").transform.position.y, 3);
        }
    }
}
