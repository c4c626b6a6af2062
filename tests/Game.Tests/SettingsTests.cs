/*
 * Drives the settings screen through the main menu: OpenSettings opens it and waits until the
 * settings panel is active and the menu is hidden, and Selected reads a button's selection state.
 * The first test toggles sound and music, follows the legal links and the credits, restarts with
 * the same data folder to check that the toggles persist, and logs out. The second test times taps
 * against the calibration beat's AudioSource and checks the lag that is stored and shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The settings screen of the main menu: sound and music, legal pages, credits, logging out, and the
// audio lag calibration it opens.
public class SettingsTests : MenuPlayer
{
    static SettingsViewController OpenSettings()
    {
        MainMenuViewController menu = OpenMainMenu(MenuPanelController.MenuPanel.Main);
        Assert.True(Engine.Tap("btn_settings"));
        Assert.True(Engine.RunUntil(() => menu.settingsViewController.gameObject.activeSelf && !menu.gameObject.activeSelf));
        return menu.settingsViewController;
    }

    static bool Selected(string button) => GameObject.Find(button).GetComponent<SelectableImageButton>().IsSelected;

    [Fact]
    public void SoundAndMusicTurnedOffStayOffAfterARestartAndTheOtherButtonsLeadOn()
    {
        GameServer.UserRecord player = NewUser("Ada");
        SignIn(player);
        OpenSettings();
        // Sound starts unselected, and after it is tapped it stays selected across a restart, so a
        // selected button means the sound is off.
        Assert.False(Selected("btn_soundfx"));

        Assert.True(Engine.Tap("btn_soundfx"));
        Assert.True(Engine.Tap("btn_music"));
        Assert.True(Engine.Tap("btn_terms_of_use"));
        Assert.True(Engine.Tap("btn_privacy_policy"));
        // Opened URLs are recorded in tap order.
        Assert.Equal(new[] { "https://app.ixdalor.com/terms", "https://app.ixdalor.com/privacy" }, Application.OpenedURLs);

        // The credits are the dance with ID 1000, started on Easy.
        Assert.True(Engine.Tap("btn_credits"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "DanceSceneLoadingScene"));
        Assert.Equal(1000, GameParameters.Instance.User.SelectedDance.ID);

        // A restart keeps the settings in the data folder.
        Engine.Reset(Application.persistentDataPath);
        SignIn(player);
        OpenSettings();
        Assert.True(Selected("btn_soundfx"));
        Assert.True(Selected("btn_music"));

        PlayerPrefs.SetString("userid", player.ID);
        Assert.True(Engine.Tap("btn_log_out"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LoginScene"));
        // Logging out goes through the social service's executeLogout call.
        Assert.Contains("executeLogout", Ixdalor.SocialService.Calls);
    }

    [Fact]
    public void EightTapsToTheBeatStoreTheAverageLagOfTheLastFour()
    {
        SignIn(NewUser("Ada"));
        SettingsViewController settings = OpenSettings();
        // The beat's playback time gives the phase that each tap is timed against.
        AudioSource beat = settings.calibrationViewController.GetComponent<AudioSource>();

        Assert.True(Engine.Tap("btn_calibration"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_popup_ok") != null));
        Assert.True(Engine.Tap("btn_popup_ok"));

        // Four taps off the beat, then four just before and just after it, where the phase wraps.
        for (int tap = 0; tap < 8; tap++)
        {
            // Running 0.4 s first moves each tap into a later beat window, so two taps never land
            // in the same one.
            Engine.Run(0.4f);
            // Phase is time mod 0.5 s: the first four taps land near 0.25, then they alternate
            // between 0.46–0.48 and under 0.02.
            Assert.True(Engine.RunUntil(() => tap < 4 ? beat.time % 0.5f is > 0.24f and < 0.26f
                : tap % 2 == 0 ? beat.time % 0.5f is > 0.46f and < 0.48f : beat.time % 0.5f < 0.02f));
            Assert.True(Engine.Tap("btn_tap_to_the_beat"));
        }
        float lag = UserStats.AudioDriverLatency;
        // Only the last four taps count, and they straddle the beat, so an average that handles
        // the wrap lands near 0 or near 0.5, never near 0.24.
        Assert.True(lag < 0.04f || lag > 0.46f, "lag " + lag);
        // The alert shows the stored lag to three decimals.
        Assert.True(Engine.RunUntil(() => Label("lbl_alert_popup_message").Contains(lag.ToString("0.000"))));

        // Earlier analytics calls are cleared so that the check below only sees what OK logs.
        FlurryAndroid.Calls.Clear();
        Assert.True(Engine.Tap("btn_popup_ok"));
        Assert.True(Engine.RunUntil(() => settings.gameObject.activeSelf));
        Assert.Contains("logEvent Latency Callibration", FlurryAndroid.Calls);
    }
}
