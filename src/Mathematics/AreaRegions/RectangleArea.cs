/*
 * A rectangle region that tests points against its edges and picks random points uniformly inside
 * them.
 */
using System;
using Microsoft.Xna.Framework;

namespace TheBridge.Mathematics.AreaRegions
{
    /// <summary>
    /// An axis-aligned rectangle, from its top-left corner.
    /// </summary>
    internal class RectangleArea : AreaRegion
    {
        private readonly float x, y, width, height;

        public RectangleArea(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override bool Contains(ref Vector2 point)
        {
            // Edges count as inside; a negative width or height contains no point, since x + width
            // then falls below x.
            return point.X >= x && point.X <= x + width && point.Y >= y && point.Y <= y + height;
        }

        public override void RandomPoint(ref Vector2 point, Random random)
        {
            // NextDouble is below 1, so a random point never lands exactly on the right or bottom
            // edge.
            point.X = x + width * (float)random.NextDouble();
            point.Y = y + height * (float)random.NextDouble();
        }
    }
}
