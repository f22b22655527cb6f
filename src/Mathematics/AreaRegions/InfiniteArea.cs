using System;
using Microsoft.Xna.Framework;

namespace TheBridge.Mathematics.AreaRegions
{
    /// <summary>
    /// The whole plane.
    /// </summary>
    internal class InfiniteArea : AreaRegion
    {
        public override bool Contains(ref Vector2 point)
        {
            return true;
        }

        /// <summary>
        /// Every point is inside, so the given one is kept.
        /// </summary>
        public override void RandomPoint(ref Vector2 point, Random random)
        {
        }
    }
}
