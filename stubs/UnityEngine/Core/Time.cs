// Stand-in for Unity's Time: a fixed 1/60 s frame, timeScale-scaled clocks, fixed steps taken from an accumulator.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame here is exactly 1/60 s; Unity measures the real time between frames and caps
        /// deltaTime at maximumDeltaTime.
        /// </summary>
        internal const double FrameStep = 1.0 / 60.0;

        static double s_time, s_unscaledTime, s_fixedTime;
        static float s_deltaTime = (float)FrameStep, s_unscaledDeltaTime = (float)FrameStep;
        static float s_timeScale = 1f;
        /// <summary>
        /// Unity's default fixed timestep is 0.02 s, not one frame.
        /// </summary>
        static float s_fixedDeltaTime = (float)FrameStep;
        static float s_maximumDeltaTime = 1f / 3f;
        static int s_frameCount;
        static bool s_inFixed;

        internal static void Reset()
        {
            s_time = s_unscaledTime = s_fixedTime = 0;
            s_deltaTime = s_unscaledDeltaTime = (float)FrameStep;
            s_timeScale = 1f;
            s_fixedDeltaTime = (float)FrameStep;
            s_maximumDeltaTime = 1f / 3f;
            s_frameCount = 0;
            s_inFixed = false;
        }

        internal static void BeginFrame()
        {
            s_frameCount++;
            s_unscaledDeltaTime = (float)FrameStep;
            s_deltaTime = (float)(FrameStep * s_timeScale);
            s_unscaledTime += FrameStep;
            s_time += FrameStep * s_timeScale;
        }

        internal static void EndFrame() { }

        static int s_fixedStepsThisFrame;

        // True while a fixed step is due; deltaTime and time read the fixed values until EndFixedStep.
        internal static bool BeginFixedStep()
        {
            if (s_inFixed) EndFixedStep();
            if (s_frameCount != s_lastFixedFrame)
            {
                s_lastFixedFrame = s_frameCount;
                s_fixedStepsThisFrame = 0;
            }
            if (s_fixedDeltaTime <= 0f) return false;
            if (s_fixedTime + s_fixedDeltaTime > s_time + 1e-7) return false;
            if (s_fixedStepsThisFrame * s_fixedDeltaTime >= s_maximumDeltaTime)
            {
                s_fixedTime = s_time;
                return false;
            }
            s_fixedStepsThisFrame++;
            s_fixedTime += s_fixedDeltaTime;
            s_inFixed = true;
            return true;
        }

        static int s_lastFixedFrame = -1;

        internal static void EndFixedStep() { s_inFixed = false; }

        public static float deltaTime { get { return s_inFixed ? s_fixedDeltaTime : s_deltaTime; } }

        public static float unscaledDeltaTime { get { return s_inFixed ? (s_timeScale > 0f ? s_fixedDeltaTime / s_timeScale : 0f) : s_unscaledDeltaTime; } }

        public static float time { get { return (float)timeAsDouble; } }

        public static double timeAsDouble { get { return s_inFixed ? s_fixedTime : s_time; } }

        public static float unscaledTime { get { return (float)s_unscaledTime; } }

        /// <summary>
        /// This is the same stepped clock as unscaledTime; Unity's realtimeSinceStartup reads the
        /// wall clock.
        /// </summary>
        internal static double realtimeAsDouble { get { return s_unscaledTime; } }

        public static int frameCount { get { return s_frameCount; } }

        public static float timeScale
        {
            get { return s_timeScale; }
            set
            {
                if (value < 0f) value = 0f;
                s_timeScale = value;
            }
        }

        public static float fixedDeltaTime
        {
            get { return s_fixedDeltaTime; }
            set { s_fixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        }
    }
}
