/*
 * Extends a physics body with region-driven force overrides, time-backtrack history, motion-blur
 * capture, a smoothed position transition after a rewind, movement and impact sounds, and a
 * shadow. Each Update runs the base update and then, only when no rewind is active, applies region
 * forces and sounds. It then records velocity and position, runs the position override and finally
 * pushes or pops backtrack state. The position override must run before the history step, because
 * the history step clears the flag that marks the first frame after a rewind.
 */
using System.Collections.Generic;
using TheBridge.Audio;
using TheBridge.LevelObjects.Gravity;
using TheBridge.Levels;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.Mathematics;
using TheBridge.OverlayPainting;
using TheBridge.Clock;
using TheBridge.GameElements;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using TheBridge.Cameras;

namespace TheBridge.LevelObjects.PhysicalObjects
{
    class DynamicBody : PhysicalBody
    {
        private readonly GravityPlane initialGravityPlane;
        /// <summary>
        /// Weighted average of vortex force and gravity, built by ComputeAverageVector.
        /// </summary>
        public Vector2 AverageVector;
        public EscherianTriggerRegion ContainingETR;
        public int DynamicBodyIndex;
        /// <summary>
        /// Static counter that hands each new instance its DynamicBodyIndex. Reset never lowers it,
        /// so indices keep rising across level resets.
        /// </summary>
        public static int SharedDynamicBodyIndex = 0;
        public bool IgnoreETRs;
        public bool IsInInsidePartOfPRR;
        public float MoveVolumeMultiplier;
        public float OverlayOffsetRotation;
        public FarseerPhysics.Common.HashSet<int> ShadowIgnoreRegionIndexHash;
        public LinkedList<ShadowIgnoreRegion> ShadowIgnoreRegions;
        public bool UseOverlayPainter;
        public float VeilOrbLayerDepthBoundaryDistanceSquared;
        public GravityPlane baseGP;
        public Vector2 drawOffset;
        /// <summary>
        /// World points and unused points added through Add and AddUnusedPoint. UpdateReset empties
        /// them every cycle.
        /// </summary>
        internal VortexPointContainer intersectingRegions;
        /// <summary>
        /// -1 means no region index has been applied. It is set back to -1 on every non-rewinding
        /// history step.
        /// </summary>
        public int lastETRIndexApplied;
        /// <summary>
        /// Holds up to five states. It is filled only while rewinding and emptied on every normal
        /// step.
        /// </summary>
        public FixedQueue<BodyState> motionBlurStates;
        private SoundEffectInstance movingSound;
        /// <summary>
        /// Times on GameClock before which the move sound and the stop sound may not start again.
        /// </summary>
        private long nextMoveSoundPlayTime;
        private long nextStopSoundPlayTime;
        public tVector2 positionalTransitioner;
        /// <summary>
        /// Last move volume, kept so the volume can fade out once contact is lost.
        /// </summary>
        private float previousMoveVolume;
        private Vector2 previousPosition;
        public IBacktrackStateManager previousStates;
        public Vector2 previousVelocity;
        /// <summary>
        /// Set on each rewind step and cleared by the first normal step that follows.
        /// </summary>
        private bool previouslyBacktracking;
        public ShadowDisplay shadow;
        protected float shadowBottomHeight;
        protected Vector2 shadowDrawOffset;
        protected float shadowScale;
        protected float shadowTopHeight;
        protected float shadowWidth;
        private bool useShadows;
        protected MovementSoundData soundData;

        #region Constructor

        /// <summary>
        /// Same as the main constructor, with shadows turned on.
        /// </summary>
        public DynamicBody(Levels.Level level, float layerDepth, GravityPlane gravityPlane, MovementSoundData soundData,
            float shadowTopLength, float shadowBottomLength, float shadowWidth, float shadowScale, Vector2 drawOffset, IBacktrackStateManager stateManager, float veilOrbLayerDepthBoundaryDistanceSquared)
            : this(level, layerDepth, gravityPlane, soundData, shadowTopLength, shadowBottomLength, shadowWidth, shadowScale, drawOffset, stateManager, veilOrbLayerDepthBoundaryDistanceSquared, true)
        {
        }

