/*
 * Builds one level and drives its per-frame logic. The constructor pauses the shadow thread, sets
 * up the camera and an intro cinematic, then builds the level in order: goal, spawn point, static
 * platforms, the moving block, then scenery and the key. It then calls Reset, starts the music and
 * resumes the shadow thread. The goal must exist before the key, because the key is built with a
 * reference to it. Each Update pushes the vertical sliding block toward the player's floor and
 * swaps the draw depths of the player and key relative to the block. Dark-world mode also lets the
 * key, carried near the player, move the block.
 */
using System;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects;
using FarseerPhysics.Dynamics;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;
using TheBridge.GameElements;
using TheBridge.Audio.Enums;
using TheBridge.Audio;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using FarseerPhysics.Common;
using TheBridge.LevelObjects.Platforms.Standard;
using Microsoft.Xna.Framework.Input;
using TheBridge.Levels.Enums;
using TheBridge.Clock;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Particles;
using static TheBridge.LevelObjects.ObjectStatic;

namespace TheBridge.Levels
{
    class World1Level2 : LevelBase
    {
        /// <summary>
        /// Cleared by both the constructor and Reset, so each attempt at the level starts with it
        /// false.
        /// </summary>
        public static bool HasMadeNoise = false;

        private TheBridge.LevelObjects.Platforms.Standard.Block block;
        private TheBridge.LevelObjects.Mechanics.Goal goal;
        private TheBridge.LevelObjects.PhysicalObjects.Key key;

        public World1Level2()
            : base(LevelTitle.World1Level2, 0.0075f, new Vector2(0, 1))
        {
            // Paired with ResumeThread at the end of the constructor, so all level building
            // happens with the shadow thread stopped.
            ShadowDisplay.StopThread();
            HasMadeNoise = false;

            // Starts at (520, 520), the same point the last cinematic keyframe returns to.
            this.camera = new Cameras.GameCamera(new Vector2(520.0f, 520.0f), 610.0f);

            // The first keyframes sit on the goal door at (259, 281.3), the position AddGoal uses.
            camera.cinematics.Add(new Vector2(259.0f, 281.3f), 0, 2.0f, 0);

            camera.cinematics.Add(new Vector2(259.0f, 281.3f), 0, 2.0f, 0.4f);
            // Set after two keyframes have been added, so DoorUnlockFrame is 2, the index of the
            // third door keyframe.
            camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;

            camera.cinematics.Add(new Vector2(259.0f, 281.3f), 0, 2.0f, 0.4f);

            //key
            camera.cinematics.Add(GameWorld.EnableDarkWorlds ? new Vector2(199.9855f, 617.5239f) : new Vector2(133.8840f, 382.4794f), 0, 2.0f, 0.75f);
            // Holds on the key, whose position depends on dark-world mode exactly as in
            // AddAdditionalLevelObjects; the hold value is 0.90 in dark mode and 0.50 otherwise.
            camera.cinematics.Add(GameWorld.EnableDarkWorlds ? new Vector2(199.9855f, 617.5239f) : new Vector2(133.8840f, 382.4794f), 0, 2.0f, 
                GameWorld.EnableDarkWorlds ? 0.90f : 0.50f);

            // Pans to the player spawn point set in SetPlayerSpawnPoint, then back to the starting
            // camera centre.
            camera.cinematics.Add(new Vector2(99.9855f, 823.2191f), 0, 2.5f, 1);
            camera.cinematics.Add(new Vector2(520.0f, 520.0f), 0, 1.1815f, 1.5f);
            
            
            camera.cinematics.Run();

            this.background = new Rendering.BackgroundManager(this, ImageType.BackgroundValley);

            AddGoal();
            SetPlayerSpawnPoint();

            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            Reset();

            GameWorld.audioManager.LoadSong("Wizardtorium", "Music\\Wizardtorium");
            GameWorld.audioManager.SongPlay("Wizardtorium", true);

            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();

            // The door's position matches the first cinematic keyframes, and its target is the
            // level after this one.
            this.goal = new Goal(this, new Vector2(259.0f, 281.3f), 0, 0.16f, LevelManager.GetNextLevel(this.levelTitle), ImageType.DoorwayNoBricks, false);
            this.LevelObjects.Add(this.goal);
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();

            // The block starts at y ≈ 645, the lower end of the path that its two shadows
            // describe.
            this.DynamicBodies.Add(this.block = new Block(this, 0.121f, new Vector2(430.0149f, 644.9851f), 0,
                                                            ImageType.W1L2BlockCollide, 
                                                            ImageType.W1L2BlockOverlay,                               
                                                            GravityPlane.Normal, new MovementSoundData(SoundType.WallMoving, SoundType.WallStop, 500f, 80f, 500f), 0, 0, 0, 1, Vector2.Zero, 245.0f, new Color(220, 220, 220), 0.1105f));
            // Smash force is expected straight along +Y.
            block.ExpectedSmashForceVector = new Vector2(0, 1);
            block.UseCurrentLangaugeAsOverlayIndex = true;
            block.SetDustParticlesFlip(true);

            // Each shadow is given both block end positions, lower to upper and upper to lower,
            // plus a pair of points and an image.
            this.LevelObjects.Add(new BlockShadow(this, 0.11049f, block, new Vector2(430.0024f, 644.9819f), new Vector2(429.9992f, 355.0185f),
                new Vector2(588f, 888f), new Vector2(815f, 888f), ImageType.W1L2BlockShadow));

            
            // A second shadow for the same block, with its end positions reversed and a different
            // layer depth.
            this.LevelObjects.Add(new BlockShadow(this, 0.12000001f, block, new Vector2(429.9992f, 355.0185f), new Vector2(430.0024f, 644.9819f),
                new Vector2(610f, 399f), new Vector2(610f, 399f), ImageType.W1L2BlockShadow));
        }
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // Four level pieces are laid along y = 500, two along y = 900 and one half loop on the
            // right.
            this.PhysicalBodies.Add(new Platform(this, 0.11f, new Vector2(740.1f, 500), 0, GetVertices(ImageType.BlockCircleCollide), new Vector2(240,280), 0.625f, ImageType.W1L2Piece4));
            this.PhysicalBodies.Add(new Platform(this, 0.12f, new Vector2(540.1f, 500), 0, GetVertices(ImageType.BlockCollide), ImageType.W1L2Piece3, Vector2.Zero, 0.625f));
            this.PhysicalBodies.Add(new Platform(this, 0.14f, new Vector2(320f, 500), 0,   GetVertices(ImageType.BlockCollide), ImageType.W1L2Piece2, Vector2.Zero, 0.625f));
            this.PhysicalBodies.Add(new Platform(this, 0.15f, new Vector2(120f, 500), 0,   GetVertices(ImageType.BlockCollide), ImageType.W1L2Piece1, Vector2.Zero, 0.625f));
                
