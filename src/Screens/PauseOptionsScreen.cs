/*
 * Shows the options menu opened from the pause menu and closes it with a fade. The constructor
 * builds the menu: its back action and its own closing delegate return to the pause menu, and the
 * pause button quits the top screen. BeginFadeOut saves the settings and starts fading every menu
 * item. Update then stops driving the menu and only advances those fades, and the screen is
 * disposed once they reach zero.
 */
using System;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus;
using TheBridge.Menus.MenuDelegates;
using TheBridge.Storage;

namespace TheBridge.Screens
{
    internal class PauseOptionsScreen : GameScreen
    {
        #region Constructors

        public PauseOptionsScreen()
            : base(true, ScreenType.PauseOptionsScreen)
        {
            menu =
                new PauseOptionsMenu(
                    new[]
                        {
                            new MenuAction(ActionType.GoBack, new OptionsToPauseMenuDelegate()),
                            new MenuAction(ActionType.Pause, new QuitTopDelegate())
                        }, new OptionsToPauseMenuDelegate());
            GameWorld.controller.StopRummbling();
            GC.Collect();
        }

        #endregion Constructors

        #region Fields

        private readonly PauseOptionsMenu menu;

        #endregion Fields

        #region Methods

        public override void BeginFadeOut()
        {
            // Stamps the game clock's DTNow with the current UTC ticks when the fade starts.
            Clock.GameClock.DTNow = DateTime.UtcNow.Ticks;

            FadingOut = true;
            // Settings are written only here, on leaving, so every change made on this screen is
            // saved in one write.
            SettingsManager.WriteFile();

            for (int i = 0; i < menu.Count; i++)
                menu[i].transparency.GoTo(0, 0.7f, true);
        }

        public override void Draw()
        {
            menu.Draw();
        }

        public override void Update()
        {
            base.Update();

            if(!FadingOut)
                menu.Update();
            else
            {
                for (int i = 0; i < menu.Count; i++)
                    menu[i].transparency.Update();
            }

            // Only item 0 is checked because every item was given the same target and the same 0.7
            // s duration, so all items reach zero together.
            if (FadingOut && menu[0].transparency.Value == 0)
                Disposed = true;
        }

        #endregion Methods
    }
}
