/*
 * Single-precision forms of π and 2π for float angle arithmetic.
 */
namespace TheBridge.Mathematics
{
    internal static class MathHelpers
    {
        public const float PI = (float)System.Math.PI;
        public const float TWO_PI = 2f * PI;
    }
}
