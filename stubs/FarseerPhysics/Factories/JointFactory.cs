// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    internal static class JointFactory
    {
        /// <summary>Pins <paramref name="bodyAnchor"/> (body frame) to <paramref name="worldAnchor"/> and adds the joint.</summary>
        public static FixedRevoluteJoint CreateFixedRevoluteJoint(World world, Body body, Vector2 bodyAnchor, Vector2 worldAnchor)
        {
            FixedRevoluteJoint joint = new FixedRevoluteJoint(body, bodyAnchor, worldAnchor);
            world.AddJoint(joint);
            return joint;
        }
    }
}
