/*
 * Sends JSON POST requests to the game server, each on a fresh GameObject with its own ServerCall
 * component, whose coroutine polls a WWW request and destroys that object afterwards. ExecuteCall
 * builds the URL from the server base, the method path, an app version and a platform tag, turns
 * the Hashtable body into a JSON string, and starts ExecuteFormCall. ExecuteAuthedCall adds a
 * login token first. ExecuteFormCall picks the outcome: offline-type errors may show a retry popup
 * whose close handler restarts the request, other transport errors and some server error codes
 * open the login scene, and only the remaining results reach the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class ServerCall : MonoBehaviour
{
    public delegate void CompleteCallback(Result result);

    public delegate void ProgressCallback(float progress);

    /// <summary>
    /// Uses &amp; when the URL already has a ? and ? otherwise. E.g. base/User becomes
    /// base/User?app_version=1.0.7, then base/User?app_version=1.0.7&amp;platform=ios.
    /// </summary>
    private static string AddURLParameter(string url, string parameter)
    {
        if (url.Contains("?"))
        {
            return url + "&" + parameter;
        }

        return url + "?" + parameter;
    }

    /// <summary>
    /// Maps the runtime platform to the tag sent in the URL. Any platform not listed, such as a
    /// standalone player, keeps the default string.
    /// </summary>
    private static string GetPlatformString()
    {
        var returnValue = "unkown";
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                returnValue = "android";
                break;
            case RuntimePlatform.IPhonePlayer:
                returnValue = "ios";
                break;
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
                returnValue = "editor";
                break;
        }

        return returnValue;
    }

    public static ServerCall ExecuteCall(string urlMethodCall, CompleteCallback callBack, Hashtable callData,
                                        ProgressCallback progressCall, bool internetRequired)
    {
        // A null table becomes empty, so the body is always a JSON object: "{  }" when there are
        // no entries.
        if (callData == null)
            callData = new Hashtable();

        // Each call gets its own GameObject named after the method path. Callers may keep it
        // across scene loads with DontDestroyOnLoad, and ExecuteFormCall destroys it when done.
        var newObject = new GameObject("Network call: " + urlMethodCall);

        var serverCall = newObject.AddComponent<ServerCall>();

        var url = CreateURL(urlMethodCall);

        var versionString = "app_version=1.0.7";
        url = AddURLParameter(url, versionString);

        var platformString = GetPlatformString();
        url = AddURLParameter(url, "platform=" + platformString);

        // Never null here, because callData was replaced with an empty table. These calls
        // therefore always take the encoded-body branch in ExecuteFormCall.
        var postData = ConvertHashtableToJSON(callData);

        // Running the coroutine on the new component ties the request's lifetime to that
        // GameObject.
        serverCall.StartCoroutine(ExecuteFormCall(url, postData, newObject, callBack, progressCall, internetRequired));

        return serverCall;
    }

    /// <summary>
    /// Adds loginToken to the body unless the caller already set one. An existing entry is kept.
    /// Every call runs on its own object, so calls already run in parallel whatever
    /// actionInParallel says.
    /// </summary>
    public static ServerCall ExecuteAuthedCall(string loginToken, string urlMethodCall, CompleteCallback callBack, Hashtable callData,
                                              ProgressCallback progressCall = null, bool internetRequired = true, bool actionInParallel = false)
    {
        if (callData == null)
            callData = new Hashtable();

        if (!callData.ContainsKey("loginToken"))
        {
            callData.Add("loginToken", loginToken);
        }

        return ExecuteCall(urlMethodCall, callBack, callData, progressCall, internetRequired);
    }
    
    /// <summary>
    /// Fetches from the asset server, not the game server, with a URL ending in the platform and a
    /// fixed version folder and no query parameters. The null body makes ExecuteFormCall send the
    /// request without post data.
    /// </summary>
    public static ServerCall ExecuteAssetBundlesInfoServerCall(string platform, CompleteCallback callBack)
    {
        var newObject = new GameObject("Network call: AssetBundlesInfo");
        
        var serverCall = newObject.AddComponent<ServerCall>();
        
        var url = GameConstants.AssetServerURL;
        url = url + "AssetBundles/" + platform + "/1.0.7/";
        
        serverCall.StartCoroutine(ExecuteFormCall(url, null, newObject, callBack, null, true));

        return serverCall;
    }

    #region conversionThings

    /// <summary>
    /// Hand-builds a JSON object. Keys are cast to string and written unquoted as they stand, and
    /// values go through JsonUtil.ToJson, joined by ", ". E.g. one entry userId gives "{ userId : "
    /// + JSON of the value + " }". Entry order follows Hashtable enumeration, not insertion. An
    /// empty table gives "{  }" and a null table gives an empty string.
    /// </summary>
    private static string ConvertHashtableToJSON(Hashtable hashtable)
    {
        var returnValue = string.Empty;
        if (hashtable != null)
        {
            foreach (DictionaryEntry entry in hashtable)
            {
                var value = JsonUtil.ToJson(entry.Value);

                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue += ", ";
                }

                returnValue = returnValue + (string) entry.Key + " : " + value;
            }

            returnValue = "{ " + returnValue + " }";
        }

        return returnValue;
    }

    #endregion

    #region remoteCalls

    private static IEnumerator ExecuteFormCall(string url, string postData, GameObject callObject, CompleteCallback callBack,
                                              ProgressCallback progressCall, bool internetRequired)
    {
        WWW www = null;

        // A null body is still sent with the JSON content-type header, just with no post data.
        if (postData == null)
        {
            var postHeaders = new Dictionary<string, string>();
            postHeaders.Add("Content-Type", "application/json; charset=utf-8");
            www = new WWW(url, null, postHeaders);
        }
        else
        {
            var encoding = new UTF8Encoding();
            var encodedPostData = encoding.GetBytes(postData);

            var postHeaders = new Dictionary<string, string>();
            postHeaders.Add("Content-Type", "application/json; charset=utf-8");
            www = new WWW(url, encodedPostData, postHeaders);
        }
        
        // Polls once per frame and reports WWW progress. It then reports 1.0 after the loop, so a
        // progress listener always sees completion.
        while (!www.isDone)
        {
            if (progressCall != null)
            {
                progressCall(www.progress);
            }
            yield return null;
        }

        if (progressCall != null)
        {
            progressCall(1.0f);
        }

        // Stays null on every transport error and on the error codes redirected to login, which
        // suppresses the caller's callback in those cases.
        Result callbackResult = null;

        if (!string.IsNullOrEmpty(www.error))
        {
            // These messages cover offline and host-lookup failures across platforms. Only they
            // lead to the retry popup, and only when internetRequired is set. With it false the
            // failure is silent: no popup and no callback.
            if (www.error == "The Internet connection appears to be offline." || www.error.Contains("hostname could not be found") || www.error.Contains("not resolve host") || www.error.Contains("java.net.UnknownHostException"))
            {
                if (internetRequired)
                {
                    // Stores everything needed to restart the request on the popup, keyed by name
                    // for OnRetryAlertClosed to read back.
                    var alertData = new Dictionary<string, object>();
                    if (url != null)
                        alertData.Add("url", url);
                    if (postData != null)
                        alertData.Add("postData", postData);
                    if (callObject != null)
                        alertData.Add("callObject", callObject);
                    if (callBack != null)
                        alertData.Add("completeCallback", callBack);
                    if (progressCall != null)
                        alertData.Add("progressCallback", progressCall);

                    var alert = AlertPopupViewController.CreatePopup();
                    alert.customData = alertData;
                    alert.Show("NO CONNECTION", "ERROR", "Your connection appears to be down. Press OK to try again.", OnRetryAlertClosed);
                }
            }
            else
            {
                // Any other transport error sends the player to the login scene with the raw error
                // text.
                LoginScene.OpenLoginAndShowMessage(LoginScene.LoginErrorType.UnknownError, www.error);
			}
        }
        else
        {
            // A response that arrived is parsed into a Result. Failures with one of the codes
            // below open the login scene instead of reaching the caller. Any other failure is
            // passed to the callback.
            callbackResult = Result.ConvertResult(www.text);
			
            if ( !callbackResult.Success )
			{
				switch ( callbackResult.ErrorInfo.Message )
				{
				case "login_expired":
				case "invalid_login_token":
					LoginScene.OpenLoginAndShowMessage( LoginScene.LoginErrorType.AuthenticationExpired, string.Empty );
					callbackResult = null;
					break;
				case "maintenance":
					LoginScene.OpenLoginAndShowMessage( LoginScene.LoginErrorType.Maintenance, string.Empty );
					callbackResult = null;
					break;
				case "mandatory_update":
					LoginScene.OpenLoginAndShowMessage( LoginScene.LoginErrorType.MandatoryUpdate, string.Empty );
					callbackResult = null;
					break;
				}
			}
        }

        // The callback runs before the request is disposed and its object destroyed.
        if (callBack != null && callbackResult != null)
        {
            callBack(callbackResult);
        }

        www.Dispose();
        // Destroying the host object ends this coroutine's component. The ServerCall returned to
        // the caller belongs to this object.
        Destroy(callObject);
    }

    /// <summary>
    /// Restarts the stored request with internetRequired forced on, so it keeps offering retries
    /// until it succeeds. A missing postData entry stays null, so a bodiless request is sent again
    /// without a body.
    /// </summary>
    private static void OnRetryAlertClosed(AlertPopupViewController alert)
    {
        alert.Hide();
        // Missing keys keep their defaults. A missing url leaves an empty string, which is then
        // used as the request URL.
        var customData = (alert.customData as Dictionary<string, object>);
        var url = string.Empty;
        if (customData.ContainsKey("url"))
            url = customData["url"] as string;
        string postData = null;
        if (customData.ContainsKey("postData"))
            postData = customData["postData"] as string;
        GameObject callObject = null;
        if (customData.ContainsKey("callObject"))
            callObject = customData["callObject"] as GameObject;
        CompleteCallback callBack = null;
        if (customData.ContainsKey("completeCallback"))
            callBack = customData["completeCallback"] as CompleteCallback;
        ProgressCallback progressCall = null;
        if (customData.ContainsKey("progressCallback"))
            progressCall = customData["progressCallback"] as ProgressCallback;

        // The stored call object was destroyed when the first coroutine finished. By the time the
        // popup closes, Unity's null comparison normally treats it as null, so a new object is
        // created.
        ServerCall serverCall = null;
        if (callObject != null)
        {
            serverCall = callObject.GetComponent<ServerCall>();
        }
        else
        {
            callObject = new GameObject("Network call: " + url);

            serverCall = callObject.AddComponent<ServerCall>();
        }

        // internetRequired is forced on, so another offline failure shows the popup again.
        serverCall.StartCoroutine(ExecuteFormCall(url, postData, callObject, callBack, progressCall, true));
    }

    /// <summary>
    /// E.g. server base S and User/GetFriends give S/User/GetFriends. ExecuteCall appends
    /// app_version and platform afterwards.
    /// </summary>
    private static string CreateURL(string urlMethodCall)
    {
        return string.Format("{0}/{1}", GameConstants.ServerURL, urlMethodCall);
    }

    #endregion
}
