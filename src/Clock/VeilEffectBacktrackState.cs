/*
 * Snapshot node of a NegativeRegionEffect's AllFactor, stamped with the backtrack clock; Equals
 * uses exact float equality, so any change counts as different.
 */
using TheBridge.Effects;

namespace TheBridge.Clock
{
    internal class VeilEffectBacktrackState
    {
        public float AllEffectFactor;
        public VeilEffectBacktrackState Next;
        public long TimeStamp;

        public void Reset(float allFactor)
        {
            TimeStamp = GameClock.BacktrackNow;
            AllEffectFactor = allFactor;
        }

        public bool Equals(NegativeRegionEffect other)
        {
            return AllEffectFactor == other.AllFactor;
        }
    }
}
