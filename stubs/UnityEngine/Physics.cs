// Stand-in for Unity's physics queries and bodies: colliders as axis-aligned boxes and spheres in world space,
// Raycast/RaycastAll along a ray; Rigidbody only keeps its settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // Distance along the ray to the first point inside the collider, or null when the ray misses it.
        internal virtual float? Hit(Ray ray) => null;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override float? Hit(Ray ray)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 e = transform.TransformPoint(center + size / 2f) - c;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { c.x - Math.Abs(e.x), c.y - Math.Abs(e.y), c.z - Math.Abs(e.z) }, hi = { c.x + Math.Abs(e.x), c.y + Math.Abs(e.y), c.z + Math.Abs(e.z) };
            // Because near starts at 0, a ray whose origin lies inside the box hits it at distance
            // 0, while Unity's raycasts do not detect a collider the ray starts inside.
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return null;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return null;
            }
            return near;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override float? Hit(Ray ray)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = (transform.TransformPoint(center + new Vector3(radius, 0, 0)) - c).magnitude;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (disc < 0f) return null;
            float t = -b - (float)Math.Sqrt(disc);
            // A ray starting inside the sphere (q at most 0) gets a hit at distance 0 here, unlike
            // Unity, which skips colliders that contain the ray's origin.
            if (t < 0f) t = q <= 0f ? 0f : -b + (float)Math.Sqrt(disc);
            return t < 0f ? (float?)null : t;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            var hits = RaycastAll(ray);
            hitInfo = hits.Length > 0 ? hits.OrderBy(h => h.distance).First() : default;
            return hits.Length > 0;
        }

        // Enabled colliders on active objects that the ray passes through.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (var col in Object.FindObjectsOfType<Collider>())
            {
                if (!col.enabled || !col.gameObject.activeInHierarchy) continue;
                float? t = col.Hit(ray);
                if (t.HasValue) hits.Add(new RaycastHit { collider = col, distance = t.Value, point = ray.GetPoint(t.Value) });
            }
            return hits.ToArray();
        }
    }
}
