/*
 * DeathBall is a rolling ball block that ends the level by killing its target player on contact,
 * growls louder as that player gets closer, and blinks its eyes at random times. Update does the
 * kill check, blink scheduling and idle-eye frame changes only while the camera has the ball in
 * range; the growl volume is set every update. Balls drawn with the overlay painter share one
 * static slot, so only one of their eye animations is started at a time. Draw stacks a sketchy
 * body frame, the eyes, a shaded overlay and motion-blur ghosts by layer depth. The constructor
 * calls Reset last, so its values are the ones that stand.
 */
using System;
using System.Linq;

using FarseerPhysics.Dynamics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Screens;

namespace TheBridge.LevelObjects.Platforms.Death
{
    /// <summary>
    /// A Standard.Block whose fixtures and movement sounds come from the base class; this class
    /// adds the hazard rule, the eye animation and the layered drawing.
    /// </summary>
    class DeathBall : Standard.Block
    {
        /// <summary>
        /// Passed as the fall sound of the MovementSoundData built in the constructor.
        /// </summary>
        const SoundType FallSound = SoundType.WallStop;
        /// <summary>
        /// One period in GameClock units, used for the sketchy body frame, for the interval between
        /// idle-eye frame changes and as the speed of both eye animations.
        /// </summary>
        const long AnimationSpeed = 1000000;

        /// <summary>
        /// A blink starts when Update adds one to Cycles. When the body is inverted, this animation
        /// is drawn instead of the idle frames.
        /// </summary>
        readonly GameAnimation bottomBlinking;  // Reference to the texureAnimation used to blink the eyes.
        /// <summary>
        /// When true, the kill and growl checks skip comparing the ball's inversion with the
        /// player's inversion.
        /// </summary>
        readonly bool invertedMatch;
        /// <summary>
        /// Multiplies the collision radii passed to the base class, the hit radius in ContainsPoint
        /// and every draw scale.
        /// </summary>
        public readonly float scale;

        readonly GameAnimation topBlinking;

        /// <summary>
        /// Idle-eye frames run from 0 to 4. They are drawn while the matching blink animation is
        /// inactive and the body is not inverted.
        /// </summary>
        int topIdleFrame;
        int bottomIdleFrame;
        long nextIdleFrameSwitchTime;

        /// <summary>
        /// Turns the shadow pass in Draw on or off.
        /// </summary>
        public bool DrawShadows;
        /// <summary>
        /// Passed to both eye animations' Update calls.
        /// </summary>
        public bool IgnoreBacktrackBlinking;

        /// <summary>
        /// Picks between the rolling sounds at the end of Update.
        /// </summary>
        public bool IsInGrass;

        /// <summary>
        /// When set, it disables both the kill check and the growl.
        /// </summary>
        public bool NeverKillPlayer;

        /// <summary>
        /// Multiplies the alpha of every sprite this ball draws. Motion-blur ghosts are drawn only
        /// when it is exactly 1.
        /// </summary>
        public float Transparency;

        /// <summary>
        /// Swaps only the main overlay texture. The second overlay drawn for the gravity effect
        /// always uses the normal texture.
        /// </summary>
        public bool UseBlueOverlay;

        /// <summary>
        /// The instance returned by the last growl started. Update keeps setting its volume and pan
        /// after it starts, and Reset mutes it.
        /// </summary>
        SoundEffectInstance growlingSound;

        /// <summary>
        /// Points in GameClock time at which the next blink or growl may begin.
        /// </summary>
        long nextBottomBlink, nextGrowlSoundPlayTime, nextTopBlink;

        /// <summary>
        /// Derived from the shadow's light direction in CalculateShadowAngle. It is used to rotate
        /// the overlay sprites instead of the body rotation.
        /// </summary>
        float overlayAngle;

        /// <summary>
        /// Defaults to the global player. Update dereferences it in the growl block without a null
        /// check.
        /// </summary>
        public Player targetPlayer;

        /// <summary>
        /// These chained constructors fill in defaults: normal gravity plane, not inverted, no
        /// inverted match and scale 1.
        /// </summary>
        public DeathBall(Level level, float layerDepth, Vector2 position, float rotation)
          : this(level, layerDepth, position, rotation, GravityPlane.Normal) { }

