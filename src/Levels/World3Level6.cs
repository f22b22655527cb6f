/*
 * Builds and runs one puzzle level. It is a physics world of collision pieces laid out on a
 * 178-unit grid and split into two groups, horizontalBlocks and verticalBlocks, that the player,
 * keys and ball collide with selectively, with trigger, gravity, retention and fall-off regions
 * placed around them. The constructor pauses shadow generation, scripts the opening camera
 * cinematic, then calls AddGoal, AddStaticPlatforms, AddNonStaticBlocks and
 * AddAdditionalLevelObjects in that order, because later steps read the goal, the block lists and
 * the invisible wall that earlier steps create. Reset then applies per-group collision rules.
 * GameWorld.EnableDarkWorlds picks between two layouts: four keys on chains tied to the goal, or a
 * DeathBall that ends the level once Update finds it outside a circle of radius 1602.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Screens;

namespace TheBridge.Levels
{
    class World3Level6 : LevelBase
    {
        /// <summary>
        /// Center of the fall-off circle and of the camera: (1068, 1068), which is grid cell (6, 6)
        /// times 178.
        /// </summary>
        private readonly Vector2 centerPosition;
        /// <summary>
        /// Kept squared so Update can compare against LengthSquared without taking a root; the
        /// constructor takes the root back (1602) for the camera.
        /// </summary>
        private readonly float circleRadiusSquared;
        /// <summary>
        /// Assigned only in the dark-world branch of AddAdditionalLevelObjects, so it stays null
        /// otherwise; Reset and Update test it before use, and the dark-world force block in Update
        /// is guarded by the same flag that creates it.
        /// </summary>
        private DeathBall ball;
        /// <summary>
        /// Created only when dark worlds are enabled; Update turns the ball's collision with it off
        /// and on depending on the ball's X position.
        /// </summary>
        Platform bumpToKeepBallFromRollingOff;
        /// <summary>
        /// Kept as a field, unlike the other chains, because Reset re-applies its collision rules
        /// against both block lists and against toRightCurveBody.
        /// </summary>
        private Chain chainC;
        /// <summary>
        /// Set by AddGoal and read afterwards by every Key and by the dark-world Button, so AddGoal
        /// has to run before AddAdditionalLevelObjects.
        /// </summary>
        private Goal goal;
        List<PhysicalBody> horizontalBlocks;
        /// <summary>
        /// Exists only in dark worlds: a 178 by 1246 box centered at (717, 1068), registered in
        /// verticalBlocks.
        /// </summary>
        Platform invisibleWall;
        /// <summary>
        /// Keys A to D are created only when dark worlds are off; otherwise they stay null, which
        /// is why Reset and Draw check or guard each one.
        /// </summary>
        private Key keyA;
        private Key keyB;
        private Key keyC;
        private Key keyD;
        /// <summary>
        /// Body of the W2L5Piece5 platform, captured right after it is added; Reset makes keyC and
        /// chainC ignore it.
        /// </summary>
        private Body toRightCurveBody;
        List<PhysicalBody> verticalBlocks;

        public World3Level6()
            : base(LevelTitle.World3Level6, 0.0055f, new Vector2(0, 1))
        {
            ShadowDisplay.StopThread(); //don't bother generating shadows yet  

            FarseerPhysics.Settings.MakeBasicPhysics();

            Loader.LoadWhite();

            // 178 * 6 = 1068 on both axes, putting the center on grid cell (6, 6).
            centerPosition = new Vector2(1068, 178 * 6);
            circleRadiusSquared = 2566404; //(178 * 9)^2, radius of death ball region

            // The camera's second argument is sqrt(2566404) = 1602, the same radius Update uses
            // for the ball.
            camera = new GameCamera(centerPosition, (float)Math.Sqrt(circleRadiusSquared));

            // Two scripted camera paths; both end at the player spawn point (1335, 912) and then
            // at the level center (1068, 1068).
            if (!GameWorld.EnableDarkWorlds)
            {
                // Positions are mostly added in pairs; each pair repeats the same point with a
                // different last argument.
                camera.cinematics.Add(new Vector2(1584.2192f, 301.5223f), 0, 2.5f, 0);
                camera.cinematics.Add(new Vector2(1584.2192f, 301.5223f), 0, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(557.0611f, 56.19304f), 0, 2.5f, 1);
                camera.cinematics.Add(new Vector2(557.0611f, 56.19304f), 0, 2.5f, 1);
                camera.cinematics.Add(new Vector2(812.2502f, 2021.045f), 0, 2.5f, 1.75f);
                camera.cinematics.Add(new Vector2(812.2502f, 2021.045f), 0, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(426.243f, 1592.222f), 0, 2.5f, 1);
                camera.cinematics.Add(new Vector2(426.243f, 1592.222f), 0, 2.5f, 1);
                camera.cinematics.Add(new Vector2(801, 870), 0, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(801, 870), 0, 2.5f, 0.75f);
                // Count is read before the next Add, so DoorUnlockFrame is the index of the frame
                // that follows: 10 here, marking the third (801, 870) frame, which sits right by
                // the goal at (801, 860).
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(801, 870), 0, 2.5f, 3.75f);
                camera.cinematics.Add(new Vector2(1335, 912), 0, 2.5f, 1);
                // 178 * 6 = 1068, so the last frame lands on centerPosition, with 0.45 instead of
                // the 2.5 used by every other frame.
                camera.cinematics.Add(new Vector2(1068, 178 * 6), 0, 0.45f, 1.5f);
            }
            else
            {
                // The dark path starts on the DeathBall's spawn point (1255.354, 1753.44) and then
                // moves near the Button at (796, 2029.2).
                camera.cinematics.Add(new Vector2(1255.3540f, 1753.44f), 0, 2.5f, 0);
                camera.cinematics.Add(new Vector2(1255.3540f, 1753.44f), 0, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(801, 2029.2f), 0, 2.5f, 1);
                camera.cinematics.Add(new Vector2(801, 2029.2f), 0, 2.5f, 1);
                camera.cinematics.Add(new Vector2(801, 870), 0, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(801, 870), 0, 2.5f, 0.75f);
                // Six frames have been added at this point, so the marked frame is index 6, again
                // the third (801, 870) frame.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(801, 870), 0, 2.5f, 0.4f);
                camera.cinematics.Add(new Vector2(1335, 912), 0, 2.5f, 1);
                // Same point as centerPosition, written as (1068, 1068) instead of 178 * 6.
                camera.cinematics.Add(new Vector2(1068, 1068), 0, 0.45f, 1.5f);
            }

            // Runs only after every frame has been added, including the one that DoorUnlockFrame
            // refers to.
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundCanyon, 1.4f);

            // Sets PlayerStartPosition before the Reset call below, which resets the camera on the
            // player.
            SetPlayerSpawnPoint();

            AddGoal();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            // Must come after all Add calls, because it reads both block lists, the keys, chainC,
            // toRightCurveBody and the ball to set collision pairs.
            Reset();

            // Music is loaded and started after the level is built; the true argument is passed to
            // SongPlay.
            GameWorld.audioManager.LoadSong("Aftermath", @"Music\Aftermath");
            GameWorld.audioManager.SongPlay("Aftermath", true);

            // Pairs with StopThread at the start of the constructor, so shadows are only generated
            // once every object exists.
            ShadowDisplay.ResumeThread(); //generate shadows      
        }
        public override void AddGoal()
        {
            base.AddGoal();

            // Both branches place the goal at (178 * 4.5 = 801, 860) with the same settings; only
            // the non-dark branch passes the trailing 4, and the dark branch uses the overload
            // without it.
            if (!GameWorld.EnableDarkWorlds)
                LevelObjects.Add((goal = new Goal(
                    this, new Vector2(178 * 4.5f, 860), 0,
                    0.2701f, LevelManager.GetNextLevel(levelTitle),
                    ImageType.DoorwayInverted, false, true, 4)));
            else
                LevelObjects.Add((goal = new Goal(
                    this, new Vector2(178 * 4.5f, 860), 0,
                    0.2701f, LevelManager.GetNextLevel(levelTitle),
                    ImageType.DoorwayInverted, false, true)));
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // Shared index into types and centerOffsets. It only advances on nonzero grid cells,
            // so both arrays must list pieces in the order the loop below visits them.
            int i = 0;
            //at index 'i' follow the relative file path for the asset at 'types[i]'
            ImageType[] types = new ImageType[]
             {
                 //first column of puzzle components
                 ImageType.W2L5Piece25,
                 ImageType.W2L5Piece32,
                 ImageType.W2L5Piece33,
                 ImageType.W2L5Piece34,

                 //second column
                 ImageType.W2L5Piece26,
                 ImageType.W2L5Piece3,
                 ImageType.W2L5Piece27,
                 ImageType.W2L5Piece11,

                 //third column
                 ImageType.W2L5Piece22,
                 ImageType.W2L5Piece21,
                 ImageType.W2L5Piece20,
                 ImageType.W2L5Piece19,
                 ImageType.W2L5Piece28,
                 ImageType.W2L5Piece18,
                 ImageType.W2L5Piece17,
                 ImageType.W2L5Piece16,
                 ImageType.W2L5Piece15,

                 //fourth column
                 ImageType.W2L5Piece4,
                 ImageType.W2L5Piece29,
                 ImageType.W2L5Piece10,
                 ImageType.W2L5Piece30,

                 //fifth column
                 ImageType.W2L5Piece6,
                 ImageType.W2L5Piece7,
                 ImageType.W2L5Piece8,
                 ImageType.W2L5Piece31,
             };

            // Absolute image centers. Each is turned into an offset by subtracting the piece's
            // body position when the Platform is built.
            Vector2[] centerOffsets = new Vector2[]
            {
                //first column of puzzle components
                new Vector2(346, 976.2f),
                new Vector2(443.8f, 892.7f),
                new Vector2(443.85f, 1071.7f),
                new Vector2(443.7f, 1251.7f),

                //second column
                new Vector2(730, 978.95f),
                new Vector2(877, 439),
                new Vector2(891, 980),
                new Vector2(870, 1517),

                //third column
                new Vector2(979, 363.9f),
                new Vector2(979, 537),
                new Vector2(981, 724),
                new Vector2(982, 900.7f),
                new Vector2(1067.65f, 979),
                new Vector2(980, 1254),
                new Vector2(979, 1429.3f),
                new Vector2(979, 1612),
                new Vector2(991.8f, 1824),

                //fourth column
                new Vector2(1270, 444.3f),
                new Vector2(1250, 981.5f),
                new Vector2(1249, 1519),
                new Vector2(1424.95f, 981.5f),

                //fifth column
                new Vector2(1513.5f, 891.2f),
                new Vector2(1516.3f, 1073.6f),
                new Vector2(1515.9f, 1255),
                new Vector2(1786, 984),
            };

            // Both lists are created here and filled below; the trigger and retention regions in
            // AddAdditionalLevelObjects take these same list objects.
            horizontalBlocks = new List<PhysicalBody>();
            verticalBlocks = new List<PhysicalBody>();

            // Indexed [row, column]: a piece goes to (column * 178, row * 178). The integer part
            // of each value holds flags: +3 marks an inverted piece, +2 a 180-degree piece and +1
            // a 90-degree piece. The fraction left over is the Platform's first argument.
            float[,] world = new float[13, 13];

            //make the world here
            world[2, 6] = 0.32f;

            world[3, 5] = 2.29f;
            world[3, 6] = 3.319f;
            world[3, 7] = 0.27f;
            world[4, 6] = 0.3f;

            world[5, 3] = 0.294f;
            world[5, 6] = 1.09f;
            world[5, 9] = 0.2499f;

            world[6, 2] = 2.28f;
            world[6, 3] = 3.293f;
            world[6, 4] = 0.27f;
            world[6, 5] = 0.26f;
            world[6, 6] = 3.25f;
            world[6, 7] = 0.249f;
            world[6, 8] = 2.225f;
            world[6, 9] = 3.2498f;
            world[6, 10] = 0.201f;

            world[7, 3] = 0.292f;
            world[7, 6] = 0.24f;
            world[7, 9] = 0.21f;

            world[8, 6] = 0.239f;

            world[9, 5] = 2.23f;
            world[9, 6] = 3.238f;
            world[9, 7] = 0.21f;

            world[10, 6] = 0.237f;

            // The column index y is the outer loop, so pieces are visited column by column, top to
            // bottom. Cell [6,2] comes first, then [5,3], [6,3], [7,3], which together are the
            // first group of four in types. There are 25 nonzero cells for 25 array entries, and
            // an extra cell without a matching entry would index past the arrays.
            for (int y = 0; y < world.GetLength(0); y++)
            {
                for (int x = 0; x < world.GetLength(1); x++)
                {
                    if (world[x, y] != 0)
                    {
                        bool invertedRotate = false;
                        // Example: 3.319 at [3,6] is over 3, so it is marked inverted and drops to
                        // 0.319; it then fails both later checks. Because this test runs first, a
                        // value of 3.x is never read as 180 plus 90.
                        if (world[x, y] > 3)
                        {
                            invertedRotate = true;
                            world[x, y] -= 3;
                        }

                        // Example: 2.28 at [6,2] is not over 3, but it is over 2, so it becomes a
                        // 180-degree piece with value 0.28.
                        bool rotation180degrees = world[x, y] > 2;
                        if (rotation180degrees)
                        {
                            world[x, y] -= 2;
                        }

                        // Only values from 1 up to 2 reach here, such as 1.09 at [5,6], which
                        // becomes a 90-degree piece with 0.09.
                        bool rotation90degrees = world[x, y] > 1;
                        if (rotation90degrees)
                        {
                            world[x, y] -= 1;
                        }

                        bool isHorizontalPlatform = false;
                        bool isVerticalPlatform = false;
                        if ((x == 6 || x == 3 || x == 9) && !(y == 6 || y == 3 || y == 9))
                        {
                            isHorizontalPlatform = true;
                        }
                        else if ((y == 6 || y == 3 || y == 9) && !(x == 6 || x == 3 || x == 9))
                        {
                            isVerticalPlatform = true;
                        }
                        // Rotation flags pick the "_2" collision shapes; otherwise horizontal
                        // cells and the center take the semip75 shape, and vertical cells take the
                        // quarter circle. Example: [6,2] is horizontal, but its 180 flag selects
                        // semip75_178_2_collide.
                        ImageType pieceType;
                        if (rotation90degrees)
                        {
                            pieceType = ImageType.quarterCircle178_2_collide;
                        }
                        else if (rotation180degrees)
                        {
                            pieceType = ImageType.semip75_178_2_collide;
                        }
                        else if (isHorizontalPlatform || (x == 6 && y == 6))
                        {
                            pieceType = ImageType.semip75_178_collide;
                        }
                        else
                        {
                            pieceType = ImageType.quarterCircle178_collide;
                        }

                        // Example for [6,2]: the position is (356, 1068) and the offset is (346,
                        // 976.2) − (356, 1068) = (−10, −91.8). All five intersection cells carry
                        // the inverted flag, so they still receive a list here: horizontalBlocks
                        // for [6,6] and verticalBlocks for the other four.
                        Platform piece = new Platform(this, world[x, y],
                            new Vector2(y * 178, x * 178),
                            0, ObjectStatic.GetVertices(pieceType), TextureStatic.GetOrigin(pieceType, 0),
                            types[i], centerOffsets[i] - new Vector2(y * 178, x * 178),
                            invertedRotate ? (isHorizontalPlatform || (x == 6 && y == 6) ? horizontalBlocks : verticalBlocks) : null);

                        // 0.78125 is the same scale passed to every straggler platform and scenery
                        // image in this level.
                        piece.scale = 0.78125f;
                        if (isHorizontalPlatform)
                        {
                            horizontalBlocks.Add(piece);
                        }
                        else if (isVerticalPlatform)
                        {
                            verticalBlocks.Add(piece);
                        }

                        // Placed inside the nonzero branch, so empty cells consume no array entry.
                        i++; //move on to the next puzzle piece

                        PhysicalBodies.Add(piece);
                    }
                }
            }

            //stragglers not handled by the above loop:
            PhysicalBodies.Add(new Platform(this, 0.3f,
                            new Vector2(90, 800),
                            0,
                            ObjectStatic.GetVertices(ImageType.halfCircle178_2_collide),
                            TextureStatic.GetOrigin(ImageType.halfCircle178_2_collide, 0), ImageType.W2L5Piece1,
                            new Vector2(86, 713.95f) - new Vector2(90, 800)
                            , 0.78125f));


            // Like the straggler above, this uses the overload whose last argument is the scale.
            // It is added to neither block list, so Reset does not touch its collisions.
            PhysicalBodies.Add(new Platform(this, 0.236f, new Vector2(801, 2047),
                0, ObjectStatic.GetVertices(ImageType.halfCircle178_collide), TextureStatic.GetOrigin(ImageType.halfCircle178_collide, 0),
                ImageType.W2L5Piece13, new Vector2(716, 2051) - new Vector2(801, 2047)
                , 0.78125f));


            // 178 * 8.5 = 1513 on both axes; the offset subtracts that same point from the image
            // center (1427, 1436).
            PhysicalBodies.Add(new Platform(this, 0.209f, new Vector2(178 * 8.5f, 178 * 8.5f),
                0, ObjectStatic.GetVertices(ImageType.quarterCircle178_2_collide), TextureStatic.GetOrigin(ImageType.quarterCircle178_2_collide, 0),
                ImageType.W2L5Piece9, new Vector2(1427, 1436) - new Vector2(178f * 8.5f, 178 * 8.5f)
                , 0.78125f));


            PhysicalBodies.Add(new Platform(this, 0.25f, new Vector2(1513, 623),
                0, ObjectStatic.GetVertices(ImageType.quarterCircle178_collide), TextureStatic.GetOrigin(ImageType.quarterCircle178_collide, 0),
                ImageType.W2L5Piece5, new Vector2(1497.65f, 620) - new Vector2(1513, 623)
                , 0.78125f));
            // Reads the last element straight after the W2L5Piece5 add, so this must stay
            // immediately after it.
            toRightCurveBody = PhysicalBodies[PhysicalBodies.Count - 1].body;


            PhysicalBodies.Add(new Platform(this, 0.295f, new Vector2(534, 622),
                0, ObjectStatic.GetVertices(ImageType.spline178_2_collide), TextureStatic.GetOrigin(ImageType.spline178_2_collide, 0),
                ImageType.W2L5Piece2, new Vector2(533, 617) - new Vector2(534, 622)
                , 0.78125f));


            PhysicalBodies.Add(new Platform(this, 0.26f, new Vector2(623, 1602),
                0, ObjectStatic.GetVertices(ImageType.spline178_collide), TextureStatic.GetOrigin(ImageType.spline178_collide, 0),
                ImageType.W2L5Piece12, new Vector2(622.05f, 1611.9f) - new Vector2(623, 1602)
                , 0.78125f));


            Platform largePiece;
            // The large W2L5Piece23 piece is the only straggler that joins verticalBlocks.
            PhysicalBodies.Add(largePiece = new Platform(this, 0.41f, new Vector2(857, 88),
                0, ObjectStatic.GetVertices(ImageType.semip75_178_2_collide), TextureStatic.GetOrigin(ImageType.semip75_178_2_collide, 0),
                ImageType.W2L5Piece23, new Vector2(839.2f, 87) - new Vector2(857, 88)
                , 0.78125f));
            verticalBlocks.Add(largePiece);


            // The W2L5Piece35 piece is the only straggler that joins horizontalBlocks.
            PhysicalBodies.Add(largePiece = new Platform(this, 0.2f, new Vector2(2047, 856),
                0, ObjectStatic.GetVertices(ImageType.semip75_178_collide), TextureStatic.GetOrigin(ImageType.semip75_178_collide, 0),
                ImageType.W2L5Piece35, new Vector2(2028, 754.7f) - new Vector2(2047, 856)
                , 0.78125f));
            horizontalBlocks.Add(largePiece);


            if (GameWorld.EnableDarkWorlds)
            {
                // The box spans x 628 to 806 and y 445 to 1691 (half-sizes 89 and 89 * 7 = 623
                // around (717, 1068)).
                invisibleWall = new Platform(this, 0, new Vector2(717, 178 * 6), 0, new Vertices(new Vector2[] {
                    new Vector2(-89, -89 * 7), new Vector2(89, -89 * 7), new Vector2(89, 89 * 7), new Vector2(-89, 89 * 7)}),
                    false);
                invisibleWall.body.IgnorePlayerAngleContact = true;//this will simplify the collisions near the SE_E_W_E ETR's left exit
                // Added to verticalBlocks, so Reset makes the player ignore it.
                verticalBlocks.Add(invisibleWall);
                PhysicalBodies.Add(invisibleWall);
                
                // 120-unit-wide quadrilateral whose left edge runs from −20 to 30 and right edge
                // from 0 to 30; the platform at 934.5 mirrors this slope.
                PhysicalBodies.Add(new Platform(this, 0, new Vector2(708, 2048),//W_S_N_S ETR up
                    0, new Vertices(new Vector2[] {

                    new Vector2(60, 0), new Vector2(60, 30), new Vector2(-60, 30), new Vector2(-60, -20)

                    }), true));

                PhysicalBodies.Add(new Platform(this, 0, new Vector2(934.5f, 2048),//W_S_N_S ETR down
                    0, new Vertices(new Vector2[] {

                    new Vector2(60, -20), new Vector2(60, 30), new Vector2(-60, 30), new Vector2(-60, 0)

                    }), true));
            }

            // Placed at (1068 + 178 + 89, 178 * 9.5) = (1335, 1691); the X thresholds in Update
            // sit around 1335.
            if (GameWorld.EnableDarkWorlds)
                PhysicalBodies.Add(bumpToKeepBallFromRollingOff = new Platform(this, 0, new Vector2(1068 + 178 + 89, 178 * 9.5f), 
                    0, RotationHelper.GetCircle(6.5f, 4), false));
        }
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // Scale factor applied to _1by1BlownUp, _4by4 and _4by4BlownUp.
            Vector2 blowUpEveryBox = new Vector2(1.5f);
            
            // 178-unit square; two corners use 89.01 instead of 89.
            Vertices _1by1 = new Vertices(new Vector2[] { new Vector2(-89.0f, -89.0f), new Vector2(89.0f, -89.01f), new Vector2(89.0f, 89.01f), new Vector2(-89.0f, 89.0f) });
            // The same square scaled by 1.5, giving 267 by 267.
            Vertices _1by1BlownUp = new Vertices(new Vector2[] { 
                new Vector2(-89f, -89) * blowUpEveryBox, new Vector2(89f, -89.01f) * blowUpEveryBox, 
                new Vector2(89f, 89.01f) * blowUpEveryBox, new Vector2(-89f, 89) * blowUpEveryBox });
            // 50 wide by 178 tall strip; _3by1 is the same strip turned on its side.
            Vertices _1by3 = new Vertices(new Vector2[] { new Vector2(-25.0f, -89.0f), new Vector2(25.0f, -89.0f), new Vector2(25.0f, 89.0f), new Vector2(-25.0f, 89.0f) });
            Vertices _3by1 = new Vertices(new Vector2[] { new Vector2(-89.0f, -25.0f), new Vector2(89.0f, -25.0f), new Vector2(89.0f, 25.0f), new Vector2(-89.0f, 25.0f) });
            
            // 534 by 178; _6by3 is 178 by 534.
            Vertices _3by6 = new Vertices(new Vector2[] { new Vector2(-267.0f, -89.0f), new Vector2(267f, -89.0f), new Vector2(267, 89.0f), new Vector2(-267.0f, 89.0f) });
            Vertices _6by3 = new Vertices(new Vector2[] { new Vector2(-89.0f, -3.0f * 89f), new Vector2(89f, -267.0f), new Vector2(89, 89.0f * 3.0f), new Vector2(-89.0f, 89.0f * 3f) });
            
            // 1246 * 2 = 2492 wide by 1602 * 2 = 3204 tall.
            Vertices _14by18 = new Vertices(new Vector2[] { new Vector2(-178 * 7, -178 * 9), new Vector2(178 * 7, -178 * 9),
                new Vector2(178 * 7, 178 * 9), new Vector2(-178 * 7, 178 * 9) });

            // L shape made of three 178 squares with the +X/+Y quadrant missing. Scale changes it
            // in place, so each later GetCentroid sees the scaled shape: (−89/3, −89/3) * 1.5 =
            // (−44.5, −44.5).
            Vertices _4by4 = new Vertices(new Vector2[] { new Vector2(-178, -178), new Vector2(178, -178),
                new Vector2(178, 0), new Vector2(0, 0), new Vector2(0, 178), new Vector2(-178, 178) });
            _4by4.Scale(ref blowUpEveryBox);

            // L shape missing the +X/−Y quadrant; its scaled centroid is (−44.5, 44.5).
            Vertices _4by4BlownUp = new Vertices(new Vector2[] { new Vector2(-178, -178), new Vector2(0, -178),
                new Vector2(0, 0), new Vector2(178, 0), new Vector2(178, 178), new Vector2(-178, 178) });
            _4by4BlownUp.Scale(ref blowUpEveryBox);

            Vertices _6by6 = new Vertices(new Vector2[] { new Vector2(-267.0f, -267.0f), new Vector2(267f, -267.01f), 
                new Vector2(267, 267.01f), new Vector2(-267.0f, 267.0f) });
            
            // Four-vertex outline whose bottom edge runs only from x = 0 to 178.
            Vertices _4by2 = new Vertices(new Vector2[] { new Vector2(-178, -89), new Vector2(178, -89),
                new Vector2(178, 89), new Vector2(0, 89) });
            
            // 178 wide by 890 tall (178 * 2.5 each side of center).
            Vertices _2by10 = new Vertices(new Vector2[] { new Vector2(-89, -178 * 2.5f), new Vector2(89, -178 * 2.5f),
                new Vector2(89, 178 * 2.5f), new Vector2(-89, 178 * 2.5f) });

            Vertices bigSPiece = new Vertices(new Vector2[] { new Vector2(178, 0), new Vector2(0, 178), 
                new Vector2(178, 178 * 2), new Vector2(178 * 4, 178 * 2), new Vector2(178 * 4, -178 * 3), 
                new Vector2(178, -178 * 3) });
            // The S and Z outlines are not centered on their vertex origin, so their centroids are
            // computed here and folded into the region positions further down.
            Vector2 bigSPieceCenterOfMass = bigSPiece.GetCentroid();

            Vertices bigZPiece = new Vertices(new Vector2[] { new Vector2(0, 178), new Vector2(-178, 0),
                new Vector2(-178 * 2, 178), new Vector2(-178 * 2, 178 * 4), new Vector2(178 * 3, 178 * 4),
                new Vector2(178 * 3, 178) });
            Vector2 bigZPieceCenterOfMass = bigZPiece.GetCentroid();

            

            // 2670-unit square (15 grid cells) used as the tile for the fall-off regions.
            Vertices LevelEdges = new Vertices(new Vector2[] {
                new Vector2(-178 * 7.5f, -178 * 7.5f), new Vector2(178 * 7.5f, -178 * 7.5f),
                new Vector2(178 * 7.5f, 178 * 7.5f), new Vector2(-178 * 7.5f, 178 * 7.5f) });


            //middle puzzle
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1455.26f, 890),
                horizontalBlocks, verticalBlocks, 0.23f, false, true));
            // Every trigger region receives both block lists. The thin vertical _1by3 strips pass
            // horizontalBlocks first, and the flat _3by1 strips pass verticalBlocks first. Strips
            // at the same Y sit side by side, 50 to about 72 units apart, such as 1455.26, 1405.26
            // and 1332.96.
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1405.26f, 890),
                horizontalBlocks, verticalBlocks, 0.71f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1332.9601f, 890),
                horizontalBlocks, verticalBlocks, 0.81f, false, true));


            // For strips at X 768.96, 831.26 and 872.2, the first flag is !EnableDarkWorlds, so it
            // flips with the mode; in dark worlds they sit by the invisible wall's 628 to 806
            // span.
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(831.26f, 890),
                horizontalBlocks, verticalBlocks, 0.81f, !GameWorld.EnableDarkWorlds, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(768.96f, 890),
                horizontalBlocks, verticalBlocks, 0.291f, !GameWorld.EnableDarkWorlds, true));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1326.1f, 1246),
                horizontalBlocks, verticalBlocks, 0.201f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1267.36f, 1246),
                horizontalBlocks, verticalBlocks, 0.745f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(831.26f, 1246),
                horizontalBlocks, verticalBlocks, 0.745f, !GameWorld.EnableDarkWorlds, true));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(768.96f, 1246),
                horizontalBlocks, verticalBlocks, 0.259f, !GameWorld.EnableDarkWorlds, true));


            // Calls that omit the trailing flags use the constructor's shorter overload.
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1365.26f, 712),
                horizontalBlocks, verticalBlocks, 0.26f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1302.9601f, 712),
                horizontalBlocks, verticalBlocks, 0.089f, false, true));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(768.96f, 712),
                horizontalBlocks, verticalBlocks, 0.089f, true));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(1326.1f, 1424),
                horizontalBlocks, verticalBlocks, 0.237f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(872.2f, 1424),
                horizontalBlocks, verticalBlocks, 0.237f, !GameWorld.EnableDarkWorlds, true));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(818.8f, 1424),
                horizontalBlocks, verticalBlocks, 0.281f, true));


            // The 890-tall regions sit at (1424, 0), (1780, 356) and (1780, 1780), all outside the
            // central cross of grid lines.
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _2by10, new Vector2(1424, 0),
                horizontalBlocks, verticalBlocks, 0.315f));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(712, 356),
                horizontalBlocks, verticalBlocks, 0.315f));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(178, 1246),
                horizontalBlocks, verticalBlocks, 0.259f));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(0, 1157),
                horizontalBlocks, verticalBlocks, 0.315f));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(1424, 1780),
                horizontalBlocks, verticalBlocks, 0.21f));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(178, 890),
                horizontalBlocks, verticalBlocks, 0.391f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(397.25998f, 890),
                horizontalBlocks, verticalBlocks, 0.291f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by3, new Vector2(347.25998f, 890),
                horizontalBlocks, verticalBlocks, 0.391f, false, true));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(712, 1780),
                horizontalBlocks, verticalBlocks, 0.21f));


            // From here the _3by1 strips reverse the argument order, passing verticalBlocks first.
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(1246, 783.26f),
                verticalBlocks, horizontalBlocks, 0.09f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(1246, 731.96f),
                verticalBlocks, horizontalBlocks, 0.78f, false, true));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(890, 850.26f),
                verticalBlocks, horizontalBlocks, 0.249f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(890, 799.96f),
                verticalBlocks, horizontalBlocks, 0.8f, false, true));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(1246, 1365.26f),
                verticalBlocks, horizontalBlocks, 0.715f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(1246, 1302.9601f),
                verticalBlocks, horizontalBlocks, 0.09f, false, true));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(890, 1365.26f),
                verticalBlocks, horizontalBlocks, 0.77f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(890, 1302.9601f),
                verticalBlocks, horizontalBlocks, 0.249f, false, true));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(1424, 831.26f),
                verticalBlocks, horizontalBlocks, 0.75f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(1424, 768.96f),
                verticalBlocks, horizontalBlocks, 0.26f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(712, 811.26f),
                verticalBlocks, horizontalBlocks, 0.78f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(1424, 1365.26f),
                verticalBlocks, horizontalBlocks, 0.75f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(712, 1365.26f),
                verticalBlocks, horizontalBlocks, 0.74f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(712, 1302.9601f),
                verticalBlocks, horizontalBlocks, 0.78f, false, true));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _2by10, new Vector2(1780, 356),
                verticalBlocks, horizontalBlocks, 0.705f));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(356, 1424),
                verticalBlocks, horizontalBlocks, 0.8f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(356, 1602),
                verticalBlocks, horizontalBlocks, 0.5f));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(1246, 1958),
                verticalBlocks, horizontalBlocks, 0.715f));
            
            
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _2by10, new Vector2(1780, 1780),
                verticalBlocks, horizontalBlocks, 0.705f));

            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(178, 712),
                verticalBlocks, horizontalBlocks, 0.5f));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(356, 772),
                verticalBlocks, horizontalBlocks, 0.5f, false, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _3by1, new Vector2(356, 886.26f),
                verticalBlocks, horizontalBlocks, 0.8f, false, true));


            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(890, 1958),
                verticalBlocks, horizontalBlocks, 0.77f));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, _1by1, new Vector2(712, 1958),
                verticalBlocks, horizontalBlocks, 0.24f));

            // Uses the shared BoxStatic 1-by-1 outline rather than the local _1by1.
            this.LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(436.6f, -66),
                horizontalBlocks, verticalBlocks, 0.78f));

            // Each range spans 3π/5 (108°). ArcOpening is centered on π/2 and 3π/2: 0.6283185 =
            // π/5 to 4π/5, and 6π/5 to 9π/5.
            AngleRange ArcOpening = new AngleRange();
            AngleRange ArcOpening2 = new AngleRange();
            ArcOpening.Add(0.6283185f, 2.5132742f);
            ArcOpening.Add(3.769911f, 5.6548667f);

            // The same widths turned by π/2, centered on π and 2π; the second range runs past 2π
            // to 23π/10.
            ArcOpening2.Add(2.1991148f, 4.0840707f);
            ArcOpening2.Add(5.340708f, 7.225663f);


            // Five gravity inverter regions sit at the center (1068, 1068) and three cells out on
            // each axis. Only the center uses the wide _3by6 shape with ArcOpening2; the other
            // four use the tall _6by3 shape with ArcOpening.
            this.LevelObjects.Add(new GravityInverterRegion(this, _3by6, new Vector2(178, 178) * 6f, new Vector2(178, 178) * 6,
                0.249f, 0.09f, ArcOpening2, new Vector2(922, 1124), 0.773f, new Vector2(1235, 1124), 0.751f, 0.45f));


            this.LevelObjects.Add(new GravityInverterRegion(this, _6by3, new Vector2(178 * 6, 178 * 3), new Vector2(178 * 6, 178 * 3),
                0.295f, 0.089f, ArcOpening, new Vector2(1087, 429), 0.9505f, new Vector2(1087, 724), 0.9505f, 0.45f));
            

            this.LevelObjects.Add(new GravityInverterRegion(this, _6by3, new Vector2(178 * 6, 178 * 9), new Vector2(178 * 6, 178 * 9),
                0.237f, 0.21f, ArcOpening, new Vector2(1088, 1490), 0.951f, new Vector2(1088, 1786), 0.9505f, 0.45f));


            this.LevelObjects.Add(new GravityInverterRegion(this, _6by3, new Vector2(178 * 3, 178 * 6), new Vector2(178 * 3, 178 * 6),
                0.291f, 0.259f, ArcOpening, new Vector2(549, 958), 0.951f, new Vector2(549, 1253), 0.951f, 0.45f));


            this.LevelObjects.Add(new GravityInverterRegion(this, _6by3, new Vector2(178 * 9, 178 * 6), new Vector2(178 * 9, 178 * 6),
                0.23f, 0.201f, ArcOpening, new Vector2(1622, 958), 0.9515f, new Vector2(1622, 1253), 0.9515f, 0.45f));
            
            
            // Positioned at (−979, 1691) with the point (267, 801); like most retention regions
            // here it passes 267 (178 * 1.5) and π/2. Only some calls supply a block list.
            this.LevelObjects.Add(new PlayerRetentionRegion(this, _14by18, 
                new Vector2(-979, 178 * 9.5f), new Vector2(178 * 1.5f, 178 * 4.5f), 
                178 * 1.5f, (float)Math.PI / 2, horizontalBlocks, true));

            // Anchor plus centroid: (267, 801) + (−44.5, −44.5) = (222.5, 756.5). The second point
            // is the bare anchor, and this one passes 10000 instead of 267.
            this.LevelObjects.Add(new PlayerRetentionRegion(this, _4by4, 
                new Vector2(1.5f * 178, 4.5f * 178) + _4by4.GetCentroid(), new Vector2(178 * 1.5f, 178 * 4.5f), 
                10000, (float)Math.PI / 2, true));
            
            
            this.LevelObjects.Add(new PlayerRetentionRegion(
                this, BoxStatic.Get(BoxType.box8by6), BoxStatic.FromGridPosition(4.5f, 13.5f),
                BoxStatic.FromGridPosition(4.5f, 10.5f), 178 * 1.5f, (float)Math.PI / 2, true));


            // Same pattern: (801, 1869) + (−44.5, 44.5) = (756.5, 1913.5).
            this.LevelObjects.Add(new PlayerRetentionRegion(this, _4by4BlownUp, 
                new Vector2(801, 1869) + _4by4BlownUp.GetCentroid(), new Vector2(801, 1869), 
                10000, (float)Math.PI / 2, true));

            this.LevelObjects.Add(new PlayerRetentionRegion(this, _6by6, 
                new Vector2(178 * 9, 178 * 3), new Vector2(178 * 7.5f, 178 * 4.5f),
                178 * 1.5f, (float)Math.PI / 2, true));

            this.LevelObjects.Add(new PlayerRetentionRegion(this, _6by6, 
                new Vector2(178 * 9, 178 * 9), new Vector2(178 * 7.5f, 178 * 7.5f),
                178 * 1.5f, (float)Math.PI / 2, true));

            this.LevelObjects.Add(new PlayerRetentionRegion(this, _1by1BlownUp, 
                new Vector2(667.5f, 1468.5f), new Vector2(178 * 4.5f, 178 * 7.5f),
                10000, (float)Math.PI / 2));

            this.LevelObjects.Add(new PlayerRetentionRegion(this, _1by1BlownUp, 
                new Vector2(667.5f, 667.5f), new Vector2(178 * 4.5f, 178 * 4.5f),
                10000, (float)Math.PI / 2));


            // Subtracting the S centroid's Y, then adding 33, offsets the shape from −267; X is
            // set directly to 1047.
            float xx = 1047, yy = -267 - bigSPieceCenterOfMass.Y + 33;
            this.LevelObjects.Add(new PlayerRetentionRegion(this, bigSPiece, 
                new Vector2(xx, yy), new Vector2(178 * 4.5f, 178 * 1.5f),
                178f * 1.5f, (float)Math.PI / 2, verticalBlocks, true));

            // Here the Z centroid is folded into X instead, and the angle is 0.8 rather than π/2.
            this.LevelObjects.Add(new PlayerRetentionRegion(this, bigZPiece, new Vector2(2225 + bigZPieceCenterOfMass.X, 1046),
                new Vector2(178 * 10.5f, 178 * 4.5f), 178 * 1.5f, 0.8f, horizontalBlocks, true));


            this.LevelObjects.Add(new PlayerRetentionRegion(this, BoxStatic.Get(BoxType.box3by6), 
                new Vector2(178 * 12, 178 * 4f), new Vector2(178 * 7.5f, 178 * 4.5f), 
                178 * 1.5f, (float)Math.PI / 2, verticalBlocks, true));


            // Grid indices of the outer tiles. Centers at −9, 6 and 21 cells, each ±7.5 cells
            // wide, meet exactly at −1.5 and 13.5.
            float __top__ = -9, __bottom__ = 21;

            // Eight tiles form a ring around the square from −267 to 2403, leaving out the middle
            // tile at (6, 6).
            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * 6, 178 * __top__)));
            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * 6, 178 * __bottom__)));

            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * __top__, 178 * 6)));
            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * __bottom__, 178 * 6)));

            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * __top__, 178 * __top__)));
            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * __bottom__, 178 * __bottom__)));
            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * __top__, 178 * __bottom__)));
            this.LevelObjects.Add(new FallToInfinityRegion(this, LevelEdges, new Vector2(178 * __bottom__, 178 * __top__)));

            // Dark-world only: three slow-down regions. The last reuses _4by4 at the same point as
            // the retention region above.
            if (GameWorld.EnableDarkWorlds)
            {

                this.LevelObjects.Add(new NonPlayerSlowDownRegion(this, _4by2, new Vector2(841, 167), 120.0f));

                this.LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box3by1p5), new Vector2(178 * 4.5f, 178 * 11.125f), 120.0f, new Vector2(0, 1)));

                this.LevelObjects.Add(new NonPlayerSlowDownRegion(this, _4by4, new Vector2(178 * 1.5f, 178 * 4.5f) + _4by4.GetCentroid(), 120.0f));
            }

            // Each key gets a Chain with ETR checking turned off; keys D, B and C also ignore
            // ETRs, but keyA does not.
            if (!GameWorld.EnableDarkWorlds)
            {
                this.DynamicBodies.Add(keyD = new Key(this, 0.48f, goal, BoxStatic.FromGridPosition(1.1f, 10.2f), -1.5667703f,
                    GravityPlane.Normal, true, false, true));
                // keyD, keyC and keyA are drawn a quarter of the perspective offset away; keyB is
                // drawn with no offset.
                keyD.drawOffset = PerspectiveFinder.GetOffsetVector() * 0.25f;
                keyD.IgnoreETRs = true;
                Chain chainD;
                this.LevelObjects.Add(chainD = new Chain(this, keyD, BoxStatic.FromGridPosition(2.5f, 10.2f) + new Vector2(-18, 0)));
                chainD.EnableETRChecking = false;


                this.DynamicBodies.Add(keyB = new Key(this, 0.769f, goal, BoxStatic.FromGridPosition(4.45f, 10.25f), -1.5667703f,
                    GravityPlane.Normal, false, false, true));
                keyB.drawOffset = Vector2.Zero;
                keyB.IgnoreETRs = true;
                Chain chainB;
                this.LevelObjects.Add(chainB = new Chain(this, keyB, BoxStatic.FromGridPosition(5.0f, 11.25f) + new Vector2(-5, -11), 0.45f));
                chainB.EnableETRChecking = false;


                this.DynamicBodies.Add(keyC = new Key(this, 0.77f, goal, BoxStatic.FromGridPosition(3, -1), -1.5667703f,
                    GravityPlane.Normal, false, false, true));
                keyC.drawOffset = PerspectiveFinder.GetOffsetVector() * 0.25f;
                keyC.IgnoreETRs = true;
                // The chain anchor (612, −43) is beside the LinkBase scenery at (614, −39) added
                // further down.
                this.LevelObjects.Add(chainC = new Chain(this, keyC, new Vector2(612, -43)));
                chainC.EnableETRChecking = false;


                this.DynamicBodies.Add(keyA = new Key(this, 0.31f, goal, BoxStatic.FromGridPosition(10, 2), -1.5667703f,
                    GravityPlane.Normal, true, false, true));
                keyA.drawOffset = PerspectiveFinder.GetOffsetVector() * 0.25f;
                Chain chainA;
                this.LevelObjects.Add(chainA = new Chain(this, keyA, BoxStatic.FromGridPosition(8.9f, 3.1f) + new Vector2(10, -10)));
                chainA.EnableETRChecking = false;
            }
            else
            {
                // Angles the teleport accepts, plus a discard range of 135° to 225° built from
                // degrees.
                AngleRange acceptableAngles = new AngleRange();
                acceptableAngles.Add(3.7306414f, 5.6941366f);

                AngleRange discardAngles = new AngleRange();
                discardAngles.Add((float)Math.PI * 135f / 180f, (float)Math.PI * 225.0f / 180.0f);

                // Sends from the cell at (178 * 5, 178 * 3) = (890, 534) to (918.066, 1893.382).
                this.LevelObjects.Add(new QuickTeleportRegion(this, _1by1, new Vector2(178 * 5, 178 * 3), new Vector2(918.066f, 1893.382f), 40f,
                    acceptableAngles, discardAngles));



                // Spawns at the same point as the first dark-world cinematic frame.
                this.DynamicBodies.Add(ball = new DeathBall(this, 0.21f, new Vector2(1255.354f, 1753.44f), -0.1570772f, GravityPlane.Normal, true));
                
                // Re-enables collision in both directions for every fixture pair of the ball and
                // invisible wall. It needs invisibleWall, so AddStaticPlatforms has to run first,
                // and Reset later runs its verticalBlocks rules over this wall too.
                foreach (Fixture f in ball.body.FixtureList)
                {
                    foreach (Fixture ff in invisibleWall.body.FixtureList)
                    {
                        f.CollisionFilter.RestoreCollisionWith(ff);
                        ff.CollisionFilter.RestoreCollisionWith(f);
                    }
                }

                // The button's single delegate acts on the goal's first lock, so it relies on the
                // dark-world Goal built in AddGoal.
                LevelObjects.Add(new Button(this, 0.2361f, new LevelActionDelegates.ILevelActionDelegate[] {
                    new LevelActionDelegates.GoalLockingDelegate(goal.GoalLocks[0]) },
                    new Vector2(796, 2029.2f), 0, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle));
                
                LevelObjects.Add(new SingleImageScenery(this, 0.952f, ImageType.KeyBlock, new Vector2(824, 2151), 0, 0.25f));
            }
            
            //puzzle picture

            LevelObjects.Add(new SingleImageScenery(this, 0.045f,
                ImageType.W2L5Background1, new Vector2(794, 1794), 0, 0.78125f));
            // All puzzle images use the 0.78125 scale of the platforms. Only W2L5Background4
            // receives a block list (horizontalBlocks).
            LevelObjects.Add(new SingleImageScenery(this, 0.045f,
                ImageType.W2L5Background2, new Vector2(1704, 1476), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.26001f,
                ImageType.W2L5Background3, new Vector2(279, 1491.35f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.91f,
                ImageType.W2L5Background4, new Vector2(1068, 1005), 0, horizontalBlocks, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.95f,
                ImageType.W2L5Overlay1, new Vector2(857.85f, 375.5f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.5f,
                ImageType.W2L5Overlay2, new Vector2(1083.85f, 878.8f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9503f,
                ImageType.W2L5Overlay4, new Vector2(1081.5f, 1607), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7408902f,
                ImageType.W2L5Overlay5, new Vector2(1084, 1301.4f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9505f,
                ImageType.W2L5Overlay6, new Vector2(528, 1111), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7906925f,
                ImageType.W2L5Overlay8, new Vector2(889.95f, 535.2f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7033885f,
                ImageType.W2L5Overlay10, new Vector2(2002, 922), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7114888f,
                ImageType.W2L5Overlay11, new Vector2(1470.5f, 1534.3f), 0, 0.78125f));


            LevelObjects.Add(new SingleImageScenery(this, 0.9511f,
                ImageType.W2L5Overlay12, new Vector2(1643.45f, 1080.5f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7701916f,
                ImageType.W2L5Overlay13, new Vector2(1453.2f, 514), 0, 0.78125f));
            
            
            LevelObjects.Add(new SingleImageScenery(this, 0.7702916f,
                ImageType.W2L5Overlay9A, new Vector2(728, 1105), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7713016f,
                ImageType.W2L5Overlay9B, new Vector2(907.65f, 1105), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7518107f,
                ImageType.W2L5Overlay9C, new Vector2(1087.9f, 1105), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7503206f,
                ImageType.W2L5Overlay9D, new Vector2(1270.1f, 1105), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7253295f,
                ImageType.W2L5Overlay9E, new Vector2(1428.5f, 1105), 0, 0.78125f));
            

            LevelObjects.Add(new SingleImageScenery(this, 0.7810921f,
                ImageType.W2L5Overlay7A, new Vector2(365.65f, 1107.15f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.8035f,
                ImageType.W2L5Overlay7B, new Vector2(83.5f, 1035.05f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9756012f,
                ImageType.W2L5Overlay7C, new Vector2(105, 612.4f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7970928f,
                ImageType.W2L5Overlay7D, new Vector2(578.55f, 612.4f), 0, 0.78125f));

            
            LevelObjects.Add(new SingleImageScenery(this, 0.7601911f,
                ImageType.W2L5Overlay3A, new Vector2(618.5f, 1645.35f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.95021f,
                ImageType.W2L5Overlay3B, new Vector2(611.8f, 2083.5f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.950220f,
                ImageType.W2L5Overlay3C, new Vector2(1003.2f, 2056), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.7317198f,
                ImageType.W2L5Overlay3D, new Vector2(895, 1639.25f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9513f,
                ImageType.W2L5Overlay14, new Vector2(238, 1920), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9514f,
                ImageType.W2L5Overlay15, new Vector2(281.7f, 303), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9515f,
                ImageType.W2L5Overlay16, new Vector2(473.3f, 1458.15f), 0, 0.78125f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9516f,
                ImageType.W2L5Overlay17, new Vector2(1440.25f, 1465.9f), 0, 0.78125f));

            // Chain base images are drawn only in the mode that has keys and chains.
            if (!GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(new SingleImageScenery(this, 0.415f,
                    ImageType.LinkBase, new Vector2(614, -39),
                    (float)(-(float)Math.PI * 0.235f), 0.25f));
                LevelObjects.Add(new SingleImageScenery(this, 0.238f,
                    ImageType.LinkBase, new Vector2(888, 1998),
                    (float)(-(float)Math.PI * 0.25f), 0.25f));
                LevelObjects.Add(new SingleImageScenery(this, 0.263f,
                    ImageType.LinkBaseWhite, new Vector2(425, 1829),
                    (float)(-Math.PI / 2), 0.25f));
                LevelObjects.Add(new SingleImageScenery(this, 0.26f,
                    ImageType.LinkBaseWhite, new Vector2(1606, 548),
                    (float)(Math.PI / 4), 0.25f));
            }

            // Four angle-bounding regions, each with one bound left at a float extreme: this one
            // keeps 5.58 as its lower bound, with no upper limit. Here, and in the third region,
            // the range is given start > end.
            AngleRange arcLength = new AngleRange();
            arcLength.Add((float)(3 * Math.PI / 2), (float)(Math.PI / 2));
            LevelObjects.Add(new AngleBoundingRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(2296, 613),
                arcLength, 5.58f, Single.MaxValue));

            arcLength = new AngleRange();
            arcLength.Add((float)(Math.PI / 2), (float)(3 * Math.PI / 2));
            // The 15-by-15 box at (3225, −651) takes only an upper bound of 2.46.
            LevelObjects.Add(new AngleBoundingRegion(this, BoxStatic.Get(BoxType.box15by15), new Vector2(3225, -651),
                arcLength, Single.MinValue, 2.46f));

            arcLength = new AngleRange();
            arcLength.Add((float)(Math.PI), (float)(0));
            LevelObjects.Add(new AngleBoundingRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(582, -138),
                arcLength, 4.17f, Single.MaxValue));

            arcLength = new AngleRange();
            arcLength.Add((float)(0), (float)(Math.PI));
            LevelObjects.Add(new AngleBoundingRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(433, 0),
                arcLength, Single.MinValue, 1.4f));
        }

        /// <summary>
        /// The spawn point (1335, 912) is the same point as the next-to-last frame of both
        /// cinematics.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            PlayerStartPosition = new Vector2(1335, 912);
            PlayerStartRotation = 0;
        }

        /// <summary>
        /// Shadow generation is paused for the whole reset and resumed at the end, as in the
        /// constructor.
        /// </summary>
        public override void Reset()
        {
            ShadowDisplay.StopThread();

            base.Reset();

            camera.HubCamera = false;
            // Reads GameWorld.player, so the player has to exist before any Reset, including the
            // one in the constructor.
            camera.Reset(GameWorld.player);

            // The player starts inside entry 9 (3 * 3) of the shared
            // EscherianTriggerRegion.AllRegions list, so it depends on the order regions are
            // registered there.
            GameWorld.player.ContainingETR = EscherianTriggerRegion.AllRegions[3 * 3];

            // horizontalBlocks collide with the ball and player and ignore keys B, C and D plus
            // chainC; keyA is not touched. Each null check covers an object that only one mode
            // creates.
            for (int i = 0; i < horizontalBlocks.Count; i++)
            {
                PhysicalBody pb = horizontalBlocks[i];

                if (ball != null)
                    pb.ResetCollisionWith(ball.body);

                if (keyB != null)
                    pb.IgnoreCollisionWith(keyB.body);

                if (keyC != null)
                {
                    pb.IgnoreCollisionWith(keyC.body);
                    chainC.IgnoreCollision(pb.body);
                }

                if (keyD != null)
                    pb.IgnoreCollisionWith(keyD.body);

                pb.ResetCollisionWith(GameWorld.player.body);

            }

            // The exact opposite of the loop above: vertical pieces ignore the ball and the player
            // and collide with keys B, C and D plus chainC.
            for (int i = 0; i < verticalBlocks.Count; i++)
            {
                PhysicalBody pb = verticalBlocks[i];

                if (ball != null)
                    pb.IgnoreCollisionWith(ball.body);

                if (keyB != null)
                    pb.ResetCollisionWith(keyB.body);

                if (keyC != null)
                {
                    pb.ResetCollisionWith(keyC.body);
                    chainC.ResetCollision(pb.body);
                }

                if (keyD != null)
                    pb.ResetCollisionWith(keyD.body);

                pb.IgnoreCollisionWith(GameWorld.player.body);
            }

            // The ball and every key ignore the player on every reset.
            if (ball != null)
                ball.IgnoreCollisionWith(GameWorld.player.body);

            if (keyA != null)
                keyA.IgnoreCollisionWith(GameWorld.player.body);
            if (keyB != null)
                keyB.IgnoreCollisionWith(GameWorld.player.body);
            if (keyC != null)
            {
                keyC.IgnoreCollisionWith(GameWorld.player.body); 
                // keyC and its chain also skip the W2L5Piece5 platform, whichever list rule
                // applies.
                keyC.IgnoreCollisionWith(toRightCurveBody);
                chainC.IgnoreCollision(toRightCurveBody);
            }
            if (keyD != null)
                keyD.IgnoreCollisionWith(GameWorld.player.body);
            
            // Integer arithmetic: 89 * 7 = 623, and 623 / 89 = 7 exactly.
            GameWorld.player.positionalOffset = 89 * 7 / 89;

            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            base.Update();
            
            // Fall-off is not checked while time backtracking runs or while the player is entering
            // a doorway.
            if (ball != null)//might be null if easy arrow mode activated
            {
                if (!TimeBacktracker.IsActive() && GameWorld.player.state != PlayerState.EnteringDoorway)
                {
                    // Example: ball at (2700, 1068) gives 1632² = 2663424 ≥ 2566404, so the level
                    // ends. The test repeats every Update while the ball stays outside.
                    if ((ball.body.Position - centerPosition).LengthSquared() >= circleRadiusSquared)
                    {
                        LevelOverScreen.Scenerio = LevelResetScenerio.DeathBallFallOff;
                        GameWorld.screens.Add(new LevelOverScreen());
                    }
                }
            }

            if (ball != null)
            {
                // Hysteresis: the bump is ignored above X 1389.9276 and restored below 1291.0201;
                // between these values the previous setting is kept.
                if (ball.body.Position.X > 1389.9276f)
                    ball.IgnoreCollisionWith(bumpToKeepBallFromRollingOff.body);
                else if (ball.body.Position.X < 1291.0201f)
                    ball.ResetCollisionWith(bumpToKeepBallFromRollingOff.body);
            }


            //darkworld ball bouncing off platforms

            if (GameWorld.EnableDarkWorlds)
            {
                // While not backtracking, a force of (−7, 9) × 10⁶ is applied each Update when the
                // ball is at X < −140 and Y < 1055. A force of (−9, 7) × 10⁶ is applied in the two
                // lower zones.
                if (!TimeBacktracker.IsActive())
                {
                    if (ball.body.Position.X < -140f && ball.body.Position.Y < 1055f)
                        ball.body.ApplyForce(new Vector2(-7f, 9f) * 1000000f);
                    else if ((ball.body.Position.X < 1125f && ball.body.Position.Y > 2140f) ||
                        (ball.body.Position.X > 1030f && ball.body.Position.X < 1600f &&
                            ball.body.Position.Y > 1830f))
                        ball.body.ApplyForce(new Vector2(-9f, 7f) * 1000000f);
                }
            }
        }

        /// <summary>
        /// Hacky, temporary draw sync method to make key shadows draw during clock backtracking
        /// </summary>
        public override void Draw()
        {
            // keyB and keyD exist only when dark worlds are off, so the same test guards them; the
            // sync runs before base.Draw.
            if (!GameWorld.EnableDarkWorlds)
            {
                keyB.shadow.TemporarilyDrawSync();
                keyD.shadow.TemporarilyDrawSync();
            }

            base.Draw();
        }
    }
}
