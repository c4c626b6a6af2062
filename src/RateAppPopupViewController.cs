/*
 * Shows and hides a rate-the-app popup by fading its UIPanel's alpha, and stores the player's
 * choice in PlayerPrefs. No Thanks and Rate It save the version string "1.0.7", and Later saves
 * the current milestone login count. IsRateAppPopupAvailable reads those keys back to decide
 * whether to offer the popup again.
 */
using System.Collections;
using UnityEngine;
using FENRIREX;

public class RateAppPopupViewController : ViewController {
	
	// STATE METHODS
	private void Start() {
	}
	
	public void Show() {
		AudioController.Play("Popup");
		gameObject.SetActive(true);
		StartCoroutine(FadeRoutine(0f, 1f));
	}
	
	public void Hide() {
		// The object is activated first because Unity cannot start a coroutine on an inactive
		// GameObject. The fade starts from the panel's current alpha so it does not jump.
		gameObject.SetActive(true);
		UIPanel panel = GetComponent<UIPanel>();
		StartCoroutine(FadeRoutine(panel.alpha, 0f));
	}
	
	private IEnumerator FadeRoutine(float from, float to) {
		
		float fadeTime = 0f;
		float duration = 0.3f;
		
		UIPanel panel = GetComponent<UIPanel>();
		
		panel.alpha = from;
		
		while (fadeTime < duration) {
			fadeTime += Time.deltaTime;
			float progress = fadeTime / duration;
			// Squaring eases the fade in: at 0.15 s of 0.3 s, progress is 0.5, which squares to
			// 0.25, so alpha has moved only a quarter of the way.
			progress *= progress;
			panel.alpha = Mathf.Lerp(from, to, progress);
			yield return 0;
		}
		
		panel.alpha = to;
		
		if (to <= 0f) {
			gameObject.SetActive(false);
		}
	}
	
	// BUTTON EVENTS
	public void btn_no_thanks_OnClick() {
		AudioController.Play("Btn_Back");
		PlayerPrefs.SetString("RateAppGameVersion", "1.0.7");
		PlayerPrefs.SetInt("RateRemindLaterLogins", -1);
		Hide();
		FlurryController.Instance.RateAppAlert(FlurryController.RateAppAlertAction.NoThanks);
	}
	
	public void btn_later_OnClick() {
		AudioController.Play("Btn_Back");
		// Set RemindLater to number of logins that the user has
		PlayerPrefs.SetInt("RateRemindLaterLogins", GameParameters.Instance.User.AmountMilestoneLogins);
		Hide();
		FlurryController.Instance.RateAppAlert(FlurryController.RateAppAlertAction.Later);
	}
	
	public void btn_rate_it_OnClick() {
		AudioController.Play("Btn_Back");
		PlayerPrefs.SetString("RateAppGameVersion", "1.0.7");
		switch (Application.platform) {
		    case RuntimePlatform.Android:
		        Application.OpenURL("market://details?id=YOUR_ANDROID_PACKAGE_ID");
				break;
		
		    case RuntimePlatform.IPhonePlayer:
		        Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID");
				break;
		}
		
		FlurryController.Instance.RateAppAlert(FlurryController.RateAppAlertAction.RateIt);
		
		Hide();
	}
	
	public bool IsRateAppPopupAvailable {
		get {
			User user = GameParameters.Instance.User;
			// Learn To Rate only if the last dance was completed with 3 stars
			if (user.LatestPerformanceStars != 3 || user.SelectedDance == null || user.isLoginBonusAvailable) {
				return false;
			}
			
			int userLevel = user.Level;
			int userLogins = user.AmountMilestoneLogins;
			if (userLevel >= 3 && userLogins >= 3) {
				int loginsWhenLastRemind = PlayerPrefs.GetInt("RateRemindLaterLogins", 0);
				// Example: if Later was pressed at 5 logins, the popup qualifies again at 8. With
				// no key saved, the default of 0 makes the first offer need 3 logins.
				if (user.AmountMilestoneLogins - loginsWhenLastRemind >= 3) {
					string gameVersion = PlayerPrefs.GetString("RateAppGameVersion", string.Empty);
					if (gameVersion == string.Empty || gameVersion != "1.0.7") {
						return true;
					}
				}
			}
			return false;
		}
	}
}
