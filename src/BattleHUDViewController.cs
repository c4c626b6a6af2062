/*
 * Drives the in-battle overlay: the player names, a "current of total" section counter, the winner
 * icon, the pause and quit panels, and a 3-2-1-Go countdown. Start looks up the widgets by name,
 * hides them and registers the countdown handlers with NotificationCenter, and OnDestroy
 * unregisters them. The battle scene calls the public Show, Hide and Update methods, and learns
 * about pause and continue clicks through two events. cancelElement is moved between the pause and
 * continue buttons as the pause panel opens and closes.
 */
using UnityEngine;

public class BattleHUDViewController : FENRIREX.ViewController
{
	/// <summary>
	/// For example, ShowDanceSection(5, 2) shows "2 of 5".
	/// </summary>
	private const string danceSectionFormat = "{0} of {1}";

	private UISprite count1Sprite;
	private UISprite count2Sprite;
	private UISprite count3Sprite;
	private UISprite countGoSprite;
	private UISprite pauseButton;
	private UIPanel danceSectionPanel;
	private UIWidget playerNamePanel;
	private UIPanel opponentNamePanel;
	private UIPanel pausePanel;
	private UIPanel quitPanel;
	private UISprite playerWinIcon;
	private UISprite opponentWinIcon;
	private UILabel playerNameLabel;
	private UILabel opponentNameLabel;
	private UILabel danceSectionLabel;

	/// <summary>
	/// Saved by ShowDanceSection so that UpdateDanceSection only needs the current section. It
	/// stays 0 until then, so an earlier update would show "3 of 0".
	/// </summary>
	private int maxSections;

	/// <summary>
	/// Seconds the Go sprite stays visible before DisableCountdownSprites hides every countdown
	/// sprite.
	/// </summary>
	public float goWaitTime = 1f;

	public event System.Action OnPausePressed;
	public event System.Action OnContinuePressed;

	/// <summary>
	/// Each countdown property looks its sprite up lazily and tries again on every access while the
	/// lookup returns null. This is why the countdown handlers check for null.
	/// </summary>
	private UISprite Count1Sprite
	{
		get
		{
			if (count1Sprite == null)
			{
				count1Sprite = FindChildWithName<UISprite>("img_count1");
			}

			return count1Sprite;
		}
	}

	private UISprite Count2Sprite
	{
		get
		{
			if (count2Sprite == null)
			{
				count2Sprite = FindChildWithName<UISprite>("img_count2");
			}
			
			return count2Sprite;
		}
	}

	private UISprite Count3Sprite
	{
		get
		{
			if (count3Sprite == null)
			{
				count3Sprite = FindChildWithName<UISprite>("img_count3");
			}
			
			return count3Sprite;
		}
	}

	private UISprite CountGoSprite
	{
		get
		{
			if (countGoSprite == null)
			{
				countGoSprite = FindChildWithName<UISprite>("img_go");
			}
			
			return countGoSprite;
		}
	}
	
