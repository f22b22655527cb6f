/*
 * Uses the same stack-and-pool scheme for an Apple's IsKilled flag, with a pool of 5 and no count
 * or purge. Push records nothing while backtracking is disabled or when the flag is unchanged, so
 * the list holds one node per change. PopAndSet rewinds the list to BacktrackNow and restores the
 * flag.
 */
using System;
namespace TheBridge.Clock
{
    using TheBridge.LevelObjects.SceneryObjects;

    class AppleBacktrackStateManager : IBacktrackStateManager
    {
        public AppleBacktrackState States;
        public AppleBacktrackState Trash;
        public Apple apple;

        public AppleBacktrackStateManager(Apple apple)
        {
            this.apple = apple;
            for (int i = 0; i < 5; ++i)
            {
                AppleBacktrackState ts = new AppleBacktrackState();
                ts.Next = Trash;
                Trash = ts;
            }
        }

        /// <summary>
        /// Drops both lists without recycling, leaving the nodes to the garbage collector; later
        /// pushes allocate new nodes.
        /// </summary>
        public void SoftMemoryReset()
        {
            States = null;
            Trash = null;
        }

        public void Clear()
        {
            while (States != null)
            {
                AppleBacktrackState next = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = next;
            }
        }

        public void Push()
        {
            if (TimeBacktracker.IsDisabled())
            {
                return;
            }
            if (States == null || (!States.Equals(apple)))
            {
                AppleBacktrackState newState = null;
                if (Trash != null)
                {
                    newState = Trash;
                    Trash = Trash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new AppleBacktrackState();
                }
                newState.Reset(apple.IsKilled);

                AppleBacktrackState next = States;
                States = newState;
                States.Next = next;
            }
        }

        public void PopAndSet()
        {
            bool shouldSet = false;
            AppleBacktrackState last = null;
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                shouldSet = true;
                last = States;
                States = States.Next;
                last.Next = Trash;
                Trash = last;
            }

            // As in the animation manager, an emptied list restores the oldest popped snapshot.
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                shouldSet = true;
                last = States;
            }

            if (shouldSet)
            {
                apple.IsKilled = last.IsKilled;
            }
        }
    }
}
