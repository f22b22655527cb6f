/*
 * Builds and runs one puzzle level in which the player and the death balls each start colliding
 * with one of three groups of hand-traced platforms (left, right, horizontal) and ignoring the
 * other two. The constructor fixes the build order: camera cinematics, goal, spawn point, static
 * platforms, dynamic bodies, then regions and scenery, each step reading fields set by an earlier
 * one, then Reset. Reset assigns each moving body its starting group and ignore lists. Update
 * reads that shared state every frame to switch regions, push bodies, detect a lost ball, set
 * NeverKillPlayer and ease the rotation speed cap.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using TheBridge;
using TheBridge.Rendering;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Platforms;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Clock;
using TheBridge.Audio.Enums;
using TheBridge.Audio;
using TheBridge.Cameras;
using TheBridge.Input.Enums;
using TheBridge.Screens;
using TheBridge.Levels;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;

namespace TheBridge.Levels
{
    /// <summary>
    /// Every variant check in this class reads GameWorld.EnableDarkWorlds, so one class lays out
    /// two versions of the level. The dark-world version moves the block, the main ball, the spawn
    /// and the camera frames, adds ball2, a second button and a second key block, and rotates the
    /// camera by PiOver2. Fields keep the bodies, lists and regions that Reset and Update still
    /// need after construction.
    /// </summary>
    class World4Level6 : LevelBase
    {
        /// <summary>
        /// Tall outline spanning x 289 to 438. It is kept in a field so the left caged ball can be
        /// told to ignore it. It is in none of the three group lists, so Reset's per-group
        /// collision changes never reach it.
        /// </summary>
        PhysicalBody leftPermablock;
        /// <summary>
        /// Right-side counterpart of leftPermablock, spanning x 1389 to 1538. It is also in no
        /// group list and is used only so the right caged ball ignores it.
        /// </summary>
        PhysicalBody rightPermablock;
        /// <summary>
        /// Outline directly above rightPermablock. Unlike rightPermablock, it is also a member of
        /// horizontalPlatforms. The right caged ball is told to ignore it as well.
        /// </summary>
        PhysicalBody rightPermablockTop;
        /// <summary>
        /// Two 6-by-1 boxes at x 899.0768, at y 1162.88 and 1371.08, one above and one below the
        /// block's row at y 1266.897. Reset makes the player, ball and ball2 ignore both, and both
        /// caged balls ignore them too. The block is never told to ignore them.
        /// </summary>
        Platform blockHuggerTop, blockHuggerBottom;
        /// <summary>
        /// Overlay image whose depth Update switches every frame. It is 0.92499 when a dynamic body
        /// near (883, 847) ignores the left group, and 0.4001 otherwise.
        /// </summary>
        SingleImageScenery horizontalCoverup;
        /// <summary>
        /// The three platform groups. A body is put on one group by calling ResetCollisionWith on
        /// that group's members and IgnoreCollisionWith on its anti list. Update tests which group
        /// a body is on only through element [0] of a group, so each list must stay non-empty and
        /// its first entry must be set up like the rest.
        /// </summary>
        List<PhysicalBody> leftPlatforms;
        List<PhysicalBody> rightPlatforms;
        List<PhysicalBody> horizontalPlatforms;
        /// <summary>
        /// Each anti list is the union of the other two groups, filled at the end of
        /// AddStaticPlatforms. antiLeft holds the right and horizontal groups (3 + 4 = 7 bodies),
        /// antiRight holds left and horizontal (4 + 4 = 8), and antiHorizontal holds left and right
        /// (4 + 3 = 7).
        /// </summary>
        List<PhysicalBody> antiLeftPlatforms;
        List<PhysicalBody> antiRightPlatforms;
        List<PhysicalBody> antiHorizontalPlatforms;
        /// <summary>
        /// Two left-group trigger regions, both at (780, 1162) and differing only in depth. Update
        /// sets NeverDetectObjects on each from the block's x: blockLeftETRs are used while the
        /// block is far left, and antiBlockLeftETRs once it is at or past x 1083.
        /// </summary>
        List<EscherianTriggerRegion> blockLeftETRs;
        List<EscherianTriggerRegion> antiBlockLeftETRs;
        /// <summary>
        /// A 148-by-30 box centred at (888, 1267), in the block's row. AddNonStaticBlocks makes it
        /// ignore the block. It belongs to no group list.
        /// </summary>
        Platform intermediateShadowHelperBlock;
        /// <summary>
        /// Sliding block. It starts at x 688.015 in the normal variant or 1088.985 in dark worlds,
        /// always at y 1266.897. Update reads its x to choose shadow regions, trigger regions, ball
        /// forces, rotation caps and pushes.
        /// </summary>
        Block block;
        /// <summary>
        /// ball always exists. ball2 is created only in dark worlds and otherwise stays null. For
        /// that reason Reset checks ball2 for null, and Update touches ball2 directly only inside
        /// its dark-world branch.
        /// </summary>
        DeathBall ball, ball2;
        /// <summary>
        /// Death balls used by the lose check, the NeverKillPlayer rules and the top retention
        /// switch. The two caged balls made later in AddNonStaticBlocks are never added here, so
        /// those Update rules skip them.
        /// </summary>
        List<DeathBall> balls;
        /// <summary>
        /// Eight bars forming two cages, one around each caged ball. Reset makes the player, block,
        /// ball and ball2 ignore every bar. Among the bodies created here, that leaves only the
        /// caged balls colliding with them.
        /// </summary>
        List<PhysicalBody> miniMenaceHelpers;
        /// <summary>
        /// Shadow-ignore trigger at (770, 1414), built with rightPlatforms. Update turns it on
        /// while the block's x is below 1080 and off otherwise.
        /// </summary>
        ShadowIgnoreTriggerRegion sirWhenBlockIsRight;
        /// <summary>
        /// Retention region at (871, 301), near the goal. Update re-enables it every frame, then
        /// disables it while any ball in balls has y below 515.
        /// </summary>
        PlayerRetentionRegion topPRR;
        /// <summary>
        /// Kept so the buttons in AddNonStaticBlocks can bind to its GoalLocks entries. For that
        /// reason AddGoal must run before AddNonStaticBlocks.
        /// </summary>
        Goal goal;
        /// <summary>
        /// Builds the whole level, bracketed by ShadowDisplay.StopThread and ResumeThread as Reset
        /// is. An exception between the two calls would skip the resume. The base call receives
        /// 0.0075, which equals the uncapped rotation speed target in Update. It also receives
        /// gravity (1, 0) in dark worlds or (0, 1) otherwise, matching the PiOver2 camera rotation
        /// used for dark-world frames.
        /// </summary>
        public World4Level6()
            : base(LevelTitle.World4Level6, 0.0075f, GameWorld.EnableDarkWorlds ? new Vector2(1f, 0f) : new Vector2(0f, 1f))
        {
            // Stops the shadow thread before any body or shadow is created. ResumeThread is the
            // constructor's last call.
            ShadowDisplay.StopThread();
            FarseerPhysics.Settings.MakeBasicPhysics();
            Loader.LoadWhite();

            // The camera is built on this centre, and the last cinematic frame of both variants
            // returns to it, so the intro ends where the normal view begins.
            Vector2 levelCenter = new Vector2(810f, 940f);
            camera = new GameCamera(levelCenter, 1335f);
            // Normal-world intro. The frames stop on the ball's start (1202.253, 1574.033), the
            // block's start (688.015, 1266.897), the goal (922, 295) and the player spawn
            // (599.9542, 1565.219), then pull back to levelCenter at 0.53932595. Each stop's
            // position is added at least twice in a row.
            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(1202.253f, 1574.033f), 0f, 2.5f, 0);
                camera.cinematics.Add(new Vector2(1202.253f, 1574.033f), 0f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(688.015f, 1266.897f), 0f, 2f, 1.2f);
                camera.cinematics.Add(new Vector2(688.015f, 1266.897f), 0f, 2f, 1f);
                camera.cinematics.Add(new Vector2(922f, 295f), 0f, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(922f, 295f), 0f, 2.5f, 0.7f);
                // Count is read before the next Add, so DoorUnlockFrame becomes the index of the
                // frame added next. Six frames precede it, giving 6: the third frame on the goal.
                // Inserting or removing a frame above this assignment shifts which frame that is.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(922f, 295f), 0f, 2.5f, 0.5f);
                camera.cinematics.Add(new Vector2(599.9542f, 1565.219f), 0f, 2.5f, 1.25f);
                camera.cinematics.Add(levelCenter, 0f, 0.53932595f, 1.5f);
            }
            else
            {
                // Dark-world intro, with every frame at rotation PiOver2. It stops on the ball's
                // dark start (1082.988, 1525.227), the first button at (472, 1620), ball2's start
                // (470.9402, 839.0824), the goal, and the dark spawn (493.2201, 233.8591), ending
                // on levelCenter.
                camera.cinematics.Add(new Vector2(1082.988f, 1525.227f), MathHelper.PiOver2, 2.5f, 0);
                camera.cinematics.Add(new Vector2(1082.988f, 1525.227f), MathHelper.PiOver2, 2.5f, 1.5f);
                camera.cinematics.Add(new Vector2(472f, 1620f), MathHelper.PiOver2, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(472f, 1620f), MathHelper.PiOver2, 2.5f, 0.8f);
                camera.cinematics.Add(new Vector2(470.9402f, 839.0824f), MathHelper.PiOver2, 2.5f, 0.8f);
                camera.cinematics.Add(new Vector2(470.9402f, 839.0824f), MathHelper.PiOver2, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(922f, 295f), MathHelper.PiOver2, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(922f, 295f), MathHelper.PiOver2, 2.5f, 0.4f);
                // Eight frames precede this assignment, so DoorUnlockFrame is 8. As in the normal
                // variant, that is the index of the goal frame added next.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(922f, 295f), MathHelper.PiOver2, 2.5f, 1.5f);
                camera.cinematics.Add(new Vector2(493.2201f, 233.8591f), MathHelper.PiOver2, 2.5f, 0.8f);
                camera.cinematics.Add(levelCenter, MathHelper.PiOver2, 0.53932595f, 1.5f);
            }
            // Run is called only after every frame and DoorUnlockFrame have been set.
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundSea);

            // The order matters. AddGoal comes first because AddNonStaticBlocks reads
            // goal.GoalLocks. AddStaticPlatforms precedes AddNonStaticBlocks because the block and
            // caged balls are made to ignore the helper box, the permablocks and the huggers.
            // AddAdditionalLevelObjects comes last: it builds regions from the group lists, passes
            // ball or block to the gravity controller, and scans PhysicalBodies for static bodies.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            // Reset runs only once block, ball, ball2 and every list exist, because it reads all
            // of them to apply the starting collision groups.
            Reset();

            // The song is loaded under the name "Water Prelude" and then played by that same name,
            // so the two strings must match.
            GameWorld.audioManager.LoadSong("Water Prelude", "Music\\Water Prelude");
            GameWorld.audioManager.SongPlay("Water Prelude", true);
            ShadowDisplay.ResumeThread();
        }
        /// <summary>
        /// Adds the exit at (922, 295) with rotation π, the position the cinematics pause on. The
        /// door image, the argument passed as !EnableDarkWorlds, and the value 2 or 1 all depend on
        /// the variant. Dark worlds also gets a second button indexing GoalLocks[1], so the 2 and
        /// that button belong together.
        /// </summary>
        public override void AddGoal()
        {
            base.AddGoal();
            LevelObjects.Add(goal = new Goal(this,
                                             new Vector2(922f, 295f),
                                             (float)Math.PI,
                                             0.1f,
                                             LevelManager.GetNextLevel(levelTitle),
                                             GameWorld.EnableDarkWorlds ? ImageType.W5Door : ImageType.W4Door,
                                             false,
                                             !GameWorld.EnableDarkWorlds,
                                             GameWorld.EnableDarkWorlds ? 2 : 1,
                                             new Vector2(-8f, 24f)));
        }
        /// <summary>
        /// Creates the block and its two shadows, the main ball, ball2 in dark worlds, two caged
        /// balls that never kill the player, and the lock buttons. It relies on AddStaticPlatforms
        /// having set the helper box, both permablocks, rightPermablockTop and the huggers, and on
        /// AddGoal having set goal.
        /// </summary>
        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();
            // The block starts at the variant's end of its row. It is on GravityPlane.Normal in
            // dark worlds and PlaneA otherwise, and the GravityPlaneController added later
            // receives the block only in the PlaneA case.
            DynamicBodies.Add(block = new Block(this,
                                                0.82f,
                                                GameWorld.EnableDarkWorlds ? new Vector2(1088.985f, 1266.897f) : new Vector2(688.015f, 1266.897f),
                                                0.00f,
                                                ImageType.W4LDBlockCollide,
                                                ImageType.Blank,
                                                GameWorld.EnableDarkWorlds ? GravityPlane.Normal : GravityPlane.PlaneA,
                                                new MovementSoundData(SoundType.WallMoving, SoundType.WallStop, 500f, 80f, 500f),
                                                0f,
                                                0f,
                                                0f,
                                                1f,
                                                Vector2.Zero,
                                                282f,
                                                new Color(170, 170, 170),
                                                0.81505f));
            // The expected smash direction is +x, the axis along which both block start positions,
            // 688.015 and 1088.985, lie at the same y.
            block.ExpectedSmashForceVector = new Vector2(1f, 0f);
            block.BlockBlueOverlay = ImageType.W4LDBlockBlue;
            // IgnoreETRs is set on the block only. No ball or the player gets it in this class.
            block.IgnoreETRs = true;
            // The two BlockShadow objects receive the block's two start positions in swapped
            // order, 1088.985 then 688.015 and the reverse. Each has its own pair of points, image
            // and depth, 0.81504 and 0.81502, just under the block's 0.81505.
            LevelObjects.Add(new BlockShadow(this,
                                             0.81504f,
                                             block,
                                             new Vector2(1088.985f, 1266.897f),
                                             new Vector2(688.015f, 1266.897f),
                                             new Vector2(1371f, 1413f),
                                             new Vector2(1371f, 1648f),
                                             ImageType.W4LDBlockShadow));
            LevelObjects.Add(new BlockShadow(this,
                                             0.81502f,
                                             block,
                                             new Vector2(688.015f, 1266.897f),
                                             new Vector2(1088.985f, 1266.897f),
                                             new Vector2(858f, 1417f),
                                             new Vector2(858f, 1417f),
                                             ImageType.W4LDBlockShadow2));
            // Fills 13 offsets by mapping i from -7 to 5 onto index i + 7. For example, i = -7
            // gives 0.109 * -7 * (36, 40) = (-27.468, -30.52) at index 0, and i = 5 gives (19.62,
            // 21.8) at index 12. The array must have at least 13 entries.
            for (int i = -7; i <= 5; i++)
                block.smashParticleOffsets[i + 7] = 0.109f * i * new Vector2(36f, 40f);
            block.DisregardShadowLayerDepthCalculation = true;
            block.UseThisLayerDepthForShadowsIfNoOtherPlatformFound = true;
            // The helper box and the block are set not to collide, so the box lying in the block's
            // row does not stop its slide.
            intermediateShadowHelperBlock.IgnoreCollisionWith(block.body);
            // Sets friction 1000.4 on each of the block's fixtures, not just the first.
            for (int i = 0; i < block.body.FixtureList.Count; i++)
                block.body.FixtureList[i].Friction = 1000.4f;
            // Only bodies added to balls take part in the lose check, NeverKillPlayer updates and
            // the top retention switch.
            balls = new List<DeathBall>();
            // The main ball is created at depth 0.6 on PlaneA in dark worlds, or at 0.5 on Normal
            // otherwise, on the first cinematic stop of its variant. Its last argument is
            // EnableDarkWorlds itself. Reset later overwrites its LayerDepth with 0.6 or 0.885.
            DynamicBodies.Add(ball = new DeathBall(this,
                                                   GameWorld.EnableDarkWorlds ? 0.6f : 0.5f,
                                                   GameWorld.EnableDarkWorlds ? new Vector2(1082.988f, 1525.227f) : new Vector2(1202.253f, 1574.033f),
                                                   0f,
                                                   GameWorld.EnableDarkWorlds ? GravityPlane.PlaneA : GravityPlane.Normal,
                                                   false,
                                                   GameWorld.EnableDarkWorlds));
            balls.Add(ball);
            if (GameWorld.EnableDarkWorlds)
            {
                // The blue overlay is switched on for the main ball only in dark worlds, the
                // variant in which it is created on PlaneA. The first caged ball, also on PlaneA,
                // gets it too.
                ball.UseBlueOverlay = true;
                // ball2 exists only here. Its depth 0.15 matches the 0.15 right outline and the
                // W4LDBackground5 images, and Reset later puts it on the horizontal group.
                DynamicBodies.Add(ball2 = new DeathBall(this,
                                                        0.15f,
                                                        new Vector2(470.9402f, 839.0824f),
                                                        -23.82376f,
                                                        GravityPlane.Normal,
                                                        true));
                balls.Add(ball2);
            }

            // First caged ball, centred at (363.5, 1382.5). That point is midway between the bars
            // at x 309 and 418 and between those at y 1217 and 1548. Its depth 0.8651 sits just
            // above the cage's 0.865. Because it never joins balls, its NeverKillPlayer = true is
            // not rewritten by Update.
            DeathBall db;
            DynamicBodies.Add(db = new DeathBall(this,
                                                 0.8651f,
                                                 new Vector2(363.5f, 1382.5f),
                                                 0f,
                                                 GravityPlane.PlaneA,
                                                 false,
                                                 false,
                                                 0.5f));
            db.drawOffset = Vector2.Zero;
            db.UseBlueOverlay = true;
            db.NeverKillPlayer = true;
            // This ball sits inside the space of leftPermablock and the two huggers, so it is told
            // to ignore those three bodies.
            leftPermablock.IgnoreCollisionWith(db.body);
            blockHuggerBottom.IgnoreCollisionWith(db.body);
            blockHuggerTop.IgnoreCollisionWith(db.body);
            // Second caged ball. Its normal position (1461, 1158) is midway between the bars at x
            // 1409 and 1513 and close to the 1158.5 midpoint of the bars at y 993 and 1324. In
            // dark worlds it starts at (1473.986, 1274.986). Its depth 0.9151 sits just above the
            // right cage's 0.915.
            DynamicBodies.Add(db = new DeathBall(this,
                                                 0.9151f,
                                                 GameWorld.EnableDarkWorlds
                                                    ? new Vector2(1473.986f, 1274.986f)
                                                    : new Vector2(1461f, 1158f),
                                                 0f,
                                                 GravityPlane.Normal,
                                                 true,
                                                 false,
                                                 0.5f));
            db.drawOffset = Vector2.Zero;
            db.NeverKillPlayer = true;
            // Like the first caged ball, it is told to ignore the platforms overlapping its cage:
            // both right permablocks and the two huggers.
            rightPermablock.IgnoreCollisionWith(db.body);
            rightPermablockTop.IgnoreCollisionWith(db.body);
            blockHuggerBottom.IgnoreCollisionWith(db.body);
            blockHuggerTop.IgnoreCollisionWith(db.body);

            // First button, at (472, 1620), the point the dark-world intro stops on. Its only
            // delegate is bound to goal.GoalLocks[0].
            LevelObjects.Add(new Button(this,
                                        0.21f,
                                        new ILevelActionDelegate[] { new GoalLockingDelegate(goal.GoalLocks[0]) },
                                        new Vector2(472f, 1620f),
                                        0f,
                                        ImageType.ButtonFront,
                                        ImageType.ButtonBack,
                                        ImageType.ButtonMiddle));
            // Second button, dark worlds only, bound to GoalLocks[1]. The goal was built with 2
            // rather than 1 in this mode, and the key block scenery at (1139, 1715) is also added
            // only then.
            if (GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(new Button(this,
                                            0.8151f,
                                            new ILevelActionDelegate[] { new GoalLockingDelegate(goal.GoalLocks[1]) },
                                            new Vector2(1110f, 1620f),
                                            0f,
                                            ImageType.ButtonFront,
                                            ImageType.ButtonBack,
                                            ImageType.ButtonMiddle));
            }
        }
        /// <summary>
        /// Builds the level geometry and files most of it into the left, right and horizontal
        /// groups. A platform's group comes from list membership, not from its shape. The huggers,
        /// permablocks, helper box and cage bars are kept for AddNonStaticBlocks and Reset, so this
        /// must run before both. It ends by deriving the anti lists.
        /// </summary>
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // Each list is newly created here, so a platform belongs to whichever lists it is
            // added to below and to no others.
            leftPlatforms = new List<PhysicalBody>();
            rightPlatforms = new List<PhysicalBody>();
            horizontalPlatforms = new List<PhysicalBody>();
            antiLeftPlatforms = new List<PhysicalBody>();
            antiRightPlatforms = new List<PhysicalBody>();
            antiHorizontalPlatforms = new List<PhysicalBody>();

            // The huggers use the centred 6-by-1 box shape with a real position and end with
            // false, true, where the traced outlines end with true, false.
            PhysicalBodies.Add(blockHuggerTop = new Platform(this, 0.00f, new Vector2(899.0768f, 1162.8821f), 0f, BoxStatic.Get(BoxType.box6by1), false, true));
            PhysicalBodies.Add(blockHuggerBottom = new Platform(this, 0.00f, new Vector2(899.0768f, 1371.082f), 0f, BoxStatic.Get(BoxType.box6by1), false, true));

            // p is reused so each platform can be added to PhysicalBodies and then filed into a
            // group on the next line.
            Platform p;
            // Like its neighbours, this outline gives vertices at level scale with a position of
            // only (0, -84). The helper box and cage bars instead give small centred vertices with
            // a full position. A new outline should follow the pattern of the platforms around it.
            // This outline becomes leftPlatforms[0], the body Update tests for the left group.
            PhysicalBodies.Add(p = new Platform(this, 0.207f,
                new Vector2(0f, -84f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(116f, 1761f),
                        new Vector2(689f, 1761f),
                        new Vector2(784f, 1761f),
                        new Vector2(819f, 1761f),
                        new Vector2(837f, 1761f),
                        new Vector2(848f, 1761f),
                        new Vector2(855f, 1761f),
                        new Vector2(860f, 1761f),
                        new Vector2(863f, 1761f),
                        new Vector2(866f, 1761f),
                        new Vector2(868f, 1761f),
                        new Vector2(870f, 1761f),
                        new Vector2(872f, 1761f),
                        new Vector2(874f, 1761f),
                        new Vector2(876f, 1761f),
                        new Vector2(878f, 1761f),
                        new Vector2(879f, 1763f),
                        new Vector2(867f, 1780f),
                        new Vector2(855f, 1794f),
                        new Vector2(832f, 1817f),
                        new Vector2(807f, 1838f),
                        new Vector2(778f, 1858f),
                        new Vector2(759f, 1869f),
                        new Vector2(732f, 1882f),
                        new Vector2(706f, 1892f),
                        new Vector2(679f, 1900f),
                        new Vector2(644f, 1907f),
                        new Vector2(616f, 1910f),
                        new Vector2(483f, 1910f),
                        new Vector2(460f, 1910f),
                        new Vector2(451f, 1910f),
                        new Vector2(447f, 1910f),
                        new Vector2(444f, 1910f),
                        new Vector2(442f, 1910f),
                        new Vector2(440f, 1910f),
                        new Vector2(439f, 1958f),
                        new Vector2(439f, 1963f),
                        new Vector2(439f, 1966f),
                        new Vector2(361f, 1967f),
                        new Vector2(302f, 1967f),
                        new Vector2(291f, 1967f),
                        new Vector2(287f, 1967f),
                        new Vector2(186f, 1915f),
                        new Vector2(180f, 1912f),
                        new Vector2(178f, 1911f),
                        new Vector2(171f, 1847f),
                        new Vector2(167f, 1815f),
                        new Vector2(165f, 1800f),
                        new Vector2(164f, 1793f),
                        new Vector2(164f, 1790f),
                        new Vector2(163f, 1786f),
                        new Vector2(122f, 1765f)
                    }),
                true,
                false));
            // This bottom-left floor outline is the first left-group member.
            leftPlatforms.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.207f,
                new Vector2(0f, -84f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(839f, 1411f),
                        new Vector2(951f, 1411f),
                        new Vector2(970f, 1411f),
                        new Vector2(977f, 1411f),
                        new Vector2(981f, 1411f),
                        new Vector2(984f, 1411f),
                        new Vector2(986f, 1411f),
                        new Vector2(988f, 1411f),
                        new Vector2(987f, 1438f),
                        new Vector2(983f, 1468f),
                        new Vector2(935f, 1648f),
                        new Vector2(925f, 1679f),
                        new Vector2(916f, 1701f),
                        new Vector2(903f, 1727f),
                        new Vector2(891f, 1747f),
                        new Vector2(880f, 1763f),
                        new Vector2(872f, 1770f),
                        new Vector2(778f, 1770f),
                        new Vector2(762f, 1770f),
                        new Vector2(756f, 1770f),
                        new Vector2(753f, 1770f),
                        new Vector2(751f, 1770f),
                        new Vector2(749f, 1770f),
                        new Vector2(748f, 1767f),
                        new Vector2(819f, 1505f),
                        new Vector2(834f, 1449f),
                        new Vector2(838f, 1419f)
                    }),
                true,
                false));
            // Second left-group member, a 0.207 outline like the first.
            leftPlatforms.Add(p);
            // First right-group member, at depth 0.815. As rightPlatforms[0], it is the body
            // Update checks when asking whether the player or a ball ignores the right group. The
            // W4LDBackground9 image shares its 0.815 depth.
            PhysicalBodies.Add(p = new Platform(this, 0.815f,
                new Vector2(0f, 0f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(839f, 1327f),
                        new Vector2(951f, 1327f),
                        new Vector2(970f, 1327f),
                        new Vector2(978f, 1327f),
                        new Vector2(982f, 1327f),
                        new Vector2(985f, 1327f),
                        new Vector2(987f, 1327f),
                        new Vector2(992f, 1361f),
                        new Vector2(1046f, 1563f),
                        new Vector2(1061f, 1619f),
                        new Vector2(1068f, 1644f),
                        new Vector2(1071f, 1655f),
                        new Vector2(1072f, 1660f),
                        new Vector2(1074f, 1666f),
                        new Vector2(1075f, 1670f),
                        new Vector2(1076f, 1673f),
                        new Vector2(1076f, 1675f),
                        new Vector2(1078f, 1677f),
                        new Vector2(1397f, 1677f),
                        new Vector2(1450f, 1677f),
                        new Vector2(1470f, 1677f),
                        new Vector2(1480f, 1677f),
                        new Vector2(1486f, 1677f),
                        new Vector2(1490f, 1677f),
                        new Vector2(1493f, 1677f),
                        new Vector2(1495f, 1677f),
                        new Vector2(1497f, 1677f),
                        new Vector2(1499f, 1677f),
                        new Vector2(1501f, 1677f),
                        new Vector2(1503f, 1677f),
                        new Vector2(1498f, 1688f),
                        new Vector2(1481f, 1713f),
                        new Vector2(1468f, 1729f),
                        new Vector2(1454f, 1744f),
                        new Vector2(1434f, 1762f),
                        new Vector2(1414f, 1777f),
                        new Vector2(1393f, 1790f),
                        new Vector2(1367f, 1803f),
                        new Vector2(1337f, 1814f),
                        new Vector2(1310f, 1821f),
                        new Vector2(1284f, 1825f),
                        new Vector2(1240f, 1826f),
                        new Vector2(1214f, 1826f),
                        new Vector2(1190f, 1824f),
                        new Vector2(1161f, 1819f),
                        new Vector2(1124f, 1809f),
                        new Vector2(1095f, 1798f),
                        new Vector2(1070f, 1786f),
                        new Vector2(1038f, 1767f),
                        new Vector2(1011f, 1747f),
                        new Vector2(997f, 1735f),
                        new Vector2(974f, 1712f),
                        new Vector2(956f, 1691f),
                        new Vector2(938f, 1666f),
                        new Vector2(924f, 1643f),
                        new Vector2(911f, 1617f),
                        new Vector2(898f, 1584f),
                        new Vector2(846f, 1394f),
                        new Vector2(841f, 1364f),
                        new Vector2(839f, 1341f)
                    }),
                true,
                false));
            // Right group, first entry.
            rightPlatforms.Add(p);
            // First horizontal member, at depth 0.205. As horizontalPlatforms[0], it is the body
            // Update checks for the horizontal group, including when comparing ball and ball2.
            PhysicalBodies.Add(p = new Platform(this, 0.205f,
                new Vector2(0f, -85f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(364f, 911f),
                        new Vector2(420f, 911f),
                        new Vector2(430f, 911f),
                        new Vector2(434f, 911f),
                        new Vector2(436f, 911f),
                        new Vector2(438f, 911f),
                        new Vector2(438f, 1107f),
                        new Vector2(438f, 1140f),
                        new Vector2(438f, 1152f),
                        new Vector2(438f, 1158f),
                        new Vector2(438f, 1162f),
                        new Vector2(438f, 1165f),
                        new Vector2(438f, 1167f),
                        new Vector2(438f, 1169f),
                        new Vector2(436f, 1171f),
                        new Vector2(325f, 1171f),
                        new Vector2(306f, 1171f),
                        new Vector2(299f, 1171f),
                        new Vector2(295f, 1171f),
                        new Vector2(292f, 1171f),
                        new Vector2(289f, 1169f),
                        new Vector2(289f, 1104f),
                        new Vector2(291f, 1075f),
                        new Vector2(295f, 1049f),
                        new Vector2(301f, 1023f),
                        new Vector2(311f, 992f),
                        new Vector2(321f, 968f),
                        new Vector2(335f, 941f),
                        new Vector2(346f, 923f),
                        new Vector2(352f, 918f)
                    }),
                true,
                false));
            horizontalPlatforms.Add(p);
            // Assigned to both leftPermablock and p but added to no group list. It therefore also
            // stays out of every anti list.
            PhysicalBodies.Add(leftPermablock = p = new Platform(this, 0.205f,
                new Vector2(0f, -85f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(289f, 1162f),
                        new Vector2(401f, 1162f),
                        new Vector2(420f, 1162f),
                        new Vector2(427f, 1162f),
                        new Vector2(431f, 1162f),
                        new Vector2(434f, 1162f),
                        new Vector2(436f, 1162f),
                        new Vector2(438f, 1164f),
                        new Vector2(438f, 1619f),
                        new Vector2(438f, 1695f),
                        new Vector2(438f, 1724f),
                        new Vector2(438f, 1738f),
                        new Vector2(438f, 1747f),
                        new Vector2(438f, 1753f),
                        new Vector2(438f, 1757f),
                        new Vector2(438f, 1760f),
                        new Vector2(438f, 1763f),
                        new Vector2(438f, 1765f),
                        new Vector2(438f, 1767f),
                        new Vector2(438f, 1769f),
                        new Vector2(363f, 1770f),
                        new Vector2(325f, 1770f),
                        new Vector2(311f, 1770f),
                        new Vector2(304f, 1770f),
                        new Vector2(299f, 1770f),
                        new Vector2(296f, 1770f),
                        new Vector2(294f, 1770f),
                        new Vector2(292f, 1770f),
                        new Vector2(290f, 1770f),
                        new Vector2(289f, 1466f)
                    }),
                true,
                false));
            // Horizontal member at depth 0.20501, the same depth as the W4LDBackground6 and 6b
            // images.
            PhysicalBodies.Add(p = new Platform(this, 0.20501f,
                new Vector2(0f, 0f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(626f, 677f),
                        new Vector2(842f, 677f),
                        new Vector2(878f, 677f),
                        new Vector2(892f, 677f),
                        new Vector2(899f, 677f),
                        new Vector2(903f, 677f),
                        new Vector2(906f, 677f),
                        new Vector2(908f, 677f),
                        new Vector2(910f, 677f),
                        new Vector2(912f, 677f),
                        new Vector2(913f, 752f),
                        new Vector2(913f, 790f),
                        new Vector2(913f, 804f),
                        new Vector2(913f, 811f),
                        new Vector2(913f, 816f),
                        new Vector2(913f, 819f),
                        new Vector2(913f, 821f),
                        new Vector2(913f, 823f),
                        new Vector2(913f, 825f),
                        new Vector2(517f, 826f),
                        new Vector2(477f, 826f),
                        new Vector2(462f, 826f),
                        new Vector2(454f, 826f),
                        new Vector2(449f, 826f),
                        new Vector2(446f, 826f),
                        new Vector2(443f, 826f),
                        new Vector2(441f, 826f),
                        new Vector2(439f, 826f),
                        new Vector2(438f, 835f),
                        new Vector2(393f, 836f),
                        new Vector2(371f, 836f),
                        new Vector2(363f, 836f),
                        new Vector2(359f, 836f),
                        new Vector2(356f, 836f),
                        new Vector2(354f, 836f),
                        new Vector2(352f, 836f),
                        new Vector2(350f, 836f),
                        new Vector2(348f, 836f),
                        new Vector2(366f, 811f),
                        new Vector2(387f, 787f),
                        new Vector2(410f, 765f),
                        new Vector2(432f, 747f),
                        new Vector2(457f, 730f),
                        new Vector2(476f, 719f),
                        new Vector2(505f, 705f),
                        new Vector2(538f, 693f),
                        new Vector2(563f, 686f),
                        new Vector2(588f, 681f),
                        new Vector2(626f, 677f)
                    }),
                true,
                false));
            horizontalPlatforms.Add(p);
            // Horizontal member at depth 0.875, the depth of the W4LDBackground7 image.
            PhysicalBodies.Add(p = new Platform(this, 0.875f,
                new Vector2(0f, -85f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(906f, 762f),
                        new Vector2(1147f, 762f),
                        new Vector2(1208f, 762f),
                        new Vector2(1239f, 765f),
                        new Vector2(1272f, 772f),
                        new Vector2(1304f, 782f),
                        new Vector2(1331f, 793f),
                        new Vector2(1360f, 808f),
                        new Vector2(1388f, 826f),
                        new Vector2(1409f, 842f),
                        new Vector2(1428f, 859f),
                        new Vector2(1450f, 882f),
                        new Vector2(1464f, 899f),
                        new Vector2(1473f, 911f),
                        new Vector2(1476f, 916f),
                        new Vector2(1477f, 918f),
                        new Vector2(1479f, 920f),
                        new Vector2(1411f, 920f),
                        new Vector2(1399f, 920f),
                        new Vector2(1394f, 920f),
                        new Vector2(1391f, 920f),
                        new Vector2(1389f, 920f),
                        new Vector2(1389f, 912f),
                        new Vector2(1388f, 910f),
                        new Vector2(1027f, 910f),
                        new Vector2(936f, 910f),
                        new Vector2(912f, 910f),
                        new Vector2(905f, 908f),
                        new Vector2(904f, 834f)
                    }),
                true,
                false));
            horizontalPlatforms.Add(p);
            // Stored as rightPermablockTop and also added to horizontalPlatforms, so Reset's group
            // changes do reach it.
            PhysicalBodies.Add(p = new Platform(this, 0.81501f,
                new Vector2(0f, -85f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(1390f, 911f),
                        new Vector2(1451f, 911f),
                        new Vector2(1467f, 911f),
                        new Vector2(1473f, 914f),
                        new Vector2(1477f, 917f),
                        new Vector2(1491f, 939f),
                        new Vector2(1506f, 968f),
                        new Vector2(1516f, 992f),
                        new Vector2(1524f, 1016f),
                        new Vector2(1533f, 1054f),
                        new Vector2(1537f, 1084f),
                        new Vector2(1538f, 1128f),
                        new Vector2(1538f, 1150f),
                        new Vector2(1538f, 1159f),
                        new Vector2(1538f, 1163f),
                        new Vector2(1538f, 1166f),
                        new Vector2(1538f, 1168f),
                        new Vector2(1537f, 1170f),
                        new Vector2(1463f, 1171f),
                        new Vector2(1426f, 1171f),
                        new Vector2(1412f, 1171f),
                        new Vector2(1405f, 1171f),
                        new Vector2(1400f, 1171f),
                        new Vector2(1397f, 1171f),
                        new Vector2(1395f, 1171f),
                        new Vector2(1393f, 1171f),
                        new Vector2(1391f, 1171f),
                        new Vector2(1390f, 1041f)
                    }),
                true,
                false));
            rightPermablockTop = p;
            horizontalPlatforms.Add(p);
            // Like leftPermablock, rightPermablock joins no group list.
            PhysicalBodies.Add(rightPermablock = p = new Platform(this, 0.81501f,
                new Vector2(0f, -85f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(1391f, 1162f),
                        new Vector2(1502f, 1162f),
                        new Vector2(1521f, 1162f),
                        new Vector2(1528f, 1162f),
                        new Vector2(1532f, 1162f),
                        new Vector2(1535f, 1162f),
                        new Vector2(1538f, 1164f),
                        new Vector2(1538f, 1534f),
                        new Vector2(1538f, 1628f),
                        new Vector2(1538f, 1645f),
                        new Vector2(1535f, 1671f),
                        new Vector2(1529f, 1699f),
                        new Vector2(1521f, 1724f),
                        new Vector2(1515f, 1739f),
                        new Vector2(1507f, 1755f),
                        new Vector2(1503f, 1763f),
                        new Vector2(1500f, 1768f),
                        new Vector2(1499f, 1770f),
                        new Vector2(1416f, 1770f),
                        new Vector2(1402f, 1770f),
                        new Vector2(1396f, 1770f),
                        new Vector2(1393f, 1770f),
                        new Vector2(1391f, 1770f),
                        new Vector2(1389f, 1770f),
                        new Vector2(1389f, 1314f)
                    }),
                true,
                false));

            // The two 0.5501 outlines join the left group and share their depth with the
            // W4LDBackground4 image.
            PhysicalBodies.Add(p = new Platform(this, 0.5501f,
                new Vector2(0f, 0f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(585f, 425f),
                        new Vector2(697f, 425f),
                        new Vector2(716f, 425f),
                        new Vector2(723f, 425f),
                        new Vector2(727f, 425f),
                        new Vector2(730f, 425f),
                        new Vector2(732f, 425f),
                        new Vector2(734f, 425f),
                        new Vector2(734f, 669f),
                        new Vector2(734f, 730f),
                        new Vector2(735f, 747f),
                        new Vector2(738f, 765f),
                        new Vector2(745f, 788f),
                        new Vector2(755f, 810f),
                        new Vector2(821f, 923f),
                        new Vector2(832f, 942f),
                        new Vector2(837f, 951f),
                        new Vector2(840f, 956f),
                        new Vector2(841f, 959f),
                        new Vector2(842f, 961f),
                        new Vector2(842f, 963f),
                        new Vector2(756f, 964f),
                        new Vector2(712f, 964f),
                        new Vector2(696f, 964f),
                        new Vector2(687f, 964f),
                        new Vector2(682f, 964f),
                        new Vector2(678f, 964f),
                        new Vector2(675f, 964f),
                        new Vector2(672f, 963f),
                        new Vector2(624f, 882f),
                        new Vector2(612f, 858f),
                        new Vector2(604f, 839f),
                        new Vector2(595f, 811f),
                        new Vector2(590f, 790f),
                        new Vector2(585f, 754f),
                        new Vector2(585f, 507f)
                    }),
                true,
                false));
            leftPlatforms.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.5501f,
                new Vector2(0f, 0f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(670f, 958f),
                        new Vector2(800f, 958f),
                        new Vector2(822f, 958f),
                        new Vector2(831f, 958f),
                        new Vector2(836f, 958f),
                        new Vector2(839f, 958f),
                        new Vector2(843f, 961f),
                        new Vector2(949, 1144f),
                        new Vector2(964f, 1175f),
                        new Vector2(975f, 1206f),
                        new Vector2(983f, 1239f),
                        new Vector2(986f, 1259f),
                        new Vector2(988f, 1282f),
                        new Vector2(988f, 1290f),
                        new Vector2(988f, 1293f),
                        new Vector2(988f, 1295f),
                        new Vector2(913f, 1296f),
                        new Vector2(875f, 1296f),
                        new Vector2(861f, 1296f),
                        new Vector2(853f, 1296f),
                        new Vector2(848f, 1296f),
                        new Vector2(845f, 1296f),
                        new Vector2(843f, 1296f),
                        new Vector2(841f, 1296f),
                        new Vector2(839f, 1296f),
                        new Vector2(837f, 1274f),
                        new Vector2(832f, 1251f),
                        new Vector2(824f, 1229f),
                        new Vector2(671f, 963f)
                    }),
                true,
                false));
            leftPlatforms.Add(p);

            // Right-group outline at depth 0.15. ball2 and both W4LDBackground5 images share this
            // depth.
            PhysicalBodies.Add(p = new Platform(this, 0.15f,
                new Vector2(0f, 0f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(1093f, 425f),
                        new Vector2(1205f, 425f),
                        new Vector2(1224f, 425f),
                        new Vector2(1231f, 425f),
                        new Vector2(1235f, 425f),
                        new Vector2(1238f, 425f),
                        new Vector2(1240f, 425f),
                        new Vector2(1242f, 425f),
                        new Vector2(1242f, 680f),
                        new Vector2(1242f, 745f),
                        new Vector2(1240f, 772f),
                        new Vector2(1235f, 799f),
                        new Vector2(1223f, 839f),
                        new Vector2(1214f, 860f),
                        new Vector2(1183f, 917f),
                        new Vector2(1179f, 924f),
                        new Vector2(1175f, 927f),
                        new Vector2(1050f, 927f),
                        new Vector2(1029f, 927f),
                        new Vector2(1020f, 927f),
                        new Vector2(1016f, 927f),
                        new Vector2(1013f, 927f),
                        new Vector2(1011f, 927f),
                        new Vector2(1008f, 923f),
                        new Vector2(1014f, 909f),
                        new Vector2(1060f, 831f),
                        new Vector2(1072f, 810f),
                        new Vector2(1080f, 793f),
                        new Vector2(1087f, 773f),
                        new Vector2(1091f, 755f),
                        new Vector2(1093f, 737f),
                        new Vector2(1093f, 502f)
                    }),
                true,
                false));
            rightPlatforms.Add(p);
            // Right-group outline at depth 0.825. It is the third and last right member.
            PhysicalBodies.Add(p = new Platform(this, 0.825f,
                new Vector2(0f, 0f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(1024f, 905f),
                        new Vector2(1139f, 905f),
                        new Vector2(1168f, 905f),
                        new Vector2(1173f, 905f),
                        new Vector2(1177f, 907f),
                        new Vector2(1180f, 911f),
                        new Vector2(1181f, 917f),
                        new Vector2(1013f, 1209f),
                        new Vector2(1003f, 1229f),
                        new Vector2(995f, 1251f),
                        new Vector2(990f, 1274f),
                        new Vector2(989f, 1288f),
                        new Vector2(989f, 1292f),
                        new Vector2(988f, 1295f),
                        new Vector2(913f, 1296f),
                        new Vector2(875f, 1296f),
                        new Vector2(861f, 1296f),
                        new Vector2(854f, 1296f),
                        new Vector2(849f, 1296f),
                        new Vector2(846f, 1296f),
                        new Vector2(844f, 1296f),
                        new Vector2(842f, 1296f),
                        new Vector2(840f, 1296f),
                        new Vector2(839f, 1286f),
                        new Vector2(841f, 1259f),
                        new Vector2(846f, 1229f),
                        new Vector2(852f, 1206f),
                        new Vector2(863f, 1175f),
                        new Vector2(877f, 1146f),
                        new Vector2(984f, 961f),
                        new Vector2(1008f, 920f),
                        new Vector2(1013f, 911f),
                        new Vector2(1018f, 907f)
                    }),
                true,
                false));
            rightPlatforms.Add(p);

            // Top outline around the goal at depth 0.202, the depth of W4LDBackground3. It is
            // stored nowhere and joins no group, so Reset never changes any body's collision with
            // it.
            PhysicalBodies.Add(new Platform(this, 0.202f,
                new Vector2(0f, -92f),
                0f,
                new Vertices(new Vector2[] {
                        new Vector2(578f, 189f),
                        new Vector2(1074f, 189f),
                        new Vector2(1157f, 189f),
                        new Vector2(1188f, 189f),
                        new Vector2(1204f, 189f),
                        new Vector2(1214f, 189f),
                        new Vector2(1220f, 189f),
                        new Vector2(1225f, 189f),
                        new Vector2(1229f, 189f),
                        new Vector2(1232f, 189f),
                        new Vector2(1235f, 189f),
                        new Vector2(1237f, 189f),
                        new Vector2(1242f, 199f),
                        new Vector2(1242f, 222f),
                        new Vector2(1235f, 240f),
                        new Vector2(1232f, 253f),
                        new Vector2(1232f, 265f),
                        new Vector2(1234f, 275f),
                        new Vector2(1242f, 292f),
                        new Vector2(1242f, 462f),
                        new Vector2(1242f, 491f),
                        new Vector2(1242f, 502f),
                        new Vector2(1242f, 508f),
                        new Vector2(1242f, 511f),
                        new Vector2(1242f, 514f),
                        new Vector2(1242f, 516f),
                        new Vector2(1242f, 518f),
                        new Vector2(1130f, 518f),
                        new Vector2(1111f, 518f),
                        new Vector2(1104f, 518f),
                        new Vector2(1100f, 518f),
                        new Vector2(1097f, 518f),
                        new Vector2(1095f, 518f),
                        new Vector2(1093f, 518f),
                        new Vector2(1093f, 502f),
                        new Vector2(1090f, 482f),
                        new Vector2(1083f, 458f),
                        new Vector2(1076f, 441f),
                        new Vector2(1064f, 420f),
                        new Vector2(1053f, 405f),
                        new Vector2(1040f, 391f),
                        new Vector2(1023f, 376f),
                        new Vector2(1002f, 362f),
                        new Vector2(986f, 354f),
                        new Vector2(967f, 347f),
                        new Vector2(948f, 342f),
                        new Vector2(924f, 339f),
                        new Vector2(903f, 339f),
                        new Vector2(879f, 342f),
                        new Vector2(860f, 347f),
                        new Vector2(841f, 354f),
                        new Vector2(820f, 365f),
                        new Vector2(804f, 376f),
                        new Vector2(790f, 388f),
                        new Vector2(776f, 403f),
                        new Vector2(765f, 417f),
                        new Vector2(753f, 437f),
                        new Vector2(745f, 455f),
                        new Vector2(738f, 478f),
                        new Vector2(734f, 502f),
                        new Vector2(734f, 515f),
                        new Vector2(734f, 518f),
                        new Vector2(622f, 518f),
                        new Vector2(603f, 518f),
                        new Vector2(596f, 518f),
                        new Vector2(592f, 518f),
                        new Vector2(589f, 518f),
                        new Vector2(587f, 518f),
                        new Vector2(585f, 518f),
                        new Vector2(585f, 335f),
                        new Vector2(585f, 304f),
                        new Vector2(585f, 293f),
                        new Vector2(585f, 287f),
                        new Vector2(585f, 283f),
                        new Vector2(585f, 280f),
                        new Vector2(585f, 278f),
                        new Vector2(583f, 275f),
                        new Vector2(570f, 272f),
                        new Vector2(564f, 270f),
                        new Vector2(561f, 269f),
                        new Vector2(567f, 237f)
                    }),
                true,
                false));

            // Centred 148-by-30 box at (888, 1267). AddNonStaticBlocks sets it to ignore the
            // block.
            PhysicalBodies.Add(intermediateShadowHelperBlock = new Platform(this, 0.202f,
                                                                            new Vector2(888f, 1267f),
                                                                            0f,
                                                                            new Vertices(new Vector2[4] {
                                                                                new Vector2(-74f, -15f),
                                                                                new Vector2(74f, -15f),
                                                                                new Vector2(74f, 15f),
                                                                                new Vector2(-74f, 15)}),
                                                                            true,
                                                                            false));


            // smallSide is a 20-by-400 vertical bar and largeSide a 120-by-40 horizontal bar, both
            // centred on their position. The same two Vertices instances are passed to all eight
            // cage platforms.
            Vertices smallSide = new Vertices(new Vector2[4]
            {
                new Vector2(-10f, -200f),
                new Vector2(10f, -200f),
                new Vector2(10f, 200f),
                new Vector2(-10f, 200f)
            }),
            largeSide = new Vertices(new Vector2[4]
            {
                new Vector2(-60f, -20f),
                new Vector2(60f, -20f),
                new Vector2(60f, 20f),
                new Vector2(-60f, 20f)
            });

            // Left cage at depth 0.865: vertical bars at x 309 and 418, horizontal bars at y 1217
            // and 1548, around the first caged ball. Every bar also goes into miniMenaceHelpers so
            // Reset can make the other moving bodies ignore it.
            miniMenaceHelpers = new List<PhysicalBody>();
            PhysicalBodies.Add(p = new Platform(this, 0.865f, new Vector2(309f, 1381f), 0f, smallSide, false, false));
            miniMenaceHelpers.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.865f, new Vector2(418f, 1380f), 0f, smallSide, false, false));
            miniMenaceHelpers.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.865f, new Vector2(369f, 1217f), 0f, largeSide, false, false));
            miniMenaceHelpers.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.865f, new Vector2(368f, 1548f), 0f, largeSide, false, false));
            miniMenaceHelpers.Add(p);

            // Right cage at depth 0.915: vertical bars at x 1409 and 1513, horizontal bars at y
            // 993 and 1324, around the second caged ball.
            PhysicalBodies.Add(p = new Platform(this, 0.915f, new Vector2(1409f, 1182f), 0f, smallSide, false, false));
            miniMenaceHelpers.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.915f, new Vector2(1513f, 1180f), 0f, smallSide, false, false));
            miniMenaceHelpers.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.915f, new Vector2(1469f, 993f), 0f, largeSide, false, false));
            miniMenaceHelpers.Add(p);
            PhysicalBodies.Add(p = new Platform(this, 0.915f, new Vector2(1468f, 1324f), 0f, largeSide, false, false));
            miniMenaceHelpers.Add(p);

            // The anti lists are built only once all three groups are complete. A platform added
            // to a group after these loops would be missing from the other anti lists, and so from
            // Reset's ignore calls. Since each platform is in at most one group, no group shares a
            // body with its own anti list.
            for (int i = 0; i < leftPlatforms.Count; i++)
            {
                PhysicalBody pb = leftPlatforms[i];
                antiRightPlatforms.Add(pb);
                antiHorizontalPlatforms.Add(pb);
            }
            for (int i = 0; i < rightPlatforms.Count; i++)
            {
                PhysicalBody pb = rightPlatforms[i];
                antiLeftPlatforms.Add(pb);
                antiHorizontalPlatforms.Add(pb);
            }
            for (int i = 0; i < horizontalPlatforms.Count; i++)
            {
                PhysicalBody pb = horizontalPlatforms[i];
                antiLeftPlatforms.Add(pb);
                antiRightPlatforms.Add(pb);
            }
        }
        /// <summary>
        /// Adds scenery, trigger regions built from the group lists, two gravity inverters, the
        /// gravity plane control, rain, player retention, fall regions and shadow-ignore regions.
        /// It reads ball, block and the groups, so it runs after AddStaticPlatforms and
        /// AddNonStaticBlocks. The rain loop in the middle must stay after every PhysicalBodies
        /// addition it is meant to cover.
        /// </summary>
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // Offset added to the position of every W4LD image below, each drawn at scale
            // 0.71428573 (5/7). The key blocks and W4LDBlue use plain positions and scale 0.25
            // instead.
            Vector2 levelConnectionPosition = new Vector2(0f, -64f);

            // Image depths repeat platform depths. For example, 0.825 here matches the last right
            // outline, 0.5501 for W4LDBackground4 matches the two left outlines, and 0.815 for
            // W4LDBackground9 matches the first right outline.
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.825f,
                                                    ImageType.W4LDBackground1,
                                                    levelConnectionPosition + new Vector2(923f, 1144.75f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.899f,
                                                    ImageType.W4LDOverlay1,
                                                    levelConnectionPosition + new Vector2(1012.25f, 1178.75f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.55f,
                                                    ImageType.W4LDBackground2,
                                                    levelConnectionPosition + new Vector2(804f, 1148.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.65f,
                                                    ImageType.W4LDOverlay2,
                                                    levelConnectionPosition + new Vector2(840f, 1178.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.202f,
                                                    ImageType.W4LDBackground3,
                                                    levelConnectionPosition + new Vector2(887f, 292.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.9f,
                                                    ImageType.W4LDOverlay3,
                                                    levelConnectionPosition + new Vector2(923.25f, 286.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.5501f,
                                                    ImageType.W4LDBackground4,
                                                    levelConnectionPosition + new Vector2(609.5f, 716.75f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.803f,
                                                    ImageType.W4LDOverlay4,
                                                    levelConnectionPosition + new Vector2(724.75f, 746.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.15f,
                                                    ImageType.W4LDBackground5,
                                                    levelConnectionPosition + new Vector2(1083, 548.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.15f,
                                                    ImageType.W4LDBackground5b,
                                                    levelConnectionPosition + new Vector2(1013f, 941.75f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.865f,
                                                    ImageType.W4LDOverlay5,
                                                    levelConnectionPosition + new Vector2(1180.5f, 585.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.865f,
                                                    ImageType.W4LDOverlay5b,
                                                    levelConnectionPosition + new Vector2(1121f, 939.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.20501f,
                                                    ImageType.W4LDBackground6,
                                                    levelConnectionPosition + new Vector2(270f, 1489.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.20501f,
                                                    ImageType.W4LDBackground6b,
                                                    levelConnectionPosition + new Vector2(836.75f, 719f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.20502f,
                                                    ImageType.W4LDBackground6c,
                                                    levelConnectionPosition + new Vector2(395.5f, 945.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.865f,
                                                    ImageType.W4LDBackground6d,
                                                    levelConnectionPosition + new Vector2(366.75f, 1451f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.4f,
                                                    ImageType.W4LDOverlay6,
                                                    levelConnectionPosition + new Vector2(473.25f, 849.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.87501f,
                                                    ImageType.W4LDOverlay6b,
                                                    levelConnectionPosition + new Vector2(376f, 1351.5f),
                                                    0.00f,
                                                    0.71428573f));
            // Kept in horizontalCoverup because Update moves its depth between 0.92499 and 0.4001.
            // The 0.87501 given here applies only until the first Update.
            LevelObjects.Add(horizontalCoverup = new SingleImageScenery(this,
                                                    0.87501f,
                                                    ImageType.W4LDOverlay6c,
                                                    levelConnectionPosition + new Vector2(841.25f, 802.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.875f,
                                                    ImageType.W4LDBackground7,
                                                    levelConnectionPosition + new Vector2(1173.25f, 736.75f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.81501f,
                                                    ImageType.W4LDBackground7b,
                                                    levelConnectionPosition + new Vector2(1370.75f, 1306f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.915f,
                                                    ImageType.W4LDBackground7c,
                                                    levelConnectionPosition + new Vector2(1468.5f, 1232.5f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.925f,
                                                    ImageType.W4LDOverlay7,
                                                    levelConnectionPosition + new Vector2(1205.25f, 806.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.92501f,
                                                    ImageType.W4LDOverlay7b,
                                                    levelConnectionPosition + new Vector2(1475.75f, 1312.75f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.207f,
                                                    ImageType.W4LDBackground8,
                                                    levelConnectionPosition + new Vector2(721.5f, 1526.5f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.20502f,
                                                    ImageType.W4LDBackground8b,
                                                    levelConnectionPosition + new Vector2(202.75f, 1818.5f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.807f,
                                                    ImageType.W4LDOverlay8,
                                                    levelConnectionPosition + new Vector2(879.5f, 1548f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.80701f,
                                                    ImageType.W4LDOverlay8b,
                                                    levelConnectionPosition + new Vector2(511.75f, 1850.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.815f,
                                                    ImageType.W4LDBackground9,
                                                    levelConnectionPosition + new Vector2(1226.75f, 1711.5f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.81501f,
                                                    ImageType.W4LDBackground9b,
                                                    levelConnectionPosition + new Vector2(902.5f, 1533.25f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.901f,
                                                    ImageType.W4LDOverlay9,
                                                    levelConnectionPosition + new Vector2(969f, 1550f),
                                                    0.00f,
                                                    0.71428573f));
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.90101f,
                                                    ImageType.W4LDOverlay9b,
                                                    levelConnectionPosition + new Vector2(1233.5f, 1802.5f),
                                                    0.00f,
                                                    0.71428573f));
            // The key block at (504, 1715) is added in both variants. Its dark-world partner at
            // (1139, 1715) sits under the second button at x 1110.
            LevelObjects.Add(new SingleImageScenery(this,
                                                    0.930f,
                                                    ImageType.KeyBlock,
                                                    new Vector2(504f, 1715f),
                                                    0.00f,
                                                    0.25f));
            if (GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(new SingleImageScenery(this,
                                                        0.930f,
                                                        ImageType.KeyBlock,
                                                        new Vector2(1139f, 1715f),
                                                        0.00f,
                                                        0.25f));
            }

            // A 160-by-40 box, centred, shared by the four trigger regions that use it.
            Vertices radialAreaSidePlatform = new Vertices(new Vector2[]{
                new Vector2(-80f, -20f),
                new Vector2(80f, -20f),
                new Vector2(80f, 20f),
                new Vector2(-80f, 20f)
            });

            // Each region gets a shape, a position, a group, that group's anti list and a depth,
            // and several also take false, true. Some spots host more than one region: (1305, 898)
            // has horizontal at 0.87 and right at 0.6, (1024, 1245) has right and left at 0.2, and
            // (780, 1162) has right at 0.83 plus the two block-dependent left regions. Reset reads
            // AllRegions[9] by index, which rests on the order regions enter that list.
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(640f, 1040f), leftPlatforms, antiLeftPlatforms, 0.6f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1050f, 1370f), rightPlatforms, antiRightPlatforms, 0.6f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1090f, 1550f), rightPlatforms, antiRightPlatforms, 0.885f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1297f, 1373f), rightPlatforms, antiRightPlatforms, 0.8175f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1297f, 1077f), horizontalPlatforms, antiHorizontalPlatforms, 0.83f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(961f, 847f), horizontalPlatforms, antiHorizontalPlatforms, 0.885f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(783f, 847f), horizontalPlatforms, antiHorizontalPlatforms, 0.1505f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(480f, 1037f), horizontalPlatforms, antiHorizontalPlatforms, 0.15f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(480f, 1381f), leftPlatforms, antiLeftPlatforms, 0.3f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(690f, 1565f), leftPlatforms, antiLeftPlatforms, 0.6f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(770f, 302f), leftPlatforms, antiLeftPlatforms, 0.45f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(948f, 285f), rightPlatforms, antiRightPlatforms, 0.85f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1579f, 1429f), rightPlatforms, antiRightPlatforms, 0.8501f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1578f, 1009f), horizontalPlatforms, antiHorizontalPlatforms, 0.9001f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(931f, 565f), horizontalPlatforms, antiHorizontalPlatforms, 0.9001f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(753f, 565f), horizontalPlatforms, antiHorizontalPlatforms, 0.5f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(197f, 1051f), horizontalPlatforms, antiHorizontalPlatforms, 0.5f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(197f, 1495f), leftPlatforms, antiLeftPlatforms, 0.5f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1byp5), new Vector2(446f, 1174f), horizontalPlatforms, antiHorizontalPlatforms, 0.8201f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.boxp5byp5), new Vector2(580f, 1174f), leftPlatforms, antiLeftPlatforms, 0.8201f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1byp5), new Vector2(1010f, 1128f), leftPlatforms, antiLeftPlatforms, 0.45f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, radialAreaSidePlatform, new Vector2(1024f, 1205f), leftPlatforms, antiLeftPlatforms, 0.825f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1byp5), new Vector2(1033f, 1180f), rightPlatforms, antiRightPlatforms, 0.825f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1305f, 898f), horizontalPlatforms, antiHorizontalPlatforms, 0.87f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1305f, 898f), rightPlatforms, antiRightPlatforms, 0.6f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(810f, 1561f), rightPlatforms, antiRightPlatforms, 0.8175f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1007f, 1403f), leftPlatforms, antiLeftPlatforms, 0.2f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(780f, 1162f), rightPlatforms, antiRightPlatforms, 0.83f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1byp5), new Vector2(1297f, 1211f), horizontalPlatforms, antiHorizontalPlatforms, 0.83f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1byp5), new Vector2(1297f, 1146f), horizontalPlatforms, antiHorizontalPlatforms, 0.83f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1338f, 1083f), horizontalPlatforms, antiHorizontalPlatforms, 0.83f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.boxp5by1), new Vector2(1163f, 1163f), rightPlatforms, antiRightPlatforms, 0.83f));
            LevelObjects.Add(new EscherianTriggerRegion(this, radialAreaSidePlatform, new Vector2(1024f, 1245f), rightPlatforms, antiRightPlatforms, 0.2f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, radialAreaSidePlatform, new Vector2(1024f, 1245f), leftPlatforms, antiLeftPlatforms, 0.2f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, radialAreaSidePlatform, new Vector2(738f, 1299f), rightPlatforms, antiRightPlatforms, 0.83f, false, true));
            // The left-group regions at (780, 1162) differ only in depth, 0.8225 versus 0.6001.
            // They are added to LevelObjects like the others but also kept in lists, so Update can
            // switch NeverDetectObjects on one set and off the other.
            blockLeftETRs = new List<EscherianTriggerRegion>();
            antiBlockLeftETRs = new List<EscherianTriggerRegion>();
            EscherianTriggerRegion etr;
            blockLeftETRs.Add(etr = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(780f, 1162f), leftPlatforms, antiLeftPlatforms, 0.8225f, false, true));
            LevelObjects.Add(etr);
            antiBlockLeftETRs.Add(etr = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(780f, 1162f), leftPlatforms, antiLeftPlatforms, 0.6001f, false, true));
            LevelObjects.Add(etr);
            // firstGyroInvRegion spans 0.2π to 0.8π (PiOver4 * 0.8 is 0.2π) and 1.2π to 1.8π.
            // secondGyroInvRegion spans 0.7π to 1.3π and 1.7π to 2.3π, so its last span runs past
            // 2π.
            AngleRange firstGyroInvRegion = new AngleRange(),
                       secondGyroInvRegion = new AngleRange();
            firstGyroInvRegion.Add(MathHelper.PiOver4 * 0.8f, MathHelper.Pi * 0.8f);
            firstGyroInvRegion.Add(MathHelper.Pi * 1.2f, MathHelper.Pi * 1.8f);
            secondGyroInvRegion.Add(MathHelper.Pi * 0.7f, MathHelper.Pi * 1.3f);
            secondGyroInvRegion.Add(MathHelper.Pi * 1.7f, MathHelper.Pi * 2.3f);
            // Six-point area, 160 wide from y -200 to 0, then slanting out to a lower edge at y
            // 150 between x -5 and 155.
            Vertices firstGyroInvArea = new Vertices(new Vector2[6] { new Vector2(-80f, 0f),
                                                                      new Vector2(-80f, -200f),
                                                                      new Vector2(80f, -200f),
                                                                      new Vector2(80f, 0f),
                                                                      new Vector2(155f, 150f),
                                                                      new Vector2(-5f, 150f)});
            GravityInverterRegion gir;
            // First inverter, around (657, 719), with the hexagon area, firstGyroInvRegion, and
            // two points at depth 0.804. Its helper UI is turned off right after creation.
            LevelObjects.Add(gir = new GravityInverterRegion(this,
                                                               firstGyroInvArea,
                                                               new Vector2(657f, 719f),
                                                               new Vector2(670f, 707f),
                                                               0.5f,
                                                               0.15f,
                                                               firstGyroInvRegion,
                                                               new Vector2(670f, 597f),
                                                               0.804f,
                                                               new Vector2(713f, 858f),
                                                               0.804f,
                                                               0.28f,
                                                               false,
                                                               false,
                                                               false,
                                                               0f));
            gir.DrawHelperUI = false;
            // Five-point area, 460 wide from x -240, with the right end cut from (80, -80) to
            // (220, -10).
            Vertices secondGyroInvArea = new Vertices(new Vector2[5] { new Vector2(-240f, -80f),
                                                                       new Vector2(80f, -80f),
                                                                       new Vector2(220f, -10f),
                                                                       new Vector2(220f, 80f),
                                                                       new Vector2(-240f, 80f)});
            // Second inverter, around (1130, 723), with secondGyroInvRegion and two points at
            // depth 0.926. It passes one fewer argument than the first inverter, and its helper UI
            // is also turned off.
            LevelObjects.Add(gir = new GravityInverterRegion(this,
                                                    secondGyroInvArea,
                                                    new Vector2(1130f, 723f),
                                                    new Vector2(1137f, 712f),
                                                    0.85f,
                                                    0.6f,
                                                    secondGyroInvRegion,
                                                    new Vector2(1038f, 739f),
                                                    0.926f,
                                                    new Vector2(1280f, 738f),
                                                    0.926f,
                                                    0.28f,
                                                    false,
                                                    true));
            gir.DrawHelperUI = false;

            // The controller gets the main body that starts on PlaneA in the current variant: ball
            // in dark worlds, block otherwise. Its vector is (-1, 1) in dark worlds and (-1, 0)
            // otherwise. ball2 and the caged balls are not passed.
            LevelObjects.Add(new GravityPlaneController(this,
                                                        GameWorld.EnableDarkWorlds ? new Vector2(-1f, 1f) : new Vector2(-1f, 0f),
                                                        GravityPlane.PlaneA,
                                                        new DynamicBody[] { GameWorld.EnableDarkWorlds ? (DynamicBody)ball : block }));
            // Control region, a 3-by-0.5 box at (880, 474), with the W4LDBlue image drawn next to
            // it at (910, 480).
            LevelObjects.Add(new GravityPlaneControlRegion(this, BoxStatic.Get(BoxType.box3byp5), new Vector2(880f, 474f)));
            LevelObjects.Add(new SingleImageScenery(this, 0.917f, ImageType.W4LDBlue, new Vector2(910f, 480f), 0f, 0.25f));

            RaindropManager rdm;
            // Rain is tied to PlaneA and limited by a ContainingArea built from the rectangle
            // values 0, -100, 1700, 2100.
            LevelObjects.Add(rdm = new RaindropManager(this,
                                                       0.7f,
                                                       GravityPlane.PlaneA,
                                                       1.5f,
                                                       false,
                                                       new ContainingArea(new RectangleArea(0f, -100f, 1700f, 2100f))));
            // Registers every body in PhysicalBodies that is static when this loop runs. Bodies
            // added to PhysicalBodies later, and everything in DynamicBodies, are not registered.
            for (int i = 0; i < PhysicalBodies.Count; i++)
            {
                PhysicalBody pb = PhysicalBodies[i];
                if (pb.body.IsStatic)
                    rdm.AddBodyForRainCollision(pb.body);
            }

            PlayerRetentionRegion prr;
            // Kept in topPRR so Update can toggle it. It is a 3-by-1 box at (871, 301) with the
            // second point (896, 390), just below the goal at (922, 295).
            LevelObjects.Add(topPRR = new PlayerRetentionRegion(this,
                                                             BoxStatic.Get(BoxType.box3by1),
                                                             new Vector2(871f, 301f),
                                                             new Vector2(896f, 390f),
                                                             200f, 100000f, true));
            // The four side regions each take a group and set OnlyApplyOnOutside. The 6-by-6 boxes
            // at x 1707 and x 69 use horizontalPlatforms, the 6-by-3 at (1199, 1787) uses
            // rightPlatforms, and the 3-by-3 at (856, 1787) uses leftPlatforms.
            LevelObjects.Add(prr = new PlayerRetentionRegion(this,
                                                             BoxStatic.Get(BoxType.box6by6),
                                                             new Vector2(1707f, 430f),
                                                             new Vector2(1174f, 963f),
                                                             200f, 100000f, horizontalPlatforms, true));
            prr.OnlyApplyOnOutside = true;
            LevelObjects.Add(prr = new PlayerRetentionRegion(this,
                                                             BoxStatic.Get(BoxType.box6by6),
                                                             new Vector2(69f, 430f),
                                                             new Vector2(603f, 963f),
                                                             200f, 100000f, horizontalPlatforms, true));
            prr.OnlyApplyOnOutside = true;
            LevelObjects.Add(prr = new PlayerRetentionRegion(this,
                                                             BoxStatic.Get(BoxType.box6by3),
                                                             new Vector2(1199f, 1787f),
                                                             new Vector2(1258f, 1521f),
                                                             200f, 100000f, rightPlatforms, true));
            prr.OnlyApplyOnOutside = true;
            LevelObjects.Add(prr = new PlayerRetentionRegion(this,
                                                             BoxStatic.Get(BoxType.box3by3),
                                                             new Vector2(856f, 1787f),
                                                             new Vector2(589f, 1521f),
                                                             200f, 100000f, leftPlatforms, true));
            prr.OnlyApplyOnOutside = true;

            // Eight 15-by-15 regions placed on a 3-by-3 grid around fallToInfinityBox, spaced 2670
            // apart on both axes. The x offsets are -2208, 462 and 3132; the y offsets are -1105,
            // 1565 and 4235. The centre cell (462, 1565) is left empty.
            Vector2 fallToInfinityBox = BoxStatic.FromGridPosition(2.5f, -4f);
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(-2208f, -1105f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(462f, -1105f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(3132f, -1105f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(-2208f, 1565f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(3132f, 1565f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(-2208f, 4235f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(462f, 4235f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), fallToInfinityBox + new Vector2(3132f, 4235f)));

            // A 400-by-10 strip, centred, used for both shadow-ignore regions of the first
            // trigger.
            Vertices shadowIgnoreRegion = new Vertices(new Vector2[4] 
                                                       {
                                                           new Vector2(200f, -5f),
                                                           new Vector2(200f, 5f),
                                                           new Vector2(-200f, 5f),
                                                           new Vector2(-200f, -5f)
                                                       });

            // A 15-by-15 trigger at (797, 2603) holding two strips at y 1279. They sit at x 612
            // and 1161, outside the block's travel from 688.015 to 1088.985.
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this,
                                                           BoxStatic.Get(BoxType.box15by15),
                                                           new Vector2(797f, 2603f),
                                                           new ShadowIgnoreRegion[2]
                                                           {
                                                               new ShadowIgnoreRegion(this, shadowIgnoreRegion, new Vector2(612f, 1279f)),
                                                               new ShadowIgnoreRegion(this, shadowIgnoreRegion, new Vector2(1161f, 1279f)),
                                                           }));

            // A 3-by-3 trigger at (256, 1899) holding one 3-by-3 shadow-ignore region at (205,
            // 1917).
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this,
                                                           BoxStatic.Get(BoxType.box3by3),
                                                           new Vector2(256f, 1899f),
                                                           new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(205f, 1917f))));
            // The only shadow-ignore trigger given a group (rightPlatforms) and the one Update
            // switches. Its region is a 1-by-0.5 box at (882, 1274), near the helper box.
            LevelObjects.Add(sirWhenBlockIsRight = new ShadowIgnoreTriggerRegion(this,
                                                           BoxStatic.Get(BoxType.box1by1),
                                                           new Vector2(770f, 1414f),
                                                           new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1byp5), new Vector2(882f, 1274f)),
                                                           rightPlatforms));
        }
        /// <summary>
        /// Both spawn points are also the last cinematic stop before the pull-back. The dark spawn
        /// faces 3 * PiOver2, which is 3π/2.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            if (!GameWorld.EnableDarkWorlds)
            {
                PlayerStartPosition = new Vector2(599.9542f, 1565.219f);
                PlayerStartRotation = 0f;
            }
            else
            {
                PlayerStartPosition = new Vector2(493.2201f, 233.8591f);
                PlayerStartRotation = MathHelper.PiOver2 * 3f;
            }
        }
        /// <summary>
        /// Restores starting collisions after base.Reset, inside its own StopThread and
        /// ResumeThread pair. The player starts at depth 0.6 on the left group, ball on the right
        /// group, and in dark worlds ball2 on the horizontal group. Each pass pairs
        /// ResetCollisionWith on a group with IgnoreCollisionWith on its anti list, so every
        /// grouped platform is set either way whatever changed during play.
        /// </summary>
        public override void Reset()
        {
            ShadowDisplay.StopThread();
            base.Reset();
            GameWorld.player.LayerDepth = 0.6f;
            // Dark worlds only. The player's ContainingETR is taken from a fixed index in the
            // static AllRegions list, so it depends on how that list is ordered.
            if (GameWorld.EnableDarkWorlds)
                GameWorld.player.ContainingETR = EscherianTriggerRegion.AllRegions[9];
            // Overrides the depth the ball was created with: 0.6 in dark worlds, or 0.885 instead
            // of 0.5 otherwise.
            ball.LayerDepth = GameWorld.EnableDarkWorlds ? 0.6f : 0.885f;
            // The player is set to ignore ball, and ball the two huggers, on every reset.
            GameWorld.player.IgnoreCollisionWith(ball.body);
            ball.IgnoreCollisionWith(blockHuggerBottom.body);
            ball.IgnoreCollisionWith(blockHuggerTop.body);
            // The null check is what keeps the normal variant safe here, since ball2 is created
            // only in dark worlds.
            if (ball2 != null)
            {
                ball2.LayerDepth = 0.15f;
                GameWorld.player.IgnoreCollisionWith(ball2.body);
                ball2.IgnoreCollisionWith(blockHuggerBottom.body);
                ball2.IgnoreCollisionWith(blockHuggerTop.body);
            }
            // Normal variant: only ball's groups are set, putting it on the right group.
            if (!GameWorld.EnableDarkWorlds)
            {
                for (int i = 0; i < rightPlatforms.Count; i++)
                    ball.ResetCollisionWith(rightPlatforms[i].body);
                for (int i = 0; i < antiRightPlatforms.Count; i++)
                    ball.IgnoreCollisionWith(antiRightPlatforms[i].body);
            }
            else
            {
                // Dark branch: ball2 goes on the horizontal group and ball on the right group.
                // ball2 is used without a null check because this branch runs only when
                // AddNonStaticBlocks created it.
                for (int i = 0; i < horizontalPlatforms.Count; i++)
                    ball2.ResetCollisionWith(horizontalPlatforms[i].body);
                for (int i = 0; i < antiHorizontalPlatforms.Count; i++)
                    ball2.IgnoreCollisionWith(antiHorizontalPlatforms[i].body);
                for (int i = 0; i < rightPlatforms.Count; i++)
                    ball.ResetCollisionWith(rightPlatforms[i].body);
                for (int i = 0; i < antiRightPlatforms.Count; i++)
                    ball.IgnoreCollisionWith(antiRightPlatforms[i].body);
            }
            // The player ignores the huggers, then collides with the left group and ignores the
            // right and horizontal ones.
            GameWorld.player.IgnoreCollisionWith(blockHuggerBottom.body);
            GameWorld.player.IgnoreCollisionWith(blockHuggerTop.body);
            for (int i = 0; i < leftPlatforms.Count; i++)
                GameWorld.player.ResetCollisionWith(leftPlatforms[i].body);
            for (int i = 0; i < antiLeftPlatforms.Count; i++)
                GameWorld.player.IgnoreCollisionWith(antiLeftPlatforms[i].body);
            // Each cage bar is ignored by the player, the block, ball and, when present, ball2.
            for (int i = 0; i < miniMenaceHelpers.Count; i++)
            {
                PhysicalBody pb = miniMenaceHelpers[i];
                GameWorld.player.IgnoreCollisionWith(pb.body);
                block.IgnoreCollisionWith(pb.body);
                ball.IgnoreCollisionWith(pb.body);
                if (ball2 != null)
                    ball2.IgnoreCollisionWith(pb.body);
            }
            ShadowDisplay.ResumeThread();
        }
        /// <summary>
        /// Runs after base.Update each frame. In order it switches the shadow trigger and top
        /// retention region, applies block-dependent ball forces and trigger switching, runs the
        /// lose check, sets the coverup depth and NeverKillPlayer, sets ball2-versus-ball collision
        /// in dark worlds, computes and eases the rotation cap, and pushes the block. Group
        /// membership is tested by whether a body's first fixture ignores the first fixture of a
        /// group's first platform.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Recomputed every frame from the block's x. The normal start 688.015 turns it on; the
            // dark start 1088.985 turns it off.
            sirWhenBlockIsRight.IsOn = block.body.Position.X < 1080f;
            // Enabled by default every frame, then disabled as soon as any ball in balls has y
            // below 515. The break stops at the first such ball.
            topPRR.IsEnabled = true;
            for (int i = 0; i < balls.Count; i++)
            {
                if (balls[i].body.Position.Y < 515f)
                {
                    topPRR.IsEnabled = false;
                    break;
                }
            }

            // Applies only while the block's x is below 1083. Inside the loop, the local ball
            // hides the field; this.ball is the main ball. So a force on any listed ball left of x
            // 760 depends on the main ball being right of x 550.
            if (block.body.Position.X < 1083f)
            {
                for (int i = 0; i < balls.Count; i++)
                {
                    DeathBall ball = balls[i];
                    if (ball.body.Position.X < 760f)
                    {
                        if (this.ball.body.Position.X > 550f)
                        {
                            // Balls with y in (1256, 1286) get +5,000,000 on y, and those in
                            // (1200, 1256] get -25,000,000. For example, y 1270 takes the first
                            // branch, while y 1230 and y 1256 take the second. y 1286 fails the
                            // first test but passes the second, so it also gets -25,000,000.
                            // Outside 1200 to 1286 no force is applied.
                            if (ball.body.Position.Y > 1256 && ball.body.Position.Y < 1286)
                            {
                                ball.body.ApplyForce(new Vector2(0f, +5000000f));
                            }
                            else if (ball.body.Position.Y <= 1286 && ball.body.Position.Y > 1200)
                            {
                                ball.body.ApplyForce(new Vector2(0f, -25000000f));
                            }
                        }
                    }
                }
                // blockLeftETRs are enabled only once x drops below 1000, while antiBlockLeftETRs
                // are disabled whenever x is below 1083. Between 1000 and 1083, blockLeftETRs keep
                // the state they last had, so there it depends on which side the block came from.
                if (block.body.Position.X < 1000f)
                {
                    for (int i = 0; i < blockLeftETRs.Count; i++)
                        blockLeftETRs[i].NeverDetectObjects = false;
                }
                for (int i = 0; i < antiBlockLeftETRs.Count; i++)
                    antiBlockLeftETRs[i].NeverDetectObjects = true;
            }
            else
            {
                // At x 1083 or more the roles swap: the antiBlockLeft regions detect objects and
                // the blockLeft regions stop.
                for (int i = 0; i < antiBlockLeftETRs.Count; i++)
                    antiBlockLeftETRs[i].NeverDetectObjects = false;
                for (int i = 0; i < blockLeftETRs.Count; i++)
                    blockLeftETRs[i].NeverDetectObjects = true;
            }
            // The check is skipped while TimeBacktracker is active or the player is entering a
            // doorway.
            bool detectLoseCondition = (!TimeBacktracker.IsActive() && GameWorld.player.state != PlayerState.EnteringDoorway);
            if (detectLoseCondition)
            {
                for (int i = 0; i < balls.Count; i++)
                {
                    // The squared distance from the camera's AABB centre is compared with the
                    // squared bounding radius, avoiding a square root. A ball at exactly the
                    // radius already counts as out.
                    if (((balls[i].body.Position - camera.AABBCenter).LengthSquared() >= camera.BoundingCircleRadius * camera.BoundingCircleRadius))
                    {
                        // Each ball in balls found outside adds a LevelOverScreen with scenario
                        // DeathBallFallOff. The caged balls are not in balls, so they never
                        // trigger it.
                        LevelOverScreen.Scenerio = LevelResetScenerio.DeathBallFallOff;
                        GameWorld.screens.Add(new LevelOverScreen());
                    }
                }
            }

            // Looks for any dynamic body within 200 of (883, 847), that is, squared distance under
            // 40000, whose first fixture ignores leftPlatforms[0]. A body at (1000, 900) gives
            // 117² + 53² = 16498, which is inside. One match is enough and ends the search.
            bool anyPlatformsOverlapping = false;
            for (int i = 0; i < DynamicBodies.Count; i++)
            {
                PhysicalBody pb = DynamicBodies[i];
                if ((pb.body.Position - new Vector2(883f, 847f)).LengthSquared() < 200 * 200)
                {
                    if (pb.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(leftPlatforms[0].body.FixtureList[0]))
                    {
                        anyPlatformsOverlapping = true;
                        break;
                    }
                }
            }
            horizontalCoverup.LayerDepth = anyPlatformsOverlapping ? 0.92499f : 0.4001f;

            // Normal variant. NeverKillPlayer is rewritten for each ball in balls every frame, so
            // no earlier value persists. It is true only when the player is not inverted and
            // either of two cases holds. In the first, the player has y between 1000 and 1650 and
            // x between 715 and 955 (both exclusive), does not ignore the right group, and the
            // ball does not ignore the left group. In the second, the player has y below 710 and
            // does not ignore the horizontal group.
            if (!GameWorld.EnableDarkWorlds)
            {
                for (int i = 0; i < balls.Count; i++)
                {
                    DeathBall db = balls[i];
                    db.NeverKillPlayer = (!GameWorld.player.body.Inverted
                                        && ((Math.Abs(GameWorld.player.body.Position.Y - 1325f) < 325f && Math.Abs(GameWorld.player.body.Position.X - 835f) < 120f && !GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightPlatforms[0].body.FixtureList[0]) && !db.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(leftPlatforms[0].body.FixtureList[0]))
                                        || (GameWorld.player.body.Position.Y < 710 && !GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontalPlatforms[0].body.FixtureList[0]))));
                }
            }
            else
            {
                // Dark variant. The same two cases apply without the inverted test, plus a third.
                // In it, the player is within 150 of (547.6198, 874.7115) or (1228.012, 882.1967),
                // does not ignore the right group or does not ignore the left group, and the ball
                // does not ignore the horizontal group.
                for (int i = 0; i < balls.Count; i++)
                {
                    DeathBall db = balls[i];
                    db.NeverKillPlayer = (Math.Abs(GameWorld.player.body.Position.Y - 1325f) < 325f && Math.Abs(GameWorld.player.body.Position.X - 835f) < 120f && !GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightPlatforms[0].body.FixtureList[0]) && !db.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(leftPlatforms[0].body.FixtureList[0]))
                                         || ((GameWorld.player.body.Position.Y < 710 && !GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontalPlatforms[0].body.FixtureList[0])))
                                         || (((GameWorld.player.body.Position - new Vector2(547.6198f, 874.7115f)).LengthSquared() < 150 * 150 || (GameWorld.player.body.Position - new Vector2(1228.012f, 882.1967f)).LengthSquared() < 150 * 150) && (!GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightPlatforms[0].body.FixtureList[0]) || !GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(leftPlatforms[0].body.FixtureList[0])) && !db.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontalPlatforms[0].body.FixtureList[0]));
                }
                // Because && binds tighter than ||, the test is: both balls have y below 960, or
                // either ball has x strictly between 501 and 1277. When it holds and exactly one
                // of the two ignores horizontalPlatforms[0], ball2 ignores ball. In every other
                // case their collision is reset each frame.
                bool ball2OnSameLevelAsBall = true;
                if (ball.body.Position.Y < 960f && ball2.body.Position.Y < 960f || (ball.body.Position.X > 501f && ball.body.Position.X < 1277f || ball2.body.Position.X > 501f && ball2.body.Position.X < 1277f))
                {
                    if (ball.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontalPlatforms[0].body.FixtureList[0]) != ball2.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontalPlatforms[0].body.FixtureList[0]))
                        ball2OnSameLevelAsBall = false;
                }
                if (ball2OnSameLevelAsBall)
                    ball2.ResetCollisionWith(ball.body);
                else ball2.IgnoreCollisionWith(ball.body);
            }

            // The target starts at 0.0075 every frame and is only ever lowered, either through
            // Math.Min or by setting 0, the lowest value used. The tightest matching rule
            // therefore wins.
            float rotationSpeedCap = 0.0075f;
            // Left-part rules. They apply when the player has x below 1045 with y below 1000, or x
            // below 1000 with y at least 1000, and does not ignore the right group.
            if (GameWorld.player.body.Position.X < 1045f && GameWorld.player.body.Position.Y < 1000f || ((GameWorld.player.body.Position.X < 1000f && GameWorld.player.body.Position.Y >= 1000f)))
            {
                if (!GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightPlatforms[0].body.FixtureList[0]))
                {
                    // This test holds whenever the block's x is above 1020 or the player's y is
                    // above 1160, since any y above 1267 is also above 1160. Then LeftTrigger
                    // above 0.3, with AverageVector within π/4 (PiOver2 * 0.5) of (0, 1), caps the
                    // target at 0.0015.
                    if (block.body.Position.X > 1020f || (GameWorld.player.body.Position.Y > 1267f || GameWorld.player.body.Position.Y > 1160f))
                    {
                        if (GameWorld.controller.Contains(ActionType.LeftTrigger) > 0.3f
                            && RotationHelper.AngleDifference(GameWorld.player.AverageVector, new Vector2(0f, 1f)) < MathHelper.PiOver2 * 0.5f)
                        {
                            rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0015f);
                        }
                    }
                    // With the block past x 1020 or the player's y below 1160, the player's y
                    // above 670, RightTrigger above 0.3, and AverageVector within 1.0471714
                    // radians (just under π/3) of (0, -1): the target becomes 0.0015 when y is
                    // above 1290 and 0 otherwise.
                    if (block.body.Position.X > 1020f || GameWorld.player.body.Position.Y < 1160f)
                    {
                        if (GameWorld.player.body.Position.Y > 670f
                           && GameWorld.controller.Contains(ActionType.RightTrigger) > 0.3f
                           && RotationHelper.AngleDifference(GameWorld.player.AverageVector, new Vector2(0f, -1f)) < 1.0471714f)
                        {
                            if (GameWorld.player.body.Position.Y > 1290f)
                                rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0015f);
                            else rotationSpeedCap = 0f;
                        }
                    }
                }
            }
            else if (GameWorld.player.body.Position.X > 1200f)
            {
                // Reached only when the left-part test failed. A player with x above 1200 and y
                // below 600, holding RightTrigger above 0.3, caps the target at 0.0015.
                if (GameWorld.player.body.Position.Y < 600f
                 && GameWorld.controller.Contains(ActionType.RightTrigger) > 0.3f)
                    rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0015f);
            }
            // Mirror rules for the right part: x above 618 with y below 1000, or x above 824 with
            // y at least 1000, while the player does not ignore the left group. The triggers swap
            // and the block tests use x below 785. Unlike the left part, the first block test here
            // accepts y above 1267 or below 1160 and excludes 1160 to 1267.
            if (GameWorld.player.body.Position.X > 618f && GameWorld.player.body.Position.Y < 1000f || ((GameWorld.player.body.Position.X > 824f && GameWorld.player.body.Position.Y >= 1000f)))
            {
                if (!GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(leftPlatforms[0].body.FixtureList[0]))
                {
                    if (block.body.Position.X < 785f || (GameWorld.player.body.Position.Y > 1267f || GameWorld.player.body.Position.Y < 1160f))
                    {
                        if (GameWorld.controller.Contains(ActionType.RightTrigger) > 0.3f
                            && RotationHelper.AngleDifference(GameWorld.player.AverageVector, new Vector2(0f, 1f)) < MathHelper.PiOver2 * 0.5f)
                        {
                            rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0015f);
                        }
                    }
                    if (block.body.Position.X < 785f || GameWorld.player.body.Position.Y < 1160f)
                    {
                        if (GameWorld.player.body.Position.Y > 670f
                           && GameWorld.controller.Contains(ActionType.LeftTrigger) > 0.3f
                           && RotationHelper.AngleDifference(GameWorld.player.AverageVector, new Vector2(0f, -1f)) < 1.0471714f)
                        {
                            if (GameWorld.player.body.Position.Y > 1290f)
                                rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0015f);
                            else rotationSpeedCap = 0;
                        }
                    }
                }
            }

            // Any ball in balls with y below 30 caps the target at 0.0045.
            for (int i = 0; i < balls.Count; i++)
            {
                DeathBall db = balls[i];
                if (db.body.Position.Y < 30f)
                {
                    rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0045f);
                }
            }
            
            // Near the left edge (x below 122), the bottom (y above 1960) or the lower-left corner
            // (x below 490 and y above 1848), the target is capped at 0.0025.
            if (GameWorld.player.body.Position.X < 122 || GameWorld.player.body.Position.Y > 1960f || (GameWorld.player.body.Position.X < 490 && GameWorld.player.body.Position.Y > 1848))
                rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0025f);
            // In the top-left (x below 455 and y below 476), along the top (x below 900 and y
            // below 100) or anywhere with y below 90, the target is capped at 0.0015.
            if ((GameWorld.player.body.Position.X < 455 && GameWorld.player.body.Position.Y < 476)
               || (GameWorld.player.body.Position.X < 900 && GameWorld.player.body.Position.Y < 100)
               || GameWorld.player.body.Position.Y < 90)
                rotationSpeedCap = Math.Min(rotationSpeedCap, 0.0015f);

            // Moves the inherited rotationSpeedCap 3% of the way toward the local target of the
            // same name each update. For example, from 0.0075 toward 0 it becomes 0.007275 after
            // one update. The gap halves in about 23 updates, since 0.97^23 ≈ 0.496.
            this.rotationSpeedCap += (rotationSpeedCap - this.rotationSpeedCap) * 0.03f;

            // Applies only with the player's y within 67 of 1266, that is, between 1199 and 1333
            // exclusive. A player left of x 500 pushes the block by +8,200,000 on x while the
            // block is left of 820. A player right of x 1290 pushes it by -8,200,000 while the
            // block is right of 980. The player's x cannot meet both tests, so at most one push
            // applies per frame.
            if (Math.Abs(GameWorld.player.body.Position.Y - 1266f) < 67f)
            {
                if (GameWorld.player.body.Position.X < 500f && block.body.Position.X < 820f)
                    block.body.ApplyForce(new Vector2(8200000f, 0f));
                if (GameWorld.player.body.Position.X > 1290f && block.body.Position.X > 980f)
                    block.body.ApplyForce(new Vector2(-8200000f, 0f));
            }
        }
    }
}
