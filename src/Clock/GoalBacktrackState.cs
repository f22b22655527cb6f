/*
 * Records a goal lock's animation frame and open flag at a backtrack-clock time, as a pooled node
 * chained through Next and refilled by Reset.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics;

namespace TheBridge.Clock
{
    internal class GoalBacktrackState
    {
        #region attributes

        public bool IsOpen;

        public byte LockFrame;
        
        public GoalBacktrackState Next;
        
        public long TimeStamp;

        #endregion

        #region constructors

        public GoalBacktrackState()
        {
            
        }

        #endregion

        #region reset

        public void Reset(byte lockFrame, bool isOpen)
        {
            TimeStamp = GameClock.BacktrackNow;
            LockFrame = lockFrame;
            IsOpen = isOpen;

        }

        #endregion

        #region equals

        public bool Equals(GoalLockAnimation goalLock)
        {
            // The live frame is clamped to 0..12 and truncated to a byte, matching what Push
            // stores: a frame of 7.6 compares as 7, and 15 as 12.
            return LockFrame == (byte)MathHelper.Clamp(goalLock.currentLockAnimationFrame, 0f, 12f)
                && IsOpen == goalLock.isOpen;
        }

        #endregion
    }
}
