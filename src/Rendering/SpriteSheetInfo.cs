/*
 * Records a sprite sheet's file path and whether it has loaded, starting as not loaded.
 */
namespace TheBridge.Rendering
{
    internal class SpriteSheetInfo
    {
        public string FilePath;
        public bool HasLoaded;

        public SpriteSheetInfo(string filepath)
        {
            HasLoaded = false;
            FilePath = filepath;
        }
    }
}
