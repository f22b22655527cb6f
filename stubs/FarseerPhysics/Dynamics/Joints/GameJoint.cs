// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// A constraint between two bodies (or one body and a fixed world point, when <see cref="BodyB"/> is null).
    /// </summary>
    internal abstract class GameJoint
    {
        public Body BodyA;
        public Body BodyB;

        /// <summary>Whether the joined bodies still collide with each other.</summary>
        public bool CollideConnected;

        protected GameJoint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
        }

        /// <summary>Joints with a disabled body are skipped.</summary>
        internal bool IsActive
        {
            get { return BodyA.Enabled && (BodyB == null || BodyB.Enabled); }
        }

        internal abstract void InitVelocityConstraints(ref TimeStep step);

        internal abstract void SolveVelocityConstraints(ref TimeStep step);

        /// <summary>Moves the bodies to meet the constraint; returns true when the error left is small.</summary>
        internal abstract bool SolvePositionConstraints();
    }
}
