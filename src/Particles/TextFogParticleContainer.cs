using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheBridge.Input;
using TheBridge.Rendering;

namespace TheBridge.Particles
{
    // Every text the game shows goes through one of these: the texts are kept with their place and size
    // (in the 1920x1080 screen space that Drawer scales) and drawn with the game's fonts through Drawer.
    // The fog of particles that drifted about the letters is not drawn here: the fog's settings (its scale
    // and layer, a text's fog density, AdjustParticles, ForCreditsScreen) are taken and have nothing to act on.
    internal class TextFogParticleContainer
    {
        private class TextPiece
        {
            public string Text;      // null for a button
            public string Button;    // a pad button ("a", "b", "s"), else Key is a keyboard key
            public Keys Key;
            public Vector2 Position;  // the text's centre, or the middle of its left edge; a button's centre
            public float Scale;
            public bool Centered;
            public bool Bold;
        }

        private readonly List<TextPiece> pieces;
        private readonly float layerDepth;

        // Set by the credits screen, which frees the shared particle texture: only the fog would mind.
        public bool ForCreditsScreen;

        public TextFogParticleContainer(float fogScale, float textLayerDepth = 0.99995f, float fogLayerDepth = 0.99994f)
        {
            pieces = new List<TextPiece>();
            layerDepth = textLayerDepth;
        }

        // position: the text's centre when centered, else the middle of its left edge. scale: as Drawer's
        // string scale (the font drawn FontUpscale times larger). A text wider than maxWidth is made smaller to fit.
        public void AddText(string text, Vector2 position, float scale, bool centered = true, bool bold = true, float fogDensity = 1f, bool fogOption = false, float maxWidth = float.MaxValue)
        {
            // Width in Drawer's 1920x1080 units, since Drawer draws text at scale × FontUpscale.
            // E.g. a 100-wide measure at scale 0.5 is 200; with maxWidth 150 the scale becomes 0.5
            // × 0.75 = 0.375.
            float width = MeasureString(text, bold).X * scale * Drawer.FontUpscale;
            if (width > maxWidth)
            {
                scale *= maxWidth / width;
            }
            pieces.Add(new TextPiece { Text = text, Position = position, Scale = scale, Centered = centered, Bold = bold });
        }

        // One line centred on position: firstText, the pad button, secondText (reversed: secondText, the button,
        // firstText, for languages that put the verb last). buttonScale is the button's size against the text's scale,
        // buttonYOffset moves it down (times offsetScale); spaced puts a space on each side of the button.
        public void AddCenteredMultitext(string firstText, string secondText, float scale, bool bold, Vector2 position, string button, float buttonScale, float buttonYOffset, float offsetScale = 1f, bool spaced = false, bool reversed = false)
        {
            // The order s, a, b matches DrawControllerSymbol's frames 0, 1, 2; a button outside
            // that set measures as frame 0, which is also the frame DrawControllerSymbol draws for
            // it.
            int index = System.Math.Max(0, "sab".IndexOf(button));
            TextPiece buttonPiece = new TextPiece { Button = button, Scale = scale * buttonScale };
            // No FontUpscale here: Drawer draws controller symbols at the bare scale, so the slot
            // is the frame width times the button's scale.
            AddMultitext(firstText, secondText, scale, bold, position, buttonPiece, GetWidth(ImageType.XboxButtons, index) * buttonPiece.Scale, buttonYOffset * offsetScale, spaced, reversed);
        }

        public void AddCenteredMultitext(string firstText, string secondText, float scale, bool bold, Vector2 position, Keys key, float buttonScale, float buttonYOffset, float offsetScale = 1f, bool spaced = false, bool reversed = false)
        {
            TextPiece keyPiece = new TextPiece { Key = key, Scale = scale * buttonScale };
            // PCIntegrator.DrawKey draws a key at 0.8 of the scale it is given.
            AddMultitext(firstText, secondText, scale, bold, position, keyPiece, GetWidth(PCIntegrator.GetBaseImageType(key), 0) * 0.8f * keyPiece.Scale, buttonYOffset * offsetScale, spaced, reversed);
        }

