// Shared setup: the player's scenes and a fresh engine with its own data folder for each test.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestEngine
{
    public static void Start(string dataFolder = null)
    {
        Program.SetUpScenes();
        Engine.ScreenOn = false;
        Engine.Log = null;
        Engine.Reset(dataFolder ?? NewDataFolder());
        // A new start of the app: no message left for the login scene by an earlier test's failed call.
        typeof(LoginScene).GetField("pendingErrorType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .SetValue(null, LoginScene.LoginErrorType.None);
    }

    public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
}
