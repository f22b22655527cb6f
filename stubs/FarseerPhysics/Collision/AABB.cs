// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// An axis-aligned bounding box.
    /// </summary>
    internal struct AABB
    {
        public Vector2 LowerBound;
        public Vector2 UpperBound;

        public Vector2 Center
        {
            get { return 0.5f * (LowerBound + UpperBound); }
        }

        /// <summary>Half the size.</summary>
        public Vector2 Extents
        {
            get { return 0.5f * (UpperBound - LowerBound); }
        }

        public bool Contains(ref Vector2 point)
        {
            return point.X >= LowerBound.X && point.X <= UpperBound.X
                && point.Y >= LowerBound.Y && point.Y <= UpperBound.Y;
        }

        internal bool Overlaps(ref AABB other)
        {
            return LowerBound.X <= other.UpperBound.X && other.LowerBound.X <= UpperBound.X
                && LowerBound.Y <= other.UpperBound.Y && other.LowerBound.Y <= UpperBound.Y;
        }

        /// <summary>Whether the segment from p1 to p2 may cross the box (slab test).</summary>
        internal bool SegmentOverlaps(Vector2 p1, Vector2 p2)
        {
            float tMin = 0;
            float tMax = 1;
            Vector2 d = p2 - p1;
            for (int axis = 0; axis < 2; axis++)
            {
                float p = axis == 0 ? p1.X : p1.Y;
                float dir = axis == 0 ? d.X : d.Y;
                float lo = axis == 0 ? LowerBound.X : LowerBound.Y;
                float hi = axis == 0 ? UpperBound.X : UpperBound.Y;
                if (Math.Abs(dir) < 1e-9f)
                {
                    if (p < lo || p > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - p) / dir;
                float t2 = (hi - p) / dir;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
