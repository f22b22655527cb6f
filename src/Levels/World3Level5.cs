/*
 * Builds and runs one puzzle level. The level is a 3-by-3 arrangement of collision platforms
 * spanning roughly 0 to 1602 by 0 to 1068, each paired with a scaled scenery image. It also holds
 * two DeathBalls, a Key, a Goal and many trigger, slow-down and retention regions. The constructor
 * stops the shadow thread, scripts a camera cinematic, then calls the Add* builders in a fixed
 * order and finishes with Reset. Platforms go into two shared lists, horizontals and verticals,
 * and the trigger regions, the shadow-ignore region and Reset all work from those lists. Each
 * Update reads the trigger input and checks where the balls and key are and how fast they move
 * against the grid bounds 534 and 1068, then switches the four corner retention regions and eases
 * rotationSpeedCap toward a target speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TheBridge.GameElements;
using TheBridge.Cameras;
using TheBridge.Rendering;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;

namespace TheBridge.Levels {
    /// <summary>
    /// Level built entirely in the constructor; every field below is filled by the Add* methods,
    /// and Reset and Update require all of them to be non-null.
    /// </summary>
    class World3Level5 : LevelBase {
        /// <summary>
        /// Added to almost every platform, scenery, goal and cinematic position, shifting the
        /// layout 5 units left; GetSISNewPositionHack adds 5 back in x after scaling.
        /// </summary>
        static readonly Vector2 globalOffset = new Vector2(-5f, 0);
        /// <summary>
        /// Factor applied to a scenery point's offset from the grid anchor in
        /// GetSISNewPositionHack: a point 1000 units from the anchor ends up 983.5 units from it.
        /// </summary>
        const float SISScaleHack = 0.9835f;
        /// <summary>
        /// ballInverted is built with a final argument of true and ballNormal with false; Reset
        /// gives ballInverted the same horizontal/vertical collision setup as the player, and
        /// Update's comments call ballInverted white and ballNormal grey.
        /// </summary>
        DeathBall ballInverted, ballNormal;
        /// <summary>
        /// Invisible box2by1 platform at grid (4.5, 5), mirroring topInvisibleWall at grid (4.5, 1)
        /// about row 3.
        /// </summary>
        PhysicalBody bottomInvisibleWall;
        Goal goal;
        /// <summary>
        /// Platforms whose collisions with the player and ballInverted are restored in Reset;
        /// horizontals[0] is the reference fixture that Update and every risk check test for
        /// collision-ignore state.
        /// </summary>
        List<PhysicalBody> horizontals;
        Key key;
        /// <summary>
        /// Six retention regions: indices 0–3 are the L-shaped corner regions that Update switches
        /// on and off each frame, and 4 and 5 are the fixed top and bottom box regions.
        /// </summary>
        PlayerRetentionRegion[] prrs;
        /// <summary>
        /// Invisible box2by1 platform at grid (4.5, 1), paired with bottomInvisibleWall.
        /// </summary>
        PhysicalBody topInvisibleWall;
        /// <summary>
        /// Platforms that Reset makes the player and ballInverted pass through; the trigger regions
        /// receive this list and horizontals, in either order.
        /// </summary>
        List<PhysicalBody> verticals;

        /// <summary>
        /// The 0.0055 passed to the base equals the default desiredHSpeed that Update eases
        /// rotationSpeedCap toward.
        /// </summary>
        public World3Level5() : base(LevelTitle.World3Level5, 0.0055f, new Vector2(0, 1)) {
            // Shadow work is paused while bodies are created and resumed as the constructor's last
            // step; Reset also pauses and resumes it around its collision changes.
            ShadowDisplay.StopThread();
            Settings.MakeBasicPhysics();

            // Preload white textures
            Loader.LoadWhite();

            // The starting view (801, 551.8) is the same point as the last cinematic frame, so the
            // cinematic ends where play begins.
            camera = new GameCamera(new Vector2(801, 551.8f), 729.8f);

            // Frames come in pairs at one position, holding the camera on a spot: this pair sits
            // next to ballNormal's spawn at (1336.078, 920.9623), and the next pair sits exactly
            // on ballInverted's spawn.
            camera.cinematics.Add(new Vector2(1334.595f, 920.3167f), 0, 2.5f, 0f);
            camera.cinematics.Add(new Vector2(1334.595f, 920.3167f), 0, 2.5f, 1.25f);

            camera.cinematics.Add(new Vector2(803.481f, 680.9858f), 0, 2.5f, 1f);
            camera.cinematics.Add(new Vector2(803.481f, 680.9858f), 0, 2.5f, 1f);

            // These positions must match the two Key spawn points in AddNonStaticBlocks; both
            // places branch on GameWorld.EnableDarkWorlds, so changing one means changing the
            // other.
            camera.cinematics.Add(GameWorld.EnableDarkWorlds ? new Vector2(226.4901f, 110.9661f) : new Vector2(251.2487f, 959.7698f), 0, 2.5f, 1f);
            camera.cinematics.Add(GameWorld.EnableDarkWorlds ? new Vector2(226.4901f, 110.9661f) : new Vector2(251.2487f, 959.7698f), 0, 2.5f, 1.1f);

            // Same point as the Goal created in AddGoal, including globalOffset.
            camera.cinematics.Add(new Vector2(801, 323) + globalOffset, 0, 2.5f, 1.25f);
            camera.cinematics.Add(new Vector2(801, 323) + globalOffset, 0, 2.5f, 0.45f);

            // Count is read before the next Add, so it indexes the frame about to be added: after
            // the eight frames above it is 8, the third frame on the goal.
            camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
            camera.cinematics.Add(new Vector2(801, 323) + globalOffset, 0, 2.5f, 0.35f);
            // Passes near the player start (277.9947, 378.2185) before returning to the opening
            // view.
            camera.cinematics.Add(new Vector2(278, 378), 0, 2.5f, 1f);
            camera.cinematics.Add(new Vector2(801, 551.8f), 0, 0.9865718f, 1.5f);
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundCanyon);
            // The order matters: the Goal must exist before AddNonStaticBlocks hands it to the
            // Key; both lists must exist before AddAdditionalLevelObjects gives them to regions;
            // and Reset needs the lists, balls and key.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            AddGravityFields();
            Reset();

            // Loads the track under the name "Aftermath" and then plays it under the same name;
            // the true argument is passed to SongPlay.
            GameWorld.audioManager.LoadSong("Aftermath", "Music\\Aftermath");
            GameWorld.audioManager.SongPlay("Aftermath", true);

            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Puts the exit door at (796, 323) after globalOffset; the Key receives this goal in
        /// AddNonStaticBlocks.
        /// </summary>
        public override void AddGoal() {
            base.AddGoal();
            LevelObjects.Add(
                goal = new Goal(this, new Vector2(801, 323) + globalOffset, 0, 0.1351f, LevelManager.GetNextLevel(levelTitle), ImageType.DoorwayInverted, false, true)
            );
        }

        public override void AddNonStaticBlocks() {
            base.AddNonStaticBlocks();

            // Starts in the lower-right area of the level, where the first cinematic pair looks.
            ballNormal = new DeathBall(this, 0.115f, new Vector2(1336.078f, 920.9623f), 0.02626234f, GravityPlane.Normal, false);
            DynamicBodies.Add(ballNormal);

            // Starts at the point the second cinematic pair holds on, just below the grid middle.
            ballInverted = new DeathBall(this, 0.13f, new Vector2(803.481f, 680.9858f), 0f, GravityPlane.Normal, true);
            DynamicBodies.Add(ballInverted);

            // Both the spawn point and the value before GravityPlane differ with the dark-worlds
            // flag, matching the key frames of the cinematic.
            if (GameWorld.EnableDarkWorlds)
                key = new Key(this, 0.25f, goal, new Vector2(226.4901f, 110.9661f), 1.16276f, GravityPlane.Normal, true);
            else
                key = new Key(this, 0.25f, goal, new Vector2(251.2487f, 959.7698f), 4.812481f, GravityPlane.Normal, false);
            // Clears the key's draw offset so its sprite is drawn at the body position.
            key.drawOffset = Vector2.Zero;

            // Added last among the dynamic bodies; Reset reads key.body, so this must run before
            // Reset.
            DynamicBodies.Add(key);
        }

        /// <summary>
        /// Most platforms follow one pattern: invisible collision vertices at a grid position, with
        /// the last vector set to art position minus platform position plus globalOffset, and a
        /// SingleImageScenery at the same layer depth placed at art position plus globalOffset
        /// through GetSISNewPositionHack. Example: art (180, 423) and platform (89, 534) give an
        /// offset of (91, -111) + (-5, 0) = (86, -111).
        /// </summary>
        public override void AddStaticPlatforms() {
            base.AddStaticPlatforms();
            // Both lists are rebuilt on every call, so earlier platforms are never carried into
            // the new lists.
            verticals = new List<PhysicalBody>();
            horizontals = new List<PhysicalBody>();

            PhysicalBodies.Add(
                new Platform(this, 0.1625f, new Vector2(534, 89), 0, ObjectStatic.GetVertices(ImageType.spline178_2_collide), TextureStatic.GetOrigin(ImageType.spline178_2_collide, 0), ImageType.Blank, new Vector2(0, 0) + globalOffset)
            );
            // Indexes the body just added, so this line must stay directly after its Add.
            PhysicalBodies[PhysicalBodies.Count - 1].DisregardShadowLayerDepthCalculation = true;
            PhysicalBodies.Add(
                new Platform(this, 0.1545f, new Vector2(89, 534), 0, ObjectStatic.GetVertices(ImageType.spline178_collide), TextureStatic.GetOrigin(ImageType.spline178_collide, 0), ImageType.Blank, new Vector2(180, 423) - new Vector2(89, 534) + globalOffset)
            );
            // The scenery depth 0.1545 equals the platform's, keeping the image and collision
            // shape on one layer.
            this.LevelObjects.Add(new SingleImageScenery(this, 0.1545f, ImageType.W2L3Piece1, GetSISNewPositionHack(new Vector2(180, 423) + globalOffset), 0, 0.70250005f));

            PhysicalBodies.Add(
                new Platform(this, 0.112f, new Vector2(1513, 534), 0, ObjectStatic.GetVertices(ImageType.spline178_4_collide), TextureStatic.GetOrigin(ImageType.spline178_4_collide, 0), ImageType.Blank, new Vector2(1447, 327) - new Vector2(1513, 534) + globalOffset)
            );
            this.LevelObjects.Add(new SingleImageScenery(this, 0.112f, ImageType.W2L3Piece14, GetSISNewPositionHack(new Vector2(1447, 327) + globalOffset), 0, 0.70250005f));

            PhysicalBodies.Add(
                new Platform(this, 0.1305f, new Vector2(534, 979), 0, ObjectStatic.GetVertices(ImageType.spline178_3_collide), TextureStatic.GetOrigin(ImageType.spline178_3_collide, 0), ImageType.Blank, new Vector2(263, 907) - new Vector2(534, 979) + globalOffset)
            );
            this.LevelObjects.Add(new SingleImageScenery(this, 0.1305f, ImageType.W2L3Piece6, GetSISNewPositionHack(new Vector2(263, 907) + globalOffset), 0, 0.70250005f));

            PhysicalBodies.Add(
                new Platform(this, 0.11f, new Vector2(1068, 89), 0, ObjectStatic.GetVertices(ImageType.spline178_2_collide), TextureStatic.GetOrigin(ImageType.spline178_2_collide, 0), ImageType.Blank, new Vector2(0, 0) + globalOffset)
            );
            PhysicalBodies.Add(
                new Platform(this, 0.1f, new Vector2(1068, 979), 0, ObjectStatic.GetVertices(ImageType.spline178_3_collide), TextureStatic.GetOrigin(ImageType.spline178_3_collide, 0), ImageType.Blank, new Vector2(801, 900) - new Vector2(1068, 979) + globalOffset)
            );
            this.LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.W2L3Piece7, GetSISNewPositionHack(new Vector2(801, 900) + globalOffset), 0, 0.70250005f));

            // The same Platform object goes into verticals and PhysicalBodies, so Reset's
            // collision changes act on the simulated body.
            verticals.Add(new Platform(this, 0.1575f, new Vector2(534, 356), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide, 0), ImageType.Blank, new Vector2(439, 324) - new Vector2(534, 356) + globalOffset));
            PhysicalBodies.Add(verticals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.1575f, ImageType.W2L3Piece3, GetSISNewPositionHack(new Vector2(439, 324) + globalOffset), 0, 0.70250005f));

            // The platform at (534, 534) receives verticals as an extra argument but is added to
            // neither list, so Reset leaves its collisions alone; the first GravityInverterRegion
            // sits at this same point.
            PhysicalBodies.Add(
                new Platform(this, 0.1565f, new Vector2(534, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide, 0), ImageType.Blank, new Vector2(435, 542) - new Vector2(534, 534) + globalOffset, verticals)
            );
            this.LevelObjects.Add(new SingleImageScenery(this, 0.1565f, ImageType.W2L3Piece4, GetSISNewPositionHack(new Vector2(435, 542) + globalOffset), 0, 0.70250005f));

            verticals.Add(new Platform(this, 0.141f, new Vector2(534, 712), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide, 0), ImageType.Blank, new Vector2(445, 714) - new Vector2(534, 712) + globalOffset));
            PhysicalBodies.Add(verticals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.141f, ImageType.W2L3Piece5, GetSISNewPositionHack(new Vector2(445, 714) + globalOffset), 0, 0.70250005f));

            // First horizontal, so it becomes horizontals[0], the fixture every risk check and
            // Update test; inserting another horizontal before it changes what those checks read.
            horizontals.Add(new Platform(this, 0.068f, new Vector2(356, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide_Cut), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide_Cut, 0), ImageType.Blank, new Vector2(324, 456) - new Vector2(356, 534) + globalOffset));
            PhysicalBodies.Add(horizontals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.068f, ImageType.W2L3Piece2, GetSISNewPositionHack(new Vector2(324, 456) + globalOffset), 0, 0.70250005f));

            // The art is 88 units above the platform point, giving an offset of (0, -88) +
            // globalOffset.
            horizontals.Add(new Platform(this, 0.132f, new Vector2(712, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(712, 446) - new Vector2(712, 534) + globalOffset));
            PhysicalBodies.Add(horizontals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.132f, ImageType.W2L3Piece10, GetSISNewPositionHack(new Vector2(712, 446) + globalOffset), 0, 0.70250005f));

            horizontals.Add(new Platform(this, 0.131f, new Vector2(890, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(889, 449) - new Vector2(890, 534) + globalOffset));
            PhysicalBodies.Add(horizontals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.131f, ImageType.W2L3Piece11, GetSISNewPositionHack(new Vector2(889, 448) + globalOffset), 0, 0.70250005f));

            // Like (534, 534), this platform at (1068, 534) is given a list, here horizontals,
            // without joining it; the second GravityInverterRegion sits at this point.
            PhysicalBodies.Add(
                new Platform(this, 0.13f, new Vector2(1068, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(1073, 450) - new Vector2(1068, 534) + globalOffset, horizontals)
            );
            this.LevelObjects.Add(new SingleImageScenery(this, 0.13f, ImageType.W2L3Piece12, GetSISNewPositionHack(new Vector2(1073, 450) + globalOffset), 0, 0.70250005f));

            horizontals.Add(new Platform(this, 0.129f, new Vector2(1246, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(1251, 444) - new Vector2(1246, 534) + globalOffset));
            PhysicalBodies.Add(horizontals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.129f, ImageType.W2L3Piece13, GetSISNewPositionHack(new Vector2(1251, 444) + globalOffset), 0, 0.70250005f));

            // Uses the cut vertical collision shape, as the first horizontal at (356, 534) uses
            // the cut horizontal one.
            verticals.Add(new Platform(this, 0.1f, new Vector2(1068, 356), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide_Cut), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide_Cut, 0), ImageType.Blank, new Vector2(977, 270) - new Vector2(1068, 356) + globalOffset));
            PhysicalBodies.Add(verticals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.W2L3Piece9, GetSISNewPositionHack(new Vector2(977, 270) + globalOffset), 0, 0.70250005f));


            verticals.Add(new Platform(this, 0.11f, new Vector2(1068, 712), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide, 0), ImageType.Blank, new Vector2(990, 735) - new Vector2(1068, 712) + globalOffset));
            PhysicalBodies.Add(verticals.Last());
            this.LevelObjects.Add(new SingleImageScenery(this, 0.11f, ImageType.W2L3Piece8, GetSISNewPositionHack(new Vector2(990, 735) + globalOffset), 0, 0.70250005f));


            // Four quarter-circle corner pieces follow, at (89, 89), (1513, 89), (89, 979) and
            // (1513, 979); only the last has its own scenery image and an art offset.
            PhysicalBodies.Add(
                new Platform(this, 0.2f, new Vector2(89, 89), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_4_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_4_collide, 0), ImageType.Blank, new Vector2(0, 0) + globalOffset)
            );
            // Indexes the body just added, so this line must stay directly after its Add.
            PhysicalBodies[PhysicalBodies.Count - 1].DisregardShadowLayerDepthCalculation = true;
            PhysicalBodies.Add(
                new Platform(this, 0.109f, new Vector2(1513, 89), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_collide, 0), ImageType.Blank, new Vector2(0, 0) + globalOffset)
            );
            PhysicalBodies.Add(
                new Platform(this, 0.137f, new Vector2(89, 979), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_3_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_3_collide, 0), ImageType.Blank, new Vector2(0, 0) + globalOffset)
            );
            PhysicalBodies.Add(
                new Platform(this, 0.0795f, new Vector2(1513, 979), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_2_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_2_collide, 0), ImageType.Blank, new Vector2(1359, 868) - new Vector2(1513, 979) + globalOffset)
            );
            this.LevelObjects.Add(new SingleImageScenery(this, 0.0795f, ImageType.W2L3Piece15, GetSISNewPositionHack(new Vector2(1359, 868) + globalOffset), 0, 0.70250005f));

            // Invisible blocks at depth 1 in the middle column, in the same rows (1 and 5) as the
            // top and bottom pairs of NonPlayerSlowDownRegions.
            topInvisibleWall = new Platform(this, 1f, BoxStatic.FromGridPosition(4.5f, 1), 0, BoxStatic.Get(BoxType.box2by1), false);
            PhysicalBodies.Add(topInvisibleWall);
            bottomInvisibleWall = new Platform(this, 1f, BoxStatic.FromGridPosition(4.5f, 5), 0, BoxStatic.Get(BoxType.box2by1), false);
            PhysicalBodies.Add(bottomInvisibleWall);
        }

        /// <summary>
        /// This method acts like a focal scaling offset for SingleImageSceneries. Used because the picture didn't
        /// have enough dimensions, so had to be shrinked.
        /// </summary>
        Vector2 GetSISNewPositionHack(Vector2 originalPosition) {
            // Computes anchor + (p - anchor) * SISScaleHack + (5, 0), with the anchor at grid
            // (4.5, 3). A point on the anchor moves only 5 right; a point 200 units right of it
            // ends 196.7 + 5 = 201.7 units right.
            return BoxStatic.FromGridPosition(4.5f, 3) +
                (originalPosition - BoxStatic.FromGridPosition(4.5f, 3)) * SISScaleHack + new Vector2(5, 0);
        }

        /// <summary>
        /// Adds the scenery overlays and backgrounds, then the retention, slow-down,
        /// Escherian-trigger, gravity-inverter and shadow-ignore regions, most of which capture the
        /// lists filled by AddStaticPlatforms.
        /// </summary>
        public override void AddAdditionalLevelObjects() {
            base.AddAdditionalLevelObjects();

            // Advanced once per overlay below, so the nine overlays consume adds[0] to adds[8] in
            // order.
            int idx = 0;
            // Each entry pushes an overlay away from the middle by about 84 units horizontally and
            // 211.5 vertically, with the middle entry (0, 0). The rows run left-to-right, then
            // right-to-left, then left-to-right to match the overlay order below. Example: adds[3]
            // = (84.25, 0) goes to Overlay4, which sits at x = 1649 on the right.
            Vector2[] adds = new Vector2[]{
                0.5f * new Vector2(-168, -423), 0.5f * new Vector2(0, -423), 0.5f * new Vector2(168.5f, -423),
                0.5f * new Vector2(168.5f, 0), 0.5f * new Vector2(0, 0), 0.5f * new Vector2(-168.5f, 0),
                0.5f * new Vector2(-168.5f, 423), 0.5f * new Vector2(0, 423), 0.5f * new Vector2(168.5f, 423)
            };
            // Extra 7-unit right shift applied only to the nine overlays.
            Vector2 tinyShift = new Vector2(7, 0);
            // The overlays sit at depths 0.95 to 0.9508, each 0.0001 apart, giving each one a
            // distinct layer.
            this.LevelObjects.Add(new SingleImageScenery(this, 0.95f, ImageType.W2L3Overlay1, GetSISNewPositionHack(new Vector2(-27, -154) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9501f, ImageType.W2L3Overlay2, GetSISNewPositionHack(new Vector2(826, -154) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9502f, ImageType.W2L3Overlay3, GetSISNewPositionHack(new Vector2(1649, -154) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9503f, ImageType.W2L3Overlay4, GetSISNewPositionHack(new Vector2(1649, 574) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9504f, ImageType.W2L3Overlay5, GetSISNewPositionHack(new Vector2(828, 574) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9505f, ImageType.W2L3Overlay6, GetSISNewPositionHack(new Vector2(-25.8f, 574) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9506f, ImageType.W2L3Overlay7, GetSISNewPositionHack(new Vector2(-26, 1263) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9507f, ImageType.W2L3Overlay8, GetSISNewPositionHack(new Vector2(828, 1263) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9508f, ImageType.W2L3Overlay9, GetSISNewPositionHack(new Vector2(1649, 1263) + globalOffset + tinyShift + adds[idx++]), 0, 0.70250005f));

            // The four background images sit at depths 0.56868 to 0.6325 and take no adds or
            // tinyShift offset.
            this.LevelObjects.Add(new SingleImageScenery(this, 0.6325f, ImageType.W2L3Background1, GetSISNewPositionHack(new Vector2(777.8f, 578.8f) + globalOffset), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.6121f, ImageType.W2L3Background2, GetSISNewPositionHack(new Vector2(1094f, 291f) + globalOffset), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.61368f, ImageType.W2L3Background3, GetSISNewPositionHack(new Vector2(1092.8f, 779f) + globalOffset), 0, 0.70250005f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.56868f, ImageType.W2L3Background4, GetSISNewPositionHack(new Vector2(312f, 575.9f) + globalOffset), 0, 0.70250005f));

            // Scales the ±178 shapes below to ±267, so each L covers a 534-by-534 square.
            Vector2 scaler = new Vector2(1.5f);
            // v1 is a square with its (+x, +y) quadrant cut out. v2 lacks (-x, +y), v3 lacks (+x,
            // -y) and v4 lacks (-x, -y).
            Vertices v1 = new Vertices(new Vector2[]{
                new Vector2(-178, -178),
                new Vector2(178, -178),
                new Vector2(178, 0),
                new Vector2(0, 0),
                new Vector2(0, 178),
                new Vector2(-178, 178),
            }); v1.Scale(ref scaler);
            Vertices v2 = new Vertices(new Vector2[]{
                new Vector2(-178, -178),
                new Vector2(178, -178),
                new Vector2(178, 178),
                new Vector2(0, 178),
                new Vector2(0, 0),
                new Vector2(-178, 0),
            }); v2.Scale(ref scaler);
            Vertices v3 = new Vertices(new Vector2[]{
                new Vector2(-178, -178),
                new Vector2(0, -178),
                new Vector2(0, 0),
                new Vector2(178, 0),
                new Vector2(178, 178),
                new Vector2(-178, 178),
            }); v3.Scale(ref scaler);
            Vertices v4 = new Vertices(new Vector2[]{
                new Vector2(0, -178),
                new Vector2(178, -178),
                new Vector2(178, 178),
                new Vector2(-178, 178),
                new Vector2(-178, 0),
                new Vector2(0, 0),
            }); v4.Scale(ref scaler);
            // Six slots; Update and the helpers touch only indices 0–3.
            prrs = new PlayerRetentionRegion[6];
            // Each corner region is centred at (267 or 1335, 267 or 801) with its cut-out quadrant
            // facing the level's middle. Example: prrs[0] at (267, 267) lacks the (+x, +y)
            // quadrant, so it opens toward larger x and y.
            this.LevelObjects.Add(
                prrs[0] = new PlayerRetentionRegion(this, v1, new Vector2(267, 267) + v1.GetCentroid(), new Vector2(267, 267), 100000, 100000, true)
            );
            this.LevelObjects.Add(
                prrs[1] = new PlayerRetentionRegion(this, v2, new Vector2(1335, 267) + v2.GetCentroid(), new Vector2(1335, 267), 100000, 100000, true)
            );
            this.LevelObjects.Add(
                prrs[2] = new PlayerRetentionRegion(this, v3, new Vector2(267, 801) + v3.GetCentroid(), new Vector2(267, 801), 100000, 100000, true)
            );
            this.LevelObjects.Add(
                prrs[3] = new PlayerRetentionRegion(this, v4, new Vector2(1335, 801) + v4.GetCentroid(), new Vector2(1335, 801), 100000, 100000, true)
            );
            // Box region at grid (4.5, 0) above the grid, given the point grid (4.5, 1.5); prrs[5]
            // mirrors it below, from (4.5, 6) to (4.5, 4.5).
            this.LevelObjects.Add(
                prrs[4] = new PlayerRetentionRegion(this, BoxStatic.Get(BoxType.box3by3),
                    BoxStatic.FromGridPosition(4.5f, 0),
                    BoxStatic.FromGridPosition(4.5f, 1.5f), 1000000, 1000000, true
                )
            );
            // Set for the top and bottom box regions only, not for the four corner regions.
            prrs[4].DisableShadowBasedInRegionDetection = true;
            this.LevelObjects.Add(
                prrs[5] = new PlayerRetentionRegion(this, BoxStatic.Get(BoxType.box3by3),
                    BoxStatic.FromGridPosition(4.5f, 6),
                    BoxStatic.FromGridPosition(4.5f, 4.5f), 1000000, 1000000, true
                )
            );
            prrs[5].DisableShadowBasedInRegionDetection = true;

            // Eight slow-down regions form pairs at the four corners, at columns 1 or 1.5 and 7.5
            // or 8, rows 1 or 1.5 and 4.5 or 5. Each direction points away from the middle: top
            // pieces (0, -1), bottom (0, 1), left (-1, 0), right (1, 0), all with 200 as the
            // value.
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(1.5f, 1), 200, new Vector2(0, -1))
            );
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(1, 1.5f), 200, new Vector2(-1, 0))
            );
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(7.5f, 1), 200, new Vector2(0, -1))
            );
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(8, 1.5f), 200, new Vector2(1, 0))
            );
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(1.5f, 5), 200, new Vector2(0, 1))
            );
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(1, 4.5f), 200, new Vector2(-1, 0))
            );
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(7.5f, 5), 200, new Vector2(0, 1))
            );
            this.LevelObjects.Add(
                new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(8, 4.5f), 200, new Vector2(1, 0))
            );

            // These eight regions ring the outside of the platform grid. Each takes the two lists
            // in either order plus a depth; several depths (0.155, 0.14, 0.115) equal depths used
            // by the player or platforms.
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(178, 356), horizontals, verticals, 0.155f)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(356, 178), verticals, horizontals, 0.569f)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1246, 178), verticals, horizontals, 0.115f)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1424, 356), horizontals, verticals, 0.155f)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1424, 712), horizontals, verticals, 0.140f)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1246, 890), verticals, horizontals, 0.115f)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(356, 890), verticals, horizontals, 0.569f)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(178, 712), horizontals, verticals, 0.14f)
            );

            // The inner regions pass two extra flags, false and true. Several inner points appear
            // twice with the lists swapped and a different depth: (712, 356) gets
            // horizontals-first with 0.155 and verticals-first with 0.633.
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(356, 712), horizontals, verticals, 0.13f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1246, 712), horizontals, verticals, 0.13f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(712, 356), horizontals, verticals, 0.155f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(890, 356), horizontals, verticals, 0.620f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(712, 712), horizontals, verticals, 0.13f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(890, 712), horizontals, verticals, 0.620f, false, true)
            );

            // Same four inner points as the block above, now with verticals passed first.
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(712, 356), verticals, horizontals, 0.633f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(890, 356), verticals, horizontals, 0.115f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(712, 712), verticals, horizontals, 0.633f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(890, 712), verticals, horizontals, 0.115f, false, true)
            );

            // Both (1246, 356) and (1246, 712) carry one region per list order, like the inner
            // points above.
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1246, 356), horizontals, verticals, 0.620f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1246, 712), horizontals, verticals, 0.620f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1246, 356), verticals, horizontals, 0.115f, false, true)
            );
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(1246, 712), verticals, horizontals, 0.115f, false, true)
            );

            // A single verticals-first region at grid (4, 1), in the top row beside
            // topInvisibleWall.
            this.LevelObjects.Add(
                new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), BoxStatic.FromGridPosition(4, 1), verticals, horizontals, 0.135f, false, true)
            );

            // Two arcs, each 3π/5 wide: π/5 to 4π/5 (36° to 144°) and 6π/5 to 9π/5 (216° to 324°).
            AngleRange inverterAngles1 = new AngleRange();
            inverterAngles1.Add(Microsoft.Xna.Framework.MathHelper.Pi / 5, Microsoft.Xna.Framework.MathHelper.Pi / 5 * 4);
            inverterAngles1.Add(Microsoft.Xna.Framework.MathHelper.Pi / 5 * 6, Microsoft.Xna.Framework.MathHelper.Pi / 5 * 9);
            // The same arcs turned by π/2: 7π/10 to 13π/10 (126° to 234°) and 17π/10 to 23π/10
            // (306° to 414°, past 2π).
            AngleRange inverterAngles2 = new AngleRange();
            inverterAngles2.Add(Microsoft.Xna.Framework.MathHelper.Pi / 5 + Microsoft.Xna.Framework.MathHelper.PiOver2, Microsoft.Xna.Framework.MathHelper.Pi / 5 * 4 + Microsoft.Xna.Framework.MathHelper.PiOver2);
            inverterAngles2.Add(Microsoft.Xna.Framework.MathHelper.Pi / 5 * 6 + Microsoft.Xna.Framework.MathHelper.PiOver2, Microsoft.Xna.Framework.MathHelper.Pi / 5 * 9 + Microsoft.Xna.Framework.MathHelper.PiOver2);
            // The tall box1by3 region uses the first arc set and sits at (534, 534), the point of
            // the platform given verticals. It is given depths 0.155 and 0.13 and two further
            // points with 0.951.
            this.LevelObjects.Add(
                new GravityInverterRegion(this, BoxStatic.Get(BoxType.box1by3), new Vector2(534, 534), new Vector2(534, 534), 0.155f, 0.13f,
                    inverterAngles1,
                    new Vector2(552, 391), 0.951f, new Vector2(552, 734), 0.951f,
                    0.5f)
            );
            // The wide box3by1 counterpart uses the rotated arcs and sits at (1068, 534), the
            // point of the platform given horizontals.
            this.LevelObjects.Add(
                new GravityInverterRegion(this, BoxStatic.Get(BoxType.box3by1), new Vector2(1068, 534), new Vector2(1068, 534), 0.115f, 0.115f,
                    inverterAngles2,
                    new Vector2(904, 572), 0.951f, new Vector2(1257, 572), 0.951f,
                    0.5f)
            );

            // A 15-by-1 trigger strip at (-15, 697) is tied to a 15-by-15 ShadowIgnoreRegion at
            // (448, 2122) and to the horizontals list.
            this.LevelObjects.Add(
                new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box15by1), new Vector2(-15, 697), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box15by15), new Vector2(448, 2122)), horizontals)
            );
        }

        /// <summary>
        /// Adds no gravity fields beyond the base.
        /// </summary>
        public override void AddGravityFields() {
            base.AddGravityFields();
        }

        /// <summary>
        /// Matches the cinematic frame at (278, 378); rotation 0.
        /// </summary>
        public override void SetPlayerSpawnPoint() {
            base.SetPlayerSpawnPoint();
            PlayerStartPosition = new Vector2(277.9947f, 378.2185f);
            PlayerStartRotation = 0;
        }

        /// <summary>
        /// Runs base.Reset first and then applies this level's collision setup, with shadow work
        /// paused around the whole body so the shadow thread does not run mid-change.
        /// </summary>
        public override void Reset() {
            ShadowDisplay.StopThread();
            base.Reset();
            // The player and ballInverted start colliding with every horizontal. ballNormal and
            // the key are not in this loop, so their collisions with these platforms are left as
            // the base set them.
            for (int i = 0; i < horizontals.Count; i++) {
                var o = horizontals[i];
                o.ResetCollisionWith(GameWorld.player.body);
                o.ResetCollisionWith(ballInverted.body);
            }
            // The player and ballInverted start passing through every vertical.
            for (int i = 0; i < verticals.Count; i++) {
                var o = verticals[i];
                o.IgnoreCollisionWith(GameWorld.player.body);
                o.IgnoreCollisionWith(ballInverted.body);
            }
            // Both balls and the key ignore each other and the player, and the player ignores the
            // key, so only the regions and DeathBall logic decide contact between them.
            ballInverted.IgnoreCollisionWith(ballNormal.body);
            ballInverted.IgnoreCollisionWith(key.body);
            ballInverted.IgnoreCollisionWith(GameWorld.player.body);

            ballNormal.IgnoreCollisionWith(key.body);
            ballNormal.IgnoreCollisionWith(GameWorld.player.body);

            GameWorld.player.IgnoreCollisionWith(key.body);

            // 0.155 matches the depth of the first outer trigger region and of prrs-driven
            // platforms near the start.
            GameWorld.player.LayerDepth = 0.155f;
            GameWorld.player.positionalOffset = 7;
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Each frame: find the trigger direction, decide whether a moving object is at risk, set
        /// the target speed, ease rotationSpeedCap toward it, then set the balls' NeverKillPlayer
        /// flag.
        /// </summary>
        public override void Update() {
            base.Update();

            // Stuff related to horizontal - decide when to allow speeding up first
            float m_horizontal = GameWorld.controller.Contains(Input.Enums.ActionType.RightTrigger) - GameWorld.controller.Contains(Input.Enums.ActionType.LeftTrigger);
            // m_horizontal is right trigger minus left trigger. With only the right trigger held
            // it is positive and goingRight is true; with both or neither held it is 0, so neither
            // flag is set and only the default speed applies.
            bool goingRight = m_horizontal > 0;
            bool goingLeft = m_horizontal < 0;
            // Default target, equal to the value passed to the base constructor.
            float desiredHSpeed = 0.0055f;

            // NOTE: POVHorizontal refers to whichever horizontal WorldBodies that POV can move in on the platform that POV is on.
            EnablePRRs();
            // The corner regions were just enabled. Any ball or the key at risk in the held
            // direction raises the speed target only when the player is inside a corner region,
            // and it disables the regions in either case. The Left branch tests the grey ball
            // before the white one, but || makes the order irrelevant to the result.
            if ((goingRight && (IsWhiteBallAtRiskFromRight() || IsGreyBallAtRiskFromRight() || IsKeyAtRiskFromRight()))
                || (goingLeft && (IsGreyBallAtRiskFromLeft() || IsWhiteBallAtRiskFromLeft() || IsKeyAtRiskFromLeft()))) {
                // IsPlayerInPRR tests geometry only and ignores IsEnabled, so it must run before
                // DisablePRRs in the same frame only by convention, not by need.
                if (IsPlayerInPRR()) {
                    // Allow increased handspeed!
                    desiredHSpeed = 0.011f;
                }
                DisablePRRs();
            }

            // Moves rotationSpeedCap 3% of the gap toward the target each frame. From 0.0055
            // toward 0.011 the first frame adds 0.000165, giving 0.005665.
            rotationSpeedCap += (desiredHSpeed - rotationSpeedCap) * 0.03f;


            // For inverted ball to null
            if (GameWorld.player.body.Position.X > 534 && GameWorld.player.body.Position.X < 1036
                && GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0])) {
                // The balls cannot kill the player while the player's x is strictly between 534
                // and 1036 and its fixture ignores horizontals[0]. The flags are rewritten every
                // frame, so nothing else can keep them set.
                ballInverted.NeverKillPlayer = true;
                ballNormal.NeverKillPlayer = true;
            } else {
                ballInverted.NeverKillPlayer = false;
                ballNormal.NeverKillPlayer = false;
            }

        }

        /// <summary>
        /// Scans only the four corner regions (indices 0–3); prrs[4] and prrs[5] never count.
        /// </summary>
        bool IsPlayerInPRR() {
            Vector2 playerPos = GameWorld.player.body.Position;
            for (int i = 0; i < 4; i++) {
                if (prrs[i].IsInsideRegion(ref playerPos)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Re-enabled at the start of every Update, so a disable lasts only until the next frame.
        /// </summary>
        void EnablePRRs() {
            for (int i = 0; i < 4; i++) { prrs[i].IsEnabled = true; }
        }

        /// <summary>
        /// Touches indices 0–3 only; the top and bottom regions stay as built.
        /// </summary>
        void DisablePRRs() {
            for (int i = 0; i < 4; i++) { prrs[i].IsEnabled = false; }
        }

        /// <summary>
        /// True only while ballInverted still collides with horizontals[0] and one branch holds. In
        /// the first branch the ball is right of 534 and below 534, and either at or past 1068 or
        /// moving right at 200 or more. In the second the ball is left of 1068 and above 534, and
        /// either at or before 534 or with x velocity at most 200. Example: (700, 600) with x
        /// velocity 250 meets the first branch; (600, 400) at rest meets the second.
        /// </summary>
        bool IsWhiteBallAtRiskFromRight() {
            return (!ballInverted.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0])) && (
                // Going out of grid toward right
                (ballInverted.body.Position.X > 534 && ballInverted.body.Position.Y > 534 && (ballInverted.body.Position.X >= 1068 || ballInverted.body.LinearVelocity.X >= 200))
                // Going in the grid from right
                || (ballInverted.body.Position.X < 1068 && ballInverted.body.Position.Y < 534 && (ballInverted.body.Position.X <= 534 || ballInverted.body.LinearVelocity.X <= 200)));
        }

        /// <summary>
        /// Mirror of the right-hand test for the left trigger. First branch: x below 1068, y above
        /// 534, and x at most 534 or x velocity at most 200. Second branch: x above 534, y below
        /// 534, and x at least 1068 or x velocity at least 200. Example: (1100, 400) moving left
        /// fails both, since the second branch needs x velocity of at least 200.
        /// </summary>
        bool IsWhiteBallAtRiskFromLeft() {
            return (!ballInverted.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0])) && (
                // Going out of grid toward left
                (ballInverted.body.Position.X < 1068 && ballInverted.body.Position.Y > 534 && (ballInverted.body.Position.X <= 534 || ballInverted.body.LinearVelocity.X <= 200))
                // Going in the grid from left
                || (ballInverted.body.Position.X > 534 && ballInverted.body.Position.Y < 534 && (ballInverted.body.Position.X >= 1068 || ballInverted.body.LinearVelocity.X >= 200)));
        }

        /// <summary>
        /// Same right-hand test as IsWhiteBallAtRiskFromRight, applied to ballNormal; the three
        /// Right tests must stay identical in bounds for the checks to agree.
        /// </summary>
        bool IsGreyBallAtRiskFromRight() {
            return (!ballNormal.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0])) && (
                // Going out of grid toward right
                (ballNormal.body.Position.X > 534 && ballNormal.body.Position.Y > 534 && (ballNormal.body.Position.X >= 1068 || ballNormal.body.LinearVelocity.X >= 200))
                // Going in the grid from right
                || (ballNormal.body.Position.X < 1068 && ballNormal.body.Position.Y < 534 && (ballNormal.body.Position.X <= 534 || ballNormal.body.LinearVelocity.X <= 200)));
        }

        /// <summary>
        /// Same left-hand test as IsWhiteBallAtRiskFromLeft, applied to ballNormal.
        /// </summary>
        bool IsGreyBallAtRiskFromLeft() {
            return (!ballNormal.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0])) && (
                // Going out of grid toward left
                (ballNormal.body.Position.X < 1068 && ballNormal.body.Position.Y > 534 && (ballNormal.body.Position.X <= 534 || ballNormal.body.LinearVelocity.X <= 200))
                // Going in the grid from left
                || (ballNormal.body.Position.X > 534 && ballNormal.body.Position.Y < 534 && (ballNormal.body.Position.X >= 1068 || ballNormal.body.LinearVelocity.X >= 200)));
        }

        /// <summary>
        /// Same right-hand test applied to the key; the key's start points both lie outside the
        /// 534–1068 x band.
        /// </summary>
        bool IsKeyAtRiskFromRight() {
            return (!key.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0])) && (
                // Going out of grid toward right
                (key.body.Position.X > 534 && key.body.Position.Y > 534 && (key.body.Position.X >= 1068 || key.body.LinearVelocity.X >= 200))
                // Going in the grid from right
                || (key.body.Position.X < 1068 && key.body.Position.Y < 534 && (key.body.Position.X <= 534 || key.body.LinearVelocity.X <= 200)));
        }

        /// <summary>
        /// Same left-hand test applied to the key, again keyed on whether its fixture ignores
        /// horizontals[0].
        /// </summary>
        bool IsKeyAtRiskFromLeft() {
            return (!key.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0])) && (
                // Going out of grid toward left
                (key.body.Position.X < 1068 && key.body.Position.Y > 534 && (key.body.Position.X <= 534 || key.body.LinearVelocity.X <= 200))
                // Going in the grid from left
                || (key.body.Position.X > 534 && key.body.Position.Y < 534 && (key.body.Position.X >= 1068 || key.body.LinearVelocity.X >= 200)));
        }

        /// <summary>
        /// Draws nothing beyond the base; the scenery and regions are drawn through LevelObjects.
        /// </summary>
        public override void Draw() {
            base.Draw();
        }
    }
}
