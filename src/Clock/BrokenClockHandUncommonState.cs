using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace TheBridge.Clock
{
    /// <summary>
    /// Holds a body's force and torque for one point in game time. Instances form a singly linked
    /// list through Next.
    /// </summary>
    class BrokenClockHandUncommonState
    {
        /// <summary>
        /// Pointer to the next state in the linked list.
        /// </summary>
        public BrokenClockHandUncommonState Next;

        /// <summary>
        /// The game time at which this state occurred, in ticks.
        /// </summary>
        public long TimeStamp;

        public Vector2 Force;
        public float Torque;

        /// <summary>
        /// Resets the state with the specified parameters.
        /// </summary>
        /// <param name="force">The force on the object.</param>
        /// <param name="torque">The torque on the object.</param>
        public void Reset(Vector2 force, float torque)
        {
            this.TimeStamp = GameClock.BacktrackNow;
            this.Force = force;
            this.Torque = torque;
        }

        /// <summary>
        /// Determines whether the state is the same as the state of the specified <see cref="FarseerPhysics.Dynamics.Body"/>.
        /// If the state matches the object's, it is unnecessary to store the state.
        /// </summary>
        /// <param name="body">The <see cref="FarseerPhysics.Dynamics.Body"/> whose properties are used for the comparison.</param>
        /// <returns></returns>
        public bool Equals(Body body)
        {
            // Unlike the other states, this comparison has no tolerance. Any change in force or
            // torque, however small, makes the state differ, and so it gets stored.
            return this.Force.Equals(body.Force) && this.Torque == body.Torque;
        }
    }
}
