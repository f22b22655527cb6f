/*
 * Keeps a newest-first history of one goal lock's frame and open flag so the lock can be wound
 * back to an earlier backtrack time. Push adds a node only when the live lock differs from the
 * newest record, taking it from the Trash free list or allocating when that list is empty.
 * PopAndSet returns every record newer than GameClock.BacktrackNow to Trash and writes the newest
 * remaining one to the lock. Clear moves the whole history to Trash.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics;

namespace TheBridge.Clock
{
    class GoalBacktrackStateManager : IBacktrackStateManager
    {
        #region attributes

        public GoalBacktrackState States;

        public GoalBacktrackState Trash;

        public GoalLockAnimation goalLock;

        #endregion

        #region constructors

        public GoalBacktrackStateManager(GoalLockAnimation goalLock)
        {
            this.goalLock = goalLock;
            // Ten nodes are preallocated into the free list; Push allocates more when it runs dry.
            for (int i = 0; i < 10; i++)
            {
                GoalBacktrackState newState
                    = new GoalBacktrackState();
                newState.Next = Trash;
                Trash = newState;
            }
        }

        #endregion

        #region IBacktrackStateManager implementation

        public void Clear()
        {
            // Each pass moves the head node onto Trash, so the history ends empty and its nodes
            // sit in the free list in reverse order.
            while (States != null)
            {
                GoalBacktrackState removedStateToAdd = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = removedStateToAdd;
            }
        }

        public void Push()
        {
            if (States == null || !States.Equals(goalLock))
            {
                GoalBacktrackState stateToAdd = null;
                if (Trash != null)
                {
                    stateToAdd = Trash;
                    Trash = Trash.Next;
                    stateToAdd.Next = null;
                }
                else
                {
                    stateToAdd
                        = new GoalBacktrackState();
                }

                stateToAdd.Reset(
                    (byte)MathHelper.Clamp(goalLock.currentLockAnimationFrame, 0f, 12f),
                    goalLock.isOpen);

                GoalBacktrackState previous = States;
                States = stateToAdd;
                States.Next = previous;
            }
        }

        public void PopAndSet()
        {
            bool changed = false;
            GoalBacktrackState removedStatesToAdd = null;

            // Records stamped after the target time are discarded. If every record is discarded,
            // removedStatesToAdd still points at the last node moved to Trash, and that node's
            // values are applied.
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
                States = States.Next;
                removedStatesToAdd.Next = Trash;
                Trash = removedStatesToAdd;
            }

            // The surviving head is applied but stays in the list, so a later unwind can land on
            // it again.
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
            }

            // When the history was empty nothing is written to the lock.
            if (changed)
            {
                goalLock.currentLockAnimationFrame = removedStatesToAdd.LockFrame;
                goalLock.isOpen = removedStatesToAdd.IsOpen;
                goalLock.nextLockAnimationFrameChange = GameClock.Now;
            }
        }

        #endregion
    }
}
