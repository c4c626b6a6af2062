// Stand-in for Unity's Quaternion: rotations (Euler in Unity's Z, X, Y order, AngleAxis, Slerp, products).
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            double h = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }

        // Unity applies z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, new Vector3(0, 0, 1));
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                // Inverse of Euler above (R = Ry * Rx * Rz).
                double sx = 2 * (w * x - y * z);
                sx = Math.Max(-1, Math.Min(1, sx));
                double ex = Math.Asin(sx), ey, ez;
                if (Math.Abs(sx) < 0.9999)
                {
                    ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                    ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                }
                else
                {
                    ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                    ez = 0;
                }
                return new Vector3(Deg(ex), Deg(ey), Deg(ez));
            }
        }

        static float Deg(double r) { double d = r * 180.0 / Math.PI; if (d < 0) d += 360; if (d >= 360) d -= 360; return (float)d; }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0) { dot = -dot; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - t; wb = t; }
            else
            {
                double th = Math.Acos(dot), s = Math.Sin(th);
                wa = Math.Sin((1 - t) * th) / s; wb = Math.Sin(t * th) / s;
            }
            var q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Cross(u, v);
            return v + q.w * t + Cross(u, t);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
}
