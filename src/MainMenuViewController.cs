using System.Collections;
using UnityEngine;

/// <summary>
/// The main menu's own panel and the root of the MainMenu scene. On load it opens the panel that
/// MenuPanelController was asked for (or stays on itself), shows the menu title the panels post,
/// and shows the server's news once per session.
/// </summary>
public class MainMenuViewController : FENRIREX.ViewController
{
	/// <summary>
	/// The panel shown last; each panel sets itself here when it transitions in.
	/// </summary>
	public static FENRIREX.ViewController currentActivePanel;

	public SongSelectionViewController songSelectionViewController;
	public BattleViewController battleViewController;
	public StoreMenuViewController storeMenuViewController;
	public StoreViewController storeViewController;
	public JunkyardViewController junkyardViewController;
	public RobotAssemblyViewController robotAssemblyViewController;
	public SettingsViewController settingsViewController;
	public TutorialFlowLoginBonusViewController tutorialFlowLoginBonusViewController;

	private UILabel menuTitleLabel;

	private static bool newsShown = false;

	void Start()
	{
		NotificationCenter.AddObserver("NotificationSetMenuTitle", OnSetMenuTitle);

		menuTitleLabel = FindChildWithName<UILabel>("lbl_menu_title");

		// The choice is used once; screens that go back to the menu without setting it land on
		// the main panel.
		MenuPanelController.MenuPanel menuPanel = MenuPanelController.CurrentMenuPanel;
		MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Main);

		switch (menuPanel)
		{
		case MenuPanelController.MenuPanel.Solo:
			songSelectionViewController.SetSongSelectMode();
			songSelectionViewController.backViewController = this;
			TransitionToViewController(songSelectionViewController, false);
			break;
		case MenuPanelController.MenuPanel.Battle:
			battleViewController.backViewController = this;
			TransitionToViewController(battleViewController, false);
			break;
		case MenuPanelController.MenuPanel.MoreBatteries:
			storeViewController.scrollToCategory = "BATTERIES";
			storeViewController.backViewController = this;
			TransitionToViewController(storeViewController, false);
			break;
		case MenuPanelController.MenuPanel.BoxSpace:
			storeViewController.scrollToCategory = "BOXSPACE";
			storeViewController.backViewController = this;
			TransitionToViewController(storeViewController, false);
			break;
		case MenuPanelController.MenuPanel.Junkyard:
			junkyardViewController.backViewController = this;
			TransitionToViewController(junkyardViewController, false);
			break;
		default:
			// The first visit of a login day claims the login bonus, which then comes back here.
			if (Singleton<GameParameters>.Instance.User.isLoginBonusAvailable)
			{
				tutorialFlowLoginBonusViewController.loginBonusViewController.backViewController = this;
				TransitionToViewController(tutorialFlowLoginBonusViewController, false);
			}
			else
			{
				WillTransitionIn();
			}
			break;
		}

		// News is asked for once per session; offline the call never answers and nothing shows.
		if (!newsShown)
		{
			NewsDAL.GetNewsInfo(OnNewsInfo);
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		NotificationCenter.RemoveObserver(this);
	}

	protected override void WillTransitionIn()
	{
		base.WillTransitionIn();

		Hashtable menuTitleArguments = new Hashtable();
		menuTitleArguments.Add("title", "MAIN MENU");
		NotificationCenter.PostNotification("NotificationSetMenuTitle", this, menuTitleArguments);
		currentActivePanel = this;

		Hashtable menuArgs = new Hashtable();
		menuArgs.Add("room", RoomsController.RoomType.Room_Main);
		NotificationCenter.PostNotification("NotificationRoomSetRoom", this, menuArgs);
	}

	private void OnSetMenuTitle(Notification notification)
	{
		if (menuTitleLabel != null)
		{
			menuTitleLabel.text = notification.Data["title"] as string;
		}
	}

	/// <summary>
	/// The news payload is the URL of the current news page; an empty one means there is no news.
	/// </summary>
	private void OnNewsInfo(Result result)
	{
		if (!result.Success)
		{
			return;
		}

		string newsURL = result.GetData<string>();
		if (!string.IsNullOrEmpty(newsURL))
		{
			newsShown = true;
			NewsPopupController.ShowNewsPopup(newsURL);
		}
	}

	#region Buttons

	public void btn_solo_OnClick()
	{
		AudioController.Play("Btn_Forward");
		songSelectionViewController.SetSongSelectMode();
		songSelectionViewController.backViewController = this;
		TransitionToViewController(songSelectionViewController, true);
	}

	public void btn_battle_OnClick()
	{
		AudioController.Play("Btn_Forward");
		battleViewController.backViewController = this;
		TransitionToViewController(battleViewController, true);
	}

	public void btn_store_OnClick()
	{
		AudioController.Play("Btn_Forward");
		storeMenuViewController.backViewController = this;
		TransitionToViewController(storeMenuViewController, true);
	}

	public void btn_robot_OnClick()
	{
		AudioController.Play("Btn_Forward");
		robotAssemblyViewController.backViewController = this;
		TransitionToViewController(robotAssemblyViewController, true);
	}

	public void btn_settings_OnClick()
	{
		AudioController.Play("Btn_Forward");
		settingsViewController.backViewController = this;
		TransitionToViewController(settingsViewController, true);
	}

	public void btn_help_OnClick()
	{
		AudioController.Play("Btn_Forward");
		NewsPopupController.ShowHelpPopup(GameConstants.HelpURL);
	}

	/// <summary>
	/// Opens the fan page in the Facebook app when it is installed, else in the browser.
	/// </summary>
	public void btn_fan_page_OnClick()
	{
		AudioController.Play("Btn_Forward");
		Singleton<FlurryController>.Instance.RDPFanPagePressed();
		if (ApplicationUtilities.CanOpenURL(GameConstants.FacebookFanPageProfile))
		{
			ApplicationUtilities.OpenURL(GameConstants.FacebookFanPageProfile);
		}
		else
		{
			Application.OpenURL(GameConstants.FacebookFanPageURL);
		}
	}

	#endregion
}
