// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System.Threading;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// A shape attached to a body, with its friction and collision filter.
    /// </summary>
    internal class Fixture
    {
        private static int lastFixtureId;

        public Body Body;
        public Shape Shape;
        public float Friction;
        public CollisionFilter CollisionFilter;

        /// <summary>Names the fixture for collision filters; a copy in another world may take the original's id.</summary>
        public int FixtureId;

        /// <summary>The shape's bounds at the body's transform.</summary>
        internal AABB AABB;

        /// <summary>The bounds grown by this step's motion, for finding contacts.</summary>
        internal AABB FatAABB;

        /// <summary>Per edge: true where the edge is shared with another piece of the same body.</summary>
        internal bool[] InternalEdges;

        internal int Stamp;

        internal Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
            Friction = 0.2f;
            CollisionFilter = new CollisionFilter();
            FixtureId = Interlocked.Increment(ref lastFixtureId);
            Synchronize();
        }

        public void GetAABB(out AABB aabb, int childIndex)
        {
            aabb = AABB;
        }

        public bool RayCast(out RayCastOutput output, ref RayCastInput input, int childIndex)
        {
            return Shape.RayCast(out output, ref input, ref Body.Xf);
        }

        internal void Synchronize()
        {
            Shape.ComputeAABB(ref Body.Xf, out AABB);
        }

        /// <summary>Marks the polygon edges that this fixture and another one of the same body share.</summary>
        internal void FindSharedEdges(Fixture other)
        {
            PolygonShape mine = Shape as PolygonShape;
            PolygonShape theirs = other.Shape as PolygonShape;
            if (mine == null || theirs == null)
            {
                return;
            }
            int n = mine.Vertices.Count;
            int m = theirs.Vertices.Count;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = mine.Vertices[i];
                Vector2 b = mine.Vertices[(i + 1) % n];
                for (int j = 0; j < m; j++)
                {
                    if (Vector2.DistanceSquared(theirs.Vertices[j], b) < 1e-4f
                        && Vector2.DistanceSquared(theirs.Vertices[(j + 1) % m], a) < 1e-4f)
                    {
                        InternalEdges = InternalEdges ?? new bool[n];
                        other.InternalEdges = other.InternalEdges ?? new bool[m];
                        InternalEdges[i] = true;
                        other.InternalEdges[j] = true;
                    }
                }
            }
        }
    }
}
