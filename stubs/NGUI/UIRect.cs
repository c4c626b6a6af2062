// Stand-in for NGUI's UIRect: the four anchors (kept, not applied; there is no layout here) and the camera that draws the rect.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    private Camera anchorCameraCache;

    // NGUI takes the camera that draws this object's layer.
    public Camera anchorCamera
    {
        get
        {
            if (anchorCameraCache == null)
            {
                anchorCameraCache = NGUITools.FindCameraForLayer(gameObject.layer);
            }
            return anchorCameraCache;
        }
    }

    // NGUI re-reads the anchor targets here; the stand-in only forgets the cached camera.
    public void ResetAnchors()
    {
        anchorCameraCache = null;
    }
}
