/*
 * Entry point: builds the game world, runs it until Run returns, then disposes it.
 */
using TheBridge.GameElements;

namespace TheBridge
{
    internal static class Program
    {
        private static void Main()
        {
            using (GameWorld game = new GameWorld())
            {
                game.Run();
            }
        }
    }
}
