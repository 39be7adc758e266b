// Stand-in for XNA Game Studio 3.1, not the framework: Vector3 (right-handed, Forward = -Z, computed for real).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector3
    {
        /// <summary>
        /// Unlike XNA's Vector3, this stub has no Length, Normalize, Dot or Cross, and no operator
        /// that multiplies two vectors.
        /// </summary>
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        internal S.Vector3 Num => new S.Vector3(X, Y, Z);

        public static Vector3 Zero => default;
        public static Vector3 One => new Vector3(1f);
        public static Vector3 UnitX => new Vector3(1f, 0f, 0f);
        public static Vector3 UnitY => new Vector3(0f, 1f, 0f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);
        public static Vector3 Up => new Vector3(0f, 1f, 0f);
        public static Vector3 Forward => new Vector3(0f, 0f, -1f);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) => a + (b - a) * amount;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 v) => new Vector3(-v.X, -v.Y, -v.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator /(Vector3 v, float s) => new Vector3(v.X / s, v.Y / s, v.Z / s);
    }
}
