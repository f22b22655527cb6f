/*
 * Shows a music or sound volume as a label of the form "phrase - N", where N is the volume times
 * ten, rounded. It makes sure left, right and select input on the entry drive a
 * VolumeControlDelegate for the chosen channel. The constructor either builds a default action
 * pair or rewrites and extends the actions it is given. Update polls the live volume each frame
 * and rebuilds the particle text only when the value has changed since the last poll.
 */
using Microsoft.Xna.Framework;
using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    class NumericControlMenuEntry : MenuEntry
    {
        /// <summary>
        /// Chooses the channel: true reads and changes sound volume, false reads and changes music
        /// volume.
        /// </summary>
        private readonly bool isSound;

        /// <summary>
        /// The volume shown by the current label. The constructor sets it to -1, so the first
        /// Update rebuilds the placeholder " - 10" label from the live volume unless the volume is
        /// exactly -1.
        /// </summary>
        private float previousValue;

        public NumericControlMenuEntry(string number, MenuAction[] actions, bool isSound, Vector2 position)
            : base(number + " - 10", actions, position)
        {
            this.isSound = isSound;
            // Without given actions, only right (true variant) and left (false variant) are
            // attached. Select gets no action.
            if(this.actions == null)
            {
                this.actions = new MenuAction[2];
                this.actions[0] = new MenuAction(ActionType.SelectionRight, new VolumeControlDelegate(isSound, true));
                this.actions[1] = new MenuAction(ActionType.SelectionLeft, new VolumeControlDelegate(isSound, false));
            }
            else 
            {
                var haveSelect = false;
                var haveRight = false;
                var haveLeft = false;
                // The base stored the same array, so replacing actions[i] here also replaces it in
                // this.actions. Existing right, select and left slots are swapped for volume
                // delegates in place: right and select take the true variant, left takes the false
                // variant. Every other action is kept as given.
                for(var i = 0; i < actions.Length; i ++)
                {
                    if(actions[i] != null)
                    {
                        if(actions[i].actionType == ActionType.SelectionRight)
                        {
                            haveRight = true;
                            this.actions[i] = new MenuAction(ActionType.SelectionRight, new VolumeControlDelegate(isSound, true));
                        }
                        if(actions[i].actionType == ActionType.Select)
                        {
                            haveSelect = true;
                            this.actions[i] = new MenuAction(ActionType.Select, new VolumeControlDelegate(isSound, true));
                        }
                        if(actions[i].actionType == ActionType.SelectionLeft)
                        {
                            haveLeft = true;
                            this.actions[i] = new MenuAction(ActionType.SelectionLeft, new VolumeControlDelegate(isSound, false));
                        }

                    }
                }

                //If there is not already a select action set on an action which will activate while you are keyed with this menu entry, set it
                if(!haveLeft || !haveRight || !haveSelect)
                {
                    // Missing kinds are appended in the order left, right, select, each one
                    // shifted past the ones already added. Example: given only [Select], the new
                    // array has length 1 + 1 + 1 = 3, with left at index 1 and right at index 1 +
                    // 1 = 2.
                    var nActions = new MenuAction[actions.Length + (haveLeft ? 0 : 1) + (haveRight ? 0 : 1) + (haveSelect ? 0 : 1)];
                    for(var i = 0; i < actions.Length; i ++)
                    {
                        nActions[i] = actions[i];
                    }

                    if(!haveLeft)
                        nActions[actions.Length] = new MenuAction(ActionType.SelectionLeft, new VolumeControlDelegate(isSound, false));
                    if(!haveRight)
                        nActions[actions.Length + (haveLeft ? 0 : 1)] = new MenuAction(ActionType.SelectionRight, new VolumeControlDelegate(isSound, true));
                    if(!haveSelect)
                        nActions[actions.Length + (haveLeft ? 0 : 1) + (haveRight ? 0 : 1)] = new MenuAction(ActionType.Select, new VolumeControlDelegate(isSound, true));
                    this.actions = nActions;
                }
            }
            this.previousValue = -1;
        }

        public override void Update(bool highlighted)
        {
            var haveToResetText = false;
            if(isSound)
            {
                // The float volume is compared exactly, so any change, however small, rebuilds the
                // label. For example, a volume of 0.7 is shown as 7.
                if(GameWorld.audioManager.SoundVolume != previousValue)
                {
                    Text = StringManager.GetString(Phrase.SoundVolume) + " - " + (int)System.Math.Round(GameWorld.audioManager.SoundVolume * 10);
                    previousValue = GameWorld.audioManager.SoundVolume;
                    haveToResetText = true;
                }
            }
            else if(GameWorld.audioManager.MusicVolume != previousValue)
            {
                Text = StringManager.GetString(Phrase.MusicVolume) + " - " + (int)System.Math.Round(GameWorld.audioManager.MusicVolume * 10);
                previousValue = GameWorld.audioManager.MusicVolume;
                haveToResetText = true;
            }

            // The particle text is rebuilt at the highlighted scale, the same way the base
            // constructor lays it out. Otherwise the old label would keep drawing.
            if(haveToResetText)
            {
                this.particles.ClearText();
                this.particles.AddText(Text, Vector2.Zero, HighlightedScale, true, false);
            }
            base.Update(highlighted);
        }
    }
}
