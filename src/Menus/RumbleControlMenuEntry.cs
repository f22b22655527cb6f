/*
 * Shows controller rumble as an On or Off label. Select, left and right each run a
 * ToggleRumbleDelegate. Update polls Controller.EnableRumbling each frame. When the flag changes,
 * it rebuilds the label, plays the menu select sound, and triggers a rumble if rumbling was just
 * turned on.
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
    internal class RumbleControlMenuEntry : MenuEntry
    {
        /// <summary>
        /// Starts equal to the current flag, so no label rebuild or sound happens on the first
        /// Update.
        /// </summary>
        private bool previouslyToggled;

        public RumbleControlMenuEntry(Vector2 position)
            : base(StringManager.GetString(Phrase.ControllerRumble) + " - " + (Controller.EnableRumbling ? StringManager.GetString(Phrase.On) : StringManager.GetString(Phrase.Off)),
                new MenuAction[]{new MenuAction(ActionType.Select, new ToggleRumbleDelegate()), new MenuAction(ActionType.SelectionRight, new ToggleRumbleDelegate()), new MenuAction(ActionType.SelectionLeft, new ToggleRumbleDelegate())},
                position)
        {
            this.previouslyToggled = Controller.EnableRumbling;
        }

        public override void Update(bool highlighted)
        {
            if(this.previouslyToggled != Controller.EnableRumbling)
            {
                this.previouslyToggled = Controller.EnableRumbling;
                this.Text = StringManager.GetString(Phrase.ControllerRumble) + " - " + (Controller.EnableRumbling ? StringManager.GetString(Phrase.On) : StringManager.GetString(Phrase.Off));
                this.particles.ClearText();
                this.particles.AddText(this.Text, Vector2.Zero, HighlightedScale, true, false);
                GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
                // The rumble happens only when the new state is on.
                if(Controller.EnableRumbling)
                    GameWorld.controller.Rumble(true);
            }
            base.Update(highlighted);
        }
    }
}
