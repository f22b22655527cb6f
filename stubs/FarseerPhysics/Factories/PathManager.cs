// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    internal static class PathManager
    {
        private const int SamplesPerSegment = 64;

        /// <summary>
        /// Makes <paramref name="copies"/> bodies at equal distances along the path, from its start to its end,
        /// each with a copy of the shape, turned so that its local +Y axis points back along the path.
        /// </summary>
        public static List<Body> EvenlyDistributeShapesAlongPath(World world, Path path, Shape shape, BodyType type, int copies, GravityPlane gravityPlane)
        {
            // Sample the curve to measure it.
            int segments = Math.Max(1, (path.Closed ? path.ControlPoints.Count : path.ControlPoints.Count - 1) * SamplesPerSegment);
            Vector2[] samples = new Vector2[segments + 1];
            float[] distances = new float[segments + 1];
            for (int i = 0; i <= segments; i++)
            {
                samples[i] = path.GetPosition(i / (float)segments);
                distances[i] = i == 0 ? 0 : distances[i - 1] + Vector2.Distance(samples[i - 1], samples[i]);
            }

            List<Body> bodies = new List<Body>();
            int sample = 0;
            for (int c = 0; c < copies; c++)
            {
                float wanted = copies > 1 ? distances[segments] * c / (copies - 1) : 0;
                while (sample < segments - 1 && distances[sample + 1] < wanted)
                {
                    sample++;
                }
                float span = distances[sample + 1] - distances[sample];
                float t = span > 0 ? MathHelper.Clamp((wanted - distances[sample]) / span, 0, 1) : 0;
                Vector2 position = Vector2.Lerp(samples[sample], samples[sample + 1], t);
                Vector2 tangent = samples[sample + 1] - samples[sample];

                Body body = BodyFactory.CreateBody(world, position, gravityPlane);
                body.BodyType = type;
                body.CreateFixture(shape.Clone());
                body.Rotation = (float)Math.Atan2(tangent.X, -tangent.Y);
                bodies.Add(body);
            }
            return bodies;
        }
    }
}
