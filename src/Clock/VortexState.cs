/*
 * Snapshot node of a vortex's on flag and effect factor, stamped with the backtrack clock.
 */
using System;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    internal class VortexState
    {
        public float EffectFactor;
        public bool IsOn;
        public VortexState Next;
        public long TimeStamp;

        public void Reset(bool isOn, float factor)
        {
            TimeStamp = GameClock.BacktrackNow;
            IsOn = isOn;
            EffectFactor = factor;
        }

        public bool Equals(Vortex vortex)
        {
            // Factors within 0.02 of each other match, except a live 0 against a nonzero snapshot:
            // a stored 0.015 with a live 0 still pushes a new node.
            return IsOn == vortex.IsOn && Math.Abs(EffectFactor - vortex.effect.Factor) < 0.02f
                   && !(vortex.effect.Factor == 0 && EffectFactor != 0);
        }
    }
}
