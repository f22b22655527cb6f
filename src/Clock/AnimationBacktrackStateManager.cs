/*
 * Records a GameAnimation's playback state as a singly linked stack of snapshots, newest first,
 * and recycles nodes through a Trash pool preallocated with 1500 entries. Push adds a snapshot
 * only when the animation differs from the newest one. PopAndSet, during rewind, discards
 * snapshots newer than BacktrackNow and writes the newest remaining one back. StatesCount tracks
 * list length for the purge.
 */
using System;
namespace TheBridge.Clock
{
    using TheBridge.Rendering;

    class AnimationBacktrackStateManager : IBacktrackStateManager
    {
        public int StatesCount;
        public AnimationBacktrackState States;
        public AnimationBacktrackState Trash;
        public GameAnimation animation;
        private long lastPush;

        public AnimationBacktrackStateManager(GameAnimation animation)
        {
            StatesCount = 0;
            lastPush = 0;
            this.animation = animation;
            for (int i = 0; i < 1500; ++i)
            {
                AnimationBacktrackState ts = new AnimationBacktrackState();
                ts.Next = Trash;
                Trash = ts;
            }
        }

        /// <summary>
        /// Moves every state node back onto the pool one at a time and resets the push time.
        /// </summary>
        public void Clear()
        {
            lastPush = 0;
            StatesCount = 0;
            while (States != null)
            {
                AnimationBacktrackState next = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = next;
            }
        }

        /// <summary>
        /// Runs only when more than 12500 states exist and the pool is empty. It keeps the newest
        /// 10% and oldest 5% and thins the middle, removing a node that is within 600000 of its
        /// newer kept neighbour or whose index is a multiple of 100. For 13000 states the thinned
        /// range is indices 1301 to 12349.
        /// </summary>
        void CheckPurge()
        {
            if (StatesCount > 12500 && Trash == null)
            {
                int start = (int)(0.1f * StatesCount);
                int end = (int)(0.95f * StatesCount);
                int index = 0;

                AnimationBacktrackState last = null;
                var state = States;
                while (state != null)
                {
                    var next = state.Next;
                    if (index > start && index < end)
                    {
                        // last is never null here because index is past start; it is not advanced
                        // on removal, so gaps are measured against the last kept node.
                        if (last.TimeStamp - state.TimeStamp < 600000 || index % 100 == 0)
                        {
                            last.Next = state.Next;
                            state.Next = Trash;
                            Trash = state;
                            StatesCount--;
                            state = next;
                            index++;
                            continue;
                        }
                    }
                    last = state;
                    state = next;
                    index++;
                }
            }
        }

        public void Push()
        {
            CheckPurge();
            // If the clock is earlier than the last push, the whole history is dropped instead of
            // recording.
            if (GameClock.Now < lastPush)
            {
                Clear();
                return;
            }
            lastPush = GameClock.Now;
            if (States == null || (!States.Equals(animation)))
            {
                AnimationBacktrackState newState = null;
                if (Trash != null)
                {
                    newState = Trash;
                    Trash = Trash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new AnimationBacktrackState();
                }
                newState.Reset(animation.Speed, animation.CurrentIndex, animation.Cycles, animation.currentCycles, animation.start);

                var next = States;
                States = newState;
                States.Next = next;
                StatesCount++;
            }
        }

        /// <summary>
        /// Pops every snapshot stamped after BacktrackNow back into the pool, then restores from
        /// the newest remaining one. For stamps 10, 20, 30 and BacktrackNow 15, it pops 30 and 20
        /// and restores 10.
        /// </summary>
        public void PopAndSet()
        {
            bool shouldSet = false;
            AnimationBacktrackState last = null;
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                shouldSet = true;
                last = States;
                States = States.Next;
                last.Next = Trash;
                Trash = last;
                StatesCount--;
            }

            // If the loop emptied the list, last is still the oldest popped snapshot, and that one
            // is restored.
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                shouldSet = true;
                last = States;
            }

            if (shouldSet)
            {
                animation.Speed = last.Speed;
                animation.CurrentIndex = last.CurrentIndex;
                animation.Cycles = last.Cycles;
                animation.currentCycles = last.CurrentCycles;
                animation.start = last.Start;
            }
        }
    }
}
