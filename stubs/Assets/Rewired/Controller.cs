// Stand-in for Rewired's controllers: Keyboard, a single XInput Joystick that keeps its vibration levels, and the binding table.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 3
    }

    public abstract class Controller
    {
        public readonly ControllerType type;
        public readonly string name;
        public readonly int id;

        protected Controller(ControllerType type, string name, int id)
        {
            this.type = type;
            this.name = name;
            this.id = id;
        }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(ControllerType.Keyboard, "Keyboard", 0) { }
    }

    public sealed class Joystick : Controller
    {
        // Rewired's hardware type of the Xbox 360 / XInput gamepad.
        public readonly Guid hardwareTypeGuid = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");

        float left, right, leftUntil, rightUntil;

        internal Joystick() : base(ControllerType.Joystick, "XInput Gamepad 1", 0) { }

        /// <summary>
        /// Connection state comes from StandIn.InputDevice, not from hardware, and this one id-0
        /// joystick object stands for whatever pad is reported as connected.
        /// </summary>
        public bool isConnected { get { return StandIn.InputDevice.JoystickConnected; } }
        /// <summary>
        /// These answers are fixed: vibration is always reported as supported with two motors,
        /// whereas Rewired reports what the connected device offers.
        /// </summary>
        public bool supportsVibration { get { return true; } }
        public int vibrationMotorCount { get { return 2; } }

        public float vibrationLeftMotor { get { return Time.unscaledTime < leftUntil ? left : 0f; } }
        public float vibrationRightMotor { get { return Time.unscaledTime < rightUntil ? right : 0f; } }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            SetVibration(leftMotorLevel, rightMotorLevel, float.PositiveInfinity, float.PositiveInfinity);
        }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel, float leftMotorDuration, float rightMotorDuration)
        {
            left = Mathf.Clamp01(leftMotorLevel);
            right = Mathf.Clamp01(rightMotorLevel);
            leftUntil = Time.unscaledTime + leftMotorDuration;
            rightUntil = Time.unscaledTime + rightMotorDuration;
        }

        public void StopVibration()
        {
            left = right = 0f;
            leftUntil = rightUntil = 0f;
        }
    }

    public sealed class ActionElementMap
    {
        public readonly string actionDescriptiveName;
        public readonly string elementIdentifierName;
        public readonly ControllerType controllerType;

        internal ActionElementMap(string action, string element, ControllerType controllerType)
        {
            actionDescriptiveName = action;
            elementIdentifierName = element;
            this.controllerType = controllerType;
        }
    }

    // The default layout of the game's actions, by controller type: action -> element identifier name.
    internal static class Bindings
    {
        static readonly Dictionary<string, string> keyboard = new Dictionary<string, string>
        {
            { "Horizontal", "D" }, { "Vertical", "W" }, { "PickObject", "E" }, { "QuickSwitch", "Q" },
            { "Interact", "F" }, { "HeavyAttack", "Left Alt" }, { "Roll", "Space" }, { "Sprint", "Left Shift" },
            { "LockOn", "Tab" }, { "LockOnCycle", "Z" }, { "Arianna", "C" }, { "Torch", "T" }, { "Heal", "R" },
            { "BoostMode", "X" }, { "Pause", "Escape" }, { "Start", "Return" },
            { "UISubmit", "Return" }, { "UICancel", "Escape" }, { "UIHorizontal", "Right Arrow" },
            { "UIVertical", "Up Arrow" }, { "UIHelp", "F1" }
        };

        static readonly Dictionary<string, string> mouse = new Dictionary<string, string>
        {
            { "Attack", "Left Mouse Button" }, { "Defense", "Right Mouse Button" }, { "LockOn", "Middle Mouse Button" },
            { "LockOnCycle", "Mouse Wheel" }
        };

        static readonly Dictionary<string, string> joystick = new Dictionary<string, string>
        {
            { "Horizontal", "Left Stick X" }, { "Vertical", "Left Stick Y" }, { "PickObject", "X" },
            { "QuickSwitch", "D-Pad Right" }, { "Interact", "A" }, { "Attack", "Right Shoulder" },
            { "HeavyAttack", "Right Trigger" }, { "Defense", "Left Shoulder" }, { "Roll", "B" },
            { "Sprint", "Left Stick Button" }, { "LockOn", "Right Stick Button" }, { "LockOnCycle", "Right Stick X" },
            { "Arianna", "Y" }, { "Torch", "Left Trigger" }, { "Heal", "D-Pad Up" }, { "BoostMode", "D-Pad Left" },
            { "Pause", "Start" }, { "Start", "Start" },
            { "UISubmit", "A" }, { "UICancel", "B" }, { "UIHorizontal", "Left Stick X" }, { "UIVertical", "Left Stick Y" },
            { "UIHelp", "Y" }
        };

        /// <summary>
        /// Element maps come only from these fixed tables: Keyboard, Mouse and Joystick are looked
        /// up, and any other type gives null. Nothing here can change them, unlike Rewired's
        /// editable maps.
        /// </summary>
        internal static ActionElementMap Find(ControllerType type, string action)
        {
            Dictionary<string, string> table = type == ControllerType.Keyboard ? keyboard
                : type == ControllerType.Mouse ? mouse
                : type == ControllerType.Joystick ? joystick : null;
            string element;
            if (table == null || action == null || !table.TryGetValue(action, out element))
            {
                return null;
            }
            return new ActionElementMap(action, element, type);
        }
    }
}
