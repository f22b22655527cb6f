using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Closes the menu screen on top: from the pause menu the game resumes; a verify screen opens the pause menu again as it fades.
    /// </summary>
    class QuitTopDelegate : IMenuDelegate
    {
        public void Run()
        {
            // Null when no menu screen is left to fade; then no sound plays.
            var top = FadeOutTop();
            // The other menu screens play the exit sound themselves as they fade out.
            if(top is PauseScreen || top is PauseOptionsScreen)
            {
                GameWorld.audioManager.PlaySound(false, SoundType.MenuExit, 0.5f);
            }
        }

        /// <summary>
        /// Begins fading out the highest menu screen that is not fading out yet (the one whose menu runs) and returns it, or null if there is none.
        /// </summary>
        public static GameScreen FadeOutTop()
        {
            // Searches from the top down. Screens already fading are skipped, so two closes in a
            // row close two screens rather than the same one twice.
            for(var i = GameWorld.screens.Count - 1; i >= 0; i--)
            {
                var screen = GameWorld.screens[i];
                if(screen.IsPauseScreen && !screen.FadingOut)
                {
                    screen.BeginFadeOut();
                    return screen;
                }
            }
            return null;
        }
    }
}
