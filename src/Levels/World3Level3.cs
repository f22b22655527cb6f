/*
 * Builds a puzzle level on the physics engine, with its platforms split into two layers, "top" and
 * "bottom", which trigger regions swap between. The constructor pauses the shadow thread, sets up
 * the camera and an opening cinematic, then runs the build steps. AddGoal and AddStaticPlatforms
 * must run before AddAdditionalLevelObjects, because the key needs the goal and the trigger
 * regions need both layer lists. Reset then sets which layer the player and key collide with. When
 * dark worlds are on, Update ends the level if the key leaves the camera's bounding circle.
 */
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Screens;
using System.Collections.Generic;

namespace TheBridge.Levels
{
    class World3Level3 : LevelBase
    {
        #region New Instance

        /// <summary>
        /// Platforms the player ignores on Reset and the key collides with; passed to trigger
        /// regions as one of the two swapped layers.
        /// </summary>
        List<PhysicalBody> top;
        /// <summary>
        /// Counterpart of top: the player collides with these on Reset and the key ignores them.
        /// </summary>
        List<PhysicalBody> bottom;
        /// <summary>
        /// Only created when dark worlds are enabled; Reset and Update touch it only under the same
        /// condition.
        /// </summary>
        Key key;
        Goal goal;
        Chain sceneryChainTop, sceneryChainBottom;

        public World3Level3()
            : base(LevelTitle.World3Level3, 0.0055f, new Vector2(0, 1))
        {
            // Paused so the shadow thread does not run while the level builds; it resumes at the
            // end of the constructor.
            ShadowDisplay.StopThread();

            Loader.LoadWhite();

            camera = new GameCamera(new Vector2(375, -275), 950);
            camera.CustomViewportMultiplier = 0.65f;

            // The first cinematic frame is at the goal's position (565, -904), so the camera opens
            // on the doorway.
            camera.cinematics.Add(new Vector2(565, -904), 0f, 2.5f, 0);

            if (GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(565, -904), 0f, 2.5f, 0.25f);
                // The two frames above are at indices 0 and 1, so Count gives 2, the index of the
                // next frame added.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
            }

            // The camera holds the same goal position, but the last argument shrinks from 1.25 to
            // 0.25 when a frame at that spot was already added above.
            camera.cinematics.Add(new Vector2(565, -904), 0f, 2.5f, GameWorld.EnableDarkWorlds ? 0.25f : 1.25f);

            if (GameWorld.EnableDarkWorlds)
            {
                // These two frames use the key's spawn point from AddAdditionalLevelObjects, so
                // the cinematic shows the key.
                camera.cinematics.Add(new Vector2(21.8089f, 176.1136f), 0f, 2.5f, 1.35f);
                camera.cinematics.Add(new Vector2(21.8089f, 176.1136f), 0f, 2.5f, 1.3f);
            }

            // Near the player's spawn point (849.95, -394.28) set in SetPlayerSpawnPoint.
            camera.cinematics.Add(new Vector2(850, -399), 0f, 2.5f, 1f);

            // Returns to the camera's starting position passed to GameCamera above.
            camera.cinematics.Add(new Vector2(375, -275), 0f, 0.758f, 1.5f);

            camera.cinematics.Run();

            background = new TheBridge.Rendering.BackgroundManager(this, TheBridge.Rendering.ImageType.BackgroundCanyon);

            // Runs before AddAdditionalLevelObjects because the key is given the goal object.
            AddGoal();
            SetPlayerSpawnPoint();

            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            AddGravityFields();

            // Must follow the build steps: Reset uses the layer lists, the chains and the key
            // created by them.
            Reset();

            GameWorld.audioManager.LoadSong("Aftermath", @"Music\Aftermath");
            GameWorld.audioManager.SongPlay("Aftermath", true);

            ShadowDisplay.ResumeThread();
        }

        #endregion

        #region Initialization

