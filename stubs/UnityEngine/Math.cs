// Stand-in for the Unity engine: the vector, rotation and rectangle types that the scripts use.
using System;

namespace UnityEngine {
    public struct Vector3 {
        public float x, y, z;

        public Vector3 (float x, float y, float z) {
            this.x = x; this.y = y; this.z = z;
        }

        public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
        public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
        public static Vector3 down { get { return new Vector3 (0, -1, 0); } }
        public float magnitude { get { return (float) Math.Sqrt (x * x + y * y + z * z); } }
        public Vector3 normalized { get { return magnitude > 1e-5f ? this * (1 / magnitude) : zero; } }

        public float this[int axis] {
            get { return axis == 0 ? x : axis == 1 ? y : z; }
            set { if (axis == 0) x = value; else if (axis == 1) y = value; else z = value; }
        }

        public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
            return a + (b - a) * Math.Clamp (t, 0, 1);
        }

        public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator * (float d, Vector3 a) { return a * d; }
    }

    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion (float x, float y, float z, float w) {
            this.x = x; this.y = y; this.z = z; this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

        // Turns about z, then x, then y, as the engine does.
        public static Quaternion Euler (float x, float y, float z) {
            return Turn (new Vector3 (0, 1, 0), y) * Turn (new Vector3 (1, 0, 0), x) * Turn (new Vector3 (0, 0, 1), z);
        }

        public static Quaternion Euler (Vector3 euler) { return Euler (euler.x, euler.y, euler.z); }

        // Degrees from 0 to 360 about x, y and z, undoing Euler.
        public Vector3 eulerAngles {
            get {
                return new Vector3 (Degrees (Math.Asin (Math.Clamp (2 * (w * x - y * z), -1f, 1f))),
                    Degrees (Math.Atan2 (2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                    Degrees (Math.Atan2 (2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
            }
        }

        static float Degrees (double radians) { return (float) ((radians * 180 / Math.PI + 360) % 360); }

        public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

        static Quaternion Turn (Vector3 axis, float degrees) {
            double half = degrees * Math.PI / 360;
            Vector3 v = axis * (float) Math.Sin (half);
            return new Quaternion (v.x, v.y, v.z, (float) Math.Cos (half));
        }

        public static Quaternion operator * (Quaternion a, Quaternion b) {
            return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator * (Quaternion q, Vector3 v) {
            Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0) * Inverse (q);
            return new Vector3 (r.x, r.y, r.z);
        }
    }

    public static class Mathf {
        public static float Abs (float f) { return Math.Abs (f); }
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect (float x, float y, float width, float height) {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public struct Bounds {
        public Vector3 center, size;

        public Bounds (Vector3 center, Vector3 size) {
            this.center = center; this.size = size;
        }

        public Vector3 extents { get { return size * 0.5f; } }
    }
}
