using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Screens;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheBridge.Tests
{
    /// <summary>
    /// One running game for the tests that play it: GameWorld under Xvfb, stepped frame by frame,
    /// saving into a folder of its own.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        internal readonly GameWorld Game;

        // MonoGame's platform loop runs the graphics work that other threads hand to the game thread
        // (textures loaded in the background) after each frame; RunOneFrame alone does not.
        private static readonly MethodInfo RunGraphicsWork =
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("thebridge-tests").FullName);
            Game = new GameWorld();
            Step();
        }

        internal void Step()
        {
            try
            {
                Game.RunOneFrame();
            }
            catch
            {
                // a frame that failed while drawing leaves the sprite batch open: close it so the next test can draw
                try { GameWorld.spriteBatch.End(); } catch (InvalidOperationException) { }
                throw;
            }
            RunGraphicsWork.Invoke(null, null);
        }

        /// <summary>
        /// Steps the game until the condition holds; false if it still doesn't after the given seconds.
        /// </summary>
        internal bool StepUntil(Func<bool> condition, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Step();
            }
            return true;
        }

        /// <summary>
        /// The screen on top, or null.
        /// </summary>
        internal static GameScreen Top
        {
            get { return GameWorld.screens.Count == 0 ? null : GameWorld.screens[GameWorld.screens.Count - 1]; }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
