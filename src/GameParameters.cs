using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The session: the logged-in user, the server's game info and what the loaders fetched. Lives as
/// long as the game, across scene loads.
/// </summary>
public class GameParameters : Singleton<GameParameters>
{
	#region Session

	public User User = new User();
	public GameInfoDTO GameInfo;
	public string loginToken;

	public List<AssetBundleDTO> AssetBundlesList = new List<AssetBundleDTO>();
	public List<SplashScreenDTO> SplashScreensInfo = new List<SplashScreenDTO>();

	public Battle CurrentBattle { get; set; }

	public List<FriendScoreListEntry> FriendScoreList = new List<FriendScoreListEntry>();

	#endregion

	#region Friend scores

	/// <summary>
	/// Rebuilds FriendScoreList with one entry per song and difficulty (0 easy, 1 medium, 2 hard),
	/// holding every friend's high score there, best first. Zero scores are left out.
	/// </summary>
	public void ParseFriendScores(List<FriendScoreDTO> scores)
	{
		FriendScoreList = new List<FriendScoreListEntry>();

		foreach (FriendScoreDTO friend in scores)
		{
			foreach (DanceHighScores danceScores in friend.DanceScoresList)
			{
				AddFriendScore(friend, danceScores.SongID, (int)Dance.Difficulty.Easy, danceScores.EasyHighScore);
				AddFriendScore(friend, danceScores.SongID, (int)Dance.Difficulty.Medium, danceScores.NormalHighScore);
				AddFriendScore(friend, danceScores.SongID, (int)Dance.Difficulty.Hard, danceScores.HardHighScore);
			}
		}

		foreach (FriendScoreListEntry entry in FriendScoreList)
		{
			entry.Entries.Sort((a, b) => b.Score.CompareTo(a.Score));
		}
	}

	private void AddFriendScore(FriendScoreDTO friend, int songId, int difficulty, int score)
	{
		if (score <= 0)
		{
			return;
		}

		FriendScoreListEntry entry = FriendScoreList.Find(s => s.SongId == songId && s.Difficulty == difficulty);
		if (entry == null)
		{
			entry = new FriendScoreListEntry { SongId = songId, Difficulty = difficulty, Entries = new List<FriendScoreEntry>() };
			FriendScoreList.Add(entry);
		}

		entry.Entries.Add(new FriendScoreEntry
		{
			UserId = friend.FriendId,
			UserName = friend.Name,
			Level = friend.Level,
			Score = score,
			IsLocalUser = friend.FriendId == User.ID
		});
	}

	#endregion

	#region Gacha

	public List<GachaPool> GetGachaPools()
	{
		return GameInfo.GachaPools.ConvertAll(dto => new GachaPool(dto));
	}

	#endregion
}
