using UnityEngine;
using Xunit;

// The day's login bonus, claimed from the server stand-in and shown on the login bonus screens.
public class LoginBonusTests : MenuPlayer
{
    // A player on a new login day, with the given streak and count of login days, opens the main menu
    // and is shown the bonus up to its continue button.
    GameServer.UserRecord ClaimLoginDay(int consecutiveLogins, int loginDays, out MainMenuViewController menu)
    {
        GameServer.UserRecord player = NewUser("Ada");
        player.NewLoginBonus = true;
        player.ConsecutiveLogins = consecutiveLogins;
        player.AmountMilestoneLogins = loginDays;
        SignIn(player);
        Social.Calls.Clear();
        FlurryAndroid.Calls.Clear();

        menu = OpenMainMenu(MenuPanelController.MenuPanel.Main);
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_continue") != null));
        return player;
    }

    [Fact]
    public void TheFirstVisitOfTheMenuOnALoginDayShowsAndPaysTheBonusThenGoesBack()
    {
        GameServer.UserRecord player = ClaimLoginDay(2, 5, out MainMenuViewController menu);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal("2", Label("lbl_day_amount"));
        // Day 2 pays 150 and the fifth login day's milestone 500.
        Assert.Equal(1650, player.currencyNutsAndBolts);
        Assert.False(GameParameters.Instance.User.isLoginBonusAvailable);

        Assert.True(Engine.Tap("btn_continue"));
        Assert.True(Engine.RunUntil(() => menu.gameObject.activeSelf));
        Assert.Equal("MAIN MENU", Label("lbl_menu_title"));
    }

    // The seventh day in a row and the thirtieth login day earn achievements: the first award tries the
    // social sign-in, which the stand-in refuses, so social login is switched off and the next is reported directly.
    [Fact]
    public void TheSeventhDayInARowAndTheThirtiethLoginDayEarnAchievements()
    {
        // The day's prize is a circuit board: a part's prize cell cycles its icons, which are art that isn't here.
        Server.State.Catalogue.Root["ConsecutivePrizes"] = new Newtonsoft.Json.Linq.JArray("P3");
        ClaimLoginDay(7, 30, out _);
        Assert.Equal(new[] { "Authenticate", "ReportProgress CUMULATIVE_LOGIN_ACHIEVEMENT_ID" }, Social.Calls);
        Assert.False(AchievementsUtil.IsSocialLoginEnabled());
        Assert.Equal(new[] { "logEvent Consecutive login", "logEvent Social Login Start", "logEvent Social Platform Fialed", "logEvent Milestone Login" },
            FlurryAndroid.Calls);
    }
}
