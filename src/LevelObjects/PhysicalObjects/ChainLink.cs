/*
 * Holds the per-link state of a chain of physics bodies: the body, its revolute joint, its
 * starting pose and the bend angle at this link. Reset puts the link back to that pose, and
 * CalculateAngleAndStorePreviousValues is called with the two neighbouring links to update the
 * angle.
 */
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics;
using TheBridge.LevelObjects.Gravity;
using TheBridge.Mathematics;
using Microsoft.Xna.Framework;
using TheBridge.Clock;

namespace TheBridge.LevelObjects.PhysicalObjects
{
    struct ChainLink
    {
        public float Angle;
        public Body Body;
        public EscherianTriggerRegion EscherianTriggerRegion;
        public Vector3 InitialJointImpulse;
        public Vector2 InitialPosition;
        public float InitialRotation;
        public RevoluteJoint Joint;
        public float LayerDepth;
        public float PreviousAngle;
        public ChainBodyBacktrackStateManager PreviousStates;
        public Vector2 PreviousVelocity;

        /// <summary>
        /// Puts the body back at its initial pose with all motion and force zeroed, and clears the
        /// backtrack history. The joint impulse is restored only when a joint exists.
        /// </summary>
        public void Reset()
        {
            EscherianTriggerRegion = null;
            Body.Position = InitialPosition;
            Body.Rotation = InitialRotation;
            Body.LinearVelocity = Vector2.Zero;
            Body.Force = Vector2.Zero;
            Body.AngularVelocity = 0;
            Body.Torque = 0;
            Angle = 0;
            PreviousAngle = 0;
            if (Joint != null)
            {
                Joint._impulse = InitialJointImpulse;
            }
            PreviousStates.Clear();
        }

        public void ResetPreviousAngleAfterBacktrack()
        {
            PreviousAngle = Angle;
        }

        /// <summary>
        /// Angle is the difference between the directions from each neighbour to this link. The old
        /// velocity and angle are saved first so the previous step's values stay available.
        /// </summary>
        public void CalculateAngleAndStorePreviousValues(ref ChainLink previous, ref ChainLink next)
        {
            PreviousVelocity = Body.LinearVelocity;
            PreviousAngle = Angle;
            Angle = RotationHelper.AngleDifference(Body.Position - previous.Body.Position, Body.Position - next.Body.Position);
            // An angle of zero counts as unset, as it is after Reset, so the first call reports no
            // jump from zero.
            if (PreviousAngle == 0) PreviousAngle = Angle;
        }
    }
}
