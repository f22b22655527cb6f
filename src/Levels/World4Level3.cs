/*
 * Builds and runs one level in two layouts, chosen by GameWorld.EnableDarkWorlds. The standard
 * layout has a single goal, two static pulley balls and chains. The mirrored layout has three
 * doors, a key on a chain and two extra special platforms. The constructor calls the Add* builders
 * in a fixed order and then Reset, which reapplies the collision exclusions every time the level
 * restarts. A few bodies are built in a second physics world by swapping physicsSimulator around
 * their construction. In the mirrored layout, Update switches between three door configurations,
 * eases transparencies toward targets, records or replays state for time backtracking, and warps
 * the player across a seam with swapped axes.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.Cameras;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    /// <summary>
    /// Level class: the standard layout uses ballLeft, ballRight and their chains, while the
    /// mirrored layout uses previousStates, the mirrored goals, mirroredKey, mirroredChain and
    /// linkBase. Each of these fields is only assigned in its own layout, so code that reads them
    /// is guarded by the same EnableDarkWorlds check.
    /// </summary>
    class World4Level3 : LevelBase
    {
        /// <summary>
        /// Active mirrored configuration. Reset sets it to 0, door A moves it to 2, and door B
        /// moves it back to 1. SetMirroredConfiguration treats any value other than 0 or 1 like 2.
        /// </summary>
        public int MirroredModeConfiguration = 0;
        /// <summary>
        /// Pulley balls, created only in the standard layout. They stay null in the mirrored one,
        /// which is why MakeChainCollideWithNothing checks them for null.
        /// </summary>
        DeathBall ballLeft, ballRight;
        /// <summary>
        /// Ball built in the alternate physics world on sCurve. It is the single body handed to
        /// gravityPlaneController.
        /// </summary>
        DeathBall ballSpecial;
        Button button;
        /// <summary>
        /// Platforms collected by AddStaticPlatforms: two in the standard layout and three in the
        /// mirrored one. Trigger regions and the Reset collision rules both read this list.
        /// </summary>
        List<PhysicalBody> circle;
        public Goal goal;
        /// <summary>
        /// The two polygon platforms of the mirrored layout. This list stays empty in the standard
        /// layout, where Reset never indexes it.
        /// </summary>
        List<PhysicalBody> mirroredSpecialPlatforms;
        /// <summary>
        /// Platform built in the alternate world. Reset makes it ignore the player and the button
        /// but collide with ballSpecial.
        /// </summary>
        Platform sCurve;
        /// <summary>
        /// Backtracking history. It is only constructed in the mirrored layout and is only used
        /// inside EnableDarkWorlds branches.
        /// </summary>
        readonly MirroredW4L3BacktrackStateManager previousStates;
        public GravityPlaneController gravityPlaneController;
        public Chain mirroredChain;
        public Key mirroredKey;
        /// <summary>
        /// Target value that UpdateTransparencyValue eases mirroredKey.ExternalTransparencyOverride
        /// and mirroredChain.Transparency toward. The other *TransparencyTarget fields work the
        /// same way for their objects.
        /// </summary>
        public float mirroredKeyTransparencyTarget;
        public float goalTransparencyTarget;
        public Goal mirroredGoalA;
        public float mirroredGoalATransparencyTarget;
        public Goal mirroredGoalB;
        public float mirroredGoalBTransparencyTarget;
        public SingleImageScenery veilCurtain;
        public SingleImageScenery linkBase;
        /// <summary>
        /// Target for gravityPlaneController.effect.Factor, not for the veil directly. Update then
        /// maps the Factor onto veilCurtain's transparency.
        /// </summary>
        public float veilTransparencyTarget;
        public const float FadedOutTransparency = 0.3f;
        /// <summary>
        /// True only while Reset applies configuration 0. It makes UpdateTransparencyValue jump
        /// straight to each target instead of easing.
        /// </summary>
        bool isResetting = false;
        /// <summary>
        /// Shift applied before and after the X/Y swap in the seam warp in Update.
        /// </summary>
        private static readonly Vector2 MirroredWarpAxisOffset = new Vector2(504f, 0f);
        /// <summary>
        /// Construction order matters. AddGoal must run before AddAdditionalLevelObjects, because
        /// the button delegate and the key reference goal and mirroredGoalB. AddStaticPlatforms
        /// must run before AddNonStaticBlocks, because MakeChainCollideWithNothing iterates circle
        /// and mirroredSpecialPlatforms.
        /// </summary>
        public World4Level3()
              : base(LevelTitle.World4Level3, 0.0082f, new Vector2(0, 1f))
        {
            // Shadow work is paused for the whole build and restarted at the end of the
            // constructor. Reset does the same inside this window.
            ShadowDisplay.StopThread();
            FarseerPhysics.Settings.MakeBasicPhysics();

            if (GameWorld.EnableDarkWorlds) GameElements.Loader.LoadWhite();

            // Adds the camera flight through cinematic frames, with a different route for each
            // layout. Both routes end with the shared frame that returns to the start view.
            initialPhysicsIterations = 100;
            camera = new GameCamera(new Vector2(40f, 0f), 801f);
            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(479.35487f, 205.7034f), 0f, 2.5f);
                camera.cinematics.Add(new Vector2(479.35487f, 205.7034f), 0f, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(-430, -235), 0f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(-430, -235), 0f, 2.5f, 1.3f);
                camera.cinematics.Add(new Vector2(333, -24), 0f, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(333, -24), 0f, 2.5f, 0.45f);
                // DoorUnlockFrame takes the current count, which is the index of the next frame
                // added. In this route six frames precede it, so the value is 6.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(333, -24), 0f, 2.5f, 0.45f);
                camera.cinematics.Add(new Vector2(24.823951f, 293.80533f), 0f, 2.5f, 1.5f);
            }
            else
            {
                camera.cinematics.Add(new Vector2(479.35487f, 205.7034f), 0f, 2.5f);
                camera.cinematics.Add(new Vector2(479.35487f, 205.7034f), 0f, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(-274, 137), 0f, 2.5f, 1.1f);
                camera.cinematics.Add(new Vector2(-274, 137), 0f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(-430, -235), 0f, 2.5f, 1.1f);
                camera.cinematics.Add(new Vector2(-430, -235), 0f, 2.5f, 1.1f);
                camera.cinematics.Add(new Vector2(-125, -288), 0f, 2.5f, 0.75f);
                camera.cinematics.Add(new Vector2(-125, -288), 0f, 2.5f, 0.45f);
                // Eight frames precede this one in the mirrored route, so DoorUnlockFrame becomes
                // 8. The second unlock is set two frames apart from it.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.SecondDoorUnlockFrameDifference = 2;
                camera.cinematics.Add(new Vector2(-125, -288), 0f, 2.5f, 1.05f);
                camera.cinematics.Add(new Vector2(223, 165), 0f, 2.5f, 0.95f);
                camera.cinematics.Add(new Vector2(223, 165), 0f, 2.5f, 1.05f);
                camera.cinematics.Add(new Vector2(24.823951f, 293.80533f), 0f, 2.5f, 0.75f);
            }
            // Final frame returns to the camera's starting position (40, 0). It is added after
            // either route, so it is always the last frame before Run.
            camera.cinematics.Add(new Vector2(40, 0), 0f, 320 / 356f, 2f);
            camera.cinematics.Run();
            background = new BackgroundManager(this, ImageType.BackgroundSea);
            if(GameWorld.EnableDarkWorlds)
            {
                // Only the mirrored layout records state for backtracking. In the standard layout
                // previousStates stays null.
                previousStates = new MirroredW4L3BacktrackStateManager(this);
            }
            // Second physics world, created with the current world's gravity. Builders swap
            // physicsSimulator to this world to place sCurve, ballSpecial and the button in it.
            alternatePhysicsSimulator = new World(physicsSimulator.Gravity);
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            // Reset runs here so that the collision rules and the mirrored configuration are
            // applied before the first frame.
            Reset();
            // Both bodies belong to the alternate world. They exist only after AddNonStaticBlocks
            // and AddAdditionalLevelObjects have run.
            alternateBodiesToWake.Add(ballSpecial.body);
            alternateBodiesToWake.Add(button.buttonBody);
            GameWorld.audioManager.LoadSong("Water Prelude", @"Music\Water Prelude");
            GameWorld.audioManager.SongPlay("Water Prelude", true);
            ShadowDisplay.ResumeThread();
        }
        /// <summary>
        /// Creates the exit door or doors. The standard layout gets one goal that leads to the next
        /// level. The mirrored layout gets the main goal plus two mirror doors that lead to
        /// LevelTitle.Null; Update watches those doors to switch configurations.
        /// </summary>
        public override void AddGoal()
        {
            base.AddGoal();
            if (!GameElements.GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(
                    goal = new Goal(this, new Vector2(335 - 8, -24), 4.875f, 0.2501f,
                    LevelManager.GetNextLevel(this.levelTitle)));
            }
            else
            {
                LevelObjects.Add(
                    goal = new Goal(this, new Vector2(-125, -288), 3f, 0.07f,
                    LevelManager.GetNextLevel(this.levelTitle), ImageType.Doorway, false, false, 2, new Vector2(-3f, 24f)));
                LevelObjects.Add(
                    mirroredGoalA = new Goal(this, new Vector2(-274, 137), (float)(1.5f * Math.PI),
                    0.202f, LevelTitle.Null, ImageType.DoorwayInverted, true, true));
                // Overlay numbers 1 and 2 tell the two mirror doors apart.
                mirroredGoalA.OverlayNumber = 1;
                LevelObjects.Add(
                    mirroredGoalB = new Goal(this, new Vector2(223, 165), 5.5425f,
                    0.2501f, LevelTitle.Null));
                mirroredGoalB.OverlayNumber = 2;
            }
        }
        /// <summary>
        /// Adds the dynamic balls. ballSpecial goes into the alternate world in both layouts, and
        /// the pulley balls are added only in the standard layout.
        /// </summary>
        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();

            // Swaps the active world so that ballSpecial is built while physicsSimulator points at
            // the alternate world. The original world is restored immediately after, so later
            // objects go back into it.
            physicsSimulator = alternatePhysicsSimulator;
            // ball on sCurve
            DynamicBodies.Add(
                ballSpecial = new DeathBall(this, 0.175f, new Vector2(476.35487f, 181.03252f), 6.8590561f, GravityPlane.PlaneA));
            ballSpecial.drawOffset = Vector2.Zero;
            // This ball never kills the player. It still takes the gravity-plane effect and the
            // transparency fade that Update applies.
            ballSpecial.NeverKillPlayer = true;
            ballSpecial.UseBlueOverlay = true;
            physicsSimulator = originalPhysicsSimulator;


            if (!GameWorld.EnableDarkWorlds)
            {
                // balls on pullies
                DynamicBodies.Add(
                    ballLeft = new DeathBall(this, 0.276f, new Vector2(-86, -285), 0.5f));
                ballLeft.DrawShadows = false;
                // Each pulley ball is made static and disabled, so it hangs fixed in place. Its
                // chains below are frozen the same way.
                ballLeft.body.IsStatic = true;
                ballLeft.body.Enabled = false;
                ballLeft.drawOffset = Vector2.Zero;
                DynamicBodies.Add(
                    ballRight = new DeathBall(this, 0.276f, new Vector2(305, -195), -0.15f));
                ballRight.DrawShadows = false;
                ballRight.body.IsStatic = true;
                ballRight.body.Enabled = false;
                ballRight.drawOffset = Vector2.Zero;

                // Each pulley ball gets two chains to separate anchors. Every chain is frozen and
                // has its collisions stripped.
                Chain chain;
                LevelObjects.Add(chain = new Chain(this, ballLeft, new Vector2(-197, -347)));
                MakeChainStatic(chain);
                MakeChainCollideWithNothing(chain);
                LevelObjects.Add(chain = new Chain(this, ballLeft, new Vector2(-10, -247)));
                MakeChainStatic(chain);
                MakeChainCollideWithNothing(chain);

                LevelObjects.Add(chain = new Chain(this, ballRight, new Vector2(380, -227)));
                MakeChainStatic(chain);
                MakeChainCollideWithNothing(chain);
                LevelObjects.Add(chain = new Chain(this, ballRight, new Vector2(204f, -195f)));
                MakeChainStatic(chain);
                MakeChainCollideWithNothing(chain);
            }
        }
        /// <summary>
        /// Makes every link static and disabled but keeps the chain drawn. The chain stays visible
        /// as scenery and does not take part in the simulation.
        /// </summary>
        void MakeChainStatic(Chain chain)
        {
            chain.DrawEvenIfNotEnabled = true;
            for (int i = 0; i < chain.links.Length; i++)
            {
                chain.links[i].Body.IsStatic = true;
                chain.links[i].Body.Enabled = false;
            }
        }
        /// <summary>
        /// Excludes the chain from collisions with the pulley balls, when they exist, and with
        /// every body in circle and mirroredSpecialPlatforms. Both lists must already be built; the
        /// constructor ensures this by calling AddStaticPlatforms first.
        /// </summary>
        void MakeChainCollideWithNothing(Chain chain)
        {
            if (ballRight != null) chain.IgnoreCollision(ballRight.body);
            if (ballLeft != null) chain.IgnoreCollision(ballLeft.body);
            for (int i = 0; i < circle.Count; i++) chain.IgnoreCollision(circle[i].body);
            for (int i = 0; i < mirroredSpecialPlatforms.Count; i++) chain.IgnoreCollision(mirroredSpecialPlatforms[i].body);
        }
        /// <summary>
        /// Builds the static geometry. The large platform at index 0 of circle exists in both
        /// layouts, and sCurve goes into the alternate world. The layout-specific boxes and the two
        /// mirrored polygon platforms fill circle and mirroredSpecialPlatforms.
        /// </summary>
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            circle = new List<PhysicalBody>();
            Platform platform;
            PhysicalBodies.Add(
                platform = new Platform(this, 0.26f, new Vector2(-1f, 2f), 0f,
                ObjectStatic.GetVertices(ImageType.W4L6GlobalBackground), true, false));
            // 0.71428573 equals 5/7, the same scale every scenery image in this level uses, so
            // collision shapes line up with the art.
            platform.scale = 0.71428573f;
            circle.Add(platform);

            // In the mirrored layout a small box is added to circle second. This places the
            // layout-specific box at index 2 instead of index 1.
            if (GameWorld.EnableDarkWorlds)
            {
                PhysicalBodies.Add(
                    platform = new Platform(this, 0.26f, new Vector2(13f, 466f), 0f,
                    BoxStatic.Get(BoxType.box1by1), true, false));
                circle.Add(platform);
            }

            // sCurve reuses the vertices of the middle-background image and lives in the alternate
            // world, alongside ballSpecial and the button.
            physicsSimulator = alternatePhysicsSimulator;
            PhysicalBodies.Add(
                sCurve = new Platform(this, 0.152f, new Vector2(82f, -68f), 0f,
                ObjectStatic.GetVertices(ImageType.W4L6MiddleBackground), true, false));
            sCurve.scale = 0.71428573f;
            physicsSimulator = originalPhysicsSimulator;

            // Created in both layouts so that MakeChainCollideWithNothing and the trigger regions
            // never see null. It simply stays empty in the standard layout.
            mirroredSpecialPlatforms = new List<PhysicalBody>();

            if (!GameWorld.EnableDarkWorlds)
            {
                // Tilted box rotated by 0.603 rad, the same angle later used to rotate the gravity
                // plane control region.
                PhysicalBodies.Add(
                    platform = new Platform(this, 0.26f, new Vector2(-523, -411), 0.603f,
                    BoxStatic.Get(BoxType.box3by3), true, false));
                circle.Add(platform);
            }
            else
            {
                PhysicalBodies.Add(
                    platform = new Platform(this, 0.26f, new Vector2(-90, -458), 0.1f,
                    BoxStatic.Get(BoxType.box1by1), true, false));
                circle.Add(platform);

                // First mirrored polygon platform, described by explicit vertices. Reset relies on
                // it being index 0 of mirroredSpecialPlatforms.
                PhysicalBodies.Add(
                    platform = new Platform(this, 0.205f, new Vector2(-51, 174), 0f,
                    new FarseerPhysics.Common.Vertices(new Vector2[] {
                        new Vector2(61.9639664f,-687.148132f),
                        new Vector2(139.963974f,-687.148132f),
                        new Vector2(152.963974f,-687.148132f),
                        new Vector2(157.963974f,-687.148132f),
                        new Vector2(160.963974f,-687.148132f),
                        new Vector2(162.963974f,-687.148132f),
                        new Vector2(164.963974f,-687.148132f),
                        new Vector2(164.963974f,-356.148132f),
                        new Vector2(164.963974f,-300.148132f),
                        new Vector2(164.963974f,-278.148132f),
                        new Vector2(164.963974f,-267.148132f),
                        new Vector2(164.963974f,-260.148132f),
                        new Vector2(164.963974f,-255.148132f),
                        new Vector2(164.963974f,-251.148132f),
                        new Vector2(164.963974f,-248.148132f),
                        new Vector2(49.9639664f,-133.148132f),
                        new Vector2(24.9639664f,-108.148132f),
                        new Vector2(14.9639664f,-98.14813f),
                        new Vector2(9.963974f,-93.14813f),
                        new Vector2(6.963974f,-90.14813f),
                        new Vector2(4.963974f,-88.14813f),
                        new Vector2(4.963974f,497.8519f),
                        new Vector2(4.963974f,595.851868f),
                        new Vector2(4.963974f,632.8519f),
                        new Vector2(4.963974f,651.8519f),
                        new Vector2(4.963974f,662.8519f),
                        new Vector2(4.963974f,669.8519f),
                        new Vector2(4.963974f,674.8519f),
                        new Vector2(4.963974f,678.8519f),
                        new Vector2(4.963974f,681.8519f),
                        new Vector2(4.963974f,684.8519f),
                        new Vector2(4.963974f,686.8519f),
                        new Vector2(4.963974f,688.8519f),
                        new Vector2(4.963974f,690.8519f),
                        new Vector2(4.963974f,692.8519f),
                        new Vector2(-87.0360336f,692.8519f),
                        new Vector2(-103.036034f,692.8519f),
                        new Vector2(-109.03604f,692.8519f),
                        new Vector2(-112.03604f,692.8519f),
                        new Vector2(-114.03604f,692.8519f),
                        new Vector2(-116.03604f,692.8519f),
                        new Vector2(-117.03604f,295.8519f),
                        new Vector2(-117.03604f,-2.148132f),
                        new Vector2(-117.03604f,-78.14813f),
                        new Vector2(-116.03604f,-99.14813f),
                        new Vector2(-113.03604f,-121.148132f),
                        new Vector2(-107.03604f,-148.148132f),
                        new Vector2(-99.0360336f,-173.148132f),
                        new Vector2(-90.0360336f,-194.148132f),
                        new Vector2(-77.0360336f,-219.148132f),
                        new Vector2(-59.0360336f,-246.148132f),
                        new Vector2(-37.0360336f,-272.148132f),
                        new Vector2(6.963974f,-316.148132f),
                        new Vector2(19.963974f,-330.148132f),
                        new Vector2(33.963974f,-350.148132f),
                        new Vector2(45.963974f,-373.148132f),
                        new Vector2(52.963974f,-391.148132f),
                        new Vector2(58.963974f,-414.148132f),
                        new Vector2(61.963974f,-436.148132f),
                        new Vector2(61.963974f,-625.148132f) }),
                    true, false));
                mirroredSpecialPlatforms.Add(platform);

                // Second mirrored polygon platform, index 1 of mirroredSpecialPlatforms. Reset and
                // the configuration 1 key check in Update address these entries by index.
                PhysicalBodies.Add(
                    platform = new Platform(this, 0.087f, new Vector2(281, 452), 0f,
                    new FarseerPhysics.Common.Vertices(new Vector2[] {
                        new Vector2(-169.71952f, -972.08203f),
                        new Vector2(-82.719475f, -972.08203f),
                        new Vector2(-67.719475f, -972.08203f),
                        new Vector2(-61.719475f, -972.08203f),
                        new Vector2(-58.719475f, -972.08203f),
                        new Vector2(-56.719475f, -972.08203f),
                        new Vector2(-54.719475f, -972.08203f),
                        new Vector2(-54.719475f, -668.08203f),
                        new Vector2(-54.719475f, -591.08203f),
                        new Vector2(-54.719475f, -577.08203f),
                        new Vector2(-58.719475f, -549.08203f),
                        new Vector2(-64.719475f, -524.08203f),
                        new Vector2(-75.719475f, -493.08203f),
                        new Vector2(-89.719475f, -464.08203f),
                        new Vector2(-104.71952f, -440.08203f),
                        new Vector2(-120.71952f, -419.08203f),
                        new Vector2(-142.71952f, -396.08203f),
                        new Vector2(-160.71952f, -380.08203f),
                        new Vector2(-186.71952f, -362.08203f),
                        new Vector2(-199.71952f, -352.08203f),
                        new Vector2(-210.71952f, -341.08203f),
                        new Vector2(-221.71952f, -327.08203f),
                        new Vector2(-229.71952f, -313.08203f),
                        new Vector2(-237.71952f, -292.08203f),
                        new Vector2(-241.71952f, -271.08203f),
                        new Vector2(-241.71952f, -246.08203f),
                        new Vector2(-237.71952f, -225.08203f),
                        new Vector2(-230.71952f, -206.08203f),
                        new Vector2(-221.71952f, -190.08203f),
                        new Vector2(-211.71952f, -177.08203f),
                        new Vector2(-200.71952f, -166.08203f),
                        new Vector2(-186.71952f, -155.08203f),
                        new Vector2(-172.71952f, -147.08203f),
                        new Vector2(-151.71952f, -139.08203f),
                        new Vector2(-129.71952f, -135.08203f),
                        new Vector2(279.28052f, -135.08203f),
                        new Vector2(348.28052f, -135.08203f),
                        new Vector2(374.28052f, -135.08203f),
                        new Vector2(387.28052f, -135.08203f),
                        new Vector2(395.28052f, -135.08203f),
                        new Vector2(400.28052f, -135.08203f),
                        new Vector2(404.28052f, -135.08203f),
                        new Vector2(407.28052f, -135.08203f),
                        new Vector2(409.28052f, -135.08203f),
                        new Vector2(411.28052f, -135.08203f),
                        new Vector2(413.28052f, -135.08203f),
                        new Vector2(415.28052f, -135.08203f),
                        new Vector2(415.28052f, 272.91797f),
                        new Vector2(415.28052f, 340.91797f),
                        new Vector2(415.28052f, 366.91797f),
                        new Vector2(415.28052f, 379.91797f),
                        new Vector2(415.28052f, 387.91797f),
                        new Vector2(415.28052f, 392.91797f),
                        new Vector2(415.28052f, 396.91797f),
                        new Vector2(415.28052f, 399.91797f),
                        new Vector2(415.28052f, 401.91797f),
                        new Vector2(415.28052f, 403.91797f),
                        new Vector2(415.28052f, 405.91797f),
                        new Vector2(415.28052f, 407.91797f),
                        new Vector2(-144.71952f, 407.91797f),
                        new Vector2(-238.71952f, 407.91797f),
                        new Vector2(-273.71952f, 407.91797f),
                        new Vector2(-291.71952f, 407.91797f),
                        new Vector2(-301.71952f, 407.91797f),
                        new Vector2(-308.71952f, 407.91797f),
                        new Vector2(-313.71952f, 407.91797f),
                        new Vector2(-317.71952f, 407.91797f),
                        new Vector2(-320.71952f, 407.91797f),
                        new Vector2(-323.71952f, 407.91797f),
                        new Vector2(-325.71952f, 407.91797f),
                        new Vector2(-327.71952f, 407.91797f),
                        new Vector2(-329.71952f, 407.91797f),
                        new Vector2(-330.71952f, 15.9180279f),
                        new Vector2(-330.71952f, -181.08203f),
                        new Vector2(-330.71952f, -255.08203f),
                        new Vector2(-330.71952f, -292.08203f),
                        new Vector2(-330.71952f, -314.08203f),
                        new Vector2(-330.71952f, -329.08203f),
                        new Vector2(-330.71952f, -339.08203f),
                        new Vector2(-330.71952f, -347.08203f),
                        new Vector2(-330.71952f, -353.08203f),
                        new Vector2(-330.71952f, -358.08203f),
                        new Vector2(-330.71952f, -362.08203f),
                        new Vector2(-330.71952f, -366.08203f),
                        new Vector2(-330.71952f, -369.08203f),
                        new Vector2(-330.71952f, -372.08203f),
                        new Vector2(-203.71952f, -500.08203f),
                        new Vector2(-183.71952f, -520.08203f),
                        new Vector2(-175.71952f, -528.08203f),
                        new Vector2(-171.71952f, -532.08203f),
                        new Vector2(-169.71952f, -534.08203f),
                        new Vector2(-169.71952f, -863.08203f) }),
                    true, false));
                mirroredSpecialPlatforms.Add(platform);
            }

        }
        /// <summary>
        /// Adds scenery, the button, the Escherian trigger regions, the gravity plane controller,
        /// the lanterns and, in the mirrored layout, the key on its chain. It depends on goal,
        /// mirroredGoalB, circle, mirroredSpecialPlatforms and ballSpecial already existing.
        /// </summary>
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // Nine foreground tiles arranged in a 3x3 grid at 5/7 scale. Their layer depths step
            // up by 0.001 so that overlapping tiles draw in a fixed order.
            LevelObjects.Add(new SingleImageScenery(this, 0.9f,
                ImageType.W4L6GlobalForeground1,
                new Vector2(869.25f, -831.5f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.901f,
                ImageType.W4L6GlobalForeground2,
                new Vector2(-47.5f, -831.5f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.902f,
                ImageType.W4L6GlobalForeground3,
                new Vector2(-916.75f, -831.5f), 0f, 0.71428573f));

            LevelObjects.Add(new SingleImageScenery(this, 0.903f,
                ImageType.W4L6GlobalForeground4,
                new Vector2(-916.75f, -30.75f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.904f,
                ImageType.W4L6GlobalForeground5,
                new Vector2(-51f, -30.75f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.908f,
                ImageType.W4L6GlobalForeground5b,
                new Vector2(-38.25f, 7f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.905f,
                ImageType.W4L6GlobalForeground6,
                new Vector2(864.25f, -30.75f), 0f, 0.71428573f));

            LevelObjects.Add(new SingleImageScenery(this, 0.906f,
                ImageType.W4L6GlobalForeground7,
                new Vector2(864.25f, 799.75f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.907f,
                ImageType.W4L6GlobalForeground8,
                new Vector2(-29.75f, 799.75f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.908f,
                ImageType.W4L6GlobalForeground9,
                new Vector2(-889.75f, 799.75f), 0f, 0.71428573f));

            LevelObjects.Add(new SingleImageScenery(this, 0.25f,
                ImageType.W4L6CircleBackground,
                new Vector2(66.5f, 44.75f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.201f,
                ImageType.W4L6CircleBackground2,
                new Vector2(-57.75f, -213f), 0f, 0.71428573f));

            LevelObjects.Add(new SingleImageScenery(this, 0.2f,
                ImageType.W4L6MiddleForeground,
                new Vector2(12.5f, 111.75f), 0f, 0.71428573f));
            
            LevelObjects.Add(new SingleImageScenery(this, 0.15f,
                ImageType.W4L6MiddleBackground,
                new Vector2(-138f, -218.5f), 0f, 0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this, 0.085f,
                ImageType.W4L6MiddleBackground2,
                new Vector2(129.75f, 269.25f), 0f, 0.71428573f));
            
            LevelObjects.Add(new SingleImageScenery(this, 0.1f,
                ImageType.W4L6GlobalBackground,
                new Vector2(183.75f, 279.5f), 0f, 0.71428573f));

            // Blue veil overlay. In the mirrored layout Update drives its transparency from the
            // gravity plane effect factor.
            this.LevelObjects.Add(veilCurtain = new SingleImageScenery(this, 0.907f,
                ImageType.W4L6Blue,
                new Vector2(-156f, -112), 0f, 0.25f));
            if (!GameWorld.EnableDarkWorlds)
            {
                this.LevelObjects.Add(new SingleImageScenery(this, 0.251f,
                    ImageType.LinkBase,
                    new Vector2(335 - 344, -238), -1.375f, 0.25f));
                this.LevelObjects.Add(new SingleImageScenery(this, 0.251f,
                    ImageType.LinkBase,
                    new Vector2(335 + 47, -213), -2.05f, 0.25f));
            }

            // The button is built in the alternate world, alongside sCurve and ballSpecial. Reset
            // makes it ignore sCurve.
            physicsSimulator = alternatePhysicsSimulator;
            LevelObjects.Add(
                button = new Button(this, 0.151f, new LevelActionDelegates.ILevelActionDelegate[] {
                    GameElements.GameWorld.EnableDarkWorlds
                    ? new GoalLockingDelegate(new GoalLockAnimation[] { goal.GoalLocks[1], mirroredGoalB.GoalLocks[0] })
                        : new GoalLockingDelegate(goal.GoalLocks[0])
                },
                new Vector2(-430, -235), 0f,
                ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.75f));
            button.ButtonUpForceDelta = 27000;
            button.drawOffset = Vector2.Zero;
            physicsSimulator = originalPhysicsSimulator;

            // allMetallicPlatforms holds every body from circle followed by every body from
            // mirroredSpecialPlatforms. It is passed to some trigger regions as the first list.
            var allMetallicPlatforms = new List<PhysicalBody>();
            var allSpecialPlatforms = new List<PhysicalBody>();
            for (int i = 0; i < circle.Count; i++)
            {
                allMetallicPlatforms.Add(circle[i]);
            }
            for (int i = 0; i < mirroredSpecialPlatforms.Count; i++)
            {
                allMetallicPlatforms.Add(mirroredSpecialPlatforms[i]);
            }
            // triggerRegions that control metallic and special platforms
            LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                new Vector2(-252.69f, -272.11f), circle, mirroredSpecialPlatforms, 0.08f, true));
            LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                new Vector2(-311.95587f, -93.4303055f), circle, allSpecialPlatforms, 0.08f, true, true));
            LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                new Vector2(-74.2244034f, -311.591919f), allMetallicPlatforms, allSpecialPlatforms, 0.275f));
            LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                new Vector2(-311.06172f, 85.9003143f), circle, allSpecialPlatforms, 0.275f, true, true));

            if (GameWorld.EnableDarkWorlds)
            {
                // Five extra regions for the mirrored layout. Some of them swap the order of
                // circle and mirroredSpecialPlatforms compared with the shared regions.
                LevelObjects.Add(
                    new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                    new Vector2(-73f, -133f), allMetallicPlatforms, allSpecialPlatforms, 0.275f));
                LevelObjects.Add(
                    new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                    new Vector2(-150f, 46f), mirroredSpecialPlatforms, circle, 0.21f));
                LevelObjects.Add(
                    new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                    new Vector2(329f, -235f), allMetallicPlatforms, allSpecialPlatforms, 0.275f));
                LevelObjects.Add(
                    new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                    new Vector2(215f, -55f), mirroredSpecialPlatforms, circle, 0.098f));
                LevelObjects.Add(
                    new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                    new Vector2(393.775024f, -56.5899963f), circle, mirroredSpecialPlatforms, 0.275f));
            }

            // trigger region that ignores the shadow
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                new Vector2(-293.418579f, -157.034851f), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1),
                new Vector2(-293.418579f, -157.034851f))));

            // Controls only ballSpecial. In the mirrored layout SetMirroredConfiguration switches
            // IsOn, and UpdateMirroredVariables eases effect.Factor, which is why the controller
            // is told not to update the effect itself.
            LevelObjects.Add(
                this.gravityPlaneController = new GravityPlaneController(this, new Vector2(0f, 1f), GravityPlane.PlaneA,
                new DynamicBody[] { ballSpecial }));
            if (GameElements.GameWorld.EnableDarkWorlds)
            {
                gravityPlaneController.DoNotUpdateEffect = true;
            }

            // gravity plane controll area
            var vertices = new Vertices(new Vector2[] {
                BoxStatic.FromGridPosition(-1f, -0.3f),
                BoxStatic.FromGridPosition(1f, -0.3f),
                BoxStatic.FromGridPosition(1, FadedOutTransparency),
                BoxStatic.FromGridPosition(-1f, FadedOutTransparency)});
            // Uses the same 0.603 rad angle as the tilted standard-layout box, so the control area
            // lines up with it.
            vertices.Rotate(0.603f);
            LevelObjects.Add(new GravityPlaneControlRegion(this, vertices,
                new Vector2(-187f, -147f)));

            // drop manager
            LevelObjects.Add(new RaindropManager(this, 0.05f, GravityPlane.PlaneA, 1f, true));

            LevelObjects.Add(new NonPlayerSlowDownRegion(this,
                BoxStatic.Get(BoxType.box1by1), new Vector2(-429, -275), 20f, new Vector2(0f, 1f), 7f));

            // lanterns
            Chandelier lantern;
            // Three hanging lanterns, each on a chain to a fixed anchor with a LinkBase2 image
            // placed at that anchor. Every chain has its collisions stripped, and at that point
            // ballLeft and ballRight are null in the mirrored layout.
            DynamicBodies.Add(lantern = new Chandelier(this, 0.95f, GravityPlane.Normal, new Vector2(506f, -136f), 0f, ImageType.HangingLantern));
            Chain chain;
            LevelObjects.Add(chain = new Chain(this, lantern, new Vector2(506,87)));
            chain.ForceDrawOffset = true;
            this.LevelObjects.Add(new SingleImageScenery(this, 0.94f, ImageType.LinkBase2, new Vector2(506, 79), 0f, 0.25f));
            MakeChainCollideWithNothing(chain);

            DynamicBodies.Add(lantern = new Chandelier(this, 0.95001f, GravityPlane.PlaneA, new Vector2(383f, -478f), 0f, ImageType.HangingLantern));
            LevelObjects.Add(chain = new Chain(this, lantern, new Vector2(160f, -478f)));
            chain.ForceDrawOffset = true;
            this.LevelObjects.Add(new SingleImageScenery(this, 0.94f, ImageType.LinkBase2, new Vector2(168, -478), 0f, 0.25f));
            MakeChainCollideWithNothing(chain);

            DynamicBodies.Add(lantern = new Chandelier(this, 0.95002f, GravityPlane.PlaneA, new Vector2(-103f, 292f), 0f, ImageType.HangingLantern));
            LevelObjects.Add(chain = new Chain(this, lantern, new Vector2(-326f, 292f)));
            chain.ForceDrawOffset = true;
            this.LevelObjects.Add(new SingleImageScenery(this, 0.94f, ImageType.LinkBase2, new Vector2(-318, 292), 0f, 0.25f));
            MakeChainCollideWithNothing(chain);

            if (GameWorld.EnableDarkWorlds)
            {
                // The mirrored key is tied to the main goal and hangs from mirroredChain. It
                // cannot be picked up until configuration 1 allows it.
                DynamicBodies.Add(mirroredKey = new Key(this, 0.7f, goal, new Vector2(264, 193), 0f, GravityPlane.Normal, false, false, true));
                mirroredKey.drawOffset = new Vector2(0, 30);
                LevelObjects.Add(mirroredChain = new Chain(this, mirroredKey, new Vector2(74, 343), 0.075f));
                mirroredChain.ForceDrawOffset = true;
                mirroredChain.ForcedDrawOffset = new Vector2(0, 35);
                // Stored in a field so that Update can copy the key's ExternalTransparencyOverride
                // onto this image each frame.
                this.LevelObjects.Add(linkBase = new SingleImageScenery(this, 0.68f,
                    ImageType.LinkBase,
                    new Vector2(74 + 7, 343 + 29), -0.1f, 0.25f));
            }
        }

        /// <summary>
        /// Sets the player start after the base class has run, so these values are the ones used.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            PlayerStartPosition = new Vector2(24.778099f, 308.532288f);
            PlayerStartRotation = 0f;
        }
        /// <summary>
        /// Restores per-attempt state. The base reset runs first and the collision exclusions are
        /// reapplied after it. The mirrored layout also clears its backtracking history, returns to
        /// configuration 0, snaps all transparencies to their targets and reattaches the key to its
        /// region. Shadow work is paused around the whole sequence.
        /// </summary>
        public override void Reset()
        {
            ShadowDisplay.StopThread();
            base.Reset();
            // Restores the default depth, because the seam warp in Update changes LayerDepth to
            // 0.21 or 0.098.
            GameWorld.player.LayerDepth = 0.275f;
            button.IgnoreCollisionWith(sCurve.body);
            sCurve.IgnoreCollisionWith(GameWorld.player.body);
            sCurve.ResetCollisionWith(ballSpecial.body);
            for (int i = 0; i < circle.Count; i++)
            {
                // The player collides with every circle platform again, while ballSpecial is kept
                // out of all of them. ballSpecial still collides with sCurve.
                circle[i].ResetCollisionWith(GameWorld.player.body);
                circle[i].IgnoreCollisionWith(ballSpecial.body);
            }
            if (!GameWorld.EnableDarkWorlds)
            {
                ballRight.IgnoreCollisionWith(GameWorld.player.body);
                ballLeft.IgnoreCollisionWith(GameWorld.player.body);
                for (int i = 0; i < circle.Count; i++)
                {
                    circle[i].IgnoreCollisionWith(ballRight.body);
                }
            }
            else
            {
                // Indices 0 and 1 are the two mirrored polygon platforms. The player and
                // ballSpecial both pass through them.
                mirroredSpecialPlatforms[0].IgnoreCollisionWith(GameWorld.player.body);
                mirroredSpecialPlatforms[1].IgnoreCollisionWith(GameWorld.player.body);
                ballSpecial.IgnoreCollisionWith(mirroredSpecialPlatforms[0].body);
                ballSpecial.IgnoreCollisionWith(mirroredSpecialPlatforms[1].body);
                this.previousStates.Clear();
                // With isResetting set, UpdateMirroredVariables jumps every faded value directly
                // to the configuration 0 targets. Restarts therefore do not fade in from the
                // previous attempt's values.
                isResetting = true;
                SetMirroredConfiguration(0);
                UpdateMirroredVariables();
                isResetting = false;
                // Assigns the key's containing region by position in
                // EscherianTriggerRegion.AllRegions.
                mirroredKey.ContainingETR = EscherianTriggerRegion.AllRegions[6];
                mirroredKey.IgnoreCollisionWith(GameWorld.player.body);
                mirroredKey.IgnoreCollisionWith(sCurve.body);
                mirroredChain.IgnoreCollision(GameWorld.player.body);
                // Neither the key nor its chain collides with either mirrored polygon platform.
                for (int i = 0; i < mirroredSpecialPlatforms.Count; i++)
                {
                    var platform = mirroredSpecialPlatforms[i];
                    mirroredKey.IgnoreCollisionWith(platform.body);
                    mirroredChain.IgnoreCollision(platform.body);
                }
            }
            ShadowDisplay.ResumeThread();
        }
        /// <summary>
        /// In the mirrored layout the mirrored logic runs before base.Update. While time
        /// backtracking is active, a saved state is popped and applied each frame. Otherwise the
        /// door check and transparency easing run, and then the current state is pushed. After
        /// base.Update the seam warp and the transparency bindings run.
        /// </summary>
        public override void Update()
        {
            if (GameElements.GameWorld.EnableDarkWorlds)
            {
                if (TimeBacktracker.JustGotDone())
                {
                    // When backtracking finishes, the flags and targets for the current
                    // MirroredModeConfiguration are reapplied.
                    SetMirroredConfiguration(MirroredModeConfiguration);
                }
                if (!TimeBacktracker.IsActive())
                {
                    UpdateMirroredConfigurationAndDoors();
                    UpdateMirroredVariables();
                }
                if (TimeBacktracker.IsActive())
                {
                    previousStates.PopAndSet();
                }
                else
                {
                    // The push follows the door check and easing in the same frame, so it reflects
                    // this frame's configuration changes.
                    previousStates.Push();
                }
                mirroredKey.shadow.TemporarilyDrawSync();
            }
            base.Update();
            if (GameElements.GameWorld.EnableDarkWorlds)
            {
                // Seam warp, first case: a player with X > 400 and Y > 230 is moved across the
                // seam. Position p goes to p + (504, 0), is swapped to (y, x + 504), and then has
                // (504, 530) subtracted, giving (y − 504, x − 26). For example, (410, 240) becomes
                // (−264, 384).
                if (GameElements.GameWorld.player.body.Position.X > 400)
                {
                    if (GameElements.GameWorld.player.body.Position.Y > 230)
                    {
                        GameWorld.player.LayerDepth = 0.21f;
                        GameElements.GameWorld.player.body.Inverted = !GameElements.GameWorld.player.body.Inverted;
                        GameElements.GameWorld.player.body.Position += MirroredWarpAxisOffset;
                        GameElements.GameWorld.player.body.Position = new Vector2(GameElements.GameWorld.player.body.Position.Y, GameElements.GameWorld.player.body.Position.X);
                        GameElements.GameWorld.player.body.Position -= MirroredWarpAxisOffset + new Vector2(0, 530);
                        // Gravity entry 0 turns from (gx, gy) to (−gy, gx), and entry 5 turns the
                        // opposite way. Each rotation is the inverse of the one in the second warp
                        // case, so crossing back undoes it.
                        physicsSimulator.Gravity[0] = new Vector2(-physicsSimulator.Gravity[0].Y, physicsSimulator.Gravity[0].X);
                        physicsSimulator.Gravity[5] = new Vector2(physicsSimulator.Gravity[5].Y, -physicsSimulator.Gravity[5].X);
                        // Rotation, velocity and force are turned by the same quarter turn as the
                        // position. This keeps motion continuous relative to the rotated gravity.
                        GameElements.GameWorld.player.body.Rotation -= (float)(Math.PI / 2);
                        GameElements.GameWorld.player.body.LinearVelocity = new Vector2(GameElements.GameWorld.player.body.LinearVelocity.Y, -GameElements.GameWorld.player.body.LinearVelocity.X);
                        GameElements.GameWorld.player.body.Force = new Vector2(GameElements.GameWorld.player.body.Force.Y, -GameElements.GameWorld.player.body.Force.X);
                    }
                }
                else if (GameElements.GameWorld.player.body.Position.Y > 380 || (GameElements.GameWorld.player.body.Position.X < -296 && GameElements.GameWorld.player.body.Position.Y > 292))
                {
                    // Second case: a player with X <= 400 and either Y > 380, or X < −296 with Y >
                    // 292, is moved the other way. Working through the steps, the new X is always
                    // 366 and the new Y is x + 504. For example, (−300, 300) gives oldX = 40 and
                    // ends at (366, 204).
                    GameWorld.player.LayerDepth = 0.098f;
                    GameElements.GameWorld.player.body.Inverted = !GameElements.GameWorld.player.body.Inverted;
                    float oldX = 340 - GameWorld.player.body.Position.Y;
                    GameElements.GameWorld.player.body.Position += MirroredWarpAxisOffset + new Vector2(0, 530);
                    GameElements.GameWorld.player.body.Position = new Vector2(GameElements.GameWorld.player.body.Position.Y, GameElements.GameWorld.player.body.Position.X);
                    GameElements.GameWorld.player.body.Position -= MirroredWarpAxisOffset - new Vector2(oldX, 0);
                    // This is the inverse quarter turn of the first case. It applies to both
                    // gravity entries, the rotation (+π/2), the velocity and the force.
                    physicsSimulator.Gravity[0] = new Vector2(physicsSimulator.Gravity[0].Y, -physicsSimulator.Gravity[0].X);
                    physicsSimulator.Gravity[5] = new Vector2(-physicsSimulator.Gravity[5].Y, physicsSimulator.Gravity[5].X);
                    GameElements.GameWorld.player.body.Rotation += (float)(Math.PI / 2);
                    GameElements.GameWorld.player.body.LinearVelocity = new Vector2(-GameElements.GameWorld.player.body.LinearVelocity.Y, GameElements.GameWorld.player.body.LinearVelocity.X);
                    GameElements.GameWorld.player.body.Force = new Vector2(-GameElements.GameWorld.player.body.Force.Y, GameElements.GameWorld.player.body.Force.X);
                }
                // As effect.Factor moves from 0 to 1, the veil goes from 0.3 to 1 and ballSpecial
                // goes from 0.3333 to 1.
                veilCurtain.Transparency = MathHelper.Lerp(0.3f, 1f, gravityPlaneController.effect.Factor);
                linkBase.Transparency = mirroredKey.ExternalTransparencyOverride;
                ballSpecial.Transparency = MathHelper.Lerp(0.3333f, 1f, gravityPlaneController.effect.Factor);

                // In configuration 1 the pick-up flag is recomputed every frame. The key can be
                // picked up only while the player's first fixture ignores the first fixture of the
                // first mirrored polygon platform. This overrides the true value set by
                // SetMirroredConfiguration.
                if (MirroredModeConfiguration == 1)
                {
                    mirroredKey.CanBePickedUp = GameWorld.player.body.FixtureList[0].CollisionFilter
                        .IsFixtureIgnored(mirroredSpecialPlatforms[0].body.FixtureList[0]);
                }
            }
        }

        /// <summary>
        /// Moves each faded value one step toward its target. The key and its chain share a single
        /// target, and the gravity plane effect factor is eased through veilTransparencyTarget.
        /// </summary>
        public void UpdateMirroredVariables()
        {
            UpdateTransparencyValue(ref gravityPlaneController.effect.Factor, ref veilTransparencyTarget);
            UpdateTransparencyValue(ref mirroredKey.ExternalTransparencyOverride, ref mirroredKeyTransparencyTarget);
            UpdateTransparencyValue(ref mirroredChain.Transparency, ref mirroredKeyTransparencyTarget);
            UpdateTransparencyValue(ref goal.Transparency, ref goalTransparencyTarget);
            UpdateTransparencyValue(ref mirroredGoalA.Transparency, ref mirroredGoalATransparencyTarget);
            UpdateTransparencyValue(ref mirroredGoalB.Transparency, ref mirroredGoalBTransparencyTarget);
        }
        /// <summary>
        /// Each normal call keeps 95% of the current value and adds 5% of the target. For example,
        /// 0.3 moving toward 1 becomes 0.335 and then about 0.368. Values above 0.9999 snap to 1
        /// and values below 0.0001 snap to 0, so an approach toward 1 does finish. During a reset
        /// the value is set to the target directly.
        /// </summary>
        private void UpdateTransparencyValue(ref float transparency, ref float target)
        {
            if (isResetting)
            {
                transparency = target;
                return;
            }
            transparency = transparency * 0.95f + 0.05f * target;
            if (transparency > 0.9999f)
            {
                transparency = 1f;
            }
            else if (transparency < 0.0001f)
            {
                transparency = 0f;
            }
        }
        /// <summary>
        /// Applies a configuration. Every flag is first set to its closed or off state and every
        /// target to its faded value. Then only the chosen case turns things on: 0 opens door A, 1
        /// opens door A and the main goal and lets the key be picked up, and any other value opens
        /// door B, shows the veil and turns on the gravity plane.
        /// </summary>
        private void SetMirroredConfiguration(int newConfiguration)
        {
            gravityPlaneController.IsOn = false;
            mirroredKey.CanBePickedUp = false;
            // The key target is 0.525 when faded, not 0.3 like the doors.
            mirroredKeyTransparencyTarget = 0.5f * 1.05f;
            goalTransparencyTarget = 0.3f;
            // Near-zero target for effect.Factor, which keeps the veil and ballSpecial close to
            // their Lerp minimums.
            veilTransparencyTarget = 0.0001f;
            mirroredGoalATransparencyTarget = 0.3f;
            mirroredGoalBTransparencyTarget = 0.3f;
            goal.CanDoorBeOpened = false;
            mirroredGoalA.CanDoorBeOpened = false;
            mirroredGoalB.CanDoorBeOpened = false;
            if(newConfiguration == 0)
            {
                mirroredGoalATransparencyTarget = 1f;
                mirroredGoalA.CanDoorBeOpened = true;
            }
            else if(newConfiguration == 1)
            {
                mirroredGoalATransparencyTarget = 1f;
                mirroredGoalA.CanDoorBeOpened = true;
                goalTransparencyTarget = 1f;
                goal.CanDoorBeOpened = true;
                mirroredKeyTransparencyTarget = 1f;
                mirroredKey.CanBePickedUp = true;
            }
            else
            {
                mirroredGoalBTransparencyTarget = 1f;
                mirroredGoalB.CanDoorBeOpened = true;
                veilTransparencyTarget = 1f;
                gravityPlaneController.IsOn = true;
            }
            MirroredModeConfiguration = newConfiguration;
        }
        /// <summary>
        /// Advances the configuration when a door opens. Opening door A in configuration 0 or 1
        /// leads to 2, and opening door B in configuration 2 leads to 1. HasBeenOpened is cleared
        /// before switching so that one opening triggers only one change.
        /// </summary>
        private void UpdateMirroredConfigurationAndDoors()
        {
            if (MirroredModeConfiguration <= 1)
            {
                if (mirroredGoalA.HasBeenOpened)
                {
                    mirroredGoalA.HasBeenOpened = false;
                    SetMirroredConfiguration(2);
                }
            }
            else if (MirroredModeConfiguration == 2)
            {
                if (mirroredGoalB.HasBeenOpened)
                {
                    mirroredGoalB.HasBeenOpened = false;
                    SetMirroredConfiguration(1);
                }
            }
        }
    }
}
