using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.Levels.Enums;
using TheBridge.Screens;
using TheBridge.Storage;
using Xunit;

namespace TheBridge.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        private readonly GameFixture fixture;

        public PlayTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private static Level CurrentLevel(LevelTitle title)
        {
            return GameWorld.screens.OfType<Level>().FirstOrDefault(l => l.levelTitle == title && !l.Disposed);
        }

        /// <summary>
        /// Every title LevelManager switches to: the 24 levels, the hallways and the hub world's configurations.
        /// </summary>
        public static TheoryData<string> Titles()
        {
            TheoryData<string> titles = new TheoryData<string>();
            foreach (LevelTitle title in Enum.GetValues<LevelTitle>().Distinct())
            {
                if (title != LevelTitle.Null && title != LevelTitle.StartScreen && title != LevelTitle.BeforeStartScreen)
                    titles.Add(title.ToString());
            }
            return titles;
        }

        /// <summary>
        /// Puts the level in the game as the loading screen does, once the start screen has gone and with no other screen.
        /// </summary>
        private Level Load(LevelTitle title)
        {
            // a player reaches the levels once the start screen has gone
            Assert.True(fixture.StepUntil(() => StartScreen.HasStartedGame && !GameWorld.screens.Exists(s => s is StartScreen), 40));
            for (int i = 0; i < GameWorld.screens.Count; i++)
            {
                GameWorld.screens[i].Disposed = true;
            }
            fixture.Step();
            return fixture.Load(title);
        }

        [Theory]
        [MemberData(nameof(Titles))]
        public void EveryLevelLoadsAndRunsForTwoSecondsOfGameTime(string titleName)
        {
            LevelTitle title = Enum.Parse<LevelTitle>(titleName);
            // The trial's last hallway exists only in the trial; the rest is the full game.
            Guide.SimulateTrialMode = title == LevelTitle.TrialOverHallway;
            try
            {
                Level level = Load(title);
                Assert.Equal(title, level.levelTitle);
                // The game's fixed time step catches up with the clock: two seconds of frames are two seconds of game time.
                fixture.StepUntil(() => false, 2);
                Assert.Same(level, GameWorld.player.level);
                Assert.Contains(level, GameWorld.screens);
            }
            finally
            {
                // the finale takes pausing away until it ends; a player never leaves it midway
                GameWorld.screens.AllowPause = true;
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void InTheHubWorldThePlayerWalksOnFromOneGroundToTheNextAndTheHouseDoorLeadsToWorld1sHallway()
        {
            try
            {
                Player player = GameWorld.player;
                HubWorld hub = (HubWorld)Load(LevelTitle.HubWorldConfigurationAfterWorld1);
                Assert.True(fixture.StepUntil(() => player.CanMove(), 15), "the player is not drawn in: " + player.state);

                // where the lower ground meets the higher one, left of the house
                player.body.Position = new Vector2(-1100, 500);
                player.body.LinearVelocity = Vector2.Zero;
                StandInPad.HeldKeys.Add(Controller.CustomWalkRight);
                bool walked = fixture.StepUntil(() => player.body.Position.X > -750, 15);
                StandInPad.HeldKeys.Remove(Controller.CustomWalkRight);
                Assert.True(walked, "the player did not walk on: " + player.body.Position);

                player.body.Position = hub.World1Door.position;
                player.body.LinearVelocity = Vector2.Zero;
                Assert.True(fixture.StepUntil(() => player.state == PlayerState.Idle, 5));
                StandInPad.HeldKeys.Add(Controller.CustomOpenDoorAndInvert);
                Assert.True(fixture.StepUntil(() => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World1Hub), 15), "the house door did not lead to World 1's hallway");
            }
            finally
            {
                FinishLoading();
            }
        }

        [Fact]
        public void FromTheHallwayThePlayerEntersWorld1Level1AndItsGoalRecordsTheLevel()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                LevelTimesManager.Reset();
                GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
                Player player = GameWorld.player;

                // World 1's hallway: the player is drawn in.
                Load(LevelTitle.World1Hub);
                Assert.True(fixture.StepUntil(() => player.CanMove(), 15), "the player is not drawn in: " + player.state);
                Goal doorway = GameWorld.player.level.LevelObjects.OfType<Goal>().Single(g => g.nextLevel == LevelTitle.World1Level1);

                // Walk to the doorway (where the player stands depends on the level played before) and enter it.
                Keys walk = player.body.Position.X < doorway.position.X ? Controller.CustomWalkRight : Controller.CustomWalkLeft;
                StandInPad.HeldKeys.Add(walk);
                bool reached = fixture.StepUntil(() => Math.Abs(player.body.Position.X - doorway.position.X) < 10, 15);
                StandInPad.HeldKeys.Remove(walk);
                Assert.True(reached, "the player did not walk to the doorway: " + player.body.Position);
                Assert.True(fixture.StepUntil(() => player.state == PlayerState.Idle, 5));
                StandInPad.HeldKeys.Add(Controller.CustomOpenDoorAndInvert);
                Assert.True(fixture.StepUntil(() => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World1Level1), 15), "the doorway did not lead to World1Level1");
                StandInPad.HeldKeys.Remove(Controller.CustomOpenDoorAndInvert);

                // The loading screen adds the level, then waits for the player to go on.
                Assert.True(fixture.StepUntil(() => CurrentLevel(LevelTitle.World1Level1) != null, 20), "World1Level1 did not load");
                StandInPad.HeldKeys.Add(Keys.Enter);
                bool started = fixture.StepUntil(() => !GameWorld.screens.ContainsLoadingScreen() && player.CanMove(), 30);
                StandInPad.HeldKeys.Remove(Keys.Enter);
                Assert.True(started, "World1Level1 did not start: " + player.state);

                // The door stands on the upper ledge; its way up, around the loops, is not walkable here (their outlines
                // are lost with the art), so the player is set on the ledge left of the door and walks to it.
                Goal goal = player.level.LevelObjects.OfType<Goal>().Single();
                player.body.Position = goal.position + new Vector2(-60, 60);
                player.body.LinearVelocity = Vector2.Zero;
                StandInPad.HeldKeys.Add(Controller.CustomWalkRight);
                reached = fixture.StepUntil(() => player.body.Position.X >= goal.position.X - 5, 10);
                StandInPad.HeldKeys.Remove(Controller.CustomWalkRight);
                Assert.True(reached, "the player did not walk to the goal: " + player.body.Position + " " + player.state);
                Assert.True(fixture.StepUntil(() => goal.IsPlayerAtDoor(true), 5), "not at the goal: " + player.body.Position + " " + player.state);
                StandInPad.HeldKeys.Add(Controller.CustomOpenDoorAndInvert);
                bool entered = fixture.StepUntil(() => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World1Level2), 15);
                StandInPad.HeldKeys.Remove(Controller.CustomOpenDoorAndInvert);
                Assert.True(entered, "the goal did not lead on to World1Level2");
                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level1, false));
            }
            finally
            {
                FinishLoading();
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// The next level goes on loading in the background: lets it start, pressing to continue, before another test plays.
        /// </summary>
        private void FinishLoading()
        {
            StandInPad.HeldKeys.Clear();
            fixture.StepUntil(() =>
            {
                StandInPad.HeldKeys.SymmetricExceptWith(new[] { Keys.Enter });
                return !GameWorld.screens.ContainsLoadingScreen();
            }, 40);
            StandInPad.HeldKeys.Clear();
        }
    }
}
