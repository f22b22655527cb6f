using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TheBridge.Cameras;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.Levels.Enums;
using TheBridge.Screens;
using TheBridge.Storage;
using Xunit;

namespace TheBridge.Tests
{
    /// <summary>
    /// Shares the "Game" collection with MenuTests, so xUnit runs them one at a time against the
    /// one game.
    /// </summary>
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
            // Disposed levels are skipped; null when none matches.
            return GameWorld.screens.OfType<Level>().FirstOrDefault(l => l.levelTitle == title && !l.Disposed);
        }

        /// <summary>
        /// Every title LevelManager switches to: the 24 levels, the hallways and the hub world's configurations.
        /// </summary>
        public static TheoryData<string> Titles()
        {
            TheoryData<string> titles = new TheoryData<string>();
            // Distinct drops a value listed under two names.
            foreach (LevelTitle title in Enum.GetValues<LevelTitle>().Distinct())
            {
                if (title != LevelTitle.Null && title != LevelTitle.StartScreen && title != LevelTitle.BeforeStartScreen)
                    titles.Add(title.ToString());
            }
            return titles;
        }

        /// <summary>
        /// The levels whose start rests on a collision outline lost with the art (ObjectStatic's framed list and the
        /// outlines made from their names), with that outline: the player, or the ball or key the level needs, falls.
        /// </summary>
        private static readonly Dictionary<LevelTitle, string> StartsOnLostOutline = new Dictionary<LevelTitle, string>
        {
            { LevelTitle.World2Level2, "W4L1Background1: the player falls" },
            { LevelTitle.World2Level3, "W2L7Background1: the player falls" },
            { LevelTitle.World2Level5, "W2L3Custom1Collide, FullLoopCollide, FullLoopSmallCollide: the player falls" },
            { LevelTitle.World2Level6, "W1L5Background2: the death ball falls off" },
            { LevelTitle.World3Level3, "W2L5TopCollide, W2L5RightCollide: the player falls" },
            { LevelTitle.World3Level6, "semip75_178_collide, semip75_178_2_collide (made from their names): the player slides between them" },
            { LevelTitle.World4Level1, "W4LABackground1: the key falls off" },
            { LevelTitle.World4Level2, "W3L1Piece1: the death ball falls off" },
            { LevelTitle.World4Level3, "W4L6GlobalBackground, W4L6MiddleBackground: the player falls" },
        };

        /// <summary>
        /// Puts the level in the game as the loading screen does, once the start screen has gone and with no other screen.
        /// </summary>
        private Level Load(LevelTitle title)
        {
            // a player reaches the levels once the start screen has gone
            Assert.True(fixture.StepUntil(() => StartScreen.HasStartedGame && !GameWorld.screens.Exists(s => s is StartScreen), 40));
            // Every screen is marked disposed, and one step passes before the level is loaded.
            for (int i = 0; i < GameWorld.screens.Count; i++)
            {
                GameWorld.screens[i].Disposed = true;
            }
            fixture.Step();
            return fixture.Load(title);
        }

        /// <summary>
        /// Puts the level in the game and waits until the player is drawn in and stands.
        /// </summary>
        private Level LoadStanding(LevelTitle title)
        {
            Level level = Load(title);
            Player player = GameWorld.player;
            // Up to 15 seconds for the player to reach Idle.
            Assert.True(fixture.StepUntil(() => player.state == PlayerState.Idle, 15), "the player does not stand: " + player.state + " " + player.body.Position);
            return level;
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
                // These levels are only loaded and run; the standing and placement checks below
                // are skipped for them.
                if (StartsOnLostOutline.ContainsKey(title)) return;

                // The player is drawn in and comes to stand (in the hub's intro it sleeps under its tree), then stays there, alive.
                Player player = GameWorld.player;
                PlayerState rest = title == LevelTitle.HubWorldConfigurationIntro ? PlayerState.Sleeping : PlayerState.Idle;
                // The 12 s in the message counts the 2 s already run plus this 10.
                Assert.True(fixture.StepUntil(() => player.state == rest, 10), "not drawn in and standing within 12 s: " + player.state + " " + player.body.Position);
                Vector2 stood = player.body.Position;
                fixture.StepUntil(() => false, 1);
                // Standing means the same state and under 2 moved over a second.
                Assert.True(player.state == rest && Vector2.Distance(stood, player.body.Position) < 2, "did not stay standing: " + player.state + " " + player.body.Position);
                Assert.DoesNotContain(GameWorld.screens, s => s is LevelOverScreen);

                // No block, ball or key starts inside a static piece that it collides with, or has since left the level's pieces.
                List<PhysicalBody> pieces = level.PhysicalBodies.Where(p => p.body != null && p.body.IsStatic).ToList();
                // The box around every static fixture bounds "the level" for the check below.
                float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
                foreach (Fixture piece in pieces.SelectMany(p => p.body.FixtureList))
                {
                    piece.GetAABB(out AABB box, 0);
                    left = Math.Min(left, box.LowerBound.X); top = Math.Min(top, box.LowerBound.Y);
                    right = Math.Max(right, box.UpperBound.X); bottom = Math.Max(bottom, box.UpperBound.Y);
                }
                foreach (DynamicBody moving in level.DynamicBodies.Where(b => (b is Block || b is Key) && b.body != null))
                {
                    // Where the fixture recorded the body as placed, not where it is now.
                    Vector2 placed = fixture.Placed[moving];
                    // Only pieces whose fixtures collide with the body's first fixture count, each
                    // tested at its own body's transform.
                    PhysicalBody inside = pieces.FirstOrDefault(p => p.body.FixtureList.Any(f =>
                        CollisionFilter.ShouldCollide(f, moving.body.FixtureList[0]) && f.Shape.TestPoint(ref p.body.Xf, ref placed)));
                    Assert.True(inside == null, moving.GetType().Name + " placed at " + placed + " inside " + (inside as Platform)?.collideImage + " at " + inside?.body.Position);
                    Vector2 now = moving.body.Position;
                    // Strict bounds: a body on an edge of the box counts as having left.
                    Assert.True(now.X > left && now.X < right && now.Y > top && now.Y < bottom, moving.GetType().Name + " placed at " + placed + " has left the level: " + now);
                }
            }
            finally
            {
                // the finale takes pausing away until it ends; a player never leaves it midway
                GameWorld.screens.AllowPause = true;
                // Trial mode goes back on, the default between tests.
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
                // Hold keeps walking right until past −750, or fails after 15 s.
                Assert.True(fixture.Hold(Controller.CustomWalkRight, () => player.body.Position.X > -750, 15), "the player did not walk on: " + player.body.Position);

                // Set on the door at rest and left to stand before the door is opened.
                player.body.Position = hub.World1Door.position;
                player.body.LinearVelocity = Vector2.Zero;
                Assert.True(fixture.StepUntil(() => player.state == PlayerState.Idle, 5));
                Assert.True(fixture.Hold(Controller.CustomOpenDoorAndInvert, () => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World1Hub), 15), "the house door did not lead to World 1's hallway");
            }
            finally
            {
                // Lets the hallway's loading finish whether or not the test passed.
                FinishLoading();
            }
        }

        [Fact]
        public void FromTheHallwayThePlayerEntersWorld1Level1AndItsGoalRecordsTheLevel()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                // Times are reset and saved, so the beaten record can only come from this play.
                LevelTimesManager.Reset();
                GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
                Player player = GameWorld.player;

                // World 1's hallway: the player is drawn in.
                Load(LevelTitle.World1Hub);
                Assert.True(fixture.StepUntil(() => player.CanMove(), 15), "the player is not drawn in: " + player.state);
                // Exactly one doorway in the hallway leads to World1Level1.
                Goal doorway = GameWorld.player.level.LevelObjects.OfType<Goal>().Single(g => g.nextLevel == LevelTitle.World1Level1);

                // Walk to the doorway (where the player stands depends on the level played before) and enter it.
                Keys walk = player.body.Position.X < doorway.position.X ? Controller.CustomWalkRight : Controller.CustomWalkLeft;
                Assert.True(fixture.Hold(walk, () => Math.Abs(player.body.Position.X - doorway.position.X) < 10, 15), "the player did not walk to the doorway: " + player.body.Position);
                Assert.True(fixture.StepUntil(() => player.state == PlayerState.Idle, 5));
                Assert.True(fixture.Hold(Controller.CustomOpenDoorAndInvert, () => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World1Level1), 15), "the doorway did not lead to World1Level1");

                // The loading screen adds the level, then waits for the player to go on.
                Assert.True(fixture.StepUntil(() => CurrentLevel(LevelTitle.World1Level1) != null, 20), "World1Level1 did not load");
                Assert.True(fixture.Hold(Keys.Enter, () => !GameWorld.screens.ContainsLoadingScreen() && player.CanMove(), 30), "World1Level1 did not start: " + player.state);

                // The door stands on the upper ledge; its way up, around the loops, is not walkable here (their outlines
                // are lost with the art), so the player is set on the ledge left of the door and walks to it.
                Goal goal = player.level.LevelObjects.OfType<Goal>().Single();
                player.body.Position = goal.position + new Vector2(-60, 60);
                player.body.LinearVelocity = Vector2.Zero;
                // Stops within 5 of the goal's X.
                Assert.True(fixture.Hold(Controller.CustomWalkRight, () => player.body.Position.X >= goal.position.X - 5, 10), "the player did not walk to the goal: " + player.body.Position + " " + player.state);
                Assert.True(fixture.StepUntil(() => goal.IsPlayerAtDoor(true), 5), "not at the goal: " + player.body.Position + " " + player.state);
                Assert.True(fixture.Hold(Controller.CustomOpenDoorAndInvert, () => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World1Level2), 15), "the goal did not lead on to World1Level2");
                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level1, false));
            }
            finally
            {
                FinishLoading();
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void World2Level4sPlayerWalksFromItsStartToItsGoalWhichLeadsOnToWorld2Level5()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                // World 1 won, so the way on into World 2 is not turned back to the hub
                LevelTimesManager.Reset();
                // Relies on World 1's titles running contiguously from Level1 to Level6 in the
                // enum.
                for (LevelTitle title = LevelTitle.World1Level1; title <= LevelTitle.World1Level6; title++)
                {
                    LevelManager.RecordWinLevel(title);
                }
                Player player = GameWorld.player;
                LoadStanding(LevelTitle.World2Level4);

                Goal goal = player.level.LevelObjects.OfType<Goal>().Single();
                Assert.True(fixture.Hold(Controller.CustomWalkRight, () => player.body.Position.X >= goal.position.X, 15), "the player did not walk to the goal: " + player.body.Position + " " + player.state);
                Assert.True(fixture.StepUntil(() => goal.IsPlayerAtDoor(true), 5), "not at the goal: " + player.body.Position + " " + player.state);
                Assert.True(fixture.Hold(Controller.CustomOpenDoorAndInvert, () => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World2Level5), 15), "the goal did not lead on to World2Level5");
                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.World2Level4, false));
            }
            finally
            {
                FinishLoading();
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void World1Level2IsPlayedWithKeysFromItsStartRoundTheHalfLoopToItsDoorWhichLeadsOnToWorld1Level3()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                LevelTimesManager.Reset();
                Player player = GameWorld.player;
                Level level = LoadStanding(LevelTitle.World1Level2);
                // The checks below read gravity[0], whose length is 500: beyond 499 on an axis
                // means it has fully turned to that axis.
                Vector2[] gravity = level.physicsSimulator.Gravity;
                Func<string> where = () => player.body.Position + " " + player.state + " gravity " + gravity[0];

                // Up: the block slides up out of the lower corridor and the player lands under the middle row, then walks
                // (upside down) along it past its round end.
                Assert.True(fixture.Hold(Controller.CustomRotateClockwise, () => gravity[0].Y < -499, 15), where());
                // Two seconds for the bodies to settle after each turn.
                fixture.StepUntil(() => false, 2);
                Assert.True(fixture.Hold(Controller.CustomWalkLeft, () => player.body.Position.X > 750, 15), "stopped under the middle row: " + where());
                // Right, into the half loop; up and left round it, along the upper corridor; down onto the middle row.
                Assert.True(fixture.Hold(Controller.CustomRotateCounterClockwise, () => gravity[0].X > 499, 15), where());
                fixture.StepUntil(() => false, 2);
                Assert.True(fixture.Hold(Controller.CustomRotateClockwise, () => gravity[0].Y < -499, 15), where());
                fixture.StepUntil(() => false, 2);
                Assert.True(fixture.Hold(Controller.CustomRotateClockwise, () => gravity[0].X < -499, 15), where());
                fixture.StepUntil(() => false, 2);
                Assert.True(fixture.Hold(Controller.CustomRotateClockwise, () => gravity[0].Y > 499, 15), where());
                // Y under 400 marks the middle row.
                Assert.True(fixture.StepUntil(() => player.state == PlayerState.Idle && player.body.Position.Y < 400, 5), "not on the middle row: " + where());

                Goal goal = level.LevelObjects.OfType<Goal>().Single();
                Assert.True(fixture.Hold(Controller.CustomWalkLeft, () => player.body.Position.X <= goal.position.X + 5, 15), "stopped on the middle row: " + where());
                Assert.True(fixture.StepUntil(() => goal.IsPlayerAtDoor(true), 5), "not at the door: " + where());
                Assert.True(fixture.Hold(Controller.CustomOpenDoorAndInvert, () => GameWorld.screens.OfType<LoadingScreen>().Any(l => l.levelToLoad == LevelTitle.World1Level3), 15), "the door did not lead on to World1Level3");
                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level2, false));
            }
            finally
            {
                FinishLoading();
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void InWorld4Level5TheVeilThatStopsThePhysicsWhenThePlayerFirstEntersItEndsAndThePlayerLands()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                // a new game, as after clearing the saved data: the veil stops the world only the first time, and not once World 4 is won
                LevelManager.Reset();
                LevelTimesManager.Reset();
                Player player = GameWorld.player;
                Level level = LoadStanding(LevelTitle.World4Level5);

                // turned up, the world drops the player up the tunnel into the control region under the ceiling
                Assert.True(fixture.Hold(Controller.CustomRotateClockwise, () => level.physicsSimulator.Gravity[0].Y < -499, 15), "the world did not turn up");
                Assert.True(fixture.StepUntil(() => VeilCameraOverride.IsActive, 10), "the player did not enter the veil: " + player.body.Position);
                // Where the physics stopped, for comparison with the landing.
                Vector2 stopped = player.body.Position;

                Assert.True(fixture.StepUntil(() => !VeilCameraOverride.IsActive, 30), "the veil did not end");
                Assert.True(fixture.StepUntil(() => player.state == PlayerState.Idle, 10), "the player did not land: " + player.state + " " + player.body.Position);
                // Y grows downward, so a landing on the ceiling is more than 50 above.
                Assert.True(player.body.Position.Y < stopped.Y - 50, "the player did not fall on to the ceiling: " + stopped + " " + player.body.Position);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void InWorld4Level5TheTriggerRegionSwapsTheBallOntoTheRightPartsWhoseTunnelLeadsItOntoTheButtonThatUnlocksTheDoor()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                Level level = LoadStanding(LevelTitle.World4Level5);
                Goal goal = level.LevelObjects.OfType<Goal>().Single();
                DeathBall ball = level.DynamicBodies.OfType<DeathBall>().Single();
                // The door starts shut until the ball presses the button.
                Assert.False(goal.IsOpen);

                // turned down, the world sends the ball along the ceiling through the region that swaps it onto the right parts
                Assert.True(fixture.Hold(Controller.CustomRotateCounterClockwise, () => level.physicsSimulator.Gravity[0].Y > 499, 15), "the world did not turn down");
                Assert.True(fixture.StepUntil(() => goal.IsOpen, 10), "the ball did not press the button: " + ball.body.Position);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void AChainHungBetweenTwoHooksHangsFromBothItsEnds()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                // World3Level3's lower scenery chain runs from its first hook down and over to its second, at (40, 290)
                Level level = Load(LevelTitle.World3Level3);
                // The lower chain is told apart by its exact layer depth.
                Chain chain = level.LevelObjects.OfType<Chain>().Single(c => c.LayerDepth == 0.921f);
                fixture.StepUntil(() => false, 2);
                Body last = chain.links[chain.links.Length - 1].Body;
                // The last link's end: its local (0, −12.5) turned by the link's rotation.
                Vector2 end = last.Position + Vector2.Transform(new Vector2(0, -12.5f), Matrix.CreateRotationZ(last.Rotation));
                // Within 3 of the second hook at (40, 290).
                Assert.True(Vector2.Distance(end, new Vector2(40, 290)) < 3, "the chain's last link ends at " + end);
            }
            finally
            {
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
                // Enter toggles each step, giving a fresh press every other step, until no loading
                // screen is left.
                StandInPad.HeldKeys.SymmetricExceptWith(new[] { Keys.Enter });
                return !GameWorld.screens.ContainsLoadingScreen();
            }, 40);
            // No key stays held for the next test.
            StandInPad.HeldKeys.Clear();
        }
    }
}
