/*
 * Records and rewinds a VeilOrbTransitioner. Push snapshots ten of its fields into a stamped node
 * whenever they drift past the tolerances in VeilOrbBacktrackState.Equals. While rewinding,
 * PopAndSet discards nodes stamped after GameClock.BacktrackNow into the Trash free list and
 * writes the newest remaining snapshot back. Nodes move between States and Trash, so only running
 * out of pooled nodes causes an allocation.
 */
using TheBridge.Levels;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    internal class VeilOrbBacktrackStateManager : IBacktrackStateManager
    {
        public VeilOrbBacktrackState States;
        public VeilOrbBacktrackState Trash;
        public VeilOrbTransitioner orb;

        public VeilOrbBacktrackStateManager(VeilOrbTransitioner orb)
        {
            this.orb = orb;
            // Preallocates 500 nodes on Trash; Push falls back to new only after all of them are
            // on States.
            for (var i = 0; i < 500; i++)
            {
                var t = new VeilOrbBacktrackState {Next = Trash};
                Trash = t;
            }
        }

        public void Clear()
        {
            // Hands every recorded node back to Trash so that later pushes reuse them.
            while (States != null)
            {
                VeilOrbBacktrackState t = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = t;
            }
        }

        public void Push()
        {
            if (States == null || !States.Equals(orb))
            {
                VeilOrbBacktrackState trash = null;
                if (Trash != null)
                {
                    trash = Trash;
                    Trash = Trash.Next;
                    trash.Next = null;
                }
                else
                {
                    trash = new VeilOrbBacktrackState();
                }
                trash.Reset(orb.state.Position, orb.velocity, orb.acceloration, orb.state.Rotation, orb.state.Frame, orb.CurrentTarget,
                    orb.previousTarget, orb.isActive, orb.DistanceToTargetWhenActivated, orb.isDead);
                VeilOrbBacktrackState temp = States;
                States = trash;
                States.Next = temp;
            }
        }

        public void PopAndSet()
        {
            bool foundAvailableState = false;
            VeilOrbBacktrackState valueToUse = null;
            // Example: nodes at 90, 60, 40 with BacktrackNow 50 send 90 and 60 to Trash and
            // restore from 40, which stays on States for later frames.
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
                States = States.Next;
                valueToUse.Next = Trash;
                Trash = valueToUse;
            }
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
            }
            // When States is empty nothing is restored, and the orb keeps its live values.
            if (foundAvailableState)
            {
                orb.velocity = valueToUse.Velocity;
                orb.acceloration = valueToUse.Acceloration;
                orb.state.Rotation = valueToUse.Rotation;
                orb.CurrentTarget = valueToUse.CurrentTarget;
                orb.isActive = valueToUse.IsActive;
                orb.isDead = valueToUse.IsDead;
                orb.previousTarget = valueToUse.PreviousTarget;
                orb.state.Position = valueToUse.Position;
                orb.state.Frame = valueToUse.Frame;
                orb.DistanceToTargetWhenActivated = valueToUse.DistanceToTargetWhenActivated;
            }
        }
    }
}
