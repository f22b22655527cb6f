/*
 * Sets up the World 3 hub as a Hallway level, with its exits, spawn points and closing text. The
 * constructor's chapterOverHallway flag picks between the ordinary hub and the chapter-over
 * variant, and GameWorld.EnableDarkWorlds picks the chapter-over image. GetSpawnIndex maps the
 * level the player came from to a spawn index, CreateParticles shows a four-line ending quote, and
 * AddGoal registers the exits.
 */
using Microsoft.Xna.Framework;
using TheBridge.Levels.Enums;
using TheBridge.Rendering;
using TheBridge.GameElements;

namespace TheBridge.Levels
{
    internal class World3Hub : Hallway
    {
        /// <summary>
        /// The flag does two jobs: it picks the LevelTitle and is also passed on to the base. The
        /// last image argument depends on EnableDarkWorlds.
        /// </summary>
        public World3Hub(bool chapterOverHallway) : 
            base(chapterOverHallway ? LevelTitle.World3LevelOverHallway : LevelTitle.World3Hub,
            ImageType.World1Hallway, ImageType.World1Hallway2, ImageType.Portrait2, ImageType.Portrait2NM, true, chapterOverHallway,
            GameWorld.EnableDarkWorlds ? ImageType.World3ChapterOverHallworMemory : ImageType.World3ChapterOverHallway)
        {
        }

        /// <summary>
        /// Each of World3Level1 to World3Level6 maps to its own number, so arriving from
        /// World3Level4 returns 4. Any other title falls through to 0.
        /// </summary>
        protected override int GetSpawnIndex(LevelTitle levelTitle)
        {
            switch (levelTitle)
            {
                case LevelTitle.World3Level1:
                    return 1;
                case LevelTitle.World3Level2:
                    return 2;
                case LevelTitle.World3Level3:
                    return 3;
                case LevelTitle.World3Level4:
                    return 4;
                case LevelTitle.World3Level5:
                    return 5;
                case LevelTitle.World3Level6:
                    return 6;
            }
            return 0;

        }

        protected override void CreateParticles()
        {
            // The base particles are created first, then the ending text is added on top.
            base.CreateParticles();
            if (!GameWorld.EnableDarkWorlds)
            {
                // The four lines sit at y = -45, 0, 45 and 90, 45 apart, all centred on CenterX.
                // The quote character goes before the first line and after the last, so the four
                // lines read as one quotation.
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.W3EndingLine1),
                    new Vector2(CenterX, -45f), EndingTextScale, true, true, 0.75f, false,
                    EndingTextMaxWidth);

                particles.AddText(StringManager.GetString(Phrase.W3EndingLine2),
                    new Vector2(CenterX, 0f), EndingTextScale, true, true, 0.75f, false,
                    EndingTextMaxWidth);
            
                particles.AddText(StringManager.GetString(Phrase.W3EndingLine3),
                    new Vector2(CenterX, 45f), EndingTextScale, true, true, 0.75f, false,
                    EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W3EndingLine4) + GetQuoteCharacter(),
                    new Vector2(CenterX, 90f), EndingTextScale, true, true, 0.75f, false, 
                    EndingTextMaxWidth);
            }
            else
            {
                // Same layout and settings, but with the MW3 phrases when dark worlds are enabled.
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.MW3EndingLine1),
                    new Vector2(CenterX, -45f), EndingTextScale, true, true, 0.75f, false,
                    EndingTextMaxWidth);

                particles.AddText(StringManager.GetString(Phrase.MW3EndingLine2),
                    new Vector2(CenterX, 0f), EndingTextScale, true, true, 0.75f, false,
                    EndingTextMaxWidth);

                particles.AddText(StringManager.GetString(Phrase.MW3EndingLine3),
                    new Vector2(CenterX, 45f), EndingTextScale, true, true, 0.75f, false,
                    EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW3EndingLine4) + GetQuoteCharacter(),
                    new Vector2(CenterX, 90f), EndingTextScale, true, true, 0.75f, false,
                    EndingTextMaxWidth);
            }

            // Called once, after the text from either branch has been added.
            particles.AdjustParticles(2f);
        }

        public override void AddGoal()
        {
            // This goal is added in both variants. The six level goals below are added only when
            // this is not the chapter-over hallway.
            AddGoal(LevelTitle.HubWorldConfigurationAfterWorld3);
            if (!chapterOverHallway)
            {
                AddGoal(LevelTitle.World3Level1);
                AddGoal(LevelTitle.World3Level2);
                AddGoal(LevelTitle.World3Level3);
                AddGoal(LevelTitle.World3Level4);
                AddGoal(LevelTitle.World3Level5);
                AddGoal(LevelTitle.World3Level6);
            }
            base.AddGoal();
        }
    }
}
