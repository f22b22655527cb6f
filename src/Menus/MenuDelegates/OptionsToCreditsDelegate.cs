using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Opens the credits in place of the pause menu (they open the pause menu again when left).
    /// </summary>
    class OptionsToCreditsDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // The pause screen fades first so that the credits screen is not the one faded.
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new CreditsScreen(false));
        }
    }
}
