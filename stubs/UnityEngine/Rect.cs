// Stand-in for Unity's Rect: a screen rectangle (x, y, width, height) with Contains.
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector3 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
    }
}
