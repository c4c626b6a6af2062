// Stand-in for Unity's immediate-mode GUI: nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static int depth { get; set; }
        public static Color color { get; set; } = Color.white;
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
    }
}
