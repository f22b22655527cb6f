/*
 * Asks the player to confirm clearing all save data, showing three lines of fog text above a menu
 * while the game clock is kept paused. Backing out fades the text and menu entries and disposes
 * the screen; Back also opens the pause options screen. When the static RestartGame flag is set,
 * the screen waits for GaussianSmoothing to reach its halfway point, then runs ExecuteGameRestart
 * with save clearing and plays a fresh StartScreen. ExecuteGameRestart is static and public, so it
 * can be called without an instance.
 */
#region Using Statements
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using TheBridge.GameElements;
using TheBridge.Clock;
using TheBridge.Mathematics;
using TheBridge.Storage;
using TheBridge.Effects;
using TheBridge.Input;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.Levels.Enums;
using TheBridge.WispManagement;
using TheBridge.Menus;
using TheBridge.Particles;

using TheBridge.Rendering;
using TheBridge.Input.Enums;
using TheBridge.Audio.Enums;
using TheBridge.LevelObjects.Mechanics;
#endregion Using Statements

namespace TheBridge.Screens
{
    class VerifyClearDataScreen : GameScreen
    {
        /// <summary>
        /// Scale applied to the text.
        /// </summary>
        const float Scale = 0.36000f;

        /// <summary>
        /// Scale applied to the fog particles.
        /// </summary>
        const float FogScale = 48f / 88f;

        /// <summary>
        /// Allows restart during screen.
        /// </summary>
        public static bool RestartGame = false;

        readonly VerifyClearDataMenu menu;

        readonly TextFogParticleContainer particles;

        /// <summary>
        /// Controls alpha transparency.
        /// </summary>
        readonly tfloat transparency;
		
        /// <summary>
        /// Default constructor.
        /// </summary>
        public VerifyClearDataScreen() : base(true, ScreenType.VerifyClearDataScreen)
        {
            // The menu is centered horizontally, below the three text lines placed at y 200, 300
            // and 400.
            menu = new VerifyClearDataMenu(new Vector2(960f, 740f));

            // Created with the same scale and extra parameters as the other confirmation screens.
            particles = new TextFogParticleContainer(FogScale, 0.99995f, 0.99994f);
            particles.AddText(StringManager.GetString(Phrase.VerifyClearDataLine1), new Vector2(960f, 200f), Scale);
            particles.AddText(StringManager.GetString(Phrase.VerifyClearDataLine2), new Vector2(960f, 300f), Scale);
            particles.AddText(StringManager.GetString(Phrase.VerifyClearDataLine3), new Vector2(960f, 400f), Scale);

            transparency = new tfloat(0f);
            // Fades in from 0 to 1, matching the other confirmation screens.
            transparency.GoTo(1f, 1f, true, TransitionType.Cubic);
        }

        #region Update
        /// <summary>
        /// Update logic.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Called on every update, so the game clock stays paused while this screen is open.
            GameClock.Pause();

            if (FadingOut == false)
            {
				// Back or Pause dismisses the screen, but only while it is not already fading.
				if (GameWorld.controller.ContainsAsBool(ActionType.GoBack) || GameWorld.controller.ContainsAsBool(ActionType.Pause))
                {
                    BeginFadeOut();
                }
            }

            // Normal exit: once the fade reaches 0 with no restart pending, the screen is
            // disposed.
            if (FadingOut == true && transparency.Value == 0f && RestartGame == false)
            {
                GC.Collect();

                Disposed = true;
            }

            // The restart waits for the screen transition to reach its halfway point before it
            // runs.
            if (FadingOut == true && RestartGame == true && GaussianSmoothing.IsHalfway() == true)
            {
                // Among other things this marks every screen disposed, this one included, before
                // the new StartScreen is added.
                ExecuteGameRestart( true );

                GameWorld.screens.Play( new StartScreen() );

                // Cleared after the StartScreen is added so the restart runs only once.
                RestartGame = false;
            }

            if ( !RestartGame )
            {
                transparency.Update();

                if (FadingOut == false)
                {
                    menu.Update();
                }
                else
                {
                    // While fading, the menu takes no input, and only its entries' fades are
                    // advanced.
                    for (int i = 0; i < menu.Count; i++)
                    {
                        menu[i].transparency.Update();
                    }
                }
            }
        }
        #endregion

        #region ExecuteGameRestart
        /// <summary>
        /// Disposes every open screen, stops the music, and resets level times, wisps and level
        /// state. With clearGamesaveData set it also overwrites the save and requests a cloud save.
        /// </summary>
        public static void ExecuteGameRestart( bool clearGamesaveData )
        {
            for (int i = 0; i < GameWorld.screens.Count; i++)
            {
                GameWorld.screens[i].Disposed = true;
            }

            GameWorld.audioManager.StopSong();

            LevelTimesManager.Reset();

            WispManager.ClearWisps();
            WispManager.SecretPortraitPieceHubWorldTransparencies = null;
            // The portrait-piece transparency table is set to null before being initialized again,
            // so no old values carry over.
            WispManager.InitiallizeSecretPortraitPieceHubWorldTransparencies();

            if ( clearGamesaveData == true )
            {
                // Because LevelTimesManager was reset above, the save is overwritten with the
                // reset state.
                GameWorld.gameSaver.WriteCustom( GameWorld.GameTitle, LevelTimesManager.ToString() );

                GameWorld.DoAndroidCloudSave = true;
            }


            LevelManager.Reset();
            
            Drawer.MirrorScreen = false;
            
            // Only done when the player, its body and a hub screen are all present.
            if (GameWorld.player != null && GameWorld.player.body != null && GameWorld.screens.ContainsHub())
            {
                GameWorld.player.body.Inverted = false; // For HubWorld.
            }
        }
        #endregion ExecuteGameRestart

        #region BeginFadeOut
        /// <summary>
        /// Begin fading/transitioning out of this screen.
        /// </summary>
        public override void BeginFadeOut()
        {
            FadingOut = true;

		    // Plays the exit sound at half volume.
		    GameWorld.audioManager.PlaySound( false, SoundType.MenuExit, 0.5f );

            foreach (MenuEntry entry in menu)
            {
                // All menu entries and the text fade to 0 over 0.7, after which Update disposes
                // the screen.
                entry.transparency.GoTo(0f, 0.7f, true, TransitionType.Cubic);
            }

            transparency.GoTo(0f, 0.7f, true, TransitionType.Cubic);

            // Back goes to the pause options screen; Pause does not open another screen here.
            if (GameWorld.controller.ContainsAsBool(ActionType.GoBack))
            {
                GameWorld.screens.Play( new PauseOptionsScreen() );
            }
        }
        #endregion BeginFadeOut

        #region Draw
        /// <summary>
        /// Draw.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            // The menu draws itself using its entries' own transparency values.
            particles.Draw(transparency.Value);
            menu.Draw();
        }
        #endregion Draw
    }
}
