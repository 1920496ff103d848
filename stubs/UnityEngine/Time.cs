// Stand-in for UnityEngine's Time (Unity's engine is not available here); the Engine loop drives it.
namespace UnityEngine
{
    public static class Time
    {
        internal const float frameLength = 0.02f;
        internal static double scaledTime, fixedTime;
        internal static bool inFixedStep;
        static float scale = 1f;

        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameLength * scale;
        public static float time => (float)(inFixedStep ? fixedTime : scaledTime);

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }
    }
}
