using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TheBridge.Awards;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Screens;
using TheBridge.Storage;
using TheBridge.WispManagement;
using Xunit;

namespace TheBridge.Tests
{
    /// <summary>
    /// Progress: beaten levels, the last level played, settings and awards kept in the save files and found
    /// again by the next start; the awards' rules; the dark worlds after the win; the trial's end.
    /// </summary>
    [Collection("Game")]
    public class ProgressTests
    {
        private static readonly LevelTitle[] AllLevels =
        {
            LevelTitle.World1Level1, LevelTitle.World1Level2, LevelTitle.World1Level3, LevelTitle.World1Level4, LevelTitle.World1Level5, LevelTitle.World1Level6,
            LevelTitle.World2Level1, LevelTitle.World2Level2, LevelTitle.World2Level3, LevelTitle.World2Level4, LevelTitle.World2Level5, LevelTitle.World2Level6,
            LevelTitle.World3Level1, LevelTitle.World3Level2, LevelTitle.World3Level3, LevelTitle.World3Level4, LevelTitle.World3Level5, LevelTitle.World3Level6,
            LevelTitle.World4Level1, LevelTitle.World4Level2, LevelTitle.World4Level3, LevelTitle.World4Level4, LevelTitle.World4Level5, LevelTitle.World4Level6
        };

        private readonly GameFixture fixture;
        private readonly Xunit.Abstractions.ITestOutputHelper output;

        public ProgressTests(GameFixture fixture, Xunit.Abstractions.ITestOutputHelper output)
        {
            this.fixture = fixture;
            this.output = output;
        }

        [Fact]
        public void APlayedLevelIsBeatenWithItsTimeAfterARestartAndTheStartResumesAtItsHub()
        {
            try
            {
                ClearSave();
                Level level = Load(LevelTitle.World1Level1);
                // The level has exactly one door leading to another level; the other goals have no
                // next level.
                Goal exit = level.LevelObjects.OfType<Goal>().Single(g => g.nextLevel != LevelTitle.Null);
                EnterDoor(exit, () => CurrentLevel(exit.nextLevel) != null);

                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level1, false));
                long endTime = EndTime(LevelTitle.World1Level1);
                // The end time's digits are looked for in the save file's text, so the time must
                // have been written to disk, not only kept in memory.
                Assert.Contains(endTime.ToString(), File.ReadAllText(SaveFile("thebridgesave")));

                GameWorld.audioManager.MusicVolume = 0.3f;
                // Written before the restart so the restart reads 0.3 back from the file.
                SettingsManager.WriteFile();

