/*
 * Tracks the hub world's fake-tree flag across backtrack time. Push records a node only when the
 * flag differs from the newest record, reusing nodes from the Trash free list. PopAndSet discards
 * records stamped after GameClock.BacktrackNow and writes the newest survivor back to the hub;
 * Clear returns the whole history to Trash. Since only flips are recorded, the history holds one
 * node per change rather than one per Push call.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels.Hub;

namespace TheBridge.Clock
{
    class HubBacktrackStateManager : IBacktrackStateManager
    {
        #region attributes

        public HubBacktrackState States;

        public HubBacktrackState Trash;

        public HubWorld hub;

        #endregion

        #region constructors

        public HubBacktrackStateManager(HubWorld hub)
        {
            this.hub = hub;
            // Ten nodes are preallocated; further ones are created as needed.
            for (int i = 0; i < 10; i++)
            {
                HubBacktrackState newState
                    = new HubBacktrackState();
                newState.Next = Trash;
                Trash = newState;
            }
        }

        #endregion

        #region IBacktrackStateManager implementation

        public void Clear()
        {
            while (States != null)
            {
                HubBacktrackState removedStateToAdd = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = removedStateToAdd;
            }
        }

        public void Push()
        {
            // An empty history always takes the first snapshot, giving PopAndSet a baseline to
            // fall back to.
            if (States == null || !States.Equals(hub))
            {
                HubBacktrackState stateToAdd = null;
                if (Trash != null)
                {
                    stateToAdd = Trash;
                    Trash = Trash.Next;
                    stateToAdd.Next = null;
                }
                else
                {
                    stateToAdd
                        = new HubBacktrackState();
                }

                stateToAdd.Reset(hub.enableFakeTree);

                HubBacktrackState previous = States;
                States = stateToAdd;
                States.Next = previous;
            }
        }

        public void PopAndSet()
        {
            bool changed = false;
            HubBacktrackState removedStatesToAdd = null;

            // Each discarded node goes to the front of Trash for reuse by a later Push.
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
                States = States.Next;
                removedStatesToAdd.Next = Trash;
                Trash = removedStatesToAdd;
            }

            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
            }

            // With an empty history nothing is written; if all records were newer, the value of
            // the last one discarded is still applied.
            if (changed)
            {
                hub.enableFakeTree = removedStatesToAdd.EnableFakeTree;
            }
        }

        #endregion
    }
}
