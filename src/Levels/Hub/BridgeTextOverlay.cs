/*
 * Draws a phrase as fog-particle text and fades it in and out as the player nears or leaves a
 * horizontal span. The constructor maps the text position and span edges into coordinates shifted
 * by Finale.GlobalOffset and builds the particles. Update rebuilds them when the language changes,
 * computes a parallax shift from the player's X, and sets a transparency that Draw applies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.Particles;
using TheBridge.Rendering;

namespace TheBridge.Levels.Hub
{
    class BridgeTextOverlay : LevelObject
    {
        const float TextScale = 0.16941176f;
        const float FogScale = 0.35f;
        const float Parallax = 0.55f;
        const float FadeOutBuffer = 210.0f;

        public BridgeTextOverlay (Level level, Vector2 textPosition, Phrase phrase, float leftEdge, float rightEdge)
            : base (level, 0.99f)
        {
            // The text's distance from the screen center is divided by 1.7, then the whole point
            // is shifted by GlobalOffset minus center. For example, a point 170 units right of
            // center ends 100 units right of center plus that shift. Only the shift's X is applied
            // to the edges.
            Vector2 previousOffset = Finale.GlobalOffset - Drawer.Center;
            textPosition = (textPosition - Drawer.Center) / 1.7f + Drawer.Center;
            textPosition += previousOffset;

            offset = Vector2.Zero;
            this.phrase = phrase;
            previousLanguage = StringManager.CurrentLanguageIndex;
            position = textPosition;
            particles = new TextFogParticleContainer (FogScale);
            CreateParticles ();
            this.leftEdge = leftEdge + previousOffset.X;
            this.rightEdge = rightEdge + previousOffset.X;
        }

        readonly float leftEdge;
        readonly TextFogParticleContainer particles;
        readonly float rightEdge;
        Vector2 offset;
        float transparency;
        int previousLanguage;
        Phrase phrase;
        Vector2 position;

        /// <summary>
        /// Clearing first makes a rebuild replace the old phrase rather than layer a second copy
        /// over it.
        /// </summary>
        void CreateParticles ()
        {
            particles.ClearText ();
            particles.AddText (StringManager.GetString (phrase), position, TextScale);
        }

        public override void Update ()
        {
            base.Update ();

            if (previousLanguage != StringManager.CurrentLanguageIndex)
            {
                previousLanguage = StringManager.CurrentLanguageIndex;
                CreateParticles ();
            }

            float playerGlobalX = GameWorld.player.body.Position.X - Finale.GlobalOffset.X;
            // Only X moves, so offset.Y stays zero. The player's X relative to GlobalOffset, times
            // 0.55, is the parallax shift passed to Draw.
            offset.X = playerGlobalX * Parallax;

            float playerRelativeX = GameWorld.player.body.Position.X;

            if (playerRelativeX < leftEdge - FadeOutBuffer || playerRelativeX > rightEdge + FadeOutBuffer)
            {
                transparency = 0.0f;
                return;
            }

            // Opacity climbs from 0 to 1 across the 210 units outside each edge and is 1 between
            // the edges. For example, with leftEdge 1000 a player at 895 gives (895 − 1000 + 210)
            // / 210 = 0.5.
            transparency = Math.Min (MathHelper.Clamp ((playerRelativeX - leftEdge + FadeOutBuffer) / FadeOutBuffer, 0.0f, 1.0f), MathHelper.Clamp ((rightEdge + FadeOutBuffer - playerRelativeX) / FadeOutBuffer, 0.0f, 1.0f));
        }

        public override void Draw ()
        {
            base.Draw ();

            if (transparency > 0.0f)
            {
                // Scaled by one minus the pause cover, so the text fades as the pause screen
                // covers it; the text is flipped when the screen is mirrored.
                particles.Draw (transparency * (1.0f - GameWorld.screens.PauseScreenCoverupTransparency), offset, 1.0f, 1.0f, false, Drawer.MirrorScreen ? SpriteEffects.FlipHorizontally : SpriteEffects.None, Color.White);
            }
        }
    }
}
