/*
 * Defines a polygon region that inverts the player's body about a reflection point when the player
 * is inside it, gravity lies in the allowed angle range, and the invert action is held. Update
 * runs each frame: it tests the player's position and performs an inversion that fires once per
 * press and has a cooldown. After an inversion it picks the player's new layer depth from the
 * region's corner vertices. It also eases several fade values and a looping sound volume. Draw
 * reads those fade values to show two animated triangle sprites and pulsing button prompts at
 * fixed spots, while static fields carry the inversion flag, an inversion count and a growing
 * symbol delay across every region instance.
 */
namespace TheBridge.LevelObjects.Gravity
{
    using System;
    using FarseerPhysics.Common;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using TheBridge.Audio;
    using TheBridge.Audio.Enums;
    using TheBridge.Clock;
    using TheBridge.Effects;
    using TheBridge.GameElements;
    using TheBridge.Input;
    using TheBridge.LevelObjects.Mechanics;
    using TheBridge.Levels;
    using TheBridge.Levels.Enums;
    using TheBridge.Mathematics;
    using TheBridge.Rendering;
    using TheBridge.Input.Enums;

    /// <summary>
    /// The long constructor chain only fills defaults; every overload ends in the sixteen-argument
    /// constructor, which does all setup.
    /// </summary>
    internal class GravityInverterRegion : PolygonRegion
    {
        /// <summary>
        /// Shared by all instances. It is set true by each constructor outside World3Level1 and by
        /// every inversion; while it is false, Draw scales the button pulse by
        /// smoothButtonTransparency instead of tTransparency.
        /// </summary>
        public static bool HasInverted;

        /// <summary>
        /// Delay before the symbol fades in, shared across instances. An entry while it is 0 adds
        /// 10,000,000 and each later entry adds 30,000,000, so it reads 10M, then 40M, then 70M,
        /// which GetSymbolFadeOutTime caps to 55,000,000.
        /// </summary>
        public static long FadeOutIncreasingDuration;
        private readonly float bottomRightDrawLayerDepth;
        private readonly Vector2 bottomRightDrawSpot;
        private readonly float drawScale;
        private readonly BulgEffect effect;
        private readonly bool flipTopSketchyDrawing;
        private readonly bool flipBottomSketchyDrawing;
        private readonly bool maintainX;
        private readonly bool maintainY;
        private readonly float primaryLayerDepth;

        /// <summary>
        /// Region vertex nearest the far upper-left reference point; its depth goes to the player
        /// when an inversion leaves them no farther from it than from secondaryPoint.
        /// </summary>
        private readonly Vector2 primaryPoint;
        /// <summary>
        /// Stays null when the region is built through overloads without an AngleRange, and Update
        /// treats null as allowing any gravity direction.
        /// </summary>
        private readonly AngleRange range;

        private readonly float secondaryLayerDepth;

        /// <summary>
        /// Region vertex nearest the far lower-right reference point, paired with
        /// secondaryLayerDepth.
        /// </summary>
        private readonly Vector2 secondaryPoint;
        private readonly float topLeftDrawLayerDepth;
        /// <summary>
        /// Rotation of the top triangle and prompt; the bottom ones use this plus pi so they face
        /// the other way.
        /// </summary>
        private readonly float topLeftDrawRotation;

        private readonly Vector2 topLeftDrawSpot;
        /// <summary>
        /// Starts as the inverse of maintainX; when false, Draw skips the button prompts.
        /// </summary>
        public bool DrawHelperUI;
        public bool ForceSketchyLines;
        /// <summary>
        /// Hides any inherited Enabled; the IsInsideRegion override reads this field, so false
        /// makes the region ignore the player. Reset sets it back to true.
        /// </summary>
        public new bool Enabled;
        private bool hasDrawn;
        /// <summary>
        /// Vector2.Zero turns snapping off; otherwise an inversion that lands within 120 units of
        /// this spot moves the player onto it.
        /// </summary>
        public Vector2 ForcedInversionOutputSpot;
        public Vector2 ReflectionPoint;
        /// <summary>
        /// Time from which the symbol fade-in delay is counted: set to the entry time on entering,
        /// and pushed 40,000,000 ahead of now by an inversion.
        /// </summary>
        private long lastInTime;
        private long nextPlayTime;
        private bool previouslyInField;
        /// <summary>
        /// Opacity of the triangle sprites, eased toward 1 while the player is in range or
        /// ForceSketchyLines is set, and toward 0 otherwise.
        /// </summary>
        private float sketchDrawTransparency;
        /// <summary>
        /// Ramp that scales the button pulse before any inversion has happened.
        /// </summary>
        private float smoothButtonTransparency;
        private SoundEffectInstance soundPlaying;
        private float soundVolume;
        /// <summary>
        /// Symbol opacity transition: it fades to 1 once the delay passes and drops to 0 on
        /// inversion or when the player leaves.
        /// </summary>
        private tfloat tTransparency;
        public Player targetPlayer;

