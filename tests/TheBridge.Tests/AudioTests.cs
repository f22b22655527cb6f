using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Storage;
using Xunit;

namespace TheBridge.Tests
{
    /// <summary>
    /// Shares the one GameFixture with every other class in the "Game" collection, so these tests
    /// and those classes' tests all drive the same running game.
    /// </summary>
    [Collection("Game")]
    public class AudioTests
    {
        private readonly GameFixture fixture;

        public AudioTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private static AudioManager Audio
        {
            get { return GameWorld.audioManager; }
        }

        [Fact]
        public void EnteringALevelStartsItsSongAndFadesItIn()
        {
            // Plays as if the full game were bought. The finally puts trial mode back, so later
            // tests on the shared game see the default.
            Guide.SimulateTrialMode = false;
            try
            {
                // No song playing, the music at full volume.
                Audio.StopSong();
                Audio.LoadSong(string.Empty, string.Empty);
                Audio.FadeSong(1, 0);
                fixture.Step();
                fixture.Step();
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);

                LevelManager.SwitchToLevel(LevelTitle.World1Level2);
                // StepUntil's limit is wall-clock seconds from a Stopwatch, not game time, so 40
                // allows for slow test frames.
                Assert.True(fixture.StepUntil(() => MediaPlayer.State == MediaState.Playing, 40));
                Assert.Equal("Wizardtorium", Audio.CurrentSong);
                Assert.Equal("Wizardtorium", MediaPlayer.Queue.ActiveSong.Name);
                Assert.True(MediaPlayer.IsRepeating);

                // The song fades in from silence over four seconds, up to the music volume of the settings.
                Assert.True(Audio.MusicVolumeMultiplier < 0.5f);
                // The fade takes four seconds of game time; eight wall-clock seconds leave room
                // for slow frames.
                Assert.True(fixture.StepUntil(() => Audio.MusicVolumeMultiplier > 0.999f, 8));
                // One more frame, so the last multiplier reaches MediaPlayer.Volume before it is
                // compared (to two decimals).
                fixture.Step();
                Assert.Equal(Audio.MusicVolume, MediaPlayer.Volume, 2);

                // The next level of the same world keeps the song playing on.
                LevelManager.SwitchToLevel(LevelTitle.World1Level3);
                Assert.True(fixture.StepUntil(() => GameWorld.player.level is World1Level3, 40));
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal("Wizardtorium", MediaPlayer.Queue.ActiveSong.Name);
                Assert.True(Audio.MusicVolumeMultiplier > 0.99f);

                // Leaving a world's last level fades the music out.
                LevelManager.TryFadeMusic(LevelTitle.World1Level6);
                Assert.True(fixture.StepUntil(() => Audio.MusicVolumeMultiplier < 0.01f, 4));
            }
            finally
            {
                // Restores the default even when an assertion above fails.
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void SoundsAndMusicPlayAtTheVolumesTheSettingsGive()
        {
            try
            {
                // Settings volumes are in tenths: Music Volume 3 gives 0.3 and Sound Volume 5
                // gives 0.5.
                SettingsManager.MakeFromString("Music Volume:3; Sound Volume:5");
                Assert.Equal(0.5f, SoundEffect.MasterVolume, 3);
                Assert.Equal(0.3f, Audio.MusicVolume, 3);

                // A sound plays at the volume asked for, under the master volume of the settings.
                AudioManager.SoundInformation? sound = Audio.PlaySound(true, SoundType.MenuSelect, 0.6f);
                Assert.NotNull(sound);
                Assert.Equal(SoundState.Playing, sound.Value.SoundEffectInstance.State);
                // The instance keeps the 0.6 it was asked for; the 0.5 of the settings applies
                // separately, as SoundEffect.MasterVolume.
                Assert.Equal(0.6f, sound.Value.SoundEffectInstance.Volume, 3);
                sound.Value.SoundEffectInstance.Stop();

                // On the bridge the master volume is full and each sound carries the sound volume itself.
                Audio.IsInBridgeMusicMode = true;
                try
                {
                    Assert.Equal(1f, SoundEffect.MasterVolume);
                    Assert.Equal(0.5f, Audio.SoundVolume, 3);
                    sound = Audio.PlaySound(true, SoundType.Footstep, 0.6f);
                    // 0.6 asked for × 0.5 sound volume = 0.3, now carried by the instance itself.
                    Assert.Equal(0.3f, sound.Value.SoundEffectInstance.Volume, 3);
                    sound.Value.SoundEffectInstance.Stop();
                }
                finally
                {
                    Audio.IsInBridgeMusicMode = false;
                }
                // Leaving bridge mode puts the master volume back to the settings' 0.5.
                Assert.Equal(0.5f, SoundEffect.MasterVolume, 3);

                // Silent sounds are not played at all.
                Assert.Null(Audio.PlaySound(false, SoundType.Footstep, 0f));

                // The music volume goes to the media player, scaled by the fade.
                Audio.FadeSong(1, 0.1f);
                // On failure, the message shows how far the fade got and which screen was on top.
                Assert.True(fixture.StepUntil(() => Audio.MusicVolumeMultiplier == 1, 2), $"{Audio.MusicVolumeMultiplier} {GameFixture.Top}");
                fixture.Step();
                // 0.3 is the music volume from the settings above.
                Assert.Equal(0.3f * Audio.MusicVolumeMultiplier, MediaPlayer.Volume, 3);

                // The options menu turns the volumes by tenths.
                new TheBridge.Menus.MenuDelegates.VolumeControlDelegate(true, true).Run();
                new TheBridge.Menus.MenuDelegates.VolumeControlDelegate(false, false).Run();
                Assert.Equal(0.6f, SoundEffect.MasterVolume, 3);
                Assert.Equal(0.2f, Audio.MusicVolume, 3);
            }
            finally
            {
                // Puts back 8 and 8 and writes them to the settings file, so later tests on the
                // shared game and its save folder start from these volumes.
                SettingsManager.MakeFromString("Music Volume:8; Sound Volume:8");
                SettingsManager.WriteFile();
            }
        }

        [Fact]
        public void EverySoundTypePlaysALoadedSound()
        {
            foreach (SoundType soundType in Enum.GetValues<SoundType>())
            {
                // Several draw one of a few files at random: play each a few times.
                for (int i = 0; i < 8; i++)
                {
                    AudioManager.SoundInformation? sound = Audio.PlaySound(true, soundType, 0.5f);
                    Assert.True(sound.HasValue, soundType.ToString());
                    Assert.Equal(SoundState.Playing, sound.Value.SoundEffectInstance.State);
                    // Disposed at once, so eight instances per sound type don't pile up.
                    sound.Value.SoundEffectInstance.Dispose();
                }
                fixture.Step();
            }
        }
    }
}
