// A plain stand-in for the Unity engine: vectors, rotations, colours, Mathf and Random.
// System.Numerics does the quaternion work.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine {
    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => Normalize(this);

        public void Normalize() { this = Normalize(this); }
        public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        internal N.Vector3 N => new N.Vector3(x, y, z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Quaternion {
        private N.Quaternion q;

        private Quaternion(N.Quaternion q) { this.q = q; }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        /// <summary>Z first, then X, then Y, in degrees.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        /// <summary>Turns forward (0, 0, 1) to the given direction, keeping up as near world up as it can.</summary>
        public static Quaternion LookRotation(Vector3 forward) {
            N.Vector3 f = N.Vector3.Normalize(forward.N);
            N.Vector3 right = N.Vector3.Cross(N.Vector3.UnitY, f);
            // In this stub a forward pointing straight up or down also gives identity, whereas
            // Unity still returns a rotation that turns forward that way.
            if (forward.sqrMagnitude < 1e-10f || right.LengthSquared() < 1e-10f)
                return identity;
            right = N.Vector3.Normalize(right);
            N.Vector3 up = N.Vector3.Cross(f, right);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
                right.X, right.Y, right.Z, 0f, up.X, up.Y, up.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f)));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp(t, 0f, 1f)));

        public static Vector3 operator *(Quaternion r, Vector3 v) {
            N.Vector3 n = N.Vector3.Transform(v.N, r.q);
            return new Vector3(n.X, n.Y, n.Z);
        }

        /// <summary>Rotation b, then a.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color yellow => new Color(1f, 0.92f, 0.016f);
    }

    public static class Mathf {
        public const float PI = MathF.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
    }

    public static class Random {
        private static readonly System.Random s_random = new System.Random();

        /// <summary>From 0 to 1.</summary>
        public static float value => (float)s_random.NextDouble();

        /// <summary>From min up to, not including, max.</summary>
        public static int Range(int min, int max) => s_random.Next(min, max);

        public static Vector3 insideUnitSphere {
            get {
                Vector3 v;
                do {
                    v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                } while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
