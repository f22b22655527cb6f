/*
 * Drives the game through a shared GameFixture, holding keys in StandInPad.HeldKeys and stepping
 * frames, to check that holding Space rewinds the clock, the player and the moving bodies. Play
 * puts each test into its level and lets it settle before the test body runs, then releases every
 * key afterwards. The first three tests record or watch positions and GameClock.BacktrackNow while
 * moving and rewinding. The last test calls the state managers' Push and PopAndSet directly with
 * hand-set clock values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TheBridge.Clock;
using TheBridge.Effects;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Screens;
using Xunit;

namespace TheBridge.Tests
{
    /// <summary>
    /// Holding the rewind key (Space) runs time backwards: the clock, the player and the moving bodies.
    /// </summary>
    [Collection("Game")]
    public class RewindTests
    {
        // The state managers skip a state that is within 2 px of the last one on each axis.
        private const float Tolerance = 3f;

        /// <summary>
        /// Tests in the "Game" collection share this fixture, so one test's level, clock and bodies
        /// carry over into the next; the finally blocks restore what each test changes.
        /// </summary>
        private readonly GameFixture fixture;

        public RewindTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void HoldingSpaceRunsThePlayerAndAFallingBlockBackAlongTheirPathsAndLettingGoGoesOnFromThere()
        {
            Play(LevelTitle.World1Level2, level =>
            {
                // Lifted, the block falls back into its slot while the player walks.
                Block block = level.DynamicBodies.OfType<Block>().First();
                block.body.Position -= new Vector2(0, 120);
                Vector2 playerStart = GameWorld.player.body.Position;

                // One entry per forward step: the clock value after the step and where the player
                // and the block were at that moment, used later as the expected path.
                var past = new List<(long Time, Vector2 Player, Vector2 Block)>();
                StandInPad.HeldKeys.Add(Keys.D);
                for (int i = 0; i < 45; i++)
                {
                    fixture.Step();
                    past.Add((GameClock.BacktrackNow, GameWorld.player.body.Position, block.body.Position));
                }
                StandInPad.HeldKeys.Remove(Keys.D);
                // The walk must cover more than 50 px and the fall more than 30 px, so a rewind
                // that did nothing could not pass within the 3 px tolerance.
                Assert.True(past[^1].Player.X - playerStart.X > 50);
                Assert.True(past[^1].Block.Y - past[0].Block.Y > 30);

                StandInPad.HeldKeys.Add(Keys.Space);
                int compared = 0;
                for (int i = 0; i < 45; i++)
                {
                    fixture.Step();
                    Assert.True(TimeBacktracker.IsActive());
                    // This finds the newest recorded state whose time is not after the rewound
                    // clock. For example, with entries at 10, 20 and 30 and the clock at 25, the
                    // entry at 20 is chosen. A result of -1 means the clock is already before the
                    // first record, so there is nothing to compare against.
                    int at = past.FindLastIndex(state => state.Time <= GameClock.BacktrackNow);
                    if (at >= 0)
                    {
                        Assert.InRange(Vector2.Distance(GameWorld.player.body.Position, past[at].Player), 0, Tolerance);
                        Assert.InRange(Vector2.Distance(block.body.Position, past[at].Block), 0, Tolerance);
                        compared++;
                    }
                }
                // Rewind speeds up, so only some of the steps land inside the recorded span; more
                // than 10 comparisons shows the path was actually followed.
                Assert.True(compared > 10);
                // After 45 steps back against 45 steps forward, the speed-up carries the clock
                // before the first record, and the player should be back at the start.
                Assert.True(GameClock.BacktrackNow < past[0].Time);
                Assert.InRange(Vector2.Distance(GameWorld.player.body.Position, playerStart), 0, Tolerance);

                StandInPad.HeldKeys.Remove(Keys.Space);
                // Backtracking must end within five units of StepUntil's limit once Space is
                // released.
                Assert.True(fixture.StepUntil(() => !TimeBacktracker.IsActive(), 5));
                long stoppedAt = GameClock.BacktrackNow;
                Vector2 playerThen = GameWorld.player.body.Position;
                StandInPad.HeldKeys.Add(Keys.D);
                for (int i = 0; i < 30; i++)
                {
                    fixture.Step();
                }
                // Play's two seconds are 20,000,000 clock units, so 166667 is about one sixtieth
                // of a second. Thirty steps should therefore move the clock forward by 25 to 35 of
                // those frames, which shows the clock runs forward again from where the rewind
                // stopped.
                Assert.InRange(GameClock.BacktrackNow - stoppedAt, 25 * 166667L, 35 * 166667L);
                Assert.InRange(GameWorld.player.body.Position.X - playerThen.X, 30, 400);
            });
        }

        [Fact]
        public void AfterDyingRewindingBringsThePlayerBackAlive()
        {
            Play(LevelTitle.World1Level1, level =>
            {
                StandInPad.HeldKeys.Add(Keys.D);
                for (int i = 0; i < 20; i++)
                {
                    fixture.Step();
                }
                StandInPad.HeldKeys.Remove(Keys.D);
                // The player is killed directly instead of being walked into a hazard, and the
                // test waits for the level-over screen.
                GameWorld.player.Kill(true);
                Assert.True(fixture.StepUntil(() => GameFixture.Top is LevelOverScreen, 10));

                // Space is held until the player leaves the Dying state. The next line then waits
                // until rewinding has ended and the level-over screen is gone, which shows the
                // game resumes rather than staying on that screen.
                Assert.True(fixture.Hold(Keys.Space, () => GameWorld.player.state != PlayerState.Dying, 10));
                Assert.True(fixture.StepUntil(() => !TimeBacktracker.IsActive() && !GameWorld.screens.OfType<LevelOverScreen>().Any(), 10));

                Vector2 revived = GameWorld.player.body.Position;
                StandInPad.HeldKeys.Add(Keys.D);
                Assert.True(fixture.StepUntil(() => GameWorld.player.body.Position.X - revived.X > 30, 5));
                Assert.NotEqual(PlayerState.Dying, GameWorld.player.state);
            });
        }

        [Fact]
        public void WhileRewindingTheClockRunsBackFasterAndFasterAndThePhysicsStandsStill()
        {
            Play(LevelTitle.World1Level2, level =>
            {
                // The body is placed far off at -5000 and ignores gravity, so only its velocity
                // moves it and it touches nothing else in the level.
                Body loose = BodyFactory.CreateBody(level.physicsSimulator, new Vector2(-5000, 0), GravityPlane.Normal);
                loose.BodyType = BodyType.Dynamic;
                FixtureFactory.CreateRectangle(10, 10, 1, Vector2.Zero, loose, null);
                loose.IgnoreGravity = true;
                loose.LinearVelocity = new Vector2(100, 0);
                try
                {
                    fixture.Step();
                    Assert.True(loose.Position.X > -5000);

                    StandInPad.HeldKeys.Add(Keys.Space);
                    // Rewinding may start a step after the key is pressed, so the test waits for
                    // it before taking the held position and clock.
                    Assert.True(fixture.StepUntil(TimeBacktracker.IsActive, 2));
                    Vector2 held = loose.Position;
                    long previous = GameClock.BacktrackNow;
                    long previousStep = 0;
                    for (int i = 0; i < 20; i++)
                    {
                        fixture.Step();
                        // Each step's backward jump in clock units must be positive and no smaller
                        // than the last, so the rewind never stalls or slows while Space is held.
                        long step = previous - GameClock.BacktrackNow;
                        Assert.True(step >= previousStep && step > 0);
                        previous = GameClock.BacktrackNow;
                        previousStep = step;
                    }
                    // By the twentieth step the clock moves back by more than one sixtieth of a
                    // second per frame, faster than real time.
                    Assert.True(previousStep > 166667);
                    // An exact equality shows the simulator does not advance this body at all
                    // during the rewind.
                    Assert.Equal(held, loose.Position);

                    StandInPad.HeldKeys.Remove(Keys.Space);
                    Assert.True(fixture.StepUntil(() => !TimeBacktracker.IsActive(), 5));
                    fixture.Step();
                    // One step after backtracking ends, the body moves again with its kept
                    // velocity.
                    Assert.True(loose.Position.X > held.X);
                }
                finally
                {
                    // Disabling the body keeps it from staying active in the simulator shared with
                    // later tests.
                    loose.Enabled = false;
                }
            });
        }

        [Fact]
        public void AStateManagerSetsBackTheLatestStateItPushedBeforeTheClock()
        {
            Play(LevelTitle.World1Level2, level =>
            {
                Block block = level.DynamicBodies.OfType<Block>().First();
                IBacktrackStateManager blockStates = block.previousStates;
                Key key = level.DynamicBodies.OfType<Key>().First();
                NegativeRegionEffect veil = new NegativeRegionEffect(false);
                VeilEffectBacktrackStateManager veilStates = new VeilEffectBacktrackStateManager(veil);
                long now = GameClock.BacktrackNow;
                Vector2 position = block.body.Position;
                try
                {
                    // The histories are emptied first so that only the five states pushed below
                    // are present.
                    blockStates.Clear();
                    key.previousStates.Clear();
                    for (int i = 1; i <= 5; i++)
                    {
                        GameClock.BacktrackNow = i * 1000000L;
                        block.body.Position = new Vector2(100 * i, 0);
                        veil.AllFactor = 1f / i;
                        blockStates.Push();
                        veilStates.Push();
                        // The key counts as picked up only in the last push, at time 5,000,000.
                        key.HasBeenPickedUp = i == 5;
                        key.previousStates.Push();
                    }

                    // rewound to the very time a state was stored at, that state is set, not the newer one just popped
                    GameClock.BacktrackNow = 4000000;
                    // The state stamped 5,000,000 is newer than the clock and is discarded. The
                    // state stamped exactly 4,000,000 is then applied: position 400 and factor
                    // 1/4.
                    blockStates.PopAndSet();
                    veilStates.PopAndSet();
                    key.previousStates.PopAndSet();
                    Assert.Equal(new Vector2(400, 0), block.body.Position);
                    Assert.Equal(1f / 4, veil.AllFactor);
                    // the key, picked up after that time and at rest since, lies where it was found
                    Assert.False(key.HasBeenPickedUp);

                    GameClock.BacktrackNow = 3500000;
                    // At 3,500,000 the state at 4,000,000 is newer and is dropped, so the state at
                    // 3,000,000 is applied: 300 and 1/3.
                    blockStates.PopAndSet();
                    veilStates.PopAndSet();
                    Assert.Equal(new Vector2(300, 0), block.body.Position);
                    Assert.Equal(1f / 3, veil.AllFactor);

                    GameClock.BacktrackNow = 1500000;
                    blockStates.PopAndSet();
                    veilStates.PopAndSet();
                    Assert.Equal(new Vector2(100, 0), block.body.Position);
                    Assert.Equal(1f, veil.AllFactor);

                    // What was popped is gone: time that runs forward again writes a new past.
                    GameClock.BacktrackNow = 2000000;
                    block.body.Position = new Vector2(-50, 0);
                    blockStates.Push();
                    GameClock.BacktrackNow = 4500000;
                    block.body.Position = Vector2.Zero;
                    blockStates.PopAndSet();
                    // The states at 2,000,000 to 5,000,000 were popped earlier, so at 4,500,000
                    // the newest remaining state is the new push at 2,000,000 with -50, not the
                    // old 400.
                    Assert.Equal(new Vector2(-50, 0), block.body.Position);
                }
                finally
                {
                    blockStates.Clear();
                    key.previousStates.Clear();
                    key.HasBeenPickedUp = false;
                    block.body.Position = position;
                    GameClock.BacktrackNow = now;
                }
            });
        }

        /// <summary>
        /// Enters the level (unless already in it), waits until the player has stood idle for two seconds of game time,
        /// then runs the body with one update per step; lets go of every key at the end.
        /// </summary>
        private void Play(LevelTitle title, Action<Level> body)
        {
            // Trial mode is off only while the test runs; the finally block turns it back on.
            Guide.SimulateTrialMode = false;
            try
            {
                Level level = CurrentLevel();
                if (level == null || level.levelTitle != title)
                {
                    // The level is switched only when a different one, or none, is current, so
                    // tests on the same level reuse it. Enter is held until the loading screen is
                    // gone.
                    LevelManager.SwitchToLevel(title);
                    Assert.True(fixture.StepUntil(() => CurrentLevel() != null && CurrentLevel().levelTitle == title, 30));
                    StandInPad.HeldKeys.Add(Keys.Enter);
                    Assert.True(fixture.StepUntil(() => !GameWorld.screens.ContainsLoadingScreen(), 20));
                    StandInPad.HeldKeys.Remove(Keys.Enter);
                    level = CurrentLevel();
                }
                // The test waits for an idle player, no rewind in progress and the level on top of
                // the screens. It then waits a further 20,000,000 clock units (two seconds) so
                // that leftover motion and history from the level start have settled.
                Assert.True(fixture.StepUntil(() => GameWorld.player.state == PlayerState.Idle && !TimeBacktracker.IsActive()
                    && GameWorld.screens.HasLevelOnTopWithRegardsToBacktrackingRules(), 20));
                long idleSince = GameClock.BacktrackNow;
                Assert.True(fixture.StepUntil(() => GameClock.BacktrackNow > idleSince + 20000000, 10));
                // Without a fixed time step, each fixture step runs one update, which the tests'
                // frame counts rely on.
                fixture.Game.IsFixedTimeStep = false;
                body(level);
            }
            finally
            {
                // Every key is released even when an assertion fails, so the next test starts with
                // no keys held.
                StandInPad.HeldKeys.Clear();
                fixture.Game.IsFixedTimeStep = true;
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// This returns the first screen that is a Level and not yet disposed, or null when there
        /// is none.
        /// </summary>
        private static Level CurrentLevel()
        {
            return GameWorld.screens.OfType<Level>().FirstOrDefault(level => !level.Disposed);
        }
    }
}
