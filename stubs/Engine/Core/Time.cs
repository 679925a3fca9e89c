// Stand-in for Unity's engine: Time (deterministic: EngineHost advances it by a fixed step per frame).
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static float s_LevelLoadTime;

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * s_TimeScale;
            unscaledDeltaTime = step;
            time += deltaTime;
            unscaledTime += step;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = s_LevelLoadTime = 0f;
            frameCount = 0; s_TimeScale = 1f;
        }
    }
}