        public DynamicBody(Levels.Level level, float layerDepth, GravityPlane gravityPlane, MovementSoundData soundData,
            float shadowTopLength, float shadowBottomLength, float shadowWidth, float shadowScale, Vector2 drawOffset, IBacktrackStateManager stateManager, float veilOrbLayerDepthBoundaryDistanceSquared, bool useShadow)
            : base(level, layerDepth)
        {
            DynamicBodyIndex = SharedDynamicBodyIndex++;
            shadowDrawOffset = Vector2.Zero;
            ShadowIgnoreRegionIndexHash = new FarseerPhysics.Common.HashSet<int>();
            ShadowIgnoreRegions = new LinkedList<ShadowIgnoreRegion>();
            IgnoreETRs = false;
            // Only bodies that do not start on the Normal gravity plane register with the overlay
            // painter. Reset does not revisit this choice.
            UseOverlayPainter = gravityPlane != GravityPlane.Normal;
            OverlayOffsetRotation = 0;
            if (UseOverlayPainter)
            {
                OverlayPainter.AddDynamicBody(this);
            }
            intersectingRegions = new VortexPointContainer();
            baseGP = gravityPlane;
            initialGravityPlane = gravityPlane;
            this.soundData = soundData;
            positionalTransitioner = new tVector2(0, 0);
            previousStates = stateManager;
            // The capacity of five limits how many rewind frames are kept for motion blur.
            motionBlurStates = new FixedQueue<BodyState>(5);
            this.drawOffset = drawOffset;
            shadowTopHeight = shadowTopLength;
            shadowBottomHeight = shadowBottomLength;
            this.shadowWidth = shadowWidth;
            this.shadowScale = shadowScale;
            this.useShadows = useShadow;
            if (useShadow)
            {
                shadow = new ShadowDisplay(this, shadowTopHeight, shadowBottomHeight, shadowWidth, shadowScale);
            }
            SkipShadowIfDynamic = true;
            VeilOrbLayerDepthBoundaryDistanceSquared = veilOrbLayerDepthBoundaryDistanceSquared;
            // The type test is cached once so the history step does not repeat it each update.
            thisIsApple = this is SceneryObjects.Apple;
        }
        #endregion

        /// <summary>
        /// Clears region points for a new cycle. Afterwards AverageVector is plain gravity for the
        /// body's plane until points are added and ComputeAverageVector runs again.
        /// </summary>
        public void UpdateReset()
        {
            intersectingRegions.Clear();
            IsInInsidePartOfPRR = false;
            ComputeAverageVector();
        }

        public override void Reset()
        {
            base.Reset();
            ShadowIgnoreRegionIndexHash.Clear();
            ShadowIgnoreRegions.Clear();
            if (useShadows)
            {
                // A new shadow is created rather than the old one being kept.
                shadow = new ShadowDisplay(this, shadowTopHeight, shadowBottomHeight, shadowWidth, shadowScale);
            }
            baseGP = initialGravityPlane;
            lastETRIndexApplied = -1;
            intersectingRegions.Clear();
            motionBlurStates.Clear();
            ContainingETR = null;
            previouslyBacktracking = false;
            previousStates.Clear();
            positionalTransitioner = new tVector2(0, 0);
            nextMoveSoundPlayTime = 0;
            nextStopSoundPlayTime = 0;
            previousMoveVolume = 0;
            previousVelocity = Vector2.Zero;
            previousPosition = Vector2.Zero;
            MoveVolumeMultiplier = 1;
            // The live move sound is silenced by setting its volume to zero, not stopped.
            if (movingSound != null && !movingSound.IsDisposed)
            {
                movingSound.Volume = 0;
            }
            ComputeAverageVector();
        }

        /// <summary>
        /// createTrash is unused here; overriding classes may act on it.
        /// </summary>
        public virtual void ClearPreviousBacktrackStates(bool createTrash)
        {
            previousStates.Clear();
        }

