/*
 * A disc region: Contains compares a point's distance from the centre with the radius, and
 * RandomPoint picks a point anywhere inside.
 */
using System;
using Microsoft.Xna.Framework;

namespace TheBridge.Mathematics.AreaRegions
{
    internal class CircleArea : AreaRegion
    {
        private readonly Vector2 center;
        private readonly float radius;

        public CircleArea(Vector2 center, float radius)
        {
            this.center = center;
            this.radius = radius;
        }

        public override bool Contains(ref Vector2 point)
        {
            // Squared lengths are compared, so no square root is needed; points exactly on the rim
            // count as inside.
            return (point - center).LengthSquared() <= radius * radius;
        }

        /// <summary>
        /// A point spread evenly over the disc.
        /// </summary>
        public override void RandomPoint(ref Vector2 point, Random random)
        {
            // The square root of the uniform draw keeps the area evenly covered: half the disc's
            // area lies within 0.707 of the radius, and a draw of 0.5 lands exactly there.
            float distance = radius * (float)Math.Sqrt(random.NextDouble());
            float angle = MathHelper.TwoPi * (float)random.NextDouble();
            point.X = center.X + distance * (float)Math.Cos(angle);
            point.Y = center.Y + distance * (float)Math.Sin(angle);
        }
    }
}
