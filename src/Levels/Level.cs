/*
 * Base screen for a playable level: it owns the Farseer World with its per-plane gravity, the
 * lists of level objects and the camera, and drives them each frame. Construction clears shared
 * game-wide state and builds an empty world. Reset merges DynamicBodies into PhysicalBodies into
 * LevelObjects, resets every object and arms a one-time settling run of the physics. Update skips
 * physics while time is backtracked or the veil camera override is active; otherwise it steps the
 * world, times that step to decide whether to fall back to basic physics, then rotates the camera
 * and updates all objects.
 */
namespace TheBridge.Levels
{
    using System.Collections.Generic;
    using Cameras;
    using Clock;
    using Effects;
    using FarseerPhysics;
    using FarseerPhysics.Dynamics;
    using GameElements;
    using LevelObjects;
    using LevelObjects.Gravity;
    using LevelObjects.Mechanics;
    using LevelObjects.PhysicalObjects;
    using Levels.Enums;
    using Levels.Hub;
    using Microsoft.Xna.Framework;
    using OverlayPainting;
    using Rendering;
    using Screens;

    internal class Level : GameScreen
    {
        /// <summary>
        /// Static flags that every Reset clears.
        /// </summary>
        public static bool HasEverWalked, HasEverRotated;

        private readonly Vector2 startingGravityNormal;

        public GravityPlane DefaultGravityPlane;

        /// <summary>
        /// When set, Reset marks the initial settling iterations as already done, so the level
        /// starts without them.
        /// </summary>
        protected bool DontIteratePhysicsOnReset;
        public List<DynamicBody> DynamicBodies;

        public bool IgnorePlayerInversionForCamera;

        /// <summary>
        /// Moving average of the DateTime ticks spent in one physics step. Above 90000 ticks (9
        /// ms), Update switches to basic physics.
        /// </summary>
        public float AveragePhysicsIterationTicks;

        public bool IsGravityRotating;
        public List<LevelObject> LevelObjects;
        public List<PhysicalBody> PhysicalBodies;

        public Vector2 PlayerStartPosition;
        public float PlayerStartRotation;
        public BackgroundManager background;

        public GameCamera camera;
        /// <summary>
        /// One-shot guard for DoInitialPhysicsIterations, rearmed by Reset.
        /// </summary>
        private  bool hasDoneInitialPhysicsIterations;

        /// <summary>
        /// Set by Reset so that Update can start drawing the player once the restart screen has
        /// faded enough.
        /// </summary>
        private bool hasReset;
        private bool hasDoneInitialPlayerDrawIn;
        /// <summary>
        /// Lets Draw update the camera itself if Update has not done so yet.
        /// </summary>
        protected bool hasUpdatedCamera;

        public LevelTitle levelTitle;
        public World physicsSimulator;
        protected int initialPhysicsIterations;
        public HubWorld LevelAsHubWorld;
        public LevelBase LevelAsLevelBase;

