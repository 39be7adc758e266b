// Stand-in for XNA Game Studio 3.1, not the framework: Vector4 (computed for real).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector3 value, float w) : this(value.X, value.Y, value.Z, w) { }
        internal Vector4(S.Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }
        internal S.Vector4 Num => new S.Vector4(X, Y, Z, W);

        public static Vector4 Zero => default;
        public static Vector4 One => new Vector4(1f, 1f, 1f, 1f);
        public static Vector4 Lerp(Vector4 a, Vector4 b, float amount) => a + (b - a) * amount;

        public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.Num + b.Num);
        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.Num - b.Num);
        public static Vector4 operator -(Vector4 v) => new Vector4(-v.Num);
        public static Vector4 operator *(Vector4 v, float s) => new Vector4(v.Num * s);
        public static Vector4 operator *(float s, Vector4 v) => new Vector4(v.Num * s);
        public static bool operator ==(Vector4 a, Vector4 b) => a.Num == b.Num;
        public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);
        public bool Equals(Vector4 other) => this == other;
        public override bool Equals(object obj) => obj is Vector4 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z, W);
        public override string ToString() => $"{{X:{X} Y:{Y} Z:{Z} W:{W}}}";
    }
}
