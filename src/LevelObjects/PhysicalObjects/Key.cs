/*
 * Models a collectible key as a Farseer dynamic capsule body tied to one Goal. Construction
 * registers the key with the goal and claims the goal's next lock. Each Update checks the player's
 * distance to the key. When the player comes close with a matching inversion state, or the key
 * accepts either state, the body is disabled and a cubic tween carries it to the goal position,
 * after which the claimed lock is marked open. While time backtracking is active that pickup logic
 * is skipped, but the aura, fade and base update still run. Draw turns travel toward the goal into
 * a 0 to 1 progress that shrinks the draw offset and optionally the scale, then layers the sprite,
 * overlay, aura and motion-blur trails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics;
using TheBridge.OverlayPainting;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.PhysicalObjects
{
    class Key : DynamicBody
    {
        /// <summary>
        /// Depth forced onto the key for as long as its flight to the goal runs; Update saves the
        /// prior depth first so it can be restored.
        /// </summary>
        private const float TransitioningLayerDepth = 0.975f;
        /// <summary>
        /// Minimum gap, in GameClock.Now units, between two wrong-inversion error sounds.
        /// </summary>
        private const long TimeBetweenErrorNoises = 35000000;
        public const float Scale = 0.85f;
        /// <summary>
        /// Static, so the error-sound cooldown is shared by every key rather than kept per key.
        /// </summary>
        private static long NextErrorNoisePlayTime;
        public bool HasBeenPickedUp;
        public tVector2 transitionPosition;
        public float transparency;
        /// <summary>
        /// True while the tween runs, and kept true after a completed pickup, so Update restores
        /// layerDepthBeforePickedUp only when a flight ended with the key still enabled.
        /// </summary>
        private bool previouslyTransitioning;
        private Aura aura;
        public bool CanBePickedUp;
        public float layerDepthBeforePickedUp;
        public Player targetPlayer;
        public float LayerDepthDrawOffset;
        public bool AllowPlayErrorNoiseOnIncorrectInversionTouch;
        private bool invertedMatch;
        public bool DrawBlue;
        public float LastEnabledLayerDepth;
        /// <summary>
        /// Squared distance from key to goal when the body was last enabled; Draw divides by it to
        /// get flight progress.
        /// </summary>
        private float lastEnabledDSFromGoal;
        public bool ForceCloseDistance;
        private bool scaleAsItGoesToDoor;
        /// <summary>
        /// Set while the player is within pickup range, so the error sound can fire only on the
        /// frame contact begins, not on every frame the player stays.
        /// </summary>
        private bool playerPreviouslyOnKey;
        public float ExternalTransparencyOverride;
        public float MaximumAuraLayerDepth;

        readonly Goal goal;
        private readonly GoalLockAnimation goalLock;
        private readonly Vector2 initialPosition;
        private readonly float initialRotation;
        private readonly float initialLayerDepth;

        public Key(Level level, float layerDepth, Goal goal, Vector2 position, float rotation, GravityPlane gravityPlane) :
            this(level, layerDepth, goal, position, rotation, gravityPlane, false)
        {
        }

        public Key(Level level, float layerDepth, Goal goal, Vector2 position, float rotation, GravityPlane gravityPlane, bool inverted) :
            this(level, layerDepth, goal, position, rotation, gravityPlane, inverted, false)
        {
        }

        public Key(Level level, float layerDepth, Goal goal, Vector2 position, float rotation, GravityPlane gravityPlane, bool inverted, bool invertedMatch) :
            this(level, layerDepth, goal, position, rotation, gravityPlane, inverted, invertedMatch, false)
        {
        }

        public Key(Level level, float layerDepth, Goal goal, Vector2 position, float rotation, GravityPlane gravityPlane, bool inverted, bool invertedMatch, bool scaleAsItGoesToDoor) :
            this(level, layerDepth, goal, position, rotation, gravityPlane, inverted, invertedMatch, scaleAsItGoesToDoor, true)
        {

        }

        public Key(Level level, float layerDepth, Goal goal, Vector2 position, float rotation, GravityPlane gravityPlane, bool inverted, bool invertedMatch, bool scaleAsItGoesToDoor, bool useShadows) :
            base(level, layerDepth, gravityPlane, new MovementSoundData(SoundType.KeySlide, SoundType.KeyPickup, 500f, 80f, 500f), 34f, 34f, 25.5f, 1f, 0.3f * PerspectiveFinder.GetOffsetVector(), new KeyBacktrackStateManager(), 100f, useShadows)
        {
            this.targetPlayer = GameWorld.player;
            // Each new key takes the lock at the goal's running index and advances it, so keys
            // created for one goal pair with its locks in creation order; the goal must already
            // hold a lock at that index.
            goal.keys.Add(this);
            this.LayerDepthDrawOffset = 0;
            this.goalLock = goal.GoalLocks[goal.GoalLockIndexForKeyAssignment];
            goal.GoalLockIndexForKeyAssignment++;
            this.DrawBlue = false;
            this.shadowDrawOffset = new Vector2(2, 4);
            this.AllowPlayErrorNoiseOnIncorrectInversionTouch = false;
            ((KeyBacktrackStateManager)this.previousStates).key = this;
            this.previouslyTransitioning = false;
            this.layerDepthBeforePickedUp = layerDepth;
            this.CanBePickedUp = true;
            this.invertedMatch = invertedMatch;
            this.scaleAsItGoesToDoor = scaleAsItGoesToDoor;
            this.LastEnabledLayerDepth = layerDepth;
            this.OverlayOffsetRotation = MathHelper.PiOver2;

            this.transitionPosition = new tVector2(0, 0);

            this.initialPosition = position;
            this.initialRotation = rotation;
            this.initialLayerDepth = layerDepth;

            this.goal = goal;
            this.MaximumAuraLayerDepth = 1;

            this.body = BodyFactory.CreateBody(level.physicsSimulator, position, gravityPlane);
            this.body.BodyType = BodyType.Dynamic;

            // Collision shape is a capsule of height 85 and end radius 21.25 with 15 edges per
            // cap, split into convex pieces because each Farseer polygon fixture must be convex.
            Vertices vertices = PolygonTools.CreateCapsule(34 * 2.5f, 42.5f / 2f, 15);
            List<Vertices> partitioning = EarclipDecomposer.ConvexPartition(vertices);

            //Place all polygons in body
            for (int i = 0; i < partitioning.Count; i++)
            {
                // Every convex piece gets density 1.
                body.CreateFixture(new PolygonShape(partitioning[i], 1f));
            }

            this.body.Rotation = this.initialRotation;
            this.body.Inverted = inverted;
            this.body.Enabled = true;
            // The goal's InvertedLock follows whichever key for that goal was constructed last.
            goal.InvertedLock = inverted;

            // Aura starts 0.00001 below the key's depth; Draw recomputes its depth every frame.
            this.aura = new Aura(this.level, this.LayerDepth - 0.00001f, Vector2.Zero);
        }

        override public void Reset()
        {
            base.Reset();
            this.ForceCloseDistance = false;
            this.playerPreviouslyOnKey = false;
            // Static field, so resetting any key re-arms the error sound for all keys at once.
            NextErrorNoisePlayTime = GameClock.Now;
            this.transparency = 1;

            this.transitionPosition = new tVector2(0, 0);
            this.body.Force = Vector2.Zero;
            this.body.LinearVelocity = Vector2.Zero;
            this.body.AngularVelocity = 0f;
            this.body.Torque = 0f;
            this.body.Awake = true;
            this.body.Position = this.initialPosition;
            this.body.Rotation = this.initialRotation;
            this.LayerDepth = this.initialLayerDepth;
            this.layerDepthBeforePickedUp = this.LayerDepth;
            this.body.Enabled = true;
            this.HasBeenPickedUp = false;
            this.ExternalTransparencyOverride = 1;
            // Recomputed from the restored start position so Draw's progress ratio measures from
            // the fresh distance.
            this.lastEnabledDSFromGoal = (this.body.Position - this.goal.position).LengthSquared();
        }

        public override void Update()
        {
            if (!TimeBacktracker.IsActive())
            {
                if (this.body.Enabled)
                {
                    // Snapshot only while enabled, so after pickup these keep the values from the
                    // last frame before the body was disabled.
                    this.LastEnabledLayerDepth = this.LayerDepth;
                    this.lastEnabledDSFromGoal = (this.body.Position - this.goal.position).LengthSquared();
                }

                // Compares draw positions (body plus draw offset) of player and key; the 5525
                // below is this squared, a radius of about 74.3.
                float distSquaredBetweenKeyAndPlayer = (targetPlayer.body.Position + targetPlayer.GetDrawOffset() - (this.body.Position + this.drawOffset)).LengthSquared();

                // ForceCloseDistance lets a caller trigger the pickup check regardless of range.
                if (this.body.Enabled && this.targetPlayer.state != PlayerState.Dying && (distSquaredBetweenKeyAndPlayer < 5525f || this.ForceCloseDistance))
                {
                    // invertedMatch lets the key be taken from either inversion state.
                    if (this.invertedMatch || this.body.Inverted == this.targetPlayer.body.Inverted)
                    {
                        if (this.CanBePickedUp)
                        {
                            this.transitionPosition.Set(this.body.Position.X, this.body.Position.Y);
                            // Tween runs from the key's current spot to the goal with duration
                            // argument 1.0 and cubic easing.
                            this.transitionPosition.GoTo(this.goal.position.X, this.goal.position.Y, 1.0f, false, TransitionType.Cubic);

                            this.level.camera.PlaySpatialSound(false, this.body.Position, SoundType.KeyPickup, 1.0f, 0.0f);
                            // Disabling the body takes it out of the simulation, so Update can
                            // drive its transform directly, and it blocks further pickups because
                            // the range check requires Enabled.
                            this.body.Enabled = false;
                        }
                    }
                    else if (this.AllowPlayErrorNoiseOnIncorrectInversionTouch && this.CanBePickedUp && NextErrorNoisePlayTime <= GameClock.Now && !this.playerPreviouslyOnKey)
                    {
                        // Reached only on a wrong-inversion touch of a pickable key, when the
                        // opt-in flag is set, the shared cooldown has passed, and the player was
                        // not already on the key last frame.
                        this.level.camera.PlaySpatialSound(false, this.body.Position, SoundType.DoorError, 0.6f, -0.4f);
                        NextErrorNoisePlayTime = GameClock.Now + TimeBetweenErrorNoises;
                    }

                    this.playerPreviouslyOnKey = true;
                }
                else
                {
                    this.playerPreviouslyOnKey = false;
                }

                // Tween finished with the body disabled: the key has arrived, so its claimed lock
                // opens; this is re-applied on every later frame.
                if (!this.body.Enabled && !this.transitionPosition.IsTransitioning)
                {
                    if (!this.HasBeenPickedUp) this.HasBeenPickedUp = true;
                    this.goalLock.isOpen = true;
                }

                if (!this.body.Enabled)
                {
                    this.transitionPosition.Update();

                    // Position is written to Xf directly because the disabled body is no longer
                    // moved by the simulation.
                    if (this.transitionPosition.IsTransitioning == true)
                        this.body.Xf.Position = this.transitionPosition.Value;
                }


                if (this.transitionPosition.IsTransitioning == true)
                {
                    // Guard stops later frames of the flight from overwriting the saved depth with
                    // the transition depth itself.
                    if (this.LayerDepth != Key.TransitioningLayerDepth)
                        this.layerDepthBeforePickedUp = this.LayerDepth;

                    this.LayerDepth = Key.TransitioningLayerDepth;
                    this.previouslyTransitioning = true;
                }
                else
                {
                    // Picked-up keys keep the transition depth for good; only a flight that ended
                    // with the body enabled gets its saved depth back.
                    if (this.HasBeenPickedUp)
                    {
                        this.previouslyTransitioning = true;
                    }
                    else
                    {
                        if (this.previouslyTransitioning && this.body.Enabled)
                        {
                            this.LayerDepth = this.layerDepthBeforePickedUp;
                        }

                        this.previouslyTransitioning = false;
                    }
                }
            }

            this.aura.Update();

            // Within sqrt(10), about 3.16 units, of the goal the key fades 0.015 per update, so
            // from 1 it is gone after 67 updates; this runs even during backtracking.
            if (!this.body.Enabled && IsKeyNearDoor())
                this.transparency = MathHelper.Clamp(this.transparency - 0.015f, 0, 1);

            base.Update();
        }

        private bool IsKeyNearDoor()
        {
            return (this.goal.position - this.body.Position).LengthSquared() <= 10;
        }

        public override void Draw()
        {
            this.transparency = MathHelper.Clamp(this.transparency, 0f, 1f);

            float transparency = this.transparency * this.ExternalTransparencyOverride;
            // With several locks on the goal the transparency is squared, so fading is steeper:
            // 0.5 becomes 0.25.
            if (this.goal.GoalLocks.Count > 1)
                transparency *= transparency;

            if (this.shadow != null)
                shadow.TransparencyOverride = transparency;

            base.Draw();

            float progress = 0;
            if (this.body.Enabled == false)
            {
                // Fraction of squared distance already covered: last enabled 20 units away (400),
                // now 10 units (100) gives 1 - 100/400 = 0.75. A key disabled exactly on the goal
                // gives 0/0, NaN, treated as finished.
                progress = 1f - (this.goal.position - this.body.Position).LengthSquared() / this.lastEnabledDSFromGoal;
                if (float.IsNaN(progress))
                    progress = 1;
            }

            // Draw offset shrinks to zero as the key arrives, so the sprite lands exactly on the
            // goal position.
            Vector2 overrideDrawOffset = Vector2.Lerp(this.drawOffset, Vector2.Zero, progress);
            float scale = Key.Scale;
            // Scale falls linearly from 0.85 at progress 0 to 0.51 at progress 1.
            if (this.scaleAsItGoesToDoor)
                scale = (scale * ((1 - progress) * 0.4f + 0.6f));

            // Cycles through 6 frames, one step per 1,000,000 units of BacktrackNow; inverted keys
            // always use frame 0 of their image.
            int currentFrame = (int)(GameClock.BacktrackNow / 1000000f) % 6;

            ImageType imageType = (this.body.Inverted ? ImageType.KeyNormalInv : ImageType.KeyNormal);

            Texture2D overlayPainterTexture = null;
            Vector2 overlayOrigin = Vector2.Zero;

            // Overlay texture and origin are fetched once and reused for the key and every blur
            // trail below.
            if (UseOverlayPainter)
            {
                overlayPainterTexture = OverlayPainter.GetTexture(this, ImageType.KeyNormal, 0);
                overlayOrigin = TextureStatic.GetOrigin(OverlayPainter.masks[(int)imageType], 0);
            }

            // Base sprite at half scale; the overlay, sketch and blue layers follow at full scale,
            // each at a slightly larger depth so their stacking order is fixed.
            Drawer.Draw(TextureStatic.Get(imageType, this.body.Inverted ? 0 : currentFrame), this.body.Position + overrideDrawOffset, TextureStatic.GetClipRectangle(imageType, this.body.Inverted ? 0 : currentFrame), Color.White * transparency, this.body.Rotation + MathHelper.PiOver2, TextureStatic.GetOrigin(imageType, 0), scale * 0.5f, SpriteEffects.None, this.LayerDepth + LayerDepthDrawOffset);

            if (this.UseOverlayPainter)
            {
                Drawer.Draw(overlayPainterTexture, this.body.Position + overrideDrawOffset, null, Color.White * transparency, this.body.Rotation + MathHelper.PiOver2, overlayOrigin, scale, SpriteEffects.None, this.LayerDepth + 0.000005f + LayerDepthDrawOffset);
            }

            Drawer.Draw(TextureStatic.Get(ImageType.KeySketchyAnimation, currentFrame), this.body.Position + overrideDrawOffset, TextureStatic.GetClipRectangle(ImageType.KeySketchyAnimation, currentFrame), Color.White * transparency, this.body.Rotation + MathHelper.PiOver2, TextureStatic.GetOrigin(ImageType.KeySketchyAnimation, currentFrame), scale, SpriteEffects.None, this.LayerDepth + 0.00001f + LayerDepthDrawOffset);

            if (this.DrawBlue)
                Drawer.Draw(TextureStatic.Get(ImageType.KeyBlue), this.body.Position + overrideDrawOffset, TextureStatic.GetClipRectangle(ImageType.KeyBlue, 0), Color.White * transparency, this.body.Rotation + MathHelper.PiOver2, TextureStatic.GetOrigin(ImageType.KeyBlue, 0), scale, SpriteEffects.None, this.LayerDepth + 0.000011f + LayerDepthDrawOffset);

            // Aura depth trails the key by 0.00001 but is capped at MaximumAuraLayerDepth before
            // the draw offset is added.
            this.aura.LayerDepth = Math.Min(MaximumAuraLayerDepth, this.LayerDepth - 0.00001f) + LayerDepthDrawOffset;
            this.aura.Draw(this.body.Position + overrideDrawOffset, scale * 1.1714f, 0.55f * transparency);

            // Blur trails are skipped whenever an external transparency override other than 1 is
            // in effect.
            if (this.motionBlurStates.Count > 0 && this.ExternalTransparencyOverride == 1)
            {
                // Weights double per state: with 3 states opacities are 1/8, 1/4, 1/2 and depth
                // offsets -0.00004, -0.00003, -0.00002, so the first stored state is faintest and
                // furthest offset.
                float opacity = 1.0f / (float)Math.Pow(2, this.motionBlurStates.Count);
                float layer = -0.00001f * (this.motionBlurStates.Count + 1) + LayerDepthDrawOffset;

                for (int i = 0; i < motionBlurStates.Count; i++)
                {
                    BodyState state = motionBlurStates.ElementAt(i);

                    // A trail is never drawn at a larger depth than the key itself.
                    float newDepth = Math.Min(state.LayerDepth, LayerDepth);

                    Drawer.Draw(TextureStatic.Get(ImageType.KeySketchyAnimation, currentFrame), state.Position + overrideDrawOffset, TextureStatic.GetClipRectangle(ImageType.KeySketchyAnimation, currentFrame), Color.White * (opacity * transparency), state.Rotation + MathHelper.PiOver2, TextureStatic.GetOrigin(imageType, 0), scale * 0.5f, SpriteEffects.None, newDepth + layer);

                    if (UseOverlayPainter)
                    {
                        Drawer.Draw(overlayPainterTexture, state.Position + overrideDrawOffset, null, Color.White * (opacity * transparency), state.Rotation + MathHelper.PiOver2, overlayOrigin, scale, SpriteEffects.None, newDepth + layer);
                    }

                    opacity *= 2f;

                    layer += 0.00001f;
                }
            }
        }
    }
}