        public Level(LevelTitle levelTitle, Vector2 startingGravity) : base(false, ScreenType.Level)
        {
            // Typed views of this same instance; each is null unless the level is of that
            // subclass.
            LevelAsHubWorld = this as HubWorld;
            LevelAsLevelBase = this as LevelBase;

            // The shadow thread is stopped while shared state is cleared and is resumed at the end
            // of the constructor.
            ShadowDisplay.StopThread();
            ShadowDisplay.ClearStatics();
            ShadowDisplay.SleepSecondShadowThread = false;

           
            LevelManager.MakeSureSaveIsFresh();

            

            LevelManager.RecordVisitLevel(levelTitle);
            DynamicBody.SharedDynamicBodyIndex = 0;
            // Only the direction is kept, and the world scales it to length 500. For example, (0,
            // 10) becomes (0, 1), so gravity slot 0 is (0, 500).
            startingGravity.Normalize();
            startingGravityNormal = startingGravity;
            DontIteratePhysicsOnReset = false;
            StartScreen.HasStartedGame = true;
            GameWorld.HasEverStartedGame = true;
            LevelManager.EarnEndLevelAchievements();
            AngleBoundingRegion.LastActiveRegion = null;
            HubWorld.finaleMusic = null;
            Vortex.Instance = null;
            OverlayPainter.LevelConstruct();

            GameClock.Reset();

            // DontResetLevelContent suppresses one content reset and is cleared just below, so it
            // affects only this construction.
            if (!DontResetLevelContent)
                GameWorld.ResetLevelContent();

           
            DontResetLevelContent = false;
            TextOverlayManager.SetCurrentLevel(levelTitle);
            GameWorld.player.positionalOffset = 0;

            if (!(this is HubWorld)) HubContentManager.KillThumpThump();

            // The number of fixed steps DoInitialPhysicsIterations runs: 400 × 1/60 s ≈ 6.7 s of
            // simulated settling.
            initialPhysicsIterations = 400;

            BlackHoleEffect.Instance = null;
            hasUpdatedCamera = false;
            IgnorePlayerInversionForCamera = false;

            this.levelTitle = levelTitle;
            DefaultGravityPlane = GravityPlane.Normal;

            // Seven gravity slots, indexed by gravity plane number. Only slot 0 starts with
            // gravity; the other planes have none until something sets them.
            physicsSimulator = new World(new[]
                                          {
                                              startingGravityNormal*
                                              500
                                          , Vector2.Zero,
                                              Vector2.Zero,
                                              Vector2.Zero,
                                              Vector2.Zero,
                                              Vector2.Zero,
                                              Vector2.Zero
                                          });
            LevelObjects = new List<LevelObject>();

            PhysicalBodies = new List<PhysicalBody>();
            DynamicBodies = new List<DynamicBody>();

            hasReset = false;
            hasDoneInitialPlayerDrawIn = false;

            if (GameWorld.player != null) GameWorld.player.ClearDeadBodies();

            EscherianTriggerRegion.AllRegions.Clear();

            EffectManager.ClearNonSharedEffects();

      

            if (!LevelTitleHelper.IsHubWorld(this.levelTitle))
            {
                LevelManager.MakeSureSaveIsFresh();
    
                GameWorld.RequiresGamertag = true;
                GameWorld.RequiresStorageDevice = true;
            }

            // Each new level starts with stable physics settings, which Update may later downgrade
            // to basic physics.
            Settings.MakeStablePhysics();
            ShadowDisplay.ResumeThread();
        }

        

