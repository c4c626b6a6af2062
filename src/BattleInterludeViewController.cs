/*
 * Shows the score panel between dance sections: perfect, good, bad and miss counts for the player,
 * an opponent column only when an opponent score is given, and an optional submit button that
 * raises OnSubmitButtonPressed. inInterludeState records whether the panel is showing. This makes
 * HideInterlude do nothing when called twice, and limits OnPauze and OnResume to acting only while
 * it shows. hasOpponentScore lets a resume bring back the opponent column only if it was filled.
 */
using System;
using UnityEngine;

public class BattleInterludeViewController : FENRIREX.ViewController
{
	// Struct containing all the score labels
	private struct ScoreLabels
	{
		public UILabel perfect;
		public UILabel good;
		public UILabel bad;
		public UILabel miss;
	}

	private UISprite submitButton;

	private UIWidget currentPlayerPanel;
	private UIWidget opponentPlayerPanel;

	private ScoreLabels playerLabels;
	private ScoreLabels opponentLabels;

	public float interludeTime = 2.5f;

	private bool inInterludeState = false;

	/// <summary>
	/// Whether the interlude was given an opponent score, so a resume shows the opponent panel only then.
	/// </summary>
	private bool hasOpponentScore = false;

	public event System.Action OnSubmitButtonPressed;

	/// <summary>
	/// Logs an error when a panel is missing but carries on, so a missing panel then throws at the
	/// SetActive calls below.
	/// </summary>
	private void Start()
	{
		currentPlayerPanel = FindChildWithName<UIWidget>("player");
		opponentPlayerPanel = FindChildWithName<UIWidget>("opponent");
		submitButton = FindChildWithName<UISprite>("btn_submit_turn");

		if (currentPlayerPanel == null || opponentPlayerPanel == null)
		{
			Debug.LogError("Can't find the interlude panel in the child objects.");
		}
	
		playerLabels.perfect = FindChildWithName<UILabel>("lbl_player_perfect_amount");
		playerLabels.good = FindChildWithName<UILabel>("lbl_player_good_amount");
		playerLabels.bad = FindChildWithName<UILabel>("lbl_player_bad_amount");
		playerLabels.miss = FindChildWithName<UILabel>("lbl_player_miss_amount");

		opponentLabels.perfect = FindChildWithName<UILabel>("lbl_opponent_perfect_amount");
		opponentLabels.good = FindChildWithName<UILabel>("lbl_opponent_good_amount");
		opponentLabels.bad = FindChildWithName<UILabel>("lbl_opponent_bad_amount");
		opponentLabels.miss = FindChildWithName<UILabel>("lbl_opponent_miss_amount");

		currentPlayerPanel.gameObject.SetActive(false);
		opponentPlayerPanel.gameObject.SetActive(false);
		submitButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// A null opponent score leaves the opponent panel as it is. A false showSubmitButton does not
	/// hide the submit button, because HideInterlude does that.
	/// </summary>
	public void ShowInterlude(BattleTurnScoresDTO currentPlayerScore, bool showSubmitButton, BattleTurnScoresDTO oppentPlayerScore = null)
	{
		inInterludeState = true;
		hasOpponentScore = oppentPlayerScore != null;

		playerLabels.perfect.text = currentPlayerScore.PerfectCount.ToString();
		playerLabels.good.text = currentPlayerScore.GoodCount.ToString();
		playerLabels.bad.text = currentPlayerScore.BadCount.ToString();
		playerLabels.miss.text = currentPlayerScore.MissCount.ToString();

		currentPlayerPanel.gameObject.SetActive(true);

		if (oppentPlayerScore != null)
		{
			opponentLabels.perfect.text = oppentPlayerScore.PerfectCount.ToString();
			opponentLabels.good.text = oppentPlayerScore.GoodCount.ToString();
			opponentLabels.bad.text = oppentPlayerScore.BadCount.ToString();
			opponentLabels.miss.text = oppentPlayerScore.MissCount.ToString();

			opponentPlayerPanel.gameObject.SetActive(true);
		}

		if (showSubmitButton)
		{
			submitButton.gameObject.SetActive(true);
		}
	}

	public void HideInterlude()
	{
		if (!inInterludeState){
			return;
		}
		
		inInterludeState = false;

		currentPlayerPanel.gameObject.SetActive(false);
		opponentPlayerPanel.gameObject.SetActive(false);
		submitButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides only the two score panels. The submit button keeps its state across a pause.
	/// </summary>
	public void OnPauze()
	{
		if (inInterludeState)
		{
			currentPlayerPanel.gameObject.SetActive(false);
			opponentPlayerPanel.gameObject.SetActive(false);
		}
	}

	public void OnResume()
	{
		if (inInterludeState)
		{
			currentPlayerPanel.gameObject.SetActive(true);
			opponentPlayerPanel.gameObject.SetActive(hasOpponentScore);
		}
	}

	private void btn_submit_turn_OnClick()
	{
		if(OnSubmitButtonPressed != null)
		{
			OnSubmitButtonPressed();
		}
	}

}
