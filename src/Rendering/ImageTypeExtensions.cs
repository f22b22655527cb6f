/*
 * Lets an ImageType fetch its own physics outline, texture, origin and clip rectangle as extension
 * methods. Each method forwards its arguments unchanged to ObjectStatic or TextureStatic, so the
 * results match calling those directly.
 */
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.LevelObjects;

namespace TheBridge.Rendering
{
    internal static class ImageTypeExtensions
    {
        public static Vertices GetVertices(this ImageType image)
        {
            return ObjectStatic.GetVertices(image);
        }

        public static Texture2D Get(this ImageType image)
        {
            return TextureStatic.Get(image);
        }

        public static Texture2D Get(this ImageType image, int frame)
        {
            return TextureStatic.Get(image, frame);
        }

        public static Vector2 GetOrigin(this ImageType image)
        {
            return TextureStatic.GetOrigin(image);
        }

        public static Rectangle? GetClipRectangle(this ImageType image, int frame)
        {
            return TextureStatic.GetClipRectangle(image, frame);
        }
    }
}
