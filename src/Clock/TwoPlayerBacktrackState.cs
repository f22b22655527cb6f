/*
 * Snapshot node of the camera's forced-flip flag, stamped with the backtrack clock; Equals reports
 * whether the camera still has that flag.
 */
using TheBridge.Cameras;

namespace TheBridge.Clock
{
    internal class TwoPlayerBacktrackState
    {
        public bool CameraForcedFlipped;
        public TwoPlayerBacktrackState Next;
        public long TimeStamp;

        public void Reset(bool cameraForcedFlipped)
        {
            TimeStamp = GameClock.BacktrackNow;
            CameraForcedFlipped = cameraForcedFlipped;
        }

        public bool Equals(GameCamera camera)
        {
            return CameraForcedFlipped == camera.FlipCameraRotation;
        }
    }
}
