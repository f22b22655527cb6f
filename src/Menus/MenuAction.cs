/*
 * Pairs one controller action with an IMenuDelegate and runs the delegate whenever TryRunDelegate
 * finds that action in GameWorld.controller.
 */
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Menus.MenuDelegates;

namespace TheBridge.Menus
{
    /// <summary>
    /// Runs a delegate when the controller presses an action (or, for Select, when the entry is touched).
    /// </summary>
    internal class MenuAction
    {
        #region Fields

        public readonly ActionType actionType;

        private readonly IMenuDelegate menuDelegate;

        #endregion Fields

        #region Constructors and Destructors

        public MenuAction(ActionType actionType, IMenuDelegate menuDelegate)
        {
            this.actionType = actionType;
            this.menuDelegate = menuDelegate;
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        public void TryRunDelegate(bool isBeingTouched)
        {
            // A touch stands in only for Select, so touching an entry never fires its Back or
            // other actions, while a pressed action fires whether or not the entry is touched.
            if(GameWorld.controller.ContainsAsBool(this.actionType) || (isBeingTouched && this.actionType == ActionType.Select))
            {
                this.menuDelegate.Run();
            }
        }

        #endregion Public Methods and Operators
    }
}
