/*
 * Runs the game's move from one level to the next through static helpers and static fields that
 * every caller shares. It decides which screen a level title becomes and which title follows a
 * finished level, builds a level's chapter label, and fetches the textures a level needs.
 * SwitchToLevel first rewrites some requested titles, then flags the current Level and
 * TextOverlayScreen entries as disposed and queues a loading screen. Saving always works the same
 * way: every stored string goes through LevelTimesManager.MakeFromString, a time or award changes,
 * and LevelTimesManager.ToString is written back through GameWorld.gameSaver. An end-of-level
 * award is only queued in awardToWin; Update grants it once GameClock.DTNow passes timeToWinAward,
 * so Update must keep running after EarnEndLevelAchievements.
 */
using System;
using System.Collections.Generic;
using TheBridge.Awards;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Rendering;
using TheBridge.Screens;
using TheBridge.Storage;
using TheBridge.WispManagement;

namespace TheBridge.Levels
{
    /// <summary>
    /// Every member is static, so each field below is one process-wide value shared by menus,
    /// levels and loaders. Callers reach it as LevelManager.X from anywhere, and a value set by one
    /// screen is still in place when the next screen reads it, until Reset or a later assignment
    /// changes it. Nothing here locks, so all calls are expected to come from the same update path.
    /// </summary>
    internal static class LevelManager
    {
        /// <summary>
        /// Starts at HubWorldConfigurationIntro, and Reset sets it back to that same value. Within
        /// this class it is only ever written, by its initializer and by Reset. GetNextLevel's
        /// fallback for titles without a successor is also HubWorldConfigurationIntro, so a fresh
        /// game and an unknown finished level point to the same title.
        /// </summary>
        public static LevelTitle NextLevel = LevelTitle.HubWorldConfigurationIntro;
        /// <summary>
        /// Holds the level just won for one pass of EarnEndLevelAchievements. RecordWinLevel writes
        /// it, and EarnEndLevelAchievements compares it with specific titles and then sets it to
        /// LevelTitle.Null. As a result, a second EarnEndLevelAchievements call with no new win
        /// matches none of the award tests.
        /// </summary>
        public static LevelTitle PreviousLevelForAchievementMonitoring;
        /// <summary>
        /// RecordWinLevel writes this with the same value as the monitoring field above.
        /// EarnEndLevelAchievements never clears it, so it keeps the last won level until the next
        /// RecordWinLevel call or until Reset sets it to LevelTitle.Null.
        /// </summary>
        public static LevelTitle PreviousLevelCompleted;
        /// <summary>
        /// The only code in this class that touches this field is Reset, which sets it to
        /// LevelTitle.Null.
        /// </summary>
        public static LevelTitle PreviousLevelReset;

        /// <summary>
        /// These are one-shot request flags. When one is true, MaintainPossibleWorldBasedAwards
        /// tries to grant the matching award and then sets the flag back to false, whatever the
        /// grant returned. To ask for another attempt, set the flag again before the next
        /// MaintainPossibleWorldBasedAwards call. Reset does not clear these two flags.
        /// </summary>
        public static bool UnlockBridgeWalkerAchievement;
        public static bool UnlockVisionaryAchievement;

        /// <summary>
        /// Holds the award chosen by EarnEndLevelAchievements while it waits for its delay to pass.
        /// Null means nothing is pending. DoAwardWin grants the award and then sets this back to
        /// null. While a value is held, every EarnEndLevelAchievements call re-arms the timer
        /// below, even a call that chooses nothing new.
        /// </summary>
        static AwardType? awardToWin;
        /// <summary>
        /// The game-clock moment at which the pending award is granted. long.MaxValue means the
        /// timer is disarmed. Update tests timeToWinAward &lt; GameClock.DTNow, and no long is
        /// greater than long.MaxValue, so that test can never pass while the timer is disarmed.
        /// Both Update (after firing) and Reset put this value back.
        /// </summary>
        static long timeToWinAward = long.MaxValue;

        /// <summary>
        /// Puts the level flow back to a new game. The three previous-level fields become
        /// LevelTitle.Null and NextLevel returns to its starting title. Shared flags owned by other
        /// classes are cleared as well: won game, dark worlds, opened door, gravity inversion and
        /// its fade duration, and the veil camera override. Call this before starting a new run, so
        /// that no state from an earlier run is read by SwitchToLevel, GetChapterNumerals or the
        /// award checks.
        /// </summary>
        public static void Reset()
        {
            PreviousLevelForAchievementMonitoring = LevelTitle.Null;
            PreviousLevelCompleted = LevelTitle.Null;
            PreviousLevelReset = LevelTitle.Null;
            NextLevel = LevelTitle.HubWorldConfigurationIntro;

            GameWorld.HasWonGame = false;
            // Clearing EnableDarkWorlds here also changes what later calls read: SwitchToLevel
            // sets Drawer.MirrorScreen from it, GetChapterNumerals picks the non-M phrases, and
            // the record and token calls pass it as their mirror flag.
            GameWorld.EnableDarkWorlds = false;
            Goal.HasOpenedDoor = false;
            GravityInverterRegion.HasInverted = false;
            GravityInverterRegion.FadeOutIncreasingDuration = 0;
            VeilCameraOverride.Reset();

            // Disarms a scheduled award so Update will not grant it after the reset. awardToWin
            // itself is not cleared here.
            timeToWinAward = long.MaxValue;
        }

        /// <summary>
        /// Have to run stuff like awards, since there's no real time when the last
        /// level is finished
        /// </summary>
        public static void Update()
        {
            // The comparison is strict less-than. With timeToWinAward = T, the award fires on the
            // first Update whose DTNow is above T, not on one where DTNow equals T exactly. Update
            // does nothing else, so calling it every frame costs one comparison while no award is
            // pending.
            if (timeToWinAward < GameClock.DTNow)
            {
                // DoAwardWin grants the award, saves, and clears awardToWin. If awardToWin is
                // already null, the call does nothing, but the timer is still disarmed on the next
                // line.
                DoAwardWin();
                // The timer is disarmed right after firing so the next Update does not call
                // DoAwardWin again. Together with DoAwardWin clearing awardToWin, both halves of
                // the pending state go back to idle.
                timeToWinAward = long.MaxValue;
            }
        }

