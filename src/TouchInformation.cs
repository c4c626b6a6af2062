/*
 * Records one press, from either the mouse or a finger, with its screen position at press time.
 * Its live state is read from Unity's Input on every query.
 */
using UnityEngine;

public class TouchInformation
{
    public bool isMouse;
    /// <summary>
    /// A value of -1 marks the mouse, and both constructors set it explicitly.
    /// </summary>
    public int fingerId = -1;

    public Collider hitCollider;

    public Vector3 downPosition = Vector3.zero;

    public bool isDown;

    public TouchInformation(Vector3 downPosition)
    {
        this.fingerId = -1;
        this.isMouse = true;
        this.downPosition = downPosition;
    }

    public TouchInformation(int fingerId, Vector3 downPosition)
    {
        this.fingerId = fingerId;
        this.isMouse = false;
        this.downPosition = downPosition;
    }

    /// <summary>
    /// This returns a default Touch with zeroed fields for the mouse, or when no current touch in
    /// Input.touches has this fingerId.
    /// </summary>
    public Touch Touch
    {
        get
        {
            if (isMouse)
                return new Touch();

            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == fingerId)
                {
                    return touch;
                }
            }
            return new Touch();
        }
    }

    /// <summary>
    /// This gives the current pointer position, while downPosition keeps where the press began.
    /// </summary>
    public Vector3 GetTrackedPosition()
    {
        if (isMouse)
        {
            return Input.mousePosition;
        }
        else
        {
            return Touch.position;
        }
    }
}
