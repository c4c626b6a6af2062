/*
 * Wraps the login endpoints in static helpers that build a request body and pass it to
 * ServerCall.ExecuteCall with internetRequired set, so results come back only through the given
 * callback. The Ixdalor login nests callbacks: the temporary-token response feeds
 * Ixdalor.Auth.authorizeToken, and its status decides whether the second server request is sent or
 * a failed Result is built on the device.
 */
using System;
using System.Collections;
using UnityEngine;
using Facebook;

public class LoginDAL
{
    /// <summary>
    /// Login for an editor account identified by a plain user id, with no Ixdalor step.
    /// </summary>
    public static void LoginEditorUser(string userId, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "Login/LoginEditorUser";

        var callData = new Hashtable();
        callData.Add("userId", userId);

        ServerCall.ExecuteCall(urlMethodCall, callback, callData, null, true);
    }

    /// <summary>
    /// With no body given, ExecuteCall swaps the null table for an empty one, so the request still
    /// posts an empty JSON object.
    /// </summary>
    public static void CreateEditorUser(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "Login/CreateEditorUser";

        ServerCall.ExecuteCall(urlMethodCall, callback, null, null, true);
    }

    /// <summary>
    /// Login in two server round trips. First a temporary token is fetched, then Ixdalor authorizes
    /// it, then the authorized token is posted back. The callback gets the first failure from any
    /// of these steps.
    /// </summary>
    public static void LoginIxdalorUser(ServerCall.CompleteCallback callback, string playerName)
    {

        var urlMethodCall = "Login/GetIxdalorTemporaryToken";

        ServerCall.ExecuteCall(urlMethodCall, (result) => {

            // A failed token request is forwarded unchanged and the Ixdalor step is skipped.
            if (!result.Success)
            {
                if (callback != null)
                    callback(result);
                return;
            }

            var token = result.GetData<OAuthTokenDTO>();

            // With a live Facebook session, its id and access token are serialized to JSON and
            // encrypted with the game's Facebook key. The result is attached to the token, so the
            // later LoginIxdalorUser request carries it.
            if (FB.IsLoggedIn)
            {
                FacebookDataDTO facebookData = new FacebookDataDTO();
                facebookData.facebookId = FB.UserId;
                facebookData.facebookAccessToken = FB.AccessToken;

                string facebookDataJSON = JsonUtil.ToJson(facebookData);

                token.facebookData = StringCipher.Encrypt(facebookDataJSON, GameConstants.FacebookLoginKey);
            }

            // An exception thrown while starting authorization becomes a failed Result holding the
            // exception text, so the caller still hears back.
            try
            {

                Ixdalor.Auth.authorizeToken(token.token, (status, error, verifier) => {

                    // The verifier is stored before the status check, so it is set on the token
                    // whatever status arrives.
                    token.verifier = verifier;

                    switch (status)
                    {
                        case Ixdalor.SimpleAPIStatus.SimpleAPIStatusSuccess:

                            // Reuses the captured urlMethodCall variable. The posted token now
                            // holds the verifier and any encrypted Facebook data.
                            urlMethodCall = "Login/LoginIxdalorUser";

                            var callData = new Hashtable();
                            callData.Add("token", token);
                            // Local UTC offset in hours, e.g. 5.5 for a zone at UTC+5:30.
                            var offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                            double timeZoneOffset = offset.TotalHours;
                            callData.Add("timeZoneOffset", timeZoneOffset);
                            callData.Add("playerName", playerName);

                            // Stays an empty string on any platform other than Android and iPhone,
                            // including the editor.
                            var platform = string.Empty;
                            if (Application.platform == RuntimePlatform.Android)
                                platform = "android";
                            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                                platform = "ios";
                            callData.Add("platform", platform);

                            // The caller's callback receives the server's login Result directly.
                            ServerCall.ExecuteCall(urlMethodCall, callback, callData, null, true);

                            break;
                        // The failed Result is built locally from the Ixdalor error description
                        // and is never sent to the server.
                        case Ixdalor.SimpleAPIStatus.SimpleAPIStatusError:
                            if (callback != null)
                            {
                                var errorResult = new ErrorResult
                                {
                                    Message = error.description
                                };

                                var failedResult = new Result
                                {
                                    ErrorInfo = errorResult
                                };

                                callback(failedResult);
                            }
                            break;
                    }

                });
            }
            catch (Exception e)
            {
                if (callback != null)
                {
                    var errorResult = new ErrorResult
                    {
                        Message = e.ToString()
                    };

                    var failedResult = new Result
                    {
                        ErrorInfo = errorResult
                    };

                    callback(failedResult);
                }
            }

        }, null, null, true);

    }
}
