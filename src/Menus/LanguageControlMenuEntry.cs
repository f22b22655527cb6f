/*
 * Lets the player cycle languages while the entry is highlighted and saves each change. It keeps
 * the index it last showed so that it can tell when the language has changed. It then redraws its
 * text, which also catches changes made elsewhere.
 */
using Microsoft.Xna.Framework;
using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Storage;

namespace TheBridge.Menus
{
    /// <summary>
    /// Shows the current language by its own name; left and right (or select) step through StringManager's languages,
    /// and the choice is saved with the settings. A language whose strings file is missing reads in English.
    /// </summary>
    internal class LanguageControlMenuEntry : MenuEntry
    {
        private int previousLanguageIndex;

        public LanguageControlMenuEntry(Vector2 position)
            : base(StringManager.Languages[StringManager.CurrentLanguageIndex], null, position)
        {
            this.previousLanguageIndex = StringManager.CurrentLanguageIndex;
        }

        public override void Update(bool highlighted)
        {
            if(highlighted && !this.ForceHighlighted)
            {
                var step = 0;
                if(GameWorld.controller.ContainsAsBool(ActionType.SelectionRight) || GameWorld.controller.ContainsAsBool(ActionType.Select))
                {
                    step = 1;
                }
                else if(GameWorld.controller.ContainsAsBool(ActionType.SelectionLeft))
                {
                    // Adding Length - 1 modulo Length steps back one: with 3 languages, index 0
                    // becomes 2.
                    step = StringManager.Languages.Length - 1;
                }
                if(step != 0)
                {
                    StringManager.CurrentLanguageIndex = (StringManager.CurrentLanguageIndex + step) % StringManager.Languages.Length;
                    SettingsManager.WriteFile();
                }
            }
            // Also catches a change made elsewhere, so the shown name and the sound follow any
            // switch.
            if(this.previousLanguageIndex != StringManager.CurrentLanguageIndex)
            {
                this.previousLanguageIndex = StringManager.CurrentLanguageIndex;
                this.Text = StringManager.Languages[StringManager.CurrentLanguageIndex];
                // The old name's particles are cleared first so the two names don't overlap.
                this.particles.ClearText();
                this.particles.AddText(this.Text, Vector2.Zero, HighlightedScale, true, false);
                GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            }
            base.Update(highlighted);
        }
    }
}
