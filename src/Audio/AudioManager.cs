/*
 * Central audio component for the game: it keeps a table of loaded sound effects indexed by
 * SpecialSoundType, a fixed pool of tracked SoundEffectInstances, and one streamed Song played
 * through MediaPlayer. Callers ask for sounds by SoundType. GetFileName maps that to a concrete
 * variant, sometimes chosen at random; PlaySound looks the variant up and falls back to the
 * reversed audio manager. CreateSoundInstance then either fires the effect untracked or places an
 * instance in the pool. Sound loading and song playback go through WorkQueue, so they take effect
 * only after that queued work runs. Each Update advances the music fade, frees stopped pool slots
 * and recomputes MediaPlayer.Volume from the user volume, the fade multiplier, menu state and time
 * backtracking.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using TheBridge.Audio.Enums;
using TheBridge.Clock;
using static TheBridge.GameElements.GameWorld;
using TheBridge.Mathematics;
using TheBridge.Storage;

#endregion

namespace TheBridge.Audio
{
    /// <summary>
    /// The volume properties read and write the static SoundEffect.MasterVolume, so they affect
    /// every SoundEffect in the process, not only those played here.
    /// </summary>
    internal class AudioManager : GameComponent
    {
        #region Constants

        /// <summary>
        /// Size of the instance pool. Only sounds played with returnObject true take a slot, so at
        /// most 64 tracked instances exist at once and further requests get null.
        /// </summary>
        private const int MaxSounds = 64;
        public static float DefaultAudioVolume = 0.8f;

        #endregion

        #region Structs

        /// <summary>
        /// Returned to callers who asked for an instance. SoundEffectInstance is the same object
        /// stored in the pool, so Update disposes it and frees the slot once it reaches Stopped;
        /// callers that keep it must check IsDisposed before use.
        /// </summary>
        public struct SoundInformation
        {
            public SoundEffect SoundEffect;
            public SoundEffectInstance SoundEffectInstance;
        }

        #endregion

        /// <summary>
        /// Separate ContentManager used only for songs, sharing LevelContent's services and root
        /// directory, so Unload in LoadSong frees the previous song without touching level content.
        /// </summary>
        private readonly Microsoft.Xna.Framework.Content.ContentManager songContent;
        /// <summary>
        /// Name of the loaded song; LoadSong compares against it to skip reloading the same song.
        /// </summary>
        public string CurrentSong;
        /// <summary>
        /// User music volume; Update multiplies it by the fade, menu and backtracking factors
        /// before sending it to MediaPlayer.
        /// </summary>
        public float MusicVolume;
        /// <summary>
        /// Fade factor driven by musicVolumeTransition; SongPlay sets it to zero and fades it back
        /// up.
        /// </summary>
        public float MusicVolumeMultiplier;

        /// <summary>
        /// Last nonzero fade level. Update copies MusicVolumeMultiplier here while no fade runs,
        /// and SongPlay uses it as the fade-in target.
        /// </summary>
        public float PauseMusicVolumeBackup = 0.8f;
        /// <summary>
        /// Holds the user's sound volume while bridge mode forces SoundEffect.MasterVolume to 1; it
        /// is written back when the mode ends.
        /// </summary>
        private float previousMasterSoundVolume;
        private bool isInBridgeMusicMode;
        private Song currentSong;
        private bool isMusicPaused;
        /// <summary>
        /// Set by SongPlay and cleared by LoadSong and StopSong. While it is true SongPlay does
        /// nothing, so a loaded song is not restarted.
        /// </summary>
        public bool isPlayingLoadedSong;
        private float menuMusicVolumeMultiplier = 1;
        /// <summary>
        /// Animated value behind FadeSong; it starts at -1 and is overwritten with the current
        /// multiplier before each fade.
        /// </summary>
        private readonly tfloat musicVolumeTransition = new tfloat(-1);
        /// <summary>
        /// Last volume sent to MediaPlayer. It starts at -1, outside the clamped 0 to 1 range, so
        /// the first Update always writes the volume.
        /// </summary>
        private float previousMusicVolume = -1.0f;
        /// <summary>
        /// Pool of tracked instances, where a null slot is free. Slots are filled by
        /// CreateSoundInstance and emptied by Update, StopAllSounds and GetAvailableSoundIndex.
        /// </summary>
        private readonly SoundEffectInstance[] playingSounds = new SoundEffectInstance[MaxSounds];
        public ReversedAudioManager reversedAudioManager;
        private readonly Random rando = new Random();
        /// <summary>
        /// Indexed by casting SpecialSoundType to int, so each value used must be below 82. A null
        /// entry means not loaded yet and makes PlaySound try the reversed audio manager.
        /// </summary>
        private readonly SoundEffect[] sounds = new SoundEffect[82];
        /// <summary>
        /// Guards PauseSounds and UnpauseSounds so repeated calls do nothing.
        /// </summary>
        private bool soundsArePaused;
        /// <summary>
        /// Moves 0.05 per Update: toward 0 while time backtracking is active outside menus, toward
        /// 1 otherwise. Update clamps it each time, so any value set from outside is pulled back
        /// into 0 to 1.
        /// </summary>
        public float TimeBacktrackMusicVolumeMulitplier = 1.0f;

        public AudioManager(Game game) : base(game)
        {
            songContent = new Microsoft.Xna.Framework.Content.ContentManager(LevelContent.ServiceProvider, LevelContent.RootDirectory);
            isPlayingLoadedSong = false;
			MusicVolumeMultiplier = 1;
            // This goes through the property, but the field is already false, so the setter
            // changes nothing and MasterVolume is left as it is.
            IsInBridgeMusicMode = false;
        }

        #region Modes

        /// <summary>
        ///     Gets or sets whether or not the AudioManger is in bridge (cinematic) music mode.
        /// </summary>
        public bool IsInBridgeMusicMode
        {
            get { return isInBridgeMusicMode; }
            set
            {
                // Only a real change saves or restores, so setting true twice cannot overwrite the
                // saved volume with the forced 1.0.
                if (value != isInBridgeMusicMode)
                {
                    if (value)
                    {
                        // Entering the mode saves the user's master volume and plays effects at
                        // full master volume; PlaySound rescales each effect by the saved value
                        // instead.
                        previousMasterSoundVolume = SoundEffect.MasterVolume;
                        SoundEffect.MasterVolume = 1.0f;
                    }
                    else
                    {
                        // Leaving restores whatever SoundVolume stored during the mode, including
                        // changes made while it was active.
                        SoundEffect.MasterVolume = previousMasterSoundVolume;
                    }

                    isInBridgeMusicMode = value;
                }
            }
        }

        /// <summary>
        /// User-facing sound volume. In bridge mode it reads and writes the saved value so the
        /// forced 1.0 master volume stays in place. Input is clamped to 0 to 1, so 1.4 is stored as
        /// 1.
        /// </summary>
        public float SoundVolume
        {
            get { return IsInBridgeMusicMode ? previousMasterSoundVolume : SoundEffect.MasterVolume; }
            set
            {
                if (IsInBridgeMusicMode)
                {
                    previousMasterSoundVolume = MathHelper.Clamp(value, 0, 1);
                }
                else
                {
                    SoundEffect.MasterVolume = MathHelper.Clamp(value, 0, 1);
                }
            }
        }

        #endregion

        #region Music

        /// <summary>
        /// Replaces the loaded song unless songName matches CurrentSong; a null name always
        /// reloads. Unload frees the previous Song, so any earlier Song reference can no longer be
        /// used.
        /// </summary>
        public void LoadSong(string songName, string songPath)
        {
            // Any exception is swallowed. Because CurrentSong is assigned last, a failed load
            // keeps the old name, and a later call with the new name tries the load again.
            try
            {
                if (songName == null || !songName.Equals(CurrentSong))
                {
                    // Dispose of memory and collect it
                    songContent.Unload();
                    GC.Collect();

                    // An empty path leaves no song loaded, which makes StopSong return early and
                    // SongPlay play nothing.
                    if (string.IsNullOrEmpty(songPath))
                    {
                        currentSong = null;
                    }
                    else
                    {
                        currentSong = songContent.Load<Song>(songPath);
                    }

                    GC.Collect();

                    CurrentSong = songName;
                    // Lets SongPlay start the newly loaded song.
                    isPlayingLoadedSong = false;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Sound

        /// <summary>
        /// Queues the load on WorkQueue rather than loading now. Until the queued work runs, the
        /// slot stays null and PlaySound falls back to the reversed audio manager or returns null.
        /// </summary>
        public void LoadSound(SpecialSoundType soundName, string soundPath)
        {
            WorkQueue.Add(() =>
                {
                    sounds[(int)soundName] = SharedContent.Load<SoundEffect>(soundPath);
                });
        }

        #region Song

        /// <summary>
        /// Starts the loaded song with a fade-in. A null name, or a song that was already started,
        /// does nothing until LoadSong or StopSong clears isPlayingLoadedSong.
        /// </summary>
        public void SongPlay(string songName, bool loop)
        {
            if (songName == null || isPlayingLoadedSong)
            {
                return;
            }

            isPlayingLoadedSong = true;

            // Stops the player when a song is loaded or when an empty name was passed, so an empty
            // name stops the music and runs the fade without starting anything.
            if (currentSong != null || string.IsNullOrEmpty(songName))
            {
                try
                {
                    MediaPlayer.Stop();
                }
                catch (Exception)
                {
                    // if it throws an exception, i'll assume it stopped correctly
                }
            }

            isMusicPaused = false;

            if (!string.IsNullOrEmpty(songName))
            {
                try
                {
                    // Play runs later on WorkQueue. The lambda reads the currentSong field when it
                    // runs, so a LoadSong call in between changes what plays.
                    WorkQueue.AsyncAdd(() =>
                        {
                            MediaPlayer.IsRepeating = loop;
                            MediaPlayer.Play(currentSong);
                        });
                }
                catch (Exception)
                {
                }
            }

            // The target argument is evaluated before FadeSong overwrites PauseMusicVolumeBackup.
            // With a backup of 0.8, the multiplier fades from 0 to 0.8 over 4 seconds.
            MusicVolumeMultiplier = 0;
            FadeSong(PauseMusicVolumeBackup, 4);
        }

        /// <summary>
        /// Does nothing when no song is loaded; the flags are reset only if MediaPlayer was not
        /// already stopped.
        /// </summary>
        public void StopSong()
        {
            if (currentSong == null)
            {
                return;
            }

            try
            {
                if (MediaPlayer.State != MediaState.Stopped)
                {
                    MediaPlayer.Stop();
                    isMusicPaused = false;
                    isPlayingLoadedSong = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the current level as PauseMusicVolumeBackup, then starts a cubic transition from
        /// that level to targetVolume. Update copies the transition's value into
        /// MusicVolumeMultiplier each call until the transition ends.
        /// </summary>
        public void FadeSong(float targetVolume, float seconds)
        {
            PauseMusicVolumeBackup = MusicVolumeMultiplier;
            musicVolumeTransition.Value = MusicVolumeMultiplier;
            musicVolumeTransition.GoTo(targetVolume, seconds, true, TransitionType.Cubic);
        }

        #endregion

        #region SoundEffect

        // these are just redirect methods for PlaySound( )

        public SoundInformation? PlaySound(bool returnObject, SoundType soundType)
        {
            // Defaults are full volume, no pitch shift, centre pan and no loop.
            return PlaySound(returnObject, soundType, 1.0f, 0.0f, 0.0f);
        }

        public SoundInformation? PlaySound(bool returnObject, SoundType soundType, float volume)
        {
            return PlaySound(returnObject, soundType, volume, 0.0f, 0.0f);
        }

        public SoundInformation? PlaySound(bool returnObject, SoundType soundName, float volume, float pitch, float pan)
        {
            return PlaySound(returnObject, soundName, volume, pitch, pan, false);
        }

        /// <summary>
        ///     Plays the sound.
        /// </summary>
        /// <param name="returnObject">True to return the SoundEffectInstance</param>
        /// <param name="soundName">Enum Sound Type</param>
        /// <param name="volume">Volume from 0 to 1</param>
        /// <param name="pitch">Pitch from -1 to 1</param>
        /// <param name="pan">Pan from -1 to 1</param>
        /// <returns>SoundInformation holding the SoundEffect and SoundEffectInstance, or null</returns>
        public SoundInformation? PlaySound(bool returnObject, SoundType soundName, float volume, float pitch, float pan, bool loop)
        {
            if (IsInBridgeMusicMode)
            {
                // In bridge mode MasterVolume is pinned at 1, so the user's saved sound volume is
                // applied here to each sound; volume 0.5 with a saved 0.6 plays at 0.3.
                volume *= previousMasterSoundVolume;
            }

            // Inaudible fire-and-forget sounds are skipped, but a caller that wants the instance
            // still gets one even at zero volume.
            if (!returnObject && volume < 0.001f)
            {
                return null;
            }

            // May pick a random variant, so two calls with the same SoundType can play different
            // files.
            var soundEffect = GetFileName(soundName);

            var sound = sounds[(int)soundEffect];
            var isReversed = false;

            if (sound == null)
            {
                if (reversedAudioManager == null)
                {
                    return null;
                }

                // The table has no effect at that index, so the reversed audio manager is asked
                // for one; if it has no match, nothing plays.
                sound = reversedAudioManager.TryGetValue(soundEffect);

                if (sound == null)
                {
                    return null;
                }

                isReversed = true;
            }

            if (reversedAudioManager != null && isReversed)
            {
                // Effects from the reversed audio manager are registered with their length in
                // ticks and their play settings before they play.
                reversedAudioManager.RegisterSound(soundEffect, sound.Duration.Ticks, volume, pitch, pan);
            }

	        return CreateSoundInstance(returnObject, sound, volume, pitch, pan, loop);
        }

        public SoundInformation? CreateSoundInstance(bool returnObject, SoundEffect sound, float volume, float pitch, float pan)
        {
            return CreateSoundInstance(returnObject, sound, volume, pitch, pan, false);
        }

        /// <summary>
        /// With returnObject true, the instance takes a pool slot, plays and is returned; with no
        /// free slot nothing plays and null is returned. Otherwise SoundEffect.Play fires the sound
        /// untracked and null is returned. Exceptions from either path are swallowed and also give
        /// null.
        /// </summary>
        public SoundInformation? CreateSoundInstance(bool returnObject, SoundEffect sound, float volume, float pitch, float pan, bool loop)
        {
            try
            {

                if (returnObject)
                {
                    var index = GetAvailableSoundIndex();

                    if (index != -1)
                    {
                        playingSounds[index] = sound.CreateInstance();
                        playingSounds[index].Volume = volume;
                        playingSounds[index].Pitch = pitch;
                        playingSounds[index].Pan = pan;
                        if (loop)
                        {
                            // A looped instance does not reach Stopped on its own, so its slot
                            // stays taken until it is stopped.
                            playingSounds[index].IsLooped = true;
                        }

                        playingSounds[index].Play();

                        if (returnObject)
                        {
                            return new SoundInformation
                                {
                                    SoundEffect = sound,
                                    SoundEffectInstance = playingSounds[index]
                                };
                        }
                    }
                }
                else
                {
                    sound.Play(volume, pitch, pan);
                }
            }
            catch
            {
                // no idea why SoundEffects can crash, they just do
            }

            return null;
        }

        /// <summary>
        /// Empties every slot at once so new sounds can take them, then stops the collected
        /// instances later on WorkQueue. The lambda holds only this queue, so slots refilled in the
        /// meantime are not affected.
        /// </summary>
        public void StopAllSounds()
        {
            var stopq = new Queue<SoundEffectInstance>();

            for (int i = 0; i < playingSounds.Length; i++)
            {
                if (playingSounds[i] != null)
                {
                    stopq.Enqueue(playingSounds[i]);
                    playingSounds[i] = null;
                }
            }

            WorkQueue.AsyncAdd(() =>
            {
                while (stopq.Count > 0)
                {
                    stopq.Dequeue().Stop();
                }
            });
        }

        /// <summary>
        /// Factor for sound volumes set outside PlaySound: 1 normally and the saved user volume in
        /// bridge mode, matching the scaling PlaySound applies.
        /// </summary>
        public float OnBridgeDynamicSoundMuliplier()
        {
            if (!IsInBridgeMusicMode)
            {
                return 1.0f;
            }

            return previousMasterSoundVolume;
        }

        #endregion

        #endregion

        #region Pause and Unpause

        /// <summary>
        /// Pauses only pooled instances that are playing; fire-and-forget sounds and music are not
        /// in the pool and keep going. In bridge mode it returns at once and leaves soundsArePaused
        /// unchanged.
        /// </summary>
        public void PauseSounds()
        {
            if (soundsArePaused || IsInBridgeMusicMode)
            {
                return;
            }

            soundsArePaused = true;

            // since SoundEffectInstances can be set to null at any point
            // i go through each one and check if it's null or not
            for (int i = 0; i < playingSounds.Length; i++)
            {
                if (playingSounds[i] != null
                    && !playingSounds[i].IsDisposed
                    && playingSounds[i].State == SoundState.Playing)
                {
                    playingSounds[i].Pause();
                }
            }

            // you can't pause the Media Player. it's wierd.
        }

        /// <summary>
        /// Resumes every pooled instance in Paused state, including ones a caller paused directly,
        /// not only those PauseSounds paused.
        /// </summary>
        public void UnpauseSounds()
        {
            if (!soundsArePaused)
            {
                return;
            }

            soundsArePaused = false;

            // since SoundEffectInstances can be set to null at any point
            // i go through each one and check if it's null or not
            for (int i = 0; i < playingSounds.Length; i++)
            {
                if (playingSounds[i] != null
                    && !playingSounds[i].IsDisposed
                    && playingSounds[i].State == SoundState.Paused)
                {
                    playingSounds[i].Resume();
                }
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Steps run in this order on each call: the reversed audio update, the fade step, freeing
        /// stopped slots, the paused-music check, then the volume recompute.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (reversedAudioManager != null)
            {
                reversedAudioManager.Update();
            }

            #region Music Volume

            // fade transition
            if (musicVolumeTransition.IsTransitioning)
            {
                // While a fade runs, the multiplier follows the transition. Once it ends, a
                // nonzero level is saved as the backup so the next SongPlay fades back to it.
                musicVolumeTransition.Update();
                MusicVolumeMultiplier = musicVolumeTransition.Value;
            }
            else if (MusicVolumeMultiplier != 0)
            {
                PauseMusicVolumeBackup = MusicVolumeMultiplier;
            }

            #endregion Music Volume

            #region Dispose Sound Effect Instances

            try
            {
                // dispose finished sounds
                for (int i = 0; i < playingSounds.Length; i++)
                {
                    // Disposing stopped instances is how pool slots are recycled. The try covers
                    // the whole loop, so a throw leaves the later slots for the next Update.
                    if (playingSounds[i] != null && !playingSounds[i].IsDisposed && playingSounds[i].State == SoundState.Stopped)
                    {
                        playingSounds[i].Dispose();
                        playingSounds[i] = null;
                    }
                }
            }
            catch
            {
                // oh gross
                // sometimes it crashes
                // but i still have no idea why
            }

            #endregion Dispose Sound Effect Instances

            #region MusicPlayer Resume

            if (isMusicPaused && currentSong != null)
            {
                try
                {
                    // Clears the paused flag once the player reports Stopped.
                    if (MediaPlayer.State == MediaState.Stopped)
                    {
                        isMusicPaused = false;
                    }
                }
                catch (Exception)
                {
                }
            }

            #endregion MusicPlayer Resume

            #region Update Music Volume

            /*
             * This is a little weird, but the music fades in and out using TimeBacktrackMusicVolumeMulitplier and menuMusicVolumeMultiplier.
             * 
             * As we fade these sounds in and out, we send it to MediaPlayer.Volume
             * 
             */

            var inMenu = screens.ContainsNonLevelOverMenu(false);

            // Each Update moves the multiplier by 0.05, so a full swing between 0 and 1 takes 20
            // Updates. Being in a menu counts as not backtracking.
            TimeBacktrackMusicVolumeMulitplier += (TimeBacktracker.IsActive() && !inMenu ? -1 : 1) * 0.05f;
            TimeBacktrackMusicVolumeMulitplier = MathHelper.Clamp(TimeBacktrackMusicVolumeMulitplier, 0, 1);

            // Falls by 0.05 per Update while inMenu is true and rises otherwise, clamped the same
            // way.
            menuMusicVolumeMultiplier += (inMenu ? -1 : 1) * 0.05f;
            menuMusicVolumeMultiplier = MathHelper.Clamp(menuMusicVolumeMultiplier, 0, 1);

            // reduce volume when in menu
            var menuvolume = menuMusicVolumeMultiplier * 0.5f + 0.5f;


            // reduce volume during back tracking
            var backtrackingvolume = TimeBacktrackMusicVolumeMulitplier * 0.75f + 0.25f;


            // The menu factor spans 0.5 to 1 and the backtracking factor 0.25 to 1, so together
            // they never go below 0.125. Fully in a menu with the backtracking multiplier at 1
            // gives 0.5 times 1, which is 0.5.
            var volume = backtrackingvolume * menuvolume;

            // For example, MusicVolume 0.8 with a combined factor of 0.5 and a fade of 1 sends 0.4
            // to MediaPlayer.
            var musicvolume = MusicVolume * volume * MusicVolumeMultiplier;


            // i assume the XNA crashing on certain volumes is a bug with Vista
            musicvolume = MathHelper.Clamp(musicvolume, 0, 1);

            // MediaPlayer.Volume is written only when the value changes. previousMusicVolume is
            // updated even if the write throws, so that value is not sent again until the volume
            // changes.
            if (musicvolume != previousMusicVolume)
            {
                try
                {
                    MediaPlayer.Volume = musicvolume;
                }
                catch (Exception)
                {
                }

                previousMusicVolume = musicvolume;
            }

            #endregion Update Music Volume

            base.Update(gameTime);
        }

        #endregion

        /// <summary>
        /// Scans the pool in order for the first free slot, dropping disposed instances found along
        /// the way so their slots count as free. Returns -1 when all 64 slots hold live instances.
        /// </summary>
        private int GetAvailableSoundIndex()
        {
            for (int i = 0; i < playingSounds.Length; i++)
            {
                if (playingSounds[i] != null && playingSounds[i].IsDisposed)
                {
                    playingSounds[i] = null;
                }

                if (playingSounds[i] == null)
                {
                    return i;
                }
            }

            // well, nothing was available
            return -1;
        }

        /// <summary>
        /// Runs on the caller's thread. Each LoadSound only queues work, so this returns before any
        /// effect is loaded.
        /// </summary>
        public void LoadAllSounds()
        {
            LoadingThread();
        }

        private void LoadingThread()
        {
            //load level sounds
            LoadSound(SpecialSoundType.Snore, "Sounds\\default\\Snore");
            LoadSound(SpecialSoundType.WakeUp, "Sounds\\default\\WakeUp1");
            LoadSound(SpecialSoundType.BeingDrawn, "Sounds\\default\\BeingDrawn");
            LoadSound(SpecialSoundType.DoorError, "Sounds\\default\\DoorError");

            // Created after the first four loads are queued, not after they finish. PlaySound
            // falls back to it for any effect whose slot is still null.
            reversedAudioManager = new ReversedAudioManager(this);

            LoadSound(SpecialSoundType.Backtracking, "Sounds\\default\\Backtracking");

            //load menu sounds
            LoadSound(SpecialSoundType.MenuExit, "Sounds\\default\\MenuExit");
            LoadSound(SpecialSoundType.MenuSelect, "Sounds\\default\\MenuSelect");
            LoadSound(SpecialSoundType.MenuVolume, "Sounds\\default\\MenuVolume");
            LoadSound(SpecialSoundType.MenuScroll, "Sounds\\default\\MenuScroll");

            LoadSound(SpecialSoundType.CircularGravityField, "Sounds\\default\\CircularGravityField");

            LoadSound(SpecialSoundType.InVeil, "Sounds\\default\\InVeil");

            LoadSound(SpecialSoundType.InversionLoop, "Sounds\\default\\InversionRegionLoop");

            LoadSound(SpecialSoundType.WispPickUp, "Sounds\\default\\wispPickUp");
            LoadSound(SpecialSoundType.WingFlap, "Sounds\\default\\WingFlap");

            // A music file loaded as a SoundEffect, so it plays through PlaySound and the sound
            // volume rather than through MediaPlayer.
            LoadSound(SpecialSoundType.FinaleMusic, "Music\\Comfortable Mystery 3");

            LoadSound(SpecialSoundType.Explosion, "Sounds\\default\\Explosion");

            LoadSound(SpecialSoundType.BigFallLand, "Sounds\\default\\BigFallLand");

            LoadSound(SpecialSoundType.SitDown, "Sounds\\default\\SitDown");
            
            LoadSound(SpecialSoundType.EndNoise, "Sounds\\default\\EndNoise");
        }
        #region Get Tracks

        /// <summary>
        /// Retreives the file name involved with the given SoundType
        /// </summary>
        /// <param name="soundType">The specified SoundType to retreive.</param>
        /// <returns></returns>
        private SpecialSoundType GetFileName(SoundType soundType)
        {
            // One random number in [0, 1) is drawn on every call, even for types with a single
            // file. Chained thresholds split it evenly among the variants: for Shuffle, 0.6 passes
            // the 0.25 and 0.5 checks and returns Shuffle3.
            var rand = (float)rando.NextDouble();
            switch (soundType)
            {
                case SoundType.ButtonPress:
					return SpecialSoundType.ButtonPress;
                case SoundType.Footstep:
					return SpecialSoundType.Footstep;
                case SoundType.DoorEnter:
					return SpecialSoundType.DoorEnter;
                case SoundType.Erase:
					return SpecialSoundType.Erase;
                case SoundType.ClockTick:
					return SpecialSoundType.ClockTick;
                case SoundType.Shuffle:
					if (rand < 0.25f) return SpecialSoundType.Shuffle1;
					if (rand < 0.5f) return SpecialSoundType.Shuffle2;
					if (rand < 0.75f) return SpecialSoundType.Shuffle3;
					return SpecialSoundType.Shuffle4;
                case SoundType.BallRoll:
					return SpecialSoundType.BallRoll;
                case SoundType.BallRollGrass:
					return SpecialSoundType.BallRollGrass;
                case SoundType.WallMoving:
					return SpecialSoundType.WallMoving;
                case SoundType.WallStop:
					// Three equal shares, so 0.5 gives WallStop2.
					if (rand < 0.33333333f) return SpecialSoundType.WallStop1;
					if (rand < 0.66666667f) return SpecialSoundType.WallStop2;
					return SpecialSoundType.WallStop3;
                case SoundType.ClothRustle:
					if (rand < 0.2f) return SpecialSoundType.ClothRustle1;
					if (rand < 0.4f) return SpecialSoundType.ClothRustle2;
					if (rand < 0.6f) return SpecialSoundType.ClothRustle3;
					if (rand < 0.8f) return SpecialSoundType.ClothRustle4;
					return SpecialSoundType.ClothRustle5;
                case SoundType.TreeRustle:
					if (rand < 0.2f) return SpecialSoundType.TreeRustle1;
					if (rand < 0.4f) return SpecialSoundType.TreeRustle2;
					if (rand < 0.6f) return SpecialSoundType.TreeRustle3;
					if (rand < 0.8f) return SpecialSoundType.TreeRustle4;
					return SpecialSoundType.TreeRustle5;
                case SoundType.AppleFall:
					if (rand < 0.5f) return SpecialSoundType.AppleFall1;
					return SpecialSoundType.AppleFall2;
                case SoundType.AppleSnap:
					return SpecialSoundType.AppleSnap;
                case SoundType.InversionLoop:
					return SpecialSoundType.InversionLoop;
                case SoundType.BeingDrawn:
					return SpecialSoundType.BeingDrawn;
                case SoundType.DoorError:
					return SpecialSoundType.DoorError;
                case SoundType.KeyPickup:
					return SpecialSoundType.KeyPickup;
                case SoundType.DoorLock:
					return SpecialSoundType.DoorLock;
                case SoundType.DoorUnlock:
					return SpecialSoundType.DoorUnlock;
                case SoundType.MenuExit:
					return SpecialSoundType.MenuExit;
                case SoundType.MenuSelect:
					return SpecialSoundType.MenuSelect;
                case SoundType.MenuVolume:
					return SpecialSoundType.MenuVolume;
                case SoundType.MenuScroll:
					return SpecialSoundType.MenuScroll;
                case SoundType.CircularGravityField:
					return SpecialSoundType.CircularGravityField;
                case SoundType.Snore:
					return SpecialSoundType.Snore;
                case SoundType.WakeUp:
					return SpecialSoundType.WakeUp;
                case SoundType.ShuffleGrass:
					if (rand < 0.25f) return SpecialSoundType.ShuffleGrass1;
					if (rand < 0.5f) return SpecialSoundType.ShuffleGrass2;
					if (rand < 0.75f) return SpecialSoundType.ShuffleGrass3;
					return SpecialSoundType.ShuffleGrass4;
                case SoundType.FootstepGrass:
					// Seven shares of about a seventh each.
					if (rand < 0.14285715f) return SpecialSoundType.FootstepGrass1;
					if (rand < 0.2857143f) return SpecialSoundType.FootstepGrass2;
					if (rand < 0.42857143f) return SpecialSoundType.FootstepGrass3;
					if (rand < 0.5714286f) return SpecialSoundType.FootstepGrass4;
					if (rand < 0.7128571f) return SpecialSoundType.FootstepGrass5;
					if (rand < 0.85714287f) return SpecialSoundType.FootstepGrass6;
					return SpecialSoundType.FootstepGrass7;
                case SoundType.LandGrass:
					if (rand < 0.5f) return SpecialSoundType.LandGrass1;
					return SpecialSoundType.LandGrass2;
                case SoundType.Land:
					if (rand < 0.5f) return SpecialSoundType.Land1;
					return SpecialSoundType.Land2;
                case SoundType.Explosion:
					return SpecialSoundType.Explosion;
                case SoundType.Invert:
					return SpecialSoundType.Invert;
                case SoundType.KeySlide:
					return SpecialSoundType.KeySlide;
                case SoundType.Backtracking:
					return SpecialSoundType.Backtracking;
                case SoundType.EndNoise:
					return SpecialSoundType.EndNoise;
                case SoundType.BigFallLand:
					return SpecialSoundType.BigFallLand;
                case SoundType.SitDown:
					return SpecialSoundType.SitDown;
                case SoundType.ClockChime:
					return SpecialSoundType.ClockChime;
                case SoundType.MenaceGrowl:
					// Always the first growl variant.
					return SpecialSoundType.MenaceGrowl1;
                case SoundType.Hypercube:
					return SpecialSoundType.Hypercube;
                case SoundType.HypercubeActivate:
					return SpecialSoundType.HypercubeActivate;
                case SoundType.InVeil:
					return SpecialSoundType.InVeil;
                case SoundType.EnterVeil:
					return SpecialSoundType.EnterVeil;
                case SoundType.ExitVeil:
					return SpecialSoundType.ExitVeil;
                case SoundType.FinaleMusic:
					return SpecialSoundType.FinaleMusic;
                case SoundType.ClockSqueak1:
					return SpecialSoundType.ClockSqueak1;
                case SoundType.ClockSqueak2:
					return SpecialSoundType.ClockSqueak2;
                case SoundType.PocketReachIn:
					return SpecialSoundType.PocketReachIn;
                case SoundType.PocketReachOut:
					return SpecialSoundType.PocketReachOut;
                case SoundType.WispPickUp:
					return SpecialSoundType.WispPickUp;
                case SoundType.WingFlap:
					return SpecialSoundType.WingFlap;
                case SoundType.Chain:
                    if (rand < 0.2f) return SpecialSoundType.Chain0;
                    if (rand < 0.4f) return SpecialSoundType.Chain1;
                    if (rand < 0.6f) return SpecialSoundType.Chain2;
                    if (rand < 0.8f) return SpecialSoundType.Chain3;
                    return SpecialSoundType.Chain4;
            }
            // Any SoundType without a case falls back to FootstepGrass7.
            return SpecialSoundType.FootstepGrass7;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a sound for moving with one for stopping, plus velocity bounds; it only stores these
    /// values.
    /// </summary>
    class MovementSoundData
    {
        public float MaxVelocity;
        public float MaxVelocityChange;
        public float MinVelocityChange;
        public SoundType MovingSound;
        public SoundType StopSound;

        /// <summary>
        /// In the argument order, minVelocityChange comes before maxVelocityChange.
        /// </summary>
        public MovementSoundData(SoundType movingSound, SoundType stopSound, float maxVelocity, float minVelocityChange, float maxVelocityChange)
        {
            MovingSound = movingSound;
            StopSound = stopSound;
            MaxVelocity = maxVelocity;
            MinVelocityChange = minVelocityChange;
            MaxVelocityChange = maxVelocityChange;
        }
    }
}
