namespace TheBridge.Levels.LevelActionDelegates
{
    // What a level mechanism (a button) does to the level while it is pressed and while it is not.
    interface ILevelActionDelegate
    {
        /// <summary>
        /// Counterpart of DoWhenActive, for the state when the mechanism is not pressed.
        /// </summary>
        void DoWhenActive();

        void DoWhenNotActive();
    }
}
