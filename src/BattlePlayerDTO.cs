/*
 * Holds one side of a battle: identity, replay id, total and per-turn scores, robot setup, prize
 * ids and award flag, win flag, and nudge state and time.
 */
using System;
using System.Collections.Generic;

public class BattlePlayerDTO
{
    public string PlayerID;
    public string Name;
    public string ReplayID;
    public int TotalScore;
    public UserRobotConfigurationDTO RobotConfiguration;
    public List<BattleTurnScoresDTO> TurnScores;
    
    public List<string> BattlePrizesIds;
    public bool PrizedAwarded;
    
    public bool IsWinner;
    
    public bool NudgeState;
    public DateTime LastNudgeTime;
}
