/*
 * Builds and runs one playable level: the constructor pauses the shadow thread, queues a camera
 * cinematic and a background, then calls the spawn, static-platform, dynamic-block, extra-object
 * and goal builders in that order, runs Reset, starts the music and resumes the shadow thread. The
 * static-platform builder fills three shared lists (vertical, horizontal and top-loop platforms).
 * Those lists must exist before the extra-object builder runs, because its trigger regions receive
 * them. Every frame, Update reads the first fixture of the vertical and horizontal lists and
 * switches the player's collisions with the top loops on or off. In dark-world mode, Reset also
 * sets which platforms the death ball collides with.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Cameras;
using TheBridge.Clock;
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
using TheBridge.Screens;
using TheBridge.Storage;

namespace TheBridge.Levels
{
	/// <summary>
	/// Level geometry is given as raw world positions; many are written as sums or differences such
	/// as 2000 - 1100, so a position can be checked by evaluating that expression.
	/// </summary>
	class World1Level1 : LevelBase
	{
		/// <summary>
		/// Created only when GameWorld.EnableDarkWorlds is set, so it stays null otherwise. Reset
		/// touches it only under the same flag.
		/// </summary>
		DeathBall deathBall;
		/// <summary>
		/// Built in AddStaticPlatforms; Update reads element 0, which is the Piece3 wall at x = 10.
		/// </summary>
		List<PhysicalBody> horizontalPlatforms;
		/// <summary>
		/// Holds the Loop2Collide platform and the hand-drawn outline at (211, 35); Update toggles
		/// the player's collisions with every entry.
		/// </summary>
		List<PhysicalBody> topLoops;
		/// <summary>
		/// Element 0 is the W1L1Pillar1Collide pillar at (390, 650), which Update tests against the
		/// player's fixture.
		/// </summary>
		List<PhysicalBody> verticlePlatforms;
		/// <summary>
		/// Makes the hint screen in Update appear at most once for each instance of this level.
		/// </summary>
		bool hasShownPopup;

		public World1Level1()
			: base(LevelTitle.World1Level1, 0.0075f, new Vector2( 0, 1 ))
		{
			// Paired with ResumeThread at the end of the constructor, so all construction between
			// them runs with the shadow thread stopped.
			ShadowDisplay.StopThread();

			// The start position (560, 475) is the same point the last cinematic keyframe ends on,
			// so the view does not jump when the cinematic finishes.
			camera = new GameCamera( new Vector2( 560, 475 ), 640 );

			// Keyframes play in the order added: the goal doorway at (200, 270), which matches
			// AddGoal; the death ball in dark worlds; the spawn point (100, 825); and back to the
			// start view.
			camera.cinematics.Add( new Vector2( 200, 270 ), 0F, 2, 0 );
			camera.cinematics.Add( new Vector2( 200, 270 ), 0F, 2, 1.25F );
			// These two keyframes use the same point where AddNonStaticBlocks places the death
			// ball, and they are added only when that ball exists.
			if( GameWorld.EnableDarkWorlds )
			{
				camera.cinematics.Add( new Vector2( 513.2977f, 330.0273f ), 0F, 2, .75F );
				camera.cinematics.Add( new Vector2( 513.2977f, 330.0273f ), 0F, 2, 0.9f );
			}

			camera.cinematics.Add( new Vector2( 100, 825 ), 0F, 2.5f, 1 );
			camera.cinematics.Add( new Vector2( 560, 475 ), 0F, 1.125f, 1.5f );



			// Starts the queued keyframes; anything added after this call is not part of the list
			// that was run.
			camera.cinematics.Run();

			background = new BackgroundManager(this, ImageType.BackgroundValley);

			// AddStaticPlatforms must run before AddAdditionalLevelObjects, because the trigger
			// regions take the platform lists. All builders must run before Reset, which uses
			// deathBall and the lists.
			this.SetPlayerSpawnPoint();
			this.AddStaticPlatforms();
			this.AddNonStaticBlocks();
			this.AddAdditionalLevelObjects();
			this.AddGoal();

			// Reset runs once here after every object exists, so the dark-world collision setup is
			// applied from the first frame.
			this.Reset();

			hasShownPopup = false;

			// The song is loaded under the key "Wizardtorium" and then played by that same key, so
			// the two strings must match.
			GameWorld.audioManager.LoadSong( "Wizardtorium", @"Music\Wizardtorium" );
			GameWorld.audioManager.SongPlay( "Wizardtorium", true );

			ShadowDisplay.ResumeThread();
		}



		/// <summary>
		/// Places the exit doorway at (200, 270) and links it to the level LevelManager returns as
		/// following this one.
		/// </summary>
		public override void AddGoal()
		{
			base.AddGoal();

			this.LevelObjects.Add( new Goal( this, new Vector2( 200, 270 ), 0, 0.241f, LevelManager.GetNextLevel( this.levelTitle ), ImageType.Doorway, true ) );
		}
		/// <summary>
		/// The death ball exists only in dark-world mode; it is added to DynamicBodies rather than
		/// PhysicalBodies.
		/// </summary>
		public override void AddNonStaticBlocks()
		{
			base.AddNonStaticBlocks();

			if( GameWorld.EnableDarkWorlds )
			{
				deathBall = new DeathBall( this, .25f, new Vector2( 513.2977F, 330.0273F ), 0F, GravityPlane.Normal );
				DynamicBodies.Add( deathBall );
			}
		}
		/// <summary>
		/// Recreates the three lists on every call, so earlier entries are dropped. Platforms going
		/// into the lists are registered in PhysicalBodies as well: loops right after creation,
		/// vertical and horizontal ones at the end of the method.
		/// </summary>
		public override void AddStaticPlatforms()
		{
			base.AddStaticPlatforms();

			verticlePlatforms = new List<PhysicalBody>();
			horizontalPlatforms = new List<PhysicalBody>();
			topLoops = new List<PhysicalBody>();

			// BASE CIRCLE
			PhysicalBodies.Add( new Platform( this, 0.1f, new Vector2( 741, 1189.7f ), 0, new CircleShape( 300F, 1F ), 0.5F, true, false ) );

			// LOOPS
			topLoops.Add( new Platform( this, 0.24f, new Vector2( 570, 184 + 25.5f ), 0, ObjectStatic.GetVertices( ImageType.Loop2Collide ), ImageType.W1L1Piece5, new Vector2( 0, 0.5f ), 0.625F ) );
			// Count - 1 picks the loop just added, so the list entry and the registered body are
			// the same object.
			PhysicalBodies.Add( topLoops [ topLoops.Count - 1 ] );

			PhysicalBodies.Add( new Platform( this, 0.1f, new Vector2( 930, 480 + 230 ), 0, ObjectStatic.GetVertices( ImageType.Loop1Collide ), new Vector2( 420.0F,480F), .625F, ImageType.W1L1Piece6 ) );

			// BOTTOM GROUND
			PhysicalBodies.Add( new Platform( this, 0.1f+.000002f, new Vector2( 200, 0f + 2000 - ( 1100 ) ), 0, ObjectStatic.GetVertices( ImageType.PlatformHorzCust1Collide ),  ImageType.W1L1Piece1, Vector2.Zero, 0.625F ) );
			// The second ground piece is 360 units to the right of the first, at x = 560.
			PhysicalBodies.Add( new Platform( this, 0.1f+.000001f, new Vector2( 560, 0f + 2000 - ( 1100 ) ), 0, ObjectStatic.GetVertices( ImageType.PlatformHorzCust1Collide ),  ImageType.W1L1Piece2, Vector2.Zero, 0.625F ) );

			// TWO WALLS
			horizontalPlatforms.Add( new Platform( this, 0.24f+.0000002f, new Vector2( 10, 0f + 2000 - ( 1600 + 0.25f ) ), 0, ObjectStatic.GetVertices( ImageType.PlatformHorzCollide ),  ImageType.W1L1Piece3, new Vector2( 190, 0.25f ), 0.625F ) );
			horizontalPlatforms.Add( new Platform( this, 0.24f+.0000001f, new Vector2( 370, 0f + 2000 - ( 1600 + 0.25f ) ), 0, ObjectStatic.GetVertices( ImageType.PlatformHorzCollide ),  ImageType.W1L1Piece4, new Vector2( 86, 0.25f ), 0.625F ) );

			// Blank-image vertical colliders at y = 730, 550 and 190 (lines below); they go
			// straight into PhysicalBodies and are not in any list, so trigger regions and Update
			// do not switch them.
			PhysicalBodies.Add( new Platform( this, 0.0f, new Vector2( 10, 2000 - ( 1270 ) ), 0, ObjectStatic.GetVertices( ImageType.PlatformVertCollide ),  ImageType.Blank, Vector2.Zero ) { NeverUseAsShadowBlocker = true } );
			PhysicalBodies.Add( new Platform( this, 0.0f, new Vector2( 10, 2000 - ( 1450 ) ), 0, ObjectStatic.GetVertices( ImageType.PlatformVertCollide ),  ImageType.Blank, Vector2.Zero ) { NeverUseAsShadowBlocker = true } );

			PhysicalBodies.Add( new Platform( this, 0.0f, new Vector2( 10, 2000 - ( 1810 ) ), 0, ObjectStatic.GetVertices( ImageType.PlatformVertCollide ),  ImageType.Blank, Vector2.Zero ) { NeverUseAsShadowBlocker = true } );

			// Unlike the colliders above, this one leaves NeverUseAsShadowBlocker unset.
			PhysicalBodies.Add( new Platform( this, 0.24f, new Vector2( 749.5F, 404F ), 0, ObjectStatic.GetVertices( ImageType.PlatformVertCollide ),  ImageType.Blank, Vector2.Zero ) );
			
			// Scenery goes into LevelObjects, not PhysicalBodies, so it has no collision body
			// here.
			this.LevelObjects.Add( new SingleImageScenery( this, 0.63F, ImageType.W1L1MiddleOverlay, new Vector2( 342F, 432F ), 0, 0.625F ) );

			// Positioned at y = 459 + 191 = 650 with offset (0, -190); as verticlePlatforms[0] it
			// is the pillar whose ignored state Update reads.
			verticlePlatforms.Add( new Platform( this, 0.68f, new Vector2( 390F, 459F + 191F ), 0, ImageType.W1L1Pillar1Collide, ImageType.Blank, new Vector2(0,-190f), 0.625F ) {NeverUseAsShadowBlocker = true, IsShadowIgnored = true } );
			verticlePlatforms.Add( new Platform( this, 0.29f, new Vector2( 390, 134+191f ), 0, ObjectStatic.GetVertices( ImageType.PillarShortCollide ), ImageType.Blank, Vector2.Zero ) { NeverUseAsShadowBlocker = true, IsShadowIgnored = true } );


			// Two images for the left pillar, at y = 655 and 656.
			this.LevelObjects.Add( new SingleImageScenery( this, .02F, ImageType.W1L1PillarLeftTop, new Vector2( 200,464 + 191f), 0, 0.625F ) );
			this.LevelObjects.Add( new SingleImageScenery( this, .122F, ImageType.W1L1PillarLeftBottom, new Vector2( 200,465 + 191f), 0, 0.625F ) );

			// Right pillar top collider at (611.875, 435).
			verticlePlatforms.Add( new Platform( this, 0.110f, new Vector2( 611.875F, 244+191) , 0, ObjectStatic.GetVertices(ImageType.W1L1PillarRightTopCollide ), true, true ) { NeverUseAsShadowBlocker = true, IsShadowIgnored = true } );
			// Both images are anchored at (621.875, 680) + (-1.3, -26) = (620.575, 654). Their
			// first arguments differ by 0.0001.
			this.LevelObjects.Add( new SingleImageScenery( this, .02F, ImageType.W1L1PillarRightTopCollide, new Vector2( 621.875F, 680f) + new Vector2(-1.3F,-26), 0, 0.625F ) );
			this.LevelObjects.Add( new SingleImageScenery( this, .0201F, ImageType.W1L1PillarRightTopOverlay, new Vector2( 621.875F, 680f) + new Vector2(-1.3F,-26), 0, 0.625F ) );

			// Uses the same anchor (621.875, 680) as the two images above; its offset is (-1.3,
			// -24) rather than -26.
			verticlePlatforms.Add( new Platform( this, 0.122F, new Vector2( 621.875F, 680F ), 0, ImageType.W1L1PillarRightBottomCollide, ImageType.W1L1PillarRightBottomOverlay, new Vector2(-1.3F,-24), new Vector2(30F,500F), 0.625F ) { NeverUseAsShadowBlocker = true, IsShadowIgnored = true } );


			// The outline has a flat top edge at y ≈ -64.17, a right edge at x ≈ 183.30 and a flat
			// bottom edge at y ≈ 24.83. A stepped curve joins the right side to the bottom. Point
			// order follows the edge, so reordering points changes the shape.
			topLoops.Add( new Platform( this, 1.0f, new Vector2( 211 , 35F), 0, new Vertices( new [] {
				 new Vector2( -253.7029f, -64.16548f ), 
                    new Vector2( 74.29706f, -64.16548f ), 
                    new Vector2( 129.2971f, -64.16548f ), 
                    new Vector2( 150.2971f, -64.16548f ), 
                    new Vector2( 161.2971f, -64.16548f ), 
                    new Vector2( 167.2971f, -64.16548f ), 
                    new Vector2( 171.2971f, -64.16548f ), 
                    new Vector2( 174.2971f, -64.16548f ), 
                    new Vector2( 177.2971f, -64.16548f ), 
                    new Vector2( 179.2971f, -64.16548f ), 
                    new Vector2( 181.2971f, -64.16548f ), 
                    new Vector2( 183.2971f, -64.16548f ), 
                    new Vector2( 183.2971f, 139.8345f ), 
                    new Vector2( 183.2971f, 173.8345f ), 
                    new Vector2( 183.2971f, 186.8345f ), 
                    new Vector2( 183.2971f, 193.8345f ), 
                    new Vector2( 183.2971f, 197.8345f ), 
                    new Vector2( 183.2971f, 200.8345f ), 
                    new Vector2( 183.2971f, 202.8345f ), 
                    new Vector2( 183.2971f, 204.8345f ), 
                    new Vector2( 183.2971f, 206.8345f ), 
                    new Vector2( 171.2971f, 206.8345f ), 
                    new Vector2( 169.2971f, 206.8345f ), 
                    new Vector2( 167.2971f, 177.8345f ), 
                    new Vector2( 162.2971f, 155.8345f ), 
                    new Vector2( 156.2971f, 138.8345f ), 
                    new Vector2( 148.2971f, 121.8345f ), 
                    new Vector2( 137.2971f, 103.8345f ), 
                    new Vector2( 119.2971f, 81.83452f ), 
                    new Vector2( 104.2971f, 67.83452f ), 
                    new Vector2( 87.29706f, 54.83452f ), 
                    new Vector2( 72.29706f, 45.83452f ), 
                    new Vector2( 50.29706f, 35.83452f ), 
                    new Vector2( 26.29706f, 28.83452f ), 
                    new Vector2( -0.7029419f, 24.83452f ), 
                    new Vector2( -190.7029f, 24.83452f ), 
                    new Vector2( -222.7029f, 24.83452f ), 
                    new Vector2( -234.7029f, 24.83452f ), 
                    new Vector2( -240.7029f, 24.83452f ), 
                    new Vector2( -244.7029f, 24.83452f ), 
                    new Vector2( -247.7029f, 24.83452f ), 
                    new Vector2( -249.7029f, 24.83452f ), 
                    new Vector2( -251.7029f, 24.83452f ), 
                    new Vector2( -253.7029f, 24.83452f ), 
                    new Vector2( -253.7029f, -42.16548f ) 
            } ), true ) );

			// Registers the outlined loop. The loops below add the vertical and horizontal
			// platforms only now, after every entry exists.
			PhysicalBodies.Add( topLoops[topLoops.Count-1] );
			for( int i = 0; i < verticlePlatforms.Count; i++ )
			{
				PhysicalBodies.Add( verticlePlatforms [ i ] );
			}
			for( int i = 0; i < horizontalPlatforms.Count; i++ )
			{
				PhysicalBodies.Add( horizontalPlatforms [ i ] );
			}
		}
		/// <summary>
		/// Adds scenery, player-retention regions, Escherian trigger regions and shadow-ignore
		/// trigger regions; the trigger regions receive the live list objects built by
		/// AddStaticPlatforms.
		/// </summary>
		public override void AddAdditionalLevelObjects()
		{
			base.AddAdditionalLevelObjects();

			//Background
			this.LevelObjects.Add( new SingleImageScenery( this, 0.009F, ImageType.W1L1Background1, new Vector2( 491F + 58, 872F - 228 ), 0F, 0.625f/.75f ) );

			//Foreground
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95010F, ImageType.W1L1Overlay1, new Vector2( 106F - 311.8F, 516F - 813.05F ), 0F, 0.625f/.75f ) );
			// The first arguments step by 0.0001 from 0.9501 to 0.9509, so no two overlays share a
			// value.
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95020F, ImageType.W1L1Overlay2, new Vector2( 743F - 39, 518F - 813.25F ), 0F, 0.625f/.75f ) );
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95030F, ImageType.W1L1Overlay3, new Vector2( 1497.6F - 41, 519.5F - 813.25F ), 0F, 0.625f/.75f ) );
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95040F, ImageType.W1L1Overlay4, new Vector2( 1491F - 41F, 1099.1f - 459.5F ), 0F, 0.625f/.75f ) );
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95050F, ImageType.W1L1Overlay5, new Vector2( 705F - 43.65F, 1120.15F - 458.5F ), 0F, 0.625f/.75f ) );
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95060F, ImageType.W1L1Overlay6, new Vector2( 165F - 406.85F, 1130F - 460.35F ), 0F, 0.625f/.75f ) );
			// The last three overlays use scale 1.25 instead of 0.625 / 0.75.
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95070F, ImageType.W1L1Overlay7, new Vector2( 173F - 408, 1328F + 88 ), 0F, 1.25F ) );
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95080F, ImageType.W1L1Overlay8, new Vector2( 781F - 159, 1326F + 88 ), 0F, 1.25F ) );
			this.LevelObjects.Add( new SingleImageScenery( this, 0.95090F, ImageType.W1L1Overlay9, new Vector2( 1590F - 182.95F, 1277F + 87.65F ), 0F, 1.25f ) );

			// The right range spans 217.125° to 322.875° and the left range 247.5° to 292.5°; both
			// are centred on 270°, the left one being narrower (45° against 105.75°).
			AngleRange TriggerAnglesRight = new AngleRange();
			TriggerAnglesRight.Add( MathHelper.ToRadians( 360 - 142.875f ), MathHelper.ToRadians( 360 - 37.125f ) );
			AngleRange TriggerAnglesLeft = new AngleRange();
			TriggerAnglesLeft.Add( MathHelper.ToRadians( 360 - 112.5f ), MathHelper.ToRadians( 360 - 67.5f ) );
			AngleRange UpperCornerShadowIgnore = new AngleRange();
			// Covers 13.5° to 180°, converted to radians like the ranges above.
			UpperCornerShadowIgnore.Add( MathHelper.ToRadians( 13.5f ), MathHelper.ToRadians( 180 ) );


			// An L shape: a 370 by 370 square centred on the origin with its x < 0, y > 0 quarter
			// cut out.
			Vertices scaled = new Vertices(new[] { new Vector2(-185, -185), new Vector2(185, -185), new Vector2(185, 185), new Vector2(0, 185), new Vector2(0, 0), new Vector2(-185, 0) });

			// The centroid is about (30.8, -30.8), not the origin, because the cut-out quarter
			// shifts it. Moving it to the origin first makes Scale act about the centroid.
			Vector2 center = -scaled.GetCentroid();
			Vector2 scale = new Vector2(1.3f);

			scaled.Translate(ref center);
			scaled.Scale(ref scale);

			// Negating the offset gives the centroid back, so the translation below returns the
			// shape with the centroid fixed and every vertex 1.3 times as far from it.
			center *= -1;

			scaled.Translate(ref center);

			// Sizes: 100×200, 100×100, 180×180, 50×200, 71×100 and 200×50. In vertices2 and
			// vertices3 the right-hand corners are off by 0.01 and 0.001.
			Vertices vertices1 = new Vertices( new[] { new Vector2( -50, -100 ), new Vector2( 50, -100 ), new Vector2( 50, 100 ), new Vector2( -50, 100 ) } );
			Vertices vertices2 = new Vertices( new[] { new Vector2( -50, -50 ), new Vector2( 50, -50.01F ), new Vector2( 50, 50.01F ), new Vector2( -50, 50 ) } );
			Vertices vertices3 = new Vertices( new[] { new Vector2( -90, -90 ), new Vector2( 90, -90.001F ), new Vector2( 90, 90.001F ), new Vector2( -90, 90 ) } );
			Vertices vertices4 = new Vertices( new[] { new Vector2( -25, -100 ), new Vector2( 25, -100 ), new Vector2( 25, 100 ), new Vector2( -25, 100 ) } );
			Vertices vertices5 = new Vertices( new[] { new Vector2( -35.5f, -50 ), new Vector2( 35.5f, -50 ), new Vector2( 35.5f, 50 ), new Vector2( -35.5f, 50 ) } );
			Vertices vertices6 = new Vertices( new[] { new Vector2( -100, -25 ), new Vector2( 100, -25 ), new Vector2( 100, 25 ), new Vector2( -100, 25 ) } );

			// Position pairs: (950, 670) with (920, 700) and (602, 177) with (572, 207); the third
			// region below uses (266, 153) with (176, 242).
			this.LevelObjects.Add( new PlayerRetentionRegion(this, scaled, new Vector2(570+380, 670 ), new Vector2(570+350, 700 ), 100000f, 100000f ) );
			this.LevelObjects.Add( new PlayerRetentionRegion(this, scaled, new Vector2(570+32, 177 ), new Vector2(570+2, 207 ), 100000f, 100000f ) );
			this.LevelObjects.Add( new PlayerRetentionRegion(this, vertices3, new Vector2(266, 393 - 240), new Vector2(176, 393 - 151), 1000000f, 1000000f ) );

			// Each trigger takes the two lists in a given order; later regions swap it, so moving
			// or copying a region must keep its order.
			this.LevelObjects.Add( new EscherianTriggerRegion(this, vertices2, new Vector2(100, 830), horizontalPlatforms, verticlePlatforms, 0.12f ) );

			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices4, new Vector2( 275, 780 ), horizontalPlatforms, verticlePlatforms, 0.12f, false, true ) );
				this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices5, new Vector2( 262.5F, 830 ), horizontalPlatforms, verticlePlatforms, 0.12f, false, TriggerAnglesRight ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices4, new Vector2( 325, 780 ), horizontalPlatforms, verticlePlatforms, 0.8F, false, true ) );
			// In dark worlds a left-angle trigger is added at (337.5, 830) before the right-angle
			// one at the same spot; the same pattern repeats at 462.5.
			if( GameWorld.EnableDarkWorlds )
			{
				this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices5, new Vector2( 337.5F, 830 ), horizontalPlatforms, verticlePlatforms, 0.8F, false, TriggerAnglesLeft ) );
			}
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices5, new Vector2( 337.5F, 830 ), horizontalPlatforms, verticlePlatforms, 0.8F, true, TriggerAnglesRight ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices4, new Vector2( 475, 780 ), horizontalPlatforms, verticlePlatforms, 0.8F, false, true ) );
			if( GameWorld.EnableDarkWorlds )
			{
				this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices5, new Vector2( 462.5F, 830 ), horizontalPlatforms, verticlePlatforms, 0.8F, false, TriggerAnglesLeft ) );
			}
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices5, new Vector2( 462.5F, 830 ), horizontalPlatforms, verticlePlatforms, 0.8F, true, TriggerAnglesRight ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices4, new Vector2( 525, 780 ), horizontalPlatforms, verticlePlatforms, 0.12F, false, true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices5, new Vector2( 537.5F, 830 ), horizontalPlatforms, verticlePlatforms, 0.12F, false, TriggerAnglesRight ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices5, new Vector2( 650, 830 ), horizontalPlatforms, verticlePlatforms, 0.12F, false, TriggerAnglesRight ) );


			// Position works out to (100, 470).
			this.LevelObjects.Add( new EscherianTriggerRegion(this, vertices2, new Vector2(100, ( 360 - 10 ) + ( 5 + 115 ) ), horizontalPlatforms, verticlePlatforms, 0.12f ) );

			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices2, new Vector2( 677.5F, 504 ), horizontalPlatforms, verticlePlatforms, 0.12f, false, UpperCornerShadowIgnore ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices2, new Vector2( 558.5F, 504 ), horizontalPlatforms, verticlePlatforms, 0.12f, false, UpperCornerShadowIgnore ) );

			this.LevelObjects.Add( new EscherianTriggerRegion(this, vertices4, new Vector2(570 + 345, 780 ), horizontalPlatforms, verticlePlatforms, 0.12f ) );
			// Position works out to (1024, 627).
			this.LevelObjects.Add( new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(570 + 270.5f + 183.5f, 627 ), horizontalPlatforms, verticlePlatforms, 0.12f ) );

			// From here some regions take verticlePlatforms first, the reverse of the ones above.
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices6, new Vector2( 570 + 270, 705 ), verticlePlatforms, horizontalPlatforms, 0.05F ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, BoxStatic.Get(BoxType.box1by1), new Vector2( 570 + 276, 590 ), verticlePlatforms, horizontalPlatforms, 0.05F ) );

			// Each of these pairs shares a position and shape, differing only in which list is
			// passed first: (726, 855) and (952, 884).
			this.LevelObjects.Add( new EscherianTriggerRegion( this, BoxStatic.Get(BoxType.box1by1), new Vector2( 570 + 156, 855 ), verticlePlatforms, horizontalPlatforms, 0.12F,true,true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, BoxStatic.Get(BoxType.box1by1), new Vector2( 570 + 156, 855 ), horizontalPlatforms, verticlePlatforms, 0.12F,true,true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, BoxStatic.Get(BoxType.box3by1), new Vector2( 570 + 382, 411+473 ), verticlePlatforms, horizontalPlatforms, 0.12F,false,true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, BoxStatic.Get(BoxType.box3by1), new Vector2( 570 + 382, 411+473 ), horizontalPlatforms, verticlePlatforms, 0.12F,false,true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, BoxStatic.Get(BoxType.box1by1), new Vector2( 570 + 35, 690 ), verticlePlatforms, horizontalPlatforms, 0.12F,false,true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices6, new Vector2( 570 + 88, 754 ), horizontalPlatforms, verticlePlatforms, 0.05F,false,true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices6, new Vector2( 570 + 72, 704 ), horizontalPlatforms, verticlePlatforms, 0.12F,false,true ) );

			// Same shape and lists at x = 500, at y = 575 and y = 210.
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices6, new Vector2( 570 - 70, 570+5 ), verticlePlatforms, horizontalPlatforms, 0.67f ,false,true) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices6, new Vector2( 570 - 70, 240 - 30 ), verticlePlatforms, horizontalPlatforms, 0.67f ) );

			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices4, new Vector2( 570 + 5, 140 ), horizontalPlatforms, verticlePlatforms, 0.67f ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, BoxStatic.Get(BoxType.box1by1), new Vector2( 570 + 119, 302 ), horizontalPlatforms, verticlePlatforms, 0.67f ) );

			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices4, new Vector2( 570 - 95, 300 ), horizontalPlatforms, verticlePlatforms, 0.25f,false,true ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices4, new Vector2( 570 - 45, 300 ), horizontalPlatforms, verticlePlatforms, 0.67f,false,true ) );

			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices1, new Vector2( 570 - 370, 115 ), verticlePlatforms, horizontalPlatforms, 0.69f ) );
			this.LevelObjects.Add( new EscherianTriggerRegion( this, vertices1, new Vector2( 570-470, 115 ), horizontalPlatforms, verticlePlatforms, 0.25f) );

			// A trigger at (443, 164) with its ignore region at (653, 381). Only this one and the
			// last one receive verticlePlatforms.
			this.LevelObjects.Add( new ShadowIgnoreTriggerRegion( this, BoxStatic.Get(BoxType.box1by2), new Vector2( 570 - 127, 639 - 475 ),new ShadowIgnoreRegion(this,BoxStatic.Get(BoxType.box2by1), new Vector2( 570 + 83, 1020 - 639 )), verticlePlatforms ) );

			// Pairs: (220, 492) with (346, 340) and (819, 698) with (739, 646).
			this.LevelObjects.Add( new ShadowIgnoreTriggerRegion( this, BoxStatic.Get(BoxType.box6by1), new Vector2( 220, 1470 - 978 ),new ShadowIgnoreRegion(this,BoxStatic.Get(BoxType.box6by1), new Vector2( 346, 1530 - 1190 ))) );
			this.LevelObjects.Add( new ShadowIgnoreTriggerRegion( this, BoxStatic.Get(BoxType.box1by1), new Vector2( 819, 1788 - 1090 ),new ShadowIgnoreRegion(this,vertices4, new Vector2( 739, 1750 - 1104 ))) );
			// A trigger at (302, 251) with its ignore region at (377, 397).
			this.LevelObjects.Add( new ShadowIgnoreTriggerRegion( this, BoxStatic.Get(BoxType.box1by2), new Vector2( 570 - 268, 402 - 151 ),new ShadowIgnoreRegion(this,BoxStatic.Get(BoxType.box2by1), new Vector2( 570 - 193, 548 - 151 )), verticlePlatforms ) );

		}
		/// <summary>
		/// The spawn (100, 825) matches the cinematic keyframe and lies 5 units above the 100×100
		/// trigger at (100, 830).
		/// </summary>
		public override void SetPlayerSpawnPoint()
		{
			base.SetPlayerSpawnPoint();

			// Works out to x = 100, y = 825.
			this.PlayerStartPosition = new Vector2( 570 - 470, 115 + 620 + 90 );
			this.PlayerStartRotation = 0;
		}



		public override void Update()
		{
			base.Update();

			// The two flags combine below; either one is enough to disable the top loops.
			bool bb = false;
			bool ii = false;

			// The band is 333.7 < x < 443.7; it also needs y < 315 and the player's first fixture
			// ignoring the first fixture of verticlePlatforms[0].
			if( System.Math.Abs( GameWorld.player.body.Position.X - (388.7F) ) < 55 )
			{
				// The Count checks come first so an empty list or fixture list ends the test
				// instead of indexing out of range.
				if( GameWorld.player.body.Position.Y < ( 315 ) && verticlePlatforms.Count > 0 && verticlePlatforms[0].body.FixtureList.Count > 0 && GameWorld.player.body.FixtureList.Count > 0 && GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(verticlePlatforms[0].body.FixtureList[0]) )
				{
					bb = true;
				}
			}  
			// Needs x > 490 and 310 < y < 510, and the player's first fixture ignoring
			// horizontalPlatforms[0].
			if( GameWorld.player.body.Position.X > (570-80) )
			{ 
				if( System.Math.Abs( GameWorld.player.body.Position.Y - (410f ) ) < 100 && horizontalPlatforms.Count > 0 && horizontalPlatforms[0].body.FixtureList.Count > 0 && GameWorld.player.body.FixtureList.Count > 0 && GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontalPlatforms[0].body.FixtureList[0]) )
				{
					ii = true;
				}
			}

			// This runs every frame, so when neither flag holds, ResetCollisionWith is called on
			// each loop every frame.
			if( bb || ii)
			{
				for( int i = 0; i < topLoops.Count; i++ )
				{
					GameWorld.player.IgnoreCollisionWith(topLoops[i].body);
				}
			}
			else
			{
				for( int i = 0; i < topLoops.Count; i++ )
				{
					GameWorld.player.ResetCollisionWith( topLoops[i].body );
				}
			}


			// All five conditions must hold: not shown yet, the clock past 105000000, dark worlds
			// off, never paused, and world 1 not completed.
			if (!hasShownPopup && GameClock.Now > 105000000 && !GameWorld.EnableDarkWorlds && !GameWorld.screens.HasEverPaused && !LevelTimesManager.HasCompletedWorld(1, false))
			{
				// Set before Play so the screen is requested only once.
				hasShownPopup = true;
				GameWorld.screens.Play(new TheLoftHintScreen());
			}
		}



		/// <summary>
		/// Runs base.Reset with the shadow thread stopped, then reapplies dark-world collision
		/// setup; deathBall is non-null here because it is created under the same flag.
		/// </summary>
		public override void Reset()
		{
			ShadowDisplay.StopThread();

			base.Reset();

			if( GameWorld.EnableDarkWorlds )
			{
				// The death ball ignores all vertical platforms but has collisions reset with the
				// horizontal ones and ignores the player.
				for( int i = 0; i < verticlePlatforms.Count; i++ )
				{
					deathBall.IgnoreCollisionWith(verticlePlatforms[i].body);
				}
				for( int i = 0; i < horizontalPlatforms.Count; i++ )
				{
					deathBall.ResetCollisionWith(horizontalPlatforms[i].body);
				}

				deathBall.IgnoreCollisionWith(GameWorld.player.body);

				// The ball and the player get the same draw offset (2, -2).
				deathBall.drawOffset = new Vector2(2f, -2f);
				GameWorld.player.drawOffset = new Vector2(2f, -2f);
			}

			ShadowDisplay.ResumeThread();
		}


	}
}
