// Stand-in for Unity's Social API (and Game Center's banner switch): nobody signs in; reports are recorded.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static List<string> Calls = new List<string>();
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Calls.Add("ReportProgress " + achievementID);
            if (callback != null) callback(false);
        }

        class LocalUser : ILocalUser
        {
            /// <summary>
            /// Never signed in here: Authenticate records the call and reports failure, where Unity
            /// asks the platform's sign-in service.
            /// </summary>
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) { Calls.Add("Authenticate"); callback(false); }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) => Social.Calls.Add("ShowDefaultAchievementCompletionBanner");
    }
}
