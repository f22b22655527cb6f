/*
 * Records and rewinds a Vortex's on flag and effect factor using pooled States and Trash lists.
 * Push adds a VortexState stamped by the backtrack clock when the vortex no longer matches the
 * newest node. PopAndSet discards nodes stamped after GameClock.BacktrackNow into Trash and
 * applies the newest node left.
 */
using TheBridge.GameElements;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    internal class VortexBacktrackStateManager : IBacktrackStateManager
    {
        public VortexState States;
        public VortexState Trash;
        public Vortex vortex;

        public VortexBacktrackStateManager(Vortex vortex)
        {
            this.vortex = vortex;
            // 100 nodes are preallocated; Push allocates only once all of them are in use.
            for (var i = 0; i < 100; i++)
            {
                var t = new VortexState {Next = Trash};
                Trash = t;
            }
        }

        public void Clear()
        {
            while (States != null)
            {
                VortexState t = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = t;
            }
        }

        public void Push()
        {
            // Nothing is recorded while the player is BeingDrawn or WaitingToBeDrawn, so a rewind
            // through that stretch restores the last value recorded before it.
            if (GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.BeingDrawn
                && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WaitingToBeDrawn)
                if (States == null || !States.Equals(vortex))
                {
                    VortexState trash = null;
                    if (Trash != null)
                    {
                        trash = Trash;
                        Trash = Trash.Next;
                        trash.Next = null;
                    }
                    else
                    {
                        trash = new VortexState();
                    }
                    trash.Reset(vortex.IsOn, vortex.effect.Factor);
                    VortexState temp = States;
                    States = trash;
                    States.Next = temp;
                }
        }

        public void PopAndSet()
        {
            bool foundAvailableState = false;
            VortexState valueToUse = null;
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
                States = States.Next;
                valueToUse.Next = Trash;
                Trash = valueToUse;
            }
            // If every node is newer than BacktrackNow, the last one discarded is still applied,
            // because valueToUse keeps pointing at it.
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
            }
            if (foundAvailableState)
            {
                vortex.effect.Factor = valueToUse.EffectFactor;
                vortex.IsOn = valueToUse.IsOn;
            }
        }
    }
}
