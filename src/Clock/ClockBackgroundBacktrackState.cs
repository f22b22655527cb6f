using TheBridge.LevelObjects.SceneryObjects;

namespace TheBridge.Clock
{
    /// <summary>
    /// The state for a <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>.
    /// </summary>
    class ClockBackgroundBacktrackState
    {
        /// <summary>
        /// Pointer to the next state in the linked list.
        /// </summary>
        public ClockBackgroundBacktrackState Next;

        /// <summary>
        /// The game time at which this state occurred, in ticks.
        /// </summary>
        public long TimeStamp;

        /// <summary>
        /// A field corresponding to a field of the same name in <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>.
        /// </summary>
        public int ClockTicksRemaining;

        /// <summary>
        /// A field corresponding to a field of the same name in <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>.
        /// </summary>
        public long NextClockTick;

        /// <summary>
        /// Resets the state with the specified parameters.
        /// </summary>
        /// <param name="clockTicksRemaining">The number of clock ticks remaining.</param>
        /// <param name="nextClockTick">The time of the next clock tick.</param>
        public void Reset(int clockTicksRemaining, long nextClockTick)
        {
            // Only the tick count and next tick time are kept. Both are compared exactly in
            // Equals, so any tick advance produces a new state.
            this.TimeStamp = GameClock.BacktrackNow;
            this.ClockTicksRemaining = clockTicksRemaining;
            this.NextClockTick = nextClockTick;
        }

        /// <summary>
        /// Determines whether the state is the same as the state of the specified
        /// <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>. If the state matches the object's,
        /// it is unnecessary to store the state.
        /// </summary>
        /// <param name="clockBackground">The <see cref="TheBridge.LevelObjects.SceneryObjects.ClockBackground"/>
        /// whose properties are used for the comparison.</param>
        /// <returns>Whether the states are equal.</returns>
        public bool Equals(ClockBackground clockBackground)
        {
            // Both fields must be equal with no tolerance. A change in either one alone means the
            // state must be stored.
            return
                this.ClockTicksRemaining == clockBackground.clockTicksRemaining &&
                this.NextClockTick == clockBackground.nextClockTick;
        }
    }
}
