using UnityEngine;
using Xunit;

// The day's login bonus, claimed from the server stand-in and shown on the login bonus screens.
public class LoginBonusTests : MenuPlayer
{
    [Fact]
    public void TheFirstLoginOfTheDayShowsAndPaysTheBonusThenGoesBack()
    {
        GameServer.UserRecord player = NewUser("Ada");
        player.NewLoginBonus = true;
        player.ConsecutiveLogins = 2;
        player.AmountMilestoneLogins = 5;
        SignIn(player);

        var back = (FENRIREX.ViewController)Engine.CreateBlank(typeof(RobotAssemblyWelcomePopupViewController), true);
        var flow = (TutorialFlowLoginBonusViewController)Engine.CreateBlank(typeof(TutorialFlowLoginBonusViewController), false);
        flow.loginBonusViewController.backViewController = back;
        back.TransitionToViewController(flow, false);

        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_continue") != null));
        Assert.Equal("2", Label("lbl_day_amount"));
        // Day 2 pays 150 and the fifth login day's milestone 500.
        Assert.Equal(1650, player.currencyNutsAndBolts);
        Assert.False(GameParameters.Instance.User.isLoginBonusAvailable);

        Assert.True(Engine.Tap("btn_continue"));
        Assert.True(Engine.RunUntil(() => back.gameObject.activeSelf && !flow.loginBonusViewController.gameObject.activeSelf));
    }
}
