using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Opens the controls screen in place of the options menu (it opens the options again when left).
    /// </summary>
    class ControllerInfoLaunchDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // The fade must start before Play, or FadeOutTop would pick the new controls screen.
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new ControllerInfoScreen());
        }
    }
}