        /// <summary>
        /// Leaves the music playing for the listed level titles and fades it out for every other
        /// title. Before the fade starts, the current music volume multiplier is saved in
        /// PauseMusicVolumeBackup so it can be restored later. For the listed titles, the method
        /// returns without touching the volume or the backup.
        /// </summary>
        public static void TryFadeMusic(LevelTitle level)
        {
            // In C#, && binds tighter than ||, so "World1Level5 && !GameWorld.IsInTrialMode" is a
            // single term. World1Level5 keeps its music only outside trial mode, and the same
            // holds for World2Level5. In trial mode those two titles fall through to the fade.
            // World3Level2 and every Level6 title are not in the list, so they fade, as do hubs,
            // menus and any other title.
            if (level == LevelTitle.World1Level1 ||
                level == LevelTitle.World1Level2 ||
                level == LevelTitle.World1Level3 ||
                level == LevelTitle.World1Level4 ||
                level == LevelTitle.World1Level5 && !GameWorld.IsInTrialMode ||

                level == LevelTitle.World2Level1 ||
                level == LevelTitle.World2Level2 ||
                level == LevelTitle.World2Level3 ||
                level == LevelTitle.World2Level4 ||
                level == LevelTitle.World2Level5 && !GameWorld.IsInTrialMode ||

                level == LevelTitle.World3Level1 ||
                level == LevelTitle.World3Level3 ||
                level == LevelTitle.World3Level4 ||
                level == LevelTitle.World3Level5 ||

                level == LevelTitle.World4Level1 ||
                level == LevelTitle.World4Level2 ||
                level == LevelTitle.World4Level3 ||
                level == LevelTitle.World4Level4 ||
                level == LevelTitle.World4Level5)
            {
                // Returning here leaves both the music volume multiplier and
                // PauseMusicVolumeBackup exactly as they were.
                return;
            }

            // The multiplier is read before FadeSong is called, so the backup holds the value from
            // before this fade began. Example: with the multiplier at 0.8, FadeSong(0, 2.0f) is
            // requested and PauseMusicVolumeBackup becomes 0.8. Reading the multiplier after the
            // call could capture a value the fade has already changed.
            float previousMusicVolume = GameWorld.audioManager.MusicVolumeMultiplier;
            GameWorld.audioManager.FadeSong(0, 2.0f);
            // The backup is assigned after FadeSong runs. Any value FadeSong itself writes to
            // PauseMusicVolumeBackup is therefore replaced by the multiplier captured just before
            // the fade.
            GameWorld.audioManager.PauseMusicVolumeBackup = previousMusicVolume;
        }

        /// <summary>
        /// Rewrites some requested titles, then replaces the running level with a loader for the
        /// final title. Both redirect checks call HasBeatenWorld with mirroredMode false, so only
        /// completion of the normal world 1 counts, and dark-worlds completion is ignored. The
        /// rewritten title, not the requested one, is the one passed to the loading screen.
        /// </summary>
        public static void SwitchToLevel(LevelTitle levelTitle)
        {
            // If you start W3L1 before doing any W2L levels, W3L1 will be the next level you play now
            // despite being an unlocked level. This should fix that.
            if (LevelTitleHelper.IsWorld2Level(levelTitle) || levelTitle == LevelTitle.World2Hub ||
                levelTitle == LevelTitle.World2HubDone ||
                levelTitle == LevelTitle.HubWorldConfigurationAfterWorld2)
            {
                // Example: requesting World2Level3, World2Hub, World2HubDone or
                // HubWorldConfigurationAfterWorld2 while normal world 1 is not completed sends the
                // player to HubWorldConfigurationAfterWorld1 instead. Which titles count as world
                // 2 levels is decided by LevelTitleHelper.IsWorld2Level.
                if (!HasBeatenWorld(1, false))
                {
                    levelTitle = LevelTitle.HubWorldConfigurationAfterWorld1;
                }
            }

            // This has to come afterwards so that if trial mode is enabled it doesn't override
            // the previous check, and so if the previous check then fails for trial mode, this
            // will fix that.
            if (levelTitle == LevelTitle.TrialOverHallway && !GameWorld.IsInTrialMode)
            {
                // Outside trial mode, the trial hallway is swapped for a hub configuration:
                // HubWorldConfigurationAfterWorld2 if normal world 1 is completed,
                // HubWorldConfigurationAfterWorld1 if not. In trial mode, the TrialOverHallway
                // title passes through unchanged.
                levelTitle = HasBeatenWorld(1, false)
                    ? LevelTitle.HubWorldConfigurationAfterWorld2
                    : LevelTitle.HubWorldConfigurationAfterWorld1;
            }

            // Disables the Konami Code.
            KonamiCodeHelper.Reset();

            // Disables Two-Player mode. Additionally, this is actually a really fail-safe way to make sure the game is truly in
            // single player mode before we do anything, since this gets called on pretty much all the options you can select
            // back to the menu system.
            TwoPlayerHelper.Instance = null;

            // Mirroring follows EnableDarkWorlds as it is when SwitchToLevel runs. This method
            // does not pick up a change to the flag made after the call.
            Drawer.MirrorScreen = GameWorld.EnableDarkWorlds;

            // Screens are flagged with Disposed rather than removed from the list. The list
            // therefore keeps its length during the loop, and the index-based walk stays valid.
            // Only entries that are a Level or a TextOverlayScreen are flagged; other screens stay
            // active. The loading screen is added after this loop, so it is never flagged here.
            for (int i = 0; i < GameWorld.screens.Count; ++i)
            {
                if (GameWorld.screens[i] is Level) GameWorld.screens[i].Disposed = true;
                if (GameWorld.screens[i] is TextOverlayScreen) GameWorld.screens[i].Disposed = true;
            }
            // All sounds are stopped after the old level is flagged and before the loader is
            // queued, so no sound from the outgoing level keeps playing while the loader is up.
            GameWorld.audioManager.StopAllSounds();

            // World3Level3 is the only title that gets W3L2ExplosionScreen instead of
            // LoadingScreen. That screen is built with no title argument, unlike
            // LoadingScreen(levelTitle).
            if (levelTitle == LevelTitle.World3Level3)
            {
                // We do a bigger loading screen here
                GameWorld.screens.Add(new W3L2ExplosionScreen());
            }
            else
            {
                // We normally use a loader, because it would otherwise take way longer
                // to load all of our textures.
                GameWorld.screens.Add(new LoadingScreen(levelTitle));
            }

            // So that we don't momentarily see the player in its running animation, we reset the animation here.
            GameWorld.player.state = PlayerState.Idle;
        }

        /// <summary>
        /// Builds a new screen for the title directly, with no loader in between. Each call
        /// constructs a fresh object; nothing is cached or reused. Titles that neither the hub
        /// check nor the switch handles return null, so callers must expect a null result.
        /// </summary>
        public static GameScreen SwitchToLevelWithoutLoader(LevelTitle levelTitle)
        {
            // Any title that LevelTitleHelper.IsHubWorld accepts becomes new HubWorld(levelTitle)
            // and never reaches the switch. The World1Hub through World4HubDone cases below are
            // reached only for titles that IsHubWorld rejects.
            if (LevelTitleHelper.IsHubWorld(levelTitle))
            {
                return new HubWorld(levelTitle);
            }
            switch (levelTitle)
            {
                case LevelTitle.StartScreen:
                    // Apart from the levels and hubs, StartScreen and TrialOverHallway are the
                    // only titles this switch turns into screens.
                    return new StartScreen();
                case LevelTitle.World1Level1:
                    return new World1Level1();
                case LevelTitle.World1Level2:
                    return new World1Level2();
                case LevelTitle.World1Level3:
                    return new World1Level3();
                case LevelTitle.World1Level4:
                    return new World1Level4();
                case LevelTitle.World1Level5:
                    return new World1Level5();
                case LevelTitle.World1Level6:
                    return new World1Level6();
                case LevelTitle.World2Level1:
                    return new World2Level1();
                case LevelTitle.World2Level2:
                    return new World2Level2();
                case LevelTitle.World2Level3:
                    return new World2Level3();
                case LevelTitle.World2Level4:
                    return new World2Level4();
                case LevelTitle.World2Level5:
                    return new World2Level5();
                case LevelTitle.World2Level6:
                    return new World2Level6();
                case LevelTitle.World3Level1:
                    return new World3Level1();
                case LevelTitle.World3Level2:
                    return new World3Level2();
                case LevelTitle.World3Level3:
                    return new World3Level3();
                case LevelTitle.World3Level4:
                    return new World3Level4();
                case LevelTitle.World3Level5:
                    return new World3Level5();
                case LevelTitle.World3Level6:
                    return new World3Level6();
                case LevelTitle.World4Level1:
                    return new World4Level1();
                case LevelTitle.World4Level2:
                    return new World4Level2();
                case LevelTitle.World4Level3:
                    return new World4Level3();
                case LevelTitle.World4Level4:
                    return new World4Level4();
                case LevelTitle.World4Level5:
                    return new World4Level5();
                case LevelTitle.World4Level6:
                    return new World4Level6();
                // Each Done title builds the same hub type as its plain title, only with true
                // instead of false. World1Hub gives new World1Hub(false), and World1HubDone gives
                // new World1Hub(true).
                case LevelTitle.World1Hub:
                    return new World1Hub(false);
                case LevelTitle.World1HubDone:
                    return new World1Hub(true);
                case LevelTitle.World2Hub:
                    return new World2Hub(false);
                case LevelTitle.World2HubDone:
                    return new World2Hub(true);
                case LevelTitle.World3Hub:
                    return new World3Hub(false);
                case LevelTitle.World3HubDone:
                    return new World3Hub(true);
                case LevelTitle.World4Hub:
                    return new World4Hub(false);
                case LevelTitle.World4HubDone:
                    return new World4Hub(true);
                case LevelTitle.TrialOverHallway:
                    return new TrialOverHallway();
                default:
                    // This is reached by any title not listed above and not accepted by
                    // IsHubWorld, for example BeforeStartScreen or LevelTitle.Null. Callers
                    // receive null for such titles.
                    return null;
            }
        }

