/*
 * Builds the pause menu from what is currently on the screen stack. It always shows resume,
 * achievements, options, credits and save-and-exit entries. A reset-puzzle entry is added only
 * outside hubs, loading screens and running level cinematics. A return entry is added when a level
 * or world hub is present, and whether it asks for confirmation depends on loading and cinematics
 * state. The selected index is kept in a static field across instances: Update writes it each
 * frame and Initialize restores it when it still fits the rebuilt list.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    class PauseMenu: Menu
    {
        /// <summary>
        /// Persists between pause menus. If the list is rebuilt shorter and the value no longer
        /// fits, Initialize resets it to 0.
        /// </summary>
        public static int LastIndex = 0;

        public PauseMenu(MenuAction[] actions)
            : base(new Vector2(960, 540), actions)
        {
            Initialize();
        }

        public void Initialize()
        {
            // Clear comes first, so Initialize can be called again to rebuild the entries for a
            // changed screen stack.
            Clear();
            var resetPuzzle = !(GameWorld.screens.ContainsWorldHub() || GameWorld.screens.ContainsHub() 
                || GameWorld.screens.ContainsLoadingScreen() || GameWorld.screens.ContainsLevelWithCinematicsRunning());
            var worldHubOnStack = GameWorld.screens.ContainsWorldHub();
            // This uses the world-hub result before the two checks below narrow it. If a world hub
            // is on the stack and is then cleared by those checks, neither flag is set and no
            // return entry is added.
            var gameLevelOnStack = GameWorld.screens.ContainsLevel() && !worldHubOnStack;
            if (worldHubOnStack && !GameWorld.screens.ContainsWorldHub(false))
                worldHubOnStack = false;
            if (GameWorld.screens.ContainsLoadingScreen())
                worldHubOnStack = false;
            Add(new MenuEntry(StringManager.GetString(Phrase.Resume), new[]{new MenuAction(ActionType.Select, new QuitTopDelegate())}, Vector2.Zero));
            if(resetPuzzle)
            {
                Add(new MenuEntry(StringManager.GetString(Phrase.ResetPuzzle), new[]{new MenuAction(ActionType.Select, new LaunchVerifyRestartScreenDelegate())}, Vector2.Zero));
            }
            Add(new MenuEntry(StringManager.GetString(Phrase.Achievements), new[]{new MenuAction(ActionType.Select, new OptionsToAwardsDelegate())}, Vector2.Zero));
            Add(new MenuEntry(StringManager.GetString(Phrase.Options), new[]{new MenuAction(ActionType.Select, new PauseToOptionsMenuDelegate())}, Vector2.Zero));
            Add(new MenuEntry(StringManager.GetString(Phrase.Credits), new[] { new MenuAction(ActionType.Select, new OptionsToCreditsDelegate()) }, Vector2.Zero));
            if(gameLevelOnStack || worldHubOnStack)
            {
                // Returning goes straight to the hallway without confirmation while a loading
                // screen is present or the player's level camera has cinematics that are not done.
                // Otherwise a confirmation screen is launched.
                var canSkipWorldHub = GameWorld.screens.ContainsLoadingScreen();
                if (!canSkipWorldHub && GameWorld.player != null && GameWorld.player.level != null && GameWorld.player.level.camera != null && GameWorld.player.level.camera.cinematics != null)
                {
                    if (!GameWorld.player.level.camera.cinematics.IsDone())
                        canSkipWorldHub = true;
                }
                // With the world hub on the stack, the entry reads ReturnToHouse and goes to the
                // title. Otherwise it reads ReturnToHallway.
                Add(new MenuEntry(worldHubOnStack ? StringManager.GetString(Phrase.ReturnToHouse) : StringManager.GetString(Phrase.ReturnToHallway), worldHubOnStack ? new[] { new MenuAction(ActionType.Select, new GoToTitleDelegate()) } : (canSkipWorldHub ? new[] { new MenuAction(ActionType.Select, new GoToHallwayDelegate()) } : new[] { new MenuAction(ActionType.Select, new LaunchVerifyReturnToHallwayScreenDelegate())}), Vector2.Zero));
            }
            {
                var exitSaveString = Phrase.SaveAndExit;
                Add(new MenuEntry(StringManager.GetString(exitSaveString), new[]{new MenuAction(ActionType.Select, new LaunchVerifyExitScreenDelegate())}, Vector2.Zero));
            }
            // The saved index is restored only when it falls within the entries just added.
            if (PauseMenu.LastIndex >= 0 && PauseMenu.LastIndex < base.Count)
            {
                this.CurrentSelected = PauseMenu.LastIndex;
            }
            else
            {
                PauseMenu.LastIndex = 0;
            }
            // Called last, after the entry list is final.
            CreateLinking(true);
        }

        public override void Update()
        {
            base.Update();
            PauseMenu.LastIndex = this.CurrentSelected;
        }
    }
}
