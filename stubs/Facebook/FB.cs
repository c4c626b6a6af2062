// Stand-in for the Facebook SDK (FB, FBResult, delegates, HttpMethod): Init calls back, nobody is logged in,
// and Login, API and AppRequest answer as for a user who cancels.
using System.Collections.Generic;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error = null) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    public static List<string> Calls = new List<string>();
    const string Cancelled = "User cancelled the request";

    public static bool IsLoggedIn => false;
    public static string AccessToken => "";
    public static string UserId => "";

    /// <summary>
    /// Calls back before returning and never calls onHideUnity; the SDK calls back once
    /// initialization completes.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        Calls.Add("Init");
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null) => Answer("Login", callback);

    public static void Logout() => Calls.Add("Logout");

    /// <summary>
    /// Sends no Graph API request; the query, method and form data are ignored.
    /// </summary>
    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) => Answer("API", callback);

    public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) => Answer("AppRequest", callback);

    static void Answer(string call, FacebookDelegate callback)
    {
        Calls.Add(call);
        if (callback != null) callback(new FBResult("{\"cancelled\":true}", Cancelled));
    }
}

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
}
