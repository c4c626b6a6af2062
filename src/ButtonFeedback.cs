/*
 * Plays sound effects for button outcomes announced through NotificationCenter: a good-press sound
 * when a button is touched or hit, and a bad-press sound when it is missed. Observers are added in
 * Start and removed in OnDestroy. Every sound is gated on the sound-effects preference, and the
 * good-press sound is also skipped on Android.
 */
using UnityEngine;

public class ButtonFeedback : MonoBehaviour
{
	
	public AudioClip clipButtonHitGood;
	public AudioClip clipButtonHitBad;

	private void Start()
	{
		NotificationCenter.AddObserver(ButtonInput.NotificationButtonTouched, OnButtonTouched);
		NotificationCenter.AddObserver(ButtonInput.NotificationButtonHit, OnButtonHit);
		NotificationCenter.AddObserver(ButtonInput.NotificationButtonMissed, OnButtonMissed);
	}
	
	private void OnDestroy()
	{
		// Undoes the three registrations made in Start so the notification center stops calling
		// into this destroyed component.
		NotificationCenter.RemoveObserver(this);
	}
	
	private void OnButtonTouched(Notification notification)
	{
		if (PlayerPrefs.GetInt("settings_soundfx_enabled", GameConstants.SoundFXDefault) == 1 && Application.platform != RuntimePlatform.Android) {
			AudioController.Play("goodButtonPress");
		}
	}
	
	private void OnButtonHit(Notification notification)
	{
		// Swipe buttons get no hit sound; if the data holds no Button, the cast yields null and
		// the sound still plays.
		Button button = notification.Data["button"] as Button;
		if(button != null && button.buttonType == Button.ButtonType.Swipe) {
			return;
		}
		
		if (PlayerPrefs.GetInt("settings_soundfx_enabled", GameConstants.SoundFXDefault) == 1 && Application.platform != RuntimePlatform.Android) {
			AudioController.Play("goodButtonPress");
		}
	}
	
	private void OnButtonMissed(Notification notification)
	{
		if (PlayerPrefs.GetInt("settings_soundfx_enabled", GameConstants.SoundFXDefault) == 1) {
			AudioController.Play("badButtonPress");
		}
	}
	
}
