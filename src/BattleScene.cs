/*
 * Runs one turn of a robot dance battle in its own Unity scene. Start reads the current battle,
 * picks the dance and one of its supported scenes at random, and loads the dance prefab. In the
 * load callback it starts StartBattle, which loads the scene additively, builds both robots,
 * creates the score tracker and places the dance. For a battle that is already finished it shows
 * the end results; otherwise it plays a list of one or two sections. From then on
 * NotificationCenter events drive the flow: interlude and dance-end handlers gather scores into
 * newTurnScores and advance sectionListIndex, and the result views send the scores through
 * BattleDAL before the reward roulette and the finished view. The section list, its index and
 * newTurnScores are shared by all handlers, so they are set before the observers are registered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Main class for the battle scene
/// </summary>
public class BattleScene : MonoBehaviour
{
	/// <summary>
	/// Replaced in StartBattle by the robot built from the player's replay, which is also handed to
	/// inputRecognizer.
	/// </summary>
	public RobotController playerRobotController;
	public RobotController opponentRobotController;
	public CircuitBoardPhase circuitBoardPhase;
	public FreestyleInputController freestyleInputController;
	public BattleResultsViewController battleResultsViewController;
	public BattleInterludeViewController battleInterludeViewController;
	public RouletteRewardViewController rouletteRewardViewController;
	public BattleHUDViewController battleHUDViewController;
	public BattleResultInterlude battleResultInterlude;
	public BattleFinishedViewController battleFinishedViewController;

	public Transform danceParent;
	public InputRecognizer inputRecognizer;
	/// <summary>
	/// Stays null until StartBattle instantiates the prefab, so PauseDance and ResumeDance check it
	/// before use.
	/// </summary>
	private Dance dance;
	/// <summary>
	/// Records the player's robot during play; its replay is sent with every submission to
	/// BattleDAL. opponentRecorder replays the opponent's stored moves.
	/// </summary>
	DanceReplayRecorder playerRecorder;
	DanceReplayRecorder opponentRecorder;
	DanceInfoDTO selectedDanceInfo;
	
	Transform robotSpawnPoint;
	Transform opponentRobotSpawnPoint;
	
	Battle battle;
	
	MovingCameras movingCameras;

	/// <summary>
	/// Holds one or two section indexes from CacultateSectionIndexList; the first entry is the
	/// section to replay or start from.
	/// </summary>
	List<int> sectionNumberList;
	int sectionListIndex; //point to current section to play based on turn. start with 0
	/// <summary>
	/// Set in StartBattle when the first section is not 0, so the first interlude shows stored
	/// scores for the section before it. It is cleared after that first use.
	/// </summary>
	bool showPreviousInterlude = false; //start with false, would be corrected on play.

	int maxSectionsCount; //the max sections avaliable in this dance. Get from dance

	/// <summary>
	/// Holds scores gathered in this session, one per interlude or dance end. They are submitted to
	/// the server and merged into the player's TurnScores, and GetWinStateCompInterludes counts
	/// them on top of the stored scores.
	/// </summary>
	private List<BattleTurnScoresDTO> newTurnScores = new List<BattleTurnScoresDTO>();

	/// <summary>
	/// Created by ShowSpinner and nulled by HideSpinner, so at most one popup spinner exists;
	/// loadingSpinner is a separate, scene-assigned one.
	/// </summary>
	SpinnerPopupViewController spinner;
	AlertPopupViewController alertPopup;
	public SpinnerPopupViewController loadingSpinner;

	public DanceScores DanceScores { get; private set; }

	/// <summary>
	/// Waits for RobotController.CreateRobot, then moves the robot to the pose of the named spawn
	/// object, renames it and passes it to callBack. The spawn object is looked up by path, so the
	/// dance scene must already be loaded.
	/// </summary>
	private IEnumerator ConstructRobot (string name, string spawnPointName, ReplayDTO replay, bool listenToUserInput, System.Action<RobotController> callBack)
	{
		var robotConfiguration = replay.GetRobotConfiguration();
		RobotController robotController = null;
		yield return RobotController.CreateRobot(name, robotConfiguration, listenToUserInput, delegate(RobotController loadedRobotController){
			robotController = loadedRobotController;
		});

		var spawnPoint = GameObject.Find(spawnPointName).transform;
		robotController.transform.position = spawnPoint.position;
		robotController.transform.rotation = spawnPoint.rotation;
		robotController.name = name;

		callBack(robotController);
	}
	
	/// <summary>
	/// Registers view events and resolves the dance, scene and difficulty; the rest of the setup
	/// waits for the asset load.
	/// </summary>
	void Start(){
		loadingSpinner.Show("LOADING");
		Singleton<InputTracker>.Instance.FindCamera();

		movingCameras = GameObject.FindObjectOfType<MovingCameras>();

		// Missing references below are only logged and execution continues.
		battle = Singleton<GameParameters>.Instance.CurrentBattle;
	
		if (battle == null) {
			Debug.LogError ("No current battle has been set");
		}
		if (battleInterludeViewController == null) {
			Debug.LogError ("No battleInterludeViewController has been set");
		}
		if (battleResultsViewController == null) {
			Debug.LogError ("No battleResultsViewController has been set");
		}
		if (battleHUDViewController == null) {
			Debug.LogError ("No battleHUDViewController has been set");
		}

		battleInterludeViewController.OnSubmitButtonPressed += SubmitTurn;
		battleHUDViewController.OnPausePressed += PauseDance;
		battleHUDViewController.OnContinuePressed += ResumeDance;

		// Dance IDs are compared to battle.DanceID as strings. When no dance matches, the entry at
		// index 1 of Dances is used.
		selectedDanceInfo = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(d=> d.ID.ToString() == battle.DanceID);

		if (selectedDanceInfo == null) {
			selectedDanceInfo = Singleton<GameParameters>.Instance.GameInfo.Dances[1];
		}

		var difficulty = Singleton<GameParameters>.Instance.User.SelectedDifficulty;
		// SupportedScenes is comma-separated, and Random.Range with int bounds excludes the upper
		// bound, so the index lies in [0, Length). For example, "A, B" splits to "A" and " B"; if
		// index 1 is picked, Trim yields "B".
		string[] availableScenes = selectedDanceInfo.SupportedScenes.Split(',');
		int randomSceneInt = Random.Range(0, availableScenes.Length);
		string sceneName = availableScenes[randomSceneInt].Trim();

		string dancePrefabName = selectedDanceInfo.AssetIdentifier;
		// Loading is asynchronous; the scene name and difficulty are chosen beforehand and
		// captured for StartBattle.
		Singleton<AssetBundles>.Instance.LoadAsset (dancePrefabName, "Dances/", false, delegate(Object dancePrefabObject){ //dance is simply the name of the prefab
			StartCoroutine (StartBattle(dancePrefabObject, sceneName, difficulty, dancePrefabName));		
		});
	}

	/// <summary>
	/// Runs after the dance prefab loads. Each step waits on the one before: the scene supplies
	/// spawn points for the robots, and the robots are needed by the scores and the recorders.
	/// </summary>
	private IEnumerator StartBattle(Object dancePrefabObject, string sceneName, Dance.Difficulty difficulty, string dancePrefabName){
		// When the prefab is missing, the spinner is hidden and the error is logged; nothing else
		// is set up.
		if (dancePrefabObject != null) {
			// Load Dance Scene
			yield return Application.LoadLevelAdditiveAsync(sceneName);
			// Place robots
			yield return StartCoroutine(ConstructRobot("PlayerRobot", "Spawnpoints/RobotSpawnpoint", battle.playerReplay, true, delegate(RobotController loadedRobotController) {
				playerRobotController = loadedRobotController;
			}));
			
			// The player's robot is created at runtime, so the recognizer only gets its target
			// here.
			inputRecognizer.robotController = playerRobotController;

			yield return StartCoroutine(ConstructRobot("OpponentRobot", "Spawnpoints/OpponentRobotSpawnpoint", battle.opponentReplay, false, delegate(RobotController loadedRobotController) {
				opponentRobotController = loadedRobotController;
			}));				
				
			// Create DanceScores
			this.DanceScores = gameObject.AddComponent<DanceScores>();
			// DanceScores is null until this point, which is why PauseDance guards its use.
			this.DanceScores.SetScoreSettings(inputRecognizer.tapRegion, selectedDanceInfo, difficulty, battle.playerReplay);
			
			// Place Dance
			GameObject danceGameObject = Instantiate (dancePrefabObject) as GameObject;
			dance = danceGameObject.GetComponent<Dance>();
			dance.transform.parent = danceParent;
			dance.transform.localScale = Vector3.one;
			dance.danceInfoDTO = selectedDanceInfo;
			dance.SetDanceDifficulty (difficulty);
			
			// The filter is added disabled; circuitBoardPhase keeps a reference to it.
			circuitBoardPhase.DanceLowPassFilter = dance.gameObject.AddComponent<AudioLowPassFilter>();
			circuitBoardPhase.DanceLowPassFilter.enabled = false;
			
			// Start Dance Replay
			playerRecorder = DanceReplayRecorder.Create(dance, playerRobotController, battle.playerReplay);
			opponentRecorder = DanceReplayRecorder.Create(dance, opponentRobotController, battle.opponentReplay);
			
			
			//  Prepear for getting battled section from begining or play old section.
			if (battle.IsBattleFinished) {
				yield return new WaitForSeconds(2.0f);
				yield return loadingSpinner.Hide();
				yield return new WaitForSeconds(.5f);
				ShowBattleEndRusults();
			} else {
				maxSectionsCount = dance.GetBattleSectionCount();
				// For example, TurnCount 2 with 3 sections gives [1, 2], while TurnCount 3 with 3
				// sections gives only [2].
				sectionNumberList = CacultateSectionIndexList (battle.TurnCount, maxSectionsCount);
				sectionListIndex = 0;

				// True for any turn after the second, where the list starts at a section above 0.
				showPreviousInterlude = !(sectionNumberList[sectionListIndex] == 0);
			
				// The start beat includes the interlude before the section. Converted to seconds
				// plus audio driver latency, it is set on both recorders and the dance so that
				// they stay in step.
				int sectionStart = dance.GetBattleSectionStartWithInterlude (sectionNumberList[sectionListIndex]);
				float sectionStartTime = dance.TimeInfo.BeatToTime (sectionStart) + UserStats.AudioDriverLatency;
				playerRecorder.SetTime(sectionStartTime);
				opponentRecorder.SetTime(sectionStartTime);
				
				dance.SetTime(sectionStartTime);
				dance.ReloadElements (difficulty);

				// TurnCount 0 or 1 reports a battle start; later turns report a continuation.
				if (battle.TurnCount < 2)
				{
					Singleton<FlurryController>.Instance.BattleStarted(battle, dance.danceInfoDTO, difficulty);
				}
				else
				{
					Singleton<FlurryController>.Instance.BattleContinue(battle);
				}

				// Adding observers for things happening in dance and turning on / off different stuff to produce transitions and give feedback to the player
				NotificationCenter.AddObserver("NotificationDancePlaybackFinished", OnDanceFinished);
				NotificationCenter.AddObserver("NotificationPhaseStartedInterlude", OnInterludeStarted);
				NotificationCenter.AddObserver("NotificationPhaseFinishedInterlude", OnInterludeFinished);
				NotificationCenter.AddObserver("NotificationPhaseStartedCircuit", OnCircuitboardStarted);
				NotificationCenter.AddObserver("NotificationPhaseStartedFreestyle", OnFreestyleStarted);

				Debug.Log(battle.GetPlayer().Name);
				Debug.Log(battle.GetOpponent().Name);
				battleHUDViewController.ShowNames(battle.GetPlayer().Name, battle.GetOpponent().Name);
				battleHUDViewController.UpdateWinIcon(GetWinStateCompInterludes());
				battleHUDViewController.ShowDanceSection(maxSectionsCount, sectionNumberList[sectionListIndex] + 1);
				playerRecorder.StartRecording();

				// On turn 0 the opponent's replay is not played.
				if (battle.TurnCount > 0) {
					opponentRecorder.PlayReplay();
				}
				
				// Waits give the scene time to settle before the spinner hides and the dance
				// starts.
				yield return new WaitForSeconds(2.0f);
				yield return loadingSpinner.Hide();
				yield return new WaitForSeconds(.5f);
				dance.Play(difficulty);
			}
			
		} else {
			loadingSpinner.Hide();
			Debug.Log("Error: Dance prefab could not be found: "+dancePrefabName);
		}
	}
	
	void OnDestroy()
	{
		// Unregisters this object from NotificationCenter so that events do not reach a destroyed
		// scene object.
		NotificationCenter.RemoveObserver(this);
	}


		/// <summary>
		/// Fades out the audio over one second.
		/// </summary>
		/// <returns>The fadeout routine.</returns>
	IEnumerator AudioFadeoutRoutine()
	{
		// Lowers volume linearly from 1 to 0 over one second, one step per frame; for example,
		// after 0.25 s it is 0.75. The audio is then paused, not stopped.
		float fadeOutTotalTimeSec = 1.0f;
		float time = 0.0f;
		while (time < fadeOutTotalTimeSec)
		{
			time += Time.deltaTime;
			dance.audio.volume = 1.0f - time / fadeOutTotalTimeSec;
			yield return 0;
		}
		dance.audio.Pause();
	}

	
	/// <summary>
	/// Each interlude takes one of three cases: show stored scores for the previous section, close
	/// the current section while more remain, or end the battle.
	/// </summary>
	void OnInterludeStarted(Notification notification)
	{			
		BattlePlayerDTO player = battle.GetPlayer();
		BattlePlayerDTO opponent = battle.GetOpponent();
		
		BattleTurnScoresDTO currentUserBattleResult = null;
		BattleTurnScoresDTO opponentBattleResult = null;

		bool battleEnds = false;

		// prepere what data to send to interlude view. Or, if battle end result, try to show the only one section;
		if (showPreviousInterlude) {
			// Both scores come from stored TurnScores at section - 1; GetUserBattleScoreDTO
			// returns null if either has none there.
			currentUserBattleResult = GetUserBattleScoreDTO(player, sectionNumberList[sectionListIndex]-1);
			opponentBattleResult = GetUserBattleScoreDTO(opponent, sectionNumberList[sectionListIndex]-1);
			showPreviousInterlude = false;
		} else if (sectionListIndex < sectionNumberList.Count -1) {	
			currentUserBattleResult = DanceScores.GetBattleTurnScore();
			opponentBattleResult = GetUserBattleScoreDTO(opponent, sectionNumberList[sectionListIndex]);
			newTurnScores.Add(currentUserBattleResult);

			opponentRecorder.Stop();
			 opponentRobotController.StartAnimation("idle_basic");
			sectionListIndex++;
		} else {
			// battle end result
			currentUserBattleResult = DanceScores.GetBattleTurnScore();
			newTurnScores.Add(currentUserBattleResult);
			battleEnds = true;
		}
		
		
		// Both scores may be null here, as in the cases above.
		battleInterludeViewController.ShowInterlude(currentUserBattleResult, battleEnds, opponentBattleResult);

		// Start moving cameras out / show interlude UI
		battleHUDViewController.UpdateWinIcon(GetWinStateCompInterludes());

		movingCameras.Play();

		// Notify that we are done with the interlude if it is the final and show results instead of interlude

		if (battleEnds)
		{
			battleHUDViewController.HideDanceSection();
			StartCoroutine(AudioFadeoutRoutine());
			playerRobotController.StartAnimation("idle_basic");
			opponentRobotController.StartAnimation("idle_basic");

			AudioController.Play("FinalResultScreen");

		}
	}

	/// <summary>
	/// Uses the already advanced index, so the HUD shows the next section number, 1-based.
	/// </summary>
	void OnInterludeFinished(Notification notification)
	{
		battleInterludeViewController.HideInterlude();
		battleHUDViewController.ShowNames(battle.GetPlayer().Name,battle.GetOpponent().Name);
		battleHUDViewController.UpdateDanceSection(sectionNumberList[sectionListIndex]+1);
		movingCameras.Stop();
	}

	/// <summary>
	/// Acts only when the current section is the dance's last one. For example, with 3 sections,
	/// section index 1 returns early and index 2 proceeds.
	/// </summary>
	void OnDanceFinished(Notification notification)
	{
		if (sectionNumberList[sectionListIndex] != maxSectionsCount-1){ 
			// if is not the last section to play, nothing to finish yet
			return;
		}
		
		battleHUDViewController.HideDanceSection();
		
		BattleTurnScoresDTO newUserBattleResult = DanceScores.GetBattleTurnScore();
		newTurnScores.Add(newUserBattleResult);
		
		BattlePlayerDTO currentPlayer = battle.GetPlayer();
		BattlePlayerDTO opponentPlayer = battle.GetOpponent();
		
		// Session scores are merged into the player's stored turns; newTurnScores is kept because
		// submission sends it too.
		currentPlayer.TurnScores.AddRange(newTurnScores);
		
		// With two sections in the list, results show only the player and Continue submits the
		// turn. Otherwise the result interlude plays and Continue submits the whole battle result.
		if (sectionNumberList.Count == 2) {
			// Show results and submit score turns directly (take the result of the visible results)
			battleResultsViewController.OnContinueButtonPressed += SubmitTurn;
			battleResultsViewController.ShowResults(currentPlayer, null);
		}
		else {
			// Show results and reward-flow
			WinningPlayer winnerPlayer = GetWinStateCompInterludes();
			// The win icon is cleared while the result interlude plays and restored in its
			// callback.
			battleHUDViewController.UpdateWinIcon(WinningPlayer.None); //remove winning image;
			battleResultInterlude.PlayResultInterlude(playerRobotController, opponentRobotController, winnerPlayer == WinningPlayer.Current, delegate() {
				battleHUDViewController.UpdateWinIcon (winnerPlayer); //set winning image;
				battleResultsViewController.OnContinueButtonPressed += SubmitBattleResult;
				battleResultsViewController.ShowResults(currentPlayer, opponentPlayer);
			});
		}
	}

	void OnCircuitboardStarted(Notification notification)
	{
		playerRobotController.StartAnimation("idle_basic");
	}

	void OnFreestyleStarted(Notification notification)
	{
		playerRobotController.StartAnimation("idle_basic");
	}

	/// <summary>
	/// Used for a battle that is already finished: no new scores exist, and Continue leads to
	/// AwardPrizes instead of a submission.
	/// </summary>
	void ShowBattleEndRusults(){
		BattlePlayerDTO currentPlayer = battle.GetPlayer();
		BattlePlayerDTO opponentPlayer = battle.GetOpponent();
			battleHUDViewController.ShowNames(battle.GetPlayer().Name,battle.GetOpponent().Name);
			
			WinningPlayer winnerPlayer = GetWinStateCompInterludes();
			Singleton<FlurryController>.Instance.BattleResult(battle, Singleton<GameParameters>.Instance.User.SelectedDifficulty);

			battleResultInterlude.PlayResultInterlude(playerRobotController, opponentRobotController, winnerPlayer == WinningPlayer.Current, delegate() {
				battleHUDViewController.UpdateWinIcon (winnerPlayer);
				battleResultsViewController.OnContinueButtonPressed += AwardPrizes;
				battleResultsViewController.ShowResults(currentPlayer, opponentPlayer);
			});
	}

	
	/// <summary>
	/// Calculates the sections to play for a turn: the section of the previous turn
	/// and, if the dance has one, the section of the current turn.
	/// </summary>
	/// <returns>List of section indexes to play</returns>
	/// <param name="turn">Turn.</param>
	/// <param name="maxSections">Max number of avalible track sections.</param>
	private List<int> CacultateSectionIndexList(int turn, int maxSections){
		// For example, turn 0 gives [0]; turn 2 with 4 sections gives [1, 2]; turn 4 with 4
		// sections gives [3].
		List<int> sectionIndexList = new List<int>();

		if (turn == 0) {
			sectionIndexList.Add(0); // Create from startr;
		} else {
			sectionIndexList.Add(turn-1); //play current battle track section. current turn = the one just playerd/gone
			if (maxSections > turn){
				//there is a section to be played
				sectionIndexList.Add(turn); //play next battle section.
			}
		}
	
		return sectionIndexList;
	}
	
	/// <summary>
	/// Returns null when the player has no stored score at that index; for example, 2 stored turns
	/// and index 2 give null.
	/// </summary>
	private BattleTurnScoresDTO GetUserBattleScoreDTO(BattlePlayerDTO player, int secetionIndex){
		
		if (player.TurnScores.Count > secetionIndex) {
			return player.TurnScores[secetionIndex];
		} else {
			return null;
		}
	}
	
	void ShowSpinner(string message)
	{
		// Guards against stacking spinners when a submission is started again.
		if (spinner != null)
		{
			return;
		}

		spinner = SpinnerPopupViewController.CreateSpinner();
		spinner.Show(message);
	}

	void HideSpinner()
	{
		if (spinner == null)
		{
			return;
		}

		spinner.Hide();
		spinner = null;
	}

	/// <summary>
	/// Called from the interlude submit button and from the results Continue button. The editor
	/// cheat with a fake battle skips the server. On failure, closing the alert still continues to
	/// OnTurnSubmitted.
	/// </summary>
	void SubmitTurn()
	{
		ShowSpinner("SENDING");

		if (EditorDanceCheats.UseBattleStageCheate && battle.BattleID == "FakeBattle")
		{
		 	OnTurnSubmitted();
		}
		else
		{
			BattleDAL.SubmitTurn(battle.BattleID, newTurnScores, playerRecorder.GetReplayDTO, result =>
			                     {
				HideSpinner();
				if (result.Success)
				{
					OnTurnSubmitted();
				}
				else
				{
					alertPopup = AlertPopupViewController.CreatePopup();
					alertPopup.ShowWithMessages("ERROR-2", "Info", "Error", "Battle turn result couldn't be submitted.", AlertSubmitTurnCallback);
				}
			});
		}
	}

	void OnTurnSubmitted()
	{
		battleInterludeViewController.HideInterlude();
		battleResultsViewController.HideResults();
		battleFinishedViewController.Show(battle, false);
	}
	
	/// <summary>
	/// After the error alert the flow continues as if the turn had been submitted.
	/// </summary>
	void AlertSubmitTurnCallback(AlertPopupViewController alert)
	{
		alertPopup.Hide();
		alertPopup = null;
		HideSpinner();
		OnTurnSubmitted();
	}

	/// <summary>
	/// Reports rewards of only two type strings. Circuit boards are matched by ID and robot parts
	/// by DataKey; unknown types or unmatched items are skipped.
	/// </summary>
	void SubmitFlurryRewards(List<RouletteRewardViewController.RewardDescription> rewardDescriptions)
	{
		foreach (var reward in rewardDescriptions)
		{
			if (reward.type == "Circuit board")
			{
				var gameInfo = Singleton<GameParameters>.Instance.GameInfo;
				var board = gameInfo.CircuitBoards.FirstOrDefault(cb => cb.ID == reward.itemID);
				if (board != null)
				{
					Singleton<FlurryController>.Instance.BattleRewardReceived(board.DataKey);
				}
			}
			else if (reward.type == "Robot Part")
			{
				var gameInfo = Singleton<GameParameters>.Instance.GameInfo;
				var robotPart = gameInfo.RobotParts.FirstOrDefault(rp => rp.DataKey == reward.itemID);
				if (robotPart != null)
				{
					Singleton<FlurryController>.Instance.BattleRewardReceived(robotPart.DataKey);
				}
			}
		}
	}
	
	/// <summary>
	/// Reports the result, then submits the final scores and the replay. On success it builds
	/// rewards from the server's win flag and prize IDs; the cheat path builds them from a local
	/// fake result.
	/// </summary>
	void SubmitBattleResult()
	{
        // Flurry
        Singleton<FlurryController>.Instance.BattleResult(battle, Singleton<GameParameters>.Instance.User.SelectedDifficulty);
		
		ShowSpinner("SENDING");
			
		if (EditorDanceCheats.UseBattleStageCheate && battle.BattleID == "FakeBattle")
		{
			HideSpinner();
			var battleSumbitResultDTO=EditorDanceCheats.GetFackeBattleResult();
			List<RouletteRewardViewController.RewardDescription> rewardDescriptions=
				RouletteRewardViewController.BuildRewardDescriptions(battleSumbitResultDTO.BattleWon, 
				                                                     battleSumbitResultDTO.BattlePrizesIds);
			SubmitFlurryRewards(rewardDescriptions);
			battleResultsViewController.gameObject.SetActive(false);
			rouletteRewardViewController.ShowRewardRoulette(rewardDescriptions, battleSumbitResultDTO.BattleWon, OnRewardRouletteContinue);

		}
		else
		{
			BattleDAL.SubmitBattleResult(battle.BattleID, newTurnScores, playerRecorder.GetReplayDTO, result =>
			                             {
				if (result.Success)
				{
					HideSpinner();
					List<RouletteRewardViewController.RewardDescription> rewardDescriptions = new List<RouletteRewardViewController.RewardDescription>();
					BattleSumbitResultDTO battleSumbitResultDTO=result.GetData<BattleSumbitResultDTO>();
					rewardDescriptions = RouletteRewardViewController.BuildRewardDescriptions(battleSumbitResultDTO.BattleWon, 
					                                                          battleSumbitResultDTO.BattlePrizesIds);
					SubmitFlurryRewards(rewardDescriptions);	
					
					// Update the stored score against this opponent
					BattlePlayerDTO opponentPlayer = battle.GetOpponent();
				
					// Keeps a win/loss record per opponent in the user data, adding a record on
					// the first battle against that opponent. Exactly one of Wins or Losses goes
					// up by one.
					UserBattleScoreDTO opponentScore = Singleton<GameParameters>.Instance.User.OpponentScores.Find(o => o.OpponentUserId == opponentPlayer.PlayerID);
					if (opponentScore == null)
					{
						opponentScore = new UserBattleScoreDTO(){OpponentUserId = opponentPlayer.PlayerID};
						
						Singleton<GameParameters>.Instance.User.OpponentScores.Add(opponentScore);
					}
					opponentScore.Wins += battleSumbitResultDTO.BattleWon ? 1 : 0;
					opponentScore.Losses += (battleSumbitResultDTO.BattleWon == false) ? 1 : 0;	
					
					battleResultsViewController.gameObject.SetActive(false);
					// With no rewards the roulette is skipped and the finished view opens
					// directly.
					if (rewardDescriptions.Count>0)
					{
						rouletteRewardViewController.ShowRewardRoulette(rewardDescriptions, battleSumbitResultDTO.BattleWon, OnRewardRouletteContinue);
					}
					else
					{
						OnRewardRouletteContinue();
					}
				}
				else
				{
					alertPopup = AlertPopupViewController.CreatePopup();
					alertPopup.ShowWithMessages("ERROR-2", "Info", "Error", "Battle end result couldn't be submitted.", AlertBattleResultCallback);
					HideSpinner();
				}
			});
		}
	}

	void OnRewardRouletteContinue()
	{
		HideSpinner();
		rouletteRewardViewController.gameObject.SetActive(false);
		battleFinishedViewController.Show(battle, true);
	}
	
	/// <summary>
	/// Unlike a failed turn submission, a failed result submission leaves the battle for the main
	/// menu loading scene.
	/// </summary>
	void AlertBattleResultCallback(AlertPopupViewController alert)
	{
		alertPopup.Hide();
		alertPopup = null;
		Application.LoadLevel("MainMenuLoadingScene");
	}

	/// <summary>
	/// Asks the server to award the prize. On success the rewards are built from the player's
	/// stored IsWinner and BattlePrizesIds; on failure the alert returns to the main menu.
	/// </summary>
	void AwardPrizes()
	{
		ShowSpinner("AWARDING");
		BattleDAL.AwardBattlePrize(battle.BattleID, result =>
		                           {
			if (result.Success)
			{
				BattlePlayerDTO player = battle.GetPlayer();
				bool battleWon = player.IsWinner;
				List<string> prizeIds = player.BattlePrizesIds;
				List<RouletteRewardViewController.RewardDescription> rewardDescriptions = RouletteRewardViewController.BuildRewardDescriptions(battleWon, prizeIds);
				SubmitFlurryRewards(rewardDescriptions);
				battleResultsViewController.gameObject.SetActive(false);
				HideSpinner();
				if (rewardDescriptions.Count>0)
				{
					rouletteRewardViewController.ShowRewardRoulette(rewardDescriptions, battleWon, OnRewardRouletteContinue);
				}
				else
				{
					OnRewardRouletteContinue();
				}
			}
			else
			{
				Debug.LogError("RDP: PRIZE AWARD ERROR: " + result.ErrorInfo.Message);

				alertPopup = AlertPopupViewController.CreatePopup();
				alertPopup.ShowWithMessages("ERROR-3", "Info", "Error", "Prize couldn't be awarded.", AwardBattlePrizeResultCallback);
				HideSpinner();
			}
		});
	} //award prices

	void AwardBattlePrizeResultCallback(AlertPopupViewController alert)
	{
		alertPopup.Hide();
		alertPopup = null;
		Application.LoadLevel("MainMenuLoadingScene");
	}
		
	
	/// <summary>
	/// Does nothing once the dance has finished. Otherwise it pauses each phase that exists, tells
	/// the views, and reports the pause with the interlude count.
	/// </summary>
	public void PauseDance()
	{
		if(dance!=null) {
			if (dance.IsFinished) {
				return;
			}
			dance.Pause();
		}
		if(circuitBoardPhase!=null) {			
			circuitBoardPhase.PauseCircuitBoard();		
		}	
		if(freestyleInputController!=null) {		
			freestyleInputController.FreestylePause();		
		}	
	
		battleInterludeViewController.OnPauze();
		battleHUDViewController.GamePaused();
		// The scores exist only once the battle has loaded.
		if(DanceScores!=null) {
			Singleton<FlurryController>.Instance.GamePauze(DanceScores.InterludeCounter);
		}
	}
	
	/// <summary>
	/// Restarts the dance from the time its audio reached, with the difficulty it was set to, then
	/// resumes the phases and the interlude view.
	/// </summary>
	public void ResumeDance()
	{
		if(dance!=null) {
			dance.SetTime(dance.AudioTime);
			dance.Play(dance.SelectedDifficulty);
		}		
		if(circuitBoardPhase!=null) {				
			circuitBoardPhase.ResumeCircuitBoard();			
		}	
		if(freestyleInputController!=null) {		
			freestyleInputController.FreestyleResume();		
		}	
		battleInterludeViewController.OnResume();
	}
	
	/// <summary>
	/// Only the move to the background is handled; play resumes through the HUD continue button.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			PauseDance();
		}
	}

	public enum WinningPlayer
	{
		Current = 0,
		Opponent = 1,
		None = 2
	}
	
	public void PlayDanceReplay()
	{
	}
	
	public void StopDanceReplay()
	{
	}

	/// <summary>
	/// Sums TurnScore over the turns both sides have, using the player's stored turns plus this
	/// session's. For example, player [5] plus new [7] against opponent [6, 4] gives 12 against 10,
	/// so Current wins. Extra player turns beyond the opponent's count are ignored.
	/// </summary>
	WinningPlayer GetWinStateCompInterludes()
	{
		int userScores=0;
		int opponentScores=0;
		
		BattlePlayerDTO player = battle.GetPlayer();
		BattlePlayerDTO opponent = battle.GetOpponent();
		
		// ToList copies the lists, so the AddRange below leaves the stored TurnScores unchanged.
		List<BattleTurnScoresDTO> playerTurnScoreList = player.TurnScores.ToList();
		List<BattleTurnScoresDTO> opponentturnScoreList = opponent.TurnScores.ToList();
		playerTurnScoreList.AddRange(newTurnScores);
		
		for (int i = 0; i < playerTurnScoreList.Count && i < opponentturnScoreList.Count; i++) {
			userScores+=playerTurnScoreList[i].TurnScore;
			opponentScores+=opponentturnScoreList[i].TurnScore;
		}
		
		if (userScores < opponentScores) {
			return WinningPlayer.Opponent;
		}
		else if (userScores > opponentScores) {
			return WinningPlayer.Current;
		}
		else {
			return WinningPlayer.None;
		}
	}
}
