// Stand-in for XNA Game Studio 3.1, not the framework: HalfVector2 (two real IEEE half floats, X in the low 16 bits).
using System;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct HalfVector2
    {
        uint packed;
        public HalfVector2(float x, float y) { packed = Pack(x) | (uint)Pack(y) << 16; }
        public HalfVector2(Vector2 vector) : this(vector.X, vector.Y) { }
        static ushort Pack(float v) => BitConverter.HalfToUInt16Bits((Half)v);
        static float Unpack(uint bits) => (float)BitConverter.UInt16BitsToHalf((ushort)bits);

        public uint PackedValue { get => packed; set => packed = value; }
        public Vector2 ToVector2() => new Vector2(Unpack(packed), Unpack(packed >> 16));
    }
}
