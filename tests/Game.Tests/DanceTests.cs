// J7: a dance built in code, tapped through the device stand-in, scored, recorded and submitted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class DanceTests : IDisposable
{
    static readonly int NGUI = LayerMask.NameToLayer("NGUI");

    readonly GameServer.Server server = GameServer.Server.Start();

    public DanceTests()
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
    }

    public void Dispose() => server.Dispose();

    // The least dance: four tap buttons in the easy bar at beats (sixteenths) 64, 96, 128 and 160,
    // that is 2, 3, 4 and 5 s at 120 bpm, apart on screen; the song lasts 6 s.
    static Dance BuildDance(DanceInfoDTO danceInfo)
    {
        var root = new GameObject(danceInfo.AssetIdentifier);
        root.AddComponent<AudioSource>().clip = new AudioClip { length = 6f };
        Dance dance = root.AddComponent<Dance>();
        dance.danceInfoDTO = danceInfo;
        TimelineBar bar = dance.CreateNewTimeline(TimelineBarType.ButtonsEasy);
        bar.gameObject.SetActive(false);
        for (int i = 0; i < 4; i++)
        {
            var button = new GameObject("Button" + i) { layer = NGUI };
            button.transform.parent = bar.transform;
            button.transform.localPosition = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, i < 2 ? 0.3f : -0.3f, 0f);
            button.AddComponent<UISprite>();
            button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1f);
            button.AddComponent<Button>().SetInitialTiming(64 + 32 * i, 16);
        }
        return dance;
    }

    // What the dance scene holds besides the dance: the GUI camera, the buttons' particles and
    // materials, and the robot's body on screen as one tap region.
    static Camera BuildStage(out TapRegion tapRegion)
    {
        var cameraObject = new GameObject("GUICamera") { layer = NGUI };
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<UICamera>();

        var particles = new GameObject("ButtonParticles").AddComponent<ButtonParticles>();
        particles.missEmitter = new GameObject("MissEmitter").AddComponent<ParticleSystem>();
        var tapEmitter = new GameObject("TapEmitter").AddComponent<ParticleSystem>();
        particles.particleEmitters.Add(new ButtonParticles.ButtonParticleEmitter { buttonType = Button.ButtonType.Tap, particleSystem = tapEmitter, magnatizedParticleSystem = tapEmitter });
        new GameObject("ButtonMaterials").AddComponent<ButtonMaterials>();

        tapRegion = new GameObject("TapRegion").AddComponent<TapRegion>();
        tapRegion.tapRegionPolygons.Add(new TapRegion.TapRegionPolygon
        {
            tapRegionType = RegionType.Torso,
            vertices = new[] { new Vector2(-1f, -1f), new Vector2(1f, -1f), new Vector2(1f, 1f), new Vector2(-1f, 1f) }
        });
        Singleton<InputTracker>.Instance.FindCamera();
        return camera;
    }

    static void CallDanceDAL(string method, params object[] args)
    {
        typeof(GameConstants).Assembly.GetType("DanceDAL").GetMethod(method).Invoke(null, args);
    }

    [Fact]
    public void HitWindowsArePerfectGoodEarlyOrLateAndMissBeyond()
    {
        TestEngine.Start();
        Button button = new GameObject("Button").AddComponent<Button>();

        Assert.Equal(Button.HitState.Perfect, button.GetHitState(-0.1f));
        Assert.Equal(Button.HitState.Good, button.GetHitState(0.15f));
        Assert.Equal(Button.HitState.Early, button.GetHitState(-0.3f));
        Assert.Equal(Button.HitState.Late, button.GetHitState(0.4f));
        Assert.Equal(Button.HitState.Miss, button.GetHitState(-0.41f));
    }

    [Fact]
    public void TappedButtonsAreScoredRecordedAndTheResultSubmitted()
    {
        TestEngine.Start();
        Engine.LoadFirstScene("LoginScene");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu"));

        // As the song selection starts a dance: chosen with its difficulty, the result token handed out.
        User user = GameParameters.Instance.User;
        DanceInfoDTO danceInfo = GameParameters.Instance.GameInfo.Dances.Find(d => d.AssetIdentifier == "ClubNight");
        user.SelectedDance = danceInfo;
        user.SelectedDifficulty = Dance.Difficulty.Easy;
        Result started = null;
        CallDanceDAL("StartDance", danceInfo.ID, Dance.Difficulty.Easy, (ServerCall.CompleteCallback)(r => started = r));
        Assert.True(Engine.RunUntil(() => started != null));
        user.danceResultToken = started.GetData<DanceStartResultDTO>().danceResultToken;

        // The scene's part: the robot, the scores, the recorder and the dance at the difficulty.
        Camera camera = BuildStage(out TapRegion tapRegion);
        RobotController robot = null;
        RobotController.CreateRobot("PlayerRobot", user.GetRobotConfiguration(), true, c => robot = c);
        Assert.True(Engine.RunUntil(() => robot != null));
        DanceScores scores = new GameObject("DanceScores").AddComponent<DanceScores>();
        scores.SetScoreSettings(tapRegion, danceInfo, Dance.Difficulty.Easy);
        Dance dance = BuildDance(danceInfo);
        DanceReplayRecorder recorder = DanceReplayRecorder.Create(dance, robot, new ReplayDTO());
        recorder.StartRecording();
        dance.SetDanceDifficulty(Dance.Difficulty.Easy);
        Engine.Run(0.1f);
        dance.Play(Dance.Difficulty.Easy);

        var hitStates = new List<Button.HitState>();
        NotificationDelegate onButton = n => hitStates.Add((Button.HitState)(int)n.Data["hitState"]);
        NotificationCenter.AddObserver(ButtonInput.NotificationButtonHit, onButton);
        NotificationCenter.AddObserver(ButtonInput.NotificationButtonMissed, onButton);

        // On the beat, 0.15 s late and 0.3 s late; the last button is never tapped.
        Button[] buttons = dance.GetComponentsInChildren<Button>(true);
        float[] lateBy = { 0f, 0.15f, 0.3f };
        for (int i = 0; i < lateBy.Length; i++)
        {
            float tapTime = 2f + i + lateBy[i] - 1f / 60f;
            Assert.True(Engine.RunUntil(() => dance.AudioTime >= tapTime));
            Vector3 point = camera.WorldToScreenPoint(buttons[i].transform.position);
            Engine.SetTouches(new Touch { fingerId = i, position = new Vector2(point.x, point.y), phase = TouchPhase.Began });
            Engine.Frame();
        }
        Assert.True(Engine.RunUntil(() => dance.IsFinished));
        NotificationCenter.RemoveObserver(ButtonInput.NotificationButtonHit, onButton);
        NotificationCenter.RemoveObserver(ButtonInput.NotificationButtonMissed, onButton);

        Assert.Equal(new[] { Button.HitState.Perfect, Button.HitState.Good, Button.HitState.Late, Button.HitState.Miss }, hitStates);
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { scores.TotalPerfectHits, scores.TotalGoodHits, scores.TotalBadHits, scores.TotalMissedHits });
        // The robot danced each hit and shook at the miss, and the recorder kept it for the replay.
        Assert.Equal(new[] { "dance_torso", "dance_torso", "dance_torso", "ERROR" }, recorder.GetReplayDTO.MovePlayList.Select(m => m.Name));

        // As the dance scene submits a finished dance.
        var danceResult = new DanceResultDTO { DanceID = danceInfo.ID, Difficulty = (int)Dance.Difficulty.Easy, Score = scores.TotalScore, SelectedRobot = user.SelectedRobot };
        Result submitted = null;
        CallDanceDAL("SubmitDanceResult", danceResult, user.danceResultToken, (ServerCall.CompleteCallback)(r => submitted = r));
        Assert.True(Engine.RunUntil(() => submitted != null));
        Assert.True(submitted.Success);
        // The perfect, good and late hits and the combo the perfect completes pass all three thresholds.
        Assert.Equal(3, submitted.GetData<DanceResultReturnDTO>().Stars);
        GameServer.DanceHighScores onServer = server.State.Users[user.ID].DanceScoresList.Find(s => s.SongID == danceInfo.ID);
        Assert.Equal(scores.TotalScore, onServer.EasyHighScore);
    }

    [Fact]
    public void FreestyleTapsOnTheBeatDeepenTheChainAndATapOffTheBeatStartsItAgain()
    {
        TestEngine.Start();
        var gameInfo = new GameInfoDTO();
        for (int i = 1; i <= 3; i++)
            gameInfo.FreestyleAnimationLevels.Add(new FreestyleAnimationLevelsDTO { ID = i.ToString(), GoodScore = 10 * i, BadScore = i, LevelName = "LEVEL" + i });
        GameParameters.Instance.GameInfo = gameInfo;
        RobotController robot = null;
        RobotController.CreateRobot("PlayerRobot", new RobotConstructorUtil.Configuration("RobotB-Boy"), false, c => robot = c);
        Assert.True(Engine.RunUntil(() => robot != null));
        var moves = new List<string>();
        robot.RecordRobotMoveAnimation += moves.Add;
        InputRecognizer recognizer = new GameObject("InputRecognizer").AddComponent<InputRecognizer>();
        recognizer.robotController = robot;
        Engine.Frame();

        var scores = new List<int>();
        NotificationDelegate onGesture = n => scores.Add((int)n.Data["score"]);
        NotificationCenter.AddObserver("OnGestureFinished", onGesture);
        // Taps at 1, 1.5, 1.75 and 2 s at 120 bpm: on, on, half a beat off, on.
        foreach (float time in new[] { 1f, 1.5f, 1.75f, 2f })
        {
            var move = new Move { timeInfo = new TimeInfo(time, 120, 0f), startRegion = RegionType.Head };
            NotificationCenter.PostNotification("OnMoveFinished", this, new System.Collections.Hashtable { { "move", move } });
        }
        NotificationCenter.RemoveObserver("OnGestureFinished", onGesture);

        Assert.Equal(new[] { 10, 20, 3, 10 }, scores);
        Assert.Equal(new[] { 2, 3, 1, 4 }, new[] { recognizer.maxDepth, recognizer.tapsOnBeat, recognizer.tapsOffBeat, recognizer.completedMoves });
        Assert.Equal(4, moves.Count(m => m == "dance_head"));
    }
}
