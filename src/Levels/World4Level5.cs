/*
 * Builds and runs one level whose static geometry is split into two sets, with rolling death
 * balls, buttons, a goal door and hanging planters. The constructor calls the setup methods in a
 * fixed order: the goal first, then the player spawn, the static walls (which fill leftParts and
 * rightParts), the balls, and finally the objects that depend on all of these (buttons on goal
 * locks, trigger regions on the part lists, the gravity controller on the balls). Reset then makes
 * the left set solid for the player and balls and the right set passable. Every Update repositions
 * the wisp and decides, from which set each body currently collides with, whether a ball may kill
 * the player. GameWorld.EnableDarkWorlds picks a different camera path, a second ball, extra goal
 * locks and different gravity planes throughout.
 */
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.WispManagement;

namespace TheBridge.Levels
{
    /// <summary>
    /// The dark-world flag is read separately in each method, so every branch on it must agree on
    /// which objects exist (for example mirroredBall is only non-null when the flag is set).
    /// </summary>
    class World4Level5 : LevelBase
    {
        /// <summary>
        /// Exists in both worlds: on GravityPlane.PlaneA in the main world and PlaneC in the dark
        /// world, both times with the blue overlay and no draw offset.
        /// </summary>
        DeathBall standardBall;

        // In the dark world only.
        DeathBall mirroredBall;

        /// <summary>
        /// Created only when dark worlds are off; the left button's FieldEnablingDelegate acts on
        /// it in that case.
        /// </summary>
        Vortex vortex;
        /// <summary>
        /// Set by AddGoal, which must run before AddAdditionalLevelObjects because the buttons
        /// there take goal.GoalLocks[0] and, in the dark world, GoalLocks[1].
        /// </summary>
        Goal goal;

        /// <summary>
        /// leftParts holds the two walls and chunks 1 to 4; rightParts holds the floor and chunks 5
        /// to 8. The floor is added to rightParts first, so rightParts[0] is the body that Update
        /// and SetBallKillingPlayerStatus test to see which set a body currently collides with.
        /// </summary>
        List<PhysicalBody> leftParts, rightParts;

        /// <summary>
        /// rightButton always acts on goal lock 0; leftButton acts on the vortex in the main world
        /// or on goal lock 1 in the dark world.
        /// </summary>
        Button leftButton, rightButton;

        /// <summary>
        /// Stays null unless dark worlds are off and the Intersection wisp has not been picked up,
        /// so every use must check for null.
        /// </summary>
        Wisp wisp;

        /// <summary>
        /// The third planter added in AddAdditionalLevelObjects; the wisp is placed relative to its
        /// body every frame.
        /// </summary>
        Chandelier wispChandeller;

        /// <summary>
        /// The base constructor arguments are passed straight through; everything else is built
        /// here in a fixed order.
        /// </summary>
        public World4Level5()
            : base(LevelTitle.World4Level5, 7.5f / 1000, new Vector2(1f, 0f))
        {
            // The shadow thread stays paused for the whole build and is resumed only after Reset
            // and the music start.
            ShadowDisplay.StopThread();
            Settings.MakeBasicPhysics();
            camera = new Cameras.GameCamera(new Vector2(638f, 320f), 890f);
            // Both camera paths begin at one point and end at (638, 320) with the 0.8089890 value,
            // the same point the camera was created at, so the cinematic settles on the starting
            // view.
            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(400f, 90f), MathHelper.Pi / 2f, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(400f, 90f), MathHelper.Pi / 2f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(795f, 398f), MathHelper.Pi / 2f, 1.0f, 1.6f);
                camera.cinematics.Add(new Vector2(795f, 398f), MathHelper.Pi / 2f, 1.0f, 0.6f);
                // DoorUnlockFrame is set before the next Add, so it indexes the entry about to be
                // added: four entries already exist, so the door unlocks at entry 4, the second of
                // the (795, 398) entries.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(795f, 398f), MathHelper.Pi / 2f, 1.0f, 0.5f);
                camera.cinematics.Add(new Vector2(540f, 540f), MathHelper.Pi / 2f, 2.0f, 1.6f);
                camera.cinematics.Add(new Vector2(638f, 320f), MathHelper.Pi / 2f, 0.8089890f, 1.5f);
            }
            else
            {
                // The dark path visits the left button (524, 785), the right button (1225, 440)
                // and the goal (1079, 171) in turn, holding at each one, then passes over the
                // spawn x of 529.770630 before returning to the start view.
                camera.cinematics.Add(new Vector2(136f, -13f), MathHelper.Pi / 2f, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(136f, -13f), MathHelper.Pi / 2f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(524f, 785f), MathHelper.Pi / 2f, 2.5f, 1.6f);
                camera.cinematics.Add(new Vector2(524f, 785f), MathHelper.Pi / 2f, 2.5f, 0.6f);
                camera.cinematics.Add(new Vector2(1225f, 440f), MathHelper.Pi / 2f, 2.5f, 1.6f);
                camera.cinematics.Add(new Vector2(1225f, 440f), MathHelper.Pi / 2f, 2.5f, 0.6f);
                camera.cinematics.Add(new Vector2(1079f, 171f), MathHelper.Pi / 2f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(1079f, 171f), MathHelper.Pi / 2f, 2.5f, 0.4f);
                // Eight entries exist at this point, so the unlock happens at entry 8, the second
                // hold on the goal position.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(1079f, 171f), MathHelper.Pi / 2f, 2.5f, 1.1f);
                camera.cinematics.Add(new Vector2(529.770630f, 590f), MathHelper.Pi / 2f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(638f, 320f), MathHelper.Pi / 2f, 0.8089890f, 2.0f);
            }
            // Started only after the whole path is added, so every entry and the unlock index are
            // in place before it runs.
            camera.cinematics.Run();

