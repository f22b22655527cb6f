/*
 * Builds the hub-world house as a platform with five extra collision platforms, and fades its
 * overlays, bookcase, basement and world pictures based on player position, world progress and
 * time backtracking. The constructor creates every child platform and scenery piece, then calls
 * Reset so the starting transparencies come from the same rules Reset uses. Each Update eases the
 * tfloat values toward their targets, then folds the bookcase value, inner overlay and a basement
 * load multiplier into BasementTransparency, which the coverups and Draw both read. Draw stacks
 * the house textures at fixed layer depths and draws the basement or its coverups depending on
 * that value.
 */
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;
using TheBridge.Storage;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.LevelObjects;

namespace TheBridge.Levels.Hub
{
    class HubHouse : Platform
    {
        /// <summary>
        /// Drives the bookcase fade; Update also multiplies it into BasementTransparency, so the
        /// basement only shows as far as the bookcase does.
        /// </summary>
        readonly tfloat bookcaseTransparency;
        /// <summary>
        /// Alpha of the inner house overlay; 1 hides the interior, and the basement shows only as
        /// much as (1 - this value) allows.
        /// </summary>
        readonly tfloat innerOverlayTransparency;
        readonly List<SingleImageScenery> basementObjects;
        readonly tfloat outerOverlayTransparency;
        readonly Vector2 drawSpot;
        readonly SmokeContainer smoke;
        /// <summary>
        /// Indexed by world number minus one, so index i is shown once world i + 1 is completed.
        /// </summary>
        readonly SingleImageScenery[] worldPictures;
        /// <summary>
        /// Extra collision platforms; each is also added to the level's PhysicalBodies, and
        /// IgnoreCollisionWith walks this list.
        /// </summary>
        readonly List<Platform> others;
        readonly ContainingArea houseRoofArea, houseSecondFloor;
        readonly SingleImageScenery bookcase;
        readonly List<SingleImageScenery> basementCoverups;

        /// <summary>
        /// Recomputed at the end of every Update from bookcase, inner overlay and load multiplier,
        /// so writes from elsewhere last only until the next Update.
        /// </summary>
        public float BasementTransparency; // what is used for the wall

        /// <summary>
        /// Kept between 0 and 1 by Update, rising while the basement content is loaded and falling
        /// while it is not; starts at 0 in the configuration intro.
        /// </summary>
        float basementTransparencyMultiplier;

