/*
 * Snapshot node for a key's own state: transparency, the position transition (whether it is
 * running, its previous and target points, and how far it has got) and pick-up data. Nodes are
 * reset in place and chained through Next, so the key manager can pool them.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Rendering;

namespace TheBridge.Clock
{
    internal class KeyBacktrackState
    {
        #region attributes

        public bool HasBeenPickedUp;

        public bool IsPositionTransitioning;
        
        public float LayerDepthBeforeGettingPickedUp;
        
        public KeyBacktrackState Next;
        
        public long TimeStamp;
        
        /// <summary>
        /// Fraction taken from the transition's X component only; PopAndSet applies it to both the
        /// X and Y launch times.
        /// </summary>
        public float TransitionDonePercent;
        
        public Vector2 TransitionPrevious;
        
        public Vector2 TransitionTarget;
        
        public float Transparency;

        #endregion

        #region constructors

        public KeyBacktrackState()
        {
            
        }

        #endregion

        #region reset

        public void Reset(float transparency, bool isPositionTransitioning,
            Vector2 transitionPrevious, Vector2 transitionTarget, float transitionDonePercent,
            bool hasBeenPickedUp, float layerDepthBeforeGettingPickedUp)
        {
            TimeStamp = GameClock.BacktrackNow;
            Transparency = transparency;
            IsPositionTransitioning = isPositionTransitioning;
            TransitionPrevious = transitionPrevious;
            TransitionTarget = transitionTarget;
            TransitionDonePercent = transitionDonePercent;
            HasBeenPickedUp = hasBeenPickedUp;
            LayerDepthBeforeGettingPickedUp = layerDepthBeforeGettingPickedUp;
        }

        #endregion

        #region equals

        public bool Equals(Key key)
        {
            // Most fields compare exactly (Vector2.Equals is exact per component), but the
            // completion fraction has a 0.02 tolerance with exact endpoints: a stored 0.99 against
            // a live 1 differs by only 0.01 yet fails the endpoint test, so reaching 0 or 1 always
            // breaks the match.
            return Transparency == key.transparency
                && IsPositionTransitioning == key.transitionPosition.IsTransitioning
                && TransitionPrevious.Equals(key.transitionPosition.Previous)
                && TransitionTarget.Equals(key.transitionPosition.Target)
                && (Math.Abs(TransitionDonePercent - (key.transitionPosition.X.GetPercentageDone()))
                    < 0.02f)
                && (!(key.transitionPosition.X.GetPercentageDone() == 0f)
                    || TransitionDonePercent == 0f)
                && (!(key.transitionPosition.X.GetPercentageDone() == 1f)
                    || TransitionDonePercent == 1f)
                && HasBeenPickedUp == key.HasBeenPickedUp
                && LayerDepthBeforeGettingPickedUp == key.layerDepthBeforePickedUp;
        }

        #endregion
    }
}
