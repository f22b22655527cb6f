using System;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.Mechanics;

namespace TheBridge.Clock
{
    /// <summary>
    /// The state for a <see cref="TheBridge.LevelObjects.Mechanics.Button"/>.
    /// </summary>
    class ButtonBacktrackState
    {
        /// <summary>
        /// Pointer to the next state in the linked list.
        /// </summary>
        public ButtonBacktrackState Next;

        /// <summary>
        /// The game time at which this state occurred, in ticks.
        /// </summary>
        public long TimeStamp;

        /// <summary>
        /// The position of the body corresponding to the <see cref="Button"/>.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// A field corresponding to a field of the same name in the <see cref="TheBridge.LevelObjects.Mechanics.Button"/>.
        /// </summary>
        public bool LastButtonStateIsUp;

        /// <summary>
        /// A field corresponding to a field of the same name in the <see cref="TheBridge.LevelObjects.Mechanics.Button"/>.
        /// </summary>
        public float UpForce;

        /// <summary>
        /// Resets a button backtrack state with the specified information.
        /// </summary>
        /// <param name="position">The body's position.</param>
        /// <param name="lastButtonStateIsUp">Last button state is up.</param>
        /// <param name="upForce">The up force.</param>
        public void Reset(Vector2 position, bool lastButtonStateIsUp, float upForce)
        {
            // The caller supplies the position. Equals reads it from buttonBody and falls back to
            // zero when there is no body, so record the same value here for the two to match.
            this.TimeStamp = GameClock.BacktrackNow;
            this.Position = position;
            this.LastButtonStateIsUp = lastButtonStateIsUp;
            this.UpForce = upForce;
        }

        /// <summary>
        /// Determines whether the state is the same as the state of the specified <see cref="TheBridge.LevelObjects.Mechanics.Button"/>, within a tight threshold.
        /// If the state matches the object's, it is unnecessary to store the state.
        /// </summary>
        /// <param name="button">The <see cref="TheBridge.LevelObjects.Mechanics.Button"/> whose properties are used for the comparison.</param>
        /// <returns>Whether the states are equal.</returns>
        public bool Equals(Button button)
        {
            // A missing body is treated as position zero, so the comparison does not throw. A
            // state recorded at zero therefore matches a button that has no body.
            Vector2 position = button.buttonBody == null ? Vector2.Zero : button.buttonBody.Position;
            // Position may drift by under 1 unit per axis. The up-state flag and the up force must
            // match exactly, so any change in force stores a new state.
            return
                (Math.Abs(this.Position.X - position.X) < 1f) &&
                (Math.Abs(this.Position.Y - position.Y) < 1f) &&
                this.LastButtonStateIsUp == button.lastButtonStateIsUp &&
                this.UpForce == button.CurrentButtonUpForce;
        }
    }
}
