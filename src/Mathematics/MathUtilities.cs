namespace TheBridge.Mathematics
{
    /// <summary>
    /// Cheap polynomial stand-ins for smooth curves, on [0, 1].
    /// </summary>
    internal static class MathUtilities
    {
        /// <summary>
        /// A bell curve: 0 at 0 and 1, rising smoothly to 1 at 0.5.
        /// </summary>
        public static float GetFakeGuassian(float x)
        {
            float bell = 4f * x * (1f - x);
            return bell * bell;
        }

        /// <summary>
        /// An S-curve: 0 at 0, 1 at 1, flat at both ends.
        /// </summary>
        public static float GetFakeLogistic(float x)
        {
            return x * x * (3f - 2f * x);
        }
    }
}
