/*
 * Snapshot node of a gravity plane controller's on flag and effect factor, stamped with the
 * backtrack clock and chained through Next.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock
{
    internal class GravityControllerBacktrackState
    {
        #region attributes

        public float EffectFactor;

        public bool IsOn;
        
        public GravityControllerBacktrackState Next;
        
        public long TimeStamp;

        #endregion

        #region constructors

        public GravityControllerBacktrackState()
        {
            
        }

        #endregion

        #region reset

        public void Reset(bool isOn, float effectFactor)
        {
            TimeStamp = GameClock.BacktrackNow;
            IsOn = isOn;
            EffectFactor = effectFactor;

        }

        #endregion

        #region equals

        public bool Equals(GravityPlaneController Controller)
        {
            // Factors within 0.01 count as equal, except that a live factor of exactly 0 only
            // matches a stored 0: a stored 0.005 against a live 0 differs by 0.005 yet fails the
            // last test, so the zero gets recorded.
            return IsOn == Controller.IsOn
                && Math.Abs(EffectFactor - Controller.effect.Factor) < 0.01f
                && !(Controller.effect.Factor == 0 && (EffectFactor != 0));
        }

        #endregion
    }
}
