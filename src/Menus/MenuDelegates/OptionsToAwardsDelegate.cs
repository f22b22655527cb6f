using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Opens the awards screen in place of the pause menu (it opens the pause menu again when left).
    /// </summary>
    class OptionsToAwardsDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // The pause screen fades first so that the awards screen is not the one faded.
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new AwardsScreen());
        }
    }
}