	/// <summary>
	/// The public methods use the fields found here, so they need Start to have run first.
	/// </summary>
	void Start () {
		pauseButton = FindChildWithName<UISprite>("btn_pause_game");
		danceSectionPanel = FindChildWithName<UIPanel>("ingame_dance_section_panel");
		playerNamePanel = FindChildWithName<UIWidget>("player_name");
		opponentNamePanel = FindChildWithName<UIPanel>("ingame_opponent_name_panel");
		pausePanel = FindChildWithName<UIPanel>("PausePanel");
		quitPanel = FindChildWithName<UIPanel>("QuitPanel");
		playerWinIcon = FindChildWithName<UISprite>("img_ingame_player_win_icon");
		opponentWinIcon = FindChildWithName<UISprite>("img_ingame_opponent_win_icon");
		playerNameLabel = FindChildWithName<UILabel>("lbl_player_name");
		opponentNameLabel = FindChildWithName<UILabel>("lbl_opponent_name");
		danceSectionLabel = FindChildWithName<UILabel>("lbl_dance_section");

		// Must set these objects to inactive after finding them
		Count1Sprite.gameObject.SetActive(false);
		Count2Sprite.gameObject.SetActive(false);
		Count3Sprite.gameObject.SetActive(false);
		CountGoSprite.gameObject.SetActive(false);
		pauseButton.gameObject.SetActive(false);
		danceSectionPanel.gameObject.SetActive(false);
		playerNamePanel.gameObject.SetActive(false);
		opponentNamePanel.gameObject.SetActive(false);
		pausePanel.gameObject.SetActive(false);
		quitPanel.gameObject.SetActive(false);
		playerWinIcon.gameObject.SetActive(false);
		opponentWinIcon.gameObject.SetActive(false);

		NotificationCenter.AddObserver("NotificationPhaseCountdown3", CountDown3);
		NotificationCenter.AddObserver("NotificationPhaseCountdown2", CountDown2);
		NotificationCenter.AddObserver("NotificationPhaseCountdown1", CountDown1);
		NotificationCenter.AddObserver("NotificationPhaseCountdownGo", CountDownGo);

		// The pause button starts out as cancelElement. btn_pause_game_OnClick moves it to the
		// continue button and btn_continue_OnClick moves it back.
		this.cancelElement = FindChildWithName<FENRIREX.InteractableElement>("btn_pause_game");

		// The restart button is hidden and the quit and continue buttons are moved to fixed local
		// x positions (154 and 310). Each step is skipped when its object is not found.
		GameObject restartObj = FindChildWithName("button_restart");
		if (restartObj != null)
		{
			restartObj.SetActive(false);
		}

		Transform quitTransform = FindChildWithName<Transform>("btn_quit");
		if (quitTransform != null)
		{
			quitTransform.localPosition = new Vector3(154, 0, 0);
		}

		Transform continueTransform = FindChildWithName<Transform>("btn_continue");
		if (continueTransform != null)
		{
			continueTransform.localPosition = new Vector3(310, 0, 0);
		}
	}

	public override void OnDestroy()
	{
		// Removes this object's notification observers before the base class teardown.
		NotificationCenter.RemoveObserver(this);

		base.OnDestroy();

	}

