/*
 * Tests for the event dispatcher and the input controller. Each test starts from the booted
 * services through Boot and drives the engine a frame at a time with Step. The event tests reach
 * every GameEvent through reflection on the dispatcher's fields, so each enum member needs a
 * UnityEvent field of the same name. The input tests press keys, set axes and plug a pad on
 * InputDevice, step frames, and then read ControllerManager, the pad's vibration motors and the
 * glyph map.
 */
using System;
using System.Collections.Generic;
using Rewired;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class ServicesEventTests : ServicesBase
    {
        [Fact]
        public void EachEventReachesTheListenersOfItsOwnFieldOnly()
        {
            Boot();
            var heard = new List<GameEvent>();
            foreach (GameEvent e in Enum.GetValues<GameEvent>())
            {
                // As the scene wires them: a listener on the dispatcher's field of that name.
                var field = (UnityEvent)typeof(EventDispatcher).GetField(e.ToString()).GetValue(EventDispatcher.current);
                // Each lambda captures its own e, because a foreach variable is fresh on every
                // pass in current C#, so heard records which field actually fired.
                field.AddListener(() => heard.Add(e));
            }

            // Each member is notified in turn and heard must hold exactly that member, so no event
            // may reach another field's listeners or fire twice.
            foreach (GameEvent e in Enum.GetValues<GameEvent>())
            {
                // The listeners stay attached across passes, so heard is cleared before each
                // notify.
                heard.Clear();
                EventDispatcher.Notify(e);
                Assert.Equal(new[] { e }, heard);
            }

            // The same round trip through AddListener and RemoveListener: one notify while
            // subscribed and one after removal, so the count must end at 1.
            int respawns = 0;
            UnityAction onRespawn = () => respawns++;
            EventDispatcher.AddListener(GameEvent.Respawn, onRespawn);
            EventDispatcher.Notify(GameEvent.Respawn);
            EventDispatcher.RemoveListener(GameEvent.Respawn, onRespawn);
            EventDispatcher.Notify(GameEvent.Respawn);
            Assert.Equal(1, respawns);
        }

        [Fact]
        public void AListenerThatWakesAfterTheDispatcherIsKept()
        {
            FuocoTempio fire = null;
            // Both objects are made in one Build with the dispatcher first, so FuocoTempio's Awake
            // registers against an existing dispatcher. The test expects that registration to
            // still be in place when PlayerDeath is notified afterwards.
            Engine.Build(() =>
            {
                Make<EventDispatcher>("Services");
                fire = Make<FuocoTempio>(); // registers for PlayerDeath in its Awake
            });

            EventDispatcher.Notify(GameEvent.PlayerDeath);
            Assert.True(fire.playerDead);
        }
    }

    public class ServicesInputTests : ServicesBase
    {
        [Fact]
        public void ButtonsAndAxesAreReadThroughRewiredAndSilencedForThreeFramesAfterAReset()
        {
            Boot();
            ControllerManager input = GameService.controllerManager;
            InputDevice.Press("Attack");
            InputDevice.SetAxis("Horizontal", -0.6f);
            // One Step makes the press visible: down and held on the same frame, with the axis
            // read as it was set.
            Step();
            Assert.True(input.GetButtonDown("Attack") && input.GetButton("Attack"));
            Assert.Equal(-0.6f, input.GetAxis("Horizontal"));
            // The frame after a Press is expected to report the release.
            Step();
            Assert.True(input.GetButtonUp("Attack"));

            input.ResetInput();
            InputDevice.Hold("Interact");
            // After ResetInput the held button and the axis read as nothing for two stepped
            // frames. On the third frame they read their real values again, and the axis is still
            // -0.6 from before the reset.
            Step(2);
            Assert.False(input.GetButton("Interact"));
            Assert.Equal(0f, input.GetAxis("Horizontal"));
            Step();
            Assert.True(input.GetButton("Interact"));
            Assert.Equal(-0.6f, input.GetAxis("Horizontal"));
        }

        [Fact]
        public void WithTheDefaultMapOffOnlyUIActionsAreReadAndADisabledManagerReadsNothing()
        {
            Boot();
            ControllerManager input = GameService.controllerManager;
            InputDevice.Hold("Attack");
            InputDevice.Hold("UISubmit");
            Step();

            // EnableDefaultMap is static. With it off only the UI action is read. With it back on,
            // disabling the component still silences both actions.
            ControllerManager.EnableDefaultMap(false);
            Assert.False(input.GetButton("Attack"));
            Assert.True(input.GetButton("UISubmit"));

            ControllerManager.EnableDefaultMap(true);
            input.enabled = false;
            Assert.False(input.GetButton("Attack") || input.GetButton("UISubmit"));
        }

        [Fact]
        public void PluggingAPadSwitchesTheInputTypeAndRaisesTheChangeOnce()
        {
            Boot();
            ControllerManager input = GameService.controllerManager;
            Assert.Equal(ControllerType.Keyboard, input.inputType);
            int changes = 0;
            input.onInputTypeChanged += () => changes++;

            InputDevice.JoystickConnected = true;
            // One Step after the pad appears switches inputType and sets hasInputChanged. Two more
            // steps clear the flag while the event count stays at 1.
            Step();
            Assert.Equal(ControllerType.Joystick, input.inputType);
            Assert.True(input.IsJoypadControl() && input.hasInputChanged());
            Step(2);
            Assert.False(input.hasInputChanged());
            Assert.Equal(1, changes);
        }

        [Fact]
        public void VibrationRunsThePadForItsTimeAndCanBeStopped()
        {
            // The pad is connected before Boot, and the test then reads player 0's first joystick.
            InputDevice.JoystickConnected = true;
            Boot();
            Joystick pad = ReInput.players.GetPlayer(0).controllers.Joysticks[0];

            GameService.controllerManager.Vibration(0.7f, 0.5f);
            Assert.Equal((0.7f, 0.7f), (pad.vibrationLeftMotor, pad.vibrationRightMotor));
            // StepSeconds turns 0.5 s into 30 frames, which covers the vibration's time, so the
            // motor is expected back at 0.
            StepSeconds(0.5f);
            Assert.Equal(0f, pad.vibrationLeftMotor);

            GameService.controllerManager.Vibration(1f, 10f);
            // No frame is stepped between these calls, so StopVibration itself has to zero the
            // motors of a run that would last 10 s.
            GameService.controllerManager.StopVibration();
            Assert.Equal(0f, pad.vibrationRightMotor);
        }

        [Fact]
        public void AnActionsGlyphFollowsTheDeviceInUse()
        {
            Boot();
            // On keyboard the glyph is the key's, Attack falls back to its mouse button, and an
            // unknown action gives null.
            Assert.Equal("F", ControllerGlyphMap.GetInputActionSprite("Interact").name);
            Assert.Equal("Left Mouse Button", ControllerGlyphMap.GetInputActionSprite("Attack").name); // no key: the mouse's
            Assert.Null(ControllerGlyphMap.GetInputActionSprite("NoSuchAction"));

            // No Step follows, so the glyph map is expected to look at the connected device when
            // it is asked.
            InputDevice.JoystickConnected = true;
            Assert.Equal("A", ControllerGlyphMap.GetInputActionSprite("Interact").name);
        }
    }
}
