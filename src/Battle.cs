/*
 * Wraps a battle record and picks out the local user's side by comparing each player's ID with the
 * logged-in user's ID. The other properties read battle fields straight through, and the two
 * replay fields are public slots that outside code fills.
 */
using System.Linq;

public class Battle
{
    private BattleDTO currentBattle;

    public ReplayDTO playerReplay;
    public ReplayDTO opponentReplay;
    public Battle(BattleDTO battleDTO)
    {
        currentBattle = battleDTO;
    }

    /// <summary>
    /// Returns null when no player has the user's ID.
    /// </summary>
    public BattlePlayerDTO GetPlayer()
    {
        return currentBattle.Players.FirstOrDefault(p => p.PlayerID == Singleton<GameParameters>.Instance.User.ID);
    }

    /// <summary>
    /// First player whose ID differs from the user's, or null when there is none.
    /// </summary>
    public BattlePlayerDTO GetOpponent()
    {
        return currentBattle.Players.FirstOrDefault(p => p.PlayerID != Singleton<GameParameters>.Instance.User.ID);
    }

    public string DanceID
    {
        get { return currentBattle.DanceID; }
    }

    public Dance.Difficulty DanceDifficulty
    {
        get { return currentBattle.GetDanceDifficulty; }
    }

    public int TurnCount
    {
        get { return currentBattle.TurnCount; }
    }

    public string BattleID
    {
        get
        {
            return currentBattle.Id;
        }
    }

    public bool IsBattleFinished
    {
        get
        {
            return currentBattle.State == BattleStateDTO.Finished;
        }
    }
}
