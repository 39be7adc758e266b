// Stand-in for XNA Game Studio 3.1, not the framework: Quaternion (System.Numerics does the arithmetic).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Quaternion
    {
        /// <summary>
        /// Unlike XNA's Quaternion, this stub has no Identity, Slerp, Inverse or Conjugate.
        /// </summary>
        public float X, Y, Z, W;
        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        internal Quaternion(S.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }
        internal S.Quaternion Num => new S.Quaternion(X, Y, Z, W);

        public void Normalize() { this = Normalize(this); }
        public static Quaternion Normalize(Quaternion q) => new Quaternion(S.Quaternion.Normalize(q.Num));
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) => new Quaternion(S.Quaternion.CreateFromAxisAngle(axis.Num, angle));
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll) =>
            new Quaternion(S.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.Num * b.Num);
        public static Quaternion operator -(Quaternion q) => new Quaternion(-q.X, -q.Y, -q.Z, -q.W);
    }
}