        public override void AddGoal()
        {
            base.AddGoal();

            // The flag after ImageType.Doorway is the inverse of EnableDarkWorlds, so the doorway
            // is built differently when a key exists.
            goal = new Goal(this, new Vector2(565, -904), 0f, 0.101f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, !GameWorld.EnableDarkWorlds, false);

            LevelObjects.Add(goal);
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            top = new List<PhysicalBody>();
            bottom = new List<PhysicalBody>();

            // Added straight to PhysicalBodies and kept out of top and bottom, so Reset never
            // changes the player's or key's collision with it. The draw offset is the image
            // position minus the body position.
            PhysicalBodies.Add(new Platform(this, 0.25f, new Vector2(17, 20), 0, ObjectStatic.GetVertices(TheBridge.Rendering.ImageType.W2L5LoopCollide),
                TextureStatic.GetOrigin(TheBridge.Rendering.ImageType.W2L5LoopCollide, 0),
                ImageType.W2L2Piece4, new Vector2(-53.25f, 119.3f) - new Vector2(17, 20), 0.625f));

            top.Add(new Platform(this, 0.1f, new Vector2(499, -390), 0, ObjectStatic.GetVertices(TheBridge.Rendering.ImageType.W2L5TopCollide),
                TextureStatic.GetOrigin(TheBridge.Rendering.ImageType.W2L5TopCollide, 0),
                ImageType.W2L2Piece1, new Vector2(532.6f, -639.9f) - new Vector2(498, -390), 0.625f));

            bottom.Add(new Platform(this, 0.45f, new Vector2(518, -239), 0, ObjectStatic.GetVertices(TheBridge.Rendering.ImageType.W2L5RightCollide),
                TextureStatic.GetOrigin(TheBridge.Rendering.ImageType.W2L5RightCollide, 0),
                ImageType.W2L2Piece2, new Vector2(535.5f, -309.55f) - new Vector2(518, -239), 0.625f));

            top.Add(new Platform(this, 0f, new Vector2(236, 22), 0.05f, BoxStatic.Get(BoxType.boxp5by1), true, true));

            // The layer platforms also go into PhysicalBodies, so the chain loop in Reset covers
            // them.
            for (int i = 0; i < top.Count; i++) PhysicalBodies.Add(top[i]);
            for (int i = 0; i < bottom.Count; i++) PhysicalBodies.Add(bottom[i]);
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            LevelObjects.Add(sceneryChainTop = new Chain(this, 0.09f, new Vector2(585, -600), new Vector2(585, -825)));
            // Shifts all three points of the lower chain; for example (85, 302) becomes (-163,
            // 92).
            Vector2 off = new Vector2(-248, -210);
            LevelObjects.Add(sceneryChainBottom = new Chain(this, 0.921f,
                new Vector2(85, 302) + off,
                new Vector2(100, 504) + off,
                new Vector2(288, 500) + off));

            #region Math

            Vertices colliderVerticesPoint = new Vertices(new Vector2[]
            {
                new Vector2(-25, -89), new Vector2(25, -89.01f), new Vector2(25, 89.01f), new Vector2(-25, 89)
            });

            // A 3560-unit square used for the four fall regions below.
            Vertices colliderVerticesBox = new Vertices(new Vector2[]
            {
                new Vector2(-1780, -1780), new Vector2(1780, -1780.01f), new Vector2(1780, 1780.01f), new Vector2(-1780, 1780)
            });

            Vertices colliderVerticesVert = new Vertices(new Vector2[]
            {
                new Vector2(-89, -979), new Vector2(89, -979), new Vector2(89, 979), new Vector2(-89, 979)
            });

            Vertices colliderVerticesHori = new Vertices(new Vector2[]
            {
                new Vector2(-979, -89), new Vector2(979, -89), new Vector2(979, 89), new Vector2(-979, 89)
            });

            Vertices colliderVerticesCorner = new Vertices(new Vector2[]
            {
                new Vector2(-5340, -534), new Vector2(0, -534), new Vector2(0, 0), new Vector2(534, 0), new Vector2(534, 534), new Vector2(-5340, 534)
            });

            #endregion

            #region FallToInfinity

            // The four boxes sit 2780 units from (375, -100) on each side. With a half-width of
            // 1780, their inner edges enclose x from -625 to 1375 and y from -1100 to 900.
            LevelObjects.Add(new FallToInfinityRegion(this, colliderVerticesBox, new Vector2(3155, -100)));
            LevelObjects.Add(new FallToInfinityRegion(this, colliderVerticesBox, new Vector2(-2405, -100)));
            LevelObjects.Add(new FallToInfinityRegion(this, colliderVerticesBox, new Vector2(375, 2680)));
            LevelObjects.Add(new FallToInfinityRegion(this, colliderVerticesBox, new Vector2(375, -2880)));

            #endregion

            // The angle range is given only to the first trigger region.
            AngleRange angleRange = new AngleRange();
            angleRange.Add(3.9269907f, 6.2831826f);
            // Each trigger region receives the two layer lists in one of two orders (bottom, top
            // or top, bottom), plus a float and, for some, extra flags.
            LevelObjects.Add(new EscherianTriggerRegion(this, colliderVerticesHori, new Vector2(1590, -400), bottom, top, 0.7f, false, angleRange));
            
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by2), new Vector2(-15, -332.2f), bottom, top, 0.7f));
            LevelObjects.Add(new EscherianTriggerRegion(this, colliderVerticesVert, new Vector2(50, 1290), bottom, top, 0.7f));

            LevelObjects.Add(new EscherianTriggerRegion(this, colliderVerticesHori, new Vector2(1275, 150), top, bottom, 0.05f));

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(35, 130), top, bottom, 0.4f));

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-25, -50), bottom, top, 0.4f));

            LevelObjects.Add(new EscherianTriggerRegion(this, colliderVerticesVert, new Vector2(828, 810), bottom, top, 0.8f, false, true));

            LevelObjects.Add(new EscherianTriggerRegion(this, colliderVerticesPoint, new Vector2(150, -80), bottom, top, 0.8f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, colliderVerticesPoint, new Vector2(100, -80), bottom, top, 0.4f, false, true));

            LevelObjects.Add(new GravityInverterRegion(this, BoxStatic.Get(BoxType.box3by1), new Vector2(286, -239), new Vector2(286, -239), 0.4f, 0.4f, new Vector2(143, -197), 0.8901f, new Vector2(500, -197), 0.901f, 0.5f));

            // (-44, 108) - (-89, 89) = (45, 19), the same point passed as the next argument. The
            // polygon's centroid is then added on top of it.
            LevelObjects.Add(new PlayerRetentionRegion(this, colliderVerticesCorner, new Vector2(-44, 108) - new Vector2(-89, 89) + colliderVerticesCorner.GetCentroid(),
                new Vector2(45, 19), 267, MathHelper.PiOver2, true));
            // The only retention region given a layer list (top).
            LevelObjects.Add(new PlayerRetentionRegion(this, BoxStatic.Get(BoxType.box15by15), new Vector2(280, -700) - BoxStatic.FromGridPosition(6, 6), new Vector2(547, -433),
                267, MathHelper.PiOver2, top, true));

            LevelObjects.Add(new SingleImageScenery(this, 0.5f, TheBridge.Rendering.ImageType.W2L2Overlay1, new Vector2(96, -588), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.52f, TheBridge.Rendering.ImageType.W2L2Overlay2, new Vector2(772, -649.95f), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.53f, TheBridge.Rendering.ImageType.W2L2Overlay3, new Vector2(309.3f, -11.4f), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.89f, TheBridge.Rendering.ImageType.W2L2Overlay4, new Vector2(-3, 98), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9f, TheBridge.Rendering.ImageType.W2L2Overlay5, new Vector2(794, -196), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.W2L2Piece3, new Vector2(197.4f, -28.25f), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.0499f, ImageType.W2L2Background1, new Vector2(611, 124), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.0499f, ImageType.W2L2Background2, new Vector2(1128, -306), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.92f, ImageType.W2L2Arch, new Vector2(314, 25.85f), 0f, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.92f, ImageType.W2L2Planter, new Vector2(-75, 200), 0f, 0.625f));

            // Each trigger box carries its own ignore region placed elsewhere; the second trigger
            // is also given the bottom list.
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(281, -699), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box3by3),
                new Vector2(470, -165))));
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box3by1), new Vector2(70, -80), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by2),
                new Vector2(172, 97)), bottom));

            if (GameWorld.EnableDarkWorlds)
            {
                // Spawns where the cinematic's key frames point. It is linked to the goal and goes
                // into DynamicBodies rather than PhysicalBodies, so the chain loop in Reset skips
                // it.
                key = new Key(this, 0.4f, goal, new Vector2(21.8089f, 176.1136f), -1.596155f, GravityPlane.Normal, false);
                DynamicBodies.Add(key);
                key.drawOffset = PerspectiveFinder.GetOffsetVector() * 0.25f;
            }
        }

        #endregion

        #region Load

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            PlayerStartPosition = new Vector2(849.9545f, -394.2804f);
            PlayerStartRotation = 0f;
        }

        public override void Reset()
        {
            // Collision changes run with the shadow thread paused, as in the constructor.
            ShadowDisplay.StopThread();

            base.Reset();

            GameWorld.player.positionalOffset = 7f;
            // The player starts marked as inside the first entry of the shared region list.
            GameWorld.player.ContainingETR = EscherianTriggerRegion.AllRegions[0];

            // Puts the player back on the bottom layer: top is ignored and bottom collides,
            // whatever the regions swapped during play.
            for (int i = 0; i < top.Count; i++) GameWorld.player.IgnoreCollisionWith(top[i].body);
            for (int i = 0; i < bottom.Count; i++) GameWorld.player.ResetCollisionWith(bottom[i].body);

            if (GameWorld.EnableDarkWorlds)
            {
                // The key is set to the opposite layer from the player and also ignores the
                // player's body.
                for (int i = 0; i < top.Count; i++) key.ResetCollisionWith(top[i].body);
                for (int i = 0; i < bottom.Count; i++) key.IgnoreCollisionWith(bottom[i].body);
                key.IgnoreCollisionWith(GameWorld.player.body);
            }

            // Both scenery chains ignore every platform, including the loop platform kept outside
            // the two layer lists.
            for (int i = 0; i < PhysicalBodies.Count; i++)
            {
                sceneryChainTop.IgnoreCollision(PhysicalBodies[i].body);
                sceneryChainBottom.IgnoreCollision(PhysicalBodies[i].body);
            }

            ShadowDisplay.ResumeThread();
        }

        #endregion

        #region Update

        public override void Update()
        {
            base.Update();

            // The check is skipped while time is being rewound or the player is entering the
            // doorway.
            if (GameWorld.EnableDarkWorlds && !TimeBacktracker.IsActive() && GameWorld.player.state != PlayerState.EnteringDoorway)
            {
                // Compares squared lengths to avoid a square root; with a radius of 500 the key
                // triggers the end screen once its squared distance from the camera centre reaches
                // 250000.
                if ((key.body.Position - camera.AABBCenter).LengthSquared() >= camera.BoundingCircleRadius * camera.BoundingCircleRadius)
                {
                    LevelOverScreen.Scenerio = LevelResetScenerio.KeyFallOff;
                    GameWorld.screens.Add(new LevelOverScreen());
                }
            }
        }

        #endregion
    }
}
