/*
 * Paints one overlay texture for each body and picture that drawing code asks for, and frees them
 * between levels. GetTexture creates a canvas for a new (body, picture) pair, records the frame
 * wanted and returns the last painting, so a new pair gets null until the next Update paints it.
 * Update repaints each canvas whose body was registered through AddDynamicBody and still has a
 * physics body. LevelConstruct forgets bodies and canvases; LevelReset frees only the canvases, so
 * registered bodies get fresh textures on their next request.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.GameElements;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Rendering;

namespace TheBridge.OverlayPainting
{
    // Bodies that start on another gravity plane than the normal one carry a painted overlay: the
    // OverlayTexture pattern, held still in the world, seen through the body's mask as the body moves
    // and turns. Each (body, picture) gets its own texture, the size of the mask's frame, painted in Update.
    internal static class OverlayPainter
    {
        // The mask (shape and origin of the overlay) of each picture; a picture without one is its own mask.
        public static ImageType[] masks = MakeMasks();

        private static readonly List<DynamicBody> bodies = new List<DynamicBody>();
        /// <summary>
        /// Keyed by body and picture, so a body showing two pictures gets two textures.
        /// </summary>
        private static readonly Dictionary<Tuple<DynamicBody, ImageType>, Canvas> canvases = new Dictionary<Tuple<DynamicBody, ImageType>, Canvas>();
        /// <summary>
        /// Created on the first Update that has a canvas to paint, then kept.
        /// </summary>
        private static SpriteBatch painter;

        // Keeps the pattern where the mask is opaque and takes the mask's alpha.
        private static readonly BlendState maskedBlend = new BlendState
        {
            ColorSourceBlend = Blend.DestinationAlpha,
            ColorDestinationBlend = Blend.Zero,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One
        };

        private class Canvas
        {
            public RenderTarget2D Texture;
            /// <summary>
            /// The frame last asked for in GetTexture; Update paints only that one.
            /// </summary>
            public int Frame;
        }

        private static ImageType[] MakeMasks()
        {
            // One entry per picture, starting as itself; the listed pictures then share masks, so
            // the normal and inverted key both use KeyNormalMask.
            ImageType[] result = new ImageType[Enum.GetValues(typeof(ImageType)).Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = (ImageType)i;
            result[(int)ImageType.KeyNormal] = result[(int)ImageType.KeyNormalInv] = ImageType.KeyNormalMask;
            result[(int)ImageType.HangingLantern] = ImageType.HangingLanternMask;
            result[(int)ImageType.HangingPlanter] = ImageType.HangingPlanterMask;
            result[(int)ImageType.DeathBallBlinkTop] = result[(int)ImageType.DeathBallEyeTop] = result[(int)ImageType.DeathBallInvertedEyeTop] = ImageType.DeathBallBlinkTopMask;
            result[(int)ImageType.DeathBallBlinkBottom] = result[(int)ImageType.DeathBallEyeBottom] = result[(int)ImageType.DeathBallInvertedEyeBottom] = ImageType.DeathBallBlinkBottomMask;
            result[(int)ImageType.BasementBlockBackground] = ImageType.BasementBlockBackgroundMask;
            result[(int)ImageType.W4LDBlockCollide] = ImageType.W4LDBlockCollideMask;
            return result;
        }

        public static void AddDynamicBody(DynamicBody body)
        {
            bodies.Add(body);
        }

        // The painted overlay of the body's picture at this frame (null until it is first painted).
        public static Texture2D GetTexture(DynamicBody owner, ImageType image, int frame)
        {
            Canvas canvas;
            Tuple<DynamicBody, ImageType> key = Tuple.Create(owner, image);
            if (!canvases.TryGetValue(key, out canvas))
                canvases[key] = canvas = new Canvas();
            canvas.Frame = frame;
            return canvas.Texture;
        }

        public static void LevelConstruct()
        {
            bodies.Clear();
            DisposeCanvases();
        }

        public static void LevelReset()
        {
            DisposeCanvases();
        }

        public static void Update()
        {
            // With nothing asked for, the render target is never switched.
            if (canvases.Count == 0)
                return;
            GraphicsDevice graphics = GameWorld.graphics;
            if (painter == null)
                painter = new SpriteBatch(graphics);
            Texture2D pattern = TextureStatic.Get(ImageType.OverlayTexture);

            foreach (KeyValuePair<Tuple<DynamicBody, ImageType>, Canvas> pair in canvases)
            {
                DynamicBody body = pair.Key.Item1;
                // A canvas whose body is unregistered or has no physics body is skipped and keeps
                // its old texture.
                if (!bodies.Contains(body) || body.body == null)
                    continue;
                Canvas canvas = pair.Value;
                ImageType mask = masks[(int)pair.Key.Item2];
                Texture2D maskTexture = TextureStatic.Get(mask, canvas.Frame);
                // The frame's rectangle on its sprite sheet, or the whole texture when the picture
                // is not clipped.
                Rectangle frame = TextureStatic.GetClipRectangle(mask, canvas.Frame) ?? maskTexture.Bounds;
                // A frame of another size, as in an animation, replaces the target after the old
                // one is disposed.
                if (canvas.Texture == null || canvas.Texture.IsDisposed || canvas.Texture.Width != frame.Width || canvas.Texture.Height != frame.Height)
                {
                    if (canvas.Texture != null)
                        canvas.Texture.Dispose();
                    canvas.Texture = new RenderTarget2D(graphics, frame.Width, frame.Height);
                }

                // The pattern point under the body's origin, the pattern turned back against the body's turn.
                int reach = (int)Math.Ceiling(Math.Sqrt(frame.Width * frame.Width + frame.Height * frame.Height)) * 2;
                // Modulo keeps the point inside the pattern for negative positions: -5 on a
                // 64-wide pattern gives 59, where % alone gives -5.
                Point under = new Point(Modulo((int)body.body.Position.X, pattern.Width), Modulo((int)body.body.Position.Y, pattern.Height));
                // reach is twice the frame's diagonal, so a 30×40 frame gives 100. A square of
                // half-side 50 covers every frame corner from the mask's origin at any turn.
                Rectangle patternArea = new Rectangle(under.X - reach / 2, under.Y - reach / 2, reach, reach);

                // The mask is drawn first and opaque to lay down its alpha. The blended pattern
                // then takes that alpha, so the order matters.
                graphics.SetRenderTarget(canvas.Texture);
                graphics.Clear(Color.Transparent);
                painter.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                painter.Draw(maskTexture, Vector2.Zero, frame, Color.White);
                painter.End();
                // Wrap sampling repeats the pattern where patternArea runs past its edges.
                painter.Begin(SpriteSortMode.Immediate, maskedBlend, SamplerState.LinearWrap, null, null);
                painter.Draw(pattern, TextureStatic.GetOrigin(mask, canvas.Frame), patternArea, Color.White,
                    -(body.body.Rotation + body.OverlayOffsetRotation), new Vector2(reach / 2f), 1f, SpriteEffects.None, 0f);
                painter.End();
            }
            // Goes back to the back buffer once, after every canvas is painted.
            graphics.SetRenderTarget(null);
        }

        private static int Modulo(int value, int divisor)
        {
            return (value % divisor + divisor) % divisor;
        }

        private static void DisposeCanvases()
        {
            // Each render target is disposed before the entries are dropped.
            foreach (Canvas canvas in canvases.Values)
                if (canvas.Texture != null)
                    canvas.Texture.Dispose();
            canvases.Clear();
        }
    }
}
