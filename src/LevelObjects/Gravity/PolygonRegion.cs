/*
 * Holds a polygon placed so its centroid sits at a given centre, and tests whether world points
 * fall inside it. Four-point shapes that are axis-aligned, or whose bounding box area is within 2%
 * of their own area, are tested with the cached bounding box instead of the polygon test.
 */
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using TheBridge.Levels;

namespace TheBridge.LevelObjects.Gravity
{
    internal class PolygonRegion : LevelObject
    {
        public Vertices region;
        private bool isRectangle;
        private AABB rectangle;
        public bool AlignCameraWithPlayerOrientation;
        public Vector2 Center;

        public PolygonRegion(Level level, float layerDepth, Vertices vertices, Vector2 center, bool alignCameraWithPlayerOrientation)
            : base(level, layerDepth)
        {
            AlignCameraWithPlayerOrientation = alignCameraWithPlayerOrientation;
            region = new Vertices();
            Center = center;
            // Shifts every vertex so the centroid lands on center: a centroid of (1, 1) with a
            // centre of (5, 5) moves each vertex by (4, 4), into a new list.
            Vector2 vector = center - vertices.GetCentroid();
            for (int i = 0; i < vertices.Count; i++)
            {
                region.Add(vertices[i] + vector);
            }
            SetRectangle();
        }

        /// <summary>
        /// Must run again whenever region is changed, or IsInsideRegion keeps using the old cached
        /// box.
        /// </summary>
        public void SetRectangle()
        {
            isRectangle = false;
            if (region.Count != 4)
            {
                return;
            }
            var list = new System.Collections.Generic.List<float>();
            var list2 = new System.Collections.Generic.List<float>();
            for (int i = 0; i < region.Count; i++)
            {
                Vector2 vector = region[i];
                // Exactly two distinct X and two distinct Y values among four points means an
                // axis-aligned rectangle.
                if (!list.Contains(vector.X))
                {
                    list.Add(vector.X);
                }
                if (!list2.Contains(vector.Y))
                {
                    list2.Add(vector.Y);
                }
            }
            AABB collisionBox = region.GetCollisionBox();
            if (list.Count != 2 || list2.Count != 2)
            {
                // Extents are half sizes, so four times their product is the box area: a 2 by 2
                // square has extents (1, 1) and area 4, matching its polygon area for a ratio of
                // 1.
                float num = collisionBox.Extents.X * collisionBox.Extents.Y * 4f;
                float num2 = region.GetArea();
                // A zero area on either side rules out the box test, and it also avoids dividing
                // by zero in the next check.
                if (num2 == 0f || num == 0f)
                {
                    return;
                }
                if (num/num2 > 1.02f || num2/num > 1.02f)
                {
                    return;
                }
            }
            isRectangle = true;
            rectangle = collisionBox;
        }

        public virtual bool IsInsideRegion(ref Vector2 worldPoint)
        {
            if (isRectangle)
            {
                return rectangle.Contains(ref worldPoint);
            }
            return region.PointInPolygon(ref worldPoint);
        }
    }
}
