// Stand-in for UnityEngine.Time: simulated game time, 1/60 s a frame and 0.02 s a fixed step.
namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameStep = 1.0 / 60.0, FixedStep = 0.02;
        internal static double now, fixedNow;
        internal static bool inFixed;

        /// <summary>Game time in seconds; inside FixedUpdate the time of the fixed step, as in Unity.</summary>
        public static float time => (float)(inFixed ? fixedNow : now);

        public static float deltaTime => inFixed ? fixedDeltaTime : unscaledDeltaTime;

        public static float fixedDeltaTime => (float)FixedStep;

        public static float unscaledDeltaTime => (float)FrameStep;

        /// <summary>The number of the frame being run (the first frame is 1), or of the last one between frames.</summary>
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            now = fixedNow = 0;
            inFixed = false;
            frameCount = 0;
        }
    }
}
