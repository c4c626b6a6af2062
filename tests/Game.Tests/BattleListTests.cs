using System.Linq;
using UnityEngine;
using Xunit;

// The battle list of the main menu against the server stand-in, with a friend who has challenged
// the player.
public class BattleListTests : MenuPlayer
{
    void ChallengedBy(GameServer.UserRecord friend, GameServer.UserRecord player, string danceId)
    {
        SignIn(friend);
        Result challenge = null;
        BattleDAL.RequestFriendsMatch(0, player.ID, danceId, 1, r => challenge = r);
        Assert.True(Engine.RunUntil(() => challenge != null) && challenge.Success);
        SignIn(player);
        OpenMainMenu(MenuPanelController.MenuPanel.Battle);
        Assert.True(Engine.RunUntil(() => GameObject.Find("lbl_cell_battle_title") != null && Label("lbl_cell_battle_title") == friend.Name));
    }

    [Fact]
    public void AnAcceptedChallengeIsListedAsThePlayersTurnAndOpensTheBattleScene()
    {
        // The practice song needs no download, so the battle opens at once.
        Server.State.Catalogue.Dance(1)["IsAllowedInBattle"] = true;
        GameServer.UserRecord player = NewUser("Ada");
        ChallengedBy(NewUser("Bob"), player, "1");
        Assert.Equal("Challenged", Label("lbl_cell_typ"));
        Assert.Null(GameObject.Find("btn_play"));

        Assert.True(Engine.Tap("btn_accept"));
        GameServer.BattleRecord battle = Server.State.Battles.Values.Single();
        Assert.True(Engine.RunUntil(() => battle.State == "Started" && GameObject.Find("btn_play") != null));
        Assert.Equal("Your turn", Label("lbl_cell_typ"));

        Assert.True(Engine.Tap("btn_play"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "BattleSceneLoadingScene"));
        Battle current = GameParameters.Instance.CurrentBattle;
        Assert.Equal(battle.Id, current.BattleID);
        Assert.NotNull(current.playerReplay);
        Assert.NotNull(current.opponentReplay);
        Assert.Equal(Dance.Difficulty.Medium, GameParameters.Instance.User.SelectedDifficulty);
    }

    [Fact]
    public void ARejectedChallengeReachesTheServerAndLeavesOnlyDelete()
    {
        ChallengedBy(NewUser("Bob"), NewUser("Ada"), "3");

        Assert.True(Engine.Tap("btn_reject"));
        GameServer.BattleRecord battle = Server.State.Battles.Values.Single();
        Assert.True(Engine.RunUntil(() => battle.State == "Rejected" && GameObject.Find("btn_delete") != null));
        Assert.Null(GameObject.Find("btn_accept"));

        Assert.True(Engine.Tap("btn_delete"));
        Assert.True(Engine.RunUntil(() => battle.State == "Deleted"));
    }
}
