/*
 * Sets up the first world's hallway, which serves either as the hub leading into the world's six
 * levels or, when chapterOverHallway is set, as its chapter-over hallway under a different level
 * title. The ending image and the closing fog text both switch on GameWorld.EnableDarkWorlds.
 * AddGoal always adds the goal toward the post-world-1 hub configuration and adds the six level
 * goals only in the hub form. GetSpawnIndex maps the level the player came from to a spawn index.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    class World1Hub : Hallway
    {
        #region Constructor

        public World1Hub(bool chapterOverHallway)
            : base(chapterOverHallway ? LevelTitle.World1ChapterOverHallway : LevelTitle.World1Hub, ImageType.World2Hallway, ImageType.World2Hallway2, ImageType.Portrait1,
                ImageType.Portrait1NM, false, chapterOverHallway, GameWorld.EnableDarkWorlds ? ImageType.MEnding1 : ImageType.Ending1)
        {
        }

        #endregion

        #region Methods

        #region Protected Methods

        /// <summary>
        /// Levels 1 to 6 map to indexes 1 to 6, the same order in which AddGoal adds their goals
        /// after the configuration goal. Any other title gives 0; for example, returning from
        /// World1Level4 gives 4.
        /// </summary>
        protected override int GetSpawnIndex(LevelTitle levelTitle)
        {
            switch (levelTitle)
            {
                case LevelTitle.World1Level1:
                    return 1;

                case LevelTitle.World1Level2:
                    return 2;

                case LevelTitle.World1Level3:
                    return 3;

                case LevelTitle.World1Level4:
                    return 4;

                case LevelTitle.World1Level5:
                    return 5;

                case LevelTitle.World1Level6:
                    return 6;

                default:
                    return 0;
            }
        }

        protected override void CreateParticles()
        {
            base.CreateParticles();

            // Four lines at y -45, 0, 45 and 90 on CenterX; the quote character opens the first
            // line and closes the last, so the block reads as one quotation. The dark-worlds
            // branch uses the same layout with the MW1 phrases.
            if (!GameWorld.EnableDarkWorlds)
            {
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.W1EndingLine1), new Vector2(CenterX, -45f),
                   EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W1EndingLine2), new Vector2(CenterX, 0),
                    EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W1EndingLine3), new Vector2(CenterX, 45f),
                    EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W1EndingLine4) + GetQuoteCharacter(), new Vector2(CenterX, 90f),
                    EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
            }
            else
            {
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.MW1EndingLine1), new Vector2(CenterX, -45f),
                   EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW1EndingLine2), new Vector2(CenterX, 0),
                    EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW1EndingLine3), new Vector2(CenterX, 45f),
                    EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW1EndingLine4) + GetQuoteCharacter(), new Vector2(CenterX, 90f),
                    EndingTextScale, true, true, .75f, false, EndingTextMaxWidth);
            }

            // Adjusted once, after whichever set of lines was added.
            particles.AdjustParticles(2f);
        }

        public override void AddGoal()
        {
            // The configuration goal is added in both forms, ahead of any level goals.
            AddGoal(LevelTitle.HubWorldConfigurationAfterWorld1);

            if(!chapterOverHallway)
            {
                AddGoal(LevelTitle.World1Level1);
                AddGoal(LevelTitle.World1Level2);
                AddGoal(LevelTitle.World1Level3);
                AddGoal(LevelTitle.World1Level4);
                AddGoal(LevelTitle.World1Level5);
                AddGoal(LevelTitle.World1Level6);
            }

            // The base goal setup runs after all of this hallway's own goals have been added.
            base.AddGoal();
        }

        #endregion

        #endregion
    }
}
