using System;
using System.Linq;
using TheBridge.LevelObjects.SceneryObjects;

namespace TheBridge.Clock
{
    /// <summary>
    /// A backtrack state manager for TheBridge.LevelObjects.SceneryObjects.ClockBackground objects.
    /// </summary>
    class ClockBackgroundBacktrackStateManager : IBacktrackStateManager
    {
        /// <summary>
        /// The first, and most recent, state in the linked list of states.
        /// </summary>
        public ClockBackgroundBacktrackState States;

        /// <summary>
        /// The first state in the linked list of trash states.
        /// </summary>
        public ClockBackgroundBacktrackState Trash;

        /// <summary>
        /// The <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/> that this manager
        /// belongs to.
        /// </summary>
        public ClockBackground clockBackground;




        /// <summary>
        /// Creates a new instance of the <see cref="ClockBackgroundBacktrackStateManager"/> with
        /// the specified <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>.
        /// </summary>
        /// <param name="clockBackground"> The <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>
        /// that this manager belongs to.</param>
        public ClockBackgroundBacktrackStateManager(ClockBackground clockBackground)
        {
            // No trash pool is preallocated, so pushes allocate until popped states refill the
            // trash.
            this.clockBackground = clockBackground;
        }

        /// <summary>
        /// Moves all states to the trash. Called whenever the game clock is restarted.
        /// </summary>
        public void Clear()
        {
            // Move all existing states to the trash.
            while (this.States != null)
            {
                ClockBackgroundBacktrackState newTrash = this.Trash;
                this.Trash = this.States;
                this.States = this.States.Next;
                this.Trash.Next = newTrash;
            }
        }

        /// <summary>
        /// Pushes a backtrack state onto the stack, based off of the current state of the
        /// <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>. Called from the physics update.
        /// </summary>
        public void Push()
        {
            // An empty stack always gets a state. Otherwise a state is added only when the top
            // state's Equals reports no match with the clock background.
            if (this.States == null || !this.States.Equals(this.clockBackground))
            // Only handle the state if it differs from the state in the stack
            // by a noticable amount, or if it pops all the way to the bottom of the stack.
            {
                ClockBackgroundBacktrackState newState = null;

                if (this.Trash != null) // Should almost alwy go into this if statement.
                {
                    newState = this.Trash;
                    this.Trash = this.Trash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new ClockBackgroundBacktrackState();
                }

                // Only the remaining tick count and the next tick are stored, so nothing else on
                // the clock background is rewound.
                newState.Reset(this.clockBackground.clockTicksRemaining, this.clockBackground.nextClockTick);
                ClockBackgroundBacktrackState nextState = this.States;
                this.States = newState;
                this.States.Next = nextState;
            }
        }

        /// <summary>
        /// Pops off the uppermost state on the state stack and applies it to the
        /// <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>. Called whenever
        /// it's time to backtrack, in the game's draw update.
        /// </summary>
        public void PopAndSet()
        {
            bool splice = false; // Set to true if we pop off any states in the loop.
            ClockBackgroundBacktrackState spliceState = null; // The temporary backtrack state to which we set the clock.
            // Every state stamped later than BacktrackNow goes to the trash. The stack is
            // newest-first, so the loop stops at the first older state.
            while (this.States != null && this.States.TimeStamp > GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.States;
                this.States = this.States.Next;
                spliceState.Next = this.Trash;
                this.Trash = spliceState;
            }

            // That state stays on the stack so it can be applied again. If the loop emptied the
            // stack, the oldest popped state is applied instead.
            if (this.States != null && this.States.TimeStamp <= GameClock.BacktrackNow)
            {
                splice = true; // ...it's time to set the clock to its backtrack state.
                spliceState = this.States;
            }

            // splice is false only when the stack was already empty, and then the clock background
            // is left untouched.
            if (splice)
            {
                this.clockBackground.clockTicksRemaining = spliceState.ClockTicksRemaining;
                this.clockBackground.nextClockTick = spliceState.NextClockTick;
            }
        }
    }
}
