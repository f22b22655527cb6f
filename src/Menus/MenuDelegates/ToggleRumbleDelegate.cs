using TheBridge.Input;
using TheBridge.Storage;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Turns the controller's rumble on or off and saves the settings.
    /// </summary>
    class ToggleRumbleDelegate : IMenuDelegate
    {
        public void Run()
        {
            // The new state is saved at once.
            Controller.EnableRumbling = !Controller.EnableRumbling;
            SettingsManager.WriteFile();
        }
    }
}
