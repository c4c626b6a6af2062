/*
 * Sets up a slide-point child of a Button: Awake reads the parent's Button and its sprite, then
 * adds or reuses a BoxCollider, UISprite, UILabel and DraggableButton on the same object. Which
 * parts are enabled depends on two switches: whether the object is named SlidePointEnd, and
 * whether Utilities.IsDanceEditor is set. The collider and dragging are enabled only when
 * IsDanceEditor is set. Drag and right-click events from the DraggableButton are passed to the
 * parent Button, which redraws its spline line or adds a new slider point.
 */
using UnityEngine;

public class ButtonSlidePoint : MonoBehaviour
{
	private Button button;
	
	private DraggableButton draggableButton;

	private int betweenWidth = 50;
	private int betweenHeight = 50;

	void Awake()
	{
		// Awake needs a Button on the direct parent, because every later setup step reads
		// button.Sprite; without one, the first such access throws.
		button = transform.parent.GetComponent<Button>();
		
		transform.localScale = Vector3.one;
		gameObject.layer = LayerMask.NameToLayer("NGUI");
		
		// The end point gets the Button's full sprite size and a label. Other points get a 50 by
		// 50 sprite that is shown only in the editor mode, while their collider still uses the
		// full sprite size.
		if(name == "SlidePointEnd")
		{
			if(Utilities.IsDanceEditor)
			{
				SetupBoxCollider(true, button.Sprite.width, button.Sprite.height);
				SetupUISprite(true, button.Sprite.spriteName, button.Sprite.width, button.Sprite.height);
				SetupUILabel(true);
				SetupDraggableButton(true);
			}
			else
			{
				SetupBoxCollider(false, button.Sprite.width, button.Sprite.height);
				SetupUISprite(true, button.Sprite.spriteName, button.Sprite.width, button.Sprite.height);
				SetupUILabel(true);
				SetupDraggableButton(false);
			}
		}
		else
		{
			if(Utilities.IsDanceEditor)
			{
				SetupBoxCollider(true, button.Sprite.width, button.Sprite.height);
				SetupUISprite(true, button.Sprite.spriteName, betweenWidth, betweenHeight);
				SetupDraggableButton(true);
			}
			else
			{
				SetupBoxCollider(false, button.Sprite.width, button.Sprite.height);
				SetupUISprite(false, button.Sprite.spriteName, betweenWidth, betweenHeight);
				SetupDraggableButton(false);
			}
		}
	}
	
	void OnDestroy()
	{
		if(draggableButton != null)
		{
			draggableButton.OnButtonDragged -= OnButtonDragged;
		}
	}
	
	private void SetupBoxCollider(bool enabled, int width, int height)
	{
		BoxCollider collider = GetComponent<BoxCollider>();
		
		if(collider == null)
		{
			collider = gameObject.AddComponent<BoxCollider>();
		}
		
		// The collider is sized in local units from the given width and height, with a depth of 1.
		collider.size = new Vector3(width, height, 1f);

		collider.enabled = enabled;
	}
	
	private void SetupUISprite(bool enabled, string spriteName, int width, int height)
	{
		UISprite sprite = GetComponent<UISprite>();
		
		if(sprite == null)
		{
			sprite = gameObject.AddComponent<UISprite>();
		}
		
		// The atlas is taken from the parent Button's sprite, so the point draws from the same
		// texture set.
		sprite.atlas = button.Sprite.atlas;
		sprite.spriteName = "slide_one_direction";
		sprite.width = width;
		sprite.height = height;
		
		sprite.enabled = enabled;
	}
	
	private void SetupUILabel(bool enabled)
	{
		UILabel label = GetComponent<UILabel>();
		
		if(label == null)
		{
			label = gameObject.AddComponent<UILabel>();
		}
	}
	
	private void SetupDraggableButton(bool enabled)
	{
		draggableButton = GetComponent<DraggableButton>();

		if(draggableButton == null)
		{
			draggableButton = gameObject.AddComponent<DraggableButton>();
		}

		draggableButton.enabled = enabled;

		// Handlers are added each time this runs, so it is meant to be called once per object, as
		// Awake does.
		draggableButton.OnButtonDragged += OnButtonDragged;
		draggableButton.OnButtonNewPoint += OnButtonNewPoint;		
	}
	
	public void OnButtonDragged()
	{
		button.UpdateSplineLine();
	}
	
	public void OnButtonNewPoint(string selectPointName, Vector3 mouseDelta)
	{
		// The new point lies at this point's local position plus the right-drag delta in screen
		// pixels; for example, a point at (100, 0, 0) with a delta of (10, -5, 0) asks for (110,
		// -5, 0).
		button.AddSliderPoint(selectPointName, transform.localPosition + mouseDelta);
	}
}
