/*
 * Tests Interactor, which plays lists of timed events as one timeline: moves, activations,
 * animation, particles, audio, shake, slow motion, messages, teleports, rotations, scales and IK.
 * The Interactor helper builds one in Engine.Build with a stop mode, Skip by default. Lift moves a
 * target 2 units up over 1 second, so at the 60 frames per second these counts imply, 30 frames
 * put the gate at 1. The cases cover play, stop, replay and reset, cinematic freezing of the
 * player and companion, and the two components that start an interactor: a tag-filtered trigger
 * and a delay after enable.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Interactor: its timeline of events, Stop/Reset, cinematics, TriggerInteractor and PlayInteractorOnEnable.</summary>
    public class InteractTimelineTests : TestBase
    {
        /// <summary>
        /// fill runs inside the build, so the events exist before the first frame.
        /// </summary>
        static Interactor Interactor(System.Action<Interactor> fill, TimelinePlayer.StopMode stopMode = TimelinePlayer.StopMode.Skip)
        {
            Interactor interactor = null;
            Engine.Build(() =>
            {
                interactor = Make<Interactor>();
                interactor.stopMode = stopMode;
                fill(interactor);
            });
            return interactor;
        }

        static MoveObject Lift(Transform target) =>
            new MoveObject { target = target, offset = new Vector3(0f, 2f, 0f), duration = 1f };

        [Fact]
        public void PlayRunsTheEventsInTheirWindowsAndEnds()
        {
            var gate = new GameObject("Gate").transform;
            var torch = new GameObject("Torch");
            torch.SetActive(false);
            var interactor = Interactor(i =>
            {
                i.moveObject.Add(Lift(gate));
                // The torch turns on at 0.75 s, after the lift's midpoint.
                i.activations.Add(new EnableGameObject { target = torch, start = 0.75f });
            });

            interactor.Play();
            Step(30);
            Assert.Equal(1f, gate.position.y, 2);
            Assert.False(torch.activeSelf);
            Assert.True(interactor.isPlaying);

            // 62 frames is just past one second. The lift is done at 2, the torch has switched on,
            // and the play has ended and reports terminated.
            Step(32);
            Assert.Equal(2f, gate.position.y, 4);
            Assert.True(torch.activeSelf);
            Assert.False(interactor.isPlaying);
            Assert.True(interactor.terminated);
        }

        [Fact]
        public void EveryKindOfEventActsAndResetUndoesIt()
        {
            GameObject cam = null;
            Animator lever = null, rooted = null;
            IKPoint ik = null;
            ParticleSystem dust = null;
            Door door = null;
            // A mono four-second clip, longer than the audio event's one second.
            var clip = AudioClip.Create("creak", 44100 * 4, 1, 44100, false);
            AudioTag tag2D = null;
            var statue = new GameObject("Statue").transform;
            var box = new GameObject("Box").transform;
            var spot = new GameObject("Spot").transform;
            spot.SetPositionAndRotation(new Vector3(5f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            var hand = new GameObject("Hand").transform;
            var interactor = Interactor(i =>
            {
                cam = new GameObject("Camera") { tag = "MainCamera" };
                cam.AddComponent<Camera>();
                cam.AddComponent<CameraShake>().settings = new PerlinShake { translationFrequency = 2.3f, translationAmplitude = 1f, continuous = true };
                tag2D = InteractFixture.Audio();
                lever = Make<Animator>("Lever");
                lever.runtimeAnimatorController = new RuntimeAnimatorController
                {
                    states = { new AnimatorStateDefinition { name = "Idle", loop = true }, new AnimatorStateDefinition { name = "Pull" } }
                };
                rooted = Make<Animator>("Rooted");
                ik = Make<IKPoint>();
                dust = Make<ParticleSystem>("Dust");
                var main = dust.main;
                main.playOnAwake = false;
                door = Make<Door>();
                door.gameObject.AddComponent<Animator>();
                // Slow motion covers 0.25 s to 0.5 s, and the box's turn starts at 1 s and lasts
                // 0.5 s. The whole timeline therefore ends near 1.5 s, inside the later two-second
                // step.
                i.mecanimEvents.Add(new MecanimEvent { animator = lever, animatorState = "Pull", blend = false });
                i.animationEvents.Add(new AnimatorEvent { animator = rooted, duration = 1f });
                i.particleEvents.Add(new ParticleSystemEvent { particles = dust, duration = 1f });
                i.audioEvents.Add(new AudioEvent { clip = clip, audioTag = tag2D, duration = 1f });
                i.shakeEvents.Add(new ShakeCameraEvent { severity = 1f, duration = 1f, stopOnEnd = true });
                i.slowmoEvents.Add(new SlowMoEvent { timeScale = 0.5f, start = 0.25f, duration = 0.25f });
                i.messages.Add(new SendMessageEvent { target = door.gameObject, message = "SetOpen" });
                i.teleports.Add(new TeleportEvent { target = box, destination = spot });
                i.rotateObject.Add(new RotateObject { target = statue, angles = new Vector3(0f, 90f, 0f), duration = 1f });
                i.rotateTo.Add(new RotateTo { target = box, destination = statue, start = 1f, duration = 0.5f });
                i.scaleObject.Add(new ScaleObject { target = statue, scale = Vector3.one * 3f, duration = 1f });
                i.IKObjects.Add(new IKObjects { ikPoint = ik, rightHandObj = hand, duration = 1f });
            });
            Step(1);

            interactor.Play();
            Step(20); // t = 0.33: inside the slow motion
            Assert.Equal(0.5f, Time.timeScale);
            Assert.Equal(Animator.StringToHash("Pull"), lever.GetCurrentAnimatorStateInfo(0).shortNameHash);
            Assert.True(dust.isPlaying);
            Assert.True(InteractFixture.Playing(clip));
            Assert.NotEqual(Vector3.zero, cam.transform.position);
            Assert.True(door.isOpen);
            // The teleport has already put the box on the spot at (5, 0, 0).
            Assert.Equal(spot.position, box.position);
            Assert.True(ik.ikActive);
            Assert.Same(hand, ik.rightHandObj);
            rooted.transform.position = new Vector3(0f, 0f, 4f); // moved by root motion

            // After the end, the time scale is back to 1 and the statue has turned to 90° and
            // scaled to 3. The box has turned to match the statue's yaw, and the IK point is
            // released.
            StepSeconds(2f);
            Assert.False(interactor.isPlaying);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(90f, statue.eulerAngles.y, 2);
            Assert.Equal(3f, statue.localScale.x, 3);
            Assert.Equal(90f, box.eulerAngles.y, 2);
            Assert.False(ik.ikActive);
            Assert.Null(ik.rightHandObj);

            // Reset undoes the events: the box returns to the origin and the root-motion offset
            // set by hand is cleared. The statue's rotation and scale return, dust and audio stop,
            // and the lever goes back to Idle.
            interactor.Reset();
            Step(1);
            Assert.Equal(Vector3.zero, box.position);
            Assert.Equal(Vector3.zero, rooted.transform.position);
            Assert.Equal(0f, statue.eulerAngles.y, 2);
            Assert.Equal(1f, statue.localScale.x, 3);
            Assert.False(dust.isPlaying);
            Assert.False(InteractFixture.Playing(clip));
            Assert.Equal(Animator.StringToHash("Idle"), lever.GetCurrentAnimatorStateInfo(0).shortNameHash);
        }

        [Theory]
        [InlineData(TimelinePlayer.StopMode.Skip, 2f, true)]
        [InlineData(TimelinePlayer.StopMode.Hold, 1f, false)]
        [InlineData(TimelinePlayer.StopMode.Rewind, 0f, false)]
        public void StopEndsThePlayAsItsStopModeSays(TimelinePlayer.StopMode mode, float height, bool lampLit)
        {
            var gate = new GameObject("Gate").transform;
            var lamp = new GameObject("Lamp");
            lamp.SetActive(false);
            var interactor = Interactor(i =>
            {
                i.moveObject.Add(Lift(gate));
                i.activations.Add(new EnableGameObject { target = lamp, start = 0.75f });
            }, mode);

            interactor.Play();
            Step(30);
            // Stop comes at 0.5 s. Skip jumps to the end: gate at 2 and lamp on, since 0.75 s is
            // passed. Hold keeps the gate at 1 with the lamp off, and Rewind returns the gate to
            // 0.
            interactor.Stop();
            Step(5);

            Assert.False(interactor.isPlaying);
            Assert.Equal(height, gate.position.y, 2);
            Assert.Equal(lampLit, lamp.activeSelf);
        }

        [Fact]
        public void PlayAgainWhilePlayingRestartsAtNormalSpeed()
        {
            var gate = new GameObject("Gate").transform;
            var interactor = Interactor(i => i.moveObject.Add(Lift(gate)));

            interactor.Play();
            Step(30);
            // The second Play comes at 0.5 s with the gate at 1. Thirty frames later the play is
            // still running and the gate reads 2, which matches a fresh one-second lift started
            // from that height.
            interactor.Play();
            Step(30);

            Assert.Equal(2f, gate.position.y, 2);
            Assert.True(interactor.isPlaying);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ACinematicFreezesThePlayerUntilItEndsOrItsObjectIsSwitchedOff(bool switchedOff)
        {
            var arianna = CompanionFixture.SpawnWithPlayer();
            var player = arianna.companion;
            var gate = new GameObject("Gate").transform;
            var interactor = Interactor(i =>
            {
                i.isCinematic = true;
                i.moveObject.Add(Lift(gate));
            });

            interactor.Play();
            Step(30);
            // While the cinematic plays, the player and arianna are both flagged cinematic and the
            // player cannot move.
            Assert.True(player.cinematic);
            Assert.True(player.stopMove);
            Assert.True(arianna.cinematic);

            if (switchedOff) interactor.gameObject.SetActive(false);
            // Seventy frames in all outlasts the one-second lift, so both rows end with the flags
            // cleared. Switching the object off clears them as well.
            Step(40);
            Assert.False(player.cinematic);
            Assert.False(player.stopMove);
            Assert.False(arianna.cinematic);
        }

        [Fact]
        public void TriggerInteractorPlaysOnceWhenTheTaggedLayerEnters()
        {
            var gate = new GameObject("Gate").transform;
            var interactor = Interactor(i => i.moveObject.Add(Lift(gate)));
            TriggerInteractor trigger = null;
            Engine.Build(() =>
            {
                trigger = InteractFixture.Trigger<TriggerInteractor>(Vector3.zero, Vector3.one * 2f);
                trigger.interactor = interactor;
                trigger.tags = InteractFixture.Tags("Player");
                trigger.onlyOnce = true;
            });
            var walker = InteractFixture.Body("Enemy", new Vector3(0f, 0f, 5f));

            // A body on the Enemy layer inside the trigger does not start the play.
            walker.transform.position = Vector3.zero;
            Step(2);
            Assert.False(interactor.isPlaying);

            // After the layer change the body leaves and returns, so the trigger sees a new entry.
            // With onlyOnce set, the trigger then switches itself off.
            walker.layer = LayerMask.NameToLayer("Player");
            walker.transform.position = new Vector3(0f, 0f, 5f);
            Step(2);
            walker.transform.position = Vector3.zero;
            Step(2);
            Assert.True(interactor.isPlaying);
            Assert.False(trigger.enabled);
        }

        [Fact]
        public void PlayInteractorOnEnablePlaysAfterItsDelayFromTheLastEnable()
        {
            var gate = new GameObject("Gate").transform;
            Interactor interactor = null;
            Engine.Build(() =>
            {
                interactor = Make<Interactor>();
                interactor.moveObject.Add(Lift(gate));
                interactor.gameObject.AddComponent<PlayInteractorOnEnable>().delay = 0.5f;
            });

            // The component was enabled at build and is toggled after 20 frames. Twenty frames
            // later (40 since build, 0.67 s) nothing plays, so the 0.5 s delay restarted. It plays
            // 35 frames after the toggle, at 0.58 s.
            Step(20);
            interactor.gameObject.SetActive(false);
            interactor.gameObject.SetActive(true);
            Step(20);
            Assert.False(interactor.isPlaying);
            Step(15);
            Assert.True(interactor.isPlaying);
        }
    }
}
