// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Pins a point of body A to a point of body B; the bodies turn freely about it. Without a body B the
    /// second anchor is a fixed world point.
    /// </summary>
    internal class RevoluteJoint : GameJoint
    {
        public Vector2 LocalAnchorA;

        /// <summary>In B's frame, or in the world when there is no body B.</summary>
        public Vector2 LocalAnchorB;

        /// <summary>The accumulated impulse (X, Y), kept between steps to warm-start; Z is unused.</summary>
        public Vector3 _impulse;

        private Vector2 rA;
        private Vector2 rB;

        public RevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
            : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
        }

        private float InvMassB
        {
            get { return BodyB == null ? 0 : BodyB.InvMass; }
        }

        private float InvIB
        {
            get { return BodyB == null ? 0 : BodyB.InvI; }
        }

        /// <summary>Arms from the centres of mass to the anchors; for a world anchor rB is the point itself.</summary>
        private void ComputeArms()
        {
            rA = MathUtils.Mul(ref BodyA.Xf.R, LocalAnchorA - BodyA.Sweep.LocalCenter);
            rB = BodyB == null ? Vector2.Zero : MathUtils.Mul(ref BodyB.Xf.R, LocalAnchorB - BodyB.Sweep.LocalCenter);
        }

        private Vector2 AnchorB
        {
            get { return BodyB == null ? LocalAnchorB : BodyB.Sweep.C + rB; }
        }

        /// <summary>Solves K * impulse = -error for the 2-by-2 point constraint; false when nothing can move.</summary>
        private bool Solve(Vector2 error, out Vector2 impulse)
        {
            float mA = BodyA.InvMass, iA = BodyA.InvI, mB = InvMassB, iB = InvIB;
            float k11 = mA + mB + iA * rA.Y * rA.Y + iB * rB.Y * rB.Y;
            float k12 = -iA * rA.X * rA.Y - iB * rB.X * rB.Y;
            float k22 = mA + mB + iA * rA.X * rA.X + iB * rB.X * rB.X;
            float det = k11 * k22 - k12 * k12;
            if (det == 0)
            {
                impulse = Vector2.Zero;
                return false;
            }
            det = 1f / det;
            impulse = new Vector2(-det * (k22 * error.X - k12 * error.Y), -det * (k11 * error.Y - k12 * error.X));
            return true;
        }

        private void Apply(Vector2 impulse)
        {
            BodyA.LinearVelocityInternal -= BodyA.InvMass * impulse;
            BodyA.AngularVelocityInternal -= BodyA.InvI * MathUtils.Cross(rA, impulse);
            if (BodyB != null)
            {
                BodyB.LinearVelocityInternal += BodyB.InvMass * impulse;
                BodyB.AngularVelocityInternal += BodyB.InvI * MathUtils.Cross(rB, impulse);
            }
        }

        internal override void InitVelocityConstraints(ref TimeStep step)
        {
            ComputeArms();
            _impulse.X *= step.dtRatio;
            _impulse.Y *= step.dtRatio;
            Apply(new Vector2(_impulse.X, _impulse.Y));
        }

        internal override void SolveVelocityConstraints(ref TimeStep step)
        {
            Vector2 velocityB = BodyB == null ? Vector2.Zero
                : BodyB.LinearVelocityInternal + MathUtils.Cross(BodyB.AngularVelocityInternal, rB);
            Vector2 velocityA = BodyA.LinearVelocityInternal + MathUtils.Cross(BodyA.AngularVelocityInternal, rA);
            Vector2 impulse;
            if (Solve(velocityB - velocityA, out impulse))
            {
                _impulse.X += impulse.X;
                _impulse.Y += impulse.Y;
                Apply(impulse);
            }
        }

        internal override bool SolvePositionConstraints()
        {
            ComputeArms();
            Vector2 error = AnchorB - (BodyA.Sweep.C + rA);
            Vector2 impulse;
            if (Solve(error, out impulse))
            {
                BodyA.MoveBy(-BodyA.InvMass * impulse, -BodyA.InvI * MathUtils.Cross(rA, impulse));
                if (BodyB != null)
                {
                    BodyB.MoveBy(BodyB.InvMass * impulse, BodyB.InvI * MathUtils.Cross(rB, impulse));
                }
            }
            return error.Length() <= Settings.LinearSlop;
        }
    }
}
