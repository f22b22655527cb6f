/*
 * Boot screen that covers the display with a black layer, picks and inserts the screen to resume
 * from, and then fades the layer away. Update waits until cloud storage allows the game to start,
 * runs Loader once, and starts the fade out once the chosen level's content is ready. Loader reads
 * and may rewrite lastLevel, and Update and Draw then use it to decide the fade speed and whether
 * the loading animation and "Loading" fog text are drawn. When the black layer reaches zero, the
 * private content manager is unloaded and the screen marks itself disposed.
 */
#region Using Statements
using System;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using TheBridge.GameElements;
using TheBridge.Clock;
using TheBridge.Storage;
using TheBridge.Effects;
using TheBridge.Mathematics;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;

using TheBridge.Rendering;
using TheBridge.Audio.Enums;
using TheBridge.Input.Enums;
using TheBridge.LevelObjects.Mechanics;
#endregion Using Statements

namespace TheBridge.Screens
{
    /// <summary>
    /// Intro screen at game boot up.
    /// </summary>
    class StartScreen : GameScreen
    {
        /// <summary>
        /// To prevent turning pieces on after level is complete in certain levels sometimes
        /// </summary>
        public static bool HasStartedGame = false;

        /// <summary>
        /// Used for fading in.
        /// </summary>
        readonly tfloat transparency;

        /// <summary>
        /// Time to wait until we fade out.
        /// </summary>
        long startFadeOutTime;

        /// <summary>
        /// True if we've started the loader, false otherwise.
        /// </summary>
        bool hasStartedLoader;

        /// <summary>
        /// True if we've finished the loader, false otherwise.
        /// </summary>
        bool hasEndedLoader;

        /// <summary>
        /// Set by Loader when resuming into a world hub; the fade out then starts with no wait and
        /// runs over 1.5 instead of 6.5.
        /// </summary>
        bool instantFadeOut;

        /// <summary>
        /// Most recently played level from the save, which Loader may rewrite; a value of 0 is
        /// handled like the intro hub configuration throughout.
        /// </summary>
        LevelTitle lastLevel;

        /// <summary>
        /// Animation clock that Draw advances in capped steps, so a long stall moves the animation
        /// forward by at most one frame.
        /// </summary>
        long lastFrameAnimationTime;

        /// <summary>
        /// Creation time in DateTime ticks; Draw measures both the animation's fade-in and its
        /// frame index from it.
        /// </summary>
        readonly long loadingScreenCreationTime;

        /// <summary>
        /// A separate content manager, so the loading animation texture can be unloaded by itself
        /// when the screen finishes.
        /// </summary>
        ContentManager loadingScreenCM;
        Texture2D loadingAnimationTexture;

        /// <summary>
        /// Extra fade factor for the loading animation and text, lowered while the player is
        /// allowed to snore.
        /// </summary>
        float loadingTransparencyMultiplier;

        /// <summary>
        /// Fog particles spelling the localized "Loading" phrase.
        /// </summary>
        Particles.TextFogParticleContainer loadingParticles;

        /// <summary>
        /// Language index the fog text was last built for; it starts at 0, so the first Update
        /// rebuilds the text if another language is active.
        /// </summary>
        int lastLanguageIndex;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StartScreen()
            : base( false, ScreenType.StartScreen )
        {
            // Cleared here and set again only once this screen's fade has fully finished.
            HasStartedGame = false;

            // MaxValue means no fade can start until BeginFadeOut stores a real start time.
            startFadeOutTime = long.MaxValue;

            // Starts at 1, so the black layer fully covers the screen until the fade out.
            transparency = new tfloat( 1f );

            TextOverlayManager.Reset();

            HubWorld.ResetStatics();
            hasStartedLoader = false;
            hasEndedLoader = false;

            instantFadeOut = false;

            lastLevel = LevelTitle.Null;

            // Pausing is blocked during boot and allowed again when the fade out actually begins.
            GameWorld.screens.AllowPause = false;

            lastFrameAnimationTime = GameClock.DTNow;

            loadingScreenCreationTime = DateTime.UtcNow.Ticks;

            loadingScreenCM = new ContentManager( GameWorld.SharedContent.ServiceProvider, GameWorld.SharedContent.RootDirectory );
            // The sheet holding the loading animation is loaded through the private manager rather
            // than the shared one.
            loadingAnimationTexture = loadingScreenCM.Load<Texture2D>( TextureStatic.NonSharedInfo[(int)TextureStatic.Sprites[179][0].SpriteSheet].FilePath );

            loadingTransparencyMultiplier = 1f;

            loadingParticles = new Particles.TextFogParticleContainer( 0f, 1f, 1f );            
			// Places the text 375 pixels below the screen center.
			loadingParticles.AddText( StringManager.GetString( Phrase.Loading ), Drawer.Center + new Vector2( 0, 375f ), 0.288f );
        }

