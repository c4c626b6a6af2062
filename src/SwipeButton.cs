/*
 * Keeps a child FlickArrows component rotated to the swipeDirection angle in degrees. On enable it
 * destroys any SwipeSprite child and applies the last stored direction. Update reapplies the
 * rotation whenever the public angle differs from the stored one.
 */
using UnityEngine;

public class SwipeButton : MonoBehaviour 
{
	private const float spriteRotationDistance = -5f;

	[Range(0f, 360f)]
	public float swipeDirection = 0f;

	/// <summary>
	/// Gets the swipe direction.
	/// </summary>
	/// <value>The swipe direction.</value>
	public Quaternion SwipeDirection
	{
		get
		{
			return Quaternion.Euler(0f, 0f, swipeDirection);
		}
	}

	private float currentSwipeDirection;

	void OnEnable()
	{
		Transform swipeSpriteTransform = transform.FindChild("SwipeSprite");

		if(swipeSpriteTransform != null)
		{
			Destroy (swipeSpriteTransform.gameObject);
		}

		RotateSprite(currentSwipeDirection);
	}

	void Update()
	{
		if(swipeDirection != currentSwipeDirection)
		{
			RotateSprite(swipeDirection);
		}
	}

	private void RotateSprite(float direction)
	{
		Transform swipeArrowTransform = transform.FindChild("FlickArrows");

		if(swipeArrowTransform == null)
		{
			return;
		}

		// The stored angle changes only when FlickArrows exists; without it, Update keeps retrying
		// every frame.
		currentSwipeDirection = direction;
		FlickArrows arrow = swipeArrowTransform.GetComponent<FlickArrows>();
		arrow.Rotation = currentSwipeDirection;
	}

	/// <summary>
	/// Destroys the FlickArrows child; once it is gone, RotateSprite returns early.
	/// </summary>
	public void RemoveAssets()
	{
		Transform swipeArrowTransform = transform.FindChild("FlickArrows");

		if(swipeArrowTransform == null)
		{
			return;
		}

		Destroy(swipeArrowTransform.gameObject);
	}
}
