using System;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    /// <summary>
    /// The static class <see cref="GameClock"/> tracks the current game time taking pausing and time backtracking into account.
    /// It also tracks the amount of time backtracked in the previous moment, for resetting the game world.
    /// </summary>
    static class GameClock
    {
        private static bool paused = false;

        /// <summary>
        /// The actual real-world time, in ticks.
        /// </summary>
        public static long DTNow = System.DateTime.UtcNow.Ticks;

        private static long lastTime = System.DateTime.UtcNow.Ticks;

        /// <summary>
        /// The current game time, in ticks.
        /// </summary>
        public static long Now = 0;

        /// <summary>
        /// The current game time, adjusted for time backtracking, in ticks.
        /// </summary>
        public static long BacktrackNow = 0;

        /// <summary>
        /// The amount of backtracked time at the most recent reset. Used for loading state on game reset.
        /// </summary>
        public static long BacktrackTimeAtLastReset = 0;

        /// <summary>
        /// Updates the clock values. Called on the physics update.
        /// </summary>
        static public void Update()
        {
            DTNow = System.DateTime.UtcNow.Ticks;
            // This is a fixed step of 166667 ticks at 100 ns each, about 16.7 ms or one 60 Hz
            // frame. BacktrackNow therefore moves by updates times speed rather than by wall time.
            // At speed 2, one update moves it 333334 ticks.
            long tdelta = 166667;

            if (!paused)
            {
                if (TimeBacktracker.IsActive())
                {
                    BacktrackNow -= (long)(tdelta * TimeBacktracker.GetBacktrackSpeed());
                }
                else
                {
                    BacktrackNow += (long)(tdelta * TimeBacktracker.GetBacktrackSpeed());
                }
                
                // Now, by contrast, advances by the real time elapsed since the last update.
                Now += DTNow - lastTime;
            }
            
            // The clamp applies even while paused, so rewinding never goes below 0.
            if (BacktrackNow < 0) { BacktrackNow = 0; }
            // lastTime moves forward while paused too, so paused time is never added to Now.
            lastTime = DTNow;
        }

        /// <summary>
        /// Returns whether the game is currently paused.
        /// </summary>
        /// <returns>True if the game is paused, and false if not.</returns>
        public static bool IsPaused()
        {
            return paused;
        }

        /// <summary>
        /// Pause the game.
        /// </summary>
        public static void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Unpause the game.
        /// </summary>
        public static void Unpause()
        {
            paused = false;
            TheBridge.GameElements.GameWorld.audioManager.UnpauseSounds();
        }

        /// <summary>
        /// Reset the backtrack clock. Called on game reset.
        /// </summary>
        public static void Reset()
        {
            // This is saved before the zeroing so that the backtracked time at reset survives it.
            BacktrackTimeAtLastReset = BacktrackNow;
            Now = 0;
            BacktrackNow = 0;
            if (TheBridge.GameElements.GameWorld.audioManager.reversedAudioManager != null)
            {
                TheBridge.GameElements.GameWorld.audioManager.reversedAudioManager.Reset();
            }

            // A reset always leaves the game unpaused and resumes its sounds.
            GameClock.Unpause();
        }
    }
}
