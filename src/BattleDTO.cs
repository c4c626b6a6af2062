/*
 * Holds one battle as sent by the server and derives the battle list's display values from it. The
 * current user's ID in GameParameters decides which player is "you" and whether it is your turn.
 * That turn flag, together with State, sets the label, info text, colour and sort rank. CompareTo
 * ranks battles by BattleStateOrder, and breaks ties between battles with the same state and turn
 * flag by latest move first. Reading GetDanceDifficulty can rewrite DanceDifficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleDTO : IComparable<BattleDTO>
{
    public string Id;
    public DateTime UploadDate;
    
    public string DanceID;
    public int DanceDifficulty;

    public string CurrentPlayerID;
    
    public ReplayDTO UpdatedReplay;
    
    public int TurnCount;
    public DateTime LastMoveTime;
    
    public List<BattlePlayerDTO> Players;
    
    public BattleStateDTO State;
    
    /// <summary>
    /// Returns the first player whose ID matches the current user's, or null if none does. Throws
    /// if Players is null.
    /// </summary>
    public BattlePlayerDTO GetPlayer()
    {
        return Players.FirstOrDefault(p => p.PlayerID == GameParameters.Instance.User.ID);
    }

    /// <summary>
    /// Returns the first player whose ID differs from the current user's; with two players, that is
    /// the opponent.
    /// </summary>
    public BattlePlayerDTO GetOpponent()
    {
        return Players.FirstOrDefault(p => p.PlayerID != GameParameters.Instance.User.ID);
    }
    
    /// <summary>
    /// A property despite its name. Values outside 0 to 2 are written back to the field as 0 before
    /// the cast, so a stored 5 reads, and afterwards stays, as 0.
    /// </summary>
    public Dance.Difficulty GetDanceDifficulty
    {
        get
        {
			if (DanceDifficulty < 0 || DanceDifficulty > 2)
			{
				DanceDifficulty = 0;
			}
			
			return (Dance.Difficulty)DanceDifficulty;
        }
    }

    /// <summary>
    /// A finished battle always counts as the user's turn, whoever moved last.
    /// </summary>
    public bool IsCurrentPlayerTurn()
    {
        return CurrentPlayerID == GameParameters.Instance.User.ID || State == BattleStateDTO.Finished;
    }

    public string GetOpponentName()
    {
        if (Players == null)
        {
            return string.Empty;
        }

        BattlePlayerDTO opponent = GetOpponent();
        if (opponent == null)
        {
            return string.Empty;
        }

        return opponent.Name;
    }

    /// <summary>
    /// Uses list order, not player-then-opponent. It needs at least two players with non-null
    /// names.
    /// </summary>
    public string GetPlayerVSOpponentString()
    {
        if (Players == null)
        {
            return string.Empty;
        }

        return Players[0].Name.ToUpper() + " VS " + Players[1].Name.ToUpper();
    }

    /// <summary>
    /// Channels are written as 0-255 values divided by 255. Challenged uses the lighter shade on
    /// the user's turn. Finished matches Started on the user's turn. Rejected and Surrendered share
    /// one grey. States not listed, such as Deleted, log a message and stay black.
    /// </summary>
    public Color GetBattleStateColor()
    {
        Color stateColor = Color.black;
        bool turn = IsCurrentPlayerTurn();
        switch(State)
        {
            default:
                Debug.Log("State: "+ State +" is not found");
                break;
            case BattleStateDTO.Challenged:
                if (turn)
                {
                    stateColor = new Color(128.0f/255.0f, 76.0f/255.0f, 220.0f/255.0f);
                }
                else
                {
                    stateColor = new Color(101.0f/255.0f, 44.0f/255.0f, 200.0f/255.0f);
                }
                break;
            case BattleStateDTO.Finished:
                stateColor = new Color(162.0f/255.0f, 231.0f/255.0f, 58.0f/255.0f);
                break;
            case BattleStateDTO.Rejected:
                stateColor = new Color(109.0f/255.0f, 109.0f/255.0f, 109.0f/255.0f);
                break;
            case BattleStateDTO.Started:
                if (turn)
                {
                    stateColor = new Color(162.0f/255.0f, 231.0f/255.0f, 58.0f/255.0f);
                }
                else
                {
                    stateColor = new Color(1, 104.0f/255.0f, 17.0f/255.0f);
                }
                break;
            case BattleStateDTO.Surrendered:
                stateColor = new Color(109.0f/255.0f, 109.0f/255.0f, 109.0f/255.0f);
                break;
        }

        return stateColor;
    }
    /// <summary>
    /// Started and Finished both read "Battle". States not listed, such as Deleted, give an empty
    /// string.
    /// </summary>
    public string GetBattleStateName()
    {
        string stateName = string.Empty;
        bool turn = IsCurrentPlayerTurn();
        switch(State)
        {
            case BattleStateDTO.Challenged:
                if (turn)
                {
                    stateName = "Invited";
                }
                else
                {
                    stateName = "Challenged";
                }
                break;

            case BattleStateDTO.Started:
            case BattleStateDTO.Finished:
                stateName = "Battle";
                break;

            case BattleStateDTO.Rejected:
                stateName = "Rejected";
                break;

            case BattleStateDTO.Surrendered:
                stateName = "Surrendered";
                break;
        }

        return stateName;
    }


    /// <summary>
    /// Because Finished always counts as the user's turn, a finished battle always reads "Your
    /// turn".
    /// </summary>
    public string GetBattleInfo()
    {
        string battleInfo = string.Empty;

        switch(State)
        {
            case BattleStateDTO.Challenged:
                if (IsCurrentPlayerTurn())
                {
                    battleInfo = "Challenged";
                }
                else
                {
                    battleInfo = "Waiting";
                }
                break;

            case BattleStateDTO.Started:
            case BattleStateDTO.Finished:
                if (IsCurrentPlayerTurn())
                {
                    battleInfo = "Your turn";
                }
                else
                {
                    battleInfo = "Their turn";
                }
                break;

            case BattleStateDTO.Rejected:
                battleInfo = "Rejected";
                break;

            case BattleStateDTO.Surrendered:
                battleInfo = "Surrendered";
                break;
        }

        return battleInfo;
    }

    /// <summary>
    /// Lower numbers sort first. Each state has a base value, and 5 is subtracted on the user's
    /// turn. Started gives 10 - 5 = 5 on the user's turn and 10 otherwise. Finished always counts
    /// as the user's turn, so it gives 11 - 5 = 6. Challenged gives 25 or 30. Unlisted states keep
    /// 1000, or 995 on the user's turn.
    /// </summary>
    public int BattleStateOrder()
    {
        int number = 1000;

        switch(State)
        {
            case BattleStateDTO.Challenged:
                number = 30;
                break;

            case BattleStateDTO.Deleted:
                number = 1000;
                break;

            case BattleStateDTO.Finished:
                if (IsCurrentPlayerTurn())
                {
                    number = 11;
                }
                else
                {
                    number = 20;
                }
                break;

            case BattleStateDTO.Rejected:
                number = 40;
                break;

            case BattleStateDTO.Started:
                number = 10;
                break;

            case BattleStateDTO.Surrendered:
                number = 50;
                break;
        }

        if(IsCurrentPlayerTurn())
        {
            number -= 5;
        }

        return number;
    }

    /// <summary>
    /// Battles with the same state and turn flag sort by most recent move first; the others sort by
    /// BattleStateOrder. Two battles of the same state, turn flag and move time give 0.
    /// </summary>
    public int CompareTo(BattleDTO other)
    {
        // Any battle sorts after null.
        if (other == null)
        {
            return 1;
        }
        // Battles with the same state and turn flag have the same BattleStateOrder, so their move
        // time decides the order instead.
        if (this.State == other.State && this.IsCurrentPlayerTurn() == other.IsCurrentPlayerTurn())
        {
            if (this.LastMoveTime > other.LastMoveTime)
            {
                return -1;
            }
            else if (this.LastMoveTime < other.LastMoveTime)
            {
                return 1;
            }
            return 0;
        }
        
        else if (this.BattleStateOrder() < other.BattleStateOrder())
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }
}
