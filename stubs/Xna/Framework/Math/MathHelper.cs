// Stand-in for XNA Game Studio 3.1, not the framework: MathHelper.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's MathHelper, this stub has no Min, ToDegrees, PiOver4, WrapAngle or Hermite.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float TwoPi = (float)(Math.PI * 2.0);

        public static float ToRadians(float degrees) => degrees * (Pi / 180f);
        public static float Lerp(float value1, float value2, float amount) => value1 + (value2 - value1) * amount;
        public static float SmoothStep(float value1, float value2, float amount)
        {
            float t = Clamp(amount, 0f, 1f);
            return value1 + (value2 - value1) * t * t * (3f - 2f * t);
        }
        public static float Clamp(float value, float min, float max) => value > max ? max : value < min ? min : value;
        public static float Max(float value1, float value2) => Math.Max(value1, value2);
    }
}
