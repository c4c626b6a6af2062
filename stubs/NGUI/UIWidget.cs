// Stand-in for NGUI's UIWidget and UIBasicSprite: colour, alpha, size, depth and pivot are kept; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;
    public Pivot pivot = Pivot.Center;
    public bool autoResizeBoxCollider;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    // NGUI snaps the widget to whole pixels.
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3((float)System.Math.Round(pos.x), (float)System.Math.Round(pos.y), pos.z);
    }
}

public abstract class UIBasicSprite : UIWidget
{
    public float fillAmount = 1f;
}