        public static bool DontResetLevelContent = false;
        /// <summary>
        /// Returns the level to its starting state, and the order of steps matters. Shared systems
        /// are cleared, gravity is restored, the player is reset and registered, the lists are
        /// merged, every object is reset, backtrack histories are cleared, bodies are woken and
        /// chains are set to ignore movable bodies. Only then are the camera reset and the settling
        /// run armed. The camera must already be set.
        /// </summary>
        public virtual void Reset()
        {
            GameWorld.IsRunningSmoothlyDowngradeAttemptsBeforeGivingUp = 3;
            ShadowDisplay.StopThread();
            OverlayPainter.LevelReset();
            KonamiCodeHelper.Reset();
            EffectManager.StopBacktrackEffect();
            VeilCameraOverride.DisposeOfLevelStuff();
            GameClock.Reset();
            GameWorld.audioManager.StopAllSounds();
           
            CameraShaker.ResetValues();
           
            TimeBacktracker.HasInitiallized = false;

            GravityPlaneController.ContainsPlayer = false;
            GravityPlaneController.Instance = null;
           

            HasEverWalked = false;
            HasEverRotated = false;

            AveragePhysicsIterationTicks = 0;

            // Restores the constructor's gravity, undoing any plane changes made during play.
            physicsSimulator.Gravity = new[]
                                        {
                                            startingGravityNormal*500
                                            , Vector2.Zero,
                                            Vector2.Zero, Vector2.Zero, Vector2.Zero,
                                            Vector2.Zero, Vector2.Zero
                                        };


            if (GameWorld.player != null)
            {
                // The player restarts at the level's spawn point on the default plane and is added
                // to DynamicBodies only once.
                GameWorld.player.Reset(this, 0.5f, PlayerStartRotation, PlayerStartPosition,
                                        DefaultGravityPlane);
                if (!DynamicBodies.Contains(GameWorld.player))
                    DynamicBodies.Add(GameWorld.player);
            }

            // The lists are merged upward with Contains checks, so each body appears once per
            // list. Every dynamic body becomes a physical body and every physical body a level
            // object, so the reset loop below reaches all of them.
            for (int i = 0; i < DynamicBodies.Count; i++)
            {
                DynamicBody body = DynamicBodies[i];
                if (!PhysicalBodies.Contains(body)) PhysicalBodies.Add(body);
            }

            for (int i = 0; i < PhysicalBodies.Count; i++)
            {
                PhysicalBody body = PhysicalBodies[i];
                if (!LevelObjects.Contains(body)) LevelObjects.Add(body);
            }

            if (LevelObjects != null)
            {
                for (int i = 0; i < LevelObjects.Count; i++)
                {
                    LevelObject levelObject = LevelObjects[i];
                    if (levelObject != null)
                        levelObject.Reset();
                }
            }

            // Histories are cleared only after the object resets, so a rewind cannot return bodies
            // to states from before the reset.
            for (int i = 0; i < DynamicBodies.Count; i++)
            {
                DynamicBodies[i].ClearPreviousBacktrackStates(true);
            }
            // Wakes sleeping bodies so they respond from the first step. Entries without a Farseer
            // body are skipped.
            for (int i = 0; i < DynamicBodies.Count; i++)
            {
                DynamicBody body = DynamicBodies[i];
                if (body == null || body.body == null) continue;
                body.body.Awake = true;
            }
            // Each chain ignores collisions with every non-static body in PhysicalBodies.
            for (int i = 0; i < LevelObjects.Count; i++)
            {
                LevelObject levelObject = LevelObjects[i];
                if (levelObject is Chain)
                {
                    for (int j = 0; j < PhysicalBodies.Count; j++)
                    {
                        PhysicalBody body = PhysicalBodies[j];
                        if (!body.body.IsStatic)
                        {
                            ((Chain) levelObject).IgnoreCollision(body.body);
                        }
                    }
                }
            }

            camera.Reset(GameWorld.player);

            IsGravityRotating = false;

            hasReset = true;
            // Arms the settling run in DoInitialPhysicsIterations unless DontIteratePhysicsOnReset
            // is set.
            hasDoneInitialPhysicsIterations = DontIteratePhysicsOnReset;


            // Numbers dynamic bodies 0, 1, 2… in LevelObjects order on every reset. For example, a
            // list holding a static object and then two dynamic bodies gives those bodies 0 and 1.
            int nextDynamicBodyIndex = 0;
            for (int i = 0; i < LevelObjects.Count; i++)
            {
                DynamicBody body = LevelObjects[i] as DynamicBody;
                if (body != null) body.DynamicBodyIndex = nextDynamicBodyIndex++;
            }
            
            LevelManager.PreviousLevelReset = this.levelTitle;

            System.GC.Collect();
            
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// Empty hooks for subclasses to build level content; the base level adds nothing.
        /// </summary>
        public virtual void AddStaticPlatforms()
        {
        }

        public virtual void AddNonStaticBlocks()
        {
        }

        public virtual void AddGoal()
        {
        }

        public virtual void AddAdditionalLevelObjects()
        {
        }

        public virtual void SetPlayerSpawnPoint()
        {
            DefaultGravityPlane = GravityPlane.Normal;
        }

        public virtual void AddGravityFields()
        {
        }
        
        

        /// <summary>
        /// Lets the freshly reset world settle by running initialPhysicsIterations fixed 1/60 s
        /// steps at once, at most once per reset. Before each step, players try to stand and
        /// buttons apply their up force. The vortex upkeep runs only in World2Level3 without dark
        /// worlds, and only if that level has a vortex. At step 2, every enabled dynamic body in
        /// the world is woken.
        /// </summary>
        public void DoInitialPhysicsIterations()
        {
            if (!hasDoneInitialPhysicsIterations && physicsSimulator != null && !DontIteratePhysicsOnReset)
            {
                List<Button> buttons = new List<Button>();
                List<Player> players = new List<Player>();
                List<Chain> chains = new List<Chain>();
                Vortex vortex = null;
                for (int levelObjectIndex = 0; levelObjectIndex < LevelObjects.Count; levelObjectIndex++)
                {
                    LevelObject levelObject = LevelObjects[levelObjectIndex];
                    Button button = levelObject as Button;
                    if (button != null) buttons.Add(button);
                    Player player = levelObject as Player;
                    if (player != null) players.Add(player);
                    if (levelTitle == LevelTitle.World2Level3 && !GameWorld.EnableDarkWorlds)
                    {
                        // Only the first vortex found is used.
                        if (vortex == null)
                            vortex = levelObject as Vortex;
                        if (levelObject is Chain)
                            chains.Add((Chain)levelObject);
                    }
                }
                for (int i = 0; i < initialPhysicsIterations; i++)
                {
                    for (int j = 0; j < players.Count; j++)
                    {
                        players[j].TryStand();
                    }
                    for (int j = 0; j < buttons.Count; j++)
                    {
                        buttons[j].ApplyUpForce();   
                    }
                    physicsSimulator.Step(0.016666668f);
                    if (vortex != null)
                    {
                        vortex.Update(false);
                        for (int dynamicBodyIndex = 0; dynamicBodyIndex < DynamicBodies.Count; dynamicBodyIndex++)
                        {
                            DynamicBodies[dynamicBodyIndex].ComputeAverageVector();
                            DynamicBodies[dynamicBodyIndex].ApplyOverrideForces();
                            
                        }
                        for (int j = 0; j < chains.Count; j++)
                        {
                            chains[j].MaintainVortexForces();
                        }
                    }
                    if (i == 2)
                    {
                        for (int j = 0; j < physicsSimulator.DynamicBodyList.Count; j++)
                        {
                            Body body = physicsSimulator.DynamicBodyList[j];
                            if (body.Enabled)
                                body.Awake = true;
                        }
                    }
                }
                hasDoneInitialPhysicsIterations = true;
            }
        }

        public override void Update()
        {
            TextOverlayScreen.DrawWithEffect = false;
            base.Update();
            GameClock.Unpause();
            VeilCameraOverride.Update();

            // Physics, settling and the player draw-in are frozen while time is backtracked or the
            // veil camera override is active; camera and objects still update below.
            if (!TimeBacktracker.IsActive() && !VeilCameraOverride.IsActive)
            {
                DoInitialPhysicsIterations();
                
                // Measures the wall-clock time of one step in DateTime ticks of 100 ns.
                long startLength = System.DateTime.UtcNow.Ticks;
                physicsSimulator.Step(0.016666668f);

                long length = System.DateTime.UtcNow.Ticks - startLength;
                // Moving average with a weight of 0.005 per step. For example, an average of 80000
                // and one step of 3000000 ticks give 15000 + 79600 = 94600, which is above 90000,
                // so physics is downgraded.
                AveragePhysicsIterationTicks = (length * 0.005f) + (AveragePhysicsIterationTicks * (1 - 0.005f));
                if (AveragePhysicsIterationTicks > 90000f)
                {
                    Settings.MakeBasicPhysics();
                }

                // The first qualifying Update clears hasReset instead of drawing in the player, so
                // the draw-in below only follows later resets.
                if (!hasDoneInitialPlayerDrawIn)
                {
                    hasDoneInitialPlayerDrawIn = true;
                    hasReset = false;
                }

               
                // After a reset, the player starts drawing once no RestartingScreen has
                // Transparency above 0.5. While one does, the check repeats each frame.
                if (hasReset)
                {
                    bool resetScreenActivated = true;
                    for (int i = 0; i < GameWorld.screens.Count; i++)
                    {
                        if (GameWorld.screens[i] is RestartingScreen)
                        {
                            if ((GameWorld.screens[i] as RestartingScreen).Transparency.Value > 0.5f)
                            {
                                resetScreenActivated = false;
                                break;
                            }
                        }
                       
                    }
                    if (resetScreenActivated)
                    {
                        GameWorld.player.StartDrawing();
                        hasReset = false;
                    }
                }
            }
            if (GameWorld.player != null && GameWorld.controller != null && camera != null)
            {
                // The player counts as disjoint when its intersecting regions report no world
                // points.
                bool playerPointDisjoint = true;
                if (GameWorld.player.intersectingRegions.WorldPoints.Count > 0)
                {
                    playerPointDisjoint = false;
                }



                // Picks the camera's down direction by priority. A gravity plane controller
                // holding the player uses its alignment plane's gravity. Otherwise a disjoint
                // player uses its AverageVector, or its plane's gravity if
                // IgnorePlayerInversionForCamera is set. Otherwise the camera uses the player's
                // plane gravity, flipped when the body is inverted.
                if (GravityPlaneController.ContainsPlayer && GravityPlaneController.Instance != null && VeilCameraOverride.CanRotateCamera)
                {
                    Vector2 gravity = physicsSimulator.Gravity[(int)GravityPlaneController.Instance.CameraAlignmentPlane];
                    camera.Rotate(ref gravity);
                }
                else if (playerPointDisjoint)
                {
                    if (!IgnorePlayerInversionForCamera)
                        camera.Rotate(GameWorld.player.AverageVector);
                    else
                        camera.Rotate(physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane]);
                }
                else
                {
                    Vector2 down = physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane]*
                                   (GameWorld.player.body.Inverted ? -1 : 1);
                    camera.Rotate(ref down);
                }
                // Hub worlds are skipped here. Setting hasUpdatedCamera stops Draw from updating
                // the camera itself.
                if (!(this is HubWorld))
                {
                    camera.Update();
                    hasUpdatedCamera = true;
                }
            }
            UpdateLevelObjects();
            OverlayPainter.Update();
            background.Update();
        }

