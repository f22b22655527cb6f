namespace TheBridge.GameElements
{
    /// <summary>
    /// Stands in for the Android port's cloud save, which held the start screen until the saved game had been
    /// fetched. There is no cloud save here: the saves are the local files, so the game may always start.
    /// </summary>
    internal static class AndroidCloudStorage
    {
        public static bool AllowGameToStart
        {
            get { return true; }
        }
    }
}
