/*
 * Builds and runs the hub level from which the player enters each world. It places the ground,
 * house, doors, apple tree, basement machinery and bridge, then each frame updates only the parts
 * that saved progress has unlocked. Objects gated by progress sit in separate lists (after world
 * 1, 3 or 4, and after winning), and Reset, Update and Draw each walk a list only when
 * LevelTimesManager or GameWorld report the matching progress. The level loops sideways:
 * TryMaintainPlayerPosition teleports the player, the camera override, apples and leaves by fixed
 * offsets when they cross set X bounds, and a third offset moves them out to the bridge section
 * past X 50000. Gravity follows the triggers in TryRotateGravity, is capped to a narrow band
 * before world 1 is done, and every frame's hub state is pushed to, or popped from, a backtrack
 * manager.
 */
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.Levels.Enums;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;
using TheBridge.Screens;
using TheBridge.Storage;
using TheBridge.WispManagement;

namespace TheBridge.Levels.Hub
{
	/// <summary>
	/// A level in which the player can warp between all the other
	/// hub worlds and configurations.
	/// </summary>
	class HubWorld : Level
	{
		#region Fields
		/// <summary>
		/// Bounds, in radians, for the gravity angle while TryRotateGravity caps rotation. Each
		/// sits about 0.098 from 4.7124 (3π/2), which is the angle TryMaintainPlayerPosition gives
		/// gravity for an unrotated, non-inverted player.
		/// </summary>
		public const float MinCappedGravityRotation = 4.6142f;
		public const float MaxCappedGravityRotation = 4.8106f;

        /// <summary>
        /// Set true by the constructor and cleared at the start of every Update, so it holds only
        /// between construction and the first frame. It is public and static, so it can be read
        /// without an instance.
        /// </summary>
        public static bool IsHubBeingCreated = false;

        /// <summary>
        /// Contains elements for the hub. Elements encapsulated
        /// in this object will respect the Time Backtracker.
        /// </summary>
        private readonly HubBacktrackStateManager previousHubStates;
        /// <summary>
        /// Created in AddAdditionalLevelObjects. Update uses its BasementTransparency to drive the
        /// vortex, the gravity plane effect, and the basement block's fade and move volume.
        /// </summary>
        public HubHouse HubHouse;
        /// <summary>
        /// While true, the intro camera starts higher, the hypercube fades in on top of everything,
        /// gravity rotation waits until the game clock passes 5 seconds, and Draw lays a black fade
        /// over the view. Update clears it once 12 seconds have passed since
        /// lastTreeNotLoadedGCTime.
        /// </summary>
        public bool ProcessingFromFinishingFinale = false;

        /// <summary>
        /// The warp for the left side up top.
        /// </summary>
        public static Vector2 Warp1Offset = new Vector2(3440, 102f);

        /// <summary>
        /// The warp for the left side down below.
        /// </summary>
        public static Vector2 Warp2Offset = new Vector2(-7826, -156f);

        /// <summary>
        /// The warp for the bridge entrance which moves the bridge right.
        /// </summary>
        public static Vector2 Warp3Offset = new Vector2(55461.95f, -1438.0052f);

        /// <summary>
        /// World position of the apple-fall animation used for the intro wake-up. The falling Apple
        /// body is placed relative to it through GetFallingAppleLocationAndOrigin.
        /// </summary>
        public static Vector2 AppleFallPosition = new Vector2(-2914.226f, 405.3266f);

		/// <summary>
		/// Static, so it carries over between HubWorld instances until ResetStatics clears it.
		/// Reset sets it again once world 2 or 3 is complete, and MaintainDoorLocks keeps the upper
		/// doors open while it holds.
		/// </summary>
		public static bool HasShownTopDoorOpening = false;
		/// <summary>
		/// One flag per world: index 0 is world 1 and index 3 is world 4. ResetStatics fills each
		/// entry from the save's completion state.
		/// </summary>
		public static bool[] HasShownWorldPictureFadeIn = new bool[4];

        /// <summary>
        /// Shift shared by the house and the two upper doors. World4Door does not use it.
        /// </summary>
        private static readonly Vector2 houseOffset = new Vector2(0, -10);

        /// <summary>
        /// Set in AddGoal. World1Door, World2Door and World3Door go straight into LevelObjects,
        /// while World4Door goes into afterWorld3objects.
        /// </summary>
        public Goal World1Door;
        public Goal World2Door;
        public Goal World3Door;
        public Goal World4Door;
        /// <summary>
        /// Reset resets these lists whatever the progress. Update and Draw only walk a list when
        /// LevelTimesManager reports its world complete, and Update also skips the world 1 and
        /// world 3 lists while the player is on the bridge.
        /// </summary>
        public List<LevelObject> afterWorld1objects;
        public List<LevelObject> afterWorld3objects;
        public List<LevelObject> afterWorld4objects;
        /// <summary>
        /// Draw sets this once the apple-fall animation reaches frame 22. Update drops the real
        /// apple only after it is true, so the drop waits for at least one Draw of the last frame.
        /// </summary>
        bool appleDrawResolved = false;
        AppleTree appleTree;
        /// <summary>
        /// Vertical offset passed to HubBackgroundDisplay.Draw. It is zero off the bridge, derived
        /// from camera height on the bridge before it wakes, and then decays by 0.985 per update.
        /// </summary>
        Vector2 backgroundDrawOffset;
        /// <summary>
        /// Basement block driven by gpController. Several platforms in AddStaticPlatforms are
        /// placed from its starting body position, and some ignore collision with it.
        /// </summary>
        Block block;

		/// <summary>
		/// Whether the copy of the tree in the overlapping,
		/// warped section of the level is shown.
		/// </summary>
		public bool enableFakeTree = false;

        /// <summary>
        /// Updated after the game is won, but drawn only while enableFakeTree also holds, because
        /// these objects sit one Warp1Offset left of their originals.
        /// </summary>
        public List<LevelObject> endConfig2Objects;
        /// <summary>
        /// Holds the hypercube and its pedestal outside trial mode. They are updated and drawn only
        /// once GameWorld.HasWonGame is true.
        /// </summary>
        public List<LevelObject> endObjects;
        /// <summary>
        /// Copy of the apple tree exactly one Warp1Offset left of the real one: (-3000, 280) minus
        /// (3440, 102) gives (-6440, 178). Draw shows it only while enableFakeTree holds and the
        /// camera X is below -5000.
        /// </summary>
        SingleImageScenery fakeTreeBottom;
		SingleImageScenery fakeTreeCover;
		SingleImageScenery fakeTreeTop;
        /// <summary>
        /// Apple that lands on the sleeping player. Reset creates it hidden for the intro wake-up,
        /// Update places it every frame from the animation, and it becomes visible when dropped.
        /// </summary>
        public Apple fallingApple;
        /// <summary>
        /// Static, and cleared by ResetStatics. Reset sets it when it starts the intro wake-up.
        /// </summary>
        private static bool HasWokenUp;
        /// <summary>
        /// Stops the apple-fall sound from playing again once the animation has passed frame 20.
        /// </summary>
        private static bool HasPlayedAppleNoise;
        /// <summary>
        /// Static so that GetAppleFallDrawOffset works without an instance. It is null except
        /// during the intro wake-up, and goes back to null when the apple drops or Reset runs.
        /// </summary>
        public static GameAnimation AppleFall;
        /// <summary>
        /// Vortex at the basement. Update turns it on only when world 3 is complete and world 2 is
        /// not.
        /// </summary>
        Vortex field;
        /// <summary>
        /// Looping finale sound for the bridge. MaintainMusicVolume starts it whenever it is null
        /// or disposed. It is static, so all HubWorld objects share one instance.
        /// </summary>
        public static SoundEffectInstance finaleMusic;
        /// <summary>
        /// We need a single instance of this in the level to make sure to handle points of entry
        /// properly.
        /// </summary>
        GravityPlaneController gpController;
        /// <summary>
        /// Null in trial mode. Otherwise Update enables it only once HubContentManager reports the
        /// basement loaded.
        /// </summary>
        GravityInverterRegion topGravityInverter;
        /// <summary>
        /// False until the first Draw. While false, Draw also draws the bridge and the
        /// progress-gated lists, even with the player on the bridge.
        /// </summary>
        bool hasDrawn = false;
        /// <summary>
        /// Cleared by the constructor and Reset. While it is false, Update clears
        /// Controller.HasMadeInput, so input recorded before the first frame does not count.
        /// </summary>
        bool hasFinishedFirstUpdate = false;
        /// <summary>
        /// Created only outside trial mode. After the finale, Reset fades it in with a raised layer
        /// depth, and Update later sets the depth back to 0.495.
        /// </summary>
        DarkLevelsUnlocker hypercube;
        /// <summary>
        /// Game-clock time of the last flip at the top edge. A new flip needs 10,000,000 ticks (one
        /// second, by TimeSpan.TicksPerSecond) to have passed.
        /// </summary>
        long lastVerticalFlipTime;

        /// <summary>
        /// Contains the last time in which the tree was NOT loaded, so we can GC later
        /// </summary>
        private long lastTreeNotLoadedGCTime = 0;
        /// <summary>
        /// Counts leftward Warp1 warps in a row. The wisp is on only when this is exactly 12. A
        /// backtracked warp subtracts one, and other warps or moving right of X -1879 reset it to
        /// 0.
        /// </summary>
        int numerOfWarpsToTheLeft;
        /// <summary>
        /// Player position at the end of the last TryMaintainPlayerPosition. It is used to tell
        /// whether a backtrack step has crossed the Warp1 seam.
        /// </summary>
        Vector2 previousPlayerPosition;
        /// <summary>
        /// Seven overlapping portrait frames whose transparency follows WispManager's per-piece
        /// values.
        /// </summary>
        SingleImageScenery[] secretPortraitPieces;
        /// <summary>
        /// The bridge section. It must exist before Reset runs, because Reset reads
        /// theBridge.hasEnded and calls theBridge.Reset.
        /// </summary>
        public Finale theBridge;
        /// <summary>
        /// Shift applied to the tree, its hit region, the fake tree and the hypercube. The
        /// constructor sets it before AddAdditionalLevelObjects reads it.
        /// </summary>
        Vector2 treeOffset;
        /// <summary>
        /// Null when the wisp has already been picked up, so Update checks it before use.
        /// </summary>
        Wisp wisp;

        #endregion
        #region Methods

