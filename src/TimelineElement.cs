/*
 * Places a dance phase on a beat timeline and turns song progress into phase notifications. The
 * dance calls UpdateSongTime with the current TimeInfo. The element tests the beat against its
 * half-open range from start beat over its duration. On crossing into or out of that range, it
 * posts a type-specific started or finished notification through NotificationCenter and fades an
 * optional tutorial image. lastBeat and wasInside make each entry and exit fire once per crossing,
 * while editor-only hooks reload the active dance's elements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimelineElement : MonoBehaviour
{	
	// Notifications
	public const string NotificationTimelineElementDestroyed 			= "NotificationTimelineElementDestroyed";
	public const string NotificationTimelineElementCreated 				= "NotificationTimelinElementCreated";
	public const string NotificationPhaseStartedRhythm 					= "NotificationPhaseStartedRhythm";
	public const string NotificationPhaseFinishedRhythm 				= "NotificationPhaseFinishedRhythm";
	public const string NotificationPhaseStartedInterlude 				= "NotificationPhaseStartedInterlude";
	public const string NotificationPhaseFinishedInterlude 				= "NotificationPhaseFinishedInterlude";
	public const string NotificationPhaseStartedCircuit 				= "NotificationPhaseStartedCircuit";
	public const string NotificationPhaseFinishedCircuit 				= "NotificationPhaseFinishedCircuit";
	public const string NotificationPhaseStartedSpecial 				= "NotificationPhaseStartedSpecial";
	public const string NotificationPhaseFinishedSpecial 				= "NotificationPhaseFinishedSpecial";
	public const string NotificationPhaseStartedFreestyle 				= "NotificationPhaseStartedFreestyle";
	public const string NotificationPhaseFinishedFreestyle 				= "NotificationPhaseFinishedFreestyle";
	public const string NotificationPhaseStartedFinalPose 				= "NotificationPhaseStartedFinalPose";
	public const string NotificationPhaseFinishedFinalPose 				= "NotificationPhaseFinishedFinalPose";
	public const string NotificationPhaseStartedTutorialSkipButton 		= "NotificationPhaseStartedHideSkipButton";
	public const string NotificationPhaseFinishedTutorialSkipButton		= "NotificationPhaseFinishedHideSkipButton";
		
	/// <summary>
	/// Start and length in beats; both are compared with TimeInfo.CurrentBeat, not with seconds.
	/// </summary>
	public int time;
	public int duration = 16;
	
	// tutorial image
	public bool showsTutorialImage;
	public UITexture tutorialImage;

	/// <summary>
	/// Saves the scores when leaving a rhythm phase.
	/// </summary>
	public bool rhythmStoresScore;

	/// <summary>
	///	Whether this element has reset the time when entering/leaving.
	/// </summary>
	public bool interludeResetsTime;
	
	/// <summary>
	/// If interlude has reset the time - the time it should be reset to.
	/// </summary>
	public float interludeResetTime;

	public TimelineElementType elementType;

	#region Update Fields
	/// <summary>
	/// -1 makes the first update count as a beat change, so an element whose range holds the first
	/// beat seen gets its enter call at once.
	/// </summary>
	private int lastBeat = -1;
	/// <summary>
	/// Whether the previous beat change landed inside the range; it separates an entry from a stay
	/// and decides whether leaving needs an exit call.
	/// </summary>
	private bool wasInside;

	// these can be updated by the system
	public bool IsInitialTimeSet { get; protected set; }
	#endregion
	
	#region Inherited and Overrides
	/// <summary>
	/// CreateElement calls this before assigning the element type.
	/// </summary>
	public virtual void SetInitialTiming(int time, int duration)
	{
		this.time = time;
		this.duration = duration;
		
		IsInitialTimeSet = true;
	}
	
	/// <summary>
	/// IsBeatInsideElement and the exit check read start and length through these virtual getters,
	/// so an override moves the range everywhere at once.
	/// </summary>
	public virtual int GetStartTime()
	{
		return this.time;
	}

	public virtual int GetDuration()
	{
		return this.duration;
	}

	// called by dance
	public virtual void UpdateSongTime(TimeInfo timeInfo)
	{
		int currentBeat = timeInfo.CurrentBeat;

		// Circuit board elements take their length from GameConstants on every update, replacing
		// any duration set earlier, before the range test below.
		if (this.elementType == TimelineElementType.PhaseCircuitBoard) {
			this.duration = GameConstants.CircuitBoardDuration;
		}

		bool isBeatInside = IsBeatInsideElement(currentBeat);

		// Entry, stay and exit are decided only when the beat changes. With time 8 and duration
		// 16, beat 8 enters, beats 9 to 23 are inside, and beat 24 exits with isTimePastEnd true.
		// A jump back to beat 5 exits with it false. Repeated calls on the same inside beat call
		// OnElementTimeInside again.
		if (currentBeat != lastBeat)
		{
			if (isBeatInside)
			{
				if (!wasInside)
				{
					OnElementTimeEntered(timeInfo);
				}
				else
				{
					OnElementTimeInside(timeInfo);
				}
			}
			else if (wasInside)
			{
				OnElementTimeExited(timeInfo);
			}

			// Stored only on a beat change, after the callbacks have run.
			wasInside = isBeatInside;
			lastBeat = currentBeat;
		}
		else if (isBeatInside)
		{
			OnElementTimeInside(timeInfo);
		}
	}
	#endregion
	
	protected virtual void OnEnable()
	{
		UpdateName();
	}
	
	/// <summary>
	/// Half-open range: the beat start plus duration is already outside, and a zero or negative
	/// duration leaves no beat inside.
	/// </summary>
	public bool IsBeatInsideElement(int beat)
	{
		var startTime = GetStartTime();
		var endTime = startTime + GetDuration();
		
		return (beat >= startTime && beat < endTime);
	}
	
	/// <summary>
	/// Called when the song time enters this element.
	/// </summary>
	/// <param name='timeInfo'>Current time info.</param>
	protected virtual void OnElementTimeEntered(TimeInfo timeInfo)
	{
		// Started notifications carry the time info and the length in beats. Types without a case,
		// such as PhaseCountdown, post nothing but still show the tutorial image.
		Hashtable notificationData = new Hashtable();
		notificationData["timeInfo"] 	= timeInfo;
		notificationData["duration"] = this.duration;
		
		switch (this.elementType) 
		{
		case TimelineElementType.PhaseRhythm:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedRhythm, this, notificationData);
			break;
		case TimelineElementType.PhaseInterlude:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedInterlude, this, notificationData);
			break;
		case TimelineElementType.PhaseCircuitBoard:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedCircuit, this, notificationData);
			break;
		case TimelineElementType.PhaseSpecialDance:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedSpecial, this, notificationData);
			break;
		case TimelineElementType.PhaseFreestyle:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedFreestyle, this, notificationData);
			break;
		case TimelineElementType.PhaseFinalPose:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedFinalPose, this, notificationData);
			break;
		case TimelineElementType.TutorialSkipButton:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseStartedTutorialSkipButton, this, notificationData);
			break;	
		default:
			break;
		}

		if (this.showsTutorialImage)
		{
			StartCoroutine(ShowTutorialImage());
		}
	}
	
	/// <summary>
	/// Runs on every in-range update after entry and re-activates the tutorial image, so it is
	/// active again even if something turned it off meanwhile.
	/// </summary>
	protected virtual void OnElementTimeInside(TimeInfo timeInfo)
	{
		if (this.showsTutorialImage && this.tutorialImage != null)
		{
			tutorialImage.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Called when the song time leaves this element.
	/// </summary>
	/// <param name='timeInfo'>Current time info.</param>
	protected virtual void OnElementTimeExited(TimeInfo timeInfo)
	{
		// Finished notifications carry the element itself and whether the beat passed the end, but
		// no duration.
		Hashtable notificationData = new Hashtable();
		notificationData.Add("timeInfo", timeInfo);
		notificationData.Add("element", this);
		
		// False when the beat left by moving before the start, as when the song time goes back.
		bool isTimePastEnd = timeInfo.CurrentBeat >= this.GetStartTime() + this.GetDuration();
		notificationData.Add("isTimePastEnd", isTimePastEnd);
		
		switch (this.elementType) 
		{
		case TimelineElementType.PhaseRhythm:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseFinishedRhythm, this, notificationData);
			break;
		case TimelineElementType.PhaseInterlude:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseFinishedInterlude, this, notificationData);
			break;
		case TimelineElementType.PhaseCircuitBoard:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseFinishedCircuit, this, notificationData);
			break;
		case TimelineElementType.PhaseSpecialDance:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseFinishedSpecial, this, notificationData);
			break;
		case TimelineElementType.PhaseFreestyle:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseFinishedFreestyle, this, notificationData);
			break;
		case TimelineElementType.PhaseFinalPose:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseFinishedFinalPose, this, notificationData);
			break;
		case TimelineElementType.TutorialSkipButton:
			NotificationCenter.PostNotification(TimelineElement.NotificationPhaseFinishedTutorialSkipButton, this, notificationData);
			break;		
		default:
			break;
		}
		
		if (this.showsTutorialImage)
		{
			StartCoroutine(HideTutorialImage());
		}
	}
	
	#region Mono Events
	protected virtual void Start()
	{		
		// Runs only in the dance editor, for elements whose parent lacks a Cycle component. Root
		// objects and elements nested under a Cycle neither reload nor announce themselves.
		if (Utilities.IsDanceEditor && transform.parent != null && transform.parent.GetComponent<Cycle>() == null)
		{
			Dance.ActiveDance.ReloadElements(Dance.Difficulty.Any);
			NotificationCenter.PostNotification(TimelineElement.NotificationTimelineElementCreated, this);
		}
	}
	
	protected void OnDestroy()
	{
	}

	/// <summary>
	/// Editor counterpart of the creation hook in Start. It destroys nothing itself and has no
	/// parent check.
	/// </summary>
	public void SendRemoveNotification()
	{
		if (Utilities.IsDanceEditor)
		{
			Dance.ActiveDance.ReloadElements(Dance.Difficulty.Any);
			NotificationCenter.PostNotification(TimelineElement.NotificationTimelineElementDestroyed, this);
		}
	}
	#endregion
	
	#region Helpers
	public List<TimelineElement> GetSubElements()
	{
		return GetSubElements<TimelineElement>();
	}
	
	/// <summary>
	/// Collects only direct children holding a T, in child order; grandchildren are not searched.
	/// </summary>
	public List<T> GetSubElements<T>() where T : TimelineElement {
		var result = new List<T>();
		foreach (Transform child in transform)
		{
			var element = child.GetComponent<T>();
			if (element != null)
			{
				result.Add(element);
			}
		}
		
		return result;
	}
	
	public static TimelineElement CreateElement(TimelineBar timelineBar, int time, int duration, TimelineElementType elementType)
	{
		var elementObject = new GameObject("Element");
		elementObject.transform.parent = timelineBar.transform;
		elementObject.transform.localPosition = Vector3.zero;

		TimelineElement newElement = null;
		
		// Countdown elements get the CountDown subclass; every other type uses the base class.
		if (elementType == TimelineElementType.PhaseCountdown) {
			newElement = elementObject.AddComponent<CountDown>();
		}
		else {
			newElement = elementObject.AddComponent<TimelineElement>();
		}
		newElement.SetInitialTiming(time, duration);
		newElement.elementType = elementType;
		// AddComponent already ran OnEnable, which named the object before timing and type were
		// set, so the name is refreshed here.
		newElement.UpdateName();
		
		return newElement;
	}
	
	public virtual void UpdateName()
	{
		// Zero-pads the start beat to five digits so names sort by time: start 42 of type
		// PhaseRhythm gives "00042 - PhaseRhythm".
		this.gameObject.name = string.Format("{0:00000} - {1}", this.time, this.elementType);
	}
	
	/// <summary>
	/// If we need time info relative to the cycle instead of the dance. This is needed by TimeFreeze
	/// </summary>
	public TimeInfo GetLocalTimeInfo()
	{
		// Requires a parent; whether that parent is a Cycle decides if times are shifted.
		var cycle = transform.parent.gameObject.GetComponent<Cycle>();
		var timeInfo = Dance.ActiveDance.TimeInfo;
		if (cycle == null)
		{
			return timeInfo;
		}
		else
		{
			// Moves the current time back by the cycle's start beat converted to time, keeping
			// tempo and offset, so times count from the cycle's start.
			return new TimeInfo(timeInfo.CurrentTime - timeInfo.BeatToTime(cycle.time), timeInfo.BeatsPerMinute,timeInfo.BeatOffset);
		}
		
	}
	
	#endregion

	IEnumerator ShowTutorialImage()
	{
		if (this.tutorialImage == null)
		{
			yield break;	
		}

		this.tutorialImage.gameObject.SetActive(true);

		this.tutorialImage.alpha = 0;
		float fadeInTime = 0f;
		float fadeInDuration = 0.3f;
		while (fadeInTime < fadeInDuration)
		{
			fadeInTime += Time.deltaTime;
			float progress = fadeInTime / fadeInDuration;
			// Quadratic ease-in over 0.3 seconds: at 0.15 s progress is 0.5 and alpha 0.25.
			this.tutorialImage.alpha = progress * progress;
			yield return 0;
		}
		// The last frame can push progress past 1, so alpha is pinned to exactly 1.
		this.tutorialImage.alpha = 1;
	}

	IEnumerator HideTutorialImage()
	{
		if (this.tutorialImage == null)
		{
			yield break;	
		}
		
		// Activated first so the fade is visible even if the image was inactive.
		this.tutorialImage.gameObject.SetActive(true);

		this.tutorialImage.alpha = 1;
		float fadeOutTime = 0f;
		float fadeOutDuration = 0.3f;
		while (fadeOutTime < fadeOutDuration)
		{
			fadeOutTime += Time.deltaTime;
			float progress = fadeOutTime / fadeOutDuration;
			// Mirror of the fade-in: at 0.15 s alpha is 0.75.
			this.tutorialImage.alpha = 1 - progress * progress;
			yield return 0;
		}
		this.tutorialImage.alpha = 0;
		// Deactivated only after the fade has finished.
		this.tutorialImage.gameObject.SetActive(false);
	}
}
