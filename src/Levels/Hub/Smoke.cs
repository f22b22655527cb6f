/*
 * Simulates one pooled smoke puff that drifts under the gravity of its own gravity plane, spins,
 * grows and fades over Duration of backtrack-clock time, then marks itself as expired.
 * SmokeContainer creates or reuses puffs through Reset, calls Update each frame and reads
 * CreationTime and RemovedTime to move puffs between its pools, while Draw renders the puff with
 * its current transparency and scale. All motion runs in reverse while time is being backtracked.
 */
namespace TheBridge.Levels.Hub
{
    using Clock;
    using GameElements;
    using Mathematics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Rendering;

    class Smoke
    {
        private const float GreyScale = 0.9607843f;
        private const float Duration = 40000000;

        private readonly int gravityPlaneIndex;

        public long CreationTime;

        private readonly float layerDepth;
        /// <summary>
        /// True for any plane other than the normal one: such puffs drift along gravity instead of
        /// against it and are drawn at a third of their opacity.
        /// </summary>
        private readonly bool veilMode;
        private float angularVelocity;
        private float offsetAngle;
        private Vector2 position;

        private float rotation;
        private float scale;
        /// <summary>
        /// Stays -1 while the puff is live. Once its lifetime has run out, it holds the backtrack
        /// time of expiry so SmokeContainer can revive the puff when time is rewound past that
        /// moment.
        /// </summary>
        public long RemovedTime;
        private float transparency;
        private Vector2 velocity;

        public Smoke(Vector2 startPosition, float startRotation, float angularVelocity, float layerDepth,
                      int gravityPlaneIndex, float scale, float offsetAngle)
        {
            this.gravityPlaneIndex = gravityPlaneIndex;
            veilMode = gravityPlaneIndex != (int)FarseerPhysics.Dynamics.GravityPlane.Normal;
            velocity = new Vector2(0, 0);

            this.layerDepth = layerDepth;

            transparency = 1;

            Reset(startPosition, startRotation, angularVelocity, scale, offsetAngle);
        }

        /// <summary>
        /// Reinitialises a pooled puff for a new emission, with zero velocity, GreyScale
        /// transparency and a creation time equal to the current backtrack clock, so its age starts
        /// from zero.
        /// </summary>
        public void Reset(Vector2 startPosition, float startRotation, float angularVelocity, float scale, float offsetAngle)
        {
            position = startPosition;
            rotation = startRotation;
            this.angularVelocity = angularVelocity;
            velocity.X = velocity.Y = 0;
            transparency = GreyScale;
            RemovedTime = -1;

            this.scale = scale;
            CreationTime = GameClock.BacktrackNow;

            this.offsetAngle = offsetAngle;
        }

        public void Update()
        {
            if (GameWorld.player.level == null) return;
            // During backtracking the multiplier is negative, so the changes to velocity, position
            // and rotation run backwards at the backtrack speed.
            float multiplier = TimeBacktracker.IsActive() ? -TimeBacktracker.GetBacktrackSpeed() : 1;
            Vector2 gravity = GameWorld.player.level.physicsSimulator.Gravity[gravityPlaneIndex];
            // The push is a unit vector at the plane's gravity angle plus this puff's offsetAngle,
            // scaled to 0.005 and reversed unless in veil mode, so normal smoke moves against its
            // plane's gravity.
            float angleDifference = RotationHelper.Vector2ToAngle(gravity.X, gravity.Y) + offsetAngle;
            gravity = ((RotationHelper.AngleToVector2(angleDifference) * 0.005f) *
                      (veilMode ? 1 : -1)) * multiplier;
            velocity += gravity;
            position += velocity * multiplier;
            rotation += angularVelocity * multiplier;

            // Age as a fraction of Duration, measured on the backtrack clock.
            float transition = (GameClock.BacktrackNow - CreationTime) / Duration;
            if (transition >= 1)
            {
                // Expiry is only stamped while time runs forward. The early return leaves
                // transparency and scale at their last values.
                if (!TimeBacktracker.IsActive()) RemovedTime = GameClock.BacktrackNow;
                return;
            }
            // Squaring makes the fade and the growth start slowly. At half its life (0.5 squared =
            // 0.25) the puff has transparency 0.75 × GreyScale and scale 0.25 + 0.25 × 1.25 =
            // 0.5625.
            transition *= transition;
            transparency = (1 - transition) * GreyScale;
            this.scale = 0.25f + transition * 1.25f;
        }

        public void Draw()
        {
            Drawer.Draw(TextureStatic.Get(ImageType.Smoke), position,
                         TextureStatic.GetClipRectangle(ImageType.Smoke, 0),
                         Color.White * transparency * (veilMode ? 0.33333f : 1), rotation,
                         TextureStatic.GetOrigin(ImageType.Smoke, 0), scale, SpriteEffects.None, layerDepth);
        }
    }
}
