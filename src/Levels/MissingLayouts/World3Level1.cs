using TheBridge.Levels.Enums;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    /// <summary>
    /// The layout of World 3, Level 1 is missing: see <see cref="MissingLayoutLevel"/>.
    /// </summary>
    class World3Level1 : MissingLayoutLevel
    {
        public World3Level1()
            : base(LevelTitle.World3Level1, ImageType.BackgroundCanyon, "Aftermath")
        {
        }
    }
}
