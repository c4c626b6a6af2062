/*
 * Lets a UI object with a collider be dragged with the left mouse button, and reports right-click
 * gestures. Update raycasts from the NGUI camera to find presses on this object's collider, moves
 * the object while the left button is held, and raises OnButtonDragged on each frame of the drag.
 * A right press and release that starts on the object raises OnButtonNewPoint with the object's
 * name and the mouse movement in between. Dragging and right clicks are ignored when no
 * TimelineBar is found on the parent or grandparent, or when that bar has isElementDraggingLocked
 * set.
 */
using UnityEngine;

public class DraggableButton : MonoBehaviour 
{
	public Camera guiCamera;

	public Vector3 mouseDownPosition = Vector3.zero;
	public Vector3 buttonDownPosition = Vector3.zero;

	public bool mouseDownInsideLeft;
	public bool mouseDownInsideRight;

	/// <summary>
	/// Shared by all instances: the first instance hit by a left press in a frame sets it, so
	/// instances checked later in that frame skip their raycast. LateUpdate clears it.
	/// </summary>
	private static bool framePressed;

	public event System.Action OnButtonDragged;
	public event System.Action<string, Vector3 > OnButtonNewPoint;	//MouseDown setting(two kinds mouseDown - mouseUp opreation)

	void Start() 
	{
		guiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
    }

	TimelineBar ParentBar
	{
		get
		{
			if(transform.parent == null)
				return null;

			TimelineBar bar = transform.parent.GetComponent<TimelineBar>();
			if(bar != null)
				return bar;

			if(transform.parent.parent == null)
				return null;
			
			bar = transform.parent.parent.GetComponent<TimelineBar>();
			return bar;

		}
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0) && !framePressed) 
		{
			Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(ray);

			foreach(RaycastHit hit in hits) 
			{
				if(hit.collider == collider) 
				{
					framePressed = true;
					mouseDownInsideLeft = true;
					mouseDownPosition = Input.mousePosition;				
					// The button position is stored in camera-local space so the scaled mouse
					// offset can be added to it and converted back in SetButtonPosition.
					buttonDownPosition = guiCamera.transform.InverseTransformPoint(transform.position);
				}
			}
		}
		
		if(Input.GetMouseButtonUp(0)) 
		{
			mouseDownInsideLeft = false;
		}

		if(ParentBar != null && !ParentBar.isElementDraggingLocked)
		{
			
			if(Input.GetMouseButton(0) && mouseDownInsideLeft) 
			{
				Vector3 mouseDelta = Input.mousePosition - mouseDownPosition;
				// Pixel movement is scaled to a 720-pixel-high reference; on a 1440-pixel screen,
				// a 100-pixel move becomes 50 units.
				float ratio = 720f / Screen.height;
				SetButtonPosition(buttonDownPosition + mouseDelta * ratio);
				if( OnButtonDragged != null ) 
				{
					OnButtonDragged();
				}
			}
			
			if(Input.GetMouseButtonDown(1)) 
			{
				Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray);
				
				foreach(RaycastHit hit in hits) 
				{
					if(hit.collider == collider) 
					{
						mouseDownPosition = Input.mousePosition;
						mouseDownInsideRight = true;
					}
				}
			}
			
			if(Input.GetMouseButtonUp(1) && mouseDownInsideRight) 
			{
				mouseDownInsideRight = false;
				
				if(OnButtonNewPoint != null) 
				{
					Vector3 mouseDelta = Input.mousePosition - mouseDownPosition;
					OnButtonNewPoint(name, mouseDelta);
				}
			}
		}
	}
	
	private void SetButtonPosition(Vector3 position)
	{
		HexagonGrid grid = FindObjectOfType(typeof(HexagonGrid)) as HexagonGrid;
		
		if(grid != null)
		{
			// Y is negated before the grid lookup and again afterwards. The object snaps to the
			// nearest grid point only when it is within 20 units, so a point 15 units away snaps
			// and one 25 units away does not.
			Vector3 newPosition = new Vector3(position.x, -position.y, 0f);
			Vector3 nearestPosition = grid.GetNearestPoint(newPosition);
			
			Vector3 gap = nearestPosition - newPosition;
			
			if(gap.magnitude < 20f)
			{
				position = new Vector3(nearestPosition.x, -nearestPosition.y, 0f);
			}
		}

		Vector3 targetPosition = guiCamera.transform.TransformPoint(position);
		// Z is forced to 0 in world space, so the object stays on the z = 0 plane.
		targetPosition.z = 0f;

		transform.position = targetPosition;
	}
	
	private void LateUpdate()
	{
		framePressed = false;
	}
}
