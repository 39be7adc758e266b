// Stand-in for XNA Game Studio 3.1, not the framework: Plane (Normal . p + D = 0).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        public Vector3 Normal;
        public float D;
        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }
        internal S.Plane Num => new S.Plane(Normal.Num, D);

        public static bool operator ==(Plane a, Plane b) => a.Normal == b.Normal && a.D == b.D;
        public static bool operator !=(Plane a, Plane b) => !(a == b);
        public bool Equals(Plane other) => this == other;
        public override bool Equals(object obj) => obj is Plane p && this == p;
        public override int GetHashCode() => HashCode.Combine(Normal, D);
        public override string ToString() => $"{{Normal:{Normal} D:{D}}}";
    }
}
