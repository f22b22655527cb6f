/*
 * Tweens camera position, rotation and scale together from a start pose to a target pose. Start
 * launches three cubic transitions of equal duration. Update advances them until none is
 * transitioning, then clears HasStarted and sets HasCompleted. Update does nothing before Start or
 * after completion, and HasCompleted is never cleared.
 */
using Microsoft.Xna.Framework;
using TheBridge.Mathematics;

namespace TheBridge.Cameras
{
    internal class CameraMovement
    {
        private readonly float targetRotation;
        private readonly float targetScale;
        public bool HasCompleted;
        public bool HasStarted;
        public tVector2 Position;
        public tfloat Rotation;
        public tfloat Scale;
        /// <summary>
        /// Seconds. Only Start reads it, so changing it before Start changes the length of the
        /// movement.
        /// </summary>
        public float duration;
        private Vector2 targetPosition;

        public CameraMovement(Vector2 initialPosition, float initialRotation, float initialScale, Vector2 targetPosition, float targetRotation, float targetScale, float durationOfMovementInSeconds)
        {
            Position = new tVector2(initialPosition.X, initialPosition.Y);
            Rotation = new tfloat(initialRotation);
            Scale = new tfloat(initialScale);
            HasStarted = false;
            this.targetPosition = targetPosition;
            this.targetRotation = targetRotation;
            this.targetScale = targetScale;
            duration = durationOfMovementInSeconds;
        }

        public void Start()
        {
            HasStarted = true;
            // Each tween moves from its current value, so a value Set before Start becomes the
            // starting point.
            Position.GoTo(targetPosition.X, targetPosition.Y, duration, false, TransitionType.Cubic);
            Scale.GoTo(targetScale, duration, false, TransitionType.Cubic);
            Rotation.GoTo(targetRotation, duration, false, TransitionType.Cubic);
        }

        public void Update()
        {
            if (HasStarted)
            {
                Position.Update();
                Rotation.Update();
                Scale.Update();
                // Completion waits until all three tweens have stopped.
                if (!Scale.IsTransitioning && !Rotation.IsTransitioning
                    && !Position.IsTransitioning)
                {
                    HasStarted = false;
                    HasCompleted = true;
                }
            }
        }
    }
}
