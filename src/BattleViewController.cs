using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The battle list: the user's battles, most urgent first, with the actions the selected battle
/// allows (accept, reject, surrender, delete, nudge, play), a random match and a new challenge.
/// </summary>
public class BattleViewController : FENRIREX.ViewController
{
	public FENRIREX.ViewController backViewController;
	public BattleOpponentsViewController battleOpponentsViewController;
	public BattleListViewCell battleCellPrefab;

	FENRIREX.ListView listView;
	List<BattleDTO> battles = new List<BattleDTO>();
	BattleDTO selectedBattle;
	bool downloadDance = false;

	SpinnerPopupViewController spinner;
	List<AlertPopupViewController> openPopups = new List<AlertPopupViewController>();

	void Start()
	{
		listView = FindChildWithName<FENRIREX.ListView>("tbl_battle_list");
		listView.numberOfRowsForListView += NumberOfRowsForListView;
		listView.sizeForCell += SizeForCell;
		listView.cellForRowAtIndex += CellForRowAtIndex;
		listView.onCellSelected += OnCellSelected;

		cancelElement = FindChildWithName<FENRIREX.InteractableElement>("btn_back");

		listView.UpdateList();
	}

	protected override void WillTransitionIn()
	{
		Hashtable data = new Hashtable();
		data.Add("title", "BATTLES");
		NotificationCenter.PostNotification("NotificationSetMenuTitle", this, data);
		MainMenuViewController.currentActivePanel = this;

		// Nothing is selected until the list arrives.
		SelectBattle(null);
		LoadBattles();
	}

	#region Battle list

	void LoadBattles()
	{
		ShowSpinner("LOADING");
		BattleDAL.GetUserBattleList(Singleton<GameParameters>.Instance.User.ID, OnGetUserBattleList);
	}

	void OnGetUserBattleList(Result result)
	{
		HideSpinner();

		if (result.Success)
		{
			// Deleted battles are gone for the user; the rest sort with BattleDTO's own order, so
			// battles waiting for this player come first and the first one is selected.
			battles = new List<BattleDTO>(result.GetData<BattleDTO[]>()).FindAll(b => b.State != BattleStateDTO.Deleted);
			battles.Sort();

			if (listView != null)
			{
				listView.UpdateList();
			}

			SelectBattle(battles.Count > 0 ? battles[0] : null);
		}
		else
		{
			ShowAlert("ERROR-7", "Info", "Error", "Battle information could not be retrieved");
		}
	}

	int NumberOfRowsForListView(FENRIREX.ListView listView)
	{
		return battles.Count;
	}

	Vector2 SizeForCell(FENRIREX.ListView listView, int index)
	{
		return new Vector2(battleCellPrefab.width, battleCellPrefab.height);
	}

	FENRIREX.ListViewCell CellForRowAtIndex(FENRIREX.ListView listView, int index)
	{
		BattleListViewCell cell = listView.DequeueOrCreateListViewCell(battleCellPrefab) as BattleListViewCell;
		cell.name = index.ToString();
		cell.Battle = battles[index];
		return cell;
	}

	void OnCellSelected(FENRIREX.ListView listView, FENRIREX.ListViewCell cell)
	{
		AudioController.Play("ScrollMenu");
		SelectBattle(((BattleListViewCell)cell).Battle);
	}

	/// <summary>
	/// Shows only the buttons the battle's state allows: an invitation is accepted or rejected, a
	/// running battle is played on the player's turn, surrendered, or nudged on the opponent's
	/// turn, and an ended battle is deleted.
	/// </summary>
	void SelectBattle(BattleDTO battle)
	{
		selectedBattle = battle;

		bool invited = battle != null && battle.State == BattleStateDTO.Challenged && battle.IsCurrentPlayerTurn();
		bool running = battle != null && battle.State == BattleStateDTO.Started;
		bool ended = battle != null && (battle.State == BattleStateDTO.Finished || battle.State == BattleStateDTO.Rejected || battle.State == BattleStateDTO.Surrendered);

		SetButtonActive("btn_accept", invited);
		SetButtonActive("btn_reject", invited);
		SetButtonActive("btn_play", CanOpen(battle));
		SetButtonActive("btn_surrender", running);
		SetButtonActive("btn_nudge", battle != null && (running || battle.State == BattleStateDTO.Challenged) && !battle.IsCurrentPlayerTurn());
		SetButtonActive("btn_delete", ended);

		UILabel title = FindChildWithName<UILabel>("lbl_selected_battle_title");
		if (title != null)
		{
			title.text = battle == null ? string.Empty : battle.GetPlayerVSOpponentString();
		}
	}

	void SetButtonActive(string buttonName, bool active)
	{
		GameObject button = FindChildWithName(buttonName);
		if (button != null)
		{
			button.SetActive(active);
		}
	}

	/// <summary>
	/// A started battle opens on the player's turn; a finished one opens once to hand out its prize.
	/// </summary>
	bool CanOpen(BattleDTO battle)
	{
		if (battle == null || (battle.State != BattleStateDTO.Started && battle.State != BattleStateDTO.Finished))
		{
			return false;
		}

		BattlePlayerDTO player = battle.GetPlayer();
		return battle.IsCurrentPlayerTurn() && !(battle.State == BattleStateDTO.Finished && player.PrizedAwarded);
	}

	#endregion

	#region Buttons

	void btn_back_OnClick()
	{
		if (openPopups.Count > 0 || spinner != null)
		{
			return;
		}

		AudioController.Play("Btn_Back");
		TransitionToViewController(backViewController, true);
	}

