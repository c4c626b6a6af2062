// Stand-in for Flurry's Android binding: records each call, with the event's name.
using System.Collections.Generic;

public static class FlurryAndroid
{
    public static List<string> Calls = new List<string>();
    public static void onStartSession(string apiKey, bool enableLocation, bool enableTestAds) => Calls.Add("onStartSession");
    public static void setUserID(string userId) => Calls.Add("setUserID");
    public static void logEvent(string eventName, bool isTimed) => Calls.Add("logEvent " + eventName);
    /// <summary>
    /// Parameters are dropped and nothing reaches Flurry; only the name is recorded.
    /// </summary>
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) => Calls.Add("logEvent " + eventName);
    public static void endTimedEvent(string eventName) => Calls.Add("endTimedEvent");
    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters) => Calls.Add("endTimedEvent");
}
