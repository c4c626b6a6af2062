// Stand-in for NGUI's UIPanel: alpha and depth are kept.
public class UIPanel : UIRect
{
    public float alpha = 1f;
    public int depth;
}
