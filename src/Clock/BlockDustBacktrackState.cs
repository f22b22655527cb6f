using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.Platforms.Standard;

namespace TheBridge.Clock
{
    /// <summary>
    /// The state for a <see cref="TheBridge.LevelObjects.Platforms.Standard.Block"/>'s "smashed block" particle system.
    /// </summary>
    class BlockDustBacktrackState
    {
        /// <summary>
        /// Pointer to the next state in the linked list.
        /// </summary>
        public BlockDustBacktrackState Next;

        /// <summary>
        /// The game time at which the corresponding particles were launched, in ticks.
        /// </summary>
        public long TimeStamp;

        /// <summary>
        /// The position of the portion of the dust that this represents.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The position of the <see cref="TheBridge.LevelObjects.Platforms.Standard.Block"/> for which
        /// we are accumulating state.
        /// </summary>
        public Vector2 BodyPosition;

        /// <summary>
        /// The normal of the part of the <see cref="Block"/>'s body that was getting smashed.
        /// </summary>
        public Vector2 Normal;

        /// <summary>
        /// The amount of force that was applied to the corresponding part of the
        /// <see cref="TheBridge.LevelObjects.Platforms.Standard.Block"/>.
        /// </summary>
        public float SmashForce;

        /// <summary>
        /// Resets a dust backtrack state with the specified information.
        /// </summary>
        /// <param name="position">The position of the portion of the dust.</param>
        /// <param name="bodyPosition">The position of the block's body.</param>
        /// <param name="normal">The normal of the block's body.</param>
        /// <param name="smashForce">The amount of force with which the block was smashed.</param>
        public void Reset(Vector2 position, Vector2 bodyPosition, Vector2 normal, float smashForce)
        {
            // TimeStamp comes from GameClock.BacktrackNow rather than a parameter, so call Reset
            // at the moment the state is recorded. Reset leaves Next untouched, so a reused
            // instance keeps its old link until the caller rewires the list.
            TimeStamp = GameClock.BacktrackNow;
            Position = position;
            BodyPosition = bodyPosition;
            Normal = normal;
            SmashForce = smashForce;
        }
    }
}
