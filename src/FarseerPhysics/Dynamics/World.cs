using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Levels;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// This is called after a contact is updated. This allows you to inspect a
    /// contact before it goes to the solver. If you are careful, you can modify the
    /// contact manifold (for example to disable contact).
    /// A copy of the old manifold is provided so that you can detect changes.
    /// Note: this is called only for awake bodies.
    /// Note: this is called even when the number of contact points is zero.
    /// Note: this is not called for sensors.
    /// Note: if you set the number of contact points to zero, you will not
    /// get an EndContact callback. However, you may get a BeginContact callback
    /// the next step.
    /// </summary>
    internal delegate void PreSolveDelegate(Contact contact, ref Manifold oldManifold);

    /// <summary>
    /// This lets you inspect a contact after the solver is finished.
    /// This is useful for inspecting impulses.
    /// Note: the contact manifold does not include time of impact impulses, which can be
    /// arbitrarily large if the sub-step is small. Hence the impulse is provided explicitly
    /// in a separate data structure.
    /// Note: this is only called for contacts that are touching, solid, and awake.
    /// </summary>
    internal delegate void PostSolveDelegate(Contact contact, ContactConstraint impulse);
}