            this.PhysicalBodies.Add(new Platform(this, 0.12f,  new Vector2(200f, 900),        0, GetVertices(ImageType.PlatformHorzCollide), ImageType.W1L2Piece5, Vector2.Zero, 0.625f));
            this.PhysicalBodies.Add(new Platform(this, 0.11f,  new Vector2(560f, 900),        0, GetVertices(ImageType.PlatformHorzCollide), ImageType.W1L2Piece6, Vector2.Zero, 0.625f));

            this.PhysicalBodies.Add(new Platform(this, 0.21f,   new Vector2(560f, 100), 0, GetVertices(ImageType.PlatformHorzCollide), ImageType.Blank, Vector2.Zero, 0.625f));
            // Count - 1 is the platform just added. These two invisible ledges at y = 100 are
            // excluded from shadow depth calculation.
            this.PhysicalBodies[this.PhysicalBodies.Count - 1].DisregardShadowLayerDepthCalculation = true;
            this.PhysicalBodies.Add(new Platform(this, 0.22f,   new Vector2(200f, 100),      0, GetVertices(ImageType.PlatformHorzCollide), ImageType.Blank, Vector2.Zero, 0.625f));
            this.PhysicalBodies[this.PhysicalBodies.Count - 1].DisregardShadowLayerDepthCalculation = true;

            // Three invisible vertical walls at x = 10 close off the left edge, drawn at a very
            // low layer depth.
            this.PhysicalBodies.Add(new Platform(this, 0.001f, new Vector2(10f, 730),   0, GetVertices(ImageType.PlatformVertCollide), ImageType.Blank, Vector2.Zero, 0.625f));
            this.PhysicalBodies.Add(new Platform(this, 0.001f, new Vector2(10f, 500),   0, GetVertices(ImageType.PlatformVertCollide), ImageType.Blank, Vector2.Zero, 0.625f));
            this.PhysicalBodies.Add(new Platform(this, 0.001f, new Vector2(10f, 270),   0, GetVertices(ImageType.PlatformVertCollide), ImageType.Blank, Vector2.Zero, 0.625f));
            
            // x is 945, right of the circular piece at 740.1.
            this.PhysicalBodies.Add(new Platform(this, 0.09f, new Vector2(845f + 100.0f, 499.5f),
                0, GetVertices(ImageType.HalfLoopCollide), new Vector2(450,900), 0.625f, ImageType.W1L2Piece7));
        }
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            
            this.LevelObjects.Add(new SingleImageScenery(this, 0.05f, ImageType.W1L2Background1, new Vector2(577.0f, 495.0f), 0, 0.8333334f));

            