        public HubHouse(Level level, Vector2 position)
            : base(level, 1.0f, position, 0, ObjectStatic.GetVertices(ImageType.HouseForeground),
            new Vector2(1004, 852.5f) - 1.74f * PerspectiveFinder.GetOffsetVector(),
            0.57471263f, true)
        {
            this.basementObjects = new List<SingleImageScenery>();
            this.basementCoverups = new List<SingleImageScenery>();
            // Smoke spans from 109.5 to 145.5 to the right of the house position, at 473 above it.
            this.smoke = new SmokeContainer(this.level, position + new Vector2(109.5f, -473), position + new Vector2(145.5f, -473), 0.520002f, GravityPlane.Normal);

            // The inner overlay starts hidden only outside the intro and after world 1 is
            // completed; Reset repeats this same rule, so a change here must be made there too.
            bool shouldStartInnerOverlayInvisible =
                level.levelTitle != LevelTitle.HubWorldConfigurationIntro && LevelTimesManager.HasCompletedWorld(1);
            bool shouldStartOuterOverlayInvisible = level.levelTitle != LevelTitle.HubWorldConfigurationIntro;

            this.innerOverlayTransparency = new tfloat(shouldStartInnerOverlayInvisible ? 0 : 1);
            this.outerOverlayTransparency = new tfloat(shouldStartOuterOverlayInvisible ? 0 : 1);

            // Bookcase and basement start either fully shown or fully hidden; a partial fade only
            // happens through Update.
            this.bookcaseTransparency = new tfloat(ShouldStartBookcaseVisible() ? 1.0f : 0.0f);

            this.basementTransparencyMultiplier = level.levelTitle == LevelTitle.HubWorldConfigurationIntro ? 0 : 1;

            #region Collision outlines

            // Five outlines, each becoming its own Platform; their shared edges meet exactly (x
            // 821/822, x 326/327, y 162/163, y 300/301) so the pieces form one continuous surface.
            List<Vertices> otherVerticesList = new List<Vertices>();
            // Must be in this order, since IDs matter for PhysicalObject ID priority when collision occurs
            // (It's possible React() is called for ALL of the Properties instead of just one.)
            otherVerticesList.Add(new Vertices(new Vector2[]
            {
                new Vector2(822, 163),
                new Vector2(883, 163),
                new Vector2(883, 851),
                new Vector2(822, 851)
            }));
            // Outline 1 covers y 83 to 162, sitting directly on top of the rectangle of outline 0,
            // which starts at y 163.
            otherVerticesList.Add(new Vertices(new Vector2[]
            {
                new Vector2(822,  83),
                new Vector2(865, 138),
                new Vector2(875, 151),
                new Vector2(879, 157),
                new Vector2(881, 159),
                new Vector2(882, 161),
                new Vector2(851, 162),
                new Vector2(836, 162),
                new Vector2(830, 162),
                new Vector2(827, 162),
                new Vector2(825, 162),
                new Vector2(823, 162),
                new Vector2(822, 123)
            }));
            // Outline 2 spans x 327 to 821 and y 19 to 300, meeting outline 1 along x 821/822.
            otherVerticesList.Add(new Vertices(new Vector2[]
            {
                new Vector2(327,  19),
                new Vector2(663,  19),
                new Vector2(720,  19),
                new Vector2(742,  19),
                new Vector2(753,  19),
                new Vector2(760,  19),
                new Vector2(765,  19),
                new Vector2(769,  19),
                new Vector2(772,  19),
                new Vector2(805,  60),
                new Vector2(818,  77),
                new Vector2(821,  81),

                new Vector2(821, 246),
                new Vector2(821, 274),
                new Vector2(821, 284),
                new Vector2(821, 290),
                new Vector2(821, 293),
                new Vector2(821, 296),
                new Vector2(821, 298),
                new Vector2(821, 300),

                new Vector2(450, 300),
                new Vector2(388, 300),
                new Vector2(365, 300),
                new Vector2(353, 300),
                new Vector2(346, 300),
                new Vector2(341, 300),
                new Vector2(337, 300),
                new Vector2(334, 300),
                new Vector2(332, 300),
                new Vector2(330, 300),
                new Vector2(328, 300),
                new Vector2(327, 159)
            }));
            // Outline 3 spans x 81 to 326 at y 240 to 300, meeting outline 2 along x 326/327.
            otherVerticesList.Add(new Vertices(new Vector2[]
            {
                new Vector2( 81, 240),
                new Vector2(265, 240),
                new Vector2(296, 240),
                new Vector2(308, 240),
                new Vector2(314, 240),
                new Vector2(318, 240),
                new Vector2(321, 240),
                new Vector2(323, 240),
                new Vector2(325, 240),
                new Vector2(326, 271),

                new Vector2(326, 286),
                new Vector2(326, 292),
                new Vector2(326, 295),
                new Vector2(326, 297),
                new Vector2(326, 299),

                new Vector2(203, 300),
                new Vector2(141, 300),
                new Vector2(118, 300),
                new Vector2(106, 300),
                new Vector2( 99, 300),
                new Vector2( 94, 300),
                new Vector2( 91, 300),
                new Vector2( 88, 300),
                new Vector2( 86, 300),
                new Vector2( 84, 300),
                new Vector2( 82, 300),
                new Vector2( 81, 269)
            }));
            // Outline 4 runs down from y 301 to 678 below outline 3, with a step out to x 161
            // between y 604 and 634.
            otherVerticesList.Add(new Vertices(new Vector2[]
            {
                new Vector2( 81, 301),
                new Vector2( 95, 301),
                new Vector2( 98, 301),
                new Vector2( 99, 554),
                new Vector2( 99, 580),
                new Vector2( 99, 590),
                new Vector2( 99, 595),
                new Vector2( 99, 598),
                new Vector2( 99, 600),
                new Vector2( 99, 602),
                new Vector2(100, 604),
                new Vector2(146, 604),
                new Vector2(154, 604),
                new Vector2(158, 604),
                new Vector2(160, 604),
                new Vector2(161, 620),
                new Vector2(161, 628),
                new Vector2(161, 632),
                new Vector2(161, 634),
                new Vector2(109, 635),
                new Vector2(103, 635),
                new Vector2(100, 635),
                new Vector2( 99, 671),
                new Vector2( 99, 675),
                new Vector2( 99, 677),
                new Vector2( 89, 678),
                new Vector2( 84, 678),
                new Vector2( 82, 678),
                new Vector2( 81, 489)
            }));

            // Advances in step with i, so it always equals the outline index.
            int current = 0;

            this.others = new List<Platform>();
            for (int i = 0; i < otherVerticesList.Count; i++)
            {
                // Outlines 1 and 2 are placed at the fixed point (748.75, 229) instead of the
                // house position; the final flag is true only for outlines 0 and 2.
                Platform platform = new Platform(level, 0.300f, (current == 1 || current == 2) ?
                    new Vector2(748.75f, 200 + 29) : position, 0,
                    otherVerticesList[i], 
                    new Vector2(1004, 852.5f) - 1.74f * PerspectiveFinder.GetOffsetVector(),
                        0.57471263f, true, current == 0 || current == 2);
                current++;

                this.others.Add(platform);
                // Registered with the level here, so these bodies take part in physics even though
                // only this class holds them as a group.
                this.level.PhysicalBodies.Add(platform);
            }

            // One 15-by-15 trigger box at (1000, 850) owns two shadow-ignore regions, one at
            // (1007, 223) and one at (764, -242).
            this.level.LevelObjects.Add(new ShadowIgnoreTriggerRegion(level, BoxStatic.Get(BoxType.box15by15), new Vector2(1000, 850),
                new ShadowIgnoreRegion[] { new ShadowIgnoreRegion(level, BoxStatic.Get(BoxType.box1byp5), new Vector2(1007, 223)),
                new ShadowIgnoreRegion(level, BoxStatic.Get(BoxType.box6by3), new Vector2(764, -242)) }));

            #endregion

            bookcase = new SingleImageScenery(level, 0.519999f, ImageType.Bookcase, position + new Vector2(195, 285), 0, 0.28735632f);

            // Starts hidden; from the first Update on it is overwritten each frame with the
            // bookcase fade times the basement multiplier.
            bookcase.Transparency = 0;

            if (!GameWorld.IsInTrialMode)
            {
                // Outside trial mode the bookcase is also listed among the hub world's
                // after-world-3 objects.
                level.LevelAsHubWorld.afterWorld3objects.Add(bookcase);
            }

            houseRoofArea = new ContainingArea();
            houseRoofArea.Add(new RectangleArea(position.X - 500, position.Y - 650, 800, 400));
            houseSecondFloor = new ContainingArea();
            houseSecondFloor.Add(new RectangleArea(position.X - 500, position.Y - 200, 800, 300));

            // The six basement backgrounds sit at depths just above 0.11, below the overlays added
            // next at 0.175 and up.
            basementObjects.Add(new SingleImageScenery(this.level, 0.116f, ImageType.BasementBackground0, new Vector2(708.75f, 744f), 0)); // First test
            basementObjects.Add(new SingleImageScenery(this.level, 0.115f, ImageType.BasementBackground1, new Vector2(626, 1025), 0)); // Eroded earth
            basementObjects.Add(new SingleImageScenery(this.level, 0.11202f, ImageType.BasementBackground2, new Vector2(507.75f, 1143f), 0)); // Glowing pink lines
            basementObjects.Add(new SingleImageScenery(this.level, 0.11203f, ImageType.BasementBackground3, new Vector2(1157f, 1312.5f), 0)); // Earth/rock semicircle
            basementObjects.Add(new SingleImageScenery(this.level, 0.11204f, ImageType.BasementBackground4, new Vector2(2084.75f, 1311.75f), 0)); // Dark smokey circle
            basementObjects.Add(new SingleImageScenery(this.level, 0.11205f, ImageType.BasementBackground5, new Vector2(2683, 1442.75f), 0)); // Bend fossil circle

            basementObjects.Add(new SingleImageScenery(this.level, 0.175f, ImageType.BasementOverlay0, new Vector2(2097, 1554f), 0, 1f)); // 0
            basementObjects.Add(new SingleImageScenery(this.level, 0.1751f, ImageType.BasementOverlay1, new Vector2(2710, 1486.25f), 0, 1f)); // 1
            basementObjects.Add(new SingleImageScenery(this.level, 0.1752f, ImageType.BasementOverlay2, new Vector2(2099.5f, 851.75f), 0, 1f)); // 2
            basementObjects.Add(new SingleImageScenery(this.level, 0.1753f, ImageType.BasementOverlay3, new Vector2(1127.25f, 1613.25f), 0, 1f)); // 3
            basementObjects.Add(new SingleImageScenery(this.level, 0.1754f, ImageType.BasementOverlay4, new Vector2(128.5f, 1146.25f), 0, 1f)); // 4
            basementObjects.Add(new SingleImageScenery(this.level, 0.1755f, ImageType.BasementOverlay5, new Vector2(135.25f, 1731.75f), 0, 1f)); // 5
            basementObjects.Add(new SingleImageScenery(this.level, 0.1756f, ImageType.BasementOverlay6, new Vector2(706.75f, 738), 0, 1f)); // 6
            basementObjects.Add(new SingleImageScenery(this.level, 0.1757f, ImageType.BasementOverlay7, new Vector2(-13, 749.5f), 0, 1f)); // 7
            basementObjects.Add(new SingleImageScenery(this.level, 0.1758f, ImageType.BasementOverlay8, new Vector2(1125, 916.75f), 0, 1f)); // 8

            // The two coverups hide the basement area; Update sets their alpha to 1 -
            // BasementTransparency, so they fade out exactly as the basement fades in.
            basementCoverups.Add(new SingleImageScenery((Level)this.level.LevelAsHubWorld, 0.1759f, ImageType.HubPiece6, new Vector2(-642f, 885f), 0f, 1)); // left cover
            basementCoverups.Add(new SingleImageScenery((Level)this.level.LevelAsHubWorld, 0.176f, ImageType.HubPiece7, new Vector2(681.4f, 878f), 0f, 1)); // middle cover
            for (int i = 0; i < basementCoverups.Count; i++) basementCoverups[i].Transparency = 1;

            // Computed once from the body's starting position, 75 units left of it; all four house
            // textures are drawn here.
            drawSpot = this.body.Position + new Vector2(-75, 0);

            worldPictures = new SingleImageScenery[]
            {
                new SingleImageScenery(level, 0.3001f, ImageType.World1Picture, new Vector2(608.95f, 476.25f), 0, 0.25f),
                new SingleImageScenery(level, 0.3001f, ImageType.World2Picture, new Vector2(838.55f, 155.10f), 0, 0.25f),
                new SingleImageScenery(level, 0.3001f, ImageType.World3Picture, new Vector2(634.95f, 155.20f), 0, 0.25f),
                new SingleImageScenery(level, 0.11601f, ImageType.World4Picture, new Vector2(774.55f, 707.45f), 0, 0.25f)
            };

            for (int i = 0; i < worldPictures.Length; i++)
            {
                // A picture whose fade-in was already shown starts fully visible; otherwise it
                // starts at 0 and fades in through Update.
                worldPictures[i].Transparency = HubWorld.HasShownWorldPictureFadeIn[i] ? 1 : 0;
            }

            // Applies the starting transparencies again with the same rules as the field setup
            // above, so a fresh house and a reset house start alike.
            this.Reset();
        }

