// Stand-in for Steamworks.NET's SteamAPI: no Steam client here, so the licence check always refuses and Init fails.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI
    {
        // Licence check: answers "restart through Steam" unconditionally. Nothing may make it pass.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return true;
        }

        public static bool Init()
        {
            // Init always fails here, as if no Steam client were running. In Steamworks.NET it
            // succeeds once the client is reachable.
            return false;
        }

        public static void Shutdown()
        {
        }

        public static void RunCallbacks()
        {
            CallbackDispatcher.RunQueued();
        }
    }

    public static class Packsize
    {
        /// <summary>
        /// This always passes here, while Steamworks.NET actually checks struct packing and the
        /// native library.
        /// </summary>
        public static bool Test() { return true; }
    }

    public static class DllCheck
    {
        public static bool Test() { return true; }
    }

    public static class SteamClient
    {
        static SteamAPIWarningMessageHook_t s_hook;

        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            // The hook is stored but never invoked. Steamworks.NET passes it to the native client,
            // which calls it with warning text.
            s_hook = pFunction;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(0);
        }
    }

    public static class SteamUtils
    {
        // The app id the stand-in runs as (Valve's test app "Spacewar").
        internal const uint AppID = 480;

        public static AppId_t GetAppID()
        {
            return new AppId_t(AppID);
        }
    }

    // Callbacks queued by the API calls; RunCallbacks hands each to the handlers registered for its type.
    public sealed class Callback<T> : IDisposable, ICallbackTarget
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate handler;

        Callback(DispatchDelegate handler)
        {
            this.handler = handler;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> cb = new Callback<T>(func);
            CallbackDispatcher.Register(typeof(T), cb);
            return cb;
        }

        void ICallbackTarget.Deliver(object value)
        {
            handler((T)value);
        }

        public void Dispose()
        {
            CallbackDispatcher.Unregister(typeof(T), this);
        }
    }

    internal interface ICallbackTarget
    {
        void Deliver(object value);
    }

    internal static class CallbackDispatcher
    {
        static readonly Dictionary<Type, List<ICallbackTarget>> handlers = new Dictionary<Type, List<ICallbackTarget>>();
        static readonly Queue<object> queue = new Queue<object>();

        internal static void Register(Type type, ICallbackTarget callback)
        {
            List<ICallbackTarget> list;
            if (!handlers.TryGetValue(type, out list))
            {
                list = new List<ICallbackTarget>();
                handlers.Add(type, list);
            }
            list.Add(callback);
        }

        internal static void Unregister(Type type, ICallbackTarget callback)
        {
            List<ICallbackTarget> list;
            if (handlers.TryGetValue(type, out list))
            {
                list.Remove(callback);
            }
        }

        internal static void Enqueue(object value)
        {
            queue.Enqueue(value);
        }

        internal static void RunQueued()
        {
            int count = queue.Count;
            for (int i = 0; i < count; i++)
            {
                object value = queue.Dequeue();
                if (value is UserStatsReceived_t)
                {
                    SteamUserStats.MarkReceived();
                }
                List<ICallbackTarget> list;
                if (!handlers.TryGetValue(value.GetType(), out list))
                {
                    continue;
                }
                foreach (ICallbackTarget cb in list.ToArray())
                {
                    cb.Deliver(value);
                }
            }
        }
    }
}
