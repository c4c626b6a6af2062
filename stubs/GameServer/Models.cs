// Stand-in for the game server: the records it keeps. Public fields carry the client's DTO names
// (UserDTO, RobotPart, UserRobotConfigurationDTO, BattleDTO ...) so they go on the wire as they are;
// [JsonIgnore] fields are the server's own bookkeeping.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class UserRecord
    {
        public string ID;
        public string Name;
        public int XP;
        public int Level = 1;
        public string accountType = "ixdalor";
        public int BatteryCharge;
        public List<int> CompletedTutorialDances = new List<int>();
        public List<string> Tags = new List<string>();
        public List<RobotPart> RobotParts = new List<RobotPart>();
        public List<string> CircuitBoardIDList = new List<string>();
        public int JumperCableAmount;
        public int BoxSpaceSize;
        public int BatteryPacks;
        public List<RobotConfig> RobotConfigurations = new List<RobotConfig>();
        public List<UserBattleScore> OpponentScores = new List<UserBattleScore>();
        public List<DanceHighScores> DanceScoresList = new List<DanceHighScores>();
        public int currencyNutsAndBolts;
        public int currencyTrophies;
        public List<int> unlockedSongs = new List<int>();
        public List<int> newSongs = new List<int>();
        public List<string> newParts = new List<string>();
        public List<string> BattleIDList = new List<string>();
        public int activeBattleCount;
        public bool NewLoginBonus;
        public int AmountMilestoneLogins;
        public int NumConsecutiveBattleWins;
        public int NumBattleWins;
        public int NumBustedRobotParts;
        public int NumFinishedSongs;
        public int Rank = -1;

        [JsonIgnore] public string Identity;
        [JsonIgnore] public string FacebookId;
        [JsonIgnore] public double TimeZoneOffset;
        [JsonIgnore] public DateTime LastLoginDay;
        [JsonIgnore] public int ConsecutiveLogins;
        [JsonIgnore] public PendingDance Dance;
        [JsonIgnore] public HashSet<int> AwardedTutorialDances = new HashSet<int>();

        public RobotPart Part(string guid) { return RobotParts.Find(p => p.GUID == guid); }
    }

    public class PendingDance
    {
        public string Token;
        public int DanceId;
        public int Difficulty;
    }

    public class RobotPart
    {
        public string GUID;
        public int RobotPartInfoID;
        public int Level = 1;
        public int XP;
        public int Durability = State.MaxDurability;
        public DateTime EarnedDate;
    }

    public class RobotConfig
    {
        public string LegsGUID, TorsoGUID, ArmLeftGUID, ArmRightGUID, HeadGUID, AccessoryGUID, CircuitBoardID;

        // Slot order legs, torso, arm_left, arm_right, head.
        public string[] Main() { return new[] { LegsGUID, TorsoGUID, ArmLeftGUID, ArmRightGUID, HeadGUID }; }
    }

    public class DanceHighScores
    {
        public int SongID, EasyStars, EasyHighScore, NormalStars, NormalHighScore, HardStars, HardHighScore;
    }

    public class UserBattleScore
    {
        public string OpponentUserId;
        public int Wins, Losses;
    }

    public class BattleRecord
    {
        public string Id;
        public DateTime UploadDate;
        public string DanceID;
        public int DanceDifficulty;
        public string CurrentPlayerID;
        public JObject UpdatedReplay;
        public int TurnCount;
        public DateTime LastMoveTime;
        public List<BattlePlayer> Players = new List<BattlePlayer>();
        public string State;

        public BattlePlayer Player(string userId) { return Players.Find(p => p.PlayerID == userId); }
        public BattlePlayer Other(string userId) { return Players.Find(p => p.PlayerID != userId); }
        [JsonIgnore] public bool Active { get { return State == "Challenged" || State == "Started"; } }
    }

    public class BattlePlayer
    {
        public string PlayerID;
        public string Name;
        public string ReplayID;
        public int TotalScore;
        public RobotConfig RobotConfiguration;
        public List<JObject> TurnScores = new List<JObject>();
        public List<string> BattlePrizesIds = new List<string>();
        public bool PrizedAwarded;
        public bool IsWinner;
        public bool NudgeState;
        public DateTime LastNudgeTime;
    }

    // A gears purchase waiting for the bank; Grant runs once it is authorised and handled.
    public class TransactionRecord
    {
        public string ID;
        public string UserId;
        public string Data;
        public int Gears;
        public bool Authorized;
        public bool Settled;
        public Func<UserRecord, List<RobotPart>> Grant;
    }
}