        public DeathBall(Level level, float layerDepth, Vector2 position, float rotation, GravityPlane gravityPlane)
          : this(level, layerDepth, position, rotation, gravityPlane, false) { }

        public DeathBall(Level level, float layerDepth, Vector2 position, float rotation, GravityPlane gravityPlane, bool inverted)
          : this(level, layerDepth, position, rotation, gravityPlane, inverted, false) { }

        public DeathBall(Level level, float layerDepth, Vector2 position, float rotation, GravityPlane gravityPlane, bool inverted, bool invertedMatch)
          : this(level, layerDepth, position, rotation, gravityPlane, inverted, invertedMatch, 1) { }

        /// <summary>
        /// The numbers 49.3 and 98.6 scale with the ball. The perspective offset is zero on
        /// World1Level1 and 0.3 times the finder's offset everywhere else.
        /// </summary>
        public DeathBall(Level level, float layerDepth, Vector2 position, float rotation, GravityPlane gravityPlane, bool inverted, bool invertedMatch, float scale)
            : base(
                level, layerDepth, position, rotation, ImageType.DeathBallOverlay, ImageType.DeathBallOverlay, gravityPlane,
                new MovementSoundData(SoundType.BallRoll, FallSound, 500, 80, 500), 49.3f * scale, 49.3f * scale, 98.6f * scale, scale,
                level.levelTitle == LevelTitle.World1Level1 ? Vector2.Zero : 0.3f * PerspectiveFinder.GetOffsetVector(), 60,
                new Color(170, 170, 170), layerDepth, true, scale)
        {
            targetPlayer = GameWorld.player;

            this.scale = scale;

            shadowDrawOffset = new Vector2(-7, -7);
            NeverKillPlayer = false;

            UseBlueOverlay = false;

            nextGrowlSoundPlayTime = 0;

            SkipShadowIfDynamic = true;

            this.invertedMatch = invertedMatch;

            // Each eye texture set has a normal and an inverted variant. The choice is fixed here,
            // although the motion-blur code picks its textures from body.Inverted at draw time.
            topBlinking = new GameAnimation(position, rotation, AnimationSpeed,
                                            inverted ? ImageType.DeathBallInvertedEyeTop : ImageType.DeathBallEyeTop, 7, 0);
            bottomBlinking = new GameAnimation(position, rotation, AnimationSpeed,
                                               inverted ? ImageType.DeathBallInvertedEyeBottom : ImageType.DeathBallEyeBottom, 7, 0);

            nextTopBlink = GetNextBlink();
            nextBottomBlink = GetNextBlink();

            topBlinking.Start();
            bottomBlinking.Start();

            // Set after base construction. The kill check, growl check and Draw all read it.
            body.Inverted = inverted;

            IgnoreBacktrackBlinking = false;

            DrawShadows = true;

            Reset();
        }

        // Used to SYNC the blinking of the texture that's drawn on top of things
        static int currentOverlayBlinkingIndex = -1;

        /// <summary>
        /// Restores per-attempt state. Because it clears the static slot shared by all DeathBall
        /// instances, resetting any one ball frees the slot for all of them. It needs the eye
        /// animations, so it can run only once the constructor has created them.
        /// </summary>
        public override void Reset()
        {
            // The base reset runs first; the fields below then override whatever it set.
            base.Reset();
            currentOverlayBlinkingIndex = -1;

            topBlinking.ResetCycles();
            topBlinking.CurrentIndex = 0;
            topBlinking.Start();

            bottomBlinking.ResetCycles();
            bottomBlinking.CurrentIndex = 0;
            bottomBlinking.Start();

            nextTopBlink = GetNextBlink();
            nextBottomBlink = GetNextBlink();

            IsInGrass = false;

            nextGrowlSoundPlayTime = 0;

            Transparency = 1;

            topIdleFrame = 0;
            bottomIdleFrame = 0;
            nextIdleFrameSwitchTime = 0;

            // Mutes the growl instead of stopping it, and skips an instance that is already
            // disposed.
            if (growlingSound != null && !growlingSound.IsDisposed) growlingSound.Volume = 0;
            // Puts a very high friction on every fixture, which the base reset may not keep.
            for (int n = 0; n < body.FixtureList.Count; n++)
            {
                body.FixtureList[n].Friction = 1000.2f;
            }

            // The overlay angle depends on the shadow's light direction, so it is recomputed on
            // each reset.
            CalculateShadowAngle();
        }

