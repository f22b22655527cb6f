// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    /// <summary>
    /// A convex polygon in the body's frame. Its vertices are kept counter-clockwise (positive area), without
    /// repeated or straight-through points.
    /// </summary>
    internal class PolygonShape : Shape
    {
        public Vertices Vertices;

        /// <summary>Outward unit normal of the edge from vertex i to vertex i + 1.</summary>
        internal Vector2[] Normals;

        public PolygonShape(Vertices vertices, float density)
            : base(density)
        {
            ShapeType = ShapeType.Polygon;
            // Any number of points is accepted here, while Farseer asserts that a polygon has from
            // 3 to Settings.MaxPolygonVertices vertices.
            Vertices = Simplify(vertices);
            ComputeNormals();
            ComputeMass();
        }

        private static Vertices Simplify(Vertices input)
        {
            Vertices v = new Vertices();
            foreach (Vector2 p in input)
            {
                if (v.Count == 0 || Vector2.DistanceSquared(v[v.Count - 1], p) > 1e-6f)
                {
                    v.Add(p);
                }
            }
            while (v.Count > 1 && Vector2.DistanceSquared(v[0], v[v.Count - 1]) <= 1e-6f)
            {
                v.RemoveAt(v.Count - 1);
            }
            if (v.GetSignedDoubleArea() < 0)
            {
                v.Reverse();
            }
            for (int i = 0; v.Count > 3 && i < v.Count; )
            {
                Vector2 e1 = Vector2.Normalize(v[i] - v[(i + v.Count - 1) % v.Count]);
                Vector2 e2 = Vector2.Normalize(v[(i + 1) % v.Count] - v[i]);
                if (Math.Abs(MathUtils.Cross(e1, e2)) < 1e-4f && Vector2.Dot(e1, e2) > 0)
                {
                    v.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            return v;
        }

        private void ComputeNormals()
        {
            Normals = new Vector2[Vertices.Count];
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 edge = Vertices[(i + 1) % Vertices.Count] - Vertices[i];
                Vector2 normal = new Vector2(edge.Y, -edge.X);
                // A zero-length edge gets UnitY as its normal in this stub, whereas Farseer
                // asserts that every edge is longer than its epsilon.
                Normals[i] = normal == Vector2.Zero ? Vector2.UnitY : Vector2.Normalize(normal);
            }
        }

        /// <summary>Area, mass, centroid and the moment of inertia about the centroid.</summary>
        private void ComputeMass()
        {
            Vector2 reference = Vector2.Zero;
            for (int i = 0; i < Vertices.Count; i++)
            {
                reference += Vertices[i];
            }
            reference /= Math.Max(1, Vertices.Count);

            float area = 0;
            Vector2 center = Vector2.Zero;
            float inertia = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 e1 = Vertices[i] - reference;
                Vector2 e2 = Vertices[(i + 1) % Vertices.Count] - reference;
                float triangleArea = 0.5f * MathUtils.Cross(e1, e2);
                area += triangleArea;
                center += triangleArea * (e1 + e2) / 3f;
                inertia += triangleArea / 6f * (Vector2.Dot(e1, e1) + Vector2.Dot(e1, e2) + Vector2.Dot(e2, e2));
            }

            MassData.Area = area;
            MassData.Mass = Density * area;
            if (area > 1e-9f)
            {
                center /= area;
                MassData.Centroid = reference + center;
                // The inertia is kept about the centroid, and the stub's Body adds the shift to
                // the body's centre of mass itself. Farseer's polygons, like Box2D's, report
                // inertia about the shape's origin instead.
                MassData.Inertia = Density * inertia - MassData.Mass * center.LengthSquared();
            }
            else
            {
                MassData.Centroid = reference;
                MassData.Inertia = 0;
            }
        }

        public override Shape Clone()
        {
            // The game moves a shape's vertices about and back (Vortex), so a clone gets its own copy.
            PolygonShape clone = (PolygonShape)MemberwiseClone();
            clone.Vertices = new Vertices(Vertices);
            return clone;
        }

        internal override void ComputeAABB(ref Transform transform, out AABB aabb)
        {
            aabb.LowerBound = new Vector2(float.MaxValue);
            aabb.UpperBound = new Vector2(float.MinValue);
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 p = MathUtils.Mul(ref transform, Vertices[i]);
                aabb.LowerBound = Vector2.Min(aabb.LowerBound, p);
                aabb.UpperBound = Vector2.Max(aabb.UpperBound, p);
            }
        }

        internal override bool TestPoint(ref Transform transform, ref Vector2 point)
        {
            Vector2 local = MathUtils.MulT(ref transform, point);
            for (int i = 0; i < Vertices.Count; i++)
            {
                if (Vector2.Dot(Normals[i], local - Vertices[i]) > 0)
                {
                    return false;
                }
            }
            return Vertices.Count > 2;
        }

        internal override bool RayCast(out RayCastOutput output, ref RayCastInput input, ref Transform transform)
        {
            output = new RayCastOutput();
            Vector2 p1 = MathUtils.MulT(ref transform, input.Point1);
            Vector2 d = MathUtils.MulT(ref transform.R, input.Point2 - input.Point1);
            float lower = 0;
            float upper = input.MaxFraction;
            int index = -1;
            for (int i = 0; i < Vertices.Count; i++)
            {
                float numerator = Vector2.Dot(Normals[i], Vertices[i] - p1);
                float denominator = Vector2.Dot(Normals[i], d);
                if (denominator == 0)
                {
                    if (numerator < 0)
                    {
                        return false;
                    }
                }
                else if (denominator < 0 && numerator < lower * denominator)
                {
                    // The ray enters this half-plane.
                    lower = numerator / denominator;
                    index = i;
                }
                else if (denominator > 0 && numerator < upper * denominator)
                {
                    // The ray leaves this half-plane.
                    upper = numerator / denominator;
                }
                if (upper < lower)
                {
                    return false;
                }
            }
            if (index < 0)
            {
                return false;
            }
            output.Fraction = lower;
            output.Normal = MathUtils.Mul(ref transform.R, Normals[index]);
            return true;
        }

        internal override float FurthestDistanceFrom(Vector2 localPoint)
        {
            float furthest = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                furthest = Math.Max(furthest, Vector2.Distance(Vertices[i], localPoint));
            }
            return furthest;
        }
    }
}
