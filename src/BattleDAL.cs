/*
 * Static wrappers for the server's battle endpoints. Each one builds a Hashtable of named
 * parameters and passes it to ServerCall.ExecuteAuthedCall with the login token held by
 * GameParameters. The callback receives the reply. Rejecting, surrendering and deleting also lower
 * the user's local active battle count before the call is made, and never below zero. SubmitTurn
 * packs the scores and replay into the private BattleSubmitDTO and sends a hash of that DTO's
 * string form with it. SubmitBattleResult sends the same DTO without a hash.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class BattleDAL
{

    #region Battle

    /// <summary>
    /// Requests one battle by its id.
    /// </summary>
    public static void GetBattle(string userID, string battleID, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/GetBattle";

        var parameters = new Hashtable();
        parameters.Add("battleId", battleID);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }
    
    /// <summary>
    /// Asks the server to pair the user with a random opponent, sending the robot the user chose.
    /// </summary>
    public static void RequestRandomMatch(int selectedRobot, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/RequestRandomMatch";

        var parameters = new Hashtable();
        parameters.Add("selectedRobot", selectedRobot);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }

    /// <summary>
    /// Challenges a given friend, sending the chosen robot, dance id and difficulty under separate
    /// keys.
    /// </summary>
    public static void RequestFriendsMatch(int selectedRobot, string friendsID, string danceID, int difficulty, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/RequestFriendsMatch";

        var parameters = new Hashtable();
        parameters.Add("selectedRobot", selectedRobot);
        parameters.Add("friendsId", friendsID);
		parameters.Add("danceId", danceID);
        parameters.Add("difficulty", difficulty);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }

    /// <summary>
    /// Sends no parameters. internetRequired is passed straight to ExecuteAuthedCall and is true
    /// unless the caller says otherwise.
    /// </summary>
    public static void GetUserBattleList(string userID, ServerCall.CompleteCallback callback, bool internetRequired = true)
    {
        string apiName = "Battle/GetUserBattleList";

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, null, null, internetRequired);
    }
    
    /// <summary>
    /// Accepts a pending battle with the robot the user chose.
    /// </summary>
    public static void BattleAccepted(int selectedRobot, string battleID, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/BattleAccepted";

        var parameters = new Hashtable();
        parameters.Add("selectedRobot", selectedRobot);
        parameters.Add("battleId", battleID);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }

    public static void BattleRejected(string battleID, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/BattleRejected";

        var parameters = new Hashtable();
        parameters.Add("battleId", battleID);

        // The local count drops at once, before the server answers. The check stops it from going
        // below zero when it is already 0.
        if (GameParameters.Instance.User.activeBattleCount > 0)
        {
            GameParameters.Instance.User.activeBattleCount--;
        }
        
        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }

    public static void BattleSurrender(string battleID, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/BattleSurrender";

        var parameters = new Hashtable();
        parameters.Add("battleId", battleID);

        // Lowered before the call, with the same floor of zero as rejecting.
        if (GameParameters.Instance.User.activeBattleCount > 0)
        {
            GameParameters.Instance.User.activeBattleCount--;
        }
        
        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }

    public static void BattleDelete(string userID, string battleId, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/BattleDeleted";

        var parameters = new Hashtable();
        parameters.Add("battleId", battleId);

        // Lowered before the call, with the same floor of zero as rejecting and surrendering.
        if (GameParameters.Instance.User.activeBattleCount > 0)
        {
            GameParameters.Instance.User.activeBattleCount--;
        }
        
        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }

    /// <summary>
    /// Payload sent under the key battleSubmitDTO by both submit methods. Only SubmitTurn hashes
    /// its string form.
    /// </summary>
    private class BattleSubmitDTO
    {
        public string BattleId;
        public List<BattleTurnScoresDTO> TurnScores;
        public ReplayDTO UpdatedReplay;
        
        /// <summary>
        /// Joins a fixed prefix, the battle id, and each turn's twelve score fields in alphabetical
        /// name order, with no separators. UpdatedReplay is not part of the text. Changing the
        /// field order changes every hash. A null TurnScores throws in the foreach.
        /// </summary>
        public override string ToString()
        {
            string value = string.Empty;

            value += "<battle-hash-salt>";
            value += BattleId;
            foreach (BattleTurnScoresDTO score in TurnScores)
            {
                value += score.BadCount;
                value += score.BadScore;
                value += score.Combo;
                value += score.FreeStyle;
                value += score.GoodCount;
                value += score.GoodScore;
                value += score.Magnetism;
                value += score.MissCount;
                value += score.PerfectCount;
                value += score.PerfectScore;
                value += score.SpecialDance;
                value += score.TurnScore;
            }

            return value;
        }
    }

    /// <summary>
    /// Sends one turn's scores and replay along with a hash of the payload text.
    /// </summary>
    public static void SubmitTurn(string battleId, List<BattleTurnScoresDTO> turnScores, ReplayDTO updatedReplay, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/SubmitTurn";

        BattleSubmitDTO battleSubmit = new BattleSubmitDTO();
        battleSubmit.BattleId = battleId;
        battleSubmit.TurnScores = turnScores;
        battleSubmit.UpdatedReplay = updatedReplay;

        string prebase64 = battleSubmit.ToString();
        // The hash is computed from the same DTO that goes into the table, so it covers exactly
        // the battle id and turn scores being sent.
        string hash = StringCipher.ComputeBase64Hash(prebase64);

        var parameters = new Hashtable();
        // The DTO object itself goes into the table; ServerCall decides how it is written out.
        parameters.Add("battleSubmitDTO", battleSubmit);
        parameters.Add("hash", hash);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }
    
    /// <summary>
    /// Same payload as SubmitTurn, but sent with no hash.
    /// </summary>
    public static void SubmitBattleResult(string battleId, List<BattleTurnScoresDTO> turnScores, ReplayDTO updatedReplay, ServerCall.CompleteCallback callback)
    {
        string apiName = "Battle/SubmitBattleResult";

        BattleSubmitDTO battleSubmit = new BattleSubmitDTO();
        battleSubmit.BattleId = battleId;
        battleSubmit.TurnScores = turnScores;
        battleSubmit.UpdatedReplay = updatedReplay;

        var parameters = new Hashtable();
        parameters.Add("battleSubmitDTO", battleSubmit);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
    }
    
	/// <summary>
	/// Asks the server to grant the prizes of the given battle.
	/// </summary>
	public static void AwardBattlePrize(string battleId, ServerCall.CompleteCallback callback)
	{
		string apiName = "Battle/AwardBattlePrize";
	
		var parameters = new Hashtable();
		parameters.Add("battleId", battleId);

		ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
	}
	
	/// <summary>
	/// Internal, so it can only be called from within this assembly. Sends the battle id to the
	/// nudge endpoint.
	/// </summary>
	internal static void Nudge(string battleId, ServerCall.CompleteCallback callback)
	{
		string apiName = "Battle/Nudge";

        var parameters = new Hashtable();
        parameters.Add("battleId", battleId);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, apiName, callback, parameters, null);
	}

    #endregion
}
