// Stand-in for UnityEngine's Time (the engine is not here): simulated time, advanced by the frame
// loop by FrameLoop.FrameTime per frame, so long waits run fast in tests.
namespace UnityEngine
{
    /// <summary>The game clock of the frame loop.</summary>
    public static class Time
    {
        private static double now;

        public static float time
        {
            get { return (float)now; }
        }

        public static float deltaTime { get; private set; }
        internal static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds;
            now += seconds;
        }

        internal static void Reset()
        {
            now = deltaTime = 0;
            frameCount = 0;
        }
    }
}
