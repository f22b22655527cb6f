/*
 * Sets up the second world's hallway level. The constructor passes Hallway a level title, images
 * and a monster image chosen from whether the chapter is over and whether dark worlds are on.
 * GetSpawnIndex maps a returning World2 level to a spawn slot. CreateParticles adds four lines of
 * ending text, using the dark-world phrases when dark worlds are enabled. AddGoal registers this
 * hallway's exits before calling the base version.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    class World2Hub : Hallway
    {
        /// <summary>
        /// chapterOverHallway both picks the after-level-6 title and is passed on to Hallway. The
        /// monster image is read from GameWorld.EnableDarkWorlds once, when the hallway is
        /// constructed.
        /// </summary>
        public World2Hub(bool chapterOverHallway) : base(chapterOverHallway ? LevelTitle.World2HallwayAfterW2L6 : LevelTitle.World2Hallway,
            ImageType.World4Hallway,
            ImageType.World4Hallway2,
            ImageType.Portrait4,
            ImageType.Portrait4NM,
            false,
            chapterOverHallway,
            GameWorld.EnableDarkWorlds ? ImageType.Monster1awake : ImageType.Monster1asleep)
        { }

        /// <summary>
        /// Coming back from World2Level3 gives spawn index 3. Any title outside World2Level1 to
        /// World2Level6 gives 0.
        /// </summary>
        protected override int GetSpawnIndex(LevelTitle levelTitle)
        {
            switch (levelTitle) {
                case LevelTitle.World2Level1: return 1;
                case LevelTitle.World2Level2: return 2;
                case LevelTitle.World2Level3: return 3;
                case LevelTitle.World2Level4: return 4;
                case LevelTitle.World2Level5: return 5;
                case LevelTitle.World2Level6: return 6;
                default: return 0;
            }
        }

        protected override void CreateParticles()
        {
            base.CreateParticles();

            if (!GameWorld.EnableDarkWorlds) {
                // The four lines are stacked at y = -45, 0, 45 and 90 around CenterX. The opening
                // quote character goes on the first line and the closing one on the last.
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.W2EndingLine1), new Vector2(CenterX, -45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W2EndingLine2), new Vector2(CenterX, 0), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W2EndingLine3), new Vector2(CenterX, 45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.W2EndingLine4) + GetQuoteCharacter(), new Vector2(CenterX, 90), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
            } else {
                particles.AddText(GetQuoteCharacter() + StringManager.GetString(Phrase.MW2EndingLine1), new Vector2(CenterX, -45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW2EndingLine2), new Vector2(CenterX, 0), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW2EndingLine3), new Vector2(CenterX, 45), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
                particles.AddText(StringManager.GetString(Phrase.MW2EndingLine4) + GetQuoteCharacter(), new Vector2(CenterX, 90), EndingTextScale, true, true, 0.75f, false, EndingTextMaxWidth);
            }

            // Called once, after all four text lines have been added.
            particles.AdjustParticles(2);
        }

        public override void AddGoal()
        {
            // A chapter-over hallway in trial mode gets only the trial-over exit. Otherwise the
            // hub exit is always added, and the six level exits only while the chapter is not
            // over.
            if (chapterOverHallway && GameWorld.IsInTrialMode)
            {
                AddGoal(LevelTitle.TrialOverHallway);
            }
            else
            {
                AddGoal(LevelTitle.HubWorldConfigurationAfterWorld2);

                if (!chapterOverHallway)
                {
                    AddGoal(LevelTitle.World2Level1);
                    AddGoal(LevelTitle.World2Level2);
                    AddGoal(LevelTitle.World2Level3);
                    AddGoal(LevelTitle.World2Level4);
                    AddGoal(LevelTitle.World2Level5);
                    AddGoal(LevelTitle.World2Level6);
                }
            }

            // The base AddGoal runs after this hallway's own goals are added.
            base.AddGoal();
        }
    }
}
