// A plain stand-in for the Unity engine: vectors, rotations and random numbers, only what the game's scripts and its host call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector2 left = target - current;
            float distance = left.magnitude;
            return distance <= maxDistanceDelta ? target : current + left * (maxDistanceDelta / distance);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// A zero vector gives NaN here, whereas Unity's normalized returns zero for it.
        /// </summary>
        internal Vector3 normalized => this * (1f / magnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    // Held as the three axes it turns x, y and z into (Unity's left-handed axes).
    public struct Quaternion
    {
        Vector3 right, up, forward;

        public static Quaternion identity => new Quaternion { right = new Vector3(1f, 0f, 0f), up = Vector3.up, forward = Vector3.forward };

        public static Vector3 operator *(Quaternion q, Vector3 v) => q.right * v.x + q.up * v.y + q.forward * v.z;

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward gives NaN axes here, whereas Unity logs a message and returns the
            // identity.
            Vector3 f = forward.normalized;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.magnitude < 1e-5f) r = Vector3.Cross(Math.Abs(f.z) < 0.9f ? Vector3.forward : Vector3.up, f);
            r = r.normalized;
            return new Quaternion { right = r, up = Vector3.Cross(f, r), forward = f };
        }

        // Unity's order: Z first, then X, then Y.
        public static Quaternion Euler(Vector3 euler)
        {
            float d = (float)(Math.PI / 180.0);
            float sx = (float)Math.Sin(euler.x * d), cx = (float)Math.Cos(euler.x * d);
            float sy = (float)Math.Sin(euler.y * d), cy = (float)Math.Cos(euler.y * d);
            float sz = (float)Math.Sin(euler.z * d), cz = (float)Math.Cos(euler.z * d);
            return new Quaternion
            {
                right = new Vector3(cy * cz + sy * sx * sz, cx * sz, -sy * cz + cy * sx * sz),
                up = new Vector3(-cy * sz + sy * sx * cz, cx * cz, sy * sz + cy * sx * cz),
                forward = new Vector3(sy * cx, -sx, cy * cx)
            };
        }

        public Vector3 eulerAngles => new Vector3(
            Degrees(Math.Asin(Math.Clamp(-forward.y, -1f, 1f))), Degrees(Math.Atan2(forward.x, forward.z)), Degrees(Math.Atan2(right.y, up.y)));

        static float Degrees(double radians)
        {
            float degrees = (float)(radians * 180.0 / Math.PI);
            return degrees < 0f ? degrees + 360f : degrees;
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// The result never reaches max, whereas Unity's float Range can return both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.magnitude > 1f);
                return v;
            }
        }
    }
}
