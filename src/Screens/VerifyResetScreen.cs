/*
 * Asks the player to confirm a restart, showing two fog-text lines above a menu while the game
 * clock is kept paused. Back or Pause starts a 0.7 fade of the text and menu entries, and the
 * screen is disposed once the fade reaches 0. Unless Pause was the key, closing reopens the pause
 * screen.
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
    class VerifyResetScreen : GameScreen
    {
        const float Scale = 0.36000f;

        const float FogScale = 48f / 88f;
		
        readonly VerifyResetMenu menu;

        readonly TextFogParticleContainer particles;

        /// <summary>
        /// Controls alpha transparency.
        /// </summary>
        readonly tfloat transparency;
		
        /// <summary>
        /// Default constructor.
        /// </summary>
        public VerifyResetScreen() : base(true, ScreenType.VerifyResetScreen)
        {
            // The menu is centered at y 640, below the two text lines at y 225 and 325.
            menu = new VerifyResetMenu(new Vector2(960f, 640f));

            particles = new TextFogParticleContainer(FogScale, 0.99995f, 0.99994f);
            particles.AddText(StringManager.GetString(Phrase.VerifyRestartLine1), new Vector2(960f, 225f), Scale);
            particles.AddText(StringManager.GetString(Phrase.VerifyRestartLine2), new Vector2(960f, 325f), Scale);

            transparency = new tfloat(0f);
            // Fades in from 0 to 1.
            transparency.GoTo(1f, 1f, true, TransitionType.Cubic);
        }

        #region Update
        /// <summary>
        /// Update logic.
        /// </summary>
        public override void Update()
        {
            base.Update();
			
            // Keeps the game clock paused on every update while the screen is open.
            GameClock.Pause();

            if (FadingOut == false)
            {
				if (GameWorld.controller.ContainsAsBool(ActionType.GoBack) || GameWorld.controller.ContainsAsBool(ActionType.Pause))
                {
                    BeginFadeOut();
                }
            }

            // Checked before transparency.Update, so disposal happens on the update after the fade
            // reaches 0.
            if (FadingOut == true && transparency.Value == 0f)
            {
                GC.Collect();

                Disposed = true;
            }

            transparency.Update();

            if (FadingOut == false)
            {
                // The menu takes input only while the screen is not fading.
                menu.Update();
            }
            else
            {
                // While fading, only the entries' fades are advanced.
                foreach( var entry in menu )
                {
                    entry.transparency.Update();
                }
            }
        }
        #endregion

        #region BeginFadeOut
        /// <summary>
        /// Begin fading/transitioning out of this screen.
        /// </summary>
        public override void BeginFadeOut()
        {
            FadingOut = true;

		    GameWorld.audioManager.PlaySound( false, SoundType.MenuExit, 0.5f );

            foreach (MenuEntry entry in menu)
            {
                // The text and all entries fade to 0 over 0.7.
                entry.transparency.GoTo(0f, 0.7f, true, TransitionType.Cubic);
            }

            transparency.GoTo(0f, 0.7f, true, TransitionType.Cubic);

            // Pause closes straight back to play; any other way of closing returns to the pause
            // screen.
            if ( GameWorld.controller.ContainsAsBool( ActionType.Pause ) == false )
            {
                GameWorld.screens.Play( new PauseScreen() );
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

            particles.Draw(transparency.Value);
            menu.Draw();
        }
        #endregion Draw
    }
}
