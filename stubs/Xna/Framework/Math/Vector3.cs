// Stand-in for XNA Game Studio 3.1, not the framework: Vector3 (right-handed, Forward = -Z, computed for real).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }
        internal Vector3(S.Vector3 v) { X = v.X; Y = v.Y; Z = v.Z; }
        internal S.Vector3 Num => new S.Vector3(X, Y, Z);

        public static Vector3 Zero => default;
        public static Vector3 One => new Vector3(1f);
        public static Vector3 UnitX => new Vector3(1f, 0f, 0f);
        public static Vector3 UnitY => new Vector3(0f, 1f, 0f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);
        public static Vector3 Up => new Vector3(0f, 1f, 0f);
        public static Vector3 Down => new Vector3(0f, -1f, 0f);
        public static Vector3 Right => new Vector3(1f, 0f, 0f);
        public static Vector3 Left => new Vector3(-1f, 0f, 0f);
        public static Vector3 Forward => new Vector3(0f, 0f, -1f);
        public static Vector3 Backward => new Vector3(0f, 0f, 1f);

        public float Length() => Num.Length();
        public float LengthSquared() => Num.LengthSquared();
        public void Normalize() { this = Normalize(this); }

        public static float Dot(Vector3 a, Vector3 b) => S.Vector3.Dot(a.Num, b.Num);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(S.Vector3.Cross(a.Num, b.Num));
        public static float Distance(Vector3 a, Vector3 b) => S.Vector3.Distance(a.Num, b.Num);
        public static Vector3 Normalize(Vector3 v) => v / v.Length();
        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) => a + (b - a) * amount;
        public static Vector3 Transform(Vector3 v, Matrix m) => new Vector3(S.Vector3.Transform(v.Num, m.Num));
        public static void Transform(ref Vector3 v, ref Matrix m, out Vector3 result) { result = Transform(v, m); }
        public static Vector3 TransformNormal(Vector3 v, Matrix m) => new Vector3(S.Vector3.TransformNormal(v.Num, m.Num));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 v) => new Vector3(-v.X, -v.Y, -v.Z);
        public static Vector3 operator *(Vector3 a, Vector3 b) => new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator *(float s, Vector3 v) => v * s;
        public static Vector3 operator /(Vector3 a, Vector3 b) => new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z);
        public static Vector3 operator /(Vector3 v, float s) => new Vector3(v.X / s, v.Y / s, v.Z / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public bool Equals(Vector3 other) => this == other;
        public override bool Equals(object obj) => obj is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => $"{{X:{X} Y:{Y} Z:{Z}}}";
    }
}
