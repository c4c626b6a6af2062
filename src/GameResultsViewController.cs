using UnityEngine;

/// <summary>
/// Score board after a solo dance: the song, hit counts and scores, the bonuses, the total, the
/// stars earned and the time danced. Continuing leads on to the part evolution panel.
/// </summary>
public class GameResultsViewController : FENRIREX.ViewController
{
	/// <summary>
	/// Shown instead of 0 for bonus categories with nothing scored.
	/// </summary>
	private const string zeroScoreFiller = "-";

	// Music of the result screens; the end result panel stops it.
	private const string backGroundSong = "FinalResultScreen";

	public RobotPartEvolutionViewController robotPartEvolutionViewController;

	private DanceResultReturnDTO danceResult;

	public void ShowResults(DanceInfoDTO dance, Dance.Difficulty difficulty, float audioTime, DanceScores scores, DanceResultReturnDTO result)
	{
		danceResult = result;
		this.gameObject.SetActive(true);
		AudioController.Play(backGroundSong);

		FindChildWithName<UILabel>("lbl_song_name").text = dance.Name;
		FindChildWithName<UILabel>("lbl_difficulty").text = difficulty.ToString().ToUpper();
		// For example 95.5 seconds shows as 1:35.
		FindChildWithName<UILabel>("lbl_time").text = string.Format("{0}:{1:00}", (int)audioTime / 60, (int)audioTime % 60);

		FindChildWithName<UILabel>("lbl_perfect_amount").text = scores.TotalPerfectHits.ToString();
		FindChildWithName<UILabel>("lbl_perfect_score").text = scores.TotalPerfectScore.ToString();
		FindChildWithName<UILabel>("lbl_good_amount").text = scores.TotalGoodHits.ToString();
		FindChildWithName<UILabel>("lbl_good_score").text = scores.TotalGoodScore.ToString();
		FindChildWithName<UILabel>("lbl_bad_amount").text = scores.TotalBadHits.ToString();
		FindChildWithName<UILabel>("lbl_bad_score").text = scores.TotalBadScore.ToString();
		FindChildWithName<UILabel>("lbl_miss_amount").text = scores.TotalMissedHits.ToString();

		FindChildWithName<UILabel>("lbl_special_dance_score").text = BonusText(scores.TotalSpecialDanceScore);
		FindChildWithName<UILabel>("lbl_freestyle_score").text = BonusText(scores.TotalFreeStyleScore);
		FindChildWithName<UILabel>("lbl_combo_score").text = BonusText(scores.TotalComboScore);
		FindChildWithName<UILabel>("lbl_magnetism_score").text = BonusText(scores.TotalMagnetismScore);
		FindChildWithName<UILabel>("lbl_total_score").text = scores.TotalScore.ToString();

		FindChildWithName<UISprite>("img_star_1").gameObject.SetActive(result.Stars >= 1);
		FindChildWithName<UISprite>("img_star_2").gameObject.SetActive(result.Stars >= 2);
		FindChildWithName<UISprite>("img_star_3").gameObject.SetActive(result.Stars >= 3);
		FindChildWithName("img_new_high_score").SetActive(result.NewHighScore);
		// The rate-app popup asks only after a three-star dance.
		Singleton<GameParameters>.Instance.User.LatestPerformanceStars = result.Stars;
	}

	private string BonusText(int score)
	{
		return score > 0 ? score.ToString() : zeroScoreFiller;
	}

	private void btn_tap_to_continue_OnClick()
	{
		AudioController.Play("Btn_Forward");
		this.gameObject.SetActive(false);

		robotPartEvolutionViewController.ShowPanel(danceResult, backGroundSong);
	}
}
