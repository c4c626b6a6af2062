// Stand-in for the Kamcord screen-recording SDK: records each call, records nothing else.
using System.Collections.Generic;

public static class Kamcord
{
    public static List<string> Calls = new List<string>();
    public static void WhitelistAll() => Calls.Add("WhitelistAll");
    public static void StartRecording() => Calls.Add("StartRecording");
    public static void StopRecording() => Calls.Add("StopRecording");
    public static void Pause() => Calls.Add("Pause");
    public static void Resume() => Calls.Add("Resume");
    public static void ShowView() => Calls.Add("ShowView");
}
