/*
 * Builds one level in two layouts picked by GameWorld.EnableDarkWorlds: a plain one with a single
 * exit door, a death ball on gravity plane A and a camera tour, and a mirrored one with four extra
 * doors, two keys, a chained vortex, a button and a gravity-plane controller. In the mirrored
 * layout a configuration number from 0 to 3 decides which doors can open, which keys can be taken,
 * whether the ball kills and what transparency each object fades toward. Opening an enabled door
 * switches to another configuration. On each Update the level either records its state into
 * previousStates or, while TimeBacktracker is active, pops one back, and it reapplies the
 * configuration when backtracking ends. Reset empties that history and snaps everything to
 * configuration 1.
 */
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels.Enums;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    /// <summary>
    /// Level whose construction order matters: doors come first, platforms next, and then the
    /// objects that refer to both, with Reset run last.
    /// </summary>
    class World4Level2 : LevelBase
    {
        /// <summary>
        /// Shared "dimmed" level. It is the target for inactive doors, keys and the ball, and the
        /// lower end of the veil's lerp in Update. In the ball mapping, (target - 0.3) / 0.7 sends
        /// 0.3 to 0 and 1 to 1.
        /// </summary>
        public const float FadedOutTransparency = 0.3f;
        /// <summary>
        /// Only constructed in the mirrored layout, so it stays null otherwise; every use sits
        /// behind an EnableDarkWorlds check.
        /// </summary>
        readonly MirroredW4L2BacktrackStateManager previousStates;

        /// <summary>
        /// Current mirrored configuration. SetMirroredConfiguration treats any value other than 0,
        /// 1 or 2 as configuration 3 but stores the value unchanged. Reset sets it to 1, so the
        /// initial 0 is overwritten before play.
        /// </summary>
        public int MirroredModeConfiguration = 0;

        public DeathBall ball;
        Platform basePlatform;
        Platform buttonHelperPlatform;
        /// <summary>
        /// Used twice: as the button's own target, and, after remapping in UpdateMirroredVariables,
        /// for the ball.
        /// </summary>
        public float deathBallTransparencyTarget;
        public Goal goal;
        public float goalTransparencyTarget;
        public GravityPlaneController gravityPlaneController;
        /// <summary>
        /// True only while Reset applies configuration 1, so UpdateTransparencyValue assigns
        /// targets outright instead of easing toward them.
        /// </summary>
        bool isResetting;
        public Button mirroredButton;

        public Chain mirroredChain;
        public Goal mirroredGoalA;
        /// <summary>
        /// Each ...TransparencyTarget field is set by SetMirroredConfiguration and approached a
        /// little per call by UpdateMirroredVariables.
        /// </summary>
        public float mirroredGoalATransparencyTarget;
        public Goal mirroredGoalB;
        public float mirroredGoalBTransparencyTarget;
        public Goal mirroredGoalC;
        public float mirroredGoalCTransparencyTarget;
        public Goal mirroredGoalD;
        public float mirroredGoalDTransparencyTarget;
        public Key mirroredPrimaryKey;
        public float mirroredPrimaryKeyTransparencyTarget;
        public Key mirroredSecondaryKey;
        public float mirroredSecondaryKeyTransparencyTarget;
        public Vortex mirroredVortex;
        public float mirroredVortexTransparencyTarget;
        /// <summary>
        /// In the mirrored layout Update overwrites its Transparency from the gravity controller's
        /// effect factor after base.Update.
        /// </summary>
        public SingleImageScenery veilCurtain;
        public float veilTransparencyTarget;

        /// <summary>
        /// Spawn-related vector passed to the base differs per layout. Building happens between the
        /// shadow thread stop and resume. Reset runs last because it needs previousStates, the
        /// ball, keys, button and helper platform to exist.
        /// </summary>
        public World4Level2() : base(LevelTitle.World4Level2, .007f,
            GameWorld.EnableDarkWorlds
                ? new Vector2(0, -500f)
                : new Vector2(-410.2396f, -285.8387f))
        {
            // Paired with ResumeThread at the end, so the shadow display's thread is paused while
            // bodies and objects are added.
            ShadowDisplay.StopThread();

            Settings.MakeBasicPhysics();

            // create camera
            camera = new GameCamera(new Vector2(534, 498), 890);

            // Camera tour for the plain layout. The entry at (457, 124) sits on the exit door, and
            // the one at (283.339, 226.1184) sits on the player's start point.
            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(198.7902f, 384.242f), 4.103841f, 2.5f);

                camera.cinematics.Add(new Vector2(198.7902f, 384.242f), 4.103841f, 2.5f, 1.25f);

                camera.cinematics.Add(new Vector2(457, 124), 4.103841f, 2.5f, .6f);


                // Set to Count before the next Add, so it indexes the entry about to be added:
                // three entries exist here, so it is 3, the second (457, 124) entry at the door.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;

                camera.cinematics.Add(new Vector2(457, 124), 4.103841f, 2.5f, .5f);

                camera.cinematics.Add(new Vector2(283.339f, 226.1184f), 4.103841f, 2.5f, .85f);

                camera.cinematics.Add(new Vector2(561, 552), 4.103841f, .8089888f, 1.5f);
            }
            else
            {
                // Mirrored tour. Its stops match door positions: goal B (661, 322), goal A (802,
                // 575), goal C (465, 758), near goal D (284, 524 versus 296, 527), the exit (286,
                // 283), then the player start.
                camera.cinematics.Add(new Vector2(661, 322), MathHelper.Pi, 2.5f);
                camera.cinematics.Add(new Vector2(661, 322), MathHelper.Pi, 2.5f, 1.25f);

                camera.cinematics.Add(new Vector2(802, 575), MathHelper.Pi, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(802, 575), MathHelper.Pi, 2.5f, .25f);

                camera.cinematics.Add(new Vector2(465f, 758f), MathHelper.Pi, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(465f, 758f), MathHelper.Pi, 2.5f, .4f);
                // Six entries have been added by now, so DoorUnlockFrame is 6, the next (465, 758)
                // entry at goal C.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.SecondDoorUnlockFrameDifference = 5;

                camera.cinematics.Add(new Vector2(465f, 758f), MathHelper.Pi, 2.5f, .25f);

                camera.cinematics.Add(new Vector2(284f, 524f), MathHelper.Pi, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(284f, 524f), MathHelper.Pi, 2.5f, .25f);

                camera.cinematics.Add(new Vector2(286, 283), MathHelper.Pi, 2.5f, .9f);
                camera.cinematics.Add(new Vector2(286, 283), MathHelper.Pi, 2.5f, FadedOutTransparency);
                camera.cinematics.Add(new Vector2(286, 283), MathHelper.Pi, 2.5f, FadedOutTransparency);
                camera.cinematics.Add(new Vector2(606.481f, 274.1568f), MathHelper.Pi, 2.5f, .85f); // reset

                camera.cinematics.Add(new Vector2(561, 552), MathHelper.Pi, .8089888f, 1.5f);
            }

            // Started only after every entry is in place.
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundSea);

            // Must exist before Reset runs below, which calls Clear on it.
            if (GameWorld.EnableDarkWorlds)
            {
                previousStates = new MirroredW4L2BacktrackStateManager(this);
            }

            // AddGoal must come before AddAdditionalLevelObjects, which ties keys to goal and
            // mirroredGoalC. AddStaticPlatforms must also come first, because the button ignores
            // basePlatform's body.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            // Puts the freshly built objects into their starting state; in the mirrored layout
            // that is configuration 1.
            Reset();

            GameWorld.audioManager.LoadSong("Water Prelude", @"Music\Water Prelude");
            GameWorld.audioManager.SongPlay("Water Prelude", true);

            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Plain layout: one door leading to the next level. Mirrored layout: four numbered doors
        /// with LevelTitle.Null that act as configuration switches through HasBeenOpened, plus the
        /// exit door.
        /// </summary>
        public override void AddGoal()
        {
            base.AddGoal();

            if (!GameWorld.EnableDarkWorlds)
            {
                // Assigned inline to the goal field because the plain layout has no other
                // reference to it.
                LevelObjects.Add(
                    goal =
                        new Goal(this, new Vector2(457, 124), 3 * MathHelper.PiOver2,
                                 .2002f, LevelManager.GetNextLevel(levelTitle),
                                 ImageType.Doorway, true));
                goal.EnterAngle = .5f;
            }
            else
            {
                // Doors A to D lead nowhere. UpdateMirroredConfigurationAndDoors watches their
                // HasBeenOpened flags instead, and OverlayNumber gives each its number 1 to 4.
                LevelObjects.Add(
                    mirroredGoalA = new Goal(this, new Vector2(802, 575), -1.289159f,
                                             .2002f, LevelTitle.Null, ImageType.Doorway,
                                             true));
                mirroredGoalA.OverlayNumber = 1;

                LevelObjects.Add(
                    mirroredGoalB = new Goal(this, new Vector2(661, 322), -2.089159f,
                                             .07f, LevelTitle.Null, ImageType.Doorway, true));
                mirroredGoalB.OverlayNumber = 2;

                LevelObjects.Add(
                    mirroredGoalC = new Goal(this, new Vector2(465f, 758f), .25243348f,
                                             .2002f, LevelTitle.Null, ImageType.Doorway,
                                             false));
                mirroredGoalC.OverlayNumber = 3;

                LevelObjects.Add(
                    mirroredGoalD = new Goal(this, new Vector2(296f, 527f),
                                             1.0524335f,
                                             .2002f, LevelTitle.Null, ImageType.Doorway,
                                             true));
                mirroredGoalD.OverlayNumber = 4;

                // The exit in the mirrored layout. It is also the target of mirroredPrimaryKey,
                // and configuration 0 is the only one that lets it open.
                LevelObjects.Add(
                    goal =
                        new Goal(this, new Vector2(286, 283), -4.104534f,
                                 .2002f, LevelManager.GetNextLevel(levelTitle),
                                 ImageType.Doorway, false));
            }
        }

        public override void AddNonStaticBlocks() { base.AddNonStaticBlocks(); }

        /// <summary>
        /// Three tilted 3×3 boxes are added in both layouts and three more only in the mirrored
        /// one.
        /// </summary>
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // Kept in a field so the mirrored button can ignore collisions with its body.
            PhysicalBodies.Add(
                basePlatform = new Platform(this, .4f, new Vector2(0f, 0), 0f, ImageType.W3L1Piece1, ImageType.Blank,
                                            Vector2.Zero, .71428573f));

            PhysicalBodies.Add(
                new Platform(this, .4f, new Vector2(509f, -52), 0, BoxStatic.Get(BoxType.box1by1), true));

            // buttonHelperPlatform is kept so Reset and SetMirroredConfiguration can switch its
            // collisions with the player, the secondary key and the ball.
            if (GameWorld.EnableDarkWorlds)
            {
                PhysicalBodies.Add(
                    buttonHelperPlatform =
                        new Platform(this, .4f, new Vector2(454f, -44), .15f, BoxStatic.Get(BoxType.box1by1), true, true));

                PhysicalBodies.Add(
                    new Platform(this, 0f, new Vector2(613, 1155), -.15f, BoxStatic.Get(BoxType.box3by3), true, true));

                PhysicalBodies.Add(
                    new Platform(this, 0f, new Vector2(704, 1139), -.25f, BoxStatic.Get(BoxType.box3by3), true, true));

                PhysicalBodies.Add(
                    new Platform(this, 0f, new Vector2(788, 1113), -.35f, BoxStatic.Get(BoxType.box3by3), true, true));
            }

            PhysicalBodies.Add(
                new Platform(this, 0f, new Vector2(371, -204), -.3f, BoxStatic.Get(BoxType.box3by3), true, true));

            PhysicalBodies.Add(
                new Platform(this, 0f, new Vector2(382, -214), -.4f, BoxStatic.Get(BoxType.box3by3), true, true));

            PhysicalBodies.Add(
                new Platform(this, 0f, new Vector2(227, -144), -.5f, BoxStatic.Get(BoxType.box3by3), true, true));
        }

        /// <summary>
        /// Adds triggers, scenery, rain and gravity control for both layouts. In the mirrored
        /// layout it then creates the vortex, the button, both keys, the chain and the ball;
        /// AddGoal must have run first.
        /// </summary>
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // One empty list is shared by both list arguments of all four trigger regions.
            var nullList = new List<PhysicalBody>();

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                                                        new Vector2(603, 294), nullList,
                                                        nullList, .19f));

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                                                        new Vector2(425, 221), nullList,
                                                        nullList, .50f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
                                                        new Vector2(781, 355), nullList,
                                                        nullList, .50f));

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box6by3),
                                                        new Vector2(596, 654), nullList,
                                                        nullList, .50f));

            // In the plain layout the ball lives on plane A and is handed to the plane A
            // controller further down.
            if (!GameWorld.EnableDarkWorlds)
            {
                DynamicBodies.Add(ball = new DeathBall(this, .5f, new Vector2(201.9831f, 369.0787f),
                                                       4.448663f, GravityPlane.PlaneA));
                ball.UseBlueOverlay = true;
            }

            LevelObjects.Add(new SingleImageScenery(this, .2f, ImageType.W3L1Background1, new Vector2(474, 505), 0, .71428573f));
            LevelObjects.Add(new SingleImageScenery(this, .2001f, ImageType.W3L1Background2, new Vector2(574, 505), 0, .71428573f));
            LevelObjects.Add(
                veilCurtain =
                    new SingleImageScenery(this, .87f, ImageType.W3L1Blue, new Vector2(552, 571), 0, .25f));

            LevelObjects.Add(new SingleImageScenery(this, .81f, ImageType.W3L1Overlay1, new Vector2(-312.25f, 176.25f), 0, .71428573f));
            LevelObjects.Add(new SingleImageScenery(this, .82f, ImageType.W3L1Overlay2, new Vector2(538.75f, 107.75f), 0, .71428573f));
            LevelObjects.Add(new SingleImageScenery(this, .83f, ImageType.W3L1Overlay3, new Vector2(1375, 150.5f), 0, .71428573f));
            LevelObjects.Add(new SingleImageScenery(this, .84f, ImageType.W3L1Overlay4, new Vector2(1375, 784.5f), 0, .71428573f));
            LevelObjects.Add(new SingleImageScenery(this, .85f, ImageType.W3L1Overlay5, new Vector2(536.25f, 935.5f), 0, .71428573f));
            LevelObjects.Add(new SingleImageScenery(this, .86f, ImageType.W3L1Overlay6, new Vector2(-308.75f, 809.5f), 0, .71428573f));

            // Plain layout: the controller drives plane A for the ball. Mirrored: a plane D
            // controller with no bodies of its own, kept in a field because
            // SetMirroredConfiguration toggles IsOn and Update reads its effect factor.
            if (!GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(new GravityPlaneController(this, new Vector2(-1.5f, 1), GravityPlane.PlaneA,
                                                            new DynamicBody[]
                                                                {
                                                                    ball
                                                                }));
            }
            else
            {
                LevelObjects.Add(
                    gravityPlaneController = new GravityPlaneController(this, new Vector2(0, -1),
                                                                       GravityPlane.PlaneD,
                                                                       new DynamicBody[] {}));
                gravityPlaneController.DoNotUpdateEffect = true;
            }

            // The array has room for four vertices, so this relies on box6by1 having exactly four.
            // The box is shrunk to 80% and turned −0.5 rad before becoming the control region at
            // (543, 579).
            var verticesCache = new Vector2[4];
            BoxStatic.Get(BoxType.box6by1).CopyTo(verticesCache);

            var temp = new Vertices(verticesCache);
            var tempScale = Vector2.One*.8f;
            temp.Scale(ref tempScale);
            temp.Rotate(-.5f);

            LevelObjects.Add(new GravityPlaneControlRegion(this, temp, new Vector2(543f, 579f)));

            // Hexagon spanning 333–5670 in x and 1496–4517 in y.
            var adjustedTemp = new Vertices(new[]
                                                {
                                                    new Vector2(333, 2942),
                                                    new Vector2(3000, 1496),
                                                    new Vector2(5670, 2942),
                                                    new Vector2(5670, 3068),
                                                    new Vector2(3000, 4517),
                                                    new Vector2(333, 3068)
                                                });

            // Negated centroid, so the translation moves the shape's centroid to the origin before
            // scaling.
            var center = -adjustedTemp.GetCentroid();

            adjustedTemp.Translate(ref center);

            var tempScale2 = new Vector2(.5f, .5f);
            // Halving gives a shape about 2668.5 wide and 1510.5 tall, placed at (525, 500).
            adjustedTemp.Scale(ref tempScale2);

            var dropletBarrierInWaterBlockPlatform =
                new Platform(this, 0f, new Vector2(525, 500f), 0, adjustedTemp,
                             false, true);

            // With its body disabled it is no physics obstacle in Farseer. It is never added to
            // PhysicalBodies and is used only by handing its body to the raindrop managers below.
            dropletBarrierInWaterBlockPlatform.body.Enabled = false;

            // Mirrored layout: rain on planes C and D with an extra 4f argument. Plain: one
            // manager on plane A. The same local is reused for each manager.
            if (GameWorld.EnableDarkWorlds)
            {
                RaindropManager raindropManager;
                LevelObjects.Add(
                    raindropManager = new RaindropManager(this, .9f, GravityPlane.PlaneC, 1.5f, false,
                                                          new ContainingArea(new InfiniteArea()), 4f));
                raindropManager.AddBodyForRainCollision(dropletBarrierInWaterBlockPlatform.body);

                LevelObjects.Add(
                    raindropManager = new RaindropManager(this, .9f, GravityPlane.PlaneD, 1.5f, false,
                                                          new ContainingArea(new InfiniteArea()), 4f));
                raindropManager.AddBodyForRainCollision(dropletBarrierInWaterBlockPlatform.body);
            }
            else
            {
                RaindropManager raindropManager;
                LevelObjects.Add(
                    raindropManager = new RaindropManager(this, .9f, GravityPlane.PlaneA, 1.5f, false,
                                                          new ContainingArea(new InfiniteArea())));
                raindropManager.AddBodyForRainCollision(dropletBarrierInWaterBlockPlatform.body);
            }

            // Each trigger box at one spot is paired with a separate ignore region elsewhere.
            LevelObjects.Add(
                new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(642f, 294),
                                              new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1),
                                                                     new Vector2(631f, 140))));
            LevelObjects.Add(
                new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(468f, 213),
                                              new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1),
                                                                     new Vector2(585f, 287))));

            // The vortex must be created before the button, whose FieldEnablingDelegate wraps it.
            if (GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(
                    mirroredVortex = new Vortex(this, new Vector2(670f, 742f), 135f, true));
                mirroredVortex.OverrideDistortionEffectCode = true;

                // Pressing runs the single delegate, which targets mirroredVortex.
                LevelObjects.Add(
                    mirroredButton =
                        new Button(this, .41f, new[]
                                                   {
                                                       (ILevelActionDelegate)
                                                       new FieldEnablingDelegate(mirroredVortex)
                                                   }, new Vector2(544f, 98), -MathHelper.PiOver2,
                                   ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, .8f));
                mirroredButton.ButtonUpForceDelta = 27000;
                // The button sits near basePlatform, and this stops the two bodies from colliding.
                mirroredButton.IgnoreCollisionWith(basePlatform.body);

                // Opens the exit door. It is on the Normal plane and tied by mirroredChain to an
                // anchor at (686, 840), and the chain is told about the vortex.
                DynamicBodies.Add(
                    mirroredPrimaryKey =
                        new Key(this, .6f, goal, new Vector2(562f, 700f), 0f,
                                GravityPlane.Normal, false));

                LevelObjects.Add(mirroredChain = new Chain(this, mirroredPrimaryKey, new Vector2(686, 840), .075f));
                mirroredChain.vortex = mirroredVortex;

                // Opens goal C and lies on plane C; the ball created next uses plane D, the plane
                // the gravity controller drives.
                DynamicBodies.Add(
                    mirroredSecondaryKey =
                        new Key(this, .61f, mirroredGoalC, new Vector2(555.1533f, 865.8514f),
                                  1.577078f, GravityPlane.PlaneC, false));

                DynamicBodies.Add(
                    ball =
                        new DeathBall(this, .62f, new Vector2(407.5464f, 794.1757f),
                                      -1.932031f, GravityPlane.PlaneD));

                LevelObjects.Add(
                    new SingleImageScenery(this, .9f, ImageType.VortexBlock, new Vector2(615, 157), MathHelper.PiOver2,
                                           .2125f));
            }
        }

        /// <summary>
        /// Each start point matches the camera tour stop marked as the reset position for that
        /// layout.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            if (!GameWorld.EnableDarkWorlds)
            {
                PlayerStartPosition = new Vector2(283.339f, 226.1184f);
                PlayerStartRotation = -4.104534f;
            }
            else
            {
                PlayerStartPosition = new Vector2(606.481f, 274.1568f);
                PlayerStartRotation = -9.362559f;
            }
        }

        /// <summary>
        /// Stops the shadow thread around the reset like the constructor does. In the plain layout
        /// only the ball and player are set apart. In the mirrored layout the history is cleared,
        /// configuration 1 is snapped in, and pairwise collision ignores are reapplied after
        /// base.Reset.
        /// </summary>
        public override void Reset()
        {
            ShadowDisplay.StopThread();

            base.Reset();

            if (!GameWorld.EnableDarkWorlds)
            {
                ball.IgnoreCollisionWith(GameWorld.player.body);
            }
            else
            {
                // Clearing stops backtracking from reaching states recorded before the reset.
                previousStates.Clear();
                // With the flag set, the next call both applies configuration 1's targets and
                // assigns them directly, so nothing fades in after a reset.
                isResetting = true;

                SetMirroredConfiguration(1);
                UpdateMirroredVariables();

                isResetting = false;

                // The vortex is set to leave the secondary key and the ball alone.
                // SetMirroredConfiguration separately decides whether it acts on the player.
                mirroredVortex.DisableDynamicBody(mirroredSecondaryKey);
                mirroredVortex.DisableDynamicBody(ball);

                mirroredButton.IgnoreCollisionWith(mirroredSecondaryKey.body);
                buttonHelperPlatform.IgnoreCollisionWith(mirroredSecondaryKey.body);

                buttonHelperPlatform.IgnoreCollisionWith(ball.body);
                ball.IgnoreCollisionWith(mirroredSecondaryKey.body);

                ball.IgnoreCollisionWith(mirroredPrimaryKey.body);
                mirroredPrimaryKey.IgnoreCollisionWith(mirroredSecondaryKey.body);
            }

            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Mirrored layout order: reapply the configuration if backtracking just ended; otherwise
        /// check doors, ease transparencies and push a state; while backtracking, pop one instead.
        /// After base.Update the veil follows the controller's effect.
        /// </summary>
        public override void Update()
        {
            if (GameWorld.EnableDarkWorlds)
            {
                // Reapplies whatever MirroredModeConfiguration holds when backtracking ends, so
                // door, key, ball and collision flags match it again.
                if (TimeBacktracker.JustGotDone())
                {
                    SetMirroredConfiguration(MirroredModeConfiguration);
                }

                // Door checks and easing run only outside backtracking, so popped states are not
                // overwritten in the same frame.
                if (!TimeBacktracker.IsActive())
                {
                    UpdateMirroredConfigurationAndDoors();
                    UpdateMirroredVariables();
                }

                // One state is pushed per normal Update and one popped per backtracking Update.
                if (TimeBacktracker.IsActive())
                {
                    previousStates.PopAndSet();
                }
                else
                {
                    previousStates.Push();
                }
            }

            base.Update();

            if (GameWorld.EnableDarkWorlds)
            {
                // Lerp from 0.3 to 1 by the effect factor: factor 0 gives 0.3, 0.5 gives 0.65, and
                // 1 gives 1.
                veilCurtain.Transparency = MathHelper.Lerp(FadedOutTransparency, 1f, gravityPlaneController.effect.Factor);
            }
        }

        /// <summary>
        /// Eases every mirrored object one step toward its target. The veil target feeds the
        /// gravity controller's effect factor, which Update then turns into the veil's
        /// transparency.
        /// </summary>
        public void UpdateMirroredVariables()
        {
            // Recomputed on every call, so in configuration 2 the vortex fades in or out as the
            // button rises or is pressed, and it fades out in any other configuration.
            mirroredVortexTransparencyTarget = MirroredModeConfiguration == 2 && mirroredButton.ButtonIsUp() ? 1f : 0f;
            // Maps the ball's target from 0.3–1 onto 0.3333–1: a target of 0.3 gives (0) / 0.7 =
            // 0, so 0.3333; a target of 1 gives 1. The local is passed by ref only to satisfy the
            // signature.
            var mirroredDeathBallTransparencyTarget = MathHelper.Lerp(.3333f, 1f, (deathBallTransparencyTarget - FadedOutTransparency) / .7f);

            // The gravity effect factor is eased like a transparency, toward the veil target.
            UpdateTransparencyValue(ref gravityPlaneController.effect.Factor, ref veilTransparencyTarget);

            UpdateTransparencyValue(ref mirroredVortex.effect.Factor, ref mirroredVortexTransparencyTarget);

            UpdateTransparencyValue(ref mirroredPrimaryKey.ExternalTransparencyOverride, ref mirroredPrimaryKeyTransparencyTarget);
            // The chain shares the primary key's target so both fade together.
            UpdateTransparencyValue(ref mirroredChain.Transparency, ref mirroredPrimaryKeyTransparencyTarget);
            UpdateTransparencyValue(ref mirroredSecondaryKey.ExternalTransparencyOverride, ref mirroredSecondaryKeyTransparencyTarget);

            UpdateTransparencyValue(ref ball.Transparency, ref mirroredDeathBallTransparencyTarget);

            // The button uses the unmapped ball target, so it dims to 0.3 while the ball dims to
            // 0.3333.
            UpdateTransparencyValue(ref mirroredButton.Transparency, ref deathBallTransparencyTarget);

            UpdateTransparencyValue(ref goal.Transparency, ref goalTransparencyTarget);
            UpdateTransparencyValue(ref mirroredGoalA.Transparency, ref mirroredGoalATransparencyTarget);
            UpdateTransparencyValue(ref mirroredGoalB.Transparency, ref mirroredGoalBTransparencyTarget);
            UpdateTransparencyValue(ref mirroredGoalC.Transparency, ref mirroredGoalCTransparencyTarget);
            UpdateTransparencyValue(ref mirroredGoalD.Transparency, ref mirroredGoalDTransparencyTarget);
        }

        /// <summary>
        /// Exponential ease: each call closes 5% of the gap. Near the ends 0 and 1 it snaps
        /// exactly; intermediate targets such as 0.3 are only approached.
        /// </summary>
        void UpdateTransparencyValue(ref float transparency, ref float target)
        {
            // Reset path: jump straight to the target.
            if (isResetting)
            {
                transparency = target;
            }
            else
            {
                // Example: going from 0.3 toward 1, one step gives 0.335, and the gap shrinks as
                // 0.7 × 0.95^n.
                transparency = transparency*.95f + .05f*target;

                // That gap drops below 0.0001 after 173 steps, since ln(7000) / ln(1/0.95) is
                // about 172.6, so the value then becomes exactly 1.
                if (transparency > .9999f)
                {
                        transparency = 1;
                    }
                else if (transparency < .0001f)
                {
                        transparency = 0;
                    }
                }
            }

        /// <summary>
        /// First puts every object into the shared base state: no door opens, no key can be taken,
        /// the ball is harmless, the player passes through the button and helper, everything is
        /// dimmed, the veil is near 0, the controller is off and the vortex ignores the player. The
        /// chosen branch then enables its subset.
        /// </summary>
        void SetMirroredConfiguration(int newConfiguration)
        {
            // These resets must come before the branch so that leaving a configuration undoes what
            // it had turned on.
            mirroredVortex.DisableDynamicBody(GameWorld.player);

            gravityPlaneController.IsOn = false;

            mirroredPrimaryKey.CanBePickedUp = false;
            mirroredSecondaryKey.CanBePickedUp = false;

            ball.NeverKillPlayer = true;
            mirroredButton.IgnoreCollisionWith(GameWorld.player.body);
            buttonHelperPlatform.IgnoreCollisionWith(GameWorld.player.body);

            deathBallTransparencyTarget = FadedOutTransparency;
            mirroredVortexTransparencyTarget = 0;
            mirroredPrimaryKeyTransparencyTarget = FadedOutTransparency;
            mirroredSecondaryKeyTransparencyTarget = FadedOutTransparency;
            goalTransparencyTarget = FadedOutTransparency;
            veilTransparencyTarget = .0001f;
            mirroredGoalATransparencyTarget = FadedOutTransparency;
            mirroredGoalBTransparencyTarget = FadedOutTransparency;
            mirroredGoalCTransparencyTarget = FadedOutTransparency;
            mirroredGoalDTransparencyTarget = FadedOutTransparency;

            goal.CanDoorBeOpened = false;
            mirroredGoalA.CanDoorBeOpened = false;
            mirroredGoalB.CanDoorBeOpened = false;
            mirroredGoalC.CanDoorBeOpened = false;
            mirroredGoalD.CanDoorBeOpened = false;

            // Configuration 0 enables the exit door and doors B and C, and makes the secondary key
            // visible and collectable.
            if (newConfiguration == 0)
            {
                mirroredGoalBTransparencyTarget = 1;
                mirroredGoalCTransparencyTarget = 1;
                goalTransparencyTarget = 1;
                mirroredSecondaryKeyTransparencyTarget = 1;

                goal.CanDoorBeOpened = true;
                mirroredGoalB.CanDoorBeOpened = true;
                mirroredGoalC.CanDoorBeOpened = true;

                mirroredSecondaryKey.CanBePickedUp = true;
            }
            else if (newConfiguration == 1)
            {
                // Configuration 1 enables doors A and D and makes the ball solid to the player's
                // button path and deadly.
                mirroredGoalATransparencyTarget = 1f;
                mirroredGoalDTransparencyTarget = 1f;
                deathBallTransparencyTarget = 1;

                mirroredGoalA.CanDoorBeOpened = true;
                mirroredGoalD.CanDoorBeOpened = true;

                ball.NeverKillPlayer = false;
                mirroredButton.ResetCollisionWith(GameWorld.player.body);
                buttonHelperPlatform.ResetCollisionWith(GameWorld.player.body);
            }
            else if (newConfiguration == 2)
            {
                // Configuration 2 enables door A and the primary key and lets the vortex act on
                // the player. The vortex's visibility follows the button, as in
                // UpdateMirroredVariables.
                mirroredVortexTransparencyTarget = mirroredButton.ButtonIsUp() ? 1f : 0f;
                mirroredGoalATransparencyTarget = 1;
                mirroredPrimaryKeyTransparencyTarget = 1f;

                mirroredVortex.EnableDynamicBody(GameWorld.player);

                mirroredGoalA.CanDoorBeOpened = true;

                mirroredPrimaryKey.CanBePickedUp = true;
            }
            else
            {
                // Any other value is treated as configuration 3: only door B opens, the veil
                // target is fully on, and the gravity controller runs.
                veilTransparencyTarget = 1f;
                mirroredGoalBTransparencyTarget = 1f;
                mirroredGoalB.CanDoorBeOpened = true;

                gravityPlaneController.IsOn = true;
            }

            // Stored last, so the field already names the new configuration when the next Update
            // reads it.
            MirroredModeConfiguration = newConfiguration;
        }

        /// <summary>
        /// Transitions: from 0, door B leads to 1 and door C to 2; from 1, door A leads to 0 and
        /// door D to 3; from 2, door A leads to 0; from 3, door B leads to 1. The exit door is not
        /// watched here.
        /// </summary>
        void UpdateMirroredConfigurationAndDoors()
        {
            // Only doors enabled in the current configuration are checked. The else-if chains
            // allow at most one switch per call, with the first listed door winning.
            if (MirroredModeConfiguration == 0)
            {
                // The flag is cleared before switching so one opening triggers only a single
                // transition.
                if (mirroredGoalB.HasBeenOpened)
                {
                    mirroredGoalB.HasBeenOpened = false;
                    SetMirroredConfiguration(1);
                }
                else if (mirroredGoalC.HasBeenOpened)
                {
                    mirroredGoalC.HasBeenOpened = false;
                    SetMirroredConfiguration(2);
                }
            }
            else if (MirroredModeConfiguration == 1)
            {
                if (mirroredGoalA.HasBeenOpened)
                {
                    mirroredGoalA.HasBeenOpened = false;
                    SetMirroredConfiguration(0);
                }
                else if (mirroredGoalD.HasBeenOpened)
                {
                    mirroredGoalD.HasBeenOpened = false;
                    SetMirroredConfiguration(3);
                }
            }
            else if (MirroredModeConfiguration == 2)
            {
                if (mirroredGoalA.HasBeenOpened)
                {
                    mirroredGoalA.HasBeenOpened = false;
                    SetMirroredConfiguration(0);
                }
            }
            else if (MirroredModeConfiguration == 3)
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
