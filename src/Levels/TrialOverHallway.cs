/*
 * Builds a closing hallway with four busts. Each bust has its own block of fog text that fades in
 * as the player walks near it. There are also two doorways, and pressing the door action at the
 * second one quits the game. CreateParticles fills four text containers, AddAdditionalLevelObjects
 * places the busts and records their positions, and Draw pairs container i with bust i by index,
 * so both setup methods must run before Draw. AddGoal fixes the doorway order that Update relies
 * on.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Particles;
using TheBridge.Rendering;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TheBridge.Levels
{
    class TrialOverHallway : Hallway
    {
        #region Fields

        /// <summary>
        /// Extra text containers alongside the inherited particles; each one carries a single
        /// bust's block of lines.
        /// </summary>
        TextFogParticleContainer particles2;
        TextFogParticleContainer particles3;
        TextFogParticleContainer particles4;

        /// <summary>
        /// Bust positions drive the per-bust fade in Draw; the array is filled in
        /// AddAdditionalLevelObjects and stays null until then.
        /// </summary>
        Vector2[] bustPostions;

        /// <summary>
        /// Holds the containers in the same order as bustPostions, so entry i is the text shown for
        /// bust i; both arrays hold four entries.
        /// </summary>
        TextFogParticleContainer[] allParticleContainers;

        #endregion

        #region Constructor

        public TrialOverHallway()
            : base(LevelTitle.TrialOverHallway, ImageType.World4Hallway, ImageType.World4Hallway2, ImageType.Blank, ImageType.Blank, false, false, ImageType.Blank)
        {
        }

        #endregion

        #region Methods

        protected override void CreateParticles()
        {
            // Runs the base setup before the extra containers are built; the inherited particles
            // container is then used as the first of the four.
            base.CreateParticles();

            particles2 = new TextFogParticleContainer(EndingFogScale, .85f, .84f);

            particles3 = new TextFogParticleContainer(EndingFogScale, .85f, .84f);

            particles4 = new TextFogParticleContainer(EndingFogScale, .85f, .84f);

            // The order here decides which text goes with which bust: particles with W1Bust,
            // particles2 with W2Bust, and so on, matching index i in Draw.
            allParticleContainers = new TextFogParticleContainer[] { particles, particles2, particles3, particles4 };

            // The first block has three lines spaced 50 apart, starting at y -35; the other three
            // blocks have four lines spaced 45 apart, starting at y -45. Each block uses its own
            // x.
            particles.AddText(StringManager.GetString(Phrase.TrialFeature1Line1), new Vector2(655f, -35), 0.15f, true, true, 1f, false,
                EndingTextMaxWidth);
            particles.AddText(StringManager.GetString(Phrase.TrialFeature1Line2), new Vector2(655, 15), 0.15f, true, true, 1f, false
                , EndingTextMaxWidth);
            particles.AddText(StringManager.GetString(Phrase.TrialFeature1Line3), new Vector2(655, 65), 0.15f, true, true, 1f, false
                , EndingTextMaxWidth);
            // Each container is adjusted only after all of its lines have been added.
            particles.AdjustParticles(2f);

            particles2.AddText(StringManager.GetString(Phrase.TrialFeature2Line1), new Vector2(695, -45), 0.15f, true, true, 1f, false
                , EndingTextMaxWidth);
            particles2.AddText(StringManager.GetString(Phrase.TrialFeature2Line2), new Vector2(695, 0), 0.15f, true, true, 1f, false
                , EndingTextMaxWidth);
            particles2.AddText(StringManager.GetString(Phrase.TrialFeature2Line3), new Vector2(695, 45), 0.15f, true, true, 1f, false
                 ,EndingTextMaxWidth);
            particles2.AddText(StringManager.GetString(Phrase.TrialFeature2Line4), new Vector2(695, 90), 0.15f, true, true, 1f, false
                 ,EndingTextMaxWidth);
            particles2.AdjustParticles(2f);

            particles3.AddText(StringManager.GetString(Phrase.TrialFeature3Line1), new Vector2(708, -45), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles3.AddText(StringManager.GetString(Phrase.TrialFeature3Line2), new Vector2(708, 0), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles3.AddText(StringManager.GetString(Phrase.TrialFeature3Line3), new Vector2(708, 45), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles3.AddText(StringManager.GetString(Phrase.TrialFeature3Line4), new Vector2(708, 90), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles3.AdjustParticles(2f);

            particles4.AddText(StringManager.GetString(Phrase.TrialFeature4Line1), new Vector2(775, -45), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles4.AddText(StringManager.GetString(Phrase.TrialFeature4Line2), new Vector2(775, 0), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles4.AddText(StringManager.GetString(Phrase.TrialFeature4Line3), new Vector2(775, 45), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles4.AddText(StringManager.GetString(Phrase.TrialFeature4Line4), new Vector2(775, 90), 0.15f, true, true, 1f, false
                 , EndingTextMaxWidth);
            particles4.AdjustParticles(2f);
        }

        public override void AddGoal()
        {
            // Both goals lead to LevelTitle.Null, sit 0.7 grid units apart, and are each shifted
            // by (-5, -30) from their grid point.
            doorways.Add(new Goal(this, BoxStatic.FromGridPosition(6.4f, 1f) + new Vector2(-5, -30), 0, .4f, LevelTitle.Null, 
                ImageType.DoorwayNoBricks, true));
            doorways.Add(new Goal(this, BoxStatic.FromGridPosition(7.1f, 1f) + new Vector2(-5, -30), 0, .4f, LevelTitle.Null,
                ImageType.DoorwayNoBricks, true));

            // Update reads doorways[0] and doorways[1] as these two Goals, so they must stay the
            // first entries in the list; their overlay numbers are set after the base call.
            base.AddGoal();

            ((Goal)doorways[0]).OverlayNumber = 0;
            ((Goal)doorways[1]).OverlayNumber = 0;
        }

        public override void AddAdditionalLevelObjects()
        {
            // Four busts on one row, 150 apart; Draw reads these x values, so their order must
            // match allParticleContainers.
            bustPostions = new Vector2[] { new Vector2(450, 183), new Vector2(600, 183), new Vector2(750, 183), new Vector2(900, 183) };

            LevelObjects.Add(new SingleImageScenery(this, 0.202f, ImageType.W1Bust, bustPostions[0], 0));
            LevelObjects.Add(new SingleImageScenery(this, 0.202f, ImageType.W2Bust, bustPostions[1], 0));
            LevelObjects.Add(new SingleImageScenery(this, 0.202f, ImageType.W3Bust, bustPostions[2], 0));
            LevelObjects.Add(new SingleImageScenery(this, 0.202f, ImageType.W4Bust, bustPostions[3], 0));

            base.AddAdditionalLevelObjects();
        }

        public override void Update()
        {
            // Doorways are checked only while the door action is held. The first doorway is tested
            // first, so a player counted at both falls into the empty branch and does not exit;
            // only the second doorway quits the game.
            if (GameWorld.controller.ContainsAsBool(ActionType.DoorOrInvert))
            {
                if (((Goal)doorways[0]).IsPlayerAtDoor(false))
                {
                }
                else if (((Goal)doorways[1]).IsPlayerAtDoor(false))
                {
                    GameWorld.ExitGame();
                }
            }

            // The base update runs every frame, whether or not the door action was pressed.
            base.Update();
        }

        public override void Draw()
        {
            for (int i = 0; i < bustPostions.Length; i++)
            {
                // The fade grows with horizontal distance from the bust: distance times 0.012,
                // squared, then clamped to 0..1. At 50 units away this gives 0.6 squared = 0.36,
                // so with no pause cover the text draws at 0.64. From about 83.3 units on,
                // progress is 1 and the text is fully faded.
                float progress = Math.Abs(GameWorld.player.body.Position.X - bustPostions[i].X);
                progress *= .012f;
                progress *= progress;
                progress = MathHelper.Clamp(progress, 0, 1f);

                // Alpha also drops by the pause screen's cover transparency, and the text is
                // flipped horizontally whenever Drawer.MirrorScreen is set.
                allParticleContainers[i].Draw(1 - GameWorld.screens.PauseScreenCoverupTransparency - progress, Vector2.Zero, 1f, 1f, false,
                    Drawer.MirrorScreen ? SpriteEffects.FlipHorizontally : SpriteEffects.None, Color.White);
            }

            // The fog text is drawn before the base level drawing.
            base.Draw();
        }

        #endregion
    }
}
