/*
 * Records and rewinds the camera's FlipCameraRotation flag. Push adds a stamped node only when the
 * flag differs from the newest node. PopAndSet drops nodes stamped after GameClock.BacktrackNow
 * and applies the newest remaining one. States is that newest-first stack and Trash is a free list
 * of reusable nodes, so recording rarely allocates.
 */
using TheBridge.Cameras;

namespace TheBridge.Clock
{
    internal class TwoPlayerBacktrackStateManager : IBacktrackStateManager
    {
        public GameCamera camera;
        public TwoPlayerBacktrackState States;
        public TwoPlayerBacktrackState Trash;

        public TwoPlayerBacktrackStateManager(GameCamera camera)
        {
            this.camera = camera;
            // Thirty nodes are preallocated; once they are all on States, Push allocates new ones.
            for (var i = 0; i < 30; i++)
            {
                var t = new TwoPlayerBacktrackState {Next = Trash};
                Trash = t;
            }
        }

        public void Clear()
        {
            while (States != null)
            {
                TwoPlayerBacktrackState t = Trash;
                Trash = States;
                States = States.Next;
                Trash.Next = t;
            }
        }

        public void Push()
        {
            if (States == null || !States.Equals(camera))
            {
                TwoPlayerBacktrackState trash = null;
                if (Trash != null)
                {
                    trash = Trash;
                    Trash = Trash.Next;
                    trash.Next = null;
                }
                else
                {
                    trash = new TwoPlayerBacktrackState();
                }
                trash.Reset(camera.FlipCameraRotation);
                TwoPlayerBacktrackState temp = States;
                States = trash;
                States.Next = temp;
            }
        }

        public void PopAndSet()
        {
            bool foundAvailableState = false;
            TwoPlayerBacktrackState valueToUse = null;
            // Example: with stamps 30, 20, 10 and BacktrackNow 15, nodes 30 and 20 move to Trash
            // and 10 is applied and stays on the stack. With BacktrackNow 5, all three move and
            // the last one moved, stamp 10, is still applied.
            while (States != null && States.TimeStamp > GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
                States = States.Next;
                valueToUse.Next = Trash;
                Trash = valueToUse;
            }
            if (States != null && States.TimeStamp <= GameClock.BacktrackNow)
            {
                foundAvailableState = true;
                valueToUse = States;
            }
            if (foundAvailableState)
            {
                camera.FlipCameraRotation = valueToUse.CameraForcedFlipped;
            }
        }
    }
}