	public void ShowNames(string playerName, string opponentName)
	{
		playerNameLabel.text = playerName;
		opponentNameLabel.text = opponentName;

		playerNamePanel.gameObject.SetActive(true);
		opponentNamePanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows at most one win icon. None hides both, and any other value leaves them unchanged.
	/// </summary>
	public void UpdateWinIcon(BattleScene.WinningPlayer winningPlayer)
	{
		if (winningPlayer == BattleScene.WinningPlayer.Current)
		{
			playerWinIcon.gameObject.SetActive(true);
			opponentWinIcon.gameObject.SetActive(false);
		}
		else if (winningPlayer == BattleScene.WinningPlayer.Opponent)
		{
			opponentWinIcon.gameObject.SetActive(true);
			playerWinIcon.gameObject.SetActive(false);
		}
		else if (winningPlayer == BattleScene.WinningPlayer.None)
		{
			opponentWinIcon.gameObject.SetActive(false);
			playerWinIcon.gameObject.SetActive(false);
		}
	}

	public void HideNames()
	{
		playerNamePanel.gameObject.SetActive(false);
		opponentNamePanel.gameObject.SetActive(false);
	}

	public void ShowDanceSection(int maxSections, int currentSection)
	{
		this.maxSections = maxSections;
		danceSectionLabel.text = string.Format(danceSectionFormat, currentSection, maxSections);
		danceSectionPanel.gameObject.SetActive(true);
		pauseButton.gameObject.SetActive(true);
	}

	public void UpdateDanceSection(int currentSection)
	{
		danceSectionLabel.text = string.Format(danceSectionFormat, currentSection, maxSections);
	}

	public void HideDanceSection()
	{
		danceSectionPanel.gameObject.SetActive(false);
		pauseButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the names, section counter and pause button and shows the pause panel. It raises no
	/// event, and btn_continue_OnClick reverses each of these changes.
	/// </summary>
	public void GamePaused()
	{
		playerNamePanel.gameObject.SetActive(false);
		opponentNamePanel.gameObject.SetActive(false);
		danceSectionPanel.gameObject.SetActive(false);
		pauseButton.gameObject.SetActive(false);
		pausePanel.gameObject.SetActive(true);

	}
	
	/// <summary>
	/// Does not open the pause panel itself. It only moves cancelElement to the continue button
	/// when one exists and raises OnPausePressed.
	/// </summary>
	public void btn_pause_game_OnClick()
	{
		if (FindChildWithName<FENRIREX.InteractableElement>("btn_continue") != null)
		{
			this.cancelElement = FindChildWithName<FENRIREX.InteractableElement>("btn_continue");
		}

		if(OnPausePressed != null)
			OnPausePressed();
	}

	/// <summary>
	/// Restores the HUD hidden by GamePaused, points cancelElement back at the pause button, then
	/// raises OnContinuePressed.
	/// </summary>
	public void btn_continue_OnClick()
	{
		this.cancelElement = FindChildWithName<FENRIREX.InteractableElement>("btn_pause_game");
		playerNamePanel.gameObject.SetActive(true);
		opponentNamePanel.gameObject.SetActive(true);
		danceSectionPanel.gameObject.SetActive(true);
		pauseButton.gameObject.SetActive(true);
		pausePanel.gameObject.SetActive(false);

		if(OnContinuePressed != null)
			OnContinuePressed();
	}

	/// <summary>
	/// Quit flow: Quit swaps the pause panel for a confirmation panel, No swaps back, and Yes loads
	/// the main menu loading scene.
	/// </summary>
	public void btn_quit_OnClick()
	{
		pausePanel.gameObject.SetActive(false);
		quitPanel.gameObject.SetActive(true);
	}

	public void btn_no_OnClick()
	{
		quitPanel.gameObject.SetActive(false);
		pausePanel.gameObject.SetActive(true);
	}

	public void btn_yes_OnClick()
	{
		quitPanel.gameObject.SetActive(false);
		MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Main);
		Application.LoadLevelAsync("MainMenuLoadingScene");
	}

	// Countdown animation start
	private void CountDown3(Notification notification)
	{
		if (Count3Sprite != null)
		{
			Count3Sprite.gameObject.SetActive(true);
		}
	}
	
	private void CountDown2(Notification notification)
	{
		if (Count3Sprite != null)
		{
			Count3Sprite.gameObject.SetActive(false);
		}

		if (Count2Sprite != null)
		{
			Count2Sprite.gameObject.SetActive(true);
		}
	}
	
	private void CountDown1(Notification notification)
	{
		if (Count3Sprite != null)
		{
			Count3Sprite.gameObject.SetActive(false);
		}
		
		if (Count2Sprite != null)
		{
			Count2Sprite.gameObject.SetActive(false);
		}

		if (Count1Sprite != null)
		{
			Count1Sprite.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Invoke calls DisableCountdownSprites by name after goWaitTime seconds, so renaming that
	/// method without updating the string would stop the timed hiding.
	/// </summary>
	private void CountDownGo(Notification notification)
	{
		if (Count3Sprite != null)
		{
			Count3Sprite.gameObject.SetActive(false);
		}
		
		if (Count2Sprite != null)
		{
			Count2Sprite.gameObject.SetActive(false);
		}
		
		if (Count1Sprite != null)
		{
			Count1Sprite.gameObject.SetActive(false);
		}

		if (CountGoSprite != null)
		{
			CountGoSprite.gameObject.SetActive(true);
		}

		Invoke("DisableCountdownSprites", goWaitTime);
	}

	private void DisableCountdownSprites()
	{
		if (Count3Sprite != null)
		{
			Count3Sprite.gameObject.SetActive(false);
		}
		
		if (Count2Sprite != null)
		{
			Count2Sprite.gameObject.SetActive(false);
		}
		
		if (Count1Sprite != null)
		{
			Count1Sprite.gameObject.SetActive(false);
		}

		if (CountGoSprite != null)
		{
			CountGoSprite.gameObject.SetActive(false);
		}
	}
}
