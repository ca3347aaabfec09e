// Stand-in for Unity's Application, Screen, Cursor and QualitySettings: paths, quit requests, display and quality values kept and read back.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        static bool s_quitPending;
        static bool s_quitCancelled;

        /// <summary>
        /// Taken from the GAME_DATA_DIR environment variable or a "persistent" folder under the
        /// working directory, and created on every read. Unity gives a fixed path for each
        /// platform.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(dir);
                return dir.Replace('\\', '/');
            }
        }

        /// <summary>
        /// Always true here. Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        public static bool isFocused { get; internal set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void Quit()
        {
            s_quitPending = true;
            s_quitCancelled = false;
            StandIn.Engine.QuitRequested = true;
        }

        public static void CancelQuit() { s_quitCancelled = true; }

        // End of frame: OnApplicationQuit goes to every behaviour; unless cancelled the loop ends and every object is destroyed.
        internal static void ProcessQuit()
        {
            if (!s_quitPending) return;
            s_quitPending = false;
            s_quitCancelled = false;
            PlayerLoop.Broadcast("OnApplicationQuit", null, false);
            if (s_quitCancelled)
            {
                s_quitCancelled = false;
                return;
            }
            StandIn.Engine.Running = false;
            PlayerLoop.DestroyRoots(g => true);
            PlayerPrefs.Save();
        }

        internal static void Reset()
        {
            s_quitPending = false;
            s_quitCancelled = false;
            targetFrameRate = -1;
            runInBackground = false;
            isFocused = true;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int s_width, s_height;
        static bool s_fullScreen;

        static Screen() { Reset(); }

        /// <summary>
        /// Fixed at 1920 x 1080 fullscreen, unlike Unity, which reports the real window size.
        /// </summary>
        internal static void Reset()
        {
            s_width = 1920;
            s_height = 1080;
            s_fullScreen = true;
        }

        public static int width { get { return s_width; } }

        public static int height { get { return s_height; } }

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of 7 modes at 60 and 144 Hz, 14 entries in all. Unity lists the
                // modes the display supports.
                int[,] modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                int[] rates = { 60, 144 };
                Resolution[] list = new Resolution[modes.GetLength(0) * rates.Length];
                int k = 0;
                for (int i = 0; i < modes.GetLength(0); i++)
                {
                    foreach (int r in rates) list[k++] = new Resolution { width = modes[i, 0], height = modes[i, 1], refreshRate = r };
                }
                return list;
            }
        }

        public static bool fullScreen
        {
            get { return s_fullScreen; }
            set { s_fullScreen = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The size changes at once here and preferredRefreshRate is ignored. Unity uses the
            // rate and applies the switch only after the current frame ends.
            s_width = width;
            s_height = height;
            s_fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        static readonly string[] s_names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_level = 3;

        public static int GetQualityLevel() { return s_level; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_level = Mathf.Clamp(index, 0, s_names.Length - 1);
        }

        public static int vSyncCount { get; set; } = 1;

        internal static void Reset()
        {
            s_level = 3;
            vSyncCount = 1;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }
}
