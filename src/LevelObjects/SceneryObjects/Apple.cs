/*
 * Simulates and draws one hub-world apple as a dynamic circle body that stays disabled after Reset
 * until Drop enables it. Update plays an impact sound when speed falls sharply. It can also warp
 * an apple near the spawn tree by HubWorld.Warp1Offset, records or replays state through
 * AppleBacktrackStateManager depending on TimeBacktracker, and fades the apple while the hub house
 * basement is transparent. Draw renders a shadow and sprite, plus a second copy shifted by
 * Warp1Offset near the fake tree. Reset restores the starting state and clears recorded history.
 */
using System;
using System.Linq;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.SceneryObjects
{
    internal class Apple : DynamicBody
    {
        private readonly int imageIndex;
        private readonly Vector2 initialPosition;
        private readonly Vector2 origin;
        /// <summary>
        /// Apple-specific history kept next to the base previousStates; pushed each normal Update
        /// and popped while backtracking.
        /// </summary>
        private readonly AppleBacktrackStateManager previousAppleStates;

        public static Vector2 AppleThatFallsOnHeadDrawOffset = new Vector2(20, 40);
        /// <summary>
        /// Shift applied to the shadow only; Draw subtracts it again when placing the sprite.
        /// </summary>
        private static readonly Vector2 shadowDrawOffsetOverride = new Vector2(-4, 0);
        /// <summary>
        /// Reused offset buffers so Draw allocates nothing: one slot normally, two when the
        /// fake-tree copy is drawn. They are shared by all apples, so their contents hold only
        /// within a single Draw.
        /// </summary>
        private static readonly Vector2[] tempSingleV2Array = new Vector2[1];
        private static readonly Vector2[] tempDoubleV2Array = new Vector2[2];

        public Vector2 drawOffsetOverride;
        /// <summary>
        /// False hides the sprite but still lets the shadow draw.
        /// </summary>
        public bool DrawMe;
        /// <summary>
        /// While true, Update keeps the body disabled and Draw draws nothing.
        /// </summary>
        public bool IsKilled;

        /// <summary>
        /// Alpha for sprite and shadow, recomputed every Update; a value of 0 skips Draw entirely.
        /// </summary>
        public float Transparency;
        public bool isAppleThatFallsOnHead;
        /// <summary>
        /// GameClock time before which fall sounds are suppressed.
        /// </summary>
        private long minSoundPlayTime;
        /// <summary>
        /// Velocity from the previous Update, used to detect a sudden slow-down.
        /// </summary>
        private Vector2 previousAppleVelocity;

        public Apple(Level level, float layerDepth, float layerDepthOffset, int imageIndex, Vector2 initialPosition,
            GravityPlane gravityPlane, Vector2 drawOffset, Vector2 forcedOrigin) : this(level, layerDepth,
            layerDepthOffset, imageIndex, initialPosition, gravityPlane, drawOffset, forcedOrigin, false)
        {
        }

        public Apple(
            Level level,
            float layerDepth,
            float layerDepthOffset,
            int imageIndex,
            Vector2 initialPosition,
            GravityPlane gravityPlane,
            Vector2 drawOffset,
            Vector2 forcedOrigin,
            bool isAppleThatFallsOnHead) : base(level,
            layerDepth - layerDepthOffset, GravityPlane.Normal, null, 18, 9, 9, 1, Vector2.Zero,
            new GenericDBBacktrackStateManager(60, 0), 0)
        {
            (previousStates as GenericDBBacktrackStateManager).dynamicBody = this;

            origin = forcedOrigin;
            this.initialPosition = initialPosition;
            this.imageIndex = imageIndex;
            drawOffsetOverride = drawOffset;

            this.isAppleThatFallsOnHead = isAppleThatFallsOnHead;

            // The body uses the gravityPlane argument, while the base constructor was given
            // GravityPlane.Normal.
            body = BodyFactory.CreateBody(level.physicsSimulator, initialPosition, gravityPlane);
            body.BodyType = BodyType.Dynamic;
            body.CreateFixture(new CircleShape(15, 1));

            previousAppleStates = new AppleBacktrackStateManager(this);

            // The circle is the last fixture, so this puts it in collision group -2, the value
            // Platform uses for non-player-collidable fixtures.
            body.FixtureList.Last().CollisionFilter.CollisionGroup = -2;
            this.level.LevelAsHubWorld.HubHouse.IgnoreCollisionWith(body);

            // Only the head apple is reset here, which starts it disabled, tilted and at
            // initialPosition.
            if (this.isAppleThatFallsOnHead)
                Reset();
        }

        public void Drop()
        {
            body.Enabled = true;
            // The last argument is -0.15 minus up to 0.15, so it lies in (-0.3, -0.15].
            level.camera.PlaySpatialSound(false, body.Position, SoundType.AppleSnap, 1,
                -0.15f - 0.15f * (float)level.random.NextDouble());
        }

        public override void Reset()
        {
            base.Reset();

            IsKilled = false;
            body.Enabled = false;
            DrawMe = true;
            body.Position = initialPosition;
            body.Rotation = 0;
            body.LinearDamping = 0.8f;
            body.AngularDamping = 30;
            body.LinearVelocity = Vector2.Zero;
            body.Force = Vector2.Zero;
            body.AngularVelocity = 0;
            body.Torque = 0;

            shadow.Scale = 0.8f;
            Transparency = 1f;

            if (isAppleThatFallsOnHead) body.Rotation = 0.08357553f;

            // Impact sounds stay silent until the clock has moved 2,000,000 past now.
            minSoundPlayTime = GameClock.Now + 2000000;
            previousAppleVelocity = Vector2.Zero;

            previousAppleStates.Clear();
        }

        public override void ClearPreviousBacktrackStates(bool createTrash)
        {
            // Apple history is soft-reset and cleared; the generic history gets a total reset only
            // when createTrash is set.
            previousAppleStates.SoftMemoryReset();

            if (createTrash)
                (previousStates as GenericDBBacktrackStateManager).TotalMemoryReset();
            else
                (previousStates as GenericDBBacktrackStateManager).SoftMemoryReset();

            previousAppleStates.Clear();
            base.ClearPreviousBacktrackStates(createTrash);
        }

        public override void Update()
        {
            if (body.Enabled && !IsKilled)
            {
                body.Awake = true;
                if (!TimeBacktracker.IsActive())
                {
                    // Negative when the apple has slowed since the last frame.
                    var dif = body.LinearVelocity.Length() - previousAppleVelocity.Length();
                    // A drop of more than 200 counts as an impact. Example: speed 500 falling to
                    // 100 gives dif -400 and volume (400 - 200) / 250 = 0.8; drops of 450 or more
                    // play at full volume.
                    if (GameClock.Now >= minSoundPlayTime &&
                        dif < -200)
                    {
                        var dif_f = MathHelper.Clamp((Math.Abs(dif) - 200) / 250, 0, 1);

                        level.camera.PlaySpatialSound(false, body.Position,
                            SoundType.AppleFall, dif_f,
                            -0.15f - 0.15f * (float)level.random.NextDouble());
                    }

                    previousAppleVelocity = body.LinearVelocity;

                    // An apple near the spawn tree, with the fake tree on and the player left of
                    // the threshold, is moved back by Warp1Offset once the camera can see its
                    // target spot.
                    if (IsCloseToSpawnTree(false))
                        if (level.LevelAsHubWorld.enableFakeTree)
                            if (GameWorld.player.body.Position.X < -4200 +
                                (HubWorld.IsPlayerOnTheBridge() ? Finale.GlobalOffset.X + 4450 : 0))
                                if (level.camera.IsInRange(body.Position - HubWorld.Warp1Offset))
                                    body.Position -= HubWorld.Warp1Offset;
                }
                else
                {
                    // During backtracking velocity is still tracked and the sound gate is pushed
                    // 800,000 ahead, so resuming from a rewind is not read as an impact.
                    previousAppleVelocity = body.LinearVelocity;
                    minSoundPlayTime = GameClock.Now + 800000L;
                }
            }

            if (IsKilled) body.Enabled = false;

            base.Update();

            // Runs after base.Update; while backtracking the stored apple state is applied instead
            // of a new one being recorded.
            if (!TimeBacktracker.IsActive())
                previousAppleStates.Push();
            else
                previousAppleStates.PopAndSet();

            if (body.Enabled)
            {
                var backOff = level.LevelAsHubWorld.HubHouse.BasementTransparency;
                if (backOff > 0 && !HubWorld.IsPlayerOnTheBridge())
                {
                    var vec = body.Position + drawOffsetOverride +
                              new Vector2(0, isAppleThatFallsOnHead ? 18 : 0);

                    // Lerp(0, 1, x) is x, so t = clamp((y - 500) / 100, 0, 1) and alpha = 1 -
                    // backOff * t. Example: backOff 1 and y 550 give 0.5; at y 600 or more the
                    // apple vanishes.
                    Transparency = 1f - backOff + backOff *
                        (1f - MathHelper.Clamp(
                            MathHelper.Lerp(0f, 1f, (vec.Y - 500) / 100), 0f, 1f));
                }
                else
                {
                    Transparency = 1f;
                }
            }
            else
            {
                Transparency = 1f;
            }
        }

        public bool IsCloseToSpawnTree(bool checkEnabledOnly)
        {
            // With checkEnabledOnly the result is only whether the body is disabled, with no
            // distance test.
            if (checkEnabledOnly) return !body.Enabled;

            // True within 1000 units of (-3000, 280), a point moved by Finale.GlobalOffset +
            // (4450, 3000) while the player is on the bridge.
            return (body.Position - (new Vector2(-3000, 280) + (HubWorld.IsPlayerOnTheBridge()
                        ? Finale.GlobalOffset + new Vector2(4450, 3000)
                        : Vector2.Zero)))
                .LengthSquared() < 1000 * 1000;
        }

        public override void Draw()
        {
            if (level == null || level.camera == null)
                return;

            if (IsKilled || Transparency == 0)
                return;

            var j = 1;
            // Same condition Update uses for the warp, without the camera check.
            var flag_appleCloseToThatExtraTree =
                GameWorld.player.body.Position.X < -4200 +
                (HubWorld.IsPlayerOnTheBridge() ? Finale.GlobalOffset.X + 4450 : 0) &&
                IsCloseToSpawnTree(false) && level.LevelAsHubWorld.enableFakeTree;

            var thatIndex = 0;

            if (flag_appleCloseToThatExtraTree)
            {
                thatIndex = j;
                j++;
            }

            // Picks the one-slot or two-slot shared buffer.
            var shadowOffsets = j == 1 ? tempSingleV2Array : tempDoubleV2Array;

            j = 0;
            var myOffset = drawOffsetOverride + shadowDrawOffsetOverride +
                           new Vector2(0, isAppleThatFallsOnHead ? 18 : 0);

            // Slot 0 is the apple itself; slot 1, when used, is the copy shifted back by
            // Warp1Offset.
            shadowOffsets[j++] = myOffset;
            if (flag_appleCloseToThatExtraTree)
                shadowOffsets[j++] = myOffset - HubWorld.Warp1Offset;


            // Culled only when neither the apple nor its copy's offset position is in camera
            // range.
            if (!level.camera.IsInRange(body.Position))
                if (!flag_appleCloseToThatExtraTree || !level.camera.IsInRange(body.Position + shadowOffsets[thatIndex]))
                    return;

            // Disabled apples other than the head apple draw no shadow.
            if (body.Enabled || isAppleThatFallsOnHead)
            {
                shadow.TransparencyOverride = Transparency;
                shadow.Draw(shadowOffsets);
            }

            if (!DrawMe)
                return;


            ImageType imageType;
            int imageIndex;
            float scale;
            // The head apple uses frame 22 at scale 0.4; the others use their own imageIndex at
            // 0.5. On the bridge, festive or gray images replace the normal ones.
            if (isAppleThatFallsOnHead)
            {
                imageType = HubWorld.IsPlayerOnTheBridge() ? ImageType.SceneryFestiveApple : ImageType.SceneryApple;
                imageIndex = 22;
                scale = 0.4f;
            }
            else
            {
                imageType = HubWorld.IsPlayerOnTheBridge()
                    ? ImageType.SceneryGrayApples
                    : ImageType.SceneryRedApples;
                imageIndex = this.imageIndex;
                scale = 0.5f;
            }

            // Subtracting shadowDrawOffsetOverride puts the sprite at drawOffsetOverride (18 lower
            // for the head apple), with one draw per offset slot.
            for (var i = 0; i < shadowOffsets.Length; i++)
                Drawer.Draw(imageType.Get(imageIndex), body.Position + shadowOffsets[i] - shadowDrawOffsetOverride,
                    imageType.GetClipRectangle(imageIndex),
                    Color.White * Transparency, body.Rotation, origin,
                    scale,
                    SpriteEffects.None, LayerDepth);
        }
    }
}
