// Stand-in for Unity's Time: frame clock advanced by Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float levelLoadTime;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
    }
}
