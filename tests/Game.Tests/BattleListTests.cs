using System.Linq;
using UnityEngine;
using Xunit;

// The battle list of the main menu against the server stand-in, with a friend who has challenged
// the player.
public class BattleListTests : MenuPlayer
{
    /// <summary>
    /// The friend signs in and sends the challenge for the given song through BattleDAL. Then the
    /// player signs in, and the method waits until the battle list shows a cell titled with the
    /// friend's name. Callers then tap that cell's buttons.
    /// </summary>
    void ChallengedBy(GameServer.UserRecord friend, GameServer.UserRecord player, string danceId)
    {
        SignIn(friend);
        Result challenge = null;
        BattleDAL.RequestFriendsMatch(0, player.ID, danceId, 1, r => challenge = r);
        // The condition needs the reply to arrive and to report Success, so a refused challenge
        // fails here rather than at the later list check.
        Assert.True(Engine.RunUntil(() => challenge != null) && challenge.Success);
        SignIn(player);
        OpenMainMenu(MenuPanelController.MenuPanel.Battle);
        // The Find check comes first so that Label is only read once the cell exists.
        Assert.True(Engine.RunUntil(() => GameObject.Find("lbl_cell_battle_title") != null && Label("lbl_cell_battle_title") == friend.Name));
    }

