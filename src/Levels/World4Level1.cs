/*
 * Builds world 4 level 1 around one puzzle object that must be carried to a door without losing it
 * off the edge. In normal worlds this is a key; in dark worlds it is a death ball, and a button
 * controls the door lock. The constructor pauses the shadow thread, sets up basic physics and an
 * opening camera cinematic, then fills the level in order: goal, spawn, platforms, gravity, and
 * extra objects. It then calls Reset and starts the music. Update ends the level when the key or
 * ball drifts too far from the camera centre, and turns each body's shadow depending on how close
 * it is to one fixed point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Rendering;
using FarseerPhysics.Dynamics;
using FarseerPhysics;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.Cameras;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.Clock;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects;
using FarseerPhysics.Common;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Levels.Hub;
using TheBridge.Levels.Enums;
using TheBridge.Screens;
using TheBridge.LevelObjects.Platforms.Death;

namespace TheBridge.Levels
{
    class World4Level1 : LevelBase
    {
        #region Variables

        /// <summary>
        /// Created in AddGoal, which the constructor calls before AddAdditionalLevelObjects. That
        /// order matters because the key receives this goal and the button locks goal.GoalLocks[0].
        /// </summary>
        Goal goal;
        /// <summary>
        /// Assigned only when dark worlds are off; ball is assigned only when they are on. Reset
        /// and Update branch on the same flag to pick the one that exists.
        /// </summary>
        Key key;
        DeathBall ball;

        /// <summary>
        /// Kept as fields so AddAdditionalLevelObjects can register them for rain collisions and
        /// have the button ignore them.
        /// </summary>
        Platform topPlatform;
        Platform bottomPlatform;
        Platform veilHelperPlatform;

        #endregion

        #region Constructors

        public World4Level1()
            : base(LevelTitle.World4Level1, .0075f, GameWorld.EnableDarkWorlds ? new Vector2(-156.5268f, -474.8677f) : new Vector2(-77.99449f, -493.8791f))
        {
            // Paused for the whole build and resumed at the end of the constructor, so shadows are
            // not processed while objects are half created.
            ShadowDisplay.StopThread();            

            FarseerPhysics.Settings.MakeBasicPhysics();

            // (700, 420) is also the centre of the rain circle and of the fall-to-infinity ring,
            // and the last cinematic frame.
            camera = new GameCamera(new Vector2(700, 420), 2000);
            camera.CustomViewportMultiplier = 1200f / 450f;

            if (!GameWorld.EnableDarkWorlds)
            {
                // The first frame sits on the key's start position, and the frame before
                // DoorUnlockFrame sits on the goal at (380, 339). The second-to-last frame is the
                // normal player spawn, and the last frame returns to the camera's home centre.
                camera.cinematics.Add(new Vector2(568.7897f, 668.2676f), 3.298221f, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(568.7897f, 668.2676f), 3.298221f, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(380, 339), 3.298221f, 2.5f, 1.25f);
                // Count is read before the next Add, so DoorUnlockFrame is the index of the first
                // goal frame, the one at (380, 339) with duration .5.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(380, 339), 3.298221f, 2.5f, .5f);
                camera.cinematics.Add(new Vector2(532.6948f, 225.3944f), 3.298221f, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(700, 420), 3.298221f, 0.96f, 1.5f);
            }
            else
            {
                camera.cinematics.Add(new Vector2(565.6244f, 661.2006f), 3.459999f, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(565.6244f, 661.2006f), 3.459999f, 2.5f, 1.25f);
                // The dark sequence also stops at (1090, 470), where the button that locks the
                // door is placed.
                camera.cinematics.Add(new Vector2(1090, 470), 3.459999f, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(1090, 470), 3.459999f, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(380, 339), 3.459999f, 2.5f, 1.25f);
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(380, 339), 3.459999f, 2.5f, .5f);
                camera.cinematics.Add(new Vector2(532.6948f, 225.3944f), 3.459999f, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(700, 420), 3.459999f, 0.96f, 1.5f);
            }
            // Called only after every frame is added, including DoorUnlockFrame.
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundSea);

            // Must stay first: AddAdditionalLevelObjects reads goal, and AddAdditionalLevelObjects
            // also needs the platforms created by AddStaticPlatforms.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddGravityFields();
            AddAdditionalLevelObjects();
            
            // Runs after the key or ball exists, because Reset sets the player's collision
            // filtering and the shadows against it.
            Reset();

            GameWorld.audioManager.LoadSong("Water Prelude", "Music\\Water Prelude");
            GameWorld.audioManager.SongPlay("Water Prelude", true);

            ShadowDisplay.ResumeThread();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The door sits at (380, 339) and leads to whatever LevelManager returns as the next
        /// level.
        /// </summary>
        public override void AddGoal() { base.AddGoal(); LevelObjects.Add(goal = new Goal(this, new Vector2(380, 339), 2.583f, .31f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, false)); }
        public override void AddNonStaticBlocks() { base.AddNonStaticBlocks(); }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();            

            // Its outline comes from the same image that AddAdditionalLevelObjects draws as
            // scenery, so the collision shape matches the artwork.
            PhysicalBodies.Add(topPlatform = new Platform(this, 0.3f, Vector2.Zero, 0, ObjectStatic.GetVertices(ImageType.W4LABackground1), true, false));

            Vertices vertices1 = new Vertices();
            // Builds a curved band around (642, 721). The inner edge runs at radius 525 and the
            // outer edge returns at radius 625, each step being 2π/100 plus a 0.02 offset. In
            // normal worlds the inner edge covers i = 63 to 95 and the outer edge 94 down to 64,
            // one step shorter at each end. Dark worlds drop one more step at the high end.
            // Example: i = 75 gives angle ≈ 4.732, putting the inner point near (652.5, 196.1).
            int ignoreVertices = GameWorld.EnableDarkWorlds ? 6 : 5;
            for (int i = 63; i <= 100 - ignoreVertices; i++)
            {
                float angle = i * MathHelper.TwoPi / 100f + 0.02f;
                vertices1.Add(new Vector2(642 + 525 * (float)Math.Cos(angle), 721 + 525 * (float)Math.Sin(angle)));
            }
            for (int i = 100 - ignoreVertices - 1; i >= 64; i--)
            {
                float angle = i * MathHelper.TwoPi / 100f + 0.02f;
                vertices1.Add(new Vector2(642 + 625 * (float)Math.Cos(angle), 721 + 625 * (float)Math.Sin(angle)));
            }            
            PhysicalBodies.Add(bottomPlatform = new Platform(this, 0.3f, Vector2.Zero, 0, vertices1, true, false));

            // The button ignores collisions with this box in the dark variant.
            PhysicalBodies.Add(veilHelperPlatform = new Platform(this, .3f, new Vector2(1065, 336), 1, BoxStatic.Get(BoxType.box2byp5), true, false));          
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // Works out to (698, 555) + (85, -148.25) = (783, 406.75). All four background and
            // overlay images share this anchor or a fixed offset from it.
            Vector2 pos = new Vector2(698, 555) + new Vector2(170f, -91.5f - 205f) * 0.5f;
            LevelObjects.Add(new SingleImageScenery(this, 0.29f, ImageType.W4LABackground1, pos, 0, 0.625f));
            // The second image of each pair is shifted by (-520.25, -212). The backgrounds sit
            // near depth 0.29 and the overlays near depth 0.8.
            LevelObjects.Add(new SingleImageScenery(this, 0.2901f, ImageType.W4LABackground2, pos + new Vector2(-520.25f, -212), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.8f, ImageType.W4LAOverlay1, pos, 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.8010f, ImageType.W4LAOverlay2, pos + new Vector2(-520.25f, -212), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.8085f, ImageType.W4LABlue, new Vector2(942, 499), 0, 0.3125f));

            if (!GameWorld.EnableDarkWorlds)
            {
                // Only the key is on plane C, so the controller, pointing (0, -1), acts on it
                // alone.
                DynamicBodies.Add(key = new Key(this, 0.35f, goal, new Vector2(568.7897f, 668.2676f), 1.238771f, GravityPlane.PlaneC, false, false));
                key.drawOffset = Vector2.Zero;
                key.DrawBlue = true;
                LevelObjects.Add(new GravityPlaneController(this, new Vector2(0, -1), GravityPlane.PlaneC, new DynamicBody[] { key }));
            }
            else
            {
                DynamicBodies.Add(ball = new DeathBall(this, 0.35f, new Vector2(608.9545f, 643.0403f), 1.661805f, GravityPlane.PlaneC, false, false, 0.5f));
                ball.UseBlueOverlay = true;
                ball.drawOffset = Vector2.Zero;
                Button button;
                // The button sits at (1090, 470), rotated -1.9634955 (that is, -5π/8). Pressing it
                // acts on the door's first lock through the delegate.
                LevelObjects.Add(button = new Button(this, 0.32f, new ILevelActionDelegate[] { new GoalLockingDelegate(goal.GoalLocks[0]) },
                    new Vector2(1090f, 470f), -1.9634955f, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.5f, true));
                // Both loops stop the button colliding with the bottom platform, the helper box,
                // and every fixture of the ball against each smooth inside fixture. Because of the
                // nested loop, every pairing is covered.
                button.IgnoreCollisionWith(bottomPlatform.body);
                button.IgnoreCollisionWith(veilHelperPlatform.body);
                for (int i = 0; i < button.SmoothInsideFixtures.Count; i++)
                {
                    Fixture fixture = button.SmoothInsideFixtures[i];
                    for (int j = 0; j < ball.body.FixtureList.Count; j++)
                        fixture.CollisionFilter.IgnoreCollisionWith(ball.body.FixtureList[j]);
                }
                LevelObjects.Add(new GravityPlaneController(this, new Vector2(0, -1), GravityPlane.PlaneC, new DynamicBody[] { ball }));
            }

            // The rectangle, 356 by 138, is centred on the origin, so Rotate spins it about its
            // own centre before it is placed at (979, 467).
            Vector2[] vertices = new Vector2[4] { new Vector2(-178f, -69f), new Vector2(178f, -69f), new Vector2(178f, 69f), new Vector2(-178f, 69f) };
            Vertices vs = new Vertices(vertices);
            vs.Rotate(100f);
            LevelObjects.Add(new GravityPlaneControlRegion(this, vs, new Vector2(979, 467)));

            RaindropManager rain;
            // Rain falls only inside a circle of radius 600 around the level centre, and it
            // collides with only the two platforms registered below.
            LevelObjects.Add(rain = new RaindropManager(this, .75f, GravityPlane.PlaneC, 1.5f, false, new ContainingArea(new Mathematics.AreaRegions.CircleArea(new Vector2(700, 420), 600))));
            rain.AddBodyForRainCollision(this.topPlatform.body);
            rain.AddBodyForRainCollision(this.bottomPlatform.body);

            //Falls to infinity
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-11, -11) + new Vector2(700f, 420f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition( 0, -11) + new Vector2(700f, 420f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition( 11, -11) + new Vector2(700f, 420f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-11,  11) + new Vector2(700f, 420f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition( 11,  11) + new Vector2(700f, 420f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(  0,  11) + new Vector2(700f, 420f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-11,   0) + new Vector2(700f, 420f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition( 11,   0) + new Vector2(700f, 420f)));

            //Slow down regions
            if (!GameWorld.EnableDarkWorlds)
            {
                // Present only in normal worlds: three 1-by-1 cells at (348, 264), the cell below
                // it, and the diagonal cell. Each uses the same vector as the base constructor's
                // normal-world argument. The last cell uses 1.0 instead of 1.25.
                LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(348, 264), 80f,
                    new Vector2(-77.99449f, -493.8791f), 1.25f, true));
                LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(348, 264) + BoxStatic.FromGridPosition(0, 1), 80f,
                    new Vector2(-77.99449f, -493.8791f), 1.25f, true));
                LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(348, 264) + BoxStatic.FromGridPosition(1, 1), 80f,
                    new Vector2(-77.99449f, -493.8791f), 1.0f, true));
            }

            // Four smoke sources, all on gravity plane C, spread around the play area.
            LevelObjects.Add(new SmokeContainer(this, new Vector2(478, 153), Vector2.Zero, .95f, GravityPlane.PlaneC));
            LevelObjects.Add(new SmokeContainer(this, new Vector2(571, 889), Vector2.Zero, .95f, GravityPlane.PlaneC));
            LevelObjects.Add(new SmokeContainer(this, new Vector2(942, 136), Vector2.Zero, .95f, GravityPlane.PlaneC));
            LevelObjects.Add(new SmokeContainer(this, new Vector2(907, 760), Vector2.Zero, .95f, GravityPlane.PlaneC));            
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            // The normal spawn equals the second-to-last cinematic frame, so the camera ends its
            // tour where the player appears.
            if (!GameWorld.EnableDarkWorlds)
            {
                PlayerStartPosition = new Vector2(532.6948f, 225.3944f);
                PlayerStartRotation = -3.298868f;
            }
            else
            {
                PlayerStartPosition = new Vector2(470.5628f, 242.0926f);
                PlayerStartRotation = -3.460694f;
            }
        }

        public override bool CanStartVeilCameraOverride()
        {
            // Comparing squared lengths avoids a square root: 200000 means within about 447.2
            // units of the key.
            return (GameWorld.player.body.Position - key.body.Position).LengthSquared() < 200000;
        }

        public override void Reset()
        {
            ShadowDisplay.StopThread();

            base.Reset();
            
            if (!GameWorld.EnableDarkWorlds)
            {
                // Reapplied on every reset, after base.Reset. The player passes through the puzzle
                // object, and its light comes from (0.5, ≈0.866).
                GameWorld.player.IgnoreCollisionWith(key.body);
                key.shadow.LightDirection = new Vector2(.5f, (float)Math.Sin(MathHelper.Pi / 3f));
                key.LayerDepth = 0.51f;
            }
            else
            {
                GameWorld.player.IgnoreCollisionWith(ball.body);
                ball.shadow.LightDirection = new Vector2(.5f, (float)Math.Sin(MathHelper.Pi / 3f));
                ball.LayerDepth = 0.51f;
            }

            // The player's light points the opposite way, (-0.5, ≈-0.866).
            GameWorld.player.shadow.LightDirection = new Vector2(-.5f, -(float)Math.Sin(MathHelper.Pi / 3f));

            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            base.Update();
            if (!GameWorld.EnableDarkWorlds)
            {
                // The check is skipped while time is being rewound or the player is entering the
                // door. The dark branch also skips it while the player is dying.
                if (!TimeBacktracker.IsActive() && GameWorld.player.state != TheBridge.LevelObjects.Mechanics.Enums.PlayerState.EnteringDoorway)
                {
                    // Squared distance ≥ R² × 0.0725 means distance ≥ about 0.269 R. For example,
                    // if R were 2000, the limit would be about 538.5 units from the camera's AABB
                    // centre.
                    if (
                        (key.body.Position - camera.AABBCenter).LengthSquared() >=
                        camera.BoundingCircleRadius * camera.BoundingCircleRadius * .0725f
                        )
                    {
                        // The scenario is set on the static property before the screen is added,
                        // telling the level-over screen why the level ended.
                        LevelOverScreen.Scenerio = LevelResetScenerio.KeyFallOff;
                        GameWorld.screens.Add(new LevelOverScreen());
                    }
                }
            }
            else
            {
                if (!TimeBacktracker.IsActive() && GameWorld.player.state != TheBridge.LevelObjects.Mechanics.Enums.PlayerState.EnteringDoorway && GameWorld.player.state != TheBridge.LevelObjects.Mechanics.Enums.PlayerState.Dying)
                {
                    if (
                        (ball.body.Position - camera.AABBCenter).LengthSquared() >=
                        camera.BoundingCircleRadius * camera.BoundingCircleRadius * .0725f
                        )
                    {
                        LevelOverScreen.Scenerio = LevelResetScenerio.DeathBallFallOff;
                        GameWorld.screens.Add(new LevelOverScreen());
                    }
                }
            }

            //Set shadow direction of all non player bodies
            for (int n = 0; n < DynamicBodies.Count; n++)
            {
                // 90000 is 300 squared. Bodies within 300 units of (565.6244, 661.2006), the dark
                // cinematic's first point, are lit from (0.5, ≈0.866). All others are lit from the
                // opposite direction.
                DynamicBody body = DynamicBodies[n];
                if ((body.body.Position - new Vector2(565.6244f, 661.2006f)).LengthSquared() < 90000)
                    body.shadow.LightDirection = new Vector2((float)Math.Cos(MathHelper.Pi / 3f), (float)Math.Sin(MathHelper.Pi / 3f));
                else
                    body.shadow.LightDirection = new Vector2((float)-Math.Cos(MathHelper.Pi / 3f), -(float)Math.Sin(MathHelper.Pi / 3f));
            }
        }

        public override void Draw()
        {
            base.Draw();
        }

        #endregion
        
    }
}