                Restart();

                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level1, false));
                Assert.False(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level3, false));
                Assert.Equal(endTime, EndTime(LevelTitle.World1Level1));
                Assert.Equal(LevelTitle.World1Hub, GameWorld.player.level.levelTitle);
                Assert.Equal(0.3f, GameWorld.audioManager.MusicVolume, 3);
            }
            finally
            {
                // Volume and file are put back to 1 so later tests start from the default.
                GameWorld.audioManager.MusicVolume = 1f;
                SettingsManager.WriteFile();
                ClearSave();
                Start();
            }
        }

        [Fact]
        public void AnAwardWonByItsRuleIsAnnouncedListedAndKeptAfterARestart()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                ClearSave();
                // World 2 Level 2 finished without rotating: the next level's start earns the Refrainer, won a moment later.
                LevelManager.RecordWinLevel(LevelTitle.World2Level2);
                // Set after the win is recorded and before the end-of-level awards are checked,
                // which read it.
                Level.HasEverRotated = false;
                LevelManager.EarnEndLevelAchievements();
                // The award is not won on the spot; it is won only after some frames run.
                Assert.False(Won(AwardType.Refrainer));
                Assert.True(fixture.StepUntil(() => Won(AwardType.Refrainer), 15));

                AwardNotification notification = Notification();
                // The notification shows within five seconds of the win.
                Assert.True(fixture.StepUntil(() => !notification.Finished, 5));
                Assert.Equal(AwardType.Refrainer, notification.awardType);
                Assert.Equal(new[] { AwardType.Refrainer }, AwardManager.Awards.Where(a => a.hasWonAward).Select(a => a.awardType));

                // Won once: finishing the level again without rotating earns nothing new.
                Assert.True(fixture.StepUntil(() => notification.Finished, 10));
                // A second win of an award already won returns false.
                Assert.False(AwardManager.WinAward(AwardType.Refrainer));

                Restart();

                Assert.Equal(new[] { AwardType.Refrainer }, AwardManager.Awards.Where(a => a.hasWonAward).Select(a => a.awardType));
                Assert.Equal(Phrase.RefrainerTitle, AwardManager.Awards[(int)AwardType.Refrainer - 1].displayName);
            }
            finally
            {
                // Every test leaves trial mode on, since the tests that do not set it expect it
                // on.
                Guide.SimulateTrialMode = true;
                ClearSave();
                Start();
            }
        }

        [Fact]
        public void TheWorldAwardsFollowTheWorldsBeatenAndTheTrialWinsNone()
        {
            try
            {
                ClearSave();
                foreach (LevelTitle title in AllLevels.Take(6))
                {
                    LevelManager.RecordWinLevel(title);
                }
                LevelManager.MaintainPossibleWorldBasedAwards();
                // In trial mode no award is won, even with all of World 1 beaten.
                Assert.DoesNotContain(AwardManager.Awards, a => a.hasWonAward);

                Guide.SimulateTrialMode = false;
                // The cache is cleared after leaving trial mode, so the next check does not reuse
                // results cached while trial mode was on.
                LevelTimesManager.ClearCache();
                LevelManager.MaintainPossibleWorldBasedAwards();
                // Only World 1 is beaten, so Thinker is the only award won.
                Assert.Equal(new[] { AwardType.Thinker }, AwardManager.Awards.Where(a => a.hasWonAward).Select(a => a.awardType));

                // Visionary is won only once this flag is set, and Academic stays unwon.
                LevelManager.UnlockVisionaryAchievement = true;
                LevelManager.MaintainPossibleWorldBasedAwards();
                Assert.True(Won(AwardType.Visionary));
                Assert.True(Won(AwardType.Heretic) && Won(AwardType.Outcast) && Won(AwardType.Hermit) && Won(AwardType.Genius));
                Assert.False(Won(AwardType.Academic));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                ClearSave();
                // a new start, as the options' "clear saved data" goes on to: the game is left started, with a level
                Start();
            }
        }

        [Fact]
        public void AfterTheWinTheHypercubeTurnsTheWorldsDarkAndTheirLevelsPlayMirrored()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                ClearSave();
                foreach (LevelTitle title in AllLevels)
                {
                    LevelManager.RecordWinLevel(title);
                }
                Start();
                Assert.True(GameWorld.HasWonGame);

                // the start resumes at World 1's hallway (loading another copy under it would leave the player in one no frame updates)
                Level hallway = GameWorld.player.level;
                DarkLevelsUnlocker hypercube = hallway.LevelObjects.OfType<DarkLevelsUnlocker>().Single();
                GameWorld.player.body.Position = CubePosition(hypercube);
                // Velocity is cleared so the player stays where placed while the key is pressed.
                GameWorld.player.body.LinearVelocity = Vector2.Zero;
                Assert.True(Press(Keys.W, () => GameWorld.EnableDarkWorlds, 10));

                EnterDoor(hallway.LevelObjects.OfType<Goal>().Single(g => g.nextLevel == LevelTitle.World1Level1), () => GameWorld.screens.ContainsLoadingScreen());
                Level level = Loaded();
                Assert.Equal(LevelTitle.World1Level1, level.levelTitle);
                Assert.True(Drawer.MirrorScreen);
                Assert.Contains(level.DynamicBodies, b => b is DeathBall);
            }
            finally
            {
                GameWorld.EnableDarkWorlds = false;
                Guide.SimulateTrialMode = true;
                ClearSave();
                Start();
            }
        }

        [Fact]
        public void TheTrialEndsAtTheTrialOverHallwayWhoseDoorExitsTheGame()
        {
            try
            {
                ClearSave();
                // Levels 1, 3 and 5 are enough for World 1 to count as beaten, as the next
                // assertion requires.
                foreach (LevelTitle title in new[] { LevelTitle.World1Level1, LevelTitle.World1Level3, LevelTitle.World1Level5 })
                {
                    LevelManager.RecordWinLevel(title);
                }
                Assert.True(LevelManager.HasBeatenWorld(1, false));

                Level hallway = Load(LevelTitle.World2HubDone);
                Goal onward = hallway.LevelObjects.OfType<Goal>().Single(g => g.nextLevel != LevelTitle.Null);
                Assert.Equal(LevelTitle.TrialOverHallway, onward.nextLevel);
                EnterDoor(onward, () => CurrentLevel(LevelTitle.TrialOverHallway) != null);

                Level trialOver = Loaded();
                Assert.Equal(LevelTitle.TrialOverHallway, trialOver.levelTitle);
                // The exit is taken to be the second Goal in the level's object list, so
                // reordering its goals changes which door is used.
                Goal exit = trialOver.LevelObjects.OfType<Goal>().ElementAt(1);
                Assert.False(fixture.IsExiting);
                fixture.WithoutEnding(() =>
                {
                    GameWorld.player.body.Position = exit.position;
                    GameWorld.player.body.LinearVelocity = Vector2.Zero;
                    Assert.True(Press(Keys.W, () => fixture.IsExiting, 10));
                });
                fixture.Step();
                Assert.False(GameWorld.HasExitedGame);
            }
            finally
            {
                ClearSave();
                Start();
            }
        }

        [Fact]
        public void TheFullGameAloneLeadsPastTheTrialsEnd()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                ClearSave();
                LevelManager.SwitchToLevel(LevelTitle.TrialOverHallway);
                Level hallway = Loaded();
                // Outside trial mode, switching to the trial's end loads some other level.
                Assert.NotEqual(LevelTitle.TrialOverHallway, hallway.levelTitle);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                ClearSave();
                Start();
            }
        }

        [Fact]
        public void AfterWorld4ThePlayerGoesFromTheHouseOverTheBridgeAndTheFinaleEndsInTheWinAndTheHubsIntro()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                HubWorld hub = SleepUnderTheFinalesTree(false);
                Player player = GameWorld.player;

                // Rocking the world drops the apples, the last on the player's head; the finale ends and the hub is back at its intro.
                Assert.True(Rock(() => hub.theBridge.hasEnded), "the apple did not fall");
                Assert.True(GameWorld.HasWonGame);
                // After the win the hub goes back to its intro configuration.
                Assert.True(fixture.StepUntil(() => hub.levelTitle == LevelTitle.HubWorldConfigurationIntro, 30), "the hub is not back at its intro");
                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.HubWorldConfigurationAfterWorld4, false));
                Assert.Equal(PlayerState.Sleeping, player.state);
            }
            finally
            {
                EndFinale();
            }
        }

        [Fact]
        public void InTheDarkWorldsTheFinalesPlayerWakesUnderTheTreeAndFallsOntoTheHypercubeWhichEndsTheGameInTheCredits()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                HubWorld hub = SleepUnderTheFinalesTree(true);
                Player player = GameWorld.player;
                Vector2[] gravity = hub.physicsSimulator.Gravity;

                // The apple wakes the player, who turns the world to fall onto the hypercube over the house: each frame the world is
                // turned towards the fall that carries the player there.
                Assert.True(Rock(hub.theBridge.HasWokeUp), "not woken under the tree");
                // Single requires exactly one hypercube past X 50000; a second one there, or none,
                // fails the test.
                Vector2 cube = CubePosition(hub.LevelObjects.OfType<DarkLevelsUnlocker>().Single(c => CubePosition(c).X > 50000));
                Assert.True(fixture.StepUntil(() =>
                {
                    Vector2 velocity = player.body.LinearVelocity;
                    // The velocity the player should have, pointed at the hypercube and at least
                    // 500 long, minus the velocity they have: the change still needed. With the
                    // player at rest this is 500 straight at the cube.
                    Vector2 wanted = Vector2.Normalize(cube - player.body.Position) * System.Math.Max(velocity.Length(), 500) - velocity;
                    StandInPad.HeldKeys.Clear();
                    // Within 0.03 radians of the wanted direction no key is held, so the world
                    // stops turning once it is aimed.
                    if (RotationHelper.AngleDifference(gravity[0], wanted) > 0.03f)
                    {
                        // The sign of the 2D cross product of gravity and the wanted change tells
                        // which side of gravity that change lies on; a positive sign picks Left
                        // and a negative one Right, swapped by Seen on the mirrored screen.
                        StandInPad.HeldKeys.Add(Seen(gravity[0].X * wanted.Y - gravity[0].Y * wanted.X > 0 ? Keys.Left : Keys.Right));
                    }
                    return hub.theBridge.hasEnded;
                }, 60), "not onto the hypercube: " + player.body.Position);
                StandInPad.HeldKeys.Clear();

                Assert.True(fixture.StepUntil(() => hub.levelTitle == LevelTitle.HubWorldConfigurationIntro, 30), "the hub is not back at its intro");
                Assert.True(fixture.StepUntil(() => GameWorld.screens.Exists(s => s is CreditsScreen), 5), "no credits");
                Assert.True(GameWorld.HasWonGame);
                // The finale switches the dark worlds off again.
                Assert.False(GameWorld.EnableDarkWorlds);
                // Ending the finale in the dark worlds wins Visionary.
                Assert.True(Won(AwardType.Visionary));
            }
            finally
            {
                EndFinale();
            }
        }

        /// <summary>
        /// The full game won (in the dark worlds, their mirrored levels too), World 4's hallway exit to the hub, and the way a player
        /// takes with the keys from the house over the bridge to the crash and sleep under the finale's tree.
        /// </summary>
        private HubWorld SleepUnderTheFinalesTree(bool darkWorlds)
        {
            ClearSave();
            // Pass 0 records the normal levels; pass 1, only for the dark worlds, records them
            // again with the dark worlds on.
            for (int pass = 0; pass <= (darkWorlds ? 1 : 0); pass++)
            {
                GameWorld.EnableDarkWorlds = pass == 1;
                foreach (LevelTitle title in AllLevels)
                {
                    LevelManager.RecordWinLevel(title);
                }
            }
            // what World 4's hallway exit does
            LevelManager.SwitchToLevel(LevelTitle.HubWorldConfigurationAfterWorld4);
            HubWorld hub = (HubWorld)Loaded();
            Player player = GameWorld.player;
            Vector2[] gravity = hub.physicsSimulator.Gravity;
            // The player cannot move at first; the keys are held only once they can.
            Assert.True(fixture.StepUntil(() => player.CanMove(), 15), "not drawn in: " + player.state);

            // The basement: through its floor at the inverter, the world turned till its left wall is the floor, down
            // that wall into the veil, where turning sets the block's plane so that the block rises once the world
            // points down again; then along the passage to the warp onto the bridge.
            Assert.True(fixture.Hold(Seen(Keys.A), () => player.body.Position.X < 400, 10), "not at the inverter: " + player.body.Position);
            Assert.True(fixture.Hold(Keys.W, () => !player.body.Inverted, 5), "not inverted");
            // The world has turned until gravity points almost fully along negative X.
            Assert.True(fixture.Hold(Seen(Keys.Right), () => gravity[0].X < -499, 10), "the world did not turn");
            Assert.True(fixture.Hold(Seen(Keys.D), () => player.body.Position.Y > 1040, 10), "not down the wall: " + player.body.Position);
            // The veil's gravity, gravity[5], must point within 0.05 radians of 45 degrees.
            Assert.True(fixture.Hold(Seen(Keys.Right), () => System.Math.Abs(System.Math.Atan2(gravity[5].Y, gravity[5].X) - MathHelper.PiOver4) < 0.05, 30), "the veil's plane did not turn");
            Assert.True(fixture.Hold(Seen(Keys.D), () => player.body.Position.Y > 1100, 10), "not out of the veil: " + player.body.Position);
            // Gravity points down again, so the block in the veil rises.
            Assert.True(fixture.Hold(Seen(Keys.Right), () => gravity[0].Y > 499, 10), "the world did not turn back");
            Assert.True(fixture.Hold(Seen(Keys.D), HubWorld.IsPlayerOnTheBridge, 20), "not onto the bridge: " + player.body.Position);

            // Along the bridge to its end: the crash, the explosion, the fall under the tree and sleep.
            Assert.True(fixture.Hold(Seen(Keys.D), () => hub.theBridge.hasExploaded, 60), "no crash: " + player.body.Position);
            Assert.True(fixture.StepUntil(() => player.state == PlayerState.Sleeping, 30), "not asleep under the tree: " + player.state + " " + player.body.Position);
            return hub;
        }

        /// <summary>
        /// The key that does on the screen what the given one does: the dark worlds' mirrored screen swaps left and right.
        /// </summary>
        private static Keys Seen(Keys key)
        {
            if (!Drawer.MirrorScreen)
            {
                return key;
            }
            // A and D swap, and Left and Right swap; callers pass only these four keys.
            return key == Keys.A ? Keys.D : key == Keys.D ? Keys.A : key == Keys.Left ? Keys.Right : Keys.Left;
        }

        /// <summary>
        /// Rocks the world left and right, as a player wakes a sleeper under a tree, until the condition holds.
        /// </summary>
        private bool Rock(System.Func<bool> condition)
        {
            int frame = 0;
            bool held = fixture.StepUntil(() =>
            {
                // Thirty frames one way, then thirty the other: frames 0 to 29 hold Left, 30 to 59
                // Right, 60 to 89 Left again.
                bool left = frame++ / 30 % 2 == 0;
                // The other direction is released before this one is held, so the two are never
                // held together.
                StandInPad.HeldKeys.Remove(left ? Keys.Right : Keys.Left);
                StandInPad.HeldKeys.Add(left ? Keys.Left : Keys.Right);
                return condition();
            }, 60);
            StandInPad.HeldKeys.Clear();
            return held;
        }

        private void EndFinale()
        {
            StandInPad.HeldKeys.Clear();
            // Pausing is allowed again, as later tests expect.
            GameWorld.screens.AllowPause = true;
            GameWorld.EnableDarkWorlds = false;
            Guide.SimulateTrialMode = true;
            ClearSave();
            Start();
        }

        private static Vector2 CubePosition(DarkLevelsUnlocker hypercube)
        {
            // Reads a private field by name, so renaming it fails at run time, not at compile
            // time; the same holds for the other reflected fields here.
            return ((GameAnimation)typeof(DarkLevelsUnlocker).GetField("animation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hypercube)).Position;
        }

        private static bool Won(AwardType awardType)
        {
            // The awards list starts at index 0 while award types are taken to start at 1: type 1
            // is Awards[0].
            return AwardManager.Awards[(int)awardType - 1].hasWonAward;
        }

        private static AwardNotification Notification()
        {
            return (AwardNotification)typeof(AwardManager).GetField("notification", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        private static long EndTime(LevelTitle title)
        {
            StartAndEndTime[] times = (StartAndEndTime[])typeof(LevelTimesManager).GetField("normalLevelLookups", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The lookup table is indexed by the level's enum value.
            return times[(int)title].EndTime;
        }

        private static string SaveFile(string name)
        {
            return Path.Combine(GameSaver.persistentDataPath, name + ".sav");
        }

        private static Level CurrentLevel(LevelTitle title)
        {
            // Disposed copies are skipped, since a closed copy of the same level can still be
            // among the screens.
            return GameWorld.screens.OfType<Level>().FirstOrDefault(l => l.levelTitle == title && !l.Disposed);
        }

        /// <summary>
        /// Puts the level in the game as the loading screen does, and runs a frame of it.
        /// </summary>
        private Level Load(LevelTitle title)
        {
            Level level = fixture.Load(title);
            fixture.Step();
            return level;
        }

        /// <summary>
        /// Waits past the loading screen, pressing to continue as the player does. The loading screen lets the
        /// level start once frames come fast, so the frames are not held to the fixed time step meanwhile.
        /// </summary>
        private Level Loaded()
        {
            fixture.Game.IsFixedTimeStep = false;
            try
            {
                // Loading is done only when the player's level is live and is the top screen;
                // Enter is pressed meanwhile as the player does.
                Assert.True(Press(Keys.Enter, () => !GameWorld.screens.ContainsLoadingScreen() && GameWorld.player.level != null && !GameWorld.player.level.Disposed && GameWorld.player.level == GameFixture.Top, 30));
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave later tests running
                // without the fixed time step.
                fixture.Game.IsFixedTimeStep = true;
            }
            return GameWorld.player.level;
        }

        /// <summary>
        /// Stands the player in an open door and presses the door button until the condition holds.
        /// </summary>
        private void EnterDoor(Goal door, System.Func<bool> entered)
        {
            // The door is forced open, so the test does not depend on how the door opens in play.
            door.IsOpen = true;
            GameWorld.player.body.Position = door.position;
            GameWorld.player.body.LinearVelocity = Vector2.Zero;
            Assert.True(Press(Keys.W, entered, 20));
        }

        /// <summary>
        /// Presses and releases a key, frame after frame, until the condition holds.
        /// </summary>
        private bool Press(Keys key, System.Func<bool> condition, double seconds)
        {
            try
            {
                return fixture.StepUntil(() =>
                {
                    // A key that was held is released, otherwise it is held; each press is
                    // therefore followed by a release, giving a new press every other frame rather
                    // than one long hold.
                    if (!StandInPad.HeldKeys.Remove(key))
                    {
                        StandInPad.HeldKeys.Add(key);
                    }
                    return condition();
                }, seconds);
            }
            finally
            {
                StandInPad.HeldKeys.Remove(key);
            }
        }

        /// <summary>
        /// What a new run of the program does: fresh progress in memory, a fresh reader of the save files,
        /// the settings read, and the start screen, which reads the save and resumes at the last level's hub.
        /// </summary>
        private void Restart()
        {
            VerifyClearDataScreen.ExecuteGameRestart(false);
            LevelTimesManager.Load();
            AwardManager.Initiallize();
            WispManager.Initiallize();
            GameWorld.gameSaver = new GameSaver(GameWorld.GameTitle);
            SettingsManager.LoadSettings();
            Start();
        }

        private void Start()
        {
            GameWorld.screens.Play(new StartScreen());
            fixture.Step();
            // The start screen waits for fast frames as the loading screen does, so the fixed time
            // step is off until the game has started.
            fixture.Game.IsFixedTimeStep = false;
            try
            {
                Assert.True(fixture.StepUntil(() => StartScreen.HasStartedGame && !GameWorld.screens.OfType<StartScreen>().Any() && !GameWorld.screens.ContainsLoadingScreen(), 40));
            }
            finally
            {
                fixture.Game.IsFixedTimeStep = true;
            }
        }

        /// <summary>
        /// Clears the saved progress as the options' "clear saved data" does; every screen is closed.
        /// </summary>
        private void ClearSave()
        {
            AwardManager.ClearAllAwards();
            VerifyClearDataScreen.ExecuteGameRestart(true);
            LevelTimesManager.ClearCache();
            // A frame is run so the closing of every screen takes effect.
            fixture.Step();
        }
    }
}
