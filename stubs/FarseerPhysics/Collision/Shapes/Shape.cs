// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    /// <summary>
    /// A convex outline in a body's frame. Shapes keep no per-body state, so one shape may serve many bodies.
    /// </summary>
    internal abstract class Shape
    {
        public ShapeType ShapeType;
        public float Radius;
        public float Density;
        public MassData MassData;

        protected Shape(float density)
        {
            Density = density;
        }

        public abstract Shape Clone();

        internal abstract void ComputeAABB(ref Transform transform, out AABB aabb);

        internal abstract bool TestPoint(ref Transform transform, ref Vector2 point);

        internal abstract bool RayCast(out RayCastOutput output, ref RayCastInput input, ref Transform transform);

        /// <summary>The greatest distance of the outline from the given point of the body's frame.</summary>
        internal abstract float FurthestDistanceFrom(Vector2 localPoint);
    }
}
