/*
 * Shows tilt detection in one of three states: off, on, or on with inversion. A nullable bool
 * tracks which one applies. Select and right run ToggleTiltDelegate(true), and left runs
 * ToggleTiltDelegate(false). Update compares the stored state with the live controller flags each
 * frame. When they differ, it rebuilds the label and plays the menu select sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    internal class TiltControlMenuEntry : MenuEntry
    {
        private bool? previouslyToggled;

        public TiltControlMenuEntry(Vector2 position)
            : base(StringManager.GetString(Phrase.TiltDetection) + " - " + (Controller.EnableTilt ? Controller.InvertTilt ? StringManager.GetString(Phrase.TiltInversion) : StringManager.GetString(Phrase.On) : StringManager.GetString(Phrase.Off)),
                new MenuAction[]{
                    new MenuAction(ActionType.Select,new ToggleTiltDelegate(true)),
                    new MenuAction(ActionType.SelectionRight,new ToggleTiltDelegate(true)),
                    new MenuAction(ActionType.SelectionLeft,new ToggleTiltDelegate(false))},
                position)
        {
            this.previouslyToggled = this.GetToggledValue();
        }
        /// <summary>
        /// Returns false when tilt is disabled, regardless of inversion. It returns true when tilt
        /// is enabled and not inverted, and null when it is enabled and inverted. For example,
        /// EnableTilt true with InvertTilt true gives null and the TiltInversion label.
        /// </summary>
        private bool? GetToggledValue()
        {
            if(Controller.EnableTilt)
            {
                if(Controller.InvertTilt)
                    return null;
                else return true;
            }
            else return false;
        }
        public override void Update(bool highlighted)
        {
            // Nullable comparison, so a change between null and true counts as a change too.
            if(this.previouslyToggled != this.GetToggledValue())
            {
                this.previouslyToggled = this.GetToggledValue();
                this.Text = StringManager.GetString(Phrase.TiltDetection) + " - " + (Controller.EnableTilt ? Controller.InvertTilt ? StringManager.GetString(Phrase.TiltInversion) : StringManager.GetString(Phrase.On) : StringManager.GetString(Phrase.Off));
                this.particles.ClearText();
                this.particles.AddText(Text, Vector2.Zero, HighlightedScale, true, false);
                GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
            }
            base.Update(highlighted);
        }
    }
}
