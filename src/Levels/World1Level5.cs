/*
 * Builds one level in two variants, picked by GameWorld.EnableDarkWorlds: two keys and a set of
 * trigger regions in the normal variant, two death balls and a goal-locking button in the other.
 * Its static loops are split into two collision groups, one the player collides with and one that
 * only the keys, or one of the balls, collide with. The constructor calls the overridden setup
 * methods in a fixed order, because each reads fields an earlier one filled. Reset assigns each
 * group its collision partners after every restart. Update ends the level when a tracked object
 * leaves the camera's bounding circle, and Draw paints one scenery image on demand.
 */
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Cameras;
using TheBridge.Levels.Enums;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Rendering;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.GameElements;
using FarseerPhysics.Common.Decomposition;
using TheBridge.Clock;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Screens;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.SceneryObjects;
using FarseerPhysics.Factories;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Levels
{
	/// <summary>
	/// Each setup override calls its base version first and then adds this level's objects. Only
	/// one variant's objects are ever built, so either the key fields or the ball fields stay null
	/// for the life of the level.
	/// </summary>
	class World1Level5 : LevelBase
	{
		/// <summary>
		/// Set only in the normal variant. Reset, Update and Draw read them without null checks,
		/// which holds because every such read sits inside a !EnableDarkWorlds branch.
		/// </summary>
		Key keyLeft, keyRight;
		/// <summary>
		/// Assigned in AddGoal and read in AddNonStaticBlocks, where each Key receives it and the
		/// dark-variant button receives goal.GoalLocks[0].
		/// </summary>
		Goal goal;
		/// <summary>
		/// Set only in the dark variant. Reset puts ballTop with the keyLoops group and ballRight
		/// with the playerLoops group, and Update watches only ballTop.
		/// </summary>
		DeathBall ballRight, ballTop;
		/// <summary>
		/// Built in both variants but never added to LevelObjects, so it appears only through the
		/// explicit call in Draw.
		/// </summary>
		SingleImageScenery coverup;
		/// <summary>
		/// nearButtonPlatA is in neither loop list, so Reset never changes its collisions.
		/// nearButtonPlatB is the same object as one of the keyLoops bodies, the large loop created
		/// with position (250, 0) whose outline starts at (1432, 495).
		/// </summary>
		PhysicalBody nearButtonPlatA, nearButtonPlatB;
		/// <summary>
		/// The two collision groups, refilled on every AddStaticPlatforms call: keyLoops ends with
		/// four bodies and playerLoops with five. Reset makes the player collide with playerLoops
		/// and pass through keyLoops, while the keys or ballTop do the opposite. The trigger
		/// regions receive both lists.
		/// </summary>
		List<PhysicalBody> keyLoops, playerLoops;
		public World1Level5()
			: base(LevelTitle.World1Level5, 0.0105f, new Vector2(-129.4622f, 482.9485f))
		{
			// Construction runs with the shadow thread stopped. It resumes only at the end, after
			// every body exists and Reset has set the collision filters.
			ShadowDisplay.StopThread();
			// Called before any body is created, so every platform and dynamic body below is built
			// under these settings.
			Settings.MakeBasicPhysics();

			// The camera starts centred at (1100, 950). The last cinematic keyframe returns to
			// this same centre, so the tour ends where play begins.
			this.camera = new GameCamera(new Vector2(1100, 950), 1201.5f);

			// Each variant's tour visits its interactive objects in turn. Every stop is added
			// twice in a row with the same position, and the two entries differ only in the last
			// argument. Normal order: left key, right key, door. Dark order: top ball, button,
			// right ball, door.
			if (!GameWorld.EnableDarkWorlds)
			{
				// This position equals keyLeft's starting point in AddNonStaticBlocks. The next
				// stop, (1593.683, 1011.292), is keyRight's, and (1110, 1440) is where AddGoal
				// places the normal-variant door.
				this.camera.cinematics.Add(new Vector2(701.7013f, 912.7318f), 6.021277f, 2.5f, 0);
				this.camera.cinematics.Add(new Vector2(701.7013f, 912.7318f), 6.021277f, 2.5f, 1.25f);
				this.camera.cinematics.Add(new Vector2(1593.683f, 1011.292f), 6.021277f, 2.5f, 1);
				this.camera.cinematics.Add(new Vector2(1593.683f, 1011.292f), 6.021277f, 2.5f, 1f);
				this.camera.cinematics.Add(new Vector2(1110f, 1440f), 6.021277f, 2.5f, 1);
				this.camera.cinematics.Add(new Vector2(1110f, 1440f), 6.021277f, 2.5f, 0.55f);
				// Count is read before the next Add, so DoorUnlockFrame is the index of the
				// keyframe added right after it. With six entries already queued, the value is 6,
				// the second door keyframe.
				this.camera.cinematics.DoorUnlockFrame = this.camera.cinematics.Count;
				this.camera.cinematics.Add(new Vector2(1110f, 1440f), 6.021277f, 2.5f, 1.5f);
			}
			else
			{
				// These stops match ballTop's start, the button at (1662, 883), ballRight's start
				// and the dark-variant door at (1297, 1428).
				this.camera.cinematics.Add(new Vector2(727.0763f, 782.3973f), 6.021277f, 2.5f, 0);
				this.camera.cinematics.Add(new Vector2(727.0763f, 782.3973f), 6.021277f, 2.5f, 1.25f);
				this.camera.cinematics.Add(new Vector2(1662, 883), 6.021277f, 2.5f, 1.2f);
				this.camera.cinematics.Add(new Vector2(1662, 883), 6.021277f, 2.5f, 1f);
				this.camera.cinematics.Add(new Vector2(1246.948f, 1295), 6.021277f, 2.5f, 1.2f);
				this.camera.cinematics.Add(new Vector2(1246.948f, 1295), 6.021277f, 2.5f, 1f);
				this.camera.cinematics.Add(new Vector2(1297f, 1428), 6.021277f, 2.5f, 1);
				this.camera.cinematics.Add(new Vector2(1297f, 1428), 6.021277f, 2.5f, 0.3f);
				// Eight keyframes precede this point, so the unlock frame index here is 8, again
				// the second door keyframe.
				this.camera.cinematics.DoorUnlockFrame = this.camera.cinematics.Count;
				this.camera.cinematics.Add(new Vector2(1297f, 1428), 6.021277f, 2.5f, 0.4f);
			}
			// Both variants finish at the player's spawn point, which is the same vector
			// SetPlayerSpawnPoint assigns. They then pull back to the starting centre, with the
			// third argument dropping from 2.5 to about 0.599.
			this.camera.cinematics.Add(new Vector2(769.8579f, 1406.635f), 6.021277f, 2.5f, 0.75f);
			this.camera.cinematics.Add(new Vector2(1100, 950), 6.021277f, 0.59925103f, 1.5f);
			// Started only after every keyframe for the chosen variant has been queued.
			this.camera.cinematics.Run();
			this.background = new BackgroundManager(this, ImageType.BackgroundValley);
			// Must precede AddNonStaticBlocks, which hands goal to each Key and goal.GoalLocks[0]
			// to the button.
			this.AddGoal();
			this.SetPlayerSpawnPoint();
			// Creates keyLoops, playerLoops, nearButtonPlatA and nearButtonPlatB.
			// AddNonStaticBlocks (the button), AddAdditionalLevelObjects (the trigger regions) and
			// Reset all read these, so this call has to come before them.
			this.AddStaticPlatforms();
			this.AddNonStaticBlocks();
			this.AddAdditionalLevelObjects();
			// Runs last because it sets filters between the loops and the keys or balls, all of
			// which exist by now. It stops and resumes the shadow thread itself, nested inside
			// this constructor's own pause.
			this.Reset();

			// The name passed to LoadSong is the one SongPlay uses to find the track.
			GameWorld.audioManager.LoadSong("Wizardtorium", "Music\\Wizardtorium");
			GameWorld.audioManager.SongPlay("Wizardtorium", true);
			// Matches the StopThread call at the top of the constructor.
			ShadowDisplay.ResumeThread();
		}

		public override void AddGoal()
		{
			// The base goal setup runs before this level's door is added.
			base.AddGoal();
			// The two variants place the door differently. The dark one is turned by -0.5236 rad
			// (about -30 degrees), the same angle used for its button, the two small platforms
			// beside it and the key block image. Only the normal door gets the extra count and
			// offset arguments.
			if (!GameWorld.EnableDarkWorlds)
				this.LevelObjects.Add(goal = new Goal(this, new Vector2(1110f, 1440f), 0.267f, 0.202f, LevelManager.GetNextLevel(this.levelTitle), 
					ImageType.DoorwayNoBricks, false, false, 2, new Vector2(14, -22)));
			else
			this.LevelObjects.Add(
				goal = new Goal(this, new Vector2(1297, 1428), -0.5236014f, 0.19501f, LevelManager.GetNextLevel(this.levelTitle), ImageType.DoorwayNoBricks, false));
		}

		public override void AddNonStaticBlocks()
		{
			// Any dynamic bodies from the base run are added before the keys or balls.
			base.AddNonStaticBlocks();
			// The normal variant adds keys tied to the goal; the dark variant adds balls plus a
			// button that holds the goal's lock.
			if (!GameWorld.EnableDarkWorlds)
			{
				// The keys start at depths 0.501 and 0.502. Draw's coverup test needs a key's
				// LayerDepth above 0.7, so the coverup stays hidden until something raises a key's
				// depth.
				this.DynamicBodies.Add(
				keyRight = new Key(this, 0.501f, goal, new Vector2(1593.683f, 1011.292f), -7.690248f, GravityPlane.Normal, false, false, true)); 
				keyRight.drawOffset = Vector2.Zero;
				// Friction in Farseer is per fixture, so the loop walks the whole FixtureList and
				// sets every fixture of the key body to 0.15, however many fixtures the key is
				// built from.
				for (int i = 0; i < keyRight.body.FixtureList.Count; i++)
				{
					keyRight.body.FixtureList[i].Friction = 0.15f;
				}
				// Built like the right key; only depth, start position and rotation differ.
				this.DynamicBodies.Add(
				keyLeft = new Key(this, 0.502f, goal, new Vector2(701.7013f, 912.7318f), -1.3860294f, GravityPlane.Normal, false, false, true));
				keyLeft.drawOffset = Vector2.Zero;
				for (int i = 0; i < keyLeft.body.FixtureList.Count; i++)
				{
					keyLeft.body.FixtureList[i].Friction = 0.15f;
				}
			}
			else
			{
				// The dark variant has no keys. The balls are not given the goal; the door is tied
				// to the button instead.
				this.DynamicBodies.Add(
					ballRight = new DeathBall(this, 0.51f, new Vector2(1246.948f, 1295), -0.2797887f, GravityPlane.Normal, false, false));
				// Both balls are created with the same rotation and differ only in depth and start
				// position.
				ballRight.drawOffset = Vector2.Zero;
				this.DynamicBodies.Add(
					ballTop = new DeathBall(this, 0.52f, new Vector2(727.0763f, 782.3973f), -0.2797887f, GravityPlane.Normal, false, false));
				ballTop.drawOffset = Vector2.Zero;
				// The button's only action delegate wraps goal.GoalLocks[0], so the door's first
				// lock is what it acts on.
				Button but;
				this.LevelObjects.Add(
					but = new Button(this, 0.302f, new LevelActionDelegates.ILevelActionDelegate[] { new LevelActionDelegates.GoalLockingDelegate(goal.GoalLocks[0]) }, 
					new Vector2(1662, 883), -0.5236014f, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.5f, false));
				// The button ignores both nearby loops so they do not collide with it. This
				// dereferences nearButtonPlatA and nearButtonPlatB, which is why
				// AddStaticPlatforms must have run first.
				but.IgnoreCollisionWith(nearButtonPlatA.body);
				but.IgnoreCollisionWith(nearButtonPlatB.body);
				// A 40 by 40 square shared by both small platforms below, which are turned to the
				// same -0.5236 rad as the button.
				Vertices verts = new Vertices(new Vector2[]
				{
					new Vector2(-20, -20.001f), new Vector2(-20, 20.001f), new Vector2(20, 20), new Vector2(20, -20)
				});
				// These two platforms go only into PhysicalBodies, not into either loop list, so
				// Reset never changes their collisions. They sit on either side of the button at
				// (1662, 883), one at lower x and one at higher.
				PhysicalBodies.Add(
					new Platform(this, 0.0f, new Vector2(1627, 912), -0.5236014f, verts, false, true));
				PhysicalBodies.Add(
					new Platform(this, 0.0f, new Vector2(1708, 868), -0.5236014f, verts, false, true));
			}
		}

		public override void AddStaticPlatforms()
		{
			// Base static platforms are added first; everything below belongs to this level.
			base.AddStaticPlatforms();

			// The lists are recreated on each call, so membership reflects only the bodies made in
			// this run.
			keyLoops = new List<PhysicalBody>();
			playerLoops = new List<PhysicalBody>();

			// One variable is reused for every platform, so each body can be appended to its group
			// straight after it is added.
			PhysicalBody b;
			// A closed outline that repeats its first vertex (420, 21) as its last. It is the
			// first keyLoops body, so after Reset it collides with the keys or ballTop and lets
			// the player pass through.
			PhysicalBodies.Add(
				b = new Platform(this, 0.3f, new Vector2(390, 252), 0.0f,
				new Vertices(new Vector2[] {
	new Vector2(420, 21), new Vector2(455, 21), new Vector2(488, 23), new Vector2(518, 27), new Vector2(555, 35), new Vector2(581, 43), new Vector2(604, 52), new Vector2(635, 67), new Vector2(661, 83), new Vector2(688, 103), new Vector2(701, 114), new Vector2(728, 141), new Vector2(748, 164), new Vector2(764, 185), new Vector2(782, 212), new Vector2(800, 243), new Vector2(803, 251), new Vector2(803, 264), new Vector2(800, 272), new Vector2(793, 280), new Vector2(784, 285), new Vector2(774, 286), new Vector2(766, 285), new Vector2(758, 281), new Vector2(751, 274), new Vector2(738, 250), new Vector2(722, 225), new Vector2(701, 197), new Vector2(688, 182), new Vector2(665, 159), new Vector2(645, 142), new Vector2(619, 124), new Vector2(587, 107), new Vector2(568, 99), new Vector2(536, 89), new Vector2(507, 83), new Vector2(473, 79), new Vector2(437, 78), new Vector2(404, 79), new Vector2(374, 82), new Vector2(338, 89), new Vector2(314, 96), new Vector2(281, 109), new Vector2(252, 124), new Vector2(226, 141), new Vector2(203, 159), new Vector2(180, 181), new Vector2(164, 199), new Vector2(146, 223), new Vector2(130, 249), new Vector2(117, 275), new Vector2(107, 300), new Vector2(99, 326), new Vector2(93, 353), new Vector2(88, 392), new Vector2(88, 442), new Vector2(91, 472), new Vector2(95, 494), new Vector2(102, 520), new Vector2(113, 550), new Vector2(124, 573), new Vector2(137, 595), new Vector2(154, 619), new Vector2(173, 641), new Vector2(194, 661), new Vector2(220, 681), new Vector2(248, 698), new Vector2(271, 709), new Vector2(295, 718), new Vector2(320, 725), new Vector2(347, 730), new Vector2(384, 733), new Vector2(421, 732), new Vector2(449, 729), new Vector2(474, 724), new Vector2(501, 716), new Vector2(521, 708), new Vector2(550, 693), new Vector2(575, 676), new Vector2(591, 663), new Vector2(614, 640), new Vector2(628, 624), new Vector2(640, 608), new Vector2(649, 593), new Vector2(662, 564), new Vector2(671, 536), new Vector2(677, 509), new Vector2(681, 478), new Vector2(681, 437), new Vector2(678, 412), new Vector2(673, 389), new Vector2(666, 367), new Vector2(658, 348), new Vector2(647, 327), new Vector2(634, 307), new Vector2(619, 288), new Vector2(593, 262), new Vector2(571, 245), new Vector2(550, 232), new Vector2(527, 221), new Vector2(505, 213), new Vector2(481, 207), new Vector2(459, 204), new Vector2(419, 204), new Vector2(396, 207), new Vector2(368, 214), new Vector2(344, 223), new Vector2(322, 234), new Vector2(301, 248), new Vector2(280, 266), new Vector2(267, 280), new Vector2(254, 297), new Vector2(245, 311), new Vector2(233, 335), new Vector2(225, 357), new Vector2(220, 377), new Vector2(217, 397), new Vector2(216, 420), new Vector2(217, 439), new Vector2(221, 464), new Vector2(227, 484), new Vector2(234, 501), new Vector2(244, 519), new Vector2(258, 538), new Vector2(279, 559), new Vector2(298, 573), new Vector2(315, 583), new Vector2(335, 592), new Vector2(358, 599), new Vector2(375, 602), new Vector2(396, 603), new Vector2(414, 602), new Vector2(432, 599), new Vector2(455, 592), new Vector2(476, 582), new Vector2(493, 571), new Vector2(509, 556), new Vector2(519, 544), new Vector2(527, 531), new Vector2(534, 517), new Vector2(540, 499), new Vector2(544, 477), new Vector2(544, 445), new Vector2(541, 426), new Vector2(533, 404), new Vector2(531, 394), new Vector2(532, 386), new Vector2(537, 376), new Vector2(543, 370), new Vector2(551, 366), new Vector2(561, 365), new Vector2(569, 366), new Vector2(577, 370), new Vector2(583, 376), new Vector2(589, 388), new Vector2(597, 415), new Vector2(601, 440), new Vector2(602, 462), new Vector2(601, 481), new Vector2(598, 501), new Vector2(594, 518), new Vector2(585, 543), new Vector2(575, 563), new Vector2(560, 585), new Vector2(541, 605), new Vector2(526, 618), new Vector2(506, 631), new Vector2(486, 641), new Vector2(462, 650), new Vector2(438, 656), new Vector2(405, 660), new Vector2(386, 660), new Vector2(363, 658), new Vector2(339, 653), new Vector2(319, 647), new Vector2(298, 638), new Vector2(278, 628), new Vector2(259, 616), new Vector2(241, 602), new Vector2(227, 589), new Vector2(210, 570), new Vector2(194, 547), new Vector2(180, 520), new Vector2(172, 500), new Vector2(165, 475), new Vector2(160, 444), new Vector2(159, 417), new Vector2(160, 393), new Vector2(164, 366), new Vector2(170, 342), new Vector2(179, 316), new Vector2(193, 287), new Vector2(207, 264), new Vector2(219, 248), new Vector2(232, 233), new Vector2(252, 214), new Vector2(275, 196), new Vector2(296, 183), new Vector2(320, 171), new Vector2(353, 159), new Vector2(375, 153), new Vector2(404, 148), new Vector2(430, 146), new Vector2(462, 147), new Vector2(486, 150), new Vector2(517, 157), new Vector2(541, 165), new Vector2(560, 173), new Vector2(590, 189), new Vector2(615, 206), new Vector2(641, 228), new Vector2(662, 250), new Vector2(681, 274), new Vector2(697, 299), new Vector2(709, 322), new Vector2(722, 354), new Vector2(731, 386), new Vector2(736, 413), new Vector2(739, 453), new Vector2(738, 481), new Vector2(734, 514), new Vector2(726, 551), new Vector2(718, 577), new Vector2(706, 607), new Vector2(695, 628), new Vector2(678, 653), new Vector2(661, 674), new Vector2(645, 691), new Vector2(622, 712), new Vector2(597, 731), new Vector2(571, 747), new Vector2(547, 759), new Vector2(525, 768), new Vector2(497, 777), new Vector2(466, 784), new Vector2(427, 789), new Vector2(393, 790), new Vector2(363, 789), new Vector2(329, 785), new Vector2(297, 778), new Vector2(262, 767), new Vector2(236, 756), new Vector2(211, 743), new Vector2(180, 723), new Vector2(156, 704), new Vector2(131, 680), new Vector2(110, 656), new Vector2(92, 631), new Vector2(79, 610), new Vector2(62, 576), new Vector2(46, 532), new Vector2(39, 505), new Vector2(34, 477), new Vector2(31, 449), new Vector2(30, 418), new Vector2(31, 390), new Vector2(34, 360), new Vector2(40, 327), new Vector2(47, 300), new Vector2(58, 268), new Vector2(68, 245), new Vector2(80, 221), new Vector2(98, 192), new Vector2(116, 167), new Vector2(135, 145), new Vector2(154, 126), new Vector2(177, 106), new Vector2(214, 80), new Vector2(235, 68), new Vector2(264, 54), new Vector2(287, 45), new Vector2(319, 35), new Vector2(345, 29), new Vector2(378, 24), new Vector2(420, 21)}), true)); keyLoops.Add(b);
			// First playerLoops body. The player collides with it, while the keys and ballTop pass
			// through it.
			PhysicalBodies.Add(
				b = new Platform(this, 0.4001f, new Vector2(250, 0), 0.0f, 
				new Vertices(new Vector2[] {
	new Vector2(1060, 1159), new Vector2(1091, 1159), new Vector2(1120, 1164), new Vector2(1143, 1171), new Vector2(1162, 1179), new Vector2(1180, 1189), new Vector2(1200, 1203), new Vector2(1214, 1215), new Vector2(1228, 1229), new Vector2(1242, 1246), new Vector2(1254, 1264), new Vector2(1263, 1280), new Vector2(1275, 1310), new Vector2(1281, 1330), new Vector2(1285, 1350), new Vector2(1288, 1381), new Vector2(1288, 1400), new Vector2(1286, 1423), new Vector2(1282, 1446), new Vector2(1275, 1472), new Vector2(1267, 1493), new Vector2(1256, 1516), new Vector2(1246, 1534), new Vector2(1229, 1558), new Vector2(1208, 1582), new Vector2(1190, 1599), new Vector2(1173, 1613), new Vector2(1149, 1629), new Vector2(1132, 1639), new Vector2(1099, 1654), new Vector2(1077, 1662), new Vector2(1041, 1671), new Vector2(1007, 1676), new Vector2(976, 1677), new Vector2(959, 1677), new Vector2(936, 1675), new Vector2(891, 1667), new Vector2(491, 1560), new Vector2(420, 1541), new Vector2(387, 1530), new Vector2(354, 1516), new Vector2(327, 1501), new Vector2(302, 1484), new Vector2(283, 1469), new Vector2(260, 1447), new Vector2(239, 1423), new Vector2(220, 1397), new Vector2(208, 1376), new Vector2(196, 1351), new Vector2(187, 1327), new Vector2(179, 1297), new Vector2(175, 1276), new Vector2(173, 1256), new Vector2(173, 1247), new Vector2(174, 1241), new Vector2(175, 1239), new Vector2(200, 1238), new Vector2(213, 1238), new Vector2(218, 1238), new Vector2(222, 1239), new Vector2(225, 1242), new Vector2(225, 1254), new Vector2(228, 1277), new Vector2(236, 1309), new Vector2(242, 1326), new Vector2(254, 1351), new Vector2(266, 1371), new Vector2(278, 1388), new Vector2(293, 1406), new Vector2(321, 1433), new Vector2(343, 1449), new Vector2(362, 1461), new Vector2(394, 1477), new Vector2(411, 1482), new Vector2(412, 1484), new Vector2(426, 1487), new Vector2(430, 1490), new Vector2(863, 1606), new Vector2(901, 1616), new Vector2(931, 1622), new Vector2(957, 1625), new Vector2(985, 1625), new Vector2(1023, 1622), new Vector2(1059, 1613), new Vector2(1084, 1604), new Vector2(1105, 1594), new Vector2(1130, 1579), new Vector2(1146, 1568), new Vector2(1164, 1552), new Vector2(1182, 1533), new Vector2(1202, 1506), new Vector2(1214, 1484), new Vector2(1221, 1469), new Vector2(1230, 1440), new Vector2(1234, 1421), new Vector2(1236, 1398), new Vector2(1236, 1379), new Vector2(1233, 1355), new Vector2(1228, 1334), new Vector2(1219, 1310), new Vector2(1209, 1291), new Vector2(1191, 1266), new Vector2(1176, 1251), new Vector2(1158, 1237), new Vector2(1143, 1228), new Vector2(1126, 1220), new Vector2(1111, 1215), new Vector2(1089, 1211), new Vector2(1064, 1211), new Vector2(1049, 1213), new Vector2(1034, 1217), new Vector2(1021, 1222), new Vector2(1009, 1228), new Vector2(997, 1236), new Vector2(982, 1250), new Vector2(971, 1263), new Vector2(961, 1281), new Vector2(957, 1292), new Vector2(954, 1307), new Vector2(954, 1330), new Vector2(957, 1344), new Vector2(961, 1355), new Vector2(968, 1367), new Vector2(973, 1374), new Vector2(986, 1386), new Vector2(999, 1394), new Vector2(1014, 1398), new Vector2(1026, 1399), new Vector2(1038, 1397), new Vector2(1050, 1392), new Vector2(1061, 1383), new Vector2(1063, 1382), new Vector2(1069, 1401), new Vector2(1073, 1416), new Vector2(1075, 1424), new Vector2(1076, 1428), new Vector2(1077, 1431), new Vector2(1077, 1434), new Vector2(1078, 1436), new Vector2(1065, 1443), new Vector2(1044, 1449), new Vector2(1028, 1451), new Vector2(1009, 1450), new Vector2(989, 1445), new Vector2(975, 1440), new Vector2(958, 1430), new Vector2(944, 1419), new Vector2(933, 1408), new Vector2(923, 1394), new Vector2(915, 1380), new Vector2(906, 1356), new Vector2(902, 1333), new Vector2(901, 1317), new Vector2(905, 1286), new Vector2(912, 1264), new Vector2(919, 1249), new Vector2(927, 1235), new Vector2(943, 1215), new Vector2(957, 1201), new Vector2(974, 1188), new Vector2(992, 1178), new Vector2(1013, 1169), new Vector2(1030, 1164), new Vector2(1060, 1159)}), true)); playerLoops.Add(b);
			// Second playerLoops body, also created with position (250, 0).
			PhysicalBodies.Add(
				b = new Platform(this, 0.6001f, new Vector2(250, 0), 0.0f, 
				new Vertices(new Vector2[] {new Vector2(391, 981), new Vector2(422, 981), new Vector2(444, 984), new Vector2(460, 987), new Vector2(479, 993), new Vector2(494, 999), new Vector2(512, 1009), new Vector2(533, 1024), new Vector2(552, 1042), new Vector2(567, 1060), new Vector2(579, 1079), new Vector2(588, 1100), new Vector2(594, 1120), new Vector2(597, 1135), new Vector2(598, 1157), new Vector2(597, 1178), new Vector2(594, 1193), new Vector2(587, 1215), new Vector2(580, 1230), new Vector2(566, 1251), new Vector2(553, 1265), new Vector2(537, 1278), new Vector2(515, 1290), new Vector2(499, 1296), new Vector2(480, 1300), new Vector2(452, 1300), new Vector2(429, 1295), new Vector2(415, 1290), new Vector2(402, 1283), new Vector2(390, 1274), new Vector2(377, 1261), new Vector2(368, 1248), new Vector2(365, 1243), new Vector2(387, 1220), new Vector2(395, 1212), new Vector2(399, 1208), new Vector2(401, 1206), new Vector2(403, 1204), new Vector2(405, 1202), new Vector2(408, 1212), new Vector2(412, 1220), new Vector2(417, 1227), new Vector2(425, 1235), new Vector2(432, 1240), new Vector2(443, 1245), new Vector2(454, 1248), new Vector2(462, 1249), new Vector2(473, 1248), new Vector2(490, 1244), new Vector2(502, 1238), new Vector2(512, 1231), new Vector2(520, 1224), new Vector2(534, 1205), new Vector2(542, 1187), new Vector2(545, 1172), new Vector2(546, 1155), new Vector2(544, 1133), new Vector2(539, 1117), new Vector2(531, 1101), new Vector2(521, 1086), new Vector2(505, 1069), new Vector2(493, 1059), new Vector2(473, 1047), new Vector2(451, 1038), new Vector2(432, 1034), new Vector2(409, 1033), new Vector2(396, 1033), new Vector2(374, 1036), new Vector2(356, 1041), new Vector2(337, 1049), new Vector2(321, 1057), new Vector2(295, 1076), new Vector2(274, 1097), new Vector2(259, 1117), new Vector2(249, 1134), new Vector2(239, 1155), new Vector2(237, 1165), new Vector2(235, 1166), new Vector2(230, 1185), new Vector2(226, 1208), new Vector2(225, 1239), new Vector2(225, 1243), new Vector2(224, 1245), new Vector2(219, 1247), new Vector2(186, 1247), new Vector2(180, 1247), new Vector2(174, 1244), new Vector2(173, 1225), new Vector2(174, 1206), new Vector2(178, 1179), new Vector2(186, 1149), new Vector2(188, 1148), new Vector2(190, 1138), new Vector2(203, 1109), new Vector2(216, 1087), new Vector2(231, 1067), new Vector2(246, 1050), new Vector2(266, 1032), new Vector2(285, 1018), new Vector2(303, 1007), new Vector2(322, 998), new Vector2(344, 990), new Vector2(364, 985), new Vector2(391, 981)}), true)); playerLoops.Add(b);

			// Kept in a field, not in either list, so its collisions are whatever the defaults and
			// the button's ignore call make them.
			PhysicalBodies.Add(
				nearButtonPlatA = new Platform(this, 0.3f, new Vector2(1338, 477), 0.0f,
				new Vertices(new Vector2[] {
	new Vector2(352, 286), new Vector2(370, 286), new Vector2(385, 288), new Vector2(403, 294), new Vector2(416, 301), new Vector2(428, 310), new Vector2(440, 323), new Vector2(448, 335), new Vector2(454, 348), new Vector2(459, 367), new Vector2(461, 382), new Vector2(461, 397), new Vector2(459, 415), new Vector2(455, 431), new Vector2(449, 447), new Vector2(440, 464), new Vector2(427, 482), new Vector2(420, 489), new Vector2(417, 492), new Vector2(415, 494), new Vector2(409, 490), new Vector2(393, 474), new Vector2(386, 467), new Vector2(382, 463), new Vector2(380, 461), new Vector2(378, 459), new Vector2(376, 457), new Vector2(374, 455), new Vector2(387, 440), new Vector2(393, 431), new Vector2(398, 421), new Vector2(403, 404), new Vector2(404, 390), new Vector2(402, 373), new Vector2(398, 363), new Vector2(392, 355), new Vector2(383, 348), new Vector2(373, 344), new Vector2(361, 343), new Vector2(352, 344), new Vector2(343, 349), new Vector2(329, 349), new Vector2(320, 345), new Vector2(315, 341), new Vector2(310, 334), new Vector2(307, 324), new Vector2(307, 317), new Vector2(309, 309), new Vector2(315, 300), new Vector2(322, 295), new Vector2(334, 290), new Vector2(352, 286)}), true));
			// Goes into keyLoops and is also stored as nearButtonPlatB. The button's ignore call
			// and Reset's filters therefore both apply to this single body.
			PhysicalBodies.Add(
				b = new Platform(this, 0.3f, new Vector2(250, 0), 0.0f, 
				new Vertices(new Vector2[] {
	new Vector2(1432, 495), new Vector2(1463, 495), new Vector2(1490, 497), new Vector2(1513, 500), new Vector2(1545, 507), new Vector2(1580, 518), new Vector2(1606, 529), new Vector2(1631, 542), new Vector2(1662, 562), new Vector2(1686, 581), new Vector2(1744, 637), new Vector2(1846, 739), new Vector2(1890, 783), new Vector2(1914, 807), new Vector2(1929, 822), new Vector2(1938, 831), new Vector2(1946, 839), new Vector2(1952, 845), new Vector2(1956, 849), new Vector2(1959, 852), new Vector2(1963, 857), new Vector2(1966, 860), new Vector2(1968, 862), new Vector2(1970, 863), new Vector2(1972, 866), new Vector2(1974, 867), new Vector2(1975, 869), new Vector2(1977, 870), new Vector2(1978, 872), new Vector2(1980, 873), new Vector2(1981, 875), new Vector2(1983, 877), new Vector2(1953, 907), new Vector2(1947, 913), new Vector2(1944, 916), new Vector2(1942, 918), new Vector2(1726, 702), new Vector2(1662, 638), new Vector2(1648, 624), new Vector2(1622, 604), new Vector2(1594, 587), new Vector2(1571, 576), new Vector2(1547, 567), new Vector2(1522, 560), new Vector2(1495, 555), new Vector2(1458, 552), new Vector2(1421, 553), new Vector2(1393, 556), new Vector2(1368, 561), new Vector2(1341, 569), new Vector2(1321, 577), new Vector2(1292, 592), new Vector2(1267, 609), new Vector2(1251, 622), new Vector2(1228, 645), new Vector2(1214, 661), new Vector2(1202, 677), new Vector2(1193, 692), new Vector2(1180, 721), new Vector2(1171, 749), new Vector2(1165, 776), new Vector2(1161, 807), new Vector2(1161, 848), new Vector2(1164, 873), new Vector2(1169, 896), new Vector2(1176, 918), new Vector2(1184, 937), new Vector2(1195, 958), new Vector2(1208, 978), new Vector2(1223, 997), new Vector2(1249, 1023), new Vector2(1271, 1040), new Vector2(1292, 1053), new Vector2(1315, 1064), new Vector2(1337, 1072), new Vector2(1361, 1078), new Vector2(1383, 1081), new Vector2(1423, 1081), new Vector2(1446, 1078), new Vector2(1474, 1071), new Vector2(1498, 1062), new Vector2(1520, 1051), new Vector2(1541, 1037), new Vector2(1562, 1019), new Vector2(1575, 1005), new Vector2(1588, 988), new Vector2(1597, 974), new Vector2(1609, 950), new Vector2(1617, 928), new Vector2(1622, 908), new Vector2(1625, 888), new Vector2(1626, 865), new Vector2(1625, 846), new Vector2(1621, 821), new Vector2(1615, 801), new Vector2(1608, 784), new Vector2(1598, 766), new Vector2(1584, 747), new Vector2(1563, 726), new Vector2(1544, 712), new Vector2(1527, 702), new Vector2(1507, 693), new Vector2(1484, 686), new Vector2(1467, 683), new Vector2(1446, 682), new Vector2(1428, 683), new Vector2(1410, 686), new Vector2(1387, 693), new Vector2(1366, 703), new Vector2(1349, 714), new Vector2(1333, 729), new Vector2(1323, 741), new Vector2(1315, 754), new Vector2(1308, 768), new Vector2(1302, 786), new Vector2(1298, 808), new Vector2(1298, 840), new Vector2(1301, 859), new Vector2(1306, 875), new Vector2(1313, 891), new Vector2(1323, 907), new Vector2(1338, 923), new Vector2(1347, 931), new Vector2(1358, 938), new Vector2(1373, 945), new Vector2(1392, 950), new Vector2(1409, 952), new Vector2(1423, 951), new Vector2(1434, 948), new Vector2(1447, 942), new Vector2(1463, 930), new Vector2(1465, 928), new Vector2(1471, 932), new Vector2(1487, 948), new Vector2(1494, 955), new Vector2(1498, 959), new Vector2(1500, 961), new Vector2(1502, 963), new Vector2(1504, 965), new Vector2(1506, 967), new Vector2(1499, 975), new Vector2(1483, 987), new Vector2(1463, 998), new Vector2(1443, 1005), new Vector2(1427, 1008), new Vector2(1409, 1009), new Vector2(1387, 1007), new Vector2(1364, 1002), new Vector2(1349, 997), new Vector2(1330, 988), new Vector2(1314, 978), new Vector2(1297, 964), new Vector2(1283, 949), new Vector2(1268, 928), new Vector2(1258, 909), new Vector2(1249, 885), new Vector2(1243, 860), new Vector2(1240, 829), new Vector2(1241, 805), new Vector2(1245, 779), new Vector2(1253, 752), new Vector2(1266, 724), new Vector2(1276, 708), new Vector2(1287, 694), new Vector2(1304, 677), new Vector2(1316, 667), new Vector2(1336, 654), new Vector2(1356, 644), new Vector2(1380, 635), new Vector2(1404, 629), new Vector2(1437, 625), new Vector2(1456, 625), new Vector2(1479, 627), new Vector2(1503, 632), new Vector2(1523, 638), new Vector2(1544, 647), new Vector2(1564, 657), new Vector2(1583, 669), new Vector2(1601, 683), new Vector2(1615, 696), new Vector2(1632, 715), new Vector2(1648, 738), new Vector2(1662, 765), new Vector2(1670, 785), new Vector2(1677, 810), new Vector2(1682, 841), new Vector2(1683, 868), new Vector2(1682, 892), new Vector2(1678, 919), new Vector2(1672, 943), new Vector2(1663, 969), new Vector2(1649, 998), new Vector2(1635, 1021), new Vector2(1623, 1037), new Vector2(1610, 1052), new Vector2(1590, 1071), new Vector2(1567, 1089), new Vector2(1546, 1102), new Vector2(1522, 1114), new Vector2(1489, 1126), new Vector2(1467, 1132), new Vector2(1438, 1137), new Vector2(1412, 1139), new Vector2(1380, 1138), new Vector2(1356, 1135), new Vector2(1325, 1128), new Vector2(1301, 1120), new Vector2(1282, 1112), new Vector2(1252, 1096), new Vector2(1227, 1079), new Vector2(1201, 1057), new Vector2(1180, 1035), new Vector2(1161, 1011), new Vector2(1145, 986), new Vector2(1133, 963), new Vector2(1120, 931), new Vector2(1111, 899), new Vector2(1106, 872), new Vector2(1103, 832), new Vector2(1104, 804), new Vector2(1108, 771), new Vector2(1116, 734), new Vector2(1124, 708), new Vector2(1136, 678), new Vector2(1147, 657), new Vector2(1164, 632), new Vector2(1181, 611), new Vector2(1197, 594), new Vector2(1220, 573), new Vector2(1245, 554), new Vector2(1271, 538), new Vector2(1295, 526), new Vector2(1317, 517), new Vector2(1345, 508), new Vector2(1376, 501), new Vector2(1415, 496)}), true)); keyLoops.Add(b); nearButtonPlatB = b;

			// A 40 by 560 bar centred on the origin. It gets its tilt from rotating the vertices
			// here, since the platform below is created with rotation 0.
			Vertices v = new Vertices(new Vector2[] {
new Vector2(-20, -280), new Vector2(20, -280), new Vector2(20, 280), new Vector2(-20, 280)});
			v.Rotate(-0.50213f);

			// Third keyLoops body.
			PhysicalBodies.Add(
				b = new Platform(this, 0.3f, new Vector2(1247, 674), 0.0f, v, true)); keyLoops.Add(b);
			// Fourth and last keyLoops body: a narrow slanted strip with a rounded top end.
			PhysicalBodies.Add(
				b = new Platform(this, 0.3f, new Vector2(927, 447), 0.0f, 
				new Vertices(new Vector2[] {
	new Vector2(136, 96), new Vector2(147, 97), new Vector2(154, 100), new Vector2(162, 107), new Vector2(483, 662), new Vector2(554, 785), new Vector2(565, 804), new Vector2(570, 813), new Vector2(572, 817), new Vector2(573, 819), new Vector2(574, 821), new Vector2(575, 823), new Vector2(577, 825), new Vector2(518, 796), new Vector2(496, 785), new Vector2(488, 781), new Vector2(482, 778), new Vector2(116, 144), new Vector2(112, 136), new Vector2(110, 129), new Vector2(110, 122), new Vector2(112, 114), new Vector2(117, 106), new Vector2(124, 100), new Vector2(131, 97)}), true)); keyLoops.Add(b);
			// A narrow slanted strip in playerLoops.
			PhysicalBodies.Add(
				b = new Platform(this, 0.3f, new Vector2(669, 712), 0.0f, 
				new Vertices(new Vector2[] {
	new Vector2(1008, 54), new Vector2(1018, 55), new Vector2(1025, 58), new Vector2(1033, 65), new Vector2(1037, 72), new Vector2(1039, 79), new Vector2(1039, 86), new Vector2(1038, 92), new Vector2(1034, 100), new Vector2(1027, 107), new Vector2(189, 530), new Vector2(117, 566), new Vector2(105, 571), new Vector2(98, 572), new Vector2(94, 571), new Vector2(100, 557), new Vector2(124, 513), new Vector2(131, 500), new Vector2(135, 493), new Vector2(578, 268), new Vector2(947, 82), new Vector2(987, 62), new Vector2(1002, 55)}), true)); playerLoops.Add(b);
			// Two prebuilt boxes from BoxStatic close out playerLoops, each with its own rotation
			// (0.24 and 0.29 rad). That brings playerLoops to five bodies.
			PhysicalBodies.Add(
				b = new Platform(this, 0.0f, new Vector2(418, 1112), 0.24f, BoxStatic.Get(BoxType.boxp5by1), true, true)); playerLoops.Add(b);
			PhysicalBodies.Add(
				b = new Platform(this, 0.0f, new Vector2(663, 1492), 0.29f, BoxStatic.Get(BoxType.box1byp5), true, true)); playerLoops.Add(b);
		}

		public override void AddAdditionalLevelObjects()
		{
			// Base objects are added before this level's scenery and trigger regions.
			base.AddAdditionalLevelObjects();

			#region Scenery
			// All scenery uses scale 0.625. The depths fall into two bands: 0.193 to 0.25 plus one
			// image at 0.6, and 0.7 to 0.807 for the overlays.
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.196f, type: ImageType.W1L8Background1,
				position: new Vector2(662f, 1235.5f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.2f, type: ImageType.W1L8Background1b,
				position: new Vector2(1233.75f, 1347.75f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.25f, type: ImageType.W1L8Background1c,
				position: new Vector2(1248.5f, 1363f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.6f, type: ImageType.W1L8Background1d,
				position: new Vector2(684.5f, 1178f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.201f, type: ImageType.W1L8Background2,
				position: new Vector2(823.75f, 593f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.202f, type: ImageType.W1L8Background2b,
				position: new Vector2(1752.5f, 809f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.193f, type: ImageType.W1L8Background3,
				position: new Vector2(943.75f, 758f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.194f, type: ImageType.W1L8Background4,
				position: new Vector2(1783.25f, 858.5f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.195f, type: ImageType.W1L8Background5,
				position: new Vector2(958f, 1404.5f), rotation: 0f, scale: 0.625f));
			// From here on the images use the overlay band, 0.7 and up.
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.7f, type: ImageType.W1L8Overlay1,
				position: new Vector2(660f, 1266.25f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.701f, type: ImageType.W1L8Overlay1b,
				position: new Vector2(1237.75f, 1369.75f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.702f, type: ImageType.W1L8Overlay2,
				position: new Vector2(800.5f, 638.5f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.703f, type: ImageType.W1L8Overlay2b,
				position: new Vector2(1717f, 861.5f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.802f, type: ImageType.W1L8Overlay3,
				position: new Vector2(1224f, 982.5f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.803f, type: ImageType.W1L8Overlay4,
				position: new Vector2(770.25f, 545.5f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.804f, type: ImageType.W1L8Overlay5,
				position: new Vector2(1058f, 1144.25f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.805f, type: ImageType.W1L8Overlay6,
				position: new Vector2(689f, 597f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.806f, type: ImageType.W1L8Overlay7,
				position: new Vector2(1212f, 735.75f), rotation: 0f, scale: 0.625f));
			this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.807f, type: ImageType.W1L8Overlay8,
				position: new Vector2(1707.75f, 871f), rotation: 0f, scale: 0.625f));
#endregion

			// Depth 0.8019 lies between Overlay2b (0.703) and Overlay3 (0.802). The image is
			// positioned at (1689.5, 827.5), next to the point (1690, 825) that Draw measures key
			// distances from.
			coverup = new SingleImageScenery(this, depth: 0.8019f, type: ImageType.W1L8Coverup1,
				position: new Vector2(1689.5f, 827.5f), rotation: 0f, scale: 0.625f);

			// A 100 by 100 square shared by the first two trigger regions. This Vertices named b
			// is separate from the PhysicalBody b in AddStaticPlatforms.
			Vertices b = new Vertices(new Vector2[] {
new Vector2(-50, -50), new Vector2(-50, 50), new Vector2(50, 50), new Vector2(50, -50)});
			// The square is rotated in place by -0.5 rad before both regions receive it.
			b.Rotate(-0.5f);
			// Trigger regions exist only in the normal variant; the dark variant adds a single
			// image instead.
			if (!GameWorld.EnableDarkWorlds)
			{
				// Each region receives both loop lists and a final value that varies per region
				// (0.75, 0.5, 0.5, 0.61, 0.5). This first region passes playerLoops before
				// keyLoops.
				this.LevelObjects.Add(new EscherianTriggerRegion(this, b, new Vector2(1649, 797), playerLoops, keyLoops, 0.75f));
				// Sits just below the first region and is the only one that passes keyLoops before
				// playerLoops.
				this.LevelObjects.Add(new EscherianTriggerRegion(this, b, new Vector2(1686, 891), keyLoops, playerLoops, 0.5f));
				// The remaining three regions use prebuilt BoxStatic shapes and pass the lists in
				// the same order as the first region.
				this.LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box2by2), new Vector2(976, 1194), playerLoops, keyLoops, 0.5f));
				this.LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(442, 1197), playerLoops, keyLoops, 0.61f));
				this.LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(637, 1376), playerLoops, keyLoops, 0.5f));
			}
			else
			{
				// Placed at the same -0.5236 rad angle as the dark-variant door, button and button
				// platforms.
				this.LevelObjects.Add(new SingleImageScenery(this, depth: 0.808f, type: ImageType.KeyBlock,
					position: new Vector2(1694f, 943f), rotation: -0.5236014f, scale: 0.135f));
			}
		}

		public override void SetPlayerSpawnPoint()
		{
			// The base spawn is replaced by the values below.
			base.SetPlayerSpawnPoint();
			// Also the second-to-last cinematic keyframe, so the tour pauses on the spawn before
			// pulling back to the starting view.
			this.PlayerStartPosition = new Vector2(769.8579f, 1406.635f);
			this.PlayerStartRotation = -12.30516f;
		}

		public override void Reset()
		{
			// The shadow thread is paused across the base reset and the filter changes, then
			// resumed at the end.
			ShadowDisplay.StopThread();
			// The base reset runs before the filters below, so the filters here are the state
			// every restart ends in.
			base.Reset();
			// Each branch touches only the objects its variant created, so no null field is
			// dereferenced.
			if (!GameWorld.EnableDarkWorlds)
			{
				// Each keyLoops body collides with both keys and ignores the player.
				for (int i = 0; i < keyLoops.Count; i++)
				{
					PhysicalBody pb = keyLoops[i];
					pb.ResetCollisionWith(keyLeft.body);
					pb.ResetCollisionWith(keyRight.body);
					pb.IgnoreCollisionWith(GameWorld.player.body);
				}
				// Each playerLoops body does the reverse: it ignores both keys and collides with
				// the player.
				for (int i = 0; i < playerLoops.Count; i++)
				{
					PhysicalBody pb = playerLoops[i];
					pb.IgnoreCollisionWith(keyLeft.body);
					pb.IgnoreCollisionWith(keyRight.body);
					pb.ResetCollisionWith(GameWorld.player.body);
				}
				// The player also ignores both keys directly, so the keys pass through the player
				// wherever they meet.
				GameWorld.player.IgnoreCollisionWith(keyLeft.body);
				GameWorld.player.IgnoreCollisionWith(keyRight.body);
			}
			else
			{
				// In the dark variant, keyLoops collides with ballTop, ignores ballRight and
				// ignores the player.
				for (int i = 0; i < keyLoops.Count; i++)
				{
					PhysicalBody pb = keyLoops[i];
					pb.IgnoreCollisionWith(ballRight.body);
					pb.ResetCollisionWith(ballTop.body);
					pb.IgnoreCollisionWith(GameWorld.player.body);
				}
				// playerLoops collides with ballRight and the player, and ignores ballTop, so
				// ballRight shares the player's loops.
				for (int i = 0; i < playerLoops.Count; i++)
				{
					PhysicalBody pb = playerLoops[i];
					pb.ResetCollisionWith(ballRight.body);
					pb.IgnoreCollisionWith(ballTop.body);
					pb.ResetCollisionWith(GameWorld.player.body);
				}
				// The player ignores both balls.
				GameWorld.player.IgnoreCollisionWith(ballRight.body);
				GameWorld.player.IgnoreCollisionWith(ballTop.body);
				// ballRight sits at 0.611, one thousandth above the player's 0.61. The ball that
				// shares the player's loops is given a depth next to the player's.
				GameWorld.player.LayerDepth = 0.61f;
				ballRight.LayerDepth = 0.611f;
			}
			// Matches the StopThread at the top of Reset.
			ShadowDisplay.ResumeThread();
		}

		public override void Update()
		{
			// Base update runs before the fall-off checks.
			base.Update();
			// The normal variant watches both keys; the dark variant watches only ballTop.
			if (!GameWorld.EnableDarkWorlds)
			{
				// The check is skipped while the time backtracker is active or the player is
				// entering a doorway.
				if (!TimeBacktracker.IsActive() && GameWorld.player.state != PlayerState.EnteringDoorway)
				{
					// Squared distance from the camera centre is compared with the squared radius,
					// which avoids a square root, and either key can trigger the end. Example:
					// with a radius of 1000 the threshold is 1,000,000. A key offset by (600, 800)
					// gives exactly 1,000,000 and, because the test is >=, already ends the level.
					if ((keyLeft.body.Position - this.camera.AABBCenter).LengthSquared() >= this.camera.BoundingCircleRadius * this.camera.BoundingCircleRadius ||
						(keyRight.body.Position - this.camera.AABBCenter).LengthSquared() >= this.camera.BoundingCircleRadius * this.camera.BoundingCircleRadius)
					{
						// The static scenario is set before the screen is created, so the new
						// LevelOverScreen sees KeyFallOff.
						LevelOverScreen.Scenerio = LevelResetScenerio.KeyFallOff;
						GameWorld.screens.Add(new LevelOverScreen());
					}
				}
			}
			else
				if (!TimeBacktracker.IsActive() && GameWorld.player.state != PlayerState.EnteringDoorway)
				{
					// Only ballTop is measured in this variant, against the same squared-radius
					// threshold as the keys.
					if ((ballTop.body.Position - this.camera.AABBCenter).LengthSquared() >= this.camera.BoundingCircleRadius * this.camera.BoundingCircleRadius)
					{
						LevelOverScreen.Scenerio = LevelResetScenerio.DeathBallFallOff;
						GameWorld.screens.Add(new LevelOverScreen());
					}
				}
		}

		public override void Draw()
		{
			// The coverup is drawn after everything base.Draw renders.
			base.Draw();
			// Runs only in the normal variant. The coverup is drawn when a key has LayerDepth
			// above 0.7 and lies within the square root of 8000, about 89.4 units, of (1690, 825).
			// Example: a key at (1750, 825) gives 60² = 3600, below 8000, so the image is drawn. A
			// key at (1790, 825) gives 10000, so it is not.
			if(!GameWorld.EnableDarkWorlds)
			if (
				(keyLeft.LayerDepth > 0.7 && (new Vector2(1690, 825) - keyLeft.body.Position).LengthSquared() < 8000f) || 
				(keyRight.LayerDepth > 0.7 && (new Vector2(1690, 825) - keyRight.body.Position).LengthSquared() < 8000f)
				)
				coverup.Draw();
		}
	}
}