        /// <summary>
        /// Begin fading/transitioning out of this screen.
        /// </summary>
        public override void BeginFadeOut()
        {
            TheBridge.Rendering.EffectStatic.HasPreDrawn = false;

            FadingOut = true;

            // DateTime ticks are 100 ns, so 35,000,000 ticks is 3.5 seconds.
            startFadeOutTime = DateTime.UtcNow.Ticks + 35000000L; // After 3.5 seconds of wait.
        }

        /// <summary>
        /// Update logic.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Nothing is loaded until cloud storage lets the game start; once fading has begun
            // this block is skipped, so BeginFadeOut runs only once from here.
            if ( FadingOut == false && AndroidCloudStorage.AllowGameToStart )
            {
                if ( hasStartedLoader == false )
                {
                    EffectManager.ClearNonSharedEffects();
                    LevelManager.MakeSureSaveIsFresh();
                    lastLevel = LevelManager.GetMostRecentlyPlayedLevel();

				    // With a hub as the last level and the first level of World 1 not yet beaten,
				    // a blank song is loaded and played.
				    if ( LevelTitleHelper.IsHubWorld( lastLevel ) && LevelTimesManager.HasBeatenLevel( LevelTitle.World1Level1, false ) == false )
                    {
                        GameWorld.audioManager.LoadSong( "BlankMusic", @"Music\BlankMusic" );
                        GameWorld.audioManager.SongPlay( "BlankMusic", false );
                    }

                    // Set before Loader runs, so Loader runs at most once for this screen.
                    hasStartedLoader = true;

				    Loader();
                }

                if ( hasEndedLoader == true )
                {
                    // Fade out when the last level is a real non-hub level, or when it is the
                    // intro hub (or 0) and the hub tree has loaded, or when the hub's non-bridge
                    // content has loaded.
                    if ( ( ( LevelTitleHelper.IsHubWorld( lastLevel ) == false && (int)lastLevel != 0 ) ) ||
                        ( ( ( lastLevel == LevelTitle.HubWorldConfigurationIntro || (int)lastLevel == 0 ) && HubContentManager.HasLoadedTree() ) || HubContentManager.HasLoadedNonBridgeContent() ) )
                    {
                        BeginFadeOut();

                        if ( instantFadeOut == true )
                        {
                            // Zero lets the fade start on the first check below instead of after
                            // 3.5 seconds.
                            startFadeOutTime = 0L;
                        }
                    }
                }
            }
            
            if ( FadingOut == true )
            {
                // The IsTransitioning test keeps the transition from being restarted on every
                // frame once it has begun.
                if ( transparency.Value > 0f &&
                     transparency.IsTransitioning == false &&
                     DateTime.UtcNow.Ticks >= startFadeOutTime )
                {
                    // The game clock is set to the current wall time as the fade begins.
                    GameClock.DTNow = DateTime.UtcNow.Ticks;
                    
                    GameWorld.screens.AllowPause = true;

                    transparency.GoTo( 0f, ( instantFadeOut == true ? 1.5f : 6.5f ), true, TransitionType.Cubic );
                }

                // Fade finished: the loading texture is released with its manager, and the static
                // flags mark the game as started.
                if ( transparency.Value == 0f )
                {
                    loadingScreenCM.Unload();
                    loadingScreenCM = null;

                    GC.Collect();

                    HasStartedGame = true;
                    GameWorld.HasEverStartedGame = true;
					
					Disposed = true;
                }
                
				// This still runs after Disposed is set, but Draw returns early by then.
				transparency.Update();

                if ( LevelTitleHelper.IsHubWorld( lastLevel ) == true || (int)lastLevel == 0 )
                {
                    if ( GameWorld.player != null && GameWorld.player.AllowSnoring == true )
                    {
                        // Falls by 2% per update, so after 50 updates of snoring it is about
                        // 0.98^50 ≈ 0.36 of its earlier value.
                        loadingTransparencyMultiplier *= 0.98f;
                    }
                }
            }

