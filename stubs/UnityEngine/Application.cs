// Stand-in for Unity's Application: an Android device; level loads go through Engine's scene table.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = "";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> OpenedURLs = new List<string>();

        // Like Unity, the load happens at the end of the current frame.
        public static void LoadLevel(string name) => Engine.RequestLoad(name, false);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestLoad(name, false);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => Engine.RequestLoad(name, true);

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Engine.Show("open url: " + url);
        }
        public static void CaptureScreenshot(string filename, int superSize) { }
    }
}
