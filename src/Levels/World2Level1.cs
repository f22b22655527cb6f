/*
 * Builds one level: static platforms, a goal door with a key, scenery, player retention regions
 * and a camera fly-through, with two layouts chosen by GameWorld.EnableDarkWorlds. The constructor
 * pauses the shadow thread, sets up the camera and background, then calls AddGoal,
 * SetPlayerSpawnPoint, AddStaticPlatforms, AddNonStaticBlocks, AddAdditionalLevelObjects and
 * Reset, in that order. AddGoal must come before AddNonStaticBlocks because the Key is handed the
 * goal field. Reset depends on the key, chain and balls that AddNonStaticBlocks stores in fields.
 * In the non-dark layout, Update times how long the player stays inside a region and shows a hint
 * popup once that time passes a threshold.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;
using TheBridge.Storage;
using TheBridge.Screens;
using TheBridge.Levels.Enums;

namespace TheBridge.Levels
{
    internal class World2Level1 : LevelBase
    {
        /// <summary>
        /// Used as the base layer depth for the platforms, which subtract small offsets from it. It
        /// is also used as a grid x coordinate for several platforms and for one retention region.
        /// </summary>
        private const float xTrim = 0.30f;
        private const float yTrim = 0.50f;
        private DeathBall ballA;
        private DeathBall ballB;
        private Chain chain;
        private Goal goal;
        private bool hasShownVortexHint;
        private Key key;
        /// <summary>
        /// The hint popup that is currently showing, or null. Reset and Update fade it out and
        /// clear it.
        /// </summary>
        private TheVortexHintScreen popup;
        /// <summary>
        /// BacktrackNow value from the last update in which the player intersected no region. Zero
        /// after Reset, which keeps the hint timer from running until that first update.
        /// </summary>
        private long vortexEntryTime;

        public World2Level1()
            : base(LevelTitle.World2Level1, .0075f, new Vector2(0, 1))
        {
            // Everything up to ResumeThread at the end of the constructor is built while the
            // shadow thread is stopped. Reset uses the same bracket.
            ShadowDisplay.StopThread();

            Settings.MakeBasicPhysics();

            // Camera starts at grid (3.5, 1.75), the same point as the final cinematic frame added
            // below, so the fly-through ends where the camera began.
            camera = new GameCamera(BoxStatic.FromGridPosition(3.5f, 1.75f), 809.9f);
            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(440, 460), 0, 2.5f, 0);
                camera.cinematics.Add(new Vector2(440, 460), 0, 2.5f, 1.45f);
                camera.cinematics.Add(new Vector2(995, 330), 0, 1.5f, 1f);
                camera.cinematics.Add(new Vector2(995, 330), 0, 1.5f, .5f);
                // Count is read before the next Add, so DoorUnlockFrame is the index of the frame
                // that follows. Four frames precede it, so it is 4.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(995, 330), 0, 1.5f, .25f);
                camera.cinematics.Add(new Vector2(860, 475), 0, 2f, 1.75f);
            }
            else
            {
                camera.cinematics.Add(new Vector2(260.4606f, 527.6270f), 0, 2.5f, 0);
                camera.cinematics.Add(new Vector2(260.4606f, 527.6270f), 0, 2.5f, 1f);
                camera.cinematics.Add(BoxStatic.FromGridPosition(5.7f, .5f), 0, 2.5f, 1.2f);
                camera.cinematics.Add(BoxStatic.FromGridPosition(5.7f, .5f), 0, 2.5f, .5f);
                // Set the same way as in the other branch: four frames are already added, so
                // DoorUnlockFrame becomes 4.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(BoxStatic.FromGridPosition(5.7f, .5f), 0, 2.5f, .25f);
                // This frame's position equals PlayerStartPosition, so the dark-world fly-through
                // passes the spawn point before its closing frame.
                camera.cinematics.Add(new Vector2(839.5688f, 378.2057f), 0, 2.5f, 1.5f);
            }
            camera.cinematics.Add(BoxStatic.FromGridPosition(3.5f, 1.75f), 0, 0.8889987f, 1.5f);
            // Run is called only after every frame, including the shared closing frame, has been
            // added.
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundRuins);

            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            // Reset runs last in the constructor because it sets collision filtering on the key,
            // chain and balls, which exist only after AddNonStaticBlocks.
            Reset();
            // Reset does not clear this flag, so the vortex hint appears at most once for each
            // instance of the level.
            hasShownVortexHint = false;

            GameWorld.audioManager.LoadSong("Air Prelude", @"Music\Air Prelude");
            GameWorld.audioManager.SongPlay("Air Prelude", true);
            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();
            // The door sits higher in the dark layout (y 89.0 instead of 133.5). The rotation
            // 4.71238899 is 3π/2 radians, and the door leads to the level after this one.
            goal = new Goal(
                this, 
                GameWorld.EnableDarkWorlds
                    ? new Vector2(1007.6f, 89.0f)
                    : new Vector2(1007.6f, 133.5f),
                4.71238899f, .498f, LevelManager.GetNextLevel(levelTitle), ImageType.DoorwayNoBricks, false, false);
            LevelObjects.Add(goal);
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();
            if (GameWorld.EnableDarkWorlds)
            {
                // In the dark layout the key starts at grid (.4, 2.4) and receives the goal
                // created in AddGoal, so that method has to have run first.
                DynamicBodies.Add(key = new Key(this, .499f, goal, BoxStatic.FromGridPosition(.4f, 2.4f), 4.71238899f,
                                        GravityPlane.Normal));
                key.drawOffset = PerspectiveFinder.GetOffsetVector()*-.4f;
                // The chain's first end is the last body in DynamicBodies, which is the key added
                // just above. Inserting another dynamic body between the two adds would attach the
                // chain to that body instead.
                LevelObjects.Add(chain = new Chain(this, DynamicBodies[DynamicBodies.Count - 1],
                                                    BoxStatic.FromGridPosition(1.75f, 3), .075f));
                // Gives the chain the same perspective draw offset as the key (-.4 times the
                // offset vector), so the two line up on screen.
                chain.ForceDrawOffset = true;
                chain.ForcedDrawOffset = PerspectiveFinder.GetOffsetVector()*-.4f;
                LevelObjects.Add(new SingleImageScenery(this, .20001f, ImageType.LinkBase, new Vector2(299, 512),
                                                        (float) Math.PI/-2, .25f));
                // Two death balls, one on PlaneA and one on PlaneB. Only PlaneA gets a
                // GravityPlaneController below.
                DynamicBodies.Add(ballA = new DeathBall(this, .501f, new Vector2(262.4598f, 516.1138f), 1.413695f,
                                                    GravityPlane.PlaneA));
                ballA.UseBlueOverlay = true;
                DynamicBodies.Add(ballB = new DeathBall(this, .502f, new Vector2(983.5398f, 125.9601f), 1.623538f,
                                                        GravityPlane.PlaneB));
                ballB.UseBlueOverlay = true;
                LevelObjects.Add(new GravityPlaneController(this, new Vector2(0, 1), GravityPlane.PlaneA, null));
                RaindropManager raindropManager;
                // One raindrop manager per gravity plane, both built with identical settings.
                LevelObjects.Add(
                    raindropManager = new RaindropManager(this, .75f, GravityPlane.PlaneA, 1.5f, true, null, 4));
                raindropManager.UseTopAndBottomLayerDepthsButNotMiddle = true;
                LevelObjects.Add(
                    raindropManager = new RaindropManager(this, .75f, GravityPlane.PlaneB, 1.5f, true, null, 4));
                raindropManager.UseTopAndBottomLayerDepthsButNotMiddle = true;
            }
            else
            {
                // In the normal layout the key spawns at a fixed point with 33.4 added to y, and
                // it has no chain.
                DynamicBodies.Add(key = new Key(this, .499f, goal,
                                                new Vector2(421.9637f, 390.3264f + 33.4f), 4.71238899f, GravityPlane.Normal));
                key.drawOffset = Vector2.Zero;
                // Every fixture of the key gets friction .155, which governs how the key slides on
                // the platforms.
                foreach (Fixture fixture in key.body.FixtureList)
                {
                    fixture.Friction = .155f;
                }
                // The vortex sits at grid (3.5, 3.05) and appears only in the non-dark layout, the
                // only layout in which Update runs the hint timer.
                LevelObjects.Add(new Vortex(this, BoxStatic.FromGridPosition(3.5f, 3.05f), 180f));
            }
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();
            // All platforms from here through the one at grid (4, 4) share the
            // Platform_178_178_HorzCollide outline. They differ only in grid position and layer
            // depth, and some share the same depth.
            PhysicalBodies.Add(new Platform(this, xTrim, BoxStatic.FromGridPosition(5f, -.5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .001f, BoxStatic.FromGridPosition(6f, -.5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .002f, BoxStatic.FromGridPosition(6.7f, -.5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .002f, BoxStatic.FromGridPosition(7.7f, -.5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .002f, BoxStatic.FromGridPosition(7.7f, .5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .012f, BoxStatic.FromGridPosition(2f, .5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .013f, BoxStatic.FromGridPosition(3f, .5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .014f, BoxStatic.FromGridPosition(4f, .5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .015f, BoxStatic.FromGridPosition(4.7f, .5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .017f, BoxStatic.FromGridPosition(6.7f, .5f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .018f, BoxStatic.FromGridPosition(6.7f, 1f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .02f, BoxStatic.FromGridPosition(xTrim, 2f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .03f, BoxStatic.FromGridPosition(xTrim, 3f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .031f, BoxStatic.FromGridPosition(2.3f, 3f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .032f, BoxStatic.FromGridPosition(2.5f, 3f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .033f, BoxStatic.FromGridPosition(4.5f, 3f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .0335f, BoxStatic.FromGridPosition(5f, 3f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .04f, BoxStatic.FromGridPosition(xTrim, 4f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .041f, BoxStatic.FromGridPosition(1f, 4f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .042f, BoxStatic.FromGridPosition(2f, 4f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .0425f, BoxStatic.FromGridPosition(3f, 4f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            PhysicalBodies.Add(new Platform(this, xTrim - .043f, BoxStatic.FromGridPosition(4f, 4f), 0,
                                            ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true,
                                            false));
            // The two closing platforms use quarter-circle outlines through a constructor overload
            // that takes the image type instead of the two bool flags.
            PhysicalBodies.Add(new Platform(this, xTrim - .034f, BoxStatic.FromGridPosition(6.2f, 2.5f), 0,
                                            ObjectStatic.GetVertices(ImageType.quarterCircle178_2_collide),
                                            ImageType.quarterCircle178_2_collide));
            PhysicalBodies.Add(new Platform(this, xTrim - .0101f, BoxStatic.FromGridPosition(.8f, 1f), 0,
                                ObjectStatic.GetVertices(ImageType.quarterCircle178_4_collide),
                                ImageType.quarterCircle178_4_collide));
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            // Two background images and five overlays, all drawn at scale .625. The backgrounds
            // use depths .1 and .2, and the overlays use depths from .8 to .85.
            LevelObjects.Add(new SingleImageScenery(this, .2f, ImageType.W4L2Background1,
                            new Vector2(636, 353), 0, .625f));
            LevelObjects.Add(new SingleImageScenery(this, .1f, ImageType.W4L2Background1b,
                            new Vector2(636, 353), 0, .625f));

            LevelObjects.Add(new SingleImageScenery(this, .8f, ImageType.W4L2Overlay1,
                            new Vector2(1245, -449), 0, .625f));
            LevelObjects.Add(new SingleImageScenery(this, .801f, ImageType.W4L2Overlay2,
                            new Vector2(261, -449), 0, .625f));
            LevelObjects.Add(new SingleImageScenery(this, .802f, ImageType.W4L2Overlay3,
                            new Vector2(261, 480), 0, .625f));
            LevelObjects.Add(new SingleImageScenery(this, .803f, ImageType.W4L2Overlay4,
                            new Vector2(1192, 480), 0, .625f));
            LevelObjects.Add(new SingleImageScenery(this, .85f, ImageType.W4L2Overlay5,
                            new Vector2(1345, -649), 0, .625f));

            // The tree's area is a single circle of radius 170 centred at (1305, -639). Both of
            // the tree's images are Blank.
            var treearea = new ContainingArea();
            treearea.Add(
                new CircleArea(
                    new Vector2(1305, -639),
                    170));
            LevelObjects.Add(new Tree(this, .325f, ImageType.Blank, ImageType.Blank, Vector2.Zero, 12000000, treearea, false));


            // A 3 by 3 grid square with its (-1.5, -1.5) corner cut off, so its centroid is
            // shifted away from the origin.
            var box = new Vertices(new[]
                                       {
                                           BoxStatic.FromGridPosition(-1.05f, -1.5f),
                                           BoxStatic.FromGridPosition(1.5f, -1.5f),
                                           BoxStatic.FromGridPosition(1.5f, 1.5f),
                                           BoxStatic.FromGridPosition(-1.5f, 1.5f),
                                           BoxStatic.FromGridPosition(-1.5f, -1.05f),
                                       });
            // A 3 by 3 grid square with its (1.5, 1.5) corner cut off, the opposite corner from
            // box.
            var box2 = new Vertices(new[]
                                        {
                                            BoxStatic.FromGridPosition(-1.5f, -1.5f),
                                            BoxStatic.FromGridPosition(1.5f, -1.5f),
                                            BoxStatic.FromGridPosition(1.5f, 1.05f),
                                            BoxStatic.FromGridPosition(1.05f, 1.5f),
                                            BoxStatic.FromGridPosition(-1.5f, 1.5f),
                                        });
            // Each retention region is placed at its grid point plus the centroid of its own
            // polygon. Adding the centroid accounts for the offset that the cut corner introduces.
            LevelObjects.Add(new PlayerRetentionRegion(
                                 this, box,
                                 BoxStatic.FromGridPosition(6.7f, 3) + box.GetCentroid(),
                                 BoxStatic.FromGridPosition(5.2f, 1.5f), 1000000, 1000000));
            LevelObjects.Add(new PlayerRetentionRegion(
                                 this, box2,
                                 BoxStatic.FromGridPosition(xTrim, .5f) + box2.GetCentroid(),
                                 BoxStatic.FromGridPosition(1.8f, 2), 1000000, 1000000));

            if (GameWorld.EnableDarkWorlds)
            {
                // All four trigger regions receive this one empty list, and each receives it
                // twice.
                var blocks = new List<PhysicalBody>();
                LevelObjects.Add(new EscherianTriggerRegion(
                    this, BoxStatic.Get(BoxType.box1by1), new Vector2(622, 601), blocks, blocks, .5f));
                LevelObjects.Add(new EscherianTriggerRegion(
                    this, BoxStatic.Get(BoxType.box1by1), new Vector2(534, 333), blocks, blocks, .5f));
                LevelObjects.Add(new EscherianTriggerRegion(
                    this, BoxStatic.Get(BoxType.box1by2), new Vector2(712, 334), blocks, blocks, .5f));
                LevelObjects.Add(new EscherianTriggerRegion(
                    this, BoxStatic.Get(BoxType.boxp5byp5), new Vector2(578, 467), blocks, blocks, .15f));

                // Entering the 15 by 15 trigger at (580, 459) activates a separate 1 by 1 ignore
                // region at (459, 535).
                LevelObjects.Add(new ShadowIgnoreTriggerRegion(
                    this, BoxStatic.Get(BoxType.box15by15), new Vector2(580, 459),
                    new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(459, 535))));

            }

        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            // Same point as the closing cinematic frame of the dark branch. Rotation 0 resets any
            // orientation carried over from before.
            PlayerStartPosition = new Vector2(839.5688f, 378.2057f);
            PlayerStartRotation = 0;
        }

        public override void Reset()
        {
            // Reset also runs after level setup, so it rebuilds state that a retry may have
            // changed while the shadow thread is stopped.
            ShadowDisplay.StopThread();
            base.Reset();
            // Any visible hint is faded out and dropped on reset. The timestamp is zeroed so the
            // hint timer restarts only once the player is seen outside every region.
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }
            vortexEntryTime = 0;
            // key is assigned only in AddNonStaticBlocks, so it can be null only when Reset runs
            // before that method.
            if (key != null)
            {
                key.IgnoreCollisionWith(GameWorld.player.body);
            }
            // chain, ballA and ballB exist only in the dark layout, and this block has no null
            // checks. It relies on AddNonStaticBlocks having run with the same EnableDarkWorlds
            // value.
            if (GameWorld.EnableDarkWorlds)
            {
                // The collision exclusions are applied again after base.Reset each time. The chain
                // passes through the player and both balls, and neither ball collides with the
                // player.
                chain.IgnoreCollision(GameWorld.player.body);
                chain.IgnoreCollision(ballA.body);
                chain.IgnoreCollision(ballB.body);
                ballA.IgnoreCollisionWith(GameWorld.player.body);
                ballB.IgnoreCollisionWith(GameWorld.player.body);
            }    
            GameWorld.player.LayerDepth = .5f;
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Returns the hint delay in TimeSpan ticks. It is 30 seconds (300,000,000 ticks) if the
        /// player has backtracked for over 5 seconds, has completed world 2, or has won the game,
        /// and 6 seconds (60,000,000 ticks) otherwise.
        /// </summary>
        private long GetHintPopupTime()
        {
            if (TimeBacktracker.HasBacktrackedForOver5Seconds || LevelTimesManager.HasCompletedWorld(2) || GameWorld.HasWonGame)
            {
                return 30*TimeSpan.TicksPerSecond;
            }
            return 6*TimeSpan.TicksPerSecond;
        }

        public override void Update()
        {
            base.Update();
            if (!GameWorld.EnableDarkWorlds)
            {
                // The hint needs three things: it has not been shown yet, a timestamp has been
                // recorded since Reset, and the time elapsed since the player was last outside
                // every region exceeds GetHintPopupTime. Example: a timestamp at 100 s with
                // BacktrackNow at 107 s gives 7 s, which is more than the default 6 s, so the hint
                // is shown.
                if (!hasShownVortexHint && !GameWorld.EnableDarkWorlds && vortexEntryTime != 0
                    && GameClock.BacktrackNow - vortexEntryTime > GetHintPopupTime())
                {
                    hasShownVortexHint = true;
                    GameWorld.screens.Play(popup = new TheVortexHintScreen());
                }
                // While the player intersects no region, the timestamp keeps moving forward and
                // any open hint is faded out. Once the player enters a region, the timestamp
                // freezes and the elapsed time grows.
                if (GameWorld.player.intersectingRegions.WorldPoints.Count == 0)
                {
                    vortexEntryTime = GameClock.BacktrackNow;
                    if (popup != null)
                    {
                        popup.BeginFadeOut();
                        popup = null;
                    }
                }
            }
            
            
        }
    }
}
