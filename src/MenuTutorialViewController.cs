using UnityEngine;
using FENRIREX;

/// <summary>
/// One-time tutorial picture popup over a menu screen. The screen that opened it takes no input
/// until the popup is closed.
/// </summary>
public class MenuTutorialViewController : ViewController
{
	private ViewController callerViewController;

	public void ShowTutorial(string title, string subTitle, Texture2D image, ViewController caller)
	{
		AudioController.Play("Popup");

		callerViewController = caller;
		callerViewController.allowsUserInteraction = false;

		this.gameObject.SetActive(true);

		FindChildWithName<UILabel>("lbl_tutorial_title").text = title;
		FindChildWithName<UILabel>("lbl_tutorial_subtitle").text = subTitle;
		FindChildWithName<UITexture>("tex_tutorial_image").mainTexture = image;
	}

	private void btn_close_OnClick()
	{
		AudioController.Play("Btn_Back");

		callerViewController.allowsUserInteraction = true;
		this.gameObject.SetActive(false);
	}
}
