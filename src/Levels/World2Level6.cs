/*
 * Builds one puzzle level. The constructor sets up a scripted camera sequence, then calls the Add
 * methods and Reset in a fixed order, and finally starts the music. The EnableDarkWorlds flag
 * chooses between two layouts. Single-player mode has a death ball and one chained key.
 * Dark-worlds mode has two goals, two keys and a mirrored player, all registered with a
 * TwoPlayerHelper. In both modes a button enables the vortex, and Update watches the ball and both
 * players to end the level or ease the rotation cap.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Rendering;
using TheBridge.Levels.Enums;
using TheBridge.Levels.LevelActionDelegates;

namespace TheBridge.Levels
{
	class World2Level6 : LevelBase
	{
        private readonly GameElements.TwoPlayerHelper twoPlayerHelper;
		/// <summary>
		/// Shifts a group of positions by a fixed amount; for example, the single-player goal at
		/// (530,1079) ends up at (640,986).
		/// </summary>
		private static readonly Vector2 BottomSectionOffset = new Vector2(110f, -93f);
		/// <summary>
		/// ball and both helper platforms are only created when dark worlds are off, and they stay
		/// null otherwise; goal2 and key2 exist only in dark-worlds mode.
		/// </summary>
		DeathBall ball; Platform belowButtonPlatform, buttonHelperPlatform, buttonHelperPlatform2;
		Vortex field; Goal goal, goal2; Key key, key2;
		/// <summary>
		/// Update eases the rotation speed cap toward this target each frame; 0.0075 matches the
		/// value passed to the base constructor.
		/// </summary>
		float targetRotationCap;
		public World2Level6() : base(LevelTitle.World2Level6, 0.0075f, new Vector2(0, -1))
		{
			// The shadow thread stays paused while objects are built and resumes at the end of the
			// constructor.
			ShadowDisplay.StopThread();

			FarseerPhysics.Settings.MakeBasicPhysics();

			float goalRot = (float)Math.PI;
			camera = new GameCamera(new Vector2(356f, 676.4f), 890f);

			if (!GameWorld.EnableDarkWorlds)
			{
				// Each mode adds its own camera keyframes, all using the goal rotation.
				camera.cinematics.Add(new Vector2(258, 492), goalRot, 1.2f, 0);
				camera.cinematics.Add(new Vector2(258, 492), goalRot, 1.2f, 1.35f);
				camera.cinematics.Add(new Vector2(530, 650), goalRot, 1.6f, 1);
				camera.cinematics.Add(new Vector2(530, 650), goalRot, 1.6f, 1);
				camera.cinematics.Add(new Vector2(587, 838), goalRot, 2.1f, 1.35f);
				camera.cinematics.Add(new Vector2(587, 838), goalRot, 2.1f, 0.95f);
				// Count is 6 here, so DoorUnlockFrame points at the keyframe added next.
				camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
				camera.cinematics.Add(new Vector2(587, 838), goalRot, 2.1f, 0.35f);
				camera.cinematics.Add(new Vector2(354f, 857), goalRot, 1.9f, 1);
			}
            else
            {
                camera.cinematics.Add(new Vector2(258, 592), goalRot, 1.6f, 0); 
				camera.cinematics.Add(new Vector2(258, 592), goalRot, 1.6f, 1.4f); 
				// Count is 2 at this point; a second offset of 5 is also set for the second door.
				camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
				camera.cinematics.SecondDoorUnlockFrameDifference = 5;
				camera.cinematics.Add(new Vector2(258, 592), goalRot, 1.6f, 0.4f);
				camera.cinematics.Add(new Vector2(570, 600), goalRot, 1.6f, 1f);
				camera.cinematics.Add(new Vector2(570, 600), goalRot, 1.6f, 3f);
				camera.cinematics.Add(new Vector2(354f, 857), goalRot, 1.9f, 1);
				camera.cinematics.Add(new Vector2(354f, 857), goalRot, 1.9f, 0.4f);
				camera.cinematics.Add(new Vector2(354f, 857), goalRot, 1.9f, 1);
            }

			// Both sequences end at the camera's starting position before the sequence runs.
			camera.cinematics.Add(new Vector2(356f, 676.4f), goalRot, 0.81f, 1.5f);
			camera.cinematics.Run();

			background = new Rendering.BackgroundManager(this, ImageType.BackgroundRuins);

            if (GameWorld.EnableDarkWorlds)
            {
                // twoPlayerHelper is only assigned in dark-worlds mode, so every later use of it
                // is guarded by the same flag.
                twoPlayerHelper = new GameElements.TwoPlayerHelper(this, 0.39f, true);
            }

			// The order matters: the vortex must exist before the button and chain that reference
			// it, the goals before the keys bound to them, and belowButtonPlatform before the
			// button ignores it.
			AddGravityFields();
			AddGoal();
			SetPlayerSpawnPoint();
			AddStaticPlatforms();
			AddNonStaticBlocks();
			AddAdditionalLevelObjects();
			Reset();

			FarseerPhysics.Settings.MakeBasicPhysics();

			GameWorld.audioManager.LoadSong("Air Prelude", "Music\\Air Prelude");
			GameWorld.audioManager.SongPlay("Air Prelude", true);

			ShadowDisplay.ResumeThread();
		}
		public override void AddGoal()
		{
			base.AddGoal();

			if (GameWorld.EnableDarkWorlds)
			{
				// Both dark-worlds doors lead to LevelTitle.Null instead of a next level, and both
				// are handed to the helper.
				LevelObjects.Add(goal = new Goal(this, new Vector2(171, 366), MathHelper.PiOver2, 0.09f, LevelTitle.Null, ImageType.Doorway, false));
                goal.PlayEnterDoorNoiseIfLevelIsNull = false;
                LevelObjects.Add(goal2 = new Goal(this, new Vector2(171, 1072), MathHelper.PiOver2, 0.09f, LevelTitle.Null, ImageType.Doorway, false));
                goal2.PlayEnterDoorNoiseIfLevelIsNull = false;
                twoPlayerHelper.goals.Add(goal);
                twoPlayerHelper.goals.Add(goal2);
            }
            else
            {
                // The single door uses a 3π/2 angle and leads to the level that LevelManager
                // reports as next.
                LevelObjects.Add(goal = new Goal(this, new Vector2(530, 1079) + BottomSectionOffset, 4.712389f, 0.4f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, false));
            }
		}
		public override void AddNonStaticBlocks()
		{
			base.AddNonStaticBlocks();
		}
		public override void AddStaticPlatforms()
		{
			base.AddStaticPlatforms();

			// Invisible collision shape taken from the W1L5Background2 image outline, shifted by
			// BottomSectionOffset.
			PhysicalBodies.Add(new Platform(this, 0.391f, new Vector2(858, 217) + BottomSectionOffset, MathHelper.PiOver2, ObjectStatic.GetVertices(ImageType.W1L5Background2),
				Vector2.Zero, ImageType.Blank, Vector2.Zero));
			// A column of blank blocks in grid column 4, rows 3 to 7, whose first argument steps
			// down by 0.01 per row.
			PhysicalBodies.Add(new Platform(this, 0.360f, BoxStatic.FromGridPosition(4, 3) + BottomSectionOffset, 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.350f, BoxStatic.FromGridPosition(4, 4) + BottomSectionOffset, 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.340f, BoxStatic.FromGridPosition(4, 5) + BottomSectionOffset, 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.330f, BoxStatic.FromGridPosition(4, 6) + BottomSectionOffset, 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.320f, BoxStatic.FromGridPosition(4, 7) + BottomSectionOffset, 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			// Two hand-made polygons at almost the same spot that differ in their final two flags.
			FarseerPhysics.Common.Vertices vertices = new FarseerPhysics.Common.Vertices(new[] { new Vector2(-89f, -83f), new Vector2(89f, -125f), new Vector2(89, -40), new Vector2(-70, -40) });
			PhysicalBodies.Add(new Platform(this, 0.325f, new Vector2(680, 1214), 0f, vertices, true, false));
			vertices = new FarseerPhysics.Common.Vertices(new[] { new Vector2(-80f, -80f), new Vector2(89, -80), new Vector2(89, 83), new Vector2(-70, 83) });
			PhysicalBodies.Add(new Platform(this, 0.325f, new Vector2(685, 1216), 0f, vertices, true, true));
			// The shadow-ignore region reuses the second polygon, because vertices was reassigned
			// just above.
			LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(685, 1216), new ShadowIgnoreRegion(this,
				vertices, new Vector2(670, 1168))));

			// This shape spans -89 to 0 in y, so its centroid is near (0,-44.5); subtracting it
			// centres the polygon on the body origin at (183,1213).
			FarseerPhysics.Common.Vertices goalPlatVertices = new FarseerPhysics.Common.Vertices(new[] { new Vector2(-95f, -89f), new Vector2(95f, -89.001f), new Vector2(95, 0), new Vector2(-95, 0) });
			Vector2 diff = -goalPlatVertices.GetCentroid();
			goalPlatVertices.Translate(ref diff);
            PhysicalBodies.Add(new Platform(this, 0.38f, new Vector2(183f, 1213f), 0f, goalPlatVertices,
				TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.Blank, Vector2.Zero));
			// Left wall built from column x=0 and grid column 0, plus a floor along grid row 5 in
			// columns 1 and 2.
			PhysicalBodies.Add(new Platform(this, 0.360f, new Vector2(0, 1167), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.370f, BoxStatic.FromGridPosition(0, 6), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.380f, BoxStatic.FromGridPosition(0, 5), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.390f, BoxStatic.FromGridPosition(0, 4), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.391f, BoxStatic.FromGridPosition(0, 3), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.392f, BoxStatic.FromGridPosition(0, 2.08f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.350f, BoxStatic.FromGridPosition(1, 5), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.Blank, Vector2.Zero));
			PhysicalBodies.Add(new Platform(this, 0.349f, BoxStatic.FromGridPosition(2, 5), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.Blank, Vector2.Zero));
			// Kept in a field so the button can ignore collisions with it.
			PhysicalBodies.Add(belowButtonPlatform = new Platform(this, 0.106f, new Vector2(356, 734), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
				TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.Blank, Vector2.Zero));

			if (!GameWorld.EnableDarkWorlds)
			{
                // Two angled blank blocks that sit beside the button in single-player mode only;
                // the button ignores them as well.
                PhysicalBodies.Add(buttonHelperPlatform = new Platform(this, 0, new Vector2(283,848), MathHelper.PiOver4, BoxStatic.Get(BoxType.box1by1), false, true));
				PhysicalBodies.Add(buttonHelperPlatform2 = new Platform(this, 0, new Vector2(302,755), -0.2f, BoxStatic.Get(BoxType.boxp5by1), false, true));
			}
		}
		public override void AddGravityFields()
		{
			base.AddGravityFields();

			if (!GameWorld.EnableDarkWorlds)
			{
                // Single-player vortex; its squared radius is cut by 10%, so a radius of 230 gives
                // about 218.
                LevelObjects.Add(field = new Vortex(this, BoxStatic.FromGridPosition(3, 4.2f), 230, true));
			    field.radiusSquared *= 0.9f;
			}
            else
            {
				// Dark-worlds vortex uses a smaller radius of 180 and a shifted center. It is
				// still stored in field for the button and for key2's chain.
				field = new Vortex(this, BoxStatic.FromGridPosition(3.35f, 4.25f), 180, true);
				LevelObjects.Add(field);
            }
		}
		public override void AddAdditionalLevelObjects()
		{
			base.AddAdditionalLevelObjects();

			// Grass walking area shaped as a six-point polygon centred at (595,711).
			LevelObjects.Add(new GrassWalkingRegion(this, new FarseerPhysics.Common.Vertices(
				new[] {new Vector2( -240, -240 ),
						new Vector2( -60, -240 ),
						new Vector2( 60, -360 ),
						new Vector2( 60, 360 ),
						new Vector2( -60, 240 ),
						new Vector2( -240, 240 )}), new Vector2(595, 711)
			));

			// Background art sits at depths around 0.10 and overlays around 0.90, with the button
			// overlay in between.
			LevelObjects.Add(new SingleImageScenery(this, 0.105f, ImageType.W1L5Background2, new Vector2(540, 375) + BottomSectionOffset, MathHelper.PiOver2, 0.625f));
			LevelObjects.Add(new SingleImageScenery(this, 0.102f, ImageType.W1L5Background3, new Vector2(285, 979), MathHelper.PiOver2, 0.625f));
			LevelObjects.Add(new SingleImageScenery(this, 0.10201f, ImageType.W1L5Background6, new Vector2(635, 979) + BottomSectionOffset, MathHelper.PiOver2, 0.625f));
			LevelObjects.Add(new SingleImageScenery(this, 0.103f, ImageType.W1L5Background4, new Vector2(737, 414) + BottomSectionOffset, MathHelper.PiOver2, 0.625f));
			LevelObjects.Add(new SingleImageScenery(this, 0.10301f, ImageType.W1L5Background5, new Vector2(-102, 477), MathHelper.PiOver2, 0.625f));
			LevelObjects.Add(new SingleImageScenery(this, 0.902f, ImageType.W1L5Overlay3, new Vector2(35, 668), MathHelper.PiOver2, 0.625f));
			LevelObjects.Add(new SingleImageScenery(this, 0.903f, ImageType.W1L5Overlay4, new Vector2(-141, 1306), MathHelper.PiOver2, 0.625f));
			LevelObjects.Add(new SingleImageScenery(this, 0.420f, ImageType.W1L5ButtonOverlay, new Vector2(291, 949), MathHelper.PiOver2, 0.55f));

			if (!GameWorld.EnableDarkWorlds)
			{
				LevelObjects.Add(new SingleImageScenery(this, 0.103020f, ImageType.LinkBase, new Vector2(54, 256), 0, 0.25f));

				// The key is bound to goal and hangs on a chain anchored at (48,250).
				DynamicBodies.Add(key = new Key(this, 0.800100f, goal, new Vector2(48, 100), MathHelper.PiOver2, FarseerPhysics.Dynamics.GravityPlane.Normal, false));
				key.drawOffset = Vector2.Zero;
				key.MaximumAuraLayerDepth = 0.1f;
				Chain chain;
				LevelObjects.Add(chain = new Chain(this, key, new Vector2(48, 250), 0.15f));
				chain.NeverChangeLDIfNotEnableETRChecking = true;
				// NonPlayerSlowDownRegion near (417,564).
				LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), new Vector2(417, 564), 150f, new Vector2(1, 0), 1.5f, false, true));

				// The ball's state is what Update checks to end the level or to pull it toward the
				// vortex.
				DynamicBodies.Add(ball = new DeathBall(this, 0.8f, new Vector2(644.5491f, 406.2042f), 0.8859689f, FarseerPhysics.Dynamics.GravityPlane.Normal));
				ball.drawOffset = Vector2.Zero;
			}
            else
            {
				// The first key is drawn 50 units up. The chain is forced to use the same draw
				// offset so the two stay visually joined.
				DynamicBodies.Add(key = new Key(this, 0.860000f, goal, new Vector2(504, 374), 0, FarseerPhysics.Dynamics.GravityPlane.Normal, false));
				key.drawOffset = new Vector2(0,-50f);
				Chain chain;
				LevelObjects.Add(chain = new Chain(this, key, new Vector2(624, 374), 0.075f));
				chain.ForceDrawOffset = true;
				chain.ForcedDrawOffset = key.drawOffset;

				LevelObjects.Add(new SingleImageScenery(this, 0.850f, ImageType.LinkBase, new Vector2(619, 320), MathHelper.Pi, 0.25f));

                DynamicBodies.Add(key2 = new Key(this, 0.4800000f, goal2, new Vector2(622, 537), 0, FarseerPhysics.Dynamics.GravityPlane.Normal, false));
				// key2's offset comes from the perspective vector, scaled by -0.8. Its chain
				// anchor is moved back by twice that offset.
				key2.drawOffset = PerspectiveFinder.GetOffsetVector() * -0.8f;
				LevelObjects.Add(chain = new Chain(this, key2, new Vector2(702, 537) - 2f * key2.drawOffset, 0.075f));
				chain.ForceDrawOffset = true;
				chain.ForcedDrawOffset = key2.drawOffset;
				// key2's chain is given the vortex via chain.vortex.
				chain.vortex = field;

                LevelObjects.Add(new SingleImageScenery(this, 0.300000f, ImageType.LinkBase, new Vector2(712, 564), -1.57079637f, 0.25f));

				twoPlayerHelper.keys.Add(key);
				twoPlayerHelper.keys.Add(key2);
            }

			Button button;
			// Pressing the button runs a FieldEnablingDelegate on the vortex; the button faces
			// 3π/2.
			LevelObjects.Add(button = new Button(this, 0.4f, new ILevelActionDelegate[] { new FieldEnablingDelegate(field) }, BoxStatic.FromGridPosition(1.45f, 4.05f), MathHelper.Pi + MathHelper.PiOver2,
				ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.88f, true, 0.74f));
			button.UseShadow = false;
			button.drawOffset = new Vector2(5, 10);
			// The button ignores collisions with belowButtonPlatform, and also with the two helper
			// platforms beside it when they exist.
			button.IgnoreCollisionWith(belowButtonPlatform.body);
            if (!GameWorld.EnableDarkWorlds)
            {
                // On the side of the button
                button.IgnoreCollisionWith(buttonHelperPlatform.body);
                button.IgnoreCollisionWith(buttonHelperPlatform2.body);
            }
            else
            {
                // In dark-worlds mode the button is handed to the helper.
                twoPlayerHelper.buttons.Add(button);
            }

			// Four 15×15 regions surround the level above, below, left and right; in dark-worlds
			// mode each one is also registered with the helper.
			FallToInfinityRegion fill;
			LevelObjects.Add(fill = new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(2, -9)));
			if (GameWorld.EnableDarkWorlds)
			{
				twoPlayerHelper.f2is.Add(fill);
			}
			LevelObjects.Add(fill = new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(2, 17)));
			if (GameWorld.EnableDarkWorlds)
			{
				twoPlayerHelper.f2is.Add(fill);
			}
			LevelObjects.Add(fill = new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-10, 3.5f)));
			if (GameWorld.EnableDarkWorlds)
			{
				twoPlayerHelper.f2is.Add(fill);
			}
			LevelObjects.Add(fill = new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(14, 3.5f)));
			if (GameWorld.EnableDarkWorlds)
			{
				twoPlayerHelper.f2is.Add(fill);
			}
			// A single empty list is passed as both body lists to all three trigger regions.
			var emptyPhysicalBodies = new System.Collections.Generic.List<PhysicalBody>();
			LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.boxp5by1), new Vector2(134, 358), emptyPhysicalBodies, emptyPhysicalBodies, 0.1f));
			LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(53, 180), emptyPhysicalBodies, emptyPhysicalBodies, 0.8001f));
			LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(181, 536), emptyPhysicalBodies, emptyPhysicalBodies, 0.8001f));


            if (GameWorld.EnableDarkWorlds)
            {
                // The mirrored player starts rotated about π, like the main player.
                twoPlayerHelper.CreateMirroredPlayer(this, 0.5f, 3.1409f, new Vector2(501.5528f, 442.7932f));
            }
		}
		public override void SetPlayerSpawnPoint()
		{
			base.SetPlayerSpawnPoint();

			if (!GameWorld.EnableDarkWorlds)
			{
				// Each mode spawns the player at a different x along the same floor height of
				// about 1046.
				PlayerStartPosition = new Vector2(175.0609f, 1045.788f);
			}
			else
			{
				PlayerStartPosition = new Vector2(316.6978f, 1045.783f);
			}
			// About π, so the player starts upside down relative to the default rotation.
			PlayerStartRotation = 3.1408665f;
		}
		/// <summary>
		/// Called from the constructor and on each restart. The null checks cover dark-worlds mode,
		/// where the ball is never created.
		/// </summary>
		public override void Reset()
		{
			ShadowDisplay.StopThread();

			base.Reset();
			// Restores the default cap so a reduced cap from the last attempt does not carry over.
			targetRotationCap = 0.0075f;
			if (ball != null)
			{
				// Neither the ball nor the key collides with the player, and the key does not
				// collide with the ball.
				ball.IgnoreCollisionWith(GameWorld.player.body);
			}
			if (key != null)
			{
				key.IgnoreCollisionWith(GameWorld.player.body);
				if (ball != null)
				{
					key.IgnoreCollisionWith(ball.body);
				}
			}

			// Same layer depth as the single-player key.
			GameWorld.player.LayerDepth = 0.800100f;
			GameWorld.player.ImplementDampingHack = true;
			if (key != null)
			{
				// All shadows share the unit light direction (0.5, -0.866), which is 60° below the
				// x axis.
				key.shadow.LightDirection = new Vector2(0.5f, -0.8660254f);
			}
			if (ball != null)
			{
				ball.shadow.LightDirection = new Vector2(0.5f, -0.8660254f);
				ball.CalculateShadowAngle();
			}
			GameWorld.player.shadow.LightDirection = new Vector2(0.5f, -0.8660254f);

            if (GameWorld.EnableDarkWorlds)
            {
                // The mirrored player gets the same light direction, then the helper resets its
                // own objects.
                twoPlayerHelper.mirroredPlayer.shadow.LightDirection = new Vector2(0.5f, -0.8660254f);
                twoPlayerHelper.Reset(this);
            }

			ShadowDisplay.ResumeThread();
		}
		public override void Update()
		{
			base.Update();

            // If the ball leaves the camera's bounding circle, the level ends with the
            // DeathBallFallOff scenario. This check is skipped during time rewind and while the
            // player is entering a doorway.
            if (ball != null && !TimeBacktracker.IsActive() && GameWorld.player.state != PlayerState.EnteringDoorway)
            {
                if ((ball.body.Position - camera.AABBCenter).LengthSquared() >= camera.BoundingCircleRadius * camera.BoundingCircleRadius)
                {
                    Screens.LevelOverScreen.Scenerio = Screens.LevelResetScenerio.DeathBallFallOff;
                    GameWorld.screens.Add(new Screens.LevelOverScreen());
                }
            }

			// Only single-player mode reaches this block, and ball is always set there. All four
			// conditions must hold: no rewind, ball below y=460, player within 100 of (666,401),
			// and the ball moving in +x.
			if (!GameWorld.EnableDarkWorlds)
			{
				if (!TimeBacktracker.IsActive())
				{
					if (ball.body.Position.Y > 460)
					{
						if ((GameWorld.player.body.Position - new Vector2(666, 401)).LengthSquared() < (100 * 100))
						{
							if (ball.body.LinearVelocity.X > 0f)
							{
								float diff = (ball.body.Position - new Vector2(479f, 466f)).Length();
								// The pull fades with the ball's distance from (479,466). At a
								// distance of 50, mag is 100 and the force is (center − ball) ×
								// 20000; at 150 or more, mag is 0 and no force is applied.
								float mag = MathHelper.Clamp(150 - (diff), 0, 150);
								if (mag > 0)
								{
									ball.body.ApplyForce((field.Center - ball.body.Position) * mag * 200);
								}
							}
						}
					}
				}
			}

			// The cap is reduced if either player is out of bounds.
			bool reduceCap = IsPlayerOutOfBounds(GameWorld.player);
			if (GameWorld.EnableDarkWorlds)
			{
				twoPlayerHelper.Update(this, false);
				reduceCap |= IsPlayerOutOfBounds(twoPlayerHelper.mirroredPlayer);
			}
			if (reduceCap)
			{
				targetRotationCap = 0.0025f;
			}
			else
			{
				targetRotationCap = 0.0075f;
			}
			// Moves the cap 3% of the way to the target each update; from 0.0075 toward 0.0025,
			// the first step gives 0.00735.
			rotationSpeedCap += (targetRotationCap - rotationSpeedCap) * 0.03f;
		}
		/// <summary>
		/// Out of bounds means right of x=911, below y=1286, left of x=-21, in the top-left corner
		/// (y&lt;250 and x&lt;135), or in the bottom-left area (y&gt;1160 and x&lt;450).
		/// </summary>
		bool IsPlayerOutOfBounds(Player player)
		{
			return (player.body.Position.X > 911) || (player.body.Position.Y > 1286) ||
				(player.body.Position.X < -21) || (player.body.Position.Y < 250  && player.body.Position.X < 135) ||
				(player.body.Position.Y > 1160  && player.body.Position.X < 450);
		}
	}
}
