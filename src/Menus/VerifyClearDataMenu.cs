/*
 * A two-entry confirmation menu. The first entry runs PauseToOptionsMenuDelegate, and the second
 * runs ClearGameSaveDelegate.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    class VerifyClearDataMenu: Menu
    {

        public VerifyClearDataMenu(Vector2 position)
            : base(position, new MenuAction[0])
        {
            Add(new MenuEntry(StringManager.GetString(Phrase.ReturnToMenu), new[]{new MenuAction(ActionType.Select, new PauseToOptionsMenuDelegate())}, Vector2.Zero));
            Add(new MenuEntry(StringManager.GetString(Phrase.VerifyClearDataYes), new[]{new MenuAction(ActionType.Select, new ClearGameSaveDelegate())}, Vector2.Zero));
            // Links are built after both entries are added. The false argument differs from the
            // pause menus, which pass true.
            CreateLinking(false);
        }
    }
}
