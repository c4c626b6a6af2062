/*
 * Reports what finishing a dance earned: stars, song unlocks, robot parts, record flags, and XP,
 * level and currency before and after.
 */
using System.Collections.Generic;

public class DanceResultReturnDTO
{
    public int Stars;
    public List<int> SongUnlocks = new List<int>();
    public List<RobotPartDanceResultReturnDTO> RobotParts = new List<RobotPartDanceResultReturnDTO>();
    /// <summary>
    /// Defaults to -1, not 0, when the data does not set it.
    /// </summary>
    public int AwardRobotPartID = -1;
    public bool NewHighScore;
    public bool NewStarScore;
    public int OldUserXP;
    public int NewUserXP;
    public int OldUserLevel;
    public int NewUserLevel;
    public int OldNutsAndBolts;
    public int NewNutsAndBolts;
}
