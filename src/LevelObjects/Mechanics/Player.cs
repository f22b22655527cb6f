/*
 * Runs the player character from level to level: Reset places it and rebuilds its physics body
 * only when the world or level has changed, and Update then steps a state machine while time runs
 * forward. The player is drawn in (WaitingToBeDrawn, BeingDrawn, Drawing), moves (Idle through
 * BracingForImpact, handled by Move), or sleeps, dies or enters a doorway. Each movement step
 * finds the ground among the touching contacts (FindGround) and then sets the velocity along that
 * ground (Stand), cancelling gravity's pull down the slope. Kill and TryEndLevel time a death on
 * the backtrack clock and record in-place deaths as faded dead bodies. Draw shows those bodies,
 * the player and its motion blur trail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Screens;

namespace TheBridge.LevelObjects.Mechanics
{
    /// <summary>
    /// The character: a capsule standing upright against its own "down" (the gravity of its plane, reversed when
    /// inverted), walking along the ground it stands on, sliding off ground that is too steep and falling otherwise.
    /// It is created once and reset into each level, where it is drawn in, dies, sleeps and enters doorways.
    /// </summary>
    internal class Player : DynamicBody
    {
        #region Constants

        /// <summary>
        /// Half the capsule's straight length; CreateBody builds a capsule 2 * HalfHeight long with
        /// HalfWidth as its end radius.
        /// </summary>
        private const float HalfHeight = 50f;
        private const float HalfWidth = 17f;

        /// <summary>
        /// Speed along the ground that Stand gives a walking player; uphill walking uses
        /// TrudgingSpeed instead.
        /// </summary>
        private const float WalkingSpeed = 140f;
        private const float TrudgingSpeed = 90f;

        /// <summary>Steepest ground, away from down, the player stands on.</summary>
        private const float StandingAngle = 0.8f;
        /// <summary>Steepest ground the player slides down; anything steeper is a wall.</summary>
        private const float SlidingAngle = 1.4f;
        /// <summary>How much the walking direction must point up for the player to trudge.</summary>
        private const float TrudgingSlope = 0.25f;
        /// <summary>Frames without ground before the player counts as sliding or falling.</summary>
        private const int GroundGraceFrames = 3;

        /// <summary>
        /// The fraction of the remaining rotation that AlignRotation closes in each update: a
        /// difference of 0.4 turns the body by 0.1, leaving 0.3.
        /// </summary>
        private const float RotationAlignFactor = 0.25f;
        /// <summary>
        /// Linear damping applied on each forward update while ImplementDampingHack is set;
        /// otherwise the damping is 0.
        /// </summary>
        private const float DampingHackValue = 0.5f;
        /// <summary>
        /// Alpha multiplier for dead bodies, further scaled by the player's own Transparency.
        /// </summary>
        private const float DeadBodyTransparency = 0.35f;

        /// <summary>
        /// Durations in clock ticks, the same ticks as TimeSpan (TrySnore adds a sound's
        /// Duration.Ticks to GameClock.Now), so 10000000 is one second and DrawingDuration is 0.4
        /// s.
        /// </summary>
        private const long DyingDuration = 10000000;
        private const long DrawingDuration = 4000000;
        private const long FootstepInterval = 3500000;
        private const long TrudgingFootstepInterval = 4500000;

        #endregion

        #region Fields

        /// <summary>
        /// Only GameWorld.player eases this toward the target, by 5% of the gap per update. The
        /// target is zeroed each update, so the cap decays unless the target is set again on every
        /// update.
        /// </summary>
        public static float AutoGravityRotatingCap;
        public static float TargetAutoGravityRotatingCap;
        /// <summary>
        /// When set, Draw still shows the dead bodies but skips the player and its shadow.
        /// </summary>
        public static bool SkipDrawing;
        public static bool CanPlayDrawSoundDueToStartConfig = true;

        /// <summary>
        /// Public, so it can be changed from outside; Update notices such a change through
        /// trackedState and restarts the frame timer.
        /// </summary>
        public PlayerState state;
        /// <summary>
        /// BacktrackNow at the last state change; GetFrameIndex and the drawing timers count from
        /// here.
        /// </summary>
        public long lastStateSwitch;
        public bool FacingRight;
        public bool previouslyFacingRight;
        /// <summary>
        /// Copied into the PlayerPosition that TryEndLevel records for an in-place death.
        /// </summary>
        public bool DiedFacingRight;
        public bool DeadFromRight;
        public float Transparency;
        /// <summary>
        /// Distance along the player's down that is added to the drawn position (GetDrawOffset).
        /// </summary>
        public float positionalOffset;
        public bool AllowMovement;
        public bool AllowSnoring;
        public bool canBeginDrawingPlayer;
        public bool DontBacktrack;
        public bool ImplementDampingHack;
        public bool IsOnGrass;
        public bool playerPreviouslyInverted;
        public long nextInversionAllowedTime;
        public long LastInVeilTime;
        public LevelTitle previousLevelInWhichABodyWasCreated;
        /// <summary>
        /// While set, FindGround lets the player stand on ground up to a right angle from down.
        /// Update clears it at the end of every update, so a region must set it again before each
        /// update to keep holding the player.
        /// </summary>
        public PlayerRetentionRegion retainingRegion;

        /// <summary>
        /// Positions of earlier in-place deaths, updated and drawn faded every update. Reset keeps
        /// them; only ClearDeadBodies empties the list.
        /// </summary>
        private readonly List<PlayerPosition> deadBodies;
        /// <summary>
        /// The state Update last saw; a difference from state means state was changed from outside
        /// since then.
        /// </summary>
        private PlayerState trackedState;
        /// <summary>
        /// Kept from the last contact found within SlidingAngle, so it holds its old value while
        /// the player is airborne.
        /// </summary>
        private float contactAngle;
        /// <summary>
        /// Consecutive movement updates without standable ground; it is reset to 0 on landing.
        /// </summary>
        private int framesWithoutGround;
        private bool dyingInPlace;
        /// <summary>
        /// BacktrackNow at which a pending death ends the level; long.MaxValue means that no death
        /// is pending.
        /// </summary>
        private long levelOverTime;
        /// <summary>
        /// Footstep and snore times use GameClock.Now, not the backtrack clock.
        /// </summary>
        private long nextFootstepTime;
        private long nextSnoreTime;

        #endregion

        #region Constructor

        /// <summary>
        /// The base receives a PlayerBacktrackStateManager whose player link is set in the body,
        /// because `this` cannot be passed in a base constructor call.
        /// </summary>
        public Player()
            : base(null, 0.5f, GravityPlane.Normal, null, HalfHeight, HalfHeight, 2 * HalfWidth, 1f, Vector2.Zero,
                   new PlayerBacktrackStateManager(), HalfHeight * HalfHeight)
        {
            ((PlayerBacktrackStateManager)previousStates).player = this;
            deadBodies = new List<PlayerPosition>();
            previousLevelInWhichABodyWasCreated = LevelTitle.Null;
            // Setting both to the same value keeps the first Update from treating the initial
            // state as a fresh change.
            state = trackedState = PlayerState.WaitingToBeDrawn;
            FacingRight = previouslyFacingRight = true;
            AllowMovement = true;
            AllowSnoring = true;
            Transparency = 1;
            levelOverTime = long.MaxValue;
        }

        #endregion

        #region Reset

        /// <summary>
        /// Places the player in the level, hidden until it is drawn in. Its body is made anew for each new level.
        /// </summary>
        public void Reset(Level level, float layerDepth, float rotation, Vector2 position, GravityPlane gravityPlane)
        {
            this.level = level;
            LayerDepth = layerDepth;

            // The body is reused unless there is none, it belongs to another physics world, or the
            // level title differs from the one the body was made for.
            if (body == null || body.World != level.physicsSimulator || previousLevelInWhichABodyWasCreated != level.levelTitle)
                CreateBody(level, position, gravityPlane);

            // Every motion value is cleared so that nothing from the previous level or death
            // carries over.
            body.gravityPlane = gravityPlane;
            body.Inverted = false;
            body.Enabled = true;
            body.Awake = true;
            body.IgnoreGravity = false;
            body.LinearDamping = 0;
            body.Position = position;
            body.Rotation = rotation;
            body.LinearVelocity = Vector2.Zero;
            body.AngularVelocity = 0;
            body.Force = Vector2.Zero;
            body.Torque = 0;

            // The player stays in WaitingToBeDrawn until StartDrawing sets canBeginDrawingPlayer.
            state = trackedState = PlayerState.WaitingToBeDrawn;
            lastStateSwitch = GameClock.BacktrackNow;
            canBeginDrawingPlayer = false;
            AllowMovement = true;
            FacingRight = previouslyFacingRight = true;
            Transparency = 1;
            IsOnGrass = false;
            ImplementDampingHack = false;
            playerPreviouslyInverted = false;
            nextInversionAllowedTime = 0;
            // long.MinValue / 2 is far in the past, yet subtracting it from a clock time cannot
            // overflow a long, as subtracting long.MinValue would.
            LastInVeilTime = long.MinValue / 2;
            DontBacktrack = true;
            retainingRegion = null;
            contactAngle = 0;
            framesWithoutGround = 0;
            dyingInPlace = false;
            levelOverTime = long.MaxValue;
            nextFootstepTime = 0;
            ComputeAverageVector();
        }

        private void CreateBody(Level level, Vector2 position, GravityPlane gravityPlane)
        {
            // An old body in the same world is only disabled so that it stops simulating; a body
            // in another world is left alone.
            if (body != null && body.World == level.physicsSimulator)
                body.Enabled = false;

            body = BodyFactory.CreateBody(level.physicsSimulator, position, gravityPlane);
            body.BodyType = BodyType.Dynamic;
            // Farseer's PolygonShape needs convex vertices, so the capsule (8 edges per rounded
            // end) is split by ear clipping into convex parts, each of which gets its own fixture.
            List<Vertices> parts = EarclipDecomposer.ConvexPartition(PolygonTools.CreateCapsule(2 * HalfHeight, HalfWidth, 8));
            for (int i = 0; i < parts.Count; i++)
            {
                Fixture fixture = body.CreateFixture(new PolygonShape(parts[i], 1f));
                // The player manages its own grip on the ground; platforms that it passes through share its group.
                fixture.Friction = 0;
                fixture.CollisionFilter.CollisionGroup = -2;
            }
            // The physics engine never turns the body; AlignRotation sets Rotation directly
            // instead.
            body.FixedRotation = true;
            body.UserData = this;

            // Remembered so that the next Reset can tell whether it must build a new body.
            previousLevelInWhichABodyWasCreated = level.levelTitle;
        }

        /// <summary>
        /// The only place in this class that empties the dead bodies.
        /// </summary>
        public void ClearDeadBodies()
        {
            deadBodies.Clear();
        }

        /// <summary>
        /// Called while time rewinds: a death the rewind stops in plays out again before the level is over.
        /// </summary>
        public void ResetDeathTime()
        {
            // For example, a rewind to tick T sets the end to T + 10000000, so TryEndLevel waits a
            // full second of backtrack time from there.
            levelOverTime = GameClock.BacktrackNow + DyingDuration;
        }

        #endregion

        #region Queries

        /// <summary>
        /// True only with movement allowed and in a grounded, non-busy state; falling, sliding,
        /// being drawn, sleeping and dying all prevent it.
        /// </summary>
        public bool CanMove()
        {
            return AllowMovement && (state == PlayerState.Idle || state == PlayerState.Walking ||
                                     state == PlayerState.Trudging || state == PlayerState.Waiting);
        }

        /// <summary>
        /// The same as CanMove, but it also admits a falling or sliding player whose movement is
        /// allowed.
        /// </summary>
        public bool CanMoveEnoughForGravityRotating()
        {
            return CanMove() || (AllowMovement && (state == PlayerState.Falling || state == PlayerState.Sliding));
        }

        /// <summary>
        /// False only when the body's gravity plane is Null.
        /// </summary>
        public bool CanRotateGravity
        {
            get { return body.gravityPlane != GravityPlane.Null; }
        }

        /// <summary>
        /// Backtrack ticks since the last state change, divided by the state's frame duration.
        /// Walking for 2000000 ticks gives frame 2 (2000000 / 750000). The Max keeps the index at 0
        /// if the clock is rewound past the switch.
        /// </summary>
        public int GetFrameIndex()
        {
            return (int)(Math.Max(0, GameClock.BacktrackNow - lastStateSwitch) / GetFrameDuration(state));
        }

        /// <summary>
        /// The signed angle between the player's down and the ground it last stood or slid on.
        /// </summary>
        public float GetContactAngle()
        {
            return contactAngle;
        }

        /// <summary>
        /// From the body to the drawn player: the positional offset pushes it along its down.
        /// </summary>
        public Vector2 GetDrawOffset()
        {
            return drawOffset + GetDown() * positionalOffset;
        }

        /// <summary>
        /// Points at the given distance to the player's left and right, along the line
        /// perpendicular to its down.
        /// </summary>
        public Vector2 GetLeftPRRTestPoint(float distance = 40f)
        {
            return body.Position - GetRight(GetDown()) * distance;
        }

        public Vector2 GetRightPRRTestPoint(float distance = 40f)
        {
            return body.Position + GetRight(GetDown()) * distance;
        }

        /// <summary>
        /// Normally the normalized AverageVector. When that vector's squared length is under 1e-6,
        /// down is taken from the rotation instead: rotation 0 gives (0, 1) and π/2 gives (-1, 0).
        /// </summary>
        private Vector2 GetDown()
        {
            Vector2 down = AverageVector;
            if (down.LengthSquared() < 1e-6f)
                return new Vector2(-(float)Math.Sin(body.Rotation), (float)Math.Cos(body.Rotation));
            down.Normalize();
            return down;
        }

        /// <summary>
        /// Turns a down vector a quarter turn: down (0, 1) gives right (1, 0), and (1, 0) gives (0,
        /// -1).
        /// </summary>
        private static Vector2 GetRight(Vector2 down)
        {
            return new Vector2(down.Y, -down.X);
        }

        /// <summary>
        /// Ticks that each animation frame lasts: 750000 for walking, 1000000 for trudging and
        /// dying, 800000 for the transitional states, and 1500000 for every other state, idle
        /// included.
        /// </summary>
        private static long GetFrameDuration(PlayerState playerState)
        {
            switch (playerState)
            {
                case PlayerState.Walking:
                    return 750000;
                case PlayerState.Trudging:
                case PlayerState.Dying:
                    return 1000000;
                case PlayerState.Sliding:
                case PlayerState.Falling:
                case PlayerState.BracingForImpact:
                case PlayerState.WakingUp:
                case PlayerState.BeingDrawn:
                    return 800000;
                default:
                    return 1500000;
            }
        }

        private static bool IsVisible(PlayerState playerState)
        {
            return playerState != PlayerState.WaitingToBeDrawn && playerState != PlayerState.Hidden;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Lets a player that waits to be drawn be drawn in.
        /// </summary>
        public void StartDrawing()
        {
            canBeginDrawingPlayer = true;
        }

        /// <summary>
        /// The first snore is due two seconds (20000000 ticks) after the player falls asleep.
        /// </summary>
        public void EnterSleep()
        {
            SetState(PlayerState.Sleeping);
            AllowSnoring = true;
            nextSnoreTime = GameClock.Now + 20000000;
        }

        /// <summary>
        /// The player stays in WakingUp until the wake animation has played through, and then turns
        /// Idle (see UpdateState).
        /// </summary>
        public void WakeUp()
        {
            SetState(PlayerState.WakingUp);
            GameWorld.audioManager.PlaySound(false, SoundType.WakeUp, 1f);
        }

        /// <summary>
        /// Ends the player: with the dying animation where it stands, or at once (as when it falls off the world).
        /// The level is over when the death has played out; rewinding time brings the player back.
        /// </summary>
        public void Kill(bool dieInPlace)
        {
            // A kill is ignored while the player is already dying or while time rewinds, so a
            // death cannot restart its own timer.
            if (state == PlayerState.Dying || TimeBacktracker.IsActive()) return;
            SetState(PlayerState.Dying);
            dyingInPlace = dieInPlace;
            // For a death that is not in place the end time is now, so the TryEndLevel call below
            // ends the level at once.
            levelOverTime = GameClock.BacktrackNow + (dieInPlace ? DyingDuration : 0);
            if (!dieInPlace) TryEndLevel();
        }

        /// <summary>
        /// Acts only once BacktrackNow reaches levelOverTime; it then resets levelOverTime to
        /// MaxValue so that it fires once. The recorded position includes the draw offset, so the
        /// dead body appears where the player was drawn.
        /// </summary>
        private void TryEndLevel()
        {
            if (GameClock.BacktrackNow < levelOverTime) return;
            levelOverTime = long.MaxValue;
            if (dyingInPlace)
                deadBodies.Add(new PlayerPosition(body.Position + GetDrawOffset(), body.Rotation, DiedFacingRight,
                                                  LayerDepth, DeadFromRight, body.Inverted));
            GameWorld.screens.Add(new LevelOverScreen());
        }

        /// <summary>
        /// Updates trackedState at the same time, so that Update does not treat this change as
        /// coming from outside.
        /// </summary>
        private void SetState(PlayerState newState)
        {
            state = trackedState = newState;
            lastStateSwitch = GameClock.BacktrackNow;
        }

        #endregion

        #region Update

        /// <summary>
        /// The player acts only while time runs forward. While time rewinds, trackedState is
        /// brought in line with whatever state holds then, so the rewind is not later seen as a
        /// fresh change. Dead bodies, the shadow and the base update run in both cases.
        /// </summary>
        public override void Update()
        {
            if (!TimeBacktracker.IsActive())
            {
                if (this == GameWorld.player)
                {
                    // For example, a cap of 0 with a target of 1 becomes 0.05, and then 0.0975 if
                    // the target is set to 1 again.
                    AutoGravityRotatingCap += (TargetAutoGravityRotatingCap - AutoGravityRotatingCap) * 0.05f;
                    TargetAutoGravityRotatingCap = 0;
                }
                if (state != trackedState)
                {
                    trackedState = state;
                    lastStateSwitch = GameClock.BacktrackNow;
                }
                body.LinearDamping = ImplementDampingHack ? DampingHackValue : 0;
                // A disabled body skips the state machine entirely.
                if (body.Enabled) UpdateState();
            }
            else
            {
                trackedState = state;
            }
            // Cleared after FindGround has used it, so that a region must claim the player again
            // before the next update.
            retainingRegion = null;

            // The shadow fades in only once the player is visible and has finished its being-drawn
            // animation.
            float shadowTarget = IsVisible(state) && state != PlayerState.BeingDrawn ? 1 : 0;
            if (shadow.Transparency.Target != shadowTarget)
                shadow.Transparency.GoTo(shadowTarget, 0.5f, false, TransitionType.Linear);
            for (int i = 0; i < deadBodies.Count; i++)
            {
                deadBodies[i].Update(level);
            }
            base.Update();
        }

        private void UpdateState()
        {
            switch (state)
            {
                // Drawing-in sequence: the player waits for StartDrawing, plays the BeingDrawn
                // animation once, holds in Drawing for DrawingDuration, and then turns Idle.
                // TryStand keeps it upright and still throughout.
                case PlayerState.WaitingToBeDrawn:
                    TryStand();
                    if (canBeginDrawingPlayer)
                    {
                        SetState(PlayerState.BeingDrawn);
                        if (CanPlayDrawSoundDueToStartConfig)
                            GameWorld.audioManager.PlaySound(false, SoundType.BeingDrawn, 1f);
                    }
                    break;
                case PlayerState.BeingDrawn:
                    TryStand();
                    // The index reaches the frame count only after the last frame has been fully
                    // shown; with n frames, that takes n × 800000 ticks.
                    if (GetFrameIndex() >= TextureStatic.GetFrames(body.Inverted ? ImageType.PlayerDrawnWhite : ImageType.PlayerDrawn))
                        SetState(PlayerState.Drawing);
                    break;
                case PlayerState.Drawing:
                    TryStand();
                    if (GameClock.BacktrackNow - lastStateSwitch >= DrawingDuration)
                        SetState(PlayerState.Idle);
                    break;
                case PlayerState.Sleeping:
                    TryStand();
                    TrySnore();
                    break;
                case PlayerState.WakingUp:
                    TryStand();
                    if (GetFrameIndex() >= TextureStatic.GetFrames(ImageType.PlayerWake))
                        SetState(PlayerState.Idle);
                    break;
                case PlayerState.Dying:
                    // A player that dies in place is pinned where it stands; one that dies
                    // otherwise keeps moving under physics.
                    if (dyingInPlace) HoldStill();
                    TryEndLevel();
                    break;
                case PlayerState.EnteringDoorway:
                    HoldStill();
                    // The player loses 0.04 alpha per update, so it vanishes after 25 updates.
                    // Nothing here takes it out of this state.
                    Transparency = Math.Max(0, Transparency - 0.04f);
                    break;
                case PlayerState.Idle:
                case PlayerState.Walking:
                case PlayerState.Trudging:
                case PlayerState.Waiting:
                case PlayerState.Sliding:
                case PlayerState.Falling:
                case PlayerState.BracingForImpact:
                    Move();
                    break;
            }
        }

        /// <summary>
        /// Keeps the player upright and, where it has ground to stand on, standing still on it.
        /// </summary>
        public void TryStand()
        {
            Vector2 down = GetDown();
            AlignRotation(down);
            Vector2 normal, groundVelocity;
            bool touchingSteep;
            if (FindGround(down, out normal, out groundVelocity, out touchingSteep))
                Stand(normal, groundVelocity, 0);
        }

        private void Move()
        {
            Vector2 down = GetDown();
            AlignRotation(down);

            Vector2 normal, groundVelocity;
            bool touchingSteep;
            bool standing = FindGround(down, out normal, out groundVelocity, out touchingSteep);

            float input = 0;
            // The controller's Move value is a float whose sign gives the walking direction.
            if (AllowMovement && GameWorld.controller != null)
                input = GameWorld.controller.Contains(ActionType.Move);

            // During the first GroundGraceFrames updates without ground, the state is left as it
            // was. From the fourth such update on, the player slides if it touches ground within
            // SlidingAngle and falls otherwise; BracingForImpact is kept. No movement is applied
            // while it has no ground.
            if (!standing)
            {
                framesWithoutGround++;
                if (framesWithoutGround > GroundGraceFrames)
                {
                    PlayerState airborne = touchingSteep ? PlayerState.Sliding : PlayerState.Falling;
                    if (state != airborne && state != PlayerState.BracingForImpact) SetState(airborne);
                }
                return;
            }

            // The landing sound plays only on landing from a fall, not from a slide.
            if (state == PlayerState.Falling || state == PlayerState.BracingForImpact)
                PlayLandSound(down);
            framesWithoutGround = 0;

            if (input != 0)
            {
                FacingRight = input > 0;
                Vector2 direction = GetRight(normal) * Math.Sign(input);
                // The walking direction lies along the ground, so its dot product with down is the
                // sine of the slope. On flat ground the dot is 0, giving a walk at 140; going up a
                // 30° slope it is -0.5, below -0.25, giving a trudge at 90.
                bool trudging = Vector2.Dot(direction, down) < -TrudgingSlope;
                Stand(normal, groundVelocity, Math.Sign(input) * (trudging ? TrudgingSpeed : WalkingSpeed));
                PlayerState walking = trudging ? PlayerState.Trudging : PlayerState.Walking;
                if (state != walking) SetState(walking);
                Level.HasEverWalked = true;
                TryPlayFootstep(trudging);
            }
            else
            {
                Stand(normal, groundVelocity, 0);
                // A Waiting player stays Waiting while standing without input.
                if (state != PlayerState.Idle && state != PlayerState.Waiting) SetState(PlayerState.Idle);
            }

            // Each turn plays one shuffle sound; previouslyFacingRight then marks the turn as
            // heard.
            if (FacingRight != previouslyFacingRight)
            {
                PlaySound(IsOnGrass ? SoundType.ShuffleGrass : SoundType.Shuffle, 0.4f);
                previouslyFacingRight = FacingRight;
            }
        }

        private void AlignRotation(Vector2 down)
        {
            // This is the rotation whose fallback down in GetDown equals this down, since
            // atan2(sin r, cos r) is r. WrapAngle makes the body turn the short way round.
            float target = (float)Math.Atan2(-down.X, down.Y);
            float difference = MathHelper.WrapAngle(target - body.Rotation);
            if (Math.Abs(difference) < 0.001f) return;
            // Differences under 0.001 are ignored and those under 0.01 are snapped; larger ones
            // close by RotationAlignFactor per update.
            body.Rotation += Math.Abs(difference) < 0.01f ? difference : difference * RotationAlignFactor;
        }

        /// <summary>
        /// Finds the ground among the touching contacts: the contact whose direction from the player is closest to down.
        /// Returns whether the player can stand on it (any ground but walls while a retention region holds it).
        /// </summary>
        private bool FindGround(Vector2 down, out Vector2 groundNormal, out Vector2 groundVelocity, out bool touchingSteep)
        {
            // With no usable contact, the normal stays down and bestAngle stays at MaxValue, so
            // touchingSteep turns false.
            groundNormal = down;
            groundVelocity = Vector2.Zero;
            float bestAngle = float.MaxValue;
            for (ContactEdge edge = body.ContactList; edge != null; edge = edge.Next)
            {
                if (edge.Other.IgnorePlayerAngleContact || !edge.Contact.IsTouching()) continue;
                Vector2 normal;
                FixedArray2<Vector2> points;
                edge.Contact.GetWorldManifold(out normal, out points);
                // The first manifold point is used unless it is zero; a contact with no nonzero
                // point is skipped.
                Vector2 point = points[0].Equals(Vector2.Zero) ? points[1] : points[0];
                if (point.Equals(Vector2.Zero)) continue;
                // Point the normal from the player into what it touches.
                if (Vector2.Dot(normal, point - body.Position) < 0) normal = -normal;
                // The signed angle from down to the normal, from atan2(cross, dot), in [-π, π]. A
                // normal equal to down gives 0, and a perpendicular normal (a wall) gives ±π/2.
                float angle = (float)Math.Atan2(down.X * normal.Y - down.Y * normal.X, Vector2.Dot(down, normal));
                if (Math.Abs(angle) < Math.Abs(bestAngle))
                {
                    bestAngle = angle;
                    groundNormal = normal;
                    groundVelocity = edge.Other.LinearVelocity;
                }
            }

            touchingSteep = Math.Abs(bestAngle) < SlidingAngle;
            if (!touchingSteep) return false;
            // The angle is updated only for ground within SlidingAngle.
            contactAngle = bestAngle;
            // For example, a best angle of 1.0 rad counts as steep but not standable, so after the
            // grace frames the player slides. With a retaining region, the same angle lets it
            // stand.
            return Math.Abs(bestAngle) < (retainingRegion != null ? MathHelper.PiOver2 : StandingAngle);
        }

        /// <summary>
        /// Moves with the ground at the given speed along it, without gravity pulling the player down the slope.
        /// </summary>
        private void Stand(Vector2 groundNormal, Vector2 groundVelocity, float speed)
        {
            Vector2 tangent = GetRight(groundNormal);
            Vector2 relative = body.LinearVelocity - groundVelocity;
            // The velocity along the normal, relative to the ground, is kept so that pushes into
            // or off the ground still act. The part along the ground is replaced by the walking
            // speed, and the ground's own velocity is added so that the player rides moving
            // platforms.
            body.LinearVelocity = groundVelocity + groundNormal * Vector2.Dot(relative, groundNormal) + tangent * speed;
            if (IsGravityApplied())
            {
                // Gravity of the body's plane, reversed when inverted. A force equal and opposite
                // to its component along the ground stops the player from sliding down slopes. On
                // flat ground that component is 0, so no force is applied.
                Vector2 gravity = level.physicsSimulator.Gravity[(int)body.gravityPlane] * (body.Inverted ? -1 : 1);
                body.ApplyForce(-tangent * Vector2.Dot(gravity, tangent) * body.Mass);
            }
        }

        /// <summary>
        /// The velocity is zeroed and the whole of gravity is cancelled, so the body stays where it
        /// is.
        /// </summary>
        private void HoldStill()
        {
            body.LinearVelocity = Vector2.Zero;
            if (IsGravityApplied())
                body.ApplyForce(-level.physicsSimulator.Gravity[(int)body.gravityPlane] * (body.Inverted ? -1 : 1) * body.Mass);
        }

        /// <summary>
        /// False while intersectingRegions holds any world point or the body ignores gravity; Stand
        /// and HoldStill then add no counterforce.
        /// </summary>
        private bool IsGravityApplied()
        {
            return intersectingRegions.WorldPoints.Count == 0 && !body.IgnoreGravity;
        }

        #endregion

        #region Sounds

        private void PlaySound(SoundType soundType, float volume)
        {
            // A spatial sound at the body's position; the last argument varies randomly within
            // [-0.1, 0.1) for each sound.
            level.camera.PlaySpatialSound(false, body.Position, soundType, volume,
                                          (float)(level.random.NextDouble() * 0.2 - 0.1));
        }

        private void TryPlayFootstep(bool trudging)
        {
            // Footsteps are spaced 0.35 s apart when walking and 0.45 s apart when trudging.
            if (GameClock.Now < nextFootstepTime) return;
            PlaySound(IsOnGrass ? SoundType.FootstepGrass : SoundType.Footstep, 0.5f);
            nextFootstepTime = GameClock.Now + (trudging ? TrudgingFootstepInterval : FootstepInterval);
        }

        private void PlayLandSound(Vector2 down)
        {
            // The volume comes from the previous velocity along down: (speed - 50) / 400, clamped
            // to [0, 1]. A speed of 250 gives 0.5; 50 or less is silent, and 450 or more plays at
            // full volume.
            float volume = MathHelper.Clamp((Vector2.Dot(previousVelocity, down) - 50f) / 400f, 0, 1);
            if (volume > 0)
                PlaySound(IsOnGrass ? SoundType.LandGrass : SoundType.Land, volume);
        }

        private void TrySnore()
        {
            if (!AllowSnoring || GameClock.Now < nextSnoreTime) return;
            AudioManager.SoundInformation? snore = GameWorld.audioManager.PlaySound(true, SoundType.Snore, 0.6f);
            // The next snore is due two seconds after this one ends: the sound's duration plus
            // 20000000 ticks, or just the two seconds if no sound was returned.
            nextSnoreTime = GameClock.Now + 20000000 +
                            (snore != null ? snore.Value.SoundEffect.Duration.Ticks : 0);
        }

        #endregion

        #region Draw

        public override void Draw()
        {
            // Dead bodies are drawn even while the player is hidden, each as the last frame of its
            // dying animation.
            for (int i = 0; i < deadBodies.Count; i++)
            {
                PlayerPosition deadBody = deadBodies[i];
                if (!level.camera.IsInRange(deadBody.Position)) continue;
                ImageType image = GetDyingImage(deadBody.Inverted, deadBody.DeadFromRight);
                DrawFrame(image, TextureStatic.GetFrames(image) - 1, deadBody.Position, deadBody.Rotation,
                          !deadBody.FacingRight, DeadBodyTransparency * Transparency, deadBody.LayerDepth);
            }

            if (SkipDrawing || !IsVisible(state)) return;
            shadow.TransparencyOverride = Transparency;
            base.Draw();
            // The shadow has already been drawn by base.Draw; only the player sprite is skipped
            // when the camera is out of range.
            if (!level.camera.IsInRange(body.Position)) return;

            Vector2 offset = GetDrawOffset();
            DrawPlayer(body.Position + offset, body.Rotation, state, GetFrameIndex(), contactAngle, FacingRight,
                       body.Inverted, LayerDepth, Transparency);

            if (motionBlurStates.Count > 0)
            {
                // With n blur states, opacity starts at 1/2^n and doubles per state: for n = 3 it
                // runs 1/8, 1/4, 1/2. Layer offsets start at -0.00001 × (n + 1) and rise by
                // 0.00001 per state (-0.00004, -0.00003, -0.00002), so none of them equals the
                // player's own depth. Each state is drawn with the current draw offset, not its
                // own.
                float opacity = 1.0f / (float)Math.Pow(2, motionBlurStates.Count);
                float layer = -0.00001f * (motionBlurStates.Count + 1);
                for (int i = 0; i < motionBlurStates.Count; i++)
                {
                    BodyState blurState = motionBlurStates.ElementAt(i);
                    if (IsVisible(blurState.State))
                        DrawPlayer(blurState.Position + offset, blurState.Rotation, blurState.State, blurState.DrawFrame,
                                   blurState.ContactAngle, blurState.FacingRight, blurState.Inverted,
                                   Math.Min(blurState.LayerDepth, LayerDepth) + layer, opacity * Transparency);
                    opacity *= 2f;
                    layer += 0.00001f;
                }
            }
        }

        /// <summary>
        /// Chooses the sprite for the state and for inversion. Looping animations wrap around,
        /// while one-shot animations stop on their last frame.
        /// </summary>
        private void DrawPlayer(Vector2 position, float rotation, PlayerState playerState, int frameIndex,
                                float groundAngle, bool facingRight, bool inverted, float layerDepth, float alpha)
        {
            ImageType image;
            bool loop = true;
            switch (playerState)
            {
                case PlayerState.BeingDrawn:
                    image = inverted ? ImageType.PlayerDrawnWhite : ImageType.PlayerDrawn;
                    loop = false;
                    break;
                case PlayerState.Walking:
                    image = inverted ? ImageType.PlayerWalkingWhite : ImageType.PlayerWalking;
                    break;
                case PlayerState.Trudging:
                    image = inverted ? ImageType.PlayerTrudgingWhite : ImageType.PlayerTrudging;
                    break;
                case PlayerState.Sliding:
                    image = inverted ? ImageType.PlayerSlidingWhite : ImageType.PlayerSliding;
                    // The sliding sprite is turned by the ground angle so that it lies along the
                    // slope.
                    rotation += groundAngle;
                    break;
                case PlayerState.Falling:
                case PlayerState.BracingForImpact:
                    image = inverted ? ImageType.PlayerFallingWhite : ImageType.PlayerFalling;
                    break;
                case PlayerState.Sleeping:
                    // Sleeping and waking have no white variant; on the bridge, the sleeping
                    // sprite is the color one.
                    image = HubWorld.IsPlayerOnTheBridge() ? ImageType.PlayerSleepingColor : ImageType.PlayerSleeping;
                    break;
                case PlayerState.WakingUp:
                    image = ImageType.PlayerWake;
                    loop = false;
                    break;
                case PlayerState.Dying:
                    if (dyingInPlace)
                    {
                        image = GetDyingImage(inverted, DeadFromRight);
                        loop = false;
                    }
                    else
                    {
                        // A death that is not in place, such as falling off the world, keeps
                        // showing the falling sprite.
                        image = inverted ? ImageType.PlayerFallingWhite : ImageType.PlayerFalling;
                    }
                    break;
                default:
                    image = inverted ? ImageType.PlayerIdleWhite : ImageType.PlayerIdle;
                    // The Drawing state holds the first idle frame still while the spawn lines
                    // fade.
                    if (playerState == PlayerState.Drawing) frameIndex = 0;
                    break;
            }
            int frames = TextureStatic.GetFrames(image);
            // With 8 frames, index 11 shows frame 3 when looping, and frame 7 when clamped.
            int frame = loop ? frameIndex % frames : Math.Min(frameIndex, frames - 1);
            DrawFrame(image, frame, position, rotation, !facingRight, alpha, layerDepth);

            if (playerState == PlayerState.BeingDrawn || playerState == PlayerState.Drawing)
            {
                // Spawn lines are drawn at full alpha while BeingDrawn, then fade linearly over
                // DrawingDuration in Drawing: 2000000 ticks in, they are at 0.5.
                float linesAlpha = playerState == PlayerState.BeingDrawn ? 1 :
                    1 - MathHelper.Clamp((GameClock.BacktrackNow - lastStateSwitch) / (float)DrawingDuration, 0, 1);
                DrawFrame(ImageType.PlayerSpawnLines, 0, position, rotation, !facingRight, alpha * linesAlpha, layerDepth + 0.000001f);
            }
        }

        private static ImageType GetDyingImage(bool inverted, bool deadFromRight)
        {
            if (inverted)
                return deadFromRight ? ImageType.PlayerDyingWhiteRight : ImageType.PlayerDyingWhiteLeft;
            return deadFromRight ? ImageType.PlayerDyingRight : ImageType.PlayerDyingLeft;
        }

        private static void DrawFrame(ImageType image, int frame, Vector2 position, float rotation, bool flip, float alpha, float layerDepth)
        {
            // Always drawn at half scale; a mirrored sprite uses the flipped origin so that it
            // stays anchored to the same point.
            Drawer.Draw(TextureStatic.Get(image, frame), position, TextureStatic.GetClipRectangle(image, frame),
                        Color.White * alpha, rotation,
                        flip ? TextureStatic.GetOriginFlipped(image, frame) : TextureStatic.GetOrigin(image, frame),
                        0.5f, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, layerDepth);
        }

        #endregion
    }
}
