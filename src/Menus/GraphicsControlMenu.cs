/*
 * Builds a grid of window-size entries, keeping only the resolutions that fit the current screen
 * bounds, each selecting a WindowResizeDelegate, then a go-back entry, and links the entries by
 * hand rather than through CreateLinking.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;
using TheBridge.Rendering;

namespace TheBridge.Menus
{
    /// <summary>
    /// The window sizes (Drawer.Resolutions that fit the screen) in two columns, the first at the menu's position,
    /// the second as far right of the centre, then an entry to go back beneath them.
    /// </summary>
    internal class GraphicsControlMenu : Menu
    {
        public const int Columns = 2;

        public const float RowSpacing = 100f;

        public GraphicsControlMenu(Vector2 position, MenuAction[] actions, IMenuDelegate goBack)
            : base(position, actions)
        {
            // Mirrors the first column about the screen centre: with the centre at 640 and the
            // menu at 340, the spacing is 600, so the second column lands at 940.
            var columnSpacing = 2 * (Drawer.Center.X - position.X);
            for(var i = 0; i < Drawer.Resolutions.Length; i++)
            {
                var resolution = Drawer.Resolutions[i];
                if(resolution.X > Drawer.CurrentScreenBounds.X || resolution.Y > Drawer.CurrentScreenBounds.Y)
                {
                    continue;
                }
                // Count only grows for resolutions that fit, so skipped sizes leave no gaps in the
                // grid.
                var column = Count % Columns;
                var row = Count / Columns;
                Add(new MenuEntry(resolution.X + " x " + resolution.Y, new[]{new MenuAction(ActionType.Select, new WindowResizeDelegate(false, resolution.X, resolution.Y))}, new Vector2(column * columnSpacing, (row + 1) * RowSpacing)));
            }
            // Rounds the row count up: 5 entries give 3 rows, so go back sits at 4.5 spacings,
            // midway between the columns.
            var rows = (Count + Columns - 1) / Columns;
            Add(new MenuEntry(StringManager.GetString(Phrase.GoBack), new[]{new MenuAction(ActionType.Select, goBack)}, new Vector2(columnSpacing / 2, (rows + 1.5f) * RowSpacing)));

            var goBackEntry = this[Count - 1];
            for(var i = 0; i < Count - 1; i++)
            {
                this[i].UpperMenu = i >= Columns ? this[i - Columns] : null;
                // The bottom entry of each column leads down to go back.
                this[i].LowerMenu = i + Columns < Count - 1 ? this[i + Columns] : goBackEntry;
                this[i].LeftMenu = i % Columns > 0 ? this[i - 1] : null;
                // Right links stay inside a row and never reach go back.
                this[i].RightMenu = i % Columns < Columns - 1 && i + 1 < Count - 1 ? this[i + 1] : null;
            }
            // If no resolution fits, go back is the only entry and has no upper link.
            goBackEntry.UpperMenu = Count > 1 ? this[Count - 2] : null;
            this[CurrentSelected].SetInstantlyHighlightedValues(true);
        }
    }
}
