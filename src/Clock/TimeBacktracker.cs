/*
 * Runs the player's rewind. Each frame Update reads the Backtrack action and starts rewinding
 * through Begin on a fresh press. It ends the rewind with ForceEnd once the scaled minimum time
 * has passed and either the button is released or a forced disable applies. startTime is the
 * shared state: it is -1 when idle, otherwise the GameClock.Now at which rewinding began, and
 * GetBacktrackSpeed and ElapsedTime derive an accelerating rate from it. Create must run before
 * the first Update, because Reset, which Update calls first, stops the effect that Create builds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Effects;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Levels;

namespace TheBridge.Clock
{
    internal static class TimeBacktracker
    {
        public const int MaximumMemorySizeBeforePurge = 25000;
        /// <summary>
        /// Ramp time constant in clock ticks: every 28,000,000 ticks of rewinding adds 1 to the
        /// speed factor before it is scaled and capped.
        /// </summary>
        private const float SpeedUpFactor = 28000000;
        private const long Minimum = 8000000; //after this time, player is actually free to move
        public static bool HasInitiallized;
        private static long startTime;
        public static int framesSinceLast;
        private static BacktrackEffect effect;
        private static SoundEffectInstance sound;
        private static long nextMoveSoundPlayTime;
        private static float soundVolume;
        public static long NextAllowedBacktrackTime = 0;
        private static bool previouslyHeldBacktrack;
        private static long forcedDisabledResumeTime;
        private static long lastCinematicsGameClockNow = 0;
        public static bool HasBacktrackedForOver5Seconds = false;

        /// <summary>
        /// Cap on that factor: 3.5 in a hub world level, otherwise 4, including when there is no
        /// player or level. With the 1.25 scale, the top speed is 4.375 or 5.
        /// </summary>
        private static float MaximumSpeedUpFactor
        {
            get
            {
                if (GameWorld.player == null || GameWorld.player.level == null || !LevelTitleHelper.IsHubWorld(GameWorld.player.level.levelTitle))
                    return 4f;

                return 3.5f;
            }
        }

        public static void Create()
        {
            effect = new BacktrackEffect();
            EffectManager.EffectBank.Add(effect);
            NextAllowedBacktrackTime = 0;
        }

        public static void Reset()
        {
            forcedDisabledResumeTime = 0;
            previouslyHeldBacktrack = false;
            startTime = -1;
            HasInitiallized = true;
            framesSinceLast = 0;
            soundVolume = 0;
            lastCinematicsGameClockNow = 0;
            effect.Stop();
            nextMoveSoundPlayTime = 0;
            if (sound != null && !sound.IsDisposed)
                sound.Volume = 0;
        }

        /// <summary>
        /// Example: elapsed 0 gives 1.25*(28e6/28e6) = 1.25, and elapsed 28,000,000 gives 2.5.
        /// Outside a hub the cap is reached at 84,000,000 ticks.
        /// </summary>
        public static float GetBacktrackSpeed()
        {
            if (!IsActive())
                return 1f;

            long elapsedtime = GameClock.Now - startTime;
            return 1.25f*Math.Min(MaximumSpeedUpFactor, (elapsedtime + SpeedUpFactor)/SpeedUpFactor);
        }

        public static void ForcedDisabled()
        {
            forcedDisabledResumeTime = GameClock.DTNow + 10000000;
        }

        public static void StartWaiting()
        {
            if (effect != null)
            {
                effect.StartBlur();
            }
        }

        /// <summary>
        /// While active this zeroes framesSinceLast, which is how JustGotDone counts frames since
        /// the rewind last ran. If the level screen rule fails, it sets startTime to -1, which ends
        /// the rewind without ForceEnd's physics restore.
        /// </summary>
        public static bool IsActive()
        {
            if (startTime != -1 && GameWorld.screens.HasLevelOnTopWithRegardsToBacktrackingRules())
            {
                framesSinceLast = 0;
                return true;
            }
            startTime = -1;
            return false;
        }

        public static bool JustGotDone()
        {
            if (framesSinceLast < 5)
                return true;
            return false;
        }

        public static void ForceEnd()
        {
            framesSinceLast = 0;
            startTime = -1;
            if (effect != null)
            {
                effect.Stop();
            }

            if (GameWorld.player != null && GameWorld.player.level != null &&
                        GameWorld.player.level.physicsSimulator != null &&
                        GameWorld.screens != null && !GameWorld.screens.ContainsLoadingScreen())
            {
                // Skipped while a loading screen exists; any exception from restoring either
                // simulator's backtrack temp values is discarded.
                try
                {
                    GameWorld.player.level.physicsSimulator.RestoreAllFromBacktrackTempValues();
                    LevelBase level = GameWorld.player.level.LevelAsLevelBase;
                    if (level != null && level.alternatePhysicsSimulator != null)
                        level.alternatePhysicsSimulator.RestoreAllFromBacktrackTempValues();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each listed condition refuses the start outright. Past them, a rewind that is already
        /// running or force-disabled is left as it is.
        /// </summary>
        public static void Begin()
        {
            if (GameWorld.player.state == PlayerState.Sleeping
                || GameWorld.player.state == PlayerState.BeingDrawn
                || GameWorld.player.state == PlayerState.EnteringDoorway
                || GameWorld.player.state == PlayerState.Hidden
                || GameWorld.player.state == PlayerState.WaitingToBeDrawn
                || GameWorld.player.state == PlayerState.WakingUp
                || NextAllowedBacktrackTime > GameClock.DTNow
                || GameWorld.player.DontBacktrack
                || GameWorld.screens.ContainsNonLevelOverMenu()
                || Cameras.VeilCameraOverride.IsActive)
                return;

            if (!IsActive() && !IsDisabled())
            {
                startTime = GameClock.Now;
                if (effect != null)
                {
                    effect.StartBacktrack();
                }
            }
        }

        public static bool IsDisabled()
        {
            return forcedDisabledResumeTime >= GameClock.DTNow;
        }

        public static void Update()
        {
            if (!HasInitiallized) Reset();
            SetLastCinematicsTime();

            if (IsActive())
            {
                // Volume eases in from 0 as 0.0212, 0.0437, 0.0675 and out from 1 as 0.9025, 0.81.
                // The multiplier applied below stays in the stored value and feeds the next
                // frame's ramp.
                soundVolume = MathHelper.Clamp((soundVolume + 0.02f)*1.06f, 0, 1);
                if (GameClock.Now - startTime > 50000000)
                    HasBacktrackedForOver5Seconds = true;
            }
            else
            {
                soundVolume = MathHelper.Clamp((soundVolume - 0.05f)*0.95f, 0, 1);
            }
            soundVolume *= GameWorld.audioManager.OnBridgeDynamicSoundMuliplier();

            // The clip restarts at 85% of its duration so that copies overlap. If PlaySound
            // returns nothing, it is retried after 10,000,000 ticks.
            if (GameClock.DTNow >= nextMoveSoundPlayTime && soundVolume > 0)
            {
                AudioManager.SoundInformation? effectPlayed =
                    GameWorld.audioManager.PlaySound(true, SoundType.Backtracking, soundVolume*0.35f, 0f, 0f);
                if (effectPlayed.HasValue)
                {
                    nextMoveSoundPlayTime = GameClock.DTNow + (long) (effectPlayed.Value.SoundEffect.Duration.Ticks*0.85f);
                    sound = effectPlayed.Value.SoundEffectInstance;
                }
                else
                    nextMoveSoundPlayTime = GameClock.DTNow + 10000000;
            }
            if (sound != null && !sound.IsDisposed)
                sound.Volume = soundVolume*0.35f;

            // Over a non-level menu framesSinceLast stops counting, so the JustGotDone window does
            // not run out behind the menu.
            if (GameWorld.screens.ContainsNonLevelOverMenu())
                return;

            if (IsActive())
            {
                // ElapsedTime is scaled by speed, so Minimum is passed after about 5.4 million raw
                // ticks: 5,500,000*1.25*33.5/28 is about 8,220,000.
                if (ElapsedTime() > Minimum)
                {
                    if (!GameWorld.controller.ContainsAsBool(ActionType.Backtrack) || IsDisabled())
                    {
                        ForceEnd();
                    }
                }
            }
            else
            {
                if (GameWorld.controller.ContainsAsBool(ActionType.Backtrack) && !IsDisabled() && GameClock.Now - lastCinematicsGameClockNow > 10000000)
                {
                    // A press carried over from a rewind that ended less than five frames ago sets
                    // previouslyHeldBacktrack, which blocks Begin until the button is released.
                    if (!JustGotDone())
                    {
                        if (!previouslyHeldBacktrack)
                        {
                            Begin();
                        }
                    }
                    else
                    {
                        previouslyHeldBacktrack = true;
                    }
                }
            }

            if (!GameWorld.controller.ContainsAsBool(ActionType.Backtrack))
            {
                previouslyHeldBacktrack = false;
            }

            framesSinceLast++;
        }

        private static void SetLastCinematicsTime()
        {
            if (GameWorld.player != null && GameWorld.player.level != null && GameWorld.player.level.camera != null && GameWorld.player.level.camera.cinematics != null && !GameWorld.player.level.camera.cinematics.IsDone())
            {
                lastCinematicsGameClockNow = GameClock.Now;
            }
        }


        /// <summary>
        /// Elapsed time multiplied by the current speed rather than integrated over the rewind, or
        /// -1 when idle.
        /// </summary>
        public static long ElapsedTime()
        {
            if (IsActive())
                return (long) ((GameClock.Now - startTime)*GetBacktrackSpeed());
            return -1;
        }
    }
}
