/*
 * Serializable user profile: experience and level, battery, tutorial and tag lists, and owned
 * robot parts and circuit boards. It also covers robot configurations, battle and dance scores,
 * currencies, song and part unlock lists, and login and battle counters.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserDTO {

	#region Properties

	public string ID;
	public string Name;
	public int XP;
	public int Level;
	public string accountType;
	public int BatteryCharge;

	public List<int> CompletedTutorialDances;
	public List<string> Tags;
	
	public List<RobotPart> RobotParts;
	public List<string> CircuitBoardIDList;

	public int JumperCableAmount;
	public int BoxSpaceSize;
	public int BatteryPacks;

	public List<UserRobotConfigurationDTO> RobotConfigurations;

	public List<UserBattleScoreDTO> OpponentScores;

	public List<DanceHighScores> DanceScoresList;

	public int currencyNutsAndBolts;
	public int currencyTrophies;

	/// <summary>
	/// Only these three lists start empty on a new instance; every other list stays null until
	/// assigned.
	/// </summary>
	public List<int> unlockedSongs = new List<int>();
	public List<int> newSongs = new List<int>();

	public List<string> newParts = new List<string>();

	public List<string> BattleIDList;

	public int activeBattleCount;

	public bool NewLoginBonus;
	public int AmountMilestoneLogins;
	public int NumConsecutiveBattleWins;
    public int NumBattleWins; 
    public int NumBustedRobotParts;
    public int NumFinishedSongs;
	public int Rank;
	#endregion
}
