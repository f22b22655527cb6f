// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    internal struct ContactConstraintPoint
    {
        /// <summary>From each body's centre of mass to the point.</summary>
        public Vector2 rA;
        public Vector2 rB;
        public float NormalMass;
        public float TangentMass;

        /// <summary>How fast the bodies may still close the gap between them (0 once touching).</summary>
        public float VelocityBias;
        public float NormalImpulse;
        public float TangentImpulse;
    }
}
