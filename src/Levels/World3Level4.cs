/*
 * Builds and runs one puzzle level in which a player carries a key to a door across a grid of
 * platforms, some of which only the player or only the key can touch. The constructor pauses the
 * shadow thread, sets up physics, the camera's intro cinematic and the backdrop, then calls the
 * Add* builders in a fixed order and finishes with Reset. The builders share the horizontals and
 * verticals lists, which Reset uses to set collisions: horizontals collide with the player but not
 * the key, verticals with the key but not the player. Trigger regions built from those same lists
 * swap the two sets during play. Each Update, unless time is being rewound, checks whether the key
 * has left the camera's range, decides whether it may be picked up, and pulls it toward a
 * retention region's focal point with ramped damping.
 */
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Rendering;
using TheBridge.Screens;
using Microsoft.Xna.Framework.Input;

namespace TheBridge.Levels
{
    class World3Level4 : LevelBase
    {
        /// <summary>
        /// Only created when dark worlds are enabled; stays null otherwise, which is why Reset
        /// checks it before use.
        /// </summary>
        DeathBall ball;
        /// <summary>
        /// Created in AddGoal; the key is built with it, so AddGoal must run before
        /// AddNonStaticBlocks.
        /// </summary>
        Goal door;
        /// <summary>
        /// Platforms that Reset makes solid for the player and passable for the key; trigger
        /// regions also receive this list.
        /// </summary>
        List<PhysicalBody> horizontals;
        Key key;
        /// <summary>
        /// Platforms that Reset makes solid for the key and passable for the player; Update reads
        /// the first entry's fixture, so it must not be empty.
        /// </summary>
        List<PhysicalBody> verticals;

