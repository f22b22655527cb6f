using TheBridge.Awards;
using TheBridge.Mathematics;
using TheBridge.Screens;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Confirms clearing the saved game: the verify screen fades out with the screen, and halfway through the fade it
    /// clears the progress, writes the save (without the awards, cleared here) and starts again at the start screen.
    /// </summary>
    class ClearGameSaveDelegate : IMenuDelegate
    {
        public void Run()
        {
            // The awards are cleared now; the verify screen writes the save without them later in
            // the fade.
            AwardManager.ClearAllAwards();
            // Set before the fade starts, since the verify screen reads it halfway through.
            VerifyClearDataScreen.RestartGame = true;
            QuitTopDelegate.FadeOutTop();
            GaussianSmoothing.SetFadeOut(0.75f);
        }
    }
}
