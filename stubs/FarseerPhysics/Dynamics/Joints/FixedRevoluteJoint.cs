// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Pins a point of a body to a fixed point of the world.
    /// </summary>
    internal class FixedRevoluteJoint : RevoluteJoint
    {
        public FixedRevoluteJoint(Body body, Vector2 bodyAnchor, Vector2 worldAnchor)
            : base(body, null, bodyAnchor, worldAnchor)
        {
        }
    }
}
