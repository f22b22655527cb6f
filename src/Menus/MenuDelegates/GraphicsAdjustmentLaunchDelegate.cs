using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Opens the window sizes in place of the options menu (they open the options again when left).
    /// </summary>
    class GraphicsAdjustmentLaunchDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // Fading before Play keeps FadeOutTop from picking the new screen.
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new GraphicsAdjustmentScreen());
        }
    }
}
