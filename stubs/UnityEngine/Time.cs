// Stand-in for UnityEngine.Time: each frame advances game time by a fixed 1/30 s (scaled by timeScale).
namespace UnityEngine
{
    public static class Time
    {
        internal const float frameTime = 1f / 30f;
        static double m_time, m_real;

        public static float time => (float)m_time;
        public static float deltaTime => frameTime * timeScale;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => (float)m_real;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            m_time += (double)frameTime * timeScale;
            m_real += frameTime;
            frameCount++;
        }

        internal static void Reset() { m_time = 0; m_real = 0; frameCount = 0; timeScale = 1f; }
    }
}