        public override void Reset()
        {
            base.Reset();
            this.smoke.Reset();

            // Same conditions as in the constructor; Set replaces the value at once, so a reset
            // shows no fade.
            this.innerOverlayTransparency.Set(level.levelTitle != LevelTitle.HubWorldConfigurationIntro && LevelTimesManager.HasCompletedWorld(1) ? 0 : 1);
            this.outerOverlayTransparency.Set(level.levelTitle != LevelTitle.HubWorldConfigurationIntro ? 0 : 1);
            this.bookcaseTransparency.Set(ShouldStartBookcaseVisible() ? 1.0f : 0.0f);
            // Matches the bookcase start state so the basement is consistent before the next
            // Update recomputes it.
            this.BasementTransparency = ShouldStartBookcaseVisible() ? 1.0f : 0.0f;

            this.basementTransparencyMultiplier = level.levelTitle == LevelTitle.HubWorldConfigurationIntro ? 0 : 1;
        }

        /// <summary>
        /// True once world 4 is completed, in the after-world-4 configuration, or once world 3 is
        /// completed when the previous level completed was not World3HubDone. Example: coming
        /// straight from World3HubDone with world 4 not done gives false, so the bookcase starts at
        /// 0 and Update fades it in.
        /// </summary>
        private bool ShouldStartBookcaseVisible()
        {
            return LevelTimesManager.HasCompletedWorld(4) ||
                   level.levelTitle == LevelTitle.HubWorldConfigurationAfterWorld4 ||
                   (LevelTimesManager.HasCompletedWorld(3) && !(LevelManager.PreviousLevelCompleted == LevelTitle.World3HubDone));
        }