            // The order below matters: the goal exists before the buttons refer to its locks, the
            // part lists and balls exist before the trigger regions and gravity controller use
            // them, and Reset needs both lists and the balls.
            background = new Rendering.BackgroundManager(this, ImageType.BackgroundSea);
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            // Applies the initial collision split between leftParts and rightParts; without this
            // the two sets would start in whatever state the Platform constructor leaves them.
            Reset();

            GameWorld.audioManager.LoadSong("Water Prelude", "Music\\Water Prelude");
            GameWorld.audioManager.SongPlay("Water Prelude", true);

            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();
            // The lock count argument is 2 in the dark world and 1 otherwise, matching the lock
            // indices the buttons use: GoalLocks[0] always, GoalLocks[1] only in the dark world.
            // The door rotation is -π/2 - π/3, tilted by the same -π/3 as the right button and the
            // right wreckage.
            LevelObjects.Add(goal = new Goal(this, new Vector2(1079f, 171f), -MathHelper.PiOver2 - MathHelper.Pi / 3, 0.401f, LevelManager.GetNextLevel(levelTitle), ImageType.DoorwayNoBricks, false, false, (GameWorld.EnableDarkWorlds ? 2 : 1), new Vector2(-19f, 18f)));
            goal.EnterAngle = 0.5f;
        }

        /// <summary>
        /// Only ballistic bodies are created here; they must exist before AddAdditionalLevelObjects
        /// hands them to the gravity controller and before Reset changes their collisions.
        /// </summary>
        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();
            // The main world has a single ball on PlaneA; the dark world has two balls on PlaneC
            // and PlaneD, the same two planes its rain managers use.
            if (!GameWorld.EnableDarkWorlds)
            {
                DynamicBodies.Add(standardBall = new DeathBall(this, 0.501f, new Vector2(316.397308f, -93.8328629f), -9.48911476f, GravityPlane.PlaneA));
                standardBall.UseBlueOverlay = true;
                standardBall.drawOffset = Vector2.Zero;
            }
            else
            {
                DynamicBodies.Add(standardBall = new DeathBall(this, 0.501f, new Vector2(91.0130768f, 23.3909588f), -5.12846136f, GravityPlane.PlaneC));
                standardBall.UseBlueOverlay = true;
                standardBall.drawOffset = Vector2.Zero;
                // Only created in the dark world, so Reset and Update reach this ball only behind
                // the same EnableDarkWorlds check.
                DynamicBodies.Add(mirroredBall = new DeathBall(this, 0.502f, new Vector2(181.285202f, -49.3065109f), -11.8518705f, GravityPlane.PlaneD));
                mirroredBall.UseBlueOverlay = true;
                mirroredBall.drawOffset = Vector2.Zero;
            }
        }

        /// <summary>
        /// Fills the two part lists that Reset, Update, the buttons and the trigger regions all
        /// depend on, so this must run before any of them.
        /// </summary>
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // The lists are created fresh here, so any bodies from a previous call are dropped
            // from them.
            rightParts = new List<PhysicalBody>();
            leftParts = new List<PhysicalBody>();

            // The wall on the left
            PhysicalBody wall = new Platform(this, 0.4f, new Vector2(-416f, -579f), 0f, new Vertices(new Vector2[] { new Vector2(85f, 147f), new Vector2(1052f, 147f), new Vector2(1214f, 147f), new Vector2(1275f, 147f), new Vector2(1305f, 147f), new Vector2(1323f, 147f), new Vector2(1335f, 147f), new Vector2(1343f, 147f), new Vector2(1349f, 147f), new Vector2(1354f, 147f), new Vector2(1358f, 147f), new Vector2(1361f, 147f), new Vector2(1364f, 147f), new Vector2(1366f, 147f), new Vector2(1368f, 147f), new Vector2(1370f, 147f), new Vector2(1372f, 147f), new Vector2(1374f, 147f), new Vector2(1374f, 648f), new Vector2(1374f, 732f), new Vector2(1374f, 763f), new Vector2(1374f, 779f), new Vector2(1374f, 788f), new Vector2(1374f, 794f), new Vector2(1374f, 798f), new Vector2(1374f, 801f), new Vector2(1374f, 804f), new Vector2(1374f, 806f), new Vector2(1374f, 808f), new Vector2(1374f, 810f), new Vector2(1374f, 812f), new Vector2(1374f, 814f), new Vector2(1374f, 816f), new Vector2(1168f, 696f), new Vector2(869f, 524f), new Vector2(817f, 494f), new Vector2(793f, 481f), new Vector2(777f, 475f), new Vector2(762f, 472f), new Vector2(735f, 472f), new Vector2(719f, 475f), new Vector2(554f, 539f), new Vector2(537f, 546f), new Vector2(522f, 555f), new Vector2(513f, 562f), new Vector2(502f, 573f), new Vector2(492f, 586f), new Vector2(485f, 598f), new Vector2(478f, 616f), new Vector2(474f, 637f), new Vector2(474f, 717f), new Vector2(474f, 731f), new Vector2(474f, 736f), new Vector2(474f, 739f), new Vector2(474f, 741f), new Vector2(475f, 743f), new Vector2(678f, 743f), new Vector2(730f, 743f), new Vector2(739f, 743f), new Vector2(750f, 746f), new Vector2(761f, 752f), new Vector2(767f, 757f), new Vector2(774f, 766f), new Vector2(779f, 777f), new Vector2(802f, 868f), new Vector2(824f, 950f), new Vector2(829f, 969f), new Vector2(836f, 984f), new Vector2(880f, 1029f), new Vector2(887f, 1036f), new Vector2(895f, 1050f), new Vector2(897f, 1058f), new Vector2(897f, 1320f), new Vector2(897f, 1364f), new Vector2(897f, 1381f), new Vector2(897f, 1389f), new Vector2(897f, 1394f), new Vector2(897f, 1398f), new Vector2(897f, 1401f), new Vector2(897f, 1403f), new Vector2(897f, 1405f), new Vector2(898f, 1407f), new Vector2(1004f, 1407f), new Vector2(1022f, 1407f), new Vector2(1029f, 1407f), new Vector2(1033f, 1407f), new Vector2(1035f, 1407f), new Vector2(1037f, 1407f), new Vector2(1038f, 1270f), new Vector2(1038f, 1248f), new Vector2(1041f, 1239f), new Vector2(1044f, 1233f), new Vector2(1048f, 1228f), new Vector2(1056f, 1222f), new Vector2(1066f, 1218f), new Vector2(1117f, 1211f), new Vector2(1180f, 1199f), new Vector2(1230f, 1187f), new Vector2(1269f, 1175f), new Vector2(1298f, 1164f), new Vector2(1332f, 1147f), new Vector2(1368f, 1126f), new Vector2(1397f, 1106f), new Vector2(1426f, 1082f), new Vector2(1450f, 1058f), new Vector2(1473f, 1031f), new Vector2(1503f, 988f), new Vector2(1620f, 785f), new Vector2(1628f, 771f), new Vector2(1632f, 764f), new Vector2(1634f, 760f), new Vector2(1635f, 758f), new Vector2(1543f, 704f), new Vector2(1517f, 689f), new Vector2(1512f, 686f), new Vector2(1508f, 684f), new Vector2(1506f, 683f), new Vector2(1504f, 682f), new Vector2(1381f, 896f), new Vector2(1361f, 927f), new Vector2(1342f, 951f), new Vector2(1326f, 967f), new Vector2(1322f, 971f), new Vector2(1312f, 975f), new Vector2(1301f, 976f), new Vector2(1295f, 976f), new Vector2(1293f, 976f), new Vector2(1291f, 976f), new Vector2(1293f, 969f), new Vector2(1370f, 840f), new Vector2(1380f, 823f), new Vector2(1381f, 259f), new Vector2(1381f, 202f), new Vector2(1381f, 181f), new Vector2(1381f, 170f), new Vector2(1381f, 164f), new Vector2(1381f, 160f), new Vector2(1381f, 157f), new Vector2(1381f, 154f), new Vector2(1381f, 152f), new Vector2(1381f, 150f), new Vector2(1381f, 148f), new Vector2(1566f, 147f), new Vector2(1658f, 147f), new Vector2(1693f, 147f), new Vector2(1710f, 147f), new Vector2(1720f, 147f), new Vector2(1727f, 147f), new Vector2(1732f, 147f), new Vector2(1736f, 147f), new Vector2(1739f, 147f), new Vector2(1742f, 147f), new Vector2(1744f, 147f), new Vector2(1746f, 147f), new Vector2(1748f, 147f), new Vector2(1749f, 873f), new Vector2(1749f, 1236f), new Vector2(1749f, 1373f), new Vector2(1749f, 1441f), new Vector2(1749f, 1481f), new Vector2(1749f, 1507f), new Vector2(1749f, 1525f), new Vector2(1749f, 1538f), new Vector2(1749f, 1548f), new Vector2(1749f, 1556f), new Vector2(1749f, 1562f), new Vector2(1749f, 1567f), new Vector2(1749f, 1571f), new Vector2(1749f, 1575f), new Vector2(1749f, 1578f), new Vector2(1749f, 1581f), new Vector2(1749f, 1584f), new Vector2(1749f, 1586f), new Vector2(1749f, 1588f), new Vector2(1749f, 1590f), new Vector2(1749f, 1592f), new Vector2(1749f, 1594f), new Vector2(1749f, 1596f), new Vector2(1749f, 1598f), new Vector2(917f, 1599f), new Vector2(501f, 1599f), new Vector2(344f, 1599f), new Vector2(266f, 1599f), new Vector2(220f, 1599f), new Vector2(191f, 1599f), new Vector2(171f, 1599f), new Vector2(156f, 1599f), new Vector2(145f, 1599f), new Vector2(136f, 1599f), new Vector2(129f, 1599f), new Vector2(123f, 1599f), new Vector2(118f, 1599f), new Vector2(114f, 1599f), new Vector2(110f, 1599f), new Vector2(107f, 1599f), new Vector2(104f, 1599f), new Vector2(101f, 1599f), new Vector2(99f, 1599f), new Vector2(97f, 1599f), new Vector2(95f, 1599f), new Vector2(93f, 1599f), new Vector2(91f, 1599f), new Vector2(89f, 1599f), new Vector2(87f, 1599f), new Vector2(85f, 1599f), new Vector2(85f, 510f) }), true, false);
            // Each body is added both to PhysicalBodies, which the chain loops later walk, and to
            // one of the side lists.
            PhysicalBodies.Add(wall);
            leftParts.Add(wall);

            // The wall on the right
            PhysicalBody wall2 = new Platform(this, 0.4f, new Vector2(-416f, -579f), 0f, new Vertices(new Vector2[] { new Vector2(1084f, 829f), new Vector2(1095f, 829f), new Vector2(1103f, 830f), new Vector2(1297f, 942f), new Vector2(1311f, 950f), new Vector2(1319f, 955f), new Vector2(1324f, 960f), new Vector2(1326f, 963f), new Vector2(1325f, 968f), new Vector2(1309f, 982f), new Vector2(1286f, 998f), new Vector2(1251f, 1018f), new Vector2(1224f, 1030f), new Vector2(1192f, 1040f), new Vector2(1141f, 1052f), new Vector2(1131f, 1053f), new Vector2(1123f, 1052f), new Vector2(1115f, 1049f), new Vector2(1107f, 1043f), new Vector2(1102f, 1036f), new Vector2(1071f, 925f), new Vector2(1058f, 876f), new Vector2(1057f, 863f), new Vector2(1057f, 856f), new Vector2(1062f, 844f), new Vector2(1067f, 838f), new Vector2(1074f, 833f) }), true, false);
            // The second wall also goes into leftParts, so both walls share the same collision
            // state.
            PhysicalBodies.Add(wall2);
            leftParts.Add(wall2);

            // The floor
            PhysicalBody floor = new Platform(this, 0.2f, new Vector2(-417f, -579.4f), 0f, new Vertices(new Vector2[] { new Vector2(250f, 400f), new Vector2(1375f, 400f), new Vector2(1563f, 400f), new Vector2(1633f, 400f), new Vector2(1668f, 400f), new Vector2(1689f, 400f), new Vector2(1702f, 400f), new Vector2(1711f, 400f), new Vector2(1718f, 400f), new Vector2(1723f, 400f), new Vector2(1727f, 400f), new Vector2(1731f, 400f), new Vector2(1734f, 400f), new Vector2(1737f, 400f), new Vector2(1739f, 400f), new Vector2(1741f, 400f), new Vector2(1743f, 400f), new Vector2(1745f, 400f), new Vector2(1747f, 400f), new Vector2(1749f, 400f), new Vector2(1749f, 1300f), new Vector2(1749f, 1450f), new Vector2(1749f, 1506f), new Vector2(1749f, 1534f), new Vector2(1749f, 1551f), new Vector2(1749f, 1562f), new Vector2(1749f, 1570f), new Vector2(1749f, 1576f), new Vector2(1749f, 1580f), new Vector2(1749f, 1583f), new Vector2(1749f, 1586f), new Vector2(1749f, 1589f), new Vector2(1749f, 1591f), new Vector2(1749f, 1593f), new Vector2(1749f, 1595f), new Vector2(1749f, 1597f), new Vector2(1749f, 1599f), new Vector2(624f, 1599f), new Vector2(436f, 1599f), new Vector2(366f, 1599f), new Vector2(331f, 1599f), new Vector2(310f, 1599f), new Vector2(297f, 1599f), new Vector2(288f, 1599f), new Vector2(281f, 1599f), new Vector2(276f, 1599f), new Vector2(272f, 1599f), new Vector2(268f, 1599f), new Vector2(265f, 1599f), new Vector2(262f, 1599f), new Vector2(260f, 1599f), new Vector2(258f, 1599f), new Vector2(256f, 1599f), new Vector2(254f, 1599f), new Vector2(252f, 1599f), new Vector2(250f, 1599f), new Vector2(250f, 1025f), new Vector2(250f, 929f), new Vector2(250f, 893f), new Vector2(250f, 875f), new Vector2(250f, 864f), new Vector2(250f, 857f), new Vector2(250f, 852f), new Vector2(250f, 848f), new Vector2(250f, 845f), new Vector2(250f, 842f), new Vector2(250f, 840f), new Vector2(250f, 838f), new Vector2(250f, 836f), new Vector2(250f, 834f), new Vector2(897f, 834f), new Vector2(1060f, 834f), new Vector2(1088f, 834f), new Vector2(1102f, 834f), new Vector2(1108f, 834f), new Vector2(1590f, 1112f), new Vector2(1609f, 1123f), new Vector2(1618f, 1128f), new Vector2(1622f, 1130f), new Vector2(1625f, 1132f), new Vector2(1627f, 1133f), new Vector2(1674f, 1053f), new Vector2(1689f, 1027f), new Vector2(1694f, 1018f), new Vector2(1697f, 1013f), new Vector2(1699f, 1009f), new Vector2(1700f, 1007f), new Vector2(1701f, 1005f), new Vector2(1220f, 726f), new Vector2(1195f, 712f), new Vector2(1185f, 707f), new Vector2(483f, 707f), new Vector2(366f, 707f), new Vector2(322f, 707f), new Vector2(300f, 707f), new Vector2(287f, 707f), new Vector2(278f, 707f), new Vector2(272f, 707f), new Vector2(268f, 707f), new Vector2(264f, 707f), new Vector2(261f, 707f), new Vector2(258f, 707f), new Vector2(256f, 707f), new Vector2(254f, 707f), new Vector2(252f, 707f), new Vector2(250f, 707f), new Vector2(250f, 476f) }), true, false);
            // The floor is the only large body in rightParts and is added first, making it
            // rightParts[0].
            PhysicalBodies.Add(floor);
            rightParts.Add(floor);

            // The Left wreckage
            PhysicalBody chunk1 = new Platform(this, 0f, new Vector2(676, 833), -0.25f, BoxStatic.Get(BoxType.box1by1), true, true);
            PhysicalBodies.Add(chunk1);
            leftParts.Add(chunk1);

            // The left chunks are mirrored about x = 524, the left button's x: chunk1 at 676 and
            // chunk2 at 372 are both 152 away, and chunk3 at 661 and chunk4 at 387 are both 137
            // away, with opposite rotations.
            PhysicalBody chunk2 = new Platform(this, 0f, new Vector2(372, 833), 0.25f, BoxStatic.Get(BoxType.box1by1), true, true);
            PhysicalBodies.Add(chunk2);
            leftParts.Add(chunk2);

            PhysicalBody chunk3 = new Platform(this, 0f, new Vector2(661, 782), -1.15f, BoxStatic.Get(BoxType.box1by1), false, true);
            PhysicalBodies.Add(chunk3);
            leftParts.Add(chunk3);

            PhysicalBody chunk4 = new Platform(this, 0f, new Vector2(387, 782), 1.15f, BoxStatic.Get(BoxType.box1by1), false, true);
            PhysicalBodies.Add(chunk4);
            leftParts.Add(chunk4);

            // The Right wreckage
            PhysicalBody chunk5 = new Platform(this, 0f, new Vector2(1343, 331), -MathHelper.Pi / 3 - 0.25f, BoxStatic.Get(BoxType.box1by1), true, true);
            PhysicalBodies.Add(chunk5);
            rightParts.Add(chunk5);

            // The right chunks reuse the left chunks' rotations offset by -π/3, so the right
            // wreckage sits at the same tilt as the right button and the goal.
            PhysicalBody chunk6 = new Platform(this, 0f, new Vector2(1192, 594), -MathHelper.Pi / 3 + 0.25f, BoxStatic.Get(BoxType.box1by1), true, true);
            PhysicalBodies.Add(chunk6);
            rightParts.Add(chunk6);

            PhysicalBody chunk7 = new Platform(this, 0f, new Vector2(1255, 271), -MathHelper.Pi / 3 - 1.15f, BoxStatic.Get(BoxType.box1by1), false, true);
            PhysicalBodies.Add(chunk7);
            rightParts.Add(chunk7);

            PhysicalBody chunk8 = new Platform(this, 0f, new Vector2(1094, 549), -MathHelper.Pi / 3 + 1.15f, BoxStatic.Get(BoxType.box1by1), false, true);
            PhysicalBodies.Add(chunk8);
            rightParts.Add(chunk8);
        }

        /// <summary>
        /// Needs goal, standardBall (and mirroredBall in the dark world) and both part lists to
        /// already exist.
        /// </summary>
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // Add an overlay
            LevelObjects.Add(new SingleImageScenery(this, 0.8f, ImageType.W4LCOverlay1, new Vector2(-293, -582), 0f, 5F / 7));
            // Each overlay gets a slightly larger first argument than the previous one, so no two
            // share the value; all are drawn at scale 5/7.
            LevelObjects.Add(new SingleImageScenery(this, 0.8001f, ImageType.W4LCOverlay1b, new Vector2(702, -582), 0f, 5F / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8002f, ImageType.W4LCOverlay1c, new Vector2(276f + 1308f, 73f - 595.25f), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8003f, ImageType.W4LCOverlay1d, new Vector2(1538.75f, 413), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8004f, ImageType.W4LCOverlay1e, new Vector2(554.5f, 413), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8005f, ImageType.W4LCOverlay1f, new Vector2(-371.25f, 413), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8006f, ImageType.W4LCOverlay1g, new Vector2(-166.5f, 1320.75f), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8007f, ImageType.W4LCOverlay1h, new Vector2(834.25f, 1320.75f), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8008f, ImageType.W4LCOverlay1i, new Vector2(1618.5f, 1222), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.8009f, ImageType.KeyBlock, new Vector2(1303.80f, 512.50f), -MathHelper.Pi / 3, .25f));

            // Add a warning
            LevelObjects.Add(new SingleImageScenery(this, 0.8009f, GameWorld.EnableDarkWorlds ? ImageType.W4LCWarningMainWorld : ImageType.W4LCWarningDarkWorld, new Vector2(545, 895), 0f, 0.3f));

            // Background
            LevelObjects.Add(new SingleImageScenery(this, 0.4f, ImageType.W4LCBackground1, new Vector2(199.25f, 162.50f), 0f, 5f / 7));
            // Background pieces use smaller first arguments (0.4 down to 0.2) than the overlays
            // above.
            LevelObjects.Add(new SingleImageScenery(this, 0.4f, ImageType.W4LCBackground1b, new Vector2(406f, 418.25f), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.4f, ImageType.W4LCBackground1c, new Vector2(843.5f, 491), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.39f, ImageType.W4LCOverlay2, new Vector2(1070.75f, 199.5f), 0f, 5f / 7));
            LevelObjects.Add(new SingleImageScenery(this, 0.2f, ImageType.W4LCBackground2, new Vector2(941.75f, 370.50f), 0f, 5f / 7));

            // Add a vortex on the left
            if (!GameWorld.EnableDarkWorlds)
            {
                // The vortex and the button that enables it exist only in the main world.
                LevelObjects.Add(vortex = new Vortex(this, new Vector2(485, 305), 135, true));
                LevelObjects.Add(leftButton = new Button(this, 0.41f, 
                    new LevelActionDelegates.ILevelActionDelegate[] { new LevelActionDelegates.FieldEnablingDelegate(vortex) }, 
                    new Vector2(524, 785), 0, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, .84f));
                leftButton.drawOffset = Vector2.Zero;
                leftButton.ButtonUpForceDelta = 27000;
            }
            else
            {
                // In the dark world the same button position acts on the second goal lock instead
                // of a vortex.
                LevelObjects.Add(leftButton = new Button(this, 0.41f,
                    new LevelActionDelegates.ILevelActionDelegate[] { new LevelActionDelegates.GoalLockingDelegate(goal.GoalLocks[1]) },
                    new Vector2(524, 785), 0, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, .84f));
                leftButton.drawOffset = Vector2.Zero;
                leftButton.ButtonUpForceDelta = 27000;
            }

            // The right button is tilted by -π/3 and acts on goal lock 0 in both worlds.
            LevelObjects.Add(rightButton = new Button(this, 0.21f,
                new LevelActionDelegates.ILevelActionDelegate[] { new LevelActionDelegates.GoalLockingDelegate(goal.GoalLocks[0]) },
                new Vector2(1225, 440), -MathHelper.Pi / 3, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, .84f));
            rightButton.drawOffset = Vector2.Zero;

            // Both buttons ignore every body in both sets, so neither button touches the walls,
            // floor or wreckage whichever set is currently solid.
            foreach (PhysicalBody body in leftParts)
            {
                rightButton.IgnoreCollisionWith(body.body);
                leftButton.IgnoreCollisionWith(body.body);
            }

            foreach (PhysicalBody body in rightParts)
            {
                rightButton.IgnoreCollisionWith(body.body);
                leftButton.IgnoreCollisionWith(body.body);
            }

            // Add left triggers
            Vertices triggerSizeL = new Vertices(new Vector2[] { new Vector2(-1 * 100, 0), new Vector2(0, -1 * 100), new Vector2(100, 0), new Vector2(0, 100) });
            // The two diamond regions (corners 100 units from the centre) take the same two lists
            // in opposite order: the first gets leftParts then rightParts, the second rightParts
            // then leftParts.
            LevelObjects.Add(new EscherianTriggerRegion(this, triggerSizeL, new Vector2(711f, 162f), leftParts, rightParts, .5f));
            LevelObjects.Add(new EscherianTriggerRegion(this, triggerSizeL, new Vector2(851f, 232f), rightParts, leftParts, .3f));

            // This list is empty and nothing here adds to it; it is passed as both list arguments
            // to each of the six boxes below.
            List<PhysicalBody> nonExtantBodies = new List<PhysicalBody>();

            // Left minor box

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(774f, 486f), nonExtantBodies, nonExtantBodies, .5f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box2by1), new Vector2(543, 590), nonExtantBodies, nonExtantBodies, .5f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(454, 306), nonExtantBodies, nonExtantBodies, .5f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1byp5), new Vector2(454, 440), nonExtantBodies, nonExtantBodies, .15f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1byp3), new Vector2(596, 468), nonExtantBodies, nonExtantBodies, .15f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(632, 346), nonExtantBodies, nonExtantBodies, .5f));

            // Set up for the gravity control

            Vertices triggerSizeG = new Vertices(new Vector2[] { new Vector2(-1 * 60, -1 * 85), new Vector2(60, -1 * 85), new Vector2(60, 85), new Vector2(-1 * 60, 85) });
            triggerSizeG.Rotate(-MathHelper.Pi / 3);

            // The controller gets every ball that exists in the current world: both balls in the
            // dark world, only standardBall otherwise.
            if (GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(new GravityPlaneController(this, new Vector2(1, -.2f), GravityPlane.PlaneA, new DynamicBody[] { standardBall, mirroredBall }));
            }
            else
            {
                LevelObjects.Add(new GravityPlaneController(this, new Vector2(1, -.2f), GravityPlane.PlaneA, new DynamicBody[] { standardBall }));
            }
            LevelObjects.Add(new GravityPlaneControlRegion(this, triggerSizeG, new Vector2(488f, 11f)));
            // The blue image is drawn at (475, 22), offset by (-13, +11) from the control region's
            // centre at (488, 11).
            LevelObjects.Add(new SingleImageScenery(this, .8164f, ImageType.W4LCBlue, new Vector2(488 - 13, 11 + 11), 0f, .25f));

            // Rain
            if (GameWorld.EnableDarkWorlds)
            {
                // One rain manager per ball plane in the dark world (PlaneC and PlaneD), each with
                // the extra argument 4; the main world has one on PlaneA.
                LevelObjects.Add(new RaindropManager(this, .05f, GravityPlane.PlaneC, 1, true, null, 4));
                LevelObjects.Add(new RaindropManager(this, .05f, GravityPlane.PlaneD, 1, true, null, 4));
            }
            else
            {
                LevelObjects.Add(new RaindropManager(this, .05f, GravityPlane.PlaneA, 1, true, null));
            }

            // Add a hanging planter; we need a dynamic object so that the chain can be attached.
            Chandelier chandelier;
            // The planter's plane is PlaneD in the dark world and PlaneA in the main world.
            DynamicBodies.Add(chandelier = new Chandelier(this, .95f, GameWorld.EnableDarkWorlds ? GravityPlane.PlaneD : GravityPlane.PlaneA, new Vector2(1212, 98), 0f, ImageType.HangingPlanter));

            // Add a chain to the chandelier. Doing things this way exposes the chain if the chandelier falls, which is desired behavior.
            Chain chain;
            // The chain runs from the planter to the anchor at (1212, 321); the link base image
            // sits 8 units above it at (1212, 313).
            LevelObjects.Add(chain = new Chain(this, chandelier, new Vector2(1212, 321)));
            chain.ForceDrawOffset = true;
            LevelObjects.Add(new SingleImageScenery(this, .94f, ImageType.LinkBase2, new Vector2(1212, 313), 0f, .25f));
            // The chain ignores both parts of each button.
            chain.IgnoreCollision(leftButton.body); chain.IgnoreCollision(leftButton.buttonBody);
            chain.IgnoreCollision(rightButton.body); chain.IgnoreCollision(rightButton.buttonBody);
            // This loop covers every body in PhysicalBodies at this moment, including the walls,
            // floor and wreckage added in AddStaticPlatforms; bodies added to PhysicalBodies later
            // would not be covered.
            for (int i = 0; i < PhysicalBodies.Count; i++)
            {
                chain.IgnoreCollision(PhysicalBodies[i].body);
            }

            // The second planter uses PlaneA in the dark world and PlaneB in the main world; its
            // anchor is at (290, 897), with the link base 8 units to the right at (298, 897).
            DynamicBodies.Add(chandelier = new Chandelier(this, .95f, GameWorld.EnableDarkWorlds ? GravityPlane.PlaneA : GravityPlane.PlaneB, new Vector2(432, 897), 0f, ImageType.HangingPlanter));
            LevelObjects.Add(chain = new Chain(this, chandelier, new Vector2(290, 897)));
            chain.ForceDrawOffset = true;
            LevelObjects.Add(new SingleImageScenery(this, .94f, ImageType.LinkBase2, new Vector2(298, 897), 0f, .25f));
            chain.IgnoreCollision(leftButton.body); chain.IgnoreCollision(leftButton.buttonBody);
            chain.IgnoreCollision(rightButton.body); chain.IgnoreCollision(rightButton.buttonBody);
            for (int i = 0; i < PhysicalBodies.Count; i++)
            {
                chain.IgnoreCollision(PhysicalBodies[i].body);
            }

            // The third planter uses PlaneE in the dark world and PlaneB in the main world, and is
            // the one the wisp follows.
            DynamicBodies.Add(chandelier = new Chandelier(this, .95f, GameWorld.EnableDarkWorlds ? GravityPlane.PlaneE : GravityPlane.PlaneB, new Vector2(448, -336), 0f, ImageType.HangingPlanter));
            // Stored before the chain is built so SetWispPosition can read its body every frame.
            wispChandeller = chandelier;
            LevelObjects.Add(chain = new Chain(this, chandelier, new Vector2(175, -336)));
            chain.ForceDrawOffset = true;
            LevelObjects.Add(new SingleImageScenery(this, .94f, ImageType.LinkBase2, new Vector2(183, -336), 0f, .25f));
            chain.IgnoreCollision(leftButton.body); chain.IgnoreCollision(leftButton.buttonBody);
            chain.IgnoreCollision(rightButton.body); chain.IgnoreCollision(rightButton.buttonBody);
            for (int i = 0; i < PhysicalBodies.Count; i++)
            {
                chain.IgnoreCollision(PhysicalBodies[i].body);
            }

            // Add the wisp
            if (!WispManager.HasPickedUpWisp(WispType.Intersection) && !GameWorld.EnableDarkWorlds)
            {
                // The wisp starts at Vector2.Zero and is moved beside the planter by the very next
                // call, so it is never shown at the origin.
                LevelObjects.Add(wisp = new Wisp(this, .95f, Vector2.Zero, WispType.Intersection));
                SetWispPosition();
            }
        }

        /// <summary>
        /// The base method runs first, then the start position and rotation are overwritten.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            // The y is written as 790 - 81.5016556, which gives 708.4983444; the x matches the x
            // of the dark-world camera entry at (529.770630, 590).
            PlayerStartPosition = new Vector2(529.770630f, 790 - 81.5016556f);
            PlayerStartRotation = -7.854676f;
        }

        /// <summary>
        /// Places the wisp 20 units from the planter body's centre, in the direction given by the
        /// body's rotation plus 3π/2, and copies the body's rotation onto the wisp.
        /// </summary>
        private void SetWispPosition()
        {
            // Needed because the wisp is only created in the main world when it has not been
            // picked up, while Update calls this every frame.
            if (wisp != null)
            {
                // At a planter rotation of 0 the angle passed is π + π/2 ≈ 4.712; as the planter
                // swings the offset turns with it, keeping the wisp at the same spot relative to
                // the planter.
                Vector2 rotation = RotationHelper.AngleToVector2(wispChandeller.body.Rotation + MathHelper.Pi + MathHelper.PiOver2);
                wisp.Position = wispChandeller.body.Position + 20f * rotation;
                wisp.ForcedRotation = wispChandeller.body.Rotation;
            }
        }

        /// <summary>
        /// The shadow thread is paused around the collision changes, matching the pairing in the
        /// constructor.
        /// </summary>
        public override void Reset()
        {
            ShadowDisplay.StopThread();
            // The base reset runs first, so the collision rules set below are the last ones
            // applied.
            base.Reset();
            // Makes the left set solid again for the player and each ball that exists, undoing any
            // ignores set earlier.
            foreach (PhysicalBody body in leftParts)
            {
                body.ResetCollisionWith(GameWorld.player.body);
                body.ResetCollisionWith(standardBall.body);
                if (GameWorld.EnableDarkWorlds)
                {
                    body.ResetCollisionWith(mirroredBall.body);
                }
            }
            // Makes the right set passable for the same bodies, so after every reset the player
            // and balls start colliding only with the left set.
            foreach (PhysicalBody body in rightParts)
            {
                body.IgnoreCollisionWith(GameWorld.player.body);
                body.IgnoreCollisionWith(standardBall.body);
                if (GameWorld.EnableDarkWorlds)
                {
                    body.IgnoreCollisionWith(mirroredBall.body);
                }
            }
            // The player and the standard ball stop colliding physically, so touching it no longer
            // pushes the player.
            standardBall.IgnoreCollisionWith(GameWorld.player.body);
            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            base.Update();
            // Runs every frame so the wisp stays attached while the planter swings or falls.
            SetWispPosition();
            // Run every frame, since which set the player and the ball collide with can change at
            // any time.
            SetBallKillingPlayerStatus(standardBall);
            // The second ball and the ball-to-ball rule exist only in the dark world.
            if (GameWorld.EnableDarkWorlds)
            {
                SetBallKillingPlayerStatus(mirroredBall);

                // If the balls are on different sides and within a radius of center, they ignore each other
                if (standardBall.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightParts[0].body.FixtureList[0]) !=
                    mirroredBall.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightParts[0].body.FixtureList[0]) &&
                    (standardBall.body.Position - new Vector2(1001.679f, 320.7061f)).LengthSquared() < (256 * 256))
                {
                    // Applied only when the two balls are on different sets and standardBall is
                    // within 256 units of (1001.679, 320.7061); squared lengths are compared, so
                    // the limit is 65536. Only standardBall's position is tested.
                    standardBall.IgnoreCollisionWith(mirroredBall.body);
                }
                else
                {
                    // Restored on every other frame, so the balls collide again as soon as either
                    // condition stops holding.
                    standardBall.ResetCollisionWith(mirroredBall.body);
                }
            }
        }

        /// <summary>
        /// Decides, for one ball, whether it may kill the player this frame, by comparing which set
        /// the ball and the player collide with. The test uses the first fixture of each body and
        /// of rightParts[0], the floor, so each body needs at least one fixture.
        /// </summary>
        private void SetBallKillingPlayerStatus(DeathBall ball)
        {
            // If the ball and the player are on different sides and within a radius of center, the ball can't kill the player
            if (ball.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightParts[0].body.FixtureList[0]) !=
                GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(rightParts[0].body.FixtureList[0]) &&
                (ball.body.Position - new Vector2(1001.679f, 320.7061f)).LengthSquared() < (178 * 178))
            {
                // Chosen only when the ball and the player differ on whether they ignore the floor
                // and the ball is within 178 units of (1001.679, 320.7061), a squared limit of
                // 31684. For example a ball at (1100, 320.7) is about 98.3 away, a squared value
                // of about 9663, so it is inside the limit.
                ball.NeverKillPlayer = true;
            }
            else
            {
                // Set on every other frame, so the ball can kill the player again as soon as
                // either condition fails.
                ball.NeverKillPlayer = false;
            }
        }
    }
}
