/*
 * A two-entry confirmation menu. The first entry runs QuitTopDelegate, and the second runs
 * QuitGameDelegate.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    class VerifyExitMenu: Menu
    {
        public VerifyExitMenu(Vector2 position)
            : base(position, new MenuAction[0])
        {
            Initialize();
        }

        public void Initialize()
        {
            // Clear first, so Initialize can be called again without duplicating the two entries.
            Clear();
            Add(new MenuEntry(StringManager.GetString(Phrase.ReturnToMenu), new[]{new MenuAction(ActionType.Select, new QuitTopDelegate())}, Vector2.Zero));
            Add(new MenuEntry(StringManager.GetString(Phrase.VerifyQuitYes), new[]{new MenuAction(ActionType.Select, new QuitGameDelegate())}, Vector2.Zero));
            // Called after both entries exist, with the same false argument as the other
            // confirmation menus.
            CreateLinking(false);
        }
    }
}