        public void ComputeAverageVector()
        {
            if (intersectingRegions.WorldPoints.Count == 0)
            {
                // With no level, AverageVector keeps its old value.
                if (level != null)
                    AverageVector = level.physicsSimulator.Gravity[(int)body.gravityPlane]
                                    * (body.Inverted ? -1 : 1);
                return;
            }
            float x = 0;
            float y = 0;
            float count = 0;
            if (Vortex.Instance != null)
            {
                // The force is sampled once at the body's centre and weighted by the point count,
                // with weight count times AppliedForce.
                Vector2 force = Vortex.Instance.GetForce(body.Position, body.LinearVelocity) * intersectingRegions.WorldPoints.Count;
                x += force.X;
                y += force.Y;
                count += intersectingRegions.WorldPoints.Count * Vortex.Instance.AppliedForce;
            }
            // Unused points add gravity from plane 0, not the body's own plane. Example: with 2
            // world points, a vortex force of (10,0), AppliedForce 1, 2 unused points and gravity
            // (0,20), x is 20, y is 40 and count is 4, so the result is (5,10), negated if the
            // body is inverted.
            x += level.physicsSimulator.Gravity[0].X * intersectingRegions.UnusedPoints.Count;
            y += level.physicsSimulator.Gravity[0].Y * intersectingRegions.UnusedPoints.Count;
            count += intersectingRegions.UnusedPoints.Count;
            AverageVector.X = x * (body.Inverted ? -1 : 1) / count;
            AverageVector.Y = y * (body.Inverted ? -1 : 1) / count;
        }

        public void Add(Vector2 worldPoint)
        {
            intersectingRegions.Add(worldPoint);
        }

        public void AddUnusedPoint(Vector2 worldPoint)
        {
            intersectingRegions.AddUnusedPoint(worldPoint);
        }

        /// <summary>
        /// Distance moved since the last Update, per update rather than per second.
        /// </summary>
        public float GetObservedSpeed()
        {
            return (body.Position - previousPosition).Length();
        }

        public override void Update()
        {
            base.Update();
            if (body == null || body.FixtureList == null) return;
            // During a rewind no forces or sounds are applied, so the popped states are not
            // disturbed.
            if (!TimeBacktracker.IsActive())
            {
                ApplyOverrideForces();
                TryPlaySound();
            }
            if (body != null)
            {
                // Recorded after TryPlaySound, so the stop sound compares the current velocity
                // with the one from the previous update.
                previousVelocity = body.LinearVelocity;
                previousPosition = body.Position;
            }
            CheckPositionOverride();
            MaintainPreviousStates();
        }

        public void ApplyOverrideForces()
        {
            // Gravity is turned off whenever any region point exists, even when no vortex force is
            // applied.
            if (intersectingRegions.WorldPoints.Count == 0)
            {
                body.IgnoreGravity = false;
            }
            else
            {
                body.IgnoreGravity = true;
                if (!VeilCameraOverride.IsActive && Vortex.Instance != null)
                {
                    for (int i = 0; i < intersectingRegions.WorldPoints.Count; i++)
                    {
                        Vector2 worldPoint = intersectingRegions.WorldPoints[i];
                        // Each point gets the vortex force at its own position times mass divided
                        // by TotalPoints. With 4 total points, each point takes a quarter of the
                        // mass-scaled force, so unused points dilute the total.
                        body.ApplyForce(Vortex.Instance.GetForce(worldPoint, body.LinearVelocity) * body.Mass
                                        / intersectingRegions.TotalPoints, worldPoint);
                    }
                }
            }
        }

