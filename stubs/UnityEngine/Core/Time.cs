// Stand-in for the engine's Time (UnityEngine): simulated clocks advanced by Engine.Step.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double unscaledTimeD;
        internal static double fixedTimeD;
        internal static float scaledDelta;
        internal static float unscaledDelta;
        internal static bool inFixed;
        private static float scale = 1f;
        private static float fixedStep = 0.02f;

        public static float deltaTime
        {
            get { return inFixed ? fixedStep : scaledDelta; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = Math.Max(0.0001f, value); }
        }

        public static float fixedTime
        {
            get { return (float)fixedTimeD; }
        }

        public static float time
        {
            get { return inFixed ? (float)fixedTimeD : (float)timeD; }
        }

        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale can't be negative");
                    return;
                }
                scale = value;
            }
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            unscaledTimeD += dt;
            // The frame delta is not clamped here, unlike Unity, which caps it by
            // Time.maximumDeltaTime (about a third of a second by default).
            scaledDelta = dt * scale;
            timeD += scaledDelta;
        }

        internal static void ResetState()
        {
            timeD = 0;
            unscaledTimeD = 0;
            fixedTimeD = 0;
            scaledDelta = 0f;
            unscaledDelta = 0f;
            inFixed = false;
            scale = 1f;
            fixedStep = 0.02f;
            frameCount = 0;
        }
    }
}
