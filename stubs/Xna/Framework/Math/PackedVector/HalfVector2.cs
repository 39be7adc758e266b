// Stand-in for XNA Game Studio 3.1, not the framework: HalfVector2 (two real IEEE half floats, X in the low 16 bits).
using System;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct HalfVector2 : IEquatable<HalfVector2>
    {
        uint packed;
        public HalfVector2(float x, float y) { packed = Pack(x) | (uint)Pack(y) << 16; }
        public HalfVector2(Vector2 vector) : this(vector.X, vector.Y) { }
        static ushort Pack(float v) => BitConverter.HalfToUInt16Bits((Half)v);
        static float Unpack(uint bits) => (float)BitConverter.UInt16BitsToHalf((ushort)bits);

        public uint PackedValue { get => packed; set => packed = value; }
        public Vector2 ToVector2() => new Vector2(Unpack(packed), Unpack(packed >> 16));
        public static bool operator ==(HalfVector2 a, HalfVector2 b) => a.packed == b.packed;
        public static bool operator !=(HalfVector2 a, HalfVector2 b) => a.packed != b.packed;
        public bool Equals(HalfVector2 other) => packed == other.packed;
        public override bool Equals(object obj) => obj is HalfVector2 h && packed == h.packed;
        public override int GetHashCode() => packed.GetHashCode();
        public override string ToString() => ToVector2().ToString();
    }
}
