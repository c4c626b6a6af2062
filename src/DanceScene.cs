/*
 * Runs one dance session from loading to results. Start chooses the dance, falling back to the
 * first dance or switching to a tutorial the user has not completed. It picks a random scene and
 * asynchronously loads the dance prefab. StartDance then loads the scene, builds the robot,
 * scoring, dance and replay recorder, subscribes to phase notifications and starts playback. When
 * playback ends, OnDanceFinished either stores a finished tutorial and moves to its continuation,
 * or submits the score and shows results from SubmitDanceResultCallback. Pause, resume, game-over
 * and continue methods share isPause, isGameOver and runningGameOverSequence, and ramp audio pitch
 * to slow or restart the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;

public class DanceScene : MonoBehaviour
{
    public RobotController robotController;
    public GameResultsViewController gameResultsViewController;
    public RouletteRewardViewController rouletteRewardViewController;
    public CircuitBoardPhase circuitBoardPhase;
    public Transform danceParent;
    public FreestyleInputController freestyleInputController;
    public InputRecognizer inputRecognizer;
    public RobotPartEvolutionViewController robotPartEvolutionViewController;
    /// <summary>
    /// Null until StartDance has instantiated the prefab, which is why the pause and resume methods
    /// check it before use.
    /// </summary>
    private Dance dance;
    /// <summary>
    /// Created in StartDance right after the dance; PlayDanceReplay and StopDanceReplay use it
    /// without a null check, so they rely on loading having finished.
    /// </summary>
    private DanceReplayRecorder recording;
    private MovingCameras movingCameras;
    /// <summary>
    /// Set by GameOver and cleared by JumperCableContinue; while true, PauseDance and
    /// OnApplicationPause do nothing.
    /// </summary>
    private bool isGameOver;
    /// <summary>
    /// A pause that arrives while StartDance is still loading sets this, and StartDance then skips
    /// dance.Play, leaving playback to ResumeDance.
    /// </summary>
    private bool isPause;
    /// <summary>
    /// True while GameOverMusicRoutine is ramping the pitch down; MusicResumeRoutine waits for it
    /// to clear so the two pitch ramps never run together.
    /// </summary>
    private bool runningGameOverSequence;
    /// <summary>
    /// Holds the dance after Start has applied the first-dance fallback and the tutorial redirect;
    /// the other handlers read IDs and continuation from it.
    /// </summary>
    private DanceInfoDTO selectedDanceInfo;
    /// <summary>
    /// Shown in Start and hidden by StartDance; HideSpinner also clears the field.
    /// </summary>
    public SpinnerPopupViewController spinner;

    private AlertPopupViewController alertPopup;

    /// <summary>
    /// Raised only by PauseDance, not by PauseSkip.
    /// </summary>
    public event Action DancePaused;

    /// <summary>
    /// Raised only by ResumeDance, not by ResumeSkip.
    /// </summary>
    public event Action DanceResumed;

    /// <summary>
    /// Raised by GameOver only when a dance has been loaded.
    /// </summary>
    public event Action GameOverEvent;

    public event Action JumperCableContinueEvent;

    /// <summary>
    /// Added as a component in StartDance, so it is null before loading finishes; PauseDance checks
    /// for that.
    /// </summary>
    public DanceScores DanceScores
    {
        get;
        private set;
    }

    private void Start()
    {
        // Unloads assets that are no longer referenced before this session's prefab and scene are
        // loaded.
        Resources.UnloadUnusedAssets();
        Singleton<InputTracker>.Instance.FindCamera();
        this.movingCameras = UnityEngine.Object.FindObjectOfType<MovingCameras>();
        this.selectedDanceInfo = Singleton<GameParameters>.Instance.User.SelectedDance;
        // With no selection, the first dance in GameInfo is used and written back to the user, so
        // later reads of SelectedDance agree with this field.
        if (this.selectedDanceInfo == null)
        {
            this.selectedDanceInfo = Singleton<GameParameters>.Instance.GameInfo.Dances[0];
            Singleton<GameParameters>.Instance.User.SelectedDance = this.selectedDanceInfo;
        }
        // A StartsTutorial of -1 means the dance has no tutorial; otherwise, if that tutorial ID
        // is not in the user's completed list, the tutorial dance is played instead and becomes
        // the selected dance.
        if (this.selectedDanceInfo.StartsTutorial != -1 && !Singleton<GameParameters>.Instance.User.completedTutorialDances.Contains(this.selectedDanceInfo.StartsTutorial))
        {
            Singleton<GameParameters>.Instance.User.SelectedDance = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(delegate(DanceInfoDTO x)
            {
                return x.ID == this.selectedDanceInfo.StartsTutorial;
            });
            this.selectedDanceInfo = Singleton<GameParameters>.Instance.User.SelectedDance;
        }
        Dance.Difficulty difficulty  = Singleton<GameParameters>.Instance.User.SelectedDifficulty;
        // SupportedScenes is a comma-separated list; for "A, B" the split gives "A" and " B",
        // Range(0, 2) returns 0 or 1 because the integer maximum is exclusive, and Trim turns " B"
        // into "B".
        string[] availableScenes = this.selectedDanceInfo.SupportedScenes.Split(new char[]
        {
            ','
        });
        int randomSceneIndex = UnityEngine.Random.Range(0, availableScenes.Length);
        string sceneName = availableScenes[randomSceneIndex].Trim();
        string dancePrefabName = this.selectedDanceInfo.AssetIdentifier;
        Singleton<FlurryController>.Instance.DanceStart();
        spinner.Show("LOADING");
        // Loading is asynchronous; StartDance runs as a coroutine only once the callback delivers
        // the prefab, which is null when loading failed.
        Singleton<AssetBundles>.Instance.LoadAsset(dancePrefabName, "Dances/", false, delegate(UnityEngine.Object dancePrefabObject)
        {
            base.StartCoroutine(StartDance(dancePrefabObject, sceneName, difficulty, dancePrefabName));
        });
    }

    private IEnumerator StartDance(UnityEngine.Object dancePrefabObject, string sceneName, Dance.Difficulty difficulty, string dancePrefabName)
    {
        if (dancePrefabObject != null)
        {
            // Loaded additively so this object and its references stay alive alongside the new
            // scene.
            yield return Application.LoadLevelAdditiveAsync(sceneName);
            RobotConstructorUtil.Configuration robotConfiguration = Singleton<GameParameters>.Instance.User.GetRobotConfiguration();

            // Waits until the robot exists; the callback assigns robotController before the lines
            // below hand it to the recognizer and recorder.
            yield return RobotController.CreateRobot("PlayerRobot", robotConfiguration, true, delegate(RobotController loadedRobotController)
            {
                robotController = loadedRobotController;
                robotController.transform.position = Vector3.zero;
            });

            inputRecognizer.robotController = robotController;
            DanceScores = gameObject.AddComponent<DanceScores>();
            // Score settings use the user's SelectedDance, which Start sets to the first dance when
            // none is selected or replaces with the tutorial dance, so they match selectedDanceInfo.
            DanceScores.SetScoreSettings(inputRecognizer.tapRegion, Singleton<GameParameters>.Instance.User.SelectedDance,
                                         difficulty, null);

            GameObject danceGameObject = Instantiate(dancePrefabObject) as GameObject;
            dance = danceGameObject.GetComponent<Dance>();
            // Parented under danceParent with its local scale reset, so the prefab follows that
            // transform.
            dance.transform.parent = danceParent;
            dance.transform.localScale = Vector3.one;
            dance.danceInfoDTO = selectedDanceInfo;
            dance.SetDanceDifficulty(difficulty);

            // The filter sits on the dance object and is handed to circuitBoardPhase, which
            // switches it.
            circuitBoardPhase.DanceLowPassFilter = dance.gameObject.AddComponent<AudioLowPassFilter>();
            // By default the filter should be disabled, so it does not affect the dance music.
            circuitBoardPhase.DanceLowPassFilter.enabled = false;

            // Recording begins before playback so the replay covers the dance from its start.
            recording = DanceReplayRecorder.Create(dance, robotController, new ReplayDTO());
            recording.StartRecording();

            if (robotPartEvolutionViewController != null)
            {
                robotPartEvolutionViewController.danceReplayRecorder = recording;
            }

            // Editor-only cheat that moves playback to a configured start time.
            if (EditorDanceCheats.UseDanceStartTimeCheat)
            {
                dance.SetTime(EditorDanceCheats.DanceStartTime);
            }

            // Subscribed only after robotController, DanceScores and dance are set, because every
            // handler uses them; OnDestroy removes all five.
            NotificationCenter.AddObserver("NotificationDancePlaybackFinished", OnDanceFinished);
            NotificationCenter.AddObserver("NotificationPhaseStartedCircuit", OnCircuitboardStarted);
            NotificationCenter.AddObserver("NotificationPhaseFinishedCircuit", OnCircuitboardFinished);
            NotificationCenter.AddObserver("NotificationPhaseStartedFreestyle", OnFreestyleStarted);
            NotificationCenter.AddObserver("NotificationPhaseFinishedFreestyle", OnFreestyleFinished);

            // Waits 2 seconds, hides the spinner, then waits another 0.5 seconds before the music
            // starts.
            yield return new WaitForSeconds(2f);

            yield return spinner.Hide();

            yield return new WaitForSeconds(0.5f);

            if (ShouldRecord)
            {
                // Stopping first ensures a new recording begins together with the dance.
                Kamcord.StopRecording();
                Kamcord.StartRecording();
            }

            if (!isPause)
            {
                dance.Play(difficulty);
            }
        }
        else
        {
            // No scene or robot is loaded on this path; the spinner is hidden and the missing
            // prefab is logged.
            this.spinner.Hide();
            UnityEngine.Debug.Log("Error: Dance prefab could not be found: " + dancePrefabName);
        }
    }

    private void OnDestroy()
    {
        // Removes every registration made in StartDance, so no handler runs on a destroyed object.
        NotificationCenter.RemoveObserver(this);
    }

    private bool ShouldRecord
    {
        get
        {
            // Reads the static Dance.ActiveDance, so this needs a loaded dance; tutorials are
            // never recorded.
            return KamcordUtil.IsEnabled() && !Dance.ActiveDance.isTutorial;
        }
    }

    private void OnCircuitboardStarted(Notification notification)
    {
        // The robot returns to its idle animation while the circuit board phase plays.
        robotController.StartAnimation("idle_basic", 0.0f);
    }

    private void OnCircuitboardFinished(Notification notification)
    {
        Singleton<FlurryController>.Instance.SpecialDanceCompleted(DanceScores);
    }

    private void OnFreestyleStarted(Notification notification)
    {
        robotController.StartAnimation("idle_basic", 0.0f);
    }

    private void OnFreestyleFinished(Notification notification)
    {
        // Reports the freestyle statistics gathered by inputRecognizer during the phase.
        Singleton<FlurryController>.Instance.FreestyleCompleted(inputRecognizer.maxDepth, inputRecognizer.completedMoves, inputRecognizer.tapsOnBeat, inputRecognizer.tapsOffBeat);
    }

    private void OnDanceFinished(Notification notification)
    {
        // Tutorials skip score submission; the completion is stored and OnTutorialStored continues
        // the flow.
        if (Dance.ActiveDance.isTutorial)
        {
            Singleton<GameParameters>.Instance.User.StoreCompletedTutorialDance(selectedDanceInfo.ID, OnTutorialStored);
        }
        else
        {
            Singleton<FlurryController>.Instance.DancePhaseCompleted(DanceScores);
            User user = Singleton<GameParameters>.Instance.User;
            DanceResultDTO danceResultDTO = new DanceResultDTO();
            danceResultDTO.DanceID = Dance.ActiveDance.danceInfoDTO.ID;
            danceResultDTO.Difficulty = (int)Singleton<GameParameters>.Instance.User.SelectedDifficulty;
            // The dance's total score is sent; the editor cheat below can replace it.
            danceResultDTO.Score = DanceScores.TotalScore;

            if (EditorDanceCheats.UseDanceStartTimeCheat)
            {
                danceResultDTO.Score = EditorDanceCheats.DanceScore;
            }

            danceResultDTO.SelectedRobot = user.SelectedRobot;
            // The user's danceResultToken goes with the result; SubmitDanceResultCallback handles
            // both success and failure.
            DanceDAL.SubmitDanceResult(danceResultDTO, user.danceResultToken, SubmitDanceResultCallback);
        }
    }
    
    /// <summary>
    /// Awards the tutorials achievement only when storing succeeded and the completed list then
    /// holds exactly 3 dances. The next dance is looked up through ContinuesDance and loaded
    /// asynchronously whether or not storing succeeded; with no continuation, nothing further
    /// happens here.
    /// </summary>
    public void OnTutorialStored(Result result)
    {
        ShowSpinner ("LOADING");
        if (result.Success) {
            List<int> completedTutorialDances = Singleton<GameParameters>.Instance.User.completedTutorialDances;
            if (completedTutorialDances.Count == 3) {
                AchievementsUtil.AwardAchievement ("ACHIEVEMENT_ID_TUTORIALS_COMPLETED");
            }
        }
        DanceInfoDTO nextDanceInfo = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(delegate (DanceInfoDTO x) {
            return x.ID == selectedDanceInfo.ContinuesDance;
        });
        if (nextDanceInfo != null) {
            Singleton<GameParameters>.Instance.User.SelectedDance = nextDanceInfo;
            Application.LoadLevelAsync ("DanceSceneLoadingScene");
        }
    }

    /// <summary>
    /// Same continuation lookup as OnTutorialStored, but the level loads synchronously, and with no
    /// continuation the main menu loads instead.
    /// </summary>
    private void RouletteCallback()
    {
        DanceInfoDTO nextDanceInfo = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(delegate(DanceInfoDTO x)
        {
            return x.ID == selectedDanceInfo.ContinuesDance;
        });
        if (nextDanceInfo != null)
        {
            Singleton<GameParameters>.Instance.User.SelectedDance = nextDanceInfo;
            Application.LoadLevel("DanceSceneLoadingScene");
        }
        else
        {
            Application.LoadLevel("MainMenuLoadingScene");
        }
    }

    /// <summary>
    /// Creates and shows a new spinner only when the field is null; if a spinner is already held,
    /// it is left as it is.
    /// </summary>
    private void ShowSpinner(string message)
    {
        if (spinner != null)
        {
            return;
        }
        spinner = SpinnerPopupViewController.CreateSpinner();
        spinner.Show(message);
    }

    /// <summary>
    /// Clearing the field after hiding lets the next ShowSpinner create a fresh spinner.
    /// </summary>
    private void HideSpinner()
    {
        if (spinner == null)
        {
            return;
        }
        spinner.Hide();
        spinner = null;
    }

    /// <summary>
    /// The server result carries an array of part keys, each matched against RobotParts by DataKey.
    /// A match becomes a roulette reward; for AssetIdentifier X and Type Y the icon name is
    /// "X_Y_icon". Unknown keys are logged and skipped. If no keys match, RouletteCallback runs
    /// directly. On failure an alert is shown whose button also leads to RouletteCallback.
    /// </summary>
    private void SubmitTutorialReward()
    {
        ShowSpinner("LOADING");
        UserDAL.AwardTutorialItems(delegate(Result result)
        {
            if (result.Success)
            {
                HideSpinner();
                string[] partData = result.GetData<string[]>();
                List<RouletteRewardViewController.RewardDescription> rewards = new List<RouletteRewardViewController.RewardDescription>();

                foreach (string itemID in partData)
                {
                    GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;
                    RobotPartInfoDTO robotPart = gameInfo.RobotParts.FirstOrDefault(rp => rp.DataKey == itemID);

                    if (robotPart != null)
                    {
                        RouletteRewardViewController.RewardDescription reward = new RouletteRewardViewController.RewardDescription();
                        reward.type = "Robot Part";
                        reward.name = robotPart.Name;
                        reward.icon = robotPart.AssetIdentifier + "_" + robotPart.Type + "_icon";

                        rewards.Add(reward);
                        continue;
                    }
                    Debug.Log("RobotPart id not found");
                }

                if (rewards.Count > 0)
                {
                    rouletteRewardViewController.ShowRewardRoulette(rewards, true, RouletteCallback);
                }
                
                else
                {
                    RouletteCallback();
                }
            }
            else
            {
                alertPopup = AlertPopupViewController.CreatePopup();
                alertPopup.ShowWithMessages("ERROR-2", "Info", "Error", "The tutorial reward couldn't be submitted.", new AlertPopupViewController.AlertPopupButtonDelegate(AlertTutorialCallback));
                HideSpinner();
            }
        });
    }

    /// <summary>
    /// Hides the popup stored in alertPopup, not the one passed in, then continues to the next
    /// dance or the main menu.
    /// </summary>
    private void AlertTutorialCallback(AlertPopupViewController alert)
    {
        alertPopup.Hide();
        alertPopup = null;
        RouletteCallback();
    }

    private void SubmitDanceResultCallback(Result result)
    {
        if (result.Success)
        {
            DanceResultReturnDTO danceResult = result.GetData<DanceResultReturnDTO>();

            // Finds this song's local high-score entry by ID, creating and adding one when none
            // exists.
            DanceHighScores danceScores = Singleton<GameParameters>.Instance.User.DanceScoresList.Find((DanceHighScores h) => h.SongID == selectedDanceInfo.ID);

            if (danceScores == null)
            {
                danceScores = new DanceHighScores();
                danceScores.SongID = selectedDanceInfo.ID;
                Singleton<GameParameters>.Instance.User.DanceScoresList.Add(danceScores);
            }
            // Only the fields for the current difficulty change, and only when the server flags a
            // new high score or star score; Medium maps to the Normal fields. The stored high
            // score is the local TotalScore, not a value from the response.
            switch (Singleton<GameParameters>.Instance.User.SelectedDifficulty)
            {
                case Dance.Difficulty.Easy:
                    if (danceResult.NewHighScore)
                    {
                        danceScores.EasyHighScore = DanceScores.TotalScore;
                    }
                    if (danceResult.NewStarScore)
                    {
                        danceScores.EasyStars = danceResult.Stars;
                    }
                    break;
                case Dance.Difficulty.Medium:
                    if (danceResult.NewHighScore)
                    {
                        danceScores.NormalHighScore = DanceScores.TotalScore;
                    }
                    if (danceResult.NewStarScore)
                    {
                        danceScores.NormalStars = danceResult.Stars;
                    }
                    break;
                case Dance.Difficulty.Hard:
                    if (danceResult.NewHighScore)
                    {
                        danceScores.HardHighScore = DanceScores.TotalScore;
                    }
                    if (danceResult.NewStarScore)
                    {
                        danceScores.HardStars = danceResult.Stars;
                    }
                    break;
            }

            Singleton<FlurryController>.Instance.DanceFinished(DanceScores, danceResult);
            Singleton<FlurryController>.Instance.RobotPartsLevelUp(danceResult);

            // A level-up is reported only when the new user level is higher than the old one.
            if (danceResult.OldUserLevel < danceResult.NewUserLevel)
            {
                Singleton<FlurryController>.Instance.UserLevelUp(danceResult);
            }

            Singleton<FlurryController>.Instance.RewardReceived(danceResult.AwardRobotPartID);
            Singleton<FlurryController>.Instance.DancesUnlocked(danceResult.SongUnlocks);

            // GetCurrentAudioTime reads the dance's current audio position at the moment the
            // results are shown.
            gameResultsViewController.ShowResults(selectedDanceInfo, Singleton<GameParameters>.Instance.User.SelectedDifficulty, GetCurrentAudioTime, DanceScores, danceResult);
            if (dance.danceInfoDTO.ID == 1000)
            {
                AchievementsUtil.AwardAchievement("ACHIEVEMENT_ID_FIRST_DANCE");
            }
        }
        else
        {
            Debug.LogError("Could not submit dance result: " + result.ErrorInfo.Message);
            // With no result to show, the player is told and goes on as after the tutorial reward.
            alertPopup = AlertPopupViewController.CreatePopup();
            alertPopup.ShowWithMessages("ERROR-2", "Info", "Error", "The dance result couldn't be submitted.", new AlertPopupViewController.AlertPopupButtonDelegate(AlertTutorialCallback));
        }
    }

    /// <summary>
    /// Ignored after game over, and when the dance is already paused or finished. If the dance is
    /// still loading, isPause is still set, so StartDance will not start playback. Unlike
    /// PauseSkip, this raises DancePaused, pauses recording and reports the interlude count.
    /// </summary>
    public void PauseDance()
    {
        if (isGameOver)
        {
            return;
        }
        if (dance != null)
        {
            if (dance.IsPaused)
            {
                return;
            }
            if (dance.IsFinished)
            {
                return;
            }
            dance.Pause();
        }
        if (DancePaused != null)
        {
            DancePaused();
        }
        if (circuitBoardPhase != null)
        {
            circuitBoardPhase.PauseCircuitBoard();
        }
        if (freestyleInputController != null)
        {
            freestyleInputController.FreestylePause();
        }
        isPause = true;
        if (ShouldRecord)
        {
            Kamcord.Pause();
        }
        if (DanceScores != null) {
            Singleton<FlurryController>.Instance.GamePauze (DanceScores.InterludeCounter);
        } else {
            Debug.LogError ("PauseDance(): DanceScore == null!");
        }
    }



    /// <summary>
    /// Same pausing as PauseDance, but with no game-over check, no DancePaused event, no recording
    /// pause and no analytics.
    /// </summary>
    public void PauseSkip()
    {
        if (dance != null)
        {
            if (dance.IsPaused)
            {
                return;
            }
            if (dance.IsFinished)
            {
                return;
            }
            dance.Pause();
        }
        if (circuitBoardPhase != null)
        {
            circuitBoardPhase.PauseCircuitBoard();
        }
        if (freestyleInputController != null)
        {
            freestyleInputController.FreestylePause();
        }
        isPause = true;
    }

    public void ResumeSkip()
    {
        if (dance != null)
        {
            // Seeks to the current audio position before playing, so playback continues from where
            // it paused at the dance's own difficulty.
            dance.SetTime(dance.AudioTime);
            dance.Play(dance.SelectedDifficulty);
        }
        if (circuitBoardPhase != null)
        {
            circuitBoardPhase.ResumeCircuitBoard();
        }
        if (freestyleInputController != null)
        {
            freestyleInputController.FreestyleResume();
        }
        isPause = false;
    }

    /// <summary>
    /// Has no check that the dance is actually paused; it seeks, plays, raises DanceResumed and
    /// resumes the phases and recording.
    /// </summary>
    public void ResumeDance()
    {
        if (dance != null)
        {
            dance.SetTime(dance.AudioTime);
            dance.Play(dance.SelectedDifficulty);
        }
        if (DanceResumed != null)
        {
            DanceResumed();
        }
        if (circuitBoardPhase != null)
        {
            circuitBoardPhase.ResumeCircuitBoard();
        }
        if (freestyleInputController != null)
        {
            freestyleInputController.FreestyleResume();
        }
        isPause = false;
        if (ShouldRecord)
        {
            Kamcord.Resume();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Pauses only when the app goes into the background and no game over is active; returning
        // to the app does not resume.
        if (pauseStatus && !isGameOver)
        {
            PauseDance();
        }
    }

    /// <summary>
    /// Rewinds the dance audio to 0 and plays it together with the recorded replay, and the cameras
    /// run for the clip's full length.
    /// </summary>
    public void PlayDanceReplay()
    {
        robotController.StartAnimation("idle_basic", 0f);
        dance.audio.time = 0f;
        dance.audio.Play();
        recording.PlayReplay();
        movingCameras.Play(dance.GetAudioClip().length);
    }

    public void StopDanceReplay()
    {
        recording.Stop();
        movingCameras.Stop();
        dance.audio.Stop();
        dance.IngnoreDancePlaybackFinished();
        robotController.StartAnimation("idle_basic", 0f);
    }

    /// <summary>
    /// Sets isGameOver first, so later pause requests are ignored while the game-over sequence
    /// runs.
    /// </summary>
    public void GameOver()
    {
        isGameOver = true;
        if (dance != null)
        {
            Singleton<FlurryController>.Instance.DanceFailed(DanceScores);
            StartCoroutine(GameOverMusicRoutine());
            if (GameOverEvent != null)
            {
                GameOverEvent();
            }
        }
        if (ShouldRecord)
        {
            Kamcord.Pause();
        }
    }

    /// <summary>
    /// Lowers pitch linearly over 2 seconds as 1 - time/2; for example 0.75 at 0.5 s and 0.5 at 1
    /// s. It then pauses the dance and restores pitch to 1, so later playback is at normal speed.
    /// </summary>
    private IEnumerator GameOverMusicRoutine()
    {
        float duration = 2f;
        float time = 0f;
        runningGameOverSequence = true;
        while (time < duration)
        {
            time += Time.deltaTime;
            dance.audio.pitch = 1f - time / duration;
            yield return 0;
        }
        dance.Pause();
        dance.audio.pitch = 1f;
        runningGameOverSequence = false;
    }

    /// <summary>
    /// Clears the game-over flag, seeks to the current audio position and fades the music back in.
    /// </summary>
    public void JumperCableContinue()
    {
        isGameOver = false;
        if (dance != null)
        {
            dance.SetTime(dance.AudioTime);
            StartCoroutine(MusicResumeRoutine());
        }
        if (ShouldRecord)
        {
            Kamcord.Resume();
        }
    }

    /// <summary>
    /// Waits for any running game-over ramp to finish, starts playback at pitch 0, then raises the
    /// pitch as time/1 s; for example 0.25 at 0.25 s. The final assignment sets it to exactly 1.
    /// </summary>
    private IEnumerator MusicResumeRoutine()
    {
        float duration = 1f;
        float time = 0f;
        while (runningGameOverSequence)
        {
            yield return 0;
        }
        dance.audio.pitch = 0f;
        dance.Play(dance.SelectedDifficulty);
        while (time < duration)
        {
            time += Time.deltaTime;
            dance.audio.pitch = time / duration;
            yield return 0;
        }
        dance.audio.pitch = 1f;
    }

    /// <summary>
    /// Read from the loaded dance, so it is only valid after StartDance has set it.
    /// </summary>
    public bool IsTutorial
    {
        get
        {
            return dance.isTutorial;
        }
    }

    public float GetCurrentAudioTime
    {
        get
        {
            return dance.AudioTime;
        }
    }

    /// <summary>
    /// Taken from the selected dance info, which is set in Start, before loading finishes.
    /// </summary>
    public int GetBatteryCost
    {
        get
        {
            return selectedDanceInfo.BatteryCost;
        }
    }

    public void Update()
    {
        // Space takes the same path as the app going into the background, so it is also ignored
        // after game over.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            OnApplicationPause(true);
        }
    }
}
