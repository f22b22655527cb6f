using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Leaves a hallway for the house, as the hallway's home door does: the screen fades to dark, then every screen goes and the house loads.
    /// </summary>
    class GoToTitleDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            GaussianSmoothing.SetFadeOut(0.75f);
            // The hallway is read now, before the fade removes every screen.
            GameWorld.screens.KillOnFadeOutAndLaunchLevel(GetHouse(GameWorld.player.level.levelTitle));
        }

        /// <summary>
        /// Each hallway, finished or not, leads to the house as it stands after that world.
        /// TrialOverHallway counts as world 2, and anything else gives the house after world 1.
        /// </summary>
        private static LevelTitle GetHouse(LevelTitle hallway)
        {
            switch(hallway)
            {
                case LevelTitle.World2Hub:
                case LevelTitle.World2HubDone:
                case LevelTitle.TrialOverHallway:
                    return LevelTitle.HubWorldConfigurationAfterWorld2;
                case LevelTitle.World3Hub:
                case LevelTitle.World3HubDone:
                    return LevelTitle.HubWorldConfigurationAfterWorld3;
                case LevelTitle.World4Hub:
                case LevelTitle.World4HubDone:
                    return LevelTitle.HubWorldConfigurationAfterWorld4;
                default:
                    return LevelTitle.HubWorldConfigurationAfterWorld1;
            }
        }
    }
}
