// The main menu's song selection starts a dance, downloads its song first when it
// isn't here, offers batteries or box space when they run short, and shows friends' scores.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SongSelectionTests : MenuPlayer
{
    readonly GameServer.UserRecord record;
    User user;

    public SongSelectionTests()
    {
        record = NewUser("Dancer");
        Server.State.AddBundle("Dance_ClubNight", GameServer.State.Bundle("Dance_ClubNight", new[] { "ClubNight.prefab" }));
    }

    static DanceInfoDTO Dance(string assetIdentifier) => GameParameters.Instance.GameInfo.Dances.Find(d => d.AssetIdentifier == assetIdentifier);

    // Signed in with the asset server's list, as the splash screen leaves it, and the dance chosen
    // on medium last time; the song selection's tutorial already seen.
    void SignIn(string assetIdentifier)
    {
        SignIn(record);
        GameParameters.Instance.AssetBundlesList = JsonUtil.FromJson<List<AssetBundleDTO>>(Server.State.BundleList().ToString());
        user = GameParameters.Instance.User;
        user.SelectedDance = Dance(assetIdentifier);
        user.SelectedDifficulty = global::Dance.Difficulty.Medium;
        PlayerPrefs.SetInt("songSelectionTutorialDone", 1);
    }

    void Download(DanceInfoDTO dance)
    {
        string error = "pending";
        Singleton<AssetBundles>.Instance.DownloadAssetBundle(GameParameters.Instance.AssetBundlesList.Find(b => b.Name == dance.AssetBundle), (info, e) => error = e);
        Assert.True(Engine.RunUntil(() => error != "pending"));
        Assert.Null(error);
    }

    // The main menu's solo button opens the song selection, with what its prefab holds beyond the
    // blank scene: the difficulty buttons' sprites, 300-wide cells in a list whose first cell sits
    // where the selection is read (260, 603 on screen), the widgets it finds by names it builds or
    // passes to its helpers, and the robot's highlight curve.
    internal static SongSelectionViewController OpenSongSelection()
    {
        SongSelectionViewController songs = OpenMainMenu(MenuPanelController.MenuPanel.Main).songSelectionViewController;
        songs.cellPrefab.width = songs.cellPrefab.height = 300f;
        songs.FindChildWithName<FENRIREX.ListView>("tbl_select_dance").transform.localPosition = new Vector3(260f - 640f, 603f - 360f, 0f);
        foreach (string difficulty in new[] { "easy", "medium", "hard" })
        {
            songs.FindChildWithName("btn_" + difficulty).AddComponent<UISprite>();
            Transform stars = Child(songs.transform, difficulty + "_star_ranking", typeof(UIWidget));
            for (int i = 0; i < 3; i++)
                Child(stars, "img_star_" + i, null);
        }
        foreach (string name in new[] { "easy", "medium", "hard", "img_battery_cost_icon", "lbl_battery_cost", "btn_unlock", "lbl_level_to_unlock_label",
            "lbl_level_to_unlock", "img_easy_selection_border", "img_medium_selection_border", "img_hrad_selection_border" })
            Child(songs.transform, name, null);
        songs.switchRobotViewController.highlightCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        Assert.True(Engine.Tap("btn_solo"));
        Engine.Run(1f);
        Assert.Same(songs, MainMenuViewController.currentActivePanel);
        return songs;
    }

    static Transform Child(Transform parent, string name, System.Type component)
    {
        var child = new GameObject(name);
        child.transform.parent = parent;
        if (component != null) child.AddComponent(component);
        return child.transform;
    }

    [Fact]
    public void EasyAndPlayStartTheDanceWithItsBatteryAndToken()
    {
        SignIn("ClubNight");
        DanceInfoDTO dance = user.SelectedDance;
        Download(dance);
        int battery = user.BatteryCharge;
        OpenSongSelection();

        // The padding after the last song only fills space: a tap on it selects nothing.
        Assert.True(Engine.Tap("Padding cell"));
        Assert.DoesNotContain(Engine.Errors, error => error.Contains("OnCellSelected"));
        Assert.True(Engine.Tap("btn_easy"));
        Assert.True(Engine.Tap("btn_play"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "DanceSceneLoadingScene"));
        Assert.Equal(global::Dance.Difficulty.Easy, user.SelectedDifficulty);
        Assert.Equal(battery - dance.BatteryCost, user.BatteryCharge);
        lock (Server.State)
        {
            Assert.Equal(user.BatteryCharge, record.BatteryCharge);
            Assert.Equal(record.Dance.Token, user.danceResultToken);
            Assert.Equal(new[] { dance.ID, 0 }, new[] { record.Dance.DanceId, record.Dance.Difficulty });
        }
    }

    [Fact]
    public void ASongNotYetDownloadedIsDownloadedWithItsProgressAndThenStarts()
    {
        SignIn("ClubNight");
        OpenSongSelection();

        var seen = new List<string>();
        Assert.True(Engine.Tap("btn_play"));
        Assert.True(Engine.RunUntil(() =>
        {
            LoadingPopupViewController popup = Object.FindObjectOfType<LoadingPopupViewController>();
            if (popup != null)
                seen.AddRange(new[] { "lbl_loading_popup_title", "lbl_loading_popup_progress" }.Select(l => popup.FindChildWithName<UILabel>(l).text));
            return Application.loadedLevelName == "DanceSceneLoadingScene";
        }));

        Assert.Contains("ONE TIME DANCE DOWNLOAD", seen);
        Assert.Contains(seen, text => text.StartsWith("PROGRESS... "));
        Assert.True(Singleton<AssetBundles>.Instance.IsAssetBundleDownloaded("Dance_ClubNight"));
        lock (Server.State)
            Assert.Equal(record.Dance.Token, user.danceResultToken);
    }

    [Fact]
    public void OutOfBatteriesOffersBatteriesAndAFullGarageOffersBoxSpace()
    {
        record.BatteryCharge = 1;
        SignIn("ClubNight");
        Download(user.SelectedDance);
        SongSelectionViewController songs = OpenSongSelection();

        Assert.True(Engine.Tap("btn_play"));
        Assert.True(Engine.RunUntil(() => songs.batteryPopupViewController.gameObject.activeSelf));
        lock (Server.State)
            Assert.Equal(1, record.BatteryCharge);
        // Cancelled, and at once offered again while it still fades out, it stays.
        Assert.True(Engine.Tap("btn_cancel"));
        Assert.True(Engine.Tap("btn_play"));
        Engine.Run(0.6f);
        Assert.True(songs.batteryPopupViewController.gameObject.activeSelf);
        Assert.True(Engine.Tap("btn_use"));
        Assert.Equal("BATTERIES", songs.storeViewController.scrollToCategory);
        Engine.Run(1f);
        Assert.Same(songs.storeViewController, MainMenuViewController.currentActivePanel);

        // Back on the song selection with more parts than the garage holds.
        songs = OpenSongSelection();
        user.BoxSpaceSize = user.RobotParts.Count - 1;
        Assert.True(Engine.Tap("btn_play"));
        Engine.Run(0.5f);
        Assert.True(songs.garageSpacePopupViewController.gameObject.activeSelf);
        Assert.True(Engine.Tap("btn_more_parts"));
        Assert.Equal("BOXSPACE", songs.storeViewController.scrollToCategory);
        Engine.Run(1f);
        Assert.Same(songs.storeViewController, MainMenuViewController.currentActivePanel);
    }

    [Fact]
    public void NewlyUnlockedSongsAreShownUnlockingAndTheLastStaysSelected()
    {
        // Club Night new, and level 3 reached, which unlocks Street Beat.
        record.newSongs.Add(2);
        record.XP = 250;
        SignIn("ClubNight");
        OpenSongSelection();

        Assert.True(Engine.RunUntil(() => user.newSongs.Count == 0));
        Assert.Equal(3, user.SelectedDance.ID);
    }

    [Fact]
    public void FriendsScoresOnTheSongShowBestFirst()
    {
        GameServer.UserRecord friend = NewUser("Friend");
        friend.DanceScoresList.Add(new GameServer.DanceHighScores { SongID = 2, EasyHighScore = 1500 });
        record.DanceScoresList.Add(new GameServer.DanceHighScores { SongID = 2, EasyHighScore = 900 });
        SignIn("ClubNight");
        SongSelectionViewController songs = OpenSongSelection();

        // On medium neither has a score; on easy both show.
        Assert.False(songs.FindChildWithName("playername_0").activeSelf);
        Assert.True(Engine.Tap("btn_easy"));
        Assert.Equal(new[] { "Friend", "1500", "Dancer", "900" },
            new[] { "lbl_playername_name_0", "lbl_playername_score_0", "lbl_playername_name_1", "lbl_playername_score_1" }.Select(l => songs.FindChildWithName<UILabel>(l).text));
        Assert.False(songs.FindChildWithName("playername_2").activeSelf);
    }
}
