/*
 * Builds and runs one puzzle level. The constructor pauses the shadow thread and queues the camera
 * cinematics. It then calls AddGoal, SetPlayerSpawnPoint, AddStaticPlatforms, AddNonStaticBlocks
 * and AddAdditionalLevelObjects in that order, and finishes with Reset. The order matters: the key
 * needs `goal` to exist already, and the trigger regions and Reset use the `horizontals` and
 * `verticals` lists filled by AddStaticPlatforms. GameWorld.EnableDarkWorlds picks between two
 * layouts. In the dark layout the key rides the clock's hour hand and one gravity entry follows
 * the minute hand. In the other layout a second death ball and a chain holding the key are added,
 * and Update and Draw push the key's layer depth below nearby bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using TheBridge.Cameras;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using Microsoft.Xna.Framework;

namespace TheBridge.Levels
{
    class World3Level2 : LevelBase
    {
        #region Reference

        /// <summary>
        /// Created only when dark worlds are off, so it stays null in the dark layout; Reset checks
        /// for null before using it.
        /// </summary>
        DeathBall ballInverted;
        DeathBall ballNormal;
        /// <summary>
        /// Created only when dark worlds are off; Reset guards its use with the same flag rather
        /// than a null check.
        /// </summary>
        Chain chain;
        ClockBackground clock;
        Goal goal;
        /// <summary>
        /// The two horizontal centre platforms; these same objects are also in PhysicalBodies.
        /// Trigger regions swap which of this list and `verticals` the player collides with.
        /// </summary>
        List<PhysicalBody> horizontals;
        GravityInverterRegion inverterRegion;
        Key key;
        List<PhysicalBody> verticals;

        #endregion

        /// <summary>
        /// Pauses the shadow thread while building and resumes it at the end, so the shadow thread
        /// never runs against a half-built level.
        /// </summary>
        public World3Level2()
            : base(LevelTitle.World3Level2, 0.0055f, new Vector2(0, 1))
        {
            ShadowDisplay.StopThread();
            Settings.MakeBasicPhysics();

            Loader.LoadWhite();

            camera = new GameCamera(new Vector2(561, 552), 1509.44f);
            camera.CustomViewportMultiplier = 2;
            // The first four frames show the inverted ball's start and the chain anchor, objects
            // that exist only in the normal layout, so the dark layout skips them.
            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(797.5311f, 148.6255f), 0, 2f, velScale: 0);
                camera.cinematics.Add(new Vector2(797.5311f, 148.6255f), 0, 2f, velScale: 1.25f);
                camera.cinematics.Add(new Vector2(899.1075f, 723.9001f), 0, 2f, velScale: 0.9f);
                camera.cinematics.Add(new Vector2(899.1075f, 723.9001f), 0, 2f, velScale: 1.25f);
            }
            // In the dark layout this is the first frame, so it gets the 0 velocity scale that the
            // skipped first frame would otherwise have.
            camera.cinematics.Add(new Vector2(257, 865), 0, 2f, velScale: GameWorld.EnableDarkWorlds ? 0 : 0.75f);
            camera.cinematics.Add(new Vector2(257, 865), 0, 2f, velScale: GameWorld.EnableDarkWorlds ? 1.35f : 0.25f);
            // Marks the next frame added as the unlock frame. That is index 6 with dark worlds off
            // and index 2 with them on; either way it is the third stop at the goal position (257,
            // 865).
            camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
            camera.cinematics.Add(new Vector2(257, 865), 0, 2f, velScale: 0.25f);
            // Same point as PlayerStartPosition, so the camera passes over the spawn before
            // settling on the centre view it was built with.
            camera.cinematics.Add(new Vector2(277.9947f, 378.2185f), 0, 2.5f, velScale: 1f);
            camera.cinematics.Add(new Vector2(561, 552), 0, 0.95401144f, velScale: 2f);
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundCanyon);

            // AddGoal must run before AddNonStaticBlocks because the Key constructor receives
            // `goal`.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            //Prepare the physics for run time
            Reset();

            GameWorld.audioManager.LoadSong("Wizardtorium", "Music\\Wizardtorium");
            GameWorld.audioManager.SongPlay("Wizardtorium", true);

            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();

            // Placed at the same point the cinematics pause on before the unlock frame.
            goal = new Goal(this, new Vector2(257, 865), 0, 0.1376f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, false, false);
            LevelObjects.Add(goal);
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();

            if (GameWorld.EnableDarkWorlds)
            {
                // The dark-layout ball starts on GravityPlane.PlaneA with different flags from the
                // normal ball, and no inverted ball is created.
                ballNormal = new DeathBall(this, 0.633f, new Vector2(273.8105f, 920.3019f), 0, GravityPlane.PlaneA, false, true);
            }
            else
            {
                ballInverted = new DeathBall(this, 0.633f, new Vector2(797.5311f, 148.6255f), 0, GravityPlane.Normal, true);
                DynamicBodies.Add(ballInverted);
                ballNormal = new DeathBall(this, 0.633f, new Vector2(273.8105f, 920.3019f), 0, GravityPlane.Normal);
            }
            DynamicBodies.Add(ballNormal);
            // In the dark layout the Y coordinate is multiplied by 10000, which starts the key far
            // outside the level. Update then moves it onto the clock's hour hand every frame while
            // its body is enabled.
            DynamicBodies.Add(key = new Key(this, (GameWorld.EnableDarkWorlds ? 0.953f : 0.138f), goal, new Vector2(765.4f, 765.4f * (GameWorld.EnableDarkWorlds ? 10000 : 1)), 0, GravityPlane.Normal, true, false, false, !GameWorld.EnableDarkWorlds));
            if (GameWorld.EnableDarkWorlds)
            {
                // The body is made static so it does not fall, because Update sets its position
                // directly.
                key.body.IsStatic = true;
                key.IgnoreETRs = true;
            }
            else
            {
                key.drawOffset = PerspectiveFinder.GetOffsetVector() * -0.45f;
            }

            if (!GameWorld.EnableDarkWorlds)
            {
                // Anchored at (898.9, 898.9), next to the LinkBaseWhite image that is also added
                // only in the normal layout.
                LevelObjects.Add(chain = new Chain(this, key, new Vector2(898.9f, 898.9f)));
            }
        }

        public override void AddStaticPlatforms()
        {
            // Platform centres lie on an 89-unit grid (89, 356, 534, 712, 979). Each draw offset
            // is written as image position minus body position, e.g. 192 - 89.
            base.AddStaticPlatforms();

            verticals = new List<PhysicalBody>();
            horizontals = new List<PhysicalBody>();

            PhysicalBodies.Add(new Platform(this, 0.1625f, new Vector2(534, 89), 0, ObjectStatic.GetVertices(ImageType.spline178_2_collide), TextureStatic.GetOrigin(ImageType.spline178_2_collide), ImageType.Blank, new Vector2(0)));
            // Index 0 refers to the platform just added only if the base call left PhysicalBodies
            // empty.
            PhysicalBodies[0].DisregardShadowLayerDepthCalculation = true;
            PhysicalBodies.Add(new Platform(this, 0.1545f, new Vector2(89, 534), 0, ObjectStatic.GetVertices(ImageType.spline178_collide), TextureStatic.GetOrigin(ImageType.spline178_collide), ImageType.W2L4Piece6, new Vector2(192 - 89, 403.2f - 534), 0.625f));
            PhysicalBodies.Add(new Platform(this, 0.11f, new Vector2(979, 534), 0, ObjectStatic.GetVertices(ImageType.spline178_4_collide), TextureStatic.GetOrigin(ImageType.spline178_4_collide), ImageType.W2L4Piece9, new Vector2(900 - 979, 325 - 534), 0.625f));
            PhysicalBodies.Add(new Platform(this, 0.135f, new Vector2(534, 979), 0, ObjectStatic.GetVertices(ImageType.spline178_3_collide), TextureStatic.GetOrigin(ImageType.spline178_3_collide), ImageType.W2L4Piece4, new Vector2(352 - 534, 906 - 979), 0.625f));

            // The top and bottom centre verticals go into both `verticals` and PhysicalBodies, so
            // they collide as level geometry and can also be toggled as a group.
            verticals.Add(new Platform(this, 0.1575f, new Vector2(534, 356), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.W2L4Piece1, new Vector2(441 - 534, 326 - 356), 0.625f));
            PhysicalBodies.Add(verticals.Last());
            Platform middleVertical;
            // The middle vertical is not in `verticals`; that list is passed to its constructor
            // instead. This overload takes the list where the others take a scale, so the 0.625
            // scale is set on the next line.
            PhysicalBodies.Add(middleVertical = new Platform(this, 0.1565f, new Vector2(534, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.W2L4Piece2, new Vector2(447 - 534, 539 - 534), verticals));
            middleVertical.scale = 0.625f;
            verticals.Add(new Platform(this, 0.141f, new Vector2(534, 712), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.W2L4Piece3, new Vector2(447 - 534, 722 - 712), 0.625f));
            PhysicalBodies.Add(verticals.Last());

            // The left horizontal uses the "_Cut" collision shape; the right one at 712 uses the
            // full shape.
            horizontals.Add(new Platform(this, 0.068f, new Vector2(356, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide_Cut), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide_Cut), ImageType.W2L4Piece7, new Vector2(332 - 356, 449 - 534), 0.625f));
            PhysicalBodies.Add(horizontals.Last());
            horizontals.Add(new Platform(this, 0.132f, new Vector2(712, 534), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.W2L4Piece8, new Vector2(726 - 712, 448 - 534), 0.625f));
            PhysicalBodies.Add(horizontals.Last());

            // The four corner pieces use quarter-circle collision shapes; the two top corners have
            // no image.
            PhysicalBodies.Add(new Platform(this, 0.2f, new Vector2(89, 89), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_4_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_4_collide), ImageType.Blank, new Vector2(0)));
            PhysicalBodies.Add(new Platform(this, 0.1355f, new Vector2(979, 89), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_collide), ImageType.Blank, new Vector2(0)));
            PhysicalBodies.Add(new Platform(this, 0.137f, new Vector2(89, 979), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_3_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_3_collide), ImageType.W2L4Piece5, new Vector2(196 - 89, 953 - 979), 0.625f));
            PhysicalBodies.Add(new Platform(this, 0.0795f, new Vector2(979, 979), 0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_2_collide), TextureStatic.GetOrigin(ImageType.quarterSqCircle_2_collide), ImageType.W2L4Piece11, new Vector2(907 - 979, 870 - 979), 0.625f));
        }

        public override void AddAdditionalLevelObjects()
        {
            // Overlays sit around 0.57 to 0.95 layer depth and background pieces around 0.10,
            // bracketing the 0.13 to 0.155 depths that the player and trigger regions use.
            LevelObjects.Add(new SingleImageScenery(this, 0.5689845f, ImageType.W2L4Overlay1, new Vector2(307, 574), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.6329875f, ImageType.W2L4Overlay2, new Vector2(783, 564), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.902f, ImageType.W2L4Overlay3, new Vector2(412, 438), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.903f, ImageType.W2L4Overlay4, new Vector2(1036, 438), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.904f, ImageType.W2L4Overlay5, new Vector2(1036, 1059), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.905f, ImageType.W2L4Overlay6, new Vector2(418, 1059), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.W2L4Piece10, new Vector2(728, 928), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.101f, ImageType.W2L4Background1, new Vector2(896, 140), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.102f, ImageType.W2L4Background2, new Vector2(149, 140), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.103f, ImageType.W2L4Background3, new Vector2(149, 914), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.104f, ImageType.W2L4Background4, new Vector2(898, 914), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9501f, ImageType.W2L4Overlay7, new Vector2(554, 553), 0, 1));
            if (!GameWorld.EnableDarkWorlds)
                LevelObjects.Add(new SingleImageScenery(this, 0.123f, ImageType.LinkBaseWhite, new Vector2(899, 905), -0.7f, 0.25f));
            // Centred on (561, 552), the camera's starting point. The third argument is 16 times
            // larger in the dark layout, which slows how the key and gravity follow the hands
            // there.
            clock = new ClockBackground(this, new Vector2(554 + 7, 552), 60f * (GameWorld.EnableDarkWorlds ? 16 : 1), 0.9502f);
            LevelObjects.Add(clock);

            // Unlike the other overrides, the base call comes after the scenery and clock have
            // been added, not first.
            base.AddAdditionalLevelObjects();

            // Each box is a 356-unit square with one quadrant cut out, scaled by 1.5 to a 534
            // square spanning ±267 with a 267 notch. regionBox lacks its bottom-right quadrant,
            // regionBox1 bottom-left, regionBox2 top-right and regionBox3 top-left, so each notch
            // faces the level centre.
            Vector2 scale = new Vector2(1.5f);
            Vertices regionBox = new Vertices(new[] { new Vector2(-178, -178), new Vector2(178, -178), new Vector2(178, 0), new Vector2(0, 0), new Vector2(0, 178), new Vector2(-178, 178) }); regionBox.Scale(ref scale);
            Vertices regionBox1 = new Vertices(new[] { new Vector2(-178, -178), new Vector2(178, -178), new Vector2(178, 178), new Vector2(0, 178), new Vector2(0, 0), new Vector2(-178, 0) }); regionBox1.Scale(ref scale);
            Vertices regionBox2 = new Vertices(new[] { new Vector2(-178, -178), new Vector2(0, -178), new Vector2(0, 0), new Vector2(178, 0), new Vector2(178, 178), new Vector2(-178, 178) }); regionBox2.Scale(ref scale);
            Vertices regionBox3 = new Vertices(new[] { new Vector2(0, -178), new Vector2(178, -178), new Vector2(178, 178), new Vector2(-178, 178), new Vector2(-178, 0), new Vector2(0, 0) }); regionBox3.Scale(ref scale);

            // The four regions are centred on the quadrant centres (267, 267), (801, 267), (267,
            // 801) and (801, 801), offset by the shape's centroid. For regionBox the centroid is
            // (-44.5, -44.5): the missing quadrant has centroid (133.5, 133.5) and a quarter of
            // the area, so -(1/4)/(3/4) × 133.5 = -44.5, giving a position of (222.5, 222.5).
            LevelObjects.Add(new PlayerRetentionRegion(this, regionBox, new Vector2(178, 178) * scale + regionBox.GetCentroid(), new Vector2(178, 178) * scale, 100000, 100000));
            LevelObjects.Add(new PlayerRetentionRegion(this, regionBox1, new Vector2(801, 267) + regionBox1.GetCentroid(), new Vector2(801, 267), 100000, 100000));
            LevelObjects.Add(new PlayerRetentionRegion(this, regionBox2, new Vector2(267, 801) + regionBox2.GetCentroid(), new Vector2(267, 801), 100000, 100000));
            LevelObjects.Add(new PlayerRetentionRegion(this, regionBox3, new Vector2(712 + 89, 712 + 89) + regionBox3.GetCentroid(), new Vector2(712 + 89, 712 + 89), 100000, 100000));

            // Each direction points away from the level centre along its row or column: grid row 1
            // uses (0, -1), row 5 uses (0, 1), column 1 uses (-1, 0) and column 5 uses (1, 0).
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(1.5f, 1), 200, new Vector2(0, -1)));
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(1, 1.5f), 200, new Vector2(-1, 0)));
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(4.5f, 1), 200, new Vector2(0, -1)));
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(5, 1.5f), 200, new Vector2(1, 0)));
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(1.5f, 5), 200, new Vector2(0, 1)));
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(1, 4.5f), 200, new Vector2(-1, 0)));
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box2by1), BoxStatic.FromGridPosition(4.5f, 5), 200, new Vector2(0, 1)));
            LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by2), BoxStatic.FromGridPosition(5, 4.5f), 200, new Vector2(1, 0)));

            // Regions on the left and right edges (x = 178 or 890) and the two at y = 712 pass
            // `horizontals` first. Those on the top and bottom edges pass `verticals` first. The
            // final number is a layer depth drawn from the same values as the player's 0.155 start
            // depth and the inverter's 0.155/0.13.
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(178, 356), horizontals, verticals, 0.155f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(356, 178), verticals, horizontals, 0.569f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(712, 178), verticals, horizontals, 0.633f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(890, 356), horizontals, verticals, 0.155f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(890, 712), horizontals, verticals, 0.14f));

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(712, 890), verticals, horizontals, 0.633f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(356, 890), verticals, horizontals, 0.569f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(178, 712), horizontals, verticals, 0.14f));
            // The two inner regions at (356, 712) and (712, 712) are the only ones given the extra
            // two flags.
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(356, 712), horizontals, verticals, 0.13f, false, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(712, 712), horizontals, verticals, 0.13f, false, true));

            // Centred on the middle vertical at (534, 534). Its two depths, 0.155 and 0.13, match
            // the trigger depths, and it carries two points, one above and one below the centre.
            LevelObjects.Add(inverterRegion = new GravityInverterRegion(this, BoxStatic.Get(BoxType.box1by3), new Vector2(534, 534), new Vector2(534, 534), 0.155f, 0.13f, new Vector2(552, 733), 0.9025f, new Vector2(552, 376), 0.9025f, 0.333f));
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            // Matches the cinematic frame that passes over the spawn.
            PlayerStartPosition = new Vector2(277.9947f, 378.2185f);
            PlayerStartRotation = 0;
        }

        public override void Reset()
        {
            ShadowDisplay.StopThread();

            base.Reset();

            // Starts the player colliding with the horizontals and passing through the verticals
            // at depth 0.155, the same state the 0.155 trigger regions select.
            for (int i = 0; i < horizontals.Count; i++)
                horizontals[i].ResetCollisionWith(GameWorld.player.body);
            for (int i = 0; i < verticals.Count; i++)
                verticals[i].IgnoreCollisionWith(GameWorld.player.body);
            GameWorld.player.LayerDepth = 0.155f;

            // The chain exists only in the normal layout, so its collision filters are set only
            // there, against the player and both balls.
            if (!GameWorld.EnableDarkWorlds)
            {
                chain.IgnoreCollision(GameWorld.player.body);
                chain.IgnoreCollision(ballInverted.body);
                chain.IgnoreCollision(ballNormal.body);
            }

            key.IgnoreCollisionWith(GameWorld.player.body);
            key.IgnoreCollisionWith(ballNormal.body);

            // Null in the dark layout because AddNonStaticBlocks creates this ball only when dark
            // worlds are off.
            if (ballInverted != null)
            {
                key.IgnoreCollisionWith(ballInverted.body);
                ballInverted.IgnoreCollisionWith(ballNormal.body);
                ballInverted.IgnoreCollisionWith(GameWorld.player.body);
            }
            ballNormal.IgnoreCollisionWith(GameWorld.player.body);

            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            // Dark layout only: this branch handles key pickup, ball lethality, key placement on
            // the clock, rotating gravity and starting the clock.
            if (GameWorld.EnableDarkWorlds)
            {
                Vector2 position = GameWorld.player.body.Position;
                // The key cannot be picked up while the player is inside the gravity inverter
                // region, and can be everywhere else.
                if (inverterRegion.IsInsideRegion(ref position))
                {
                    key.CanBePickedUp = false;
                }
                else
                    key.CanBePickedUp = true;

                // Within 356 units of the centre (squared distance under 126736), the ball is
                // harmless unless it and the player give the same answer to ignoring the first
                // horizontal. That means it is lethal only when both are on the same layer set.
                // Beyond that radius it is always lethal.
                if ((GameWorld.player.body.Position - new Vector2(534, 534)).LengthSquared() < 356 * 356)
                {
                    ballNormal.NeverKillPlayer = !
                        (ballNormal.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0]) ==
                        GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(horizontals[0].body.FixtureList[0]));
                }
                else
                {
                    ballNormal.NeverKillPlayer = false;
                }

                if (key.body.Enabled)
                {
                    Vector2 moveToPosition = clock.Center - 0.3f * PerspectiveFinder.GetOffsetVector();

                    // 4.712389 is 3π/2, so the hand angle is turned by a quarter turn plus a small
                    // 0.015 offset. With an hours angle of 0 this gives about 4.727, with cos ≈
                    // 0.015 and sin ≈ -1. The key is then placed about 327 units above the
                    // perspective-shifted clock centre (XNA's Y axis points down).
                    float hourHandAngle = (clock.GetHoursAngle() + 4.712389f + 0.015f) % MathHelper.TwoPi;
                    moveToPosition.X += (float)Math.Cos(hourHandAngle) * 327;
                    moveToPosition.Y += (float)Math.Sin(hourHandAngle) * 327;
                    key.body.Position = moveToPosition;
                    // Adding another 3π/2 gives a total of the hand angle plus π plus 0.015,
                    // wrapped to 2π.
                    key.body.Rotation = (hourHandAngle + 4.712389f) % MathHelper.TwoPi;
                    // Kept a hair above the clock's own depth so it stays layered with the clock.
                    key.LayerDepth = clock.LayerDepth + 0.000001f;
                }

                if (physicsSimulator != null && physicsSimulator.Gravity != null)
                {
                    // Only the second gravity entry is driven: it is a unit vector a quarter turn
                    // past the minute-hand angle, scaled to 1000.
                    physicsSimulator.Gravity[1] = RotationHelper.AngleToVector2(clock.GetMinutesAngle() + MathHelper.PiOver2) * 1000;
                }

                if (GameWorld.player != null)
                {
                    // While the player is being drawn, undrawn or waiting to be drawn, the ball is
                    // kept awake and the clock is not started. Once the player is in any other
                    // state, Start is called every frame.
                    if (GameWorld.player.state == TheBridge.LevelObjects.Mechanics.Enums.PlayerState.BeingDrawn || GameWorld.player.state == TheBridge.LevelObjects.Mechanics.Enums.PlayerState.BeingUndrawn || GameWorld.player.state == TheBridge.LevelObjects.Mechanics.Enums.PlayerState.WaitingToBeDrawn)
                    {
                        ballNormal.body.Awake = true;
                    }
                    else
                    {
                        clock.Start();
                    }
                }
            }
            else
            {
                // Normal layout: any non-key dynamic body with a lower depth than the key and
                // within 200 units moves the key 0.001 below it. Once moved, the key's depth is
                // lower than that body's, so the same body does not trigger it again.
                for (int i = 0; i < DynamicBodies.Count; i++)
                {
                    DynamicBody obj = DynamicBodies[i];
                    if (obj is Key) continue;
                    if (obj.LayerDepth < key.LayerDepth)
                    {
                        if ((obj.body.Position - key.body.Position).LengthSquared() < 200 * 200)
                        {
                            key.LayerDepth = obj.LayerDepth - 0.001f;
                        }
                    }
                }
            }

            base.Update();
        }

        public override void Draw()
        {
            if (!GameWorld.EnableDarkWorlds)
            {
                for (int i = 0; i < DynamicBodies.Count; i++)
                {
                    DynamicBody obj = DynamicBodies[i];
                    if (obj is Key)
                        continue;
                    // The 0.00001 tolerance makes the test also match when the key already sits
                    // 0.00001 below the body, so repeated frames keep the key at that same depth
                    // rather than sinking further. The 30000 squared-distance limit is a radius of
                    // about 173 units.
                    if (obj.LayerDepth - 0.00001f <= key.LayerDepth)
                    {
                        if ((obj.body.Position - key.body.Position).LengthSquared() < 30000f)
                        {
                            key.LayerDepth = obj.LayerDepth - 0.00001f;
                        }
                    }
                }
                // Runs after the depth adjustment so the key's shadow is synced with the depth it
                // has this frame.
                if (key != null && key.shadow != null)
                    key.shadow.TemporarilyDrawSync();
            }

            base.Draw();
        }
    }
}
