/*
 * Opens a group of goal locks while its action is active and closes them while it is not, setting
 * every lock in the array the same way on each call.
 */
using TheBridge.LevelObjects.Mechanics;

namespace TheBridge.Levels.LevelActionDelegates
{
    class GoalLockingDelegate : ILevelActionDelegate
    {
        private readonly GoalLockAnimation[] goalLocks;

        public GoalLockingDelegate(GoalLockAnimation[] goalLocks)
        {
            this.goalLocks = goalLocks;
        }

        /// <summary>
        /// Wraps a single lock in a one-element array so both constructors share the same loops.
        /// </summary>
        public GoalLockingDelegate(GoalLockAnimation goalLock)
        {
            goalLocks = new[] { goalLock };
        }

        public void DoWhenActive()
        {
            for (int i = 0; i < goalLocks.Length; i++)
            {
                goalLocks[i].isOpen = true;
            }
        }

        public void DoWhenNotActive()
        {
            for (int i = 0; i < goalLocks.Length; i++)
            {
                goalLocks[i].isOpen = false;
            }
        }
    }
}
