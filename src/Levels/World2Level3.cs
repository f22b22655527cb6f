/*
 * Builds one level in two variants chosen by GameWorld.EnableDarkWorlds, which sets the gravity
 * vector, camera, cinematic path, spawn point and most objects. The constructor calls the Add*
 * methods in a fixed order, then Reset, then starts the music. In the normal variant a button
 * enables a vortex that is linked to a chained death ball. The dark variant adds two chained balls
 * on gravity planes A and B, a chained key tied to the goal, and a plane controller with rain.
 * Update eases rotationSpeedCap toward a target that depends on where the player is.
 */
namespace TheBridge.Levels
{
    using FarseerPhysics;
    using FarseerPhysics.Common;
    using FarseerPhysics.Dynamics;
    using Microsoft.Xna.Framework;
    using TheBridge;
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
    using TheBridge.Mathematics.AreaRegions;
    using TheBridge.Rendering;

    class World2Level3 : LevelBase
    {
        public World2Level3()
            : base(LevelTitle.World2Level3, GameWorld.EnableDarkWorlds ? 0.0075f : 0.007f,
                    GameWorld.EnableDarkWorlds ? new Vector2(431.6863f, 252.2827f): new Vector2(324.4184f, 380.4636f))
        {
            // The shadow thread is paused while the level is built and resumed at the end of the
            // constructor; Reset wraps its own work in the same pair.
            ShadowDisplay.StopThread();

            Settings.MakeBasicPhysics();
            this.initialPhysicsIterations = 200;

            if (!GameWorld.EnableDarkWorlds)
            {
                this.camera = new GameCamera(new Vector2(0, -200), 1100);

                this.camera.cinematics.Add(new Vector2(-323, 50), 0.7060553f, 1.8f);
                this.camera.cinematics.Add(new Vector2(-323, 50), 0.7060553f, 1.8f, 1.25f);
                this.camera.cinematics.Add(new Vector2(85, -340), 0.7060553f, 1.7f, 1.25f);
                this.camera.cinematics.Add(new Vector2(85, -340), 0.7060553f, 1.7f, 1.25f);
                this.camera.cinematics.Add(new Vector2(-40, -245), 0.7060553f, 2f, 1.25f);
                // The last keyframe returns to (0, -200), the position the camera was constructed
                // with, so the sequence ends on the starting view.
                this.camera.cinematics.Add(new Vector2(0, -200), 0.7060553f, 0.6545455f, 1.5f);
            }
            else
            {
                this.camera = new GameCamera(new Vector2(0, -70), 920);

                this.camera.cinematics.Add(new Vector2(-304.4596f, 244.402f), 1.041917f, 2.5f);
                this.camera.cinematics.Add(new Vector2(-304.4596f, 244.402f), 1.041917f, 2.5f, 1.25f);
                this.camera.cinematics.Add(new Vector2(-186.4967f, -91.56058f), 1.041917f, 2.5f, 0.7f);
                this.camera.cinematics.Add(new Vector2(-186.4967f, -91.56058f), 1.041917f, 2.5f, 0.5f);
                this.camera.cinematics.Add(new Vector2(-49.09401f, -476.2927f), 1.041917f, 2.5f, 0.7f);
                this.camera.cinematics.Add(new Vector2(-49.09401f, -476.2927f), 1.041917f, 2.5f, 0.5f);
                this.camera.cinematics.Add(new Vector2(430.5212f, -489.4817f), 1.041917f, 2.5f, 0.7f);
                this.camera.cinematics.Add(new Vector2(430.5212f, -489.4817f), 1.041917f, 2.5f, 1.25f);
                this.camera.cinematics.Add(new Vector2(-487f, 300f), 1.041917f, 2.5f, 1.1f);
                this.camera.cinematics.Add(new Vector2(-487f, 300f), 1.041917f, 2.5f, 0.4f);
                this.camera.cinematics.DoorUnlockFrame = this.camera.cinematics.Count;
                this.camera.cinematics.Add(new Vector2(-487f, 300f), 1.041917f, 2.5f, 0.4f);
                // This point equals the dark-variant PlayerStartPosition, and the final entry
                // returns to the camera's constructed position (0, -70).
                this.camera.cinematics.Add(new Vector2(-224.3997f, 88.22071f), 1.041917f, 2.5f, 1f);
                this.camera.cinematics.Add(new Vector2(0, -70f), 1.041917f, 0.78260875f, 1.5f);
            }

            // Run is called only after every keyframe for the chosen variant has been added.
            this.camera.cinematics.Run();

            this.background = new BackgroundManager(this, ImageType.BackgroundRuins);

            // The order matters: goal must exist before the Key that takes it, and mainPlatform
            // and helperPlatform must exist before AddAdditionalLevelObjects uses their bodies.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddGravityFields();
            AddAdditionalLevelObjects();

            // Reset reads normalBall, chain, button, ballA, ballB and key, so it can run only
            // after all objects are created.
            this.Reset();

            GameWorld.audioManager.LoadSong("Air Prelude", "Music\\Air Prelude");
            GameWorld.audioManager.SongPlay("Air Prelude", true);
            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();
            // The goal sits at (-487, 300), the same point the dark-variant cinematic lingers on
            // around DoorUnlockFrame; the final flag is true only in the normal variant.
            this.LevelObjects.Add(goal = new Goal(this, new Vector2(-487f, 300f), 0f, 0.3f,
                LevelManager.GetNextLevel(levelTitle),
                ImageType.Doorway, !GameWorld.EnableDarkWorlds));
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();
            // The platform's collision outline comes from the vertices of the W2L7Background1
            // image, which is also drawn as scenery.
            PhysicalBodies.Add(mainPlatform = new Platform(this, 0.3f, new Vector2(74f, -58f), 0f,
                ObjectStatic.GetVertices(ImageType.W2L7Background1), true, false));

            if (!GameWorld.EnableDarkWorlds)
            {
                PhysicalBodies.Add(new Platform(this, 0.3f, new Vector2(510f, -406f), 0f, BoxStatic.Get(BoxType.boxp5by1), true));
                // helperPlatform is created only in the normal variant, and it is used only by the
                // normal-variant button code.
                PhysicalBodies.Add(helperPlatform = new Platform(this, 0.3f, new Vector2(318.75f, -375.2f), -0.5f,
                    BoxStatic.Get(BoxType.box1by1), true));
            }
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            LevelObjects.Add(new SingleImageScenery(this, 0.28999f, ImageType.W2L7Background1, new Vector2(404.75f, -248.75f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.29f, ImageType.W2L7Background2, new Vector2(-294.25f, 96.75f), 0f));
            LevelObjects.Add(new SingleImageScenery(this, 0.09f, ImageType.W2L7Background3,
                GameWorld.EnableDarkWorlds ? new Vector2(-309f, -150f) : new Vector2(-527f, -605.75f), 0f));

            if (!GameWorld.EnableDarkWorlds)
            {
                // The vortex is shared by the chain, through chain.vortex, and by the button's
                // FieldEnablingDelegate.
                LevelObjects.Add(vortex = new Vortex(this, new Vector2(-150f, -150f), 310f, true));
                DynamicBodies.Add(normalBall = new DeathBall(this, 0.5f, BoxStatic.FromGridPosition(-0.8f, 1.625f), 0f, GravityPlane.Normal));
                normalBall.drawOffset = Vector2.Zero;
                // The chain is kept in a field because Reset configures its collision with the
                // button.
                LevelObjects.Add(chain = new Chain(this, normalBall, BoxStatic.FromGridPosition(-3f, -3.5f), 0.075f));
                chain.vortex = vortex;

                LevelObjects.Add(button = new Button(this, 0.31f, new ILevelActionDelegate[] { new FieldEnablingDelegate(vortex) }, new Vector2(410f, -476f), 0f,
                    ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle));
                button.ButtonUpForceDelta = 27000f;
                button.drawOffset = Vector2.Zero;
                // The button is set to ignore both platforms it is placed against.
                button.IgnoreCollisionWith(mainPlatform.body);
                button.IgnoreCollisionWith(helperPlatform.body);

                LevelObjects.Add(new NonPlayerSlowDownRegion(this, BoxStatic.Get(BoxType.box6by1), new Vector2(12f, -510f), 1f, 3.5f));
            }
            else
            {
                // The ball and its chain anchor are both shifted by the same offset (218, 455.75)
                // from grid positions.
                DynamicBodies.Add(normalBall = new DeathBall(this, 0.5f, BoxStatic.FromGridPosition(-2.8f, -2.5f) + new Vector2(218f, 455.75f), 0f, GravityPlane.Normal));
                normalBall.drawOffset = Vector2.Zero;
                LevelObjects.Add(new Chain(this, normalBall, BoxStatic.FromGridPosition(-3f, -3.5f) + new Vector2(218f, 455.75f), 0.075f));

                // Each plane ball hangs 205 units from its anchor along Y: ballA goes from 94 to
                // 299, and ballB goes from -593 to -388.
                DynamicBodies.Add(ballA = new DeathBall(this, 0.45f, new Vector2(-299f, 94f), 0f, GravityPlane.PlaneA));
                ballA.drawOffset = Vector2.Zero;
                ballA.UseBlueOverlay = true;
                LevelObjects.Add(new Chain(this, ballA, new Vector2(-299f, 299f), 0.075f));

                DynamicBodies.Add(ballB = new DeathBall(this, 0.45f, new Vector2(102f, -593f), 0f, GravityPlane.PlaneB));
                ballB.drawOffset = Vector2.Zero;
                ballB.UseBlueOverlay = true;
                LevelObjects.Add(new Chain(this, ballB, new Vector2(102f, -388f), 0.075f));

                // The key receives the goal and is created with the Normal plane, not with plane A
                // or B.
                DynamicBodies.Add(key = new Key(this, 0.45f, goal, new Vector2(390f, -573f), 0f, GravityPlane.Normal, false));
                key.drawOffset = Vector2.Zero;
                LevelObjects.Add(new Chain(this, key, new Vector2(340f, -497f), 0.075f));
            }

            // Eight 15-by-15 regions ring the grid origin at offsets of -15, 0 and 15 on each
            // axis, leaving out only the centre cell (0, 0).
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-15f, -13f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(0f, -13f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(15f, -13f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-15f, 13f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(15f, 13f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(0f, 13f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-15f, 0f)));
            LevelObjects.Add(new FallToInfinityRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(15f, 0f)));

            if (GameWorld.EnableDarkWorlds)
            {
                // The controller's vector is the dark gravity vector (431.6863, 252.2827) with its
                // components swapped and the new Y negated, which is a quarter turn. It acts on
                // ballA and ballB only.
                LevelObjects.Add(new GravityPlaneController(this, new Vector2(252.2827f, -431.6863f), GravityPlane.PlaneA, new DynamicBody[] { ballA, ballB }));
                // The control region is a 623-by-1157 rectangle centred on its own origin and
                // placed at (15, -136).
                LevelObjects.Add(new GravityPlaneControlRegion(this, new Vertices(new Vector2[]
                {
                    new Vector2(-311.5f, -578.5f), new Vector2(311.5f, -578.5f), new Vector2(311.5f, 578.5f), new Vector2(-311.5f, 578.5f)
                }), new Vector2(15f, -136f)));

                LevelObjects.Add(new SingleImageScenery(this, 0.9f, ImageType.W2L7Blue, new Vector2(14f, -145f), 0f, 1f / 3f));
                LevelObjects.Add(new SingleImageScenery(this, 0.4f, ImageType.LinkBase, new Vector2(110f, -383f), -0.95f, 0.25f));
                LevelObjects.Add(new SingleImageScenery(this, 0.4f, ImageType.LinkBase, new Vector2(-291f, 304f), -1f, 0.25f));
                LevelObjects.Add(new SingleImageScenery(this, 0.4f, ImageType.LinkBase, new Vector2(352f, -491f), 0f, 0.25f));

                RaindropManager manager;
                // There is one rain manager per plane, A and then B, with identical settings, and
                // both collide with mainPlatform; the variable is reused for the second one.
                LevelObjects.Add(manager = new RaindropManager(this, 0.75f, GravityPlane.PlaneA, 1.5f, false, new ContainingArea(new InfiniteArea()), 4f));
                manager.ForceLowLDIfInThisDirection = -PerspectiveFinder.GetOffsetVector();
                manager.AddBodyForRainCollision(mainPlatform.body);

                LevelObjects.Add(manager = new RaindropManager(this, 0.75f, GravityPlane.PlaneB, 1.5f, false, new ContainingArea(new InfiniteArea()), 4f));
                manager.ForceLowLDIfInThisDirection = -PerspectiveFinder.GetOffsetVector();
                manager.AddBodyForRainCollision(mainPlatform.body);
            }
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            if (!GameWorld.EnableDarkWorlds)
            {
                PlayerStartPosition = new Vector2(112.2493f, -449.0045f);
                PlayerStartRotation = -0.7067497f;
            }
            else
            {
                // The dark spawn matches the second-to-last cinematic keyframe, so the camera path
                // ends near the player.
                PlayerStartPosition = new Vector2(-224.3997f, 88.22071f);
                PlayerStartRotation = -1.042559f;
            }
        }

        public override void Reset()
        {
            ShadowDisplay.StopThread();
            base.Reset();
            // This restores the default target that Update also uses, so a reset drops any lowered
            // target.
            this.targetRotationCap = 0.007f;
            GameWorld.player.positionalOffset = 0f;
            GameWorld.player.drawOffset = Vector2.Zero;
            // This applies in both variants, because normalBall is created in either branch.
            GameWorld.player.IgnoreCollisionWith(normalBall.body);
            if (!GameWorld.EnableDarkWorlds)
            {
                // The chain ignores the button body, and the ball's collision with it is reset
                // before the per-fixture ignores below, so those ignores are applied last.
                chain.IgnoreCollision(button.buttonBody);
                normalBall.ResetCollisionWith(button.buttonBody);

                // Every pair of a smooth-inside button fixture and a ball fixture is set to ignore
                // the other on both sides; for example, two inside fixtures and one ball fixture
                // give two pairs and four calls.
                for (int i = 0; i < button.SmoothInsideFixtures.Count; i++)
                {
                    Fixture thisButton = button.SmoothInsideFixtures[i];
                    for (int j = 0; j < normalBall.body.FixtureList.Count; j++)
                    {
                        Fixture thisBall = normalBall.body.FixtureList[j];

                        thisButton.CollisionFilter.IgnoreCollisionWith(thisBall);
                        thisBall.CollisionFilter.IgnoreCollisionWith(thisButton);
                    }
                }
            }
            else
            {
                // In the dark variant the player passes through both plane balls and the key.
                GameWorld.player.IgnoreCollisionWith(ballA.body);
                GameWorld.player.IgnoreCollisionWith(ballB.body);
                GameWorld.player.IgnoreCollisionWith(key.body);
            }
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// This is the value rotationSpeedCap is eased toward each update: 0.0045 beyond the
        /// position thresholds, 0.007 otherwise.
        /// </summary>
        float targetRotationCap;
        public override void Update()
        {
            base.Update();

            // The player counts as far out once X exceeds 580 or Y exceeds 520; either one alone
            // is enough.
            if (GameWorld.player.body.Position.X > 580 || GameWorld.player.body.Position.Y > 520)
            {
                targetRotationCap = 0.0045f;
            }
            else
            {
                targetRotationCap = 0.007f;
            }

            // Each update closes 3% of the gap to the target. For example, from 0.007 toward
            // 0.0045 the gap is -0.0025, so the step is -0.000075 and the result is 0.006925.
            rotationSpeedCap += (targetRotationCap - rotationSpeedCap) * 0.03f;
        }

        public override void Draw()
        {
            base.Draw();
        }

        /// <summary>
        /// goal is assigned in AddGoal in both variants and read by the dark-variant Key.
        /// </summary>
        private Goal goal;
        /// <summary>
        /// button, vortex, chain and helperPlatform are assigned only when EnableDarkWorlds is
        /// false.
        /// </summary>
        private Button button;
        private Vortex vortex;
        /// <summary>
        /// ballA, ballB and key are assigned only when EnableDarkWorlds is true.
        /// </summary>
        private DeathBall ballA;
        private DeathBall ballB;
        private Key key;
        /// <summary>
        /// normalBall is assigned in both branches of AddAdditionalLevelObjects.
        /// </summary>
        private DeathBall normalBall;
        private Chain chain;
        /// <summary>
        /// mainPlatform is created in both variants; its body is used by the button and the rain
        /// managers.
        /// </summary>
        private PhysicalBody mainPlatform;
        private PhysicalBody helperPlatform;
    }
}
