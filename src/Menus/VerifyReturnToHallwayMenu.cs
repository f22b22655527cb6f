/*
 * A two-entry confirmation menu. The first entry runs QuitTopDelegate, and the second runs
 * GoToHallwayDelegate, the delegate the pause menu uses directly when no confirmation is needed.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    class VerifyReturnToHallwayMenu: Menu
    {
        public VerifyReturnToHallwayMenu(Vector2 position)
            : base(position, new MenuAction[0])
        {
            this.Add(new MenuEntry(StringManager.GetString(Phrase.ReturnToMenu), new[]{new MenuAction(ActionType.Select, new QuitTopDelegate())}, Vector2.Zero));
            this.Add(new MenuEntry(StringManager.GetString(Phrase.VerifyReturnToHallwayYes), new[]{new MenuAction(ActionType.Select, new GoToHallwayDelegate())}, Vector2.Zero));
            // Built after both entries are added, with the false argument shared by the
            // confirmation menus.
            CreateLinking(false);
        }
    }
}