    [Fact]
    public void AnAcceptedChallengeIsListedAsThePlayersTurnAndOpensTheBattleScene()
    {
        GameServer.UserRecord player = NewUser("Ada");
        ChallengedBy(NewUser("Bob"), player, "2");
        Assert.Equal("Challenged", Label("lbl_cell_typ"));
        // Before the player accepts, the cell offers accept and reject but no play button.
        Assert.Null(GameObject.Find("btn_play"));

        Assert.True(Engine.Tap("btn_accept"));
        // Single relies on the challenge having made exactly one battle record, whose State can
        // then be watched directly.
        GameServer.BattleRecord battle = Server.State.Battles.Values.Single();
        Assert.True(Engine.RunUntil(() => battle.State == "Started" && GameObject.Find("btn_play") != null));
        Assert.Equal("Your turn", Label("lbl_cell_typ"));

        // The song is not downloaded yet: once confirmed, it downloads while the battle loads.
        Assert.True(Engine.Tap("btn_play"));
        // The tap sits inside RunUntil, so it is tried frame by frame until the confirmation's yes
        // button can be tapped.
        Assert.True(Engine.RunUntil(() => Engine.Tap("btn_yes")));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "BattleSceneLoadingScene"));
        Assert.True(GameParameters.Instance.User.DownloadDanceWhileLoading);
        Battle current = GameParameters.Instance.CurrentBattle;
        Assert.Equal(battle.Id, current.BattleID);
        Assert.NotNull(current.playerReplay);
        Assert.NotNull(current.opponentReplay);
        Assert.Equal(Dance.Difficulty.Medium, GameParameters.Instance.User.SelectedDifficulty);
    }

    [Fact]
    public void ARejectedChallengeReachesTheServerAndLeavesOnlyDelete()
    {
        // Same setup as the accept test, but with another song id.
        ChallengedBy(NewUser("Bob"), NewUser("Ada"), "3");

        Assert.True(Engine.Tap("btn_reject"));
        GameServer.BattleRecord battle = Server.State.Battles.Values.Single();
        // Waits for both the server state and the list to change. After a rejection, the cell
        // shows delete and no longer shows accept.
        Assert.True(Engine.RunUntil(() => battle.State == "Rejected" && GameObject.Find("btn_delete") != null));
        Assert.Null(GameObject.Find("btn_accept"));

        Assert.True(Engine.Tap("btn_delete"));
        Assert.True(Engine.RunUntil(() => battle.State == "Deleted"));
    }

    [Fact]
    public void ChallengingAFriendFromTheOpponentsScreenListsTheNewBattle()
    {
        GameServer.UserRecord player = NewUser("Ada"), friend = NewUser("Bob");
        SignIn(player);
        // Set before the menu opens, so the song selection finds its tutorial already marked done.
        PlayerPrefs.SetInt("songSelectionTutorialDone", 1);
        OpenMainMenu(MenuPanelController.MenuPanel.Battle);

        // The opponents come from the server's friends, the song from the song selection.
        Assert.True(Engine.Tap("btn_new_battle"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("lbl_opponent_selected_title") != null && Label("lbl_opponent_selected_title") == "Bob"));
        // Lets 0.1 s of frames pass before the next tap, giving the screen that just appeared time
        // to finish showing.
        Engine.Run(0.1f);
        // The first challenge tap picks the opponent and leads to the song selection. The second,
        // made once a dance is selected, sends the challenge.
        Assert.True(Engine.Tap("btn_challenge"));
        Assert.True(Engine.RunUntil(() => GameParameters.Instance.User.SelectedDance != null));
        Engine.Run(0.1f);
        Assert.True(Engine.Tap("btn_challenge"));

        Assert.True(Engine.RunUntil(() => GameObject.Find("lbl_cell_battle_title") != null && Label("lbl_cell_battle_title") == "Bob"));
        Assert.Equal("Waiting", Label("lbl_cell_typ"));
        GameServer.BattleRecord battle = Server.State.Battles.Values.Single();
        // The new battle now waits on the friend, which matches the "Waiting" label shown to the
        // player.
        Assert.Equal(friend.ID, battle.CurrentPlayerID);
        // The server record holds the dance id as text, so the selected dance's ID is compared as
        // a string.
        Assert.Equal(GameParameters.Instance.User.SelectedDance.ID.ToString(), battle.DanceID);
    }

    // The list's order: battles of the same state, turn and move time are equal.
    [Fact]
    public void BattlesOfTheSameStateTurnAndMoveTimeSortAsEqual()
    {
        // Both battles leave the turn at its default, so only state and move time are set, and
        // CompareTo must give 0.
        var battle = new BattleDTO { State = BattleStateDTO.Started, LastMoveTime = new System.DateTime(2014, 1, 1) };
        Assert.Equal(0, battle.CompareTo(new BattleDTO { State = BattleStateDTO.Started, LastMoveTime = battle.LastMoveTime }));
    }

    /// <summary>
    /// Collects the text of every UILabel whose object has this name, in the order
    /// FindObjectsOfType returns them.
    /// </summary>
    static string[] Labels(string name) => Object.FindObjectsOfType<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();

    [Fact]
    public void TheOpponentsScreenAndTheInvitePopupListEveryFriend()
    {
        GameServer.UserRecord player = NewUser("Ada");
        // Neither friend has a picture id.
        NewUser("Bob").FacebookId = "";
        NewUser("Cy").FacebookId = "";
        SignIn(player);
        FriendsInvitePopupViewController popup = OpenMainMenu(MenuPanelController.MenuPanel.Battle).battleViewController.battleOpponentsViewController.battleInvitePopup;
        // The popup's cell: a prefab at the path that the scene file gives it.
        popup.personCellPrefabPath = "Prefabs/PersonCell";
        Resources.Load<PersonListViewCell>(popup.personCellPrefabPath);

        // Each friend has a cell of their own on the opponents screen and in the invite popup over it.
        Assert.True(Engine.Tap("btn_new_battle"));
        // Two popup cells means the friends list has arrived and each friend has a cell.
        Assert.True(Engine.RunUntil(() => Labels("lbl_cell_person_name").Length == 2));
        Assert.Equal(new[] { "Bob", "Cy" }, Labels("lbl_cell_opponent_name"));
        Assert.Equal("INVITE AND CHALLENGE", Label("lbl_list_popup_title"));
        Assert.Equal(new[] { "Bob", "Cy" }, Labels("lbl_cell_person_name"));
        // The padding after the last opponent only fills space: a tap on it selects nothing.
        Assert.True(Engine.Tap("Padding cell"));
        Assert.DoesNotContain(Engine.Errors, error => error.Contains("OnCellSelected"));
        // Friends who have the app are challenged, not invited.
        Assert.All(Object.FindObjectsOfType<PersonListViewCell>(), cell => Assert.True(
            cell.FindChildWithName<FENRIREX.InteractableElement>("btn_cell_challenge").gameObject.activeSelf
            && !cell.FindChildWithName<FENRIREX.InteractableElement>("btn_cell_invite").gameObject.activeSelf));

        Assert.True(Engine.Tap("btn_cell_challenge"));
        // A person cell's challenge button must lead to the song selection, with its challenge
        // button shown.
        Assert.True(Engine.RunUntil(() => MainMenuViewController.currentActivePanel is SongSelectionViewController && GameObject.Find("button_challenge") != null));
    }

    // The battle's end screen after the played battle, once it has found the next battle on the player's turn.
    static BattleFinishedViewController Finished(string played)
    {
        // The controller is built blank rather than loaded from a scene, so parts that the scene
        // would provide, such as the collider below, are added by hand.
        var finished = (BattleFinishedViewController)Engine.CreateBlank(typeof(BattleFinishedViewController), false);
        // The next-battle button as the scene file holds it: a sprite with a collider.
        finished.FindChildWithName("btn_next_battle").AddComponent<BoxCollider>();
        finished.Show(new Battle(new BattleDTO { Id = played }));
        // The button's collider being enabled is taken as the sign that the search for the next
        // battle has finished.
        Assert.True(Engine.RunUntil(() => finished.FindChildWithName<UISprite>("btn_next_battle").collider.enabled));
        return finished;
    }

    [Fact]
    public void AfterABattleTheNextBattleOnThePlayersTurnOpens()
    {
        GameServer.UserRecord player = NewUser("Ada");
        // Two accepted battles: the one treated as just played, and the one the end screen should
        // find as the player's next turn.
        string played = Accepted(NewUser("Bob"), player), next = Accepted(NewUser("Cy"), player);
        Finished(played);

        Assert.True(Engine.Tap("btn_next_battle"));
        Assert.True(Engine.RunUntil(() => Engine.Tap("btn_yes")));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "BattleSceneLoadingScene"));
        Assert.Equal(next, GameParameters.Instance.CurrentBattle.BattleID);
    }

    [Fact]
    public void ANextBattleOnASongNotInTheGameInfoLeavesTheEndScreenShown()
    {
        GameServer.UserRecord player = NewUser("Ada");
        string played = Accepted(NewUser("Bob"), player), next = Accepted(NewUser("Cy"), player);
        // The state is locked while it is changed because the server handles requests against the
        // same records. "999" is a song id that the game info does not list.
        lock (Server.State)
            Server.State.Battles[next].DanceID = "999";
        BattleFinishedViewController finished = Finished(played);

        Assert.True(Engine.Tap("btn_next_battle"));
        // The button is still active, so the tap opened nothing and the end screen remains.
        Assert.True(finished.FindChildWithName("btn_next_battle").activeSelf);
    }

    [Fact]
    public void InvitingFriendsUpgradesTheAccountWithFacebookAndTellsWhenItIsCancelled()
    {
        SignIn(NewUser("Ada"));
        OpenMainMenu(MenuPanelController.MenuPanel.Battle);
        Assert.True(Engine.Tap("btn_new_battle"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_invite") != null));
        Engine.Run(0.1f);

        Assert.True(Engine.Tap("btn_invite"));
        // The upgrade fails in this setup, and the test waits for the message that reports it.
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == "Could not upgrade your account with facebook.")));
        Assert.Equal("ixdalor", GameParameters.Instance.User.accountType);
    }
}
