// Stand-in for the engine's clock: fixed frames of 1/60 s of simulated time, scaled by timeScale. Nothing waits on the wall clock.
namespace UnityEngine
{
    /// <summary>
    /// Advance adds one EngineHost.FrameTime step per frame, even to realtimeSinceStartup, which
    /// Unity reads from the real clock.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = EngineHost.FrameTime;
            deltaTime = EngineHost.FrameTime * timeScale;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
            realtimeSinceStartup += unscaledDeltaTime;
        }
    }
}
