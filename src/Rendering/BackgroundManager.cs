using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Levels;

namespace TheBridge.Rendering
{
    // A level's backdrop: one image behind everything, filling the 1920x1080 screen whatever the
    // camera's position, turn and zoom (scale > 1 draws it larger than the screen).
    internal class BackgroundManager
    {
        private readonly Level level;
        private readonly ImageType background;
        private readonly float scale;

        private Vector2 position;
        private float rotation;
        private Vector2 drawScale;

        public BackgroundManager(Level level, ImageType background) : this(level, background, 1f)
        {
        }

        public BackgroundManager(Level level, ImageType background, float scale)
        {
            this.level = level;
            this.background = background;
            this.scale = scale;
        }

        // Follows the camera, after the level has moved it.
        public void Update()
        {
            Texture2D texture = TextureStatic.Get(background);
            position = level.camera.Position;
            rotation = -level.camera.angle;
            drawScale = new Vector2(1920f / texture.Width, 1080f / texture.Height) * (scale / level.camera.Scale);
        }

        public void Draw()
        {
            Drawer.Draw(TextureStatic.Get(background), position, null, Color.White, rotation,
                TextureStatic.GetOrigin(background), drawScale, SpriteEffects.None, 0f);
        }
    }
}