        private void MaintainPreviousStates()
        {
            if (TimeBacktracker.HasInitiallized)
            {
                if (!TimeBacktracker.IsActive())
                {
                    lastETRIndexApplied = -1;
                    if (previouslyBacktracking)
                    {
                        // On the first normal step after a rewind, the containing region is
                        // applied again, but the layer depth the rewind left is kept.
                        if (ContainingETR != null)
                        {
                            float backupLayerDepth = LayerDepth;
                            ContainingETR.ApplyToDynamicBody(this);
                            LayerDepth = backupLayerDepth;
                        }
                        previouslyBacktracking = false;
                    }
                    if (!thisIsApple)
                    {
                        previousStates.Push();
                    }
                    else
                    {
                        Vector2 pos = body.Position;
                        // The apple records history only while it is inside a fixed rectangle.
                        // Outside it, its state is not pushed.
                        if (pos.X > -7500 && pos.X < 4500 && pos.Y > -3000 && pos.Y < 3000)
                            previousStates.Push();
                    }
                    motionBlurStates.Clear();
                }
                else
                {
                    // Rewinding restores the last pushed state and keeps the result for motion
                    // blur. For the player this also includes the animation state, frame, contact
                    // angle and facing.
                    previousStates.PopAndSet();
                    Player player = this as Player;

                    if (player != null)
                    {
                        motionBlurStates.Push(new BodyState(body.Position, body.Rotation, LayerDepth, body.Inverted,
                            player.state, player.GetFrameIndex(), player.GetContactAngle(), player.FacingRight));
                    }
                    else
                    {
                        motionBlurStates.Push(new BodyState(body.Position, body.Rotation, LayerDepth, body.Inverted));
                    }
                    previouslyBacktracking = true;
                }
            }
        }

        private void CheckPositionOverride()
        {
            // The transitioner advances every update, even during a rewind.
            positionalTransitioner.Update();
            if (!TimeBacktracker.IsActive())
            {
                // At this point previouslyBacktracking is still true on the first normal frame,
                // because MaintainPreviousStates clears it later in Update. The transitioner is
                // given the current position then.
                if (previouslyBacktracking)
                {
                    positionalTransitioner.Set(body.Position.X, body.Position.Y);
                }
                if (positionalTransitioner.IsTransitioning)
                {
                    // While transitioning, gravity is turned off and the transitioner sets the
                    // position directly, overriding the physics.
                    body.IgnoreGravity = true;
                    body.Position = positionalTransitioner.Value;
                }
            }
        }

        private bool thisIsApple;