        /// <summary>
        /// The shadow display thread stays stopped while the level is built. Order matters here.
        /// The camera is configured before HubContentManager.Initiallize takes it. The lists are
        /// created before the Add methods fill them. AddGoal runs before Reset, which opens
        /// World2Door and World3Door. theBridge is created before Reset reads it.
        /// </summary>
        public HubWorld(LevelTitle levelTitle)
            : base(levelTitle, new Vector2(0, 1f))
        {
            // Stop the shadow display thread since we'll be creating new sync tasks
            // for the new level
            ShadowDisplay.StopThread();

            // Physics settings and the save are refreshed before anything is built.
            // ConfigureCameraPosition runs while ProcessingFromFinishingFinale is still false, so
            // the intro camera uses the unfinished-finale height.
            FarseerPhysics.Settings.MakeBasicPhysics();
			LevelManager.MakeSureSaveIsFresh();
            ConfigureCameraPosition();
            this.hasFinishedFirstUpdate = false;
            backgroundDrawOffset = Vector2.Zero;
            ProcessingFromFinishingFinale = false;
			// Shifts every tree-related position; for example, the tree base at (-3000, 280) lands
			// at (-2957, 263).
			treeOffset = new Vector2(43, -17f);
			afterWorld1objects = new List<LevelObject>();
			afterWorld3objects = new List<LevelObject>();
			afterWorld4objects = new List<LevelObject>();
			endObjects = new List<LevelObject>();
			endConfig2Objects = new List<LevelObject>();

            // Stays true until the first Update clears it.
            IsHubBeingCreated = true;
            // Gives the player a start point before content loads; Reset sets it again.
            this.SetPlayerSpawnPoint();

            hasDrawn = false;

            lastTreeNotLoadedGCTime = 0;

            // Setup the hub lists
            this.previousHubStates = new HubBacktrackStateManager(this);

            // Load content for just this hub world
            GameWorld.ResetLevelContent();
            // Hub content is initialised with the camera configured above, between the two
            // level-content resets.
            HubContentManager.Initiallize(camera);
            GameWorld.ResetLevelContent();

            // default background
            background = new BackgroundManager(this,
                ImageType.Blank);

            // KillThumpThump runs before the geometry is built and ThumpThump after Reset; Update
            // then calls ThumpThump every frame.
            HubContentManager.KillThumpThump();

            // initialize the static and nonstatic platforms
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            AddGoal();

            // Must be created after the objects and goals, and before Reset, which reads its
            // hasEnded flag.
            this.theBridge = new Finale(this);

            // Places the player, camera, doors, progress lists and apple wake-up once during
            // construction. Reset stops and resumes the shadow thread on its own as well.
            this.Reset();

            HubContentManager.ThumpThump();

            // Content for this level title is posted to the level and updated once before the
            // thumbstick display is reset.
            HubContentManager.PostLoadToLevelContent(levelTitle);
            HubContentManager.Update();

            // Called last before the shadow thread resumes.
            BumperAndThumbstickDisplay.Reset();

            // Resume the shadow display thread since we'll be creating new sync tasks
            // for the new level
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Resets the static members in this class.
        /// </summary>
        public static void ResetStatics()
        {
            // Stop the shadow display thread since we'll be creating new sync tasks
            // for the new level
            ShadowDisplay.StopThread();

			// Clearing HasWokenUp means Reset's intro wake-up branch runs after each call.
			// Clearing HasShownTopDoorOpening is undone by Reset when world 2 or 3 is already
			// complete.
			HasWokenUp = false;
            HasPlayedAppleNoise = false;
            HasShownTopDoorOpening = false;

			// Cleared to LevelTitle.Null on every static reset, so no earlier level's value
			// carries into the hub.
			GameWorld.player.previousLevelInWhichABodyWasCreated = LevelTitle.Null;

            // make sure the save is actually set to be used on the world
            LevelManager.MakeSureSaveIsFresh();
            // Worlds are numbered from 1, so entry i holds world i + 1; the four entries cover
            // worlds 1 to 4.
            for (int i = 0; i < HasShownWorldPictureFadeIn.Length; i++)
            {
                HasShownWorldPictureFadeIn[i] = LevelTimesManager.HasCompletedWorld(i + 1);
            }

			// Also called when the player warps to the bridge in TryMaintainPlayerPosition.
			AppleTree.ResetStatics();

            // Resume the shadow display thread since we'll be creating new sync tasks
            // for the new level
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Adds the four world doors. The first three stand in the house, shifted by houseOffset.
        /// The fourth is kept in afterWorld3objects, so it only updates and draws once world 3 is
        /// complete.
        /// </summary>
        public override void AddGoal()
        {
            base.AddGoal();
            // Each door carries an OverlayNumber equal to its world number.
            World1Door = new Goal(this, new Vector2(721, 505) + houseOffset, 0f, 0.30001f, LevelTitle.World1Hub, ImageType.DoorwayNoBricks, true);
            World1Door.OverlayNumber = 1;
            LevelObjects.Add(World1Door);

            // Starts from the door-opening flag or world 2 completion.
            // ForcedLockOpenOrClosedOnReset is set so that a Reset forces the lock state.
            World2Door = new Goal(this, new Vector2(836, 274) + houseOffset, 0f, 0.30001f, LevelTitle.World2Hub, ImageType.DoorwayNoBricks, HasShownTopDoorOpening || LevelTimesManager.HasCompletedWorld(2));
            World2Door.SetAllowAnimationTrue();
            World2Door.ForcedLockOpenOrClosedOnReset = true;
            World2Door.OverlayNumber = 2;
            LevelObjects.Add(World2Door);

            // Like World2Door, but also closed in trial mode. MaintainDoorLocks and Reset apply
            // the same trial check.
            World3Door = new Goal(this, new Vector2(636, 274) + houseOffset, 0f, 0.30001f, LevelTitle.World3Hub, ImageType.DoorwayNoBricks, (HasShownTopDoorOpening || LevelTimesManager.HasCompletedWorld(3)) && !GameWorld.IsInTrialMode);
            World3Door.SetAllowAnimationTrue();
            World3Door.ForcedLockOpenOrClosedOnReset = true;
            World3Door.OverlayNumber = 3;

            LevelObjects.Add(World3Door);

			// technically the 'door' is in the basement, and is accessible by entering the basement (by completing world 3)
			World4Door = new Goal(this, new Vector2(663, 728), 0f, 0.1161f, LevelTitle.World4Hub, ImageType.DoorwayInvertedNoBricks, true, true);
            World4Door.SetAllowAnimationTrue();
            World4Door.OverlayNumber = 4;
            afterWorld3objects.Add(World4Door);
        }

        /// <summary>
        /// Builds the ground, the basement and the copied geometry. Many pieces appear twice: once
        /// in place, and once shifted by a warp offset. After a warp, the ground the player lands
        /// on then looks and collides like the ground just left.
        /// </summary>
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // important static blocks

            PhysicalBodies.Add(new Platform(this, 0.3f, new Vector2(1635, 899f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f,           true, false));
            PhysicalBodies.Add(new Platform(this, 0.24f,new Vector2(-1898, 926f), 0f,new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f,          true, false));

            PhysicalBodies.Add(new Platform(this, 0.24f, new Vector2(-2315, 907f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.23f, new Vector2(-975,  870f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.29f, new Vector2(-5342, 824f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.29f, new Vector2(-5204, 841f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.29f, new Vector2(-5461, 798f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.29f, new Vector2(-4895, 889f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.26f, new Vector2(-3548, 901f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-4259, 880f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-3937, 881f), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(300, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-3796, 1574), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(1000, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-4066, 2583), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(2000, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-4691, 2592), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(2000, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-1967, 2633), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(2000, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-1732, 2673), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(2000, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-1349, 1185), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(500, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-1662, 1164), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(500, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-795, 1077), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(500, 1f), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.0f, new Vector2(-468, 1356), 0f, new FarseerPhysics.Collision.Shapes.CircleShape(825, 1f), 0.5f, true, false));

            // Four pieces built from the PlatformHorzCust1 and PlatformVert collision vertices,
            // each with the origin of its overlay image.
            PhysicalBodies.Add(new Platform(this, 0.116f, new Vector2(460, 840), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
                 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.116f, new Vector2(820, 840), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
                 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.116f, new Vector2(350, 790), 0f, ObjectStatic.GetVertices(ImageType.PlatformVertCollide),
                 TextureStatic.GetOrigin(ImageType.PlatformVertOverlay), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.116f, new Vector2(1004, 790), 0f, ObjectStatic.GetVertices(ImageType.PlatformVertCollide),
                 TextureStatic.GetOrigin(ImageType.PlatformVertOverlay), 0.5f, true, true));


			// The block is kept in afterWorld3objects, so it only updates and draws once world 3
			// is complete. ExpectedSmashForceVector points along +Y.
			afterWorld3objects.Add(block = new Block(this, 0.114f, new Vector2(628.1f, 1200f), 0f,
                 ImageType.BasementBlockBackground, ImageType.Blank, GravityPlane.PlaneA,
                 new MovementSoundData(SoundType.WallMoving, SoundType.WallStop, 500f, 80f, 500f),
                 0f, 0f, 0f, 1f, Vector2.Zero, 108f, new Color(170, 170, 170), 0.1122f));
            // Set before the shadows and overlay are attached below.
            block.ExpectedSmashForceVector = new Vector2(0f, 1f);

			// Two shadows follow the same block. The first stays in the basement and is gated by
			// world 3. The second has its end points shifted by Warp3Offset, so it appears at the
			// bridge's copy of the basement, and lives in LevelObjects.
			afterWorld3objects.Add(new BlockShadow(this, 0.11219f, block, new Vector2(628.1026f, 1243.990f), new Vector2(628.1026f, 1050.015f), new Vector2(690, 1352f), new Vector2(816, 1352f), ImageType.BasementBlockShadow));
            this.LevelObjects.Add(new BlockShadow(this, 0.11219f, block, new Vector2(628.1026f, 1243.990f), new Vector2(628.1026f, 1050.015f), new Vector2(690, 1352f) + Warp3Offset, new Vector2(816, 1352f) + Warp3Offset, ImageType.BasementBlockShadow));
            // the blocks also contain some static blocks as well
            block.BlockBlueOverlay = ImageType.BasementBlockBlue;
            // Blue overlay image and flipped dust particles for the basement block.
            block.SetDustParticlesFlip(true);
            // Fills 13 entries, indices 0 to 12, spaced evenly along (18, 40): i = -7 gives
            // (-18.9, -42) and i = 5 gives (13.5, 30).
            for (int i = -7; i <= 5; i++)
            {
                block.smashParticleOffsets[i + 7] = 0.15f * i * new Vector2(18, 40);
            }

            Platform platformTemp;
            // Two 1-by-3 boxes sit 99.001 either side of the block and a half box sits 300 above
            // it. They are placed from the block's current body position, so they must be built
            // after the block and before it moves.
            PhysicalBodies.Add(platformTemp = new Platform(this, 0, block.body.Position + new Vector2(-99.001f, 0), 0f, BoxStatic.Get(BoxType.box1by3), false, true));
            PhysicalBodies.Add(platformTemp = new Platform(this, 0, block.body.Position + new Vector2(99.001f, 0), 0f, BoxStatic.Get(BoxType.box1by3), false, true));
            PhysicalBodies.Add(platformTemp = new Platform(this, 0, block.body.Position + new Vector2(0, -300f), 0f, BoxStatic.Get(BoxType.box1byp5), false, true));
			// Vertical pieces at X 350 in the basement, at Y 1150 and 1510.
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(350f, 1150f), 0f, ObjectStatic.GetVertices(ImageType.PlatformVertCollide), TextureStatic.GetOrigin(ImageType.PlatformVertOverlay), 0.5f, true, false));
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(350f, 1510f), 0f, ObjectStatic.GetVertices(ImageType.PlatformVertCollide), TextureStatic.GetOrigin(ImageType.PlatformVertOverlay), 0.5f, true, false));
            // These short vertical pieces stand at the block's X and ignore collision with its
            // body, so they do not stop it.
            PhysicalBodies.Add(platformTemp = new Platform(this, 0.115f, new Vector2(628, 1031f), 0f, ObjectStatic.GetVertices(ImageType.PlatformVertShortCollide), TextureStatic.GetOrigin(ImageType.PlatformVertOverlay), 0.5f, true, true));
            platformTemp.IgnoreCollisionWith(block.body);
            PhysicalBodies.Add(platformTemp = new Platform(this, 0.115f, new Vector2(628, 970), 0f, ObjectStatic.GetVertices(ImageType.PlatformVertShortCollide), TextureStatic.GetOrigin(ImageType.PlatformVertOverlay), 0.5f, true, true));
            platformTemp.IgnoreCollisionWith(block.body);
            // A row of basement floor pieces every 360 units from X 460 to 2620 at Y 1359.0052. Y
            // 1151 is where the next row starts and also the depth past which
            // TryMaintainPlayerPosition can send the player to the bridge.
            PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(460, 1359.0052f), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(820f, 1359.0052f), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(1180f, 1359.0052f), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(1540, 1359.0052f), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(1900, 1359.0052f), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(2260, 1359.0052f), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(2620, 1359.0052f), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, true));
            // The second row starts at X 798, Y 1151. Only its first piece ignores the block.
            PhysicalBodies.Add(platformTemp = new Platform(this, 0.1121f, new Vector2(798, 1151), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, false));
            platformTemp.IgnoreCollisionWith(block.body);
            PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(1158, 1151), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(1518, 1151), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(1878, 1151), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(2238, 1151), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.1121f, new Vector2(2598, 1151), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Overlay), 0.5f, true, false));
			// Upper floor pieces at Y 600. Their origin comes from the collide image rather than
			// the overlay.
			PhysicalBodies.Add(new Platform(this, 0.31f, new Vector2(200f, 600), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.309f, new Vector2(560f, 600), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.308f, new Vector2(920f, 600), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.307f, new Vector2(1280f, 600), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));
			PhysicalBodies.Add(new Platform(this, 0.307f, new Vector2(1302f, 600), 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));

