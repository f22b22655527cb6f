using System;
using System.Linq;
using TheBridge.LevelObjects.Mechanics;

namespace TheBridge.Clock
{
    /// <summary>
    /// A backtrack state manager for <see cref="TheBridge.LevelObjects.Mechanics.Button"/> objects.
    /// </summary>
    class ButtonBacktrackStateManager : IBacktrackStateManager
    {
        /// <summary>
        /// The first, and most recent, state in the linked list of states.
        /// </summary>
        public ButtonBacktrackState States;

        /// <summary>
        /// The first state in the linked list of trash states.
        /// </summary>
        public ButtonBacktrackState Trash;

        /// <summary>
        /// The <see cref="TheBridge.LevelObjects.Mechanics.Button"/> to which this manager belongs (i.e. corresponds to).
        /// </summary>
        public Button button;




        /// <summary>
        /// Creates a new instance of the <see cref="ButtonBacktrackStateManager"/>, as well as a specified number of backtrack state objects
        /// to stack up in advance to limit the amount of additional memory allocations.
        /// </summary>
        /// <param name="button">The <see cref="TheBridge.LevelObjects.Mechanics.Button"/> to which the
        /// <see cref="ButtonBacktrackStateManager"/> belongs (i.e. corresponds to).</param>
        public ButtonBacktrackStateManager(Button button)
        {
            this.button = button;

            // Preallocates 500 states so that early pushes reuse pooled objects.
            for (int i = 0; i < 500; i++)
            {
                ButtonBacktrackState state = new ButtonBacktrackState();
                state.Next = this.Trash;
                this.Trash = state;
            }
        }

        /// <summary>
        /// Moves all states to the trash. Called whenever the game clock is restarted.
        /// </summary>
        public void Clear()
        {
            // Move all existing states to the trash.
            while (this.States != null)
            {
                ButtonBacktrackState newTrash = this.Trash;
                this.Trash = this.States;
                this.States = this.States.Next;
                this.Trash.Next = newTrash;
            }
        }

        /// <summary>
        /// Pushes a backtrack state onto the stack, based off of the current state of the
        /// <see cref="TheBridge.LevelObjects.Mechanics.Button"/>. Called from the physics update.
        /// </summary>
        public void Push()
        {
            // An empty stack always gets a state. Otherwise a state is added only when the top
            // state's Equals reports no match with the button.
            if (this.States == null || !this.States.Equals(this.button))
            // Only bother to push the state if it differs from the topmost state in the stack
            // by a noticable amount, or if it pops all the way to the bottom of the stack.
            {
                ButtonBacktrackState newState = null;

                if (this.Trash != null) // Should almost alwy go into this if statement.
                {
                    newState = this.Trash;
                    this.Trash = this.Trash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new ButtonBacktrackState();
                }

                // A button without a body records Vector2.Zero as its position. PopAndSet skips
                // the position for such a button, so that zero is never applied.
                newState.Reset(
                    this.button.buttonBody == null ? Microsoft.Xna.Framework.Vector2.Zero : this.button.buttonBody.Position,
                    this.button.lastButtonStateIsUp,
                    this.button.CurrentButtonUpForce);

                ButtonBacktrackState nextState = this.States;
                this.States = newState;
                this.States.Next = nextState;
            }
        }

        /// <summary>
        /// Pops off the uppermost state on the state stack and applies it to the
        /// <see cref="TheBridge.LevelObjects.Mechanics.Button"/>. Called whenever it's time to backtrack,
        /// in the game's draw update.
        /// </summary>
        public void PopAndSet()
        {
            bool splice = false; // Set to true if we pop off any states in the loop.
            ButtonBacktrackState spliceState = null; // The temporary backtrack state to which we set the button.
            // Every state newer than BacktrackNow is moved to the trash. The newest state at or
            // before it stays on the stack for reuse.
            while (this.States != null && this.States.TimeStamp > GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.States;
                this.States = this.States.Next;
                spliceState.Next = this.Trash; // Effectively pops the state.
                this.Trash = spliceState;
            }

            if (this.States != null && this.States.TimeStamp <= GameClock.BacktrackNow) // If we've finished popping off states...
            {
                splice = true; // ...it's time to set the button to its backtrack state.
                spliceState = this.States;
            }

            if (splice)
            {
                // The up-state flag and the up force are restored even when the button has no
                // body.
                this.button.lastButtonStateIsUp = spliceState.LastButtonStateIsUp;
                this.button.CurrentButtonUpForce = spliceState.UpForce;

                if (this.button.buttonBody != null)
                {
                    this.button.buttonBody.Position = spliceState.Position;
                }
            }
        }
    }
}
