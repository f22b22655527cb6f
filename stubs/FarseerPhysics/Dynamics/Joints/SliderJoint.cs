// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Keeps the distance between a point of body A and a point of body B within [MinLength, MaxLength].
    /// </summary>
    internal class SliderJoint : GameJoint
    {
        public Vector2 LocalAnchorA;
        public Vector2 LocalAnchorB;
        public float MinLength;
        public float MaxLength;

        private Vector2 rA;
        private Vector2 rB;
        private Vector2 axis;
        private float length;
        private float mass;
        private float lowerImpulse;
        private float upperImpulse;

        public SliderJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB, float minLength, float maxLength)
            : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            MinLength = minLength;
            MaxLength = maxLength;
        }

        /// <summary>Arms, the unit axis from A's anchor to B's, the distance and the mass along the axis.</summary>
        private void Measure()
        {
            rA = MathUtils.Mul(ref BodyA.Xf.R, LocalAnchorA - BodyA.Sweep.LocalCenter);
            rB = MathUtils.Mul(ref BodyB.Xf.R, LocalAnchorB - BodyB.Sweep.LocalCenter);
            Vector2 d = BodyB.Sweep.C + rB - BodyA.Sweep.C - rA;
            length = d.Length();
            axis = length > 1e-6f ? d / length : Vector2.UnitY;
            float crA = MathUtils.Cross(rA, axis);
            float crB = MathUtils.Cross(rB, axis);
            float k = BodyA.InvMass + BodyB.InvMass + BodyA.InvI * crA * crA + BodyB.InvI * crB * crB;
            mass = k > 0 ? 1f / k : 0;
        }

        private void Apply(float impulse)
        {
            Vector2 p = impulse * axis;
            BodyA.LinearVelocityInternal -= BodyA.InvMass * p;
            BodyA.AngularVelocityInternal -= BodyA.InvI * MathUtils.Cross(rA, p);
            BodyB.LinearVelocityInternal += BodyB.InvMass * p;
            BodyB.AngularVelocityInternal += BodyB.InvI * MathUtils.Cross(rB, p);
        }

        internal override void InitVelocityConstraints(ref TimeStep step)
        {
            Measure();
            lowerImpulse *= step.dtRatio;
            upperImpulse *= step.dtRatio;
            Apply(lowerImpulse - upperImpulse);
        }

        internal override void SolveVelocityConstraints(ref TimeStep step)
        {
            // Lower bound: the anchors may close in only as fast as the room left allows.
            float speed = Vector2.Dot(axis, BodyB.LinearVelocityInternal + MathUtils.Cross(BodyB.AngularVelocityInternal, rB)
                - BodyA.LinearVelocityInternal - MathUtils.Cross(BodyA.AngularVelocityInternal, rA));
            float room = Math.Max(length - MinLength, 0) * step.inv_dt;
            float newImpulse = Math.Max(lowerImpulse - mass * (speed + room), 0);
            Apply(newImpulse - lowerImpulse);
            lowerImpulse = newImpulse;

            // Upper bound: likewise for moving apart.
            speed = Vector2.Dot(axis, BodyB.LinearVelocityInternal + MathUtils.Cross(BodyB.AngularVelocityInternal, rB)
                - BodyA.LinearVelocityInternal - MathUtils.Cross(BodyA.AngularVelocityInternal, rA));
            room = Math.Max(MaxLength - length, 0) * step.inv_dt;
            newImpulse = Math.Max(upperImpulse - mass * (room - speed), 0);
            Apply(-(newImpulse - upperImpulse));
            upperImpulse = newImpulse;
        }

        internal override bool SolvePositionConstraints()
        {
            Measure();
            float error = length < MinLength ? length - MinLength : length > MaxLength ? length - MaxLength : 0;
            if (error == 0)
            {
                return true;
            }
            float impulse = -mass * MathHelper.Clamp(error, -Settings.MaxLinearCorrection, Settings.MaxLinearCorrection);
            Vector2 p = impulse * axis;
            BodyA.MoveBy(-BodyA.InvMass * p, -BodyA.InvI * MathUtils.Cross(rA, p));
            BodyB.MoveBy(BodyB.InvMass * p, BodyB.InvI * MathUtils.Cross(rB, p));
            return Math.Abs(error) <= Settings.LinearSlop;
        }
    }
}
