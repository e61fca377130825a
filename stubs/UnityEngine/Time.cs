// Stand-in for Unity's Time: it follows the frames that EngineLoop.Frame runs. deltaTime and time
// are scaled by timeScale; realtimeSinceStartup and unscaledDeltaTime are not.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, real;
        static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)now; } }
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            now += deltaTime;
            real += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            now = real = 0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }
}
