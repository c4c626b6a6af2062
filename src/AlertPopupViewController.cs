/*
 * Runs a modal alert popup built from a prefab. CreatePopup instantiates it under the first child
 * of "UI Root". Show fills in the text, subscribes the optional callback, plays a sound and fades
 * the panel in. The OK button either raises OKClicked or hides the popup, and Hide fades it out
 * and then destroys the object. The text properties cache their values, so text can be set before
 * Start finds the labels, and Start then copies the cached text into them.
 */
using System;
using System.Collections;
using UnityEngine;
using FENRIREX;

public class AlertPopupViewController : ViewController
{
	
	public delegate void AlertPopupButtonDelegate(AlertPopupViewController alert);
	/// <summary>
	/// Once any handler is subscribed, an OK press calls the handlers instead of hiding, so a
	/// handler must call Hide itself if the popup should close.
	/// </summary>
	public event AlertPopupButtonDelegate OKClicked;

	/// <summary>
	/// These fields keep the text while the labels are not yet found; before Start runs, a setter
	/// only stores the value.
	/// </summary>
	private string title = "TITLE";
	private string subTitle = "SUBTITLE";
	private string message = "No message supplied.";

	public object customData = null;

	UILabel titleLabel;
	UILabel subTitleLabel;
	UILabel messageLabel;

	/// <summary>
	/// Hide sets this and Show clears it; while it is set, OK clicks are ignored so a fading-out
	/// popup cannot run its callback again.
	/// </summary>
	bool isHiding = false;

	public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
			if(titleLabel != null)
			{
				titleLabel.text = title;
			}
		}
	}

	public string SubTitle
	{
		get
		{
			return subTitle;
		}
		set
		{
			subTitle = value;
			if(subTitleLabel != null)
			{
				subTitleLabel.text = subTitle;
			}
		}
	}

	public string Message
	{
		get
		{
			return message;
		}
		set
		{
			message = value;
			if(messageLabel != null)
			{
				messageLabel.text = message;
			}
		}
	}

	void Start()
	{
		// Labels are looked up by child name; a missing label leaves that text unshown without an
		// error.
		titleLabel = FindChildWithName<UILabel>("lbl_alert_popup_title");
		subTitleLabel = FindChildWithName<UILabel>("lbl_alert_popup_type");
		messageLabel = FindChildWithName<UILabel>("lbl_alert_popup_message");
		if(titleLabel != null)
		{
			titleLabel.text = title;
		}
		if(subTitleLabel != null)
		{
			subTitleLabel.text = subTitle;
		}
		if(messageLabel != null)
		{
			messageLabel.text = message;
		}
		cancelElement = FindChildWithName<InteractableElement>("btn_popup_ok");
	}

	public void SetBackgroundDimmingEnabled(bool enabled)
	{
		// Transform.FindChild looks only at direct children; if there is no child named "Texture",
		// the call does nothing.
		var texture = this.transform.FindChild("Texture");
		if(texture == null)
		{
			return;
		}
		texture.gameObject.SetActive(enabled);
	}

	/// <summary>
	/// Null or empty arguments keep the current text, which is either the default or what was set
	/// earlier. Each call with a callback adds another subscription, so the same callback passed
	/// twice runs twice per click.
	/// </summary>
	public void Show(string title, string subTitle, string message, AlertPopupButtonDelegate callback)
	{
		if(!string.IsNullOrEmpty(title))
		{
			Title = title;
		}
		if(!string.IsNullOrEmpty(subTitle))
		{
			SubTitle = subTitle;
		}
		if(!string.IsNullOrEmpty(message))
		{
			Message = message;
		}

		if(callback != null)
		{
			OKClicked += callback;
		}
		
		AudioController.Play("Popup");
		
		isHiding = false;
		StartCoroutine(FadeRoutine(0.0f, 1.0f));
	}

	public void Hide()
	{
		isHiding = true;
		var panel = GetComponent<UIPanel>();
		// The fade starts from the panel's current alpha, so hiding part-way through the fade-in
		// does not jump.
		StartCoroutine(FadeRoutine(panel.alpha, 0.0f));
	}

	/// <summary>
	/// The fade is eased by squaring progress, so at 0.15 s of 0.3 s progress is 0.5 squared, 0.25.
	/// The last frame can overshoot, so the alpha is snapped to the target afterwards. A fade to
	/// zero deactivates and destroys the popup.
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
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	public void btn_popup_ok_OnClick()
	{
		if(isHiding)
		{
			return;	
		}
		
		AudioController.Play("Btn_Back");

		if(OKClicked != null)
		{
			OKClicked(this);
		} else
		{
			Hide();
		}
	}

	/// <summary>
	/// If "UI Root" is absent, the parent is null and the popup sits at the scene root. Scale is
	/// reset because reparenting keeps world scale. The caller must still call Show.
	/// </summary>
	public static AlertPopupViewController CreatePopup()
	{
		var uiRoot = GameObject.Find("UI Root");
		Transform parentTransform = null;
		if(uiRoot != null)
		{
			parentTransform = uiRoot.transform.GetChild(0);
		}
		var prefab = Resources.Load<AlertPopupViewController>("Prefabs/AlertPopup");
		var screen = UnityEngine.Object.Instantiate(prefab) as AlertPopupViewController;
		screen.transform.parent = parentTransform;
		screen.transform.localScale = Vector3.one;
		return screen;
	}
}
