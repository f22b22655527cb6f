using TheBridge.LevelObjects.Platforms.Standard;
using Microsoft.Xna.Framework;

namespace TheBridge.Clock
{
    /// <summary>
    /// A backtrack state manager for <see cref="TheBridge.LevelObjects.Platforms.Standard.Block"/> objects' smashed block particle systems.
    /// </summary>
    class BlockDustBacktrackStateManager : IBacktrackStateManager
    {
        /// <summary>
        /// The first, and most recent, state in the linked list of states.
        /// </summary>
        public BlockDustBacktrackState States;

        /// <summary>
        /// The first state in the linked list of trash states.
        /// </summary>
        public BlockDustBacktrackState Trash;

        /// <summary>
        /// The <see cref="TheBridge.LevelObjects.Platforms.Standard.Block"/> to which this manager belongs (i.e. corresponds to).
        /// </summary>
        public Block block;




        /// <summary>
        /// Creates a new instance of the <see cref="BlockDustBacktrackStateManager"/>, as well as a specified number of backtrack state objects
        /// to stack up in advance to limit the amount of additional memory allocations.
        /// </summary>
        /// <param name="block">The <see cref="TheBridge.LevelObjects.Platforms.Standard.Block"/> to which the
        /// <see cref="BlockDustBacktrackStateManager"/> belongs (i.e. corresponds to).</param>
        public BlockDustBacktrackStateManager(Block block)
        {
            this.block = block;

            // 200 spare nodes are stacked up front, so early pushes reuse them instead of
            // allocating.
            for (int i = 0; i < 200; i++)
            {
                BlockDustBacktrackState state = new BlockDustBacktrackState();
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
                BlockDustBacktrackState newTrash = this.Trash;
                this.Trash = this.States;
                this.States = this.States.Next;
                // Nodes land on the trash in reverse order; order inside the trash does not matter
                // because any node is reset before reuse.
                this.Trash.Next = newTrash;
            }
        }

        /// <summary>
        /// Does nothing; states are pushed through the overload that takes the dust's state information.
        /// </summary>
        public void Push()
        {
        }

        /// <summary>
        /// Pops off the uppermost state on the state stack and applies it to the my block. Called whenever it's time to
        /// backtrack, in the game's draw update.
        /// </summary>
        public void PopAndSet()
        {
            bool splice = false;
            BlockDustBacktrackState spliceState = null;
            // States newer than the backtrack time are moved to the trash; the newest remaining
            // one is left in place and used.
            while (this.States != null && this.States.TimeStamp > GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.States;
                this.States = this.States.Next;
                spliceState.Next = this.Trash;
                this.Trash = spliceState;
            }

            if (this.States != null && this.States.TimeStamp <= GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.States;
            }

            // When every state was newer, spliceState is the oldest discarded one; with an empty
            // list no dust is launched.
            if (splice)
            {
                // The dust is relaunched with the recorded geometry and force, and with the
                // state's own time stamp rather than the current time.
                block.LaunchSmashDustParticles(spliceState.Position, spliceState.BodyPosition, spliceState.Normal, spliceState.SmashForce, spliceState.TimeStamp);
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BlockDustBacktrackState"/> class with the specified state information
        /// and pushes it onto the top of the state stack.
        /// </summary>
        /// <param name="position">The position of the part of the block for which the dust is being spawned.</param>
        /// <param name="bodyPosition">The position of the block for which the dust is being spawned.</param>
        /// <param name="normal">The normal of the part of the block for which the dust is being spawned.</param>
        /// <param name="smashForce">The smash force of the block for which the dust is being spawned.</param>
        public void Push(Vector2 position, Vector2 bodyPosition, Vector2 normal, float smashForce)
        {
            // Every call records a new state; nothing is compared against the previous one, so
            // repeated launches each get an entry.
            BlockDustBacktrackState newState = null;

            if (this.Trash != null) // Should almost alwy go into this if statement.
            {
                newState = this.Trash;
                this.Trash = this.Trash.Next;
                // Detaches the reused node from the trash chain before it is linked as the new
                // head.
                newState.Next = null;
            }
            else
            {
                newState = new BlockDustBacktrackState();
            }

            newState.Reset(position, bodyPosition, normal, smashForce);
            BlockDustBacktrackState nextState = this.States;
            this.States = newState;
            this.States.Next = nextState;
        }
    }
}