	/// <summary>
	/// Opens the opponents screen, which lists the friends when they arrive and opens the invite popup.
	/// </summary>
	void btn_new_battle_OnClick()
	{
		AudioController.Play("Btn_Forward");
		battleOpponentsViewController.backViewController = this;
		TransitionToViewController(battleOpponentsViewController, true);
		UserDAL.GetUserFriends(battleOpponentsViewController.OnGetFriends);
	}

	void btn_random_match_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSpinner(string.Empty);
		BattleDAL.RequestRandomMatch(Singleton<GameParameters>.Instance.User.SelectedRobot, OnBattleChanged);
	}

	void btn_accept_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSpinner(string.Empty);
		BattleDAL.BattleAccepted(Singleton<GameParameters>.Instance.User.SelectedRobot, selectedBattle.Id, OnBattleChanged);
	}

	void btn_reject_OnClick()
	{
		AudioController.Play("Btn_Back");
		ShowSpinner(string.Empty);
		BattleDAL.BattleRejected(selectedBattle.Id, OnBattleChanged);
	}

	void btn_surrender_OnClick()
	{
		AudioController.Play("Btn_Back");
		ShowSpinner(string.Empty);
		BattleDAL.BattleSurrender(selectedBattle.Id, OnBattleChanged);
	}

	void btn_delete_OnClick()
	{
		AudioController.Play("Btn_Back");
		ShowSpinner(string.Empty);
		BattleDAL.BattleDelete(Singleton<GameParameters>.Instance.User.ID, selectedBattle.Id, OnBattleChanged);
	}

	void btn_nudge_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSpinner(string.Empty);
		BattleDAL.Nudge(selectedBattle.Id, OnNudge);
	}

	/// <summary>
	/// Every battle action changes the list, so a success reloads it from the server.
	/// </summary>
	void OnBattleChanged(Result result)
	{
		HideSpinner();

		if (result.Success)
		{
			LoadBattles();
		}
		else
		{
			ShowAlert("ERROR-37", "Info", "Error", "The battle could not be updated: " + result.ErrorInfo.Message);
		}
	}

	void OnNudge(Result result)
	{
		HideSpinner();

		if (result.Success)
		{
			ShowAlert("MESSE-27", "Success", "Nudge", "Your opponent has been nudged!");
		}
		else
		{
			ShowAlert("ERROR-37", "Info", "Error", "The battle could not be updated: " + result.ErrorInfo.Message);
		}
	}

	#endregion

	#region Opening a battle

	/// <summary>
	/// Opens the selected battle as the battle results screen opens the next one: a song not yet
	/// downloaded is confirmed first and then downloaded while the battle scene loads.
	/// </summary>
	void btn_play_OnClick()
	{
		if (!CanOpen(selectedBattle))
		{
			AudioController.Play("Failed");
			return;
		}

		DanceInfoDTO dance = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(d => d.ID.ToString() == selectedBattle.DanceID);
		if (dance == null)
		{
			Debug.LogError(string.Format("No dance found with battle danceID {0}", selectedBattle.DanceID));
			return;
		}

		AudioController.Play("StartDance");

		if (BattleFinishedViewController.IsSongDownloaded(dance))
		{
			StartBattle(selectedBattle);
			return;
		}

		ConfirmPopupViewController popup = ConfirmPopupViewController.CreatePopup();
		popup.ShowWithMessages(
			"MESSE-19",
			"Download Song",
			"Confirm",
			"The next song has not been downloaded yet. Do you want to download the next song and continue?",
			delegate(ConfirmPopupViewController confirm)
			{
				confirm.Hide();
				downloadDance = true;
				Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading = true;
				StartBattle(selectedBattle);
			},
			delegate(ConfirmPopupViewController confirm)
			{
				confirm.Hide();
			}
		);
	}

	void StartBattle(BattleDTO battleDTO)
	{
		ShowSpinner("LOADING");

		List<string> replayIDs = new List<string>();
		replayIDs.Add(battleDTO.Players[0].ReplayID);
		replayIDs.Add(battleDTO.Players[1].ReplayID);

		Singleton<GameParameters>.Instance.CurrentBattle = new Battle(battleDTO);

		ReplayDAL.GetReplaysList(replayIDs, GetReplaysListCallback);
	}

	void GetReplaysListCallback(Result result)
	{
		Battle battle = Singleton<GameParameters>.Instance.CurrentBattle;

		if (result.Success)
		{
			ReplayDTO[] replays = result.GetData<ReplayDTO[]>();
			battle.playerReplay = replays.FirstOrDefault(r => r.Id == battle.GetPlayer().ReplayID);
			battle.opponentReplay = replays.FirstOrDefault(r => r.Id == battle.GetOpponent().ReplayID);
		}

		// The battle scene needs both robots' replays.
		if (result.Success && battle.playerReplay != null && battle.opponentReplay != null)
		{
			Singleton<GameParameters>.Instance.User.SelectedDifficulty = battle.DanceDifficulty;
			Singleton<GameParameters>.Instance.User.SelectedDance = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(d => d.ID.ToString() == battle.DanceID);
			Application.LoadLevelAsync("BattleSceneLoadingScene");
			return;
		}

		HideSpinner();

		if (downloadDance)
		{
			Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading = false;
			downloadDance = false;
		}

		ShowAlert("ERROR-9", "Info", "Error", "Replays couldn't be downloaded");
	}

	#endregion

	#region Popups

	void ShowAlert(string key, string title, string subTitle, string message)
	{
		AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
		openPopups.Add(popup);
		popup.ShowWithMessages(key, title, subTitle, message, delegate(AlertPopupViewController alert)
		{
			alert.Hide();

			if (openPopups.Contains(alert))
				openPopups.Remove(alert);
		});
	}

	void ShowSpinner(string message)
	{
		if (spinner != null)
		{
			return;
		}

		spinner = SpinnerPopupViewController.CreateSpinner();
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

	#endregion
}
