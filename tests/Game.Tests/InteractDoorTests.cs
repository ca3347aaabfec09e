/*
 * Tests the door component. Each case builds objects in Engine.Build, advances frames, and then
 * reads three things: the door's flags, layer 0 of its animator (states "Close" and "Open"), and
 * its audio. The cases cover opening versus closing at once, a trigger that holds its door open
 * until a tagged body enters, and the animation-event methods that play sound and dust.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Door, CloseDoorOnEnter and the door's animation events.</summary>
    public class InteractDoorTests : TestBase
    {
        /// <summary>
        /// isOpen is set before any frame runs. The clip is one second long: 44100 samples at 44100
        /// Hz, mono.
        /// </summary>
        static Door AddDoor(GameObject go, bool open)
        {
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                states = { new AnimatorStateDefinition { name = "Close" }, new AnimatorStateDefinition { name = "Open" } }
            };
            var door = go.AddComponent<Door>();
            door.isOpen = open;
            door._audioSource = go.AddComponent<AudioSource>();
            door._audioClip = AudioClip.Create("creak", 44100, 1, 44100, false);
            return door;
        }

        /// <summary>
        /// The state name doubles as the failure message. The normalized time is compared after
        /// rounding both values to one decimal place.
        /// </summary>
        static void AssertState(Door door, string state, float normalizedTime)
        {
            var info = door.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            Assert.True(info.IsName(state), state);
            Assert.Equal(normalizedTime, info.normalizedTime, 1);
        }

        [Fact]
        public void OpenAnimatesTheDoorAndSetClosedPutsItShutAtOnce()
        {
            Door door = null;
            Engine.Build(() => door = AddDoor(new GameObject("Door"), false));
            // A door built closed reads Close at normalized time 1 after two frames, already at
            // the end of that state.
            Step(2);
            AssertState(door, "Close", 1f);

            door.Open();
            StepSeconds(0.5f);
            Assert.True(door.isOpen);
            AssertState(door, "Open", 0.5f);
            Assert.True(door._audioSource.isPlaying);

            // A second Open while the door is already open does not restart the Open state, so one
            // more frame still reads 0.5 after rounding.
            door.Open();
            Step(1);
            AssertState(door, "Open", 0.5f);

            // SetClosed skips the animation: one frame later the Close state is already at its
            // end.
            door.SetClosed();
            Step(1);
            Assert.True(door.isClosed);
            AssertState(door, "Close", 1f);
        }

        [Fact]
        public void CloseDoorOnEnterHoldsTheDoorOpenUntilThePlayerEntersThenShutsItAndFiresItsEvent()
        {
            CloseDoorOnEnter closer = null;
            Door door = null;
            int fired = 0;
            Engine.Build(() =>
            {
                closer = InteractFixture.Trigger<CloseDoorOnEnter>(new Vector3(0f, 0f, 3f), Vector3.one * 2f);
                closer.tags = InteractFixture.Tags("Player");
                closer.onEnterEvent.AddListener(() => fired++);
                // AddDoor sets isOpen false here, yet the next assertions expect the door open at
                // the end of its Open state, so the closer opens its door at start.
                door = AddDoor(closer.gameObject, false);
            });
            Step(2);
            Assert.True(door.isOpen);
            AssertState(door, "Open", 1f);

            var player = InteractFixture.Body("Player", new Vector3(0f, 0f, 3f));
            Step(2);

            Assert.True(door.isClosed);
            // Normalized time 0 means the Close state has just begun, unlike SetClosed, which
            // lands at 1. The event has fired once and the trigger's collider is off.
            AssertState(door, "Close", 0f);
            Assert.Equal(1, fired);
            Assert.False(closer.GetComponent<Collider>().enabled);

            // Reset reopens the door, and the next entry shuts it again.
            player.transform.position = new Vector3(0f, 0f, 20f);
            // Moving the player 20 units away first makes the later return a fresh entry. Reset
            // reopens the door with no frame in between.
            Step(2);
            closer.Reset();
            Assert.True(door.isOpen);
            player.transform.position = new Vector3(0f, 0f, 3f);
            Step(2);
            Assert.True(door.isClosed);
            Assert.Equal(2, fired);
        }

        [Fact]
        public void TheDoorsAnimationEventsPlayItsSoundsAndDust()
        {
            DoorEffect_proto1 effect = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Door");
                go.AddComponent<AudioSource>();
                effect = go.AddComponent<DoorEffect_proto1>();
                effect.particleEffect = go.AddComponent<ParticleSystem>();
                effect.doorMove = AudioClip.Create("move", 44100 * 2, 1, 44100, false);
                effect.doorClosed = AudioClip.Create("closed", 44100 / 2, 1, 44100, false);
            });
            Step(1);
            var audio = effect.GetComponent<AudioSource>();

            effect.doorAnimationMove();
            Step(1);
            Assert.True(audio.isPlaying);
            effect.doorAnimationEndOpen();
            Step(1);
            Assert.False(audio.isPlaying);

            effect.doorAnimationMove();
            effect.doorAnimationEndClose();
            Step(1);
            Assert.True(audio.isPlaying);
            Assert.True(effect.particleEffect.isPlaying);
            // One second outlasts the half-second closed clip but not the two-second move clip, so
            // the silence shows that the closed sound replaced the move sound.
            StepSeconds(1f);
            Assert.False(audio.isPlaying);
        }
    }
}
