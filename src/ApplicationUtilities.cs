/*
 * Opens URLs and asks whether a URL can be opened. On Android, both calls go to static methods of
 * a Java plugin class through Unity's AndroidJavaClass bridge. Other platforms go to
 * Application.OpenURL.
 */
using UnityEngine;

public class ApplicationUtilities : MonoBehaviour {

    /// <summary>
    /// Goes through the Android Java plugin on Android. Elsewhere Unity opens the URL, and
    /// CanOpenURL answers false, so callers fall back to their web address.
    /// </summary>
    public static bool OpenURL(string url)
    {
			if (Application.platform != RuntimePlatform.Android)
			{
				Application.OpenURL(url);
				// Reported as success whatever Unity then does with the URL.
				return true;
			}
			return OpenURL_Android(url);
    }


    public static bool CanOpenURL(string url)
    {
			return Application.platform == RuntimePlatform.Android && CanOpenURL_Android(url);
    }

    ////////////////
    // Android: //
    ////////////////
	#region Android

	private static bool CanOpenURL_Android(string url)
    {
        // Looks up UnityPlayer's current activity and passes it, with the URL, to the plugin's
        // static method, returning that method's bool unchanged.
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass pluginClass = new AndroidJavaClass("com.solnenix.triangleutilities.ApplicationUtilities");

        return pluginClass.CallStatic<bool>("CanOpenURL", currentActivity, url);
    }

    /// <summary>
    /// Same activity lookup as CanOpenURL_Android, but calls the plugin's OpenURL.
    /// </summary>
    private static bool OpenURL_Android(string url)
    {
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass pluginClass = new AndroidJavaClass("com.solnenix.triangleutilities.ApplicationUtilities");

        return pluginClass.CallStatic<bool>("OpenURL", currentActivity, url);
    }

	#endregion
}
