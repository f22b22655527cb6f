using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

namespace TheBridge.Clock
{
    /// <summary>
    /// The frequently changing part of the state of a generic dynamic body.
    /// </summary>
    class GenericDBCommonState
    {
        /// <summary>
        /// Pointer to the next state in the linked list.
        /// </summary>
        public GenericDBCommonState Next;

        /// <summary>
        /// The game time at which this state occurred, in ticks.
        /// </summary>
        public long TimeStamp;

        /// <summary>
        /// The position of the corresponding object's body.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The rotation of the corresponding object's body.
        /// </summary>
        public float Rotation;

        /// <summary>
        /// The linear velocity of the corresponding object's body.
        /// </summary>
        public Vector2 LinearVelocity;

        /// <summary>
        /// The angular velocity of the corresponding dynamic object's body.
        /// </summary>
        public float AngularVelocity;

        /// <summary>
        /// Resets the state with the specified parameters.
        /// </summary>
        /// <param name="position">The position of the object.</param>
        /// <param name="rotation">The rotation of the object.</param>
        /// <param name="linearVelocity">The linear velocity of the corresponding object.</param>
        /// <param name="angularVelocity">The angular velocity of the corresponding object.</param>
        public void Reset(Vector2 position, float rotation, Vector2 linearVelocity, float angularVelocity)
        {
            // TimeStamp is taken from the clock at call time, not passed in. Next is left as it
            // was.
            this.TimeStamp = GameClock.BacktrackNow;
            this.Position = position;
            this.Rotation = rotation;
            this.LinearVelocity = linearVelocity;
            this.AngularVelocity = angularVelocity;
        }

        /// <summary>
        /// Determines whether the state is the same as the state of the specified <see cref="FarseerPhysics.Dynamics.Body"/>, within a tight threshold.
        /// If the state matches the object's, it is unnecessary to store the state.
        /// </summary>
        /// <param name="body">The <see cref="FarseerPhysics.Dynamics.Body"/> whose properties are used for the comparison.</param>
        /// <returns></returns>
        public bool Equals(Body body)
        {
            // Position may differ by under 2 units per axis, rotation by under 0.01, and linear
            // velocity by under 60 per axis. Angular velocity may differ by under 0.2. For
            // example, stored position (100, 50) against the body at (101.5, 50) counts as equal.
            // The last clause reports a difference when the body's velocity is exactly zero and
            // the stored one is not. A stored (30, 0) against (0, 0) is within 60 but returns
            // false, so coming to rest is always recorded.
            return
                (Math.Abs(this.Position.X - body.Position.X) < 2f) &&
                (Math.Abs(this.Position.Y - body.Position.Y) < 2f) &&
                (Math.Abs(this.Rotation - body.Rotation) < 0.01f) &&
                (Math.Abs(this.LinearVelocity.X - body.LinearVelocity.X) < 60f) &&
                (Math.Abs(this.LinearVelocity.Y - body.LinearVelocity.Y) < 60f) &&
                (Math.Abs(this.AngularVelocity - body.AngularVelocity) < 0.2f) &&
                !(body.LinearVelocity.Equals(Vector2.Zero) && !(this.LinearVelocity.Equals(Vector2.Zero)));
        }
    }
}
