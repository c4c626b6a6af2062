// Stand-in for NGUI's UILabel: setting the text shows it on the screen stand-in (Engine.Show).
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    private string mText = "";

    public int fontSize = 16;
    public Font trueTypeFont;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value;
            Engine.Show("label " + gameObject.name + ": " + value);
        }
    }
}
