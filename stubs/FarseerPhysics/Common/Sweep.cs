// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// Where a body's centre of mass is and how it is turned; the body integrates these.
    /// </summary>
    internal struct Sweep
    {
        /// <summary>Centre of mass in the body's own frame.</summary>
        public Vector2 LocalCenter;

        /// <summary>Centre of mass in the world.</summary>
        public Vector2 C;

        /// <summary>Angle in radians, never wrapped.</summary>
        public float A;
    }
}
