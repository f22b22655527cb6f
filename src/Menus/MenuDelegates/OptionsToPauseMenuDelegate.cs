using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Goes back from the options menu to the pause menu.
    /// </summary>
    class OptionsToPauseMenuDelegate : IMenuDelegate
    {
        public void Run()
        {
            // Going back plays the exit sound, louder than select.
            GameWorld.audioManager.PlaySound(false, SoundType.MenuExit, 0.5f);
            QuitTopDelegate.FadeOutTop();
            GameWorld.screens.Play(new PauseScreen());
        }
    }
}
