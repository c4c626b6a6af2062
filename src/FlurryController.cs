/*
 * Builds analytics events for dances, battles, the tutorial, the loading and login stages, the
 * shop, the garage and rewards, and sends them through FlurryAndroid. Each public method fills a
 * string-to-string dictionary from its arguments and from the current user held by
 * Singleton<GameParameters>. It then hands the dictionary to a private LogEvent overload, which
 * drops the event unless the game server is Live. DanceStart sets the instance id and resets the
 * continue counter, and the other dance events read both. Each loading stage has a Start method
 * that stores UnityEngine.Time.time and an End method that reports the seconds elapsed since then.
 * Per-song attempt and fail counts are kept in PlayerPrefs, so they persist between sessions.
 */
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// The fields keep state between calls: the dance instance id, the continue count and one start
/// time per loading stage. Results therefore depend on the order in which callers invoke the paired
/// methods on this instance.
/// </summary>
public class FlurryController : Singleton<FlurryController>
{
	/// <summary>
	/// Does no setup, so every field starts at its default value. Before its Start method runs, a
	/// start time is 0, and an End call then reports the whole time since the game started.
	/// </summary>
	public FlurryController ()
	{
		
	}

	// First Step
	#region Danec Start Method
	
	private int danceContinues;
	/// <summary>
	/// Stays null until the first DanceStart. Any dance, phase or freestyle event logged before
	/// then sends null as its Instance value.
	/// </summary>
	private string danceInstanceId;
	
	/// <summary>
	/// Logs the start of the selected dance. It also prepares the state that DanceContinue,
	/// DanceFinished, DanceFailed and the phase events read later.
	/// </summary>
	public void DanceStart ()
	{
		// Each call builds a new dictionary, so keys from an earlier event never carry over.
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Parts with magnetism", GetNumberOfAffinityParts (user));
		parameters.Add ("Circuit board", user.GetCurrentCircuitBoard ());

		// The key is per song. For dance 5 the key is "Dance_attempt_num_5". The first start reads
		// the default 0, then stores and reports 1. Nothing in this class resets the count.
		// RewardReceived and BattleRewardReceived read it back without changing it.
		int numbOfAttempt = UnityEngine.PlayerPrefs.GetInt ("Dance_attempt_num_" + user.SelectedDance.ID.ToString (), 0);
		numbOfAttempt++;
		UnityEngine.PlayerPrefs.SetInt ("Dance_attempt_num_" + user.SelectedDance.ID.ToString (), numbOfAttempt);
		parameters.Add ("Attempt", numbOfAttempt.ToString ());

		// Reading the property makes a fresh id each time, so it is stored once here. Every dance
		// event up to the next DanceStart carries this same id.
		this.danceInstanceId = GetNewInstanceID;

		parameters.Add ("Instance", this.danceInstanceId);

		// The continue counter is reset here, counted by DanceContinue and reported as "Jumper
		// cables" on finish.
		this.danceContinues = 0;

		// The song id is part of the event name, so each song gets its own event, for example
		// "Started Song 5".
		LogEvent ("Started Song " + user.SelectedDance.ID, parameters);
	}
 
	#endregion

	// Dance completed method
	#region Dance Completed Method
	
	public void DanceFinished (DanceScores danceScores, DanceResultReturnDTO danceResultReturnDTO)
	{
		// Repeats the difficulty, magnetism and circuit board fields of DanceStart so the start
		// and finish events can be compared field by field.
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Parts with magnetism", GetNumberOfAffinityParts (user));
		parameters.Add ("Circuit board", user.GetCurrentCircuitBoard ());
		// Only a total of exactly 0 counts as "no". Any other value, including a negative one, is
		// reported as "yes".
		parameters.Add ("Circuit board success", danceScores.TotalSpecialDanceScore == 0 ? "no" : "yes");
		parameters.Add ("Dance fever", danceScores.ComboCounter.ToString ());
		parameters.Add ("Stars", danceResultReturnDTO.Stars.ToString ());
		parameters.Add ("Highscore", danceResultReturnDTO.NewHighScore ? "yes" : "no");
		// Holds the number of DanceContinue calls since the most recent DanceStart.
		parameters.Add ("Jumper cables", this.danceContinues.ToString ());
		parameters.Add ("Instance", this.danceInstanceId);
		
		// The event name matches the one DanceFailed uses. The keys tell the two apart: this one
		// has Stars and Highscore, and DanceFailed has Fail number.
		LogEvent ("Finished Song " + user.SelectedDance.ID, parameters);
	
	}
 
	#endregion

	// Dance failed
	#region Dance Failed Method
	
	public void DanceFailed (DanceScores danceScores)
	{
		User user = Singleton<GameParameters>.Instance.User;
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		// This counter is separate from the attempt counter and is also per song. With 2 earlier
		// fails on dance 5, the key "Dance_fails_num_5" becomes 3 and the event reports "3".
		int numberFails = UnityEngine.PlayerPrefs.GetInt ("Dance_fails_num_" + user.SelectedDance.ID.ToString (), 0);
		numberFails++;
		UnityEngine.PlayerPrefs.SetInt ("Dance_fails_num_" + user.SelectedDance.ID.ToString (), numberFails);
		
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Parts with magnetism", GetNumberOfAffinityParts (user));
		// Phase here is the bare interlude counter. The quit, continue and phase events instead
		// put the song id in front of it.
		parameters.Add ("Phase", danceScores.InterludeCounter.ToString ());
		parameters.Add ("Fail number", numberFails.ToString ());
		parameters.Add ("Instance", this.danceInstanceId);
		LogEvent ("Finished Song " + user.SelectedDance.ID, parameters);
	}
 
	#endregion

	// dance quit and resume
	#region Dance Quit and Resume

