// The dance's rules: the song's position and battle sections, the hit windows of a beat button, the
// affinity bonus and the freestyle move chain; and an object a scene turns.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DanceTests
{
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

    // A 3 s song at 120 bpm with an interlude from beat (sixteenth) 32 to 48, 1 to 1.5 s, playing on easy.
    static Dance PlayingDance()
    {
        TestEngine.Start();
        var root = new GameObject("Dance");
        root.AddComponent<AudioSource>().clip = new AudioClip { length = 3f };
        Dance dance = root.AddComponent<Dance>();
        TimelineElement.CreateElement(dance.CreateNewTimeline(TimelineBarType.ButtonsEasy), 32, 16, TimelineElementType.PhaseInterlude);
        dance.Play(Dance.Difficulty.Easy);
        return dance;
    }

    // Paused and resumed as the scenes resume it, the song ends; played again, it starts from its beginning.
    [Fact]
    public void ASongPlayedAgainAfterItsEndStartsFromItsBeginning()
    {
        Dance dance = PlayingDance();
        Engine.Run(0.5f);
        dance.Pause();
        dance.SetTime(dance.AudioTime);
        dance.Play(dance.SelectedDifficulty);
        Assert.True(Engine.RunUntil(() => dance.IsFinished));

        dance.Play(Dance.Difficulty.Easy);
        Assert.True(dance.AudioTime < 0.1f);
    }

    // The interlude the song has passed still splits it into two battle sections.
    [Fact]
    public void APassedInterludeStillSplitsTheSongIntoBattleSections()
    {
        Dance dance = PlayingDance();
        Engine.Run(2f);
        Assert.Equal(2, dance.GetBattleSectionCount());
        Assert.Equal(32, dance.GetBattleSectionStartWithInterlude(1));
    }

    // A turning object turns its quarter turn in 1 / speed seconds (2/3 s at the default 1.5).
    [Fact]
    public void ARotationTurnsItsAngleIn1OverSpeedSeconds()
    {
        TestEngine.Start();
        RotationScript rotation = new GameObject("Turning").AddComponent<RotationScript>();
        Engine.Run(0.75f);
        Assert.Equal(90f, rotation.transform.rotation.eulerAngles.y, 1);
    }

    // A good hit of 100 in a region of the robot's body scores its magnetism: the part's affinity
    // bonus (0.1 for every catalogue part) when its set suits the song, plus the set's bonus (0.1
    // for the maid set) when all five parts are of one set.
    [Fact]
    public void AHitOnAPartSuitingTheSongGetsItsBonusAndAFullSetAlsoTheSetBonus()
    {
        using var player = new MenuPlayer();
        GameServer.UserRecord record = player.NewUser("Dancer");
        Assert.Equal(20, Magnetism(player, record, RegionType.Torso));

        // The head of the construction set (street songs only) breaks the set.
        record.RobotConfigurations[0].HeadGUID = player.Server.State.AddPart(record, "CONSTRUCTION_HEAD").GUID;
        Assert.Equal(10, Magnetism(player, record, RegionType.Torso));
        Assert.Equal(0, Magnetism(player, record, RegionType.Head));
    }

    // The magnetism DanceScores gives a hit in the region on the club song (ClubNight).
    static int Magnetism(MenuPlayer player, GameServer.UserRecord record, RegionType region)
    {
        player.SignIn(record);
        var tapRegion = new GameObject("TapRegion").AddComponent<TapRegion>();
        tapRegion.tapRegionPolygons.Add(new TapRegion.TapRegionPolygon
        {
            tapRegionType = region,
            vertices = new[] { new Vector2(0f, 0f), new Vector2(10f, 0f), new Vector2(10f, 10f), new Vector2(0f, 10f) }
        });
        DanceScores scores = new GameObject("DanceScores").AddComponent<DanceScores>();
        Engine.Frame();
        scores.SetScoreSettings(tapRegion, GameParameters.Instance.GameInfo.Dances.Find(d => d.AssetIdentifier == "ClubNight"), Dance.Difficulty.Easy);
        var buttonObject = new GameObject("Button");
        buttonObject.AddComponent<UISprite>();
        Button button = buttonObject.AddComponent<Button>();
        NotificationCenter.PostNotification(ButtonInput.NotificationButtonHit, button, new Hashtable
        {
            { "button", button }, { "hitState", (int)Button.HitState.Good }, { "scoreValue", 100 }, { "screenPosition", new Vector3(5f, 5f, 0f) }
        });
        Object.Destroy(scores.gameObject);
        Assert.Equal(100 + scores.PhaseMagnetismScore, scores.DanceScore);
        return scores.PhaseMagnetismScore;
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
            NotificationCenter.PostNotification("OnMoveFinished", this, new Hashtable { { "move", move } });
        }
        NotificationCenter.RemoveObserver("OnGestureFinished", onGesture);

        Assert.Equal(new[] { 10, 20, 3, 10 }, scores);
        Assert.Equal(new[] { 2, 3, 1, 4 }, new[] { recognizer.maxDepth, recognizer.tapsOnBeat, recognizer.tapsOffBeat, recognizer.completedMoves });
        Assert.Equal(4, moves.Count(m => m == "dance_head"));
    }

    // In a freestyle phase, a tap beside the robot's body is no move.
    [Fact]
    public void AFreestyleTapBesideTheBodyIsNoMove()
    {
        TestEngine.Start();
        new GameObject("MainCamera").AddComponent<Camera>();
        var freestyle = new GameObject("Freestyle").AddComponent<FreestyleInputController>();
        freestyle.tapRegion = new GameObject("TapRegion").AddComponent<TapRegion>();
        freestyle.tapRegion.tapRegionPolygons.Add(new TapRegion.TapRegionPolygon
        {
            tapRegionType = RegionType.Torso,
            vertices = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        });
        Engine.Frame();
        NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedFreestyle, this);

        int moves = 0;
        NotificationDelegate onMove = n => moves++;
        NotificationCenter.AddObserver("OnMoveFinished", onMove);
        Engine.SetTouches(new Touch { fingerId = 0, position = new Vector2(10f, 10f), phase = TouchPhase.Began });
        Engine.Run(0.5f);
        NotificationCenter.RemoveObserver("OnMoveFinished", onMove);
        Assert.Equal(0, moves);
    }
}
