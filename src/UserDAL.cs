/*
 * Wraps the user endpoints. Most methods build a Hashtable body and call
 * ServerCall.ExecuteAuthedCall with the stored login token, while GetUserData uses ExecuteCall
 * with no token. Two flows chain asynchronous steps. GetUserFriends may first log into Facebook
 * and then call itself again. UpgradeUser runs Facebook login, a /me profile query, an Ixdalor
 * upgrade and finally the server upgrade, each step handing over by callback. Several tutorial and
 * prize calls keep their request object across scene loads, so the response is still delivered
 * after a scene change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

using Facebook;
using Facebook.MiniJSON;

/// <summary>
/// User endpoints. The two static callback fields hold the pending caller across the asynchronous
/// Facebook and Ixdalor steps. A second flow started before the first finishes overwrites the
/// earlier callback.
/// </summary>
public class UserDAL
{
    /// <summary>
    /// Set by UpgradeUser and cleared by whichever step ends the chain. Calling it with null
    /// signals a failed or cancelled upgrade, so the receiver must accept a null Result.
    /// </summary>
    private static ServerCall.CompleteCallback upgradeCallback = null;
    /// <summary>
    /// Holds GetUserFriends' callback only while a Facebook login started by it is pending.
    /// </summary>
    private static ServerCall.CompleteCallback onGetFriendsCallback = null;

    /// <summary>
    /// Uses the bare User path and sends no login token. internetRequired is passed through.
    /// </summary>
    public static void GetUserData(string id, ServerCall.CompleteCallback callback, bool internetRequired = true)
    {
        var urlMethodCall = "User";

        var callData = new Hashtable();
        callData.Add("userId", id);

        ServerCall.ExecuteCall(urlMethodCall, callback, callData, null, internetRequired);
    }

    public static void StoreCompletedTutorialDance(int danceID, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/StoreCompletedTutorialDance";

        var callData = new Hashtable();
        callData.Add("danceID", danceID);

        ServerCall serverCall = ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
        // Keeping the request object across scene loads lets the request finish and call back even
        // if the current scene is unloaded meanwhile.
        UnityEngine.Object.DontDestroyOnLoad( serverCall.gameObject );
    }

    public static void CollectTutorialRobotParts(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/CollectTutorialRobotParts";

        // The empty table still yields a body holding the login token, since ExecuteAuthedCall
        // adds it.
        var callData = new Hashtable();

        ServerCall serverCall = ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
        UnityEngine.Object.DontDestroyOnLoad( serverCall.gameObject );
    }
    public static void AwardTutorialItems(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/AwardTutorialItems";
        
        var callData = new Hashtable();
        
        ServerCall serverCall = ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
        UnityEngine.Object.DontDestroyOnLoad( serverCall.gameObject );
    }

    public static void SetRobotStartConfiguration(List<string> partsDataKeyList, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/SetRobotStartConfiguration";
        
        var callData = new Hashtable();
        callData.Add("partsDataKeyList", partsDataKeyList);
        
        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void Editor_SetUsername(string newUsername, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/EditorSetUsername";

        var callData = new Hashtable();
        callData.Add("newUserName", newUsername);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void ResetRobotPartsAndConfigs(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/ResetRobotPartsAndConfigs";

        var callData = new Hashtable();

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void UpgradeTestUser(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/UpgradeTestUser";

        var callData = new Hashtable();

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void UseJumperCable(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/UseJumperCable";

        var callData = new Hashtable();

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void UpdateRobotConfigurations(List<UserRobotConfigurationDTO> userRobotConfiguration, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/UpdateRobotConfigurations";

        var callData = new Hashtable();
        callData.Add("userRobotConfiguration", userRobotConfiguration);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void RepairRobotPartWithGears(string robotPartId, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/RepairRobotPartWithGears";

        var callData = new Hashtable();
        callData.Add("robotPartId", robotPartId);
        // This platform value comes from Utilities.GetPlatfromName and travels in the body,
        // separate from the platform tag ServerCall puts in the URL.
        callData.Add("platform", Utilities.GetPlatfromName);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void RepairRobotPartWithDuplicateAndNutsAndBolts(string robotPartGUID, string duplicatePartGUID, int amountNutsAndBolts, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/RepairRobotPartWithDuplicateAndNutsAndBolts";

        var callData = new Hashtable();
        callData.Add("robotPartGUID", robotPartGUID);
        callData.Add("duplicatePartGUID", duplicatePartGUID);
        callData.Add("amountNutsAndBolts", amountNutsAndBolts);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void RepairRobotPartWithScrapAndNutsAndBolts(string robotPartGUID, string[] scrapGUID, int amountNutsAndBolts, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/RepairRobotPartWithScrapAndNutsAndBolts";
        
        var callData = new Hashtable();
        callData.Add("robotPartGUID", robotPartGUID);
        // The scrap GUID array is serialized as one JSON value under scrapGUID.
        callData.Add("scrapGUID", scrapGUID);
        callData.Add("amountNutsAndBolts", amountNutsAndBolts);
        
        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    public static void SellRobotPartsForNutsAndBolts(string[] guidIDs, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/SellRobotPartsForNutsAndBolts";
        
        var callData = new Hashtable();
        callData.Add("guidIDs", guidIDs);
        
        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    /// <summary>
    /// Three cases. With a live Facebook session, the access token goes in the body. For a facebook
    /// account without a session, a login starts and the request waits for OnLoginGetFriends. For
    /// any other account, the request is sent with only the login token in the body.
    /// </summary>
    public static void GetUserFriends(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/GetFriends";

        var callData = new Hashtable();

        if (FB.IsLoggedIn)
        {
            callData.Add("fbAccessToken", FB.AccessToken);
        }
        else if (GameParameters.Instance.User.accountType == "facebook")
        {
            // The callback waits here until OnLoginGetFriends consumes it.
            onGetFriendsCallback = callback;
            FB.Login("basic_info,user_birthday,user_friends", OnLoginGetFriends);
            return;
        }

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

    /// <summary>
    /// Ends the pending friends request. An error shows a popup and returns a failed Result with
    /// the error text. A successful login calls GetUserFriends again, which now takes the
    /// access-token branch. Anything else returns a failed Result with a generic message.
    /// </summary>
    private static void OnLoginGetFriends(FBResult result)
    {
        if (result.Error != null)
        {
            var alert = AlertPopupViewController.CreatePopup();
            alert.Show("Facebook", "Facebook", result.Error, null);
            var errorResult = new Result();
            errorResult.Success = false;
            errorResult.ErrorInfo = new ErrorResult();
            errorResult.ErrorInfo.Message = result.Error.ToString();
            onGetFriendsCallback(errorResult);
            onGetFriendsCallback = null;
        }
        else if (FB.IsLoggedIn)
        {
            // The field is cleared before the retry, so the retried call starts with no pending
            // state.
            var callback = onGetFriendsCallback;
            onGetFriendsCallback = null;
            GetUserFriends(callback);
        }
        else
        {
            var errorResult = new Result();
            errorResult.Success = false;
            errorResult.ErrorInfo = new ErrorResult();
            errorResult.ErrorInfo.Message = "Unknown error";
            if (onGetFriendsCallback != null)
                onGetFriendsCallback(errorResult);
            onGetFriendsCallback = null;
        }
    }

    /// <summary>
    /// Returns false and does nothing for accounts already of type facebook. Otherwise it stores
    /// the callback, starts the chain and returns true; the outcome arrives later through
    /// upgradeCallback.
    /// </summary>
    public static bool UpgradeUser(ServerCall.CompleteCallback callback)
    {
        if (GameParameters.Instance.User.accountType == "facebook")
        {
            return false;
        }

        upgradeCallback = callback;

        // An existing session skips the login and goes straight to the profile query.
        if (FB.IsLoggedIn)
        {
            FB.API("/me", HttpMethod.GET, UpgradeUserWithFB);
        }
        else
        {
            FB.Login("basic_info,user_birthday,user_friends", LoginCallback);
        }

        return true;
    }

    /// <summary>
    /// A login error shows a popup. Both an error and a declined login end the upgrade with a null
    /// result; only a successful login proceeds to the profile query.
    /// </summary>
    private static void LoginCallback(FBResult result)
    {
        if (result.Error != null)
        {
            var alert = AlertPopupViewController.CreatePopup();
            alert.Show("Facebook", "Facebook", result.Error, null);
            upgradeCallback(null);
            upgradeCallback = null;
        }
        else if (FB.IsLoggedIn)
        {
            FB.API("/me", HttpMethod.GET, UpgradeUserWithFB);
        }
        else
        {
            upgradeCallback(null);
            upgradeCallback = null;
        }
    }

    /// <summary>
    /// Expects id, birthday, first_name and last_name in the /me response. A failed request or a
    /// missing key calls back null before Ixdalor is called.
    /// </summary>
    private static void UpgradeUserWithFB(FBResult result)
    {
        var profile = Json.Deserialize(result.Text) as Dictionary<string, object>;
        if (result.Error != null || profile == null || !profile.ContainsKey("id") || !profile.ContainsKey("birthday") || !profile.ContainsKey("first_name") || !profile.ContainsKey("last_name"))
        {
            upgradeCallback(null);
            upgradeCallback = null;
            return;
        }

        // Keys and values go to Ixdalor as two lists taken from the same dictionary. Keys and
        // Values enumerate in matching order, so entry i of one belongs with entry i of the other.
        var upgradeParameters = new Dictionary<string, string>();
        upgradeParameters.Add("UPGRADE_TYPE", "facebook");
        upgradeParameters.Add("FACEBOOK_ID", profile["id"].ToString());
        upgradeParameters.Add("FACEBOOK_TOKEN", FB.AccessToken);
        upgradeParameters.Add("BIRTHDAY", profile["birthday"].ToString());
        upgradeParameters.Add("FIRST_NAME", profile["first_name"].ToString());
        upgradeParameters.Add("LAST_NAME", profile["last_name"].ToString());
        // The photo is the public Graph picture URL built from the profile id.
        upgradeParameters.Add("PHOTO", "https://graph.facebook.com/" + profile["id"].ToString() + "/picture");

        Ixdalor.Auth.executeUserUpgradeWithParams(new List<string>(upgradeParameters.Keys), new List<string>(upgradeParameters.Values), OnIxdalorUpgradeCompleteWithFacebook);
    }

    /// <summary>
    /// The error is only logged; the status alone decides the outcome. On success, the final server
    /// request carries the Facebook id and token. Any other status logs out of Facebook and calls
    /// back null.
    /// </summary>
    private static void OnIxdalorUpgradeCompleteWithFacebook(Ixdalor.CancelableAPIStatus status, Ixdalor.Error error)
    {
        Debug.Log("OnIxdalorUpgradeCompleteWithFacebook status: " + status);

        if (error != null)
        {
            Debug.LogError("OnIxdalorUpgradeCompleteWithFacebook: Error: " + error.localizedDescription +
                           "; " + error.code + "; " + error.domain);
        }

        if (status == Ixdalor.CancelableAPIStatus.CancelableAPIStatusSuccess)
        {
            var urlMethodCall = "User/UpgradeUserAccountWithFacebook";
            
            var callData = new Hashtable();
            callData.Add("facebookId", FB.UserId);
            callData.Add("fbAccessToken", FB.AccessToken);

            ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, upgradeCallback, callData, null, true);

            // Cleared only after ExecuteAuthedCall has received the reference, so the server's
            // Result still reaches the caller.
            upgradeCallback = null;
        }
        else
        {
            FB.Logout();
            upgradeCallback(null);
            upgradeCallback = null;
        }
    }

    public static void GetLoginPrizes(ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "User/GetLoginPrizes";

        ServerCall instance = ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, null, null, true);
        // With no body given, the request posts only the login token. The object survives scene
        // loads like the tutorial calls.
        UnityEngine.Object.DontDestroyOnLoad( instance.gameObject );
    }

    /// <summary>
    /// Sent without a callback, so the result, including a failure, is reported to no one. An
    /// offline error can still raise the retry popup.
    /// </summary>
    public static void ClearNewPartsList()
    {
        var urlMethodCall = "User/ClearNewPartsList";

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, null, null, null, true);
    }

    public static void ClearNewSongsList()
    {
        var urlMethodCall = "User/ClearNewSongsList";

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, null, null, null, true);
    }
}
