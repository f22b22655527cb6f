/*
 * Holds one snapshot of a GameAnimation's playback fields, stamped with GameClock.BacktrackNow and
 * linked through Next into a manager's lists.
 */
using TheBridge.Rendering;

namespace TheBridge.Clock
{
    class AnimationBacktrackState
    {
        public long TimeStamp;
        public long Speed;
        public int CurrentIndex;
        public int Cycles;
        public int CurrentCycles;
        public bool Start;
        public AnimationBacktrackState Next;

        public AnimationBacktrackState()
        {
        }

        public void Reset(long speed, int currentIndex, int cycles, int currentCycles, bool start)
        {
            this.TimeStamp = GameClock.BacktrackNow;
            this.Speed = speed;
            this.CurrentIndex = currentIndex;
            this.Cycles = cycles;
            this.CurrentCycles = currentCycles;
            this.Start = start;
        }

        /// <summary>
        /// Compares only the playback fields and not TimeStamp, so a manager can tell whether the
        /// animation changed since the newest snapshot.
        /// </summary>
        public bool Equals(GameAnimation animation)
        {
            return (this.Speed == animation.Speed) &&
                    (this.CurrentIndex == animation.CurrentIndex) &&
                    (this.Cycles == animation.Cycles) &&
                    (this.CurrentCycles == animation.currentCycles) &&
                    (this.Start == animation.start);
        }
    }
}
