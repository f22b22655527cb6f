/*
 * Asks the player to confirm quitting, using different wording inside a puzzle level than in a hub
 * or hallway, with fog text above a menu. Initiallize lays out the text and places the menu lower
 * when a third line is shown; it runs from the constructor, before the fade-in starts. Update
 * keeps the game clock paused, closes the screen on Back or Pause, and disposes it once the fade
 * reaches 0. Closing returns to the pause screen unless Pause was pressed.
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
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Storage;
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
    class VerifyExitScreen : GameScreen
    {
        const float Scale = 0.36000f;

        const float FogScale = 48f / 88f;
		
        /// <summary>
        /// Public, so code outside this class can reach the menu.
        /// </summary>
        public VerifyExitMenu menu;
        
        TextFogParticleContainer particles;

        /// <summary>
        /// Controls alpha transparency.
        /// </summary>
        readonly tfloat transparency;
		
        /// <summary>
        /// Default constructor.
        /// </summary>
        public VerifyExitScreen() : base(true, ScreenType.VerifyExitScreen)
        {
            Initiallize();

            transparency = new tfloat(0f);
            transparency.GoTo(1f, 1f, true, TransitionType.Cubic);
        }

        /// <summary>
        /// Builds the fog text and the menu; newY tracks how far below the first line the menu must
        /// sit.
        /// </summary>
        void Initiallize()
        {
            float newY = 0f;

            particles = new TextFogParticleContainer(FogScale, 0.99995f, 0.99994f);

            Phrase line1, line2, line3;

            bool mustAddLine3;

			// The puzzle-quit phrases are used only when the player is in a level that is neither
			// a hub nor a hallway; otherwise, including when there is no player or level, the
			// general quit phrases are used.
			if (GameWorld.player != null && GameWorld.player.level != null && !LevelTitleHelper.IsHubOrHallway(GameWorld.player.level.levelTitle))
            {
                line1 = Phrase.VerifyBeforePuzzleQuitLine1;
                line2 = Phrase.VerifyBeforePuzzleQuitLine2;
                line3 = Phrase.VerifyBeforePuzzleQuitLine3;

                mustAddLine3 = true;
            }
            else
            {
                line1 = Phrase.VerifyQuitLine1;
                line2 = Phrase.VerifyQuitLine2;
                line3 = Phrase.VerifyQuitLine3;

                mustAddLine3 = true;
            }

            // The lines are 100 pixels apart, starting at y 225.
            particles.AddText(StringManager.GetString(line1), new Vector2(960f, 225f), Scale);
            newY += 100f;

            particles.AddText(StringManager.GetString(line2), new Vector2(960f, 225f + newY), Scale);

            if ( mustAddLine3 )
            {
                string line3String = StringManager.GetString(line3);

                // An empty third line in the current language is not added, and the menu is not
                // moved for it.
                if (string.IsNullOrEmpty(line3String) == false)
                {
                    newY += 100f;

                    particles.AddText(line3String, new Vector2(960f, 225f + newY), Scale);
                    // Three lines: newY goes 100 → 200 → 150, so the menu sits at y 690; with two
                    // lines it sits at 640.
                    newY -= 50f;
                }
            }

            menu = new VerifyExitMenu( new Vector2( 960f, 540f + newY ) );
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

            // This test comes before transparency.Update, so disposal happens on the update after
            // the fade reaches 0.
            if (FadingOut == true && transparency.Value == 0f)
            {
                GC.Collect();

                Disposed = true;
            }

            transparency.Update();

            if (FadingOut == false)
            {
                menu.Update();
            }
            else
            {
                // While fading, the menu takes no input, and only its entries' fades are advanced.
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

		    // Plays the exit sound at half volume.
		    GameWorld.audioManager.PlaySound( false, SoundType.MenuExit, 0.5f );

            foreach (MenuEntry entry in menu)
            {
                // The text and all entries fade to 0 over 0.7.
                entry.transparency.GoTo(0f, 0.7f, true, TransitionType.Cubic);
            }

            transparency.GoTo(0f, 0.7f, true, TransitionType.Cubic);

            // Pause closes this screen without reopening the pause screen; other ways of closing
            // return to it.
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
