/*
 * Shows the pause menu over the game while the game clock stays paused, and fades it out when it
 * closes. The back and pause actions both quit the top screen. The constructor also ends any
 * running backtrack and flags that a gamertag and a storage device are required. Update lets the
 * menu take input only while FadingOut is false and the darkness is at 255, and disposes the
 * screen once the fade-out reaches zero.
 */
using System;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Screens
{
    internal class PauseScreen : GameScreen
    {
        #region Constructors

        public PauseScreen()
            : base(true, ScreenType.PauseScreen)
        {
            menu =
                new PauseMenu(
                    new[]
                        {
                            new MenuAction(ActionType.GoBack, new QuitTopDelegate()),
                            new MenuAction(ActionType.Pause, new QuitTopDelegate())
                        });
            Clock.TimeBacktracker.ForceEnd();
            GameWorld.RequiresGamertag = true;
            GameWorld.RequiresStorageDevice = true;
            Clock.GameClock.Pause();
            GameWorld.controller.StopRummbling();
            GC.Collect();
        }

        #endregion Constructors

        #region Fields

        public const float FadeOutTimeInSeconds = 0.7f;
        public readonly PauseMenu menu;

        #endregion Fields

        #region Methods

        public override void BeginFadeOut()
        {
            Clock.GameClock.DTNow = DateTime.UtcNow.Ticks;
            // Resets the options menu's static LastIndex to 0 whenever the pause screen starts to
            // close.
            PauseOptionsMenu.LastIndex = 0;
            
            FadingOut = true;

            for (int i = 0; i < menu.Count; i++)
                menu[i].transparency.GoTo(0, FadeOutTimeInSeconds, true);
        }

        public override void Draw()
        {
            menu.Draw();
        }

        public override void Update()
        {
            base.Update();

            // Pause is applied again on every update, so the clock stays paused for the whole time
            // this screen is updating, including the fade-out.
            Clock.GameClock.Pause();

            // Until the darkness reaches 255 the menu gets no input, and its items only advance
            // their transparency.
            if(!FadingOut && Mathematics.GaussianSmoothing.GetDarkness() == 255)
                menu.Update();
            else
            {
                for (int i = 0; i < menu.Count; i++)
                    menu[i].transparency.Update();
            }

            if (FadingOut && menu[0].transparency.Value == 0)
                Disposed = true;
        }

        #endregion Methods
    }
}