        /// <summary>
        /// Maps a finished level to the title that follows it. Worlds 3 and 4 step through their
        /// six levels by name and end at their Done hub. Worlds 1 and 2 also go from level 6 to
        /// their Done hub. For their levels 1 to 5, however, they return a raw integer cast to
        /// LevelTitle, chosen either by trial mode or by a trial token.
        /// </summary>
        public static LevelTitle GetNextLevel(LevelTitle currentLevel)
        {
            switch (currentLevel)
            {
                case LevelTitle.World1Level1:
                    // Levels 1, 3 and 5 choose by trial mode. World1Level1 gives (LevelTitle)6 in
                    // trial mode and (LevelTitle)5 otherwise; World1Level3 gives 8 or 7;
                    // World1Level5 gives 10 or 9. In each pair the values differ by one, and trial
                    // mode takes the higher.
                    return (LevelTitle)(GameWorld.IsInTrialMode ? 6 : 5);
                case LevelTitle.World1Level2:
                    // Levels 2 and 4 choose by the trial token of the level after them.
                    // World1Level2 gives (LevelTitle)7 when GetTrialToken(World1Level3, false) is
                    // true and 6 when it is false. The second argument is always false here, so
                    // only the normal token is read. RecordWinLevel resets these same normal-mode
                    // tokens.
                    return (LevelTitle)(LevelTimesManager.GetTrialToken(LevelTitle.World1Level3, false)
                        ? 7
                        : 6);
                case LevelTitle.World1Level3:
                    return (LevelTitle)(GameWorld.IsInTrialMode ? 8 : 7);
                case LevelTitle.World1Level4:
                    // World1Level4 follows the same rule using World1Level5's token: 9 when the
                    // token is present, 8 when it is not.
                    return (LevelTitle)(LevelTimesManager.GetTrialToken(LevelTitle.World1Level5, false)
                        ? 9
                        : 8);
                case LevelTitle.World1Level5:
                    return (LevelTitle)(GameWorld.IsInTrialMode ? 10 : 9);
                case LevelTitle.World1Level6:
                    return LevelTitle.World1HubDone;
                case LevelTitle.World2Level1:
                    // World 2 repeats world 1's pattern using values 14 to 19. World2Level1 gives
                    // 15 in trial mode and 14 otherwise. World2Level2 gives 16 or 15 depending on
                    // World2Level3's token, and the pattern continues up to World2Level5, which
                    // gives 19 or 18.
                    return (LevelTitle)(GameWorld.IsInTrialMode ? 15 : 14);
                case LevelTitle.World2Level2:
                    return (LevelTitle)(LevelTimesManager.GetTrialToken(LevelTitle.World2Level3, false)
                        ? 16
                        : 15);
                case LevelTitle.World2Level3:
                    return (LevelTitle)(GameWorld.IsInTrialMode ? 17 : 16);
                case LevelTitle.World2Level4:
                    return (LevelTitle)(LevelTimesManager.GetTrialToken(LevelTitle.World2Level5, false)
                        ? 18
                        : 17);
                case LevelTitle.World2Level5:
                    return (LevelTitle)(GameWorld.IsInTrialMode ? 19 : 18);
                case LevelTitle.World2Level6:
                    return LevelTitle.World2HubDone;
                case LevelTitle.World3Level1:
                    // From World3Level1 onward every step names its target directly, and neither
                    // trial mode nor trial tokens affect the result.
                    return LevelTitle.World3Level2;
                case LevelTitle.World3Level2:
                    return LevelTitle.World3Level3;
                case LevelTitle.World3Level3:
                    return LevelTitle.World3Level4;
                case LevelTitle.World3Level4:
                    return LevelTitle.World3Level5;
                case LevelTitle.World3Level5:
                    return LevelTitle.World3Level6;
                case LevelTitle.World3Level6:
                    return LevelTitle.World3HubDone;
                case LevelTitle.World4Level1:
                    return LevelTitle.World4Level2;
                case LevelTitle.World4Level2:
                    return LevelTitle.World4Level3;
                case LevelTitle.World4Level3:
                    return LevelTitle.World4Level4;
                case LevelTitle.World4Level4:
                    return LevelTitle.World4Level5;
                case LevelTitle.World4Level5:
                    return LevelTitle.World4Level6;
                case LevelTitle.World4Level6:
                    return LevelTitle.World4HubDone;
                default:
                    // Titles with no successor (hubs, menus, hub configurations and
                    // LevelTitle.Null) fall back to HubWorldConfigurationIntro.
                    return LevelTitle.HubWorldConfigurationIntro;
            }
        }

        /// <summary>
        /// Builds a numeral prefix followed by a localized title. Example: World2Level4 gives
        /// "II-IV: " plus StringManager's W2L4Title, or MW2L4Title when EnableDarkWorlds is true.
        /// EnableDarkWorlds is read at call time, so the same level can produce different labels
        /// before and after the flag changes.
        /// </summary>
        public static string GetChapterNumerals(LevelTitle level)
        {
            // The result starts empty, so any title outside the 24 level cases (hubs, menus and
            // the rest) returns "" rather than null. GetLevelTitleNoNumber depends on that empty
            // result to return an empty title for such titles.
            string result = string.Empty;

            switch (level)
            {
                case LevelTitle.World1Level1:
                    // The part before ": " is Roman world numerals, a hyphen, then Roman level
                    // numerals. The colon is the single separator that GetLevelTitleNoNumber
                    // splits on.
                    result = "I-I: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW1L1Title)
                        : StringManager.GetString(Phrase.W1L1Title));
                    break;

                case LevelTitle.World1Level2:
                    result = "I-II: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW1L2Title)
                        : StringManager.GetString(Phrase.W1L2Title));
                    break;

