/*
 * Runs the circuit board minigame, either on its own in the scene named CircuitBoard, where the
 * card starts at once, or inside a dance scene, where it waits for phase notifications. When a
 * circuit phase starts it fades to black over fadeBeatTime beats, switches from the dance camera
 * and light to the circuit ones, plays the camera animation and starts the card; the end of the
 * phase reverses each step. The card's TraceSuccessfull event sets a flag that the special phase
 * reads to play a success or failure animation, post the matching notification and show a label. A
 * low-pass filter sweep muffles the music during the transitions.
 */
using UnityEngine;
using Vectrosity;
using System.Collections;
using System.Collections.Generic;

public class CircuitBoardPhase : MonoBehaviour
{
	#region Constants

	public const string NotificationCircuitBoardSucceeded			= "NotificationCircuitBoardSucceeded";
	public const string NotificationCircuitBoardFailed				= "NotificationCircuitBoardFailed";

	#endregion

	#region Public Parameters

	/**
	 * Items that need to be set up per circuit board.
	 */
	public CircuitboardTutorialPanelViewController circuitboardTimer;

	public Light circuitDirectionalLight;
	public Material circuitboardMaterial;
	public Texture2D circuitboardTexture;

	/// <summary>
	/// Length of each fade in beats, turned into seconds through the notification's TimeInfo.
	/// </summary>
	public int fadeBeatTime															= 64;

	public float cameraAnimationSpeed												= 0.8f;
	public Color ambientLightColor													= Color.gray;

	/// <summary>
	/// Set in the inspector for the standalone scene; in a dance scene the board's own points
	/// replace it.
	/// </summary>
	public List<int> linePoints														= new List<int>();

	public UIAtlas danceAtlas;
	#endregion

	#region Member Variables

	CiruitBoardCard card;
	Camera danceCamera;
	Camera circuitBoardCamera;
	Animation cameraAnimation;
	FollowSpline cameraFollowSpline;
	/// <summary>
	/// Cleared at the start of each circuit phase and set by the card's TraceSuccessfull event.
	/// </summary>
	bool traceSuccessfull;

	/// <summary>
	/// Ambient color saved when entering the circuit view and restored when leaving it.
	/// </summary>
	Color currentAmbientLightColor;

	/// <summary>
	/// Looked up only in a dance scene.
	/// </summary>
	CircuitBoardInfoDTO circuitBoardInfo;

	Light directionalLight;

	/// <summary>
	/// Bounds of the low-pass sweep in Hz; CuttoffSound moves the cutoff between them.
	/// </summary>
	public float cuttoffFrequencyMax = 22000.0f;
	public float cuttoffFrequencyMin = 3000.0f;
	public AnimationCurve cuttoffCurve = new AnimationCurve();

	/// <summary>
	/// Assigned from outside; while it is null, CuttoffSound does nothing.
	/// </summary>
	public AudioLowPassFilter DanceLowPassFilter { get; set; }
	
	#endregion

	#region MonoBehaviour

	// Use this for initialization
	void Start()
	{
        // Notifications for circuit board phase
		NotificationCenter.AddObserver("NotificationPhaseStartedCircuit", StartCircuitPhase);
		NotificationCenter.AddObserver("NotificationPhaseFinishedCircuit", EndCircuitPhase);
		
		NotificationCenter.AddObserver("NotificationPhaseStartedSpecial", StartSpecialPhase);
		NotificationCenter.AddObserver("NotificationPhaseFinishedSpecial", EndSpecialPhase);

		// The camera lookup comes before LoadCiruitBoardCard, which hands this camera to the card.
		circuitBoardCamera = GetComponentInChildren<Camera>();
		cameraAnimation = circuitBoardCamera.GetComponent<Animation>();
		
		// In a dance scene the circuit camera and light stay off until a circuit phase starts.
		if(!IsCircuitBoardScene)
		{
			danceCamera = Camera.main;
			cameraFollowSpline = danceCamera.GetComponent<FollowSpline>();
			
			circuitBoardCamera.enabled = false;

			if(circuitDirectionalLight != null)
			{
				circuitDirectionalLight.enabled = false;
			}
		}
		
		LoadCiruitBoardCard();

		if(IsCircuitBoardScene)
		{
			// Only the standalone scene registers the line end caps and starts the card right
			// away.
			VectorLine.SetEndCap("CiruitBoardFront", EndCap.Front, circuitboardMaterial, circuitboardTexture);
			VectorLine.SetEndCap("CiruitBoardMirror", EndCap.Mirror, circuitboardMaterial, circuitboardTexture);
			
			card.StartRunning(true);
		}
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}

