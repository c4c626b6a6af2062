/*
 * Judges a swipe button during its beat window. A touch-down on the button's collider inside the
 * tap window starts a drag: it hides the button sprite and hit line and moves a draggable sprite
 * with the pointer. When the pointer is released, the drag vector decides hit or miss by its
 * length and direction. Two fields carry state across frames: touchInformation holds the active
 * drag and isSwiped records a completed correct swipe. OnButtonEntered resets both, and
 * OnButtonExited reports a miss when no correct swipe happened and destroys the drag sprite.
 */
using UnityEngine;
using Vectrosity;

public class SwipeButtonInput : ButtonInput
{
    private TouchInformation touchInformation;
    private Transform draggableSprite;

    public bool isSwiped;

    /// <summary>
    /// Start replaces this default with the button's SwipeDirection applied to Vector3.right. When
    /// it is unit length, the dot product in HandleFinish is the cosine of the angle between the
    /// drag and this direction.
    /// </summary>
    private Vector3 swipeDirection = Vector3.right;

    public override void Start()
    {
        base.Start();

        SwipeButton swipeButton = GetComponent<SwipeButton>();
        swipeDirection = swipeButton.SwipeDirection * Vector3.right; 
        boxCollider = GetComponent<BoxCollider>();
    }

    public override void OnButtonUpdate(TimeInfo timeInfo)
    {
        if (Dance.ActiveDance.IsPaused)
            return;

        int startTime = Button.GetStartTime();
        int duration = Button.GetDuration();

        // Both ends of the window count. With a start of 8 and a duration of 2, beats 8 through 10
        // are processed.
        if (timeInfo.CurrentBeat < startTime || timeInfo.CurrentBeat > startTime + duration)
            return;

        // Once a correct swipe is scored, nothing more happens until OnButtonEntered clears the
        // flag.
        if (isSwiped)
        {
            return;
        }

        if (touchInformation == null)
        {
            TouchInformation touchDownInformation = InputTracker.Instance.GetTouchDownForCollider(
                boxCollider
                );

            // Lateness is checked on every frame in which no drag is active, before any new
            // touch-down is considered.
            if (IsLate(timeInfo))
            {
                HandleButtonMiss(timeInfo);
            }

          
            if (touchDownInformation != null)
            {
                if(IsInsideTapWindow(timeInfo))
                {

                    StoreScoreTime(timeInfo);
                    SendTouchNotification(NotificationButtonTouched, timeInfo, Button.HitState.Progress);

                    // Storing the touch sends every later frame down the tracking branch instead
                    // of this one.
                    touchInformation = touchDownInformation;

                    this.Button.Sprite.enabled = false;
                    this.Button.HitIndicatorLine.vectorObject.gameObject.SetActive(false);
                      

                    // The sprite is created once and reused until OnButtonExited destroys it.
                    if (draggableSprite == null)
                    {
                        draggableSprite = Button.CreateDraggableSprite();
                    }
                    draggableSprite.localPosition = TransformScreenPosition(touchDownInformation.downPosition);

                    ParticleSystem particleSystem = ButtonParticles.Instance.GetParticleSystemForButton(Button.ButtonType.Swipe, isMagnatized, 1);
                    SpawnEmitter(particleSystem, draggableSprite.transform);
                } else
                {
                    HandleButtonMiss(timeInfo);
                }
            }
        }
        else
        {
            // A mouse drag ends when the left button is no longer held, and a finger drag ends
            // when its phase is Ended or Canceled.
            if (touchInformation.isMouse)
            {
                if (!Input.GetMouseButton(0))
                {
                    HandleFinish(timeInfo);
                    return;
                }
            }
            else
            {
                if (touchInformation.Touch.phase == TouchPhase.Ended ||
                    touchInformation.Touch.phase == TouchPhase.Canceled)
                {
                    HandleFinish(timeInfo);
                    return;
                }
            }

            // Between press and release, the sprite follows the pointer on each frame.
            draggableSprite.localPosition = TransformScreenPosition(
                touchInformation.GetTrackedPosition()
                );
        }
    }

    private void HandleFinish(TimeInfo timeInfo)
    {
        // The drag is measured in screen pixels from the press position to the current position. A
        // touch position is a Vector2, and the cast gives it a z of 0.
        Vector3 drag = Vector3.zero;
        if (touchInformation.isMouse)
        {
            drag = Input.mousePosition - touchInformation.downPosition;
        }
        else
        {
            drag = (Vector3)touchInformation.Touch.position - touchInformation.downPosition;
        }

        // The sprite gets a SwipedButton whatever the outcome, so it moves along the drag on both
        // a hit and a miss.
        SwipedButton swipedButton = draggableSprite.gameObject.AddComponent<SwipedButton>();
        swipedButton.StartMoving(drag);

        // A drag of (100, 0) with a direction of (1, 0) gives a dot of 1, and a drag of (0, 100)
        // gives 0. A hit needs the dot to be at least the direction threshold and the length to be
        // strictly greater than the distance threshold.
        float dot = Vector3.Dot(drag.normalized, swipeDirection);
        bool swipedCorrectDirection = dot >= GameConstants.ButtonSwipeDirectionThreshold;

        if (drag.magnitude > GameConstants.ButtonSwipeDistanceThreshold && swipedCorrectDirection)
        {
            isSwiped = true;
            HandleButtonHit(timeInfo);
        }
        else
        {
            HandleButtonMiss(timeInfo);
        }

        // The touch is finished with, so later frames neither finish it again (a released mouse
        // button stays released) nor drag the swiped sprite.
        touchInformation = null;
    }

    public override void OnButtonEntered(TimeInfo timeInfo)
    {
        base.OnButtonEntered(timeInfo);

        // This shows the sprite again after a previous drag hid it.
        this.Button.Sprite.enabled = true;
        touchInformation = null;
        isSwiped = false;
    }

    public override void OnButtonExited(TimeInfo timeInfo)
    {
        base.OnButtonExited(timeInfo);

        if (!isSwiped)
        {
            HandleButtonMiss(timeInfo);

        }

        if (draggableSprite != null)
        {
            // Nulling the field after destroying the sprite makes the next drag build a fresh one
            // through CreateDraggableSprite.
            GameObject.DestroyImmediate(draggableSprite.gameObject);
            draggableSprite = null;
        }
    }
}
