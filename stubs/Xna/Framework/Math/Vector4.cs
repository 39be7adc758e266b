// Stand-in for XNA Game Studio 3.1, not the framework: Vector4.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }
}