        private void AddMultitext(string firstText, string secondText, float scale, bool bold, Vector2 position, TextPiece buttonPiece, float buttonWidth, float buttonYOffset, bool spaced, bool reversed)
        {
            string leftText = reversed ? secondText : firstText;
            string rightText = reversed ? firstText : secondText;

            float textScale = scale * Drawer.FontUpscale;
            float leftWidth = MeasureString(leftText, bold).X * textScale;
            float rightWidth = MeasureString(rightText, bold).X * textScale;
            // The gap is one space in the same font and scale, put on both sides of the button.
            float gap = spaced ? MeasureString(" ", bold).X * textScale : 0f;

            // Start at the left edge of the whole line so its total width is centred on
            // position.X; e.g. 200 + 0 + 50 + 0 + 150 = 400 starts 200 to the left of it.
            float x = position.X - (leftWidth + gap + buttonWidth + gap + rightWidth) / 2f;
            // These texts are not Centered, so their Position is the middle of the left edge and x
            // can be used as it is.
            pieces.Add(new TextPiece { Text = leftText, Position = new Vector2(x, position.Y), Scale = scale, Bold = bold });
            x += leftWidth + gap;
            // The button sits at the middle of its slot and is the only piece moved down.
            buttonPiece.Position = new Vector2(x + buttonWidth / 2f, position.Y + buttonYOffset);
            pieces.Add(buttonPiece);
            x += buttonWidth + gap;
            pieces.Add(new TextPiece { Text = rightText, Position = new Vector2(x, position.Y), Scale = scale, Bold = bold });
        }

        public void ClearText()
        {
            pieces.Clear();
        }

        // Spread the fog's particles over the texts added so far, factor times as dense: no fog is drawn here.
        public void AdjustParticles(float factor = 1f)
        {
        }

        public void Draw(float transparency)
        {
            Draw(transparency, Vector2.Zero);
        }

        public void Draw(float transparency, Vector2 offset)
        {
            Draw(transparency, offset, 1f, 1f, false, SpriteEffects.None, Color.White);
        }

        // offset moves every text; scale sizes them against the scale they were added with (fogScale would size the fog).
        // The highlighted pass of a menu entry draws its text in the bold font just above the plain pass.
        public void Draw(float transparency, Vector2 offset, float fogScale, float scale, bool highlighted, SpriteEffects spriteEffects, Color color)
        {
            // Transparency scales the whole colour, alpha included; when alpha ends at zero
            // nothing is drawn.
            Color drawColor = color * transparency;
            if (drawColor.A == 0)
            {
                return;
            }
            // The sprite batch is begun FrontToBack, so the greater depth is drawn later and the
            // bold text covers the plain one.
            float depth = highlighted ? layerDepth + 0.000001f : layerDepth;

            for (int i = 0; i < pieces.Count; i++)
            {
                TextPiece piece = pieces[i];
                Vector2 position = piece.Position + offset;
                Vector2 pieceScale = Vector2.One * (piece.Scale * scale);

                if (piece.Text != null)
                {
                    // Measured with the same font it is drawn with, so the origin also fits a
                    // highlighted text drawn bold.
                    bool bold = piece.Bold || highlighted;
                    Vector2 size = MeasureString(piece.Text, bold);
                    // The origin is in unscaled font pixels; the draw call scales about it.
                    Vector2 origin = piece.Centered ? size / 2f : new Vector2(0f, size.Y / 2f);
                    if (bold)
                    {
                        Drawer.DrawStringBold(piece.Text, position, drawColor, 0f, origin, pieceScale, spriteEffects, depth);
                    }
                    else
                    {
                        Drawer.DrawString(piece.Text, position, drawColor, 0f, origin, pieceScale, spriteEffects, depth);
                    }
                }
                else if (piece.Button != null)
                {
                    Drawer.DrawControllerSymbol(piece.Button, position, drawColor, 0f, Vector2.Zero, pieceScale, spriteEffects, depth);
                }
                else
                {
                    // Keys get only the alpha as transparency; the colour's tint is not passed on.
                    PCIntegrator.DrawKey(position, drawColor.A / 255f, 0f, pieceScale.X, spriteEffects, depth, piece.Key);
                }
            }
        }

        private static Vector2 MeasureString(string text, bool bold)
        {
            // Read through Drawer's properties, so a language change reloads the fonts before
            // measuring.
            return (bold ? Drawer.fontBold : Drawer.font).MeasureString(text);
        }

        private static float GetWidth(ImageType image, int frame)
        {
            Rectangle? clip = TextureStatic.GetClipRectangle(image, frame);
            // An image cut from a sheet measures by its clip rectangle, otherwise by the whole
            // texture.
            return clip.HasValue ? clip.Value.Width : TextureStatic.Get(image, frame).Width;
        }
    }
}
