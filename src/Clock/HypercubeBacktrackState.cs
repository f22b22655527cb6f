/*
 * Snapshot node for the dark-level unlocker: the global mirror-screen and dark-worlds flags, plus
 * the previous value, target and completion fraction of its effect-factor and transparency
 * transitions. Reset stamps it with GameClock.BacktrackNow, and Equals tells the manager whether
 * the live state has moved on since the newest record.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.Rendering;
using TheBridge.GameElements;

namespace TheBridge.Clock
{
    internal class HypercubeBacktrackState
    {
        #region attributes

        public bool DarkModeEnabled;
        
        /// <summary>
        /// Completion fraction of the effect transition as GetPercentageDone returns it; PopAndSet
        /// turns it back into a launch time, which is not stored itself.
        /// </summary>
        public float EffectPercentageDone;
        
        public float EffectPrevious;
        
        public float EffectTarget;
        
        public bool MirrorScreen;
        
        public HypercubeBacktrackState Next;
        
        public long TimeStamp;
        
        /// <summary>
        /// The same fraction for the transparency transition.
        /// </summary>
        public float TransparencyPercentageDone;
        
        public float TransparencyPrevious;
        
        public float TransparencyTarget;

        #endregion

        #region constructors

        public HypercubeBacktrackState()
        {
            
        }

        #endregion

        #region reset

        public void Reset(bool mirrorScreen, bool darkModeEnabled, float effectPrevious,
            float effectTarget, float effectPercentageDone, float transparencyPrevious,
            float transparencyTarget, float transparencyPercentageDone)
        {
            TimeStamp = GameClock.BacktrackNow;
            MirrorScreen = mirrorScreen;
            DarkModeEnabled = darkModeEnabled;
            EffectPrevious = effectPrevious;
            EffectTarget = effectTarget;
            EffectPercentageDone = effectPercentageDone;
            TransparencyPrevious = transparencyPrevious;
            TransparencyTarget = transparencyTarget;
            TransparencyPercentageDone = transparencyPercentageDone;
        }

        #endregion

        #region equals

        public bool Equals(DarkLevelsUnlocker Hypercube)
        {
            // Everything is compared exactly, fractions included, so while either transition is
            // running any change in its fraction makes this false. The two flags are read from
            // static members of Drawer and GameWorld, not from the unlocker.
            return MirrorScreen == Drawer.MirrorScreen
                && DarkModeEnabled == GameWorld.EnableDarkWorlds
                && EffectPrevious == Hypercube.effectFactor.Previous
                && EffectTarget == Hypercube.effectFactor.Target
                && EffectPercentageDone == Hypercube.effectFactor.GetPercentageDone()
                && TransparencyPrevious == Hypercube.transparency.Previous
                && TransparencyTarget == Hypercube.transparency.Target
                && TransparencyPercentageDone == Hypercube.transparency.GetPercentageDone();
        }

        #endregion
    }
}
