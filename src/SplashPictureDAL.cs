/*
 * Requests the current splash picture URI list for a screen width. internetRequired is passed
 * through, so a caller passing false gets neither a retry popup nor a callback when offline.
 */
using System.Collections;
using UnityEngine;

public class SplashPictureDAL
{
    public static void GetCurrentSplashPictureURIList(int resolutionWidth, ServerCall.CompleteCallback callback, bool internetRequired = true)
    {
        var urlMethodCall = "SplashScreenPicture/GetCurrentSplashPictureURIList";

        var callData = new Hashtable();
        callData.Add("resolutionWidth", resolutionWidth);

        ServerCall.ExecuteCall(urlMethodCall, callback, callData, null, internetRequired);
    }
}
