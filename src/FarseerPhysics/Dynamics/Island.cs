using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Callback receiving a single body; it returns nothing.
    /// </summary>
    internal delegate void BodyDelegate(Body body);

    /// <summary>
    /// Callback receiving a single joint; it returns nothing.
    /// </summary>
    internal delegate void JointDelegate(GameJoint joint);

    /// <summary>
    /// This delegate is used for broadphase callbacks.
    /// </summary>
    /// <param name="proxyA">The proxy A.</param>
    /// <param name="proxyB">The proxy B.</param>
    internal delegate void BroadphaseDelegate(ref FixtureProxy proxyA, ref FixtureProxy proxyB);
}
