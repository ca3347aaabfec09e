// Stand-in for Rewired's ReInput: one player (id 0) and the keyboard/joystick pair of the input device stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        static Session s_session;

        // Rewired's state lives as long as the engine's objects: when StandIn.Engine.Reset destroys them, the
        // session token reads as null and a fresh state (maps enabled, no vibration) begins.
        static Session Current
        {
            get
            {
                if (s_session == null || s_session.token == null)
                {
                    s_session = new Session();
                }
                return s_session;
            }
        }

        public static bool isReady { get { return true; } }
        public static PlayerHelper players { get { return Current.players; } }
        public static ControllerHelper controllers { get { return Current.controllers; } }

        sealed class Session
        {
            internal readonly SessionToken token = ScriptableObject.CreateInstance<SessionToken>();
            internal readonly ControllerHelper controllers = new ControllerHelper();
            internal readonly PlayerHelper players;

            internal Session()
            {
                players = new PlayerHelper(controllers);
            }
        }

        public sealed class PlayerHelper
        {
            readonly List<Player> all;

            internal PlayerHelper(ControllerHelper controllers)
            {
                all = new List<Player> { new Player(0, "Player0", controllers) };
            }

            public IList<Player> AllPlayers { get { return all; } }

            public Player GetPlayer(int playerId)
            {
                return playerId >= 0 && playerId < all.Count ? all[playerId] : null;
            }
        }

        public sealed class ControllerHelper
        {
            internal readonly Keyboard keyboard = new Keyboard();
            internal readonly Joystick joystick = new Joystick();

            // The joystick counts as last active while one is connected, as a pad in hand is.
            public Controller GetLastActiveController()
            {
                return StandIn.InputDevice.JoystickConnected ? (Controller)joystick : keyboard;
            }

            public ControllerType GetLastActiveControllerType()
            {
                return GetLastActiveController().type;
            }
        }
    }

    internal sealed class SessionToken : ScriptableObject
    {
    }
}
