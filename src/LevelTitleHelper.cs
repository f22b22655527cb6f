/*
 * Classifies LevelTitle values into hub-world configurations, hallways and the numbered levels of
 * worlds 1 to 4, as extension methods used like levelTitle.IsHubWorld(). Each check is a fixed
 * equality list, so any title missing from a list returns false for that check and for the
 * combined checks built from it.
 */
using TheBridge.Levels.Enums;

namespace TheBridge
{
    static class LevelTitleHelper
    {
        /// <summary>
        /// True only for the five hub-world configurations, from the intro through after world 4.
        /// </summary>
        public static bool IsHubWorld(this LevelTitle levelTitle)
        {
            return levelTitle == LevelTitle.HubWorldConfigurationIntro || 
                levelTitle == LevelTitle.HubWorldConfigurationAfterWorld1 ||
                levelTitle == LevelTitle.HubWorldConfigurationAfterWorld2 ||
                levelTitle == LevelTitle.HubWorldConfigurationAfterWorld3 ||
                levelTitle == LevelTitle.HubWorldConfigurationAfterWorld4;
        }
        /// <summary>
        /// Counts both the plain and the Done hub of each world as hallways, plus TrialOverHallway.
        /// </summary>
        public static bool IsHallway(this LevelTitle levelTitle)
        {
            return levelTitle == LevelTitle.World1Hub ||
                levelTitle == LevelTitle.World2Hub ||
                levelTitle == LevelTitle.World3Hub ||
                levelTitle == LevelTitle.World4Hub ||
                levelTitle == LevelTitle.World1HubDone ||
                levelTitle == LevelTitle.World2HubDone ||
                levelTitle == LevelTitle.World3HubDone ||
                levelTitle == LevelTitle.World4HubDone ||
                levelTitle == LevelTitle.TrialOverHallway;
        }
        /// <summary>
        /// Evaluates the hallway list first; short-circuiting skips the hub check on a match.
        /// </summary>
        public static bool IsHubOrHallway(this LevelTitle levelTitle)
        {
            return levelTitle.IsHallway() || levelTitle.IsHubWorld();
        }
        /// <summary>
        /// True for Level1 to Level6 of worlds 1 to 4; hubs, hallways and other titles give false.
        /// </summary>
        public static bool IsNonHubLevel(this LevelTitle levelTitle)
        {
            return levelTitle.IsWorld1Level() || levelTitle.IsWorld2Level() || levelTitle.IsWorld3Level() || levelTitle.IsWorld4Level();
        }
        public static bool IsWorld1Level(this LevelTitle levelTitle)
        {
            return levelTitle == LevelTitle.World1Level1 ||
                levelTitle == LevelTitle.World1Level2 ||
                levelTitle == LevelTitle.World1Level3 ||
                levelTitle == LevelTitle.World1Level4 ||
                levelTitle == LevelTitle.World1Level5 ||
                levelTitle == LevelTitle.World1Level6;
        }
        /// <summary>
        /// The order of the comparisons does not affect the result; Level2 being listed first
        /// changes nothing.
        /// </summary>
        public static bool IsWorld2Level(this LevelTitle levelTitle)
        {
            return levelTitle == LevelTitle.World2Level2 ||
                levelTitle == LevelTitle.World2Level1 ||
                levelTitle == LevelTitle.World2Level3 ||
                levelTitle == LevelTitle.World2Level4 ||
                levelTitle == LevelTitle.World2Level5 ||
                levelTitle == LevelTitle.World2Level6;
        }
        public static bool IsWorld3Level(this LevelTitle levelTitle)
        {
            return levelTitle == LevelTitle.World3Level1 ||
                levelTitle == LevelTitle.World3Level2 ||
                levelTitle == LevelTitle.World3Level3 ||
                levelTitle == LevelTitle.World3Level4 ||
                levelTitle == LevelTitle.World3Level5 ||
                levelTitle == LevelTitle.World3Level6;
        }
        public static bool IsWorld4Level(this LevelTitle levelTitle)
        {
            return levelTitle == LevelTitle.World4Level1 ||
                levelTitle == LevelTitle.World4Level2 ||
                levelTitle == LevelTitle.World4Level3 ||
                levelTitle == LevelTitle.World4Level4 ||
                levelTitle == LevelTitle.World4Level5 ||
                levelTitle == LevelTitle.World4Level6;
        }
    }
}
