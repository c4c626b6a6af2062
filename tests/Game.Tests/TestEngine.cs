// Shared setup: the player's scene table and a fresh engine with its own data folder for each test.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestEngine
{
    static readonly (string scene, string type)[] SceneTable =
    {
        ("Boot", "IxdalorInitializer"), ("LoginScene", "LoginScene"), ("SplashScreen", "SplashScreenViewController"),
        ("MainMenuLoadingScene", "MainMenuLoadingScene"), ("MainMenu", "MainMenuViewController"),
        ("DanceSceneLoadingScene", "DanceLoadingScene"), ("DanceScene", "DanceScene"),
        ("BattleSceneLoadingScene", "BattleSceneLoadingScene"), ("BattleScene", "BattleScene"),
    };
    static readonly string[] ShownFromStart = { "SwitchRobotViewController", "StoreFiltersViewController" };

    public static void Start()
    {
        var game = typeof(GameConstants).Assembly;
        Engine.Scenes.Clear();
        foreach (var (scene, type) in SceneTable)
            if (game.GetType(type) is Type root) Engine.Scenes[scene] = root;
        Engine.ElementType = game.GetType("FENRIREX.InteractableElement");
        Engine.ShownFromStart.Clear();
        Engine.ShownFromStart.UnionWith(ShownFromStart);
        Engine.ScreenOn = false;
        Engine.Log = null;
        Engine.Reset(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        // A new start of the app: no message left for the login scene by an earlier test's failed call.
        typeof(LoginScene).GetField("pendingErrorType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .SetValue(null, LoginScene.LoginErrorType.None);
    }
}