        /// <summary>
        /// Holds a copy of the player's position because IsInsideRegion takes its point by ref.
        /// </summary>
        private Vector2 temp;

        /// <summary>
        /// Fills maintainX with false. The overloads pass defaults in this order: maintainX false,
        /// maintainY false, flipTopSketchyDrawing false, sketchyAngleOverride -10000 so the angle
        /// is computed, and flipBottomSketchyDrawing true.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            AngleRange range,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                range,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                false)
        {
        }

        /// <summary>
        /// Fills maintainY with false.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            AngleRange range,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                range,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                false)
        {
        }

        /// <summary>
        /// Fills flipTopSketchyDrawing with false.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            AngleRange range,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                range,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                maintainY,
                false)
        {
        }

        /// <summary>
        /// Passes -10000, the value the main constructor reads as no angle override.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            AngleRange range,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY,
            bool flipTopSketchyDrawing)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                range,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                maintainY,
                flipTopSketchyDrawing,
                -10000)
        {
        }

        /// <summary>
        /// Fills flipBottomSketchyDrawing with true.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            AngleRange range,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY,
            bool flipTopSketchyDrawing,
            float sketchyAngleOverride)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                range,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                maintainY,
                flipTopSketchyDrawing,
                sketchyAngleOverride,
                true)
        {
        }

        /// <summary>
        /// Delegates to the range-less constructor for all setup, then stores range; a readonly
        /// field may still be assigned in a constructor body.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            AngleRange range,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY,
            bool flipTopSketchyDrawing,
            float sketchyAngleOverride,
            bool flipBottomSketchyDrawing)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                maintainY,
                flipTopSketchyDrawing,
                sketchyAngleOverride,
                flipBottomSketchyDrawing)
        {
            this.range = range;
        }

        /// <summary>
        /// Range-less chain with the same defaults; range stays null, so any gravity direction is
        /// accepted.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                false)
        {
        }

        /// <summary>
        /// Fills maintainY with false.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                false)
        {
        }

        /// <summary>
        /// Fills flipTopSketchyDrawing with false.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                maintainY,
                false)
        {
        }

        /// <summary>
        /// Passes -10000 as the no-override angle.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY,
            bool flipTopSketchyDrawing)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                maintainY,
                flipTopSketchyDrawing,
                -10000)
        {
        }

        /// <summary>
        /// Fills flipBottomSketchyDrawing with true.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY,
            bool flipTopSketchyDrawing,
            float sketchyAngleOverride)
            : this(
                level,
                verts,
                vertCenter,
                reflectionPoint,
                topLeftLayerDepth,
                bottomRightLayerDepth,
                topLeftDrawSpot,
                topLeftDrawLayerDepth,
                bottomRightDrawSpot,
                bottomRightDrawLayerDepth,
                drawScale,
                maintainX,
                maintainY,
                flipTopSketchyDrawing,
                sketchyAngleOverride,
                true)
        {
        }

        /// <summary>
        /// Main constructor, where every other overload ends.
        /// </summary>
        public GravityInverterRegion(
            Level level,
            Vertices verts,
            Vector2 vertCenter,
            Vector2 reflectionPoint,
            float topLeftLayerDepth,
            float bottomRightLayerDepth,
            Vector2 topLeftDrawSpot,
            float topLeftDrawLayerDepth,
            Vector2 bottomRightDrawSpot,
            float bottomRightDrawLayerDepth,
            float drawScale,
            bool maintainX,
            bool maintainY,
            bool flipTopSketchyDrawing,
            float sketchyAngleOverride,
            bool flipBottomSketchyDrawing)
            : base(level, 0, verts, vertCenter, true)
        {
            // Binds to the global player at construction; Update inverts this one, though the
            // dying check and the button ramp read GameWorld.player.
            this.targetPlayer = GameWorld.player;
            this.hasDrawn = false;
            this.ForceSketchyLines = false;
            this.maintainX = maintainX;
            this.maintainY = maintainY;
            // Regions built with maintainX true draw no button prompts unless DrawHelperUI is set
            // later.
            this.DrawHelperUI = !maintainX;
            this.smoothButtonTransparency = 0;
            this.ForcedInversionOutputSpot = Vector2.Zero;

            // The bulge effect is registered with the global effect bank here; Update moves it to
            // ReflectionPoint each frame and an inversion starts it.
            this.effect = new BulgEffect(this.level.camera, 0.25f, 30000000);
            EffectManager.EffectBank.Add(this.effect);

            // Must come after the effect is created, since Reset writes effect.Factor.
            this.Reset();

            this.ReflectionPoint = reflectionPoint;

            this.primaryLayerDepth = topLeftLayerDepth;
            this.secondaryLayerDepth = bottomRightLayerDepth;

            // Calculate texture drawing positions
            Vector2 _primaryPoint = Vector2.Zero; // Closest point to upper-left corner
            float _primaryDistance = float.MaxValue;
            Vector2 _secondaryPoint = Vector2.Zero; // Closest point to lower-right corner
            float _secondaryDistance = float.MaxValue;

            // The reference points sit about a million units out on each axis, so the distance to
            // them is led by x + y. For a square (0,0),(10,0),(10,10),(0,10), primary becomes
            // (0,0) and secondary (10,10). On ties the first vertex in order is kept, and an empty
            // region leaves both at zero.
            Vector2 upperLeft = new Vector2(-10E5f, -10E5f);
            Vector2 lowerRight = new Vector2(10E5f, 10E5f);
            for (int i = 0; i < this.region.Count; i++)
            {
                Vector2 iter = this.region[i];
                // Upper Left
                float distance = (upperLeft - iter).Length();
                if (distance < _primaryDistance)
                {
                    _primaryPoint = iter;
                    _primaryDistance = distance;
                }
                // Lower Right
                distance = (lowerRight - iter).Length();
                if (distance < _secondaryDistance)
                {
                    _secondaryPoint = iter;
                    _secondaryDistance = distance;
                }
            }
            this.primaryPoint = _primaryPoint;
            this.secondaryPoint = _secondaryPoint;
            
            // HasInverted is left unchanged in World3Level1, so there the button pulse follows
            // smoothButtonTransparency until the first inversion.
            if (this.level.levelTitle != LevelTitle.World3Level1)
            {
                GravityInverterRegion.HasInverted = true;
            }

            this.topLeftDrawSpot = topLeftDrawSpot;
            this.topLeftDrawLayerDepth = topLeftDrawLayerDepth;

            this.bottomRightDrawSpot = bottomRightDrawSpot;
            this.bottomRightDrawLayerDepth = bottomRightDrawLayerDepth;
            this.drawScale = drawScale;

            this.flipTopSketchyDrawing = flipTopSketchyDrawing;
            this.flipBottomSketchyDrawing = flipBottomSketchyDrawing;

            // -10000 means no override: the angle is taken from the vector pointing from
            // bottomRightDrawSpot to topLeftDrawSpot, plus three quarter turns.
            if (sketchyAngleOverride == -10000)
            {
                Vector2 orientation = this.topLeftDrawSpot - this.bottomRightDrawSpot;
                this.topLeftDrawRotation = RotationHelper.Vector2ToAngle(orientation.X, orientation.Y) + (float)Math.PI * 1.5f;
            }
            else
            {
                this.topLeftDrawRotation = sketchyAngleOverride;
            }
        }

        /// <summary>
        /// Counts inversions across all instances; any instance's Reset sets it to zero.
        /// </summary>
        public static int Inversions = 0;

        /// <summary>
        /// Returns the region to its idle state: symbol hidden, sound silent, effect off, triangles
        /// invisible and the region enabled.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // Puts lastInTime far in the future so the fade-in test in Update cannot pass before
            // the player enters. The 600,000,000 margin keeps lastInTime plus the delay, at most
            // 55,000,000, from overflowing.
            this.lastInTime = long.MaxValue - 600000000;
            this.tTransparency = new tfloat(0);
            this.previouslyInField = false;
            this.soundVolume = 0;
            // Lets the looping sound start on the first frame the volume rises.
            this.nextPlayTime = GameClock.Now;
            this.effect.Factor = 0;
            this.sketchDrawTransparency = 0;

            this.Enabled = true;
            Inversions = 0;
        }

        /// <summary>
        /// Caps the shared delay at 55,000,000 and writes the cap back, so the static field is
        /// never above it after a read.
        /// </summary>
        private long GetSymbolFadeOutTime()
        {
            if (GravityInverterRegion.FadeOutIncreasingDuration > 55000000)
            {
                GravityInverterRegion.FadeOutIncreasingDuration = 55000000;
            }

            return GravityInverterRegion.FadeOutIncreasingDuration;
        }

        /// <summary>
        /// A disabled region reports every point as outside, which stops inversion, sound and the
        /// fades in Update.
        /// </summary>
        public override bool IsInsideRegion(ref Vector2 worldPoint)
        {
            if (!this.Enabled)
            {
                return false;
            }
            return base.IsInsideRegion(ref worldPoint);
        }

        /// <summary>
        /// Order matters here: inversion runs before the entry block, fades are retargeted before
        /// tTransparency.Update at the end, and the sound volume is set before PlaySounds.
        /// </summary>
        public override void Update()
        {
            base.Update();
            this.effect.SetPosition(this.ReflectionPoint);
            
            // Per-frame decay factor for the triangle opacity, shrunk as backtracking speeds up:
            // speed 1 gives 0.95, and speed 2 gives 0.475 for a faster fade.
            float sketchDrawTransparencyFadeIn = 0.95f / TimeBacktracker.GetBacktrackSpeed();
            // Uses targetPlayer's body center as the test point.
            this.temp = this.targetPlayer.body.Position;
            bool playerIn = false;
            if (this.IsInsideRegion(ref this.temp))
            {
                // Gravity test: the gravity vector of the player's gravity plane, negated when the
                // body is inverted, is turned into an angle that must lie in range. A null range
                // skips the test.
                if (this.range == null || this.range.IsInRange(RotationHelper.Vector2ToAngle((this.targetPlayer.body.Inverted ? -1 : 1) * this.level.physicsSimulator.Gravity[(int)this.targetPlayer.body.gravityPlane].X, (this.targetPlayer.body.Inverted ? -1 : 1) * this.level.physicsSimulator.Gravity[(int)this.targetPlayer.body.gravityPlane].Y)))
                {
                    if (!TimeBacktracker.IsActive())
                    {
                        // Rumbles on every frame the player is inside, except while time is being
                        // backtracked.
                        GameWorld.controller.Rumble(0.2f, 0.2f, 2500000);
                    }
                    playerIn = true;
                    // The else below clears playerPreviouslyInverted whenever the button is up or
                    // the player is dying, so one press yields one inversion.
                    if (GameWorld.player.state != Mechanics.Enums.PlayerState.Dying && GameWorld.controller.ContainsAsBool(ActionType.DoorOrInvert))
                    {
                        // Invert player
                        if (!TimeBacktracker.IsActive() && !this.targetPlayer.playerPreviouslyInverted && GameClock.Now >= this.targetPlayer.nextInversionAllowedTime)
                        {
                            // Reached only when time is not being backtracked, the button was
                            // released since the last inversion, and the cooldown set below has
                            // run out.
                            Inversions++;
                            effect.Start();
                            this.level.camera.PlaySpatialSound(false, this.ReflectionPoint, SoundType.Invert, 0.25f, 1f);
                            this.targetPlayer.playerPreviouslyInverted = true;

                            // Hides the symbol and delays its return by 40,000,000 plus the fade
                            // delay.
                            this.lastInTime = GameClock.Now + 40000000;
                            this.tTransparency.GoTo(0, 1, false, TransitionType.Cubic);

                            // Cooldown of 12,000,000 before this player can invert again.
                            this.targetPlayer.nextInversionAllowedTime = GameClock.Now + 12000000;
                            this.targetPlayer.body.Invert(this.ReflectionPoint, this.maintainX, this.maintainY);
                            GravityInverterRegion.HasInverted = true;
                            if (!this.ForcedInversionOutputSpot.Equals(Vector2.Zero))
                            {
                                // 14400 is 120 squared, so the snap applies only within 120 units.
                                if ((this.targetPlayer.body.Position - this.ForcedInversionOutputSpot).LengthSquared() < 14400f)
                                {
                                    this.targetPlayer.body.Position = this.ForcedInversionOutputSpot;
                                }
                            }

                            // Calculate player layer depth
                            if ((this.primaryPoint - this.targetPlayer.body.Position).LengthSquared() > (this.secondaryPoint - this.targetPlayer.body.Position).LengthSquared())
                            {
                                // The player takes the depth of the corner vertex they are nearer
                                // to after inversion, with ties going to primary. With primary
                                // (0,0), secondary (10,10) and the player at (8,7), the squared
                                // distances are 113 and 13, so secondaryLayerDepth is used.
                                this.targetPlayer.LayerDepth = this.secondaryLayerDepth;
                            }
                            else
                            {
                                this.targetPlayer.LayerDepth = this.primaryLayerDepth;
                            }
                        }
                    }
                    else
                    {
                        this.targetPlayer.playerPreviouslyInverted = false;
                    }

                    // Entry edge: runs once per entry and restarts the delay count.
                    if (!this.previouslyInField)
                    {
                        this.previouslyInField = true;
                        this.lastInTime = GameClock.Now;
                        // An entry while the delay is 0 adds 10,000,000; later entries add
                        // 30,000,000.
                        if (GravityInverterRegion.FadeOutIncreasingDuration == 0)
                        {
                            GravityInverterRegion.FadeOutIncreasingDuration += 10000000;
                        }
                        else
                        {
                            GravityInverterRegion.FadeOutIncreasingDuration += 30000000;
                        }
                    }
                    // Starts the fade-in once the delay since lastInTime has passed. With a first
                    // entry at time T the delay is 10,000,000, so the symbol begins fading in at T
                    // + 10,000,000.
                    if (!this.tTransparency.IsTransitioning && this.tTransparency.Value != 1 && GameClock.Now >= this.lastInTime + this.GetSymbolFadeOutTime())
                    {
                        this.tTransparency.GoTo(1, 1, false, TransitionType.Cubic);
                    }

                    // Volume ramps up geometrically from zero, to 0.021 and then about 0.043,
                    // clamped to 1.
                    this.soundVolume = MathHelper.Clamp((soundVolume + 0.02f) * 1.05f, 0, 1);
                }
            }

            // Also reached when the player is inside but gravity is out of range.
            if (!playerIn)
            {
                // Skips retargeting when the symbol is already hidden or already fading to 0, so a
                // running fade-out is not restarted each frame.
                if (this.tTransparency.Value != 0 && this.tTransparency.Target != 0)
                {
                    this.tTransparency.GoTo(0, 1, false, TransitionType.Cubic);
                }
                this.previouslyInField = false;
                // From full volume this gives 0.93 and then about 0.864; the subtraction lets it
                // reach 0 in a finite number of frames.
                this.soundVolume = MathHelper.Clamp((soundVolume * 0.95f) - 0.02f, 0, 1);
            }
            
            // Update sketch drawing transparency
            if (playerIn || ForceSketchyLines)
            {
                // Moves opacity a fixed share toward 1: with factor 0.95, 0 becomes 0.05 and then
                // 0.0975.
                this.sketchDrawTransparency = this.sketchDrawTransparency * sketchDrawTransparencyFadeIn + (1 - sketchDrawTransparencyFadeIn);
            }
            else
            {
                // Geometric decay toward 0; Draw stops drawing the triangles below 0.001.
                this.sketchDrawTransparency = this.sketchDrawTransparency * sketchDrawTransparencyFadeIn;
            }

            // Play Sounds
            this.PlaySounds();
            
            // Reads GameWorld.player, not targetPlayer. The ramp rises while the player sits on
            // either layer depth of this region, or after any inversion.
            if (GameWorld.player.LayerDepth == this.primaryLayerDepth || GameWorld.player.LayerDepth == this.secondaryLayerDepth || GravityInverterRegion.HasInverted)
            {
                this.smoothButtonTransparency = MathHelper.Clamp((smoothButtonTransparency + 0.01f) * 1.03f, 0, 1);
            }
            else
            {
                this.smoothButtonTransparency = MathHelper.Clamp((smoothButtonTransparency - 0.01f) * 0.98f, 0, 1);
            }

            // Advances the transition after this frame's GoTo calls.
            this.tTransparency.Update();
        }

        /// <summary>
        /// Keeps a looping spatial sound going while soundVolume is above 0.01, and updates its
        /// volume and pan each frame.
        /// </summary>
        private void PlaySounds()
        {
            if (GameClock.Now >= this.nextPlayTime && this.soundVolume > 0.01f)
            {
                AudioManager.SoundInformation? effectInstance = this.level.camera.PlaySpatialSound(true, this.Center, SoundType.InversionLoop, 0.5f * this.soundVolume, 0f);
                if (effectInstance != null)
                {
                    // The next copy is scheduled at 95% of the clip length, added to
                    // GameClock.Now, so copies overlap slightly. A null result leaves nextPlayTime
                    // alone, and the start is retried next frame.
                    this.nextPlayTime = (long)(effectInstance.Value.SoundEffect.Duration.Ticks * 0.95f) + GameClock.Now;
                    this.soundPlaying = effectInstance.Value.SoundEffectInstance;
                }
            }
            // Only the most recently started instance is adjusted; its volume follows soundVolume
            // times the camera's distance factor.
            if (this.soundPlaying != null && !this.soundPlaying.IsDisposed)
            {
                Vector2 pos = this.Center;
                this.soundPlaying.Volume = 0.5f * this.soundVolume * this.level.camera.GetRelativeVolume(ref pos);
                this.soundPlaying.Pan = this.level.camera.GetHorizontalPan(ref pos);
            }
        }

        /// <summary>
        /// Draws the triangle sprites and button prompts; all fades it uses are computed in Update.
        /// </summary>
        public override void Draw()
        {
            // Fetches the triangle texture once on the first Draw and discards the result.
            if (!this.hasDrawn)
            {
                TextureStatic.Get(ImageType.SketchyTriangle);
                this.hasDrawn = true;
            }

            base.Draw();

            // Pulse from 0 to 1 following a cosine of the clock divided by 3,000,000, so one cycle
            // spans about 18,850,000 clock units.
            float pulsatingButtonTransparency = (float)(Math.Cos(GameClock.Now / 3000000f) + 1) * 0.5f;
            // Before any inversion the pulse follows the layer-depth ramp; after it, the symbol
            // fade.
            if (!GravityInverterRegion.HasInverted)
            {
                pulsatingButtonTransparency *= this.smoothButtonTransparency;
            }
            else
            {
                pulsatingButtonTransparency *= this.tTransparency.Value;
            }

            if (this.sketchDrawTransparency > 0.001f)
            {
                // The animation frame advances once per 1,000,000 units of the backtrack clock and
                // wraps at the frame count; both triangles share it.
                int toDraw = (int)(GameClock.BacktrackNow / 1000000f) % TextureStatic.GetFrames(ImageType.SketchyTriangle);
                Drawer.Draw(
                    TextureStatic.Get(ImageType.SketchyTriangle, toDraw),
                    this.topLeftDrawSpot,
                    TextureStatic.GetClipRectangle(ImageType.SketchyTriangle, toDraw),
                    Color.White * this.sketchDrawTransparency,
                    this.topLeftDrawRotation,
                    this.flipTopSketchyDrawing ? TextureStatic.GetOriginFlipped(ImageType.SketchyTriangle, toDraw) : TextureStatic.GetOrigin(ImageType.SketchyTriangle, toDraw),
                    this.drawScale,
                    this.flipTopSketchyDrawing ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    this.topLeftDrawLayerDepth);

                // Bottom triangle: same frame and opacity, rotated by pi, with its own flip flag
                // and layer depth.
                Drawer.Draw(
                    TextureStatic.Get(ImageType.SketchyTriangle, toDraw),
                    this.bottomRightDrawSpot,
                    TextureStatic.GetClipRectangle(ImageType.SketchyTriangle, toDraw),
                    Color.White * this.sketchDrawTransparency,
                    this.topLeftDrawRotation + (float)Math.PI,
                    this.flipBottomSketchyDrawing ? TextureStatic.GetOriginFlipped(ImageType.SketchyTriangle, toDraw) : TextureStatic.GetOrigin(ImageType.SketchyTriangle, toDraw),
                    this.drawScale,
                    this.flipBottomSketchyDrawing ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    this.bottomRightDrawLayerDepth);
            }

            // Skipped when the pulse is at 0 or the prompts are turned off.
            if (pulsatingButtonTransparency != 0 && this.DrawHelperUI)
            {
                // Each prompt sits at a triangle's spot and rotation, with its depth offset by
                // 0.00001 so it differs from the triangle's.
                PCIntegrator.DrawAOrW(this.topLeftDrawSpot, pulsatingButtonTransparency, this.topLeftDrawRotation, 1.0f, this.topLeftDrawLayerDepth + 0.00001f);
                PCIntegrator.DrawAOrW(this.bottomRightDrawSpot, pulsatingButtonTransparency, this.topLeftDrawRotation + (float)Math.PI, 1.0f, this.bottomRightDrawLayerDepth + 0.00001f);
            }
        }
    }
}
