/*
 * Snapshot node for the mirrored variant of World2Level2: which mirrored configuration is active,
 * the vortex effect target, and a current and a target transparency for the death ball, button,
 * key, goal and each mirrored door. Reset fills every field and stamps GameClock.BacktrackNow, so
 * one node can be pooled and reused, and Next chains nodes into a history list. Equals decides
 * whether the live level still matches this record.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;
using System;

namespace TheBridge.Clock
{
    internal class MirroredW2L2BacktrackState
    {
        #region attributes

        /// <summary>
        /// Each object has a pair of fields: the transparency it showed when recorded and the
        /// target it was heading toward.
        /// </summary>
        public float ButtonTransparency;
        
        public float ButtonTransparencyTarget;

        /// <summary>
        /// The current value is read from level.deathBall.Transparency, while the target is kept on
        /// the level itself.
        /// </summary>
        public float DeathBallTransparency;
        
        public float DeathBallTransparencyTarget;

        public float GoalTransparency;
        
        public float GoalTransparencyTarget;
        
        /// <summary>
        /// Compared against the key's ExternalTransparencyOverride rather than a Transparency
        /// property, as Equals shows.
        /// </summary>
        public float KeyTransparency;
        
        public float KeyTransparencyTarget;
        
        /// <summary>
        /// Doors are grouped by mirrored configuration number: configurations 0 and 4 each have a
        /// left and a right door, and 1 to 3 have a single door.
        /// </summary>
        public float MirroredConfig0DoorLeftTransparency;
        
        public float MirroredConfig0DoorLeftTransparencyTarget;
        
        public float MirroredConfig0DoorRightTransparency;
        
        public float MirroredConfig0DoorRightTransparencyTarget;

        public float MirroredConfig1DoorTransparency;
        
        public float MirroredConfig1DoorTransparencyTarget;

        public float MirroredConfig2DoorTransparency;
        
        public float MirroredConfig2DoorTransparencyTarget;

        public float MirroredConfig3DoorTransparency;
        
        public float MirroredConfig3DoorTransparencyTarget;

        public float MirroredConfig4DoorLeftTransparency;
        
        public float MirroredConfig4DoorLeftTransparencyTarget;

        public float MirroredConfig4DoorRightTransparency;
        
        public float MirroredConfig4DoorRightTransparencyTarget;
        
        /// <summary>
        /// Compared exactly in Equals, so any change of configuration makes it return false.
        /// </summary>
        public int MirroredModeConfiguration;
        
        public MirroredW2L2BacktrackState Next;
        
        public long TimeStamp;

        /// <summary>
        /// Only a target is kept for the vortex effect; no current value is stored beside it.
        /// </summary>
        public float VortexEffectTarget;

        #endregion

        #region constructors

        /// <summary>
        /// Fields keep their defaults until Reset is called, so a freshly made node has TimeStamp
        /// 0.
        /// </summary>
        public MirroredW2L2BacktrackState()
        {
            
        }

        #endregion

        #region reset

        /// <summary>
        /// Parameters share the field names, which is why every assignment goes through this. Their
        /// order follows the objects (configuration, death ball, vortex, button, key, goal, then
        /// doors 0 to 4), so callers must pass values in that order.
        /// </summary>
        public void Reset(int MirroredModeConfiguration, float DeathBallTransparency,
            float DeathBallTransparencyTarget, float VortexEffectTarget,
            float ButtonTransparency, float ButtonTransparencyTarget,
            float KeyTransparency, float KeyTransparencyTarget,
            float GoalTransparency, float GoalTransparencyTarget,
            float MirroredConfig0DoorLeftTransparency,
            float MirroredConfig0DoorLeftTransparencyTarget,
            float MirroredConfig0DoorRightTransparency,
            float MirroredConfig0DoorRightTransparencyTarget,
            float MirroredConfig1DoorTransparency, float MirroredConfig1DoorTransparencyTarget,
            float MirroredConfig2DoorTransparency, float MirroredConfig2DoorTransparencyTarget,
            float MirroredConfig3DoorTransparency, float MirroredConfig3DoorTransparencyTarget,
            float MirroredConfig4DoorLeftTransparency,
            float MirroredConfig4DoorLeftTransparencyTarget,
            float MirroredConfig4DoorRightTransparency,
            float MirroredConfig4DoorRightTransparencyTarget)
        {
            // Stamped with the backtrack clock like the other snapshot nodes, so the stamp can be
            // compared against GameClock.BacktrackNow when unwinding.
            TimeStamp = GameClock.BacktrackNow;
            
            this.MirroredModeConfiguration = MirroredModeConfiguration;
            this.DeathBallTransparency = DeathBallTransparency;
            this.DeathBallTransparencyTarget = DeathBallTransparencyTarget;
            this.VortexEffectTarget = VortexEffectTarget;
            this.ButtonTransparency = ButtonTransparency;
            this.ButtonTransparencyTarget = ButtonTransparencyTarget;
            this.KeyTransparency = KeyTransparency;
            this.KeyTransparencyTarget = KeyTransparencyTarget;
            this.GoalTransparency = GoalTransparency;
            this.GoalTransparencyTarget = GoalTransparencyTarget;

            // Door values follow the same current/target pattern, one pair per door.
            this.MirroredConfig0DoorLeftTransparency = MirroredConfig0DoorLeftTransparency;
            this.MirroredConfig0DoorLeftTransparencyTarget
                = MirroredConfig0DoorLeftTransparencyTarget;

            this.MirroredConfig0DoorRightTransparency = MirroredConfig0DoorRightTransparency;
            this.MirroredConfig0DoorRightTransparencyTarget
                = MirroredConfig0DoorRightTransparencyTarget;

            this.MirroredConfig1DoorTransparency = MirroredConfig1DoorTransparency;
            this.MirroredConfig1DoorTransparencyTarget = MirroredConfig1DoorTransparencyTarget;

            this.MirroredConfig2DoorTransparency = MirroredConfig2DoorTransparency;
            this.MirroredConfig2DoorTransparencyTarget = MirroredConfig2DoorTransparencyTarget;

            this.MirroredConfig3DoorTransparency = MirroredConfig3DoorTransparency;
            this.MirroredConfig3DoorTransparencyTarget = MirroredConfig3DoorTransparencyTarget;

            this.MirroredConfig4DoorLeftTransparency = MirroredConfig4DoorLeftTransparency;
            this.MirroredConfig4DoorLeftTransparencyTarget
                = MirroredConfig4DoorLeftTransparencyTarget;

            this.MirroredConfig4DoorRightTransparency = MirroredConfig4DoorRightTransparency;
            this.MirroredConfig4DoorRightTransparencyTarget
                = MirroredConfig4DoorRightTransparencyTarget;
        }

        #endregion

        #region equals

        public bool Equals(World2Level2 level)
        {
            // Current transparencies match within 0.01, while targets, the configuration and the
            // vortex target must be exactly equal. A door fading from 0.500 to 0.507 still
            // matches, so during a fade the live value has to move 0.01 away from the stored one
            // before this returns false, whereas any target change does so at once.
            return MirroredModeConfiguration == level.MirroredModeConfiguration
                && (Math.Abs(DeathBallTransparency - level.deathBall.Transparency) < 0.01f)
                && DeathBallTransparencyTarget == level.DeathBallTransparencyTarget
                && VortexEffectTarget == level.VortexEffectTarget
                && (Math.Abs(ButtonTransparency - level.button.Transparency) < 0.01f)
                && ButtonTransparencyTarget == level.ButtonTransparencyTarget
                && (Math.Abs(KeyTransparency - level.key.ExternalTransparencyOverride) < 0.01f)
                && KeyTransparencyTarget == level.KeyTransparencyTarget
                && (Math.Abs(GoalTransparency - level.goal.Transparency) < 0.01f)
                && GoalTransparencyTarget == level.GoalTransparencyTarget
                && (Math.Abs(MirroredConfig0DoorLeftTransparency
                    - level.MirroredConfig0DoorLeft.Transparency) < 0.01f)
                && (MirroredConfig0DoorLeftTransparencyTarget
                    == level.MirroredConfig0DoorLeftTransparencyTarget)
                && (Math.Abs(MirroredConfig0DoorRightTransparency
                    - level.MirroredConfig0DoorRight.Transparency) < 0.01f)
                && (MirroredConfig0DoorRightTransparencyTarget
                    == level.MirroredConfig0DoorRightTransparencyTarget)
                && (Math.Abs(MirroredConfig1DoorTransparency
                    - level.MirroredConfig1Door.Transparency) < 0.01f)
                && (MirroredConfig1DoorTransparencyTarget
                    == level.MirroredConfig1DoorTransparencyTarget)
                && (Math.Abs(MirroredConfig2DoorTransparency
                    - level.MirroredConfig2Door.Transparency) < 0.01f)
                && (MirroredConfig2DoorTransparencyTarget
                    == level.MirroredConfig2DoorTransparencyTarget)
                && (Math.Abs(MirroredConfig3DoorTransparency
                    - level.MirroredConfig3Door.Transparency) < 0.01f)
                && (MirroredConfig3DoorTransparencyTarget
                    == level.MirroredConfig3DoorTransparencyTarget)
                && (Math.Abs(MirroredConfig4DoorLeftTransparency
                    - level.MirroredConfig4DoorLeft.Transparency) < 0.01f)
                && (MirroredConfig4DoorLeftTransparencyTarget
                    == level.MirroredConfig4DoorLeftTransparencyTarget)
                && (Math.Abs(MirroredConfig4DoorRightTransparency
                    - level.MirroredConfig4DoorRight.Transparency) < 0.01f)
                && (MirroredConfig4DoorRightTransparencyTarget
                    == level.MirroredConfig4DoorRightTransparencyTarget);
        }

        #endregion
    }
}
