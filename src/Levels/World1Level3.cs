/*
 * Builds one puzzle level: a scripted camera fly-through, a goal door, fixed terrain polygons,
 * rolling death balls, scenery images and trigger regions. The constructor pauses the shadow
 * thread, then calls AddGoal, SetPlayerSpawnPoint, AddStaticPlatforms, AddNonStaticBlocks and
 * AddAdditionalLevelObjects, then Reset, and resumes the thread. When GameWorld.EnableDarkWorlds
 * is set, four more balls and an uncollected wisp are added. Each Update then keeps the door
 * locked while any DeathBall sits near one spot. It also marks the wisp as picked up while the
 * player is dying or time is being backtracked, and unmarks it once backtracking has no active
 * states.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TheBridge.Cameras;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels.Enums;
using TheBridge.Rendering;
using TheBridge.Screens;
using TheBridge.WispManagement;

namespace TheBridge.Levels
{
    class World1Level3 : LevelBase
    {
        /// <summary>
        /// ball is always created, so Reset can use it without a check; ball2 to ball5 are only
        /// assigned when dark worlds are enabled in AddNonStaticBlocks and otherwise stay null.
        /// </summary>
        private DeathBall ball, ball2, ball3, ball4, ball5;
        /// <summary>
        /// Assigned in AddGoal; in dark-world mode Update rewrites CanDoorBeOpened on every frame.
        /// </summary>
        private Goal goal;
        /// <summary>
        /// Stays null unless dark worlds are enabled and the MirroredMenace wisp has not yet been
        /// collected when AddAdditionalLevelObjects runs.
        /// </summary>
        private Wisp wisp;

        /// <summary>
        /// Creates the level.
        /// </summary>
        public World1Level3()
            : base(LevelTitle.World1Level3, GameWorld.EnableDarkWorlds ? 0.05f : 0.0075f,
            new Vector2(-389.6029f, -313.3846f))
        {
            // Stop shadow update for speed and reset changes done via Backtrack
            Settings.MakeBasicPhysics();
            ShadowDisplay.StopThread();

            // The camera starts at (0, 120), the same point the last cinematic stop returns to, so
            // playback ends where the level view begins.
            camera = new GameCamera(new Vector2(0, 120), 534);
            // Normal mode frames the first ball's area and then the goal door position (205.5,
            // 161.5); dark mode frames three other points instead. Each location is added twice in
            // a row with different final arguments.
            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(-203.9372f, -213.5706f), 4.0349894f, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(-203.9372f, -213.5706f), 4.0349894f, 2.5f, 1.5f);
                camera.cinematics.Add(new Vector2(205.5f, 161.5f), 4.0349894f, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(205.5f, 161.5f), 4.0349894f, 2.5f, 1f);
            }
            else
            {
                camera.cinematics.Add(new Vector2(-148f, -215f), 4.0349894f, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(-148f, -215f), 4.0349894f, 2.5f, 1.5f);
                camera.cinematics.Add(new Vector2(-249f, 225f), 4.0349894f, 2.5f, 0.75f);
                camera.cinematics.Add(new Vector2(-249f, 225f), 4.0349894f, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(230f, 92f), 4.0349894f, 2.5f, 0.75f);
                camera.cinematics.Add(new Vector2(230f, 92f), 4.0349894f, 2.5f, 1f);
            }
            // Both modes end on the player spawn point set in SetPlayerSpawnPoint and then go back
            // to the camera start.
            camera.cinematics.Add(new Vector2(-103.43f, 66.702f), 4.0349894f, 2.5f, 1f);
            camera.cinematics.Add(new Vector2(0, 120), 4.0349894f, 1.3483148f, 1.25f);
            // Run is called only after every stop has been added.
            camera.cinematics.Run();
            background = new BackgroundManager(this, ImageType.BackgroundValley);

            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            // Reset must come after AddNonStaticBlocks, because it calls methods on ball and would
            // fail on a null field.
            Reset();

            // Start level music
            GameWorld.audioManager.LoadSong("Wizardtorium", "Music\\Wizardtorium");
            GameWorld.audioManager.SongPlay("Wizardtorium", true);

            // Restart shadow update for speed
            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();
            // The door sits at the same point the normal-mode cinematic pans to, and it leads to
            // whatever LevelManager reports as the level after this one.
            LevelObjects.Add(goal = new Goal(this, new Vector2(205.5f, 161.5f), 0.53748107f, 0.1501f,
                LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, true, false));
            // This is a squared distance: 90 * 60 = 5400, so the enter range is a radius of about
            // 73.5 units (the square root of 5400).
            goal.EnterDistanceSquared = 90 * 60;
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();

            // Every mode gets this ball; Reset and Update both depend on it being present.
            DynamicBodies.Add(ball = new DeathBall(this, 0.51f, new Vector2(-205.9318f, -215.5647f), 0.636059f, GravityPlane.Normal));

            if (GameWorld.EnableDarkWorlds)
            {
                DynamicBodies.Add(ball2 = new DeathBall(this, 0.5101f, new Vector2(254.8034f, 21.7476f), -0.1278967f, GravityPlane.Normal));
                DynamicBodies.Add(ball3 = new DeathBall(this, 0.5102f, new Vector2(-278.1539f, 174.4436f), 0.2889398f, GravityPlane.Normal));
                DynamicBodies.Add(ball4 = new DeathBall(this, 0.5103f, new Vector2(-89.95421f, -215.4565f), 1.761662f, GravityPlane.Normal));
                DynamicBodies.Add(ball5 = new DeathBall(this, 0.5104f, new Vector2(-219.8259f, 274.641f), 0.03821514f, GravityPlane.Normal));
            }
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // Farseer's CircleShape takes radius then density, so these two static circles have
            // radii 100 and 200.
            PhysicalBodies.Add(new Platform(this, 0.1f, new Vector2(-265f, -371f), 0, new CircleShape(100, 1), 0.5f, true, false));
            PhysicalBodies.Add(new Platform(this, 0.1f, new Vector2(-459f, -261f), 0, new CircleShape(200, 1), 0.5f, true, false));

            // All four polygons share the origin (-523, -431), so their local points line up in
            // one frame. Local (50, 50) lands at world (-473, -381), and this wall's corner at
            // (438, 363) meets the next polygon's first point (438, 364).
            PhysicalBodies.Add(new Platform(this, 0.21f, new Vector2(-523f, -431f), 0,
                new Vertices(new Vector2[]
                {
                    new Vector2(50f,50f), new Vector2(227f,50f), new Vector2(257f,50f), new Vector2(268f,50f), new Vector2(274f,50f),
                    new Vector2(278f,50f), new Vector2(281f,50f), new Vector2(283f, 50f), new Vector2(285f,50f), new Vector2(285f,285f),
                    new Vector2(285f,325f), new Vector2(285f,340f), new Vector2(285f,348f), new Vector2(285f,353f), new Vector2(285f,356f),
                    new Vector2(285f,358f), new Vector2(285f,360f), new Vector2(285f,362f), new Vector2(413f,363f), new Vector2(426f,363f),
                    new Vector2(431f,363f), new Vector2(434f,363f), new Vector2(436f,363f), new Vector2(438f,363f), new Vector2(438f,370f),
                    new Vector2(425f,371f), new Vector2(119f, 527f), new Vector2(74f, 550f), new Vector2(64f,555f), new Vector2(58f,558f),
                    new Vector2(55f, 559f), new Vector2(53f,560f), new Vector2(51f,561f), new Vector2(50f,305f)
                }), true, false)); // vertical wall

            PhysicalBodies.Add(new Platform(this, 0f, new Vector2(-523f, -431f), 0,
                new Vertices(new Vector2[]
                {
                    new Vector2(438f, 364f), new Vector2(438f, 387f), new Vector2(433f, 415f), new Vector2(426f, 438f), new Vector2(419f, 455f),
                    new Vector2(409f, 474f), new Vector2(391f, 500f), new Vector2(372f, 520f), new Vector2(360f, 531f), new Vector2(337f, 547f),
                    new Vector2(219f, 615f), new Vector2(196f, 628f), new Vector2(192f, 630f), new Vector2(85f, 630f), new Vector2(67f, 630f),
                    new Vector2(60f, 630f), new Vector2(56f, 630f), new Vector2(53f, 630f), new Vector2(51f, 630f), new Vector2(50f, 595f),
                    new Vector2(50f, 577f), new Vector2(50f, 570f), new Vector2(50f, 566f), new Vector2(50f, 563f), new Vector2(340f, 414f)
                }), true, true)); // cylindrical barrel (Top of first step also)

            // This polygon starts at local (50, 631), one unit below the previous polygon's bottom
            // edge at y = 630, and its point (608, 1034) borders the main polygon's (608, 1033).
            PhysicalBodies.Add(new Platform(this, 0.1f, new Vector2(-523f, -431f), 0,
                new Vertices(new Vector2[]
                {
                    new Vector2(50f,631f), new Vector2(158f,631f), new Vector2(177f,631f), new Vector2(184f,631f), new Vector2(188f,631f),
                    new Vector2(191f,631f), new Vector2(209f,659f), new Vector2(267f,762f), new Vector2(276f,774f), new Vector2(316f,846f),
                    new Vector2(337f,882f), new Vector2(344f,893f), new Vector2(346f,896f), new Vector2(347f,898f), new Vector2(452f,838f),
                    new Vector2(473f,826f), new Vector2(479f,823f), new Vector2(482f,821f), new Vector2(484f,820f), new Vector2(547f,927f),
                    new Vector2(586f,995f), new Vector2(597f,1014f), new Vector2(601f,1021f), new Vector2(604f,1027f), new Vector2(606f,1030f),
                    new Vector2(607f,1032f), new Vector2(608f,1034f), new Vector2(329f,1035f), new Vector2(189f,1035f), new Vector2(136f,1035f),
                    new Vector2(110f,1035f), new Vector2(94f,1035f), new Vector2(84f,1035f), new Vector2(77f,1035f), new Vector2(72f,1035f),
                    new Vector2(68f,1035f), new Vector2(65f,1035f), new Vector2(62f,1035f), new Vector2(59f,1035f), new Vector2(57f,1035f),
                    new Vector2(55f,1035f), new Vector2(53f,1035f), new Vector2(51f,1035f), new Vector2(50f,832f)
                }), true, false)); // Left wall leading to rest of level. Bottom too

            // This is the largest outline. It starts at (286, 50), right beside the first wall's x
            // = 285 edge, and closes back down the same x range at (286, 126).
            PhysicalBodies.Add(new Platform(this, 0.16f, new Vector2(-523f, -431f), 0,
                new Vertices(new Vector2[]
                {
                    new Vector2(286f, 50), new Vector2(871f, 50), new Vector2(969f, 50), new Vector2(1006f, 50), new Vector2(1024f, 50),
                    new Vector2(1035f, 50), new Vector2(1042f, 50), new Vector2(1047f, 50), new Vector2(1051f, 50), new Vector2(1054f, 50),
                    new Vector2(1057f, 50), new Vector2(1059f, 50), new Vector2(1061f, 50), new Vector2(1063f, 50), new Vector2(1065f, 50),
                    new Vector2(1065f, 789f), new Vector2(1065f, 913f), new Vector2(1065f, 959f), new Vector2(1065f, 982f), new Vector2(1065f, 996f),
                    new Vector2(1065f, 1005f), new Vector2(1065f, 1011f), new Vector2(1065f, 1016f), new Vector2(1065f, 1020f), new Vector2(1065f, 1023f),
                    new Vector2(1065f, 1026f), new Vector2(1065f, 1028f), new Vector2(1065f, 1030f), new Vector2(1065f, 1032f), new Vector2(1065f, 1034),
                    new Vector2(836f, 1035f), new Vector2(721f, 1035f), new Vector2(678f, 1035), new Vector2(656f, 1035), new Vector2(643f, 1035),
                    new Vector2(634f, 1035), new Vector2(628f, 1035), new Vector2(623f, 1035), new Vector2(619f, 1035), new Vector2(616f, 1035),
                    new Vector2(613f, 1035), new Vector2(611f, 1035), new Vector2(608f, 1033f), new Vector2(487f, 821f), new Vector2(480f, 812f),
                    new Vector2(420f, 708f), new Vector2(411f, 692f), new Vector2(409f, 688f), new Vector2(424f, 678f), new Vector2(444f, 669f),
                    new Vector2(467f, 662f), new Vector2(500f, 657f), new Vector2(531f, 657f), new Vector2(556f, 660f), new Vector2(573f, 664f),
                    new Vector2(606f, 676), new Vector2(759f, 765f), new Vector2(763f, 767), new Vector2(900f, 531f), new Vector2(912f, 510f),
                    new Vector2(915f, 504f), new Vector2(917f, 500f), new Vector2(917f, 498f), new Vector2(846f, 456f), new Vector2(811, 436),
                    new Vector2(801, 430), new Vector2(793, 426), new Vector2(790, 424), new Vector2(786, 422), new Vector2(784, 421),
                    new Vector2(782, 420), new Vector2(771, 436), new Vector2(755, 467), new Vector2(748, 476), new Vector2(729, 512),
                    new Vector2(711, 543), new Vector2(708, 548), new Vector2(706, 550), new Vector2(698, 547), new Vector2(684, 538),
                    new Vector2(667, 524), new Vector2(651, 508), new Vector2(639, 494), new Vector2(625, 473), new Vector2(615, 454),
                    new Vector2(607, 433), new Vector2(601, 412), new Vector2(597, 390), new Vector2(596, 234), new Vector2(596, 218),
                    new Vector2(596, 212), new Vector2(596, 208), new Vector2(596, 206), new Vector2(596, 204), new Vector2(301, 204),
                    new Vector2(293,204), new Vector2(289, 204), new Vector2(287, 204), new Vector2(286f, 126)
                }), true, false)); // Main part of level, Left wall, top wall

            // A rotation of -0.5135988 radians is about -29.4 degrees.
            PhysicalBodies.Add(new Platform(this, 0.11f, new Vector2(-48, 282), -0.5135988f, BoxStatic.Get(BoxType.boxp5by1), true, false));
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            LevelObjects.Add(new SingleImageScenery(this, 0.15f, ImageType.TheMenaceBackground1, new Vector2(124.5f, 55.5f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.2f, ImageType.TheMenaceBackground2, new Vector2(-190.75f, -99f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.TheMenaceBackground3, new Vector2(-172.25f, 354.25f), 0f));

            LevelObjects.Add(new SingleImageScenery(this, 0.8010f, ImageType.TheMenaceOverlay1, new Vector2(-495f, -498f), 0));
            LevelObjects.Add(new SingleImageScenery(this, 0.8020f, ImageType.TheMenaceOverlay2, new Vector2(502f, -498f), 0));
            LevelObjects.Add(new SingleImageScenery(this, 0.8030f, ImageType.TheMenaceOverlay3, new Vector2(502f, 499f), 0));
            LevelObjects.Add(new SingleImageScenery(this, 0.8040f, ImageType.TheMenaceOverlay4, new Vector2(-495f, 499f), 0));

            // One empty list instance is passed as both list arguments to every trigger region
            // below, so all five regions share the same object.
            var platformEsch = new List<PhysicalBody>();
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-34f, -47f), platformEsch, platformEsch, 0.18f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(26f, -225f), platformEsch, platformEsch, 0.18f));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(-152, -225), platformEsch, platformEsch, 0.5f));

            // The box corners are copied into a fresh four-element array, and the Vertices built
            // from it holds its own points. Rotate therefore changes only this list and leaves the
            // shape returned by BoxStatic.Get as it was. List CopyTo throws if the box has more
            // than four points.
            var boxPointsExpanded = new Vector2[4];
            BoxStatic.Get(BoxType.box1by1).CopyTo(boxPointsExpanded);
            var cliffEschSlant = new Vertices(boxPointsExpanded);
            // -PI / 6 is a 30 degree clockwise turn about the shape's local origin.
            cliffEschSlant.Rotate(-(float)Math.PI / 6);
            // The next two regions receive the same rotated Vertices instance.
            LevelObjects.Add(new EscherianTriggerRegion(this, cliffEschSlant, new Vector2(-168, 332f), platformEsch, platformEsch, 0.125f));
            LevelObjects.Add(new EscherianTriggerRegion(this, cliffEschSlant, new Vector2(-258, 177f), platformEsch, platformEsch, 0.18f));

            // Reassigning the variable leaves the two regions above holding the earlier slanted
            // box, since they keep their own reference.
            boxPointsExpanded = new Vector2[4];
            BoxStatic.Get(BoxType.boxp5by1).CopyTo(boxPointsExpanded);
            cliffEschSlant = new Vertices(boxPointsExpanded);
            cliffEschSlant.Rotate(-(float)Math.PI / 6);
            // The trigger area (a 15-by-15 box at grid cell 4, 4) is separate from the slanted
            // region it controls at (-158, 248).
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box15by15),
               BoxStatic.FromGridPosition(4, 4), new ShadowIgnoreRegion(this, cliffEschSlant, new
                Vector2(-158, 248))));
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1),
               new Vector2(-34, -38), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1),
               new Vector2(-191, -47))));

            // Skipping creation once the wisp is collected leaves the wisp field null, which
            // Update checks before writing to it.
            if (GameWorld.EnableDarkWorlds && !WispManager.HasPickedUpWisp(WispType.MirroredMenace))
            {
                LevelObjects.Add(wisp = new Wisp(this, 0.05f, new Vector2(-214.968f, -223.4568f), WispType.MirroredMenace));
            }
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            // This matches the second-to-last cinematic stop, so the fly-through passes over the
            // spawn before returning to the camera start.
            PlayerStartPosition = new Vector2(-103.43f, 66.702f);
            PlayerStartRotation = -4.035214f;
        }

        public override void Reset()
        {
            // Stop shadow update for speed and reset changes done via Backtrack
            ShadowDisplay.StopThread();

            // Per-ball settings are applied after base.Reset, so they are in place after every
            // reset and not only at construction.
            base.Reset();

            // Ignore collision stuff
            ball.IgnoreCollisionWith(GameWorld.player.body);
            // Each ball gets the same two settings, and its draw offset is cleared back to zero on
            // every reset.
            ball.drawOffset = Vector2.Zero;
            // The optional balls exist only in dark-world mode, so each one is checked for null
            // first.
            if (ball2 != null)
            {
                ball2.IgnoreCollisionWith(GameWorld.player.body);
                ball2.drawOffset = Vector2.Zero;
            }
            if (ball3 != null)
            {
                ball3.IgnoreCollisionWith(GameWorld.player.body);
                ball3.drawOffset = Vector2.Zero;
            }
            if (ball4 != null)
            {
                ball4.IgnoreCollisionWith(GameWorld.player.body);
                ball4.drawOffset = Vector2.Zero;
            }
            if (ball5 != null)
            {
                ball5.IgnoreCollisionWith(GameWorld.player.body);
                ball5.drawOffset = Vector2.Zero;
            }

            if (GameWorld.EnableDarkWorlds)
            {
                // An uncollected wisp is made available again on each reset. Once WispManager
                // records it as collected, the flag is left alone.
                if (!WispManager.HasPickedUpWisp(WispType.MirroredMenace))
                {
                    wisp.pickedUp = false;
                }
            }

            // Restart shadow update for speed
            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            // The player null check guards the reads of GameWorld.player below, since Update can
            // run before a player exists.
            if (GameWorld.EnableDarkWorlds && GameWorld.player != null)
            {
                if (!WispManager.HasPickedUpWisp(WispType.MirroredMenace))
                {
                    // The as-cast yields null when previousStates is some other type, and the
                    // reset step below is then skipped.
                    var backtrackPlayer = GameWorld.player.previousStates as TheBridge.Clock.PlayerBacktrackStateManager;
                    if (backtrackPlayer != null)
                    {
                        // When backtracking has no active movement states, the wisp is unmarked.
                        // This reverses the marking applied after base.Update during dying or
                        // backtracking.
                        if (backtrackPlayer.ActiveMovementStates == null)
                        {
                            wisp.pickedUp = false;
                        }
                    }
                }
            }
            // base.Update runs between the two dark-world blocks: the wisp is unmarked before it,
            // and the door and wisp are updated after it.
            base.Update();
            if(GameWorld.EnableDarkWorlds){
                // areExists becomes true as soon as any DeathBall is within 160 units of (277,
                // 45). The squared length is compared against 25600 to avoid a square root. A body
                // at (254.8, 21.7) is about 22.2 and 23.3 away on each axis, giving a squared
                // distance near 1033, well under 25600.
                var areExists = false;
                for (int i = 0; i < DynamicBodies.Count; i++)
                {
                    // The as-cast skips any dynamic body that is not a DeathBall.
                    var deathBall = DynamicBodies[i] as DeathBall;
                    if (deathBall != null)
                    {
                        if ((deathBall.body.Position - new Vector2(277f, 45f)).LengthSquared() < 160 * 160)
                        {
                            areExists = true;
                            break;
                        }
                    }
                }
                // The door can be opened only on frames where no ball is inside that radius; the
                // flag is recomputed every frame, so it reopens as soon as the area is empty.
                goal.CanDoorBeOpened = !areExists;
                // While the player is dying or the time backtracker is active, the wisp is marked
                // as picked up. The null check covers runs where it was never created.
                if (GameWorld.player.state == PlayerState.Dying || 
                    TheBridge.Clock.TimeBacktracker.IsActive())
                {
                    if (wisp != null)
                    {
                        wisp.pickedUp = true;
                    }
                }
            }
        }
    }
}
