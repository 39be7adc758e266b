// Stand-in for XNA Game Studio 3.1, not the framework: Color (packed A8R8G8B8 as in XNA 3.1).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Serializable]
    public struct Color
    {
        /// <summary>
        /// Unlike XNA's Color, this stub has no PackedValue, no == or != operators and no
        /// ToVector3; only the members shown here exist.
        /// </summary>
        uint packed;
        public Color(byte r, byte g, byte b, byte a) { packed = (uint)(a << 24 | r << 16 | g << 8 | b); }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(float r, float g, float b, float a) : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a)) { }
        public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z, 1f) { }
        static byte ToByte(float v) => (byte)MathF.Round(MathHelper.Clamp(v, 0f, 1f) * 255f);

        public byte A { get => (byte)(packed >> 24); set => packed = packed & 0x00FFFFFFu | (uint)value << 24; }
        public byte R { get => (byte)(packed >> 16); set => packed = packed & 0xFF00FFFFu | (uint)value << 16; }
        public byte G { get => (byte)(packed >> 8); set => packed = packed & 0xFFFF00FFu | (uint)value << 8; }
        public byte B { get => (byte)packed; set => packed = packed & 0xFFFFFF00u | value; }
        public Vector4 ToVector4() => new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);

        public static Color TransparentBlack => new Color(0, 0, 0, 0);
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Green => new Color(0, 128, 0);
        public static Color Purple => new Color(128, 0, 128);
        public static Color SteelBlue => new Color(70, 130, 180);
        public static Color CornflowerBlue => new Color(100, 149, 237);
    }
}
