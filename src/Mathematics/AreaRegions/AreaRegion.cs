using System;
using Microsoft.Xna.Framework;

namespace TheBridge.Mathematics.AreaRegions
{
    /// <summary>
    /// A region of the level's plane that a <see cref="ContainingArea"/> is made of.
    /// </summary>
    internal abstract class AreaRegion
    {
        public abstract bool Contains(ref Vector2 point);

        /// <summary>
        /// Moves the point to a random place inside the region.
        /// </summary>
        public abstract void RandomPoint(ref Vector2 point, Random random);
    }
}
