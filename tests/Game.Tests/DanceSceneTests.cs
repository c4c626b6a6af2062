// A dance in the dance scene, tapped through the device stand-in, scored, recorded,
// submitted, shown on the results and replayed to share; a tutorial dance, finished or skipped; a part
// that evolves in a dance, and one that breaks and is repaired from the evolution screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class DanceSceneTests : IDisposable
{
    readonly GameServer.Server server = GameServer.Server.Start();
    readonly DanceContent content;
    DanceInfoDTO danceInfo;

    public DanceSceneTests()
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        content = new DanceContent(server.State);
        TestEngine.Start();
    }

    public void Dispose()
    {
        content.Dispose();
        server.Dispose();
    }

    // Signed in, with the dance the scene will play downloaded, as the dance loading screen makes
    // a song's one-time download.
    User SignInWithDance(string assetIdentifier)
    {
        Engine.LoadFirstScene("LoginScene");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu"));
        danceInfo = content.Info = GameParameters.Instance.GameInfo.Dances.Find(d => d.AssetIdentifier == assetIdentifier);

        string downloadError = "pending";
        Singleton<AssetBundles>.Instance.DownloadAssetBundle(GameParameters.Instance.AssetBundlesList.Find(b => b.Name == danceInfo.AssetBundle), (info, error) => downloadError = error);
        Assert.True(Engine.RunUntil(() => downloadError != "pending"));
        Assert.Null(downloadError);
        GameParameters.Instance.User.SelectedDance = danceInfo;
        GameParameters.Instance.User.SelectedDifficulty = Dance.Difficulty.Easy;
        return GameParameters.Instance.User;
    }

    // The dance scene, its stage, and its copy of the dance.
    DanceScene LoadDanceScene(out Camera camera)
    {
        Application.LoadLevel("DanceScene");
        Engine.Frame();
        DanceScene scene = Object.FindObjectOfType<DanceScene>();
        camera = DanceContent.BuildStage(scene.inputRecognizer);

        // The bundle's prefab goes once the scene has its copy of the dance.
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Dance>().Length == 2));
        Object.DestroyImmediate(content.Prefab);
        return scene;
    }

    // The song selection's start: the battery taken and the result token handed out.
    void StartDance(User user)
    {
        Result started = null;
        typeof(GameConstants).Assembly.GetType("DanceDAL").GetMethod("StartDance")
            .Invoke(null, new object[] { danceInfo.ID, Dance.Difficulty.Easy, (ServerCall.CompleteCallback)(r => started = r) });
        Assert.True(Engine.RunUntil(() => started != null));
        user.danceResultToken = started.GetData<DanceStartResultDTO>().danceResultToken;
    }

    // The device's player, made before the login finds it so that a test can set up its parts.
    GameServer.UserRecord DevicePlayer() => server.State.CreateUser("Ada", "ixdalor:verifier-" + Ixdalor.People.DeviceUserId);

    // The club song danced to its end with no tap, then on from its results to the parts' evolution.
    RobotPartEvolutionViewController DancedToTheEvolution()
    {
        StartDance(SignInWithDance("ClubNight"));
        DanceScene scene = LoadDanceScene(out _);
        Assert.True(Engine.RunUntil(() => scene.gameResultsViewController.gameObject.activeSelf, 10));
        Assert.True(Engine.Tap("btn_tap_to_continue"));
        return scene.robotPartEvolutionViewController;
    }

    [Fact]
    public void ATappedDanceIsScoredRecordedSubmittedAndShownOnTheResults()
    {
        User user = SignInWithDance("ClubNight");
        StartDance(user);

        DanceScene scene = LoadDanceScene(out Camera camera);
        Dance dance = Dance.ActiveDance;
        Button[] buttons = dance.GetComponentsInChildren<Button>(true);

        var hitStates = new List<Button.HitState>();
        NotificationDelegate onHit = n => hitStates.Add((Button.HitState)(int)n.Data["hitState"]);
        NotificationCenter.AddObserver(ButtonInput.NotificationButtonHit, onHit);
        NotificationCenter.AddObserver(ButtonInput.NotificationButtonMissed, onHit);

        // On the beat, 0.15 s late, 0.3 s late; the last button is never tapped.
        float[] lateBy = { 0f, 0.15f, 0.3f };
        for (int i = 0; i < lateBy.Length; i++)
            DanceContent.Tap(camera, dance, buttons[i], lateBy[i], i);

        GameResultsViewController results = scene.gameResultsViewController;
        Assert.True(Engine.RunUntil(() => results.gameObject.activeSelf));
        NotificationCenter.RemoveObserver(ButtonInput.NotificationButtonHit, onHit);
        NotificationCenter.RemoveObserver(ButtonInput.NotificationButtonMissed, onHit);

        Assert.Equal(new[] { Button.HitState.Perfect, Button.HitState.Good, Button.HitState.Late, Button.HitState.Miss }, hitStates);
        DanceScores scores = scene.DanceScores;
        Assert.Equal("1", results.FindChildWithName<UILabel>("lbl_miss_amount").text);
        Assert.Equal(scores.TotalScore.ToString(), results.FindChildWithName<UILabel>("lbl_total_score").text);
        // Perfect, good and late, plus the combo the perfect completes, pass all three thresholds.
        Assert.True(results.FindChildWithName<UISprite>("img_star_3").gameObject.activeSelf);
        GameServer.DanceHighScores onServer = server.State.Users[user.ID].DanceScoresList.Find(s => s.SongID == danceInfo.ID);
        Assert.Equal(scores.TotalScore, onServer.EasyHighScore);
        Assert.Equal(3, onServer.EasyStars);
        // The robot danced each hit and shook at the miss, and the recorder kept that for the replay.
        ReplayDTO replay = scene.robotPartEvolutionViewController.danceReplayRecorder.GetReplayDTO;
        Assert.Equal(new[] { "dance_torso", "dance_torso", "dance_torso", "ERROR" }, replay.MovePlayList.Select(m => m.Name));

        // On past the parts' evolution to the end panel, which replays the dance to share it.
        Assert.True(Engine.Tap("btn_tap_to_continue"));
        Engine.Run(1f);
        Assert.True(Engine.Tap("btn_continue"));
        Engine.Run(1f);
        Assert.True(dance.audio.isPlaying);
        Kamcord.Calls.Clear();
        Assert.True(Engine.Tap("btn_share"));
        Assert.Equal(new[] { "ShowView" }, Kamcord.Calls);

        // With more parts than the garage holds, the next song offers box space; cancelled, the end panel is back.
        user.BoxSpaceSize = user.RobotParts.Count - 1;
        Assert.True(Engine.Tap("btn_next_song"));
        Assert.True(Engine.Tap("btn_cancel"));
        Assert.True(GameObject.Find("btn_next_song") != null);
    }

    // Without the token a dance's start hands out, the server refuses the result: the player is told and
    // goes back to the menu.
    [Fact]
    public void ARefusedResultIsToldAndTheMenuLoads()
    {
        SignInWithDance("ClubNight");
        LoadDanceScene(out _);
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_popup_ok") != null, 10));
        Assert.True(Engine.Tap("btn_popup_ok"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenuLoadingScene"));
    }

    // A player past the first song's tutorial, with no dance selected, dances the first song, scored for it.
    [Fact]
    public void WithNoDanceSelectedTheFirstSongIsDancedAndScored()
    {
        server.State.AddBundle("Dance_RobotDanceParty", new byte[] { 1 });
        // First Steps, the first song's tutorial, is done.
        DevicePlayer().CompletedTutorialDances.Add(101);
        User user = SignInWithDance("RobotDanceParty");
        StartDance(user);
        user.SelectedDance = null;

        DanceScene scene = LoadDanceScene(out _);
        Assert.True(Engine.RunUntil(() => scene.gameResultsViewController.gameObject.activeSelf, 10));
    }

    [Fact]
    public void AFinishedTutorialDanceIsStoredAndTheNextTutorialLoads()
    {
        // The first song starts its tutorial dance, not yet completed, in its place.
        User user = SignInWithDance("FirstSteps");
        user.SelectedDance = GameParameters.Instance.GameInfo.Dances.Find(d => d.StartsTutorial == danceInfo.ID);
        LoadDanceScene(out _);

        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "DanceSceneLoadingScene"));
        Assert.Contains(danceInfo.ID, server.State.Users[user.ID].CompletedTutorialDances);
        Assert.Equal(danceInfo.ContinuesDance, user.SelectedDance.ID);
    }

    // The tutorial's end: the first run (the login set its flag) ends with the dance that follows the tutorial dances; on
    // from the parts' evolution to the splash, which takes the tutorial's messages for its download and clears the flag.
    [Fact]
    public void TheFirstRunsLastDanceGoesOnToTheSplashWithTheTutorialMessages()
    {
        RobotPartEvolutionViewController evolution = DancedToTheEvolution();
        User user = GameParameters.Instance.User;
        user.IsFirstTimeTutorial = true;
        Assert.True(Engine.RunUntil(() => evolution.gameObject.activeSelf));
        Engine.Run(0.5f);

        Assert.True(Engine.Tap("btn_continue"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "SplashScreen"));
        Engine.Frame();
        SplashScreenViewController splash = Object.FindObjectOfType<SplashScreenViewController>();
        Assert.Same(GameConstants.AssetBundleDownloadTutorialMessages, typeof(SplashScreenViewController)
            .GetField("loadingBarMessages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(splash));
        Assert.False(user.IsFirstTimeTutorial);
    }

    [Fact]
    public void APartThatReachesTheTopLevelTurnsIntoItsMK2AndTheEvolutionScreenShowsItWithTheTip()
    {
        GameServer.UserRecord player = DevicePlayer();
        GameServer.RobotPart arm = player.Part(player.RobotConfigurations[0].ArmLeftGUID);
        // The easy dance's 30 XP takes the left arm to the level rate's top, 1000.
        arm.XP = 970;
        RobotPartEvolutionViewController evolution = DancedToTheEvolution();
        // Achievements reported without the social sign-in, which the stand-in refuses.
        AchievementsUtil.DisableSocialLogin();
        Social.Calls.Clear();

        MenuPlayer.WaitForAlert("PART UPGRADED");
        Assert.StartsWith("Your left arm has earned enough XP to transform into a MK2 part.", MenuPlayer.Label("lbl_alert_popup_message"));
        lock (server.State) Assert.Equal("MAID_ARM_LEFT_MK2", (string)server.State.Catalogue.PartById(arm.RobotPartInfoID)["DataKey"]);
        Assert.True(evolution.FindChildWithName("left_arm_status").GetComponent<RobotPartStatus>().IsEvolved);
        Assert.Equal(new Color(117f / 255f, 62f / 255f, 211f / 255f, 1f), evolution.FindChildWithName<UISprite>("img_point_left_arm").color);
        Assert.Equal(new[] { "ReportProgress CgkI7qbqyJ8eEAIQCA" }, Social.Calls);
    }

    // The device's player, whose head (at the given XP) breaks in the dance and who owns one more part;
    // past the PART BROKEN tip, the evolution screen's repair popup is opened on the head. Also the player's
    // nuts and bolts then, and the robot on screen.
    (GameServer.UserRecord, string, int, RobotPartEvolutionViewController, GameObject) RepairingAHeadBrokenInADance(int xp, string spareKey)
    {
        GameServer.UserRecord player = DevicePlayer();
        GameServer.RobotPart head = player.Part(player.RobotConfigurations[0].HeadGUID);
        // The dance's wear and tear, 10, uses it up.
        head.Durability = 10;
        head.XP = xp;
        head.Level = server.State.Catalogue.PartLevel(xp);
        string spare = server.State.AddPart(player, spareKey).GUID;
        RobotPartEvolutionViewController evolution = DancedToTheEvolution();

        MenuPlayer.WaitForAlert("PART BROKEN");
        Assert.True(Engine.Tap("btn_popup_ok"));
        GameObject robot = GameObject.Find("PlayerRobot");
        Assert.True(Engine.Tap("btn_head_repair"));
        lock (server.State) return (player, spare, player.currencyNutsAndBolts, evolution, robot);
    }

    // What the evolution screen does once the repair succeeds: the head's panel shows the repaired head, and
    // the robot is built again with the head whole.
    static void AssertTheScreenShowsTheHeadRepaired(RobotPartEvolutionViewController evolution, GameObject robot)
    {
        RobotPartStatus panel = evolution.FindChildWithName("head_status").GetComponent<RobotPartStatus>();
        RobotController rebuilt = null;
        Assert.True(Engine.RunUntil(() => panel.robotPart.Durability == 100 && (rebuilt = GameObject.Find("PlayerRobot")?.GetComponent<RobotController>()) != null && rebuilt.gameObject != robot));
        Assert.False(rebuilt.robot.configuration.Damaged[4]);
    }

    [Fact]
    public void APartBrokenInADanceIsRepairedWithScrapAndNutsAndBoltsForTheRest()
    {
        var (player, scrap, nutsAndBolts, evolution, robot) = RepairingAHeadBrokenInADance(300, "MAID_LEGS");
        Object.FindObjectsOfType<PartElement>().Single().SendMessage("OnClick");
        // The maid head at level 3 needs 3 x 10, the scrap legs give 10, nuts and bolts the other 20.
        Assert.Equal("20", MenuPlayer.Label("lbl_repair_nuts_and_bolts"));

        Assert.True(Engine.Tap("btn_repair_scrap"));
        AssertTheScreenShowsTheHeadRepaired(evolution, robot);
        lock (server.State)
        {
            Assert.Equal(100, player.Part(player.RobotConfigurations[0].HeadGUID).Durability);
            Assert.Equal(nutsAndBolts - 20, player.currencyNutsAndBolts);
            Assert.DoesNotContain(player.RobotParts, p => p.GUID == scrap);
        }
    }

    [Fact]
    public void GearsForARepairGoThroughTheBankWhichRefusesAndADuplicateRepairs()
    {
        var (player, duplicate, nutsAndBolts, evolution, robot) = RepairingAHeadBrokenInADance(0, "MAID_HEAD");
        Assert.True(Engine.Tap("btn_repair_gears"));
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<SpinnerPopupViewController>().Length == 0));
        lock (server.State)
        {
            Assert.False(server.State.Transactions.Values.Single().Settled);
            Assert.Equal(0, player.Part(player.RobotConfigurations[0].HeadGUID).Durability);
        }
        Assert.True(GameObject.Find("PlayerRobot") == robot);

        // The duplicate makes up the whole repair value, so no nuts and bolts are taken.
        Assert.True(Engine.Tap("btn_repair_duplicate"));
        AssertTheScreenShowsTheHeadRepaired(evolution, robot);
        lock (server.State)
        {
            Assert.Equal(nutsAndBolts, player.currencyNutsAndBolts);
            Assert.DoesNotContain(player.RobotParts, p => p.GUID == duplicate);
        }
    }

    [Fact]
    public void SkippingATutorialDancePausesItNoResumesAndYesStoresItAndLoadsTheNext()
    {
        User user = SignInWithDance("FirstSteps");
        DanceScene scene = LoadDanceScene(out _);
        DanceContent.BuildCircuitBoard(scene.circuitBoardPhase);
        Assert.True(Engine.RunUntil(() => Dance.ActiveDance.audio.isPlaying));

        Assert.True(Engine.Tap("btn_skip"));
        Assert.True(Dance.ActiveDance.IsPaused);
        Assert.True(Engine.Tap("btn_no"));
        Assert.False(Dance.ActiveDance.IsPaused);

        // Paused by the skip, the dance doesn't end on its own: yes stores it as done.
        Assert.True(Engine.Tap("btn_skip"));
        Assert.True(Engine.Tap("btn_yes"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "DanceSceneLoadingScene"));
        Assert.Contains(danceInfo.ID, server.State.Users[user.ID].CompletedTutorialDances);
        Assert.Equal(danceInfo.ContinuesDance, user.SelectedDance.ID);
    }
}