        /// <summary>
        /// For every fixture of the given body, marks collision as ignored against every fixture of
        /// each extra platform and of the house body itself. Both sides are marked so the pair is
        /// skipped whichever fixture's filter is checked. The work grows as the body's fixture
        /// count times the total house fixture count.
        /// </summary>
        public void IgnoreCollisionWith(Body body)
        {
            for (int i = 0; i < body.FixtureList.Count; i++)
            {
                Fixture fixture1 = body.FixtureList[i];
                for (int j = 0; j < this.others.Count; j++)
                {
                    Platform platform = this.others[j];
                    for (int k = 0; k < platform.body.FixtureList.Count; k++)
                    {
                        Fixture fixture2 = platform.body.FixtureList[k];
                        fixture1.CollisionFilter.IgnoreCollisionWith(fixture2);
                        fixture2.CollisionFilter.IgnoreCollisionWith(fixture1);
                    }
                }
                for (int k = 0; k < this.body.FixtureList.Count; k++)
                {
                    Fixture fixture2 = this.body.FixtureList[k];
                    fixture1.CollisionFilter.IgnoreCollisionWith(fixture2);
                    fixture2.CollisionFilter.IgnoreCollisionWith(fixture1);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            // Overlay triggers and smoke run only while the house is in camera range; the tfloat
            // updates and fades below run every frame regardless.
            if (level.camera.IsInRange(this.body.Position))
            {
                if (GameWorld.IsRunningSmoothly()) this.smoke.Update();
                
                // && binds tighter than ||, so this is true either when the player is within 400
                // units (400² = 160000) and left of x 1025, or when the player is below y 620 at x
                // 300 or more.
                if ((GameWorld.player.body.Position - body.Position).LengthSquared() < 160000 &&
                     GameWorld.player.body.Position.X < 1025 ||
                    (GameWorld.player.body.Position.Y > 620 &&
                     GameWorld.player.body.Position.X >= 300))
                {
                    // Starts a fade to 0 only when no fade is running, so it is not restarted
                    // every frame.
                    if (!this.outerOverlayTransparency.IsTransitioning && this.outerOverlayTransparency.Value > 0)
                    {
                        this.outerOverlayTransparency.GoTo(0, 1, false, TransitionType.Cubic);
                    }

                    if ((GameWorld.player.state != PlayerState.BeingDrawn &&
                         GameWorld.player.state != PlayerState.WaitingToBeDrawn) ||
                         LevelTimesManager.HasCompletedWorld(1))
                    {
                        // The inner overlay opens only once world 1 is completed, even when the
                        // player's drawing state lets this block run.
                        if (!this.innerOverlayTransparency.IsTransitioning && LevelTimesManager.HasCompletedWorld(1))
                        {
                            this.innerOverlayTransparency.GoTo(0, 1, false, TransitionType.Cubic);
                        }
                        // Sets the top-door flag once, only after world 1 and only when no loading
                        // screen is present.
                        if (!HubWorld.HasShownTopDoorOpening && LevelTimesManager.HasCompletedWorld(1) && !GameWorld.screens.ContainsLoadingScreen())
                        {
                            HubWorld.HasShownTopDoorOpening = true;
                        }
                    }
                    // The bookcase fades in over a value of 2 only after world 3, once both
                    // overlays are fully clear and the bookcase sits at exactly 0 with no fade
                    // running.
                    if (LevelTimesManager.HasCompletedWorld(3) && this.outerOverlayTransparency.Value == 0 &&
                        this.innerOverlayTransparency.Value == 0 && this.bookcaseTransparency.Value == 0 && !this.bookcaseTransparency.IsTransitioning)
                    {
                        this.bookcaseTransparency.GoTo(1, 2, false, TransitionType.Cubic);
                    }
                }
                // if strong backtrack,
                // fade in (depending on time left for backtrack to finish, maintaining rate but slowing down if needed)
                else if ((GameWorld.player.body.Position - body.Position).LengthSquared() > 300000)
                {
                    // Only above y 600; a player far away in the lower area leaves the overlays as
                    // they are.
                    if (GameWorld.player.body.Position.Y <= 600)
                    {
                        if (!this.outerOverlayTransparency.IsTransitioning && this.outerOverlayTransparency.Value < 1)
                        {
                            float backtrackSpeed = TimeBacktracker.GetBacktrackSpeed();
                            // The fade length scales inversely with backtrack speed; a speed of 2
                            // gives 1 / 2 = 0.5.
                            this.outerOverlayTransparency.GoTo(1, 1 / (backtrackSpeed), false, TransitionType.Cubic);
                        }

                        if (!this.innerOverlayTransparency.IsTransitioning && this.innerOverlayTransparency.Value < 1)
                        {
                            float backtrackSpeed = TimeBacktracker.GetBacktrackSpeed();
                            this.innerOverlayTransparency.GoTo(1, 1 / (backtrackSpeed), false, TransitionType.Cubic);
                        }
                    }
                }
            }

            // These three must tick every frame for GoTo and Set to take effect, including when
            // the house is off camera.
            this.outerOverlayTransparency.Update();
            this.innerOverlayTransparency.Update();
            this.bookcaseTransparency.Update();

            // The bookcase follows both its own fade and the basement load ramp; with the
            // multiplier at 0 it stays hidden even when fully faded in.
            if (bookcase != null) bookcase.Transparency = bookcaseTransparency.Value * basementTransparencyMultiplier;

            // Adds 0.003 per frame until the picture reaches 1, then records that the fade-in was
            // shown so later sessions start it opaque.
            for (int i = 0; i < HubWorld.HasShownWorldPictureFadeIn.Length; i++)
            {
                if (LevelTimesManager.HasCompletedWorld(i + 1) && !HubWorld.HasShownWorldPictureFadeIn[i])
                {
                    this.worldPictures[i].Transparency += 0.003f;
                    if (this.worldPictures[i].Transparency >= 1)
                    {
                        this.worldPictures[i].Transparency = 1;
                        HubWorld.HasShownWorldPictureFadeIn[i] = true;
                    }
                }
            }
            // This loop also adds 0.004 and clamps to 1, so a picture still fading in gains 0.007
            // per frame and reaches 1 after about 143 updates; pictures of uncompleted worlds are
            // held at 0.
            for (int i = 0; i < this.worldPictures.Length; i++)
            {
                if (LevelTimesManager.HasCompletedWorld(i + 1))
                {
                    worldPictures[i].Transparency += 0.004f;
                    this.worldPictures[i].Transparency = Math.Min(this.worldPictures[i].Transparency, 1);
                }
                else
                {
                    this.worldPictures[i].Transparency = 0;
                }
            }
            
            if (HubContentManager.HasLoadedBasement())
            {
                // Eases upward toward 1 while the basement is loaded; from 0 the first steps give
                // (0 + 0.01) × 1.01 = 0.0101, then about 0.0203.
                basementTransparencyMultiplier = Math.Min(1, (basementTransparencyMultiplier + 0.010f) * 1.010f);
            }
            else
            {
                // Eases back down while not loaded; from 1 one step gives 1 / 1.01 - 0.01 ≈
                // 0.9801, and Max keeps it from going below 0.
                basementTransparencyMultiplier = Math.Max(0, (basementTransparencyMultiplier / 1.010f) - 0.01f);
            }

            if (TimeBacktracker.IsActive())
            {
                // transparency decreases (while ignoring other factors, but respecting other rules)
                // if backtracking to or past 3-1 tutorial door.

                if (GameWorld.player.body.Position.X < 275)
                {
                    // While backtracking left of x 275 the multiplier is scaled down further each
                    // frame; at backtrack speed 1 that is × 0.90 on top of the ease above.
                    basementTransparencyMultiplier *= 0.95f - TimeBacktracker.GetBacktrackSpeed() * 0.05f;
                }
            }

            // Example: bookcase 1, inner overlay 0.25 and multiplier 0.5 give 1 × 0.75 × 0.5 =
            // 0.375, so the coverups below are set to 0.625.
            BasementTransparency = bookcaseTransparency.Value * (1 - innerOverlayTransparency.Value) * basementTransparencyMultiplier;

            for (int i = 0; i < basementCoverups.Count; i++)
            {
                basementCoverups[i].Transparency = 1 - BasementTransparency;
            }
        }

        public override void Draw()
        {
            base.Draw();
            if (GameWorld.IsRunningSmoothly()) this.smoke.Draw();

            // Basement pieces and coverups are drawn only after world 3; before that neither is
            // drawn.
            if (LevelTimesManager.HasCompletedWorld(3))
            {
                // At partial values both the basement and its coverups are drawn, letting one
                // cross-fade into the other.
                if (BasementTransparency > 0)
                {
                    for (int i = 0; i < this.basementObjects.Count; i++)
                    {
                        this.basementObjects[i].Draw();
                    }
                }
                if (BasementTransparency < 1)
                {
                    for (int i = 0; i < this.basementCoverups.Count; i++)
                    {
                        this.basementCoverups[i].Draw();
                    }
                }
            }

            // The four house textures share drawSpot and use layer depths 0.300, 0.520, 0.5200001
            // and 0.5200002, so their order relative to one another stays fixed.
            Drawer.Draw(TextureStatic.Get(ImageType.HouseBackground),
                        drawSpot,
                        TextureStatic.GetClipRectangle(ImageType.HouseBackground, 0),
                        Color.White, 0.0f,
                        TextureStatic.GetOrigin(ImageType.HouseBackground, 0), 1.0f,
                        SpriteEffects.None, 0.300f);

            Drawer.Draw(TextureStatic.Get(ImageType.HouseForeground),
                        drawSpot,
                        TextureStatic.GetClipRectangle(ImageType.HouseForeground, 0),
                        Color.White, 0.0f,
                        TextureStatic.GetOrigin(ImageType.HouseForeground, 0), 1.0f,
                        SpriteEffects.None, 0.520f);
            // Both overlays are tinted by their tfloat values, so at 0 they are drawn fully
            // transparent.
            Drawer.Draw(TextureStatic.Get(ImageType.HouseOverlay),
                        drawSpot,
                        TextureStatic.GetClipRectangle(ImageType.HouseOverlay, 0),
                        Color.White * this.outerOverlayTransparency.Value, 0.0f,
                        TextureStatic.GetOrigin(ImageType.HouseOverlay, 0), 1.0f,
                        SpriteEffects.None, 0.5200002f);
            Drawer.Draw(TextureStatic.Get(ImageType.HouseInnerOverlay),
                        drawSpot,
                        TextureStatic.GetClipRectangle(ImageType.HouseInnerOverlay, 0),
                        Color.White * this.innerOverlayTransparency.Value, 0.0f,
                        TextureStatic.GetOrigin(ImageType.HouseInnerOverlay, 0), 1.0f,
                        SpriteEffects.None, 0.5200001f);
            
            for (int i = 0; i < this.worldPictures.Length; i++)
            {
                if (LevelTimesManager.HasCompletedWorld(i + 1))
                {
                    // The world 4 picture belongs with the basement, so it is skipped when the
                    // basement is fully hidden.
                    if (i == 3 && this.BasementTransparency == 0) continue;

                    this.worldPictures[i].Draw();
                }
            }
        }
    }
}