        /// <summary>
        /// Every dynamic body gets UpdateReset before any level object's Update runs.
        /// </summary>
        private void UpdateLevelObjects()
        {
            if (DynamicBodies != null)
            {
                for (int dynamicBodyIndex = 0; dynamicBodyIndex < DynamicBodies.Count; dynamicBodyIndex++)
                {
                    DynamicBody dynamicBody = DynamicBodies[dynamicBodyIndex];
                    if (dynamicBody != null)
                        dynamicBody.UpdateReset();
                }
            }
            if (LevelObjects != null)
            {
                for (int levelObjectIndex = 0; levelObjectIndex < LevelObjects.Count; levelObjectIndex++)
                {
                    LevelObject levelObject = LevelObjects[levelObjectIndex];
                    if (levelObject != null)
                    {
                        levelObject.Update();
                        // An object's update can dispose this level, in which case the loop stops
                        // so no later object updates.
                        if (Disposed) return;
                    }
                }
            }
        }

        /// <summary>
        /// The base level always allows the veil camera override; subclasses can override this to
        /// refuse it.
        /// </summary>
        public virtual bool CanStartVeilCameraOverride()
        {
            return true;
        }

        public override void Draw()
        {
            // A disposed level draws nothing.
            if (Disposed) return;
            // hasUpdatedCamera is set once and stays true here, so this runs only when Draw comes
            // before the first camera update.
            if (!hasUpdatedCamera && !(this is HubWorld) && camera != null)
            {
                camera.Update();
                hasUpdatedCamera = true;
            }
            if (LevelObjects != null)
            {
               
                for (int levelObjectIndex = 0; levelObjectIndex < LevelObjects.Count; levelObjectIndex++)
                {
                    LevelObject levelObject = LevelObjects[levelObjectIndex];
                    if (levelObject != null)
                        levelObject.Draw();
                }
               
            }
            background.Draw();
            base.Draw();
        }
    }
}
