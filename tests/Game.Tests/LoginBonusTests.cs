using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The day's login bonus, claimed from the server stand-in and shown on the login bonus screens.
public class LoginBonusTests : MenuPlayer
{
    // A player on a new login day, with the given streak and count of login days, goes through the splash
    // (which downloads the icons) to the main menu and is shown the bonus up to its continue button.
    GameServer.UserRecord ClaimLoginDay(int consecutiveLogins, int loginDays, out MainMenuViewController menu)
    {
        GameServer.UserRecord player = NewUser("Ada");
        player.NewLoginBonus = true;
        player.ConsecutiveLogins = consecutiveLogins;
        player.AmountMilestoneLogins = loginDays;
        SignIn(player);

        Engine.LoadFirstScene("SplashScreen");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu"));
        Social.Calls.Clear();
        FlurryAndroid.Calls.Clear();
        menu = Object.FindObjectOfType<MainMenuViewController>();
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_continue") != null));
        return player;
    }

    // The prizes of the seventh day in a row on: the gold head, under each of the given icons.
    void GoldHeadPrizes(params string[] icons)
    {
        Server.State.Catalogue.Root["ConsecutivePrizes"] = new JArray(icons);
        foreach (string icon in icons)
            ((JArray)Server.State.Catalogue.GameInfo["PrizeItems"]).Add(new JObject { ["ID"] = icon, ["ItemType"] = "part", ["ItemID"] = "GOLD_HEAD", ["Amount"] = 1, ["IconAssetIdentifier"] = icon });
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

    // The seventh day in a row gives a part, which its cell shows, even when the prize's icon is not among the
    // downloaded ones; it and the thirtieth login day earn achievements: the first award tries the social sign-in,
    // which the stand-in refuses, so social login is switched off and the next is reported directly.
    [Fact]
    public void TheSeventhDayInARowGivesAPartAndWithTheThirtiethLoginDayEarnsAchievements()
    {
        GoldHeadPrizes("icon_not_downloaded");
        GameServer.UserRecord player = ClaimLoginDay(7, 30, out _);
        Assert.Contains(player.RobotParts, part => part.RobotPartInfoID == 15);
        ConsecutiveBonusListViewCell day7 = GameObject.Find("7").GetComponent<ConsecutiveBonusListViewCell>();
        Assert.Equal("RobotGold_Prefab_head_icon", day7.IconTexture.name);
        Assert.DoesNotContain(Engine.Errors, error => error.Contains("BonusViewController"));
        Assert.Equal(new[] { "Authenticate", "ReportProgress CUMULATIVE_LOGIN_ACHIEVEMENT_ID" }, Social.Calls);
        Assert.False(AchievementsUtil.IsSocialLoginEnabled());
        Assert.Equal(new[] { "logEvent Consecutive login", "logEvent Social Login Start", "logEvent Social Platform Fialed", "logEvent Milestone Login" },
            FlurryAndroid.Calls);
    }

    // A prize pool's cell cycles through the pool's icons, then settles on the part received: the seventh day's
    // prizes, and the twentieth login day's pool, here the gold set, whose first part comes first.
    [Fact]
    public void APrizePoolsCellSettlesOnThePartReceived()
    {
        GoldHeadPrizes("RobotGold_Prefab_head_icon", "icon_part");
        Server.State.Catalogue.Root["LoginMilestones"][2]["ItemID"] = "3-GOLD";
        ClaimLoginDay(7, 20, out _);
        ConsecutiveBonusListViewCell day7 = GameObject.Find("7").GetComponent<ConsecutiveBonusListViewCell>();
        CumulativeBonusListViewCell loginDay20 = Object.FindObjectsOfType<CumulativeBonusListViewCell>().Single(cell => cell.LoginAmount == "20 LOGINS");
        for (int step = 0; step < 10; step++)
        {
            Engine.Run(0.1f);
            Assert.Equal("RobotGold_Prefab_head_icon", day7.IconTexture.name);
            Assert.Equal("RobotGold_Prefab_legs_icon", loginDay20.IconTexture.name);
        }
    }
}