        public void CalculateShadowAngle()
        {
            // Converts the light direction to an angle and turns it a quarter turn. The fixed 0.61
            // radian offset then sets the overlay's final rotation.
            float eyeOverlayAngle = RotationHelper.Vector2ToAngle(shadow.LightDirection.X, shadow.LightDirection.Y) + MathHelper.PiOver2;
            overlayAngle = eyeOverlayAngle + 0.61f;
        }

        /// <summary>
        /// Returns a random time up to 69,999,999 units after now. For example, with Now at
        /// 5,000,000 and a draw of 20,000,000, the next blink falls due at 25,000,000.
        /// </summary>
        long GetNextBlink() { return level.random.Next(70000000) + GameClock.Now; }

        public override void Update()
        {
            // Base physics and movement sound update runs before the hazard logic.
            base.Update();
            // Everything in this block, including the kill check, is skipped while the ball is
            // off-camera.
            if (level.camera.IsInRange(body.Position))
            {
                // No kill while time is being backtracked, while the player is dying, being drawn,
                // entering a doorway, portaling or waiting to be drawn, or before the Gaussian
                // smoothing finishes.
                if (!TimeBacktracker.IsActive() && targetPlayer != null && (
                         targetPlayer.state != PlayerState.Dying &&
                         targetPlayer.state != PlayerState.BeingDrawn &&
                         targetPlayer.state != PlayerState.EnteringDoorway &&
                         targetPlayer.state != PlayerState.Portaling &&
                         targetPlayer.state != PlayerState.WaitingToBeDrawn &&
                         GaussianSmoothing.IsDone()) && body != null && targetPlayer.body != null &&
                         !NeverKillPlayer)
                {
                    // Only a ball on the same gravity inversion as the player can hit it, unless
                    // invertedMatch is set.
                    if ((invertedMatch || body.Inverted == targetPlayer.body.Inverted))
                    {
                        if (CollidesWithPlayer())
                        {
                            level.camera.PlaySpatialSound(false, body.Position, SoundType.Erase, 1, 0);
                            LevelOverScreen.Scenerio = LevelResetScenerio.DeathBallKill;
                            targetPlayer.DiedFacingRight = targetPlayer.FacingRight;
                            // XOR of the facing direction with the side the ball is on records
                            // whether the hit came from the player's right.
                            targetPlayer.DeadFromRight = targetPlayer.FacingRight ^ RotationHelper.IsOnRight(body.Position, targetPlayer.body.Position,
                                                                                                             targetPlayer.AverageVector);
                            targetPlayer.Kill(true);
                            GameWorld.controller.Rumble(true);
                        }
                    }
                }

                // Once a blink is due, it is rescheduled whether or not it plays. An
                // overlay-painted ball starts its blink only if the shared slot is free; it stores
                // its DynamicBodyIndex there for the top eye, or that index plus 100 for the
                // bottom eye. The else branch frees the slot once that ball's animation stops
                // being active.
                if (nextTopBlink <= GameClock.Now)
                {
                    if (!UseOverlayPainter || currentOverlayBlinkingIndex == -1)
                    {
                        if (UseOverlayPainter) currentOverlayBlinkingIndex = DynamicBodyIndex;
                        topBlinking.Cycles++;
                    }
                    nextTopBlink = GetNextBlink();
                }
                else if (UseOverlayPainter && currentOverlayBlinkingIndex == DynamicBodyIndex && !topBlinking.IsActive()) currentOverlayBlinkingIndex = -1;

                if (nextBottomBlink <= GameClock.Now)
                {
                    if (!UseOverlayPainter || currentOverlayBlinkingIndex == -1)
                    {
                        if (UseOverlayPainter) currentOverlayBlinkingIndex = DynamicBodyIndex + 100;
                        bottomBlinking.Cycles++;
                    }
                    nextBottomBlink = GetNextBlink();
                }
                else if (UseOverlayPainter && currentOverlayBlinkingIndex == DynamicBodyIndex + 100 && !bottomBlinking.IsActive()) currentOverlayBlinkingIndex = -1;

                // The time moves forward one interval per update, scaled by backtrack speed; at
                // speed 2 the interval is 500,000. Because it does not jump to Now, a stale value
                // such as the 0 from Reset changes frames on consecutive updates until it catches
                // up.
                if (nextIdleFrameSwitchTime <= GameClock.Now)
                {
                    nextIdleFrameSwitchTime += (long)(AnimationSpeed / TimeBacktracker.GetBacktrackSpeed());

                    // Keeps drawing from 0 to 4 until the value differs, so each switch changes
                    // the visible frame.
                    int previousTopIdleFrame = topIdleFrame;
                    while (previousTopIdleFrame == topIdleFrame) topIdleFrame = level.random.Next(5);

                    int previousBottomIdleFrame = bottomIdleFrame;
                    while (previousBottomIdleFrame == bottomIdleFrame) bottomIdleFrame = level.random.Next(5);
                }

                // Keeps both eye animations on the ball's drawn position and rotation before they
                // advance.
                topBlinking.Position = bottomBlinking.Position = body.Position + drawOffset;
                bottomBlinking.Rotation = topBlinking.Rotation = body.Rotation;
                topBlinking.Update(IgnoreBacktrackBlinking);
                bottomBlinking.Update(IgnoreBacktrackBlinking);
            }

            // Growl.
            float volume = 0;
            // Runs even off-camera. The volume stays 0 while backtracking, once the player is
            // dying, when NeverKillPlayer is set, or on an inversion mismatch.
            if (!TimeBacktracker.IsActive() && targetPlayer.state != PlayerState.Dying && !NeverKillPlayer)
            {
                if ((invertedMatch || body.Inverted == targetPlayer.body.Inverted))
                {
                    // Despite its name, this holds the squared distance between the two bodies.
                    float halfWidthSquared = (body.Position - targetPlayer.body.Position).LengthSquared();

                    // Volume falls off with squared distance. At distance 100 the squared distance
                    // is 10,000, giving (24,000 − 10,000) / 24,000 × 0.85 ≈ 0.50. Beyond about 155
                    // units the volume is 0.
                    volume = MathHelper.Clamp((24000 - halfWidthSquared) / 24000, 0, 1) * 0.85f;

                    // A new growl starts only once the previous one is 95% done. If none could
                    // play, the next try waits 10,000,000 units.
                    if (volume > 0 && GameClock.Now >= nextGrowlSoundPlayTime)
                    {
                        Vector2 position = body.Position;
                        AudioManager.SoundInformation? sound = null;
                        float finalVolume = volume * level.camera.GetRelativeVolume(ref position);
                        if (finalVolume > 0)
                            sound = GameWorld.audioManager.PlaySound(true, SoundType.MenaceGrowl, finalVolume, 0, level.camera.GetHorizontalPan(ref position));

                        if (sound != null)
                        {
                            nextGrowlSoundPlayTime = GameClock.Now + (long)(sound.Value.SoundEffect.Duration.Ticks * 0.95f);
                            growlingSound = sound.Value.SoundEffectInstance;
                        }
                        else nextGrowlSoundPlayTime = GameClock.Now + 10 * 1000 * 1000;
                    }
                }
            }

            // Runs every update, so a playing growl follows the ball's pan and fades to 0 as soon
            // as the player leaves range.
            if (growlingSound != null && !growlingSound.IsDisposed)
            {
                Vector2 position = body.Position;
                growlingSound.Volume = volume * level.camera.GetRelativeVolume(ref position);
                growlingSound.Pan = level.camera.GetHorizontalPan(ref position);
            }

            soundData.MovingSound = IsInGrass ? SoundType.BallRollInGrass : SoundType.BallRoll;
        }

