/*
 * A two-entry confirmation menu. The first entry runs QuitTopDelegate, and the second runs
 * RestartDelegate.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    class VerifyResetMenu: Menu
    {
        public VerifyResetMenu(Vector2 position)
            : base(position, new MenuAction[0])
        {
            this.Add(new MenuEntry(StringManager.GetString(Phrase.ReturnToMenu), new[]{new MenuAction(ActionType.Select, new QuitTopDelegate())}, Vector2.Zero));
            this.Add(new MenuEntry(StringManager.GetString(Phrase.VerifyRestartYes), new[]{new MenuAction(ActionType.Select, new RestartDelegate())}, Vector2.Zero));
            // Links are built only after both entries are added, with the false argument the other
            // confirmation menus also use.
            CreateLinking(false);
        }
    }
}
