using System;
using System.Collections;
using UnityEngine;
using FENRIREX;

/// <summary>
/// Popup with a progress bar and a cancel button, shown while something downloads; the cancel
/// callback decides when to hide it (with none, cancel hides it).
/// </summary>
public class LoadingPopupViewController : ViewController
{
	private string title = "LOADING";
	private string subTitle = "";
	private string progressFormat = "{0}%";
	private float progress = 0.0f;
	private Action onCancel;

	UILabel titleLabel;
	UILabel subTitleLabel;
	UILabel progressLabel;
	UIProgressBar progressBar;

	bool isHiding = false;

	/// <summary>
	/// 0 to 1; the label shows the floored percent through the progress format, e.g. 0.456 with
	/// "PROGRESS... {0}%" shows "PROGRESS... 45%".
	/// </summary>
	public float Progress
	{
		get
		{
			return progress;
		}
		set
		{
			progress = value;
			ApplyProgress();
		}
	}

	void Start()
	{
		titleLabel = FindChildWithName<UILabel>("lbl_loading_popup_title");
		subTitleLabel = FindChildWithName<UILabel>("lbl_loading_popup_type");
		progressLabel = FindChildWithName<UILabel>("lbl_loading_popup_progress");
		progressBar = FindChildWithName<UIProgressBar>("prg_loading_popup");
		// Values set before Start are applied now that the widgets are found.
		if(titleLabel != null)
		{
			titleLabel.text = title;
		}
		if(subTitleLabel != null)
		{
			subTitleLabel.text = subTitle;
		}
		ApplyProgress();
		cancelElement = FindChildWithName<InteractableElement>("btn_popup_cancel");
	}

	private void ApplyProgress()
	{
		if(progressBar != null)
		{
			progressBar.value = progress;
		}
		if(progressLabel != null)
		{
			progressLabel.text = string.Format(progressFormat, Mathf.FloorToInt(progress * 100));
		}
	}

	public void Show(string title, string progressFormat, string subTitle, Action onCancel)
	{
		this.title = title;
		this.progressFormat = progressFormat;
		this.subTitle = subTitle;
		this.onCancel = onCancel;
		progress = 0.0f;

		if(titleLabel != null)
		{
			titleLabel.text = title;
		}
		if(subTitleLabel != null)
		{
			subTitleLabel.text = subTitle;
		}
		ApplyProgress();

		AudioController.Play("Popup");

		isHiding = false;
		StartCoroutine(FadeRoutine(0.0f, 1.0f));
	}

	public void Hide()
	{
		isHiding = true;
		StartCoroutine(FadeRoutine(Panel.alpha, 0.0f));
	}

	/// <summary>
	/// Same eased 0.3 s fade as the other popups; a finished fade-out destroys the popup.
	/// </summary>
	private IEnumerator FadeRoutine(float from, float to)
	{
		float fadeTime = 0.0f;
		float duration = 0.3f;

		Panel.alpha = from;

		while(fadeTime < duration)
		{
			fadeTime += Time.deltaTime;
			float fadeProgress = fadeTime / duration;
			fadeProgress = fadeProgress * fadeProgress;
			Panel.alpha = Mathf.Lerp(from, to, fadeProgress);
			yield return 0;
		}

		Panel.alpha = to;
		if(to <= 0.0f)
		{
			gameObject.SetActive(false);
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	public void btn_popup_cancel_OnClick()
	{
		// Ignored while fading out, so a double tap cannot cancel twice.
		if(isHiding)
		{
			return;
		}

		AudioController.Play("Btn_Back");

		if(onCancel != null)
		{
			onCancel();
		}
		else
		{
			Hide();
		}
	}

	public static LoadingPopupViewController CreatePopup()
	{
		var uiRoot = GameObject.Find("UI Root");
		Transform parentTransform = null;
		if(uiRoot != null)
		{
			parentTransform = uiRoot.transform.GetChild(0);
		}
		var prefab = Resources.Load<LoadingPopupViewController>("Prefabs/LoadingPopup");
		var screen = UnityEngine.Object.Instantiate(prefab) as LoadingPopupViewController;
		screen.transform.parent = parentTransform;
		screen.transform.localScale = Vector3.one;
		return screen;
	}
}