	public void DanceQuit (DanceScores danceScores)
	{
		User user = Singleton<GameParameters>.Instance.User;
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Parts with magnetism", GetNumberOfAffinityParts (user));
		// Joins the song id and the interlude counter with a space. Song 5 at interlude 2 gives "5
		// 2".
		parameters.Add ("Phase", user.SelectedDance.ID.ToString () + " " + danceScores.InterludeCounter.ToString ());
		parameters.Add ("Instance", this.danceInstanceId);
		LogEvent ("Quit Song", parameters);
	}

	/// <summary>
	/// Logs that the player continued a dance and counts the continue for the next DanceFinished.
	/// </summary>
	public void DanceContinue (DanceScores danceScores)
	{
		User user = Singleton<GameParameters>.Instance.User;
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Parts with magnetism", GetNumberOfAffinityParts (user));
		parameters.Add ("Phase", user.SelectedDance.ID.ToString () + " " + danceScores.InterludeCounter.ToString ());
		parameters.Add ("Instance", this.danceInstanceId);
		// Incremented only after the parameters are built. It is set back to 0 only by DanceStart,
		// so continues from a dance that never reaches DanceFinished are still counted if
		// DanceFinished is called again without a new DanceStart.
		this.danceContinues++;
		LogEvent ("Use Continue", parameters);
	}
 
	#endregion

	// Dance and phase completed 
	#region Dance and Phase Completed

	public void SpecialDanceCompleted (DanceScores danceScores)
	{
		// The affinity configuration comes from the same user object read on the next line. Only
		// its IsAffinityRobotSet flag is used here.
		RobotAffinityConfiguration robotAffinityConfiguration = Singleton<GameParameters>.Instance.User.GetCurrentRobotAffinityConfiguration ();
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		User user = Singleton<GameParameters>.Instance.User;

		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Circuit board", user.GetCurrentCircuitBoard ());
		// Uses the same zero test as DanceFinished: a special dance total of 0 gives "no", and
		// anything else gives "yes".
		parameters.Add ("Circuit board success", danceScores.TotalSpecialDanceScore == 0 ? "no" : "yes");
		parameters.Add ("Set magnetism", robotAffinityConfiguration.IsAffinityRobotSet ? "yes" : "no");
		parameters.Add ("Instance", this.danceInstanceId);
		LogEvent ("Special Dance", parameters);
	}
	
	/// <summary>
	/// Every count comes from the caller. Only the song id and difficulty are read from the user.
	/// </summary>
	public void FreestyleCompleted (int maxDepth, int completedMoves, int tapsOnBeat, int tapsOffBeat)
	{
		User user = Singleton<GameParameters>.Instance.User;
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Max depth", maxDepth.ToString ());
		parameters.Add ("Freestyle moves", completedMoves.ToString ());
		parameters.Add ("Taps on beat", tapsOnBeat.ToString ());
		parameters.Add ("Taps off beat", tapsOffBeat.ToString ());
		parameters.Add ("Instance", this.danceInstanceId);
		LogEvent ("Freestyle", parameters);
	}
	
