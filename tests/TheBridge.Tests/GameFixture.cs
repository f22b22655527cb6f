using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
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
            // Set before GameWorld is made, so this run saves into a new temporary folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("thebridge-tests").FullName);
            Game = new GameWorld();
            // MonoGame's first RunOneFrame also initializes the game and loads its content.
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
            // Run after every frame, even when the frame did nothing, as MonoGame's own loop does.
            RunGraphicsWork.Invoke(null, null);
        }

        /// <summary>
        /// Steps the game until the condition holds; false if it still doesn't after the given seconds.
        /// </summary>
        internal bool StepUntil(Func<bool> condition, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before each step: if it already holds, no frame runs. A
            // single step slower than the limit still runs to its end.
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
        /// Holds a key down, stepping the game until the condition holds; false if it still doesn't after the given seconds.
        /// </summary>
        internal bool Hold(Keys key, Func<bool> condition, double seconds)
        {
            // HeldKeys is a set, so this key is released when the method ends even if it was
            // already held when the call began.
            StandInPad.HeldKeys.Add(key);
            try
            {
                return StepUntil(condition, seconds);
            }
            finally
            {
                StandInPad.HeldKeys.Remove(key);
            }
        }

        private object Platform
        {
            get { return typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game); }
        }

        private FieldInfo ExitingFlag
        {
            get { return Platform.GetType().GetField("_isExiting", BindingFlags.Instance | BindingFlags.NonPublic); }
        }

        /// <summary>
        /// True once the game has asked MonoGame to end the program.
        /// </summary>
        internal bool IsExiting
        {
            // MonoGame keeps the flag as an int: nonzero means an exit was requested.
            get { return (int)ExitingFlag.GetValue(Platform) != 0; }
        }

        /// <summary>
        /// Runs steps that may end the game, then takes the request back so the shared game goes on: the game's
        /// Exiting handler, which stops its worker threads for good as the program ends, is kept off meanwhile.
        /// </summary>
        internal void WithoutEnding(Action steps)
        {
            // The backing field of the Exiting event: nulling it drops every handler at once, and
            // the finally puts the same delegate back.
            FieldInfo exitingEvent = typeof(Game).GetField("Exiting", BindingFlags.Instance | BindingFlags.NonPublic);
            object shutDown = exitingEvent.GetValue(Game);
            exitingEvent.SetValue(Game, null);
            try
            {
                steps();
            }
            finally
            {
                // Clears the request so the next RunOneFrame does not end the shared game.
                ExitingFlag.SetValue(Platform, 0);
                exitingEvent.SetValue(Game, shutDown);
            }
        }

        /// <summary>
        /// Puts the level in the game as the loading screen does (without its waits, long at the tests' slow frames):
        /// made by LevelManager, its first physics iterations, its images, then under the screens on top.
        /// </summary>
        internal Level Load(LevelTitle title)
        {
            // Clock and level content are reset before the level is made. DontResetLevelContent
            // keeps the level from doing that reset again.
            GameClock.Reset();
            GameWorld.ResetLevelContent();
            Level.DontResetLevelContent = true;
            // player.level stays null while LevelManager builds the level, and is set only once it
            // exists.
            GameWorld.player.level = null;
            Level level = LevelManager.SwitchToLevelWithoutLoader(title).ThisAsLevel;
            GameWorld.player.level = level;
            // Taken before DoInitialPhysicsIterations moves the bodies. Bodies with no physics
            // body are left out.
            Placed = level.DynamicBodies.Where(b => b.body != null).ToDictionary(b => b, b => b.body.Position);
            level.DoInitialPhysicsIterations();
            LevelManager.LoadAllImageAssetsForLevel(title);
            // Index 0 puts the level beneath any screens already open.
            GameWorld.screens.Insert(0, level);
            GameWorld.player.StartDrawing();
            return level;
        }

        /// <summary>
        /// Where the last level loaded put its moving bodies, before its first physics iterations.
        /// </summary>
        internal Dictionary<DynamicBody, Vector2> Placed;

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

    /// <summary>
    /// xUnit makes one GameFixture for all classes in this collection and disposes it after their
    /// last test.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
