/*
 * Runs a dance song: it plays the object's audio, turns playback time into beats and pushes that
 * time to the timeline elements gathered from its child bars. Play, Pause and Stop move a pair of
 * playing/paused flags. Each frame, Update smooths the audio clock, sends the time through SetTime
 * to UpdateSongTime, drops elements whose end beat has passed and posts beat ticks. Outside the
 * editor, Update also notices when the audio has stopped by itself and posts a finished
 * notification. Call Play or ReloadElements before relying on elements, since the battle section
 * queries read that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dance : MonoBehaviour
{
	// Notifications
	public const string NotificationDancePlaybackStarted = "NotificationDancePlaybackStarted";
	public const string NotificationDancePlaybackStopped = "NotificationDancePlaybackStopped";
	public const string NotificationDancePlaybackPaused = "NotificationDancePlaybackPaused";
	public const string NotificationDancePlaybackResumed = "NotificationDancePlaybackResumed";
	public const string NotificationDancePlaybackFinished = "NotificationDancePlaybackFinished";
	public const string NotificationDancePlaybackEnded = "NotificationDancePlaybackEnded";
	public const string NotificationDanceTimeChanged = "NotificationDanceTimeChanged";
	public const string NotificationDanceBeatTicked = "NotificationDanceBeatTicked";

	public enum Difficulty
	{
		Any     = -1,
		Easy 	= 0,
		Medium	= 1,
		Hard	= 2
	}

	public int beatsPerMinute = 120;
	public float beatOffsetInSeconds;

	// Constants
	public const int maxMeasurements = 20;

	// Internal
	private float lastPlayTime = 0.0f;
	/// <summary>
	/// Starts at -1 so that beat 0 posts a tick on the first playing frame.
	/// </summary>
	private int lastBeat = -1;

	private bool isFinished = false;
	
	private bool isPlaybackPlaying = false;
	private bool isPlaybackPaused = false;

	// Audio Stuff
	private float audioTime = 0.0f;
	/// <summary>
	/// Frame clock that grows by Time.deltaTime while playing; it is compared against audio.time to
	/// smooth the jumpy audio clock.
	/// </summary>
	private float estimatedAudioTime = 0.0f;
	
	/// <summary>
	/// Sliding window of estimated-minus-actual audio time, holding at most maxMeasurements
	/// entries.
	/// </summary>
	private List<float> audioTimeDifferences = new List<float>();
	private float audioTimeDifferenceRunningAverage = 0.0f;
	
	// Cache
	public List<TimelineElement> elements = new List<TimelineElement>();
	
	// Properties
	public Difficulty SelectedDifficulty { get; private set; }

	// Tutorrial state/hack
	public bool isTutorial = false;

	// Facebook Stuff
	public DanceInfoDTO danceInfoDTO = null;
	
	// Static Accessors
    static Dance _activeDance = null;
    /// <summary>
    /// Looks up the Dance in the scene lazily and caches it; OnDestroy clears the cache only when
    /// the destroyed instance is the cached one.
    /// </summary>
    public static Dance ActiveDance
    {
		get
		{
			if (_activeDance == null)
			{
				_activeDance = FindObjectOfType(typeof(Dance)) as Dance;
			}

			return _activeDance;
		}
	}

	void OnDestroy()
	{
		if (_activeDance == this)
		{
			_activeDance = null;
		}
	}
	
	// Properties
	public TimeInfo TimeInfo
	{
		get
		{
			// Uses the same smoothed time that Update passes to SetTime, minus driver latency, so
			// it matches what elements last received.
			return new TimeInfo((estimatedAudioTime - audioTimeDifferenceRunningAverage - UserStats.AudioDriverLatency), beatsPerMinute, beatOffsetInSeconds);
		}
	} 


    /// <summary>
    /// While paused, returns the position saved by Pause, because Pause stops the source.
    /// </summary>
    public float AudioTime
    {
        get
        {
            if (this.IsPaused)
            {
                return this.audioTime;
            }
            return this.audio.time;
        }
    }

	public bool ContainsAudio
	{
		get { return (this.audio.clip != null); }
	}

	/// <summary>
	/// True only while a started song is paused; after Stop both flags are false.
	/// </summary>
	public bool IsPaused
	{
		get { return this.isPlaybackPlaying && this.isPlaybackPaused; }
	}

	public bool IsFinished
	{
		get { return this.isFinished; }
	}
	
	/// <summary>
	/// Switches every child Button on, including inactive ones, and reads its input. It then waits
	/// one frame and switches them all off again.
	/// </summary>
	public IEnumerator InitButtons()
	{
		// Make sure we touch all the buttons so that the celan up code hits
		// this just turn it on and off to allow the time for all the buttons to
		// load there button input data.
		Button[] allButtons = this.GetComponentsInChildren<Button>(true);
		foreach (Button button in allButtons)
		{
			button.gameObject.SetActive(true);
			
			// make sure we grab the input texture here, so that we can remove the texture in the cleanup
			button.GetButtonInput();
		}
		
		// delay for one frame so we make sure the clips are loaded on all the buttons
		yield return 0;
		
		// Fetched again after the yield because buttons may have changed during the frame.
		allButtons = this.GetComponentsInChildren<Button>(true);
		foreach (Button button in allButtons)
		{
			button.gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update()
	{		
		// Debug Play/Pause
		if (Utilities.IsDanceEditor)
		{
			// In the editor, Space toggles between Pause and Play with the last difficulty, and no
			// finish detection runs.
			if (Input.GetKeyUp(KeyCode.Space))
			{
				if (this.IsPlaying)
				{
					Pause();
				}
				else
				{
					Play(this.SelectedDifficulty);
				}
			}
		}
		else
		{
			// USE AUDIO PLAYBACK AS AUTHORITY
			if (!this.audio.isPlaying && this.lastPlayTime > 0.0f && !this.IsPaused)
			{
				// Stop playing, this may have been a scrub
				this.audio.Stop();
				// Audio has stopped while not paused after having played (lastPlayTime > 0), which
				// covers the song ending or a scrub. The first time posts Finished; later runs
				// post Ended until Play clears isFinished.
				this.isPlaybackPlaying = false;
				this.isPlaybackPaused = false;
				this.lastPlayTime = 0.0f;
				this.audioTime = 0.0f;

				Debug.Log("Dance::Finished");

				if (this.isFinished == false)
				{
					this.isFinished = true;
					NotificationCenter.PostNotification(NotificationDancePlaybackFinished, this);
				}
				else
				{
					NotificationCenter.PostNotification(NotificationDancePlaybackEnded, this);
				}
			}
			
			// TRACK LAST NATURAL PLAYTIME
			if (this.audio.isPlaying)
			{
				// Records audio.time while audio plays; a nonzero value is what lets the branch
				// above fire.
				this.lastPlayTime = this.audio.time;
			}
		}
		
		// Smoothing
		if (this.isPlaybackPlaying && !this.isPlaybackPaused)
		{
			// Advances the frame clock and stores its gap to the audio clock for averaging.
			this.estimatedAudioTime += Time.deltaTime;
			float difference = this.estimatedAudioTime - this.audio.time;
			
			this.audioTimeDifferences.Add(difference);
			if (this.audioTimeDifferences.Count > Dance.maxMeasurements)
			{
				this.audioTimeDifferences.RemoveAt(0);
			}
			
			float runningAverage = 0.0f;
			foreach (float singleDifference in this.audioTimeDifferences)
			{
				runningAverage += singleDifference;
			}
			// Divides by maxMeasurements, not by the number of samples, so an unfilled window
			// gives a smaller correction. For example, 5 samples of 0.02 give 0.1 / 20 = 0.005.
			this.audioTimeDifferenceRunningAverage = runningAverage / Dance.maxMeasurements;
		}
		
		// Update the time
		SetTime(this.estimatedAudioTime - this.audioTimeDifferenceRunningAverage, false);

		// Beats
		if (this.IsPlaying)
		{
			// Counts whole beats, not the sixteenths that TimeInfo uses. At 120 BPM a beat is 0.5
			// s, so an adjusted time of 1.3 s is beat 2.
			float audioTime = this.audio.time - UserStats.AudioDriverLatency;
			float secondsPerBeat = 60.0f / this.beatsPerMinute;
			int currentBeat = (int) (audioTime / secondsPerBeat);
			if (currentBeat != this.lastBeat)
			{
				this.lastBeat = currentBeat;
				NotificationCenter.PostNotification(NotificationDanceBeatTicked, this);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds elements from active child bars, keeping only the button bar that matches the
	/// difficulty. Any keeps all three, and bars of other types are always kept.
	/// </summary>
	public void ReloadElements(Difficulty difficulty)
	{
		this.elements.Clear();
		
		if (this.elements.Count == 0)
		{
			// Gather the timelines that we care about.
			List<TimelineBar> timelines = this.GetTimelines();
			foreach (TimelineBar bar in timelines)
			{
				// Bars whose own GameObject is inactive add nothing.
				if (!bar.gameObject.activeSelf)
				{
					continue;
				}
				
				switch (bar.timelineBarType)
				{
					case TimelineBarType.ButtonsEasy:
						// We don't care about easy dance elements on non-easy difficulties.
						if (difficulty != Dance.Difficulty.Easy && difficulty != Dance.Difficulty.Any)
							continue;
						break;
						
					case TimelineBarType.ButtonsMedium:
						// We don't care about medium dance elements on non-medium difficulties.
						if (difficulty != Dance.Difficulty.Medium && difficulty != Dance.Difficulty.Any)
							continue;
						break;
						
					case TimelineBarType.ButtonsHard:
						// We don't care about hard dance elements on non-hard difficulties.
						if (difficulty != Dance.Difficulty.Hard && difficulty != Dance.Difficulty.Any)
							continue;
						break;
				}
				
				// Get the elements.
				List<TimelineElement> barElements = bar.GetElements();
				// Elements go in bar by bar, and the sort below puts them in time order.
				foreach (TimelineElement element in barElements)
				{
					this.elements.Add(element);
				}
			}
			
			// Sort the elements by time.
			this.elements.Sort(delegate(TimelineElement x, TimelineElement y)
			{
				// Sorts by start beat; List.Sort is not stable, so elements with the same start
				// may come out in any order.
				return x.GetStartTime().CompareTo(y.GetStartTime());
			});

			// Gives Button elements rising z and sprite depth in time order, so the first button
			// gets 0 and the next 1.
			float zdepth = 0;
			foreach (TimelineElement element in this.elements)
			{
                if (element.elementType == TimelineElementType.Button)
                {
                    var position = element.transform.localPosition;
                    position.z = zdepth;
                    element.transform.localPosition = position;

                    UISprite sprite = element.GetComponent<UISprite>();
                    if (sprite != null)
                    {
						sprite.depth = (int) zdepth;
                    }
                    zdepth++;
                }
			}
		}
	}

    /// <summary>
    /// Always records the difficulty, resets touch input and reloads elements, even when already
    /// playing; in that case nothing else happens and no notification is posted.
    /// </summary>
    public void Play(Difficulty difficulty)
    {
		this.SelectedDifficulty = difficulty;
		
		Singleton<InputTracker>.Instance.ResetTouch();
		ReloadElements(difficulty);
		this.isFinished = false;

		// A fresh start resets the frame clock, moves to beat -1 and then seeks to the saved
		// audioTime before starting the audio.
		if (!this.isPlaybackPlaying)
		{
			this.isPlaybackPlaying = true;
			this.isPlaybackPaused = false;
			
			this.estimatedAudioTime = 0.0f;
			
			// First resets to beat -1, then seeks to the stored audioTime, which is 0 after Stop and
			// after the song's end.
			SetTime(-1.0f, false);
			SetTime(this.audioTime);
			this.audio.Play();

			Debug.Log("Dance::Play");

			Hashtable userInfo = new Hashtable ();
			// Speed relative to 120 BPM; for example, 90 BPM gives 0.75.
			userInfo.Add ("songSpeed", ((float)this.beatsPerMinute / 120f));
			NotificationCenter.PostNotification(NotificationDancePlaybackStarted, this, userInfo);
		}
		else if (this.isPlaybackPaused)
		{
			// Resuming from pause realigns the frame clock to the saved position so that smoothing
			// does not jump.
			this.isPlaybackPlaying = true;
			this.isPlaybackPaused = false;
			
			this.estimatedAudioTime = this.audioTime;
			
			SetTime(this.audioTime);
			this.audio.Play();

			Debug.Log("Dance::Resume");

			NotificationCenter.PostNotification(NotificationDancePlaybackResumed, this);
		}
	}
	
	public void Pause()
	{
		if (!this.isPlaybackPlaying || this.isPlaybackPaused)
		{
			return;
		}
		
		// Saves the position before stopping the source so that Play can resume from it.
		this.audioTime = this.audio.time;
		this.audio.Stop();
		this.isPlaybackPaused = true;

		Debug.Log("Dance::Paused");

		NotificationCenter.PostNotification(NotificationDancePlaybackPaused, this);
	}
	
	public void Stop()
	{
		if (!this.isPlaybackPlaying)
		{
			return;
		}
		
		// Clears the saved position so the next Play starts from the beginning, and posts beat -1
		// to the elements.
		this.audioTime = 0.0f;
		this.audio.Stop();
		SetTime(-1.0f);
		
		this.isPlaybackPlaying = false;
		this.isPlaybackPaused = false;

		Debug.Log("Dance::Stop");

		NotificationCenter.PostNotification(NotificationDancePlaybackStopped, this);
	}
	
	/// <summary>
	/// Seeks audio, saved time and frame clock to 0 through the public SetTime.
	/// </summary>
	public void Rewind()
	{
		SetTime(0.0f);
	}
	
	public bool IsPlaying 
	{
		get { return (this.isPlaybackPlaying && !this.isPlaybackPaused); } 
	}
	
	/// <summary>
	/// Seeks back from the paused position or the live audio position. A result below zero puts the
	/// audio at 0 and the elements at beat -1.
	/// </summary>
	public void SetAmountOfTimeBack(float rewindTime)
	{
		if (this.isPlaybackPlaying && this.isPlaybackPaused)
		{
			SetTime(this.AudioTime - rewindTime);
		}
		else
		{
			SetTime(this.audio.time - rewindTime);
		}
	}
	
	public void SetTime(float time)
	{
		SetTime(time, true);
	}

	/// <summary>
	/// A negative time always sets audio.time to 0 and sends beat -1, even when updateAudio is
	/// false. Otherwise, updateAudio also moves the audio, the saved time and the frame clock to
	/// the new time.
	/// </summary>
	private void SetTime(float time, bool updateAudio)
	{
		TimeInfo ti = null;

		if (time < 0.0f)
		{
			// Setting the time to 0 doesn't set the beat to 0.
			this.audio.time = 0.0f;
			ti = new TimeInfo(-1, beatsPerMinute, beatOffsetInSeconds);
			
			// Update Song Time
			UpdateSongTime(ti);
			
			NotificationCenter.PostNotification(NotificationDanceTimeChanged, this);
			return;
		}
		
		if (updateAudio)
		{
			this.audio.time = time;
			this.audioTime = time;
			this.estimatedAudioTime = time;
		}
		
		// Latency is subtracted only from the time sent to elements, never from the audio
		// position.
		ti = new TimeInfo((time - UserStats.AudioDriverLatency), beatsPerMinute, beatOffsetInSeconds);
		
		// Update Song Time
		UpdateSongTime(ti);

		NotificationCenter.PostNotification(NotificationDanceTimeChanged, this);
	}

	private void UpdateSongTime(TimeInfo timeInfo)
	{
		// Read once, so every element in this pass is checked against the same beat.
		int beat = timeInfo.CurrentBeat;

		// Iterate our copy so we can remove from the main list.
		List<TimelineElement> elementsCopy = new List<TimelineElement>(this.elements);
        foreach (TimelineElement element in elementsCopy)
        {
			element.UpdateSongTime(timeInfo);
			// Elements are removed only outside the editor, once their end beat has passed;
			// interludes stay, as the battle sections count them. The loop runs over a copy
			// because the list shrinks during the walk.
			CheckRemoveElement(element, beat);
        }
	}

	private void CheckRemoveElement(TimelineElement element, int beat)
	{
		if (!Utilities.IsDanceEditor)
		{
			// Start and duration are compared with CurrentBeat, so they are in TimeInfo's
			// sixteenth-beat units.
			int elementStart = element.GetStartTime();
			int elementEnd = elementStart + element.GetDuration();

			// Strictly past the end: with start 32 and duration 16 (end 48), the element is
			// removed once the beat reaches 49.
			if (elementEnd < beat && element.elementType != TimelineElementType.PhaseInterlude)
			{
				this.elements.Remove(element);
			}
		}
	}
	
	// These allow you to configure the timelines in engine, as child objects.
	public List<TimelineBar> GetTimelines()
	{
		// Only direct children with a TimelineBar are returned; deeper descendants are not
		// searched.
		List<TimelineBar> bars = new List<TimelineBar>();
		foreach (Transform transform in this.transform)
		{
			TimelineBar bar = transform.GetComponent<TimelineBar>();
			if (bar == null)
				continue;
			
			bars.Add(bar);
		}
		return bars;
	}

	public List<TimelineBar> GetTimelinesOfType(TimelineBarType barType)
	{
		// Filters direct children by bar type and may return several bars of that type.
		List<TimelineBar> bars = new List<TimelineBar>();
		foreach (Transform transform in this.transform)
		{
			TimelineBar bar = transform.GetComponent<TimelineBar>();
			if (bar == null)
				continue;

			if (bar.timelineBarType != barType)
				continue;
			
			bars.Add(bar);
		}
		return bars;
	}	

	public bool IsBarActive(TimelineBarType barType)
	{
		// Reports the first bar of that type; with no such bar it returns false.
		foreach (Transform transform in this.transform)
		{
			TimelineBar bar = transform.GetComponent<TimelineBar>();
			if (bar == null)
				continue;
			
			if (bar.timelineBarType == barType)
				return bar.gameObject.activeSelf;
		}
		return false;
	}
	
	public void SetBarActive(TimelineBarType barType, bool active)
	{
		// Applies to every bar of that type, not just the first.
		foreach (Transform transform in this.transform)
		{
			TimelineBar bar = transform.GetComponent<TimelineBar>();
			if (bar == null)
				continue;
			
			if (bar.timelineBarType == barType)
				bar.gameObject.SetActive(active);
		}
	}	

	public void DeleteBar(TimelineBarType barType)
	{		
		// Unity's Destroy takes effect at the end of the frame, so these bars still show up as
		// children until then.
		foreach (Transform transform in this.transform)
		{
			TimelineBar bar = transform.GetComponent<TimelineBar>();
			if (bar == null)
				continue;
			
			if (bar.timelineBarType == barType)
				GameObject.Destroy(bar.gameObject);
		}
	}
	
	// Battle section counts, start and end
	public int GetBattleSectionCount()
	{
		// Interludes split the song into sections: two interludes give three sections.
		List<TimelineElement> interludes = this.elements.FindAll(delegate(TimelineElement te) {
			return te.elementType == TimelineElementType.PhaseInterlude;
		});

		return interludes.Count + 1;
	}

	/// <summary>
	/// Returns the interlude's own start beat for sections 1 and up. Section 0 gives 0, and a
	/// number at or past the section count gives -1.
	/// </summary>
	public int GetBattleSectionStartWithInterlude(int sectionNumber)
	{
		// sectionNumber is zero indexed
		if (sectionNumber == 0)
		{
			return 0;
		}

		int battleSectionCount = this.GetBattleSectionCount();

		if (sectionNumber >= battleSectionCount)
		{
			return -1;
		}

		List<TimelineElement> interludes = this.elements.FindAll(delegate(TimelineElement te) {
			return te.elementType == TimelineElementType.PhaseInterlude;
		});
		
		// Section k starts at interlude k-1. This relies on ReloadElements having sorted the
		// elements; interludes stay in the list after playback has passed them.
		TimelineElement interlude = interludes[sectionNumber - 1];
		return interlude.GetStartTime();
	}
	
	public int GetBattleSectionStart(int sectionNumber)
	{
		// sectionNumber is zero indexed
		if (sectionNumber == 0)
		{
			return 0;
		}
		
		int battleSectionCount = this.GetBattleSectionCount();
		
		if (sectionNumber >= battleSectionCount)
		{
			return -1;
		}
		
		List<TimelineElement> interludes = this.elements.FindAll(delegate(TimelineElement te) {
			return te.elementType == TimelineElementType.PhaseInterlude;
		});
		
		TimelineElement interlude = interludes[sectionNumber - 1];
		// Sections after the first begin when their interlude ends; for example, an interlude at
		// 64 with duration 16 gives 80.
		return interlude.GetStartTime() + interlude.duration;
	}
	
	/// <summary>
	/// Keeps the chosen button bar and destroys the other two, then starts InitButtons.
	/// </summary>
	public void SetDanceDifficulty(Difficulty difficulty)
	{
		switch (difficulty)
		{
			// Any and any unlisted value fall through to Easy.
			default:
			case Difficulty.Easy:
				this.SetBarActive(TimelineBarType.ButtonsEasy, true);
				this.DeleteBar(TimelineBarType.ButtonsMedium);
				this.DeleteBar(TimelineBarType.ButtonsHard);
				break;
				
			case Difficulty.Medium:
				this.DeleteBar(TimelineBarType.ButtonsEasy);
				this.SetBarActive(TimelineBarType.ButtonsMedium, true);
				this.DeleteBar(TimelineBarType.ButtonsHard);
				break;
				
			case Difficulty.Hard:
				this.DeleteBar(TimelineBarType.ButtonsEasy);
				this.DeleteBar(TimelineBarType.ButtonsMedium);
				this.SetBarActive(TimelineBarType.ButtonsHard, true);
				break;
		}

		// start the coroutine to init the buttons
		this.StartCoroutine(InitButtons());
	}
	
	public TimelineBar CreateNewTimeline(TimelineBarType barType)
	{
		// The new index equals the current child bar count; with three bars it becomes "Bar 3"
		// with index 3.
		int nextID = GetTimelines().Count;
		
		// Create the gameobj
		GameObject timelineObject = new GameObject("Bar " + nextID);
		timelineObject.transform.parent = this.transform;
		timelineObject.transform.localPosition = Vector3.zero;
		timelineObject.transform.localScale = Vector3.one;
		timelineObject.layer = LayerMask.NameToLayer("NGUI");
		
		// Create the timelin4e
		TimelineBar bar = timelineObject.AddComponent<TimelineBar>();
		bar.timelineBarIndex = nextID;
		bar.timelineBarType = barType;
		bar.UpdateName();
		
		return bar;
	}
	
	public static Difficulty StringToDifficulty(string difficultyString)
	{
		switch(difficultyString)
		{
		case "Easy":
		default:
			return Difficulty.Easy;
		// The match is case-sensitive: "Normal" maps to Medium, and any unknown string, null
		// included, gives Easy.
		case "Normal":
			return Difficulty.Medium;						
		case "Hard":
			return Difficulty.Hard;
		}
	}

	public AudioClip GetAudioClip()
	{
		return this.audio.clip;
	}
	
	/// <summary>
	/// Zeroing lastPlayTime makes the next Update skip the finished branch while audio is silent,
	/// for instance after Stop, which leaves lastPlayTime as it was.
	/// </summary>
	public void IngnoreDancePlaybackFinished()
	{
		this.lastPlayTime = 0.0f;
	}
}

/// <summary>
/// Snapshot of a song position, with its beat counted in sixteenths of a beat.
/// </summary>
[Serializable]
public class TimeInfo
{
	public TimeInfo(float time, int beatsPerMinute, float offset)
	{
		this.BeatsPerMinute = beatsPerMinute;
		this.BeatOffset = offset;
		// A negative time is stored as time 0 and beat -1, the value that elements receive before
		// playback.
		if (time < 0.0f)
		{
			this.CurrentTime = 0.0f;
			this.CurrentBeat = -1;
		}
		else
		{
			this.CurrentTime = time;
			this.CurrentBeat = TimeToBeat(time);
		}
	}
	
	// Properties
	public float CurrentTime { get; private set; }
	public int CurrentBeat { get; private set; }
	public float BeatOffset { get; private set; }
	public int BeatsPerMinute { get; private set; }
		
	// Conversions
	public float BeatToTime(int beat)
	{
		float beatsPerSecond = this.BeatsPerMinute / 60.0f;
		// Inverse of TimeToBeat: at 120 BPM and offset 0.5, beat 48 gives 0.5 + 3 / 2 = 2.0 s.
		return this.BeatOffset + (beat / 16.0f) / beatsPerSecond;
	}
	
	public int TimeToBeat(float time)
	{
		float beatsPerSecond = this.BeatsPerMinute / 60.0f;
		// Time before the offset counts as 0. At 120 BPM and offset 0.5, 2.0 s gives 16 × 1.5 × 2
		// = 48.
		return (int) ((16.0f) * Mathf.Max(time - BeatOffset, 0.0f) * beatsPerSecond);
	}
}
