using TheBridge.GameElements;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Ends the game.
    /// </summary>
    class QuitGameDelegate : IMenuDelegate
    {
        public void Run()
        {
            // Ends at once, with no verify screen; LaunchVerifyExitScreenDelegate asks first.
            GameWorld.ExitGame();
        }
    }
}
