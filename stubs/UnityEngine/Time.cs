// Stand-in for UnityEngine's Time (Unity engine): a simulated clock; each frame is 1/60 s (scaled by timeScale).
namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameSeconds = 1.0 / 60.0;
        internal static double timeD, realD;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get { return (float)(FrameSeconds * timeScale); } }
        public static float unscaledDeltaTime { get { return (float)FrameSeconds; } }
        /// <summary>
        /// Unlike Unity's wall clock, this grows only by 1/60 s per simulated frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)realD; } }

        internal static void Reset() { timeD = realD = 0; timeScale = 1f; frameCount = 0; }
        internal static void Advance() { frameCount++; timeD += FrameSeconds * timeScale; realD += FrameSeconds; }
    }
}
