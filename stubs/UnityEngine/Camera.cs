// Stand-in for Unity's Camera: a plain orthographic projection from the camera transform (orthographicSize 1 maps
// NGUI's 720-high UI root, 2 world units, onto the 1280x720 screen), so screen, viewport and world points convert both ways.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? fixedAspect;

        public float orthographicSize { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; }
        public float aspect { get => fixedAspect ?? (float)pixelWidth / pixelHeight; set => fixedAspect = value; }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // The first enabled camera on an active object named like "Main Camera", else the first enabled one.
        public static Camera main
        {
            get
            {
                var all = allCameras;
                return all.FirstOrDefault(c => c.name.ToLowerInvariant().Contains("main")) ?? all.FirstOrDefault();
            }
        }

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();

        public void Render() { }

        // Camera space: x right, y up, z along the view, relative to the camera's position and rotation.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float unit = pixelHeight / (2f * orthographicSize);
            return new Vector3(pixelWidth / 2f + local.x * unit, pixelHeight / 2f + local.y * unit, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = pixelHeight / (2f * orthographicSize);
            var local = new Vector3((position.x - pixelWidth / 2f) / unit, (position.y - pixelHeight / 2f) / unit, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * new Vector3(0, 0, 1));

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        public Vector3 WorldToViewportPoint(Vector3 position) => ScreenToViewportPoint(WorldToScreenPoint(position));
        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(ViewportToScreenPoint(position));
    }
}
