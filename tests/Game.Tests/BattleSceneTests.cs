// A battle turn in the battle scene, opened from the battle list, on the least dance with an
// interlude between its two sections (3.5 s), tapped through the device stand-in; the friend's
// turns go to the server through the DAL.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleSceneTests : MenuPlayer
{
    readonly DanceContent content;

    public BattleSceneTests()
    {
        content = new DanceContent(Server.State, 112);
    }

    public override void Dispose()
    {
        content.Dispose();
        base.Dispose();
    }

    // The battle's song downloaded (once), then the battle opened from the list into the battle scene
    // with what its scene file holds: the stage, the spawn points and the HUD, interlude and results on.
    (BattleScene scene, Camera camera, Dance dance) OpenBattle()
    {
        if (content.Info == null)
        {
            content.Info = GameParameters.Instance.GameInfo.Dances.Find(d => d.AssetIdentifier == "ClubNight");
            Result bundles = null;
            GameInfoDAL.GetAssetBundleInfo(r => bundles = r);
            Assert.True(Engine.RunUntil(() => bundles != null));
            GameParameters.Instance.AssetBundlesList = bundles.GetData<List<AssetBundleDTO>>();
            string downloadError = "pending";
            Singleton<AssetBundles>.Instance.DownloadAssetBundle(GameParameters.Instance.AssetBundlesList.Find(b => b.Name == content.Info.AssetBundle), (info, error) => downloadError = error);
            Assert.True(Engine.RunUntil(() => downloadError != "pending") && downloadError == null);
        }

        OpenMainMenu(MenuPanelController.MenuPanel.Battle);
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_play") != null));
        Assert.True(Engine.Tap("btn_play"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "BattleScene"));

        BattleScene scene = Object.FindObjectOfType<BattleScene>();
        Camera camera = DanceContent.BuildStage(scene.inputRecognizer);
        var spawnpoints = new GameObject("Spawnpoints");
        new GameObject("RobotSpawnpoint").transform.parent = spawnpoints.transform;
        new GameObject("OpponentRobotSpawnpoint").transform.parent = spawnpoints.transform;
        BattleHUDViewController hud = scene.battleHUDViewController;
        hud.gameObject.SetActive(true);
        hud.FindChildWithName("btn_continue").transform.parent = hud.FindChildWithName<UIPanel>("PausePanel").transform;
        // The end screen's buttons as the scene file holds them: sprites with colliders.
        scene.battleFinishedViewController.FindChildWithName("btn_next_battle").AddComponent<BoxCollider>();
        scene.battleFinishedViewController.FindChildWithName("btn_rematch").AddComponent<BoxCollider>();
        scene.battleInterludeViewController.gameObject.SetActive(true);
        scene.battleResultsViewController.gameObject.SetActive(true);
        // The results' score labels, whose names the code puts together from a side and a score.
        foreach (string side in new[] { "player", "opponent" })
            foreach (string score in new[] { "perfect_amount", "perfect_score", "good_amount", "good_score", "bad_amount", "bad_score", "miss_amount", "special_dance_score", "freestyle_score", "combo_score", "magnetism_score", "total_score" })
                new GameObject("lbl_" + side + "_" + score).AddComponent<UILabel>().transform.parent = scene.battleResultsViewController.transform;
        scene.battleResultInterlude.gameObject.SetActive(true);
        scene.rouletteRewardViewController.gameObject.SetActive(true);
        scene.battleResultInterlude.resultMovingCamera.gameObject.SetActive(true);

        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Dance>().Length == 2));
        Object.DestroyImmediate(content.Prefab);
        return (scene, camera, Dance.ActiveDance);
    }

    [Fact]
    public void ASubmittedTurnPassesTheTurnToTheOpponent()
    {
        GameServer.UserRecord player = NewUser("Ada"), friend = NewUser("Bob");
        GameServer.BattleRecord battle = Server.State.Battles[Accepted(friend, player)];
        var (scene, camera, dance) = OpenBattle();
        DanceContent.BuildCircuitBoard(scene.circuitBoardPhase);
        Assert.Equal("PlayerRobot", scene.playerRobotController.name);
        Assert.Equal("OpponentRobot", scene.opponentRobotController.name);

        // The first turn is the first section; its interlude offers the submit button. The player's tap
        // moves the player's robot alone.
        var opponentMoves = new List<string>();
        scene.opponentRobotController.RecordRobotMoveAnimation += opponentMoves.Add;
        DanceContent.Tap(camera, dance, dance.GetComponentsInChildren<Button>(true)[0], 0f, 0);
        Assert.Empty(opponentMoves);
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_submit_turn") != null));
        // The friend has no score yet, so no opponent panel shows, nor after the app is paused and continued.
        scene.SendMessage("OnApplicationPause", true, SendMessageOptions.RequireReceiver);
        Assert.True(Engine.Tap("btn_continue"));
        Assert.False(scene.battleInterludeViewController.FindChildWithName("opponent").activeSelf);
        Assert.True(Engine.Tap("btn_submit_turn"));
        // Sent, the turn is the friend's, and the battle's end screen opens.
        Assert.True(Engine.RunUntil(() => scene.battleFinishedViewController.gameObject.activeSelf));
        Assert.Equal(friend.ID, battle.CurrentPlayerID);
        Assert.Equal(1, battle.TurnCount);
        Assert.True(battle.Player(player.ID).TotalScore > 0);
        // The robot's recorded dance goes with the turn, for the friend to dance against.
        Assert.Equal("dance_torso", (string)Server.State.Replays[battle.Player(player.ID).ReplayID]["MovePlayList"][0]["Name"]);
    }

    // A score for each of the player's sections, sent as the battle scene sends a turn.
    void SubmitTurn(GameServer.UserRecord user, string battleId, int sections, int score = 0)
    {
        SignIn(user);
        var scores = Enumerable.Range(0, sections).Select(i => new BattleTurnScoresDTO { TurnScore = score }).ToList();
        Result submitted = null;
        BattleDAL.SubmitTurn(battleId, scores, null, r => submitted = r);
        Assert.True(Engine.RunUntil(() => submitted != null) && submitted.Success);
    }

    // The roulette spins until tapped, then the battle's end screen opens.
    void SpinTheRoulette(BattleScene scene)
    {
        Engine.Run(1f);
        Assert.True(Engine.Tap("btn_tap"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_continue") != null) && Engine.Tap("btn_continue"));
        Assert.True(scene.battleFinishedViewController.gameObject.activeSelf);
    }

    [Fact]
    public void TheRewardWheelShownBeforeItsStartSpinsUntilTappedThenOffersContinue()
    {
        var wheel = (BattleRewardViewController)Engine.CreateBlank(typeof(BattleRewardViewController), false);
        // Its parts, which it finds by name.
        foreach (var (name, part) in new[] { ("Continue_Btn", typeof(UISprite)), ("ShowContents_Label", typeof(UILabel)), ("TapToStop_Label", typeof(UILabel)),
            ("RewardName_Label", typeof(UILabel)), ("RewardType_Label", typeof(UILabel)), ("Reward_Texture", typeof(UITexture)), ("Button", typeof(UISprite)) })
            new GameObject(name).AddComponent(part).transform.parent = wheel.transform;

        wheel.ShowRewardRoulette(new List<BattleRewardViewController.RewardDescription> { new BattleRewardViewController.RewardDescription { name = "Prize" } }, true);
        Engine.Run(0.5f);
        Assert.True(Engine.Tap("Button"));
        Assert.True(Engine.RunUntil(() => wheel.gameObject.GetChild("Continue_Btn").activeSelf));
    }

    [Fact]
    public void TheHigherScoreWinsAndTheWinnerGetsThePrizeWhenOpeningTheFinishedBattle()
    {
        GameServer.UserRecord player = NewUser("Ada"), friend = NewUser("Bob");
        string battleId = Accepted(friend, player);
        GameServer.BattleRecord battle = Server.State.Battles[battleId];
        // The player danced the first section, the friend both, scoring more than a dance can; the
        // player's last turn is the second section, from its interlude on.
        SubmitTurn(player, battleId, 1);
        SubmitTurn(friend, battleId, 2, 1000000);
        SignIn(player);
        int nutsAndBolts = player.currencyNutsAndBolts;
        var (scene, camera, dance) = OpenBattle();

        DanceContent.Tap(camera, dance, dance.GetComponentsInChildren<Button>(true)[2], 0f, 0);
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_tap_to_continue") != null) && Engine.Tap("btn_tap_to_continue"));
        // The result sent, the player's record against the friend counts the loss, and the loser gets nuts and bolts.
        Assert.True(Engine.RunUntil(() => GameParameters.Instance.User.OpponentScores.Any(o => o.OpponentUserId == friend.ID)));
        Assert.Equal(1, GameParameters.Instance.User.OpponentScores.Single(o => o.OpponentUserId == friend.ID).Losses);
        Assert.Equal("Finished", battle.State);
        Assert.False(battle.Player(player.ID).IsWinner);
        Assert.Equal(nutsAndBolts + GameParameters.Instance.GameInfo.BattleLoseSoftCurrency, player.currencyNutsAndBolts);
        Assert.Equal(1, friend.OpponentScores.Single(o => o.OpponentUserId == player.ID).Wins);
        SpinTheRoulette(scene);

        // The winner's prize waits until the friend opens the finished battle and goes on from its results.
        GameServer.BattlePlayer winner = battle.Player(friend.ID);
        Assert.True(winner.IsWinner);
        Assert.Single(winner.BattlePrizesIds);
        Assert.False(winner.PrizedAwarded);
        SignIn(friend);
        scene = OpenBattle().scene;
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_tap_to_continue") != null) && Engine.Tap("btn_tap_to_continue"));
        Assert.True(Engine.RunUntil(() => winner.PrizedAwarded));
        SpinTheRoulette(scene);
    }
}
