// Stand-in for Rewired's Player: actions read by name from StandIn.InputDevice, gated by the enabled map categories.
using System.Collections.Generic;
using UnityEngine;
using Device = StandIn.InputDevice;

namespace Rewired
{
    public class Player
    {
        const float ButtonThreshold = 0.5f;
        const float ShortPressTime = 0.25f;

        public readonly int id;
        public readonly string name;
        public readonly ControllerHelper controllers;

        readonly Dictionary<string, ActionState> states = new Dictionary<string, ActionState>();

        // Per action: the axis value at the last two sampled frames and the last time-held seen while down.
        sealed class ActionState
        {
            public int frame = int.MinValue;
            public float previous;
            public float current;
            public float heldTime;
        }

        internal Player(int id, string name, ReInput.ControllerHelper system)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(system);
        }

        public bool GetButton(string actionName)
        {
            if (!controllers.maps.IsActionEnabled(actionName)) { return false; }
            return Device.GetButton(actionName) || Device.GetAxis(actionName) > ButtonThreshold;
        }

        public bool GetButtonDown(string actionName)
        {
            if (!controllers.maps.IsActionEnabled(actionName)) { return false; }
            // Axis edges are found only by Sample, which watches an action only on frames when it
            // is queried. Rewired instead updates every action each frame, so a press between two
            // queries can be missed here.
            ActionState s = Sample(actionName);
            return Device.GetButtonDown(actionName)
                || (!Device.GetButton(actionName) && s.previous <= ButtonThreshold && s.current > ButtonThreshold);
        }

        public bool GetButtonUp(string actionName)
        {
            if (!controllers.maps.IsActionEnabled(actionName)) { return false; }
            ActionState s = Sample(actionName);
            return Device.GetButtonUp(actionName)
                || (!Device.GetButton(actionName) && s.previous > ButtonThreshold && s.current <= ButtonThreshold);
        }

        public bool GetNegativeButtonDown(string actionName)
        {
            if (!controllers.maps.IsActionEnabled(actionName)) { return false; }
            ActionState s = Sample(actionName);
            return s.previous >= -ButtonThreshold && s.current < -ButtonThreshold;
        }

        // Released this frame after being held for less than the short-press time.
        public bool GetButtonShortPressUp(string actionName)
        {
            // The short-press limit is the fixed ShortPressTime, whereas Rewired takes it from the
            // action's input behavior.
            if (!GetButtonUp(actionName)) { return false; }
            ActionState s = Sample(actionName);
            float held = Mathf.Max(s.heldTime, Device.GetTimePressed(actionName));
            return held < ShortPressTime;
        }

        public float GetButtonTimePressed(string actionName)
        {
            if (!controllers.maps.IsActionEnabled(actionName)) { return 0f; }
            return Device.GetTimePressed(actionName);
        }

        public float GetAxis(string actionName)
        {
            if (!controllers.maps.IsActionEnabled(actionName)) { return 0f; }
            return Mathf.Clamp(Device.GetAxis(actionName), -1f, 1f);
        }

        public float GetAxisRaw(string actionName)
        {
            // This gives the same value as GetAxis, so no raw value is kept apart. In Rewired, the
            // raw and processed axis values can differ.
            return GetAxis(actionName);
        }

        // Samples the action once per frame; a gap of more than one frame counts as no change, as the value
        // was not watched in between.
        ActionState Sample(string actionName)
        {
            ActionState s;
            if (!states.TryGetValue(actionName, out s))
            {
                s = new ActionState();
                states.Add(actionName, s);
            }
            int frame = Time.frameCount;
            if (s.frame != frame)
            {
                float value = Device.GetAxis(actionName);
                s.previous = s.frame == frame - 1 ? s.current : value;
                s.current = value;
                s.frame = frame;
                if (Device.GetButton(actionName))
                {
                    s.heldTime = Device.GetTimePressed(actionName);
                }
                else if (!Device.GetButtonUp(actionName))
                {
                    s.heldTime = 0f;
                }
            }
            return s;
        }

        public sealed class ControllerHelper
        {
            readonly ReInput.ControllerHelper system;
            readonly Joystick[] noJoysticks = new Joystick[0];
            readonly Joystick[] oneJoystick;

            public readonly MapHelper maps = new MapHelper();

            internal ControllerHelper(ReInput.ControllerHelper system)
            {
                this.system = system;
                oneJoystick = new[] { system.joystick };
            }

            public int joystickCount { get { return Device.JoystickConnected ? 1 : 0; } }
            public Keyboard Keyboard { get { return system.keyboard; } }
            public IList<Joystick> Joysticks { get { return Device.JoystickConnected ? oneJoystick : noJoysticks; } }

            public Controller GetLastActiveController()
            {
                return system.GetLastActiveController();
            }
        }

        // Map categories: "UI" binds the UI* actions, "Default" all the others; Pause and Start are bound in both, so
        // the pause menu still hears Pause while the "Default" maps are off.
        public sealed class MapHelper
        {
            readonly Dictionary<string, bool> categoryEnabled = new Dictionary<string, bool>
            {
                { "Default", true }, { "UI", true }
            };

            internal bool IsActionEnabled(string actionName)
            {
                if (actionName == "Pause" || actionName == "Start")
                {
                    return categoryEnabled["Default"] || categoryEnabled["UI"];
                }
                bool ui = actionName != null && actionName.StartsWith("UI");
                return categoryEnabled[ui ? "UI" : "Default"];
            }

            public void SetMapsEnabled(bool state, string categoryName)
            {
                if (categoryEnabled.ContainsKey(categoryName))
                {
                    categoryEnabled[categoryName] = state;
                }
            }

            public void SetAllMapsEnabled(bool state)
            {
                categoryEnabled["Default"] = state;
                categoryEnabled["UI"] = state;
            }

            public ActionElementMap GetFirstElementMapWithAction(Controller controller, string actionName, bool skipDisabledMaps)
            {
                return controller == null ? null : GetFirstElementMapWithAction(controller.type, actionName, skipDisabledMaps);
            }

            public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
            {
                if (skipDisabledMaps && !IsActionEnabled(actionName))
                {
                    return null;
                }
                return Bindings.Find(controllerType, actionName);
            }
        }
    }
}
