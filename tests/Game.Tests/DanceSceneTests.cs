// J7/J8/J15: a dance in the dance scene, tapped through the device stand-in, scored, recorded,
// submitted, shown on the results and replayed to share; J9: a tutorial dance.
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
    static readonly int NGUI = LayerMask.NameToLayer("NGUI");

    readonly GameServer.Server server = GameServer.Server.Start();
    readonly Func<byte[], AssetBundle> createFromBytes = AssetBundle.CreateFromBytes;
    GameObject prefab;
    DanceInfoDTO danceInfo;

    public DanceSceneTests()
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        // A dance is a prefab in a bundle, content that isn't here: the asset server lists a bundle
        // and the game opening it finds the least dance, built in code.
        server.State.AddBundle("Dance_ClubNight", new byte[] { 1 });
        server.State.AddBundle("Dance_FirstSteps", new byte[] { 2 });
        AssetBundle.CreateFromBytes = bytes => DanceBundle();
    }

    public void Dispose()
    {
        AssetBundle.CreateFromBytes = createFromBytes;
        server.Dispose();
    }

    AssetBundle DanceBundle()
    {
        var bundle = new AssetBundle();
        bundle.mainAsset = new TextAsset { text = "{ \"Name\": \"" + danceInfo.AssetBundle + "\", \"ObjectsList\": [\"" + danceInfo.AssetIdentifier + "\"] }" };
        // A prefab is no scene object; kept across the loads until the scene has its copy.
        prefab = BuildDance(danceInfo);
        Object.DontDestroyOnLoad(prefab);
        bundle.objects[danceInfo.AssetIdentifier] = prefab;
        return bundle;
    }

    // Four tap buttons in the easy bar at beats (sixteenths) 64, 96, 128 and 160: 2, 3, 4 and 5 s
    // at 120 bpm, apart on screen. The song lasts 6 s.
    static GameObject BuildDance(DanceInfoDTO danceInfo)
    {
        var root = new GameObject(danceInfo.AssetIdentifier);
        root.AddComponent<AudioSource>().clip = new AudioClip { length = 6f };
        Dance dance = root.AddComponent<Dance>();
        dance.isTutorial = danceInfo.Genre == "TUTORIAL";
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
        return root;
    }

    // What the scene file and its stage hold: the GUI camera, the particles and materials of the
    // buttons, and the robot's body on screen as the tap regions.
    static Camera BuildStage(DanceScene scene)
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

        scene.inputRecognizer.gameObject.SetActive(true);
        TapRegion tapRegion = scene.inputRecognizer.tapRegion;
        tapRegion.tapRegionPolygons.Add(new TapRegion.TapRegionPolygon
        {
            tapRegionType = RegionType.Torso,
            vertices = new[] { new Vector2(-1f, -1f), new Vector2(1f, -1f), new Vector2(1f, 1f), new Vector2(-1f, 1f) }
        });
        tapRegion.gameObject.SetActive(true);

        // The stage's cameras for the replay, and the end panel, on from the start as its Start
        // hides its children.
        new GameObject("MovingCameras").AddComponent<MovingCameras>();
        scene.robotPartEvolutionViewController.endResultViewController.gameObject.SetActive(true);
        return camera;
    }

    // Signed in, with the dance the scene will play downloaded, as the dance loading screen makes
    // a song's one-time download.
    User SignInWithDance(string assetIdentifier)
    {
        TestEngine.Start();
        Engine.LoadFirstScene("LoginScene");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu"));
        danceInfo = GameParameters.Instance.GameInfo.Dances.Find(d => d.AssetIdentifier == assetIdentifier);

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
        camera = BuildStage(scene);

        // The bundle's prefab goes once the scene has its copy of the dance.
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Dance>().Length == 2));
        Object.DestroyImmediate(prefab);
        return scene;
    }

    [Fact]
    public void ATappedDanceIsScoredRecordedSubmittedAndShownOnTheResults()
    {
        User user = SignInWithDance("ClubNight");
        // The song selection's start: the battery taken and the result token handed out.
        Result started = null;
        typeof(GameConstants).Assembly.GetType("DanceDAL").GetMethod("StartDance")
            .Invoke(null, new object[] { danceInfo.ID, Dance.Difficulty.Easy, (ServerCall.CompleteCallback)(r => started = r) });
        Assert.True(Engine.RunUntil(() => started != null));
        user.danceResultToken = started.GetData<DanceStartResultDTO>().danceResultToken;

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
        {
            float tapTime = 2f + i + lateBy[i] - Time.deltaTime;
            Assert.True(Engine.RunUntil(() => dance.AudioTime >= tapTime));
            Vector3 point = camera.WorldToScreenPoint(buttons[i].transform.position);
            Engine.SetTouches(new Touch { fingerId = i, position = new Vector2(point.x, point.y), phase = TouchPhase.Began });
            Engine.Frame();
        }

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
}
