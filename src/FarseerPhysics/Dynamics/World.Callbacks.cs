/*
 * Declares contact callbacks: the begin handler returns a bool to its caller, the end handler
 * returns nothing.
 */
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using RaycastCallbackData = FarseerPhysics.Collision.RaycastCallbackData;

namespace FarseerPhysics.Dynamics
{
    internal delegate bool BeginContactDelegate(Contact contact);

    internal delegate void EndContactDelegate(Contact contact);
}
