/*
 * Drives the shared running game through its pause menu as a player would: InPausedPuzzle brings
 * World1Level2 up, closes menus left open, pauses and runs the test body, while Choose, Select and
 * SelectEntry find entries through MenuOf and reach them with key presses on StandInPad. Until
 * steps the game until a screen is on top, failing with the list of screens. Tests leave the game
 * wherever they end, so each one starts by bringing the puzzle back, and the window size and tilt
 * settings they change are put back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TheBridge.Audio;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;
using TheBridge.Menus;
using TheBridge.Menus.MenuDelegates;
using TheBridge.Screens;
using TheBridge.Storage;
using Xunit;

namespace TheBridge.Tests
{
    /// <summary>
    /// The pause menu of a running level and everything reached from it, chosen with the keyboard as a player would.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        private const LevelTitle Puzzle = LevelTitle.World1Level2;

        private readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Read fresh on each use, so an assert sees what the last change wrote to disk.
        /// </summary>
        private static string SettingsFile
        {
            get { return File.ReadAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "settingssave.sav")); }
        }

        [Fact]
        public void PausingARunningLevelShowsThePauseMenuAndResumeOrEscapeGoesBackToThePuzzle()
        {
            InPausedPuzzle(() =>
            {
                // The pause menu must list exactly these seven entries, in this order, in the
                // current language's text.
                Assert.Equal(new[] { Phrase.Resume, Phrase.ResetPuzzle, Phrase.Achievements, Phrase.Options, Phrase.Credits, Phrase.ReturnToHallway, Phrase.SaveAndExit }.Select(p => p.GetString()),
                    MenuOf(GameFixture.Top).Select(e => e.Text));
                Assert.True(GameWorld.screens.IsPaused);

                Choose(Phrase.Resume);
                Until(() => GameFixture.Top is World1Level2 && !GameWorld.screens.IsPaused, 5);

                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseScreen, 5);
                Press(Keys.Escape);
                Until(() => GameFixture.Top is World1Level2 && !GameWorld.screens.IsPaused, 5);
            }, true);
        }

        [Fact]
        public void RestartAfterVerifyingPutsThePlayerBackAtTheStartAndNoSendsBackToThePauseMenu()
        {
            InPausedPuzzle(() =>
            {
                // The test starts paused, so Escape first unpauses; holding D moves the player
                // more than 100 units from where the level put them, and a reset that works brings
                // them back within 50.
                Press(Keys.Escape);
                Until(() => GameFixture.Top is World1Level2 && !GameWorld.screens.IsPaused, 5);
                Vector2 start = GameWorld.player.body.Position;
                StandInPad.HeldKeys.Add(Keys.D);
                Until(() => Vector2.Distance(GameWorld.player.body.Position, start) > 100, 10);
                StandInPad.HeldKeys.Remove(Keys.D);
                Pause();

                Choose(Phrase.ResetPuzzle);
                Until(() => GameFixture.Top is VerifyResetScreen, 5);
                // ReturnToMenu is the "no" answer and must go back to the pause menu without
                // resetting.
                Choose(Phrase.ReturnToMenu);
                Until(() => GameFixture.Top is PauseScreen, 5);

                Choose(Phrase.ResetPuzzle);
                Until(() => GameFixture.Top is VerifyResetScreen, 5);
                Choose(Phrase.VerifyRestartYes);
                Until(() => GameFixture.Top is RestartingScreen, 5);
                Until(() => GameFixture.Top is World1Level2 && !GameWorld.screens.IsPaused, 15);
                Assert.True(Vector2.Distance(GameWorld.player.body.Position, start) < 50, "player at " + GameWorld.player.body.Position + ", start " + start);
            }, true);
        }

        [Fact]
        public void ReturnToHallwayAfterVerifyingLoadsTheWorldsHallway()
        {
            InPausedPuzzle(() =>
            {
                Choose(Phrase.ReturnToHallway);
                Until(() => GameFixture.Top is VerifyReturnToHallwayScreen, 5);
                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseScreen, 5);

                Choose(Phrase.ReturnToHallway);
                Until(() => GameFixture.Top is VerifyReturnToHallwayScreen, 5);
                Choose(Phrase.VerifyReturnToHallwayYes);
                // The level on top must be World1Hub and running; loading it at the tests' slow
                // frames takes a while, hence the 40 seconds.
                Until(() => GameFixture.Top is Level level && level.levelTitle == LevelTitle.World1Hub && !GameWorld.screens.IsPaused, 40);
            }, true);
        }

        [Fact]
        public void OptionsChangeTheVolumesAndLanguageSaveThemAndGoBackToThePauseMenu()
        {
            InPausedPuzzle(() =>
            {
                Choose(Phrase.Options);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);

                float music = GameWorld.audioManager.MusicVolume, sound = GameWorld.audioManager.SoundVolume;
                Select(Phrase.MusicVolume);
                // Each volume moves one 0.1 step away from its nearer end (down with A above 0.5,
                // up with D otherwise), so the change can't be cut off at 0 or 1. The file stores
                // ten times the volume, rounded: 0.7 is written as "Music Volume: 7;".
                Press(music > 0.5f ? Keys.A : Keys.D);
                Assert.Equal(music + (music > 0.5f ? -0.1f : 0.1f), GameWorld.audioManager.MusicVolume, 3);
                Assert.Contains("Music Volume: " + (int)Math.Round(GameWorld.audioManager.MusicVolume * 10) + ";", SettingsFile);
                Select(Phrase.SoundVolume);
                Press(sound > 0.5f ? Keys.A : Keys.D);
                Assert.Equal(sound + (sound > 0.5f ? -0.1f : 0.1f), GameWorld.audioManager.SoundVolume, 3);
                Assert.Contains("Sound Volume: " + (int)Math.Round(GameWorld.audioManager.SoundVolume * 10) + ";", SettingsFile);

                // Other languages have no strings file here: their text reads in English.
                string resume = Phrase.Resume.GetString();
                // D moves the language index from English to 1, whose name the entry shows and the
                // file records as Spanish; A then goes back to English.
                MenuEntry language = MenuOf(GameFixture.Top).OfType<LanguageControlMenuEntry>().Single();
                SelectEntry(language);
                Press(Keys.D);
                Assert.Equal(1, StringManager.CurrentLanguageIndex);
                Assert.Equal(StringManager.Languages[1], language.Text);
                Assert.Contains("Language: Spanish", SettingsFile);
                Assert.Equal(resume, Phrase.Resume.GetString());
                Press(Keys.A);
                Assert.Equal(StringManager.English, StringManager.CurrentLanguageIndex);
                Assert.Contains("Language: English", SettingsFile);

                // Both ways out of the options, Escape and GoBack, must land on the pause menu.
                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseScreen, 5);
                Choose(Phrase.Options);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);
                Choose(Phrase.GoBack);
                Until(() => GameFixture.Top is PauseScreen, 5);
            });
        }

        [Fact]
        public void ControllerInfoAndDisplaySettingsOpenFromTheOptionsAndGoBackToThem()
        {
            InPausedPuzzle(() =>
            {
                Choose(Phrase.Options);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);
                Choose(Phrase.Controls);
                Until(() => GameFixture.Top is ControllerInfoScreen, 5);
                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);

                Choose(Phrase.DisplaySettings);
                Until(() => GameFixture.Top is GraphicsAdjustmentScreen, 5);
                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);
            });
        }

        [Fact]
        public void AChosenWindowSizeResizesTheBackBuffer()
        {
            InPausedPuzzle(() =>
            {
                Choose(Phrase.Options);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);
                Choose(Phrase.DisplaySettings);
                Until(() => GameFixture.Top is GraphicsAdjustmentScreen, 5);
                int width = GameWorld.graphicsManager.PreferredBackBufferWidth;
                // The first resolution entry, written "width x height", whose width differs from
                // the current one, so choosing it must change the back buffer; "1024 x 768" would
                // parse to Point(1024, 768).
                MenuEntry other = MenuOf(GameFixture.Top).First(e => e.Text.Contains(" x ") && !e.Text.StartsWith(width + " x "));
                Point size = new Point(int.Parse(other.Text.Split(" x ")[0]), int.Parse(other.Text.Split(" x ")[1]));
                try
                {
                    Choose(other.Text);
                    fixture.Step();
                    Assert.Equal(size, new Point(GameWorld.graphics.PresentationParameters.BackBufferWidth, GameWorld.graphics.PresentationParameters.BackBufferHeight));
                    Choose(Phrase.GoBack);
                    Until(() => GameFixture.Top is PauseOptionsScreen, 5);
                }
                finally
                {
                    // Whatever the outcome, NextWindowResizeDelegateAllowedRun is reset to 0 and
                    // the window set back to 1280 × 720 for the tests that follow.
                    WindowResizeDelegate.NextWindowResizeDelegateAllowedRun = 0;
                    new WindowResizeDelegate(false, 1280, 720).Run();
                }
            });
        }

        [Fact]
        public void RumbleAndTiltTogglesStepThroughTheirSettings()
        {
            // The delegates are run directly, with no level or menu needed. Each toggle flips
            // rumble, the entry's text after Update ends with On or Off to match and the settings
            // file records it; the second toggle restores the starting value.
            bool rumble = Controller.EnableRumbling;
            var rumbleEntry = new RumbleControlMenuEntry(Vector2.Zero);
            new ToggleRumbleDelegate().Run();
            rumbleEntry.Update(false);
            Assert.Equal(!rumble, Controller.EnableRumbling);
            Assert.EndsWith((rumble ? Phrase.Off : Phrase.On).GetString(), rumbleEntry.Text);
            Assert.Contains("Controller Rumble: " + (rumble ? "Off" : "On"), SettingsFile);
            new ToggleRumbleDelegate().Run();
            Assert.Equal(rumble, Controller.EnableRumbling);

            // From off and not inverted, toggling with true steps off → on → on inverted → off;
            // toggling with false from off goes straight to on inverted, the other way round the
            // cycle, and the last toggle returns tilt to off.
            Controller.EnableTilt = false;
            Controller.InvertTilt = false;
            var tiltEntry = new TiltControlMenuEntry(Vector2.Zero);
            new ToggleTiltDelegate(true).Run();
            Assert.True(Controller.EnableTilt && !Controller.InvertTilt);
            new ToggleTiltDelegate(true).Run();
            Assert.True(Controller.EnableTilt && Controller.InvertTilt);
            tiltEntry.Update(false);
            Assert.EndsWith(Phrase.TiltInversion.GetString(), tiltEntry.Text);
            new ToggleTiltDelegate(true).Run();
            Assert.False(Controller.EnableTilt);
            new ToggleTiltDelegate(false).Run();
            Assert.True(Controller.EnableTilt && Controller.InvertTilt);
            new ToggleTiltDelegate(true).Run();
        }

        [Fact]
        public void AwardsAndCreditsOpenFromThePauseMenuAndGoBackToIt()
        {
            InPausedPuzzle(() =>
            {
                Choose(Phrase.Achievements);
                Until(() => GameFixture.Top is AwardsScreen, 5);
                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseScreen, 5);

                Choose(Phrase.Credits);
                Until(() => GameFixture.Top is CreditsScreen, 5);
                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseScreen, 5);
            });
        }

        [Fact]
        public void ClearingDataAfterVerifyingErasesTheSavedProgressAndStartsAgain()
        {
            InPausedPuzzle(() =>
            {
                // A recorded start and end time mark World1Level1 beaten, and writing
                // LevelTimesManager's text to the save puts that progress on disk for clearing to
                // erase.
                LevelTimesManager.SetStartTimeAsNow(LevelTitle.World1Level1, false);
                LevelTimesManager.SetEndTimeAsNow(LevelTitle.World1Level1, false);
                GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
                Assert.True(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level1, false));

                Choose(Phrase.Options);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);
                Choose(Phrase.ClearSavedGameData);
                Until(() => GameFixture.Top is VerifyClearDataScreen, 5);
                Press(Keys.Escape);
                Until(() => GameFixture.Top is PauseOptionsScreen, 5);

                Choose(Phrase.ClearSavedGameData);
                Until(() => GameFixture.Top is VerifyClearDataScreen, 5);
                Choose(Phrase.VerifyClearDataYes);
                // Clearing sends the game back to the StartScreen; with no key held it then moves
                // on to the hub, where the next test's InPausedPuzzle will find it and load the
                // puzzle again.
                Until(() => GameFixture.Top is StartScreen, 10);
                Assert.False(LevelTimesManager.HasBeatenLevel(LevelTitle.World1Level1, false));
                // Trailing whitespace in the file is dropped before comparing it with
                // LevelTimesManager.ToString().
                Assert.Equal(LevelTimesManager.ToString(), File.ReadAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "thebridgesave.sav")).TrimEnd());
                Until(() => GameFixture.Top is HubWorld, 30);
            });
        }

        [Fact]
        public void ExitAfterVerifyingAsksTheGameToEnd()
        {
            InPausedPuzzle(() =>
            {
                Choose(Phrase.SaveAndExit);
                Until(() => GameFixture.Top is VerifyExitScreen, 5);
                Choose(Phrase.ReturnToMenu);
                Until(() => GameFixture.Top is PauseScreen, 5);

                Choose(Phrase.SaveAndExit);
                Until(() => GameFixture.Top is VerifyExitScreen, 5);
                // Yes is only selected here: the Enter that confirms it is held inside
                // WithoutEnding, so the game's exit request is taken back and its Exiting handler
                // stays off. IsExiting is read before the request is cleared, and HasExitedGame
                // must stay false so the shared game can go on.
                Select(Phrase.VerifyQuitYes);
                fixture.WithoutEnding(() =>
                {
                    StandInPad.HeldKeys.Add(Keys.Enter);
                    fixture.Step();
                    StandInPad.HeldKeys.Remove(Keys.Enter);
                    Assert.True(fixture.IsExiting);
                });
                Assert.False(GameWorld.HasExitedGame);
            });
        }

        #region Playing

        /// <summary>
        /// Brings the game to the puzzle level (loading it if it isn't running), pauses it and runs the body; leaves no keys held.
        /// The pause menu offers restart, and asks before leaving, only once the level's opening camera move is over.
        /// </summary>
        private void InPausedPuzzle(Action body, bool afterOpeningCameraMove = false)
        {
            // Trial mode is off while the level is reached and the body runs, and set back to true
            // afterwards.
            Guide.SimulateTrialMode = false;
            try
            {
                // The puzzle is loaded only when it isn't both the player's level and the bottom
                // screen, as after a test that ended in the hub.
                if (!(GameWorld.player.level is World1Level2) || !(GameWorld.screens[0] is World1Level2))
                {
                    // A player reaches a puzzle once the start screen has gone.
                    Until(() => StartScreen.HasStartedGame && !GameWorld.screens.Exists(s => s is StartScreen), 40);
                    LevelManager.SwitchToLevel(Puzzle);
                    // The puzzle's loading screen waits for the player to press select.
                    Until(() =>
                    {
                        // SymmetricExceptWith toggles Enter each step, held one frame and released
                        // the next, so every other frame is a fresh press until the puzzle is on
                        // top.
                        StandInPad.HeldKeys.SymmetricExceptWith(new[] { Keys.Enter });
                        return GameFixture.Top is World1Level2;
                    }, 40);
                    StandInPad.HeldKeys.Clear();
                }
                // Menus left open are closed as a player would.
                Until(() =>
                {
                    // Escape is pressed only at a pause screen not already fading out, so a screen
                    // that is closing gets no second press.
                    if (GameFixture.Top.IsPauseScreen && !GameFixture.Top.FadingOut)
                    {
                        Press(Keys.Escape);
                    }
                    return !GameWorld.screens.ContainsPauseScreen();
                }, 15);
                // With afterOpeningCameraMove, the wait also lasts through the level's running
                // cinematics.
                Until(() => GameFixture.Top is World1Level2 && !GameWorld.screens.IsPaused && !(afterOpeningCameraMove && GameWorld.screens.ContainsLevelWithCinematicsRunning()), 30);
                Pause();
                body();
            }
            finally
            {
                StandInPad.HeldKeys.Clear();
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// Steps the game until the condition holds, failing with the screens on the stack if it doesn't within the given seconds.
        /// </summary>
        private void Until(Func<bool> condition, double seconds, string message = "")
        {
            // The failure message lists every screen from bottom to top, marking those fading out,
            // and the pause state.
            Assert.True(fixture.StepUntil(condition, seconds), message + " screens: " + string.Join(",", GameWorld.screens.ConvertAll(s => s.GetType().Name + (s.FadingOut ? "(fading)" : ""))) + " paused=" + GameWorld.screens.IsPaused);
        }

        private void Pause()
        {
            // Escape is pressed only once the previous fade is done, and the pause counts as open
            // when the PauseScreen is on top and GetDarkness reads 255.
            Until(() => Mathematics.GaussianSmoothing.IsDone(), 5);
            Press(Keys.Escape);
            Until(() => GameFixture.Top is PauseScreen && Mathematics.GaussianSmoothing.GetDarkness() == 255, 5);
        }

        private void Press(Keys key)
        {
            // Held for one frame and released for the next, so two Presses in a row are seen as
            // two presses rather than one long hold.
            StandInPad.HeldKeys.Add(key);
            fixture.Step();
            StandInPad.HeldKeys.Remove(key);
            fixture.Step();
        }

        private void Choose(Phrase phrase)
        {
            Choose(phrase.GetString());
        }

        /// <summary>
        /// Moves the selection of the menu on top to the entry with the text and presses select.
        /// </summary>
        private void Choose(string text)
        {
            // Matched by prefix because some entries add to their label, as the rumble entry ends
            // with On or Off.
            SelectEntry(MenuOf(GameFixture.Top).First(e => e.Text.StartsWith(text)));
            Press(Keys.Enter);
        }

        private void Select(Phrase phrase)
        {
            SelectEntry(MenuOf(GameFixture.Top).First(e => e.Text.StartsWith(phrase.GetString())));
        }

        /// <summary>
        /// Moves the selection with the arrow keys (left/right between entries side by side) until the entry is selected.
        /// </summary>
        private void SelectEntry(MenuEntry entry)
        {
            Menu menu = MenuOf(GameFixture.Top);
            // Waits until the menu on top is still this one and its screen isn't fading out, so
            // the presses below reach it.
            Until(() => MenuOf(GameFixture.Top) == menu && GameFixture.Top.FadingOut == false, 5);
            for (int moves = 0; menu[menu.CurrentSelected] != entry; moves++)
            {
                Assert.True(moves < 20, "cannot reach " + entry.Text);
                MenuEntry selected = menu[menu.CurrentSelected];
                int target = menu.IndexOf(entry);
                // Entries on the same row are reached with A and D by index order, others with
                // Down and Up by height; twenty moves without reaching the entry fail the test.
                if (entry.position.Y == selected.position.Y)
                {
                    Press(target > menu.CurrentSelected ? Keys.D : Keys.A);
                }
                else
                {
                    Press(entry.position.Y > selected.position.Y ? Keys.Down : Keys.Up);
                }
            }
        }

        private static Menu MenuOf(GameScreen screen)
        {
            // Walks from the screen's own class up through its base classes and returns the first
            // field found that holds a Menu, looking only at fields declared at each level; a
            // screen with none throws InvalidOperationException.
            for (Type type = screen.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Menu).IsAssignableFrom(field.FieldType))
                    {
                        return (Menu)field.GetValue(screen);
                    }
                }
            }
            throw new InvalidOperationException(screen + " has no menu");
        }

        #endregion Playing
    }
}
