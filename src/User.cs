/*
 * Keeps the client's copy of a player's account: currencies, owned robot parts, saved robot
 * loadouts, dance scores and progress lists. UpdateUserData asks UserDAL for fresh data, and the
 * callback copies the returned UserDTO into these fields, raises OnUserUpdate, posts a
 * NotificationCenter notification and then reports achievement progress; on failure it logs and
 * raises OnUserUpdateFialed instead. Loadouts are rebuilt by matching each configuration DTO's
 * GUIDs against RobotParts, so the part list must be assigned before the loadouts are rebuilt.
 * SelectedRobot is an index into RobotConfigurations, shared by the selection, circuit board and
 * robot-building methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One robot loadout: six part slots plus a circuit board id. A slot can be null, because List.Find
/// returns null when no owned part matches the stored GUID.
/// </summary>
public class UserRobotConfiguration
{
	public RobotPart Legs;
	public RobotPart Torso;
	public RobotPart ArmLeft;
	public RobotPart ArmRight;
	public RobotPart Head;
	public RobotPart Accessory;
	public string CircuitBoardID;

	/// <summary>
	/// Fixed count of slots reachable through the indexer, not the number of filled slots; use
	/// Parts.Count for that.
	/// </summary>
	public int Length
	{
		get { return 6; }
	}
	
	/// <summary>
	/// Maps 0 to 5 onto Legs, Torso, ArmLeft, ArmRight, Head and Accessory in that order and
	/// returns the slot even when it is null; any other index throws IndexOutOfRangeException.
	/// </summary>
	public RobotPart this[int index]
	{
		get
		{
			switch (index)
			{
			case 0:
				return Legs;
			case 1:
				return Torso;
			case 2:
				return ArmLeft;
			case 3:
				return ArmRight;
			case 4:
				return Head;
			case 5:
				return Accessory;
			default:
				throw new IndexOutOfRangeException();
			}
		}
	}

	/// <summary>
	/// Builds a new list on each read, holding only the non-null slots in slot order, so positions
	/// here can differ from the indexer: with Torso empty, ArmLeft sits at 1 instead of 2.
	/// </summary>
	public List<RobotPart> Parts
	{
		get
		{
			List<RobotPart> parts = new List<RobotPart>();
			if (Legs != null)
			{
				parts.Add(Legs);
			}
			if (Torso != null)
			{
				parts.Add(Torso);
			}
			if (ArmLeft != null)
			{
				parts.Add(ArmLeft);
			}
			if (ArmRight != null)
			{
				parts.Add(ArmRight);
			}
			if (Head != null)
			{
				parts.Add(Head);
			}
			if (Accessory != null)
			{
				parts.Add(Accessory);
			}

			return parts;
		}
	}
}

/// <summary>
/// Per-song record of stars and best score for each of the three difficulties.
/// </summary>
public class DanceHighScores
{
	public int SongID;

	public int EasyStars;
	public int EasyHighScore;

	public int NormalStars;
	public int NormalHighScore;

	public int HardStars;
	public int HardHighScore;
}

// Holds the user's details.
public class User
{
	/// <summary>
	/// Posted with this User as the payload after each successful refresh.
	/// </summary>
	public const string NotificationUserDataUpdated = "NotificationUserDataUpdated";
		
	public event System.Action OnUserUpdate;
	public event System.Action OnUserUpdateFialed;

	public string ID = string.Empty;
	public string Name = "User 1234";
	public string accountType = "editor";
	public int LatestPerformanceStars = 0;
	public int XP;
	public int Level;
	public int CurrencyNutsAndBolts;
	public int CurrencyTrophies;
	public List<string> CircuitBoardIDList;
	public int JumperCableAmount;
	public int BoxSpaceSize;
	public int BatteryPacks;
	public bool DownloadDanceWhileLoading{ get; set; }
	public DanceInfoDTO SelectedDance{ get; set; }
	public Dance.Difficulty SelectedDifficulty{ get; set; }
	public bool isLoginBonusAvailable = false;
	public int AmountMilestoneLogins = 0;
	public bool IsFirstTimeTutorial{ get; set; }
	/// <summary>
	/// True only when the owned part count exceeds BoxSpaceSize: 12 parts with a size of 10 gives
	/// true, exactly 10 gives false, and a null RobotParts gives false.
	/// </summary>
	public bool HasBoxSpace
	{
		get
		{
			if(RobotParts != null)
				return RobotParts.Count > BoxSpaceSize;
			return false;
		}
	}

	/// <summary>
	/// Only the account type "facebook" counts; the default "editor" gives false.
	/// </summary>
	public bool IsUpgraded
	{
		get { return accountType == "facebook"; }
	}

	public int numFinishedSongs = 0;
	public int SelectedRobot;

	public int activeBattleCount;
	public int BatteryCharge = 10;
	public List<RobotPart> RobotParts = new List<RobotPart>();
	public List<UserRobotConfiguration> RobotConfigurations = new List<UserRobotConfiguration>();
	public List<DanceHighScores> DanceScoresList = new List<DanceHighScores>();
	public List<UserBattleScoreDTO> OpponentScores = new List<UserBattleScoreDTO>();
	public List<int> unlockedSongs = new List<int>();
	public List<int> newSongs = new List<int>();
	public List<string> newParts = new List<string>();
	public List<int> completedTutorialDances = new List<int>();
	public List<string> tags = new List<string>();
	/// <summary>
	/// Stays -1 until a refresh delivers a rank other than -1; UpdateFromUserDTO keeps the previous
	/// rank when the server sends -1.
	/// </summary>
	public int Rank = -1;
	public bool ShowedTutorialPrize { get; set; }
	public string danceResultToken;

	private string selectedCircuitBoard;

	/// <summary>
	/// The DAL callback takes only a Result, so the robot-configuration flag is carried by which
	/// wrapper method is passed; internetRequired goes to UserDAL unchanged.
	/// </summary>
	public void UpdateUserData(bool updateRobotConfiguration = true, bool internetRequired = false)
	{
		if (updateRobotConfiguration)
		{
			UserDAL.GetUserData(ID, UpdateCallbackWithRobotConfiguration, internetRequired);
		}
		else
		{
			UserDAL.GetUserData(ID, UpdateCallbackNoRobotConfiguration, internetRequired);
		}
	}

	void UpdateCallbackWithRobotConfiguration(Result result)
	{
		UpdateCallback(result, true);
	}

	void UpdateCallbackNoRobotConfiguration(Result result)
	{
		UpdateCallback(result, false);
	}

	/// <summary>
	/// Fields are updated before OnUserUpdate and the notification so listeners read the new
	/// values; on failure no field changes.
	/// </summary>
	void UpdateCallback(Result result, bool updateRobotConfiguration)
	{
		if (result.Success)
		{
			UserDTO userDTO = result.GetData<UserDTO>();
			UpdateFromUserDTO(userDTO, updateRobotConfiguration);
			if (OnUserUpdate != null)
			{
				OnUserUpdate();
			}
			NotificationCenter.PostNotification(NotificationUserDataUpdated, this);
			
			HandleUserStatAchievements (userDTO);
		}
		else
		{
			Debug.LogWarning("Could not update user data: " + result.ErrorInfo.Message);
			if (OnUserUpdateFialed != null)
			{
				OnUserUpdateFialed();
			}
		}
	}
	
	/// <summary>
	/// Each counter becomes a percentage toward a threshold as count / threshold * 100: 7 wins
	/// reports 70 for the 10-win goal, 14 for 50 and 7 for 100. Results are not clamped, so 25 wins
	/// reports 250 for the 10-win goal. The consecutive-win award fires only when the count is
	/// exactly 3.
	/// </summary>
	void HandleUserStatAchievements(UserDTO userDTO)
	{
		// battles won
		if(userDTO.NumConsecutiveBattleWins == 3)
			AchievementsUtil.AwardAchievement("ACHIEVEMENT_ID_ARE_YOU_INSANE");
		double battleWinsPercent = userDTO.NumBattleWins/10.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_GOOD_AT_THIS", battleWinsPercent);
		battleWinsPercent = userDTO.NumBattleWins/50.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_PRETTY_GOOD", battleWinsPercent);
		battleWinsPercent = userDTO.NumBattleWins/100.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_A_MASTER", battleWinsPercent);
		
		// robot busted
		double robotsBustedPercent = userDTO.NumBustedRobotParts/10.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_BREAK_IT", robotsBustedPercent);
		robotsBustedPercent = userDTO.NumBustedRobotParts/50.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_SMASH_IT", robotsBustedPercent);
		
		// num songs finished
		double songsFinishedPercent = userDTO.NumFinishedSongs/10.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_INDIE_ROCK", songsFinishedPercent);
		songsFinishedPercent = userDTO.NumFinishedSongs/50.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_POP", songsFinishedPercent);
		songsFinishedPercent = userDTO.NumFinishedSongs/100.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_SOUR_METAL", songsFinishedPercent);
		songsFinishedPercent = userDTO.NumFinishedSongs/500.0*100.0;
		AchievementsUtil.UpdateAchievement("ACHIEVEMENT_ID_PROG_ROCK", songsFinishedPercent);
	}
	
	/// <summary>
	/// List fields take the DTO's list references directly, so this User and the DTO share the same
	/// list objects afterwards.
	/// </summary>
	public void UpdateFromUserDTO(UserDTO userDTO, bool updateRobotConfiguration = true)
	{
		ID = userDTO.ID;
		Name = userDTO.Name;
		XP = userDTO.XP;
		RobotParts = userDTO.RobotParts;
		accountType = userDTO.accountType;
		completedTutorialDances = userDTO.CompletedTutorialDances;
		tags = userDTO.Tags;
		Level = userDTO.Level;
		CurrencyNutsAndBolts = userDTO.currencyNutsAndBolts;
		CurrencyTrophies = userDTO.currencyTrophies;
		BatteryCharge = userDTO.BatteryCharge;
		OpponentScores = userDTO.OpponentScores;
		
		// Relies on RobotParts having just been replaced above, because slots are resolved by GUID
		// in the new list. When the flag is false, existing loadouts are kept and still hold parts
		// from the previous list.
		if (updateRobotConfiguration)
		{
			RobotConfigurations.Clear();
			foreach (UserRobotConfigurationDTO dto in userDTO.RobotConfigurations)
			{
				UserRobotConfiguration configuration = new UserRobotConfiguration();
				configuration.Legs = RobotParts.Find(rp => rp.GUID == dto.LegsGUID);
				configuration.Torso = RobotParts.Find(rp => rp.GUID == dto.TorsoGUID);
				configuration.ArmLeft = RobotParts.Find(rp => rp.GUID == dto.ArmLeftGUID);
				configuration.ArmRight = RobotParts.Find(rp => rp.GUID == dto.ArmRightGUID);
				configuration.Head = RobotParts.Find(rp => rp.GUID == dto.HeadGUID);
				configuration.Accessory = RobotParts.Find(rp => rp.GUID == dto.AccessoryGUID);
				configuration.CircuitBoardID = dto.CircuitBoardID;

				RobotConfigurations.Add(configuration);
			}
		}

		CircuitBoardIDList = userDTO.CircuitBoardIDList;
		DanceScoresList = userDTO.DanceScoresList;
		unlockedSongs = userDTO.unlockedSongs;
		newParts = userDTO.newParts;
		newSongs = userDTO.newSongs;
		JumperCableAmount = userDTO.JumperCableAmount;
		BoxSpaceSize = userDTO.BoxSpaceSize;
		BatteryPacks = userDTO.BatteryPacks;
		activeBattleCount = userDTO.activeBattleCount;
		AmountMilestoneLogins = userDTO.AmountMilestoneLogins;
		numFinishedSongs = userDTO.NumFinishedSongs;
		
		isLoginBonusAvailable = userDTO.NewLoginBonus;
		if(userDTO.Rank != -1)
			Rank = userDTO.Rank;
	}

	/// <summary>
	/// Reads only slots 0 to 4, so the accessory is left out; each part's model comes from the
	/// game's part catalogue by RobotPartInfoID, and Durability 0 marks it damaged. SelectedRobot
	/// must be a valid index and those five slots must be filled.
	/// </summary>
	public RobotConstructorUtil.Configuration GetRobotConfiguration()
	{
		UserRobotConfiguration userRobotConfig = RobotConfigurations[SelectedRobot];
		List<RobotPartInfoDTO> robotPartInfos = Singleton<GameParameters>.Instance.GameInfo.RobotParts;

		RobotConstructorUtil.Configuration configuration = new RobotConstructorUtil.Configuration();
		for (int i = 0; i < 5; i++)
		{
			RobotPartInfoDTO partInfo = robotPartInfos.Find(rpi => rpi.ID == userRobotConfig[i].RobotPartInfoID);
			configuration.Models[i] = partInfo.AssetIdentifier;
			configuration.Damaged[i] = userRobotConfig[i].Durability == 0;
		}
		configuration.CircuitBoardID = userRobotConfig.CircuitBoardID;
		return configuration;
	}

	/// <summary>
	/// Reverse of the rebuild in UpdateFromUserDTO: writes each slot's GUID. Only Accessory is
	/// null-checked, so the other five slots must be set.
	/// </summary>
	public List<UserRobotConfigurationDTO> GetUserRobotConfigurationDTOs()
	{
		List<UserRobotConfigurationDTO> retVal = new List<UserRobotConfigurationDTO>();
		foreach (UserRobotConfiguration configuration in RobotConfigurations)
		{
			UserRobotConfigurationDTO dto = new UserRobotConfigurationDTO();
			dto.LegsGUID = configuration.Legs.GUID;
			dto.TorsoGUID = configuration.Torso.GUID;
			dto.ArmLeftGUID = configuration.ArmLeft.GUID;
			dto.ArmRightGUID = configuration.ArmRight.GUID;
			dto.HeadGUID = configuration.Head.GUID;
			if (configuration.Accessory != null)
			{
				dto.AccessoryGUID = configuration.Accessory.GUID;
			}
			dto.CircuitBoardID = configuration.CircuitBoardID;
			retVal.Add(dto);
		}
		return retVal;
	}
	
	/// <summary>
	/// Wraps around: with 3 loadouts, 2 moves to 0. Needs at least one loadout, since the modulo
	/// divides by Count.
	/// </summary>
	public void SelectNextRobot()
	{
		SelectedRobot = (SelectedRobot + 1) % RobotConfigurations.Count;
	}

	/// <summary>
	/// Wraps the other way: with 3 loadouts, 0 moves to 2.
	/// </summary>
	public void SelectPreviousRobot()
	{
		SelectedRobot = SelectedRobot - 1;
		if (SelectedRobot < 0)
		{
			SelectedRobot = RobotConfigurations.Count - 1;
		}
	}

	/// <summary>
	/// Returns null in the dance editor or when SelectedRobot is outside the list. The accessory
	/// takes no part in affinity.
	/// </summary>
	public RobotAffinityConfiguration GetCurrentRobotAffinityConfiguration()
	{
		if (Utilities.IsDanceEditor)
		{
			return null;
		}

		if (RobotConfigurations == null || SelectedRobot >= RobotConfigurations.Count || SelectedRobot < 0)
		{
			return null;
		}
		
		UserRobotConfiguration robotConfig = RobotConfigurations[SelectedRobot];

		RobotAffinityConfiguration robotAffinityConfig = new RobotAffinityConfiguration();
		robotAffinityConfig.Legs = new PartAffinity(robotConfig.Legs);
		robotAffinityConfig.ArmLeft = new PartAffinity(robotConfig.ArmLeft);
		robotAffinityConfig.ArmRight = new PartAffinity(robotConfig.ArmRight);
		robotAffinityConfig.Torso = new PartAffinity(robotConfig.Torso);
		robotAffinityConfig.Head = new PartAffinity(robotConfig.Head);

		return ApplyAffinityRobotSet(robotAffinityConfig);
	}

	/// <summary>
	/// Builds from the part-info IDs recorded in a replay instead of the user's owned parts, so it
	/// can describe another player's robot.
	/// </summary>
	public RobotAffinityConfiguration GetRobotAffinityConfigurationFromDTO(ReplayDTO replayDTO)
	{
		RobotAffinityConfiguration robotAffinityConfig = new RobotAffinityConfiguration();
		List<RobotPartInfoDTO> robotPartInfos = Singleton<GameParameters>.Instance.GameInfo.RobotParts;

		RobotPartInfoDTO legs = robotPartInfos.Find(rp => rp.ID == replayDTO.RobotPartInfoLegsID);
		RobotPartInfoDTO torso = robotPartInfos.Find(rp => rp.ID == replayDTO.RobotPartInfoTorsoID);
		RobotPartInfoDTO left = robotPartInfos.Find(rp => rp.ID == replayDTO.RobotPartInfoArmLeftID);
		RobotPartInfoDTO right = robotPartInfos.Find(rp => rp.ID == replayDTO.RobotPartInfoArmRightID);
		RobotPartInfoDTO head = robotPartInfos.Find(rp => rp.ID == replayDTO.RobotPartInfoHeadID);

		robotAffinityConfig.Legs = new PartAffinity(legs);
		robotAffinityConfig.ArmLeft = new PartAffinity(left);
		robotAffinityConfig.ArmRight = new PartAffinity(right);
		robotAffinityConfig.Torso = new PartAffinity(torso);
		robotAffinityConfig.Head = new PartAffinity(head);
		
		return ApplyAffinityRobotSet(robotAffinityConfig);
	}
	
	/// <summary>
	/// The flag is true only when all five SetIDs are equal, checked as a chain of neighbouring
	/// pairs; the same object is changed and returned.
	/// </summary>
	public RobotAffinityConfiguration ApplyAffinityRobotSet(RobotAffinityConfiguration affinityConfig)
	{
		affinityConfig.IsAffinityRobotSet = affinityConfig.Legs.SetID == affinityConfig.ArmLeft.SetID &&
			affinityConfig.ArmLeft.SetID == affinityConfig.ArmRight.SetID &&
			affinityConfig.ArmRight.SetID == affinityConfig.Torso.SetID &&
			affinityConfig.Torso.SetID == affinityConfig.Head.SetID;

		return affinityConfig;
	}

	/// <summary>
	/// The local list is updated before the server call, so it records the dance as completed
	/// whatever the server answers.
	/// </summary>
	public void StoreCompletedTutorialDance(int tutorialDanceIndex, ServerCall.CompleteCallback onComplete)
	{
		completedTutorialDances.Add(tutorialDanceIndex);
		UserDAL.StoreCompletedTutorialDance(tutorialDanceIndex, onComplete);
	}
	
	/// <summary>
	/// Refreshes without rebuilding loadouts; completedCallback runs after UpdateCallback on both
	/// success and failure.
	/// </summary>
	public void UpgradeTestUser(System.Action completedCallback)
	{
		UserDAL.UpgradeTestUser((result) =>
		                        {
			UpdateCallback(result, false);
			if (completedCallback != null)
			{
				completedCallback();
			}
		});
	}

	/// <summary>
	/// With no loadouts it falls back to the first owned board, so CircuitBoardIDList must then be
	/// non-empty.
	/// </summary>
	public string GetCurrentCircuitBoard()
	{
		if (RobotConfigurations.Count == 0)
		{
			return CircuitBoardIDList[0];
		}

		UserRobotConfiguration currentConfig = RobotConfigurations[SelectedRobot];
		return currentConfig.CircuitBoardID;
	}

	/// <summary>
	/// Boards the user doesn't own are ignored without notice; only the local loadout changes, with
	/// no server call here.
	/// </summary>
	public void SetCurrentCircuitBoard(string newCircuitBoardID)
	{
		if (!CircuitBoardIDList.Contains(newCircuitBoardID))
		{
			return;
		}
		UserRobotConfiguration currentConfig = RobotConfigurations[SelectedRobot];
		currentConfig.CircuitBoardID = newCircuitBoardID;
	}
}
