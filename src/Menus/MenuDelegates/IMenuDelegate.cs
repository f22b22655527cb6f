namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// What a menu entry or a menu does when its action is pressed.
    /// </summary>
    interface IMenuDelegate
    {
        /// <summary>
        /// Called by MenuAction.TryRunDelegate when its action is pressed, or touched for Select.
        /// </summary>
        void Run();
    }
}
