// Stand-in for Unity's Screen: a 1280x720 phone screen in landscape.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
