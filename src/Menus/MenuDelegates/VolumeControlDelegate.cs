/*
 * Moves the sound or music volume one tenth in the chosen direction, plays the volume sound and
 * writes the settings file.
 */
using Microsoft.Xna.Framework;
using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Storage;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Turns the sound or the music volume up or down by a tenth, between 0 and 1, and saves the settings.
    /// </summary>
    class VolumeControlDelegate : IMenuDelegate
    {
        private readonly bool increase;

        private readonly bool isSound;

        public VolumeControlDelegate(bool isSound, bool increase)
        {
            this.isSound = isSound;
            this.increase = increase;
        }

        public void Run()
        {
            var step = increase ? 1 : -1;
            if(isSound)
            {
                // Rounding to whole tenths first keeps float drift from piling up: a volume of 0.7
                // becomes 7, plus 1 is 8, and is stored as 0.8; at 10 an increase clamps back to
                // 10, and at 0 a decrease stays 0.
                GameWorld.audioManager.SoundVolume = MathHelper.Clamp((int)System.Math.Round(GameWorld.audioManager.SoundVolume * 10) + step, 0, 10) * 0.1f;
            }
            else
            {
                GameWorld.audioManager.MusicVolume = MathHelper.Clamp((int)System.Math.Round(GameWorld.audioManager.MusicVolume * 10) + step, 0, 10) * 0.1f;
            }
            GameWorld.audioManager.PlaySound(false, SoundType.MenuVolume, 0.5f);
            SettingsManager.WriteFile();
        }
    }
}
