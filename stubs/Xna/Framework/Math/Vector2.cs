// Stand-in for XNA Game Studio 3.1, not the framework: Vector2 (row vectors, computed for real).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }
        internal Vector2(S.Vector2 v) { X = v.X; Y = v.Y; }
        internal S.Vector2 Num => new S.Vector2(X, Y);

        public static Vector2 Zero => default;
        public static Vector2 One => new Vector2(1f);
        public static Vector2 UnitX => new Vector2(1f, 0f);
        public static Vector2 UnitY => new Vector2(0f, 1f);

        public float Length() => MathF.Sqrt(X * X + Y * Y);
        public float LengthSquared() => X * X + Y * Y;
        public void Normalize() { this = Normalize(this); }

        public static float Dot(Vector2 a, Vector2 b) => a.X * b.X + a.Y * b.Y;
        public static void Dot(ref Vector2 a, ref Vector2 b, out float result) { result = Dot(a, b); }
        public static float Distance(Vector2 a, Vector2 b) => (a - b).Length();
        public static void Distance(ref Vector2 a, ref Vector2 b, out float result) { result = (a - b).Length(); }
        public static float DistanceSquared(Vector2 a, Vector2 b) => (a - b).LengthSquared();
        public static void DistanceSquared(ref Vector2 a, ref Vector2 b, out float result) { result = (a - b).LengthSquared(); }
        public static Vector2 Normalize(Vector2 v) => v / v.Length();
        public static void Normalize(ref Vector2 v, out Vector2 result) { result = Normalize(v); }
        public static Vector2 Transform(Vector2 v, Matrix m) => new Vector2(S.Vector2.Transform(v.Num, m.Num));
        public static void Transform(ref Vector2 v, ref Matrix m, out Vector2 result) { result = Transform(v, m); }
        public static Vector2 TransformNormal(Vector2 v, Matrix m) => new Vector2(S.Vector2.TransformNormal(v.Num, m.Num));
        public static void TransformNormal(ref Vector2 v, ref Matrix m, out Vector2 result) { result = TransformNormal(v, m); }
        public static Vector2 Min(Vector2 a, Vector2 b) => new Vector2(MathF.Min(a.X, b.X), MathF.Min(a.Y, b.Y));
        public static void Min(ref Vector2 a, ref Vector2 b, out Vector2 result) { result = Min(a, b); }
        public static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(MathF.Max(a.X, b.X), MathF.Max(a.Y, b.Y));
        public static void Max(ref Vector2 a, ref Vector2 b, out Vector2 result) { result = Max(a, b); }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float amount) => a + (b - a) * amount;
        public static Vector2 Add(Vector2 a, Vector2 b) => a + b;
        public static void Add(ref Vector2 a, ref Vector2 b, out Vector2 result) { result = a + b; }
        public static Vector2 Subtract(Vector2 a, Vector2 b) => a - b;
        public static void Subtract(ref Vector2 a, ref Vector2 b, out Vector2 result) { result = a - b; }
        public static Vector2 Multiply(Vector2 a, float s) => a * s;
        public static void Multiply(ref Vector2 a, float s, out Vector2 result) { result = a * s; }
        public static Vector2 Negate(Vector2 v) => -v;
        public static void Negate(ref Vector2 v, out Vector2 result) { result = -v; }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator -(Vector2 v) => new Vector2(-v.X, -v.Y);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.X * b.X, a.Y * b.Y);
        public static Vector2 operator *(Vector2 v, float s) => new Vector2(v.X * s, v.Y * s);
        public static Vector2 operator *(float s, Vector2 v) => new Vector2(v.X * s, v.Y * s);
        public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.X / b.X, a.Y / b.Y);
        public static Vector2 operator /(Vector2 v, float s) => new Vector2(v.X / s, v.Y / s);
        public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public bool Equals(Vector2 other) => this == other;
        public override bool Equals(object obj) => obj is Vector2 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"{{X:{X} Y:{Y}}}";
    }
}
