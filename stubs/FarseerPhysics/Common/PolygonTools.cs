// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    internal static class PolygonTools
    {
        /// <summary>A box centred on the origin.</summary>
        public static Vertices CreateRectangle(float halfWidth, float halfHeight)
        {
            return new Vertices(
                new Vector2(-halfWidth, -halfHeight),
                new Vector2(halfWidth, -halfHeight),
                new Vector2(halfWidth, halfHeight),
                new Vector2(-halfWidth, halfHeight));
        }

        /// <summary>
        /// An upright capsule centred on the origin: total height <paramref name="height"/>, with a half circle
        /// of <paramref name="endRadius"/> made of <paramref name="edges"/> edges at each end.
        /// </summary>
        public static Vertices CreateCapsule(float height, float endRadius, int edges)
        {
            float halfStraight = Math.Max(0, height / 2f - endRadius);
            Vertices vertices = new Vertices();
            for (int i = 0; i <= edges; i++)
            {
                float angle = MathHelper.Pi * i / edges;
                vertices.Add(new Vector2(endRadius * (float)Math.Cos(angle), halfStraight + endRadius * (float)Math.Sin(angle)));
            }
            for (int i = 0; i <= edges; i++)
            {
                float angle = MathHelper.Pi + MathHelper.Pi * i / edges;
                vertices.Add(new Vector2(endRadius * (float)Math.Cos(angle), -halfStraight + endRadius * (float)Math.Sin(angle)));
            }
            return vertices;
        }
    }
}
