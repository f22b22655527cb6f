using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Asks whether to clear the saved game, in place of the options menu.
    /// </summary>
    class LaunchVerifyClearDataScreenDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // The options screen fades first so that the verify screen is not the one faded.
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new VerifyClearDataScreen());
        }
    }
}
