using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Leaves the puzzle for the hallway of its world: the screen fades to dark, then every screen goes and the hallway loads.
    /// </summary>
    class GoToHallwayDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            GaussianSmoothing.SetFadeOut(0.75f);
            // The level title is read now, before the fade removes every screen.
            GameWorld.screens.KillOnFadeOutAndLaunchLevel(GetHallway(GameWorld.player.level.levelTitle));
        }

        /// <summary>
        /// Any level that is not of world 2, 3 or 4 leads to the world 1 hallway.
        /// </summary>
        private static LevelTitle GetHallway(LevelTitle levelTitle)
        {
            if(levelTitle.IsWorld2Level())
            {
                return LevelTitle.World2Hub;
            }
            if(levelTitle.IsWorld3Level())
            {
                return LevelTitle.World3Hub;
            }
            if(levelTitle.IsWorld4Level())
            {
                return LevelTitle.World4Hub;
            }
            return LevelTitle.World1Hub;
        }
    }
}