			// Scenery piece drawn in front of the basement area.
			LevelObjects.Add(new SingleImageScenery(this, 0.11f, ImageType.HubPiece7, new Vector2(681.4f, 878f), 0, 1f));

            // Ground right of the house, at X 1573 and 2104.
            PhysicalBodies.Add(new Platform(this, 0.3f, new Vector2(1573, 606), 0f, ObjectStatic.GetVertices(ImageType.HubWorldGround8), TextureStatic.GetOrigin(ImageType.HubWorldGround8), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.3f, new Vector2(2104, 653), 0f, ObjectStatic.GetVertices(ImageType.HubWorldGround3), TextureStatic.GetOrigin(ImageType.HubWorldGround3), 0.5f, true, true));

            // Ground 6 and 7 copied with Warp2Offset subtracted; for example, (-4561.251, 595.35)
            // becomes (3264.749, 751.35). The right side before the X 2337 warp then matches where
            // that warp lands.
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-4561.251f, 595.35f) - Warp2Offset, 0f, ObjectStatic.GetVertices(ImageType.HubWorldGround6), TextureStatic.GetOrigin(ImageType.HubWorldGround6), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.28f, new Vector2(-5084.345f, 570.55f) - Warp2Offset, 0f, ObjectStatic.GetVertices(ImageType.HubWorldGround7), TextureStatic.GetOrigin(ImageType.HubWorldGround7), 0.5f, true, true));

            // HubPiece4 is shifted by both warp offsets, matching the region reached through both
            // warps.
            LevelObjects.Add(new SingleImageScenery(this, 0.06f, ImageType.HubPiece4, new Vector2(-2292.75f,    833.8f) - Warp1Offset - Warp2Offset, 0, 1f));
            // HubPiece1 is moved by the same Warp2Offset as the ground copies above.
            LevelObjects.Add(new SingleImageScenery(this, 0.05f, ImageType.HubPiece1, new Vector2(-5092, 890f  ) - Warp2Offset                      , 0, 1f));


            // The main ground chain, running left from X -451 to -5722. Its matching scenery
            // pieces are added further down.
            PhysicalBodies.Add(new Platform(this, 0.22f, new Vector2(-451,              568f  ),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround1), TextureStatic.GetOrigin(ImageType.HubWorldGround1), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.23f, new Vector2(-1381.65f, 639.3f      ),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround2), TextureStatic.GetOrigin(ImageType.HubWorldGround2), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.24f, new Vector2(-2282,             599f  ),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround3), TextureStatic.GetOrigin(ImageType.HubWorldGround3), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.25f, new Vector2(-3107,             589.7f),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround4), TextureStatic.GetOrigin(ImageType.HubWorldGround4), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.26f, new Vector2(-3867.4f, 599.65f      ),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround5), TextureStatic.GetOrigin(ImageType.HubWorldGround5), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.27f, new Vector2(-4561.251f, 595.35f    ),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround6), TextureStatic.GetOrigin(ImageType.HubWorldGround6), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.28f, new Vector2(-5084.345f, 570.55f    ),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround7), TextureStatic.GetOrigin(ImageType.HubWorldGround7), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.29f, new Vector2(-5722f, 497f           ),0f, ObjectStatic.GetVertices(ImageType.HubWorldGround3), TextureStatic.GetOrigin(ImageType.HubWorldGround3), 0.5f, true, true));
            // House-area platforms copied with Warp2Offset added, landing between X -6906 and
            // -6253 at Y 444. The area beyond the left seam then mirrors the house side.
            PhysicalBodies.Add(new Platform(this, 0.308f, new Vector2(920f, 600) + Warp2Offset,  0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.307f, new Vector2(1280f, 600) + Warp2Offset, 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));
            PhysicalBodies.Add(new Platform(this, 0.307f, new Vector2(1302f, 600) + Warp2Offset, 0f, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide),
				 TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide), 0.5f, true, true));
            // Ground 8 copied the same way, to (-6253, 450).
            PhysicalBodies.Add(new Platform(this, 0.3f, new Vector2(1573f, 606) + Warp2Offset, 0f, ObjectStatic.GetVertices(ImageType.HubWorldGround8), TextureStatic.GetOrigin(ImageType.HubWorldGround8), 0.5f, true, true));

            // Scenery for the main ground chain, one piece per ground segment.
            LevelObjects.Add(new SingleImageScenery(this, 0.12f, ImageType.HubPiece6, new Vector2(    -642, 885), 0, 1f));
            LevelObjects.Add(new SingleImageScenery(this, 0.13f, ImageType.HubPiece5, new Vector2(   -1393, 843), 0, 1f));
            LevelObjects.Add(new SingleImageScenery(this, 0.14f, ImageType.HubPiece4, new Vector2( -2292.75f, 833.8f), 0, 1f));
            LevelObjects.Add(new SingleImageScenery(this, 0.15f, ImageType.HubPiece3, new Vector2(  -3119.8f, 820.65f), 0, 1f));
            LevelObjects.Add(new SingleImageScenery(this, 0.16f, ImageType.HubPiece2, new Vector2(  -3884.7f, 845.95f), 0, 1f));
            LevelObjects.Add(new SingleImageScenery(this, 0.17f, ImageType.HubPiece1B, new Vector2( -4573, 931.5f), 0, 1f));
            LevelObjects.Add(new SingleImageScenery(this, 0.1700005f, ImageType.HubPiece1, new Vector2(-5092, 890f), 0, 1f));

            // HubPiece4 and HubPiece3 copied one Warp1Offset to the left, for example X -2292.75
            // to -5732.75. What is seen just before the Warp1 seam then matches the view after it.
            LevelObjects.Add(new SingleImageScenery(this, 0.19f, ImageType.HubPiece4, new Vector2(-2292.75f, 833.8f) - Warp1Offset, 0, 1f));
            LevelObjects.Add(new SingleImageScenery(this, 0.20f, ImageType.HubPiece3, new Vector2(-3119.8f, 820.65f) - Warp1Offset, 0, 1f));

            // Vortex at the basement. Update switches it on or off from world progress.
            LevelObjects.Add(field = new Vortex(this, new Vector2(679f, 766f), 157f, true, false));
        }
            

        /// <summary>
        /// Adds the house, the portrait, scenery, the apple tree and its fake copy, the gravity
        /// machinery, the end-game objects and the wisp. Most progress-gated items go into the
        /// after-world lists rather than LevelObjects.
        /// </summary>
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // The house is placed with houseOffset, minus the perspective offset vector.
            HubHouse = new HubHouse(this, new Vector2(770, 280) + houseOffset - PerspectiveFinder.GetOffsetVector());
            PhysicalBodies.Add(HubHouse);

            // Seven portrait pieces share one position. Each takes frame i, and its first value
            // rises by 0.001 per index, from 0.3001 to 0.3071.
            secretPortraitPieces = new SingleImageScenery[7];
            for (int i = 0; i < secretPortraitPieces.Length; i++)
            {
                secretPortraitPieces[i] = new SingleImageScenery(this, 0.3001f + 0.001f * i, ImageType.SecretPortraitSmall,
                    new Vector2(456, 198), 0, 0.25f);
                secretPortraitPieces[i].Frame = i;
                this.LevelObjects.Add(secretPortraitPieces[i]);
            }

            // Stone, fence and broken-bridge scenery.
            this.LevelObjects.Add(new SingleImageScenery(this, 0.52f, ImageType.HubStone, new Vector2(-1484, 683), 0, 0.25f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.52f,  ImageType.HubFence, new Vector2(-387 , 531), 0, 0.5f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.82f, ImageType.HubBrokenBridge, new Vector2(-4313, 706), 0, 0.5f));



			// Union of four circles and a rectangle, all shifted by treeOffset. For example, the
			// first circle is centred at (-2719, 246) with radius 70, and the rectangle starts at
			// (-3307, 83) with sizes 500 and 100.
			ContainingArea treeRegion = new ContainingArea();
			treeRegion.Add(new CircleArea(new Vector2(-2762, 263f) + treeOffset, 70));
			treeRegion.Add(new CircleArea(new Vector2(-3027.5f, 120f) + treeOffset, 140));
			treeRegion.Add(new CircleArea(new Vector2(-3255f, 117f) + treeOffset, 110));
			treeRegion.Add(new CircleArea(new Vector2(-2850f, 200f) + treeOffset, 70));
			treeRegion.Add(new RectangleArea(-3350f + treeOffset.X, 100f + treeOffset.Y, 500, 100));

			// The real apple tree gets the region built above. Its leaf cover is added as separate
			// scenery.
			this.LevelObjects.Add(appleTree = new AppleTree(this, 0.1511f, ImageType.Tree2Top, ImageType.Tree2Base, 
				new Vector2(-3000, 280f) + treeOffset, 12000000, treeRegion, true));
			this.LevelObjects.Add(new SingleImageScenery(this, 0.9f, ImageType.Tree2LeafCover, new Vector2(-3000, 280f) + treeOffset, 0, 0.5f));

			// enableFakeTree starts true here. TryMaintainPlayerPosition switches it off after the
			// rightward warp, and back on once the player is between X -5445 and 2082.
			enableFakeTree = true;
			fakeTreeTop = new SingleImageScenery(this, 0.3001f, ImageType.Tree2Top, new Vector2(-6440,178) + treeOffset, 0, 0.5f);
			fakeTreeBottom = new SingleImageScenery(this, 0.3f, ImageType.Tree2Base, new Vector2(-6440, 178) + treeOffset, 0, 0.5f);
			fakeTreeCover = new SingleImageScenery(this, 0.9f, ImageType.Tree2LeafCover, new Vector2(-6440, 178) + treeOffset, 0, 0.5f);

			// Both gravity inverter regions exist only outside trial mode, and only inside
			// afterWorld3objects. topGravityInverter is kept so Update can enable it.
			if(!GameWorld.IsInTrialMode)
			{
				afterWorld3objects.Add(topGravityInverter = new GravityInverterRegion(this,
					new Vertices(new Vector2[] { new Vector2(-75, -100), new Vector2(-75, 100), new Vector2(75, 100), new Vector2(75, -100) }),
						new Vector2(969, 600),
						new Vector2(950, 600),
							0.50f, 0.11725f, new Vector2(950, 543), 0.9f, new Vector2(949, 683), 0.9f, 0.35f, true, false, true, -10000, false));
				afterWorld3objects.Add(new GravityInverterRegion(this,
					new Vertices(new Vector2[] { new Vector2(-75, -100), new Vector2(-75, 100), new Vector2(75, 100), new Vector2(75, -100) }),
						new Vector2(389, 840), new Vector2(434, 840), 0.11725f, 0.1155f,
							new Vector2(435, 789), 0.9f, new Vector2(435, 915), 0.9f, 0.35f, true, false, true, -10000, false));
			}

			// gravity plane shifter things
			List<PhysicalBody> bodies = new List<PhysicalBody>();
			afterWorld3objects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(537, 1080), bodies, bodies, 0.1155f, true));
			afterWorld3objects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(471, 1258), bodies, bodies, 0.1155f, true));
			afterWorld3objects.Add(new EscherianTriggerRegion(this, new Vertices(new Vector2[] {  
				new Vector2(-23, -89), new Vector2(23, -89), new Vector2(23, 89), new Vector2(-23, 89) }), new Vector2(583, 1258), bodies, bodies, 0.1145f, true));
			afterWorld3objects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(697, 1258), bodies, bodies, 0.1135f, true));

			// the quick region
			afterWorld3objects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(907, 701),
				new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(918, 645))));
			// the cool region
			LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box15by15), new Vector2(580, -994), 
				new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by2), new Vector2(1007f, 535f))));
			// the bridge regions
				// big bridge
			afterWorld3objects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box6by1), new Vector2(625, 692), 
				new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box6by1), new Vector2(625, 634))));
			afterWorld3objects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box6by1), new Vector2(625, 931), 
				new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box6by1), new Vector2(625, 772))));

			// Controls plane A for the basement block only. It lives in afterWorld3objects.
			afterWorld3objects.Add(gpController = new GravityPlaneController(this, new Vector2(1, -1), GravityPlane.PlaneA, new DynamicBody[] { block }));

			// Control region and blue overlay added after world 4 is complete.
			afterWorld4objects.Add(new GravityPlaneControlRegion(this, new Vertices(new Vector2[] { new Vector2(-267, -33), new Vector2(267, -33), new Vector2(267, 33), new Vector2(-267, 33) }), new Vector2(489, 1048)));
			afterWorld4objects.Add(new SingleImageScenery(this, 0.1759f, ImageType.BasementBlue, new Vector2(499, 1057), 0, 0.25f));

			if (!GameWorld.IsInTrialMode)
			{
				// The cube sits at (-2450, 510) + (43, -17) + (-185, -30) = (-2592, 463). The
				// second pedestal is one Warp1Offset left, at (-6032, 361).
				Vector2 pedestalOffset = new Vector2(-185, -30f);
				Vector2 cubePosition = new Vector2(-2450, 510f) + treeOffset + pedestalOffset;
				endObjects.Add(hypercube = new DarkLevelsUnlocker(this, 0.495f, cubePosition));
				endObjects.Add(new SingleImageScenery(this, 0.31f, ImageType.CubePedestal, cubePosition, 0, 0.25f));
				cubePosition = new Vector2(-2450, 510f) + treeOffset - Warp1Offset + pedestalOffset;
				endConfig2Objects.Add(new SingleImageScenery(this, 0.31f, ImageType.CubePedestal, cubePosition, 0, 0.25f));
			}

			// The wisp is added only if it has not already been picked up. Otherwise the field
			// stays null.
			if (!WispManager.HasPickedUpWisp(WispType.HubWorld13Left))
			{
				this.LevelObjects.Add(wisp = new Wisp(this, 0.8f, new Vector2(-4522, 218f), WispType.HubWorld13Left));
			}
		}

        /// <summary>
        /// Calls the base first, then overrides the start position for each hub configuration. Any
        /// other title keeps whatever the base set; the start rotation is always 0.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            PlayerStartRotation = 0;
            if (levelTitle == LevelTitle.HubWorldConfigurationIntro)
            {
                this.PlayerStartPosition = new Vector2(-2912.24f, 477.9691f);
            }
            else if (levelTitle == LevelTitle.HubWorldConfigurationAfterWorld1)
            {
                this.PlayerStartPosition = new Vector2(792.8212f, 523.2169f);
            }
            else if (levelTitle == LevelTitle.HubWorldConfigurationAfterWorld2)
            {
                this.PlayerStartPosition = new Vector2(912.1233f, 277.2767f);
            }
            else if (levelTitle == LevelTitle.HubWorldConfigurationAfterWorld3)
            {
                this.PlayerStartPosition = new Vector2(714.4805f, 277.2733f);
            }
            else if (levelTitle == LevelTitle.HubWorldConfigurationAfterWorld4)
            {
                this.PlayerStartPosition = new Vector2(731.9747f, 763.2125f);
            }
        }

        /// <summary>
        /// Configures the camera for this level.
        /// </summary>
        private void ConfigureCameraPosition()
        {
            Vector2 defaultPosition = Vector2.Zero;
            float defaultZoom = 1f;


            if (levelTitle == LevelTitle.HubWorldConfigurationIntro)
            {
                // The Y works out as 300 - 600 × f. Before world 1, f = 1 gives -300. After world
                // 1, f = 0.5 gives 0. During finale processing, f = 0 gives 300.
                defaultPosition = new Vector2(-2912.24f, 300f - 600f * (ProcessingFromFinishingFinale ? 0 : (LevelTimesManager.HasCompletedWorld(1) ? 0.5f : 1f)));
                defaultZoom = 1.4f;
            }
            else if (levelTitle == LevelTitle.HubWorldConfigurationAfterWorld4)
            {
                defaultPosition = new Vector2(675, 600f);
                defaultZoom = 1.4f;
            }
            else
            {
                defaultPosition = new Vector2(675, 190f);
                defaultZoom = 1.05f;
            }

            // A new camera gets two identical cinematic keyframes and starts running them. An
            // existing camera only has its AABBCenter moved.
            if (camera == null)
            {
                camera = new GameCamera(defaultPosition, 20000);
                camera.cinematics.Add(defaultPosition, 0, defaultZoom, 0.00001f);
                camera.cinematics.Add(defaultPosition, 0, defaultZoom, 0.00001f);
                camera.cinematics.Run();
            }
            else
            {
                camera.AABBCenter = defaultPosition;
            }


            // Applied to new and existing cameras alike, so the view jumps straight to the default
            // instead of easing there.
            camera.ForcePosition(defaultPosition.X, defaultPosition.Y);
            
            
            camera.Position = defaultPosition;
            camera.Scale = defaultZoom;
            camera.HubCamera = true;
            // The hub override is reset last, after the camera's scale and position are set.
            HubCameraOverride.Reset(camera);
        }

        /// <summary>
        /// Resets this level, and its physical bodies.
        /// </summary>
        public override void Reset()
        {
            // Rebuilds the level's runtime state. Statics are reset mid-way, so the door and
            // picture flags reflect the save before doors and lists are reset. The camera is
            // configured after the progress lists, the wake-up apple after the camera, and the
            // backtrack history is cleared last before the bridge resets.
            ShadowDisplay.StopThread();
            ShadowDisplay.ClearStatics();

            HubContentManager.Reset();
            // After the bridge sequence has ended, the current song is stopped and the prelude is
            // loaded before HubContentManager picks this title's music.
            if (this.theBridge.hasEnded)
            {
                GameWorld.audioManager.StopSong();
                GameWorld.audioManager.isPlayingLoadedSong = false;
                GameWorld.audioManager.LoadSong("Earth Prelude", @"Music\Earth Prelude");
                HubContentManager.PlayMusic(levelTitle);
            }
            lastTreeNotLoadedGCTime = 0;
			hasFinishedFirstUpdate = false;
            backgroundDrawOffset = Vector2.Zero;
            LevelManager.MakeSureSaveIsFresh();

            // Pausing is allowed again.
            GameWorld.screens.AllowPause = true;

            // The spawn point must be set before base.Reset, which places the player.
            this.SetPlayerSpawnPoint();
            base.Reset();

            lastVerticalFlipTime = 0;

            appleDrawResolved = false;
            fallingApple = null;

            // Clears HasWokenUp, HasPlayedAppleNoise and HasShownTopDoorOpening, and refreshes the
            // picture flags from the save.
            ResetStatics();
            // The after-world-4 configuration starts upside down: the player is inverted and plane
            // 0 gravity negated. CheckConfiguration undoes this every Update while world 3 is
            // incomplete.
            if (levelTitle == LevelTitle.HubWorldConfigurationAfterWorld4)
            {
                GameWorld.player.body.Inverted = true;
                physicsSimulator.Gravity[0] *= -1;
                GameWorld.player.LayerDepth = 0.11725f; // set the player layer depth immediately so the bridge does not stay on top of the player
            }
            for (int i = 0; i < afterWorld1objects.Count; i++)
            {
                afterWorld1objects[i].Reset();
            }
            // Restores the door flag cleared by ResetStatics, and opens the upper doors directly.
            // World3Door stays shut in trial mode.
            if (LevelTimesManager.HasCompletedWorld(2) || LevelTimesManager.HasCompletedWorld(3))
            {
                HasShownTopDoorOpening = true;
                World2Door.IsOpen = true;
                if (!GameWorld.IsInTrialMode)
                {
                    World3Door.IsOpen = true;
                }
            }
            // These lists are reset after the doors above.
            for (int i = 0; i < afterWorld3objects.Count; i++)
            {
                afterWorld3objects[i].Reset();
            }
            for (int i = 0; i < afterWorld4objects.Count; i++)
            {
                afterWorld4objects[i].Reset();
            }
            for (int i = 0; i < endObjects.Count; i++)
            {
                endObjects[i].Reset();
            }
            for (int i = 0; i < endConfig2Objects.Count; i++)
            {
                endConfig2Objects[i].Reset();
            }


            // The camera is configured again now that the configuration and the statics are
            // settled.
            this.ConfigureCameraPosition();

            AppleFall = null;
            // ResetStatics has just cleared HasWokenUp, so this branch runs on every Reset of the
            // intro configuration.
            if (levelTitle == LevelTitle.HubWorldConfigurationIntro && !HasWokenUp)
            {
                HasWokenUp = true;
                GameWorld.player.EnterSleep();

                // The apple is placed at its frame-22 spot, the final one this level uses. It
                // stays hidden until Update drops it.
                AppleFall = new GameAnimation(AppleFallPosition, 0, 600000, ImageType.AppleFall, 24, 1);
                Vector2 location = Vector2.Zero;
                Vector2 origin = Vector2.Zero;
                GetFallingAppleLocationAndOrigin(ref location, ref origin, 22, false);
                fallingApple = new Apple(this, 0.6519f, 0f, 14, AppleFall.Position + location, 
                    GravityPlane.Normal, Apple.AppleThatFallsOnHeadDrawOffset, origin, true);
                fallingApple.DrawMe = false;
            }

            lastVerticalFlipTime = 0;

            TextOverlayManager.SetCurrentLevel(levelTitle);

            // The intro background effect is requested only when not returning from the finale.
            HubBackgroundDisplay.Reset(levelTitle == LevelTitle.HubWorldConfigurationIntro && !this.ProcessingFromFinishingFinale);

            // Starts the seam detection in TryMaintainPlayerPosition from the reset position.
            previousPlayerPosition = GameWorld.player.body.Position;

            // A backtrack then can not restore states recorded before this Reset.
            this.previousHubStates.Clear();

            // After the finale, the hypercube fades from 0 to 1 with a cubic transition, drawn on
            // top. Update sets its depth back later.
            if (this.ProcessingFromFinishingFinale)
            {
                hypercube.transparency.Set(0);
                hypercube.transparency.GoTo(1, 3, false, TransitionType.Cubic);
                hypercube.LayerDepth = 0.99999f;
            }

            this.theBridge.Reset();
            LevelManager.MaintainPossibleWorldBasedAwards();

            // A full garbage collection runs once the level has been rebuilt, while the shadow
            // thread is still stopped.
            System.GC.Collect();

            // Resume the shadow display thread since we'll be creating new sync tasks
            // for the new level
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        ///  Updates this level.
        /// </summary>
        public override void Update()
        {
            // Input recorded before the first frame after a Reset is dropped.
            if (!hasFinishedFirstUpdate)
            {
                Controller.HasMadeInput = false;
            }

            // The upper gravity inverter only works once basement content is loaded.
            if (topGravityInverter != null)
            {
                topGravityInverter.Enabled = HubContentManager.HasLoadedBasement();
            }

            // The game counts as started after 15 seconds of game clock, or at once when returning
            // from the finale.
            if (GameClock.Now > TimeSpan.TicksPerSecond * 15 || this.ProcessingFromFinishingFinale)
            {
                StartScreen.HasStartedGame = true;
                GameWorld.HasEverStartedGame = true;
            }

            // For example, if the tree was last seen unloaded at 40 seconds, the finale state ends
            // after 52 seconds.
            if (ProcessingFromFinishingFinale && GameClock.Now - lastTreeNotLoadedGCTime > 120000000)
            {
                ProcessingFromFinishingFinale = false;
                hypercube.LayerDepth = 0.495f;


            }

            IsHubBeingCreated = false;


            HubContentManager.ThumpThump();

            // Progress objects are skipped while the player is on the bridge. The world 4 and
            // end-game lists still update there.
            if (LevelTimesManager.HasCompletedWorld(1) && !IsPlayerOnTheBridge())
            {
                for (int i = 0; i < afterWorld1objects.Count; i++)
                {
                    afterWorld1objects[i].Update();
                }
            }

            if (field != null)
            {
                // The vortex shows only in the window where world 3 is done and world 2 is not.
                // Its strength follows the basement transparency.
                if (LevelTimesManager.HasCompletedWorld(3) && !LevelTimesManager.HasCompletedWorld(2))
                {
                    field.IsOn = true;
                    field.effect.Factor = this.HubHouse.BasementTransparency;
                }
                else
                {
                    field.IsOn = false;
                }
            }

            if (LevelTimesManager.HasCompletedWorld(3) && !IsPlayerOnTheBridge())
            {
                for (int i = 0; i < afterWorld3objects.Count; i++)
                {
                    afterWorld3objects[i].Update();
                }
            }

            if (LevelTimesManager.HasCompletedWorld(4))
            {
                for (int i = 0; i < afterWorld4objects.Count; i++)
                {
                    afterWorld4objects[i].Update();
                }
                // this sets the effect factor to off if we are still going to be too close anyway from the player
                // so we don't need to waste time rendering the effect
                gpController.effect.Factor = this.HubHouse.BasementTransparency * (IsPlayerOnTheBridge() ? 0 : 1);
                // The block is fully hidden on the bridge or when the basement is fully
                // transparent, and fully shown otherwise. Its movement sound scales with the
                // basement transparency.
                block.Transparency = IsPlayerOnTheBridge() ? 0 : (this.HubHouse.BasementTransparency == 0 ? 0 : 1);
                block.MoveVolumeMultiplier = this.HubHouse.BasementTransparency;
                // disable the shadow while the player is sailing out
                block.IsShadowIgnored = GameWorld.player.body.Position.X > 600;
            }

            // Both end-game lists update after a win. Draw is the one that shows endConfig2Objects
            // only while enableFakeTree holds.
            if (GameWorld.HasWonGame)
            {
                for (int i = 0; i < endObjects.Count; i++)
                {
                    endObjects[i].Update();
                }
                for (int i = 0; i < endConfig2Objects.Count; i++)
                {
                    endConfig2Objects[i].Update();
                }
            }

            // The wake-up apple updates on its own, because it is not in LevelObjects.
            if (this.fallingApple != null)
            {
                this.fallingApple.Update();
            }
            // Base level updates are skipped only when the player is on the bridge and the bridge
            // has ended.
            if (!IsPlayerOnTheBridge() || !this.theBridge.hasEnded)
            {
                base.Update();
            }
            
            // Cleared every frame so that TryRotateGravity must set it again while the triggers
            // are held.
            IsGravityRotating = false;

            // Configuration checks and gravity rotation are skipped on the bridge.
            if (!IsPlayerOnTheBridge())
            {
                CheckConfiguration();
                TryRotateGravity();
            }

            // Warping runs after the physics update, so it acts on the position that step
            // produced.
            TryMaintainPlayerPosition();
            MaintainMusicVolume();

            // Off the bridge, or once the bridge has woken, the hub override follows with the
            // bridge offset. Before that, the smoothing depends on how far along the bridge the
            // player is.
            if (!IsPlayerOnTheBridge() || theBridge.HasWokeUp())
            {

                HubCameraOverride.Update(camera, GetCameraOffsetVector());
                hasUpdatedCamera = true;
            }
            else if (GameWorld.player.body.Position.X < 57500)
            {
                HubCameraOverride.ScaleSmoothnessMultiplier = 1;
                HubCameraOverride.PositionSmoothnessMultiplier = 1;
            }
            else
            {
                // Past X 57500 the camera eases 200 times more slowly, and its scale target is
                // pinned to the current scale.
                const float multiplier = 0.005f;
                HubCameraOverride.ScaleSmoothnessMultiplier = multiplier;
                HubCameraOverride.PositionSmoothnessMultiplier = multiplier;
                HubCameraOverride.tscale.Set(camera.Scale);
            }



            if (!IsPlayerOnTheBridge())
            {
                if (AppleFall != null)
                {
                    // The animation holds on frame 22 and advances only below it.
                    if (AppleFall.CurrentIndex >= 22)
                    {
                        AppleFall.CurrentIndex = 22;
                    }
                    else
                    {
                        AppleFall.Update();
                    }

                    // The apple body tracks the current frame, offset from the animation position.
                    Vector2 location = Vector2.Zero;
                    Vector2 origin = Vector2.Zero;
                    GetFallingAppleLocationAndOrigin(ref location, ref origin, AppleFall.CurrentIndex, false);
                    this.fallingApple.body.Position = AppleFall.Position + location;


                    // The drop needs both the last frame and a Draw of it. After the drop the
                    // animation is cleared, so this block stops running.
                    if (AppleFall.CurrentIndex >= 22 && appleDrawResolved)
                    {
                        fallingApple.DrawMe = true;
                        fallingApple.Drop();
                        AppleFall = null;
                    }
                    else if (AppleFall.CurrentIndex >= 20 && !HasPlayedAppleNoise)
                    {
                        HasPlayedAppleNoise = true;
                        this.camera.PlaySpatialSound(false, AppleFall.Position, SoundType.AppleFall, 0.4f, -0.15f - 0.15f * (float)random.NextDouble());
                    }
                }

                // set this for the GC to get ready


                if (GameWorld.player.state == PlayerState.Sleeping && !HubContentManager.HasLoadedTree())
                {
                    this.lastTreeNotLoadedGCTime = GameClock.Now;
                }

                MaintainDoorLocks();
                UpdateSecretPortraitTransparencies();

                if (this.wisp != null)
                {
                    // The wisp shows only after exactly 12 leftward warps in a row. Returning
                    // right of X -1879 resets the count.
                    wisp.IsOn = numerOfWarpsToTheLeft == 12;

                    if (GameWorld.player.body.Position.X > -1879)
                    {
                        numerOfWarpsToTheLeft = 0;
                    }
                }


                // Off the bridge, the background updates with no offset. On the bridge, the bridge
                // updates first, then the camera, then the background with the bridge offset.
                camera.Update();
                HubBackgroundDisplay.Update(this, Vector2.Zero);
            }
            else
            {
                this.theBridge.Update();
                camera.Update();
                HubBackgroundDisplay.Update(this, GetCameraOffsetVector());
            }

            if (!IsPlayerOnTheBridge())
            {
                backgroundDrawOffset = Vector2.Zero;
            }
            else if(this.theBridge.HasWokeUp())
            {
                // Decays toward zero; at 0.985 per update, the offset halves in about 46 updates.
                this.backgroundDrawOffset *= 0.985f;
            }
            else
            {
                // On the bridge before it wakes, the offset depends on camera Y. Y = -133.5 gives
                // 4000, Y ≈ 1562 gives 2000, and Y ≈ 3257.5 gives 0. Lerp is not clamped, so
                // values outside that range extrapolate.
                this.backgroundDrawOffset = new Vector2(0, MathHelper.Lerp(1, 0, (camera.Position.Y + 133.5f) / 3390.958f) * 4000);
            }

            // Update the previous level's states...when we time reverse, we want the wisps to match up perfectly
            if (TimeBacktracker.IsActive())
            {
                this.previousHubStates.PopAndSet();
            }
            else
            {
                this.previousHubStates.Push();
            }

            // From now on, Update no longer clears controller input.
            hasFinishedFirstUpdate = true;
        }

        /// <summary>
        /// Raises each unlocked portrait piece's transparency toward 1 and copies all seven values
        /// onto the portrait pieces. Without WispManager values, every piece is hidden.
        /// </summary>
        private void UpdateSecretPortraitTransparencies()
        {
            if (WispManager.SecretPortraitPieceHubWorldTransparencies != null)
            {
                // The fade pauses while the player is being drawn or a loading screen shows; the
                // values are still applied below.
                if (GameWorld.player.state != PlayerState.BeingDrawn && !GameWorld.screens.ContainsLoadingScreen())
                {
                    int picked = WispManager.GetNumberOfPickedUpWisps();
                    for (int i = 0; i < WispManager.SecretPortraitPieceHubWorldTransparencies.Length; i++)
                    {
                        // Only the first picked pieces grow. With 3 wisps picked, only indices 0
                        // to 2 rise.
                        if (i < picked)
                        {
                            if (WispManager.SecretPortraitPieceHubWorldTransparencies[i] < 1)
                            {
                                // Each step is t × 1.005 + 0.005, capped at 1; from 0 it goes to
                                // 0.005, then 0.010025.
                                WispManager.SecretPortraitPieceHubWorldTransparencies[i] = Math.Min(1,
                                    WispManager.SecretPortraitPieceHubWorldTransparencies[i] * 1.005f + (1 / 200f));
                            }
                        }
                    }
                }

                // Always applies seven values, one per portrait piece.
                for (int i = 0; i < 7; i++)
                {
                    secretPortraitPieces[i].Transparency = WispManager.SecretPortraitPieceHubWorldTransparencies[i];
                }
            }
            else
            {
                for (int i = 0; i < 7; i++)
                {
                    secretPortraitPieces[i].Transparency = 0;
                }
            }
        }

        /// <summary>
        /// Gets the vector that represents the offset of the camera
        /// made for the Bridge Configuration. This camera follows the
        /// player rather than the camera center.
        /// </summary>
        public Vector2 GetCameraOffsetVector()
        {
            // The hub itself needs no offset. On the bridge, the warp thresholds in
            // TryMaintainPlayerPosition are all shifted by this vector, so the same seams apply to
            // the bridge's copy.
            if (!IsPlayerOnTheBridge())
            {
                return Vector2.Zero;
            }
            return new Vector2(4450, 3000f) + Finale.GlobalOffset;
        }

        /// <summary>
        /// Maintains the volume of the world music based
        /// on whether or not the player is near the bridge.
        /// </summary>
        private void MaintainMusicVolume()
        {
			// Sets hub and finale music volumes from the player's position. Nothing changes in the
			// first 5 seconds of game clock, or on the bridge after it has exploded, except that
			// the finale sound is muted.
			bool isOnTheBridge = IsPlayerOnTheBridge();
            if (GameClock.Now > TimeSpan.TicksPerSecond * 5 && (!isOnTheBridge || !this.theBridge.hasExploaded))
            {
				// Below Y 840 or on the bridge, volume follows position. Above that, while awake,
				// the hub music fades back in.
				if (GameWorld.player.body.Position.Y > 840 || isOnTheBridge)
				{
					if (!isOnTheBridge)
					{
						if (finaleMusic != null && !finaleMusic.IsDisposed)
						{
							finaleMusic.Volume = 0;
						}

						// Hub music fades across X 628 to 1128. For example, X = 878 gives 1 - 0.5
						// = 0.5.
						GameWorld.audioManager.IsInBridgeMusicMode = false;
						// subtract by cutoff
						GameWorld.audioManager.MusicVolumeMultiplier = 1 - MathHelper.Clamp((GameWorld.player.body.Position.X - 628) / 500f, 0, 1);
					}
					else
					{
						// On the bridge, the hub music is silent and bridge music mode lasts until
						// the explosion.
						GameWorld.audioManager.MusicVolumeMultiplier = 0;
						GameWorld.audioManager.IsInBridgeMusicMode = !this.theBridge.hasExploaded;
						if (finaleMusic == null || finaleMusic.IsDisposed)
						{
							// Starts the finale sound and keeps its instance, so later frames only
							// set its volume.
							finaleMusic = GameWorld.audioManager.PlaySound(true, SoundType.FinaleMusic, 1f, 0f, 0f, true).Value.SoundEffectInstance;
						}

						if (finaleMusic != null && !this.theBridge.hasExploaded)
						{
							// Ramps in across X 57100 to 57600. For example, X = 57350 gives 0.5 ×
							// 0.5 = 0.25 of the music and backtrack volumes.
							finaleMusic.Volume = 0.5f * 
								GameWorld.audioManager.MusicVolume * GameWorld.audioManager.TimeBacktrackMusicVolumeMulitplier * (1 - MathHelper.Clamp((57600 - GameWorld.player.body.Position.X) / 500f, 0, 1));
						}
					}
				}
				else if (GameWorld.player.state != PlayerState.Sleeping && GameWorld.player.state != PlayerState.WakingUp)
				{
					// Adds 0.01 per update, capped at 1, so a fade from 0 takes 100 updates.
					GameWorld.audioManager.MusicVolumeMultiplier += 1 / 100f;
					GameWorld.audioManager.MusicVolumeMultiplier = Math.Min(1, GameWorld.audioManager.MusicVolumeMultiplier);
				}
            }
			else
			{
				if (finaleMusic != null && !finaleMusic.IsDisposed)
				{
					finaleMusic.Volume = 0;
				}

			}
        }

        /// <summary>
        /// Gets a location for an AppleFall GameAnimation, used to
        /// make the apple look like its in a falling animation.
        /// </summary>
        public void GetFallingAppleLocationAndOrigin(ref Vector2 location, ref Vector2 origin, int index, bool colored)
        {
            // Picks between two raw image-type values depending on colored. The frame's clip
            // rectangle and origin then come from TextureStatic.
            ImageType type = (ImageType)(colored ? 3 : 2);
            Rectangle rect = TextureStatic.GetClipRectangle(type, index).Value;
            Vector2 ori = TextureStatic.GetOrigin(type, index);
            // Putting newOrigin into location reduces to (rect centre - frame origin) × 0.4 - draw
            // offset. For example, a width of 100 with origin X 30 gives (50 - 30) × 0.4 = 8
            // before the offset.
            Vector2 newOrigin = new Vector2(325 - ori.X + rect.Width * 0.5f, 500 - ori.Y + rect.Height * 0.5f);
            location = (new Vector2(-325, -500) + newOrigin) * 0.4f - Apple.AppleThatFallsOnHeadDrawOffset;
            // The apple is drawn around the centre of the frame's rectangle.
            origin = new Vector2(rect.Width * 0.5f, rect.Height * 0.5f);
        }

        /// <summary>
        /// Checks if the player has completed core worlds in order
        /// to possibly switch gravity planes.
        /// </summary>
        private void CheckConfiguration()
        {
            // Runs every frame off the bridge. Once world 3 is complete, Loader.LoadWhite is
            // called on each run.
            if (LevelTimesManager.HasCompletedWorld(3))
            {
                Loader.LoadWhite();
            }

            // Undoes the upside-down start from the after-world-4 configuration until world 3 is
            // complete.
            if (!LevelTimesManager.HasCompletedWorld(3) && GameWorld.player.body.Inverted)
            {
                this.physicsSimulator.Gravity[0] *= -1;
                GameWorld.player.body.Inverted = false;
            }

			// The time backtracker is held off until world 1 is complete.
			if(!LevelTimesManager.HasCompletedWorld(1))
			{
				TimeBacktracker.ForcedDisabled();
			}
        }

        /// <summary>
        /// Opens the initial two doors in the hub house when the player has
        /// completed the core three worlds.
        /// </summary>
        private void MaintainDoorLocks()
        {
            // While the top-door flag holds, both upper doors stay open (World3Door only outside
            // trial mode). With dark worlds enabled and the flag clear, both are closed. Otherwise
            // the locks are left as they are.
            if (HasShownTopDoorOpening)
            {
                World2Door.IsOpen = true;
                if (!GameWorld.IsInTrialMode)
                {
                    World3Door.IsOpen = true;
                }
            }
            else if (GameWorld.EnableDarkWorlds)
            {
                World2Door.IsOpen = false;
                World3Door.IsOpen = false;
            }
        }

        /// <summary>
        /// Fixes the player's position (rotation may change as well)
        /// if the player is near a layer boundary to loop them around
        /// seamlessly.
        /// </summary>
        private void TryMaintainPlayerPosition()
        {
            // During a backtrack, only the Warp1 seam is handled here. Otherwise it checks in
            // order the top flip, the drop to the bridge (which returns early), the left seam
            // (Warp1 or Warp2, chosen by enableFakeTree), the right seam, re-enabling the fake
            // tree, and the return from the bridge.
            if (TimeBacktracker.IsActive())
            {
                // If the previous position of the player was too close to the
                // beginning of the warp area (to the left), then the player,
                // during the backtrack, is now in the 'warped' area (to the right),
                // so revert this by shifting back to the normal area.
                if (this.previousPlayerPosition.X > HubWorld.Warp1Offset.X - 5667 - 500)
                {
                    // The previous X must be above 3440 - 5667 - 500 = -2727 and the current X
                    // below -5167. Only the camera override is shifted back and the warp count
                    // lowered; the player's position is left as it is.
                    if (GameWorld.player.body.Position.X < -5167)
                    {
                        HubCameraOverride.Shift(-Warp1Offset);
                        GameWorld.player.shadow.TemporarilyDrawSync();
                        this.camera.ForceSetTargetPosition();
                        physicsSimulator.WakeAllBodies();
                        numerOfWarpsToTheLeft -= 1;
                    }
                }
            }
            else
            {
                Vector2 cameraOffset = GetCameraOffsetVector();

                if (!IsPlayerOnTheBridge() || theBridge.HasWokeUp())
                {
                    // Triggers above Y -800, once per second at most. Above Y -1500, the player is
                    // also moved 500 down.
                    if (GameWorld.player.body.Position.Y < -800 + cameraOffset.Y && lastVerticalFlipTime + 10000000 < GameClock.Now)
                    {
                        lastVerticalFlipTime = GameClock.Now;
                        // if already pos 90/-270, we need to not set it to 270/-90, simple floor won't do
                        float angle = GameWorld.player.body.Rotation;
                        // Adding 2π × 1000 keeps the operand positive for the remainder. A
                        // rotation r with (r + 270°) mod 360° below 180° becomes 180° - r. For
                        // example, 180° becomes 0° and 135° becomes 45°, while 0° maps to 270° and
                        // is left alone.
                        angle = (angle + MathHelper.ToRadians(270) + MathHelper.TwoPi * 1000) % MathHelper.TwoPi;
                        if(GameWorld.player.body.Position.Y < -1500 + cameraOffset.Y)
                        {
                            GameWorld.player.body.Position = new Vector2(GameWorld.player.body.Position.X, GameWorld.player.body.Position.Y + 500);
                        }
                        if (angle < MathHelper.ToRadians(180))
                        {
                            angle *= -1;
                            GameWorld.player.body.Rotation = (angle + MathHelper.ToRadians(90) + MathHelper.TwoPi * 1000) % MathHelper.TwoPi;
                            // Gravity keeps its magnitude and points 270° from the new rotation,
                            // plus 180° when inverted.
                            float mag = physicsSimulator.Gravity[0].Length();
                            physicsSimulator.Gravity[0] = 
                                RotationHelper.AngleToVector2(GameWorld.player.body.Rotation + MathHelper.ToRadians(270) +
                                (GameWorld.player.body.Inverted ? MathHelper.ToRadians(180) : 0)) * mag;
                        }
                    }
                    if(GameWorld.player.body.Position.Y > 1151 + cameraOffset.Y )
                    {
                        // In the basement corridor right of X 1350 the player jumps by
                        // Warp3Offset. For example, (1351, 1200) becomes about (56812.95, -238.0),
                        // past the X 50000 bridge bound. The count resets and the tree statics
                        // reset.
                        if (GameWorld.player.body.Position.X > 1350 + cameraOffset.X)
                        {
                            GameWorld.player.body.Position += Warp3Offset;
                            GameWorld.player.shadow.TemporarilyDrawSync();
                            HubCameraOverride.Shift(Warp3Offset);
                            this.camera.ForceSetTargetPosition();
                            physicsSimulator.WakeAllBodies();
						    AppleTree.ResetStatics();
                            numerOfWarpsToTheLeft = 0;
                            return; // prevent other changes
                        }
                    }

                    // If the player is left of the first warp, warp them right
                    if (this.enableFakeTree)
                    {
                        // With the fake tree on, crossing X -5667 adds Warp1Offset, so -5670
                        // becomes -2230. Apples and leaves are handled before the player moves.
                        if (GameWorld.player.body.Position.X < -5667 + cameraOffset.X)
                        {
                            WarpOrKillApplesAndLeafs(Warp1Offset, IsPlayerOnTheBridge() ? theBridge.appleTree : appleTree);
                            GameWorld.player.body.Position += Warp1Offset;
                            GameWorld.player.shadow.TemporarilyDrawSync();
                            HubCameraOverride.Shift(Warp1Offset);
                            this.camera.ForceSetTargetPosition();
                            physicsSimulator.WakeAllBodies();
                            // the player has shifted by this much towards the bridge, break out so we don't warp two times in one CPU cycle
                            numerOfWarpsToTheLeft += 1;
                        }
                    }
                    else
                    {
                        // With the fake tree off, crossing X -5722 adds 7826, so -5725 becomes
                        // 2101. That is below 2337, so the right seam does not fire straight back.
                        if (GameWorld.player.body.Position.X < -5722 + cameraOffset.X)
                        {
                            WarpOrKillApplesAndLeafs(-Warp2Offset, IsPlayerOnTheBridge() ? theBridge.appleTree : appleTree);
                            GameWorld.player.body.Position -= Warp2Offset;
                            GameWorld.player.shadow.TemporarilyDrawSync();
                            HubCameraOverride.Shift(-Warp2Offset);
                            this.camera.ForceSetTargetPosition();
                            physicsSimulator.WakeAllBodies();
                            numerOfWarpsToTheLeft = 0;
                        }
                    }

                    // if the player is right of the second warp, warp them left
                    if (GameWorld.player.body.Position.X > 2337 + cameraOffset.X)
                    {
                        // Crossing X 2337 adds Warp2Offset, so 2340 becomes -5486, and the fake
                        // tree is turned off. Since -5486 is left of -5445, it stays off until the
                        // player moves right again.
                        WarpOrKillApplesAndLeafs(Warp2Offset, IsPlayerOnTheBridge() ? theBridge.appleTree : appleTree);
                        GameWorld.player.body.Position += Warp2Offset;
                        GameWorld.player.shadow.TemporarilyDrawSync();
                        HubCameraOverride.Shift(Warp2Offset);
                        this.camera.ForceSetTargetPosition();
                        physicsSimulator.WakeAllBodies();
                        enableFakeTree = false;
                        numerOfWarpsToTheLeft = 0;
                    }

                    // store location of fake tree, so we don't kill the player
                    if (GameWorld.player.body.Position.X > -5445 + cameraOffset.X)
                    {
                        // Between X -5445 and 2082 the fake tree comes back on. Apples and leaves
                        // near the matching Warp1 spot are cleared without being moved.
                        if (GameWorld.player.body.Position.X <= 2082 + cameraOffset.X && !this.enableFakeTree)
                        {
                            this.enableFakeTree = true;
                            WarpOrKillApplesAndLeafs(Warp1Offset, IsPlayerOnTheBridge() ? theBridge.appleTree : appleTree, true);
                        }
                    }
                }

                if (IsPlayerOnTheBridge())
                {
                    // The player gets warped while still in the gradient state. This
                    // transition monitors that the player is nearly off-screen by the transition and shifts it
                    // back down to the left so it can warp back smoothly without us having to tweak the position
                    if (GameWorld.player.body.Position.X < 57500 - 820)
                    {
                        // Below X 56680 on the bridge, the player is sent back by Warp3Offset. A
                        // Warp3 landing at about 56813 is above that bound, so it does not bounce
                        // straight back.
                        GameWorld.player.body.Position -= Warp3Offset;
                        GameWorld.player.shadow.TemporarilyDrawSync();
                        HubCameraOverride.Shift(-Warp3Offset);
                        this.camera.ForceSetTargetPosition();
                        physicsSimulator.WakeAllBodies();
                        numerOfWarpsToTheLeft = 0;
                    }
                }
            }

            // Recorded after every path except the early return after Warp3.
            previousPlayerPosition = GameWorld.player.body.Position;
        }

        private void WarpOrKillApplesAndLeafs(Vector2 warpOffset, AppleTree appleTreeToUse)
        {
            WarpOrKillApplesAndLeafs(warpOffset, appleTreeToUse, false);
        }

        /// <summary>
        /// Clears apples and leaves near where the view lands, then, except in the special case,
        /// carries those near the current view along by the same offset. The clearing must come
        /// first: otherwise the carried ones would lie within the landing radius and be cleared
        /// too.
        /// </summary>
        private void WarpOrKillApplesAndLeafs(Vector2 warpOffset, AppleTree appleTreeToUse,  bool enableFakeTreeSpecialCase)
        {
            // The camera has not been shifted yet, so this is the view's centre after the warp.
            Vector2 playerPosition = camera.Position + warpOffset;

            if (fallingApple != null)
            {
                if (!fallingApple.IsCloseToSpawnTree(enableFakeTreeSpecialCase))
                {
                    // A squared distance under 325000 means within about 570 units. Apples close
                    // to their spawn tree are spared.
                    if ((fallingApple.body.Position - playerPosition).LengthSquared() < 325000f)
                    {
                        fallingApple.IsKilled = true;
                    }
                }
            }

            if (appleTreeToUse.apples != null)
            {
                for (int i = 0; i < appleTreeToUse.apples.Length; i++)
                {
                    Apple apple = appleTreeToUse.apples[i];
                    if (!apple.IsCloseToSpawnTree(enableFakeTreeSpecialCase))
                    {
                        if ((apple.body.Position - playerPosition).LengthSquared() < 325000f)
                        {
                            apple.IsKilled = true;
                        }
                    }
                }
            }

            for (int i = 0; i < appleTreeToUse.activeLeafs.Count; i++)
            {
                Leaf leaf = appleTreeToUse.activeLeafs[i];
                if ((leaf.Position - playerPosition).LengthSquared() < 325000f)
                {
                    // Setting the fade time 30,000,000 ticks (3 seconds) into the past makes
                    // nearby leaves treat their fade as already under way.
                    leaf.transparencyFadeTime = GameClock.BacktrackNow - 30000000;
                }
            }

            // The special case used when re-enabling the fake tree only clears; nothing is moved.
            if (!enableFakeTreeSpecialCase)
            {
                Vector2 playerPositionNew = this.camera.Position;
                // Only enabled bodies within the same radius of the current view are moved with
                // the player.
                if (fallingApple != null && fallingApple.body.Enabled)
                {
                    if ((fallingApple.body.Position - playerPositionNew).LengthSquared() < 325000f)
                    {
                        fallingApple.body.Position += warpOffset;
                    }
                }

                if (appleTreeToUse.apples != null)
                {
                    for (int i = 0; i < appleTreeToUse.apples.Length; i++)
                    {
                        Apple apple = appleTreeToUse.apples[i];
                        if (apple.body.Enabled)
                        {
                            if ((apple.body.Position - playerPositionNew).LengthSquared() < 325000f)
                            {
                                apple.body.Position += warpOffset;
                            }
                        }
                    }
                }

                for (int i = 0; i < appleTreeToUse.activeLeafs.Count; i++)
                {
                    Leaf leaf = appleTreeToUse.activeLeafs[i];
                    if ((leaf.Position - playerPositionNew).LengthSquared() < 325000f)
                    {
                        leaf.Position += warpOffset;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a boolean that represents if the player is currently
        /// on the Bridge.
        /// </summary>
        public static bool IsPlayerOnTheBridge()
        {
            // False when the player or its body is null. The bridge is everything past X 50000.
            return GameWorld.player != null && 
                GameWorld.player.body != null &&
                GameWorld.player.body.Position.X > 50000;
        }

        /// <summary>
        /// Attempts to rotate the gravity of the level based on
        /// the player's input.
        /// </summary>
        private void TryRotateGravity()
        {
            // If the player is attempting to climb to the end of the bridge, don't allow gravity to rotate anymore
            if(GameWorld.player.body.Position.X > 720 && GameWorld.player.body.Position.Y > 1151 && !IsPlayerOnTheBridge())
            {
                // In the basement past X 720 and below Y 1151, gravity is pulled down on every
                // call and the triggers are ignored.
                RotationHelper.ForceGravityDown(0.5f);
                return;
            }
            // No rotation happens during a backtrack or before the game has started.
            if (!TimeBacktracker.IsActive() && GameWorld.player != null && GameWorld.controller != null && StartScreen.HasStartedGame)
            {
                GravityPlane planeToRotate = GravityPlane.Normal;
                if (GravityPlaneController.ContainsPlayer)
                {
                    // Inside the gravity plane controller, the offset plane turns instead of the
                    // normal one.
                    planeToRotate = GravityPlane.OffsetVector;
                }
                // During the opening cutscene, the gravity is capped to 4.6142 to 4.8106 radians to
                // make it more smooth
                bool isCapped = !LevelTimesManager.HasCompletedWorld(1) || GameWorld.player.state == PlayerState.Sleeping;
                // Rotation is capped before world 1 is complete or while the player sleeps.
                if (GameWorld.player.body != null)
                {
                    // When returning from the finale, rotation waits until the game clock passes
                    // 50,000,000 ticks (5 seconds).
                    if (!ProcessingFromFinishingFinale || GameClock.Now > 50000000)
                    {
                        bool rotate = true;
                        if (isCapped)
                        {
                            // If the angle has gone more than 0.05 beyond either bound, gravity is
                            // forced back to that bound ± 0.05 and trigger rotation is skipped,
                            // unless the player is inverted.
                            float angle = RotationHelper.Vector2ToAngle(physicsSimulator.Gravity[(int)planeToRotate].X, physicsSimulator.Gravity[(int)planeToRotate].Y);
                            if (angle > HubWorld.MaxCappedGravityRotation + 0.05f)
                            {
                                rotate = false;
                                RotationHelper.ForceGravity(RotationHelper.AngleToVector2(HubWorld.MaxCappedGravityRotation + 0.05f));
                            }
                            if (angle < HubWorld.MinCappedGravityRotation - 0.05f)
                            {
                                rotate = false;
                                RotationHelper.ForceGravity(RotationHelper.AngleToVector2(HubWorld.MinCappedGravityRotation - 0.05f));
                            }
                        }

                        if (rotate || GameWorld.player.body.Inverted)
                        {
                            if (GameWorld.player.CanMove() || GameWorld.player.state == PlayerState.Sleeping)
                            {
                                // The left trigger turns one way and the right the other; pressing
                                // both fully gives 0.
                                float rotation = Math.Abs(GameWorld.controller.Contains(ActionType.LeftTrigger)) -
                                    Math.Abs(GameWorld.controller.Contains(ActionType.RightTrigger));

                                if (rotation > 0)
                                {
                                    if (!isCapped || (isCapped && 
                                        RotationHelper.Vector2ToAngle(physicsSimulator.Gravity[(int)planeToRotate].X, 
                                        physicsSimulator.Gravity[(int)planeToRotate].Y) < HubWorld.MaxCappedGravityRotation))
                                    {
                                        // Each update turns 0.01 × rotation radians; a full left
                                        // trigger gives 0.01 per update. When capped, it turns
                                        // only while the angle is still under the upper bound.
                                        physicsSimulator.RotateGravity(0.01f * rotation, planeToRotate);
                                    }
                                    if (planeToRotate != GravityPlane.OffsetVector)
                                    {
                                        // Rotating the offset plane does not count as gravity
                                        // rotating.
                                        IsGravityRotating = true;
                                    }
                                }
                                if (rotation < 0)
                                {
                                    if (!isCapped || (isCapped && 
                                        RotationHelper.Vector2ToAngle(physicsSimulator.Gravity[(int)planeToRotate].X,
                                        physicsSimulator.Gravity[(int)planeToRotate].Y) > HubWorld.MinCappedGravityRotation))
                                    {
                                        physicsSimulator.RotateGravity(0.01f * rotation, planeToRotate);
                                    }
                                    if (planeToRotate != GravityPlane.OffsetVector)
                                    {
                                        IsGravityRotating = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zero when no apple-fall animation is running; otherwise the offset for its current
        /// frame.
        /// </summary>
        public static Vector2 GetAppleFallDrawOffset()
        {
            if (AppleFall == null)
            {
                return Vector2.Zero;
            }
            return GetAppleFallDrawOffset(AppleFall.CurrentIndex);
        }

        public static Vector2 GetAppleFallDrawOffset(int frame)
        {
            // Frames 0 to 15 get no offset. From 16 up, (frame - 7) / 7 is at least 1.29, so the
            // clamp saturates and the result is always (0, 18).
            if (frame < 16)
            {
                return Vector2.Zero;
            }
            else
            {
                return new Vector2(0, 18 * MathHelper.Clamp((frame - 7) / (float)7, 0, 1));
            }
        }
        
        public override void Draw()
        {
            // Updates the camera once if Update has not already done so.
            if(!hasUpdatedCamera)
            {
                HubCameraOverride.Update(camera, GetCameraOffsetVector());
                hasUpdatedCamera = true;
            }
            
            if (this.ProcessingFromFinishingFinale)
            {
                // The black fade stays fully opaque until 5 seconds after lastTreeNotLoadedGCTime,
                // then clears over 6 seconds. For example, 8 seconds gives alpha 0.5.
                Drawer.Draw(TextureStatic.Get(ImageType.BlankWhite), camera.Position - Drawer.Center, null, Color.Black *
                    (1 - MathHelper.Clamp(((GameClock.Now - this.lastTreeNotLoadedGCTime) - 50000000) / 60000000f, 0, 1)), 0, Vector2.Zero,
                    camera.Scale * 100, SpriteEffects.None, 0.99995f);
            }

            bool technicalFullDraw = false;
            // The bridge is drawn on the bridge, and also on the very first Draw. Once it has
            // ended, nothing else in the hub is drawn, including the background.
            if (IsPlayerOnTheBridge() || !this.hasDrawn)
            {
                theBridge.Draw();
                if (theBridge.hasEnded)
                {
                    technicalFullDraw = true;
                }
            }

            if (!technicalFullDraw)
            {

                base.Draw();
                if (fallingApple != null)
                {
                    fallingApple.Draw();
                }

                // The progress lists are drawn under the same gating as Update. On the bridge they
                // are drawn only on the first Draw.
                if (!IsPlayerOnTheBridge() || !this.hasDrawn)
                {
                    if (LevelTimesManager.HasCompletedWorld(1))
                    {
                        for (int i = 0; i < afterWorld1objects.Count; i++)
                        {
                            afterWorld1objects[i].Draw();
                        }
                    }
                    if (LevelTimesManager.HasCompletedWorld(3))
                    {
                        for (int i = 0; i < afterWorld3objects.Count; i++)
                        {
                            afterWorld3objects[i].Draw();
                        }
                    }
                    if (LevelTimesManager.HasCompletedWorld(4))
                    {
                        for (int i = 0; i < afterWorld4objects.Count; i++)
                        {
                            afterWorld4objects[i].Draw();
                        }
                    }

                    if (GameWorld.HasWonGame)
                    {
                        for (int i = 0; i < endObjects.Count; i++)
                        {
                            endObjects[i].Draw();
                        }
                        // The pedestal copy in endConfig2Objects lies one Warp1Offset left, in the
                        // region where the fake tree is shown.
                        if (enableFakeTree) {
                            for (int i = 0; i < endConfig2Objects.Count; i++)
                            {
                                endConfig2Objects[i].Draw();
                            }
                        }
                    }
                    // Reaching frame 22 here is what lets Update drop the apple on a later frame.
                    if (AppleFall != null)
                    {
                        if (AppleFall.CurrentIndex >= 22)
                        {
                            appleDrawResolved = true;
                            AppleFall.CurrentIndex = 22;
                        }
                        AppleFall.Draw(GetAppleFallDrawOffset(), 1f, 0.4f, 0.86f);
                    }
                    // draw the covered tree
                    if (enableFakeTree && camera.Position.X < -5000)
                    {
                        // Bottom, top and leaf cover are drawn in that order.
                        fakeTreeBottom.Draw();
                        fakeTreeTop.Draw();
                        fakeTreeCover.Draw();
                    }
                }
                // The background is drawn last, with the offset computed in Update.
                HubBackgroundDisplay.Draw(camera, backgroundDrawOffset);
            }
            // After this, the bridge and the progress lists are no longer forced to draw.
            this.hasDrawn = true;
        }

        #endregion
    }
}
