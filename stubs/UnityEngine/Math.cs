// A plain stand-in for the Unity engine: vectors, rotations (Unity's Euler convention, in degrees), colours and rectangles.
using Num = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal Num.Vector3 N => new(x, y, z);

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.N - b.N);
        public static Vector3 operator *(Vector3 a, float d) => new(a.N * d);
        public static float Distance(Vector3 a, Vector3 b) => Num.Vector3.Distance(a.N, b.N);
    }

    public struct Quaternion
    {
        internal Num.Quaternion q;

        Quaternion(Num.Quaternion q) => this.q = q;

        // Unity turns about z, then x, then y: the same order as yaw-pitch-roll.
        public static Quaternion Euler(Vector3 euler) =>
            new(Num.Quaternion.CreateFromYawPitchRoll(euler.y * Mathf.Deg2Rad, euler.x * Mathf.Deg2Rad, euler.z * Mathf.Deg2Rad));

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new(Num.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => new(Num.Vector3.Transform(point.N, rotation.q));

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 forward = this * Vector3.forward, right = this * new Vector3(1, 0, 0), up = this * new Vector3(0, 1, 0);
                return new(Degrees(MathF.Asin(Math.Clamp(-forward.y, -1, 1))), Degrees(MathF.Atan2(forward.x, forward.z)), Degrees(MathF.Atan2(right.y, up.y)));
            }
        }

        static float Degrees(float radians) => (radians / Mathf.Deg2Rad % 360 + 360) % 360;
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new(1, 1, 1);
        public static Color black => new(0, 0, 0);
        public static Color red => new(1, 0, 0);
        public static Color green => new(0, 1, 0);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
