/*
 * Shows the end-of-battle score breakdown for the player and, when an opponent is given, for the
 * opponent side by side. Start looks up both sets of labels by name prefix and hides everything,
 * so ShowResults and HideResults need Start to have run first. ShowResults sums each player's turn
 * scores into the labels, hides them, then runs PlayResultAnimation, which reveals rows in step
 * with sounds, awards achievements and finally shows the continue button. That button raises
 * OnContinueButtonPressed, and OnContinueButtonPressedReturn then destroys any spawned robot part
 * and loads the main menu loading scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleResultsViewController : FENRIREX.ViewController
{
#region Member variables

    /// <summary>
    /// Shown in place of a bonus score that is zero or below.
    /// </summary>
    private const string zeroScoreFiller = "-";

    public EndResultViewController endResultViewController = null;
    
    public GameObject CeilingSparksPrefab;

    /// <summary>
    /// Hidden until PlayResultAnimation reaches its end.
    /// </summary>
    private GameObject continueButton;
    
    private UIWidget playerPanel;
    private UIWidget opponentPanel;

    /// <summary>
    /// Set by PlayCeilingSparksParticle; each call replaces the reference.
    /// </summary>
    private GameObject ceilingSparksParticleSystem;
    /// <summary>
    /// Robot part spawned by ShowWonRobotPart; Update spins it while set and the continue handler
    /// destroys it.
    /// </summary>
    private GameObject robotPartObject;
    
    #endregion

    #region Member classes

    /// <summary>
    /// One side's result labels; playerLabels and opponentLabels share this shape, so rows line up
    /// by position in PlayResultAnimation.
    /// </summary>
    private class ScoreLabels
    {
        public UILabel perfectAmount;
        public UILabel perfectScore;
        public UILabel goodAmount;
        public UILabel goodScore;
        public UILabel badAmount;
        public UILabel badScore;
        public UILabel missAmount;
        public UILabel specialDanceScore;
        public UILabel freestyleScore;
        public UILabel comboScore;
        public UILabel magnetismScore;
        public UILabel totalScore;
    }

    private ScoreLabels playerLabels = new ScoreLabels();
    private ScoreLabels opponentLabels = new ScoreLabels();

    #endregion

    #region Events

    /// <summary>
    /// Raised by the continue button; nothing happens if no handler is attached.
    /// </summary>
    public event System.Action OnContinueButtonPressed;

    #endregion

    #region Unity functions
    
    /// <summary>
    /// Label names are built from a side prefix, e.g. lbl_opponent_combo_score for the opponent's
    /// combo label.
    /// </summary>
    private void Start()
    {
        this.playerPanel = this.FindChildWithName<UIWidget>("player");
        this.opponentPanel = this.FindChildWithName<UIWidget>("opponent");
        this.continueButton = FindChildWithName("btn_tap_to_continue");
        
        // Index 0 is the player side and 1 the opponent, the same order ShowResults uses when
        // pairing players with labels.
        ScoreLabels[] labelsObjArr = new ScoreLabels[]{ playerLabels, opponentLabels };
        string[] prefixArr = new string[]{ "player", "opponent" };
        for (int i = 0; i < labelsObjArr.Length; i++)
        {
            ScoreLabels labels = labelsObjArr[i];
            string prefix = prefixArr[i];
            labels.perfectAmount      = this.FindChildWithName<UILabel>("lbl_" + prefix + "_perfect_amount");
            labels.perfectScore       = this.FindChildWithName<UILabel>("lbl_" + prefix + "_perfect_score");
            labels.goodAmount         = this.FindChildWithName<UILabel>("lbl_" + prefix + "_good_amount");
            labels.goodScore          = this.FindChildWithName<UILabel>("lbl_" + prefix + "_good_score");
            labels.badAmount          = this.FindChildWithName<UILabel>("lbl_" + prefix + "_bad_amount");
            labels.badScore           = this.FindChildWithName<UILabel>("lbl_" + prefix + "_bad_score");
            labels.missAmount         = this.FindChildWithName<UILabel>("lbl_" + prefix + "_miss_amount");
            labels.specialDanceScore  = this.FindChildWithName<UILabel>("lbl_" + prefix + "_special_dance_score");
            labels.freestyleScore     = this.FindChildWithName<UILabel>("lbl_" + prefix + "_freestyle_score");
            labels.comboScore         = this.FindChildWithName<UILabel>("lbl_" + prefix + "_combo_score");
            labels.magnetismScore     = this.FindChildWithName<UILabel>("lbl_" + prefix + "_magnetism_score");
            labels.totalScore         = this.FindChildWithName<UILabel>("lbl_" + prefix + "_total_score");
        }
        // Both panels and the continue button start hidden until ShowResults.
        this.playerPanel.gameObject.SetActive(false);
        this.opponentPanel.gameObject.SetActive(false);
        
        this.continueButton.SetActive(false);                
    }

    private void Update()
    {
        if(robotPartObject != null)
        {
            // Turns the part 90 degrees per second about its Y axis, independent of frame rate.
            robotPartObject.transform.Rotate(0, 90 * Time.deltaTime, 0);
        }
    }

    #endregion

    #region Public functions

    /// <summary>
    /// Hides both panels, the continue button and every label of both sides.
    /// </summary>
    public void HideResults()
    {
        this.playerPanel.gameObject.SetActive(false);
        this.opponentPanel.gameObject.SetActive(false);
        
        this.continueButton.SetActive(false);
        
        ScoreLabels[] labelsObjArr = new ScoreLabels[]{ playerLabels, opponentLabels };
        foreach (ScoreLabels labels in labelsObjArr)
        {
            labels.perfectAmount.gameObject.SetActive(false);
            labels.perfectScore.gameObject.SetActive(false);
            labels.goodAmount.gameObject.SetActive(false);
            labels.goodScore.gameObject.SetActive(false);
            labels.badAmount.gameObject.SetActive(false);
            labels.badScore.gameObject.SetActive(false);
            labels.missAmount.gameObject.SetActive(false);
            labels.specialDanceScore.gameObject.SetActive(false);
            labels.freestyleScore.gameObject.SetActive(false);
            labels.comboScore.gameObject.SetActive(false);
            labels.magnetismScore.gameObject.SetActive(false);
            labels.totalScore.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// A null opponent shows the player alone; the opponent's labels are then hidden but never
    /// filled or revealed.
    /// </summary>
    public void ShowResults(BattlePlayerDTO currentPlayer, BattlePlayerDTO opponentPlayer = null)
    {
        bool showOnlyPlayer = opponentPlayer == null;
        this.playerPanel.gameObject.SetActive(true);
        this.opponentPanel.gameObject.SetActive(!showOnlyPlayer);
        
        this.continueButton.SetActive(false);
        
        ScoreLabels[] labelsObjArr = new ScoreLabels[]{ playerLabels, opponentLabels };
        // All labels start hidden so PlayResultAnimation can reveal them row by row.
        for (int j = 0; j < labelsObjArr.Length; j++)
        {
            ScoreLabels labels = labelsObjArr[j];
            labels.perfectAmount.gameObject.SetActive(false);
            labels.perfectScore.gameObject.SetActive(false);
            labels.goodAmount.gameObject.SetActive(false);
            labels.goodScore.gameObject.SetActive(false);
            labels.badAmount.gameObject.SetActive(false);
            labels.badScore.gameObject.SetActive(false);
            labels.missAmount.gameObject.SetActive(false);
            labels.specialDanceScore.gameObject.SetActive(false);
            labels.freestyleScore.gameObject.SetActive(false);
            labels.comboScore.gameObject.SetActive(false);
            labels.magnetismScore.gameObject.SetActive(false);
            labels.totalScore.gameObject.SetActive(false);
        }

        if (showOnlyPlayer) {
            this.opponentPanel.gameObject.SetActive(false);
        }
        BattlePlayerDTO[] players;
        if (showOnlyPlayer)
        {
            players = new BattlePlayerDTO[]{ currentPlayer };
        }
        else
        {
            players = new BattlePlayerDTO[]{ currentPlayer, opponentPlayer };
        }
        int[] scores = new int[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            // labelsObjArr[i] pairs the current player with playerLabels and the opponent with
            // opponentLabels.
            ScoreLabels labels = labelsObjArr[i];
            BattlePlayerDTO player = players[i];
            // Per-turn values are summed into a fresh DTO: turns scoring 300 and 450 give a total
            // of 750.
            BattleTurnScoresDTO totalScores = new BattleTurnScoresDTO();
            foreach (BattleTurnScoresDTO turnScore in player.TurnScores)
            {
                totalScores.TurnScore += turnScore.TurnScore;
                
                totalScores.PerfectScore += turnScore.PerfectScore;
                totalScores.GoodScore += turnScore.GoodScore;
                totalScores.BadScore += turnScore.BadScore;
                
                totalScores.PerfectCount += turnScore.PerfectCount;
                totalScores.GoodCount += turnScore.GoodCount;
                totalScores.BadCount += turnScore.BadCount;
                totalScores.MissCount += turnScore.MissCount;
                
                totalScores.SpecialDance += turnScore.SpecialDance;
                totalScores.FreeStyle += turnScore.FreeStyle;
                totalScores.Combo += turnScore.Combo;
                totalScores.Magnetism += turnScore.Magnetism;
            }
            
            labels.perfectAmount.text      = totalScores.PerfectCount.ToString();
            labels.perfectScore.text       = totalScores.PerfectScore.ToString();
            labels.goodAmount.text         = totalScores.GoodCount.ToString();
            labels.goodScore.text          = totalScores.GoodScore.ToString();
            labels.badAmount.text          = totalScores.BadCount.ToString();
            labels.badScore.text           = totalScores.BadScore.ToString();
            labels.missAmount.text         = totalScores.MissCount.ToString();
            labels.totalScore.text         = totalScores.TurnScore.ToString();
            
            // Bonus categories show the dash unless positive, so 0 shows as -; counts and the main
            // scores always show their number.
            if (totalScores.SpecialDance > 0)
            {
                labels.specialDanceScore.text = totalScores.SpecialDance.ToString();
            }
            else
            {
                labels.specialDanceScore.text = zeroScoreFiller;
            }
            
            if (totalScores.FreeStyle > 0)
            {
                labels.freestyleScore.text = totalScores.FreeStyle.ToString();
            }
            else
            {
                labels.freestyleScore.text = zeroScoreFiller;
            }
            
            if (totalScores.Combo > 0)
            {
                labels.comboScore.text = totalScores.Combo.ToString();
            }
            else
            {
                labels.comboScore.text = zeroScoreFiller;
            }
            
            if (totalScores.Magnetism > 0)
            {
                labels.magnetismScore.text = totalScores.Magnetism.ToString();
            }
            else
            {
                labels.magnetismScore.text = zeroScoreFiller;
            }

            scores[i] = totalScores.TurnScore;
        }


        // Only a strictly higher summed score wins; a tie, or a player shown alone, counts as a
        // loss for sound and achievements.
        bool currentWin = false;
        if (scores.Length > 1)
        {
            currentWin = scores[0] > scores[1];
        }
        // Activated before StartCoroutine, since Unity can't start a coroutine on an inactive
        // object.
        this.gameObject.SetActive(true);
        if (showOnlyPlayer)
        {
            // The win is decided from the summed turn scores above, while the scores passed on for
            // the loss achievement are the DTOs' TotalScore values.
            this.StartCoroutine(this.PlayResultAnimation(showOnlyPlayer, currentWin, currentPlayer.TotalScore, 0));
        }
        else
        {
            this.StartCoroutine(this.PlayResultAnimation(showOnlyPlayer, currentWin, currentPlayer.TotalScore, opponentPlayer.TotalScore));
        }
    }

    /// <summary>
    /// Sets the layer on the object and then, depth-first, on every descendant; a null object or
    /// child is skipped.
    /// </summary>
    private void SetLayerRecursively(GameObject gameObject, int newLayer)
    {
        if (null == gameObject)
        {
            return;
        }
        gameObject.layer = newLayer;

        foreach (Transform child in gameObject.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// The part arrives through a callback; it is kept for spinning in Update, moved with all its
    /// children to the NGUI layer and placed at a fixed local offset.
    /// </summary>
    private void ShowWonRobotPart(RobotPartInfo robotPart)
    {
        Singleton<RobotConstructorUtil>.Instance.SpawnRobotPart(robotPart, (GameObject robotPartObject) =>
        {
            this.robotPartObject = robotPartObject;
            int ngui_layer = LayerMask.NameToLayer("NGUI");
            SetLayerRecursively(robotPartObject, ngui_layer);
            
            Vector3 offset = new Vector3(0.94f, 0.18f, -1f);
            robotPartObject.transform.localPosition = offset;
        });
    }

    /// <summary>
    /// Reveals nine rows 0.25 s apart, showing the opponent's matching row too when an opponent is
    /// shown; the last row, the total, plays a different sound. A win waits 1 s more before its
    /// sound and achievement, a loss plays at once, and the continue button follows 1 s later:
    /// about 3.25 s in all for a loss and 4.25 s for a win.
    /// </summary>
    private IEnumerator PlayResultAnimation(bool showOnlyPlayer, bool currentWin, int playerScore, int opponentScore = 0)
    {
        float scoreShowDelay = 0.25f;
        float winnerShowDelay = 1.0f;
        float continueShowDelay = 1.0f;
        
        UILabel[][] playerLabelList = new UILabel[][]
        {
            new UILabel[]{ this.playerLabels.perfectScore, this.playerLabels.perfectAmount },
            new UILabel[]{ this.playerLabels.goodScore, this.playerLabels.goodAmount },
            new UILabel[]{ this.playerLabels.badScore, this.playerLabels.badAmount },
            new UILabel[]{ this.playerLabels.missAmount },
            new UILabel[]{ this.playerLabels.specialDanceScore },
            new UILabel[]{ this.playerLabels.freestyleScore },
            new UILabel[]{ this.playerLabels.comboScore },
            new UILabel[]{ this.playerLabels.magnetismScore },
            new UILabel[]{ this.playerLabels.totalScore }
        };
        UILabel[][] opponentLabelList = new UILabel[][]
        {
            new UILabel[]{ this.opponentLabels.perfectScore, this.opponentLabels.perfectAmount },
            new UILabel[]{ this.opponentLabels.goodScore, this.opponentLabels.goodAmount },
            new UILabel[]{ this.opponentLabels.badScore, this.opponentLabels.badAmount },
            new UILabel[]{ this.opponentLabels.missAmount },
            new UILabel[]{ this.opponentLabels.specialDanceScore },
            new UILabel[]{ this.opponentLabels.freestyleScore },
            new UILabel[]{ this.opponentLabels.comboScore },
            new UILabel[]{ this.opponentLabels.magnetismScore },
            new UILabel[]{ this.opponentLabels.totalScore }
        };
        
        for (int i = 0; i < playerLabelList.Length; i++)
        {
            yield return new WaitForSeconds(scoreShowDelay);
            for (int j = 0; j < playerLabelList[i].Length; j++)
            {
                playerLabelList[i][j].gameObject.SetActive(true);
                if (!showOnlyPlayer)
                {
                    // Uses the player row's index j, which relies on both tables having the same
                    // row shapes.
                    opponentLabelList[i][j].gameObject.SetActive(true);
                }
            }

            if (i < playerLabelList.Length - 1)
            {
                AudioController.Play("ScoreboardOneshot");
            }
            else
            {
                AudioController.Play("ScoreboardLastshot");
            }
        }
        
        if (currentWin)
        {   
            yield return new WaitForSeconds(winnerShowDelay);
            AudioController.Play("Win");
            this.HandleBattleWonAchievements();
        }
        else
        {
            AudioController.Play("Lose");
            this.HandleLostBy100PointsAchievement(playerScore, opponentScore);
        }

        
        yield return new WaitForSeconds(continueShowDelay);
        
        this.continueButton.SetActive(true);
    }

    /// <summary>
    /// Called only after a win in PlayResultAnimation.
    /// </summary>
    private void HandleBattleWonAchievements()
    {
        AchievementsUtil.AwardAchievement("ACHIEVEMENT_ID_PLAYER_WINS");
    }

    /// <summary>
    /// Returns when the player scored more; otherwise awards when the opponent leads by less than
    /// 100, so 900 against 950, a gap of 50, awards it, while a gap of exactly 100 does not.
    /// </summary>
    private void HandleLostBy100PointsAchievement(int playerScore, int opponentScore)
    {
        if (playerScore > opponentScore) { return; }
        if ((opponentScore - playerScore) < 100)
        { 
            AchievementsUtil.AwardAchievement("ACHIEVEMENT_ID_PLAY_AND_LOSE_BY_100_POINTS");
        }
    }
    
    #endregion

    #region UI Event Handling
    
    /// <summary>
    /// Forwards the tap to OnContinueButtonPressed subscribers, if any.
    /// </summary>
    public void btn_tap_to_continue_OnClick()
    {
        if (OnContinueButtonPressed != null)
        {
            OnContinueButtonPressed();
        }
    }
    
    #endregion

    /// <summary>
    /// Destroys the spawned robot part, hides this panel and loads the main menu loading scene.
    /// </summary>
    public void OnContinueButtonPressedReturn(BattleSumbitResultDTO battleSubmitResultDTO)
    {
        Destroy(robotPartObject);
        robotPartObject = null;
        this.gameObject.SetActive(false);
        Application.LoadLevel("MainMenuLoadingScene");
    }
    
    public void PlayCeilingSparksParticle()
    {
        // Each call creates a new instance; only the latest is kept in
        // ceilingSparksParticleSystem.
        ceilingSparksParticleSystem = GameObject.Instantiate(CeilingSparksPrefab) as GameObject;

        if (ceilingSparksParticleSystem != null)
        {
            ceilingSparksParticleSystem.transform.parent = this.transform;
            // Placed 360 units above this panel's origin.
            ceilingSparksParticleSystem.transform.localPosition = new Vector3(0.0f, 360.0f, 0.0f);

            // The true argument includes inactive child systems as well.
            ParticleSystem[] systems = ceilingSparksParticleSystem.GetComponentsInChildren<ParticleSystem>(true);
            
            foreach(ParticleSystem system in systems)
            {
                // Raising each material's render queue by 100 makes it draw later than anything
                // left in its former queue, so the sparks appear over those items.
                system.renderer.material.renderQueue += 100;
            }
            
        }
    }
}
