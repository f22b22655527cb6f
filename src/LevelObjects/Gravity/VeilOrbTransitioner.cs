/*
 * Flies an orb sprite from one dynamic body to another, speeding up as it goes. Assigning a
 * CurrentTarget that differs from previousTarget starts a flight. Update then notices the change,
 * records the starting distance and resets the speed. On arrival, Update may trigger a screen
 * bulge effect and a sound. While TimeBacktracker is active, movement is replaced by restoring
 * recorded states, and the motion trail is cleared whenever backtracking switches on or off. Draw
 * fades the orb by how far through its flight it is and draws up to five earlier states behind it
 * as a fading trail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.Effects;
using TheBridge.Levels;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.Gravity
{
    class VeilOrbTransitioner
    {
        const float LayerDepth = .975f;
        /// <summary>
        /// velocity is the fraction of the remaining gap covered per update. acceloration is added
        /// to it each update, and JerkIncrease (scaled by the camera's active speed) is added to
        /// acceloration each update.
        /// </summary>
        const float BaseVelocity = 8.5E-4f;
        const float AccelorationIncrease = 2.0E-3f;
        const float JerkIncrease = 1.75E-4f;
        /// <summary>
        /// A squared distance, so arrival happens once the orb is within 10 units of the target.
        /// </summary>
        const float DistanceSquaredToDisappear = 100.0f;
        /// <summary>
        /// Maximum number of past states kept for the motion-blur trail.
        /// </summary>
        const int MaxPreviousPositions = 5;

        public DynamicBody CurrentTarget;
        /// <summary>
        /// Denominator for the fade in GetTransparencyBasedOnDistanceTravelled. It stays 0 until
        /// the first flight.
        /// </summary>
        public float DistanceToTargetWhenActivated;
        public float acceloration;
        public BulgEffect effect;
        public bool isActive;
        public bool isDead;
        public Queue<VeilOrbTransitionState> motionBlurStates;
        public DynamicBody orbTarget;
        public VeilOrbBacktrackStateManager previousStates;
        public DynamicBody previousTarget;
        /// <summary>
        /// Holds last frame's backtracking status, so a switch in either direction can be detected.
        /// </summary>
        bool previouslyBacktracking = false;
        public VeilOrbTransitionState state;
        public float velocity;

        public VeilOrbTransitioner(Level level, DynamicBody orbTarget)
        {
            previousStates = new VeilOrbBacktrackStateManager(this);
            motionBlurStates = new Queue<VeilOrbTransitionState>();
            this.orbTarget = orbTarget;
            effect = new BulgEffect(level.camera, .05f, 10000000f);
            EffectManager.EffectBank.Add(effect);
            Reset();
        }

        float SpeedMultiplier
        {
            get
            {
                // Movement runs at half speed unless the camera override is active.
                return VeilCameraOverride.IsActive ? 1.0f : .5f;
            }

        }

        #region TheBridge.Rendering.ImageType OrbImage
        TheBridge.Rendering.ImageType OrbImage
        {
            get
            {
                return GameElements.GameWorld.player.body.Inverted ? ImageType.OrbNegative : ImageType.OrbPositive;
            }
        }
        #endregion


        /// <summary>
        /// Both targets are set to the player, so no flight begins until CurrentTarget is changed
        /// to some other body.
        /// </summary>
        public void Reset()
        {
            effect.Factor = 0.0f;
            previousStates.Clear();
            CurrentTarget = GameElements.GameWorld.player;
            previousTarget = GameElements.GameWorld.player;
            isActive = false;
            motionBlurStates.Clear();
            previouslyBacktracking = false;
            isDead = false;
            DistanceToTargetWhenActivated = 0.0f;
        }

        public void Update()
        {
            if (isActive && CurrentTarget != null && !isDead)
            {
                // The state is queued before this frame's move, so the trail holds only earlier
                // frames. The oldest entry is dropped once there are more than five.
                motionBlurStates.Enqueue(state);
                if (motionBlurStates.Count > MaxPreviousPositions)
                {
                    motionBlurStates.Dequeue();
                }
            }
            if (previouslyBacktracking != TimeBacktracker.IsActive())
            {
                previouslyBacktracking = TimeBacktracker.IsActive();
                motionBlurStates.Clear();
            }

            if (!TimeBacktracker.IsActive())
            {
                if (!isDead)
                {
                    #region Update target
                    if (CurrentTarget != null && !CurrentTarget.Equals(previousTarget))
                    {
                        if (previousTarget != null)
                        {
                            // When idle, the flight starts at the previous target's position. When
                            // already flying, it continues from wherever the orb is now, and the
                            // distance is measured from there.
                            if (!isActive)
                            {
                                state.Position = previousTarget.body.Position;
                            }
                            DistanceToTargetWhenActivated = (state.Position - CurrentTarget.body.Position).Length();
                        }
                        isActive = true;
                        previousTarget = CurrentTarget;
                        motionBlurStates.Clear();

                        // Speed and acceleration restart on every new target, including a change
                        // made mid-flight.
                        velocity = BaseVelocity;
                        acceloration = AccelorationIncrease * VeilCameraOverride.ActiveSpeed;
                    }
                    #endregion


                    #region move towards target
                    if (isActive && CurrentTarget != null)
                    {
                        Vector2 diff = (CurrentTarget.body.Position - state.Position);
                        // Each step moves a fraction of the remaining gap. For example, the first
                        // step at velocity 0.00085 with multiplier .5 covers 0.000425 of the gap,
                        // and later steps cover more as velocity grows.
                        state.Position += diff * velocity * SpeedMultiplier;
                        // The sprite is rotated a quarter turn from the direction toward the
                        // target.
                        state.Rotation = RotationHelper.Vector2ToAngle(diff.X, diff.Y) + MathHelper.PiOver2;
                        velocity += acceloration;
                        acceloration += JerkIncrease * VeilCameraOverride.ActiveSpeed;
                        if ((state.Position - CurrentTarget.body.Position).LengthSquared() < DistanceSquaredToDisappear)
                        {
                            isActive = false;
                            bool bulg = true;
                            if (CurrentTarget is Player)
                            {
                                // LastBulg is static, so this 7,000,000-unit cooldown on player
                                // arrivals is shared by every orb.
                                if (GameClock.DTNow < LastBulg + (7 * 1000 * 1000))
                                {
                                    bulg = false;
                                }
                            }
                            else if (GameClock.DTNow > LastBulg + (12 * 1000 * 1000))
                            {
                                EffectManager.StopAllBulgEffects();
                            }
                            if (bulg)
                            {
                                LastBulg = GameClock.DTNow;
                                // The bulge effect and the sound below are both suppressed while
                                // the player is being drawn or waiting to be drawn.
                                if (GameElements.GameWorld.player.state != PlayerState.BeingDrawn && GameElements.GameWorld.player.state != PlayerState.WaitingToBeDrawn)
                                {
                                    effect.Start();
                                }
                            }

                            if (GameElements.GameWorld.player.state != PlayerState.BeingDrawn && GameElements.GameWorld.player.state != PlayerState.WaitingToBeDrawn)
                            {
                                GameElements.GameWorld.audioManager.PlaySound(false, SoundType.EnterVeil, .15f, .25f, 0.0f);
                            }
                        }

                        // The animation frame is derived from BacktrackNow, so it advances every
                        // 1,000,000 units and wraps by the image's frame count.
                        state.Frame = (int)(GameClock.BacktrackNow / (1000 * 1000)) % TextureStatic.GetFrames(OrbImage);
                    }
                    #endregion
                }
                // A state is recorded on every non-backtracking frame, even when the orb is dead,
                // so PopAndSet always has a frame to restore.
                previousStates.Push();
            }
            else
            {
                previousStates.PopAndSet();
            }

            if (CurrentTarget != null)
            {
                // Keeps the bulge centred on the target body while the orb is flying or the effect
                // is still running.
                if (isActive || effect.IsActive())
                {
                    effect.SetPosition(CurrentTarget.body.Position);
                }
            }
        }

        private static long LastBulg = 0;

        /// <summary>
        /// Returns 0 at the start and end of a flight and 1 halfway. 4p(1-p) peaks at 1 when p =
        /// .5, and the square root flattens the curve. For example, p = .25 gives sqrt(.75), about
        /// .87.
        /// </summary>
        float GetTransparencyBasedOnDistanceTravelled()
        {
            if (previousTarget == null || CurrentTarget == null)
            {
                return 0.0f;
            }
            float distance = (state.Position - previousTarget.body.Position).Length();
            float percentDistance = MathHelper.Clamp(distance / DistanceToTargetWhenActivated, 0, 1);
            // a sqrt curve to maintain visibility for longer
            return (float)Math.Sqrt(percentDistance * (1f - percentDistance) * 4);
        }
        public void Draw()
        {
            if (isDead)
            {
                return;
            }

            if (isActive && GameElements.GameWorld.player.state != PlayerState.BeingDrawn && GameElements.GameWorld.player.state != PlayerState.WaitingToBeDrawn)
            {
                float alpha = .33f * GetTransparencyBasedOnDistanceTravelled();
                Drawer.Draw(TextureStatic.Get(OrbImage, state.Frame), state.Position, TextureStatic.GetClipRectangle(OrbImage, state.Frame), Color.White * alpha, state.Rotation, TextureStatic.GetOrigin(OrbImage, state.Frame), .5f, SpriteEffects.None, LayerDepth);

                // The trail is enumerated oldest first. It starts at alpha / 2^n and doubles each
                // step, so with five entries the multipliers run 1/32, 1/16, 1/8, 1/4 and 1/2.
                // Depth steps by .00001 from LayerDepth - .00005 up to LayerDepth - .00001.
                float initialMultiplier = 1f / (float)Math.Pow(2, motionBlurStates.Count);
                float depthOffset = LayerDepth - .00001f * motionBlurStates.Count;
                foreach (VeilOrbTransitionState pastState in motionBlurStates)
                {
                    Drawer.Draw(TextureStatic.Get(OrbImage, pastState.Frame), pastState.Position, TextureStatic.GetClipRectangle(OrbImage, pastState.Frame), Color.White * initialMultiplier * alpha, pastState.Rotation, TextureStatic.GetOrigin(OrbImage, pastState.Frame), .5f, SpriteEffects.None, depthOffset);
                    initialMultiplier *= 2;
                    depthOffset += .00001f;
                }
            }
        }

    }
}
