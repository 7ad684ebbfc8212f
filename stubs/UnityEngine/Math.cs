// A plain stand-in for the Unity engine: vectors, rotations, colours and the maths helpers the
// scripts call. Rotations follow Unity's conventions (left-handed, Euler angles applied Z, X, Y).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static float Clamp(float value, float min, float max)
        {
            // Math.Clamp throws an ArgumentException when min is greater than max, while Unity's
            // Mathf.Clamp returns a value without throwing.
            return Math.Clamp(value, min, max);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>A float between min and max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }

        /// <summary>An int from min up to, but not including, max.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        /// <summary>t is clamped to 0..1.</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp(t, 0f, 1f);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        private static Quaternion AxisAngle(Vector3 axis, float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        /// <summary>Rotates z degrees around z, then x around x, then y around y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AxisAngle(Vector3.up, y) * AxisAngle(new Vector3(1, 0, 0), x) * AxisAngle(Vector3.forward, z);
        }

        public Vector3 eulerAngles
        {
            get
            {
                double m12 = 2 * (y * z - w * x);
                double m02 = 2 * (x * z + w * y);
                double m22 = 1 - 2 * (x * x + y * y);
                double m10 = 2 * (x * y + w * z);
                double m11 = 1 - 2 * (x * x + z * z);
                double ex = Math.Asin(Math.Clamp(-m12, -1, 1));
                double ey = Math.Atan2(m02, m22);
                double ez = Math.Atan2(m10, m11);
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        private static float Degrees(double radians)
        {
            double degrees = radians * 180.0 / Math.PI % 360.0;
            return (float)(degrees < 0 ? degrees + 360.0 : degrees);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        /// <summary>The rotation whose forward is the given direction, turned so its up is near worldUp.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // A zero forward gives identity silently here; Unity also returns identity but logs
            // that the look rotation viewing vector is zero.
            if (f.magnitude < 0.5f)
                return identity;
            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r.magnitude < 0.5f)
                r = Vector3.Cross(new Vector3(1, 0, 0), f).normalized;
            Vector3 u = Vector3.Cross(f, r);
            // Rotation matrix columns are r, u, f.
            double trace = r.x + u.y + f.z;
            if (trace > 0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2;
                return new Quaternion((float)((u.z - f.y) / s), (float)((f.x - r.z) / s), (float)((r.y - u.x) / s), (float)(0.25 * s));
            }
            if (r.x > u.y && r.x > f.z)
            {
                double s = Math.Sqrt(1.0 + r.x - u.y - f.z) * 2;
                return new Quaternion((float)(0.25 * s), (float)((u.x + r.y) / s), (float)((f.x + r.z) / s), (float)((u.z - f.y) / s));
            }
            if (u.y > f.z)
            {
                double s = Math.Sqrt(1.0 + u.y - r.x - f.z) * 2;
                return new Quaternion((float)((u.x + r.y) / s), (float)(0.25 * s), (float)((f.y + u.z) / s), (float)((f.x - r.z) / s));
            }
            double t = Math.Sqrt(1.0 + f.z - r.x - u.y) * 2;
            return new Quaternion((float)((f.x + r.z) / t), (float)((f.y + u.z) / t), (float)(0.25 * t), (float)((r.y - u.x) / t));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
