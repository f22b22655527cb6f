/*
 * Records and rewinds the history of one key object for time backtracking. Snapshots are split
 * into three singly linked stacks: key-only state (transparency, position transition, pickup),
 * common body state (position, rotation, velocities) and uncommon state (force, torque, layer
 * depth, containing region, enabled flag). Push adds a snapshot to each stack whose head does not
 * already match the key, and PopAndSet discards snapshots newer than GameClock.BacktrackNow and
 * writes the newest remaining one back onto the key. Discarded nodes go to per-stack trash lists
 * that are reused before allocating, and the key field must be assigned before either call.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    class KeyBacktrackStateManager : IBacktrackStateManager
    {
        #region attributes

        /// <summary>
        /// Head of the common snapshot stack; the head is always the most recent push, and each
        /// Next points to an older snapshot.
        /// </summary>
        public GenericDBCommonState CommonStates;

        /// <summary>
        /// Free list of common nodes that Push takes from before allocating and that Clear and
        /// PopAndSet return nodes to.
        /// </summary>
        public GenericDBCommonState CommonTrash;

        public KeyBacktrackState KeyStates;

        public KeyBacktrackState KeyTrash;

        public GenericDBUncommonState UncommonStates;

        public GenericDBUncommonState UncommonTrash;

        /// <summary>
        /// The object whose state is recorded and restored; Push and PopAndSet dereference it and
        /// its body without a null check.
        /// </summary>
        public Key key;

        #endregion

        #region constructors

        public KeyBacktrackStateManager()
            : base()
        {
            // Pre-fills the free lists with 1500 common nodes and 100 each of key and uncommon
            // nodes, so early pushes reuse nodes instead of allocating.
            for (int i = 0; i < 15 * 100; i++)
            {
                GenericDBCommonState newState
                    = new GenericDBCommonState();
                newState.Next = CommonTrash;
                CommonTrash = newState;
            }
            for (int i = 0; i < 1 * 100; i++)
            {
                KeyBacktrackState newState
                    = new KeyBacktrackState();
                newState.Next = KeyTrash;
                KeyTrash = newState;
            }
            for (int i = 0; i < 1 * 100; i++)
            {
                GenericDBUncommonState newState
                    = new GenericDBUncommonState();
                newState.Next = UncommonTrash;
                UncommonTrash = newState;
            }
        }

        #endregion

        #region IBacktrackStateManager implementation

        public void Clear()
        {
            // Moves every node from the front of each stack onto its free list one at a time,
            // leaving the stack null; the node order on the trash list ends up reversed.
            while (KeyStates != null)
            {
                KeyBacktrackState removedStateToAdd = KeyTrash;
                KeyTrash = KeyStates;
                KeyStates = KeyStates.Next;
                KeyTrash.Next = removedStateToAdd;
            }
            while (CommonStates != null)
            {
                GenericDBCommonState removedStateToAdd = CommonTrash;
                CommonTrash = CommonStates;
                CommonStates = CommonStates.Next;
                CommonTrash.Next = removedStateToAdd;
            }
            while (UncommonStates != null)
            {
                GenericDBUncommonState removedStateToAdd = UncommonTrash;
                UncommonTrash = UncommonStates;
                UncommonStates = UncommonStates.Next;
                UncommonTrash.Next = removedStateToAdd;
            }
        }

        public void Push()
        {
            // A key snapshot is added only when the stack is empty or its head does not report
            // itself equal to the key, so unchanged frames add no node.
            if (KeyStates == null || !KeyStates.Equals(key))
            {
                KeyBacktrackState stateToAdd = null;
                // Reuses a free-list node when one exists and detaches it; otherwise a new node is
                // allocated, so the stack can grow past the pre-filled count.
                if (KeyTrash != null)
                {
                    stateToAdd = KeyTrash;
                    KeyTrash = KeyTrash.Next;
                    stateToAdd.Next = null;
                }
                else
                {
                    stateToAdd
                        = new KeyBacktrackState();
                }

                // The transition is stored as a completion value from its X component rather than
                // a launch time, and PopAndSet turns it back into a launch time relative to the
                // clock.
                stateToAdd.Reset(key.transparency, key.transitionPosition.IsTransitioning,
                    key.transitionPosition.Previous, key.transitionPosition.Target,
                    key.transitionPosition.X.GetPercentageDone(), key.HasBeenPickedUp,
                    key.layerDepthBeforePickedUp);

                // Links the filled node in as the new head, in front of the older snapshots.
                KeyBacktrackState previous = KeyStates;
                KeyStates = stateToAdd;
                KeyStates.Next = previous;
            }

            // Same reuse-and-push step as above, compared against the physics body rather than the
            // key.
            if (CommonStates == null || !CommonStates.Equals(key.body))
            {
                GenericDBCommonState stateToAdd = null;
                if (CommonTrash != null)
                {
                    stateToAdd = CommonTrash;
                    CommonTrash = CommonTrash.Next;
                    stateToAdd.Next = null;
                }
                else
                {
                    stateToAdd
                        = new GenericDBCommonState();
                }

                stateToAdd.Reset(key.body.Position, key.body.Rotation, key.body.LinearVelocity,
                    key.body.AngularVelocity);

                GenericDBCommonState previous = CommonStates;
                CommonStates = stateToAdd;
                CommonStates.Next = previous;
            }

            if (UncommonStates == null || !UncommonStates.Equals(key))
            {
                GenericDBUncommonState stateToAdd = null;
                if (UncommonTrash != null)
                {
                    stateToAdd = UncommonTrash;
                    UncommonTrash = UncommonTrash.Next;
                    stateToAdd.Next = null;
                }
                else
                {
                    stateToAdd
                        = new GenericDBUncommonState();
                }

                // A key outside any region is stored as index -1, which PopAndSet treats as no
                // region to reapply.
                stateToAdd.Reset(key.body.Force, key.body.Torque, key.LayerDepth,
                    key.ContainingETR == null ? -1 : key.ContainingETR.StaticListIndex,
                    key.body.Enabled);

                GenericDBUncommonState previous = UncommonStates;
                UncommonStates = stateToAdd;
                UncommonStates.Next = previous;
            }
        }

        public void PopAndSet()
        {
            bool keyChanged = false;
            KeyBacktrackState removedKeyStatesToAdd = null;
            bool genericCommonChanged = false;
            GenericDBCommonState removedGenericCommonStatesToAdd = null;
            bool genericUncommonChanged = false;
            GenericDBUncommonState removedGenericUncommonStatesToAdd = null;

            // Snapshots stamped later than the rewind time are unlinked and returned to the free
            // list, newest first.
            while (KeyStates != null && KeyStates.TimeStamp > GameClock.BacktrackNow)
            {
                keyChanged = true;
                removedKeyStatesToAdd = KeyStates;
                KeyStates = KeyStates.Next;
                removedKeyStatesToAdd.Next = KeyTrash;
                KeyTrash = removedKeyStatesToAdd;
            }

            // The first snapshot at or before the rewind time stays on the stack and becomes the
            // source for restoring. If every snapshot was newer, the stack ends empty and the last
            // node moved to trash, the oldest, is still the one read below.
            if (KeyStates != null && KeyStates.TimeStamp <= GameClock.BacktrackNow)
            {
                keyChanged = true;
                removedKeyStatesToAdd = KeyStates;
            }

            while (CommonStates != null && CommonStates.TimeStamp > GameClock.BacktrackNow)
            {
                genericCommonChanged = true;
                removedGenericCommonStatesToAdd = CommonStates;
                CommonStates = CommonStates.Next;
                removedGenericCommonStatesToAdd.Next = CommonTrash;
                CommonTrash = removedGenericCommonStatesToAdd;
            }

            if (CommonStates != null && CommonStates.TimeStamp <= GameClock.BacktrackNow)
            {
                genericCommonChanged = true;
                removedGenericCommonStatesToAdd = CommonStates;
            }

            while (UncommonStates != null && UncommonStates.TimeStamp > GameClock.BacktrackNow)
            {
                genericUncommonChanged = true;
                removedGenericUncommonStatesToAdd = UncommonStates;
                UncommonStates = UncommonStates.Next;
                removedGenericUncommonStatesToAdd.Next = UncommonTrash;
                UncommonTrash = removedGenericUncommonStatesToAdd;
            }

            if (UncommonStates != null && UncommonStates.TimeStamp <= GameClock.BacktrackNow)
            {
                genericUncommonChanged = true;
                removedGenericUncommonStatesToAdd = UncommonStates;
            }

            // Each of the three parts of state is written back only when its own stack had a
            // snapshot to read.
            if (keyChanged)
            {
                key.transparency = removedKeyStatesToAdd.Transparency;
                key.transitionPosition.IsTransitioning
                    = removedKeyStatesToAdd.IsPositionTransitioning;
                key.HasBeenPickedUp = removedKeyStatesToAdd.HasBeenPickedUp;
                key.layerDepthBeforePickedUp
                    = removedKeyStatesToAdd.LayerDepthBeforeGettingPickedUp;
                // Target and previous position, and the recomputed launch times, are only restored
                // when the snapshot was mid-transition.
                if (removedKeyStatesToAdd.IsPositionTransitioning)
                {
                    key.transitionPosition.Target = removedKeyStatesToAdd.TransitionTarget;
                    key.transitionPosition.Previous = removedKeyStatesToAdd.TransitionPrevious;
                    // Moves the launch time back from now in proportion to the stored completion;
                    // for example 0.25 gives GameClock.Now minus 2,500,000, and Update then
                    // recomputes the position from those launch times.
                    long launchTime = GameClock.Now - (long)(10000000f
                        * removedKeyStatesToAdd.TransitionDonePercent);
                    key.transitionPosition.X.LaunchTime = launchTime;
                    key.transitionPosition.Y.LaunchTime = launchTime;
                    key.transitionPosition.Update();
                }
            }

            if (genericCommonChanged)
            {
                key.body.Position = removedGenericCommonStatesToAdd.Position;
                key.body.Rotation = removedGenericCommonStatesToAdd.Rotation;
                key.body.LinearVelocity = removedGenericCommonStatesToAdd.LinearVelocity;
                // previousVelocity is set to the restored velocity so it matches the body instead
                // of keeping the value from before the rewind.
                key.previousVelocity = removedGenericCommonStatesToAdd.LinearVelocity;
                key.body.AngularVelocity = removedGenericCommonStatesToAdd.AngularVelocity;
            }

            if (genericUncommonChanged)
            {
                key.LayerDepth = removedGenericUncommonStatesToAdd.LayerDepth;
                key.body.Force = removedGenericUncommonStatesToAdd.Force;
                key.body.Torque = removedGenericUncommonStatesToAdd.Torque;
                key.body.Enabled = removedGenericUncommonStatesToAdd.Enabled;

                // The region is looked up and reapplied only when the stored index is not -1 and
                // differs from the last one applied, so rewinding inside the same region does not
                // reapply it; a -1 index leaves ContainingETR unchanged.
                if (removedGenericUncommonStatesToAdd.ContainingETRIndex != -1
                    && removedGenericUncommonStatesToAdd.ContainingETRIndex
                    != key.lastETRIndexApplied)
                {
                    key.ContainingETR = EscherianTriggerRegion
                        .AllRegions[removedGenericUncommonStatesToAdd.ContainingETRIndex];
                    if (key.ContainingETR != null)
                    {
                        // The restored layer depth is saved before ApplyToDynamicBody and written
                        // back after it, so the value from the snapshot is what remains on the
                        // key.
                        float layerDepth = key.LayerDepth;
                        key.ContainingETR.ApplyToDynamicBody(key);
                        key.LayerDepth = layerDepth;
                        key.lastETRIndexApplied
                            = removedGenericUncommonStatesToAdd.ContainingETRIndex;
                    }
                }
            }
        }

        #endregion
    }
}
