/*
 * Runs the results screen shown after a dance. It stays hidden until ShowPanel is called, then
 * loops a replay of the finished dance and offers retry, next song, share and navigation back to
 * the menu. Start captures the selected dance and difficulty and works out the next dance in
 * advance; GetNextDance also overwrites the currentDifficulty field as a side effect. Retry and
 * next song both call DanceDAL.StartDance with StartDanceCallback, which either loads the dance
 * scene or restores the user's previous selection and shows the panels again. While the server
 * call runs, a single spinner is shown, created by ShowSpinner and cleared by HideSpinner.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EndResultViewController : FENRIREX.ViewController
{
    /// <summary>
    /// Holds alert popups created for server errors; an entry is removed when that alert's close
    /// handler runs.
    /// </summary>
    private List<AlertPopupViewController> openPopups = new List<AlertPopupViewController>();

    public BatteryPopupViewController batteryPopupViewController;
    public GarageSpacePopupViewController garageSpacePopupViewController;
    private SpinnerPopupViewController spinner;

    private DanceScene danceScene;

    private Dance.Difficulty currentDifficulty;
    /// <summary>
    /// Snapshot of the dance that was just played, used to restore the user's selection when a
    /// start attempt fails.
    /// </summary>
    private DanceInfoDTO currentDance = null;
    private DanceInfoDTO nextDance = null;
    /// <summary>
    /// Set only after the user confirms a download in StartNextDance, and copied into the user
    /// settings when the dance start succeeds.
    /// </summary>
    private bool downloadNextDance = false;

    /// <summary>
    /// Audio name stopped by the button handlers; ShowPanel replaces it only when it is given a
    /// non-null name.
    /// </summary>
    private string backGroundSong;

    private void Start()
    {
        danceScene = FindObjectOfType<DanceScene>();

        NotificationCenter.AddObserver("NotificationDancePlaybackEnded", OnDanceEnded);

        UILabel batteryCostLabel = FindChildWithName<UILabel>("lbl_battery_cost");

        if (batteryCostLabel != null)
        {
            batteryCostLabel.text = GameParameters.Instance.User.SelectedDance.BatteryCost.ToString();
        }

        // currentDifficulty is read before GetNextDance runs, because that call overwrites it with
        // the difficulty of the next dance.
        currentDifficulty = GameParameters.Instance.User.SelectedDifficulty;
        currentDance = GameParameters.Instance.User.SelectedDance;
        nextDance = GetNextDance();

        UILabel nextBatteryCostLabel = FindChildWithName<UILabel>("lbl_next_battery_cost");
        if (nextBatteryCostLabel != null)
        {
            nextBatteryCostLabel.text = nextDance.BatteryCost.ToString();
        }

        GameObject shareButton = FindChildWithName("btn_share");
        shareButton.SetActive(KamcordUtil.IsEnabled());

        // The panels stay hidden until ShowPanel is called.
        SetPanelsActive(false);
        Debug.Log(string.Format("Starting: {0}, with difficulty {1}", currentDance.Name, GameParameters.Instance.User.SelectedDifficulty.ToString()));
    }

    /// <summary>
    /// A null argument keeps the previously stored song name, so the same music can be stopped
    /// again on later calls.
    /// </summary>
    public void ShowPanel(string backGroundSong = null)
    {
        if (backGroundSong != null)
        {
            this.backGroundSong = backGroundSong;
        }
        
        AudioController.Stop(this.backGroundSong);

        SetPanelsActive(true);
        danceScene.PlayDanceReplay();
    }

    /// <summary>
    /// Toggles only direct children, so this controller's own GameObject stays active and keeps
    /// running.
    /// </summary>
    private void SetPanelsActive(bool active)
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Shared buy action of the battery popups here: it selects the batteries menu panel before
    /// loading the main menu scene.
    /// </summary>
    private void OnBuyMoreBatteries()
    {
        AudioController.Stop(backGroundSong);
        AudioController.Play("Btn_Forward");

        SetPanelsActive(false);

        MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.MoreBatteries);
        Application.LoadLevelAsync("MainMenuLoadingScene");
    }

    public void btn_retry_OnClick()
    {
        AudioController.Stop(backGroundSong);
        AudioController.Play("StartDance");

        SetPanelsActive(false);

        User user = GameParameters.Instance.User;

        // Retry compares against the battery cost reported by the dance scene, not the selected
        // dance's BatteryCost field.
        if (danceScene.GetBatteryCost > user.BatteryCharge)
        {
            batteryPopupViewController.Show(OnBuyMoreBatteries, delegate()
            {
                SetPanelsActive(true);
            });
        }
        else
        {
            // Retries the dance and difficulty the user already has selected; the spinner stays up
            // until StartDanceCallback hides it.
            ShowSpinner(string.Empty);
            DanceDAL.StartDance(GameParameters.Instance.User.SelectedDance.ID, GameParameters.Instance.User.SelectedDifficulty, StartDanceCallback);
        }
    }

    public void btn_change_dance_OnClick()
    {
        AudioController.Stop(backGroundSong);
        AudioController.Play("Btn_Forward");

        SetPanelsActive(false);

        MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Solo);
        Application.LoadLevelAsync("MainMenuLoadingScene");
    }

    public void btn_menu_OnClick()
    {
        AudioController.Stop(backGroundSong);
        AudioController.Play("Btn_Forward");

        SetPanelsActive(false);

        Application.LoadLevelAsync("MainMenuLoadingScene");
    }

    public void btn_share_OnClick()
    {
        if (KamcordUtil.IsEnabled() && !Dance.ActiveDance.isTutorial)
        {
            AudioController.Stop(backGroundSong);
            AudioController.Play("Btn_Forward");
            Kamcord.ShowView();
        }
        else
        {
            AudioController.Play("Btn_Failed");
        }
    }

    public void btn_next_song_OnClick()
    {
        AudioController.Stop("FinalResultScreen");
        AudioController.Play("StartDance");

        SetPanelsActive(false);

        // nextDance is normally set in Start; it is recomputed here only if it is still null.
        if (nextDance == null)
        {
            nextDance = GetNextDance();
        }

        if (nextDance == null)
        {
            Debug.LogError("Next dance is null! This button should have been disabled(?)");
            return;
        }

        // The garage-space check comes first, so a HasBoxSpace of true shows that popup even when
        // the batteries would suffice.
        if (GameParameters.Instance.User.HasBoxSpace)
        {
            // The popup's cancel calls nothing back, so the panels stay shown behind it.
            SetPanelsActive(true);
            garageSpacePopupViewController.Show(new GarageSpacePopupViewController.GarageSpacePopupClick(ClickedMoreParts), new GarageSpacePopupViewController.GarageSpacePopupClick(ClickedSellParts));
        }
        else if (nextDance.BatteryCost > GameParameters.Instance.User.BatteryCharge)
        {
            batteryPopupViewController.Show(OnBuyMoreBatteries, delegate() 
            { 
                SetPanelsActive(true);
            });
        }
        else
        {
            ShowSpinner(string.Empty);
            // SelectedDance is switched before the server reply arrives; StartDanceCallback
            // switches it back to currentDance if the start fails.
            GameParameters.Instance.User.SelectedDance = nextDance;
            StartNextDance();
        }
    }

    private void ClickedMoreParts(GarageSpacePopupViewController popupViewController)
    {
        MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.BoxSpace);
        Application.LoadLevelAsync("MainMenuLoadingScene");
    }

    private void ClickedSellParts(GarageSpacePopupViewController popupViewController)
    {
        MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Junkyard);
        Application.LoadLevelAsync("MainMenuLoadingScene");
    }

    /// <summary>
    /// Starts at once when the song is available; otherwise it asks first. A confirmed download
    /// sets downloadNextDance so the download runs while the dance scene loads, and cancelling
    /// hides the spinner and brings the panels back.
    /// </summary>
    private void StartNextDance()
    {
        if (IsSongDownloaded())
        {
            AudioController.Play("StartDance");
            DanceDAL.StartDance(nextDance.ID, currentDifficulty, StartDanceCallback);
        }
        else
        {
            ConfirmPopupViewController confirmPopup = ConfirmPopupViewController.CreatePopup();
            confirmPopup.ShowWithMessages("MESSE-19", "Download Song", "Confirm", "The next song has not been downloaded yet. Do you want to download the next song and continue?", delegate(ConfirmPopupViewController confirm)
            {
                confirm.Hide();

                this.downloadNextDance = true;
                
                AudioController.Play("StartDance");
                DanceDAL.StartDance(nextDance.ID, currentDifficulty, StartDanceCallback);
            },
            delegate(ConfirmPopupViewController confirm)
            {
                confirm.Hide();

                HideSpinner();
                SetPanelsActive(true);
            });
        }
    }

    /// <summary>
    /// A dance with ID 1 is always treated as available. For any other dance, the asset bundle is
    /// looked up by name in GameParameters, and a missing entry or one that cannot load from cache
    /// counts as not downloaded.
    /// </summary>
    private bool IsSongDownloaded()
    {
        if (nextDance.ID == 1)
        {
            return true;
        }
        else
        {
            AssetBundleDTO assetBundle = GameParameters.Instance.AssetBundlesList.Find(a => a.Name == nextDance.AssetBundle);

            if (assetBundle == null)
            {
                return false;
            }

            if (AssetBundles.Instance.CanAssetBundleLoadedFromCache(assetBundle))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// On Hard, moves to the next menu-visible dance at Easy. On any other difficulty, it keeps the
    /// same dance one step up (Easy to Medium, Medium to Hard, anything else to Easy), with the
    /// chosen difficulty written to currentDifficulty. A current dance with ID 1000 is returned
    /// unchanged, and the next-song sprite depth is set to -1.
    /// </summary>
    private DanceInfoDTO GetNextDance()
    {
        if (currentDance.ID == 1000)
        {
            UISprite nextSongButton = FindChildWithName<UISprite>("btn_next_song");
            nextSongButton.depth = -1;
            return currentDance;
        }

        User user = GameParameters.Instance.User;

        DanceInfoDTO nextDance = null;

        if (GameParameters.Instance.User.SelectedDifficulty == Dance.Difficulty.Hard)
        {
            // Example: with visible dances A, B, C and C selected on Hard, the index becomes 3,
            // which equals Count, so the result wraps to A at Easy. If the selected dance is not
            // in the list, FindIndex gives -1, the index becomes 0, and the result is A.
            List<DanceInfoDTO> dances = GameParameters.Instance.GameInfo.Dances.FindAll(x => x.IsVisibleInMenu);

            int index = dances.FindIndex(d => d.ID == user.SelectedDance.ID);
            index = index + 1;

            if (dances.Count == index)
            {
                index = 0;
                nextDance = OnReachedLatestAvailableDance();
            }
            else
            {
                nextDance = dances[index];
            }

            // A next dance whose experience requirement is above the user's level is replaced by
            // the first visible dance.
            if (user.Level < nextDance.ExperienceRequirement)
            {
                nextDance = OnReachedLatestAvailableDance();
            }

            if (nextDance == null)
            {
                UISprite nextSongButton = FindChildWithName<UISprite>("btn_next_song");
                nextSongButton.depth = -1;
                return currentDance;
            }
            else
            {
                currentDifficulty = Dance.Difficulty.Easy;

                return nextDance;
            }            
        }
        else
        {
            switch(GameParameters.Instance.User.SelectedDifficulty)
            {
                case Dance.Difficulty.Easy: currentDifficulty = Dance.Difficulty.Medium; break;
                case Dance.Difficulty.Medium: currentDifficulty = Dance.Difficulty.Hard; break;
                default: currentDifficulty = Dance.Difficulty.Easy; break;
            }   

            nextDance = user.SelectedDance;

            return nextDance;
        }
    }

    /// <summary>
    /// Resets the difficulty to Easy and returns the first menu-visible dance.
    /// </summary>
    DanceInfoDTO OnReachedLatestAvailableDance()
    {
        currentDifficulty = Dance.Difficulty.Easy;
        List<DanceInfoDTO> dances = GameParameters.Instance.GameInfo.Dances.FindAll(x => x.IsVisibleInMenu);
        return dances[0];
    }

    /// <summary>
    /// Runs after each DanceDAL.StartDance call in this class. Success with canStartDance commits
    /// the start; any other outcome rolls back the changed selection.
    /// </summary>
    public void StartDanceCallback(Result result)
    {
        HideSpinner();
        SetPanelsActive(false);

        if (result.Success == true)
        {
            DanceStartResultDTO danceStartResult = result.GetData<DanceStartResultDTO>();

            if (danceStartResult.canStartDance)
            {
                User user = GameParameters.Instance.User;

                // The deduction uses danceScene.GetBatteryCost, the same value the retry check
                // compares against.
                user.BatteryCharge -= danceScene.GetBatteryCost;
                user.danceResultToken = danceStartResult.danceResultToken;

                if (downloadNextDance == true)
                {
                    GameParameters.Instance.User.DownloadDanceWhileLoading = true;
                }

                // currentDifficulty holds the value chosen by GetNextDance unless a failed start
                // has reset it.
                GameParameters.Instance.User.SelectedDifficulty = currentDifficulty;

                Application.LoadLevelAsync("DanceSceneLoadingScene");

            }
            else
            {
                // A refused start is shown as the battery popup, and the difficulty, selected
                // dance and download flag are reset from the user's stored selection.
                currentDifficulty = GameParameters.Instance.User.SelectedDifficulty;
                GameParameters.Instance.User.SelectedDance = currentDance;
                downloadNextDance = false;
                batteryPopupViewController.Show(OnBuyMoreBatteries, delegate()
                { 
                    SetPanelsActive(true);
                });
            }
        }
        else
        {
            currentDifficulty = GameParameters.Instance.User.SelectedDifficulty;
            GameParameters.Instance.User.SelectedDance = currentDance;
            downloadNextDance = false;

            AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
            openPopups.Add(popup);

            popup = AlertPopupViewController.CreatePopup();
            // Closing this alert shows the panels again, so the player can retry or leave.
            popup.ShowWithMessages("ERROR-30", "Info", "Error", "Server connection error: " + result.ErrorInfo.Message, delegate(AlertPopupViewController alert)
            {
                alert.Hide();
                if (openPopups.Contains(alert) == true)
                {
                    openPopups.Remove(alert);
                }
                SetPanelsActive(true);
            });
        }

    }

    /// <summary>
    /// Only one spinner exists at a time; a call while one is shown does nothing and ignores the
    /// message.
    /// </summary>
    private void ShowSpinner(string message)
    {
        if (spinner != null)
        {
            return;
        }

        spinner = SpinnerPopupViewController.CreateSpinner();
        spinner.Show(message);
    }

    /// <summary>
    /// Clearing the field lets the next ShowSpinner create a fresh spinner.
    /// </summary>
    private void HideSpinner()
    {
        if (spinner == null)
        {
            return;
        }

        spinner.Hide();
        spinner = null;
    }

    /// <summary>
    /// Restarting the replay on each playback-ended notification keeps it looping behind the result
    /// panels.
    /// </summary>
    private void OnDanceEnded(Notification notification)
    {
        danceScene.StopDanceReplay();
        danceScene.PlayDanceReplay();
    }
}
