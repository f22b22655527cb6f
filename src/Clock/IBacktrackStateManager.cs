namespace TheBridge.Clock
{
    /// <summary>
    /// Keeps the past states of one object so that the game clock can be run backwards.
    /// </summary>
    interface IBacktrackStateManager
    {
        /// <summary>
        /// Records the object's present state. Called on each update while time runs forward.
        /// </summary>
        void Push();

        /// <summary>
        /// Drops the states newer than the backtrack clock and puts the object back into the latest one left.
        /// Called on each update while time runs backwards.
        /// </summary>
        void PopAndSet();

        /// <summary>
        /// Forgets every recorded state. Called whenever the game clock is restarted.
        /// </summary>
        void Clear();
    }
}
