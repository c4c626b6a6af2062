// Stand-in for NGUI's NGUITools: finds the camera that draws a layer.
using UnityEngine;

public static class NGUITools
{
    // The stand-in's cameras have no culling mask, so a camera draws the layer its own object is on.
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.gameObject.layer == layer)
            {
                return cam;
            }
        }
        return null;
    }
}
