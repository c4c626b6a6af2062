/*
 * A container for TimelineElement children that passes song time to each of them. In the editor it
 * posts created and destroyed notifications, and it puts itself on the NGUI layer. DelayedDisable
 * deactivates the object after 0.1 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimelineBar : MonoBehaviour
{
	public const string NotificationTimelineBarDestroyed = "NotificationTimelineBarDestroyed";
	public const string NotificationTimelineBarCreated = "NotificationTimelineBarCreated";
	
	public int timelineBarIndex = 0;
	public TimelineBarType timelineBarType;
	
	public bool isElementDraggingLocked = false;

	void Awake()
	{
		if(Application.isEditor)
		{
			NotificationCenter.PostNotification(NotificationTimelineBarCreated, this); 
		}
		
		gameObject.layer = LayerMask.NameToLayer("NGUI");
	}

	public void UpdateSongTime(TimeInfo timeInfo)
	{
		// Elements are collected again from the direct children on each call, so added or removed
		// children take effect on the next update.
		List<TimelineElement> elements = GetElements();
		
		elements.ForEach( x => 
		                 {
			x.UpdateSongTime(timeInfo);
		});
	}
	
	void OnDestroy()
	{
		if(Application.isEditor)
		{
			NotificationCenter.PostNotification(NotificationTimelineBarDestroyed, this); 
		}
	}
	
	public List<TimelineElement> GetElements()
	{
		return GetElements<TimelineElement>();
	}
	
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
	
	public void UpdateName()
	{
		gameObject.name = string.Format ("TimelineBar {0} - {1}", timelineBarIndex, timelineBarType);
	}

	public void DelayedDisable()
	{
		// Stopping by name first means repeated calls restart the 0.1-second wait instead of
		// running several waits at once.
		StopCoroutine("DelayedDisableRoutine");
		StartCoroutine("DelayedDisableRoutine");
	}

	private IEnumerator DelayedDisableRoutine()
	{
		yield return new WaitForSeconds(0.1f);
		
		gameObject.SetActive(false);
	}
}
