// Stand-in for Unity's Debug: messages printed to the console with their level and kept in StandIn.Engine.LogLines.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static readonly object s_lock = new object();

        internal static void Write(LogType type, string message, string detail)
        {
            string prefix;
            switch (type)
            {
                case LogType.Warning: prefix = "[Warning] "; break;
                case LogType.Error: prefix = "[Error] "; break;
                case LogType.Assert: prefix = "[Assert] "; break;
                case LogType.Exception: prefix = "[Exception] "; break;
                default: prefix = "[Log] "; break;
            }
            string line = prefix + message;
            lock (s_lock)
            {
                StandIn.Engine.LogLines.Add(line);
                Console.WriteLine(detail == null ? line : line + Environment.NewLine + detail);
            }
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        /// <summary>
        /// The context object is dropped here and only the text is written; Unity keeps the context
        /// with the console entry so the editor can highlight that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            if (exception == null) return;
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        // Pauses the editor: nothing to pause here.
        public static void Break() { }

        /// <summary>
        /// This draws nothing, whereas Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
