using System;
using System.Linq;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    /// <summary>
    /// A backtrack state manager for <see cref="TheBridge.LevelObjects.PhysicalObjects.DynamicBody"/> objects.
    /// Frequently changing state and rarely changing state are kept in separate stacks.
    /// </summary>
    class GenericDBBacktrackStateManager : IBacktrackStateManager
    {
        /// <summary>
        /// The number of states in the common state stack.
        /// </summary>
        public int CommonStatesCount;

        /// <summary>
        /// The number of states in the uncommon state stack.
        /// </summary>
        public int UncommonStatesCount;

        /// <summary>
        /// The first, and most recent, state in the linked list of common states.
        /// </summary>
        public GenericDBCommonState CommonStates;

        /// <summary>
        /// The first state in the linked list of common trash states.
        /// </summary>
        public GenericDBCommonState CommonTrash;

        /// <summary>
        /// The first, and most recent, state in the linked list of uncommon states.
        /// </summary>
        public GenericDBUncommonState UncommonStates;

        /// <summary>
        /// The first state in the linked list of uncommon trash states.
        /// </summary>
        public GenericDBUncommonState UncommonTrash;

        /// <summary>
        /// The <see cref="TheBridge.LevelObjects.PhysicalObjects.DynamicBody"/> whose state this manager tracks.
        /// </summary>
        public DynamicBody dynamicBody;

        /// <summary>
        /// The number of common states to stack up in advance.
        /// </summary>
        private int initialCount;

        /// <summary>
        /// Creates a new instance of the <see cref="GenericDBBacktrackStateManager"/> and fills its trash pools.
        /// </summary>
        /// <param name="initialCount">The number of common states to stack up in advance.</param>
        /// <param name="purgeLimit">Unused.</param>
        public GenericDBBacktrackStateManager(int initialCount, int purgeLimit)
        {
            // initialCount must be stored before TotalMemoryReset, which reads it to size the
            // common pool.
            this.initialCount = initialCount;
            this.TotalMemoryReset();
        }

        /// <summary>
        /// Drops all states and refills the trash pools.
        /// </summary>
        public void TotalMemoryReset()
        {
            // Clearing first drops the old lists. The pools below then hold exactly initialCount
            // common states and 20 uncommon ones.
            this.SoftMemoryReset();

            for (int i = 0; i < this.initialCount; i++)
            {
                GenericDBCommonState state = new GenericDBCommonState();
                state.Next = this.CommonTrash;
                this.CommonTrash = state;
            }

            for (int i = 0; i < 20; i++)
            {
                GenericDBUncommonState state = new GenericDBUncommonState();
                state.Next = this.UncommonTrash;
                this.UncommonTrash = state;
            }
        }

        /// <summary>
        /// Drops all states and trash states.
        /// </summary>
        public void SoftMemoryReset()
        {
            // After this both pools are empty, so every Push allocates until Clear, PopAndSet or
            // CheckPurge returns states to the trash.
            this.CommonStates = null;
            this.CommonTrash = null;
            this.UncommonStates = null;
            this.UncommonTrash = null;
            this.CommonStatesCount = 0;
            this.UncommonStatesCount = 0;
        }

        /// <summary>
        /// Moves all states to the trash. Called whenever the game clock is restarted.
        /// </summary>
        public void Clear()
        {
            // Counts are zeroed up front because the loops below move every state. Each state goes
            // to the trash head, and trash order does not matter.
            this.CommonStatesCount = 0;
            this.UncommonStatesCount = 0;

            // Move all existing states to the trash.
            while (this.CommonStates != null)
            {
                GenericDBCommonState newTrash = this.CommonTrash;
                this.CommonTrash = this.CommonStates;
                this.CommonStates = this.CommonStates.Next;
                this.CommonTrash.Next = newTrash;
            }
            while (this.UncommonStates != null)
            {
                GenericDBUncommonState newTrash = this.UncommonTrash;
                this.UncommonTrash = this.UncommonStates;
                this.UncommonStates = this.UncommonStates.Next;
                this.UncommonTrash.Next = newTrash;
            }
        }

        /// <summary>
        /// Thins a stack only when it holds more than 25000 states and its pool is empty. Removed
        /// states go to the trash, so later pushes reuse them instead of allocating. The newest 10%
        /// and the oldest 5% of each stack are never removed.
        /// </summary>
        private void CheckPurge()
        {
            if (this.CommonStatesCount > 25000 && this.CommonTrash == null) // If we have more than 25000 states and no trash...
            {
                // Example: with 30000 states, start is 3000 and end is 28500, so only indices 3001
                // through 28499 can be removed.
                int start = (int)(0.1f * this.CommonStatesCount); // Start at 10% into the states.
                int end = (int)(0.95f * this.CommonStatesCount); // End at 95% into the states.

                int i = 0;
                GenericDBCommonState current = this.CommonStates;
                GenericDBCommonState previous = null;

                while (current != null)
                {
                    GenericDBCommonState next = current.Next;
                    // Index 0 is always kept, so previous is non-null here. previous is the
                    // nearest newer kept state, so the difference is positive. A state this close
                    // to it is dropped, and every hundredth index is dropped regardless of the
                    // gap.
                    if (i > start && i < end &&
                        ((previous.TimeStamp - current.TimeStamp < 600000 /* 0.06s */) || (i % 100 == 0)))
                    {
                        previous.Next = current.Next;
                        current.Next = this.CommonTrash;
                        this.CommonTrash = current;
                        this.CommonStatesCount--;
                    }
                    else
                    {
                        // Only a kept state becomes previous, so gaps are measured from the last
                        // kept state, not the last visited one.
                        previous = current;
                    }

                    current = next;
                    i++;
                }
            }

            // The same thinning applies to the uncommon stack, using its own count and pool.
            if (this.UncommonStatesCount > 25000 && this.UncommonTrash == null)
            {
                int start = (int)(0.1f * this.UncommonStatesCount);
                int end = (int)(0.95f * this.UncommonStatesCount);

                int i = 0;
                GenericDBUncommonState current = this.UncommonStates;
                GenericDBUncommonState previous = null;

                while (current != null)
                {
                    GenericDBUncommonState next = current.Next;
                    if (i > start && i < end &&
                        ((previous.TimeStamp - current.TimeStamp < 600000 /* 0.06s */) || (i % 100 == 0)))
                    {
                        previous.Next = current.Next;
                        current.Next = this.UncommonTrash;
                        this.UncommonTrash = current;
                        this.UncommonStatesCount--;
                    }
                    else
                    {
                        previous = current;
                    }

                    current = next;
                    i++;
                }
            }
        }

        /// <summary>
        /// Pushes backtrack states onto the stacks, based off of the current state of the
        /// <see cref="TheBridge.LevelObjects.PhysicalObjects.DynamicBody"/>. Called from the physics update.
        /// </summary>
        public void Push()
        {
            // While disabled nothing is recorded, and the purge check is skipped too.
            if (TimeBacktracker.IsDisabled())
            {
                return;
            }

            // Purging runs before the push, so states it frees can serve this same push.
            this.CheckPurge();

            // A common state is recorded only when the body differs from the newest one, so an
            // unchanged body adds nothing to the stack.
            if (this.CommonStates == null || !this.CommonStates.Equals(this.dynamicBody.body))
            {
                GenericDBCommonState newState = null;

                if (this.CommonTrash != null) // Should almost always go into this if statement.
                {
                    newState = this.CommonTrash;
                    this.CommonTrash = this.CommonTrash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new GenericDBCommonState();
                }

                newState.Reset(this.dynamicBody.body.Position, this.dynamicBody.body.Rotation, this.dynamicBody.body.LinearVelocity, this.dynamicBody.body.AngularVelocity);
                GenericDBCommonState nextState = this.CommonStates;
                this.CommonStates = newState;
                this.CommonStates.Next = nextState;
                this.CommonStatesCount++;
            }

            // Equals compares only layer depth, region index and the enabled flag, so a change to
            // force or torque alone records no new uncommon state.
            if (this.UncommonStates == null || !this.UncommonStates.Equals(this.dynamicBody))
            {
                GenericDBUncommonState newState = null;

                if (this.UncommonTrash != null)
                {
                    newState = this.UncommonTrash;
                    this.UncommonTrash = this.UncommonTrash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new GenericDBUncommonState();
                }

                // -1 stands for no containing region; PopAndSet leaves the region untouched for
                // that value.
                newState.Reset(
                    this.dynamicBody.body.Force,
                    this.dynamicBody.body.Torque,
                    this.dynamicBody.LayerDepth,
                    this.dynamicBody.ContainingETR == null ? -1 : this.dynamicBody.ContainingETR.StaticListIndex,
                    this.dynamicBody.body.Enabled);
                GenericDBUncommonState nextState = this.UncommonStates;
                this.UncommonStates = newState;
                this.UncommonStates.Next = nextState;
                this.UncommonStatesCount++;
            }
        }

        /// <summary>
        /// Pops off the uppermost states on the state stacks and applies them to the
        /// <see cref="TheBridge.LevelObjects.PhysicalObjects.DynamicBody"/>. Called whenever it's time to backtrack,
        /// in the game's draw update.
        /// </summary>
        public void PopAndSet()
        {
            // Drops every state newer than BacktrackNow into the trash, then applies the newest
            // state at or before it. If every state was newer, the oldest dropped one is still
            // applied, even though it already sits in the trash.
            bool splice = false; // Set to true if we pop off any common states in the loop.
            GenericDBCommonState spliceState = null;
            bool otherSplice = false; // Set to true if we pop off any uncommon states in the loop.
            GenericDBUncommonState otherSpliceState = null;

            while (this.CommonStates != null && this.CommonStates.TimeStamp > GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.CommonStates;
                this.CommonStates = this.CommonStates.Next;
                spliceState.Next = this.CommonTrash;
                this.CommonTrash = spliceState;
                this.CommonStatesCount--;
            }

            // The state at or before BacktrackNow stays on the stack, so later pops can apply it
            // again.
            if (this.CommonStates != null && this.CommonStates.TimeStamp <= GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.CommonStates;
            }

            while (this.UncommonStates != null && this.UncommonStates.TimeStamp > GameClock.BacktrackNow)
            {
                otherSplice = true;
                otherSpliceState = this.UncommonStates;
                this.UncommonStates = this.UncommonStates.Next;
                otherSpliceState.Next = this.UncommonTrash;
                this.UncommonTrash = otherSpliceState;
                this.UncommonStatesCount--;
            }

            if (this.UncommonStates != null && this.UncommonStates.TimeStamp <= GameClock.BacktrackNow)
            {
                otherSplice = true;
                otherSpliceState = this.UncommonStates;
            }

            if (splice)
            {
                this.dynamicBody.body.Position = spliceState.Position;
                this.dynamicBody.body.Rotation = spliceState.Rotation;
                this.dynamicBody.body.LinearVelocity = spliceState.LinearVelocity;
                this.dynamicBody.previousVelocity = spliceState.LinearVelocity;
                this.dynamicBody.body.AngularVelocity = spliceState.AngularVelocity;
            }

            if (otherSplice)
            {
                this.dynamicBody.LayerDepth = otherSpliceState.LayerDepth;
                this.dynamicBody.body.Force = otherSpliceState.Force;
                this.dynamicBody.body.Torque = otherSpliceState.Torque;
                this.dynamicBody.body.Enabled = otherSpliceState.Enabled;

                // Index -1 keeps the current region. An index equal to lastETRIndexApplied skips
                // applying a region that was already applied.
                if (otherSpliceState.ContainingETRIndex != -1 && otherSpliceState.ContainingETRIndex != this.dynamicBody.lastETRIndexApplied)
                {
                    this.dynamicBody.ContainingETR = EscherianTriggerRegion.AllRegions[otherSpliceState.ContainingETRIndex];

                    if (this.dynamicBody.ContainingETR != null)
                    {
                        // Applying the region changes the layer depth, so keep the restored one.
                        float layerDepth = this.dynamicBody.LayerDepth;
                        this.dynamicBody.ContainingETR.ApplyToDynamicBody(this.dynamicBody);
                        this.dynamicBody.LayerDepth = layerDepth;
                        // This is set only after a successful apply, so a null slot in AllRegions
                        // is tried again on the next pop with that index.
                        this.dynamicBody.lastETRIndexApplied = otherSpliceState.ContainingETRIndex;
                    }
                }
            }
        }
    }
}