            if ( LevelTitleHelper.IsHubWorld( lastLevel ) == true )
            {
                // Called on every update while the last level is a hub, including before and
                // during the fade.
                HubContentManager.ThumpThump();
            }

            // Rebuilds the fog text when the language changes, so "Loading" stays in the current
            // language.
            if ( lastLanguageIndex != StringManager.CurrentLanguageIndex )
            {
                lastLanguageIndex = StringManager.CurrentLanguageIndex;
                
                loadingParticles = new Particles.TextFogParticleContainer( 0f, 1f, 1f );            
			    loadingParticles.AddText( StringManager.GetString( Phrase.Loading ), Drawer.Center + new Vector2( 0, 375f ), 0.288f );
            }
        }

        /// <summary>
        /// Load proper level.
        /// </summary>
        void Loader()
        {
            // Once World 1 is beaten, the intro hub (or 0) is upgraded to the configuration used
            // after World 1.
            if ( lastLevel == LevelTitle.HubWorldConfigurationIntro || (int)lastLevel == 0 )
            {
                if ( LevelManager.HasBeatenWorld( 1, false ) == true )
                {
                    lastLevel = LevelTitle.HubWorldConfigurationAfterWorld1;
                }
            }

	        // Beating World 4 counts as having won the game.
	        GameWorld.HasWonGame = LevelManager.HasBeatenWorld( 4, false );
            
            // Any World 1 level or World 1 hub resumes at the World 1 hub.
            if ( LevelTitleHelper.IsWorld1Level( lastLevel ) == true || lastLevel == LevelTitle.World1Hub || lastLevel == LevelTitle.World1HubDone )
            {
                GameWorld.screens.Insert( 0, new LoadingScreen( LevelTitle.World1Hub ) );

                instantFadeOut = true;
            }
            else if ( LevelTitleHelper.IsWorld2Level( lastLevel ) == true || lastLevel == LevelTitle.World2Hub || lastLevel == LevelTitle.World2HubDone )
            {
                // A World 2 save resumes at the World 1 hub until World 1 is completed.
                if ( LevelTimesManager.HasCompletedWorld( 1, false ) == false )
                {
                    GameWorld.screens.Insert( 0, new LoadingScreen( LevelTitle.World1Hub ) );
                }
                else
                {
                    GameWorld.screens.Insert( 0, new LoadingScreen( LevelTitle.World2Hub ) );
                }

                instantFadeOut = true;
            }
            else if ( LevelTitleHelper.IsWorld3Level( lastLevel ) == true || lastLevel == LevelTitle.World3Hub || lastLevel == LevelTitle.World3HubDone )
            {
                // In trial mode, World 3 and World 4 saves fall back to the World 1 hub.
                if ( GameWorld.IsInTrialMode == true )
                {
                    GameWorld.screens.Insert( 0, new LoadingScreen( LevelTitle.World1Hub ) );
                }
                else
                {
                    GameWorld.screens.Insert( 0, new LoadingScreen( LevelTitle.World3Hub ) );
                }

                instantFadeOut = true;
            }
            else if ( LevelTitleHelper.IsWorld4Level( lastLevel ) == true || lastLevel == LevelTitle.World4Hub || lastLevel == LevelTitle.World4HubDone )
            {
                if ( GameWorld.IsInTrialMode == true )
                {
                    GameWorld.screens.Insert( 0, new LoadingScreen( LevelTitle.World1Hub ) );
                }
                else
                {
                    GameWorld.screens.Insert( 0, new LoadingScreen( LevelTitle.World4Hub ) );
                }

                instantFadeOut = true;
            }
            else
            {
                // Any other level, including hubs and 0, opens the hub world, and this branch
                // leaves instantFadeOut false.
                if ( GameWorld.IsInTrialMode == true )
                {
                    // In trial mode a hub keeps its configuration only if it is the intro or the
                    // after-World-2 one, any other hub becomes the after-World-1 configuration,
                    // and a non-hub value uses the trial's World 1 hub.
                    GameWorld.screens.Insert( 0, new HubWorld( LevelTitleHelper.IsHubWorld( lastLevel ) == true
                                                             ? ( ( lastLevel == LevelTitle.HubWorldConfigurationAfterWorld2 || 
                                                                   lastLevel == LevelTitle.HubWorldConfigurationIntro ) ? lastLevel : LevelTitle.HubWorldConfigurationAfterWorld1 ) : LevelTitle.World1HubForTrial ) );
                }
                else 
                {
                    // Outside trial mode a hub keeps its configuration, and anything else starts
                    // at the intro configuration.
                    GameWorld.screens.Insert( 0, new HubWorld( LevelTitleHelper.IsHubWorld( lastLevel ) == true ? lastLevel : LevelTitle.HubWorldConfigurationIntro ) );
                }
                

                if ( LevelTitleHelper.IsHubWorld( lastLevel ) == true )
                {
                    // When resuming straight into a hub, the player's draw sound is suppressed.
                    Player.CanPlayDrawSoundDueToStartConfig = false;
                }

                if ( GameWorld.player != null )
                {
                    GameWorld.player.StartDrawing();
                }
            }

            // Pausing stays blocked after the inserted screen is created, until Update starts the
            // fade.
            GameWorld.screens.AllowPause = false;

            // Update checks this flag before deciding to fade out.
            hasEndedLoader = true;
        }

