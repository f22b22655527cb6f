/*
 * Holds text overlays for each level and plays each one once when the player walks into its
 * trigger circle. Initiallize must run before Update or Reset, because it creates the array. The
 * array is indexed by LevelTitle cast to int. SetCurrentLevel picks the list that Update scans,
 * and Reset clears the used flags so overlays can fire again. Update checks the player state, the
 * clock, any loading screen, world progress and each overlay's own flags before it starts a
 * TextOverlayScreen.
 */
using System.Collections.Generic;
using TheBridge.GameElements;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Levels.Enums;

namespace TheBridge.Screens
{
    internal static class TextOverlayManager
    {

        #region Fields

        /// <summary>
        /// One list per level, indexed by (int)LevelTitle. A null slot means that level has no
        /// overlays.
        /// </summary>
        private static List<TextOverlayData>[] AllTextOverlays;
        private static LevelTitle currentLevelTitle;

        #endregion Fields

        #region Methods

        public static void Initiallize()
        {
            currentLevelTitle = LevelTitle.Null;

            // 40 slots, so a LevelTitle whose int value is 40 or more would be out of range in Add
            // and Update.
            AllTextOverlays = new List<TextOverlayData>[40];


            // hub world configuration intro
            Add(LevelTitle.HubWorldConfigurationIntro, new[] {Phrase.OnlyEverything}, new[] {new Microsoft.Xna.Framework.Vector2(1350, 250)}, 55000000, new Microsoft.Xna.Framework.Vector2(-3000, 280), true);
            // Durations are game-clock ticks, so 45000000 is 4.5 s on screen. The second vector is
            // the centre of the 500-unit trigger circle.
            Add(LevelTitle.HubWorldConfigurationIntro, Phrase.MyFortitude, new Microsoft.Xna.Framework.Vector2(990, 250), 45000000, new Microsoft.Xna.Framework.Vector2(-1278, 480), true);
            Add(LevelTitle.HubWorldConfigurationIntro, new[] {Phrase.MyIntegrity}, new[] {new Microsoft.Xna.Framework.Vector2(800, 200)}, 45000000, new Microsoft.Xna.Framework.Vector2(-531, 556), true);
            Add(LevelTitle.HubWorldConfigurationIntro, Phrase.AndMyHome, new Microsoft.Xna.Framework.Vector2(1500, 860), 35000000, new Microsoft.Xna.Framework.Vector2(670f, 280), true);

            // after world 1 complete
            Add(LevelTitle.HubWorldConfigurationAfterWorld1, new[] {Phrase.AfterW1Line1, Phrase.AfterW1Line2}, new[]{new Microsoft.Xna.Framework.Vector2(960, 310), new Microsoft.Xna.Framework.Vector2(960, 400)}, 70000000, new Microsoft.Xna.Framework.Vector2(670f, 280), false, false);

            // after world 2 complete
            Add(LevelTitle.HubWorldConfigurationAfterWorld2, new[] { Phrase.AfterW2Line1, Phrase.AfterW2Line2 }, new[] { new Microsoft.Xna.Framework.Vector2(960, 310), new Microsoft.Xna.Framework.Vector2(960, 400) }, 70000000, new Microsoft.Xna.Framework.Vector2(670f, 280), false, false);

            // after world 3 complete
            Add(LevelTitle.HubWorldConfigurationAfterWorld3, new[] { Phrase.AfterW3Line1, Phrase.AfterW3Line2 }, new[] { new Microsoft.Xna.Framework.Vector2(960, 310), new Microsoft.Xna.Framework.Vector2(960, 400) }, 70000000, new Microsoft.Xna.Framework.Vector2(670f, 280), false, false);
        }

        /// <summary>
        /// Multi-line overload with moveWithCamera fixed to true and the next two flags false.
        /// </summary>
        private static void Add(LevelTitle levelTitle, Phrase[] text, Microsoft.Xna.Framework.Vector2[] position, long duration, Microsoft.Xna.Framework.Vector2 trigger, bool dontUseIfHasWonGame)
        {
            // The list for a level is created on its first Add, so levels with no entries keep a
            // null slot.
            if (AllTextOverlays[(int)levelTitle] == null)
                AllTextOverlays[(int)levelTitle] = new List<TextOverlayData>();

            ContainingArea triggerArea = new ContainingArea();
            // Every trigger is a single circle of radius 500 around the given point.
            triggerArea.Add(new CircleArea(trigger, 500));

            AllTextOverlays[(int)levelTitle].Add(new TextOverlayData(text, position, duration, triggerArea, true, false, false, dontUseIfHasWonGame));
        }

        /// <summary>
        /// Same as the first overload, except that the caller chooses moveWithCamera. The
        /// after-world texts pass false to get the fixed, edge-aligned layout in Update.
        /// </summary>
        private static void Add(LevelTitle levelTitle, Phrase[] text, Microsoft.Xna.Framework.Vector2[] position, long duration, Microsoft.Xna.Framework.Vector2 trigger, bool moveWithCamera, bool dontUseIfHasWonGame)
        {
            if (AllTextOverlays[(int)levelTitle] == null)
                AllTextOverlays[(int)levelTitle] = new List<TextOverlayData>();

            ContainingArea triggerArea = new ContainingArea();
            triggerArea.Add(new CircleArea(trigger, 500));

            AllTextOverlays[(int)levelTitle].Add(new TextOverlayData(text, position, duration, triggerArea, moveWithCamera, false, false, dontUseIfHasWonGame));
        }

