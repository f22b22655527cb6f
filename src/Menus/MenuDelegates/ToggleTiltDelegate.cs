using TheBridge.Input;

namespace TheBridge.Menus.MenuDelegates
{
    /// <summary>
    /// Steps the tilt setting through off, on and inverted (forwards or backwards), as TiltControlMenuEntry shows it.
    /// </summary>
    class ToggleTiltDelegate : IMenuDelegate
    {
        private readonly bool forward;

        public ToggleTiltDelegate(bool forward)
        {
            this.forward = forward;
        }

        public void Run()
        {
            // 0 = off, 1 = on, 2 = inverted
            var state = !Controller.EnableTilt ? 0 : (Controller.InvertTilt ? 2 : 1);
            // Adding 2 modulo 3 steps backwards: off becomes inverted, and inverted becomes on.
            state = (state + (forward ? 1 : 2)) % 3;
            Controller.EnableTilt = state != 0;
            Controller.InvertTilt = state == 2;
        }
    }
}
