using TheBridge.Levels.Enums;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    /// <summary>
    /// The layout of World 2, Level 4 is missing: see <see cref="MissingLayoutLevel"/>.
    /// </summary>
    class World2Level4 : MissingLayoutLevel
    {
        public World2Level4()
            : base(LevelTitle.World2Level4, ImageType.BackgroundRuins, "Air Prelude")
        {
        }
    }
}
