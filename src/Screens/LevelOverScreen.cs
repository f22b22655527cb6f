/*
 * Shows the narrative lines for how the level ended, rendered as fog particles, plus a prompt to
 * backtrack. The lines depend on the static Scenerio, and the prompt depends on the input type and
 * language. Update rebuilds the text whenever the gamepad connection or the language changes. A
 * fresh Backtrack press starts TimeBacktracker and fades the screen out, after which the screen
 * disposes itself. On touch input, Draw also animates a hand and fingerprint that demonstrate the
 * swipe.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.Mathematics;
using TheBridge.Menus;
using TheBridge.Particles;
using TheBridge.Rendering;
using TheBridge.Storage;

namespace TheBridge.Screens
{
    class LevelOverScreen : GameScreen
    {      
        private const float Scale = 0.36F;
        private const float FogScale = 0.54545456F;
        private const float ScaleBottom = 1.3F;

        /// <summary>
        /// Other code sets this before creating the screen. AddText reads it to pick the lines, and
        /// it keeps its value between screens.
        /// </summary>
        public static LevelResetScenerio Scenerio = LevelResetScenerio.PlayerDeath;

        private readonly TextFogParticleContainer particles;
        private readonly tfloat transparency;

        /// <summary>
        /// The previous values in these fields let Update detect a change on its next run.
        /// </summary>
        private bool previouslyBacktracking;
        private bool previouslyHadControllerConnected;
        private int previousLanguageIndex;

        /// <summary>
        /// Holds the creation time in GameClock.DTNow ticks, and Draw uses it as the start of the
        /// hand animation.
        /// </summary>
        private long creationDTTime;

        public LevelOverScreen()
            : base(false, ScreenType.LevelOverScreen)
        {
            GameWorld.audioManager.StopAllSounds();

            LastLevelOverScreenCreationTimeDT = GameClock.DTNow;
            // A Backtrack that is already held when the screen appears must be released and
            // pressed again before it counts.
            previouslyBacktracking = GameWorld.controller.ContainsAsBool(ActionType.Backtrack);

            particles = new TextFogParticleContainer(FogScale);
            transparency = new tfloat(0);

            AddText();

            previouslyHadControllerConnected = PCIntegrator.IsGamePadConnected();
            previousLanguageIndex = StringManager.CurrentLanguageIndex;

            TimeBacktracker.StartWaiting();

            GameClock.Pause();

            GC.Collect();
            // After the forced collection, DTNow is reset to the current UTC ticks, so
            // creationDTTime is measured from after the collection.
            GameClock.DTNow = DateTime.UtcNow.Ticks;
            transparency.GoTo(1, 1F, true, TransitionType.Cubic);

            creationDTTime = GameClock.DTNow;
        }

        public static long LastLevelOverScreenCreationTimeDT = 0;

        private void AddText()
        {
            // Clearing first makes repeated calls from Update replace the text instead of piling
            // it up.
            particles.ClearText();

            if (Scenerio == LevelResetScenerio.DeathBallFallOff)
            {
                particles.AddText(StringManager.GetString(Phrase.AsTheMenaceLeaves), new Vector2(100, 300), Scale, false);
                particles.AddText(StringManager.GetString(Phrase.SoTooIAmLeft), new Vector2(400, 390), Scale, false);
                // Right-aligns the line with a 100-unit margin, for example a measured width of
                // 500 gives x = 1920 - 0.36*500*4 - 100 = 1100.
                particles.AddText(StringManager.GetString(Phrase.MaroonedOnThisStructure), new Vector2(1920 - Scale * Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.MaroonedOnThisStructure)).X * 4 - 100, 480), Scale, false);
                GameWorld.controller.Rumble(false);
            }
            else if (Scenerio == LevelResetScenerio.KeyFallOff)
            {
                particles.AddText(StringManager.GetString(Phrase.AsTheKeyLeaves), new Vector2(100, 300), Scale, false);
                particles.AddText(StringManager.GetString(Phrase.SoTooIAmLeft), new Vector2(400, 390), Scale, false);
                particles.AddText(StringManager.GetString(Phrase.MaroonedOnThisStructure), new Vector2(1920 - Scale * Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.MaroonedOnThisStructure)).X * 4 - 100, 480), Scale, false);
                GameWorld.controller.Rumble(false);
            }
            else if (Scenerio == LevelResetScenerio.PlayerDeath)
            {
                // PlayerDeath is the only scenario here that does not call Rumble(false). A
                // scenario matching no branch gets no narrative lines, only the prompt.
                particles.AddText(StringManager.GetString(Phrase.AndMyLastMemory), new Vector2(300, 300), Scale, false);
                particles.AddText(StringManager.GetString(Phrase.WasThatOfPain), new Vector2(1920 - Scale * Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.WasThatOfPain)).X * 4 - 300, 390), Scale, false);
            }
            else if (Scenerio == LevelResetScenerio.PlayerFallOff)
            {
                particles.AddText(StringManager.GetString(Phrase.AndThereIPlumeted), new Vector2(300, 300), Scale, false);
                particles.AddText(StringManager.GetString(Phrase.Eternally), new Vector2(1920 - Scale * Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.Eternally)).X * 4 - 300, 390), Scale, false);
                GameWorld.controller.Rumble(false);
            }
            else if (Scenerio == LevelResetScenerio.PlayerTouchPlayer)
            {
                particles.AddText(StringManager.GetString(Phrase.MyOwnMindHasMolded), new Vector2(150, 300), Scale, false);
                particles.AddText(StringManager.GetString(Phrase.TheSeedOfMyDownfall), new Vector2(1920 - Scale * Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.TheSeedOfMyDownfall)).X * 4 - 150, 390), Scale, false);
                GameWorld.controller.Rumble(false);
            }

            string spaceStr = " ";
            // For the four listed language indices the PressAndHold phrase goes after the button
            // glyph; for all others it goes before. Exactly one of startString and endString is
            // empty.
            string startString = StringManager.CurrentLanguageIndex == 7 || StringManager.CurrentLanguageIndex == 12 || StringManager.CurrentLanguageIndex == 14 || StringManager.CurrentLanguageIndex == 16 ? string.Empty : StringManager.GetString(Phrase.PressAndHold) + spaceStr;
            string endString = StringManager.CurrentLanguageIndex == 7 || StringManager.CurrentLanguageIndex == 12 || StringManager.CurrentLanguageIndex == 14 || StringManager.CurrentLanguageIndex == 16 ? spaceStr + StringManager.GetString(Phrase.PressAndHold) : string.Empty;

            // Touch takes precedence over a gamepad, and with neither there is no prompt at all.
            if (PCIntegrator.IsUsingTouch())
                particles.AddText(StringManager.GetString(Phrase.SwipeToBacktrack), new Vector2(960, 920), Scale * ScaleBottom);
            else if (PCIntegrator.IsGamePadConnected())
                particles.AddCenteredMultitext(startString, endString, Scale * ScaleBottom, true, new Vector2(960, 840), "b", 1.7330041F, -5, ScaleBottom);
        }

        public override void Update()
        {
            base.Update();
            GameClock.Pause();

            if (PCIntegrator.IsGamePadConnected() != previouslyHadControllerConnected || previousLanguageIndex != StringManager.CurrentLanguageIndex)
            {
                AddText();

                previousLanguageIndex = StringManager.CurrentLanguageIndex;
                previouslyHadControllerConnected = PCIntegrator.IsGamePadConnected();
            }

            // Backtrack is ignored while another non-level-over menu is open or while the screen
            // is already fading.
            if (!GameWorld.screens.ContainsNonLevelOverMenu(false) && !FadingOut && GameWorld.controller.ContainsAsBool(ActionType.Backtrack))
            {
                // On touch every frame counts, while otherwise only a press that is new since the
                // last frame triggers.
                if (!previouslyBacktracking || PCIntegrator.IsUsingTouch())
                {
                    TimeBacktracker.Begin();
                    BeginFadeOut();
                }
            }

            previouslyBacktracking = GameWorld.controller.ContainsAsBool(ActionType.Backtrack);

            if (FadingOut && transparency.Value == 0)
                Disposed = true;

            transparency.Update();
        }

        public override void BeginFadeOut()
        {
            FadingOut = true;
            transparency.GoTo(0, .7f, true, TransitionType.Cubic);
        }

        public override void Draw()
        {
            // The result drops toward zero as the pause screen cover-up rises, so the text fades
            // out under the pause menu.
            float transparentcy = transparency.Value * (1 - GameWorld.screens.PauseScreenCoverupTransparency);
            particles.Draw(transparentcy);

            if (PCIntegrator.IsUsingTouch())
            {
                // DTNow is in 100 ns ticks, so t grows by 1 every 6,000,000 ticks (0.6 s).
                float t = (GameClock.DTNow - creationDTTime) / 6000000f;
                float cosAlpha = (float)Math.Cos(t);
                // While sin t <= 0 the hand rests at x = 250. Otherwise x = 1670 - 1420cos²t,
                // which goes from 250 to 1670 at t = π/2 and back to 250 at t = π.
                Vector2 posit = new Vector2(1670 - ((float)Math.Sin(t + (float)Math.PI) >= 0 ? 1420 : 1420 * cosAlpha * cosAlpha), 730);
                float msin = (float)Math.Sin(t);
                // The hand is invisible in the first quadrant, where both sin t and cos t are
                // positive. It fades in as cos t turns negative, so it appears only for the
                // leftward sweep and the rest.
                float fed = MathHelper.Clamp(MathHelper.Clamp(-msin * 3, 0, 1) + MathHelper.Clamp(-cosAlpha * 3, 0, 1), 0, 1);

                Drawer.Draw(TextureStatic.Get(ImageType.Hand, 0), posit, TextureStatic.GetClipRectangle(ImageType.Hand, 0), Color.White * transparentcy * fed, 6.1f, TextureStatic.GetOrigin(ImageType.Hand, 0), .5f, SpriteEffects.None, .89f);

                // The fingerprint shows only while sin t < 0, which is while the hand rests at x =
                // 250.
                float op = MathHelper.Clamp(-msin * 4, 0, 1);
                // The fingerprint scale ranges from 0.1 at cos t = -1 to 0.26 at cos t = 1.
                float s = .1f + (cosAlpha + 1) * .08f;

                Drawer.Draw(TextureStatic.Get(ImageType.Fingerprint, 0), posit + new Vector2(-35, -90), TextureStatic.GetClipRectangle(ImageType.Fingerprint, 0), Color.White * transparentcy * op, 0, TextureStatic.GetOrigin(ImageType.Fingerprint, 0), s, SpriteEffects.None, .889f);
            }
            
        }
    }
}