        /// <summary>
        /// Added to most placements (door, platforms, cinematic door frames, most scenery), but not
        /// to the key, the ball, the first background image or the link base.
        /// </summary>
        readonly Vector2 globalOffset = new Vector2(2.0f, 2.0f);
        /// <summary>
        /// Passes the level title, a float and the vector (0, 1) to the base constructor.
        /// </summary>
        public World3Level4(): base(Enums.LevelTitle.World3Level4, 0.0055f, new Vector2(0.0f, 1.0f))
        {
            // Stopped while bodies and objects are created and resumed only at the end of the
            // constructor.
            ShadowDisplay.StopThread();

            FarseerPhysics.Settings.MakeBasicPhysics();
            Loader.LoadWhite();
 
            // Centers the camera at (534, 534), half of 1068 on each axis; the second argument is
            // 1112.5 in dark worlds and 979 otherwise.
            camera = new Cameras.GameCamera(new Vector2(1068.0f * 0.5f, 1068.0f * 0.5f), GameWorld.EnableDarkWorlds ? 1112.5f : 979.0f);
            // The first two frames sit on the key's start point in dark worlds and a few units
            // from it in normal worlds.
            camera.cinematics.Add(GameWorld.EnableDarkWorlds == false ? new Vector2(834.3096f, 110.1398f) : new Vector2(307.0474f, 958.7656f), 0.0f, 2.0f, 0.0f);
            camera.cinematics.Add(GameWorld.EnableDarkWorlds == false ? new Vector2(834.3096f, 110.1398f) : new Vector2(307.0474f, 958.7656f), 0.0f, 2.0f, 1.25f);
            if (GameWorld.EnableDarkWorlds == true)
            {
                // Dark worlds add an extra pair of frames above the grid, near where the link base
                // scenery is placed.
                camera.cinematics.Add(new Vector2(418.0686f, -147.0355f), 0.0f, 2.0f, 1.0f);
                camera.cinematics.Add(new Vector2(418.0686f, -147.0355f), 0.0f, 2.0f, 1.35f);
            }
            // These frames use the same position as the door built in AddGoal.
            camera.cinematics.Add(new Vector2(287.0f, 325.0f) + globalOffset, 0.0f, 2.00f, 1.0f);
            camera.cinematics.Add(new Vector2(287.0f, 325.0f) + globalOffset, 0.0f, 2.00f, 0.25f);
            // Count is read before the next Add, so DoorUnlockFrame is the index of the frame
            // added next: 4 in normal worlds (two key frames plus two door frames) and 6 in dark
            // worlds.
            camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
            camera.cinematics.Add(new Vector2(287.0f, 325.0f) + globalOffset, 0.0f, 2.00f, 0.25f);
            // Grid cell (4, 2) is also the player spawn point set in SetPlayerSpawnPoint.
            camera.cinematics.Add(BoxStatic.FromGridPosition(4, 2), 0.0f, 2.5f, 1.0f);
            // The last frame returns to the opening center, with 0.64719117 in dark worlds and
            // 0.73549 otherwise as its third argument.
            camera.cinematics.Add(new Vector2(1068.0f * 0.5f, 1068.0f * 0.5f), 0.0f, GameWorld.EnableDarkWorlds ? 0.64719117f : 0.7354900f, 1.50f);
            camera.cinematics.Run();

            background = new Rendering.BackgroundManager(this, TheBridge.Rendering.ImageType.BackgroundCanyon);

            // Order matters: the key needs the door, trigger regions need the platform lists, and
            // Reset needs the key, the lists and the player.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            AddGravityFields();
            Reset();

            // Loads the track under a name, then plays it by that name with true as its second
            // argument.
            TheBridge.GameElements.GameWorld.audioManager.LoadSong("Aftermath", "Music\\Aftermath");
            TheBridge.GameElements.GameWorld.audioManager.SongPlay("Aftermath", true);

            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Places the doorway and points it at whatever level LevelManager returns as following
        /// this one.
        /// </summary>
        public override void AddGoal()
        {
            base.AddGoal();

            // The door's position matches the cinematic door frames, so the camera looks at this
            // door.
            door = new Goal(this, new Vector2(287.0f, 325.0f) + globalOffset, 0.0f, 0.301f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway);
            LevelObjects.Add(door);
        }

        /// <summary>
        /// Creates the key and, in dark worlds only, a death ball hung from a chain.
        /// </summary>
        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();

            // The key's spawn and last argument depend on dark worlds, and its rotation gains a
            // half turn (Pi) there; the 0.45 it starts with is the same layer depth Reset
            // reapplies.
            key = new Key(this, 0.45f, door, GameWorld.EnableDarkWorlds == false ? new Vector2(826.9767f, 113.8434f) : new Vector2(307.0474f, 958.7656f), 1.7381301f + (GameWorld.EnableDarkWorlds == true? MathHelper.Pi : 0.0f), GravityPlane.Normal, GameWorld.EnableDarkWorlds == false);
            // Shifts the key's drawing by half of the perspective offset vector.
            key.drawOffset = PerspectiveFinder.GetOffsetVector() * 0.5f;

            DynamicBodies.Add(key);

            if (GameWorld.EnableDarkWorlds == true)
            {
                // Placed just above the grid (row -1.2), so it exists only in dark worlds and
                // Reset guards it with a null check.
                ball = new DeathBall(this, 0.4f, BoxStatic.FromGridPosition(1.5f, -1.20f), 0.0f, GravityPlane.Normal);
                ball.drawOffset = PerspectiveFinder.GetOffsetVector() * -0.175f;
                DynamicBodies.Add(ball);

                // The chain's anchor is grid (3, -0.5) moved 35 units further up.
                LevelObjects.Add(new Chain(this, ball, BoxStatic.FromGridPosition(3.0f, -0.50f) + new Vector2(0.0f, -35.0f), 0.10f));
            }
        }

        /// <summary>
        /// Each platform's last vector is its art position minus its grid position plus
        /// globalOffset, so the image is offset from the body's grid anchor.
        /// </summary>
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // Recreated on each call, so the lists only hold the platforms from the latest build.
            verticals = new List<PhysicalBody>();
            horizontals = new List<PhysicalBody>();

