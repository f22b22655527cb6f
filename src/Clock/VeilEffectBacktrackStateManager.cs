/*
 * Records and rewinds one NegativeRegionEffect's AllFactor. Push puts a time-stamped node on the
 * newest-first States list when the value has changed. PopAndSet moves nodes stamped later than
 * GameClock.BacktrackNow onto the Trash free list and writes back the newest remaining value.
 */
using TheBridge.Effects;

namespace TheBridge.Clock
{
    internal class VeilEffectBacktrackStateManager : IBacktrackStateManager
    {
        public NegativeRegionEffect Effect;
        public VeilEffectBacktrackState States;
        public VeilEffectBacktrackState Trash;

        public VeilEffectBacktrackStateManager(NegativeRegionEffect effect)
        {
            Effect = effect;
            // Pool of 100 reusable nodes. Push allocates only when Trash runs out, and Clear
            // returns every recorded node to it.
            for (var i = 0; i < 100; i++)
            {
                var t = new VeilEffectBacktrackState {Next = Trash};
                Trash = t;
            }
        }

        public void Clear()
        {
            while (States != null)
            {
                VeilEffectBacktrackState t = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = t;
            }
        }

        /// <summary>
        /// Because Equals is exact, a factor that changes every frame adds a node every frame.
        /// </summary>
        public void Push()
        {
            if (States == null || !States.Equals(Effect))
            {
                VeilEffectBacktrackState trash = null;
                if (Trash != null)
                {
                    trash = Trash;
                    Trash = Trash.Next;
                    trash.Next = null;
                }
                else
                {
                    trash = new VeilEffectBacktrackState();
                }
                trash.Reset(Effect.AllFactor);
                VeilEffectBacktrackState temp = States;
                States = trash;
                States.Next = temp;
            }
        }

        public void PopAndSet()
        {
            bool foundAvailableState = false;
            VeilEffectBacktrackState valueToUse = null;
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
                States = States.Next;
                valueToUse.Next = Trash;
                Trash = valueToUse;
            }
            // The node at or before BacktrackNow is read but kept, so it stays available for later
            // frames of the same rewind.
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
            }
            if (foundAvailableState)
            {
                Effect.AllFactor = valueToUse.AllEffectFactor;
            }
        }
    }
}
