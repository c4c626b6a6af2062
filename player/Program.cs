// The start: turns the screen on, loads the boot scene and runs frames at about 60 a second, reading
// commands from standard input: wait SECONDS, tap NAME, touch X Y, quit (end of input quits too).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    // The scene table (DESIGN.md): scene name -> root behaviour, taken from the game when it is in the build.
    static readonly (string scene, string type)[] SceneTable =
    {
        ("Boot", "IxdalorInitializer"), ("LoginScene", "LoginScene"), ("SplashScreen", "SplashScreenViewController"),
        ("MainMenuLoadingScene", "MainMenuLoadingScene"), ("MainMenu", "MainMenuViewController"),
        ("DanceSceneLoadingScene", "DanceLoadingScene"), ("DanceScene", "DanceScene"),
        ("BattleSceneLoadingScene", "BattleSceneLoadingScene"), ("BattleScene", "BattleScene"),
        ("RobotPartsTutorial", "AssemblyTutorialViewController"),
    };
    // The views a scene shows beside its panels from the start: the robot and the store's filter bar in the menu, the end
    // panel and the skip-tutorial screen in the dance scene, the welcome popup in the robot parts tutorial.
    static readonly (string scene, string type)[] ShownFromStart =
    {
        ("MainMenu", "SwitchRobotViewController"), ("MainMenu", "StoreFiltersViewController"),
        ("DanceScene", "EndResultViewController"), ("DanceScene", "SkipTutorialViewController"),
        ("RobotPartsTutorial", "RobotAssemblyWelcomePopupViewController"),
    };

    // The scenes as the game has them, for the player and the tests: the table, the tap target and the views shown from the start.
    public static void SetUpScenes()
    {
        var game = typeof(GameConstants).Assembly;
        Engine.Scenes.Clear();
        foreach (var (scene, type) in SceneTable)
            if (game.GetType(type) is Type root) Engine.Scenes[scene] = root;
        Engine.ElementType = game.GetType("FENRIREX.InteractableElement");
        Engine.ShownFromStart.Clear();
        foreach (var (scene, type) in ShownFromStart)
            if (game.GetType(type) is Type view) Engine.ShownFromStart.Add((scene, view));
    }

    static void Main()
    {
        SetUpScenes();
        Engine.Log = line => Console.Error.WriteLine(line);
        Engine.ScreenOn = true;
        Engine.Reset(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "RobotDanceGame"));

        // The game's URLs stay as written; the proxy setting points them at the server stand-in on this machine:
        // the one running on its own that GAME_SERVER names (the players of other devices are the friends), or one of its own.
        string address = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (string.IsNullOrEmpty(address))
        {
            var server = GameServer.Server.Start();
            address = "http://127.0.0.1:" + server.Port;
            // A friend who has the app is another user of the server stand-in.
            lock (server.State) server.State.CreateUser("Robo Friend", "friend-device");
        }
        System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy(address);

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Engine.LoadFirstScene("Boot");
        foreach (var command in commands.GetConsumingEnumerable())
        {
            var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "wait":
                    Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    if (!Engine.Tap(words[1])) Console.WriteLine("no element " + words[1]);
                    Run(0.1f);
                    break;
                case "touch":
                    var at = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    Engine.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
                    Run(1f / 60);
                    Engine.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
                    Run(0.1f);
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine("commands: wait SECONDS, tap NAME, touch X Y, quit");
                    break;
            }
        }
    }

    // Frames at about 60 a second of real time, so network answers arrive in between.
    static void Run(float seconds)
    {
        var clock = Stopwatch.StartNew();
        for (int frame = 1; frame <= Math.Round(seconds * 60); frame++)
        {
            Engine.Frame();
            var ahead = frame * 1000.0 / 60 - clock.Elapsed.TotalMilliseconds;
            if (ahead > 0) Thread.Sleep((int)ahead);
        }
    }
}