        /// <summary>
        /// A single phrase and position are wrapped in one-element arrays, and moveWithCamera is
        /// true.
        /// </summary>
        private static void Add(LevelTitle levelTitle, Phrase text, Microsoft.Xna.Framework.Vector2 position, long duration, Microsoft.Xna.Framework.Vector2 trigger, bool dontUseIfHasWonGame)
        {
            if (AllTextOverlays[(int)levelTitle] == null)
                AllTextOverlays[(int)levelTitle] = new List<TextOverlayData>();

            ContainingArea triggerArea = new ContainingArea();
            triggerArea.Add(new CircleArea(trigger, 500));

            AllTextOverlays[(int)levelTitle].Add(new TextOverlayData(new[] { text }, new[] { position }, duration, triggerArea, true, false, false, dontUseIfHasWonGame));
        }

        public static void SetCurrentLevel(LevelTitle levelTitle)
        {
            currentLevelTitle = levelTitle;
        }

        /// <summary>
        /// Clears HasBeenUsed on every overlay of every level and clears the current level, so each
        /// overlay can fire again.
        /// </summary>
        public static void Reset()
        {
            for (int i = 0; i < AllTextOverlays.Length; i++)
            {
                if (AllTextOverlays[i] != null)
                {
                    for (int j = 0; j < AllTextOverlays[i].Count; j++)
                    {
                        AllTextOverlays[i][j].HasBeenUsed = false;
                    }
                }                
            }

            currentLevelTitle = LevelTitle.Null;
        }

        public static void Update()
        {
            if (AllTextOverlays[(int)currentLevelTitle] != null)
            {
                // Skips the whole update while the player or body is missing, the player is
                // sleeping, waking or being drawn, the game clock is under 20000000 ticks (2 s),
                // or dark worlds are on.
                if (GameWorld.player == null || GameWorld.player.body == null || GameWorld.player.state == PlayerState.Sleeping || GameWorld.player.state == PlayerState.WakingUp || 
                    GameWorld.player.state == PlayerState.BeingDrawn || GameWorld.player.state == PlayerState.WaitingToBeDrawn || Clock.GameClock.Now < 20000000 || GameWorld.EnableDarkWorlds)
                    return;

                if (GameWorld.screens.ContainsLoadingScreen())
                    return;


                // next logic defines whether to play text based on game progress
                if (!(currentLevelTitle == LevelTitle.HubWorldConfigurationIntro && Storage.LevelTimesManager.HasCompletedWorld(1)))
                {
                    if(!(currentLevelTitle == LevelTitle.HubWorldConfigurationAfterWorld1 && !Storage.LevelTimesManager.HasCompletedWorld(1)))
                    {
                        if(!(currentLevelTitle == LevelTitle.HubWorldConfigurationAfterWorld2 && !Storage.LevelTimesManager.HasCompletedWorld(2)))
                        {
                            if(!(currentLevelTitle == LevelTitle.HubWorldConfigurationAfterWorld3 && !Storage.LevelTimesManager.HasCompletedWorld(3)))
                            {
                                for (int i = 0; i < AllTextOverlays[(int)currentLevelTitle].Count; i++)
                                {
                                    TextOverlayData data = AllTextOverlays[(int)currentLevelTitle][i];

                                    if (data.InvertedOnly && !GameWorld.player.body.Inverted)
                                        continue;

                                    if (data.MirroredOnly && !GameWorld.EnableDarkWorlds)
                                        continue;
                                    
                                    if (data.DontUseIfHasWonGame && GameWorld.HasWonGame)
                                        continue;

                                    // An overlay fires only once until Reset, only while the
                                    // player's position is inside its circle, and not while the
                                    // player is falling.
                                    if (!data.HasBeenUsed && data.Trigger.Contains(GameWorld.player.body.Position) && GameWorld.player.state != PlayerState.Falling)
                                    {
                                        // Marked used before the screen is started, so it does not
                                        // start again on the next update while the player is still
                                        // inside the circle.
                                        data.HasBeenUsed = true;

                                        List<Microsoft.Xna.Framework.Vector2> position = data.Position;
                                        
                                        // This writes into the overlay's own position list, so the
                                        // change stays. The result is the same on every run.
                                        // Example: a first line measuring 500 wide gets X = 1.152
                                        // × 500 / 2 + 130 = 418, which puts its left edge at 130.
                                        if (!data.MoveWithCamera && position.Count == 2 && data.Text.Count == 2)
                                        {
                                            position[0] = new Microsoft.Xna.Framework.Vector2(1.152f * Rendering.Drawer.fontBold.MeasureString(StringManager.GetString(data.Text[0])).X / 2 + 130, position[0].Y);
                                            // The second line is centred so that its right edge
                                            // sits at 1790, using the same 1.152 width factor.
                                            position[1] = new Microsoft.Xna.Framework.Vector2(1790 - 1.152f * Rendering.Drawer.fontBold.MeasureString(StringManager.GetString(data.Text[1])).X / 2, position[1].Y);
                                        }

                                        GameWorld.screens.Play(new TextOverlayScreen(TextOverlayScreen.ConvertPhraseListToStringList(data.Text), position, data.Duration, data.MoveWithCamera));
                                    }
                                }
                            }
                        }
                    }
                }
                
            }           
        }

        #endregion Methods
    }
}
