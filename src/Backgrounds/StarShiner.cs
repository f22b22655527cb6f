/*
 * Plays one star's brightness pulse. Update turns the time elapsed since startTime into an
 * equal-channel grey through a bell-shaped curve, and returns false once the pulse is over. Draw
 * renders the star at a screen-relative spot that follows the camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.Backgrounds
{
    internal class StarShiner
    {
        /// <summary>
        /// Length of the pulse curve in GameClock units. Update keeps the star for 500000 more
        /// units at the curve's end before retiring it.
        /// </summary>
        private const float Span = 10000000;
        private readonly Vector2 position;
        private readonly float rotation;
        private readonly float scale;
        private readonly bool useFancy;
        private Color overlayTransparency;
        public long startTime;

        public StarShiner(Vector2 position, long startTime, float scale)
        {
            this.startTime = startTime;
            this.position = position; 
            this.scale = scale*.25f;
            overlayTransparency = new Color();
            // Rotation and the fancy-sprite choice come from the start time given at construction.
            // They do not change when startTime is later reassigned.
            rotation = startTime % MathHelper.TwoPi;
            useFancy = (startTime % 5) == 0;
        }
        

        public bool Update()
        {
            if (startTime + 10500000L <= GameClock.Now) return false;

            // x runs from 0 at startTime to 1 at startTime + Span; for example, halfway through
            // the pulse x is 0.5.
            float x = MathHelper.Clamp((GameClock.Now - startTime) / Span, 0, 1);
            float constantedColor = 
                MathHelper.Clamp((float)MathUtilities.GetFakeGuassian(x), 0, 1);
            // All four channels get the same value, so a single number sets both the grey level
            // and the alpha.
            byte value = (byte)(constantedColor * byte.MaxValue);
            overlayTransparency.R = value;
            overlayTransparency.G = value;
            overlayTransparency.B = value;
            overlayTransparency.A = value;
            return true;
        }

        public void Draw(float transparency)
        {
            // Drawing is skipped until the player has a level with a camera, because the draw
            // position depends on it.
            if (GameWorld.player.level == null || GameWorld.player.level.camera == null) return;
            transparency *= .5f;
            var imageType = !useFancy ? ImageType.Star : ImageType.FancyStar;
            // Adding the camera position keeps the star fixed on screen as the camera moves. The
            // caller's transparency is halved and multiplied into the pulse color.
            Drawer.Draw(TextureStatic.Get(imageType), position + GameWorld.player.level.camera.Position,
                TextureStatic.GetClipRectangle(imageType, 0), overlayTransparency * transparency, rotation, TextureStatic.GetOrigin(imageType, 0),
                scale, SpriteEffects.None, .0000065f); 
        }
    }
}
