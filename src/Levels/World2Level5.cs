/*
 * Builds and runs one level. The constructor sets up the camera fly-through, background, gravity
 * fields, goal, spawn point, static and dynamic bodies and extra objects, then resets the level
 * and starts the music, with the shadow thread paused the whole time. GameWorld.EnableDarkWorlds
 * picks between two setups: normal mode has a Vortex that the button switches on, and dark mode
 * has a gravity plane control region and a button that acts on the goal's first lock. The setup
 * steps must run in order, because the button built in AddAdditionalLevelObjects captures field
 * and goal, which earlier steps store. Update zooms and steers the camera while the player is
 * inside the vortex's region, and keeps the player from colliding with the death ball.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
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
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    class World2Level5 : LevelBase
    {
        const float GRID_BOX_SIZE = 60f;
        /// <summary>
        /// Equals about 0.6545. The fly-through ends on this scale, and Update treats it as the
        /// zero point when it turns camera.Scale into a 0 to 1 blend factor.
        /// </summary>
        const float DEFAULT_ZOOM_LEVEL = 720f / 1100f;
        DeathBall ball;
        Button button;
        /// <summary>
        /// Updated on every Update frame in which the zoom is not active, so a later zoom-in blends
        /// from where the camera last was instead of jumping.
        /// </summary>
        Vector2 cameraPositionWhenButtonPressed;

        /// <summary>
        /// Assigned only in normal mode by AddGravityFields and stays null in dark mode, so Update
        /// only touches it when dark worlds are off.
        /// </summary>
        Vortex field;
        Goal goal;
        public World2Level5()
            : base(LevelTitle.World2Level5, 0.0075f, new Vector2(0, 1))
        {
            // The shadow thread stays stopped for the whole construction and resumes at the end;
            // Reset stops and resumes it the same way around its own work.
            ShadowDisplay.StopThread();

            camera = new GameCamera(new Vector2(0, -350), 1100);
            // The stops follow the level: the death ball's start point, the button at (219,-687),
            // then the goal at (21,166) in dark mode or the vortex centre (19,40) otherwise, and
            // finally the start view at DEFAULT_ZOOM_LEVEL. Each stop appears as a pair with the
            // same position and scale.
            camera.cinematics.Add(new Vector2(-200, -947.015f), 0, 2f, 0f);
            camera.cinematics.Add(new Vector2(-200, -947.015f), 0, 2f, 1.25f);
            
            camera.cinematics.Add(new Vector2(219,-687), 0, 2f, 0.75f);
            camera.cinematics.Add(new Vector2(219, -687), 0, 2f, 1.15f);
            camera.cinematics.Add(GameWorld.EnableDarkWorlds ? new Vector2(21, 166) : new Vector2(19, 40), 0, 1.15f, GameWorld.EnableDarkWorlds ? 1.2f : 1f);
            camera.cinematics.Add(GameWorld.EnableDarkWorlds ? new Vector2(21, 166) : new Vector2(19, 40), 0, 1.15f, 1.15f);
            camera.cinematics.Add(new Vector2(0, -350), 0, DEFAULT_ZOOM_LEVEL, 1.55f);
            camera.cinematics.Add(new Vector2(0, -350), 0, DEFAULT_ZOOM_LEVEL, 0.01f);
            camera.cinematics.Run();
            
            background = new BackgroundManager(this, ImageType.BackgroundRuins);
            // This order matters: AddGravityFields stores field and AddGoal stores goal before
            // AddAdditionalLevelObjects builds the button that captures one of them; the other way
            // round, the button's delegate would receive null.
            AddGravityFields();
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            // Reset comes last because it uses ball, which AddNonStaticBlocks has just created.
            Reset();

            GameWorld.audioManager.LoadSong("Air Prelude", "Music\\Air Prelude");
            GameWorld.audioManager.SongPlay("Air Prelude", true);

            ShadowDisplay.ResumeThread();
        }

        public override void Reset()
        {
            ShadowDisplay.StopThread();

            base.Reset();
            // Set after base.Reset so the rule applies to the bodies as they are after the reset;
            // Update also reapplies it every frame.
            GameWorld.player.IgnoreCollisionWith(ball.body);

            // The player and the ball get the same layer depth.
            GameWorld.player.LayerDepth = 0.175f;
            ball.LayerDepth = 0.175f;

            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();
            // Placed at (21,166), the point the dark-mode fly-through visits; in dark mode the
            // button acts on this goal's first lock.
            LevelObjects.Add(goal = new Goal(this, new Vector2(21, 166), 
                0, 0.025f, LevelManager.GetNextLevel(levelTitle), ImageType.DoorwayNoBricks, true));
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();
            // Starts at the first fly-through stop, (-200,-947.015), near the player spawn point.
            ball = new DeathBall(this, 0.5F, new Vector2(-200f, -947.015f), 0, GravityPlane.Normal, false, true);
            DynamicBodies.Add(ball);
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();
            // Each Platform takes its collision outline and origin from one image type and draws
            // another image. The draw offset is written as image position minus body position,
            // e.g. (69,179) - (19,40) = (50,139).
            PhysicalBodies.Add(new Platform(this, 0.02f, new Vector2(20, 40), 0, ObjectStatic.GetVertices(ImageType.FullLoopCollide), TextureStatic.GetOrigin(ImageType.FullLoopCollide),
                ImageType.W1L4Piece2, new Vector2(69, 179) - new Vector2(19, 40), 0.625f));
            // This small loop sits at (19,40), the same centre as the Vortex and the point given
            // to the ring retention region.
            PhysicalBodies.Add(new Platform(this, 0.09f, new Vector2(19, 40), 0, ObjectStatic.GetVertices(ImageType.FullLoopSmallCollide),
                TextureStatic.GetOrigin(ImageType.FullLoopSmallCollide), ImageType.W1L4Piece3, new Vector2(21, 41) - new Vector2(19, 40), 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.09f, ImageType.W1L4Piece11, new Vector2(21, 41),
                0, 0.625f));
            
            PhysicalBodies.Add(new Platform(this, 0.05f, new Vector2(313, -899), 0, ObjectStatic.GetVertices(ImageType.PlatformVertLongCollide), TextureStatic.GetOrigin(ImageType.PlatformVertLongCollide),
                ImageType.W1L4Piece7, new Vector2(313, -862) - new Vector2(313, -899), 0.625f));
            PhysicalBodies.Add(new Platform(this, 0.0501f, new Vector2(219, -664), 0, ObjectStatic.GetVertices(ImageType.Platform_170_20_Collide), TextureStatic.GetOrigin(ImageType.Platform_170_20_Collide),
                ImageType.W1L4Piece6, new Vector2(243.75f, -662.3f) - new Vector2(219, -664), 0.625f));
            PhysicalBodies.Add(new Platform(this, 0.15f, new Vector2(-88, -638), 0, ObjectStatic.GetVertices(ImageType.W2L3Custom1Collide), TextureStatic.GetOrigin(ImageType.W2L3Custom1Collide),
                ImageType.W1L4Piece9, new Vector2(-95.75f, -632.3f) - new Vector2(-88, -638), 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.W1L4Piece1, new Vector2(-95.75f, -632.3f),
                0, 0.625f));
            
            // This blue overlay is added only in dark mode.
            if(GameWorld.EnableDarkWorlds)
                LevelObjects.Add(new SingleImageScenery(this, 0.953f, ImageType.W1L4NMBlue, new Vector2(30.25f, 111.7f),
                0, 0.3125f));
            //=================
            //Hiding platforms
            //=================
            PhysicalBodies.Add(new Platform(this, 0.23f, new Vector2(103, -1134), 0, ObjectStatic.GetVertices(ImageType.Platform_400_20_Collide), TextureStatic.GetOrigin(ImageType.Platform_400_20_Collide),
                ImageType.Blank, new Vector2(0,0)));
            PhysicalBodies.Add(new Platform(this, 0.24f, new Vector2(-297, -1134), 0, ObjectStatic.GetVertices(ImageType.Platform_400_20_Collide), TextureStatic.GetOrigin(ImageType.Platform_400_20_Collide),
                ImageType.Blank, new Vector2(0,0)));

            PhysicalBodies.Add(new Platform(this, 0.12f, new Vector2(-87, -523f), 0, ObjectStatic.GetVertices(ImageType.PlatformVertShortCollide), TextureStatic.GetOrigin(ImageType.PlatformVertShortCollide),
                ImageType.W1L4Piece4, new Vector2(-90, -532) - new Vector2(-87f, -523f), 0.625f));
            PhysicalBodies.Add(new Platform(this, 0.1201f, new Vector2(-297, -404), 0, ObjectStatic.GetVertices(ImageType.Platform_400_20_Collide), TextureStatic.GetOrigin(ImageType.Platform_400_20_Collide),
                ImageType.W1L4Piece5, new Vector2(-281.65f, -404 - 10.7f) - new Vector2(-297, -404), 0.625f));
            // -1014 + 250 + 125 gives y = -639, placing this tall invisible wall below the short
            // one at (-507,-1014).
            PhysicalBodies.Add(new Platform(this, 0.28f, new Vector2(-507, -1014 + 250 + 125), 0, ObjectStatic.GetVertices(ImageType.PlatformVertLongCollide), TextureStatic.GetOrigin(ImageType.PlatformVertLongCollide),
                ImageType.Blank, new Vector2(0,0)));
            PhysicalBodies.Add(new Platform(this, 0.32f, new Vector2(-507, -1014), 0, ObjectStatic.GetVertices(ImageType.PlatformVertShortCollide), TextureStatic.GetOrigin(ImageType.PlatformVertShortCollide),
                ImageType.Blank, new Vector2(0,0)));
            // Blank image, so these walls collide but draw nothing; the two at x = 123 sit at y =
            // -516 and -696.
            PhysicalBodies.Add(new Platform(this, 0.1f, new Vector2(123, -516), 0, ObjectStatic.GetVertices(ImageType.PlatformVertShortCollide), TextureStatic.GetOrigin(ImageType.PlatformVertShortCollide),
                ImageType.Blank, new Vector2(0,0)));
            PhysicalBodies.Add(new Platform(this, 0.1f, new Vector2(123, -696), 0, ObjectStatic.GetVertices(ImageType.PlatformVertShortCollide), TextureStatic.GetOrigin(ImageType.PlatformVertShortCollide),
                ImageType.Blank, new Vector2(0,0)));

            // Two mirrored right triangles, 46 wide and 24 tall. hiddenWall3 has its vertical edge
            // on the left and hiddenWall4 on the right; placed at x = 179 and 310, both vertical
            // edges face away from the button platform at (219,-664).
            Vertices hiddenWall3 = new Vertices(new List<Vector2>() { new Vector2(-23, -12), new Vector2(23, 12), new Vector2(-23, 12) });
            Vertices hiddenWall4 = new Vertices(new List<Vector2>() { new Vector2(23, -12), new Vector2(23, 12), new Vector2(-23, 12) });
            PhysicalBodies.Add(new Platform(this, 0, new Vector2(179, -670), 0, hiddenWall3, true, true));
            PhysicalBodies.Add(new Platform(this, 0, new Vector2(310, -670), 0, hiddenWall4, true, true));
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();
            // A single empty list is passed as both list arguments of every trigger region below,
            // so all of them share that one instance.
            List<PhysicalBody> bodies = new List<PhysicalBody>();
            //Control field regions
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(162, -905), bodies, bodies, 0.175f)); //Region 1
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(236, -726), bodies, bodies, 0.08f)); //region 3.1
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-388, -689), bodies, bodies, 0.175f)); //Region 2
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-337, -510), bodies, bodies, 0.125f)); //Region 4
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-55, -765), bodies, bodies, 0.125f)); //Region 7
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(7, -587), bodies, bodies, 0.11f)); //Region 8
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-326, 29), bodies, bodies, 0.11f)); //Region 9
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-299, 208), bodies, bodies, 0.08f)); //Region 10
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(342, -92), bodies, bodies, 0.11f)); //Region 11
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(345, 88), bodies, bodies, 0.08f)); //Region 12
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-38, -110), bodies, bodies, 0.095f)); //Region 13
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(18, -287), bodies, bodies, 0.11f)); //Region 14.1
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(73, -110), bodies, bodies, 0.095f)); //Region 15

            // Builds one outline shaped like a ring. First an outer arc of radius 27/60*1000 = 450
            // for i = 1..29, then back along an inner arc of radius 250 for i = 28 down to 2, at
            // 12° steps. Angles are shifted by -π/2, so i = 0 would be (0,-450). Skipping that
            // point, and i = 0, 1 and 29 on the inner arc, leaves an opening there. The result is
            // one 56-vertex polygon, not a closed annulus.
            Vertices outer = new Vertices();
            int vertexCount = 30;
            for (int i = 1; i < vertexCount; i++)
            {
                float theta = (float)i * MathHelper.TwoPi / (float)vertexCount;
                outer.Add(new Vector2((27 / 60f * 1000) * (float)System.Math.Cos(theta - MathHelper.PiOver2),
                    (27 / 60f * 1000) * (float)System.Math.Sin(theta - MathHelper.PiOver2)));
            }
            for (int i = vertexCount - 2; i >= 2; i--)
            {
                float theta = (float)i * MathHelper.TwoPi / (float)vertexCount;
                outer.Add(new Vector2((15 / 60f * 1000) * (float)System.Math.Cos(theta - MathHelper.PiOver2),
                    (15 / 60f * 1000) * (float)System.Math.Sin(theta - MathHelper.PiOver2)));
            }

            // The ring is centred at (19,70), 30 away from the vortex centre at (19,40).
            LevelObjects.Add(new PlayerRetentionRegion(this, outer, new Vector2(19, 70), new Vector2(19, 40), 100000f, 100000f));
            PlayerRetentionRegion temp;
            // A square 2.5 grid boxes (150) on a side, spanning ±75 around its centre.
            Vertices inner = new Vertices(new List<Vector2> { new Vector2(-1.25f * GRID_BOX_SIZE, -1.25f * GRID_BOX_SIZE),
                new Vector2(1.25f * GRID_BOX_SIZE, -1.25f * GRID_BOX_SIZE), 
                new Vector2(1.25f * GRID_BOX_SIZE, 1.25f * GRID_BOX_SIZE), 
                new Vector2(-1.25f * GRID_BOX_SIZE, 1.25f * GRID_BOX_SIZE) });

            // Two copies of the square sit at y = -900. The second point is offset by (+75,+65)
            // here and by (-75,+65) for the copy at x = 150, so the two mirror each other; both
            // only act while the player walks or stands idle.
            LevelObjects.Add(temp = new PlayerRetentionRegion(this, inner, new Vector2(-330, -900),
                new Vector2(-255, -835), 0, (float)System.Math.PI / 5f));
            temp.OnlyEnableWhenPlayerWalkingOrIdle = true;
            LevelObjects.Add(temp = new PlayerRetentionRegion(this, inner, new Vector2(150, -900),
                new Vector2(75, -835), 0, (float)System.Math.PI / 5f));
            temp.OnlyEnableWhenPlayerWalkingOrIdle = true;

            if (!GameWorld.EnableDarkWorlds)
            {
                // field already holds the Vortex at this point, because AddGravityFields ran
                // first.
                button = new Button(this, 0.07f, new ILevelActionDelegate[] { new FieldEnablingDelegate(field) },
                    new Vector2(219, -687), 0, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.83f);
            }
            else
            {
                // Dark mode has no Vortex, so the button acts on the goal's first lock instead;
                // AddGoal ran earlier, so goal is set.
                button = new Button(this, 0.07f, new ILevelActionDelegate[] { new GoalLockingDelegate(goal.GoalLocks[0]) },
                    new Vector2(219, -687), 0, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.83f);
            }
            // The button is drawn shifted by a quarter of the perspective offset vector.
            button.drawOffset = 0.25f * PerspectiveFinder.GetOffsetVector();
            LevelObjects.Add(button);
            // The four overlays use depths 0.0001 apart, so no two of them share a layer depth.
            LevelObjects.Add(new SingleImageScenery(this, 0.95f, ImageType.W1L4Overlay1, new Vector2(-280.6f, -765.5f),
                0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9501f, ImageType.W1L4Overlay2, new Vector2(346.35f, -765.7f),
                0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9502f, ImageType.W1L4Overlay3, new Vector2(341.8f, 187.95f),
                0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.9503f, ImageType.W1L4Overlay4, new Vector2(-264.3f, 191.5f),
                0, 0.625f));

            // The two backgrounds use depths 0.015 and 0.01501, keeping a fixed order between
            // them.
            LevelObjects.Add(new SingleImageScenery(this, 0.015f, ImageType.W1L4Background1, new Vector2(22.75f, -4.75f),
                0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.01501f, ImageType.W1L4Background2, new Vector2(-87f, -758.3f),
                0, 0.625f));
            // Reuses the ring outline at the same centre (19,70) as the retention region, so the
            // same area triggers both shadow-ignore boxes.
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, outer, new Vector2(19, 70), new ShadowIgnoreRegion[] { 
                // Turret
                new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box3by1), new Vector2(38f, 232f)),
                new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(252, 90)),
            }));
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by3), new Vector2(-3,-538),
                // Wall step
                new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by3), new Vector2(-92,-530))));
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(232,-718),
                // Gap platform
                new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by3), new Vector2(77,-559))));
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box2by2), new Vector2(-99,-692), new ShadowIgnoreRegion[] {
                // Walls at end of field
                new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by3), new Vector2(-294,-833)),
                new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box3by1), new Vector2(-93, -924)),
            }));
        }

        public override void AddGravityFields()
        {
            base.AddGravityFields();
            if (!GameWorld.EnableDarkWorlds)
            {
                // The Vortex is centred on the small loop at (19,40) and kept in field for the
                // button and Update.
                LevelObjects.Add(field = new Vortex(this, new Vector2(19, 40), 220, true));
            }
            if (GameWorld.EnableDarkWorlds)
            {
                // A fan of 15 points (i = -2..12) at 18° steps on a circle of radius 4.1166667*60
                // = 247, running from -36° to 216°. With no centre point, the polygon is the part
                // of the circle cut off by the chord that joins the two ends.
                Vertices controlPlateOne = new Vertices();
                for (int i = -2; i < 13; i++)
                {
                    float theta = (float)i * MathHelper.TwoPi / (float)20;
                    controlPlateOne.Add(new Vector2(4.1166667f * GRID_BOX_SIZE * (float)System.Math.Cos(theta),
                        4.1166667f * GRID_BOX_SIZE * (float)System.Math.Sin(theta)));
                }

                LevelObjects.Add(new GravityPlaneController(this, new Vector2(0, 1), GravityPlane.Normal, null));
                // Centred at (19,106), 66 away from the vortex centre used in normal mode.
                LevelObjects.Add(new GravityPlaneControlRegion(this, controlPlateOne, new Vector2(19, 70 + 36)));
            }
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            PlayerStartPosition = new Vector2(-0.1363476f, -953.7809f);
            PlayerStartRotation = 0;
        }

        public override void Update()
        {
            base.Update();

            // Nothing here runs in dark mode, before the player has a body, or while the opening
            // fly-through is still playing.
            if (!GameWorld.EnableDarkWorlds && GameWorld.player.body != null && camera.cinematics.IsDone())
            {
                Vector2 pos = GameWorld.player.body.Position;
                // pos is a local copy because IsInsideRegion takes its argument by ref.
                bool inControlArea = field.IsInsideRegion(ref pos);
                if (!GameWorld.EnableDarkWorlds)
                {
                    if (inControlArea && !field.IsOn)
                    {
                        // Inside the region with the vortex off, scale grows 0.5% per frame up to
                        // 2. lerpValue maps scale to 0..1: about 0 at 0.6546, about 0.5 at 1.327,
                        // and 1 at 2 (Lerp(0,1,t) returns t). The camera is placed that fraction
                        // of the way from the stored position toward a point 150 (2.5 grid boxes)
                        // less in Y than the player.
                        button.ButtonUpForceDelta = 1500;
                        camera.Scale = MathHelper.Clamp(camera.Scale * 1.005f, 0.6546f, 2);
                        float lerpValue = MathHelper.Lerp(0f, 1f, 
                            (camera.Scale - DEFAULT_ZOOM_LEVEL) / (2 - DEFAULT_ZOOM_LEVEL));
                        camera.ForcePosition(
                            GameWorld.player.body.Position.X * lerpValue + cameraPositionWhenButtonPressed.X * (1f - lerpValue),
                            (GameWorld.player.body.Position.Y - GRID_BOX_SIZE * 2.5f) * lerpValue +
                                cameraPositionWhenButtonPressed.Y * (1f - lerpValue));
                        camera.HubCamera = true;
                    }
                    else
                    {
                        // Storing the position on every frame outside the zoom keeps the blend's
                        // start point current. Scale then shrinks 0.5% per frame back down to the
                        // 0.6546 floor.
                        cameraPositionWhenButtonPressed = camera.Position;
                        button.ButtonUpForceDelta = 9000;
                        camera.Scale = MathHelper.Clamp(camera.Scale / 1.005f, 0.6546f, 2);
                        camera.HubCamera = false;
                    }
                }

                // Applied whenever the player is inside the vortex region, whether or not the
                // field is on.
                if (inControlArea)
                    Player.TargetAutoGravityRotatingCap = 0.01f;

                // The ignore rule between player and ball is set again every frame, on top of the
                // one set in Reset.
                if (ball != null)
                    GameWorld.player.IgnoreCollisionWith(ball.body);
            }
        }
    }
}
