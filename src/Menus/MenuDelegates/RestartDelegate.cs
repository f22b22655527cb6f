using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Restarts the puzzle: the restarting screen darkens the screen, resets the level and closes the menus.
    /// </summary>
    class RestartDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // Played on top without fading the verify screen; the restarting screen closes the
            // menus itself.
            GameWorld.screens.Play(new RestartingScreen());
        }
    }
}
