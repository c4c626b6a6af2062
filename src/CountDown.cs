/*
 * A timeline element that, once its time span is entered, posts countdown notifications 3, 2, 1
 * and then Go, about one per quarter of its duration in beats. On exit it posts Go if Go has not
 * been sent, so listeners get a Go even when the span ends early.
 */
using UnityEngine;

public class CountDown : TimelineElement 
{
	public const string NotificationPhaseCountdown3 = "NotificationPhaseCountdown3";
	public const string NotificationPhaseCountdown2 = "NotificationPhaseCountdown2";
	public const string NotificationPhaseCountdown1 = "NotificationPhaseCountdown1";

	public const string NotificationPhaseCountdownGo = "NotificationPhaseCountdownGo";	
	
	private int lastTime;
	
	private int counter;
	private bool goSent;

	public int displayDelay = 10;

	void Awake()
	{
		this.elementType = TimelineElementType.PhaseCountdown;
	}
	
	protected override void OnElementTimeEntered(TimeInfo timeInfo)
	{
		lastTime = timeInfo.CurrentBeat;
		counter = 3;
	}

	protected override void OnElementTimeInside(TimeInfo timeInfo)
	{
		// gap uses integer division; with a duration of 16, gap is 4, so a notice fires once the
		// beat reaches lastTime + 3, and lastTime then moves to that beat. After counter drops
		// below 0, no branch matches and nothing more is posted.
		int gap = duration / 4;
		if(lastTime + gap - 1 <= timeInfo.CurrentBeat)
		{
			if(counter == 3)
				NotificationCenter.PostNotification(NotificationPhaseCountdown3, this);
			else if(counter == 2)
				NotificationCenter.PostNotification(NotificationPhaseCountdown2, this);
			else if(counter == 1)
				NotificationCenter.PostNotification(NotificationPhaseCountdown1, this);
			else if(counter == 0)
			{
				NotificationCenter.PostNotification(NotificationPhaseCountdownGo, this);
				goSent = true;
			}

			lastTime = timeInfo.CurrentBeat;
			counter--;
		}
	}

	protected override void OnElementTimeExited(TimeInfo timeInfo)
	{
		if(!goSent)
			NotificationCenter.PostNotification(NotificationPhaseCountdownGo, this);
	}
}
