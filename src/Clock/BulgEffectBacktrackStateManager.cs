using System;
using System.Linq;
using TheBridge.Effects;

namespace TheBridge.Clock
{
    /// <summary>
    /// A backtrack state manager for <see cref="TheBridge.Effects.BulgEffect"/>s.
    /// </summary>
    class BulgEffectBacktrackStateManager : IBacktrackStateManager
    {
        /// <summary>
        /// The instance of <see cref="TheBridge.Effects.BulgEffect"/> that this
        /// <see cref="BulgEffectBacktrackStateManager"/> is managing state for.
        /// </summary>
        public BulgEffect Effect;

        /// <summary>
        /// The first, and most recent, state in the linked list of states.
        /// </summary>
        public BulgEffectBacktrackState States;

        /// <summary>
        /// The first state in the linked list of trash states.
        /// </summary>
        public BulgEffectBacktrackState Trash;

        /// <summary>
        /// Creates a new instance of the <see cref="BulgEffectBacktrackStateManager"/> class with the specified
        /// corresponding <see cref="TheBridge.Effects.BulgEffect"/>.
        /// </summary>
        /// <param name="effect">The corresponding <see cref="TheBridge.Effects.BulgEffect"/>.</param>
        public BulgEffectBacktrackStateManager(BulgEffect effect)
        {
            this.Effect = effect;

            // Initialize the trash pool.
            for (int i = 0; i < 200; i++)
            {
                // Preallocates 200 states into the trash so that Push takes from the pool instead
                // of allocating during play.
                BulgEffectBacktrackState state = new BulgEffectBacktrackState();
                state.Next = this.Trash;
                this.Trash = state;
            }
        }

        /// <summary>
        /// Moves all states to the trash. Called whenever the game clock is restarted.
        /// </summary>
        public void Clear()
        {
            // Move all existing states for the effect to the trash.
            while (this.States != null)
            {
                BulgEffectBacktrackState newTrash = this.Trash;
                this.Trash = this.States;
                this.States = this.States.Next;
                this.Trash.Next = newTrash;
            }
        }

        /// <summary>
        /// Pushes a backtrack state onto the stack, based off of the current state of the <see cref="TheBridge.Effects.BulgEffect"/>. Called from
        /// the physics update.
        /// </summary>
        public void Push()
        {
            // An empty stack always gets a state, so there is something to fall back to when
            // rewinding reaches the bottom.
            if (this.States == null || !this.States.Equals(this.Effect))
            // Only bother to push the state if it differs from the topmost state in the stack by a noticable amount,
            // or if it pops all the way to the bottom of the stack.
            {
                BulgEffectBacktrackState newState = null;

                if (this.Trash != null) // Almost always goes into this if clause.
                {
                    newState = this.Trash;
                    this.Trash = this.Trash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new BulgEffectBacktrackState();
                }
                newState.Reset(this.Effect.startTime, this.Effect.Factor, this.Effect.position);
                BulgEffectBacktrackState nextState = this.States;
                this.States = newState;
                this.States.Next = nextState;
            }
        }

        /// <summary>
        /// Pops off the uppermost state on the state stack and applies it to the <see cref="TheBridge.Effects.BulgEffect"/>.
        /// Called whenever it's time to backtrack, in the game's draw update.
        /// </summary>
        public void PopAndSet()
        {
            bool splice = false; // Set to true if we pop off any states in the loop.
            BulgEffectBacktrackState spliceState = null; // The temporary backtrack state to which we set the effect.
            // States are newest-first, so this moves every state stamped later than BacktrackNow
            // to the trash, stopping at the first one that is not.
            while (this.States != null && this.States.TimeStamp > GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.States;
                this.States = this.States.Next;
                spliceState.Next = this.Trash; // Effectively pops the state.
                this.Trash = spliceState;
            }

            // This state is not popped. It stays on top so later backtrack frames can apply it
            // again. If the loop emptied the stack, the last state it popped, which is the oldest,
            // is applied instead.
            if (this.States != null && this.States.TimeStamp <= GameClock.BacktrackNow) // If we've finished popping off states...
            {
                splice = true; // ...it's time to set the effect to its backtrack state.
                spliceState = this.States;
            }

            if (splice)
            {
                // With an empty stack and nothing popped, splice stays false and the effect keeps
                // its current values.
                Effect.Factor = spliceState.EffectFactor;
                Effect.startTime = spliceState.StartTime;
                Effect.position = spliceState.Position;
            }
        }
    }
}
