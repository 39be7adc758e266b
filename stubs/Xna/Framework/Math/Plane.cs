// Stand-in for XNA Game Studio 3.1, not the framework: Plane (Normal . p + D = 0).
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Plane
    {
        public Vector3 Normal;
        public float D;
        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }
        internal S.Plane Num => new S.Plane(Normal.Num, D);
    }
}