            PhysicalBodies.Add(new Platform(this, 0.40f,
                BoxStatic.FromGridPosition(0.5f, 0.5f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.quarterCircle178_4_collide),
                TextureStatic.GetOrigin(ImageType.quarterCircle178_4_overlay),
                ImageType.W2L6Piece1,
                new Vector2(90.0f, 82.0f) - BoxStatic.FromGridPosition(0.5f, 0.5f) + globalOffset, 0.625f));

            PhysicalBodies.Add(new Platform(this, 0.39f,
                BoxStatic.FromGridPosition(3.0f, 0.5f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.spline178_2_collide),
                TextureStatic.GetOrigin(ImageType.spline178_2_collide),
                ImageType.W2L6Piece2,
                new Vector2(537.0f, 80.0f) - BoxStatic.FromGridPosition(3.0f, 0.5f) + globalOffset, 0.625f));

            PhysicalBodies.Add(new Platform(this, 0.38f,
                BoxStatic.FromGridPosition(5.5f, 0.5f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.quarterCircle178_collide),
                TextureStatic.GetOrigin(ImageType.quarterCircle178_collide),
                ImageType.W2L6Piece3,
                new Vector2(967f, 79f) - BoxStatic.FromGridPosition(5.5f, 0.5f) + globalOffset, 0.625f));

            PhysicalBodies.Add(new Platform(this, 0.30f,
                BoxStatic.FromGridPosition(0.5f, 3.0f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.spline178_collide),
                TextureStatic.GetOrigin(ImageType.spline178_collide),
                ImageType.W2L6Piece7,
                new Vector2(80.0f, 533.0f) - BoxStatic.FromGridPosition(0.5f, 3.0f) + globalOffset, 0.625f));

            PhysicalBodies.Add(new Platform(this, 0.27f,
                BoxStatic.FromGridPosition(5.5f, 2.5f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.quarterCircle178_2_collide),
                TextureStatic.GetOrigin(ImageType.quarterCircle178_2_collide),
                ImageType.W2L6Piece4,
                new Vector2(900f, 357f) - BoxStatic.FromGridPosition(5.5f, 2.5f) + globalOffset, 0.625f));

            PhysicalBodies.Add(new Platform(this, 0.29f,
                BoxStatic.FromGridPosition(0.5f, 5.5f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.quarterCircle178_3_collide),
                TextureStatic.GetOrigin(ImageType.quarterCircle178_3_collide),
                ImageType.W2L6Piece8,
                new Vector2(85f, 900f) - BoxStatic.FromGridPosition(0.5f, 5.5f) + globalOffset, 0.625f));

            PhysicalBodies.Add(new Platform(this, 0.35f,
                BoxStatic.FromGridPosition(2.5f, 5.5f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.quarterCircle178_2_collide),
                TextureStatic.GetOrigin(ImageType.quarterCircle178_2_collide),
                ImageType.W2L6Piece9,
                new Vector2(365f, 904f) - BoxStatic.FromGridPosition(2.5f, 5.5f) + globalOffset, 0.625f));

            // Grouped platforms are also added to PhysicalBodies, so they exist in the world; the
            // lists only decide whose collisions Reset changes.
            verticals.Add(new Platform(this, 0.38f,
                BoxStatic.FromGridPosition(3.0f, 2.0f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide),
                ImageType.W2L6Piece12,
                new Vector2(443f, 353f) - BoxStatic.FromGridPosition(3.0f, 2.0f) + globalOffset, 0.625f));

            PhysicalBodies.Add(verticals.Last());

            horizontals.Add(new Platform(this, 0.29f,
                BoxStatic.FromGridPosition(2.0f, 3.0f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide_Cut),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide_Cut),
                ImageType.W2L6Piece6,
                new Vector2(332f, 449f) - BoxStatic.FromGridPosition(2.0f, 3.0f) + globalOffset, 0.625f));

