// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    /// <summary>
    /// A circle centred on the body's origin.
    /// </summary>
    internal class CircleShape : Shape
    {
        public CircleShape(float radius, float density)
            : base(density)
        {
            ShapeType = ShapeType.Circle;
            Radius = radius;
            MassData.Area = MathHelper.Pi * radius * radius;
            MassData.Mass = density * MassData.Area;
            MassData.Centroid = Vector2.Zero;
            MassData.Inertia = 0.5f * MassData.Mass * radius * radius;
        }

        public override Shape Clone()
        {
            return (CircleShape)MemberwiseClone();
        }

        internal override void ComputeAABB(ref Transform transform, out AABB aabb)
        {
            // This stub has no local centre for the circle, so the box is centred on the body's
            // origin; Farseer's CircleShape offsets it by its Position field.
            aabb.LowerBound = transform.Position - new Vector2(Radius);
            aabb.UpperBound = transform.Position + new Vector2(Radius);
        }

        internal override bool TestPoint(ref Transform transform, ref Vector2 point)
        {
            return Vector2.DistanceSquared(point, transform.Position) <= Radius * Radius;
        }

        internal override bool RayCast(out RayCastOutput output, ref RayCastInput input, ref Transform transform)
        {
            output = new RayCastOutput();
            Vector2 s = input.Point1 - transform.Position;
            Vector2 d = input.Point2 - input.Point1;
            float a = d.LengthSquared();
            float b = Vector2.Dot(s, d);
            float c = s.LengthSquared() - Radius * Radius;
            float discriminant = b * b - a * c;
            if (a < 1e-12f || discriminant < 0 || c < 0)
            {
                // No crossing, or the ray starts inside.
                return false;
            }
            float t = (-b - (float)Math.Sqrt(discriminant)) / a;
            if (t < 0 || t > input.MaxFraction)
            {
                return false;
            }
            output.Fraction = t;
            output.Normal = Vector2.Normalize(s + t * d);
            return true;
        }

        internal override float FurthestDistanceFrom(Vector2 localPoint)
        {
            return localPoint.Length() + Radius;
        }
    }
}
