/*
 * Wraps Unity's Social API to sign in and report achievements, activating the Google Play Games
 * platform before each sign-in. A PlayerPrefs flag decides whether a report may first try to log
 * in. The flag defaults to on, and a failed login started by a report turns it off, so later
 * reports go out without logging in. LoginSocial tells a FlurryController about the start, success
 * or failure, then hands the result to the caller's callback.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using System;

public class AchievementsUtil
{
    /// <summary>
    /// PlayerPrefs key holding 1 or 0; a missing key reads as 1, so login is allowed until
    /// DisableSocialLogin stores 0.
    /// </summary>
    private static string SocialEnabledKey = "SocialEnabled";

    public static bool IsSocialLoginEnabled()
    {
        return PlayerPrefs.GetInt(SocialEnabledKey, 1) == 1;
    }
    
    public static void EnableSocialLogin()
    {
        PlayerPrefs.SetInt(SocialEnabledKey, 1);
    }
    
    public static void DisableSocialLogin()
    {
        PlayerPrefs.SetInt(SocialEnabledKey, 0);
    }
    
    public static void LoginSocial(Action<bool> callback)
    {
        Singleton<FlurryController>.Instance.SocialPlatformStart();

        // Activate runs on every LoginSocial call, before Authenticate, so Play Games is the
        // active Social platform when sign-in starts.
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Only on iOS: asks Game Center to show its own banner when an achievement completes.
            GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
        }

        // This callback runs later, when authentication ends; a null caller callback is allowed
        // and skipped.
        Social.localUser.Authenticate((bool success) =>
        {
            if(success)
            {
                Singleton<FlurryController>.Instance.SocialPlatformEnd();
                Debug.Log("SOCIAL> Login to unity social platform succeeded");
            }
            else
            {
                Singleton<FlurryController>.Instance.SocialPlatformFialed();
                Debug.Log("SOCIAL> Could not login to social");
            }

            if(callback != null)
                callback(success);
        });
    }
    
    public static void AwardAchievement(string achievementID)
    {
        if (Utilities.IsEditorPlatform)
            return;

        // A login is tried only when the flag is on and no user is signed in; otherwise progress
        // goes straight to ReportProgress, where 100 marks the achievement as fully earned.
        if (IsSocialLoginEnabled() == true && Social.localUser.authenticated == false) {
            LoginSocial((bool success) =>
            {
                if(success)
                {
                    Singleton<FlurryController>.Instance.SocialPlatformEnd();
                    Debug.Log("SOCIAL> Login to unity social platform succeeded");

                    Social.ReportProgress(achievementID, 100.0f, (bool reportSuccess) => {
                        if(reportSuccess == false)
                        {
                            Debug.Log(string.Format("Achievement {0} could not be awarded.", achievementID));
                        }
                    });
                }
                else
                {
                    // Turns the flag off, so later awards skip the login attempt and report
                    // directly.
                    DisableSocialLogin();
                }
            });
        }
        else
        {
            Social.ReportProgress(achievementID, 100.0f, (bool reportSuccess) => {
                if(reportSuccess == false)
                {
                    Debug.Log(string.Format("Achievement {0} could not be awarded.", achievementID));
                }
            });
        }
    }

    public static void UpdateAchievement(string achievementID, double percentageFinished)
    {
        if (Utilities.IsEditorPlatform)
            return;

        // On Android only complete values get through: 40 returns here, while 100 goes on.
        if (Application.platform == RuntimePlatform.Android && percentageFinished < 100.0)
            return;

        if (IsSocialLoginEnabled() == true && Social.localUser.authenticated == false) {
            LoginSocial((bool success) =>
            {
                if(success)
                {
                // Android receives the value as a fraction, so 100 becomes 1.0 before reporting.
                if (Application.platform == RuntimePlatform.Android)
                    percentageFinished = percentageFinished / 100.0;
                    Social.ReportProgress(achievementID, percentageFinished, (bool reportSuccess) => {
                        if(reportSuccess == false)
                        {
                            Debug.Log(string.Format("Achievement {0} could not be awarded.", achievementID));
                        }
                    });
                }
                else
                {
                    DisableSocialLogin();
                }
            });
        }
        else
        {
            // Same Android scaling as the login path, applied when no login is needed.
            if (Application.platform == RuntimePlatform.Android)
                percentageFinished = percentageFinished / 100.0;

            Social.ReportProgress(achievementID, percentageFinished, (bool reportSuccess) => {
                if(reportSuccess == false)
                {
                    Debug.Log(string.Format("Achievement {0} could not be awarded.", achievementID));
                }
            });
        }
    }
}
