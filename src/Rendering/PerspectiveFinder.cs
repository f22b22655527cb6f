/*
 * Supplies one fixed offset vector, (20, 40), shared by every caller and never reassigned.
 */
using Microsoft.Xna.Framework;

namespace TheBridge.Rendering
{
    internal static class PerspectiveFinder
    {
        private static readonly Vector2 OffsetVector = new Vector2(20, 40);

        public static Vector2 GetOffsetVector()
        {
            return OffsetVector;
        }
    }
}