                case LevelTitle.World1Level3:
                    result = "I-III: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW1L3Title)
                        : StringManager.GetString(Phrase.W1L3Title));
                    break;

                case LevelTitle.World1Level4:
                    result = "I-IV: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW1L4Title)
                        : StringManager.GetString(Phrase.W1L4Title));
                    break;

                case LevelTitle.World1Level5:
                    result = "I-V: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW1L5Title)
                        : StringManager.GetString(Phrase.W1L5Title));
                    break;

                case LevelTitle.World1Level6:
                    result = "I-VI: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW1L6Title)
                        : StringManager.GetString(Phrase.W1L6Title));
                    break;

                case LevelTitle.World2Level1:
                    result = "II-I: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW2L1Title)
                        : StringManager.GetString(Phrase.W2L1Title));
                    break;

                case LevelTitle.World2Level2:
                    result = "II-II: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW2L2Title)
                        : StringManager.GetString(Phrase.W2L2Title));
                    break;

                case LevelTitle.World2Level3:
                    result = "II-III: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW2L3Title)
                        : StringManager.GetString(Phrase.W2L3Title));
                    break;

                case LevelTitle.World2Level4:
                    result = "II-IV: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW2L4Title)
                        : StringManager.GetString(Phrase.W2L4Title));
                    break;

                case LevelTitle.World2Level5:
                    result = "II-V: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW2L5Title)
                        : StringManager.GetString(Phrase.W2L5Title));
                    break;

                case LevelTitle.World2Level6:
                    result = "II-VI: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW2L6Title)
                        : StringManager.GetString(Phrase.W2L6Title));
                    break;

                case LevelTitle.World3Level1:
                    result = "III-I: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW3L1Title)
                        : StringManager.GetString(Phrase.W3L1Title));
                    break;

                case LevelTitle.World3Level2:
                    result = "III-II: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW3L2Title)
                        : StringManager.GetString(Phrase.W3L2Title));
                    break;

                case LevelTitle.World3Level3:
                    result = "III-III: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW3L3Title)
                        : StringManager.GetString(Phrase.W3L3Title));
                    break;

                case LevelTitle.World3Level4:
                    result = "III-IV: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW3L4Title)
                        : StringManager.GetString(Phrase.W3L4Title));
                    break;

                case LevelTitle.World3Level5:
                    result = "III-V: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW3L5Title)
                        : StringManager.GetString(Phrase.W3L5Title));
                    break;

                case LevelTitle.World3Level6:
                    result = "III-VI: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW3L6Title)
                        : StringManager.GetString(Phrase.W3L6Title));
                    break;

                case LevelTitle.World4Level1:
                    result = "IV-I: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW4L1Title)
                        : StringManager.GetString(Phrase.W4L1Title));
                    break;

                case LevelTitle.World4Level2:
                    result = "IV-II: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW4L2Title)
                        : StringManager.GetString(Phrase.W4L2Title));
                    break;

                case LevelTitle.World4Level3:
                    result = "IV-III: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW4L3Title)
                        : StringManager.GetString(Phrase.W4L3Title));
                    break;

                case LevelTitle.World4Level4:
                    result = "IV-IV: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW4L4Title)
                        : StringManager.GetString(Phrase.W4L4Title));
                    break;

                case LevelTitle.World4Level5:
                    result = "IV-V: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW4L5Title)
                        : StringManager.GetString(Phrase.W4L5Title));
                    break;

                case LevelTitle.World4Level6:
                    result = "IV-VI: " + (GameWorld.EnableDarkWorlds
                        ? StringManager.GetString(Phrase.MW4L6Title)
                        : StringManager.GetString(Phrase.W4L6Title));
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the localized title without its numeral prefix. Splitting "I-II: Some Title" on
        /// ':' gives "I-II" and " Some Title", and Trim turns the second part into "Some Title".
        /// </summary>
        public static string GetLevelTitleNoNumber(LevelTitle title)
        {
            string[] chapterNumerals = GetChapterNumerals(title).Split(':');

            // The split must produce exactly two parts. For a title with no case,
            // GetChapterNumerals returns "", which splits into one empty part. A localized title
            // that itself contains a colon splits into three parts. Both cases return
            // string.Empty.
            if (chapterNumerals.Length != 2)
            {
                return string.Empty;
            }

            // Trim removes the space left after the colon, plus any trailing whitespace in the
            // localized text.
            return chapterNumerals[1].Trim();
        }

        public static bool HasBeatenLevel(LevelTitle levelTitle, bool mirroredMode)
        {
            // Forwards to LevelTimesManager unchanged. mirroredMode is the same kind of flag this
            // class passes as GameWorld.EnableDarkWorlds when it records start and end times, so
            // true checks the dark-worlds record.
            return LevelTimesManager.HasBeatenLevel(levelTitle, mirroredMode);
        }

        public static bool HasBeatenWorld(int world, bool mirroredMode)
        {
            // This class asks about worlds 1 to 4 only. SwitchToLevel calls this with world 1 and
            // mirroredMode false, and MaintainPossibleWorldBasedAwards calls HasCompletedWorld
            // directly for every world in both modes.
            return LevelTimesManager.HasCompletedWorld(world, mirroredMode);
        }

        /// <summary>
        /// Reloads saved progress and asks LevelTimesManager which level was played most recently.
        /// If there is no player or no saver, it returns HubWorldConfigurationIntro without loading
        /// anything into LevelTimesManager.
        /// </summary>
        public static LevelTitle GetMostRecentlyPlayedLevel()
        {
            if (GameWorld.player == null || GameWorld.gameSaver == null)
            {
                return LevelTitle.HubWorldConfigurationIntro;
            }

            // Every stored string is passed to MakeFromString in list order before the query. If
            // ReadCustom returns an empty list, no load happens, and the answer comes from
            // whatever LevelTimesManager already holds.
            List<string> allSaveStrings = GameWorld.gameSaver.ReadCustom(GameWorld.GameTitle);
            foreach (string individualSave in allSaveStrings)
            {
                LevelTimesManager.MakeFromString(individualSave);
            }

            return LevelTimesManager.GetMostRecentlyPlayed();
        }

        /// <summary>
        /// Runs the same load loop as above but asks nothing afterward; it only refreshes
        /// LevelTimesManager from the save. Unlike the other save paths here, it does not check
        /// GameWorld.gameSaver for null first, so a saver must already be set when this is called.
        /// </summary>
        public static void MakeSureSaveIsFresh()
        {
            List<string> allSaveStrings = GameWorld.gameSaver.ReadCustom(GameWorld.GameTitle);
            foreach (string individualSave in allSaveStrings)
            {
                LevelTimesManager.MakeFromString(individualSave);
            }
        }

        /// <summary>
        /// Chooses at most one end-of-level award and schedules it rather than granting it
        /// immediately. Each test requires a different level, and
        /// PreviousLevelForAchievementMonitoring holds one value, so no more than one test can pass
        /// per call. Every test also skips an award that has already been won.
        /// </summary>
        public static void EarnEndLevelAchievements()
        {
            // Awards[(int)type - 1] means the award with enum value n is stored at index n-1; for
            // example, an enum value of 1 is index 0. Refrainer requires World2Level2 to be won
            // while Level.HasEverRotated is still false.
            if (PreviousLevelForAchievementMonitoring == LevelTitle.World2Level2 &&
                !Level.HasEverRotated &&
                !AwardManager.Awards[(int)AwardType.Refrainer - 1].hasWonAward)
            {
                awardToWin = AwardType.Refrainer;
            }

            // The three inversion awards use different limits on GravityInverterRegion.Inversions.
            // AftermathInverter allows at most 2 on World3Level3 in either mode; GardenInverter
            // allows at most 5 on World3Level6 with dark worlds on; CorridorInverter allows at
            // most 3 on World3Level5 with dark worlds off. Example: finishing World3Level3 with 3
            // inversions misses the award, and with 2 earns it.
            if (PreviousLevelForAchievementMonitoring == LevelTitle.World3Level3 &&
                GravityInverterRegion.Inversions <= 2 &&
                !AwardManager.Awards[(int)AwardType.AftermathInverter - 1].hasWonAward)
            {
                awardToWin = AwardType.AftermathInverter;
            }

            // Whisperer reads World1Level2.HasMadeNoise, a static field on the level class, which
            // must still be false when World1Level2 is won.
            if (PreviousLevelForAchievementMonitoring == LevelTitle.World1Level2 &&
                !World1Level2.HasMadeNoise &&
                !AwardManager.Awards[(int)AwardType.Whisperer - 1].hasWonAward)
            {
                awardToWin = AwardType.Whisperer;
            }

            if (PreviousLevelForAchievementMonitoring == LevelTitle.World3Level6 &&
                GameWorld.EnableDarkWorlds &&
                GravityInverterRegion.Inversions <= 5 &&
                !AwardManager.Awards[(int)AwardType.GardenInverter - 1].hasWonAward)
            {
                awardToWin = AwardType.GardenInverter;
            }

            // Runner compares GameClock.BacktrackTimeAtLastReset with 600000000, inclusive, in
            // whatever units GameClock uses. Example: exactly 600000000 passes, and 600000001 does
            // not.
            if (PreviousLevelForAchievementMonitoring == LevelTitle.World3Level2 && GameClock.BacktrackTimeAtLastReset <= 600000000 &&
                !AwardManager.Awards[(int)AwardType.Runner - 1].hasWonAward)
            {
                awardToWin = AwardType.Runner;
            }

            if (PreviousLevelForAchievementMonitoring == LevelTitle.World3Level5 &&
                !GameWorld.EnableDarkWorlds &&
                GravityInverterRegion.Inversions <= 3 &&
                !AwardManager.Awards[(int)AwardType.CorridorInverter - 1].hasWonAward)
            {
                awardToWin = AwardType.CorridorInverter;
            }

            // Slider requires World4Level5 to be won while Level.HasEverWalked is still false, and
            // Slider not yet won.
            if (PreviousLevelForAchievementMonitoring == LevelTitle.World4Level5 && !Level.HasEverWalked &&
                !AwardManager.Awards[(int)AwardType.Slider - 1].hasWonAward)
            {
                awardToWin = AwardType.Slider;
            }

            // The field is cleared whether or not a test passed, so each win is judged only once.
            // The next RecordWinLevel call sets it again.
            PreviousLevelForAchievementMonitoring = LevelTitle.Null;

            if (awardToWin.HasValue)
            {
                // The timer is armed whenever an award is pending, including one held over from an
                // earlier call that has not fired yet, and each such call moves the fire time to
                // DTNow + 100000000. Example: with DTNow at 500, timeToWinAward becomes 100000500,
                // and Update grants the award once DTNow is above that.
                timeToWinAward = GameClock.DTNow + 100000000;
            }

            // WispManager.TryWinAward is called on every EarnEndLevelAchievements call, whether or
            // not an award was chosen above.
            WispManager.TryWinAward();
        }

        /// <summary>
        /// Grants the pending award, saves, and empties the slot. With nothing pending it does
        /// nothing at all. Update is its only caller here, and it disarms the timer right after
        /// this returns.
        /// </summary>
        static void DoAwardWin()
        {
            if (awardToWin.HasValue)
            {
                // The award itself goes through AwardManager.WinAward. If there is no saver, the
                // award is still granted but nothing is written or flagged for cloud save.
                AwardManager.WinAward(awardToWin.Value);

                if (GameWorld.gameSaver != null)
                {
                    // What gets written is LevelTimesManager.ToString, the same progress string
                    // that the record paths write. There is no reload from the save before this
                    // write.
                    GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
                    GameWorld.DoAndroidCloudSave = true;
                }
                // The slot is cleared inside the HasValue branch. Without this, any later
                // EarnEndLevelAchievements call would re-arm the timer for the same award, and it
                // would be granted again.
                awardToWin = null;
            }
        }

        /// <summary>
        /// Note that this doesn't include the LevelTitle.BeforeStartScreen.
        /// </summary>
        public static void RecordWinLevel(LevelTitle levelTitle)
        {
            // These two fields are set before the guard below. Award monitoring therefore sees the
            // win even for BeforeStartScreen or when there is no player or saver; only the saving
            // is skipped.
            PreviousLevelForAchievementMonitoring = levelTitle;
            PreviousLevelCompleted = levelTitle;

            // This guard keeps BeforeStartScreen out of the saved times, and skips saving when
            // there is no player or saver.
            if (levelTitle == LevelTitle.BeforeStartScreen ||
                GameWorld.player == null ||
                GameWorld.gameSaver == null)
            {
                return;
            }

            // At the end of this switch statement, the Trial Token will exist even
            // after the level has been completed.  In trial mode, this is what we want
            // to happen.  In the normal storyline, we remove this Trial Token.
            if (!GameWorld.IsInTrialMode && !GameWorld.EnableDarkWorlds)
            {
                // This runs only in the normal storyline with dark worlds off; a win in trial mode
                // or in dark worlds changes no tokens. Each listed win resets the normal-mode
                // token of the previous level in the same world. Example: winning World1Level4
                // resets World1Level3's token, which is the token GetNextLevel reads when
                // World1Level2 is finished.
                switch (levelTitle)
                {
                    // These two titles leave the switch without any change, as does any title not
                    // listed, such as every world 3 and world 4 level.
                    case LevelTitle.World2Level3:
                    case LevelTitle.World2Level5:
                        // No reason to have to do anything during either of these levels
                        break;

                    // So, here's how this case statement works: when you go to a level, most of them get
                    // a "trial token" attached to them when you reset.  This is how we keep track of whether
                    // it's time to show the end level trial mode cutscene or continue on with the normal storyline.
                    // However, that means that, during the normal storyline, the player will get this
                    // if they try a level again, which will make it so that they will briefly see the
                    // Trial Over cutscene, which we don't want during the regular storyline.  So, in the upcoming
                    // cases, we can remove the trial tokens in such a way that the player won't see the 
                    // trial version of the level when they reset; this forces them through the regular
                    // storyline.  You'll notice in a bunch of levels I don't do this, which allows the
                    // Trial Over cutscene to play for those levels.
                    case LevelTitle.World1Level2:
                        LevelTimesManager.ResetTrialToken(LevelTitle.World1Level1, false);
                        break;

                    case LevelTitle.World1Level4:
                        LevelTimesManager.ResetTrialToken(LevelTitle.World1Level3, false);
                        break;

                    case LevelTitle.World1Level6:
                        LevelTimesManager.ResetTrialToken(LevelTitle.World1Level5, false);
                        break;

                    case LevelTitle.World2Level2:
                        LevelTimesManager.ResetTrialToken(LevelTitle.World2Level1, false);
                        break;

                    case LevelTitle.World2Level4:
                        LevelTimesManager.ResetTrialToken(LevelTitle.World2Level3, false);
                        break;

                    case LevelTitle.World2Level6:
                        LevelTimesManager.ResetTrialToken(LevelTitle.World2Level5, false);
                        break;
                }
            }

            // The save is reloaded after the token change and before the end time is stamped, and
            // then the whole LevelTimesManager string is written back. If the write ran before
            // SetEndTimeAsNow, the save would not include this win's end time.
            List<string> allSaveStrings = GameWorld.gameSaver.ReadCustom(GameWorld.GameTitle);
            foreach (string individualSave in allSaveStrings)
            {
                LevelTimesManager.MakeFromString(individualSave);
            }

            // The end time is recorded under the current EnableDarkWorlds flag, so normal and
            // dark-worlds completions of the same level are stored under different mirror values.
            LevelTimesManager.SetEndTimeAsNow(levelTitle, GameWorld.EnableDarkWorlds);
            GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
            // This flag requests a cloud save. Every save path in this class sets it immediately
            // after WriteCustom.
            GameWorld.DoAndroidCloudSave = true;
        }

        /// <summary>
        /// Stamps the start time of a level being entered, then saves. It skips BeforeStartScreen
        /// and does nothing without a player or saver, like RecordWinLevel.
        /// </summary>
        public static void RecordVisitLevel(LevelTitle levelTitle)
        {
            if (levelTitle == LevelTitle.BeforeStartScreen ||
                GameWorld.player == null ||
                GameWorld.gameSaver == null)
            {
                return;
            }

            if (!GameWorld.IsInTrialMode)
            {
                // Outside trial mode the visited level's token is reset for the current
                // EnableDarkWorlds value; in trial mode it is left alone. The win path, by
                // contrast, resets tokens only with mirroredMode false.
                LevelTimesManager.ResetTrialToken(levelTitle, GameWorld.EnableDarkWorlds);
            }

            // The save is loaded after the token reset and before the start time is set, the same
            // order RecordWinLevel uses for its end time.
            List<string> allSaveStrings = GameWorld.gameSaver.ReadCustom(GameWorld.GameTitle);
            foreach (string individualSave in allSaveStrings)
            {
                LevelTimesManager.MakeFromString(individualSave);
            }
            // The start time uses the current dark-worlds flag, so normal and dark-worlds visits
            // are recorded under their own mirror value.
            LevelTimesManager.SetStartTimeAsNow(levelTitle, GameWorld.EnableDarkWorlds);

            // The whole LevelTimesManager string is written back, including the token change above
            // and the new start time.
            GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
            GameWorld.DoAndroidCloudSave = true;
        }

        /// <summary>
        /// Grants every award whose condition currently holds, and writes a save only if at least
        /// one grant returned true. With bools, |= always evaluates both sides, so every WinAward
        /// call in this method runs even after shouldDoSave is already true.
        /// </summary>
        public static void MaintainPossibleWorldBasedAwards()
        {
            bool shouldDoSave = false;

            // Completing the normal worlds 1 to 4 maps in turn to Thinker, Academic, Scholar and
            // Challenger.
            if (LevelTimesManager.HasCompletedWorld(1, false))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Thinker);
            }
            if (LevelTimesManager.HasCompletedWorld(2, false))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Academic);
            }
            if (LevelTimesManager.HasCompletedWorld(3, false))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Scholar);
            }
            if (LevelTimesManager.HasCompletedWorld(4, false))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Challenger);
            }
            // With mirroredMode true, completing worlds 1 to 4 maps in turn to Heretic, Outcast,
            // Hermit and Genius.
            if (LevelTimesManager.HasCompletedWorld(1, true))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Heretic);
            }
            if (LevelTimesManager.HasCompletedWorld(2, true))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Outcast);
            }
            if (LevelTimesManager.HasCompletedWorld(3, true))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Hermit);
            }
            if (LevelTimesManager.HasCompletedWorld(4, true))
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Genius);
            }

            // The flag is cleared whatever WinAward returns, so each request is tried exactly
            // once.
            if (UnlockBridgeWalkerAchievement)
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Bridgewalker);
                UnlockBridgeWalkerAchievement = false;
            }

            if (UnlockVisionaryAchievement)
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Visionary);
                UnlockVisionaryAchievement = false;
            }

            // Once Visionary has been won, all four mirrored-world awards are granted even without
            // mirrored completions. Example: with Visionary won and only mirrored world 1
            // completed, this pass still grants Outcast, Hermit and Genius.
            if (AwardManager.Awards[(int)AwardType.Visionary - 1].hasWonAward)
            {
                shouldDoSave |= AwardManager.WinAward(AwardType.Heretic);
                shouldDoSave |= AwardManager.WinAward(AwardType.Outcast);
                shouldDoSave |= AwardManager.WinAward(AwardType.Hermit);
                shouldDoSave |= AwardManager.WinAward(AwardType.Genius);
            }

            // Example: if every WinAward call returned false, nothing is written. If one returned
            // true and a saver exists, LevelTimesManager.ToString is written and a cloud save is
            // requested. Without a saver, awards are still granted but not saved here.
            if (shouldDoSave && GameWorld.gameSaver != null)
            {
                GameWorld.gameSaver.WriteCustom(GameWorld.GameTitle, LevelTimesManager.ToString());
                GameWorld.DoAndroidCloudSave = true;
            }
        }

        /// <summary>
        /// Fetches every texture a title needs through TextureStatic.Get, one call at a time, in
        /// the order listed. Titles with no case, such as StartScreen and the hub configuration
        /// titles, fetch nothing. The method has no code after the switch, so returning early skips
        /// only the remaining fetches in that case.
        /// </summary>
        public static void LoadAllImageAssetsForLevel(LevelTitle levelTitle)
        {
            switch (levelTitle)
            {
                // The hub worlds
                case LevelTitle.World1Hub:
                case LevelTitle.World1HubDone:
                    // World1Hub and World1HubDone share this list of 5 fetches. The hallway and
                    // portrait image names carry a different number from the hub title, so find a
                    // hub's textures by its case label, not by its image names.
                    TextureStatic.Get(ImageType.World2Hallway);
                    // Each exit check runs right after its fetch. Once GameWorld.HasExitedGame is
                    // true, the method returns before starting the next fetch, and the rest of the
                    // list stays unfetched. To add a texture, add a Get call and an exit check
                    // together, keeping this pattern.
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.World2Hallway2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait1NM);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 1 level 1:
                case LevelTitle.World1Level1:
                    // World1Level1's list starts with the valley background pair and Doorway,
                    // continues with shared collide shapes mixed with W1L1 pieces and pillars, and
                    // ends with the W1L1 backgrounds and overlays 1 to 9.
                    TextureStatic.Get(ImageType.BackgroundValley);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundValleySmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Loop2Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Loop1Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PlatformHorzCust1Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PlatformHorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PlatformVertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1MiddleOverlay);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Pillar1Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PillarShortCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1PillarLeftTop);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1PillarLeftBottom);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1PillarRightTopCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1PillarRightTopOverlay);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1PillarRightBottomCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1PillarRightBottomOverlay);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L1Overlay9);
                    if (GameWorld.HasExitedGame) return;
                    // World1Level1 is the only case in this method that fetches
                    // AndroidTVBackButton.
                    TextureStatic.Get(ImageType.AndroidTVBackButton);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 1 level 2:
                case LevelTitle.World1Level2:
                    // World1Level2 uses DoorwayNoBricks instead of Doorway. It shares
                    // PlatformHorzCollide and PlatformVertCollide with World1Level1, and it also
                    // has overlays numbered 1 to 9.
                    TextureStatic.Get(ImageType.BackgroundValley);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundValleySmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayNoBricks);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2BlockCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2BlockOverlay);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2BlockShadow);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BlockCircleCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BlockCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PlatformHorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PlatformVertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.HalfLoopCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L2Overlay9);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 1 level 3:
                case LevelTitle.World1Level3:
                    // With 10 fetches, World1Level3 has the shortest level list here: the valley
                    // pair, Doorway, and the TheMenace backgrounds and overlays.
                    TextureStatic.Get(ImageType.BackgroundValley);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundValleySmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.TheMenaceBackground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.TheMenaceBackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.TheMenaceBackground3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.TheMenaceOverlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.TheMenaceOverlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.TheMenaceOverlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.TheMenaceOverlay4);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 1 level 4:
                case LevelTitle.World1Level4:
                    // World1Level4 uses W1L3-named pieces, overlays and backgrounds, plus the two
                    // W1L7 custom collide shapes and both Platform_178_178 collides.
                    TextureStatic.Get(ImageType.BackgroundValley);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundValleySmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece16);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece15);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece14);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece13);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece12);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L7Custom1Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L7Custom2Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Background4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L3Piece17);
                    if (GameWorld.HasExitedGame) return;
                    // Leaf is passed a second argument of 0. This is one of two such calls in the
                    // method; World2Level1's Leaf fetch is the other.
                    TextureStatic.Get(ImageType.Leaf, 0);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 1 level 5:
                case LevelTitle.World1Level5:
                    // World1Level5 introduces the button trio ButtonFront, ButtonBack and
                    // ButtonMiddle, which many later levels fetch as well. It also fetches
                    // KeyBlock, which World3Level6, World4Level5 and World4Level6 also fetch.
                    TextureStatic.Get(ImageType.BackgroundValley);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundValleySmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayNoBricks);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background1b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background1c);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background1d);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background2b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Background5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay1b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay2b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Overlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L8Coverup1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.KeyBlock);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 1 level 6:
                case LevelTitle.World1Level6:
                    // World1Level6 shares the button trio and Platform_178_178_HorzCollide, then
                    // fetches its own overlays 1 to 9 and two backgrounds.
                    TextureStatic.Get(ImageType.BackgroundValley);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundValleySmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Overlay9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L6Background2);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // The hub worlds
                case LevelTitle.World2Hub:
                case LevelTitle.World2HubDone:
                    // World2Hub and World2HubDone share this five-texture list. Like the world 1
                    // hub list it ends with Doorway; its hallway and portrait names carry the
                    // number 4.
                    TextureStatic.Get(ImageType.World4Hallway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.World4Hallway2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait4NM);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 2 level 1:
                case LevelTitle.World2Level1:
                    // World2Level1 switches to the ruins background pair and fetches W4L2-named
                    // art plus LinkBase.
                    TextureStatic.Get(ImageType.BackgroundRuins);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundRuinsSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayNoBricks);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L2Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L2Background1b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L2Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L2Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L2Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L2Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L2Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Leaf, 0);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 2 level 2:
                case LevelTitle.World2Level2:
                    // World2Level2 fetches both Doorway and DoorwayNoBricks, the W4L1-named set
                    // including W4L1Coverup1, LinkBase, and the button trio.
                    TextureStatic.Get(ImageType.BackgroundRuins);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundRuinsSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayNoBricks);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L1Coverup1);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 2 level 3:
                case LevelTitle.World2Level3:
                    // World2Level3 uses the ruins pair, Doorway, three W2L7 backgrounds, the
                    // button trio, W2L7Blue and LinkBase.
                    TextureStatic.Get(ImageType.BackgroundRuins);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundRuinsSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L7Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L7Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L7Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L7Blue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 2 level 4:
                case LevelTitle.World2Level4:
                    // World2Level4 fetches W2L9 overlays 1 to 13 and two backgrounds, then three
                    // pillar sets (A with two backgrounds, B with three, C with two), followed by
                    // the button trio and LinkBase.
                    TextureStatic.Get(ImageType.BackgroundRuins);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundRuinsSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay12);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Overlay13);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9PillarABackground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9PillarABackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9PillarBBackground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9PillarBBackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9PillarBBackground3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9PillarCBackground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L9PillarCBackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 2 level 5:
                case LevelTitle.World2Level5:
                    // World2Level5 mixes shared collide shapes, such as FullLoopCollide and the
                    // Platform_170_20 and Platform_400_20 collides, with W1L4-named pieces,
                    // W1L4NMBlue, overlays 1 to 4 and backgrounds 1 and 2.
                    TextureStatic.Get(ImageType.BackgroundRuins);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundRuinsSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayNoBricks);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.FullLoopCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.FullLoopSmallCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PlatformVertLongCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_170_20_Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Custom1Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4NMBlue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_400_20_Collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.PlatformVertShortCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L4Background2);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 2 level 6:
                case LevelTitle.World2Level6:
                    // World2Level6 fetches both Platform_178_178 collides and W1L5-named
                    // backgrounds 2 to 6 in the order 2, 3, 6, 4, 5. It then fetches two overlays,
                    // W1L5ButtonOverlay, LinkBase and the button trio.
                    TextureStatic.Get(ImageType.BackgroundRuins);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundRuinsSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5Background6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5Background4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5Background5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1L5ButtonOverlay);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // The hub worlds
                case LevelTitle.World3Hub:
                case LevelTitle.World3HubDone:
                    // World3Hub and World3HubDone share this five-texture list; here the hallway
                    // and portrait names carry 1 and 2.
                    TextureStatic.Get(ImageType.World1Hallway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.World1Hallway2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait2NM);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 3 level 1:
                case LevelTitle.World3Level1:
                    // World3Level1 switches to the canyon background pair and DoorwayInverted,
                    // which World3Level5, World3Level6, World4Level4 and World4Level6 also fetch.
                    // It uses all four quarterCircle178 collide shapes, plus the plain and _Cut
                    // vertical Platform_178_178 collides.
                    TextureStatic.Get(ImageType.BackgroundCanyon);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundCanyonSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayInverted);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide_Cut);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_3_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Arch);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Planter);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L1Background1);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 3 level 2:
                case LevelTitle.World3Level2:
                    // World3Level2 fetches all four spline178 collides and all four
                    // quarterSqCircle collides alongside its W2L4-named pieces. Its last fetch is
                    // LinkBaseWhite, which World3Level6 and World4Level4 also fetch.
                    TextureStatic.Get(ImageType.BackgroundCanyon);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundCanyonSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_3_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide_Cut);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_3_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Piece10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Background4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L4Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBaseWhite);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 3 level 3:
                case LevelTitle.World3Level3:
                    // World3Level3 uses three W2L5 collide shapes (loop, top and right) with
                    // W2L2-named pieces, overlays 1 to 5, two backgrounds, an arch and a planter.
                    // SwitchToLevel shows W3L2ExplosionScreen, not LoadingScreen, for this title.
                    TextureStatic.Get(ImageType.BackgroundCanyon);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundCanyonSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5LoopCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5TopCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5RightCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Arch);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L2Planter);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 3 level 4:
                case LevelTitle.World3Level4:
                    // World3Level4 fetches quarterCircle178_4_overlay, which no other case
                    // fetches, next to its collide shape. Its W2L6-named pieces 1 to 12 are
                    // interleaved with spline and quarter-circle collides.
                    TextureStatic.Get(ImageType.BackgroundCanyon);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundCanyonSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_4_overlay);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_3_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece12);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide_Cut);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Piece10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L6Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 3 level 5:
                case LevelTitle.World3Level5:
                    // World3Level5 fetches W2L3-named pieces 1 to 15, overlays 1 to 9 and
                    // backgrounds 1 to 4. It also fetches the full spline178 and quarterSqCircle
                    // collide sets and both the plain and _Cut Platform_178_178 shapes.
                    TextureStatic.Get(ImageType.BackgroundCanyon);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundCanyonSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayInverted);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece14);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_3_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide_Cut);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece12);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece13);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide_Cut);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_4_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_3_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterSqCircle_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Piece15);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Overlay9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L3Background4);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 3 level 6:
                case LevelTitle.World3Level6:
                    // World3Level6 has the longest list in the method. It covers W2L5-named
                    // pieces, half-circle and semip75 collides, KeyBlock, the button trio, and
                    // both LinkBase and LinkBaseWhite. Its overlays have no plain 3, 7 or 9; the
                    // lettered variants 3A to 3D, 7A to 7D and 9A to 9E are used instead.
                    TextureStatic.Get(ImageType.BackgroundCanyon);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundCanyonSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayInverted);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece25);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece32);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece33);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece34);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece26);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece27);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece22);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece21);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece20);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece19);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece28);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece18);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece17);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece16);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece15);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece29);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece30);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece31);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide_Cut);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide_Cut);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_HorzCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Platform_178_178_VertCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.halfCircle178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.halfCircle178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece13);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.quarterCircle178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.spline178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece12);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.semip75_178_2_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece23);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.semip75_178_collide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Piece35);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.KeyBlock);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Background4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay10);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay11);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay12);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay13);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay9A);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay9B);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay9C);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay9D);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay9E);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay7A);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay7B);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay7C);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay7D);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay3A);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay3B);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay3C);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay3D);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay14);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay15);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay16);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2L5Overlay17);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBaseWhite);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // The hub worlds
                case LevelTitle.World4Hub:
                case LevelTitle.World4HubDone:
                    // World4Hub and World4HubDone share the last hub list, and its hallway and
                    // portrait names carry 3. The World4Hallway pair fetched by the world 2 hub is
                    // fetched again by the trial hallway case at the end.
                    TextureStatic.Get(ImageType.World3Hallway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.World3Hallway2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Portrait3NM);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 4 level 1:
                case LevelTitle.World4Level1:
                    // World4Level1 switches to the sea background pair. Besides the W4LA
                    // backgrounds, overlays and W4LABlue, the only shared textures it needs are
                    // Doorway and the button trio.
                    TextureStatic.Get(ImageType.BackgroundSea);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundSeaSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LABackground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LABackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LAOverlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LAOverlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LABlue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 4 level 2:
                case LevelTitle.World4Level2:
                    // World4Level2 fetches BackgroundSea without BackgroundSeaSmall, the only sea
                    // level that does. It also fetches both doorway styles, W3L1-named art, and
                    // VortexBlock, which World4Level5 also fetches.
                    TextureStatic.Get(ImageType.BackgroundSea);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayNoBricks);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Piece1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Blue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Overlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3L1Overlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.VortexBlock);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 4 level 3:
                case LevelTitle.World4Level3:
                    // World4Level3 is built from W4L6-named global, middle and circle layers, with
                    // foregrounds 1 to 9 plus a 5b variant. It also fetches W4L6Blue, both
                    // LinkBase and LinkBase2, the button trio, and HangingLantern.
                    TextureStatic.Get(ImageType.BackgroundSea);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundSeaSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalBackground);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6MiddleBackground);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground5b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6GlobalForeground9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6CircleBackground);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6CircleBackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6MiddleForeground);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6MiddleBackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L6Blue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.HangingLantern);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase2);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 4 level 4:
                case LevelTitle.World4Level4:
                    // World4Level4 uses DoorwayInverted, W4L7 overlays 1 to 4 and backgrounds 1 to
                    // 4, W4L7Blue, and both LinkBase and LinkBaseWhite.
                    TextureStatic.Get(ImageType.BackgroundSea);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundSeaSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayInverted);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Overlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Overlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Overlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Overlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Background1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Background2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Background3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Background4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4L7Blue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBaseWhite);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 4 level 5:
                case LevelTitle.World4Level5:
                    // World4Level5 combines W4LC overlay 1 with its b to i variants and overlay 2,
                    // backgrounds 1, 1b, 1c and 2, KeyBlock, VortexBlock, W4LCBlue, HangingPlanter
                    // and LinkBase2. World4Level3 is the other case that fetches LinkBase2.
                    TextureStatic.Get(ImageType.BackgroundSea);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundSeaSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayNoBricks);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1c);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1d);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1e);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1f);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1g);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1h);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay1i);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.KeyBlock);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.VortexBlock);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCBackground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCBackground1b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCBackground1c);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCOverlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCBackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LCBlue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.HangingPlanter);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.LinkBase2);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // All of World 4 level 6:
                case LevelTitle.World4Level6:
                    // World4Level6 fetches both Doorway and DoorwayInverted and the W4LD block set
                    // (collide, blue and two shadows). It then fetches backgrounds and overlays
                    // numbered 1 to 9 with letter variants, followed by KeyBlock and W4LDBlue.
                    TextureStatic.Get(ImageType.BackgroundSea);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.BackgroundSeaSmall);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.DoorwayInverted);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBlockCollide);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBlockBlue);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBlockShadow);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBlockShadow2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonFront);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonBack);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.ButtonMiddle);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay1);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay3);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay4);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground5b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay5);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay5b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground6b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground6c);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground6d);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay6);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay6b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay6c);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground7b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground7c);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay7);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay7b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground8b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay8);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay8b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBackground9b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay9);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDOverlay9b);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.KeyBlock);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4LDBlue);
                    if (GameWorld.HasExitedGame) return;
                    break;

                // TrialOverHallway needs 7 textures: the World4Hallway pair, Doorway, and the four
                // busts W1Bust to W4Bust. SwitchToLevel passes this title on only in trial mode;
                // outside trial mode it swaps it for a hub configuration title.
                case LevelTitle.TrialOverHallway:
                    TextureStatic.Get(ImageType.World4Hallway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.World4Hallway2);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.Doorway);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W1Bust);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W2Bust);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W3Bust);
                    if (GameWorld.HasExitedGame) return;
                    TextureStatic.Get(ImageType.W4Bust);
                    if (GameWorld.HasExitedGame) return;
                    break;
            }
        }
    }
}
