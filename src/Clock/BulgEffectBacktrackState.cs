using System;
using TheBridge.Effects;
using Microsoft.Xna.Framework;

namespace TheBridge.Clock
{
    /// <summary>
    /// The state for a <see cref="TheBridge.Effects.BulgEffect"/>.
    /// </summary>
    class BulgEffectBacktrackState
    {
        /// <summary>
        /// Pointer to the next state in the linked list.
        /// </summary>
        public BulgEffectBacktrackState Next;

        /// <summary>
        /// The game time at which this state occurred, in ticks.
        /// </summary>
        public long TimeStamp;

        /// <summary>
        /// The amount of increase/decrease in the zoom being simulated at this state.
        /// </summary>
        public float EffectFactor;

        /// <summary>
        /// The graphic time at which the <see cref="TheBridge.Effects.BulgEffect"/>s starts, in ticks.
        /// </summary>
        public long StartTime;

        /// <summary>
        /// The position of the starting glint of the <see cref="TheBridge.Effects.BulgEffect"/>.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Resets the instance of this class with the specified state information.
        /// </summary>
        /// <param name="startTime">The graphic time at which the <see cref="TheBridge.Effects.BulgEffect"/> starts.</param>
        /// <param name="factor">The amount of zoom distortion that the <see cref="BulgEffect"/> simulates.</param>
        /// <param name="position">The position of the <see cref="TheBridge.Effects.BulgEffect"/>'s glint.</param>
        public void Reset(long startTime, float factor, Vector2 position)
        {
            // TimeStamp is game time from the clock, while StartTime is the graphic time passed
            // in. The two are separate clocks and must not be swapped.
            this.TimeStamp = GameClock.BacktrackNow;
            this.StartTime = startTime;
            this.EffectFactor = factor;
            this.Position = position;
        }

        /// <summary>
        /// Determines whether the state is the same as the state of the specified <see cref="TheBridge.Effects.BulgEffect"/>, within a tight threshold.
        /// If the state matches the effect's, it is unnecessary to store the state.
        /// </summary>
        /// <param name="Effect">The <see cref="TheBridge.Effects.BulgEffect"/> whose properties are used for the comparison.</param>
        /// <returns></returns>
        public bool Equals(BulgEffect Effect)
        {
            // StartTime must match exactly. The factor may differ by under 0.01, and each position
            // axis by under 2 units. The last clause still reports a difference when the effect's
            // factor is exactly zero and the stored one is not. For example, a stored 0.005
            // against 0 passes the tolerance but returns false, so reaching zero always gets
            // recorded.
            return
                this.StartTime == Effect.startTime &&
                (Math.Abs(this.EffectFactor - Effect.Factor) < 0.01f) &&
                (Math.Abs(this.Position.X - Effect.position.X) < 2f) &&
                (Math.Abs(this.Position.Y - Effect.position.Y) < 2f) &&
                !(Effect.Factor == 0f && this.EffectFactor != 0f);
        }
    }
}
