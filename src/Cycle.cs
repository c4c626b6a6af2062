/*
 * A timeline element that holds a list of child elements and drives them on a time base that
 * starts at the cycle's own start.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cycle : TimelineElement 
{
	public List<TimelineElement> elements = new List<TimelineElement>();
	
	protected override void Start()
	{
		this.elementType = TimelineElementType.Cycle;
		base.Start();
	}
	
	public override void UpdateSongTime (TimeInfo timeInfo)
	{
		base.UpdateSongTime (timeInfo);

		// The cycle's start beat is converted to seconds and subtracted, so children see time 0 at
		// the cycle's start; for example, at 12 s with a start at 10 s, they receive 2 s.
		float startTime = timeInfo.BeatToTime(time);
		
		TimeInfo newTimeInfo = new TimeInfo(timeInfo.CurrentTime - startTime, timeInfo.BeatsPerMinute, timeInfo.BeatOffset);
		
		foreach(var element in elements)
		{
			element.UpdateSongTime(newTimeInfo);
		}
	}

	public List<TimelineElement> GetElements()
	{
		return GetElements<TimelineElement>();
	}

	/// <summary>
	/// Collects elements from the direct child transforms, not from the elements list.
	/// </summary>
	public List<T> GetElements<T>() where T : TimelineElement
	{
		List<T> result = new List<T>();

		foreach(Transform child in transform)
		{
			T element = child.GetComponent<T>();

			if(element != null)
			{
				result.Add(element);
			}
		}

		return result;
	}
}
