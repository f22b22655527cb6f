// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// A smooth curve (Catmull-Rom) through its control points, open unless <see cref="Closed"/>.
    /// </summary>
    internal class Path
    {
        public List<Vector2> ControlPoints = new List<Vector2>();
        public bool Closed;

        public void Add(Vector2 point)
        {
            ControlPoints.Add(point);
        }

        private Vector2 ControlPoint(int index)
        {
            int count = ControlPoints.Count;
            if (Closed)
            {
                return ControlPoints[((index % count) + count) % count];
            }
            return ControlPoints[MathHelper.Clamp(index, 0, count - 1)];
        }

        /// <summary>The curve at t in [0, 1] over its whole length of segments.</summary>
        public Vector2 GetPosition(float t)
        {
            int segments = Closed ? ControlPoints.Count : ControlPoints.Count - 1;
            // With too few points this returns the first or zero; Farseer's Path throws.
            if (segments <= 0)
            {
                return ControlPoints.Count > 0 ? ControlPoints[0] : Vector2.Zero;
            }
            float scaled = MathHelper.Clamp(t, 0, 1) * segments;
            int segment = System.Math.Min((int)scaled, segments - 1);
            return Vector2.CatmullRom(ControlPoint(segment - 1), ControlPoint(segment), ControlPoint(segment + 1),
                ControlPoint(segment + 2), scaled - segment);
        }
    }
}
