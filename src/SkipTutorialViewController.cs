using System.Collections;
using UnityEngine;

/// <summary>
/// This handle class is a gui component which let the user skip to next dance phase during the tutorial
/// </summary>
public class SkipTutorialViewController : FENRIREX.ViewController
{
	#region Instance Variables

	/// <summary>
	/// Wheter the skip button is enabled or disabled
	/// </summary>
	private bool displayButton = false;

	/// <summary>
	/// A reference to the popup view controller managing the display of the pop up when
	/// the player wants to skip the tutorial while the game is playing
	/// </summary>
	public SkipTutorialPopupViewController skipPopup = null;

	/// <summary>
	/// A reference to the skip button gameobject
	/// </summary>
	private GameObject skipButton = null;

	private DanceScene danceScene;

	#endregion Instance Variables

	#region Properties

	/// <summary>
	/// Returns true if this view controller is visible, false otherwise
	/// </summary>
	public bool IsVisible
	{
		get { return this.displayButton; }
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Reserve some references to objects used by this handle class
	/// </summary>
	private void Start()
	{
		this.skipButton = FindChildWithName("button_skip_purple");

		if (this.skipButton != null)
		{
			this.skipButton.SetActive(Singleton<GameParameters>.Instance.User.SelectedDance.Genre == "TUTORIAL");
			this.displayButton = this.skipButton.activeSelf;
		}

		danceScene = GameObject.FindObjectOfType<DanceScene>();
		NotificationCenter.AddObserver("NotificationPhaseFinishedHideSkipButton", OnHideSkipbutton);
	}

	public override void OnDestroy() 
	{
		// This removes the observer registered in Start, so the notification no longer reaches a
		// destroyed object.
		NotificationCenter.RemoveObserver(this);
		base.OnDestroy();
	}

	/// <summary>
	/// Called when the Skip button is clicked; pauses the dance scene
	/// and shows the skip confirmation popup
	/// </summary>
	private void btn_skip_OnClick()
	{
		AudioController.Play("Btn_Forward");

		// Only if the dance is not paused
		if (!Dance.ActiveDance.IsPaused)
		{
			if (danceScene != null)
				danceScene.PauseSkip();

			if (this.skipPopup != null)
				this.skipPopup.Show();
		}
	}

	void OnHideSkipbutton(Notification notification)
	{
		HideSkipButton();
	}

	public void HideSkipButton()
	{
		// This guard stops a second fade from being started for a state that is already reached.
		if (!displayButton)
			return;

		Debug.Log("hiding skip");
		// The fade starts from the current alpha, so hiding in the middle of a fade-in does not
		// jump to full opacity.
		this.StartCoroutine(FadeRoutine(skipButton.GetComponent<UIPanel>().alpha, 0));
		this.displayButton = false;
	}

	public void ShowSkipButton()
	{
		if (displayButton)
			return;

		Debug.Log("showing skip");
		skipButton.SetActive(true);
		this.StartCoroutine(FadeRoutine(0, 1));
		this.displayButton = true;
	}

	IEnumerator FadeRoutine(float from, float to)
	{
		float fadeTime = 0;
		float duration = 0.3f;
		var panel = skipButton.GetComponent<UIPanel>();
		panel.alpha = from;
		while(fadeTime < duration)
		{
			fadeTime += Time.deltaTime;
			float progress = fadeTime/duration;
			// Squaring eases in. For example, at 0.15 s of 0.3 s the progress is 0.25, so a fade
			// from 1 to 0 is still at 0.75.
			progress *= progress;
			panel.alpha = Mathf.Lerp(from, to, progress);
			yield return 0;
		}

		// The loop can end with the alpha short of the target, so it is set exactly here.
		panel.alpha = to;
		// The button is deactivated only if no ShowSkipButton call has set the flag again during
		// the fade, so a show that interrupts a hide leaves it active.
		if (to <= 0 && !displayButton)
			skipButton.SetActive(false);
	}

	#endregion Methods
}
