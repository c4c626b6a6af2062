/*
 * A player is signed in, a three-star result is passed to GameResultsViewController, and song
 * selection is then opened again and again to see when it offers the popup. Later sets a reminder
 * and keeps the popup hidden until the login days grow by that amount. Rate it opens the store and
 * logs one event. After No thanks, the popup stays unavailable.
 */
using UnityEngine;
using Xunit;

// The rate-app popup the song selection offers after a three-star dance to a player of level 3 with 3 login days.
public class RateAppTests : MenuPlayer
{
    [Fact]
    public void LaterAsksAgainThreeLoginDaysAndRateItOpeningTheStoreOrNoThanksEndsIt()
    {
        GameServer.UserRecord player = NewUser("Ada");
        // The XP and login-day count set here are the conditions the test relies on for the popup
        // to be offered at all.
        player.XP = 250;
        player.AmountMilestoneLogins = 3;
        SignIn(player);
        User user = GameParameters.Instance.User;
        user.SelectedDance = GameParameters.Instance.GameInfo.Dances[0];
        // The results of a three-star dance.
        var scores = new GameObject("DanceScores").AddComponent<DanceScores>();
        Engine.Frame();
        var results = (GameResultsViewController)Engine.CreateBlank(typeof(GameResultsViewController), false);
        results.ShowResults(user.SelectedDance, Dance.Difficulty.Easy, 60f, scores, new DanceResultReturnDTO { Stars = 3 });

        RateAppPopupViewController popup = SongSelectionTests.OpenSongSelection().rateAppPopupViewController;
        Assert.True(popup.gameObject.activeSelf);
        Assert.True(Engine.Tap("btn_later"));
        // Later stores 3 here. With login days still at 3, the next opening keeps the popup
        // hidden, and raising them to 6 brings it back.
        Assert.Equal(3, PlayerPrefs.GetInt("RateRemindLaterLogins"));
        Assert.True(Engine.RunUntil(() => !popup.gameObject.activeSelf));
        Assert.False(SongSelectionTests.OpenSongSelection().rateAppPopupViewController.gameObject.activeSelf);

        user.AmountMilestoneLogins = 6;
        popup = SongSelectionTests.OpenSongSelection().rateAppPopupViewController;
        Assert.True(popup.gameObject.activeSelf);
        FlurryAndroid.Calls.Clear();
        Assert.True(Engine.Tap("btn_rate_it"));
        Assert.Equal(new[] { "market://details?id=YOUR_ANDROID_PACKAGE_ID" }, Application.OpenedURLs);
        Assert.Equal(new[] { "logEvent Rate App Alert" }, FlurryAndroid.Calls);
        Assert.False(popup.IsRateAppPopupAvailable);

        // With this key removed, the final check rests on No thanks alone: even 20 login days
        // leave the popup unavailable.
        PlayerPrefs.DeleteKey("RateAppGameVersion");
        Assert.True(Engine.Tap("btn_no_thanks"));
        user.AmountMilestoneLogins = 20;
        Assert.False(popup.IsRateAppPopupAvailable);
    }
}
