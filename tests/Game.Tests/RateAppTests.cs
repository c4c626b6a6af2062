using UnityEngine;
using Xunit;

// The rate-app popup the song selection offers after a three-star dance to a player of level 3 with 3 login days.
public class RateAppTests : MenuPlayer
{
    [Fact]
    public void LaterAsksAgainThreeLoginDaysOnRateItOpensTheStoreAndNoThanksEndsIt()
    {
        GameServer.UserRecord player = NewUser("Ada");
        player.XP = 250;
        player.AmountMilestoneLogins = 3;
        SignIn(player);
        User user = GameParameters.Instance.User;
        // As the results of a three-star dance leave them.
        user.SelectedDance = GameParameters.Instance.GameInfo.Dances[0];
        user.LatestPerformanceStars = 3;

        var popup = (RateAppPopupViewController)Engine.CreateBlank(typeof(RateAppPopupViewController), false);
        Assert.True(popup.IsRateAppPopupAvailable);
        popup.Show();
        Assert.True(Engine.Tap("btn_later"));
        Assert.Equal(3, PlayerPrefs.GetInt("RateRemindLaterLogins"));
        Assert.True(Engine.RunUntil(() => !popup.gameObject.activeSelf));
        Assert.False(popup.IsRateAppPopupAvailable);

        user.AmountMilestoneLogins = 6;
        Assert.True(popup.IsRateAppPopupAvailable);
        popup.Show();
        FlurryAndroid.Calls.Clear();
        Assert.True(Engine.Tap("btn_rate_it"));
        Assert.Equal(new[] { "market://details?id=YOUR_ANDROID_PACKAGE_ID" }, Application.OpenedURLs);
        Assert.Equal(new[] { "logEvent Rate App Alert" }, FlurryAndroid.Calls);

        Assert.True(Engine.Tap("btn_no_thanks"));
        user.AmountMilestoneLogins = 20;
        Assert.False(popup.IsRateAppPopupAvailable);
    }
}