        private void TryPlaySound()
        {
            if (soundData == null || body == null) return;
            #region Move Sound
            if (GameClock.Now >= nextMoveSoundPlayTime)
            {
                Vector2 pos = body.Position;
                float baseMoveVolume = GetMoveVolume();
                // Scales the contact-based volume by the camera's distance volume. A sound is
                // requested only when the result is above zero.
                float moveVolume = baseMoveVolume * level.camera.GetRelativeVolume(ref pos);
                AudioManager.SoundInformation? information = null;
                if (moveVolume > 0)
                    information = GameWorld.audioManager.PlaySound(true, soundData.MovingSound, moveVolume,
                                                                   (float)
                                                                   (level.random.NextDouble()*0.06 - 0.03),
                                                                   level.camera.GetHorizontalPan(ref pos));

                // Noise is flagged from the unscaled volume, so it counts even when the body is
                // off camera.
                if (baseMoveVolume > 0.3f)
                    Levels.World1Level2.HasMadeNoise = true;

                if (information != null)
                {
                    // The next move sound is due at 90% of the clip's duration, so clips overlap
                    // and the sound stays continuous. When nothing played, it retries after a
                    // fixed delay.
                    nextMoveSoundPlayTime = GameClock.Now +
                                            (long)
                                            (information.Value.SoundEffect.Duration.Ticks*.9f);
                    movingSound = information.Value.SoundEffectInstance;
                }
                else
                {
                    nextMoveSoundPlayTime = GameClock.Now + 1000000;
                }
            }
            if (movingSound != null && !movingSound.IsDisposed)
            {
                Vector2 pos = body.Position;
                // Volume and pan are updated each update, and skipped when the position is not a
                // valid number. GetMoveVolume runs a second time here, so on frames when a sound
                // is due the fade step applies twice.
                if (FarseerPhysics.Common.MathUtils.IsValid(pos))
                {
                    movingSound.Volume = GetMoveVolume() * level.camera.GetRelativeVolume(ref pos);
                    movingSound.Pan = level.camera.GetHorizontalPan(ref pos);
                }
            }
            #endregion
            #region Stop Sound
            if (GameClock.Now >= nextStopSoundPlayTime && !positionalTransitioner.IsTransitioning)
            {
                bool valid = false;
                for (ContactEdge edge = body.ContactList; edge != null; edge = edge.Next)
                {
                    // An impact counts only against a static body whose first fixture has
                    // friction, or between two DeathBalls. Any contact edge qualifies, whether or
                    // not it is touching.
                    if (edge.Other.BodyType == BodyType.Static
                        || (edge.Other.UserData is Platforms.Death.DeathBall
                            && this is Platforms.Death.DeathBall))
                    {
                        if (edge.Other.FixtureList.Count > 0 && edge.Other.FixtureList[0].Friction > 0)
                        {
                            valid = true;
                            break;
                        }
                    }
                }
                if (valid)
                {
                    float velocityChange = (body.LinearVelocity - previousVelocity).Length();
                    if (velocityChange > soundData.MinVelocityChange)
                    {
                        // Maps the change in velocity linearly onto 0–1 between the minimum and
                        // maximum. Example: with a minimum of 2, a maximum of 6 and a change of 4,
                        // the volume is 0.5 times MoveVolumeMultiplier.
                        float volume = (MathHelper.Clamp((velocityChange - soundData.MinVelocityChange) / (soundData.MaxVelocityChange - soundData.MinVelocityChange), 0, 1) * MoveVolumeMultiplier);
                        if (this is Platforms.Standard.Block)
                        {
                            Vector2 pos = body.Position;
                            float relVol = volume * level.camera.GetRelativeVolume(ref pos);
                            if (!GameWorld.screens.ContainsLoadingScreen())
                            {
                                // Blocks rumble the controller in proportion to their
                                // camera-relative volume, except while a loading screen is shown.
                                GameWorld.controller.Rumble(
                                    0.4f * relVol,
                                    0.4f * relVol,
                                    10000000);
                            }
                        }

                        if (volume > 0.2f)
                            Levels.World1Level2.HasMadeNoise = true;

                        // DeathBalls are halved after the noise check, so the noise threshold
                        // still uses the full volume.
                        if (this is Platforms.Death.DeathBall)
                            volume *= .5f;
                        level.camera.PlaySpatialSound(true, body.Position, soundData.StopSound, volume,
                                                      (float)
                                                      (level.random.NextDouble()*0.2 - 0.1));
                        nextStopSoundPlayTime = GameClock.Now + 1000000;
                        // Subclasses receive the same volume as a measure of impact strength.
                        DoSmashEffect(volume);
                    }
                }
            }
            #endregion
        }

        public virtual void DoSmashEffect(float smashForce)
        {
        }

        private float GetMoveVolume()
        {
            bool valid = false;
            for (ContactEdge edge = body.ContactList; edge != null; edge = edge.Next)
            {
                // Only contacts that are touching and not marked IgnorePlayerAngleContact count.
                if (!edge.Other.IgnorePlayerAngleContact && edge.Contact.IsTouching())
                {
                    valid = true;
                    break;
                }
            }
            if (valid && !positionalTransitioner.IsTransitioning)
                previousMoveVolume = MathHelper.Clamp(body.LinearVelocity.Length()/soundData.MaxVelocity, 0, 1);
            else previousMoveVolume *= 0.8f;
            return previousMoveVolume * MoveVolumeMultiplier;
        }

        public override void Draw()
        {
            // Bodies outside the camera range draw neither the body nor the shadow.
            if (!level.camera.IsInRange(body.Position)) return;
            base.Draw();
            if (shadow != null)
                shadow.Draw(shadowDrawOffset);
        }
    }
}
