// Stand-in for Unity's Input and KeyCode, answered from StandIn.InputDevice (the input device driven by the host or a test).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds only part of Unity's KeyCode members; each value shown is the one Unity gives that
    /// key.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
        JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
    }

    /// <summary>
    /// Only GetKeyDown and GetButton of Unity's Input members are here.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// The key is looked up as the action named by its enum name, so KeyCode.Space reads the
        /// action "Space" pressed through InputDevice; Unity reads the keyboard itself.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return StandIn.InputDevice.GetButtonDown(key.ToString()); }
        /// <summary>
        /// A name that was never pressed or set gives false here, whereas Unity throws an
        /// ArgumentException for a button not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return StandIn.InputDevice.GetButton(buttonName); }
    }
}

namespace StandIn
{
    // The input device: actions (button or key names) pressed, held, released and axes set by the host or a test.
    // Changes take effect at the start of the next frame.
    public static class InputDevice
    {
        sealed class State
        {
            public bool held, down, up, releaseNext;
            public double pressStart;
            public float axis;
        }

        enum Op { Press, Hold, Release }

        static readonly object s_lock = new object();
        static readonly Dictionary<string, State> s_states = new Dictionary<string, State>();
        static readonly List<KeyValuePair<string, Op>> s_queue = new List<KeyValuePair<string, Op>>();

        public static bool JoystickConnected { get; set; }

        public static UnityEngine.Vector3 MousePosition { get; set; }

        static State Get(string action)
        {
            State s;
            if (!s_states.TryGetValue(action, out s))
            {
                s = new State();
                s_states[action] = s;
            }
            return s;
        }

        // Pressed for exactly one frame: down (and held) on the next frame, up the frame after.
        public static void Press(string action) { Enqueue(action, Op.Press); }

        public static void Hold(string action) { Enqueue(action, Op.Hold); }

        public static void Release(string action) { Enqueue(action, Op.Release); }

        static void Enqueue(string action, Op op)
        {
            lock (s_lock) s_queue.Add(new KeyValuePair<string, Op>(action, op));
        }

        public static void SetAxis(string action, float value)
        {
            lock (s_lock) Get(action).axis = value;
        }

        public static bool GetButton(string action)
        {
            lock (s_lock)
            {
                State s;
                return s_states.TryGetValue(action, out s) && s.held;
            }
        }

        public static bool GetButtonDown(string action)
        {
            lock (s_lock)
            {
                State s;
                return s_states.TryGetValue(action, out s) && s.down;
            }
        }

        public static bool GetButtonUp(string action)
        {
            lock (s_lock)
            {
                State s;
                return s_states.TryGetValue(action, out s) && s.up;
            }
        }

        // The axis value set for the action; else 1 while its button is held.
        public static float GetAxis(string action)
        {
            lock (s_lock)
            {
                State s;
                if (!s_states.TryGetValue(action, out s)) return 0f;
                if (s.axis != 0f) return s.axis;
                return s.held ? 1f : 0f;
            }
        }

        // Seconds the action has been held (unscaled time).
        public static float GetTimePressed(string action)
        {
            lock (s_lock)
            {
                State s;
                if (!s_states.TryGetValue(action, out s) || !s.held) return 0f;
                return (float)(UnityEngine.Time.unscaledTime - s.pressStart);
            }
        }

        public static void Clear()
        {
            lock (s_lock)
            {
                s_states.Clear();
                s_queue.Clear();
                JoystickConnected = false;
                MousePosition = UnityEngine.Vector3.zero;
            }
        }

        // Called by the player loop at the start of each frame.
        internal static void AdvanceFrame()
        {
            lock (s_lock)
            {
                double now = UnityEngine.Time.unscaledTime;
                foreach (State s in s_states.Values)
                {
                    s.down = false;
                    s.up = false;
                    if (s.releaseNext)
                    {
                        s.releaseNext = false;
                        s.held = false;
                        s.up = true;
                    }
                }
                foreach (KeyValuePair<string, Op> q in s_queue)
                {
                    State s = Get(q.Key);
                    switch (q.Value)
                    {
                        case Op.Press:
                        case Op.Hold:
                            if (!s.held)
                            {
                                s.held = true;
                                s.down = true;
                                s.up = false;
                                s.pressStart = now;
                            }
                            s.releaseNext = q.Value == Op.Press;
                            break;
                        case Op.Release:
                            if (s.held)
                            {
                                s.held = false;
                                s.up = true;
                            }
                            s.releaseNext = false;
                            break;
                    }
                }
                s_queue.Clear();
            }
        }
    }
}
