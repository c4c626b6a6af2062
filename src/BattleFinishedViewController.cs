/*
 * Runs the results screen shown after a battle and lets the player go on to the menu, to the next
 * waiting battle or to a rematch. Start shows a spinner and requests the user's battle list.
 * OnGetUserBattleList filters that list, keeps the first remaining battle as nextBattle and
 * enables the next-battle button. A next-battle click checks that the song is on the device,
 * asking to download it if not. StartBattle then fetches both replays, and GetReplaysListCallback
 * loads the battle scene only when both are found. The list callback reads currentBattle, so Show
 * has to run before the list arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BattleFinishedViewController : FENRIREX.ViewController
{
	/// <summary>
	/// Non-null while a spinner from ShowSpinner is on screen, so ShowSpinner does nothing while
	/// one is already open. HideSpinner clears it back to null.
	/// </summary>
	SpinnerPopupViewController spinner;
	/// <summary>
	/// Set once the player agrees to download the next song, so the replay callbacks know to switch
	/// DownloadDanceWhileLoading back off when the battle cannot start.
	/// </summary>
	bool downloadNextDance = false;
	/// <summary>
	/// Battle that was just played, set by Show. It is left out of the next-battle candidates and
	/// supplies the opponent and dance for a rematch.
	/// </summary>
	Battle currentBattle;
	/// <summary>
	/// First waiting battle after sorting, or null when none qualifies. btn_next_battle_OnClick
	/// returns early on null.
	/// </summary>
	BattleDTO nextBattle;

	/// <summary>
	/// Alert popups are added here when shown, and most of their dismiss handlers remove them
	/// again.
	/// </summary>
	List<AlertPopupViewController> openPopups = new List<AlertPopupViewController>();

	void Start()
	{
		ShowSpinner("LOADING");
	
		// The spinner shown above stays up until OnGetUserBattleList hides it.
		BattleDAL.GetUserBattleList(Singleton<GameParameters>.Instance.User.ID, OnGetUserBattleList, true);
	}

	/// <summary>
	/// Dims the next-battle button to alpha 0.6 and turns off its collider, so it has to run before
	/// the list callback re-enables the button. The rematch button is only switched on when
	/// danceFinished is true and is otherwise left as it is.
	/// </summary>
	public void Show(Battle battle, bool danceFinished = false)
	{
		UISprite nextBattleButton = FindChildWithName<UISprite>("btn_next_battle");

		nextBattleButton.color = new Color(1f, 1f, 1f, 0.6f);
		nextBattleButton.collider.enabled = false;

		if (danceFinished)
		{
			// Rematch is offered only when the dance was actually finished.
			UISprite rematchButton = FindChildWithName<UISprite>("btn_rematch");
		
			rematchButton.color = new Color(1f, 1f, 1f, 1f);
			rematchButton.collider.enabled = true;
		}

		currentBattle = battle;

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Keeps only battles that still need the user's move, then picks one by sort order. On failure
	/// it shows an error and leaves the next-battle button disabled with nextBattle unchanged.
	/// </summary>
	void OnGetUserBattleList(Result result)
	{

		HideSpinner();

		if (result.Success)
		{
			List<BattleDTO> battlesWaiting = new List<BattleDTO>();
			List<BattleDTO> battles = new List<BattleDTO>(result.GetData<BattleDTO[]>());
			
			// An empty list returns at once, so the button stays dimmed and nextBattle keeps its
			// old value.
			if(battles.Count == 0)
			{
				return;
			}

			foreach(BattleDTO battle in battles)
			{
				BattlePlayerDTO currentPlayer = battle.Players.FirstOrDefault(p => p.PlayerID == Singleton<GameParameters>.Instance.User.ID);

				// A finished battle whose prize was already awarded needs nothing more from the
				// player.
				if(currentPlayer.PrizedAwarded && battle.State == BattleStateDTO.Finished)
				{
					continue;
				}

				if(battle.State == BattleStateDTO.Challenged)
				{
					continue;
				}
				else if(battle.State == BattleStateDTO.Deleted || battle.State == BattleStateDTO.Rejected || battle.State == BattleStateDTO.Surrendered)
				{
					continue;
				}
				else if(!battle.IsCurrentPlayerTurn())
				{
					continue;
				}
				else if(battle.Id == currentBattle.BattleID)
				{
					continue;
				}

				battlesWaiting.Add(battle);
			}

			// Sorts with the default comparer for BattleDTO, which needs BattleDTO to be
			// comparable. Whatever that comparison ranks first ends up at index 0 and becomes
			// nextBattle.
			battlesWaiting.Sort();

			if(battlesWaiting.Count > 0)
			{
				UISprite nextBattleButton = FindChildWithName<UISprite>("btn_next_battle");

				nextBattleButton.color = new Color(1f, 1f, 1f, 1f);
				nextBattleButton.collider.enabled = true;

				nextBattle = battlesWaiting[0];
			}
			else
			{
				nextBattle = null;
			}
		}
		else
		{
			AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
			openPopups.Add(popup);
			popup.ShowWithMessages("ERROR-7", "Info", "Error", "Battle information could not be retrieved", delegate(AlertPopupViewController alert)
			{
				alert.Hide();
				alert = null;
			});
		}
	}

	/// <summary>
	/// Stops the result music, hides this screen's panels and loads the menu loading scene with the
	/// Main panel selected. btn_battle_OnClick does the same but selects the Battle panel.
	/// </summary>
	void btn_menu_OnClick()
	{
		AudioController.Stop("FinalResultScreen");
		AudioController.Play("Btn_Forward");
		SetPanelsActive(false);
		MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Main);
		Application.LoadLevelAsync("MainMenuLoadingScene");
	}

	void btn_battle_OnClick()
	{
		AudioController.Stop("FinalResultScreen");
		AudioController.Play("Btn_Forward");
		SetPanelsActive(false);
		MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.Battle);
		Application.LoadLevelAsync("MainMenuLoadingScene");
	}


	/// <summary>
	/// Sounds play even when there is no next battle. The panels are hidden only when there is one
	/// to start.
	/// </summary>
	void btn_next_battle_OnClick()
	{
		AudioController.Stop("FinalResultScreen");
		AudioController.Play("Btn_Forward");

		if(nextBattle == null)
			return;

		SetPanelsActive(false);

		CheckSongAsset(nextBattle);
	}

	/// <summary>
	/// Looks up the dance by comparing the string form of its numeric ID with the battle's DanceID.
	/// If no dance matches, it logs an error and shows the panels again, so the screen stays
	/// usable.
	/// </summary>
	private void CheckSongAsset(BattleDTO battleDTO)
	{
		DanceInfoDTO danceFromNextBattleDTO = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(d => d.ID.ToString() == battleDTO.DanceID);

		if (danceFromNextBattleDTO == null)
		{
			Debug.LogError(string.Format("No dance found with battle danceID {0}", battleDTO.DanceID));
			SetPanelsActive(true);
			return;
		}

		if (IsSongDownloaded(danceFromNextBattleDTO))
		{
			StartBattle(battleDTO);
		}
		else
		{
			ConfirmPopupViewController popup = ConfirmPopupViewController.CreatePopup();

			popup.ShowWithMessages(
				"MESSE-19",
				"Download Song",
				"Confirm",
				"The next song has not been downloaded yet. Do you want to download the next song and continue?",
				delegate(ConfirmPopupViewController confirm)
				{
					confirm.Hide();

					downloadNextDance = true;					
					Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading = true;

					AudioController.Play("StartDance");
					// Passes the nextBattle field rather than battleDTO. The only caller passes
					// nextBattle, so both refer to the same battle.
					StartBattle(nextBattle); 
				},
				delegate(ConfirmPopupViewController confirm)
				{
					confirm.Hide();
					// No spinner is opened on this path, so HideSpinner just returns because the
					// field is null.
					HideSpinner();
					SetPanelsActive(true);
				}
			);
		}
	}

	/// <summary>
	/// Returns true for dance ID 1 without any lookup. For any other dance it needs an entry in
	/// AssetBundlesList with the dance's AssetBundle name that can be loaded from cache. A missing
	/// entry gives false.
	/// </summary>
	internal static bool IsSongDownloaded(DanceInfoDTO dance)
	{
		// The practice song is available without downloading (in case you don't have an internet connection)
		if (dance.ID == 1)
		{
			return true;
		}

		AssetBundleDTO assetBundleDTO = Singleton<GameParameters>.Instance.AssetBundlesList.Find(a => a.Name == dance.AssetBundle);

		if (assetBundleDTO == null)
		{
			return false;
		}

		if (Singleton<AssetBundles>.Instance.CanAssetBundleLoadedFromCache(assetBundleDTO))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads Players[0] and Players[1], so the DTO needs at least two players. The battle is stored
	/// in GameParameters before the request because GetReplaysListCallback reads it from there.
	/// </summary>
	private void StartBattle(BattleDTO battleDTO)
	{
		Battle battle = new Battle(battleDTO);

		List<string> replayIDs = new List<string>();
		replayIDs.Add (battleDTO.Players [0].ReplayID);
		replayIDs.Add (battleDTO.Players [1].ReplayID);

		Singleton<GameParameters>.Instance.CurrentBattle = battle;

		ReplayDAL.GetReplaysList(replayIDs, GetReplaysListCallback);
	}

	/// <summary>
	/// Matches the returned replays to the player and the opponent by ReplayID and sets the
	/// selected difficulty and dance. It loads the battle scene only when both replays are found. A
	/// missing replay or a failed request shows the same error and shows the panels again once the
	/// popup is dismissed.
	/// </summary>
	void GetReplaysListCallback(Result result)
	{		
		if(result.Success)
		{
			ReplayDTO[] replays = result.GetData<ReplayDTO[]>();

			Battle battle = Singleton<GameParameters>.Instance.CurrentBattle;

			battle.playerReplay = replays.FirstOrDefault(r => r.Id == battle.GetPlayer().ReplayID);
			battle.opponentReplay = replays.FirstOrDefault(r => r.Id == battle.GetOpponent().ReplayID);

			Singleton<GameParameters>.Instance.User.SelectedDifficulty = battle.DanceDifficulty;
			Singleton<GameParameters>.Instance.User.SelectedDance = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(d => d.ID.ToString() == battle.DanceID);
			Singleton<GameParameters>.Instance.CurrentBattle = battle;

			if(battle.playerReplay != null && battle.opponentReplay != null)
			{
				Application.LoadLevelAsync("BattleSceneLoadingScene");
			}
			else
			{				
				HideSpinner();

				if (downloadNextDance)
				{
					Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading = false;
				}

				AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
				openPopups.Add(popup);

				popup.ShowWithMessages("ERROR-9", "Info", "Error", "Replays couldn't be downloaded", delegate(AlertPopupViewController alert) 
				{
					alert.Hide();
					
					if(openPopups.Contains(alert))
						openPopups.Remove(alert);

					SetPanelsActive(true);
					
				});
			}
		}
		else
		{
			HideSpinner ();

			if (downloadNextDance)
			{
				Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading = false;
			}

			AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
			openPopups.Add(popup);
			
			popup.ShowWithMessages("ERROR-9", "Info", "Error", "Replays couldn't be downloaded", delegate(AlertPopupViewController alert) 
			{
				alert.Hide();
				
				if(openPopups.Contains(alert))
					openPopups.Remove(alert);

				SetPanelsActive(true);
				
			});
		}
	}

	/// <summary>
	/// The rematch button is dimmed and disabled while the request is pending, so it cannot be sent
	/// twice. Only the generic-failure branch of RequestRematchCallback enables it again.
	/// </summary>
	void btn_rematch_OnClick()
	{
		AudioController.Stop("FinalResultScreen");
		AudioController.Play("Btn_Forward");

		UISprite rematch = FindChildWithName<UISprite>("btn_rematch");
		
		rematch.color = new Color(1f, 1f, 1f, 0.6f);
		rematch.collider.enabled = false;

		BattlePlayerDTO opponent = currentBattle.GetOpponent();

		BattleDAL.RequestFriendsMatch(Singleton<GameParameters>.Instance.User.SelectedRobot, opponent.PlayerID, currentBattle.DanceID, (int) currentBattle.DanceDifficulty, RequestRematchCallback);
	}

	/// <summary>
	/// Handles three outcomes: success, the "already_battling_friend" error, and any other error.
	/// Only the last one shows the server message and re-enables the rematch button.
	/// </summary>
	public void RequestRematchCallback(Result result)
	{
		HideSpinner();

		if (result.Success)
		{
			AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
			openPopups.Add(popup);
			popup.ShowWithMessages("MESSE-25", "Success", "Request Rematch", "Your request for a rematch has been sent!", delegate(AlertPopupViewController alert) 
			{ 
				alert.Hide();

				if(openPopups.Contains(alert))
					openPopups.Remove(alert);
			});
		}
		else if(result.ErrorInfo.Message == "already_battling_friend")
		{
			AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
			openPopups.Add(popup);
			popup.ShowWithMessages("ERROR-36", "Error", "Request Rematch", "Your opponent has already challenged you for a rematch!", delegate(AlertPopupViewController alert) 
			{ 
				alert.Hide();

				if(openPopups.Contains(alert))
					openPopups.Remove(alert);
			});
		}
		else
		{
			AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
			openPopups.Add(popup);
			popup.ShowWithMessages("ERROR-35", "Error", "Request Rematch", "Requesting rematch failed: " + result.ErrorInfo.Message, delegate(AlertPopupViewController alert) 
			{ 
				alert.Hide();

				if(openPopups.Contains(alert))
					openPopups.Remove(alert);
			});

			UISprite rematch = FindChildWithName<UISprite>("btn_rematch");
			
			rematch.color = new Color(1f, 1f, 1f, 1f);
			rematch.collider.enabled = true;
		}

	}

	/// <summary>
	/// Toggles every direct child of this object, not the object itself.
	/// </summary>
	private void SetPanelsActive(bool active)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}

	void ShowSpinner(string message)
	{
		if (spinner != null)
		{
			return;
		}

		spinner = SpinnerPopupViewController.CreateSpinner();
		// A panel depth of 100 is meant to draw the spinner above this screen's panels, since NGUI
		// draws higher depths on top.
		spinner.Panel.depth = 100;
	
		spinner.Show(message);
	}

	void HideSpinner()
	{
		if (spinner == null)
		{
			return;
		}

		spinner.Hide();
		spinner = null;
	}
}
