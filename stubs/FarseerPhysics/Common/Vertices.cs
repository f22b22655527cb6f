// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// A polygon outline: the points in order, in either winding.
    /// </summary>
    internal class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(IList<Vector2> vertices)
            : base(vertices)
        {
        }

        public Vertices(params Vector2[] vertices)
            : base(vertices)
        {
        }

        /// <summary>Twice the area, positive when the points turn counter-clockwise in x-right, y-up terms.</summary>
        internal float GetSignedDoubleArea()
        {
            float area = 0;
            for (int i = 0; i < Count; i++)
            {
                area += MathUtils.Cross(this[i], this[(i + 1) % Count]);
            }
            return area;
        }

        public float GetArea()
        {
            return Math.Abs(GetSignedDoubleArea()) / 2f;
        }

        public Vector2 GetCentroid()
        {
            float doubleArea = GetSignedDoubleArea();
            // A near-zero-area outline gives the average of its points here, while Farseer's
            // Vertices divides by the area regardless.
            if (Math.Abs(doubleArea) < 1e-6f)
            {
                Vector2 average = Vector2.Zero;
                for (int i = 0; i < Count; i++)
                {
                    average += this[i];
                }
                return Count > 0 ? average / Count : average;
            }

            // Taken relative to the first point to keep the sums small.
            Vector2 origin = this[0];
            Vector2 c = Vector2.Zero;
            for (int i = 0; i < Count; i++)
            {
                Vector2 a = this[i] - origin;
                Vector2 b = this[(i + 1) % Count] - origin;
                c += (a + b) * MathUtils.Cross(a, b);
            }
            return origin + c / (3f * doubleArea);
        }

        public void Translate(ref Vector2 value)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] += value;
            }
        }

        public void Scale(ref Vector2 value)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] *= value;
            }
        }

        /// <summary>Turns every point about the origin by the angle (the same way a body turns).</summary>
        public void Rotate(float value)
        {
            Mat22 r = new Mat22(value);
            for (int i = 0; i < Count; i++)
            {
                this[i] = MathUtils.Mul(ref r, this[i]);
            }
        }

        public AABB GetCollisionBox()
        {
            AABB box;
            box.LowerBound = new Vector2(float.MaxValue);
            box.UpperBound = new Vector2(float.MinValue);
            for (int i = 0; i < Count; i++)
            {
                box.LowerBound = Vector2.Min(box.LowerBound, this[i]);
                box.UpperBound = Vector2.Max(box.UpperBound, this[i]);
            }
            return box;
        }

        /// <summary>Whether the point is inside the outline (even-odd rule).</summary>
        public bool PointInPolygon(ref Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = Count - 1; i < Count; j = i++)
            {
                Vector2 a = this[i];
                Vector2 b = this[j];
                if ((a.Y > point.Y) != (b.Y > point.Y)
                    && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
