/*
 * Fetches news info with no body, passing internetRequired false so an offline failure shows no
 * retry popup and calls nothing back.
 */
using UnityEngine;

public class NewsDAL
{
    public static void GetNewsInfo(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "News/GetNewsInfo";

        ServerCall.ExecuteCall(urlMethodCall, callback, null, null, false);
    }
}