	public void PauseCircuitBoard()
	{
		// ToggleTimer flips the timer state, so pause and resume calls must alternate.
		card.Pauze(true);
        circuitboardTimer.ToggleTimer();
	}

	public void ResumeCircuitBoard()
	{
		card.Pauze(false);
		circuitboardTimer.ToggleTimer();
	}


	#endregion

	#region Item methods

	void LoadCiruitBoardCard()
	{
		// Load card if we are running in the circuit board scene.
		if(!IsCircuitBoardScene)
		{
			circuitBoardInfo = null;
			RobotConstructorUtil.Configuration robotConfig = Singleton<GameParameters>.Instance.User.GetRobotConfiguration();
			// There is no break, so if several boards share the ID the last one wins.
			foreach(CircuitBoardInfoDTO circuitBoard in Singleton<GameParameters>.Instance.GameInfo.CircuitBoards)
			{
				if(circuitBoard.ID == robotConfig.CircuitBoardID)
				{
					circuitBoardInfo = circuitBoard;
				}
			}

			if(circuitBoardInfo == null)
			{
				Debug.LogError("Could not find circuit board whith an ID: " + robotConfig.CircuitBoardID);
			}

			linePoints = new List<int>(circuitBoardInfo.LinePoints);
		}

		card = GetComponentInChildren<CiruitBoardCard>();
        card.SetCircuitBoardCamera(circuitBoardCamera, linePoints);
		// Subscribed once here; the flag it sets is reset in StartCircuitPhase.
		card.TraceSuccessfull += OnTraceSuccessfull;

	}
	
	void StartCircuitPhase(Notification notification)
	{
        // The dance scene's light is found by name at each phase start.
        directionalLight = GameObject.Find("Directional light").GetComponent<Light>();
		traceSuccessfull = false;
		// Phase notifications must carry a TimeInfo under the key timeInfo.
		TimeInfo timeInfo = notification.Data["timeInfo"] as TimeInfo;

		StartCoroutine(StartingCircuitPhase(timeInfo));
	}

	System.Collections.IEnumerator StartingCircuitPhase(TimeInfo timeInfo)
	{
		float fadeTime = timeInfo.BeatToTime(fadeBeatTime);

		if(cameraFollowSpline != null)
		{
			cameraFollowSpline.MoveTargetSpline(fadeTime, false);
		}

		ScreenFade.Fadeout(fadeTime, Color.black);

		// Fade cuttoff sound.
		StartCoroutine(CuttoffSound(true, fadeTime * 2));

		// The sound sweep lasts twice as long as the fade, so it keeps moving through the fade-in
		// that follows this wait.
		yield return new WaitForSeconds(fadeTime);

		// Cameras, ambient color and lights are swapped only while the screen is black.
		danceCamera.enabled = false;
		circuitBoardCamera.enabled = true;
		
		currentAmbientLightColor = RenderSettings.ambientLight;
		RenderSettings.ambientLight = ambientLightColor;
		
		directionalLight.enabled = false;
		circuitDirectionalLight.enabled = true;

		// The speed is set on the state named after the clip, so Play uses it.
		cameraAnimation[cameraAnimation.clip.name].speed = cameraAnimationSpeed;
		cameraAnimation.Play();
		
		card.StartRunning(false);

		ScreenFade.Fadein(fadeTime);
	}

	void EndCircuitPhase(Notification notification)
	{
		TimeInfo timeInfo = notification.Data["timeInfo"] as TimeInfo;
		StartCoroutine(EndedCircuitPhase(timeInfo));
	}

