// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// Two fixtures whose bounds meet. Its manifold may hold points that are still a little apart; only points
    /// within <see cref="TouchingDistance"/> count as touching.
    /// </summary>
    internal class Contact
    {
        internal const float TouchingDistance = 2 * Settings.LinearSlop;

        public Fixture FixtureA;
        public Fixture FixtureB;

        internal Manifold Manifold;
        internal ContactEdge NodeA;
        internal ContactEdge NodeB;
        internal float Friction;

        /// <summary>The step in which the broadphase last found the pair.</summary>
        internal int Stamp;

        internal Contact(Fixture a, Fixture b)
        {
            FixtureA = a;
            FixtureB = b;
            Friction = (float)System.Math.Sqrt(a.Friction * b.Friction);
            NodeA = new ContactEdge { Contact = this, Other = b.Body };
            NodeB = new ContactEdge { Contact = this, Other = a.Body };
        }

        /// <summary>Builds the manifold again, carrying the impulses of points that persist.</summary>
        internal void Update(float maxSeparation)
        {
            Manifold old = Manifold;
            Friction = (float)System.Math.Sqrt(FixtureA.Friction * FixtureB.Friction);
            Narrowphase.Collide(FixtureA.Shape, ref FixtureA.Body.Xf, FixtureA.InternalEdges,
                FixtureB.Shape, ref FixtureB.Body.Xf, FixtureB.InternalEdges, maxSeparation, out Manifold);
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                ManifoldPoint point = Manifold.Points[i];
                for (int j = 0; j < old.PointCount; j++)
                {
                    if (old.Points[j].Id.Key == point.Id.Key)
                    {
                        point.NormalImpulse = old.Points[j].NormalImpulse;
                        point.TangentImpulse = old.Points[j].TangentImpulse;
                        break;
                    }
                }
                Manifold.Points[i] = point;
            }
        }

        internal void Evaluate(int index, out Vector2 normal, out Vector2 point, out float separation)
        {
            Narrowphase.Evaluate(ref Manifold, index, ref FixtureA.Body.Xf, FixtureA.Shape.Radius,
                ref FixtureB.Body.Xf, FixtureB.Shape.Radius, out normal, out point, out separation);
        }

        public bool IsTouching()
        {
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                Vector2 normal, point;
                float separation;
                Evaluate(i, out normal, out point, out separation);
                if (separation <= TouchingDistance)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The normal (from A to B) and the touching points in world coordinates; points that are not touching
        /// are left at zero.
        /// </summary>
        public void GetWorldManifold(out Vector2 normal, out FixedArray2<Vector2> points)
        {
            normal = Vector2.Zero;
            points = new FixedArray2<Vector2>();
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                Vector2 n, point;
                float separation;
                Evaluate(i, out n, out point, out separation);
                if (separation <= TouchingDistance)
                {
                    normal = n;
                    points[i] = point;
                }
            }
        }
    }
}
