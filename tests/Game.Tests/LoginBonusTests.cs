using UnityEngine;
using Xunit;

// The day's login bonus, claimed from the server stand-in and shown on the login bonus screens.
public class LoginBonusTests : MenuPlayer
{
    [Fact]
    public void TheFirstVisitOfTheMenuOnALoginDayShowsAndPaysTheBonusThenGoesBack()
    {
        GameServer.UserRecord player = NewUser("Ada");
        player.NewLoginBonus = true;
        player.ConsecutiveLogins = 2;
        player.AmountMilestoneLogins = 5;
        SignIn(player);

        MainMenuViewController menu = OpenMainMenu(MenuPanelController.MenuPanel.Main);

        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_continue") != null));
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal("2", Label("lbl_day_amount"));
        // Day 2 pays 150 and the fifth login day's milestone 500.
        Assert.Equal(1650, player.currencyNutsAndBolts);
        Assert.False(GameParameters.Instance.User.isLoginBonusAvailable);

        Assert.True(Engine.Tap("btn_continue"));
        Assert.True(Engine.RunUntil(() => menu.gameObject.activeSelf));
        Assert.Equal("MAIN MENU", Label("lbl_menu_title"));
    }
}