	System.Collections.IEnumerator EndedCircuitPhase(TimeInfo timeInfo)
	{
		float fadeTime = timeInfo.BeatToTime(fadeBeatTime);

		card.StopRunning();
		
		ScreenFade.Fadeout(fadeTime, Color.black);

		StartCoroutine(CuttoffSound(false, fadeTime * 2));
		
		// A negative speed starting at time fadeTime plays the clip backward toward its start
		// during the fade-out.
		cameraAnimation[cameraAnimation.clip.name].speed = -cameraAnimationSpeed;
		cameraAnimation[cameraAnimation.clip.name].time = fadeTime;
		cameraAnimation.Play();

		yield return new WaitForSeconds(fadeTime);

		danceCamera.enabled = true;
		circuitBoardCamera.enabled = false;

		// Restores the color saved by StartingCircuitPhase.
		RenderSettings.ambientLight = currentAmbientLightColor;

		directionalLight.enabled = true;
		circuitDirectionalLight.enabled = false;

		if(cameraFollowSpline != null)
		{
			cameraFollowSpline.MoveTargetSpline(fadeTime, true);
		}

		ScreenFade.Fadein(fadeTime);
	}

	void StartSpecialPhase(Notification notification)
	{
		Hashtable robotAnimations = new Hashtable();
		robotAnimations["interrupts"] = false;
		
		// Reads the flag set by the card's event; without a successful trace no score is posted.
		if(!traceSuccessfull)
		{
			robotAnimations["animation"] = circuitBoardInfo.SpecialDanceFailedAnimation;
			NotificationCenter.PostNotification("NotificationRobotAnimationStart", this, robotAnimations);
			
			ShowFailureLabel();
			NotificationCenter.PostNotification(NotificationCircuitBoardFailed, this);
			return;
		}

		robotAnimations["animation"] = circuitBoardInfo.SpecialDanceAnimation;
		NotificationCenter.PostNotification("NotificationRobotAnimationStart", this, robotAnimations); 

		int completionScore = circuitBoardInfo.CompletionScore;
        RobotAffinityConfiguration robotAffinityConfig = Singleton<GameParameters>.Instance.User.GetCurrentRobotAffinityConfiguration();
        if (robotAffinityConfig.IsAffinityRobotSet)
        {
            RobotSetInfoDTO robotSetInfo = Singleton<GameParameters>.Instance.GameInfo.RobotSets.Find(s => s.ID == robotAffinityConfig.Head.SetID);
            // The bonus applies only when the set of the affinity head names this board's DataKey
            // as its circuit board.
            if (robotSetInfo != null && robotSetInfo.CircuitBoardID == circuitBoardInfo.DataKey)
            {
                // Bonus is a fraction added to the base and truncated by the cast; e.g. 333 with
                // 0.1 adds 33, giving 366.
                completionScore += (int)(completionScore * robotSetInfo.Bonus);
            }
        }
		
		// The same table is reused, so only the score reaches listeners of the success
		// notification.
		robotAnimations.Clear();
		robotAnimations["score"] = completionScore;
		
		ShowSuccessLabel(completionScore);

		NotificationCenter.PostNotification(NotificationCircuitBoardSucceeded, this, robotAnimations);

		AchievementsUtil.AwardAchievement("YOUR_CIRCUIT_ACHIEVEMENT_ID");
	}

	public void ShowSuccessLabel(int score)
	{
		// Both the sprite and the score label are created on the NGUI layer and destroyed after
		// one second.
		GameObject hitSprite = new GameObject("Circuitboard Awesome Sprite");
		hitSprite.transform.localPosition = Vector3.zero;
		hitSprite.transform.localScale = Vector3.one;
		hitSprite.layer = LayerMask.NameToLayer("NGUI");
		
		UISprite sprite = hitSprite.AddComponent<UISprite>();
		
		sprite.atlas = danceAtlas;
		sprite.spriteName = "img_text_awesome";
		sprite.MakePixelPerfect();
		sprite.GetAtlasSprite();
		sprite.color = Color.white;

		ScoreLabel scoreLabel = hitSprite.AddComponent<ScoreLabel>();
		
		GameObject.Destroy(hitSprite, 1.0f);

		GameObject hitLabel = new GameObject("Circuitboard Score Label");
		// Places the score 80 units below the sprite.
		hitLabel.transform.localPosition = new Vector3(0.0f, -80f, 0.0f);
		hitLabel.transform.localScale = Vector3.one;
		hitLabel.layer = LayerMask.NameToLayer("NGUI");
		
		UILabel uiLabel = hitLabel.AddComponent<UILabel>();
		uiLabel.text = score.ToString();
		uiLabel.trueTypeFont = Resources.Load<Font>("Fonts/FredokaOne-Regular");
		uiLabel.color = Color.white;
		uiLabel.effectStyle = UILabel.Effect.Outline;
		uiLabel.effectColor = Color.black;
		uiLabel.fontSize = 48;
		uiLabel.width = 300;

		scoreLabel = hitLabel.AddComponent<ScoreLabel>();
		scoreLabel.startPosition = new Vector3(0.0f, -80f, 0.0f);
		scoreLabel.transform.localPosition = new Vector3(0.0f, -80f, 0.0f);
		
		GameObject.Destroy(hitLabel, 1.0f);
	}

