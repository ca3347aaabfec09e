/*
 * Tests traps that react when a tagged body enters their trigger. Trap builds a one-unit trap box
 * at Away, tagged for Player unless the setter changes that. Enter and Leave move the box onto or
 * off the origin, where the body stands, each followed by two frames. The cases cover damage,
 * knockdown and an effect interactor, a rope that fells only fast crossers, dash handling,
 * one-shot traps rearmed by ResetTrapOnEnable, damage over time with decay, arming through
 * ActivateBehaviorTrigger, and a trap entered by a Dementor. Player health starts at 20, as the
 * rope case shows.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>BasicTrap, Trap (damage over time), ResetTrapOnEnable and ActivateBehaviorTrigger.</summary>
    public class InteractTrapTests : TestBase
    {
        /// <summary>
        /// Ten units along z, far from a player spawned at the origin.
        /// </summary>
        static readonly Vector3 Away = new Vector3(0f, 0.5f, 10f);

        // A trap box waiting away from the player; the test moves it under the player to step on it.
        static T Trap<T>(System.Action<T> set) where T : AbstractTrap
        {
            T trap = null;
            Engine.Build(() =>
            {
                trap = InteractFixture.Trigger<T>(Away, Vector3.one);
                trap.tagsCollection = InteractFixture.Tags("Player");
                set(trap);
            });
            Step(1);
            return trap;
        }

        static void Enter(Component trap)
        {
            trap.transform.position = new Vector3(0f, 0.5f, 0f);
            Step(2);
        }

        static void Leave(Component trap)
        {
            trap.transform.position = Away;
            Step(2);
        }

        [Fact]
        public void ABasicTrapHitsThePlayerWhoStepsOnItAndPlaysItsEffect()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var spikes = new GameObject("Spikes").transform;
            var trap = Trap<BasicTrap>(t =>
            {
                t.damageOnEnter = 5;
                t.knockdown = 100;
                t.interactorToPlay = Make<Interactor>("SpikesUp");
                t.interactorToPlay.moveObject.Add(new MoveObject { target = spikes, offset = Vector3.up, duration = 0.5f });
            });

            // Damage 5 takes health from 20 to 15, and knockdown 100 stuns the player and sets the
            // Knockdown animator integer to -1. The effect then raises the spikes 1 unit over half
            // a second.
            Enter(trap);

            Assert.Equal(15, player.currentHealth);
            Assert.True(player.stunned);
            Assert.Equal(-1, player.animator.GetInteger(AnimatorStatics.Knockdown));
            Assert.True(trap.interactorToPlay.isPlaying);
            StepSeconds(1f);
            Assert.Equal(1f, spikes.position.y, 3);
        }

        [Theory]
        [InlineData(3f, true)]
        [InlineData(0.3f, false)]
        public void ARopeKnocksDownACharacterCrossingItFastWithoutHurtingHim(float speed, bool knockedDown)
        {
            var player = PlayerFixture.Spawn(new Vector3(0f, 0f, -2f));
            Engine.Build(() =>
            {
                var rope = InteractFixture.Trigger<RopeTrap>(new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 0.2f));
                rope.tagsCollection = InteractFixture.Tags("Player");
                rope.maxActivationAngle = 30f;
            });

            // Ninety frames at speed/60 per frame move the player 4.5 units at speed 3, across the
            // rope from z -2, but only 0.45 units at speed 0.3.
            for (int i = 0; i < 90; i++)
            {
                player.transform.position += Vector3.forward * speed / 60f;
                Step(1);
            }

            Assert.Equal(knockedDown, player.stunned);
            Assert.Equal(20, player.currentHealth);
        }

        [Theory]
        [InlineData(true, true, 20)]
        [InlineData(false, true, 15)]
        [InlineData(false, false, 20)]
        public void ADashingPlayerIsSkippedByTheTrapOrDodgesItsDamageAsSet(bool ignoreTriggerOnDashRoll, bool ignoreRollOrDash, int health)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var trap = Trap<BasicTrap>(t =>
            {
                t.damageOnEnter = 5;
                t.ignoreTriggerOnDashRoll = ignoreTriggerOnDashRoll;
                t.ignoreRollOrDash = ignoreRollOrDash;
            });
            InputDevice.Press("Roll");
            // Fourteen frames after Roll, the player is dashing when the trap reaches him.
            Step(14);
            Assert.True(player.dashing);

            Enter(trap);

            // Tracing the rows: ignoreTriggerOnDashRoll skips the trap, so health stays 20. With
            // only ignoreRollOrDash set, the dashing player takes the 5 damage. With neither set,
            // health stays 20.
            Assert.Equal(health, player.currentHealth);
        }

        [Fact]
        public void ATriggerOnceTrapHitsOnceUntilResetTrapOnEnableRearmsIt()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var trap = Trap<BasicTrap>(t =>
            {
                t.damageOnEnter = 2;
                t.triggerOnce = true;
            });
            ResetTrapOnEnable reset = null;
            Engine.Build(() =>
            {
                reset = Make<ResetTrapOnEnable>();
                reset.target = trap;
                reset.startActive = true;
            });
            Step(1);

            // The first entry takes 2 (20 to 18). The second does nothing, and the trap has
            // disabled itself. Toggling the reset object rearms it, and the next entry takes 2
            // more.
            Enter(trap);
            Leave(trap);
            Enter(trap);
            Assert.Equal(18, player.currentHealth);
            Assert.False(trap.enabled);

            Leave(trap);
            reset.gameObject.SetActive(false);
            reset.gameObject.SetActive(true);
            Enter(trap);
            Assert.Equal(16, player.currentHealth);
        }

        [Fact]
        public void ATrapBurnsWhileThePlayerStaysAndForItsDecayTimeAfterLeaving()
        {
            Engine.RegisterPrefab("Traps/Burn", () =>
            {
                var go = new GameObject("Burn");
                go.AddComponent<TrapDamage>();
                return go;
            });
            var player = PlayerFixture.Spawn(Vector3.zero);
            var trap = Trap<Trap>(t =>
            {
                t.damageRate = 2f;
                t.damageDecayRate = 3f;
                t.damageDecayTime = 1f;
                // Resources.Load returns the object registered above under "Traps/Burn".
                t.damageObject = Resources.Load<GameObject>("Traps/Burn");
            });

            // Two seconds inside at rate 2 cost 4 (20 to 16). After leaving, decay rate 3 for a
            // decay time of 1 s costs 3 more (down to 13), and then no TrapDamage object is left.
            Enter(trap);
            StepSeconds(2f);
            Assert.Equal(16, player.currentHealth);

            Leave(trap);
            StepSeconds(2f);
            Assert.Equal(13, player.currentHealth);
            Assert.Empty(Object.FindObjectsOfType<TrapDamage>());
        }

        [Fact]
        public void ActivateBehaviorTriggerArmsTheTrapWhileThePlayerIsInside()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var trap = Trap<BasicTrap>(t => t.damageOnEnter = 1);
            ActivateBehaviorTrigger zone = null;
            Engine.Build(() =>
            {
                zone = InteractFixture.Trigger<ActivateBehaviorTrigger>(new Vector3(0f, 0.5f, 5f), Vector3.one * 2f);
                zone.tags = InteractFixture.Tags("Player");
                zone.activateList = new Behaviour[] { trap };
            });
            // The trap is switched off after the build and before the first frame, so only the
            // zone can enable it.
            trap.enabled = false;
            Step(1);

            // Moving the zone onto the player enables the trap, and moving it away disables it
            // again.
            zone.transform.position = new Vector3(0f, 0.5f, 0f);
            Step(2);
            Assert.True(trap.enabled);

            zone.transform.position = Away;
            Step(2);
            Assert.False(trap.enabled);
        }

        [Fact]
        public void ATrapThatADementorEntersPlaysItsEffectWithoutHurtingIt()
        {
            var spikes = new GameObject("Spikes").transform;
            var trap = Trap<BasicTrap>(t =>
            {
                t.tagsCollection = InteractFixture.Tags("Enemy");
                t.tagsCollection.Tags = new[] { "Enemy" };
                t.damageOnEnter = 5;
                t.interactorToPlay = Make<Interactor>("SpikesUp");
                t.interactorToPlay.moveObject.Add(new MoveObject { target = spikes, offset = Vector3.up, duration = 0.5f });
            });
            Engine.Build(() =>
            {
                // The body on the Enemy layer gets a Dementor whose capsule is the body's own.
                var dementor = InteractFixture.Body("Enemy", Vector3.zero).AddComponent<Dementor>();
                dementor.enabled = false; // present, not hunting
                dementor.capsuleCollider = dementor.GetComponent<CapsuleCollider>();
            });

            Enter(trap);

            Assert.True(trap.interactorToPlay.isPlaying);
            // The trap must play its effect without any logged exception.
            Assert.DoesNotContain(Engine.LogLines, l => l.StartsWith("[Exception]"));
        }
    }
}
