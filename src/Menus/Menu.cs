using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Rendering;

namespace TheBridge.Menus
{
    /// <summary>
    /// A list of entries drawn around the menu's position. The selected entry runs its own actions; the menu moves
    /// the selection along the entries' links and runs the menu's own actions (going back, pausing) whatever is selected.
    /// </summary>
    internal class Menu : List<MenuEntry>
    {
        #region Constants

        /// <summary>
        /// The distance between the centres of two entries one under the other.
        /// </summary>
        public const float VerticalSpacing = 100f;

        /// <summary>
        /// The space between two entries side by side.
        /// </summary>
        public const float HorizontalGap = 150f;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Index into this list. It must be in range whenever Update runs.
        /// </summary>
        public int CurrentSelected;

        private readonly MenuAction[] actions;

        private readonly Vector2 position;

        #endregion Fields

        #region Constructors and Destructors

        public Menu(Vector2 position, MenuAction[] actions)
        {
            this.position = position;
            this.actions = actions;
            this.CurrentSelected = 0;
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        /// <summary>
        /// Lays the entries out centred on the menu's position, one under the other or side by side,
        /// links each to its neighbours and shows the selected one highlighted.
        /// </summary>
        public void CreateLinking(bool vertical)
        {
            if(vertical)
            {
                for(var i = 0; i < this.Count; i++)
                {
                    // Centred on 0: 3 entries land at -100, 0 and 100, and 4 at -150, -50, 50 and
                    // 150.
                    this[i].position = new Vector2(0, (i - (this.Count - 1) / 2f) * VerticalSpacing);
                }
            }
            else
            {
                var widths = new float[this.Count];
                // Gaps only between entries, then every width is added. Widths 200 and 300 give a
                // total of 650, with centres at -225 and 175.
                var totalWidth = HorizontalGap * (this.Count - 1);
                for(var i = 0; i < this.Count; i++)
                {
                    // Measured at the highlighted scale, so a highlighted entry never overlaps its
                    // neighbours.
                    widths[i] = Drawer.fontBold.MeasureString(this[i].Text).X * MenuEntry.HighlightedScale * Drawer.FontUpscale;
                    totalWidth += widths[i];
                }
                var x = -totalWidth / 2f;
                for(var i = 0; i < this.Count; i++)
                {
                    this[i].position = new Vector2(x + widths[i] / 2f, 0);
                    x += widths[i] + HorizontalGap;
                }
            }

            for(var i = 0; i < this.Count; i++)
            {
                // The ends link to null, so the selection stops at the first and last entries
                // instead of wrapping.
                var previous = i > 0 ? this[i - 1] : null;
                var next = i < this.Count - 1 ? this[i + 1] : null;
                // Only one axis is linked; links on the other axis are left as they were.
                if(vertical)
                {
                    this[i].UpperMenu = previous;
                    this[i].LowerMenu = next;
                }
                else
                {
                    this[i].LeftMenu = previous;
                    this[i].RightMenu = next;
                }
                this[i].SetInstantlyHighlightedValues(i == this.CurrentSelected);
            }
        }

        public virtual void Update()
        {
            // The menu's own actions, such as going back, run whatever entry is selected, and
            // before the selection moves.
            for(var i = 0; i < this.actions.Length; i++)
            {
                this.actions[i].TryRunDelegate(false);
            }

            var selected = this[this.CurrentSelected];
            MenuEntry next = null;
            // Only one direction counts per frame, checked in the order up, down, left, right.
            if(GameWorld.controller.ContainsAsBool(ActionType.SelectionUp))
            {
                next = selected.UpperMenu;
            }
            else if(GameWorld.controller.ContainsAsBool(ActionType.SelectionDown))
            {
                next = selected.LowerMenu;
            }
            else if(GameWorld.controller.ContainsAsBool(ActionType.SelectionLeft))
            {
                next = selected.LeftMenu;
            }
            else if(GameWorld.controller.ContainsAsBool(ActionType.SelectionRight))
            {
                next = selected.RightMenu;
            }
            if(next != null)
            {
                // Every link must point to an entry of this menu, because the index comes from
                // IndexOf.
                this.CurrentSelected = this.IndexOf(next);
                GameWorld.audioManager.PlaySound(false, SoundType.MenuScroll, 0.35f);
            }

            // Entries update after the move, so the highlight follows in the same frame.
            for(var i = 0; i < this.Count; i++)
            {
                this[i].Update(i == this.CurrentSelected);
            }
        }

        public void Draw()
        {
            for(var i = 0; i < this.Count; i++)
            {
                this[i].Draw(this.position);
            }
        }

        #endregion Public Methods and Operators
    }
}
