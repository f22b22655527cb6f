/*
 * Builds and runs one puzzle level in two variants chosen by GameWorld.EnableDarkWorlds. The
 * normal variant has a key on a chain, a vortex that Update switches off in one of every six clock
 * intervals, and a single exit door; the dark variant adds a button, a chained death ball and
 * seven extra doors. The constructor calls AddGoal, SetPlayerSpawnPoint, AddStaticPlatforms and
 * AddAdditionalLevelObjects in that order and then Reset, because later steps read objects made by
 * earlier ones. In the dark variant MirroredModeConfiguration holds one of five configurations;
 * opening a door of the current one switches configuration through SetMirroredConfiguration, which
 * sets what can be used and the transparency targets that UpdateMirroredVariables eases toward
 * each frame. Each normal dark-variant frame pushes level state onto previousStates, and each
 * backtracking frame pops one back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using TheBridge.Cameras;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.Clock;
using TheBridge.Rendering;
using TheBridge.WispManagement;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Levels
{
    /// <summary>
    /// The reference fields for dark-variant objects (button, deathBall, chain, chainLink,
    /// buttonHelperPlatform, the MirroredConfig doors, previousStates) stay null in the normal
    /// variant, and the code here touches them only behind EnableDarkWorlds checks.
    /// </summary>
    internal class World2Level2 : LevelBase
    {
        /// <summary>
        /// SetMirroredConfiguration gives this target to every object and door not used by the
        /// current configuration, so they stay visible but dimmed; a door hidden at a shared spot
        /// gets 0 instead.
        /// </summary>
        private const float FadedOutTransparency = 0.3f;

        /// <summary>
        /// History of level states for time backtracking, created only in the dark variant; Update
        /// pushes one entry per normal frame and pops one per backtracking frame, and Reset empties
        /// it.
        /// </summary>
        private readonly MirroredW2L2BacktrackStateManager previousStates;

        /// <summary>
        /// Targets that UpdateTransparencyValue eases the matching object's transparency toward;
        /// SetMirroredConfiguration sets them to 1 for the active object and to
        /// FadedOutTransparency otherwise.
        /// </summary>
        public float ButtonTransparencyTarget;
        public float DeathBallTransparencyTarget;
        public float GoalTransparencyTarget;
        public float KeyTransparencyTarget;

        /// <summary>
        /// The number in each door's name is the configuration in which SetMirroredConfiguration
        /// lets that door be opened; each door has its own transparency target.
        /// </summary>
        public Goal MirroredConfig0DoorLeft;
        public float MirroredConfig0DoorLeftTransparencyTarget;

        public Goal MirroredConfig0DoorRight;
        public float MirroredConfig0DoorRightTransparencyTarget;

        public Goal MirroredConfig1Door;
        public float MirroredConfig1DoorTransparencyTarget;

        public Goal MirroredConfig2Door;
        public float MirroredConfig2DoorTransparencyTarget;

        public Goal MirroredConfig3Door;
        public float MirroredConfig3DoorTransparencyTarget;

        public Goal MirroredConfig4DoorLeft;
        public float MirroredConfig4DoorLeftTransparencyTarget;

        public Goal MirroredConfig4DoorRight;
        public float MirroredConfig4DoorRightTransparencyTarget;

        /// <summary>
        /// Current dark-variant configuration, written at the end of SetMirroredConfiguration;
        /// values other than 0 to 3 behave as configuration 4 there, and
        /// UpdateMirroredConfigurationAndDoors reacts only to 0 to 4.
        /// </summary>
        public int MirroredModeConfiguration;
        /// <summary>
        /// Target for the vortex distortion factor: 1 in configuration 1, 0 in every other
        /// configuration.
        /// </summary>
        public float VortexEffectTarget;

        public Button button;
        private Platform buttonHelperPlatform;

        public Chain chain;

        public SingleImageScenery chainLink;

        private SingleImageScenery coverup;

        public DeathBall deathBall;

        public Goal goal;

        /// <summary>
        /// True only while Reset applies configuration 0, so UpdateTransparencyValue jumps straight
        /// to each target instead of easing.
        /// </summary>
        private bool isResetting;

        public Key key;

        private Platform mainPlatform;

        public Vortex vortex;

        /// <summary>
        /// The second base argument is picked by EnableDarkWorlds.
        /// </summary>
        public World2Level2() : base(LevelTitle.World2Level2, GameWorld.EnableDarkWorlds ? 0.0075f : 0.0055f, new Vector2(0f, 1f))
        {
            // The shadow thread is stopped for the whole build and resumed at the end; basic
            // physics settings are applied before any body is created.
            ShadowDisplay.StopThread();
            Settings.MakeBasicPhysics();

            // The camera starts centred on grid cell (4.25, 1.5), the point the final cinematic
            // frame returns to and where the normal-variant vortex sits.
            camera = new GameCamera(BoxStatic.FromGridPosition(4.25f, 1.5f), 2091.5f);
            camera.CustomViewportMultiplier = 8f/3f;

            if (!GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(953f, 295f), 0, 2, 0);
                camera.cinematics.Add(new Vector2(953f, 295f), 0, 2, 1.25f);
                camera.cinematics.Add(new Vector2(467f, 302f), 0, 1.95f, 1);
                camera.cinematics.Add(new Vector2(467f, 302f), 0, 1.95f, 0.6f);
                // DoorUnlockFrame is read before the next Add, so it holds the index of the frame
                // about to be added: four frames come first here, giving 4, the fifth frame at
                // (467, 302).
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(467f, 302f), 0, 1.95f, 0.4f);
                camera.cinematics.Add(new Vector2(640f, 281f), 0, 2.35f, 1.15f);
            }
            else
            {
                camera.cinematics.Add(BoxStatic.FromGridPosition(1f, 1.9f), 0, 2.5f, 0);
                camera.cinematics.Add(BoxStatic.FromGridPosition(1f, 1.9f), 0, 2.5f, 1.25f);
                camera.cinematics.Add(BoxStatic.FromGridPosition(6f, 1.9f), 0, 2.5f, 5);
                camera.cinematics.Add(BoxStatic.FromGridPosition(6f, 1.9f), 0, 2.5f, 0.5f);
                camera.cinematics.Add(new Vector2(1055f, 104f), 0, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(1055f, 104f), 0, 2.5f, 0.4f);
                // Six frames are added before this point, so DoorUnlockFrame is 6, a frame at
                // (1055, 104) where the dark-variant goal stands.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(1055f, 104f), 0, 2.5f, 0.4f);
                camera.cinematics.Add(new Vector2(715f, 375.2165f), 0, 2.5f, 0.75f);
            }

            // Both variants end on the starting camera position before the sequence is run.
            camera.cinematics.Add(BoxStatic.FromGridPosition(4.25f, 1.5f), 0f, 0.9180015f, 1.25f);
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundRuins);

            // The backtrack history exists only in the dark variant; every later use of it is
            // behind the same check.
            if (GameWorld.EnableDarkWorlds)
                previousStates = new MirroredW2L2BacktrackStateManager(this);

            // Order matters: the key is built with a reference to goal, the dark-variant key and
            // button ignore mainPlatform and buttonHelperPlatform, and Reset needs the key, death
            // ball, button and doors to exist.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            Reset();

            GameWorld.audioManager.LoadSong("Air Prelude", "Music\\Air Prelude");
            GameWorld.audioManager.SongPlay("Air Prelude", true);

            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();

            if (!GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(goal = new Goal(this, BoxStatic.FromGridPosition(1f, 1.8f), 0, .31f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, false, false));
            }
            else
            {
                // The dark-variant exit is turned by minus a quarter turn at (1055, 104) and leads
                // to the next level; the seven extra doors lead to LevelTitle.Null and are watched
                // by UpdateMirroredConfigurationAndDoors to switch configuration.
                LevelObjects.Add(goal = new Goal(this, new Vector2(1055f, 104f), -1.5707963267948966192313216916398f, .31f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, false));

                LevelObjects.Add(MirroredConfig0DoorLeft = new Goal(this, BoxStatic.FromGridPosition(1f, 1.8f), 0, .31f, LevelTitle.Null, ImageType.Doorway, true));
                LevelObjects.Add(MirroredConfig0DoorRight = new Goal(this, BoxStatic.FromGridPosition(6f, 1.8f), 0, .31f, LevelTitle.Null, ImageType.Doorway, true));
                // Config2 and Config3 doors share grid spot (3, 1.8), and Config0 right and
                // Config4 right share (6, 1.8); in every configuration SetMirroredConfiguration
                // gives exactly one door at each shared spot a non-zero target, so only one of
                // each pair stays visible once the fade settles.
                LevelObjects.Add(MirroredConfig1Door = new Goal(this, BoxStatic.FromGridPosition(5f, 1.8f), 0, .31f, LevelTitle.Null, ImageType.Doorway, true));
                LevelObjects.Add(MirroredConfig2Door = new Goal(this, BoxStatic.FromGridPosition(3f, 1.8f), 0, .31f, LevelTitle.Null, ImageType.Doorway, true));
                LevelObjects.Add(MirroredConfig3Door = new Goal(this, BoxStatic.FromGridPosition(3f, 1.8f), 0, .31f, LevelTitle.Null, ImageType.Doorway, true));
                LevelObjects.Add(MirroredConfig4DoorLeft = new Goal(this, BoxStatic.FromGridPosition(0f, 1.8f), 0, .31f, LevelTitle.Null, ImageType.Doorway, true));
                LevelObjects.Add(MirroredConfig4DoorRight = new Goal(this, BoxStatic.FromGridPosition(6f, 1.8f), 0, .31f, LevelTitle.Null, ImageType.Doorway, true));

                // Overlay numbers are set once per door here and are not changed elsewhere in this
                // class.
                MirroredConfig0DoorLeft.OverlayNumber = 4;
                MirroredConfig0DoorRight.OverlayNumber = 1;
                MirroredConfig1Door.OverlayNumber = 2;
                MirroredConfig2Door.OverlayNumber = 3;
                MirroredConfig3Door.OverlayNumber = 3;
                MirroredConfig4DoorLeft.OverlayNumber = 5;
                MirroredConfig4DoorRight.OverlayNumber = 1;
            }
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // The main platform's outline comes from the vertices of the W4L1Background1 image;
            // the dark variant's key and button are set against it later.
            PhysicalBodies.Add(mainPlatform = new Platform(this, 0.49f, new Vector2(-93f, 45f), 0, ObjectStatic.GetVertices(ImageType.W4L1Background1), true, false));

            if (GameWorld.EnableDarkWorlds)
            {
                // Small static box used only in the dark variant; the player collides with it only
                // in configuration 2, and the key and button never collide with it.
                PhysicalBodies.Add(buttonHelperPlatform = new Platform(this, 0, new Vector2(1214f, 474f), 0, BoxStatic.Get(BoxType.box1by1), true, true));
            }
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            if (!GameWorld.EnableDarkWorlds)
            {
                // In the normal variant the vortex sits at the camera's start point and Update
                // toggles it by clock; the key is bound to goal and hangs from a chain anchored at
                // (1145, 125), which is not kept in the chain field.
                LevelObjects.Add(vortex = new Vortex(this, BoxStatic.FromGridPosition(4.25f, 1.5f), 230f, true));
                DynamicBodies.Add(key = new Key(this, 0.6f, goal, new Vector2(1075f, 325f), 0f, GravityPlane.Normal, false));
                LevelObjects.Add(new Chain(this, key, new Vector2(1145f, 125f)));
                LevelObjects.Add(new SingleImageScenery(this, .55f, ImageType.LinkBase, new Vector2(1150f, 144f), -1.5707963267948966192313216916398f, 0.25f));
            }
            else
            {
                // The dark-variant key starts turned near the left edge; it ignores the helper
                // platform, and its friction is set on each fixture of its body.
                DynamicBodies.Add(key = new Key(this, 0.4f, goal, new Vector2(-26.90327f, 420.7272f), -4.712768f, GravityPlane.Normal, false));

                key.IgnoreCollisionWith(buttonHelperPlatform.body);
                for (int i = 0; i < key.body.FixtureList.Count; i++)
                    key.body.FixtureList[i].Friction = 0.5f;

                // OverrideDistortionEffectCode is set on the dark-variant vortex; its distortion
                // factor is then eased by UpdateMirroredVariables toward VortexEffectTarget.
                LevelObjects.Add(vortex = new Vortex(this, BoxStatic.FromGridPosition(0.25f, 1.5f), 230f, true));
                vortex.OverrideDistortionEffectCode = true;

                // Pressing the button runs a FieldEnablingDelegate bound to the vortex; the button
                // ignores the key, main platform and helper platform, and SetMirroredConfiguration
                // decides whether it collides with the player.
                LevelObjects.Add(button = new Button(this, 0.35f, new ILevelActionDelegate[] { new FieldEnablingDelegate(vortex) }, new Vector2(1140f, 345f), -1.5707963267948966192313216916398f, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.77f));
                button.drawOffset = Vector2.Zero;

                button.IgnoreCollisionWith(key.body);
                button.IgnoreCollisionWith(mainPlatform.body);
                button.IgnoreCollisionWith(buttonHelperPlatform.body);

                // The death ball is drawn shifted by half the perspective offset and hangs from a
                // chain anchored at (534, 438); the chain and its link share the ball's
                // transparency target.
                DynamicBodies.Add(deathBall = new DeathBall(this, 0.55f, new Vector2(280f, 384f), 0, GravityPlane.Normal));

                deathBall.drawOffset = 0.5f * PerspectiveFinder.GetOffsetVector();

                LevelObjects.Add(chain = new Chain(this, deathBall, new Vector2(534f, 438f), 0.45f));
                LevelObjects.Add(chainLink = new SingleImageScenery(this, .505f, ImageType.LinkBase, new Vector2(536f, 445f), 0f, 0.25f));
            }

            // Eight 15-by-15 fall-to-infinity regions are placed around the level.
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-10f, -10f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-10f, 0f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), new Vector2(-1676f, 1078f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(2f, -10f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), new Vector2(308f, 2636f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(15f, -10f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(15f, 0f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(15f, 10f)));

            // Overlay and background images get layer depths that differ by 0.001, giving each a
            // fixed order within its group.
            LevelObjects.Add(new SingleImageScenery(this, 0.8f, ImageType.W4L1Overlay1, new Vector2(387f, 495f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.801f, ImageType.W4L1Overlay2, new Vector2(1322f, 495f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.802f, ImageType.W4L1Overlay3, new Vector2(1545f, 1232f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.803f, ImageType.W4L1Overlay4, new Vector2(797f, 1231f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.804f, ImageType.W4L1Overlay5, new Vector2(348f, 286f), 0f));

            LevelObjects.Add(new SingleImageScenery(this, 0.2f, ImageType.W4L1Background1, new Vector2(362f, 413f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.201f, ImageType.W4L1Background2, new Vector2(1105f, 254f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.202f, ImageType.W4L1Background3, new Vector2(348f, 286f), 0f));

            // The coverup is not added to LevelObjects; Draw draws it by hand only while the
            // player's Y exceeds 475.
            coverup = new SingleImageScenery(this, 0.75f, ImageType.W4L1Coverup1, new Vector2(-12f, 413f), 0f);

            // One empty list instance is passed as both list arguments to all five trigger
            // regions.
            List<PhysicalBody> emptyPhysicalObjectList = new List<PhysicalBody>();

            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.boxp5by3), new Vector2(475f, 48f), emptyPhysicalObjectList, emptyPhysicalObjectList, 0.81f, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(163f, -46f), emptyPhysicalObjectList, emptyPhysicalObjectList, 0.81f, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(-47f, 488f), emptyPhysicalObjectList, emptyPhysicalObjectList, 0.5f, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box6by3), new Vector2(897f, 624f), emptyPhysicalObjectList, emptyPhysicalObjectList, 0.5f, true));
            LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box3by6), new Vector2(787f, -177f), emptyPhysicalObjectList, emptyPhysicalObjectList, 0.5f, true));

            // The wisp appears only in the dark variant and only until WispManager records it as
            // picked up.
            if (GameWorld.EnableDarkWorlds && !WispManager.HasPickedUpWisp(WispType.MirroredPrecipice))
            {
                LevelObjects.Add(new Wisp(this, 0.9f, new Vector2(367f, 49f), WispType.MirroredPrecipice));
            }
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            if (!GameWorld.EnableDarkWorlds)
            {
                PlayerStartPosition = new Vector2(355.954f, 375.2195f);
                PlayerStartRotation = 0f;
            }
            else
            {
                // The dark-variant spawn equals the last cinematic point before the camera returns
                // to its start, (715, 375.2165).
                PlayerStartPosition = new Vector2(715f, 375.2165f);
                PlayerStartRotation = 0f;
            }
        }

        public override void Reset()
        {
            // The shadow thread is paused around the reset, as in the constructor.
            ShadowDisplay.StopThread();
            base.Reset();

            GameWorld.player.LayerDepth = 0.5f;
            // The null check guards calls made before the key exists; once it does, the key never
            // collides with the player.
            if (key != null)
                key.IgnoreCollisionWith(GameWorld.player.body);

            if (GameWorld.EnableDarkWorlds)
            {
                // The history is emptied, then isResetting makes configuration 0's targets apply
                // at once instead of fading in; after the base reset the death ball also ignores
                // the player and the key.
                previousStates.Clear();

                isResetting = true;
                SetMirroredConfiguration(0);
                UpdateMirroredVariables();
                isResetting = false;

                deathBall.IgnoreCollisionWith(GameWorld.player.body);
                deathBall.IgnoreCollisionWith(key.body);
            }

            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            //make vortex effect only applicable at discrete intervals of the clock
            if (!GameWorld.EnableDarkWorlds && !TimeBacktracker.IsActive())
            {
                // Example: BacktrackNow of 31,500,000 divides to 3 and 3 % 6 is 3, so the vortex
                // is off; 42,000,000 divides to 4 and the vortex is on. The check is skipped while
                // backtracking.
                if (GameClock.BacktrackNow / 10500000L % 6L == 3L)
                {
                    vortex.IsOn = false;
                }
                else
                {
                    vortex.IsOn = true;
                }
            }

            if (GameWorld.EnableDarkWorlds)
            {
                // When a backtrack has just finished, the configuration value left at that point
                // is applied again, so collision, pickup and door permissions match it.
                if (TimeBacktracker.JustGotDone())
                {
                    SetMirroredConfiguration(MirroredModeConfiguration);
                }

                if (!TimeBacktracker.IsActive())
                {
                    // Doors are checked before easing, so a configuration switched this frame
                    // starts its fade at once.
                    UpdateMirroredConfigurationAndDoors();
                    UpdateMirroredVariables();

                    // The Y component is clamped to at most -150: a gravity Y of 20 becomes -150,
                    // while -300 stays -300. The vector is scaled by 1,200,000 and applied each
                    // frame to the death ball and every chain link.
                    float gravityY = (float) Math.Min(-150, physicsSimulator.Gravity[0].Y);

                    Vector2 deathBallExtraForce = new Vector2(physicsSimulator.Gravity[0].X, gravityY)*1200000f;

                    deathBall.body.ApplyForce(deathBallExtraForce);

                    for (int i = 0; i < chain.links.Length; i++)
                    {
                        chain.links[i].Body.ApplyForce(deathBallExtraForce);
                    }

                    // Unless the player is entering a doorway, the key counts as lost when its
                    // squared distance from the camera's AABB centre reaches the squared bounding
                    // radius, which spares a square root; the level-over screen then opens with
                    // the KeyFallOff scenario.
                    if (!TimeBacktracker.IsActive() && GameWorld.player.state != PlayerState.EnteringDoorway)
                    {
                        if ((key.body.Position - camera.AABBCenter).LengthSquared() >= camera.BoundingCircleRadius*camera.BoundingCircleRadius)
                        {
                            LevelOverScreen.Scenerio = LevelResetScenerio.KeyFallOff;
                            GameWorld.screens.Add(new LevelOverScreen());
                        }
                    }
                }

                // The push comes after this frame's configuration and transparency updates, so the
                // stored state includes them; while backtracking one stored state is restored per
                // frame instead.
                if (TimeBacktracker.IsActive())
                {
                    previousStates.PopAndSet();
                }
                else
                {
                    previousStates.Push();
                }
            }

            base.Update();
        }

        /// <summary>
        /// Moves transparency 5% of the way toward target per call: from 0.3 toward 1 it goes
        /// 0.3*0.95 + 0.05 = 0.335, then 0.36825. Values above 0.9999 become 1 and below 0.0001
        /// become 0, so full fades end exactly; target is passed by ref but only read.
        /// </summary>
        private void UpdateTransparencyValue(ref float transparency, ref float target)
        {
            if (isResetting)
            {
                transparency = target;
                return;
            }

            transparency = transparency*0.95f + 0.05f*target;
            if (transparency > 0.9999f)
                transparency = 1f;
            else if (transparency < 0.0001f)
                transparency = 0f;
        }

        /// <summary>
        /// Eases each dark-variant object one step toward its target; the key's value goes to
        /// ExternalTransparencyOverride, and the death ball, chain and link share one target. Every
        /// dark-variant object must exist before this runs.
        /// </summary>
        public void UpdateMirroredVariables()
        {
            //update vortex effect
            UpdateTransparencyValue(ref vortex.effect.Factor, ref VortexEffectTarget);

            //update objects transparency
            UpdateTransparencyValue(ref deathBall.Transparency, ref DeathBallTransparencyTarget);
            UpdateTransparencyValue(ref chainLink.Transparency, ref DeathBallTransparencyTarget);
            UpdateTransparencyValue(ref chain.Transparency, ref DeathBallTransparencyTarget);
            UpdateTransparencyValue(ref key.ExternalTransparencyOverride, ref KeyTransparencyTarget);
            UpdateTransparencyValue(ref button.Transparency, ref ButtonTransparencyTarget);
            UpdateTransparencyValue(ref goal.Transparency, ref GoalTransparencyTarget);
            UpdateTransparencyValue(ref MirroredConfig0DoorLeft.Transparency, ref MirroredConfig0DoorLeftTransparencyTarget);
            UpdateTransparencyValue(ref MirroredConfig0DoorRight.Transparency, ref MirroredConfig0DoorRightTransparencyTarget);
            UpdateTransparencyValue(ref MirroredConfig1Door.Transparency, ref MirroredConfig1DoorTransparencyTarget);
            UpdateTransparencyValue(ref MirroredConfig2Door.Transparency, ref MirroredConfig2DoorTransparencyTarget);
            UpdateTransparencyValue(ref MirroredConfig3Door.Transparency, ref MirroredConfig3DoorTransparencyTarget);
            UpdateTransparencyValue(ref MirroredConfig4DoorLeft.Transparency, ref MirroredConfig4DoorLeftTransparencyTarget);
            UpdateTransparencyValue(ref MirroredConfig4DoorRight.Transparency, ref MirroredConfig4DoorRightTransparencyTarget);
        }

        /// <summary>
        /// First makes every object inactive, locks every door and sets every target to
        /// FadedOutTransparency, then the matching branch enables its own objects and doors. Any
        /// value other than 0 to 3 takes the last branch, configuration 4.
        /// </summary>
        private void SetMirroredConfiguration(int newConfiguration)
        {
            //reset whatever targets we had before
            vortex.DisableDynamicBody(GameWorld.player);
            key.CanBePickedUp = false;
            deathBall.NeverKillPlayer = true;

            // The player passes through the button and helper platform unless configuration 2
            // restores their collision below.
            button.IgnoreCollisionWith(GameWorld.player.body);
            buttonHelperPlatform.IgnoreCollisionWith(GameWorld.player.body);

            DeathBallTransparencyTarget = FadedOutTransparency;
            VortexEffectTarget = 0;
            ButtonTransparencyTarget = FadedOutTransparency;
            KeyTransparencyTarget = FadedOutTransparency;
            GoalTransparencyTarget = FadedOutTransparency;
            MirroredConfig0DoorLeftTransparencyTarget = FadedOutTransparency;
            MirroredConfig0DoorRightTransparencyTarget = FadedOutTransparency;
            MirroredConfig1DoorTransparencyTarget = FadedOutTransparency;
            MirroredConfig2DoorTransparencyTarget = FadedOutTransparency;
            MirroredConfig3DoorTransparencyTarget = FadedOutTransparency;
            MirroredConfig4DoorLeftTransparencyTarget = FadedOutTransparency;
            MirroredConfig4DoorRightTransparencyTarget = FadedOutTransparency;

            goal.CanDoorBeOpened = false;
            MirroredConfig0DoorLeft.CanDoorBeOpened = false;
            MirroredConfig0DoorRight.CanDoorBeOpened = false;
            MirroredConfig1Door.CanDoorBeOpened = false;
            MirroredConfig2Door.CanDoorBeOpened = false;
            MirroredConfig3Door.CanDoorBeOpened = false;
            MirroredConfig4DoorLeft.CanDoorBeOpened = false;
            MirroredConfig4DoorRight.CanDoorBeOpened = false;

            // Each branch also zeroes the door it does not use at each shared spot; see AddGoal.
            if (newConfiguration == 0)
            {
                MirroredConfig0DoorLeftTransparencyTarget = 1f;
                MirroredConfig0DoorRightTransparencyTarget = 1f;
                MirroredConfig0DoorLeft.CanDoorBeOpened = true;
                MirroredConfig0DoorRight.CanDoorBeOpened = true;
                MirroredConfig2DoorTransparencyTarget = 0f;
                MirroredConfig4DoorRightTransparencyTarget = 0f;
            }
            else if (newConfiguration == 1)
            {
                // Configuration 1 is the only one where the vortex acts on the player, the key can
                // be picked up and the vortex distortion fades in.
                vortex.EnableDynamicBody(GameWorld.player);
                key.CanBePickedUp = true;

                VortexEffectTarget = 1f;
                KeyTransparencyTarget = 1f;
                MirroredConfig1DoorTransparencyTarget = 1f;
                MirroredConfig1Door.CanDoorBeOpened = true;
                MirroredConfig2DoorTransparencyTarget = 0f;
                MirroredConfig4DoorRightTransparencyTarget = 0f;
            }
            else if (newConfiguration == 2)
            {
                // Configuration 2 is the only one where the player collides with the button and
                // its helper platform.
                button.ResetCollisionWith(GameWorld.player.body);
                buttonHelperPlatform.ResetCollisionWith(GameWorld.player.body);

                ButtonTransparencyTarget = 1f;
                MirroredConfig2DoorTransparencyTarget = 1f;
                MirroredConfig2Door.CanDoorBeOpened = true;
                MirroredConfig0DoorRightTransparencyTarget = 0f;
                MirroredConfig3DoorTransparencyTarget = 0f;
            }
            else if (newConfiguration == 3)
            {
                GoalTransparencyTarget = 1f;
                MirroredConfig3DoorTransparencyTarget = 1f;
                goal.CanDoorBeOpened = true;
                MirroredConfig3Door.CanDoorBeOpened = true;
                MirroredConfig0DoorRightTransparencyTarget = 0f;
                MirroredConfig2DoorTransparencyTarget = 0f;
            }
            else
            {
                // Configuration 4 is the only one where the death ball can kill the player.
                deathBall.NeverKillPlayer = false;
                DeathBallTransparencyTarget = 1f;
                MirroredConfig4DoorLeftTransparencyTarget = 1f;
                MirroredConfig4DoorRightTransparencyTarget = 1f;
                MirroredConfig4DoorLeft.CanDoorBeOpened = true;
                MirroredConfig4DoorRight.CanDoorBeOpened = true;
                MirroredConfig0DoorRightTransparencyTarget = 0f;
                MirroredConfig3DoorTransparencyTarget = 0f;
            }

            // Stored last, so the check in Update after a backtrack applies exactly this value
            // again.
            MirroredModeConfiguration = newConfiguration;
        }

        /// <summary>
        /// Switches configuration when a door of the current one has been opened: 0 left to 3, 0
        /// right to 1, 1 to 0, 2 to 4, 3 to 4, 4 left to 2, 4 right to 1. Each opened flag is
        /// cleared before switching so the switch happens once; if both doors of a configuration
        /// are open, the left one is handled and the right flag stays set.
        /// </summary>
        private void UpdateMirroredConfigurationAndDoors()
        {
            if (MirroredModeConfiguration == 0)
            {
                if (MirroredConfig0DoorLeft.HasBeenOpened)
                {
                    MirroredConfig0DoorLeft.HasBeenOpened = false;
                    SetMirroredConfiguration(3);
                }
                else if (MirroredConfig0DoorRight.HasBeenOpened)
                {
                    MirroredConfig0DoorRight.HasBeenOpened = false;
                    SetMirroredConfiguration(1);
                }
            }
            else if (MirroredModeConfiguration == 1)
            {
                if (MirroredConfig1Door.HasBeenOpened)
                {
                    MirroredConfig1Door.HasBeenOpened = false;
                    SetMirroredConfiguration(0);
                }
            }
            else if (MirroredModeConfiguration == 2)
            {
                if (MirroredConfig2Door.HasBeenOpened)
                {
                    MirroredConfig2Door.HasBeenOpened = false;
                    SetMirroredConfiguration(4);
                }
            }
            else if (MirroredModeConfiguration == 3)
            {
                if (MirroredConfig3Door.HasBeenOpened)
                {
                    MirroredConfig3Door.HasBeenOpened = false;
                    SetMirroredConfiguration(4);
                }
            }
            else if (MirroredModeConfiguration == 4)
            {
                if (MirroredConfig4DoorLeft.HasBeenOpened)
                {
                    MirroredConfig4DoorLeft.HasBeenOpened = false;
                    SetMirroredConfiguration(2);
                }
                else if (MirroredConfig4DoorRight.HasBeenOpened)
                {
                    MirroredConfig4DoorRight.HasBeenOpened = false;
                    SetMirroredConfiguration(1);
                }
            }
        }

        public override void Draw()
        {
            // The key's shadow is synced before the base draw; the coverup is drawn after it, only
            // while the player's Y exceeds 475.
            if (key != null && key.shadow != null)
                key.shadow.TemporarilyDrawSync();
            base.Draw();
            if (GameWorld.player.body.Position.Y > 475)
                coverup.Draw();
        }
    }
}
