using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Asks whether to leave the puzzle for its hallway, in place of the pause menu.
    /// </summary>
    class LaunchVerifyReturnToHallwayScreenDelegate : IMenuDelegate
    {
        public void Run()
        {
            GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            // The pause screen fades first so that the verify screen is not the one faded.
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new VerifyReturnToHallwayScreen());
        }
    }
}
