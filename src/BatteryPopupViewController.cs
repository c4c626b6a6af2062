/*
 * Shows a popup offering to buy batteries. Show stores the two callbacks, activates the object,
 * fills the text from the game message whose key is messageKey and fades the panel in. The use and
 * cancel buttons each run their callback and then fade out. A fade-out only deactivates the
 * object, so the same instance can be shown again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FENRIREX;

public class BatteryPopupViewController : ViewController
{
	private System.Action buyBatteriesCallback;
	private System.Action onCancelCallback;

	private const string messageKey = "MESSE-6";

	public void Show(System.Action buyCallback, System.Action onCancel = null)
	{
		AudioController.Play("Popup");
		buyBatteriesCallback = buyCallback;
		onCancelCallback = onCancel;
		this.gameObject.SetActive(true);
		
		MessagesInfoDTO messageInfo = Singleton<GameParameters>.Instance.GameInfo.Messages.Find(m => m.Key == messageKey);

		// If no message has that key, the labels keep their prefab text; if one is found, all
		// three labels must exist.
		if (messageInfo != null) {
			UILabel messageLabel = this.FindChildWithName<UILabel>("lbl_battery_popup_message");
			UILabel titleLabel = this.FindChildWithName<UILabel>("lbl_battery_popup_title");
			UILabel typeLabel = this.FindChildWithName<UILabel>("lbl_battery_popup_type");

			messageLabel.text = messageInfo.Messages;
			titleLabel.text = messageInfo.AlertTitle;
			typeLabel.text = messageInfo.AlertSubTitle;
		}

		UIPanel panel = this.GetComponent<UIPanel>();
		// A fade-out still running is stopped (it would hide the popup at its end), and the fade
		// starts from the current alpha, so reopening during a fade-out reverses it smoothly.
		StopAllCoroutines();
		StartCoroutine(FadeRoutine(panel.alpha, 1.0f));
	}
	
	public void Hide()
	{
		var panel = GetComponent<UIPanel>();
		StartCoroutine(FadeRoutine(panel.alpha, 0.0f));
	}

	/// <summary>
	/// Progress is squared here too, so halfway through the 0.3 s the alpha has moved a quarter of
	/// the way.
	/// </summary>
	private IEnumerator FadeRoutine(float from, float to)
	{
		float fadeTime = 0.0f;
		float duration = 0.3f;

		var panel = GetComponent<UIPanel>();
		panel.alpha = from;

		while(fadeTime < duration)
		{
			fadeTime += Time.deltaTime;
			float progress = fadeTime / duration;
			progress = progress * progress;
			panel.alpha = Mathf.Lerp(from, to, progress);
			yield return 0;
		}

		panel.alpha = to;
		if(to <= 0.0f)
		{
			gameObject.SetActive(false);
		}
	}

	private void btn_use_OnClick()
	{
		if(buyBatteriesCallback != null)
		{
			// The callback runs before the fade-out starts. Both callbacks stay stored until the
			// next Show replaces them.
			buyBatteriesCallback();
		}
		Hide();
	}

	private void btn_cancel_OnClick()
	{
		if(onCancelCallback != null)
		{
			onCancelCallback();
		}
		Hide();
	}
}
