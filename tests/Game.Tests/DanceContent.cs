// A dance is a prefab in a bundle, content that isn't here: the asset server lists a bundle and the
// game opening it finds the least dance, built in code through the game's own classes. Also the
// stage a dance is played on. Shared by the dance and battle scene tests.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class DanceContent : IDisposable
{
    static readonly int NGUI = LayerMask.NameToLayer("NGUI");

    readonly Func<byte[], AssetBundle> createFromBytes = AssetBundle.CreateFromBytes;
    readonly int[] interludes;
    public GameObject Prefab;
    public DanceInfoDTO Info;

    // The songs' bundles under the names DanceInfoDTO gives them, one byte each (other bundles, the icons,
    // open as the stand-in opens them); the dance has an interlude at each of the given beats.
    public DanceContent(GameServer.State server, params int[] interludes)
    {
        this.interludes = interludes;
        server.AddBundle("Dance_ClubNight", new byte[] { 1 });
        server.AddBundle("Dance_FirstSteps", new byte[] { 2 });
        AssetBundle.CreateFromBytes = bytes => bytes.Length == 1 ? Bundle() : createFromBytes(bytes);
    }

    public void Dispose() => AssetBundle.CreateFromBytes = createFromBytes;

    AssetBundle Bundle()
    {
        var bundle = new AssetBundle();
        bundle.mainAsset = new TextAsset { text = "{ \"Name\": \"" + Info.AssetBundle + "\", \"ObjectsList\": [\"" + Info.AssetIdentifier + "\"] }" };
        // A prefab is no scene object; kept across the loads until the scene has its copy.
        Prefab = BuildDance();
        Object.DontDestroyOnLoad(Prefab);
        bundle.objects[Info.AssetIdentifier] = Prefab;
        return bundle;
    }

    // Four tap buttons in the easy bar at beats (sixteenths) 64, 96, 128 and 160: 2, 3, 4 and 5 s
    // at 120 bpm, apart on screen. The song lasts 6 s. The prefab lists its elements, as the dance
    // editor saves it.
    GameObject BuildDance()
    {
        var root = new GameObject(Info.AssetIdentifier);
        root.AddComponent<AudioSource>().clip = new AudioClip { length = 6f };
        Dance dance = root.AddComponent<Dance>();
        dance.isTutorial = Info.Genre == "TUTORIAL";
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
        foreach (int beat in interludes)
            TimelineElement.CreateElement(bar, beat, 16, TimelineElementType.PhaseInterlude);
        dance.elements.AddRange(bar.GetElements());
        dance.elements.Sort((x, y) => x.GetStartTime().CompareTo(y.GetStartTime()));
        return root;
    }

    // What the scene file and its stage hold: the GUI camera, the particles and materials of the
    // buttons, the robot's body on screen as the tap regions, and the stage's cameras.
    public static Camera BuildStage(InputRecognizer inputRecognizer)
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

        inputRecognizer.gameObject.SetActive(true);
        TapRegion tapRegion = inputRecognizer.tapRegion;
        tapRegion.tapRegionPolygons.Add(new TapRegion.TapRegionPolygon
        {
            tapRegionType = RegionType.Torso,
            vertices = new[] { new Vector2(-1f, -1f), new Vector2(1f, -1f), new Vector2(1f, 1f), new Vector2(-1f, 1f) }
        });
        tapRegion.gameObject.SetActive(true);

        new GameObject("MovingCameras").AddComponent<MovingCameras>();
        return camera;
    }

    // The scene's circuit board, which a pause pauses: its card with the trace points of the robot's board.
    public static void BuildCircuitBoard(CircuitBoardPhase board)
    {
        var card = new GameObject("Card").AddComponent<CiruitBoardCard>();
        card.transform.parent = board.transform;
        card.vectorBackLineMaterial = new Material((Shader)null);
        foreach (int point in GameParameters.Instance.GameInfo.CircuitBoards.Find(b => b.ID == GameParameters.Instance.User.GetRobotConfiguration().CircuitBoardID).LinePoints)
            new GameObject(point.ToString()).transform.parent = card.transform;
        board.gameObject.SetActive(true);
    }

    // A tap on the dance's button when the song reaches its time plus lateBy seconds.
    public static void Tap(Camera camera, Dance dance, Button button, float lateBy, int finger)
    {
        float tapTime = button.time / 32f + lateBy - Time.deltaTime;
        Xunit.Assert.True(Engine.RunUntil(() => dance.AudioTime >= tapTime));
        Vector3 point = camera.WorldToScreenPoint(button.transform.position);
        Engine.SetTouches(new Touch { fingerId = finger, position = new Vector2(point.x, point.y), phase = TouchPhase.Began });
        Engine.Frame();
    }
}