        /// <summary>
        /// First tests whether the two drawn centres are closer than 70 (4900 = 70²); this test
        /// does not use scale. It then probes points 50 units each way along the player's
        /// AverageVector, then 17 units each way across it, and reports a hit as soon as any probe
        /// lies inside the ball.
        /// </summary>
        bool CollidesWithPlayer()
        {
            Vector2 playerCenter = targetPlayer.body.Position + targetPlayer.GetDrawOffset();
            if ((body.Position + drawOffset - playerCenter).LengthSquared() < 4900) return true;
            Vector2 centerOfMass = targetPlayer.AverageVector;
            centerOfMass.Normalize();
            centerOfMass *= 50;
            if (ContainsPoint(playerCenter + centerOfMass)) return true;
            centerOfMass *= -1;
            if (ContainsPoint(playerCenter + centerOfMass)) return true;
            centerOfMass = RotationHelper.GetOrthogonal(ref centerOfMass);
            centerOfMass.Normalize();
            centerOfMass *= 17;
            if (ContainsPoint(playerCenter + centerOfMass)) return true;
            centerOfMass *= -1;
            if (ContainsPoint(playerCenter + centerOfMass)) return true;
            return false;
        }

        /// <summary>
        /// The hit radius is 60 × scale, so at scale 1 a point up to 60 units from the drawn centre
        /// counts as inside.
        /// </summary>
        bool ContainsPoint(Vector2 point) { return (body.Position + drawOffset - point).LengthSquared() <= 3600 * scale * scale; }