            this.LevelObjects.Add(new SingleImageScenery(this, 0.9001f, ImageType.W1L2Overlay1, new Vector2(-219.1f, -249.35f), 0, 0.8333334f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9002f, ImageType.W1L2Overlay2, new Vector2(664.35f, -254.15f), 0, 0.8333334f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9003f, ImageType.W1L2Overlay3, new Vector2(1454f, -244.8f), 0, 1.25f));

            this.LevelObjects.Add(new SingleImageScenery(this, 0.9004f, ImageType.W1L2Overlay4, new Vector2(1449.551f, 683.2f), 0, 0.8333334f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9005f, ImageType.W1L2Overlay5, new Vector2(652.65f, 699.75f), 0, 0.8333334f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9006f, ImageType.W1L2Overlay6, new Vector2(-235.25f, 708.95f), 0, 0.8333334f));

            this.LevelObjects.Add(new SingleImageScenery(this, 0.9007f, ImageType.W1L2Overlay7, new Vector2(-225.4f, 1457.0f), 0, 1.25f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9008f, ImageType.W1L2Overlay8, new Vector2(604.9f, 1457.0f), 0, 1.25f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9009f, ImageType.W1L2Overlay9, new Vector2(1416.9f, 1395.0f), 0, 1.25f));
            
            // Dark-world mode puts the key on gravity plane C, drawn blue. It also adds a
            // controller and a raindrop manager for that plane.
            if (GameWorld.EnableDarkWorlds)
            {
                this.key = new Key(this, 0.51f, this.goal, new Vector2(199.9855f, 617.5239f), MathHelper.PiOver2,
                                                         GravityPlane.PlaneC, false);
                this.key.DrawBlue = true;

                this.LevelObjects.Add(new TheBridge.LevelObjects.Gravity.GravityPlaneController(this, new Vector2(0, 1), GravityPlane.PlaneC, null));

                this.LevelObjects.Add(new TheBridge.LevelObjects.Mechanics.RaindropManager(this, 0.03f, GravityPlane.PlaneC, 1.0f, true, null));
            }
            else
            {
                this.key = new Key(this, 0.51f, this.goal, new Vector2(133.8840f, 382.4794f), 3.0f * MathHelper.PiOver2,
                                                         GravityPlane.Normal, false);
            }
            // The key becomes a dynamic body only after its branch-specific construction.
            this.DynamicBodies.Add(this.key);