	public void ShowFailureLabel()
	{
		// Destroyed after one second, like the success objects.
		GameObject hitSprite = new GameObject("Hit sprite");
		hitSprite.transform.localPosition = Vector3.zero;
		hitSprite.transform.localScale = Vector3.one;
		hitSprite.layer = LayerMask.NameToLayer("NGUI");
		
		UILabel uiLabel = hitSprite.AddComponent<UILabel>();
		uiLabel.text = "FAILED!";
		uiLabel.trueTypeFont = Resources.Load<Font>("Fonts/FredokaOne-Regular");
		uiLabel.color = Color.red;
		uiLabel.effectStyle = UILabel.Effect.Outline;
		uiLabel.effectColor = Color.black;
		uiLabel.fontSize = 48;
		uiLabel.width = 300;

		ScoreLabel scoreLabel = hitSprite.AddComponent<ScoreLabel>();
		
		GameObject.Destroy(hitSprite, 1.0f);
	}

	void EndSpecialPhase(Notification notification)
	{
	}
	
	void OnTraceSuccessfull()
	{
		traceSuccessfull = true;
	}

	bool IsCircuitBoardScene
	{
		get
		{
			// Decided by the loaded scene's name, so renaming the scene changes which mode Start
			// picks.
			return Application.loadedLevelName == "CircuitBoard";
		}
	}

	System.Collections.IEnumerator CuttoffSound(bool fadeIn, float fadeTime)
	{
		if(DanceLowPassFilter == null)
		{
			yield break;
		}

		// With the defaults, 22000 minus 3000 gives a range of 19000 Hz.
		float cuttoffDelta = cuttoffFrequencyMax - cuttoffFrequencyMin;
		float currentTime = 0.0f;

		// Fading in starts fully open at the top frequency, and only then is the filter switched
		// on.
		if(fadeIn)
		{
			DanceLowPassFilter.cutoffFrequency = cuttoffFrequencyMax;
			DanceLowPassFilter.enabled = true;
		}

		// A zero fadeTime skips the loop and jumps straight to the final state.
		while(currentTime < fadeTime)
		{
			currentTime += Time.deltaTime;
			// Clamped so the last step evaluates the curve at exactly 1.
			if(currentTime >= fadeTime)
			{
				currentTime = fadeTime;
			}

			// Set value based on animation curve of the last known target position and time.
			float timeNormal = cuttoffCurve.Evaluate(currentTime / fadeTime);

			if(!fadeIn)
			{
				// Fading out runs from min up toward max as the curve rises.
				DanceLowPassFilter.cutoffFrequency = cuttoffFrequencyMin + (cuttoffDelta * timeNormal);
			}
			else
			{
				// Fading in runs from max toward min; e.g. with a linear curve, halfway gives 3000
				// + 19000 - 9500 = 12500 Hz.
				DanceLowPassFilter.cutoffFrequency = cuttoffFrequencyMin + (cuttoffDelta - (cuttoffDelta * timeNormal));
			}
			
			// Wait until next fram to check untill we need to quit.
			yield return null;
		}

		// Set to last known good position.
		if(fadeIn)
		{
			// After fading in the muffled state is kept; after fading out the filter is switched
			// off instead.
			DanceLowPassFilter.cutoffFrequency = cuttoffFrequencyMin;
		}
		else
		{
			DanceLowPassFilter.enabled = false;
		}
	}

	#endregion
}
