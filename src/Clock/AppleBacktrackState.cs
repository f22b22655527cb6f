/*
 * Holds one snapshot of an Apple's IsKilled flag, stamped with BacktrackNow; Equals ignores the
 * stamp.
 */
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.SceneryObjects;

namespace TheBridge.Clock
{
    class AppleBacktrackState
    {
        public long TimeStamp;
        public bool IsKilled;
        public AppleBacktrackState Next;

        public AppleBacktrackState()
        {
        }

        public void Reset(bool isKilled)
        {
            this.TimeStamp = GameClock.BacktrackNow;
            this.IsKilled = isKilled;
        }

        public bool Equals(Apple apple)
        {
            return (this.IsKilled == apple.IsKilled);
        }
    }
}
