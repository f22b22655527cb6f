/*
 * Records a gravity plane controller's on flag and effect factor over backtrack time and restores
 * them when time is wound back. Push adds a node only when the controller no longer matches the
 * newest record, recycling nodes from the Trash free list. PopAndSet unwinds to
 * GameClock.BacktrackNow and applies the newest remaining record; Clear empties the history into
 * Trash.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    class GravityControllerBacktrackStateManager : IBacktrackStateManager
    {
        #region attributes

        public GravityPlaneController Controller;

        public GravityControllerBacktrackState States;

        public GravityControllerBacktrackState Trash;

        #endregion

        #region constructors

        public GravityControllerBacktrackStateManager(GravityPlaneController controller)
        {
            Controller = controller;
            // Fifty nodes are preallocated; Push creates more once the free list is empty.
            for (int i = 0; i < 50; i++)
            {
                GravityControllerBacktrackState newState
                    = new GravityControllerBacktrackState();
                newState.Next = Trash;
                Trash = newState;
            }
        }

        #endregion

        #region IBacktrackStateManager implementation

        public void Clear()
        {
            // Moves nodes one at a time from the head of the history onto the free list.
            while (States != null)
            {
                GravityControllerBacktrackState removedStateToAdd = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = removedStateToAdd;
            }
        }

        public void Push()
        {
            // Because Equals allows a 0.01 tolerance against the newest record, a slowly drifting
            // factor is recorded only after it has moved 0.01 away from that record.
            if (States == null || !States.Equals(Controller))
            {
                GravityControllerBacktrackState stateToAdd = null;
                if (Trash != null)
                {
                    stateToAdd = Trash;
                    Trash = Trash.Next;
                    stateToAdd.Next = null;
                }
                else
                {
                    stateToAdd
                        = new GravityControllerBacktrackState();
                }

                stateToAdd.Reset(Controller.IsOn, Controller.effect.Factor);

                GravityControllerBacktrackState previous = States;
                States = stateToAdd;
                States.Next = previous;
            }
        }

        public void PopAndSet()
        {
            bool changed = false;
            GravityControllerBacktrackState removedStatesToAdd = null;

            // For example, with records stamped 30, 20 and 10 and BacktrackNow at 15, the 30 and
            // 20 nodes go back to Trash and the 10 node is applied.
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
                States = States.Next;
                removedStatesToAdd.Next = Trash;
                Trash = removedStatesToAdd;
            }

            // The matching head stays in the history so later unwinds can still land on it.
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
            }

            // An empty history changes nothing; when every record was newer, the last one
            // discarded is applied.
            if (changed)
            {
                Controller.IsOn = removedStatesToAdd.IsOn;
                Controller.effect.Factor = removedStatesToAdd.EffectFactor;
            }
        }

        #endregion
    }
}