        /// <summary>
        /// Draw.
        /// </summary>
        public override void Draw()
        {
            // Once disposed, the content manager holding loadingAnimationTexture has been unloaded
            // and nulled, so nothing is drawn.
            if ( Disposed == true )
            {
                return;
            }

            base.Draw();

            var screenWidth = GameWorld.graphics.PresentationParameters.BackBufferWidth;
            var screenHeight = GameWorld.graphics.PresentationParameters.BackBufferHeight;

            // Fade in and fade out using a black layer.
            GameWorld.spriteBatch.Draw( TextureStatic.Get( ImageType.BlankWhite ), new Rectangle( -1, -1, screenWidth + 2, screenHeight + 2 ), Color.Black * transparency.Value );

            // The loading animation and text are shown only for hub resumes (or 0), the same cases
            // that take the slow fade.
            if ( LevelTitleHelper.IsHubWorld( lastLevel ) || (int)lastLevel == 0 )
            {
                // Ramps from 0 to 1 over the first second, treating DTNow as DateTime ticks like
                // the creation time (10,000,000 per second).
                var timeSinceLoadingBegan = MathHelper.Clamp( ( GameClock.DTNow - loadingScreenCreationTime ) / 10000000f, 0f, 1f );
                // Squaring the black layer's value fades the animation faster than the layer: at a
                // layer value of 0.5 the animation is at 0.25 of its ramped value.
                timeSinceLoadingBegan *= transparency.Value * transparency.Value * loadingTransparencyMultiplier;

                // Each draw moves the animation clock forward by at most 1,000,000 ticks (0.1 s).
                var modifiedDT = Math.Min( 1000000L, GameClock.DTNow - lastFrameAnimationTime );
                lastFrameAnimationTime += modifiedDT;

                // One frame per 0.1 s of animation time, so 2.35 s gives frame 23; Abs keeps the
                // index non-negative.
                var frameIndex = Math.Abs( (int)( ( lastFrameAnimationTime - loadingScreenCreationTime ) / 1000000L ) );

                Drawer.Draw( loadingAnimationTexture, LoadingScreen.LoadingAnimationDrawSpot, TextureStatic.GetClipRectangle( ImageType.LoadingAnimation, frameIndex ), Color.White * timeSinceLoadingBegan, 0f, TextureStatic.GetOrigin( ImageType.LoadingAnimation, frameIndex ), 1f, SpriteEffects.None, 1f );

                loadingParticles.Draw( timeSinceLoadingBegan );
            }
        }
    }
}