	/// <summary>
	/// The four hit counts are read from the phase counters of danceScores. They describe the
	/// current phase only, not the whole dance.
	/// </summary>
	public void DancePhaseCompleted (DanceScores danceScores)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Parts with magnetism", GetNumberOfAffinityParts (user));
		parameters.Add ("Phase", user.SelectedDance.ID.ToString () + " " + danceScores.InterludeCounter.ToString ()); 
		parameters.Add ("Number of perfects", danceScores.PhasePerfectHits.ToString ());   
		parameters.Add ("Number of goods", danceScores.PhaseGoodHits.ToString ());
		parameters.Add ("Number of bads", danceScores.PhaseBadHits.ToString ());
		parameters.Add ("Number of misses", danceScores.PhaseMissedHits.ToString ());
		parameters.Add ("Instance", this.danceInstanceId);
		LogEvent ("Dance Phase", parameters);
	}

	/// <summary>
	/// Takes the interlude counter as a plain int and adds no Instance value, so a pause is not
	/// tied to a dance instance.
	/// </summary>
	public void GamePauze (int interludeCounter)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Phase", user.SelectedDance.ID.ToString () + " " + interludeCounter.ToString ());
		LogEvent ("Dance Paused", parameters);
	}
	
	#endregion

	/// <summary>
	/// Counts the entries of the current affinity configuration whose Affintys list contains the
	/// affinity type of the selected dance. The count is returned as a string so it can go straight
	/// into a dictionary. If two entries list the dance's type, the result is "2". An empty
	/// configuration gives "0".
	/// </summary>
	private string GetNumberOfAffinityParts (User user)
	{
		RobotAffinityConfiguration currentRobotAffinityConfiguration = user.GetCurrentRobotAffinityConfiguration ();

		int affinityParts = 0;

		for (int i = 0; i < currentRobotAffinityConfiguration.Length; i++) {
			if (currentRobotAffinityConfiguration [i].Affintys.Contains (user.SelectedDance.AffinityType))
				affinityParts++;
		}

		return affinityParts.ToString ();
	}
	
	#region Song Download Start and End Methods
	
	public void SongDownloadStarted (DanceInfoDTO danceInfo)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		// Only the song id is recorded. SongDownloadEnd sends the same id so the two events can be
		// matched.
		parameters.Add ("Song id", danceInfo.ID.ToString ());
		LogEvent ("Song Download Start", parameters);
	}
	
	public void SongDownloadEnd (DanceInfoDTO danceInfo, string endReason)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Song id", danceInfo.ID.ToString ());
		// The end reason is passed through as given, with no check or mapping.
		parameters.Add ("Song end reason", endReason);
		
		LogEvent ("Song Download End", parameters);
	}
	
	#endregion
	
	#region Battle Start Method
	
	/// <summary>
	/// Difficulty comes from the argument, not from the user's selection. Song id and circuit board
	/// come from the battle and its playerReplay.
	/// </summary>
	public void BattleStarted (Battle battle, DanceInfoDTO danceInfo, Dance.Difficulty difficulty)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		
		parameters.Add ("Song id", battle.DanceID);
		parameters.Add ("Difficulty", difficulty.ToString ());
		parameters.Add ("Circuit board", battle.playerReplay.CircuitBoardInfoID);
		parameters.Add ("User level", user.Level.ToString ());
		// A TurnCount of exactly 1 is reported as player "B". Any other count, including 0, is
		// reported as "A".
		parameters.Add ("Player", battle.TurnCount == 1 ? "B" : "A");
		
		// Adds the 0-or-1 result for each of the five equipped parts, so the total is between 0
		// and 5. If only the head and legs belong to a matching set, the result is "2".
		int affinity = AsPartAffinityToDance (danceInfo, battle.playerReplay.RobotPartInfoHeadID);
		affinity += AsPartAffinityToDance (danceInfo, battle.playerReplay.RobotPartInfoTorsoID);
		affinity += AsPartAffinityToDance (danceInfo, battle.playerReplay.RobotPartInfoArmLeftID);
		affinity += AsPartAffinityToDance (danceInfo, battle.playerReplay.RobotPartInfoArmRightID);
		affinity += AsPartAffinityToDance (danceInfo, battle.playerReplay.RobotPartInfoLegsID);
		parameters.Add ("Parts with magnetism", affinity.ToString ());
		LogEvent ("Battle Start", parameters);
	}

	/// <summary>
	/// Returns 1 when the part's set lists the dance's affinity type. The lookup goes from part id
	/// to part info, then through SetIdentifier to the set, then to the set's affinities. An
	/// unknown part, an unknown set or no match each return 0. The string comparison is exact and
	/// case-sensitive.
	/// </summary>
	private int AsPartAffinityToDance (DanceInfoDTO danceInfo, int partID)
	{
		RobotPartInfoDTO partInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find (p => p.ID == partID);
		
		if (partInfo == null)
			return 0;
		
		RobotSetInfoDTO setInfo = Singleton<GameParameters>.Instance.GameInfo.RobotSets.Find (s => s.SetIdentifier == partInfo.SetIdentifier);
		
		if (setInfo == null)
			return 0;
		
		foreach (string setAffinity in setInfo.Affinitys) {
			if (setAffinity == danceInfo.AffinityType)
				return 1;
		}

		return 0;
	}

	#endregion	
	
	#region Battle Continue Method
	
	/// <summary>
	/// Battle step is the battle's TurnCount. Difficulty here is the user's selection, unlike
	/// BattleStarted, which takes it as an argument.
	/// </summary>
	public void BattleContinue (Battle battle)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		
		parameters.Add ("Song id", battle.DanceID);
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Battle step", battle.TurnCount.ToString ());
		
		LogEvent ("Battle Continue", parameters);
	}
	
	#endregion	

	#region Battle Result
	
	public void BattleResult (Battle battle, Dance.Difficulty difficulty)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		User user = Singleton<GameParameters>.Instance.User;
		BattlePlayerDTO player = battle.GetPlayer ();
		
		// Finds the first turn with a non-zero SpecialDance. Only whether one exists is used,
		// which becomes "Circuit board success".
		BattleTurnScoresDTO specialScore = player.TurnScores.Find (delegate(BattleTurnScoresDTO s) {
			return s.SpecialDance != 0;
		});
		// Counts the turns with a non-zero Combo. Turn combos of 0, 3 and 1 give "2".
		int dancefever = player.TurnScores.FindAll (delegate(BattleTurnScoresDTO s) {
			return s.Combo != 0;
		}).ToArray ().Length;
		
		parameters.Add ("Song id", battle.DanceID);
		parameters.Add ("Difficulty", difficulty.ToString ());
		parameters.Add ("Circuit board success", specialScore != null ? "yes" : "no");
		parameters.Add ("Dance fever", dancefever.ToString ());
		parameters.Add ("User level", user.Level.ToString ());
		
		LogEvent ("Battle Result", parameters);
	}

	#endregion
	
	#region Tutorial
	
	/// <summary>
	/// The step number becomes part of the event name, so step 3 is logged as "Tutorial Step 3".
	/// </summary>
	public void TutorialPartsStep (int step, string datakey, int timeSwapped)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Equiped part", datakey);
		parameters.Add ("Times swapped", timeSwapped.ToString ());
		
		LogEvent ("Tutorial Step " + step.ToString (), parameters);
	}

	public void TutorialRobotConfiguration (bool firstConfirmed, List<string> partsDataKeyList)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Confirmed first time", firstConfirmed ? "yes" : "no");
		
		string robotConfiguration = string.Empty;
		
		// Keeps only data keys that match a known robot part and skips unknown ones silently. Each
		// kept key is followed by ", ".
		foreach (string dataKey in partsDataKeyList) {
			RobotPartInfoDTO part = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find (p => p.DataKey == dataKey);
			
			if (part == null)
				continue;
			
			robotConfiguration += part.DataKey;
			robotConfiguration += ", ";
		}
		
		// Removes the trailing ", ". The keys "a" and "b" build "a, b, ", which becomes "a, b". If
		// nothing matched, the string stays empty and is logged empty.
		if (robotConfiguration.Length > 2)
			robotConfiguration = robotConfiguration.Remove (robotConfiguration.Length - 2, 2);
		
		parameters.Add ("Robot configuration", robotConfiguration);
		
		LogEvent ("Tutorial Step 7", parameters);
	}

	public void TutirialButtonsTutorials (DanceInfoDTO danceInfoDTO, int interludeCount, int attampts)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		string stepNumber = string.Empty;
		// Maps the tutorial dance name and the interlude count to a step number. TUTORIAL A gives
		// 8, 9 or 10 (for 0, 1, or more), B gives 11 or 12, and C gives 13 or 14. Any other name
		// leaves the step empty, so the event name ends as "Tutorial Step ".
		if (danceInfoDTO.Name == "TUTORIAL A") {
			if (interludeCount == 0)
				stepNumber = "8";
			else if (interludeCount == 1)
				stepNumber = "9";
			else
				stepNumber = "10";			
		} else if (danceInfoDTO.Name == "TUTORIAL B") {
			if (interludeCount == 0)
				stepNumber = "11";
			else 
				stepNumber = "12";
		} else if (danceInfoDTO.Name == "TUTORIAL C") {
			if (interludeCount == 0)
				stepNumber = "13";
			else
				stepNumber = "14";
		}
		
		// Parameter keys are sent exactly as written, including trailing spaces like the one here.
		// Any query on this key must include the space.
		parameters.Add ("Attempts ", attampts.ToString ());
		LogEvent ("Tutorial Step " + stepNumber.ToString (), parameters);
	}
	
	#endregion
	
	#region Latency Callibration

	public void LatencyCallibration (float latency, bool tutorial)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		// float.ToString() with no argument uses the current culture, so the decimal separator can
		// differ from one device to another.
		parameters.Add ("Latency", latency.ToString ());
		parameters.Add ("Location ", tutorial ? "tutorial" : "settings");
		
		LogEvent ("Latency Callibration", parameters);
	}
	
	public void TutorialSkipped (DanceInfoDTO danceInfoDTO, int phase)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Song id", danceInfoDTO.ID.ToString ());
		parameters.Add ("Phase", phase.ToString ());
		
		LogEvent ("Tutorial Skipped", parameters);
	}
	
	#endregion
	
	#region Loading Scene Login

	/// <summary>
	/// These fields hold UnityEngine.Time.time values, in seconds since the game started. Each one
	/// is written by its Start method and read by the matching End method. A Start called twice
	/// keeps only the later time.
	/// </summary>
	private float sceneLoginStartTime;
	
	private float loginStartTime;
	private float socialPlatformStartTime;
	
	private float automaticLoginStartTime;
	private float guestLoginStartTime;
	private float facebookLoginStartTime;
	private float ixdalorLoginStartTime;
	
	private float gameInfoStartTime;
	private float assetBundleInfoStartTime;
	private float checkBundleDataStartTime;
	private float bundleDownloaderStartTime;
	
	private float loadGameStartTime;
	private bool loadGameNewAccount;
	
	public void SceneLoginStart (string errorValue)
	{
		this.sceneLoginStartTime = UnityEngine.Time.time;
		
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		// A null or empty error is reported as "No error", so the Error Value key is always
		// present.
		if (!string.IsNullOrEmpty (errorValue))
			parameters.Add ("Error Value", errorValue);
		else
			parameters.Add ("Error Value", "No error");
		LogEvent ("Scene Login Start", parameters);
	}
	
	public void SceneLoginEnd (string userId)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		// Elapsed seconds are the current Time.time minus the stored start. A start at 3.5 and an
		// end at 5.0 give "1.5".
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.sceneLoginStartTime).ToString ());
		parameters.Add ("User ID", userId);
		LogEvent ("Scene Login End", parameters);
	}
	
	public void SceneLoginError (string error)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		// Logs only the error text. It does not use the stored start time.
		parameters.Add ("Error", error);
		LogEvent ("Scene Login Error", parameters);
	}
	
	#endregion
	
	#region Rules Scene Login

	public void LoginStart ()
	{
		this.loginStartTime = UnityEngine.Time.time;
		
		// Uses the overload without parameters. The elapsed time is reported only by LoginEnd.
		LogEvent ("Login Start");
	}
	
	public void LoginEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.loginStartTime).ToString ());
		LogEvent ("Login End", parameters);
	}
	
	#endregion
	
	#region Rules Scene Social Platform Login
	
	public void SocialPlatformStart ()
	{
		this.socialPlatformStartTime = UnityEngine.Time.time;
		
		LogEvent ("Social Login Start");
	}
	
	public void SocialPlatformEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.socialPlatformStartTime).ToString ());
		LogEvent ("Social Platform End", parameters);
	}
	
	/// <summary>
	/// Measures from the same start field as SocialPlatformEnd, so a failure reports how long the
	/// attempt ran before it failed.
	/// </summary>
	public void SocialPlatformFialed ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.socialPlatformStartTime).ToString ());
		LogEvent ("Social Platform Fialed", parameters);
	}
	
	#endregion
	
	#region Rules Scene Automatic Login
	
	public void AutomaticLoginStart ()
	{
		this.automaticLoginStartTime = UnityEngine.Time.time;
		
		LogEvent ("Automatic Login Start");
	}
	
	public void AutomaticLoginEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.automaticLoginStartTime).ToString ());
		LogEvent ("Automatic Login End", parameters);
	}
	
	#endregion
	
	#region Rules Scene Facebook Login
	
	public void FacebookLoginStart ()
	{
		this.facebookLoginStartTime = UnityEngine.Time.time;
		
		LogEvent ("Facebook Login Start");
	}
	
	public void FacebookLoginEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.facebookLoginStartTime).ToString ());
		LogEvent ("Facebook Login End", parameters);
	}
	#endregion
	
	#region Rules Scene Ixdalor Login
	
	public void IxdalorLoginStart ()
	{
		this.ixdalorLoginStartTime = UnityEngine.Time.time;
		
		LogEvent ("Ixdalor Login Start");
	}
	
	/// <summary>
	/// All three Ixdalor start variants share one start field, so IxdalorLoginEnd measures from
	/// whichever of them was called last.
	/// </summary>
	public void IxdalorFacebookLoginStart ()
	{
		this.ixdalorLoginStartTime = UnityEngine.Time.time;
		
		LogEvent ("Ixdalor Facebook Login Start");
	}
	
	/// <summary>
	/// Writes the same start field as the other two Ixdalor start methods.
	/// </summary>
	public void IxdalorGuestLoginStart ()
	{
		this.ixdalorLoginStartTime = UnityEngine.Time.time;
		
		LogEvent ("Ixdalor Guest Login Start");
	}
	
	public void IxdalorLoginEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.ixdalorLoginStartTime).ToString ());
		
		LogEvent ("Ixdalor Login End", parameters);
	}
	
	#endregion
	
	#region Rules Scene Game Info
	
	public void GameInfoStart ()
	{
		this.gameInfoStartTime = UnityEngine.Time.time;
		
		LogEvent ("Game Info Start");
	}
	
	public void GameInfoEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.gameInfoStartTime).ToString ());
		
		LogEvent ("Game Info End", parameters);
	}
	
	#endregion
	
	#region Rules Asset Bundle Info
	
	public void AssetBundleInfoStart ()
	{
		this.assetBundleInfoStartTime = UnityEngine.Time.time;
		
		LogEvent ("Asset Bundle Start Info");
	}
	
	public void AssetBundleInfoEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.assetBundleInfoStartTime).ToString ());
		
		LogEvent ("Asset Bundle Info End", parameters);
	}
	
	#endregion
	
	#region Rules Check Data
	
	public void CheckBundleDataStart ()
	{
		this.checkBundleDataStartTime = UnityEngine.Time.time;
		
		LogEvent ("Check Bundle Data Start");
	}
	
	public void CheckBundleDataEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.checkBundleDataStartTime).ToString ());
		
		LogEvent ("Check Bundle Data End", parameters);
	}
	
	#endregion
	
	#region Rules Bundle Downloader
	
	public void BundleDownloaderStart ()
	{
		this.bundleDownloaderStartTime = UnityEngine.Time.time;
		
		LogEvent ("Bundle Downloader Start");
	}
	
	public void BundleDownloaderEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.bundleDownloaderStartTime).ToString ());
		
		LogEvent ("Bundle Downloader End", parameters);
	}
	
	public void LoadingDataFailed (string error)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		// Measures from the time stored by BundleDownloaderStart, whichever loading stage actually
		// failed. The value is 0 if that method was never called.
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.bundleDownloaderStartTime).ToString ());
		parameters.Add ("Error", error);
		LogEvent ("Loading Data Failed", parameters);
	}
	
	#endregion
	
	#region Rules Load Game
	
	public void LoadGameStart ()
	{
		this.loadGameStartTime = UnityEngine.Time.time;
		
		LogEvent ("Load Game Start");
	}
	
	public void LoadGameEnd ()
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Time taken", (UnityEngine.Time.time - this.loadGameStartTime).ToString ());
		
		LogEvent ("Load Game End", parameters);
	}
	
	#endregion
	#region User Level UP

	/// <summary>
	/// Song, difficulty and stars describe the dance that produced the level-up. XP gain and New
	/// Level come from the server result object.
	/// </summary>
	public void UserLevelUp (DanceResultReturnDTO danceResultReturn)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Stars", danceResultReturn.Stars.ToString ());
		parameters.Add ("XP gain", danceResultReturn.NewUserXP.ToString ());
		parameters.Add ("New Level", danceResultReturn.NewUserLevel.ToString ());
		
		LogEvent ("Player Level Up", parameters);
	}

	/// <summary>
	/// Logs one event per unlocked id. The song id and difficulty are the user's current selection,
	/// and "Song unlocked" is the loop value. An empty list logs nothing.
	/// </summary>
	public void DancesUnlocked (List<int> danceIDs)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		User user = Singleton<GameParameters>.Instance.User;
		foreach (int danceID in danceIDs) {
			parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
			parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
			parameters.Add ("Song unlocked", danceID.ToString ());
			
			LogEvent ("Song Unlock", parameters);
			// The dictionary is reused, and Dictionary.Add throws on a duplicate key. Clearing it
			// here lets the next id add the same keys again.
			parameters.Clear ();
		}
	}

	/// <summary>
	/// Values are logged through ToString().ToLower(), so RateIt is sent as "rateit".
	/// </summary>
	public enum RateAppAlertAction
	{
		NoThanks,
		Later,
		RateIt
	}
	
	public void RateAppAlert (RateAppAlertAction action)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Action", action.ToString ().ToLower ());
		
		LogEvent ("Rate App Alert", parameters);
	}
	#endregion

	#region Reward Received Method
	
	public void RewardReceived (int partID)
	{
		// An unknown part id returns before anything is built, so no event is logged.
		RobotPartInfoDTO part = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find (p => p.ID == partID);
		
		if (part == null)
			return;
		
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		User user = Singleton<GameParameters>.Instance.User;
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Item id", part.DataKey);
		
		// This overload of GetInt returns 0 when the key is missing. It reads the count that
		// DanceStart last stored and does not increment it.
		int numbOfAttempt = UnityEngine.PlayerPrefs.GetInt ("Dance_attempt_num_" + user.SelectedDance.ID.ToString ());
		parameters.Add ("Attempt", numbOfAttempt.ToString ());

		LogEvent ("Reward Received", parameters);
	}

	/// <summary>
	/// Takes the data key directly, with no part lookup, and otherwise matches RewardReceived.
	/// </summary>
	public void BattleRewardReceived (string dataKey)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		User user = Singleton<GameParameters>.Instance.User;
		parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
		parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
		parameters.Add ("Item id", dataKey);
		
		int numbOfAttempt = UnityEngine.PlayerPrefs.GetInt ("Dance_attempt_num_" + user.SelectedDance.ID.ToString ());
		parameters.Add ("Attempt", numbOfAttempt.ToString ());
		
		LogEvent ("Battle Reward Received", parameters);
	}
	
	#endregion

	#region Robot Part Level UP

	public void RobotPartsLevelUp (DanceResultReturnDTO danceResultReturnDTO)
	{
		// Skips any part whose level did not change. The same part id logs "Part Level Up" with
		// the old part's key. A different id logs "Part Evolve" with the new part's key and no
		// level.
		foreach (RobotPartDanceResultReturnDTO robotPartResult in danceResultReturnDTO.RobotParts) {
			if (robotPartResult.OldLevel == robotPartResult.NewLevel)
				continue;
			
			Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
			RobotPartInfoDTO oldPartInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find (p => p.ID == robotPartResult.OldRobotPartID);
			User user = Singleton<GameParameters>.Instance.User;
			
			if (robotPartResult.OldRobotPartID == robotPartResult.NewRobotPartID) {
				parameters.Add ("Part id", oldPartInfo.DataKey);
				// XP gain is the new XP minus the old XP. Values of 80 and 120 give "40".
				parameters.Add ("XP gain", (robotPartResult.NewXP - robotPartResult.OldXP).ToString ());
				parameters.Add ("New Level", robotPartResult.NewLevel.ToString ());
				parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
				parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
				
				LogEvent ("Part Level Up", parameters);
			} else {
				RobotPartInfoDTO newPartInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find (p => p.ID == robotPartResult.NewRobotPartID);
				
				parameters.Add ("Part id", newPartInfo.DataKey);
				parameters.Add ("XP gain", (robotPartResult.NewXP - robotPartResult.OldXP).ToString ());
				parameters.Add ("Song id", user.SelectedDance.ID.ToString ());
				parameters.Add ("Difficulty", user.SelectedDifficulty.ToString ());
				
				LogEvent ("Part Evolve", parameters);
			}
		}
	}
	
	#endregion

	#region Part Reapir method
	
	/// <summary>
	/// Chooses the method label from three arguments. A zero repair value, zero duplicates and
	/// non-zero gears give "gears". A zero repair value, non-zero duplicates and zero gears give
	/// "spare part". Every other combination, including all three zero, gives "scrap metal". The
	/// nuts-and-bolts cost does not affect the label.
	/// </summary>
	public void PartRepiar (string partDataKey, int repairValue, int nutAndBolts, int gears, int numbDuplicates, List<string> userPartDataKeys = null)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Part id ", partDataKey);

		if (repairValue == 0 && numbDuplicates == 0 && gears != 0) {
			parameters.Add ("Method ", "gears");
		} else if (repairValue == 0 && numbDuplicates != 0 && gears == 0) {
			parameters.Add ("Method ", "spare part");
		} else {
			parameters.Add ("Method ", "scrap metal");
		}
		
		parameters.Add ("Repair value", repairValue.ToString()); 
		parameters.Add ("Cost Nuts and bolts", nutAndBolts.ToString ());
		parameters.Add ("Cost Gears", gears.ToString ());
		parameters.Add ("Scrap parts used", numbDuplicates.ToString ());
		
		LogEvent ("Repair", parameters);
	}
	
	#endregion

	#region Robot Garage Methods
	
	public void UpdateRobotRig (bool isAssambly, RobotPartData selectedPart)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		// A circuit board is reported as "circuit board" with the board's data key. Any other part
		// reports its Type and data key from robotPartInfoDTO.
		if (selectedPart.IsCircuitBoard) {
			parameters.Add ("Swapped part", "circuit board");
			parameters.Add ("Part id", selectedPart.circuitBoard.DataKey);
		} else {
			parameters.Add ("Swapped part", selectedPart.robotPartInfoDTO.Type);
			parameters.Add ("Part id", selectedPart.robotPartInfoDTO.DataKey);
		}
		//The only to indicate where has rotated so there are only two scenarios "Assembly" and "Gacha"
		parameters.Add ("Location", isAssambly ? "Assembly" : "Gacha"); 
		
		LogEvent ("Rig Edit", parameters);
	}
	
	public void RandomizedRobot ()
	{
		LogEvent ("Randomized Robot");
	}
	
	public void RobotRigAdded (int rigNumber)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		parameters.Add ("Rig number", rigNumber.ToString ());
		LogEvent ("Robot Rig Added",parameters);
	}
	
	#endregion
	
	#region Garage Space Alert
	
	public enum GarageSpaceAlertAction
	{
		Cancel,
		BuyMore,
		SellParts
	}
	
	/// <summary>
	/// Records the capacity and the current part count at the moment the alert is answered, along
	/// with the lowercased action.
	/// </summary>
	public void GarageSpaceAlert (GarageSpaceAlertAction action)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();

		User user = Singleton<GameParameters>.Instance.User;
		parameters.Add ("Max parts", user.BoxSpaceSize.ToString());
		parameters.Add ("Number of parts", user.RobotParts.Count.ToString());

		parameters.Add ("Action ", action.ToString ().ToLower());
		LogEvent ("Garage Space Alert", parameters);
	}
	#endregion
	
	#region Buy Item and Gatcha completed

	public enum ShopCurrencyType
	{
		NutsBolts,
		Gears,
		CPU
	}
	
	public void BuyItemCompleted (ShopItemInfoDTO shopItemInfo, ShopCurrencyType currencyType)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Item id", shopItemInfo.ID);
		// Only NutsBolts and Gears add currency fields. For any other value, such as CPU, the
		// event carries only the item id.
		switch (currencyType) {
		case ShopCurrencyType.NutsBolts:
			parameters.Add ("Currency id", "Nuts and bolts");
			parameters.Add ("Currency cost", shopItemInfo.CostNutsAndBolts.ToString ());
			break;
		case ShopCurrencyType.Gears:
			parameters.Add ("Currency id", "Gears");
			parameters.Add ("Currency cost", shopItemInfo.CostGears.ToString ());
			break;
		}
 
		LogEvent ("Buy Item", parameters);
	}
	
	/// <summary>
	/// Builds the list of pulled parts the same way TutorialRobotConfiguration does: unknown part
	/// ids are skipped, and keys are joined with ", " with the trailing separator removed.
	/// </summary>
	public void BuyGachaCompleted (GachaPool gachaPool, List<RobotPart> robotParts, int cost, bool chanceIncreasPossible, int numberOfSteps, float chance)
	{
		List<RobotPartInfoDTO> parts = Singleton<GameParameters>.Instance.GameInfo.RobotParts;
		
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Gacha id", gachaPool.poolIdentifier);
		
		string robotPartsData = string.Empty;
		foreach (RobotPart part in robotParts) {
			RobotPartInfoDTO partInfo = parts.Find (p => p.ID == part.RobotPartInfoID);
			if (partInfo == null)
				continue;
			robotPartsData += partInfo.DataKey + ", ";
		}
		
		if (robotPartsData.Length > 2)
			robotPartsData = robotPartsData.Remove (robotPartsData.Length - 2, 2);
		
		parameters.Add ("Gacha items", robotPartsData);
		
		// Only the two pool currencies named here add a Currency id. Currency cost is always added
		// from the cost argument.
		switch (gachaPool.currency) {
		case GachaPool.Currency.NutsAndBolts:
			parameters.Add ("Currency id", "Nuts and bolts");
			break;
		case GachaPool.Currency.Gears:
			parameters.Add ("Currency id", "Gears");
			break;
		}
		
		parameters.Add ("Currency cost", cost.ToString ());
		
		// If an increase is possible, a single step means "no" and any other step count means
		// "yes". If it is not possible, the literal "not avaiable" is sent.
		if (chanceIncreasPossible)
			parameters.Add ("Increased chance", numberOfSteps == 1 ? "no" : "yes");
		else
			parameters.Add ("Increased chance", "not avaiable");
		
		parameters.Add ("Number of increase steps", numberOfSteps.ToString ());
		parameters.Add ("Change percentage", chance.ToString ());
		
		LogEvent ("Buy Gacha", parameters);
	}
	
	#endregion

	#region Sell Items completed
	
	/// <summary>
	/// Logs one "Sold items" event per part, then one "Junkyard" summary. All of them share one
	/// instance id so they can be grouped.
	/// </summary>
	public void SellItemsCompleted (List<RobotPart> selectedParts, int sellValue)
	{
		string instanceID = this.GetNewInstanceID;
		
		User user = Singleton<GameParameters>.Instance.User;
		List<RobotPartInfoDTO> parts = Singleton<GameParameters>.Instance.GameInfo.RobotParts;
		
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();

		foreach (RobotPart part in selectedParts) {
			// Clearing at the top of the loop lets the shared dictionary take the same keys again,
			// even after an iteration that was skipped.
			parameters.Clear ();
			RobotPart[] allParts = user.RobotParts.FindAll (p => p.RobotPartInfoID == part.RobotPartInfoID).ToArray ();
			RobotPartInfoDTO partInfo = parts.Find (p => p.ID == part.RobotPartInfoID);

			if (partInfo == null || allParts == null)
				continue;

			// "Duplicate" is "yes" when the user's part list, as it is at call time, holds more
			// than one part with this info id.
			bool isduplicate = allParts.Length > 1;

			parameters.Add ("Part id", partInfo.DataKey);
			parameters.Add ("Duplicate", isduplicate ? "yes" : "no");

			parameters.Add ("Instance id", instanceID);
			LogEvent ("Sold items", parameters);
		}
		
		parameters.Clear ();
		// Parts sold is the length of the input list, so skipped unknown parts are still counted.
		parameters.Add ("Parts sold", selectedParts.Count.ToString ());
		parameters.Add ("Sell value", sellValue.ToString ());
		parameters.Add ("Instance id", instanceID);
		
		LogEvent ("Junkyard", parameters);
	}
	
	#endregion

	#region  Login rewards Consecutive and Cumulative Login

	public void ConsecutiveLoginNutsAndBolts (int nutsAndBolts, int days)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Day", days.ToString ());
		// Consecutive-login currency rewards share this event name with ConsecutiveLoginPrize and
		// always report the prize as "softcurrency".
		parameters.Add ("Prize", "softcurrency");
		parameters.Add ("Prize Amount", nutsAndBolts.ToString ());
		
		LogEvent ("Consecutive login", parameters);
	}
	
	public void ConsecutiveLoginPrize (PrizeItemInfoDTO awaredPriceItemInfo, int days)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Day", days.ToString ());
		
		// An item of type "part" is reported by its ItemID with an amount of 1. Any other type is
		// reported by its type name and its Amount.
		if (awaredPriceItemInfo.ItemType == "part") {
			parameters.Add ("Prize", awaredPriceItemInfo.ItemID);
			parameters.Add ("Prize Amount", "1");
		} else {
			parameters.Add ("Prize", awaredPriceItemInfo.ItemType);
			parameters.Add ("Prize Amount", awaredPriceItemInfo.Amount.ToString ());
		}
		
		LogEvent ("Consecutive login", parameters);
	}
	
	public void CumulativeLoginPrize (LoginMilestoneInfoDTO loginMilestoneInfo, int days)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		parameters.Add ("Day", days.ToString ());
		
		// Uses the same part-or-other rule as ConsecutiveLoginPrize, but logs under the milestone
		// event name.
		if (loginMilestoneInfo.ItemType == "part") {
			parameters.Add ("Prize", loginMilestoneInfo.ItemID);
			parameters.Add ("Prize Amount", "1");
		} else {
			parameters.Add ("Prize", loginMilestoneInfo.ItemType);
			parameters.Add ("Prize Amount", loginMilestoneInfo.Amount.ToString ());
		}
		
		LogEvent ("Milestone Login", parameters);
	}

	#endregion
	
	#region RDP Fan page
	
	public void RDPFanPagePressed ()
	{
		LogEvent ("RDP Fan Page");
	}
	
	#endregion
	
	#region Facebook Invite and Challenge

	public enum FacebookInviteAction
	{
		Invite,
		Challenge
	}
	
	public void FacebookInvite (FacebookInviteAction action, string location)
	{
		Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string> ();
		
		// Both keys carry trailing spaces: one after "Action" and two after "Location". They are
		// sent exactly as written.
		parameters.Add ("Action ", action.ToString ().ToLower ());
		parameters.Add ("Location  ", location);
		LogEvent ("Facebook Invite", parameters);
	}
	
	#endregion

	#region On Application Pausse

	/// <summary>
	/// true is logged as backgrounded and false as foregrounded. The method adds no parameters.
	/// </summary>
	public void OnApplicationPause (bool pauseStatus)
	{
		if (pauseStatus) {
			LogEvent ("On Application Backgrounded");
		} else {
			LogEvent ("On Application Foregrounded");
		}
	}
	#endregion

    /// <summary>
    /// The PlayerPrefs key under which the generated user id is stored.
    /// </summary>
    public const string FlurryGeneratedUserID = "FlurryGeneratedUserID";


	#region Start Session
 
	public void StartSession ()
	{
		// Off Live, the method returns before touching PlayerPrefs, so no id is created and no
		// session is started.
		if (GameConstants.CurrentGameServer != GameConstants.GameServer.Live)
			return;
		
		string deviceID = string.Empty;
	
		// The first Live run creates a GUID and writes it to disk at once with PlayerPrefs.Save.
		// Later runs read the stored id back, so the user id stays the same across launches on
		// this device.
		if (!UnityEngine.PlayerPrefs.HasKey (FlurryGeneratedUserID)) {
			deviceID = System.Guid.NewGuid ().ToString ();
			UnityEngine.PlayerPrefs.SetString (FlurryGeneratedUserID, deviceID);
			UnityEngine.PlayerPrefs.Save ();
		} else {
			deviceID = UnityEngine.PlayerPrefs.GetString (FlurryGeneratedUserID);
		}
		
		// Starts the session and then sets the user id. Every event logged through LogEvent goes
		// through FlurryAndroid.
		FlurryAndroid.onStartSession ("FLURRY_ANDROID_API_KEY", false, false);
		FlurryAndroid.setUserID (deviceID);
	}
	#endregion

	#region Log Event
 
	/// <summary>
	/// Every event in this class passes through one of these two overloads. Each applies the same
	/// Live-server gate, so other servers send nothing. No caller here passes isTimed, so it stays
	/// false.
	/// </summary>
	private void LogEvent (string eventName, bool isTimed = false)
	{
		if (GameConstants.CurrentGameServer != GameConstants.GameServer.Live)
			return;
		
		FlurryAndroid.logEvent (eventName, isTimed);
	}

	private void LogEvent (string eventName, Dictionary<string, string> parameters, bool isTimed = false)
	{
		if (GameConstants.CurrentGameServer != GameConstants.GameServer.Live)
			return;
		
		FlurryAndroid.logEvent (eventName, parameters, isTimed);
	}

	//Used to log event with timed = YES
	private void EndTimedEvent (string eventName, Dictionary<string, string> parameters)
	{
		// Uses the same Live gate as LogEvent and ends the timed event by name only.
		if (GameConstants.CurrentGameServer != GameConstants.GameServer.Live)
			return;
		
		FlurryAndroid.endTimedEvent (eventName);
	}

	private void EndLogEvent (string eventName, Dictionary<string, string> parameters)
	{
		// Uses the same Live gate, and this variant passes the parameters along with the event
		// name.
		if (GameConstants.CurrentGameServer != GameConstants.GameServer.Live)
			return;
		
		FlurryAndroid.endTimedEvent (eventName, parameters);
	}
	#endregion

	#region Help methods
	
	/// <summary>
	/// Wraps each pair in braces without separators. Keys A=1 and B=x give "{A:1}{B:x}", in the
	/// dictionary's enumeration order. An empty dictionary gives "".
	/// </summary>
	private string ConvertParametersToString (Dictionary<string, string> parameters)
	{
		string returnValue = string.Empty;
		
		foreach (KeyValuePair<string,string> pair in parameters) {
			returnValue += "{" + pair.Key + ":" + pair.Value + "}";
		}
		
		return returnValue;
	}

	private bool IsiOSPlatfrom {
		get {
			// True only when Unity reports the iPhone player runtime.
			return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer;
		}
	}

	private bool IsAndroidPlatfrom {
		get {
			// True only when Unity reports the Android runtime.
			return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android;
		}
	}

	private string GetTimestamp (DateTime value)
	{
		// Gives a 14-digit local time from year to second, using a 24-hour clock.
		return value.ToString ("yyyyMMddHHmmss");
	}

	private string GetNewInstanceID {
		get {
			// Adds the 14-digit timestamp directly after the 36-character GUID, with no separator,
			// giving 50 characters. Each read makes a new value, so callers store the result
			// instead of reading the property again.
			return System.Guid.NewGuid ().ToString () + GetTimestamp (DateTime.Now);
		}
	}
	#endregion
}
