using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Opens the options menu in place of the menu screen on top (the pause menu, or a screen reached from the options).
    /// </summary>
    class PauseToOptionsMenuDelegate : IMenuDelegate
    {
        public void Run()
        {
            // Screens reached from the options play the exit sound themselves as they fade out.
            if(QuitTopDelegate.FadeOutTop() is PauseScreen)
            {
                GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            }
            // Played after the fade, so FadeOutTop never picks this new options screen.
            GameWorld.screens.Play(new PauseOptionsScreen());
        }
    }
}
