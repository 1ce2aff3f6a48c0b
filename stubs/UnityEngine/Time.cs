// Part of the plain stand-in of the Unity engine: frame time, advanced by EngineHost.RunFrame (1/30 s a frame).
namespace UnityEngine
{
    public static class Time
    {
        const float FrameSeconds = 1f / 30f;

        public static float time;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime
        {
            get { return FrameSeconds * timeScale; }
        }

        internal static void Advance()
        {
            time += deltaTime;
        }

        internal static void ResetTime()
        {
            time = 0f;
            timeScale = 1f;
        }
    }
}
