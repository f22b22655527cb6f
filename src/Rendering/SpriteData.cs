/*
 * Pairs a sprite sheet identifier with one sprite's source rectangle and an offset for its origin,
 * held as a value type that is copied on assignment.
 */
using Microsoft.Xna.Framework;

namespace TheBridge.Rendering
{
    internal struct SpriteData
    {
        public Vector2 OriginOfffset;
        public Rectangle Rectangle;
        public SpriteSheetIdentifier SpriteSheet;

        public SpriteData(SpriteSheetIdentifier spriteSheet, Rectangle rectangle, Vector2 originOffset)
        {
            SpriteSheet = spriteSheet;
            Rectangle = rectangle;
            OriginOfffset = originOffset;
        }
    }
}
