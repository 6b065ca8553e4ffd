// Stand-in for UnityEngine.Time: simulated time, advanced 1/60 s by each Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return (float)Engine.FrameTime; } }
        public static float time { get { return (float)Engine.s_Time; } }
        /// <summary>
        /// Simulated time here, not Unity's wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Engine.s_Time; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.s_Time - Engine.s_LevelLoadTime); } }
        public static int frameCount { get { return Engine.s_Frame; } }
    }
}