        public override void Draw()
        {
            // Draws nothing off-camera or while the body is missing or disabled.
            if (!level.camera.IsInRange(body.Position)) return;
            if (body == null || !body.Enabled) return;

            for (int i = 0; i < smashParticles.Length; i++)
                smashParticles[i].Draw(Transparency, body.Position + drawOffset, ref smashParticleColor, ref smashParticleOffsets, true);

            // Draw Shadows
            if (DrawShadows) shadow.Draw(shadowDrawOffset);

            // The sketchy frame advances once per AnimationSpeed of backtrack-aware time and wraps
            // after 6 frames. For example, 13,500,000 gives 13 % 6 = 1.
            int currentFrame = (int)(GameClock.BacktrackNow / AnimationSpeed) % 6;
            Drawer.Draw(TextureStatic.Get(ImageType.DeathBallSketchyAnimation, currentFrame), body.Position + drawOffset,
                        TextureStatic.GetClipRectangle(ImageType.DeathBallSketchyAnimation, currentFrame), Color.White * Transparency, body.Rotation,
                        TextureStatic.GetOrigin(ImageType.DeathBallSketchyAnimation, currentFrame), 0.5f * scale, SpriteEffects.None,
                        LayerDepth + 0.00013f);

            // Each eye's layer depth sits just below the sketchy body at +0.00013.
            if (topBlinking.IsActive() || body.Inverted)
                topBlinking.Draw(Transparency, 0.5f * scale, LayerDepth + 0.00011f);
            else
                Drawer.Draw(TextureStatic.Get(ImageType.DeathBallIdleTop, topIdleFrame), topBlinking.Position,
                            TextureStatic.GetClipRectangle(ImageType.DeathBallIdleTop, topIdleFrame), Color.White * Transparency, topBlinking.Rotation,
                            TextureStatic.GetOrigin(ImageType.DeathBallIdleTop, topIdleFrame), 0.5f * scale, SpriteEffects.None,
                            LayerDepth + 0.00011f);

            if (bottomBlinking.IsActive() || body.Inverted)
                bottomBlinking.Draw(Transparency, 0.5f * scale, LayerDepth + 0.00012f);
            else
                Drawer.Draw(TextureStatic.Get(ImageType.DeathBallIdleBottom, bottomIdleFrame), bottomBlinking.Position,
                            TextureStatic.GetClipRectangle(ImageType.DeathBallIdleBottom, bottomIdleFrame), Color.White * Transparency,
                            bottomBlinking.Rotation, TextureStatic.GetOrigin(ImageType.DeathBallIdleBottom, bottomIdleFrame), 0.5f * scale, SpriteEffects.None,
                            LayerDepth + 0.00012f);

            // Overlay-painted balls draw both eyes again through the painter, passing this ball,
            // at +0.00013 and +0.00014.
            if (UseOverlayPainter)
            {
                topBlinking.Draw(scale, LayerDepth + 0.00013f, this, Transparency);
                bottomBlinking.Draw(scale, LayerDepth + 0.00014f, this, Transparency);
            }

            // Inverted balls draw the overlay at half strength. With an overlay painter and an
            // active gravity controller, the effect factor replaces this value, and the remainder
            // goes to a second normal overlay.
            float blackOverlayFactor = (body.Inverted ? 0.5f : 1) * Transparency;
            float whiteOverlayFactor = 0;

            if (UseOverlayPainter && GravityPlaneController.Instance != null)
            {
                blackOverlayFactor = GravityPlaneController.Instance.effect.Factor;
                whiteOverlayFactor = 1 - blackOverlayFactor;
            }

            Drawer.Draw(TextureStatic.Get(UseBlueOverlay ? ImageType.DeathBallOverlayBlue : ImageType.DeathBallOverlay), body.Position + drawOffset,
                        TextureStatic.GetClipRectangle(UseBlueOverlay ? ImageType.DeathBallOverlayBlue : ImageType.DeathBallOverlay, 0), Color.White *
                        blackOverlayFactor * Transparency, overlayAngle,
                        TextureStatic.GetOrigin(UseBlueOverlay ? ImageType.DeathBallOverlayBlue : ImageType.DeathBallOverlay, 0), 0.5f * scale,
                        SpriteEffects.None, LayerDepth + 0.00020f);

            if (whiteOverlayFactor > 0)
                Drawer.Draw(TextureStatic.Get(ImageType.DeathBallOverlay), body.Position + drawOffset,
                            TextureStatic.GetClipRectangle(ImageType.DeathBallOverlay, 0), Color.White * whiteOverlayFactor * Transparency,
                            overlayAngle, TextureStatic.GetOrigin(ImageType.DeathBallOverlay, 0), 0.5f * scale, SpriteEffects.None, LayerDepth + 0.00020001f);

            // Each ghost's alpha starts at Transparency / 2^count and doubles per state, so three
            // states are drawn at 1/8, 1/4 and 1/2.
            if (motionBlurStates.Count > 0 && Transparency == 1)
            {
                float transparency = Transparency / (float)Math.Pow(2, motionBlurStates.Count);
                float depthModifier = -0.00001f * (motionBlurStates.Count + 1);

                ImageType texture = body.Inverted ? ImageType.DeathBallInvertedEyeTop : ImageType.DeathBallEyeTop;
                ImageType bottomTexture = body.Inverted ? ImageType.DeathBallInvertedEyeBottom : ImageType.DeathBallEyeBottom;
                for (int n = 0; n < motionBlurStates.Count; n++)
                {
                    BodyState bodyState = motionBlurStates.ElementAt(n);
                    // Uses the nearer of the stored and current layer depths, so a ghost never
                    // sorts behind where the ball itself would.
                    float currentLayerDepth = Math.Min(bodyState.LayerDepth, LayerDepth);
                    Drawer.Draw(TextureStatic.Get(texture), bodyState.Position + drawOffset, TextureStatic.GetClipRectangle(texture, 0),
                                Color.White * transparency, bodyState.Rotation, TextureStatic.GetOrigin(texture, 0), 0.5f * scale,
                                SpriteEffects.None, currentLayerDepth + depthModifier);
                    // The small steps keep the top eye, the bottom eye and the overlay of each
                    // ghost in a fixed order. The larger step after each ghost moves the next
                    // ghost to a new depth.
                    depthModifier += 0.000001f;
                    Drawer.Draw(TextureStatic.Get(bottomTexture), bodyState.Position + drawOffset, TextureStatic.GetClipRectangle(bottomTexture, 0),
                                Color.White * transparency, bodyState.Rotation, TextureStatic.GetOrigin(bottomTexture, 0), 0.5f * scale,
                                SpriteEffects.None, currentLayerDepth + depthModifier);
                    Drawer.Draw(TextureStatic.Get(ImageType.DeathBallOverlay), bodyState.Position + drawOffset,
                                TextureStatic.GetClipRectangle(ImageType.DeathBallOverlay, 0), (bodyState.Inverted
                                                                                                    ? Color.White * 0.5f
                                                                                                    : Color.White) * transparency, overlayAngle,
                                TextureStatic.GetOrigin(ImageType.DeathBallOverlay, 0), 0.5f * scale, SpriteEffects.None,
                                currentLayerDepth + depthModifier + 0.0000005f);
                    transparency *= 2;
                    depthModifier += 0.00001f;
                }
            }
        }
    }
}
