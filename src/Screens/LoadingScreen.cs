/*
 * Shows a loading screen while a level is built on a background task, then fades into that level.
 * The constructor picks a backdrop image and builds the fog-text particles. Update waits until
 * Draw has shown the text at full opacity, resets the old level content, and starts LoadLevel
 * through WorkQueue. Once that task sets hasFinishedLoading, Update inserts the new level at the
 * front of GameWorld.screens. After the level has been drawn, Update waits for frame times to
 * settle, replaces the loading text with a continue prompt on regular levels (hubs and hallways
 * fade straight away), then fades transparency to zero and unloads its own ContentManager.
 * LoadingScreenDrawer supplies the per-level image and a cached caption.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;

using TheBridge.Clock;
using TheBridge.Effects;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Particles;
using TheBridge.Rendering;
using TheBridge.Screens;
using Particle = TheBridge.Particles.Particle;


namespace TheBridge.Screens
{
    /// <summary>
    /// Progress is tracked by flags that Update and Draw advance in stages. Most of them only ever
    /// change from false to true during the screen's life, so each stage runs once.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Value in DateTime.UtcNow.Ticks from which the level load may begin; the constructor sets
        /// it.
        /// </summary>
        private long addLevelTime;
        private bool StartLevel = false;
        /// <summary>
        /// Public and static. It is true from the moment the load task is queued until LoadLevel
        /// reaches its end, and the constructor clears it.
        /// </summary>
        public static bool IsLoadingScreenRunningThread = false;

        public LevelTitle levelToLoad;

        private TextFogParticleContainer levelTitleParticles;
        private TextFogParticleContainer loadingParticles;
        private TextFogParticleContainer pressAParticles;
        /// <summary>
        /// Overall fade of the screen. It starts at 1 and is sent to 0 over 1.5 during fade-out;
        /// reaching 0 disposes the screen.
        /// </summary>
        public tfloat transparency;
        private bool hasAddedLevel = false, hasDrawnAfterAdded = false;
        private int updates = 0, updatesAfterAdd = 0;

        /// <summary>
        /// loadingTrasp controls the "Loading" text and, as its complement, the continue prompt.
        /// textTransp is the fade-in of the whole screen.
        /// </summary>
        private tfloat loadingTrasp, textTransp;

        /// <summary>
        /// Stays long.MaxValue until the first update that sets hasLoaded, which stores
        /// GameClock.DTNow here.
        /// </summary>
        private long doneLoadingTime = long.MaxValue;
        private ContentManager loadingScreenCM;

        private bool hasPressedEnter = false;

        private bool hasUnloaded = false, hasLoaded = false, hasDrawnOncesTranspIs1 = false, hasUpdatedAfterFadeOut = false;

        private long loadingScreenCreationTime;

        public const float FogScale = 0.43636364f;
        public const float TextScale = 0.288f;

        private ImageType loadingScreenImage;
        private Level levelToAdd;

        /// <summary>
        /// Holds the last 15 intervals between Update calls, in ticks, and is used to decide when
        /// frame times have settled after the level is added.
        /// </summary>
        FixedQueue<long> updateTimes;

        private long lastUpdateTime;

        private bool hasStartedLoading, hasFinishedLoading;

        private int drawsAfterFadingOut = 0;
        private bool hasDrawnPlayerManually = false;

        /// <summary>
        /// Opacities of the three input prompts. ChangeTransparency moves each toward 0 or 1 every
        /// update once the level has been drawn.
        /// </summary>
        private float keyboardTransparency, controllerTransparency, touchTransparency;

        private int previousLanguageIndex;

        /// <summary>
        /// Multiplier on the loading animation (and on the loading text for hubs and hallways). It
        /// decays to 0 once StartLevel is set.
        /// </summary>
        private float loadingAnimationTransparencyMultiplier;
        public static readonly Vector2 LoadingAnimationDrawSpot = new Vector2(173, 965);

        /// <summary>
        /// Animation clock in GameClock.DTNow units, advanced in capped steps by Draw.
        /// </summary>
        private long lastFrameAnimationTime;

        private Texture2D loadingAnimationTexture;

        #endregion

        public LoadingScreen(LevelTitle levelToLoad)
            : base(false, ScreenType.LoadingScreen)
        {
            IsLoadingScreenRunningThread = false;
            Player.CanPlayDrawSoundDueToStartConfig = true;
            this.levelToLoad = levelToLoad;

            GameClock.Reset();

            StartLevel = false;
            transparency = new tfloat(1f);

            GaussianSmoothing.IgnoreUntilDone = true;

            hasAddedLevel = false;

            lastUpdateTime = loadingScreenCreationTime = DateTime.UtcNow.Ticks;

            // Capacity 15: StartLevel needs a full queue of recent update intervals.
            updateTimes = new FixedQueue<long>(15);

            loadingTrasp = new tfloat(0f);
            textTransp = new tfloat(0f);

            // The text fades in over 1.3 for the start screen and 1 otherwise. Once it reaches 1,
            // Draw sets hasDrawnOncesTranspIs1, which gates both the content reset and the load.
            textTransp.GoTo(1f, levelToLoad == LevelTitle.StartScreen ? 1.3f : 1f);
            loadingTrasp.GoTo(1f, 0.25f);

            // If the player already has a level, loading may start at once. Otherwise it waits
            // 20,000,000 ticks, which is 2 seconds at 100 ns per DateTime tick.
            if (GameWorld.player != null && GameWorld.player.level != null)
                addLevelTime = loadingScreenCreationTime;
            else
                addLevelTime = loadingScreenCreationTime + 20000000L;


            // Marks every StartScreen in the screen list as disposed.
            for (int i = 0; i < GameWorld.screens.Count; i++)
            {
                GameScreen v = GameWorld.screens[i];
                if (v is StartScreen)
                    v.Disposed = true;
            }

            previousLanguageIndex = StringManager.CurrentLanguageIndex;

            // The start screen gets no particle containers, so everything in this class that
            // touches them is guarded by the same check.
            if (this.levelToLoad != LevelTitle.StartScreen)
            {
                // Hub and hallway levels use a fog scale of 0; other levels use FogScale.
                float fogScale = (LevelTitleHelper.IsHubOrHallway(this.levelToLoad) ? 0 : FogScale);

                levelTitleParticles = new TextFogParticleContainer(fogScale, 0.99998f, 0.99997f);
                pressAParticles = new TextFogParticleContainer(fogScale, 0.99998f, 0.99997f);
                loadingParticles = new TextFogParticleContainer(fogScale, 0.99998f, 0.99997f);
                CreateParticles();
            }

            // Exactly one of the three prompt opacities starts at 1. Touch wins, then a connected
            // gamepad sets keyboardTransparency, and otherwise controllerTransparency is set.
            keyboardTransparency = PCIntegrator.IsUsingTouch() ? 0 : PCIntegrator.IsGamePadConnected() ? 1 : 0;
            controllerTransparency = PCIntegrator.IsUsingTouch() ? 0 : PCIntegrator.IsGamePadConnected() ? 0 : 1;
            touchTransparency = PCIntegrator.IsUsingTouch() ? 1 : 0;

            loadingScreenImage = LoadingScreenDrawer.GetLoadingScreenImage(levelToLoad);
            // A separate ContentManager holds this screen's textures so Update can unload them
            // together when the fade-out reaches zero.
            loadingScreenCM = new ContentManager(GameWorld.SharedContent.ServiceProvider, GameWorld.SharedContent.RootDirectory);
            loadingAnimationTexture = loadingScreenCM.Load<Texture2D>(TextureStatic.NonSharedInfo[(int)TextureStatic.Sprites[(int)ImageType.LoadingAnimation][0].SpriteSheet].FilePath);

            // Blank means there is no image for this level, and Draw skips it.
            if (loadingScreenImage != ImageType.Blank)
                TextureStatic.AddImage(loadingScreenImage, loadingScreenCM);

            hasStartedLoading = false;
            hasFinishedLoading = false;
            drawsAfterFadingOut = 0;
            hasDrawnPlayerManually = false;

            loadingAnimationTransparencyMultiplier = 1f;

            // The animation clock starts at the current game time; Draw advances it from here.
            lastFrameAnimationTime = GameClock.DTNow;
        }

        /// <summary>
        /// Rebuilds all three particle texts from the current language. It is called by the
        /// constructor and again whenever Update sees a language change. It does nothing for the
        /// start screen, whose containers are never created.
        /// </summary>
        private void CreateParticles()
        {
            if (levelToLoad != LevelTitle.StartScreen)
            {
                levelTitleParticles.ClearText();
                loadingParticles.ClearText();
                pressAParticles.ClearText();

                string levelNumeral = LevelManager.GetChapterNumerals(levelToLoad);

                levelTitleParticles.AddText(levelNumeral, Drawer.Center + new Vector2(0, 290), TextScale);

                loadingParticles.AddText(StringManager.GetString(Phrase.Loading), Drawer.Center + new Vector2(0f, 375), TextScale);

                // The prompt is centered at the same height as the loading text (Center + 375)
                // because the two cross-fade in Draw. The final flag is true only for Japanese,
                // Russian, Greek and Hebrew.
                pressAParticles.AddCenteredMultitext(StringManager.GetPressKeywordHackInToContinue(), StringManager.GetString(Phrase.ToContinue), TextScale, true, Drawer.Center + new Vector2(0, 375), "a", 1f, 13, 1f, true, StringManager.CurrentLanguageIndex == (int)Language.Japanese || StringManager.CurrentLanguageIndex == (int)Language.Russian || StringManager.CurrentLanguageIndex == (int)Language.Greek || StringManager.CurrentLanguageIndex == (int)Language.Hebrew);
            }
        }

        /// <summary>
        /// Each update moves the screen through its stages in order: unload old content, load and
        /// insert the level, wait for steady frames, fade out the loading text or begin the
        /// fade-out, then dispose.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (previousLanguageIndex != StringManager.CurrentLanguageIndex)
            {
                previousLanguageIndex = StringManager.CurrentLanguageIndex;
                CreateParticles();
            }

            GameClock.Unpause();

            textTransp.Update();

            // Because of short-circuiting, updates only counts once Draw has seen full text
            // opacity. The 7th such update (old value 6 > 5) resets level content. The Select
            // check sits in the else branch, so it is skipped on that update. It also needs the
            // screen list unpaused and more than 2,500,000 ticks since the last pause.
            if (hasUnloaded == false && hasDrawnOncesTranspIs1 && updates++ > 5)
            {
                GameWorld.ResetLevelContent();

                hasUnloaded = true;
            }
            else if (GameWorld.screens != null && GameWorld.screens.IsPaused == false && GameClock.DTNow - GameWorld.screens.lastPauseTime > 2500000 && GameWorld.controller.ContainsAsBool(ActionType.Select))
                hasPressedEnter = true;

            // From the first draw after the level was added until fade-out begins, effect factors
            // are reset on every update.
            if (hasDrawnAfterAdded && FadingOut == false)
                EffectManager.ResetAllFactors();

            if (hasAddedLevel == false)
            {
                // Loading may begin only when all three hold: the start time has passed, the text
                // has been drawn fully opaque, and old content has been reset.
                if (DateTime.UtcNow.Ticks >= addLevelTime && hasDrawnOncesTranspIs1 && hasUnloaded)
                {
                    // This branch runs once, because hasStartedLoading is never cleared
                    // afterwards.
                    if (hasStartedLoading == false)
                    {
                        hasStartedLoading = true;
                        hasFinishedLoading = false;

                        Level.DontResetLevelContent = true;

                        // The player's level is cleared before the task starts; LoadLevel assigns
                        // the new one on the worker.
                        GameWorld.player.level = null;

                        IsLoadingScreenRunningThread = true;
                        WorkQueue.CreateAsyncTask(new ThreadStart(() => { LoadLevel(); }), false);
                    }

                    // Polled every update. The worker sets this flag only after levelToAdd and its
                    // assets are ready.
                    if (hasFinishedLoading)
                    {
                        // The loaded level goes to the front of the screen list. Later updates
                        // then wait for Draw to set hasDrawnAfterAdded.
                        GameWorld.screens.Insert(0, levelToAdd);

                        hasAddedLevel = true;

                        LevelManager.MaintainPossibleWorldBasedAwards();

                        EffectManager.SetAllFactorsToOne();
                        EffectStatic.HasPreDrawn = false;

                        GC.Collect();
                    }
                }
            }
            else if (hasDrawnAfterAdded)
            {
                if (PCIntegrator.IsUsingTouch())
                {
                    ChangeTransparency(ref touchTransparency, true);
                    ChangeTransparency(ref keyboardTransparency, false);
                    ChangeTransparency(ref controllerTransparency, false);
                }
                else
                {
                    ChangeTransparency(ref touchTransparency, false);

                    if (PCIntegrator.IsGamePadConnected())
                    {
                        ChangeTransparency(ref keyboardTransparency, true);
                        ChangeTransparency(ref controllerTransparency, false);
                    }
                    else
                    {
                        ChangeTransparency(ref keyboardTransparency, false);
                        ChangeTransparency(ref controllerTransparency, true);
                    }
                }

                if (StartLevel == false)
                {
                    long currentTime = DateTime.UtcNow.Ticks;

                    updateTimes.Push(currentTime - lastUpdateTime);
                    lastUpdateTime = currentTime;

                    // Frames count as settled when all 15 recorded intervals are under 250,000
                    // ticks (25 ms). The start screen skips this wait, and 120,000,000 ticks (12
                    // s) after creation the wait ends regardless.
                    if ((updateTimes.Count == updateTimes.MaxSize && updateTimes.Max() < 250000) || levelToLoad == LevelTitle.StartScreen || loadingScreenCreationTime + 120000000L < currentTime)
                        StartLevel = true;
                }

                if (FadingOut == false && StartLevel)
                {
                    if (loadingAnimationTransparencyMultiplier > 0f)
                    {
                        // For example, 1 becomes 0.929, then about 0.863, and so on. The
                        // subtraction guarantees it hits 0 rather than only approaching it.
                        loadingAnimationTransparencyMultiplier = Math.Max(0f, loadingAnimationTransparencyMultiplier * 0.93f - 0.001f);
                    }
                    else if (LevelTitleHelper.IsHubOrHallway(levelToLoad))
                    {
                        // Hubs and hallways skip the continue prompt and begin fading out as soon
                        // as the animation multiplier reaches zero.
                        BeginFadeOut();

                        if (textTransp.Value == 1f)
                        {
                            if (!hasLoaded)
                                doneLoadingTime = GameClock.DTNow;

                            hasLoaded = true;
                        }
                    }
                    else
                    {
                        // Regular levels: once "Loading" has finished fading in, it is sent to 0
                        // over 1 unless Select was already pressed. hasLoaded switches Draw to
                        // cross-fading toward the prompt.
                        if (loadingTrasp.Value == 1f && loadingTrasp.IsTransitioning == false)
                        {
                            if (hasPressedEnter == false)
                                loadingTrasp.GoTo(0f, 1f);

                            if (textTransp.Value == 1f)
                            {
                                if (!hasLoaded)
                                    doneLoadingTime = GameClock.DTNow;

                                hasLoaded = true;
                            }
                        }

                        // The fade-out begins only after Select and once loadingTrasp is idle. If
                        // Select came early, loadingTrasp stays at 1 and the prompt is never
                        // shown.
                        if (hasPressedEnter && loadingTrasp.IsTransitioning == false)
                        {
                            BeginFadeOut();

                            if (textTransp.Value == 1f)
                            {
                                if (!hasLoaded)
                                    doneLoadingTime = GameClock.DTNow;

                                hasLoaded = true;
                            }
                        }
                    }
                }

                // For hubs and hallways other than HubWorldConfigurationAfterWorld4, the player
                // starts drawing once the fading screen is less than half opaque. That excluded
                // level starts it further down instead.
                if (FadingOut && hasDrawnPlayerManually == false && transparency.Value < 0.5f && GameWorld.player != null && LevelTitleHelper.IsHubOrHallway(levelToLoad) && levelToLoad != LevelTitle.HubWorldConfigurationAfterWorld4)
                {
                    hasDrawnPlayerManually = true;
                    GameWorld.player.StartDrawing();
                }

                // When the fade is complete, the loading image and this screen's ContentManager
                // are released and the screen is marked disposed. That also stops the fade block
                // below from restarting the fade.
                if (FadingOut && transparency.Value == 0f)
                {
                    if (TextureStatic.SingleImages[(int)loadingScreenImage] != null && TextureStatic.SingleImages[(int)loadingScreenImage].IsDisposed == false)
                    {
                        TextureStatic.SingleImages[(int)loadingScreenImage].Dispose();
                        TextureStatic.SingleImages[(int)loadingScreenImage] = null;
                    }

                    Disposed = true;
                    loadingScreenCM.Unload();
                    loadingScreenCM = null;

                    GC.Collect();
                }
            }

            // Short-circuiting means updatesAfterAdd only counts for hub worlds. They wait until
            // the 7th fading update; other levels pass straight through.
            if (FadingOut && (LevelTitleHelper.IsHubWorld(levelToLoad) == false || updatesAfterAdd++ > 5))
            {
                // The fade starts on a later update than the one that first reached this block. It
                // also needs no transition running and more than 5 draws since fading began.
                // GameClock.DTNow is set to wall-clock ticks just before the 1.5 fade starts.
                if (hasUpdatedAfterFadeOut && transparency.IsTransitioning == false && Disposed == false && drawsAfterFadingOut > 5)
                {
                    GameClock.DTNow = DateTime.UtcNow.Ticks;
                    transparency.GoTo(0f, 1.5f);

                    if (hasDrawnPlayerManually == false && GameWorld.player != null && levelToLoad == LevelTitle.HubWorldConfigurationAfterWorld4)
                    {
                        hasDrawnPlayerManually = true;
                        GameWorld.player.StartDrawing();
                    }
                }

                hasUpdatedAfterFadeOut = true;
            }

            loadingTrasp.Update();
            transparency.Update();
        }

        /// <summary>
        /// Moves a prompt opacity one step, clamped to [0, 1]. Rising from 0 gives 0.00105, then
        /// about 0.0021525, growing roughly 5% per call. Falling from 1 gives about 0.9514, then
        /// about 0.9051.
        /// </summary>
        public static void ChangeTransparency(ref float value, bool increasing)
        {
            if (increasing)
                value = Math.Min(1f, (value + 0.001f) * 1.05f);
            else
                value = Math.Max(0f, value / 1.05f - 0.001f);
        }

        /// <summary>
        /// Runs on the WorkQueue task. It switches to the level, attaches it to the player, runs
        /// the initial physics iterations and loads the level's image assets.
        /// </summary>
        private void LoadLevel()
        {
            levelToAdd = LevelManager.SwitchToLevelWithoutLoader(levelToLoad).ThisAsLevel;

            GameWorld.player.level = levelToAdd;
            levelToAdd.DoInitialPhysicsIterations();

            GC.Collect();

            LevelManager.LoadAllImageAssetsForLevel(levelToLoad);

            // Set last so that Update, which polls this flag, never inserts levelToAdd before it
            // is fully prepared.
            hasFinishedLoading = true;
            IsLoadingScreenRunningThread = false;
        }

        /// <summary>
        /// Along with setting FadingOut, the game clock is reset so the fade-out timing starts
        /// fresh.
        /// </summary>
        public override void BeginFadeOut()
        {
            FadingOut = true;
            GameClock.Reset();
        }

        /// <summary>
        /// Draw sets two of the flags Update waits on: hasDrawnOncesTranspIs1 and
        /// hasDrawnAfterAdded. It also counts draws during fade-out.
        /// </summary>
        public override void Draw()
        {
            if (Disposed)
                return;

            base.Draw();

            if (textTransp.Value == 1f)
                hasDrawnOncesTranspIs1 = true;

            if (FadingOut)
                drawsAfterFadingOut++;

            // The combined opacity includes the pause-screen cover. For example, transparency 1,
            // textTransp 0.5 and coverup 0.2 give 0.4.
            float overallTransp = transparency.Value * textTransp.Value * (1f - GameWorld.screens.PauseScreenCoverupTransparency);

            if (levelToLoad != LevelTitle.StartScreen)
            {
                if (loadingScreenImage != ImageType.Blank)
                    Drawer.Draw(TextureStatic.Get(loadingScreenImage), Drawer.SlightlyBufferedRectangle, null, Color.White * transparency.Value * textTransp.Value, 0f, Vector2.Zero, (Drawer.MirrorScreen ? SpriteEffects.FlipHorizontally : SpriteEffects.None), 0.999925f);

                Drawer.Draw(TextureStatic.Get(ImageType.Backdrop), Drawer.SlightlyBufferedRectangle, null, GaussianSmoothing.DeepGray * transparency.Value, 0f, Vector2.Zero, SpriteEffects.None, 0.99992f);

                levelTitleParticles.Draw(overallTransp);

                // Before loading finishes the loading text stays at full weight. Afterwards it
                // follows loadingTrasp, and the prompt below uses the complement so the two
                // cross-fade.
                float changeToOnePostTransparency = hasLoaded ? loadingTrasp.Value : 1f;

                loadingParticles.Draw(overallTransp * changeToOnePostTransparency * (LevelTitleHelper.IsHubOrHallway(levelToLoad) ? loadingAnimationTransparencyMultiplier : 1f));

                // Only keyboardTransparency scales the prompt; the touch and controller opacities
                // are not used in this draw.
                if (hasLoaded)
                    pressAParticles.Draw(overallTransp * (1f - changeToOnePostTransparency) * keyboardTransparency);

                // The animation clock advances by at most 1,000,000 per draw, so a long stall
                // moves the animation only one step.
                long timeChange = Math.Min(1000000L, GameClock.DTNow - lastFrameAnimationTime);

                lastFrameAnimationTime += timeChange;

                // The frame index is the elapsed animation time since creation divided by
                // 1,000,000, made non-negative. For example, an elapsed 3,500,000 gives frame 3.
                int numMicroSecondsBack = Math.Abs((int)((this.lastFrameAnimationTime - this.loadingScreenCreationTime) / 1000000));

                Drawer.Draw(loadingAnimationTexture, LoadingAnimationDrawSpot, TextureStatic.GetClipRectangle(ImageType.LoadingAnimation, numMicroSecondsBack), Color.White * (overallTransp * changeToOnePostTransparency * loadingAnimationTransparencyMultiplier), 0f, TextureStatic.GetOrigin(ImageType.LoadingAnimation, numMicroSecondsBack), 1f, SpriteEffects.None, 1f);
            }

            // The caption is drawn for every level, including the start screen, and uses
            // overallTransp.
            LoadingScreenDrawer.Draw(levelToLoad, overallTransp);

            // Setting this only after a full draw with the level added lets Update know the new
            // level has been on screen before prompts and fade logic begin.
            if (hasAddedLevel)
                hasDrawnAfterAdded = true;
        }
    }

    /// <summary>
    /// Static helpers for the loading screen: the per-level backdrop image and a caption that is
    /// rebuilt only when the level or language changes.
    /// </summary>
    static class LoadingScreenDrawer
    {
        private static LevelTitle previousLevel;

        private static string stringToUse;
        private static Vector2 originToUse;
        private static bool shouldWriteString;

        /// <summary>
        /// Starts at -1 so the first Draw with any valid language index rebuilds the cached
        /// caption.
        /// </summary>
        private static int previousLanguageIndex = -1;

        /// <summary>
        /// Maps the 24 world levels (worlds 1 to 4, levels 1 to 6) to their loading images, using
        /// the dark variant when EnableDarkWorlds is set. Every other title returns Blank.
        /// </summary>
        public static ImageType GetLoadingScreenImage(LevelTitle levelTitle)
        {
            switch (levelTitle)
            {
                case LevelTitle.World1Level1: return (GameWorld.EnableDarkWorlds ? ImageType.Load1L1D : ImageType.Load1L1);
                case LevelTitle.World1Level2: return (GameWorld.EnableDarkWorlds ? ImageType.Load1L2D : ImageType.Load1L2);
                case LevelTitle.World1Level3: return (GameWorld.EnableDarkWorlds ? ImageType.Load1L3D : ImageType.Load1L3);
                case LevelTitle.World1Level4: return (GameWorld.EnableDarkWorlds ? ImageType.Load1L4D : ImageType.Load1L4);
                case LevelTitle.World1Level5: return (GameWorld.EnableDarkWorlds ? ImageType.Load1L5D : ImageType.Load1L5);
                case LevelTitle.World1Level6: return (GameWorld.EnableDarkWorlds ? ImageType.Load1L6D : ImageType.Load1L6);
                case LevelTitle.World2Level1: return (GameWorld.EnableDarkWorlds ? ImageType.Load2L1D : ImageType.Load2L1);
                case LevelTitle.World2Level2: return (GameWorld.EnableDarkWorlds ? ImageType.Load2L2D : ImageType.Load2L2);
                case LevelTitle.World2Level3: return (GameWorld.EnableDarkWorlds ? ImageType.Load2L3D : ImageType.Load2L3);
                case LevelTitle.World2Level4: return (GameWorld.EnableDarkWorlds ? ImageType.Load2L4D : ImageType.Load2L4);
                case LevelTitle.World2Level5: return (GameWorld.EnableDarkWorlds ? ImageType.Load2L5D : ImageType.Load2L5);
                case LevelTitle.World2Level6: return (GameWorld.EnableDarkWorlds ? ImageType.Load2L6D : ImageType.Load2L6);
                case LevelTitle.World3Level1: return (GameWorld.EnableDarkWorlds ? ImageType.Load3L1D : ImageType.Load3L1);
                case LevelTitle.World3Level2: return (GameWorld.EnableDarkWorlds ? ImageType.Load3L2D : ImageType.Load3L2);
                case LevelTitle.World3Level3: return (GameWorld.EnableDarkWorlds ? ImageType.Load3L3D : ImageType.Load3L3);
                case LevelTitle.World3Level4: return (GameWorld.EnableDarkWorlds ? ImageType.Load3L4D : ImageType.Load3L4);
                case LevelTitle.World3Level5: return (GameWorld.EnableDarkWorlds ? ImageType.Load3L5D : ImageType.Load3L5);
                case LevelTitle.World3Level6: return (GameWorld.EnableDarkWorlds ? ImageType.Load3L6D : ImageType.Load3L6);
                case LevelTitle.World4Level1: return (GameWorld.EnableDarkWorlds ? ImageType.Load4L1D : ImageType.Load4L1);
                case LevelTitle.World4Level2: return (GameWorld.EnableDarkWorlds ? ImageType.Load4L2D : ImageType.Load4L2);
                case LevelTitle.World4Level3: return (GameWorld.EnableDarkWorlds ? ImageType.Load4L3D : ImageType.Load4L3);
                case LevelTitle.World4Level4: return (GameWorld.EnableDarkWorlds ? ImageType.Load4L4D : ImageType.Load4L4);
                case LevelTitle.World4Level5: return (GameWorld.EnableDarkWorlds ? ImageType.Load4L5D : ImageType.Load4L5);
                case LevelTitle.World4Level6: return (GameWorld.EnableDarkWorlds ? ImageType.Load4L6D : ImageType.Load4L6);
                default: return ImageType.Blank;
            }
        }

        /// <summary>
        /// Hebrew puts the completed phrase before the chapter text; every other language appends
        /// it after a space.
        /// </summary>
        private static string AppendCompleted(string original)
        {
            if (StringManager.CurrentLanguageIndex == (int)Language.Hebrew)
                return StringManager.GetString(Phrase.Completed) + " " + original;

            return original + " " + StringManager.GetString(Phrase.Completed);
        }

        /// <summary>
        /// Rebuilds the caption and its centering origin only when the level or language changes,
        /// then draws it bold at Center + (0, -60) with scale 0.35.
        /// </summary>
        public static void Draw(LevelTitle level, float transparency)
        {
            if (level != previousLevel || StringManager.CurrentLanguageIndex != previousLanguageIndex)
            {
                previousLevel = level;
                previousLanguageIndex = StringManager.CurrentLanguageIndex;

                shouldWriteString = true;

                // Hubs 1 to 4 and their done variants show the chapter (or mirrored chapter)
                // phrase plus a Roman numeral. The done variants add the completed phrase.
                if (level == LevelTitle.World1Hub || level == LevelTitle.World1HubDone)
                {
                    stringToUse = (GameWorld.EnableDarkWorlds ? StringManager.GetString(Phrase.MirroredChapter) : StringManager.GetString(Phrase.Chapter)) + " I";

                    if (level == LevelTitle.World1HubDone)
                        stringToUse = AppendCompleted(stringToUse);
                }
                else if (level == LevelTitle.World2Hub || level == LevelTitle.World2HubDone)
                {
                    stringToUse = (GameWorld.EnableDarkWorlds ? StringManager.GetString(Phrase.MirroredChapter) : StringManager.GetString(Phrase.Chapter)) + " II";

                    if (level == LevelTitle.World2HubDone)
                        stringToUse = AppendCompleted(stringToUse);
                }
                else if (level == LevelTitle.World3Hub || level == LevelTitle.World3HubDone)
                {
                    stringToUse = (GameWorld.EnableDarkWorlds ? StringManager.GetString(Phrase.MirroredChapter) : StringManager.GetString(Phrase.Chapter)) + " III";

                    if (level == LevelTitle.World3HubDone)
                        stringToUse = AppendCompleted(stringToUse);
                }
                else if (level == LevelTitle.World4Hub || level == LevelTitle.World4HubDone)
                {
                    stringToUse = (GameWorld.EnableDarkWorlds ? StringManager.GetString(Phrase.MirroredChapter) : StringManager.GetString(Phrase.Chapter)) + " IV";

                    if (level == LevelTitle.World4HubDone)
                        stringToUse = AppendCompleted(stringToUse);
                }
                else if (level == LevelTitle.TrialOverHallway)
                    stringToUse = StringManager.GetString(Phrase.TrialCompleted);
                else if (LevelTitleHelper.IsHubWorld(level))
                    stringToUse = StringManager.GetString(Phrase.MyHome);
                else
                    shouldWriteString = false;

                // Half the measured string size is used as the origin, which centers the caption
                // on its draw point.
                if (shouldWriteString)
                    originToUse = Drawer.font.MeasureString(stringToUse) / 2;
            }

            if (shouldWriteString)
                Drawer.DrawStringBold(stringToUse, Drawer.Center + new Vector2(0, -60), Color.White * transparency, 0, originToUse, Vector2.One * 0.35f, SpriteEffects.None, 0.99998f);
        }
    }

    /// <summary>
    /// Plain data for an on-screen text overlay: phrases with matching positions, a duration, a
    /// trigger area and flags. The constructor copies both arrays into new lists with ToList, so
    /// later changes to the arrays do not affect it, and a null array throws ArgumentNullException.
    /// </summary>
    class TextOverlayData
    {
        public List<Phrase> Text;
        public List<Vector2> Position;

        public bool HasBeenUsed;

        public long Duration;

        public ContainingArea Trigger;

        public bool MoveWithCamera;
        
        public bool InvertedOnly, MirroredOnly, DontUseIfHasWonGame;

        public TextOverlayData(Phrase[] text, Vector2[] position, long duration, ContainingArea trigger, bool moveWithCamera, bool invertedOnly, bool mirroredOnly, bool dontUseIfHasWonGame)
        {
            this.Text = text.ToList();
            this.Position = position.ToList();
            this.HasBeenUsed = false;

            this.Duration = duration;

            this.Trigger = trigger;

            this.MoveWithCamera = moveWithCamera;

            this.InvertedOnly = invertedOnly;
            this.MirroredOnly = mirroredOnly;
            this.DontUseIfHasWonGame = dontUseIfHasWonGame;

        }

    }
}
