// Stand-in for Vectrosity's VectorLine (and EndCap, Joins, LineType): keeps the line's points and computes points
// along it (MakeSpline, GetPoint3D01); nothing is drawn, the settings are only kept.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }

    public enum Joins { Fill, Weld, None }

    public enum EndCap { Front, Back, Both, Mirror, None }

    public class VectorLine
    {
        private static readonly Dictionary<string, EndCap> endCaps = new Dictionary<string, EndCap>();
        private static Camera camera3D;
        private static Color defaultColor = Color.white;
        private static Material defaultMaterial;
        private static float defaultLineWidth = 1f;
        private static LineType defaultLineType = LineType.Discrete;
        private static Joins defaultJoins = Joins.None;

        public static int vectorLayer3D;

        public GameObject vectorObject;
        public Vector3[] points3;
        private Color color;
        private Material material;
        public float lineWidth;
        private LineType lineType;
        private Joins joins;
        public string endCap;

        public VectorLine(string name, Vector3[] points, Material material, float width)
            : this(name, points, defaultColor, material, width, LineType.Discrete, Joins.None)
        {
        }

        public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType, Joins joins)
        {
            vectorObject = new GameObject(name);
            vectorObject.layer = vectorLayer3D;
            points3 = points;
            this.color = color;
            this.material = material;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
        }

        /// <summary>
        /// Keeps only the cap type by name. The material and textures, which Vectrosity uses to
        /// draw the caps, are ignored.
        /// </summary>
        public static void SetEndCap(string name, EndCap capType, Material material, params Texture2D[] textures)
        {
            endCaps[name] = capType;
        }

        public static Camera SetCamera(Camera camera)
        {
            camera3D = camera;
            return camera;
        }

        public static void SetCamera3D(Camera camera)
        {
            camera3D = camera;
        }

        /// <summary>
        /// capLength and depth are dropped here; Vectrosity applies them to the lines it draws.
        /// </summary>
        public static void SetLineParameters(Color color, Material material, float width, float capLength, int depth, LineType lineType, Joins joins)
        {
            defaultColor = color;
            defaultMaterial = material;
            defaultLineWidth = width;
            defaultLineType = lineType;
            defaultJoins = joins;
        }

        // A line with the parameters SetLineParameters set.
        public static VectorLine MakeLine(string name, Vector3[] points, Color color)
        {
            return new VectorLine(name, points, color, defaultMaterial, defaultLineWidth, defaultLineType, defaultJoins);
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            Object.Destroy(line.vectorObject);
            line = null;
        }

        public void Resize(int newCount)
        {
            System.Array.Resize(ref points3, newCount);
        }

        /// <summary>
        /// Draws nothing here, whereas Vectrosity builds and renders the line's mesh from its
        /// points.
        /// </summary>
        public void Draw3D()
        {
        }

        // Fills the line's first segments+1 points with a Catmull-Rom spline through the given points (ends repeated).
        public void MakeSpline(Vector3[] splinePoints, int segments)
        {
            int sections = splinePoints.Length - 1;
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments * sections;
                int s = Mathf.Min((int)t, sections - 1);
                float u = t - s;
                Vector3 p0 = splinePoints[Mathf.Max(s - 1, 0)];
                Vector3 p1 = splinePoints[s];
                Vector3 p2 = splinePoints[s + 1];
                Vector3 p3 = splinePoints[Mathf.Min(s + 2, sections)];
                float u2 = u * u;
                float u3 = u2 * u;
                points3[i] = 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
            }
        }

        // The point at the given fraction (0..1) of the line's length, measured along its points.
        public Vector3 GetPoint3D01(float distance)
        {
            float total = 0f;
            for (int i = 1; i < points3.Length; i++)
            {
                total += Vector3.Distance(points3[i - 1], points3[i]);
            }
            float target = Mathf.Clamp01(distance) * total;
            for (int i = 1; i < points3.Length; i++)
            {
                float length = Vector3.Distance(points3[i - 1], points3[i]);
                if (target <= length && length > 0f)
                {
                    return Vector3.Lerp(points3[i - 1], points3[i], target / length);
                }
                target -= length;
            }
            return points3[points3.Length - 1];
        }
    }
}
