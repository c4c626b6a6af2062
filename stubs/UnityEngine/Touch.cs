// Stand-in for Unity's Touch: one finger on the screen (settable so the device stand-in can make them).
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
}
