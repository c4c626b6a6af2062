using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks the presses on the screen (fingers on a phone, the mouse elsewhere) and the GUI collider
/// each one went down on. A press counts as down only in the frame it began.
/// </summary>
public class InputTracker : Singleton<InputTracker>
{
	private List<TouchInformation> touches = new List<TouchInformation>();

	public Camera GUICamera { get; private set; }

	public List<TouchInformation> Touches
	{
		get { return touches; }
	}

	public void FindCamera()
	{
		GUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
	}

	/// <summary>
	/// The press that went down on the collider this frame, or null.
	/// </summary>
	public TouchInformation GetTouchDownForCollider(Collider collider)
	{
		foreach (TouchInformation touch in touches)
		{
			if (touch.isDown && touch.hitCollider != null && touch.hitCollider == collider)
			{
				return touch;
			}
		}
		return null;
	}

	public void ResetTouch()
	{
		touches.Clear();
	}

	void Update()
	{
		foreach (TouchInformation touch in touches)
		{
			touch.isDown = false;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.Android)
		{
			UpdateTouches();
		}
		else
		{
			UpdateMouse();
		}
	}

	private void UpdateTouches()
	{
		// Fingers that are lifted or gone are dropped; new ones are added.
		touches.RemoveAll(delegate(TouchInformation info)
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.fingerId == info.fingerId)
				{
					return touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				}
			}
			return true;
		});

		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				AddTouch(new TouchInformation(touch.fingerId, touch.position));
			}
		}
	}

	private void UpdateMouse()
	{
		if (!Input.GetMouseButton(0))
		{
			touches.Clear();
		}

		if (Input.GetMouseButtonDown(0))
		{
			AddTouch(new TouchInformation(Input.mousePosition));
		}
	}

	private void AddTouch(TouchInformation touch)
	{
		touch.isDown = true;

		// Back in the menus the last scene's camera is gone until FindCamera is called again.
		RaycastHit hit;
		if (GUICamera != null && Physics.Raycast(GUICamera.ScreenPointToRay(touch.downPosition), out hit))
		{
			touch.hitCollider = hit.collider;
		}

		touches.Add(touch);
	}
}
