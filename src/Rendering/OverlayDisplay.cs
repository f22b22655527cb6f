/*
 * Draws a full-screen vignette over the scene at a layer depth just below 1, tinted by a shared
 * Transparency that Initiallize resets to fully opaque.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheBridge.Rendering
{
    internal static class OverlayDisplay
    {
        public static bool AllowOverlayRendering = true;
        public static float Transparency;

        public static void Initiallize(float layerDepth)
        {
            Transparency = 1.0f;
        }

        public static void Update()
        {
        }

        public static void Draw()
        {
            Drawer.Draw(TextureStatic.Get(ImageType.Vignette), Drawer.SlightlyBufferedRectangle, null, Color.White*Transparency, 0.0f, Vector2.Zero, SpriteEffects.None, 0.999999f);
        }
    }
}
