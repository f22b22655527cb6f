/*
 * Saves and restores a physics body's state for time backtracking, using two stacks of snapshots:
 * one for position, rotation and velocities, and one for force and torque. Push, from the physics
 * update, adds a snapshot to each stack only when the body differs from that stack's top, stamped
 * with GameClock.BacktrackNow. PopAndSet moves every snapshot newer than BacktrackNow to that
 * stack's trash list for reuse, then applies the newest remaining one to the body. Clear moves all
 * snapshots to trash.
 */
using System;
using System.Linq;
using FarseerPhysics.Dynamics;

namespace TheBridge.Clock
{
    class BrokenClockHandBacktrackStateManager : IBacktrackStateManager
    {
        /// <summary>
        /// Newest snapshot first; each Next points to an older one, so TimeStamp falls along the
        /// list.
        /// </summary>
        public GenericDBCommonState CommonStates;
        public GenericDBCommonState CommonTrash;

        public BrokenClockHandUncommonState UncommonStates;
        public BrokenClockHandUncommonState UncommonTrash;

        public Body body;

        /// <summary>
        /// No trash states are created here, so the first pushes allocate new state objects.
        /// </summary>
        public BrokenClockHandBacktrackStateManager(Body body)
        {
            this.body = body;
        }

        /// <summary>
        /// Moves all states to the trash. Called whenever the game clock is restarted.
        /// </summary>
        public void Clear()
        {
            // Move all existing states to the trash.
            while (this.CommonStates != null)
            {
                // Each pass unlinks the stack's head and prepends it to the trash list; trash
                // entries are reset before reuse, so their order does not matter.
                GenericDBCommonState newTrash = this.CommonTrash;
                this.CommonTrash = this.CommonStates;
                this.CommonStates = this.CommonStates.Next;
                this.CommonTrash.Next = newTrash;
            }
            while (this.UncommonStates != null)
            {
                BrokenClockHandUncommonState newTrash = this.UncommonTrash;
                this.UncommonTrash = this.UncommonStates;
                this.UncommonStates = this.UncommonStates.Next;
                this.UncommonTrash.Next = newTrash;
            }
        }

        /// <summary>
        /// Pushes a backtrack state onto the stack, based off of the current state of the <see cref="FarseerPhysics.Dynamics.Body"/>.
        /// Called from the physics update.
        /// </summary>
        public void Push()
        {
            // Skipped when the top matches the body within GenericDBCommonState.Equals's
            // thresholds (such as 2 units of position or 0.01 of rotation), so a resting body adds
            // nothing; a body that has just stopped still gets recorded.
            if (this.CommonStates == null || !this.CommonStates.Equals(this.body))
            {
                GenericDBCommonState newState = null;

                if (this.CommonTrash != null) // Should almost alwy go into this if statement.
                {
                    newState = this.CommonTrash;
                    this.CommonTrash = this.CommonTrash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new GenericDBCommonState();
                }

                newState.Reset(this.body.Position, this.body.Rotation, this.body.LinearVelocity, this.body.AngularVelocity);
                GenericDBCommonState nextState = this.CommonStates;
                this.CommonStates = newState;
                this.CommonStates.Next = nextState;
            }
            // Force and torque are compared exactly, so any change pushes a new snapshot.
            if (this.UncommonStates == null || !this.UncommonStates.Equals(this.body))
            {
                BrokenClockHandUncommonState newState = null;

                if (this.UncommonTrash != null) // Should almost alwy go into this if statement.
                {
                    newState = this.UncommonTrash;
                    this.UncommonTrash = this.UncommonTrash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new BrokenClockHandUncommonState();
                }

                newState.Reset(this.body.Force, this.body.Torque);
                BrokenClockHandUncommonState nextState = this.UncommonStates;
                this.UncommonStates = newState;
                this.UncommonStates.Next = nextState;
            }
        }

        /// <summary>
        /// Pops off the uppermost state on the state stack and applies it to the <see cref="FarseerPhysics.Dynamics.Body"/>.
        /// Called whenever it's time to backtrack, in the game's draw update.
        /// </summary>
        public void PopAndSet()
        {
            bool splice = false;
            GenericDBCommonState spliceState = null;
            // Pops states stamped later than BacktrackNow; with top stamps 500, 400, 300 and
            // BacktrackNow 350, the 500 and 400 states go to trash and 300 becomes the top.
            while (this.CommonStates != null && this.CommonStates.TimeStamp > GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.CommonStates;
                this.CommonStates = this.CommonStates.Next;
                spliceState.Next = this.CommonTrash;
                this.CommonTrash = spliceState;
            }

            // The surviving top is applied but kept, so it stays the base for later pushes and
            // repeated backtracks. If the loop emptied the stack, spliceState is the oldest popped
            // state and is still applied.
            if (this.CommonStates != null && this.CommonStates.TimeStamp <= GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.CommonStates;
            }

            if (splice)
            {
                this.body.Position = spliceState.Position;
                this.body.Rotation = spliceState.Rotation;
                this.body.LinearVelocity = spliceState.LinearVelocity;
                this.body.AngularVelocity = spliceState.AngularVelocity;
            }

            // The force and torque stack is handled the same way but on its own, since its
            // timestamps need not match the other stack's.
            bool otherSplice = false;
            BrokenClockHandUncommonState otherSpliceState = null;
            while (this.UncommonStates != null && this.UncommonStates.TimeStamp > GameClock.BacktrackNow)
            {
                otherSplice = true;
                otherSpliceState = this.UncommonStates;
                this.UncommonStates = this.UncommonStates.Next;
                otherSpliceState.Next = this.UncommonTrash;
                this.UncommonTrash = otherSpliceState;
            }

            if (this.UncommonStates != null && this.UncommonStates.TimeStamp <= GameClock.BacktrackNow)
            {
                otherSplice = true;
                otherSpliceState = this.UncommonStates;
            }

            if (otherSplice)
            {
                this.body.Force = otherSpliceState.Force;
                this.body.Torque = otherSpliceState.Torque;
            }
        }
    }
}
