using Microsoft.Xna.Framework.Graphics;
using TheBridge.Rendering;

namespace TheBridge.GameElements
{
    /// <summary>
    /// Loads content ahead of the moment it is first drawn.
    /// </summary>
    internal static class Loader
    {
        // The white (inverted) sprite sheets of the player, the menace, the keys, locks and doors, which are not shared.
        private static readonly SpriteSheetIdentifier[] WhiteSpriteSheets =
        {
            SpriteSheetIdentifier.PlayerWhite,
            SpriteSheetIdentifier.MenaceWhite,
            SpriteSheetIdentifier.KeyDoorLockWhite,
            SpriteSheetIdentifier.DoorWhite
        };

        /// <summary>
        /// Loads the white sprite sheets into the level's content, for the levels (and the hub after world 3) where
        /// things turn white, so that the first inversion does not wait on the disk.
        /// </summary>
        public static void LoadWhite()
        {
            for (int i = 0; i < WhiteSpriteSheets.Length; i++)
            {
                int sheet = (int)WhiteSpriteSheets[i];
                if (TextureStatic.SpriteSheetImages[sheet] == null || TextureStatic.SpriteSheetImages[sheet].IsDisposed)
                {
                    TextureStatic.SpriteSheetImages[sheet] = GameWorld.LevelContent.Load<Texture2D>(TextureStatic.NonSharedInfo[sheet].FilePath);
                }
            }
        }
    }
}
