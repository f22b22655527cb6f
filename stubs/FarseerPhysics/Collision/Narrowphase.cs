// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Builds the contact manifold of two convex shapes, including points that are still apart by up to
    /// <c>maxSeparation</c> (so the solver can stop fast bodies before they pass through).
    /// Manifold layout:
    /// Circles: LocalPoint is a point of A (A's frame), Points[0].LocalPoint a point of B (B's frame);
    /// FaceA: LocalNormal and LocalPoint give a face of A, Points[i].LocalPoint are points of B;
    /// FaceB: the same with A and B swapped. Shape radii are added on top.
    /// </summary>
    internal static class Narrowphase
    {
        public static void Collide(Shape shapeA, ref Transform xfA, bool[] internalA, Shape shapeB, ref Transform xfB, bool[] internalB,
            float maxSeparation, out Manifold manifold)
        {
            manifold = new Manifold();
            PolygonShape polyA = shapeA as PolygonShape;
            PolygonShape polyB = shapeB as PolygonShape;
            // Only polygons and circles are told apart here. Farseer also has edge and chain
            // shapes with their own collision routines, and any other shape paired with a polygon
            // fails the CircleShape cast and throws InvalidCastException.
            if (polyA != null && polyB != null)
            {
                CollidePolygons(polyA, ref xfA, internalA, polyB, ref xfB, internalB, maxSeparation, ref manifold);
            }
            else if (polyA != null)
            {
                CollidePolygonAndCircle(polyA, ref xfA, internalA, (CircleShape)shapeB, ref xfB, maxSeparation, false, ref manifold);
            }
            else if (polyB != null)
            {
                CollidePolygonAndCircle(polyB, ref xfB, internalB, (CircleShape)shapeA, ref xfA, maxSeparation, true, ref manifold);
            }
            else
            {
                // Both circles are taken as centred on their bodies' origins, and the manifold's
                // local points are never set. Farseer's circle test instead uses each circle's own
                // centre offset and stores those offsets as the local points.
                Vector2 d = xfB.Position - xfA.Position;
                if (d.Length() - shapeA.Radius - shapeB.Radius <= maxSeparation)
                {
                    manifold.Type = ManifoldType.Circles;
                    manifold.PointCount = 1;
                }
            }
        }

        /// <summary>
        /// The world normal (from A to B), the midpoint between the surfaces and their separation (negative when
        /// overlapping) of manifold point <paramref name="index"/> at the given transforms.
        /// </summary>
        public static void Evaluate(ref Manifold manifold, int index, ref Transform xfA, float radiusA, ref Transform xfB, float radiusB,
            out Vector2 normal, out Vector2 point, out float separation)
        {
            Vector2 localPoint = manifold.Points[index].LocalPoint;
            switch (manifold.Type)
            {
                case ManifoldType.Circles:
                {
                    Vector2 pA = MathUtils.Mul(ref xfA, manifold.LocalPoint);
                    Vector2 pB = MathUtils.Mul(ref xfB, localPoint);
                    Vector2 d = pB - pA;
                    float distance = d.Length();
                    normal = distance > 1e-6f ? d / distance : Vector2.UnitY;
                    separation = distance - radiusA - radiusB;
                    point = pA + normal * (radiusA + 0.5f * separation);
                    break;
                }
                case ManifoldType.FaceA:
                {
                    normal = MathUtils.Mul(ref xfA.R, manifold.LocalNormal);
                    Vector2 plane = MathUtils.Mul(ref xfA, manifold.LocalPoint);
                    Vector2 clip = MathUtils.Mul(ref xfB, localPoint);
                    separation = Vector2.Dot(clip - plane, normal) - radiusA - radiusB;
                    point = clip - normal * (radiusB + 0.5f * separation);
                    break;
                }
                default:
                {
                    normal = MathUtils.Mul(ref xfB.R, manifold.LocalNormal);
                    Vector2 plane = MathUtils.Mul(ref xfB, manifold.LocalPoint);
                    Vector2 clip = MathUtils.Mul(ref xfA, localPoint);
                    separation = Vector2.Dot(clip - plane, normal) - radiusA - radiusB;
                    point = clip - normal * (radiusA + 0.5f * separation);
                    normal = -normal;
                    break;
                }
            }
        }

        private static void CollidePolygonAndCircle(PolygonShape polygon, ref Transform xfP, bool[] internalEdges, CircleShape circle, ref Transform xfC,
            float maxSeparation, bool polygonIsB, ref Manifold manifold)
        {
            // The circle's centre is taken at its body's origin, and the tests below use only the
            // circle's radius. Farseer instead transforms the circle's own position and adds the
            // polygon's radius to the circle's.
            Vector2 c = MathUtils.MulT(ref xfP, xfC.Position);
            Vertices v = polygon.Vertices;
            float best = float.MinValue;
            int face = 0;
            for (int i = 0; i < v.Count; i++)
            {
                float s = Vector2.Dot(polygon.Normals[i], c - v[i]);
                if (internalEdges != null && internalEdges[i])
                {
                    // A shared edge is no face, but a circle beyond it lies outside this piece.
                    if (s > circle.Radius)
                    {
                        return;
                    }
                    continue;
                }
                if (s > best)
                {
                    best = s;
                    face = i;
                }
            }
            if (best == float.MinValue || best > circle.Radius + maxSeparation)
            {
                return;
            }

            Vector2 v1 = v[face];
            Vector2 v2 = v[(face + 1) % v.Count];
            Vector2 corner = Vector2.Zero;
            bool atCorner = false;
            if (best > 0)
            {
                if (Vector2.Dot(c - v1, v2 - v1) <= 0)
                {
                    corner = v1;
                    atCorner = true;
                }
                else if (Vector2.Dot(c - v2, v1 - v2) <= 0)
                {
                    corner = v2;
                    atCorner = true;
                }
            }

            manifold.PointCount = 1;
            ManifoldPoint mp = new ManifoldPoint();
            mp.Id.Features.IndexA = (byte)face;
            if (atCorner)
            {
                if (Vector2.Distance(c, corner) - circle.Radius > maxSeparation)
                {
                    manifold.PointCount = 0;
                    return;
                }
                manifold.Type = ManifoldType.Circles;
                if (polygonIsB)
                {
                    manifold.LocalPoint = Vector2.Zero;
                    mp.LocalPoint = corner;
                }
                else
                {
                    manifold.LocalPoint = corner;
                    mp.LocalPoint = Vector2.Zero;
                }
                mp.Id.Features.TypeA = (byte)ContactFeatureType.Vertex;
            }
            else
            {
                manifold.Type = polygonIsB ? ManifoldType.FaceB : ManifoldType.FaceA;
                manifold.LocalNormal = polygon.Normals[face];
                manifold.LocalPoint = 0.5f * (v1 + v2);
                mp.LocalPoint = Vector2.Zero;
                mp.Id.Features.TypeA = (byte)ContactFeatureType.Face;
            }
            manifold.Points[0] = mp;
        }

        /// <summary>
        /// The face of <paramref name="a"/> along which b lies furthest out, and how far. Faces shared with another
        /// piece of the same body are inside the body's outline and are never used.
        /// </summary>
        private static float MaxSeparation(PolygonShape a, ref Transform xfA, bool[] internalEdges, PolygonShape b, ref Transform xfB, out int face)
        {
            float best = float.MinValue;
            face = 0;
            for (int i = 0; i < a.Vertices.Count; i++)
            {
                if (internalEdges != null && internalEdges[i])
                {
                    continue;
                }
                // Work in b's frame.
                Vector2 n = MathUtils.MulT(ref xfB.R, MathUtils.Mul(ref xfA.R, a.Normals[i]));
                Vector2 p = MathUtils.MulT(ref xfB, MathUtils.Mul(ref xfA, a.Vertices[i]));
                float deepest = float.MaxValue;
                for (int j = 0; j < b.Vertices.Count; j++)
                {
                    deepest = Math.Min(deepest, Vector2.Dot(n, b.Vertices[j] - p));
                }
                if (deepest > best)
                {
                    best = deepest;
                    face = i;
                }
            }
            return best;
        }

        private static void CollidePolygons(PolygonShape polyA, ref Transform xfA, bool[] internalA, PolygonShape polyB, ref Transform xfB,
            bool[] internalB, float maxSeparation, ref Manifold manifold)
        {
            int faceA, faceB;
            float separationA = MaxSeparation(polyA, ref xfA, internalA, polyB, ref xfB, out faceA);
            if (separationA > maxSeparation)
            {
                return;
            }
            float separationB = MaxSeparation(polyB, ref xfB, internalB, polyA, ref xfA, out faceB);
            if (separationB > maxSeparation || (separationA == float.MinValue && separationB == float.MinValue))
            {
                return;
            }

            // Prefer A's face unless B's is clearly better, so the choice does not flicker.
            bool flip = separationB > 0.98f * separationA + 0.1f * Settings.LinearSlop;
            PolygonShape reference = flip ? polyB : polyA;
            PolygonShape incident = flip ? polyA : polyB;
            Transform xfR = flip ? xfB : xfA;
            Transform xfI = flip ? xfA : xfB;
            int face = flip ? faceB : faceA;

            Vector2 normalLocal = reference.Normals[face];
            Vector2 normal = MathUtils.Mul(ref xfR.R, normalLocal);

            // The incident face is the one most opposed to the reference normal.
            Vector2 normalInIncident = MathUtils.MulT(ref xfI.R, normal);
            int incidentFace = 0;
            float mostOpposed = float.MaxValue;
            for (int i = 0; i < incident.Vertices.Count; i++)
            {
                float d = Vector2.Dot(incident.Normals[i], normalInIncident);
                if (d < mostOpposed)
                {
                    mostOpposed = d;
                    incidentFace = i;
                }
            }
            int incidentNext = (incidentFace + 1) % incident.Vertices.Count;
            Vector2 i1 = MathUtils.Mul(ref xfI, incident.Vertices[incidentFace]);
            Vector2 i2 = MathUtils.Mul(ref xfI, incident.Vertices[incidentNext]);

            Vector2 r1 = MathUtils.Mul(ref xfR, reference.Vertices[face]);
            Vector2 r2 = MathUtils.Mul(ref xfR, reference.Vertices[(face + 1) % reference.Vertices.Count]);
            Vector2 tangent = r2 - r1;
            if (tangent != Vector2.Zero)
            {
                tangent.Normalize();
            }

            // Clip the incident edge to the side planes of the reference face.
            Vector2 c1 = i1;
            Vector2 c2 = i2;
            byte id1 = (byte)incidentFace;
            byte id2 = (byte)incidentNext;
            // The side planes carry no shape radius, unlike Farseer, whose side offsets add the
            // sum of the two polygon radii.
            if (!ClipSegment(ref c1, ref c2, -tangent, -Vector2.Dot(tangent, r1)) ||
                !ClipSegment(ref c1, ref c2, tangent, Vector2.Dot(tangent, r2)))
            {
                return;
            }

            manifold.Type = flip ? ManifoldType.FaceB : ManifoldType.FaceA;
            manifold.LocalNormal = normalLocal;
            manifold.LocalPoint = 0.5f * (reference.Vertices[face] + reference.Vertices[(face + 1) % reference.Vertices.Count]);
            int count = 0;
            Vector2[] clipped = { c1, c2 };
            byte[] ids = { id1, id2 };
            for (int k = 0; k < 2; k++)
            {
                // A clipped point is kept by comparing it with maxSeparation alone, whereas
                // Farseer keeps one whose separation is within the sum of the two polygon radii.
                if (Vector2.Dot(normal, clipped[k] - r1) <= maxSeparation)
                {
                    ManifoldPoint mp = new ManifoldPoint();
                    mp.LocalPoint = MathUtils.MulT(ref xfI, clipped[k]);
                    mp.Id.Features.IndexA = (byte)face;
                    mp.Id.Features.IndexB = ids[k];
                    mp.Id.Features.TypeA = (byte)(flip ? 1 : 0);
                    mp.Id.Features.TypeB = (byte)k;
                    manifold.Points[count++] = mp;
                }
            }
            manifold.PointCount = count;
        }

        /// <summary>Keeps the part of the segment where dot(normal, p) &lt;= offset.</summary>
        private static bool ClipSegment(ref Vector2 p1, ref Vector2 p2, Vector2 normal, float offset)
        {
            float d1 = Vector2.Dot(normal, p1) - offset;
            float d2 = Vector2.Dot(normal, p2) - offset;
            if (d1 > 0 && d2 > 0)
            {
                return false;
            }
            if (d1 > 0)
            {
                p1 = p1 + (p2 - p1) * (d1 / (d1 - d2));
            }
            else if (d2 > 0)
            {
                p2 = p2 + (p1 - p2) * (d2 / (d2 - d1));
            }
            return true;
        }
    }
}
