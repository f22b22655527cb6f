/*
 * Shows a fog-text hint during the first cutscene in the World 1 loft, pairing a press-to-continue
 * line with a pause prompt tied to the Escape key. The text fades in each update until a time
 * limit passes, the game has ever been paused, or BeginFadeOut is called, and then fades out until
 * the screen disposes itself. Draw dims the text further while the pause screen covers the
 * display.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Mathematics;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
#endregion Using Statements

namespace TheBridge.Screens
{
    /// <summary>
    /// Displays during intro cutscene 1 down in the loft in World 1.
    /// </summary>
    class TheLoftHintScreen : GameScreen
    {
        /// <summary>
        /// Scale applied to the fog particles, 48/88 ≈ 0.545.
        /// </summary>
        const float FogScale = 48f / 88f;

        /// <summary>
        /// Scale applied to the text itself.
        /// </summary>
        const float Scale = 0.36000f;

        readonly Particles.TextFogParticleContainer keyboardParticles;

        readonly long startTime;

        /// <summary>
        /// Set by BeginFadeOut to force the fade out early.
        /// </summary>
        bool killRightAway;

        /// <summary>
        /// Controls alpha transparency.
        /// </summary>
        float transparency;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TheLoftHintScreen()
            : base( false, ScreenType.TheLoftHintScreen )
        {
            FadingOut = true;

            startTime = GameClock.Now;

            transparency = 0f;

            killRightAway = false;

            keyboardParticles = new Particles.TextFogParticleContainer( FogScale );
			// The final argument is true only for language indices 7, 12, 14 and 16.
			keyboardParticles.AddCenteredMultitext( StringManager.GetPressKeywordHackInToContinue(), StringManager.GetString( Phrase.PressToPause ), Scale, true, new Vector2( 960f, 140f ), Keys.Escape, 0.73332f, -30f, 1f, true, StringManager.CurrentLanguageIndex == 7 || StringManager.CurrentLanguageIndex == 14 || StringManager.CurrentLanguageIndex == 16 || StringManager.CurrentLanguageIndex == 12 );
        }

        /// <summary>
        /// Begin fading/transitioning out of this screen.
        /// </summary>
        public override void BeginFadeOut()
        {
            killRightAway = true;
        }

        /// <summary>
        /// Update logic.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Fades in until GameClock.Now has moved 80,000,000 past startTime; after any pause or
            // a BeginFadeOut call it fades out instead.
            if ( GameClock.Now - startTime < 80000000L && !GameWorld.screens.HasEverPaused && !killRightAway )
            {
                // The added 0.001 lets the value leave 0, since multiplying alone would keep it at
                // 0; each step then grows it by about 5% until it is capped at 1.
                transparency = Math.Min( 1f, ( transparency + 0.001f ) * 1.05f );
            }
            else
            {
                // Subtracting 0.001 after dividing brings the value to exactly 0 in a finite
                // number of steps, thanks to the Max clamp, which is what allows disposal.
                transparency = Math.Max( 0f, transparency / 1.05f - 0.001f );

                if ( transparency == 0f )
                {
					Disposed = true;
                }
            }
        }
        
        /// <summary>
        /// Draw.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            
            // Fades the hint out in step with the pause screen's cover.
            float actualTransparency = transparency * ( 1f - GameWorld.screens.PauseScreenCoverupTransparency );
            keyboardParticles.Draw( actualTransparency );
        }
	}
}