            // Builds a half ring, 62 vertices in all. Outer radius is 390 from angle −π/2 to +π/2
            // in 31 steps of π/30. For example, i = 0 gives (0, −390), i = 15 gives (390, 0) and i
            // = 30 gives (0, 390). Then radius 290 walks back the other way, so the outline closes
            // without crossing itself.
            Vertices inner = new Vertices();
            for (int i = 0; i <= 30; i++)
            {
                float angle = i * MathHelper.TwoPi / 60.0f;
                inner.Add(390.0f * new Vector2((float)Math.Cos(angle - MathHelper.PiOver2), (float)Math.Sin(angle - MathHelper.PiOver2)));
            }
            for (int i = 30; i >= 0; i--)
            {
                float angle = i * MathHelper.TwoPi / 60.0f;
                inner.Add(290f * new Vector2((float)Math.Cos(angle - MathHelper.PiOver2), (float)Math.Sin(angle - MathHelper.PiOver2)));
            }
            // The ring is centred at 845 + 5.1 + 107.9 = 958 on x, and both regions take (740.1,
            // 500), the circular platform's centre.
            this.LevelObjects.Add(new TheBridge.LevelObjects.Gravity.PlayerRetentionRegion(this, inner, new Vector2(845f + 5.1f + 107.9f, 500f), new Vector2(740.1f, 500), 100000, 100000));
            // A 200 × 400 rectangle centred at (840.1, 500), between the circular piece and the
            // half loop.
            this.LevelObjects.Add(new TheBridge.LevelObjects.Gravity.PlayerRetentionRegion(this, new Vertices(new Vector2[]{
                new Vector2(-100, -200), new Vector2(100, -200), new Vector2(100, 200), new Vector2(-100, 200)
            }), new Vector2(840.1f, 500), new Vector2(740.1f, 500), 0.0f, MathHelpers.PI / 8.0f));
        }
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            // Matches the cinematic keyframe that pans to the player.
            this.PlayerStartPosition = new Vector2(99.9855f, 823.2191f);
            this.PlayerStartRotation = 0f;
        }

        public override void Reset()
        {
            // The rebuild happens while shadow rendering is paused, the same pairing as in the
            // constructor.
            ShadowDisplay.StopThread();

            base.Reset();
            World1Level2.HasMadeNoise = false;

            // Guards the case where the key has not been created yet. Once it exists, each reset
            // again makes it ignore collisions with the player.
            if (key != null)
            {
                key.IgnoreCollisionWith(GameWorld.player.body);
            }

            ShadowDisplay.ResumeThread();
        }
        public override void Update()
        {
            // This method reads key and block without null checks, so it relies on the constructor
            // having built both.
            base.Update();

            

            {
                // Dark-world push runs only when time backtracking is inactive. It needs the
                // player at 300 < x < 550, the key at 300 < x < 500, and the two closer than 150
                // units (22,500 squared).
                if (GameWorld.EnableDarkWorlds && (!TimeBacktracker.IsActive()))
                {
                    if (GameWorld.player.body.Position.X < 550)
                    {
                        if (GameWorld.player.body.Position.X > 300)
                        {
                            if (key.body.Position.X < 500)
                            {
                                if (key.body.Position.X > 300)
                                {

                                    if ((key.body.Position - GameWorld.player.body.Position).LengthSquared() < 150 * 150)
                                    {
                                        // Adding 10000·2π before the modulo maps the gravity angle
                                        // into [0, 2π) even when it is negative. For example, −π/2
                                        // becomes 3π/2, which is greater than π, so the force is
                                        // +5,000,000 on y; angles up to π give −5,000,000.
                                        this.block.body.ApplyForce(
                                            new Vector2(0, 5000000 * (((RotationHelper.Vector2ToAngle(this.physicsSimulator.Gravity[0].X, this.physicsSimulator.Gravity[0].Y) + 10000 * MathHelpers.TWO_PI) % MathHelpers.TWO_PI) > MathHelpers.PI ? 1.0f : -1.0f)));
                                    }
                                }

                            }
                        }
                    }
                }

                // With the player at 365 < x < 500, the block is pulled toward whichever floor the
                // player is on.
                if (GameWorld.player.body.Position.X > 365)
                {
                    if (GameWorld.player.body.Position.X < 500)
                    {
                        // Block below y = 530 with the player low (y > 835) pushes the block up;
                        // block above 470 with the player high (y < 165) pushes it down. The
                        // 470–530 band and player heights in between apply no force.
                        if (this.block.body.Position.Y > 530 && GameWorld.player.body.Position.Y > 835)
                        {
                            this.block.body.ApplyForce(new Vector2(0, -5.5e6f));
                        }
                        else if (this.block.body.Position.Y < 470 && GameWorld.player.body.Position.Y < 165)
                        {
                            this.block.body.ApplyForce(new Vector2(0, 5.5e6f));
                        }
                    }
                }
                

                // Chooses the player's depth relative to the block's 0.121. Left of the block's x,
                // or with the block low and the player in the upper half, gives 0.2. That is
                // cancelled if the player is right of 378 and more than 180 below the block. Being
                // 280+ above the block while left of 500 also gives 0.2.
                if (
                    ((GameWorld.player.body.Position.X < 430.0149f ||
                     
                     (this.block.body.Position.Y > 630 && GameWorld.player.body.Position.Y < 500)
                     ) && 
                     !(GameWorld.player.body.Position.X > 378 && GameWorld.player.body.Position.Y - this.block.body.Position.Y > 180)
                     ) ||
                     (block.body.Position.Y - GameWorld.player.body.Position.Y > 280 && GameWorld.player.body.Position.X < 500)
                    )
                {
                    GameWorld.player.LayerDepth = 0.2f;
                    this.block.DisregardShadowLayerDepthCalculation = false;
                }
                else
                {
                    // 0.1204 puts the player on the other side of the block's 0.121. The block
                    // then skips shadow depth calculation.
                    GameWorld.player.LayerDepth = 0.1204f;
                    this.block.DisregardShadowLayerDepthCalculation = true;
                }
                
                // Key depth is left alone while the key is moving along a transition or after the
                // goal has opened.
                if (!key.transitionPosition.IsTransitioning && !goal.IsOpen)
                {
                    // The same left-of-block or block-low test as for the player, without the
                    // exceptions; 0.21 or 0.1208 straddle the block's depth the same way.
                    if (((key.body.Position.X < 430.0149f) ||
                         
                        (this.block.body.Position.Y > 630 && key.body.Position.Y < 500))
                        )
                    {
                        key.LayerDepth = 0.21f;
                    }
                    else
                    {
                        key.LayerDepth = 0.1208f;
                    }
                }
            }
        }
    }
}
