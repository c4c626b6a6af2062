using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

/// <summary>
/// Asks whether the tutorial robot is the one the player wants. Yes stores it on the server as the
/// starting robot and moves the tutorial on; No hides the popup and lets the screen that showed it
/// go back to editing.
/// </summary>
public class RobotAssemblyConfirmPopupViewController : ViewController
{
	public event System.Action OnNoPressed;

	/// <summary>
	/// The screen that showed the popup; it makes the transition to nextViewController.
	/// </summary>
	public ViewController transitioningViewController;
	/// <summary>
	/// The tutorial goes on to calibrate the audio before its first dance.
	/// </summary>
	public CalibrationViewController nextViewController;

	private List<string> partDataKeys;
	private bool noPressedBefore;
	private bool isHiding;
	private SpinnerPopupViewController spinner;

	public void Show(List<string> partDataKeys)
	{
		this.partDataKeys = partDataKeys;

		AudioController.Play("Popup");
		isHiding = false;
		gameObject.SetActive(true);

		UIPanel panel = GetComponent<UIPanel>();
		StartCoroutine(FadePanelRoutine(panel.alpha, 1f));
	}

	public void Hide()
	{
		isHiding = true;
		UIPanel panel = GetComponent<UIPanel>();
		StartCoroutine(FadePanelRoutine(panel.alpha, 0f));
	}

	public void btn_no_OnClick()
	{
		if (isHiding || spinner != null)
		{
			return;
		}

		AudioController.Play("Btn_Back");
		noPressedBefore = true;
		Hide();

		if (OnNoPressed != null)
		{
			OnNoPressed();
		}
	}

	public void btn_yes_OnClick()
	{
		if (isHiding || spinner != null)
		{
			return;
		}

		AudioController.Play("Btn_Forward");

		spinner = SpinnerPopupViewController.CreateSpinner();
		spinner.Show("SAVING");

		UserDAL.SetRobotStartConfiguration(partDataKeys, OnSetRobotStartConfiguration);
	}

	private void OnSetRobotStartConfiguration(Result result)
	{
		spinner.Hide();
		spinner = null;

		if (!result.Success)
		{
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			alert.ShowWithMessages("ERROR-14", "UPDATE FAILED", "ERROR", result.ErrorInfo.Message, delegate(AlertPopupViewController a)
			{
				a.Hide();
			});
			return;
		}

		// Reported as confirmed the first time only when No was never pressed.
		Singleton<FlurryController>.Instance.TutorialRobotConfiguration(!noPressedBefore, partDataKeys);
		Singleton<GameParameters>.Instance.User.UpdateUserData();

		Hide();
		transitioningViewController.TransitionToViewController(nextViewController, true);
	}
}
