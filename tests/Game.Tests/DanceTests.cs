// The dance's rules: the hit windows of a beat button and the freestyle move chain.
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
}
