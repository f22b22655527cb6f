/*
 * Shows a gamepad "press and hold" hint near the bottom of the screen, built from fog particles.
 * The text is built only while a gamepad is connected, and it is rebuilt whenever the connection
 * state or the language changes. Its transparency grows each update until BeginFadeOut is called
 * and then shrinks until the screen disposes itself, and Draw dims it under the pause screen.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;

using Player = TheBridge.LevelObjects.Mechanics.Player;
#endregion Using Statements

namespace TheBridge.Screens
{
    /// <summary>
    /// Displays the press-and-hold hint while a gamepad is connected.
    /// </summary>
    class TheVortexHintScreen : GameScreen
    {
        #region Fields (private, static, readonly)
        const float FogScale = 48f / 88f;

        const float Scale = 0.36000f;
        #endregion

        #region Fields
        readonly TheBridge.Particles.TextFogParticleContainer particles;

        bool killRightAway;

        /// <summary>
        /// The connection state and language index from the last text build; Update compares them
        /// against the current values to know when to rebuild.
        /// </summary>
        bool previouslyHadControllerConnected;

        int previousLanguageIndex;

        /// <summary>
        /// Controls alpha transparency.
        /// </summary>
        float transparency;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TheVortexHintScreen() : base(false, ScreenType.TheVortexHintScreen)
        {
            FadingOut = true;

            transparency = 0f;

            killRightAway = false;

            particles = new Particles.TextFogParticleContainer(FogScale);
            AddText();

            previouslyHadControllerConnected = PCIntegrator.IsGamePadConnected();
            previousLanguageIndex = StringManager.CurrentLanguageIndex;
        }
        #endregion Constructor

        #region Public/Private Methods
        /// <summary>
        /// Clears the particles and builds the hint again; with no gamepad the text stays empty, so
        /// Draw shows nothing.
        /// </summary>
        private void AddText()
        {
            particles.ClearText();

            string spacer = " ";

            // For language indices 7, 12, 14 and 16 the phrase moves after the "b" key into the
            // second line, with a leading space; for other languages it comes first, with a
            // trailing space.
            string firstLineText = (StringManager.CurrentLanguageIndex == 7 || StringManager.CurrentLanguageIndex == 12 || StringManager.CurrentLanguageIndex == 14 || StringManager.CurrentLanguageIndex == 16) ? string.Empty : StringManager.GetString(Phrase.PressAndHold) + spacer;
            string secondLineText = (StringManager.CurrentLanguageIndex == 7 || StringManager.CurrentLanguageIndex == 12 || StringManager.CurrentLanguageIndex == 14 || StringManager.CurrentLanguageIndex == 16) ? spacer + StringManager.GetString(Phrase.PressAndHold) : string.Empty;

            if (PCIntegrator.IsGamePadConnected() == true)
            {
                // The hint is centered at x 960, y 940.
                particles.AddCenteredMultitext(firstLineText, secondLineText, Scale, true, new Vector2(960f, 940f), "b", 1.33308f, -5f);
            }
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

            if (killRightAway == false)
            {
                // Same curve as the other hint screens: the added 0.001 lets the value leave 0,
                // and each step then grows it by about 5% up to 1.
                transparency = Math.Min(1f, (transparency + 0.001f) * 1.05f);
            }
            else
            {
                // Subtracting 0.001 makes the value reach exactly 0 after the Max clamp, which
                // triggers disposal.
                transparency = Math.Max(0f, transparency / 1.05f - 0.001f);

                if (transparency == 0f)
                {
                    Disposed = true;

                    // Returns at once, so a disposed screen does not rebuild its text.
                    return;
                }
            }

            // Rebuilds when a gamepad is plugged in or removed, or when the language changes, and
            // then records the new state.
            if ( PCIntegrator.IsGamePadConnected() != previouslyHadControllerConnected || previousLanguageIndex != StringManager.CurrentLanguageIndex )
            {
                AddText();
                previousLanguageIndex = StringManager.CurrentLanguageIndex;
                previouslyHadControllerConnected = PCIntegrator.IsGamePadConnected();
            }
        }
        
        /// <summary>
        /// Draw.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            // Dims the hint while the pause screen's cover is shown.
            var actualTransparency = transparency * (1f - GameWorld.screens.PauseScreenCoverupTransparency);
            particles.Draw(actualTransparency);
        }
        #endregion Public/Private Methods
    }
}
