/*
 * Records and restores the dark-level unlocker's visual state (two global flags and two timed
 * transitions) across backtrack time. Push snapshots it only when backtracking is enabled and the
 * state differs from the newest record, drawing nodes from the Trash free list. PopAndSet discards
 * records newer than GameClock.BacktrackNow, writes the newest survivor back and rebuilds each
 * transition's launch time from its stored fraction. Clear moves the whole history to Trash.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.Rendering;
using TheBridge.GameElements;

namespace TheBridge.Clock
{
    class HypercubeBacktrackStateManager : IBacktrackStateManager
    {
        #region attributes

        public DarkLevelsUnlocker Hypercube;

        public HypercubeBacktrackState States;

        public HypercubeBacktrackState Trash;

        #endregion

        #region constructors

        public HypercubeBacktrackStateManager(DarkLevelsUnlocker hypercube)
        {
            Hypercube = hypercube;
            // 150 nodes are preallocated; Push allocates more if the free list runs out.
            for (int i = 0; i < 150; i++)
            {
                HypercubeBacktrackState newState
                    = new HypercubeBacktrackState();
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
                HypercubeBacktrackState removedStateToAdd = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = removedStateToAdd;
            }
        }

        public void Push()
        {
            // While TimeBacktracker reports backtracking disabled nothing is recorded, though
            // PopAndSet and Clear still act on the existing history.
            if (TimeBacktracker.IsDisabled())
            {
                return;
            }
            
            if (States == null || !States.Equals(Hypercube))
            {
                HypercubeBacktrackState stateToAdd = null;
                if (Trash != null)
                {
                    stateToAdd = Trash;
                    Trash = Trash.Next;
                    stateToAdd.Next = null;
                }
                else
                {
                    stateToAdd
                        = new HypercubeBacktrackState();
                }

                stateToAdd.Reset(Drawer.MirrorScreen, GameWorld.EnableDarkWorlds,
                    Hypercube.effectFactor.Previous, Hypercube.effectFactor.Target,
                    Hypercube.effectFactor.GetPercentageDone(),
                    Hypercube.transparency.Previous, Hypercube.transparency.Target,
                    Hypercube.transparency.GetPercentageDone());

                HypercubeBacktrackState previous = States;
                States = stateToAdd;
                States.Next = previous;
            }
        }

        public void PopAndSet()
        {
            bool changed = false;
            HypercubeBacktrackState removedStatesToAdd = null;

            // Unwinds newest-first, returning each record stamped after the target time to Trash.
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
                States = States.Next;
                removedStatesToAdd.Next = Trash;
                Trash = removedStatesToAdd;
            }

            // The newest record at or before the target stays in the list and is the one applied.
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                changed = true;
                removedStatesToAdd = States;
            }

            if (changed)
            {
                // These are static members of Drawer and GameWorld, so restoring them changes
                // state shared beyond this unlocker.
                Drawer.MirrorScreen = removedStatesToAdd.MirrorScreen;
                GameWorld.EnableDarkWorlds = removedStatesToAdd.DarkModeEnabled;
                Hypercube.effectFactor.Previous = removedStatesToAdd.EffectPrevious;
                Hypercube.effectFactor.Target = removedStatesToAdd.EffectTarget;
                // The launch time is set back from GameClock.Now by the stored fraction times
                // 40000000; a fraction of 0.25 gives Now - 10000000. Update is called straight
                // after.
                Hypercube.effectFactor.LaunchTime
                    = GameClock.Now - (long)(40000000f
                    * removedStatesToAdd.EffectPercentageDone);
                Hypercube.effectFactor.Update();
                Hypercube.transparency.Previous = removedStatesToAdd.TransparencyPrevious;
                Hypercube.transparency.Target = removedStatesToAdd.TransparencyTarget;
                // The span depends on the target: 20000000 when the target is 0, otherwise
                // 10000000. A fraction of 0.5 gives Now - 10000000 for a zero target and Now -
                // 5000000 for any other.
                Hypercube.transparency.LaunchTime
                    = GameClock.Now - (long)((removedStatesToAdd.TransparencyTarget == 0 ?
                    20000000
                    : 10000000)
                    * removedStatesToAdd.TransparencyPercentageDone);
                Hypercube.transparency.Update();
            }
        }

        #endregion
    }
}
