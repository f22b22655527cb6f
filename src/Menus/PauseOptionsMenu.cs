/*
 * Builds the options submenu opened from pause. It has two volume entries, a clear-data entry and
 * display, controls and language entries. A tilt entry is added only after tilt has been seen, and
 * a rumble entry only when the local mobile flag is set. The last entry runs a delegate supplied
 * by the caller to leave the menu. As in the pause menu, a static index remembers the selection
 * across instances.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    internal class PauseOptionsMenu : Menu
    {
        public static int LastIndex;

        public PauseOptionsMenu(MenuAction[] actions, IMenuDelegate exitingDelegate)
            : base(new Vector2(960, 540), actions)
        {
            var isMobileDevice = false;
            // The false and true arguments choose music and sound respectively. Passing null
            // actions gives each entry its default left and right volume actions.
            Add(new NumericControlMenuEntry(StringManager.GetString(Phrase.MusicVolume), null, false, Vector2.Zero));
            Add(new NumericControlMenuEntry(StringManager.GetString(Phrase.SoundVolume), null, true, Vector2.Zero));
            Add(new MenuEntry(StringManager.GetString(Phrase.ClearSavedGameData), new[]{new MenuAction(ActionType.Select, new LaunchVerifyClearDataScreenDelegate())}, Vector2.Zero));

            if(isMobileDevice)
                Add(new RumbleControlMenuEntry(Vector2.Zero));
            if(PCIntegrator.HasEverTilted)
                Add(new TiltControlMenuEntry(Vector2.Zero));
            Add(new MenuEntry(StringManager.GetString(Phrase.DisplaySettings), new[]{new MenuAction(ActionType.Select, new GraphicsAdjustmentLaunchDelegate())}, Vector2.Zero));
            Add(new MenuEntry(StringManager.GetString(Phrase.Controls), new[]{new MenuAction(ActionType.Select, new ControllerInfoLaunchDelegate())}, Vector2.Zero));
            Add(new LanguageControlMenuEntry(Vector2.Zero));
            // Go Back runs whichever exitingDelegate the caller passed in, so the caller decides
            // where leaving this menu leads.
            Add(new MenuEntry(StringManager.GetString(Phrase.GoBack), new[]{new MenuAction(ActionType.Select, exitingDelegate)}, Vector2.Zero));

            // The entry count varies with the conditional tilt and rumble entries, so the saved
            // index is bounds-checked before it is restored.
            if(PauseOptionsMenu.LastIndex >= 0 && PauseOptionsMenu.LastIndex < base.Count)
            {
                this.CurrentSelected = PauseOptionsMenu.LastIndex;
            }
            else
            {
                PauseOptionsMenu.LastIndex = 0;
            }
            CreateLinking(true);
        }

        public override void Update()
        {
            base.Update();
            PauseOptionsMenu.LastIndex = this.CurrentSelected;
        }

    }
}
