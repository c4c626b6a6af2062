// Stand-in for Google Play Games' PlayGamesPlatform: records the activation.
using System.Collections.Generic;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static List<string> Calls = new List<string>();
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Activate() { Calls.Add("Activate"); return new PlayGamesPlatform(); }
    }
}
