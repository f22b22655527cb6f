using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Asks whether to quit the game, in place of the pause menu.
    /// </summary>
    class LaunchVerifyExitScreenDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // The pause screen fades first so that the verify screen is not the one faded.
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new VerifyExitScreen());
        }
    }
}
