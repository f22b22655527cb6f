/*
 * Configures the world 4 hallway hub by passing a title and images to the Hallway base, then
 * overriding three hooks. GetSpawnIndex picks a spawn point from the level being left,
 * CreateParticles writes a four-line closing quote, and AddGoal registers the doors. The
 * chapterOverHallway flag and GameWorld.EnableDarkWorlds together choose the title, the phrases
 * and the circle image.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Rendering;
using FarseerPhysics.Dynamics;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.Cameras;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Gravity;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels.Enums;
using TheBridge.GameElements;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Platforms.Death;

namespace TheBridge.Levels
{
    class World4Hub : Hallway
    {
        /// <summary>
        /// The flag picks between the chapter-over and regular hallway titles. The dark-world
        /// setting picks the circle image; the other image arguments are fixed.
        /// </summary>
        public World4Hub(bool chapterOverHallway): base
            (
                chapterOverHallway ? LevelTitle.World4ChapterOverHallway : LevelTitle.World4Hallway,
                ImageType.World3Hallway, ImageType.World3Hallway2, ImageType.Portrait3, ImageType.Portrait3NM, true, chapterOverHallway,
                GameWorld.EnableDarkWorlds ? ImageType.Circle_MW4hub : ImageType.Circle_W4hub
            )
        {
        }

        protected override int GetSpawnIndex(LevelTitle levelTitle)
        {
            // Returning to the hub from world 4 level N uses spawn index N (1 to 6). Any other
            // title, such as arriving from the hub configuration, falls to index 0.
            switch (levelTitle)
            {
                case Enums.LevelTitle.World4Level1: return 1;
                case Enums.LevelTitle.World4Level2: return 2;
                case Enums.LevelTitle.World4Level3: return 3;
                case Enums.LevelTitle.World4Level4: return 4;
                case Enums.LevelTitle.World4Level5: return 5;
                case Enums.LevelTitle.World4Level6: return 6;
                default: return 0;
            }
        }

        protected override void CreateParticles()
        {
            base.CreateParticles();
            // Both branches lay out four lines, 45 units apart, at y = -45, 0, 45 and 90 around
            // CenterX. They differ only in the phrase set: W4 for normal worlds, MW4 for dark
            // worlds.
            if (!GameWorld.EnableDarkWorlds)
            {
                // The quote character opens the first line and closes the fourth, so the four
                // lines read as one quotation.
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.W4EndingLine1), new Vector2(CenterX, -45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W4EndingLine2), new Vector2(CenterX, 0), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W4EndingLine3), new Vector2(CenterX, 45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W4EndingLine4) + GetQuoteCharacter(), new Vector2(CenterX, 90), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
            }
            else
            {
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.MW4EndingLine1), new Vector2(CenterX, -45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW4EndingLine2), new Vector2(CenterX, 0), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW4EndingLine3), new Vector2(CenterX, 45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW4EndingLine4) + GetQuoteCharacter(), new Vector2(CenterX, 90), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
            }
            // Runs after both branches, so the adjustment covers whichever four lines were added.
            particles.AdjustParticles(2f);
        }

        /// <summary>
        /// Adds the goal for the level.
        /// </summary>
        public override void AddGoal()
        {
            // The exit to the post-world-4 hub configuration is always added. The six level doors
            // are added only in the regular hallway, so the chapter-over hallway offers just the
            // exit. base.AddGoal runs after these.
            AddGoal(LevelTitle.HubWorldConfigurationAfterWorld4);
            if (!chapterOverHallway)
            {
                AddGoal(LevelTitle.World4Level1);
                AddGoal(LevelTitle.World4Level2);
                AddGoal(LevelTitle.World4Level3);
                AddGoal(LevelTitle.World4Level4);
                AddGoal(LevelTitle.World4Level5);
                AddGoal(LevelTitle.World4Level6);
            }
            base.AddGoal();
        }
    }
}