            PhysicalBodies.Add(horizontals.Last());

            // Sits at grid (3, 3), the same cell as the gravity inverter region, and is in neither
            // list, so Reset leaves its collisions alone.
            Platform crossing;
            // This constructor takes the verticals list (which holds one platform at this point)
            // instead of a scale, so the scale is set separately below.
            PhysicalBodies.Add(crossing = new Platform(this, 0.37f,
                BoxStatic.FromGridPosition(3.0f, 3.0f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide),
                ImageType.W2L6Piece11,
                new Vector2(444f, 534f) - BoxStatic.FromGridPosition(3.0f, 3.0f) + globalOffset, verticals));
            crossing.scale = 0.625f;

            horizontals.Add(new Platform(this, 0.28f,
                BoxStatic.FromGridPosition(4.0f, 3.0f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide),
                ImageType.W2L6Piece5,
                new Vector2(731f, 441f) - BoxStatic.FromGridPosition(4.0f, 3.0f) + globalOffset, 0.625f));

            PhysicalBodies.Add(horizontals.Last());

            verticals.Add(new Platform(this, 0.36f,
                BoxStatic.FromGridPosition(3.0f, 4.0f),
                0.0f,
                ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide),
                ImageType.W2L6Piece10,
                new Vector2(444f, 715f) - BoxStatic.FromGridPosition(3.0f, 4.0f) + globalOffset, 0.625f));

            PhysicalBodies.Add(verticals.Last());
        }

        /// <summary>
        /// Adds scenery, the three retention regions, the slow-down regions, the trigger regions
        /// that swap platform sets, and the gravity inverter.
        /// </summary>
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // The second and third arguments are 60 and 0.048.
            LevelObjects.Add(new BrokenClockBackground(this, new Vector2(506.0f, 524.0f) + globalOffset, 60.0f, 0.048f));
            // Lowest layer depth of the scenery; unlike the others, this image does not get
            // globalOffset.
            LevelObjects.Add(new SingleImageScenery(this, 0.05f, ImageType.W2L6Background1, new Vector2(502.0f, 538.0f), 0.0f, 1.0f));
            
            LevelObjects.Add(new SingleImageScenery(this, 0.051f, ImageType.W2L6Background2, new Vector2(1224.0f, 1265.0f) + globalOffset, 0.0f, 0.625f));

            // The link base marks the chain's anchor area above the grid and appears only in dark
            // worlds.
            if (GameWorld.EnableDarkWorlds == true)
                LevelObjects.Add(new SingleImageScenery(this, 0.391f, ImageType.LinkBase, new Vector2(528.0f, -111.0f), 0.0f, 0.25f));

            // Overlays use depths from 0.839 to 0.905, above the 0.31 and 0.45 that Reset gives
            // the player and the key.
            LevelObjects.Add(new SingleImageScenery(this, 0.839f, ImageType.W2L6Overlay1, new Vector2(298f, 575f) + globalOffset, 0.0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.839f, ImageType.W2L6Overlay2, new Vector2(796.5f, 549f) + globalOffset, 0.0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.903f, ImageType.W2L6Overlay3, new Vector2(311f, 314f) + globalOffset, 0.0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.904f, ImageType.W2L6Overlay4, new Vector2(1067f, 366f) + globalOffset, 0.0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.905f, ImageType.W2L6Overlay5, new Vector2(311f, 1098f) + globalOffset, 0.0f, 0.625f));

            // Polygon points are relative to a grid anchor: the region is a large area that wraps
            // past the anchor, with a small notch cut out near it.
            Vertices GravityRegion1 = new Vertices(new Vector2[]
            {
                BoxStatic.FromGridPosition(0.0f, 0.0f),
                BoxStatic.FromGridPosition(-1.5f, 0.0f),
                BoxStatic.FromGridPosition(-1.5f, -2.0f),
                BoxStatic.FromGridPosition(0.0f, -2.0f),
                BoxStatic.FromGridPosition(0.0f, -30.0f),
                BoxStatic.FromGridPosition(30.0f, -30.0f),
                BoxStatic.FromGridPosition(30.0f, 18.0f),
                BoxStatic.FromGridPosition(15.0f, 18.0f),
                BoxStatic.FromGridPosition(0.0f, 3.0f)
            });

            Vertices GravityRegion2 = new Vertices(new Vector2[]
            {
                BoxStatic.FromGridPosition(0.0f, 0.0f),
                BoxStatic.FromGridPosition(3.0f, 0.0f),
                BoxStatic.FromGridPosition(18.0f, 15.0f),
                BoxStatic.FromGridPosition(18.0f, 30.0f),
                BoxStatic.FromGridPosition(-30.0f, 30.0f),
                BoxStatic.FromGridPosition(-30.0f, 0.0f),
                BoxStatic.FromGridPosition(-2.0f, 0.0f),
                BoxStatic.FromGridPosition(-2.0f, -1.5f),
                BoxStatic.FromGridPosition(0.0f, -1.5f)
            });

            Vertices GravityRegion3 = new Vertices(new Vector2[]
            {
                BoxStatic.FromGridPosition(0.0f, 0.0f),
                BoxStatic.FromGridPosition(0.0f, 1.5f),
                BoxStatic.FromGridPosition(-2.0f, 1.5f),
                BoxStatic.FromGridPosition(-2.0f, 0.0f),
                BoxStatic.FromGridPosition(-30.0f, 0.0f),
                BoxStatic.FromGridPosition(-30.0f, -30.0f),
                BoxStatic.FromGridPosition(0.0f, -30.0f),
                BoxStatic.FromGridPosition(0.0f, -2.0f),
                BoxStatic.FromGridPosition(1.5f, -2.0f),
                BoxStatic.FromGridPosition(1.5f, 0.0f)
            });

            // Focal argument is the anchor plus the polygon's centroid; 267 is also the inner
            // distance Update uses before pulling the key.
            LevelObjects.Add(new PlayerRetentionRegion(
                this,
                GravityRegion1,
                (BoxStatic.FromGridPosition(4.5f, 1.5f) + GravityRegion1.GetCentroid()),
                BoxStatic.FromGridPosition(4.5f, 1.5f),
                267.0f, 10000.0f, true));

            // Differs from the first region in its second-to-last value: 100000 here against 10000
            // there.
            LevelObjects.Add(new PlayerRetentionRegion(
                this,
                GravityRegion2,
                (BoxStatic.FromGridPosition(1.5f, 4.5f) + GravityRegion2.GetCentroid()),
                BoxStatic.FromGridPosition(1.5f, 4.5f),
                267.0f, 100000.0f, true));

            LevelObjects.Add(new PlayerRetentionRegion(
                this,
                GravityRegion3,
                (BoxStatic.FromGridPosition(1.5f, 1.5f) + GravityRegion3.GetCentroid()),
                BoxStatic.FromGridPosition(1.5f, 1.5f),
                267.0f, 100000.0f, true));

            // Each slow-down region is a 2-by-1 or 1-by-2 box with strength 200 and a unit
            // direction: up, left, down or right.
            LevelObjects.Add(new NonPlayerSlowDownRegion(
                this,
                BoxStatic.Get(BoxType.box2by1),
                BoxStatic.FromGridPosition(1.5f, 1.0f),
                200.0f, new Vector2(0.0f, -1.0f)));

            LevelObjects.Add(new NonPlayerSlowDownRegion(
                this,
                BoxStatic.Get(BoxType.box1by2),
                BoxStatic.FromGridPosition(1.0f, 1.5f),
                200.0f, new Vector2(-1.0f, 0.0f)));

            LevelObjects.Add(new NonPlayerSlowDownRegion(
                this,
                BoxStatic.Get(BoxType.box2by1),
                BoxStatic.FromGridPosition(4.5f, 1.0f),
                200.0f, new Vector2(0.0f, -1.0f)));

            LevelObjects.Add(new NonPlayerSlowDownRegion(
                this,
                BoxStatic.Get(BoxType.box1by2),
                BoxStatic.FromGridPosition(5.0f, 1.5f),
                200.0f, new Vector2(1.0f, 0.0f)));

            LevelObjects.Add(new NonPlayerSlowDownRegion(
                this,
                BoxStatic.Get(BoxType.box2by1),
                BoxStatic.FromGridPosition(1.5f, 5.0f),
                200.0f, new Vector2(0.0f, 1.0f)));

            LevelObjects.Add(new NonPlayerSlowDownRegion(
                this,
                BoxStatic.Get(BoxType.box1by2),
                BoxStatic.FromGridPosition(1.0f, 4.5f),
                200.0f, new Vector2(-1.0f, 0.0f)));

            // These eight regions share the same four cells, once with horizontals first at depth
            // 0.31 and once with verticals first at depth 0.84, each with false and true as extra
            // flags.
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(2.0f, 2.0f), horizontals, verticals, 0.31f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(4.0f, 2.0f), horizontals, verticals, 0.31f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(2.0f, 4.0f), horizontals, verticals, 0.31f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(4.0f, 4.0f), horizontals, verticals, 0.31f, false, true));

            // Same four cells with the lists swapped, so crossing a cell can move the player to
            // the other platform set.
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(2.0f, 2.0f), verticals, horizontals, 0.84f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(4.0f, 2.0f), verticals, horizontals, 0.84f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(2.0f, 4.0f), verticals, horizontals, 0.84f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(4.0f, 4.0f), verticals, horizontals, 0.84f, false, true));
            
            // From here on the regions use the constructor without the two flags and are placed on
            // single cells along the grid's edges.
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(5.0f, 2.0f), horizontals, verticals, 0.84f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(4.0f, 1.0f), verticals, horizontals, 0.84f));
            
            // Depth 0.45 matches the key's layer depth set in Reset.
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(2.0f, 1.0f), verticals, horizontals, 0.45f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(1.0f, 2.0f), horizontals, verticals, 0.45f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(1.0f, 4.0f), horizontals, verticals, 0.45f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(2.0f, 5.0f), verticals, horizontals, 0.45f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(5.0f, 4.0f), horizontals, verticals, 0.45f));
            
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(4.0f, 5.0f), verticals, horizontals, 0.75f));

            // Centered on the crossing platform's cell with a 1-by-3 box; both given points share
            // x = 558 and lie above and below it, each paired with 0.9035.
            LevelObjects.Add(new GravityInverterRegion(this, BoxStatic.Get(BoxType.box1by3), BoxStatic.FromGridPosition(3.0f, 3.0f), BoxStatic.FromGridPosition(3.0f, 3.0f), 0.31f, 0.31f, new Vector2(558.0f, 381.0f), 1.0f * 0.903500f, new Vector2(558.0f, 737.0f), 1.0f * 0.903500f, 0.333f));
        }

        /// <summary>
        /// Spawns the player on cell (4, 2), the same cell the camera stops on before its last
        /// frame.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            PlayerStartPosition = BoxStatic.FromGridPosition(4.0f, 2.0f);
            PlayerStartRotation = 0.0f;
        }

        /// <summary>
        /// Sets the level's starting collision state after the base reset; it must run after the
        /// platforms, key and player exist.
        /// </summary>
        public override void Reset()
        {
            ShadowDisplay.StopThread();

            base.Reset();

            // Horizontals: the player's collision is restored and the key is ignored, so only the
            // player stands on them.
            for (int i = 0; i < horizontals.Count; i++)
            {
                PhysicalBody p = horizontals[i];

                p.ResetCollisionWith(GameWorld.player.body);
                p.IgnoreCollisionWith(key.body);
            }

            // Verticals do the reverse: the player passes through and the key collides.
            for (int i = 0; i < verticals.Count; i++)
            {
                PhysicalBody p = verticals[i];

                p.IgnoreCollisionWith(GameWorld.player.body);
                p.ResetCollisionWith(key.body);
            }

            // The key and player never collide, so carrying does not push the two bodies apart.
            key.IgnoreCollisionWith(GameWorld.player.body);

            // Null in normal worlds, since the ball is only created in dark worlds.
            if (ball != null)
            {
                ball.IgnoreCollisionWith(key.body);
                ball.IgnoreCollisionWith(GameWorld.player.body);
            }

            // Depth 0.31 matches the first group of trigger regions, which also use 0.31.
            GameWorld.player.LayerDepth = 0.31f;
            GameWorld.player.positionalOffset = 7.0f;

            key.LayerDepth = 0.45f;

            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Per-frame game rules, skipped entirely while the TimeBacktracker is active.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (TimeBacktracker.IsActive() == false)
            {
                // Ignored while the player enters the doorway, so carrying the key off through the
                // door cannot count as a loss.
                if (GameWorld.player.state != TheBridge.LevelObjects.Mechanics.Enums.PlayerState.EnteringDoorway)
                {
                    // Compares squared lengths: the level ends once the key is at least sqrt(1.5),
                    // about 1.22, bounding radii from the camera center; with a radius of 500 that
                    // is about 612 units.
                    if((key.body.Position - camera.AABBCenter).LengthSquared() >= 1.5f * camera.BoundingCircleRadius * camera.BoundingCircleRadius)
                    {
                        LevelOverScreen.Scenerio = LevelResetScenerio.KeyFallOff;
                        GameWorld.screens.Add(new LevelOverScreen());
                    }
                }

                // Within sqrt(30000), about 173 units, of this point, if the player and the key
                // differ in whether they ignore the first vertical's fixture, they are on
                // different platform sets and pickup is blocked.
                if((GameWorld.player.body.Position - new Vector2(686.0139f, 689.7855f)).LengthSquared() < 30000.0f 
                    && GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(verticals[0].body.FixtureList[0]) != key.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(verticals[0].body.FixtureList[0]))
                {
                    key.CanBePickedUp = false;
                }
                else
                {
                    key.CanBePickedUp = true;
                }
                
                // Copied into a local because IsInsideRegion takes it by ref.
                Vector2 pos = key.body.Position;
                bool isInField = false;

                // Scans every level object for retention regions; the first region holding the key
                // with a matching distance wins and the loop stops.
                for (int i = 0; i < LevelObjects.Count; i++)
                {
                    PlayerRetentionRegion g = LevelObjects[i] as PlayerRetentionRegion;

                    if(g != null && g.IsInsideRegion(ref pos) == true)
                    {
                        Vector2 direction = g.RadialFocalPoint - pos;
                        float distSqrd = direction.LengthSquared();

                        // Pulls only when the key is between 267 and 500 units from the focal
                        // point; inside 267 or beyond 500 no force is applied.
                        if (distSqrd > 267.0f * 267.0f && distSqrd < 500.0f * 500.0f)
                        {
                            // Direction is not normalized, so force grows with distance: at 300
                            // units it is 300 × 820 = 246000.
                            key.body.ApplyForce(direction * 10.0f * 82.0f);
                            isInField = true;
                            break;
                        }
                    }
                }

                // Damping rises by 0.1 per update while pulled, up to 1, and falls by 0.1 per
                // update otherwise, down to 0; from 0 it takes ten updates in a field to reach 1.
                if(isInField == true)
                {
                    key.body.LinearDamping += 0.1f;
                    key.body.LinearDamping = Math.Min(key.body.LinearDamping, 1.0f);
                }
                else
                {
                    key.body.LinearDamping -= 0.1f;
                    key.body.LinearDamping = Math.Max(key.body.LinearDamping, 0.0f);
                }
            }
        }
    }
}
