/*
 * Handles slide buttons. A touch down inside the tap window grabs a draggable sprite, which then
 * follows the finger while snapped to the nearest of 101 precomputed points along the slide path.
 * Releasing, cancelling, or drifting more than 200 units from the slide ghost counts as a miss.
 * Exiting with the sprite still within 200 units counts as a hit. Update builds the sample points
 * once the path line exists, and OnButtonUpdate runs its checks only inside the button's beat
 * range.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlideButtonInput : ButtonInput {
	
	private Transform slideTransform;
	private Transform draggableSprite;
	/// <summary>
	/// Once set, OnButtonUpdate does nothing more until the next OnButtonEntered clears it.
	/// </summary>
	public bool buttonHandled;
	/// <summary>
	/// The touch that grabbed the slide; it is followed for the rest of the drag.
	/// </summary>
	private TouchInformation touchInformation;
	public List<Vector3> interpolatedPoints = new List<Vector3>();
	
	public void Update() {
		if(Button.SlideVectorLine == null) {
			return;
		}
		

		if(interpolatedPoints == null || interpolatedPoints.Count == 0) {
			interpolatedPoints =  new List<Vector3>();
			
			// Samples i = 0..100 at steps of 0.01, giving 101 points from start to end. Each point
			// is converted to local space so it can be compared with local touch positions.
			for(int i=0; i<= 100; i++) {
				float n = i * .01f;
				n = Mathf.Clamp01 (n);
				
				var point = Button.SlideVectorLine.GetPoint3D01(n);
				point = transform.InverseTransformPoint(point);
				interpolatedPoints.Add(point);
			}
		}
	}
	
	public override void OnButtonUpdate(TimeInfo timeInfo)
	{

		if(Dance.ActiveDance.IsPaused) {
			return;
		}

		int start = Button.GetStartTime();
		int duration = Button.GetDuration();
		// The beat range is inclusive at both ends: from start through start + duration.
		if((timeInfo.CurrentBeat < start) || (timeInfo.CurrentBeat > start + duration)) {
			return;
		}

		
		if (buttonHandled)
		{
			return;
		}
		
		// A null draggable sprite means the slide has not been grabbed yet.
		if (draggableSprite == null)
		{
			// A late slide is reported as a miss, but execution continues; the base class flag
			// blocks any second response.
			if (IsLate(timeInfo))
			{
				HandleButtonMiss(timeInfo);
				buttonHandled = true;
			}
			
			TouchInformation touchDownInformation = Singleton<InputTracker>.Instance.GetTouchDownForCollider(boxCollider);
			
			if (touchDownInformation != null)
			{
				if (IsInsideTapWindow(timeInfo))
				{
					StoreScoreTime(timeInfo);

					// The Progress state marks a grab, not a final result; ButtonFeedback plays a
					// press sound for it.
					SendTouchNotification(NotificationButtonTouched, timeInfo, global::Button.HitState.Progress);
					
					touchInformation = touchDownInformation;
					// The static sprite and indicator line are hidden while the draggable sprite
					// stands in for them.
					Button.Sprite.enabled = false;
					
					Button.HitIndicatorLine.vectorObject.gameObject.SetActive(false);
					if (draggableSprite == null)
					{
						draggableSprite = Button.CreateDraggableSprite();
					}
					draggableSprite.localPosition = TranslateDraggableSpritePosition(touchDownInformation.downPosition);
					
					//particle
					Button button = GetComponent<Button>();
					ParticleSystem particleSystem = ButtonParticles.Instance.GetParticleSystemForButton(global::Button.ButtonType.Slide, isMagnatized, button.slideCylesAmount);

					ParticleSystem slideEmitterFX = Instantiate(particleSystem) as ParticleSystem;
					slideEmitterFX.transform.parent = draggableSprite.transform;
					slideEmitterFX.transform.localPosition = Vector3.zero;
					Destroy(slideEmitterFX.gameObject, slideEmitterFX.duration + 0.5f);
				}
				else
				{
					// A touch outside the window is a miss, but buttonHandled stays false, so
					// updates keep running while the base flag blocks repeat responses.
					HandleButtonMiss(timeInfo);
					buttonHandled = false;
				}
			}
		}
		else
		{
			// With a mouse, releasing the left button ends the drag as a miss.
			if (touchInformation.isMouse && !Input.GetMouseButton(0))
			{
				HandleButtonMiss(timeInfo);
				buttonHandled = true;
				return;
			}
			else if ((!touchInformation.isMouse && touchInformation.Touch.phase == TouchPhase.Ended) || touchInformation.Touch.phase == TouchPhase.Canceled)
			{
				HandleButtonMiss(timeInfo);
				buttonHandled = true;
				return;
			}
			// The sprite follows the tracked touch, snapped onto the path.
			draggableSprite.localPosition = TranslateDraggableSpritePosition(touchInformation.GetTrackedPosition());
			
			Vector3 deltaPosition = draggableSprite.localPosition - slideTransform.localPosition;
			// Drifting more than 200 local units from the slide ghost counts as losing the slide.
			if (deltaPosition.magnitude > 200)
			{
				HandleButtonMiss(timeInfo);
				buttonHandled = true;
				return;
			}
		}

	}
	private Vector3 TranslateDraggableSpritePosition(Vector3 sourcePosition)
	{
		Vector3 transformPosition = TransformScreenPosition(sourcePosition);
		// A linear nearest-point scan; it needs interpolatedPoints to be non-empty, which Update
		// ensures once the path line exists.
		Vector3 currentClosestPoint = interpolatedPoints[0];
		for (int i = 1; i < interpolatedPoints.Count; i++)
		{
			Vector3 point = interpolatedPoints[i];
			float sqrDist = (transformPosition - currentClosestPoint).sqrMagnitude;
			float newSqrDist = (transformPosition - point).sqrMagnitude;
			if (newSqrDist < sqrDist)
			{
				currentClosestPoint = point;
			}
		}
		// Depth is flattened so the sprite stays in the button's plane.
		currentClosestPoint.z = 0;
		return currentClosestPoint;
	}
	
	public override void OnButtonEntered(TimeInfo timeInfo)
	{
		base.OnButtonEntered(timeInfo);
		
		Button.Sprite.enabled = true;
		
		// The slide ghost is the moving target that the drag distance is measured against.
		slideTransform = Button.slideGhost.transform;
		
		buttonHandled = false;
	}
	
	public override void OnButtonExited(TimeInfo timeInfo)
	{
		base.OnButtonExited(timeInfo);
		if (draggableSprite != null)
		{
			// The hit is decided only on exit, using the same 200-unit limit as the per-frame
			// check.
			if ((draggableSprite.localPosition - slideTransform.localPosition).magnitude <= 200)
			{
				HandleButtonHit(timeInfo);
				buttonHandled = true;
			}
			
			// Destroyed immediately and cleared so the next entry starts ungrabbed.
			DestroyImmediate(draggableSprite.gameObject);
			draggableSprite = null;
		}
		
		Button.Sprite.enabled = true;
	}
}
