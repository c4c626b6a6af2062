/*
 * Keeps the score of one dance as a list of phases, each running from one interlude to the next.
 * The last phase in the list is the one that receives points. Handlers registered in Start react
 * to NotificationCenter events for button hits and misses, freestyle gestures, special moves and
 * finished interludes, adding each amount both to the current phase and to running whole-dance
 * counters. SetScoreSettings has to run before button hits arrive, since hit scoring reads the tap
 * region controller, affinity configuration and combo values it stores. Totals are rebuilt by
 * summing every phase, while ResetPhaseScore undoes the current phase in the running counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UCamera = UnityEngine.Camera;

/// <summary>
/// Contains score information for a single dance.
/// </summary>
public class DanceScores : MonoBehaviour
{
  #region Constants

  /// <summary>
  /// Notification name for combo bar updates; its data carries a "comboProgress" float, 0 at each
  /// interlude and PerfectScore divided by the combo target after each perfect hit.
  /// </summary>
  public const string NotificationComboBar = "NotificationComboBar";

  #endregion

  #region Public Properties

  /// <summary>
  /// Running total kept alongside the phases; it gains the same amounts as the current phase's
  /// PhaseScore and loses them in ResetPhaseScore, so it tracks TotalScore.
  /// </summary>
  public int DanceScore { get; private set; }
  public int PerfectHits { get; private set; }
  public int GoodHits { get; private set; }
  public int BadHits { get; private set; }
  public int MissedHits { get; private set; }
  /// <summary>
  /// Interlude timeline elements already counted; OnInterludeFinished checks it so a repeated
  /// notification for the same element does not open another phase.
  /// </summary>
  public List<TimelineElement> finishedElements = new List<TimelineElement>();

  /// <summary>
  /// The Phase* getters read the last phase in phases, so they report the phase still in progress;
  /// they depend on Start having created the list.
  /// </summary>
  public int PhasePerfectHits
  {
    get { return CurrentScorePhase.PerfectHits; }
  }

  public int PhaseGoodHits
  {
    get { return CurrentScorePhase.GoodHits; }
  }

  public int PhaseBadHits
  {
    get { return CurrentScorePhase.BadHits; }
  }

  public int PhaseMissedHits
  {
    get { return CurrentScorePhase.MissedHits; }
  }

  public int PhasePerfectScore
  {
    get { return CurrentScorePhase.PerfectScore; }
  }

  public int PhaseGoodScore
  {
    get { return CurrentScorePhase.GoodScore; }
  }

  public int PhaseBadScore
  {
    get { return CurrentScorePhase.BadScore; }
  }

  public int PhaseSpecialDanceScore
  {
    get { return CurrentScorePhase.SpecialDance; }
  }

  public int PhaseFreeStyleScore
  {
    get { return CurrentScorePhase.FreeStyle; }
  }

  public int PhaseComboScore
  {
    get { return CurrentScorePhase.Combo; }
  }

  public int PhaseMagnetismScore
  {
    get { return CurrentScorePhase.Magnetism; }
  }

  public int PhaseScore
  {
    get { return CurrentScorePhase.PhaseScore; }
  }

  /// <summary>
  /// Newest phase, or null when the list is missing or empty; Start adds a first phase, and
  /// afterwards phases are only appended or reset, never removed.
  /// </summary>
  private DanceScorePhase CurrentScorePhase
  {
    get
    {
      if (phases == null || phases.Count == 0)
      {
        return null;
      }
      return phases[phases.Count - 1];
    }
  }

  #endregion

  #region Global Score

  /// <summary>
  /// Each Total* getter sums one field across all phases, including the unfinished current one.
  /// </summary>
  public int TotalPerfectHits
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.PerfectHits;
      }
      return total;
    }
  }

  public int TotalGoodHits
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.GoodHits;
      }
      return total;
    }
  }

  public int TotalBadHits
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.BadHits;
      }
      return total;
    }
  }

  public int TotalMissedHits
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.MissedHits;
      }
      return total;
    }
  }

  public int TotalPerfectScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.PerfectScore;
      }
      return total;
    }
  }

  public int TotalGoodScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.GoodScore;
      }
      return total;
    }
  }

  public int TotalBadScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.BadScore;
      }
      return total;
    }
  }

  public int TotalSpecialDanceScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.SpecialDance;
      }
      return total;
    }
  }

  public int TotalFreeStyleScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.FreeStyle;
      }
      return total;
    }
  }

  public int TotalComboScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.Combo;
      }
      return total;
    }
  }

  public int TotalMagnetismScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.Magnetism;
      }
      return total;
    }
  }

  public int TotalScore
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.PhaseScore;
      }
      return total;
    }
  }

  /// <summary>
  /// Counts phases whose Combo is nonzero, meaning phases where a nonzero combo award was granted.
  /// </summary>
  public int ComboCounter
  {
    get
    {
      var total = 0;
      foreach (var phase in phases)
      {
        total += phase.Combo == 0 ? 0 : 1;
      }
      return total;
    }
  }

  /// <summary>
  /// One phase exists from Start and one more is added per accepted interlude, so after two
  /// accepted interludes this returns 3.
  /// </summary>
  public int InterludeCounter
  {
    get { return phases.Count; }
  }
  
  #endregion

  #region MonoBehavior

  /// <summary>
  /// Setup the score tracking.
  /// </summary>
  private void Start()
  {
    DanceScore = 0;

    // Both hit and touch notifications are routed to OnButtonHit.
    NotificationCenter.AddObserver("NotificationPhaseFinishedInterlude", OnInterludeFinished);
    NotificationCenter.AddObserver("OnGestureFinished", OnGestureFinished);
    NotificationCenter.AddObserver("NotificationButtonHit", OnButtonHit);
    NotificationCenter.AddObserver("NotificationButtonTouched", OnButtonHit);
    NotificationCenter.AddObserver("NotificationButtonMissed", OnButtonMissed);

    NotificationCenter.AddObserver("NotificationCircuitBoardSucceeded", OnSpecialMoveSucceeded);

    // The first phase is created here, so scoring works before any interlude finishes.
    phases = new List<DanceScorePhase>();
    phases.Add(new DanceScorePhase());

    uiCamera_ = FindObjectOfType<UICamera>();
  }

  private void OnDestroy()
  {
    NotificationCenter.RemoveObserver(this);
  }

  #endregion

  #region Public Helpers

  /// <summary>
  /// Sets the score settings.
  /// </summary>
  /// <param name="tapRegionController">The tap region controller.</param>
  /// <param name="danceInfoDTO">The dance info DTO.</param>
  /// <param name="difficulty">The difficulty.</param>
  /// <param name="replayDTO">The replay dto.</param>
  public void SetScoreSettings(TapRegion tapRegionController, DanceInfoDTO danceInfoDTO, Dance.Difficulty difficulty, ReplayDTO replayDTO = null)
  {
    tapRegionController_ = tapRegionController;

    // A replay DTO marks the dance as a battle: affinity then comes from the replay instead of the
    // current user, and OnInterludeFinished skips FlurryController reporting.
    isBattle_ = !(replayDTO == null);

    if (isBattle_)
    {
      affinityConfig_ = Singleton<GameParameters>.Instance.User.GetRobotAffinityConfigurationFromDTO(replayDTO);
    }
    else
    {
      affinityConfig_ = Singleton<GameParameters>.Instance.User.GetCurrentRobotAffinityConfiguration();
    }

    // Any entry whose Affintys does not include the dance's AffinityType gets its AffinityBonus
    // set to 0, so only matching parts can yield magnetism points.
    for (int i = 0; i < affinityConfig_.Length; i++)
    {
      if (!affinityConfig_[i].Affintys.Contains(danceInfoDTO.AffinityType))
      {
        affinityConfig_[i].AffinityBonus = 0;
      }
    }

    // The difficulty picks index 0, 1 or 2 of ComboThresholds and ComboScores; when either array
    // is too short, the combo target and award keep their previous values, which are 0 on a fresh
    // component.
    switch (difficulty)
    {
      case Dance.Difficulty.Easy:
        if (danceInfoDTO.ComboThresholds.Length >= 1 && danceInfoDTO.ComboScores.Length >= 1)
        {
          comboTargetScore_ = danceInfoDTO.ComboThresholds[0];
          comboAwardScore_ = danceInfoDTO.ComboScores[0];
        }
        break;
      case Dance.Difficulty.Medium:
        if (danceInfoDTO.ComboThresholds.Length >= 2 && danceInfoDTO.ComboScores.Length >= 2)
        {
          comboTargetScore_ = danceInfoDTO.ComboThresholds[1];
          comboAwardScore_ = danceInfoDTO.ComboScores[1];
        }
        break;
      case Dance.Difficulty.Hard:
        if (danceInfoDTO.ComboThresholds.Length >= 3 && danceInfoDTO.ComboScores.Length >= 3)
        {
          comboTargetScore_ = danceInfoDTO.ComboThresholds[2];
          comboAwardScore_ = danceInfoDTO.ComboScores[2];
        }
        break;
    }
  }

  /// <summary>
  /// Gets the target score.
  /// </summary>
  /// <returns>The target score for the given phase.</returns>
  public int GetTargetScore()
  {
    //Current phase is not complete yet.
    var phaseIndex = InterludeCounter - 1;

    //Get the array of score thresholds for the given level and song.
    int[] phaseScores = null;

    var danceInfo = Dance.ActiveDance.danceInfoDTO;
    switch (Singleton<GameParameters>.Instance.User.SelectedDifficulty)
    {
      case Dance.Difficulty.Easy:
      default:
        phaseScores = danceInfo.RhythmPassScoreEasy;
        break;
      case Dance.Difficulty.Medium:
        phaseScores = danceInfo.RhythmPassScoreMedium;
        break;
      case Dance.Difficulty.Hard:
        phaseScores = danceInfo.RhythmPassScoreHard;
        break;
    }

    // phaseIndex is the index of the current phase. With InterludeCounter 3 it reads phaseScores[2].
    // Past the end of the array the target is 0, so any score passes.
    if (phaseScores != null && phaseIndex < phaseScores.Length)
    {
      return phaseScores[phaseIndex];
    }

    return 0;
  }

  /// <summary>
  /// Gets the score DTO for the last dance. This will return the relevant score for the battle turn.
  /// </summary>
  /// <returns>A score dto struct.</returns>
  public BattleTurnScoresDTO GetBattleTurnScore()
  {
    // Built from the current phase only, so it reflects the latest turn rather than the whole
    // dance; called right after an accepted interlude, it would show the new, empty phase.
    return new BattleTurnScoresDTO
    {
      TurnScore = CurrentScorePhase.PhaseScore,
      PerfectScore = CurrentScorePhase.PerfectScore,
      GoodScore = CurrentScorePhase.GoodScore,
      BadScore = CurrentScorePhase.BadScore,
      PerfectCount = CurrentScorePhase.PerfectHits,
      GoodCount = CurrentScorePhase.GoodHits,
      BadCount = CurrentScorePhase.BadHits,
      MissCount = CurrentScorePhase.MissedHits,
      SpecialDance = CurrentScorePhase.SpecialDance,
      FreeStyle = CurrentScorePhase.FreeStyle,
      Combo = CurrentScorePhase.Combo,
      Magnetism = CurrentScorePhase.Magnetism,
    };
  }
  #endregion

  #region Score

  /// <summary>
  /// Called when an interlude completes
  /// </summary>
  /// <param name="notification">The notification.</param>
  private void OnInterludeFinished(Notification notification)
  {
    // The combo bar is reset to 0 before any check, so even notifications that are ignored below
    // clear it.
    Hashtable notificationData = new Hashtable();
    notificationData["comboProgress"] = 0.0f;

    NotificationCenter.PostNotification(NotificationComboBar, this, notificationData);

    bool isTimePastEnd = (bool)notification.Data["isTimePastEnd"];
    TimelineElement element = (TimelineElement)notification.Data["element"];

    // Only the notification sent once time has passed the interlude's end closes a phase.
    if (isTimePastEnd == false)
    {
      return;
    }

    if (element != null && finishedElements.Contains(element))
    {
      return;
    }

    // In a tutorial, a phase below its target is reset and replayed instead of closed; for
    // example, with target 300 and PhaseScore 250, the score drops to 0 and the same phase stays
    // current. Outside tutorials, the phase is closed even when short of the target.
    if (PhaseScore < GetTargetScore() && Dance.ActiveDance.isTutorial == true)
    {
      ResetPhaseScore();
    }
    else
    {
      if (isBattle_ == false)
      {
        Singleton<FlurryController>.Instance.DancePhaseCompleted(this);
      }

      phases.Add(new DanceScorePhase());

      // Recording the element makes later notifications for it return early at the check above.
      if (element != null && !finishedElements.Contains(element))
      {
        finishedElements.Add(element);
      }
    }
  }

  /// <summary>
  /// Called when a tap region generates a free style move.
  /// </summary>
  /// <param name="notification">The notification.</param>
  private void OnGestureFinished(Notification notification)
  {
    // Only "score" is checked; "position" and "treeDepth" are cast without checks, so a
    // notification with a score must carry both.
    if (notification.Data.ContainsKey("score") == false)
    {
      return;
    }

    int amount = (int)notification.Data["score"];
    Vector3 position = (Vector3)notification.Data["position"];
    int depth = (int)notification.Data["treeDepth"];

    // The amount is added even when zero or negative; only the popup below requires a positive
    // amount.
    CurrentScorePhase.PhaseScore += amount;
    DanceScore += amount;

    CurrentScorePhase.FreeStyle += amount;
    // The viewport position is converted to screen pixels and then halved before being used as the
    // popup position.
    Vector3 uiPos = uiCamera_.camera.ViewportToScreenPoint(position) * 0.5f;

    if (amount > 0)
    {
      string text = amount.ToString();
      // With a "name" entry, the popup shows the name above the amount on a second line.
      if (notification.Data.Contains("name"))
      {
        string moveName = notification.Data["name"] as string;
        text = moveName + "\n" + text;
      }

      // Popup growth is 2.0 plus 0.3 per tree depth level, or 2.5 plus that when "isGood" is true;
      // depth 3 gives 2.9, or 3.4 for a good move.
      float baseGrowthSize = 2.0f;
      float goodGrowthSize = 2.5f;
      float fontSizeOffset = 0.3f * depth;

      Hashtable popupData = new Hashtable();
      popupData["text"] = text;
      popupData["position"] = uiPos;
      popupData["growthSize"] = baseGrowthSize + fontSizeOffset;
      popupData["upSpeed"] = 200f;
      if (notification.Data.ContainsKey("isGood"))
      {
        bool isGood = (bool)notification.Data["isGood"];
        if (isGood == true)
        {
          popupData["growthSize"] = goodGrowthSize + fontSizeOffset;
        }
      }
      popupData["color"] = Color.white;
      if (notification.Data.ContainsKey("color"))
      {
        popupData["color"] = notification.Data["color"];
      }

      NotificationCenter.PostNotification("NotificationScreenScore", this, popupData);

      // Reaching tree depth 6 with a positive score awards an achievement.
      if (depth == 6)
      {
        AchievementsUtil.AwardAchievement("YOUR_ACHIEVEMENT_ID");
      }
    }
  }

  /// <summary>
  /// Called when a circuit board gets completed.
  /// </summary>
  /// <param name="notification">The notification.</param>
  private void OnSpecialMoveSucceeded(Notification notification)
  {
    if (notification.Data.ContainsKey("score") == false)
    {
      return;
    }

    // Special move points go to the phase total, the running total and the SpecialDance bucket; no
    // hit counters change.
    int amount = (int)notification.Data["score"];

    CurrentScorePhase.PhaseScore += amount;
    DanceScore += amount;

    CurrentScorePhase.SpecialDance += amount;
  }

  /// <summary>
  /// Called whenever the player registers a button hit.
  /// </summary>
  /// <param name="notification">The notification.</param>
  private void OnButtonHit(Notification notification)
  {
    // Both entries must be present; "hitState" and "scoreValue" are cast without checks.
    if (notification.Data.ContainsKey("button") == false ||
        notification.Data.ContainsKey("screenPosition") == false)
    {
      return;
    }

    var button = notification.Data["button"] as Button;
    var hitState = (Button.HitState)(int)notification.Data["hitState"];
    var screenPoint = (Vector3)notification.Data["screenPosition"];

    // Progress states give no points, and misses are counted by OnButtonMissed, so neither is
    // scored here.
    if (hitState == Button.HitState.Progress ||
        hitState == Button.HitState.Miss)
    {
      return;
    }

    int scoreVal = (int)notification.Data["scoreValue"];

    TapRegion.TapRegionPolygon region = tapRegionController_.GetRegionContainingPosition(screenPoint);
    // Magnetism depends on the body region under the touch, looked up through the tap region
    // controller set by SetScoreSettings.
    int magnetismScore = GetMagnetismScore(region.tapRegionType, scoreVal);

    // Magnetism counts toward DanceScore and PhaseScore, but PerfectScore, GoodScore and BadScore
    // hold only the base value, so combo progress ignores magnetism.
    DanceScore += scoreVal + magnetismScore;
    CurrentScorePhase.PhaseScore += scoreVal + magnetismScore;
    CurrentScorePhase.Magnetism += magnetismScore;

    switch (hitState)
    {
      case Button.HitState.Perfect:
        PerfectHits++;
        CurrentScorePhase.PerfectHits++;
        CurrentScorePhase.PerfectScore += scoreVal;

        Hashtable notificationData = new Hashtable();
        // Progress is the phase's perfect base score over the target; with target 500 and four
        // perfect hits of 100, it posts 0.8.
        notificationData["comboProgress"] = (float)CurrentScorePhase.PerfectScore / (float)comboTargetScore_;

        NotificationCenter.PostNotification(NotificationComboBar, this, notificationData);

        // The award is given at most once per phase because Combo becomes nonzero; in the example
        // above, the fifth 100-point hit reaches 500 and adds the award to both totals, and later
        // hits add nothing more.
        if (CurrentScorePhase.Combo == 0 && CurrentScorePhase.PerfectScore >= comboTargetScore_)
        {
          DanceScore += comboAwardScore_;
          CurrentScorePhase.PhaseScore += comboAwardScore_;
          CurrentScorePhase.Combo = comboAwardScore_;
        }
        break;
      case Button.HitState.Good:
        GoodHits++;
        CurrentScorePhase.GoodHits++;
        CurrentScorePhase.GoodScore += scoreVal;
        break;
      // Early and Late hits count as bad, but they still add their base value and magnetism to the
      // score.
      case Button.HitState.Early:
      case Button.HitState.Late:
        BadHits++;
        CurrentScorePhase.BadHits++;
        CurrentScorePhase.BadScore += scoreVal;
        break;
    }

    // The button is given its state, base value and magnetism separately.
    button.ShowHitState(hitState, scoreVal, magnetismScore);
  }

  /// <summary>
  /// Returns floor(buttonScore × bonus) for the region's affinity bonus; regions not listed in the
  /// switch get no bonus.
  /// </summary>
  private int GetMagnetismScore(RegionType regionType, int buttonScore)
  {
    float magnetismBonus = 0.0f;
    switch (regionType)
    {
      case RegionType.Torso:
        magnetismBonus = affinityConfig_.Torso.AffinityBonus;
        break;
      case RegionType.Head:
        magnetismBonus = affinityConfig_.Head.AffinityBonus;
        break;
      case RegionType.RightArm:
        magnetismBonus = affinityConfig_.ArmLeft.AffinityBonus;
        break;
      case RegionType.LeftArm:
        magnetismBonus = affinityConfig_.ArmRight.AffinityBonus;
        break;
      case RegionType.LeftLeg:
      case RegionType.RightLeg:
        magnetismBonus = affinityConfig_.Legs.AffinityBonus;
        break;
    }

    // The set bonus is added only when the region already has a nonzero bonus and
    // IsAffinityRobotSet holds; for example, button 100, region bonus 0.15 and set bonus 0.1 give
    // floor(100 × 0.25) = 25, while a region bonus of 0 gives 0.
    if (magnetismBonus != 0 && affinityConfig_.IsAffinityRobotSet)
    {
      magnetismBonus += affinityConfig_.Head.AffinitySetBonus;
    }

    return Mathf.FloorToInt(buttonScore * magnetismBonus);
  }

  private void OnButtonMissed(Notification notification)
  {
    if (notification.Data.ContainsKey("button") == false)
    {
      return;
    }

    // A miss only increments counters; it never changes any score.
    MissedHits++;
    CurrentScorePhase.MissedHits++;
  }

  /// <summary>
  /// Resets the score for the entire phase. Reverts pickups that may have been collected.
  /// </summary>
  public void ResetPhaseScore()
  {
    //Revert global score.
    DanceScore -= CurrentScorePhase.PhaseScore;
    // Removes this phase's contributions from the running counters before zeroing it, so those
    // counters again match the sums over phases; the phase stays in the list and keeps receiving
    // points.
    PerfectHits -= CurrentScorePhase.PerfectHits;
    GoodHits -= CurrentScorePhase.GoodHits;
    BadHits -= CurrentScorePhase.BadHits;
    MissedHits -= CurrentScorePhase.MissedHits;

    //Reset the current phase.
    CurrentScorePhase.Reset();
  }

  #endregion

  #region Nested Classes

  /// <summary>
  /// Score Phase Container
  /// Contains the score information for a single phase. (Interlude to Interlude)
  /// </summary>
  public class DanceScorePhase
  {
    /// <summary>
    /// PhaseScore equals the sum of PerfectScore, GoodScore, BadScore, Magnetism, Combo, FreeStyle
    /// and SpecialDance, because every handler adds to PhaseScore exactly what it adds to those
    /// fields.
    /// </summary>
    public int PerfectHits { get; set; }
    public int GoodHits { get; set; }
    public int BadHits { get; set; }
    public int MissedHits { get; set; }
    public int PerfectScore { get; set; }
    public int GoodScore { get; set; }
    public int BadScore { get; set; }
    public int PhaseScore { get; set; }
    public int SpecialDance { get; set; }
    public int FreeStyle { get; set; }
    public int Combo { get; set; }
    public int Magnetism { get; set; }

    public void Reset()
    {
      // Every field goes back to 0, which ResetPhaseScore relies on after reverting the running
      // totals.
      PerfectHits = 0;
      GoodHits = 0;
      BadHits = 0;
      MissedHits = 0;
      PerfectScore = 0;
      GoodScore = 0;
      BadScore = 0;
      PhaseScore = 0;
      SpecialDance = 0;
      FreeStyle = 0;
      Combo = 0;
      Magnetism = 0;
    }
  }

  #endregion

  #region Private Fields

  private TapRegion tapRegionController_;
  /// <summary>
  /// Per-part affinity entries; SetScoreSettings zeroes bonuses that do not match the dance, and
  /// GetMagnetismScore reads them on each hit.
  /// </summary>
  private RobotAffinityConfiguration affinityConfig_;
  /// <summary>
  /// Perfect base score needed in a phase to earn the combo award; it stays 0 until
  /// SetScoreSettings finds a threshold for the difficulty.
  /// </summary>
  private int comboTargetScore_;
  private int comboAwardScore_;
  /// <summary>
  /// Ordered oldest first; the last entry is the phase being scored.
  /// </summary>
  private List<DanceScorePhase> phases;
  private UICamera uiCamera_;
  /// <summary>
  /// True when SetScoreSettings received a replay DTO.
  /// </summary>
  private bool isBattle_;
  #endregion
}
