/*
 * Ties an action's state to one vortex: while the action is active the vortex is switched off, and
 * while it is not, the vortex is switched on.
 */
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Levels.LevelActionDelegates
{
    class FieldEnablingDelegate : ILevelActionDelegate
    {
        private readonly Vortex field;

        public FieldEnablingDelegate(Vortex field)
        {
            this.field = field;
        }

        public void DoWhenActive()
        {
            field.IsOn = false;
        }

        public void DoWhenNotActive()
        {
            field.IsOn = true;
        }
    }
}
