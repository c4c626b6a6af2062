/*
 * Drives the settings screen. On transition in, it syncs the sound and music toggles from
 * PlayerPrefs, fills the version and user labels, and shows test-only buttons only when not on the
 * live server. Button handlers open calibration, log out, toggle audio and start the credits
 * dance. On test servers they can also clear cached bundles, reset tutorials or connect the
 * account to Facebook. The spinner and the openPopups list are shared across handlers, and the
 * back button is ignored while either shows something open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingsViewController : FENRIREX.ViewController
{
	/// <summary>
	/// Screen the back button returns to; it must be set before btn_back_OnClick runs.
	/// </summary>
	public FENRIREX.ViewController backViewController;
	public AudioSource menuMusic;
	
	public CalibrationViewController calibrationViewController;
	public SwitchRobotViewController switchRobotViewController;
	/// <summary>
	/// Spinner shared by the Facebook connect, logout and test upgrade flows. Each flow creates it
	/// only when it is null, so repeated taps do not stack spinners, and the connect and test
	/// upgrade callbacks clear it when they run.
	/// </summary>
	private SpinnerPopupViewController spinner = null;
	private AlertPopupViewController alertPanel = null;
	/// <summary>
	/// Spinner and alert for starting the credits dance. Unlike spinner and openPopups, they do not
	/// block the back button.
	/// </summary>
	private SpinnerPopupViewController spinnerPanel = null;
	
	/// <summary>
	/// Alerts still on screen; each one removes itself in its close delegate.
	/// </summary>
	private List<FENRIREX.ViewController> openPopups = new List<FENRIREX.ViewController>();
	
	private void Start()
	{
		cancelElement = this.FindChildWithName<FENRIREX.InteractableElement>("btn_back");
	}
	
	#region ViewController
	
	protected override void WillTransitionIn()
	{
		base.WillTransitionIn();
		
		if (Utilities.IsEditorPlatform == false && GameConstants.CurrentGameServer != GameConstants.GameServer.Live) {
			Ixdalor.SocialService.showCommunityButton(Ixdalor.Gravity.BottomRight, "Dark");
		}
		
		MainMenuViewController.currentActivePanel = this;
		
		switchRobotViewController.HideSwitchButtons();
		
		SelectableImageButton btn_soundfx = this.FindChildWithName<SelectableImageButton>("btn_soundfx");
		SelectableImageButton btn_music = this.FindChildWithName<SelectableImageButton>("btn_music");
		
		// A selected toggle means the sound is off, so a stored 0 selects it. Music defaults to on
		// (1) when no value is saved.
		btn_soundfx.IsSelected = PlayerPrefs.GetInt("settings_soundfx_enabled", GameConstants.SoundFXDefault) == 0;
		btn_music.IsSelected = PlayerPrefs.GetInt("settings_music_enabled", 1) == 0;
		
		UILabel version_number_label = this.FindChildWithName<UILabel>("lbl_version_number");
		if (version_number_label != null) {
			string verstring = "1.0.7";
			// On other servers the server name is appended in parentheses.
			if (GameConstants.CurrentGameServer != GameConstants.GameServer.Live) {
				verstring+= " (" + GameConstants.CurrentGameServer + ")";
			}
			version_number_label.text = verstring;
		}
		
		
		UILabel lbl_username_and_user_id = this.FindChildWithName<UILabel>("lbl_username_and_user_id");
		
		if (lbl_username_and_user_id != null) {
			// Placeholder until the Ixdalor callback supplies the uid. In the editor it stays
			// "---".
			lbl_username_and_user_id.text = Singleton<GameParameters>.Instance.User.Name + " / UID: ---";
		}
		
		if (Utilities.IsEditorPlatform == false) {
			Ixdalor.People.getCurrentUser(OnGetCurrentUser);
		}
		
		// The cache, tutorial reset and Facebook buttons are shown only off the live server, and
		// each is skipped if the screen lacks it.
		bool isTestServer = GameConstants.CurrentGameServer != GameConstants.GameServer.Live;
		
		GameObject btn_clear_cache = FindChildWithName("btn_clear_cache");
		if (btn_clear_cache != null) {
			btn_clear_cache.SetActive(isTestServer);
		}
		
		GameObject btn_reset_tutorials = FindChildWithName("btn_reset_tutorials");
		if (btn_reset_tutorials != null) {
			btn_reset_tutorials.SetActive(isTestServer);
		}
		
		GameObject btn_connect_to_facebook = FindChildWithName("btn_connect_to_facebook");
		if (btn_connect_to_facebook != null) {
			btn_connect_to_facebook.SetActive(isTestServer);
		}
	}

	/// <summary>
	/// Status and error are not read. The label is updated only when a user comes back and the
	/// label exists.
	/// </summary>
	private void OnGetCurrentUser(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error, Ixdalor.User currentUser) {
		UILabel lbl_username_and_user_id = this.FindChildWithName<UILabel>("lbl_username_and_user_id");
		
		if (lbl_username_and_user_id != null && currentUser != null) {
			lbl_username_and_user_id.text = Singleton<GameParameters>.Instance.User.Name + " / UID: " + currentUser.uid;
		}
	}
	
	public override void OnDestroy ()
	{
		base.OnDestroy();
		
		if (Utilities.IsEditorPlatform == false) {
			Ixdalor.SocialService.hideCommunityButton();
		}
	}
	
	/// <summary>
	/// Hides the community button when leaving, as OnDestroy does, because it is shown on entry in
	/// device builds off the live server.
	/// </summary>
	protected override void WillTransitionOut()
	{
		if (Utilities.IsEditorPlatform == false) {
			Ixdalor.SocialService.hideCommunityButton();
		}
	}
	
	#endregion
	
	#region Callbacks
	
	public void btn_calibration_OnClick()
	{
		AudioController.Play("Btn_Forward");
		calibrationViewController.backViewController = this;
		TransitionToViewController(calibrationViewController, true);
	}

	public void btn_clear_cache_OnClick()
	{
		AudioController.Play("Btn_Forward");
		// Clears the bundles listed in the game info, frees unused assets, then restarts from the
		// splash scene.
		Singleton<AssetBundles>.Instance.ClearAssetBundles(Singleton<GameParameters>.Instance.GameInfo.AssetBundles);
		
		Resources.UnloadUnusedAssets();
		Application.LoadLevel("SplashScreen");
	}
	
	public void btn_connect_to_facebook_OnClick()
	{
		// An already upgraded user gets an error alert, and no request is sent.
		if (Singleton<GameParameters>.Instance.User.IsUpgraded == true) {
			AudioController.Play("Failed");
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			openPopups.Add(alert);
			
			alert.ShowWithMessages("ERROR-27", "ALREADY UPGRADED", "ERROR", "Your account is already connected to facebook.", delegate(AlertPopupViewController popup) {
				popup.Hide();
				if (openPopups.Contains(popup)) {
					openPopups.Remove(popup);
				}
			});
		} else {
			AudioController.Play("Btn_Forward");
		
			if (spinner == null) {
				spinner = SpinnerPopupViewController.CreateSpinner();
				spinner.Show("CONNECTING");
			}

			UserDAL.UpgradeUser(OnUpgradeUser);
		}
	}

	/// <summary>
	/// The spinner is hidden first in every case. A null result and an unsuccessful one show the
	/// same failure alert; only a successful result shows the success alert.
	/// </summary>
	private void OnUpgradeUser(Result result) {
		if (spinner != null) {
			spinner.Hide();
			spinner = null;
		}
	
		if (result == null) {
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			openPopups.Add(alert);
			
			alert.ShowWithMessages("ERROR-28", "UPGRADE FAILED", "ERROR", "Could not connect your account to facebook.", delegate(AlertPopupViewController popup) {
				popup.Hide();
				if (openPopups.Contains(popup)) {
					openPopups.Remove(popup);
				}
			});

			return;
		}

		if (result.Success == true) {
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			openPopups.Add(alert);
		
			alert.ShowWithMessages("ERROR-29", "ACCOUNT UPGRADED", "SUCCESS", "Your account has been connected to facebook.", delegate(AlertPopupViewController popup) {
				popup.Hide();
				if (openPopups.Contains(popup)) {
					openPopups.Remove(popup);
				}
			});
		} else {
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			openPopups.Add(alert);
			
			alert.ShowWithMessages("ERROR-28", "UPGRADE FAILED", "ERROR", "Could not connect your account to facebook.", delegate(AlertPopupViewController popup) {
				popup.Hide();
				if (openPopups.Contains(popup)) {
					openPopups.Remove(popup);
				}
			});
		}
	}
	
	public void btn_log_out_OnClick()
	{
		AudioController.Play("Btn_Forward");
		
		// Deleted before the logout call, so the stored id is gone even if the Ixdalor logout
		// fails.
		PlayerPrefs.DeleteKey("userid");
		
		if (Utilities.IsEditorPlatform == false) {
			if (spinner == null) {
				spinner = SpinnerPopupViewController.CreateSpinner();
				spinner.Show("LOADING");
			}

			Ixdalor.SocialService.executeLogout(OnIxdalorLogout);
		} else {
			StartCoroutine(FadeOutUnloadAndLoadLoginScene());
		}
	}
	
	private IEnumerator FadeOutUnloadAndLoadLoginScene()
	{
		ScreenFade.Fadeout(0.5f, Color.black);
		// Waits as long as the fade lasts, so the scene changes only once the screen is black.
		yield return new WaitForSeconds(0.5f);
		
		Application.LoadLevel("LoginScene");
	}
	
	/// <summary>
	/// Facebook is logged out only after a successful Ixdalor logout. On failure only the spinner is
	/// hidden and the screen stays.
	/// </summary>
	private void OnIxdalorLogout(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error)
	{
		if (status == Ixdalor.SimpleAPIStatus.Success) {
			if (FB.IsLoggedIn == true) {
				FB.Logout();
			}
			
			StartCoroutine(FadeOutUnloadAndLoadLoginScene());
		} else if (spinner != null) {
			spinner.Hide();
			spinner = null;
		}
	}
	
	/// <summary>
	/// The spinner is always hidden. On success with canStartDance, the selected dance's battery
	/// cost is taken from the user, the result token is stored and the dance loading scene loads.
	/// With canStartDance false, nothing else happens. On failure, an alert shows the server error
	/// message.
	/// </summary>
	public void StartDanceCallback(Result result)
	{
		spinnerPanel.Hide();
		spinnerPanel = null;
		
		if (result.Success == true) {
			DanceStartResultDTO danceStartDTO = result.GetData<DanceStartResultDTO>();
			
			if (danceStartDTO.canStartDance == true) {
				User user = Singleton<GameParameters>.Instance.User;
				user.BatteryCharge -= Singleton<GameParameters>.Instance.User.SelectedDance.BatteryCost;
				
				user.danceResultToken = danceStartDTO.danceResultToken;
				
				AudioController.Play("StartDance");
			
				Application.LoadLevelAsync("DanceSceneLoadingScene");
			}
		} else {
			alertPanel = AlertPopupViewController.CreatePopup();
			alertPanel.ShowWithMessages("ERROR-30", "Info", "Error", "Server connection error: " + result.ErrorInfo.Message, delegate(AlertPopupViewController popup) {
				alertPanel.Hide();
				alertPanel = null;
			});
		}
	}
	
	void btn_credits_OnClick()
	{
		GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;
		// Runs only if a dance with ID 1000 exists. That dance is selected at Easy difficulty and
		// started on the server, and StartDanceCallback handles the reply.
		DanceInfoDTO creditsDance = gameInfo.Dances.Find(di => di.ID == 1000);
		
		if (creditsDance != null) {
			Singleton<GameParameters>.Instance.User.SelectedDance = creditsDance;
			Singleton<GameParameters>.Instance.User.SelectedDifficulty = Dance.Difficulty.Easy;
			
			spinnerPanel = SpinnerPopupViewController.CreateSpinner();
			spinnerPanel.Show(string.Empty);
			
			DanceDAL.StartDance(Singleton<GameParameters>.Instance.User.SelectedDance.ID,
				Singleton<GameParameters>.Instance.User.SelectedDifficulty,
				StartDanceCallback);
		}
	}
	
	public void btn_reset_tutorials_OnClick()
	{
		AudioController.Play("Btn_Forward");
		
		// The login scene reloads only on success; on failure the screen stays and no message is
		// shown.
		UserDAL.ResetRobotPartsAndConfigs(delegate(Result result) {
			
			if (result.Success == true) {
				Application.LoadLevel("LoginScene");
			}
		});
	}
	
	public void btn_back_OnClick()
	{
		// Back is ignored while any alert or the shared spinner is open.
		if (openPopups.Count > 0 || spinner != null) {
			return;
		}
	
		AudioController.Play("Btn_Back");
		
		switchRobotViewController.ShowSwitchButtons();
		TransitionToViewController(backViewController, true);
	}
	
	public void btn_soundfx_OnClick(FENRIREX.InteractableElement button)
	{
		SelectableImageButton btn_soundfx = button.GetComponent<SelectableImageButton>();
		btn_soundfx.IsSelected = !btn_soundfx.IsSelected;
		// Stored inverted against the toggle: selected (muted) saves 0, unselected saves 1.
		PlayerPrefs.SetInt("settings_soundfx_enabled", (btn_soundfx.IsSelected) ? 0 : 1);
		PlayerPrefs.Save();
	}
	
	
	public void btn_music_OnClick(FENRIREX.InteractableElement button)
	{
		SelectableImageButton btn_music = button.GetComponent<SelectableImageButton>();
		btn_music.IsSelected = !btn_music.IsSelected;
		PlayerPrefs.SetInt("settings_music_enabled", (btn_music.IsSelected) ? 0 : 1);
		PlayerPrefs.Save();
		
		if (btn_music.IsSelected) {
			AudioController.StopMusic();
		} else {
			// Nasty hack to make the menu music start again..
			Hashtable data = new Hashtable();
			data.Add("room", RoomsController.RoomType.Room_Profile);
			data.Add("force_audio", true);
			
			NotificationCenter.PostNotification("NotificationRoomSetRoom", this, data);
		}
	}

	#endregion
	
	
	void OnGUI ()
	{
		// Debug upgrade button shown only off the live server. It is 200 by 100 pixels, 10 pixels
		// from the bottom-right corner, so on a 1920 by 1080 screen its top-left is at (1710,
		// 970).
		if (GameConstants.CurrentGameServer == GameConstants.GameServer.Live) {
			return;
		}
		
		if (GUI.Button (new Rect (Screen.width - 210, Screen.height - 110, 200, 100), "Upgrade user")) {
			if (spinner == null) {
				spinner = SpinnerPopupViewController.CreateSpinner();
				spinner.Show("UPGRADING");
			}
			
			// The spinner is cleared when the upgrade callback runs, whatever the outcome.
			Singleton<GameParameters>.Instance.User.UpgradeTestUser(delegate {
				
				if (spinner != null) {
					spinner.Hide();
					spinner = null;
				}
			});
		}
	}
	
	
	void btn_terms_of_use_OnClick()
	{
		Debug.Log("btn_terms_of_use");
		AudioController.Play("Btn_Forward");
		Application.OpenURL("https://app.ixdalor.com/terms");
	}
	
	void btn_privacy_policy_OnClick()
	{
		Debug.Log("btn_privacy_policy");
		AudioController.Play("Btn_Forward");
		Application.OpenURL("https://app.ixdalor.com/privacy");
	}
}
