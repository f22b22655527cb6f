using System;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;
using RaycastCallbackData = FarseerPhysics.Collision.RaycastCallbackData;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// This proxy is used internally to connect shape children to the broad-phase.
    /// </summary>
    internal struct FixtureProxy
    {
        /// <summary>
        /// Ties one child of a fixture's shape to a broad-phase entry, identified by ProxyId.
        /// </summary>
        public AABB AABB;
        public int ChildIndex;
        public Fixture Fixture;
        public int ProxyId;
    }

    /// <summary>
    /// You can filter which fixtures you want to collide with by setting the bits on the
    /// category. For collision to occur, both fixtures must agree on the categories.
    /// </summary>
    [Flags]
    internal enum Category
    {
        /// <summary>
        /// No category assigned to this fixture.
        /// </summary>
        None = 0,
        /// <summary>
        /// Default category
        /// </summary>
        Cat1 = 1,
        /// <summary>
        /// All categories
        /// </summary>
        All = Int32.MaxValue
    }

    /// <summary>
    /// Same signature as BeforeCollisionEventHandler: takes both fixtures and returns a bool.
    /// </summary>
    internal delegate bool CollisionFilterDelegate(Fixture fixtureA, Fixture fixtureB);

    internal delegate void FixtureDelegate(Fixture fixture);
}
