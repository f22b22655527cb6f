namespace TheBridge.GameElements
{
    /// <summary>
    /// The Konami code, which the controller follows as the selection buttons are pressed.
    /// </summary>
    internal static class KonamiCodeHelper
    {
        /// <summary>
        /// Disables the Konami code: a code entered before (a level reset, a return to the menus, the end of the game) no longer counts.
        /// </summary>
        public static void Reset()
        {
            GameWorld.controller.KomaniActive();
        }
    }
}
